namespace Cyvidex.App.Shared.Resources.Pages.Platform;

/// <summary>
/// Compile-only marker for AllUsers localized resources.
/// </summary>
public sealed class AllUsers;
