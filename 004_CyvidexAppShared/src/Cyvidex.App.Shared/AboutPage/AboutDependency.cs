using System.Reflection;

namespace Cyvidex.App.Shared.AboutPage;

/// <summary>
/// One row in the "Open source software" table on the About page.
/// </summary>
/// <param name="Name">Display name of the library (e.g. "MudBlazor").</param>
/// <param name="Description">One-line plain-language description of what it does in this app.</param>
/// <param name="Package">Assembly name used at runtime to resolve the installed version.</param>
/// <param name="License">Human-readable license name (e.g. "MIT", "Apache 2.0"). The full text is reachable via <paramref name="Homepage"/>.</param>
/// <param name="Homepage">Project or package landing page for the library.</param>
public sealed record AboutDependency(
    string Name,
    string Description,
    string Package,
    string License,
    string Homepage)
{
    /// <summary>
    /// Reads the installed version of this library at runtime, preferring
    /// the informational version and falling back to the assembly version.
    /// Returns <c>null</c> if the assembly cannot be loaded.
    /// </summary>
    public string? TryResolveVersion()
    {
        try
        {
            var assembly = System.Reflection.Assembly.Load(Package);
            var version = assembly
                .GetCustomAttribute<System.Reflection.AssemblyInformationalVersionAttribute>()
                ?.InformationalVersion;

            if (!string.IsNullOrWhiteSpace(version))
            {
                // Some packages append build metadata like "+commit-hash";
                // strip that so we only show the marketing version.
                var plusIndex = version.IndexOf('+', StringComparison.Ordinal);
                return plusIndex < 0 ? version : version[..plusIndex];
            }

            return assembly.GetName().Version?.ToString();
        }
        catch
        {
            return null;
        }
    }
}
