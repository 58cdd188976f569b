/*
 * Holds one on-or-off flag per delivery channel; being sealed, the record cannot be subclassed.
 */
namespace Cyvidex.Shared.Dtos;

public sealed record NotificationPreferencesDto(
    bool Email,
    bool Toast,
    bool Push,
    bool Sms,
    bool WhatsApp);
