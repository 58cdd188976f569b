// Stand-in for Microsoft.Maui.Devices (DeviceInfo), not the real MAUI: this machine answers as a desktop of the
// platform named after its OS.
namespace Microsoft.Maui.Devices;

public static class DeviceInfo
{
    /// <summary>
    /// This stub always answers Desktop, whatever the machine; MAUI reports the idiom of the device
    /// the app runs on.
    /// </summary>
    public static DeviceIdiom Idiom => DeviceIdiom.Desktop;

    public static DevicePlatform Platform => OperatingSystem.IsWindows() ? DevicePlatform.WinUI
        : OperatingSystem.IsMacOS() ? DevicePlatform.MacCatalyst
        : DevicePlatform.Create(Environment.OSVersion.Platform.ToString());

    public static string VersionString => Environment.OSVersion.Version.ToString();
}

public readonly record struct DeviceIdiom(string Name)
{
    public static DeviceIdiom Phone { get; } = new("Phone");
    public static DeviceIdiom Tablet { get; } = new("Tablet");
    public static DeviceIdiom Desktop { get; } = new("Desktop");
    public static DeviceIdiom Unknown { get; } = new("Unknown");

    public override string ToString() => Name;
}

public readonly record struct DevicePlatform(string Name)
{
    public static DevicePlatform Android { get; } = new("Android");
    public static DevicePlatform iOS { get; } = new("iOS");
    public static DevicePlatform MacCatalyst { get; } = new("MacCatalyst");
    public static DevicePlatform WinUI { get; } = new("WinUI");

    public static DevicePlatform Create(string devicePlatform) => new(devicePlatform);

    public override string ToString() => Name;
}
