namespace Cyvidex.Domain.Enums;

/// <summary>
/// Who handles a support ticket: Org 0, Platform 1, Human 2.
/// </summary>
public enum SupportTicketHandler
{
    Org,
    Platform,
    Human,
}
