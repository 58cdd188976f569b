namespace Cyvidex.App.Shared.Services;

/// <summary>
/// Describes the device the app is running on.
/// </summary>
public interface IFormFactor
{
    /// <summary>The device form factor, e.g. "Desktop", "Phone" or "Tablet".</summary>
    string GetFormFactor();

    /// <summary>The platform label.</summary>
    string GetPlatform();
}
