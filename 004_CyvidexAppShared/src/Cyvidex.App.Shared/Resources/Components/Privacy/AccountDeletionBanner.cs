namespace Cyvidex.App.Shared.Resources.Components.Privacy;

/// <summary>
/// Compile-only marker for AccountDeletionBanner localized resources.
/// </summary>
public sealed class AccountDeletionBanner;
