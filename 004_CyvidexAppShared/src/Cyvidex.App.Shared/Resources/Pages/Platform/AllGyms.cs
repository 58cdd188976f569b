namespace Cyvidex.App.Shared.Resources.Pages.Platform;

/// <summary>
/// Compile-only marker for AllGyms localized resources.
/// </summary>
public sealed class AllGyms;
