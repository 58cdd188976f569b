namespace Cyvidex.App.Shared.Resources.Pages.Platform;

/// <summary>
/// Compile-only marker for OrganisationDetail localized resources.
/// </summary>
public sealed class OrganisationDetail;
