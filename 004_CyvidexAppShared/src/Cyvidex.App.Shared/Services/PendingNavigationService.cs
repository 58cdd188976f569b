/*
 * Hands a relative URL to whoever handles navigation: Request stores it and raises
 * NavigationRequested, and TakePending returns it once, then null.
 */
namespace Cyvidex.App.Shared.Services;

public sealed class PendingNavigationService : IPendingNavigationService
{
    private readonly object _gate = new();
    private string? _pending;

    public event Action<string>? NavigationRequested;

    public void Request(string relativeUrl)
    {
        lock (_gate) _pending = relativeUrl;
        NavigationRequested?.Invoke(relativeUrl);
    }

    public string? TakePending()
    {
        lock (_gate)
        {
            var d = _pending;
            _pending = null;
            return d;
        }
    }
}
