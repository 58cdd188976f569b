/*
 * Declares one async contract that turns a site slug into a ResolvedSite.
 */
namespace Cyvidex.Sites;

public interface ISiteResolver
{
    Task<ResolvedSite> ResolveAsync(string slug, CancellationToken ct);
}
