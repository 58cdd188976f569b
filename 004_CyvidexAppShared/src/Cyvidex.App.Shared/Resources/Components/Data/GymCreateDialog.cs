namespace Cyvidex.App.Shared.Resources.Components.Data;

/// <summary>
/// Compile-only marker for GymCreateDialog localized resources.
/// </summary>
public sealed class GymCreateDialog;
