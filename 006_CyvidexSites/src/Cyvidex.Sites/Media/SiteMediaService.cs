/*
 * Records site media as database rows and keeps their bytes in an ISiteMediaBlobStore, keyed by
 * website id, media id and extension. An upload writes the blob first and then saves the row,
 * whose BlobPath names those bytes. Restore puts bytes back under existing keys through
 * EnsureBlobAsync. Opening reads the row and its website's publish flag before touching the blob
 * store.
 */
using Microsoft.EntityFrameworkCore;
using Cyvidex.Data;
using Cyvidex.Domain.Entities;

namespace Cyvidex.Sites.Media;

public sealed record SiteMediaContent(Stream Content, string ContentType, string ETag);

public interface ISiteMediaService
{
    Task<SiteMedia> UploadAsync(Guid websiteId, Stream content, string contentType,
        string? alt, string ext, CancellationToken ct);

    // Idempotent create-or-skip for a known blob key — used by the backup restore to
    // re-materialize media bytes from the bundle without re-allocating ids.
    Task EnsureBlobAsync(string blobKey, Stream content, string contentType, CancellationToken ct);

    Task<IReadOnlyList<SiteMedia>> ListAsync(Guid websiteId, CancellationToken ct);

    Task<SiteMediaContent?> OpenAsync(Guid mediaId, CancellationToken ct);

    string ResolveUrl(Guid mediaId);

    /// <summary>
    /// For website w, media m and ext ".png" this gives "w/m.png". No separator is added before
    /// ext, so the dot must be part of ext.
    /// </summary>
    public static string BlobKey(Guid websiteId, Guid mediaId, string ext) => $"{websiteId}/{mediaId}{ext}";
}

public sealed class SiteMediaService : ISiteMediaService
{
    private ISiteMediaBlobStore blob;
    private CyvidexDbContext db;

    public SiteMediaService(ISiteMediaBlobStore blob, CyvidexDbContext db)
    {
        this.blob = blob;
        this.db = db;
    }

    public async Task<SiteMedia> UploadAsync(Guid websiteId, Stream content, string contentType,
        string? alt, string ext, CancellationToken ct)
    {
        var media = new SiteMedia { WebsiteId = websiteId, ContentType = contentType, Alt = alt };
        // The key uses media.Id before SaveChanges, so the blob path is fixed by the id the new
        // entity already holds.
        media.BlobPath = ISiteMediaService.BlobKey(websiteId, media.Id, ext);

        // The row is added and saved only after the blob upload completes.
        await blob.UploadAsync(media.BlobPath, content, contentType, ct);
        db.SiteMedia.Add(media);
        await db.SaveChangesAsync(ct);
        return media;
    }

    public async Task EnsureBlobAsync(string blobKey, Stream content, string contentType, CancellationToken ct)
    {
        // An existing blob is left as it is and the stream is not read, so running a restore again
        // rewrites nothing.
        if (await blob.ExistsAsync(blobKey, ct))
        {
            return;
        }

        await blob.UploadAsync(blobKey, content, contentType, ct);
    }

    /// <summary>
    /// AsNoTracking suits this read-only list, which is ordered oldest first by CreatedAt.
    /// </summary>
    public async Task<IReadOnlyList<SiteMedia>> ListAsync(Guid websiteId, CancellationToken ct)
        => await db.SiteMedia.AsNoTracking()
            .Where(m => m.WebsiteId == websiteId)
            .OrderBy(m => m.CreatedAt)
            .ToListAsync(ct);

    public async Task<SiteMediaContent?> OpenAsync(Guid mediaId, CancellationToken ct)
    {
        // Public serving only resolves media of published websites (spec §9.1) —
        // the same availability gate the route resolver applies (§3.9.2).
        var info = await db.SiteMedia.AsNoTracking()
            .Where(m => m.Id == mediaId)
            .Select(m => new { m.BlobPath, m.ContentType, Published = m.Website.IsPublished })
            .FirstOrDefaultAsync(ct);
        // A missing row and an unpublished website both give null, so callers cannot tell them
        // apart.
        if (info is null || !info.Published)
        {
            return null;
        }

        var blob = await this.blob.OpenAsync(info.BlobPath, ct);
        // A row whose blob is gone also gives null.
        if (blob is null)
        {
            return null;
        }

        // The DB-recorded type wins over the uploader's claim; the blob metadata is
        // the fallback when the row lost it.
        return new SiteMediaContent(
            blob.Content,
            string.IsNullOrEmpty(info.ContentType) ? blob.ContentType : info.ContentType,
            blob.ETag);
    }

    /// <summary>
    /// The URL is built from the media id alone, with no website id or extension.
    /// </summary>
    public string ResolveUrl(Guid mediaId) => $"/_media/{mediaId}";
}
