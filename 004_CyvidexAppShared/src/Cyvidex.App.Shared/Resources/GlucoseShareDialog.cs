namespace Cyvidex.App.Shared.Resources;

/// <summary>
/// Compile-only marker for GlucoseShareDialog localized resources.
/// </summary>
public sealed class GlucoseShareDialog;
