namespace Cyvidex.App.Shared.Resources.Components.Privacy;

/// <summary>
/// Compile-only marker for AccountDeletionDialog localized resources.
/// </summary>
public sealed class AccountDeletionDialog;
