namespace Cyvidex.App.Shared.Resources.Pages.Gym;

/// <summary>
/// Compile-only marker for SupportTickets localized resources.
/// </summary>
public sealed class SupportTickets;
