namespace Cyvidex.App.Shared.Resources.Pages.ProfilePages;

/// <summary>
/// Compile-only marker for ProfileNotifications localized resources.
/// </summary>
public sealed class ProfileNotifications;
