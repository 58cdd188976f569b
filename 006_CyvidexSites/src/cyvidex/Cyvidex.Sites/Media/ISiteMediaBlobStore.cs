/*
 * Stores media blobs by key: it uploads a stream with its content type, checks whether a key
 * exists, and opens a stored blob.
 */
namespace Cyvidex.Sites.Media;

public interface ISiteMediaBlobStore
{
    Task UploadAsync(string blobKey, Stream content, string contentType, CancellationToken ct);
    Task<bool> ExistsAsync(string blobKey, CancellationToken ct);
    Task<SiteMediaBlob> OpenAsync(string blobKey, CancellationToken ct);
}
