namespace Cyvidex.Sites;

/// <summary>
/// A published website matched by its slug, together with the tenant data needed by the site pipeline.
/// </summary>
public sealed record ResolvedSite(
    Guid WebsiteId,
    Guid OrganizationId,
    string Slug,
    string TemplateKey,
    bool CheckoutEnabled);
