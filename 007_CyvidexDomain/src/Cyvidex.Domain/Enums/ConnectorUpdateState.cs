namespace Cyvidex.Domain.Enums;

/// <summary>
/// Connector update states, with Idle at zero and Unknown last at four.
/// </summary>
public enum ConnectorUpdateState
{
    Idle,
    Pushed,
    Updating,
    Failed,
    Unknown,
}
