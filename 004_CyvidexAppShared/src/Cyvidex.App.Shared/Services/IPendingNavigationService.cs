/*
 * Contract for posting a relative URL and retrieving it, possibly null.
 */
namespace Cyvidex.App.Shared.Services;

public interface IPendingNavigationService
{
    void Request(string relativeUrl);
    string? TakePending();
    event Action<string>? NavigationRequested;
}
