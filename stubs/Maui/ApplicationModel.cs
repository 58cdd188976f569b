// Stand-in for Microsoft.Maui.ApplicationModel, not the real MAUI: the browser is the OS's URL handler, there is one
// thread to run on, permissions are granted (no prompt here) and the device theme is unspecified.
using System.Diagnostics;

namespace Microsoft.Maui.ApplicationModel;

public enum BrowserLaunchMode
{
    SystemPreferred = 0,
    External = 1,
}

public class BrowserLaunchOptions
{
    public BrowserLaunchMode LaunchMode { get; set; }
}

public interface IBrowser
{
    Task<bool> OpenAsync(Uri uri, BrowserLaunchOptions options);
}

public static class Browser
{
    public static IBrowser Default { get; } = new OsBrowser();

    /// <summary>Hands the URI to the OS's handler; false when there is none.</summary>
    private sealed class OsBrowser : IBrowser
    {
        public Task<bool> OpenAsync(Uri uri, BrowserLaunchOptions options)
        {
            try
            {
                using var process = Process.Start(new ProcessStartInfo(uri.AbsoluteUri) { UseShellExecute = true });
                return Task.FromResult(true);
            }
            catch (Exception ex) when (ex is System.ComponentModel.Win32Exception or InvalidOperationException)
            {
                return Task.FromResult(false);
            }
        }
    }
}

public static class MainThread
{
    public static Task InvokeOnMainThreadAsync(Action action)
    {
        // Runs the action at once on the calling thread; real MAUI dispatches it to the UI thread
        // when called from another thread.
        action();
        return Task.CompletedTask;
    }

    public static Task<T> InvokeOnMainThreadAsync<T>(Func<T> func) => Task.FromResult(func());
    public static Task InvokeOnMainThreadAsync(Func<Task> funcTask) => funcTask();
    public static Task<T> InvokeOnMainThreadAsync<T>(Func<Task<T>> funcTask) => funcTask();
}

public enum PermissionStatus
{
    Unknown = 0,
    Denied = 1,
    Disabled = 2,
    Granted = 3,
    Restricted = 4,
    Limited = 5,
}

public static class Permissions
{
    /// <summary>
    /// Always Granted in this stub, with no OS check; real MAUI reports the platform's actual
    /// permission status.
    /// </summary>
    public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission, new()
        => Task.FromResult(PermissionStatus.Granted);

    public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new()
        => Task.FromResult(PermissionStatus.Granted);

    public abstract class BasePermission;

    public class Camera : BasePermission;
}

public enum AppTheme
{
    Unspecified = 0,
    Light = 1,
    Dark = 2,
}

public interface IAppInfo
{
    AppTheme RequestedTheme { get; }
}

public static class AppInfo
{
    public static IAppInfo Current { get; } = new DesktopAppInfo();

    private sealed class DesktopAppInfo : IAppInfo
    {
        public AppTheme RequestedTheme => AppTheme.Unspecified;
    }
}
