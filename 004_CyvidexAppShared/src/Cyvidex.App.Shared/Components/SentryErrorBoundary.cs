using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using Sentry;
using Sentry.Extensibility;
using SentryErrorBoundaryResources = Cyvidex.App.Shared.Resources.Components.SentryErrorBoundary;

namespace Cyvidex.App.Shared.Components;

/// <summary>
/// Error boundary that reports unhandled runtime exceptions to Sentry and shows a
/// fallback card with a "Try again" button. When the failure is a network failure
/// (the API can't be reached) an offline card is shown and the failure is only logged.
/// </summary>
public class SentryErrorBoundary : ErrorBoundaryBase
{
    // Process-lifetime dedupe, shared across all boundary instances: re-rendering the
    // same broken subtree after a recovery would otherwise report the same failure again.
    private static readonly HashSet<string> _seenSignatures = new();

    private IStringLocalizer<SentryErrorBoundaryResources>? _l;
    private ILogger<SentryErrorBoundary>? _log;
    [Inject] private IServiceProvider Services { get; set; } = default!;
    private IHub _hub = HubAdapter.Instance;

    [Parameter] public ErrorBoundaryScope Scope { get; set; }

    /// <summary>
    /// True when the current exception is a network failure (see <see cref="IsNetworkFailure"/>).
    /// We then render a "can't reach the server" card instead of the generic "Something went
    /// wrong"; such failures are logged as information and not reported to Sentry.
    /// </summary>
    private bool Offline => IsNetworkFailure(CurrentException);
 
    /// <summary>
    /// GetService returns null for unregistered services, so a missing localizer, logger or hub
    /// never fails initialization: text falls back to the literals, logging is skipped, and Sentry
    /// goes through the static adapter.
    /// </summary>
    protected override void OnInitialized()
    {
        _l = Services.GetService<IStringLocalizer<SentryErrorBoundaryResources>>();
        _log = Services.GetService<ILogger<SentryErrorBoundary>>();
        _hub = Services.GetService<IHub>() ?? HubAdapter.Instance;
    }

    /// <inheritdoc />
    protected override Task OnErrorAsync(Exception exception)
    {
        // Classify the exception here rather than reading Offline, which follows CurrentException
        // and is recomputed on each render.
        Report(exception, IsNetworkFailure(exception));

        return Task.CompletedTask;
    }

    /// <summary>
    /// Localized string by key, falling back to the literal when the localizer is unavailable.
    /// </summary>
    private string T(string key, string fallback) =>
        _l is { } l ? l[key] : fallback;

    /// <summary>
    /// Card heading/body for the generic error or the offline case.
    /// </summary>
    private string Title(bool offline) => !offline
        ? T("SomethingWentWrong", "Something went wrong")
        : T("OfflineTitle", "Can't reach the server");

    private string Detail(bool offline) => !offline
        ? T("SomethingWentWrongDetail", "The app hit an unexpected error. The crash report has been sent so we can fix it.")
        : T("OfflineDetail", "We couldn't reach Cyvidex. Check your internet connection and try again.");

    /// <summary>
    /// Renders the child content, or on error either a bounded card for
    /// <see cref="ErrorBoundaryScope.Page"/> or a full-viewport fallback otherwise.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        // Sequence numbers must stay constant per source location for render diffing. The page
        // branch uses 1–33 and the full-viewport branch 34–49, so the two never share numbers.
        if (CurrentException is null)
        {
            __builder.AddContent(0, ChildContent);
            return;
        }

        if (Scope == ErrorBoundaryScope.Page)
        {
            __builder.OpenElement(1, "div");
            __builder.AddAttribute(2, "data-testid", "page-error-boundary");
            __builder.AddAttribute(3, "class", "d-flex justify-center py-8");
            __builder.OpenComponent<MudPaper>(4);
            __builder.AddComponentParameter(5, nameof(MudPaper.Class), "pa-6");
            __builder.AddComponentParameter(6, nameof(MudPaper.Elevation), 1);
            __builder.AddComponentParameter(7, nameof(MudPaper.Style), "max-width: 520px; width: 100%;");
            __builder.AddAttribute(8, "ChildContent", (RenderFragment)(__builder2 =>
            {
                __builder2.OpenElement(9, "div");
                __builder2.AddAttribute(10, "class", "d-flex flex-column align-center gap-3");
                __builder2.AddAttribute(11, "style", "text-align: center;");
                __builder2.OpenComponent<MudIcon>(12);
                __builder2.AddComponentParameter(13, nameof(MudIcon.Icon), Offline
                    ? "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19.35 10.04C18.67 6.59 15.64 4 12 4c-1.48 0-2.85.43-4.01 1.17l1.46 1.46C10.21 6.23 11.08 6 12 6c3.04 0 5.5 2.46 5.5 5.5v.5H19c1.66 0 3 1.34 3 3 0 1.13-.64 2.11-1.56 2.62l1.45 1.45C23.16 18.16 24 16.68 24 15c0-2.64-2.05-4.78-4.65-4.96zM3 5.27l2.75 2.74C2.56 8.15 0 10.77 0 14c0 3.31 2.69 6 6 6h11.73l2 2L21 20.73 4.27 4 3 5.27zM7.73 10l8 8H6c-2.21 0-4-1.79-4-4s1.79-4 4-4h1.73z\"/>"
                    : "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M11 15h2v2h-2zm0-8h2v6h-2zm.99-5C6.47 2 2 6.48 2 12s4.47 10 9.99 10C17.52 22 22 17.52 22 12S17.52 2 11.99 2zM12 20c-4.42 0-8-3.58-8-8s3.58-8 8-8 8 3.58 8 8-3.58 8-8 8z\"/>");
                __builder2.AddComponentParameter(14, nameof(MudIcon.Color), Offline ? Color.Warning : Color.Error);
                __builder2.AddComponentParameter(15, nameof(MudIcon.Size), Size.Large);
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(16, "\r\n                ");
                __builder2.OpenComponent<MudText>(17);
                __builder2.AddComponentParameter(18, nameof(MudText.Typo), Typo.h6);
                __builder2.AddAttribute(19, "ChildContent", (RenderFragment)(__builder3 =>
                {
                    __builder3.AddContent(20, Title(Offline));
                }));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(21, "\r\n                ");
                __builder2.OpenComponent<MudText>(22);
                __builder2.AddComponentParameter(23, nameof(MudText.Typo), Typo.body2);
                __builder2.AddComponentParameter(24, "Class", "mud-text-secondary");
                __builder2.AddAttribute(25, "ChildContent", (RenderFragment)(__builder3 =>
                {
                    __builder3.AddContent(26, Detail(Offline));
                }));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(27, "\r\n                ");
                __builder2.OpenComponent<MudButton>(28);
                __builder2.AddComponentParameter(29, nameof(MudButton.Variant), Variant.Filled);
                __builder2.AddComponentParameter(30, nameof(MudButton.Color), Color.Primary);
                // Passing this as the receiver makes the click re-render the boundary after Reset
                // clears the error.
                __builder2.AddComponentParameter(31, nameof(MudButton.OnClick), EventCallback.Factory.Create<MouseEventArgs>(this, () => Reset()));
                __builder2.AddAttribute(32, "ChildContent", (RenderFragment)(__builder3 =>
                {
                    __builder3.AddContent(33, T("TryAgain", "Try again"));
                }));
                __builder2.CloseComponent();
                __builder2.CloseElement();
            }));
            __builder.CloseComponent();
            __builder.CloseElement();
            return;
        }

        // This fallback uses only plain elements with inline styles and no MudBlazor components.
        __builder.OpenElement(34, "div");
        __builder.AddAttribute(35, "data-testid", "app-error-boundary");
        __builder.AddAttribute(36, "style", "position: fixed; inset: 0; background: #ffffff; display: flex; flex-direction: column; align-items: center; justify-content: center; padding: 32px; font-family: 'Quicksand', system-ui, -apple-system, sans-serif; text-align: center;");
        __builder.AddMarkupContent(37, "<img src=\"_content/Cyvidex.App.Shared/img/cyvidex-logo.svg\" alt=\"Cyvidex\" style=\"max-width: 240px; width: 60%; height: auto; margin-bottom: 32px;\">\r\n        ");
        __builder.OpenElement(38, "h1");
        __builder.AddAttribute(39, "style", "font-size: 24px; font-weight: 600; color: #285b6e; margin: 0 0 12px 0;");
        __builder.AddContent(40, Title(Offline));
        __builder.CloseElement();
        __builder.AddMarkupContent(41, "\r\n        ");
        __builder.OpenElement(42, "p");
        __builder.AddAttribute(43, "style", "font-size: 16px; color: #285b6e; opacity: 0.75; margin: 0 0 24px 0; max-width: 480px;");
        __builder.AddContent(44, Detail(Offline));
        __builder.CloseElement();
        __builder.AddMarkupContent(45, "\r\n        ");
        __builder.OpenElement(46, "button");
        __builder.AddAttribute(47, "style", "padding: 12px 24px; font: inherit; font-weight: 600; color: #ffffff; background: #4295d1; border: none; border-radius: 8px; cursor: pointer;");
        __builder.AddAttribute(48, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Reset()));
        __builder.AddContent(49, T("TryAgain", "Try again"));
        __builder.CloseElement();
        __builder.CloseElement();
    }

    /// <summary>
    /// Walk the exception and its inner chain for a class that means "the network/API is
    /// unreachable", as opposed to a code defect: <see cref="HttpRequestException"/> or
    /// <see cref="SocketException"/>.
    /// </summary>
    internal static bool IsNetworkFailure(Exception? ex)
    {
        // Only the first inner exception is followed, so for an AggregateException any later inner
        // exceptions are never inspected. A null input returns false.
        for (var e = ex; e is not null; e = e.InnerException)
        {
            // Only these two types count as unreachable. Any other exception, such as a
            // TaskCanceledException, is treated as a defect and reported.
            if (e is HttpRequestException or SocketException)
            {
                return true;
            }
        }
        return false;
    }

    private void Report(Exception ex, bool offline)
    {
        // Per-process dedupe on type, message and the first stack line: surface each
        // distinct failure once and stay quiet on repeats.
        var signature = $"{ex.GetType().FullName}|{ex.Message}|{ex.StackTrace?.Split('\n').FirstOrDefault()}";
        // Dedupe runs before the offline check, so repeated network failures are not logged again
        // either.
        if (!_seenSignatures.Add(signature))
        {
            return;
        }

        if (offline)
        {
            _log?.LogInformation("Error boundary ({Scope}) caught an unreachable-API failure ({ExceptionType}); showing the offline card. Not reported to Sentry.", Scope, ex.GetType().Name);
            return;
        }

        // The tags and level go on the scope for this event only and do not change the hub's
        // shared scope.
        _hub.CaptureEvent(new SentryEvent(ex), scope =>
        {
            scope.SetTag("source", "blazor-error-boundary");
            scope.SetTag("boundary.scope", Scope.ToString());
            scope.Level = SentryLevel.Error;
        });
    }

    private void Reset()
    {
        // Recover first so the child content renders again. Clearing afterwards lets the same
        // failure be reported again if it recurs on retry.
        Recover();
        _seenSignatures.Clear();
    }
}
