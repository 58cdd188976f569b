/*
 * Stores and reads site media as blobs in one fixed container, named by ContainerName, through the
 * injected BlobServiceClient. Uploads create the container on demand and set the blob's content
 * type header. Reads check that the blob exists before streaming it, and fall back to a generic
 * binary type when the blob has none.
 */
using Azure;
using Azure.Storage.Blobs;
using Azure.Storage.Blobs.Models;

namespace Cyvidex.Sites.Media;

public sealed class AzureSiteMediaBlobStore : ISiteMediaBlobStore
{
    private BlobServiceClient blobs;

    public const string ContainerName = "site-media";

    public AzureSiteMediaBlobStore(BlobServiceClient blobs)
    {
        this.blobs = blobs;
    }

    public async Task UploadAsync(string blobKey, Stream content, string contentType, CancellationToken ct)
    {
        var container = blobs.GetBlobContainerClient(ContainerName);
        // This runs on every upload, so the first upload succeeds against an account that has no
        // container yet.
        await container.CreateIfNotExistsAsync(cancellationToken: ct).ConfigureAwait(false);

        var blob = container.GetBlobClient(blobKey);
        await blob.UploadAsync(content, new BlobUploadOptions
        {
            HttpHeaders = new BlobHttpHeaders { ContentType = contentType },
        }, ct).ConfigureAwait(false);
    }

    public async Task<bool> ExistsAsync(string blobKey, CancellationToken ct)
    {
        var blob = blobs.GetBlobContainerClient(ContainerName).GetBlobClient(blobKey);
        return await blob.ExistsAsync(ct).ConfigureAwait(false);
    }

    public async Task<SiteMediaBlob?> OpenAsync(string blobKey, CancellationToken ct)
    {
        var blob = blobs.GetBlobContainerClient(ContainerName).GetBlobClient(blobKey);
        if (!await blob.ExistsAsync(ct).ConfigureAwait(false))
        {
            // A missing blob gives null instead of the exception a download would raise.
            return null;
        }

        // The streaming download hands back the body as a stream, which goes to the caller inside
        // the SiteMediaBlob.
        var download = await blob.DownloadStreamingAsync(cancellationToken: ct).ConfigureAwait(false);
        var props = download.Value.Details;
        return new SiteMediaBlob(
            download.Value.Content,
            string.IsNullOrEmpty(props.ContentType) ? "application/octet-stream" : props.ContentType,
            props.ETag.ToString());
    }
}
