using Cyvidex.App.Shared.Services;
using Microsoft.Maui.Devices;

namespace Cyvidex.App.Services;

/// <summary>The device the app runs on, as MAUI reports it (never "Web": the UI's browser-only parts stay off).</summary>
public sealed class FormFactor : IFormFactor
{
    public string GetFormFactor() => DeviceInfo.Idiom.ToString();

    public string GetPlatform() => DeviceInfo.Platform.ToString() + " - " + DeviceInfo.VersionString;
}
