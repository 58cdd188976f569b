namespace Cyvidex.App.Shared.Resources.Pages.ProfilePages;

/// <summary>
/// Compile-only marker for ProfileSecurity localized resources.
/// </summary>
public sealed class ProfileSecurity;
