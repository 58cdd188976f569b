namespace Cyvidex.App.Shared.Resources.Pages.Gym;

/// <summary>
/// Compile-only marker for Members localized resources.
/// </summary>
public sealed class Members;
