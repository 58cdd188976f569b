using System.Runtime.CompilerServices;
using Microsoft.EntityFrameworkCore;
using Cyvidex.Data;

[assembly: InternalsVisibleTo("Cyvidex.CustomerWebsite.Tests")]

namespace Cyvidex.Sites;

/// <summary>
/// Resolves a website slug against <see cref="CyvidexDbContext.Websites"/>.
/// Uses <see cref="CyvidexDbContext"/> directly (not <see cref="TenantDbContext"/>)
/// because no tenant has been resolved yet at the point the site middleware runs.
/// Returns <see langword="null"/> when no published site matches the slug.
/// The <see cref="ResolvedSite.CheckoutEnabled"/> field is loaded here so the service-catalog middleware can gate endpoint mapping without issuing an additional query.
/// </summary>
public sealed class SiteResolver : ISiteResolver
{
    readonly CyvidexDbContext db;

    public SiteResolver(CyvidexDbContext db) => this.db = db;

    public async Task<ResolvedSite?> ResolveAsync(string slug, CancellationToken ct)
    {
        // AsNoTracking is used because the projected record is never saved. Unpublished sites are
        // filtered in the query, so they return null exactly like unknown slugs.
        return await db.Websites
            .AsNoTracking()
            .Where(w => w.Slug == slug && w.IsPublished)
            .Select(w => new ResolvedSite(w.Id, w.OrganizationId, w.Slug, w.TemplateKey, w.CheckoutEnabled))
            .FirstOrDefaultAsync(ct);
    }
}
