namespace Cyvidex.App.Shared.Resources.Components;

/// <summary>
/// Compile-only marker for SentryErrorBoundary localized resources.
/// </summary>
public sealed class SentryErrorBoundary;
