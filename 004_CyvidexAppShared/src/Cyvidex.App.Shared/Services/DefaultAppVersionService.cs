using System.Reflection;

namespace Cyvidex.App.Shared.Services;

/// <summary>
/// Reads the running app's version once, at construction.
/// </summary>
/// <remarks>
/// Reads <see cref="AssemblyInformationalVersionAttribute"/> rather than <see cref="AssemblyName.Version"/>
/// (which maps to AssemblyVersion and drops any prerelease label). Fallbacks: assembly version first,
/// then "0.0.0".
/// </remarks>
public sealed class DefaultAppVersionService : IAppVersionService
{
    public string Version { get; }

    public DefaultAppVersionService()
    {
        var assembly = typeof(DefaultAppVersionService).Assembly;
        var informational = assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion;
        Version = informational ?? assembly.GetName().Version?.ToString(3) ?? "0.0.0";
    }
}
