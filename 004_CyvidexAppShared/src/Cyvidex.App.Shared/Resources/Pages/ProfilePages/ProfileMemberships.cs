namespace Cyvidex.App.Shared.Resources.Pages.ProfilePages;

/// <summary>
/// Compile-only marker for ProfileMemberships localized resources.
/// </summary>
public sealed class ProfileMemberships;
