namespace Cyvidex.App.Shared.Resources.Components.Dialogs;

/// <summary>
/// Compile-only marker for EscalateTicketDialog localized resources.
/// </summary>
public sealed class EscalateTicketDialog;
