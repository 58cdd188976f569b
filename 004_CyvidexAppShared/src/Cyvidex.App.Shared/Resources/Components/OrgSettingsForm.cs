namespace Cyvidex.App.Shared.Resources.Components;

/// <summary>
/// Compile-only marker for OrgSettingsForm localized resources.
/// </summary>
public sealed class OrgSettingsForm;
