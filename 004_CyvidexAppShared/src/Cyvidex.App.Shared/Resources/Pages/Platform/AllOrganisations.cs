namespace Cyvidex.App.Shared.Resources.Pages.Platform;

/// <summary>
/// Compile-only marker for AllOrganisations localized resources.
/// </summary>
public sealed class AllOrganisations;
