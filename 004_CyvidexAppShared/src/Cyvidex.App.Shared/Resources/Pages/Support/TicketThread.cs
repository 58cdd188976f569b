namespace Cyvidex.App.Shared.Resources.Pages.Support;

/// <summary>
/// Compile-only marker for TicketThread localized resources.
/// </summary>
public sealed class TicketThread;
