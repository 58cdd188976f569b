namespace Cyvidex.Shared.Dtos;

/// <summary>
/// Request to atomic-provision / retemplate a Website. When <see cref="TemplateKey"/>
/// is null the existing template is kept and only the Theme is reseeded. Any optional
/// theme field left null keeps its current value on the Website.
/// </summary>
public sealed record ProvisionSiteRequest(
    string? TemplateKey = null,
    SitePaletteDto? Palette = null,
    string? HeadingFont = null,
    string? BodyFont = null,
    string? MetaTitle = null,
    string? MetaDescription = null);
