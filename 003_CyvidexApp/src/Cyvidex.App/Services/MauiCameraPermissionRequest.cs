using Cyvidex.App.Shared.Services;
using Microsoft.Maui.ApplicationModel;

namespace Cyvidex.App.Services;

/// <summary>Checks the camera permission and, when not yet granted, asks the user (on the main thread, as the OS requires).</summary>
public sealed class MauiCameraPermissionRequest : ICameraPermissionRequest
{
    public async Task<bool> EnsureGrantedAsync(CancellationToken ct = default)
    {
        ct.ThrowIfCancellationRequested();
        var status = await MainThread.InvokeOnMainThreadAsync(async () =>
        {
            var current = await Permissions.CheckStatusAsync<Permissions.Camera>();
            return current == PermissionStatus.Granted
                ? current
                : await Permissions.RequestAsync<Permissions.Camera>();
        });
        return status == PermissionStatus.Granted;
    }
}
