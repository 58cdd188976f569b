namespace Cyvidex.Domain.Enums;

/// <summary>
/// Integration connection states, with Disconnected as the zero default.
/// </summary>
public enum IntegrationStatus
{
    Disconnected,
    Connected,
    NeedsReauth,
    Error,
}
