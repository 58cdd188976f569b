namespace Cyvidex.App.Shared.Resources.Components.Dialogs;

/// <summary>
/// Compile-only marker for SupportTicketCreateDialog localized resources.
/// </summary>
public sealed class SupportTicketCreateDialog;
