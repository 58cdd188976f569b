namespace Cyvidex.App.Shared.Resources.Pages.Legal;

/// <summary>
/// Compile-only marker for AccountDeletion localized resources.
/// </summary>
public sealed class AccountDeletion;
