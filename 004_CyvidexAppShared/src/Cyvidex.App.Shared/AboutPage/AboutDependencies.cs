namespace Cyvidex.App.Shared.AboutPage;

/// <summary>
/// Static list of core dependencies surfaced on the About page. Kept in
/// source (not configuration) so reviewers see exactly which licences we
/// ship. Only the top-level framework / component libs Cyvidex.App actually
/// references live here — not transitive deps, which come through with
/// those and don't need their own row.
/// </summary>
public static class AboutDependencies
{
    /// <summary>
    /// The property has only a getter, so this array is built once during type initialization and
    /// shared by every caller. Each row pairs a display name with the NuGet package ID and licence
    /// shown on the About page. Adding a referenced top-level library means adding a row here,
    /// because nothing discovers them automatically.
    /// </summary>
    public static IReadOnlyList<AboutDependency> All { get; } = new[]
    {
        new AboutDependency(
            Name: ".NET / ASP.NET Core",
            Description: "Application runtime, web host, and Blazor rendering engine.",
            Package: "Microsoft.AspNetCore.Components.Web",
            License: "MIT",
            Homepage: "https://dotnet.microsoft.com"),

        new AboutDependency(
            Name: "MudBlazor",
            Description: "Material-design component library — every page chrome, table, and dialog you see.",
            Package: "MudBlazor",
            License: "MIT",
            Homepage: "https://mudblazor.com"),

        new AboutDependency(
            Name: "Auth0 ASP.NET Core SDK",
            Description: "OpenID Connect sign-in against the cyvidex.eu.auth0.com tenant.",
            Package: "Auth0.AspNetCore.Authentication",
            License: "MIT",
            Homepage: "https://github.com/auth0/auth0-aspnetcore-authentication"),

        new AboutDependency(
            Name: "Sentry for .NET",
            Description: "Error tracking and performance telemetry, shared with the Api host.",
            Package: "Sentry.AspNetCore",
            License: "MIT",
            Homepage: "https://github.com/getsentry/sentry-dotnet"),

        new AboutDependency(
            Name: "Microsoft.Extensions.Localization",
            Description: "Resource-based string localization driving every IStringLocalizer page.",
            Package: "Microsoft.Extensions.Localization",
            License: "MIT",
            Homepage: "https://github.com/dotnet/aspnetcore"),
    };
}
