namespace Cyvidex.App.Shared.Resources.Components.Data;

/// <summary>
/// Compile-only marker for GymEditDialog localized resources.
/// </summary>
public sealed class GymEditDialog;
