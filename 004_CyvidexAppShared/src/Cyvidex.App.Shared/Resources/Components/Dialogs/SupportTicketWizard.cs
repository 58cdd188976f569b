namespace Cyvidex.App.Shared.Resources.Components.Dialogs;

/// <summary>
/// Compile-only marker for SupportTicketWizard localized resources.
/// </summary>
public sealed class SupportTicketWizard;
