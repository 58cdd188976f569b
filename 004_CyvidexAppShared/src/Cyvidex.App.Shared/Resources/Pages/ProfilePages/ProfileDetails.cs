namespace Cyvidex.App.Shared.Resources.Pages.ProfilePages;

/// <summary>
/// Compile-only marker for ProfileDetails localized resources.
/// </summary>
public sealed class ProfileDetails;
