namespace Cyvidex.App.Shared.Resources.Components.AccessControl;

/// <summary>
/// Compile-only marker for ConnectorCard localized resources.
/// </summary>
public sealed class ConnectorCard;
