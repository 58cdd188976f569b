namespace Cyvidex.App.Shared.Services;

/// <summary>
/// Ensures the OS has granted this app camera access before a camera-backed
/// capture attempt.
/// </summary>
public interface ICameraPermissionRequest
{
    /// <summary>
    /// Resolves true once camera access is granted, false if denied or unavailable.
    /// </summary>
    Task<bool> EnsureGrantedAsync(CancellationToken ct = default);
}
