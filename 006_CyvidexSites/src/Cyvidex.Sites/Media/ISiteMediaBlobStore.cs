namespace Cyvidex.Sites.Media;

// Blob-backed storage for embeddable site media (spec §3.8), container-agnostic so
// tests can substitute an in-memory store. Implementations own their own container.
public sealed record SiteMediaBlob(Stream Content, string ContentType, string ETag);

public interface ISiteMediaBlobStore
{
    // Container is created if missing; existing blobs at the key are overwritten.
    Task UploadAsync(string blobKey, Stream content, string contentType, CancellationToken ct);

    /// <summary>
    /// Reports presence only; restore uses it to skip keys that already hold bytes.
    /// </summary>
    Task<bool> ExistsAsync(string blobKey, CancellationToken ct);

    // null when the blob does not exist.
    Task<SiteMediaBlob?> OpenAsync(string blobKey, CancellationToken ct);
}
