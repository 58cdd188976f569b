namespace Cyvidex.App.Shared.Resources.Pages.ProfilePages;

/// <summary>
/// Compile-only marker for ProfileBilling localized resources.
/// </summary>
public sealed class ProfileBilling;
