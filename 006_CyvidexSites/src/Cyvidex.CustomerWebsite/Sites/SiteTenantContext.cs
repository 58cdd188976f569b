using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Cyvidex.CustomerWebsite.Tests")]

namespace Cyvidex.Sites;

/// <summary>
/// Mutable holder for the active site's tenant data.
/// Starts empty and is populated by <c>SiteResolutionMiddleware</c>
/// after the host is matched. Consumers should gate on <see cref="Resolved"/> — tag helpers and services that run inside a slug pipeline can rely on it being <see langword="true"/>, while static file requests and 404 responses will see it remain <see langword="false"/>.
/// </summary>
public sealed class SiteTenantContext : ISiteTenantContext
{
    /// <summary>
    /// Stays false until Set runs, and nothing here sets it back.
    /// </summary>
    public bool Resolved { get; private set; }
    public Guid WebsiteId { get; private set; }
    public Guid OrganizationId { get; private set; }
    public string Slug { get; private set; } = "";
    public string TemplateKey { get; private set; } = "";
    public bool CheckoutEnabled { get; private set; }

    /// <summary>
    /// Resolved is assigned last, so it reads true only after every other field is stored. There is
    /// no reset, and a second call overwrites all fields.
    /// </summary>
    public void Set(Guid websiteId, Guid organizationId, string slug, string templateKey, bool checkoutEnabled)
    {
        WebsiteId = websiteId;
        OrganizationId = organizationId;
        Slug = slug;
        TemplateKey = templateKey;
        CheckoutEnabled = checkoutEnabled;
        Resolved = true;
    }
}
