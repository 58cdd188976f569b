namespace Cyvidex.App.Shared.Resources;

/// <summary>
/// Compile-only marker for Common localized resources.
/// </summary>
public sealed class Common;
