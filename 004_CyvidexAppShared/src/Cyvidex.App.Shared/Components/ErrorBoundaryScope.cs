/*
 * Two error-boundary scopes; App is first, so default(ErrorBoundaryScope) is App.
 */
namespace Cyvidex.App.Shared.Components;

public enum ErrorBoundaryScope
{
    App,
    Page,
}
