// Stand-in for Microsoft.Maui.Storage, not the real MAUI: package files are read from the app's output folder,
// preferences and secure storage are kept in memory for the process, and the file picker has no UI (it is cancelled).
using System.Collections.Concurrent;
using Microsoft.Maui.Devices;

namespace Microsoft.Maui.Storage;

public static class FileSystem
{
    /// <summary>Opens a file of the app package: here, a file in the app's output folder.</summary>
    public static Task<Stream> OpenAppPackageFileAsync(string filename)
    {
        var path = Path.Combine(AppContext.BaseDirectory, filename);
        if (!File.Exists(path))
        {
            throw new FileNotFoundException($"No app package file '{filename}'.", path);
        }
        return Task.FromResult<Stream>(File.OpenRead(path));
    }
}

public interface IPreferences
{
    bool ContainsKey(string key);
    void Remove(string key);
    T Get<T>(string key, T defaultValue);
    void Set<T>(string key, T value);
}

public static class Preferences
{
    public static IPreferences Default { get; } = new MemoryPreferences();

    private sealed class MemoryPreferences : IPreferences
    {
        private readonly ConcurrentDictionary<string, object?> _values = new();

        public bool ContainsKey(string key) => _values.ContainsKey(key);
        public void Remove(string key) => _values.TryRemove(key, out _);
        public T Get<T>(string key, T defaultValue) => _values.TryGetValue(key, out var v) && v is T t ? t : defaultValue;
        public void Set<T>(string key, T value) => _values[key] = value;
    }
}

public interface ISecureStorage
{
    Task<string?> GetAsync(string key);
    Task SetAsync(string key, string value);
    bool Remove(string key);
}

public static class SecureStorage
{
    public static ISecureStorage Default { get; } = new MemorySecureStorage();

    private sealed class MemorySecureStorage : ISecureStorage
    {
        private readonly ConcurrentDictionary<string, string> _values = new();

        public Task<string?> GetAsync(string key) => Task.FromResult(_values.TryGetValue(key, out var v) ? v : null);
        public Task SetAsync(string key, string value)
        {
            _values[key] = value;
            return Task.CompletedTask;
        }
        public bool Remove(string key) => _values.TryRemove(key, out _);
    }
}

public interface IFilePicker
{
    Task<FileResult?> PickAsync(PickOptions? options = null);
}

public static class FilePicker
{
    public static IFilePicker Default { get; } = new NoUiFilePicker();

    /// <summary>There is no picker UI here: every pick is cancelled.</summary>
    private sealed class NoUiFilePicker : IFilePicker
    {
        public Task<FileResult?> PickAsync(PickOptions? options = null) => Task.FromResult<FileResult?>(null);
    }
}

public class PickOptions
{
    public FilePickerFileType? FileTypes { get; set; }
}

public class FilePickerFileType(IDictionary<DevicePlatform, IEnumerable<string>> fileTypes)
{
    public IEnumerable<string> Value => fileTypes.TryGetValue(DeviceInfo.Platform, out var types) ? types : [];
}

public class FileResult(string fullPath, string contentType)
{
    public string FileName => Path.GetFileName(fullPath);
    public string ContentType => contentType;
    public Task<Stream> OpenReadAsync() => Task.FromResult<Stream>(File.OpenRead(fullPath));
}
