/*
 * Carries a bookable service's duration, buffer minutes, whole-cent price with currency code, and
 * its add-ons.
 */
namespace Cyvidex.Shared.Dtos;

public record BookableServiceDto(Guid Id, Guid OrganizationId, string Name, string? Description, string Category, int BaseDurationMinutes, long PriceCents, string Currency, int BufferBeforeMinutes, int BufferAfterMinutes, bool Active, IReadOnlyList<ServiceAddOnDto> AddOns);
