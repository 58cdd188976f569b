namespace Cyvidex.Shared.Dtos;

/// <summary>Outcome of an atomic provision / re-template call.</summary>
public sealed record ProvisionSiteResponse(
    Guid WebsiteId,
    string Slug,
    string TemplateKey,
    int PageCount);
