namespace Cyvidex.App.Shared.Services;

/// <summary>
/// Read-only display of the installed app release.
/// </summary>
public interface IAppVersionService
{
    /// <summary>The installed release.</summary>
    string Version { get; }
}
