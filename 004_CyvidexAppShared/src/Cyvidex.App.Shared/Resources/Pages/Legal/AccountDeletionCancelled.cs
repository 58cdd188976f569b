namespace Cyvidex.App.Shared.Resources.Pages.Legal;

/// <summary>
/// Compile-only marker for AccountDeletionCancelled localized resources.
/// </summary>
public sealed class AccountDeletionCancelled;
