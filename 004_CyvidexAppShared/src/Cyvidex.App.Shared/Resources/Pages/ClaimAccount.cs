namespace Cyvidex.App.Shared.Resources.Pages;

/// <summary>
/// Compile-only marker for ClaimAccount localized resources.
/// </summary>
public sealed class ClaimAccount;
