using System.Reflection;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Resources.Pages;

namespace Cyvidex.App.Shared.Pages;

/// <summary>
/// Debug screen showing the running app version, the ASP.NET Core
/// environment, and a curated list of third-party OSS libraries the
/// app depends on.
/// </summary>
public partial class About
{
    [Inject] private IStringLocalizer<Common> CL { get; set; } = null!;
    [Inject] private IStringLocalizer<Cyvidex.App.Shared.Resources.Pages.About> L { get; set; } = null!;
    private string _appVersion = "unknown";

    protected override void OnInitialized()
    {
        // Strip the `+<sha>` suffix appended to the informational version.
        var entry = Assembly.GetEntryAssembly() ?? typeof(About).Assembly;
        var info = entry
            .GetCustomAttribute<AssemblyInformationalVersionAttribute>()
            ?.InformationalVersion;
        if (!string.IsNullOrWhiteSpace(info))
        {
            // Drops everything from the first '+', so "1.2.0+abc" shows as "1.2.0"; a version
            // without '+' is kept whole.
            int plus = info.IndexOf('+', StringComparison.Ordinal);
            _appVersion = plus < 0 ? info : info[..plus];
        }
        else
        {
            // Without a non-blank informational version, fall back to the assembly version, then
            // to "unknown".
            _appVersion = entry.GetName().Version?.ToString() ?? "unknown";
        }

        // Read straight from the process environment; stays null when the variable is unset.
        _environmentName = Environment.GetEnvironmentVariable("ASPNETCORE_ENVIRONMENT");
    }

    private string? _environmentName;
}
