/*
 * Read-only tenant details for a site, plus a Resolved flag.
 */
namespace Cyvidex.Sites;

public interface ISiteTenantContext
{
    bool Resolved { get; }
    Guid WebsiteId { get; }
    Guid OrganizationId { get; }
    string Slug { get; }
    string TemplateKey { get; }
    bool CheckoutEnabled { get; }
}
