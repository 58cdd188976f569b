namespace Cyvidex.App.Shared.Resources.Pages.Admin;

/// <summary>
/// Compile-only marker for SupportTickets localized resources.
/// </summary>
public sealed class SupportTickets;
