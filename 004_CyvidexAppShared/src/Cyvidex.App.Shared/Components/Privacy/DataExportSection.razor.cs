/*
 * Lists the user's data export requests and lets them ask for a new one. OnInitializedAsync loads
 * the list once through LoadAsync. RequestExport posts a request, picks a snackbar from the
 * response status, then reloads the list whatever the status was, so a new row can appear without
 * polling. For a 429 response, ParseRateLimitKindAsync reads the body to choose between two
 * localized messages. _requesting disables the Request button during the call, and RenderExportRow
 * draws each list row, adding a download button only for ready exports that have a URL.
 */
using System.Net;
using System.Text.Json;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using MudBlazor;
using Cyvidex.App.Shared.Services;
using Cyvidex.Shared.Dtos.Privacy;

namespace Cyvidex.App.Shared.Components.Privacy;

/// <summary>
/// Profile panel for the privacy-gated data export endpoint.
/// A "Request" button POSTs and shows a toast (success, rate-limit
/// kind, in-flight, or generic error). A list below shows the user's
/// most recent exports with download links once they're ready.
/// No polling — the user clicks again to see updated status.
/// </summary>
public class DataExportSection : ComponentBase
{
    [Inject] private ILogger<DataExportSection> Logger { get; set; } = default!;
    [Inject] private IStringLocalizer<Cyvidex.App.Shared.Resources.Components.Privacy.DataExportSection> L { get; set; } = default!;
    [Inject] private ISnackbar Snackbar { get; set; } = default!;
    [Inject] private ICyvidexApiClient Api { get; set; } = default!;

    /// <summary>
    /// True only while RequestExport runs; bound to the Request button's Disabled parameter.
    /// </summary>
    private bool _requesting;
    /// <summary>
    /// Always replaced as a whole, never edited in place. It starts empty, so the list section
    /// stays hidden until LoadAsync returns rows.
    /// </summary>
    private List<DataExportRequestDto> _exports = new();

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudPaper>(0);
        builder.AddComponentParameter(1, "Class", "pa-6 mb-4");
        builder.AddComponentParameter(2, "Elevation", 1);
        builder.AddComponentParameter(3, "ChildContent", (RenderFragment)(card =>
        {
            card.OpenComponent<MudText>(4);
            card.AddComponentParameter(5, "Typo", Typo.h6);
            card.AddComponentParameter(6, "Class", "mb-2");
            card.AddComponentParameter(7, "ChildContent", (RenderFragment)(title => title.AddContent(8, L["Title"].Value)));
            card.CloseComponent();

            card.OpenComponent<MudText>(10);
            card.AddComponentParameter(11, "Class", "mud-text-secondary mb-4");
            card.AddComponentParameter(12, "ChildContent", (RenderFragment)(text => text.AddContent(13, L["Description"].Value)));
            card.CloseComponent();

            card.OpenComponent<MudButton>(15);
            card.AddComponentParameter(16, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, RequestExport));
            card.AddComponentParameter(17, "Disabled", _requesting);
            card.AddComponentParameter(18, "Color", Color.Primary);
            card.AddComponentParameter(19, "Variant", Variant.Filled);
            card.AddComponentParameter(20, "StartIcon", "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M5,20h14v-2H5V20z M19,9h-4V3H9v6H5l7,7L19,9z\"/></g>");
            card.AddComponentParameter(21, "data-testid", "data-export-new");
            card.AddComponentParameter(22, "ChildContent", (RenderFragment)(label => label.AddContent(23, L["Request"].Value)));
            card.CloseComponent();

            // The divider, heading and list are skipped entirely when there are no exports.
            if (_exports.Count > 0)
            {
                card.OpenComponent<MudDivider>(24);
                card.AddComponentParameter(25, "Class", "my-4");
                card.CloseComponent();

                card.OpenComponent<MudText>(27);
                card.AddComponentParameter(28, "Typo", Typo.subtitle2);
                card.AddComponentParameter(29, "Class", "mb-2");
                card.AddComponentParameter(30, "ChildContent", (RenderFragment)(text => text.AddContent(31, L["Recent"].Value)));
                card.CloseComponent();

                card.OpenComponent<MudList<DataExportRequestDto>>(33);
                card.AddComponentParameter(34, "Dense", true);
                card.AddComponentParameter(35, "ChildContent", (RenderFragment)(list =>
                {
                    foreach (var export in _exports)
                    {
                        // Every row reuses sequence 36 inside the loop, and no key is set, so rows
                        // are matched by position between renders.
                        list.OpenComponent<MudListItem<DataExportRequestDto>>(36);
                        list.AddComponentParameter(37, "data-testid", "data-export-row");
                        // The lambda captures the foreach variable, which is a fresh variable on
                        // each iteration, so each row renders its own export.
                        list.AddComponentParameter(38, "ChildContent", (RenderFragment)(row => RenderExportRow(row, export)));
                        list.CloseComponent();
                    }
                }));
                card.CloseComponent();
            }
        }));
        builder.CloseComponent();
    }

    private void RenderExportRow(RenderTreeBuilder row, DataExportRequestDto export)
    {
        row.OpenElement(39, "div");
        row.AddAttribute(40, "class", "d-flex align-center justify-space-between gap-2");

        row.OpenComponent<MudText>(41);
        row.AddComponentParameter(42, "ChildContent", (RenderFragment)(text =>
        {
            // Requested time is shown in local time to the minute.
            text.AddContent(43, export.RequestedAt.ToLocalTime().ToString("yyyy-MM-dd HH:mm"));
            // Added as raw markup, so the dash and its spaces are emitted unescaped.
            text.AddMarkupContent(44, " — ");
            // The status is shown as the raw server string, not a localized text.
            text.AddContent(45, export.Status);
        }));
        row.CloseComponent();

        // The status is compared case-insensitively, so "ready" or "READY" both qualify. A null or
        // empty URL hides the button even when the export is ready.
        if (string.Equals(export.Status, "Ready", StringComparison.OrdinalIgnoreCase) && !string.IsNullOrEmpty(export.DownloadUrl))
        {
            row.OpenComponent<MudButton>(46);
            row.AddComponentParameter(47, "Href", export.DownloadUrl);
            // Opens the download in a new browser tab or window.
            row.AddComponentParameter(48, "Target", "_blank");
            row.AddComponentParameter(49, "Size", Size.Small);
            row.AddComponentParameter(50, "Variant", Variant.Outlined);
            row.AddComponentParameter(51, "StartIcon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19.35 10.04C18.67 6.59 15.64 4 12 4 9.11 4 6.6 5.64 5.35 8.04 2.34 8.36 0 10.91 0 14c0 3.31 2.69 6 6 6h13c2.76 0 5-2.24 5-5 0-2.64-2.05-4.78-4.65-4.96zM17 13l-5 5-5-5h3V9h4v4h3z\"/>");
            row.AddComponentParameter(52, "data-testid", "data-export-download");
            row.AddComponentParameter(53, "ChildContent", (RenderFragment)(label => label.AddContent(54, L["Download"].Value)));
            row.CloseComponent();
        }

        row.CloseElement();
    }

    protected override async Task OnInitializedAsync()
    {
        await LoadAsync().ConfigureAwait(false);
    }

    private async Task LoadAsync()
    {
        try
        {
            var rows = await Api.ListMyExportsAsync().ConfigureAwait(false);
            // Copied into a list so the render loop enumerates a fixed collection.
            _exports = rows.ToList();
        }
        catch (Exception ex)
        {
            // Any failure leaves an empty list instead of failing initialization or the request
            // flow; only a warning is logged.
            Logger.LogWarning(ex, "Privacy.DataExport.UI failed to load export list");
            _exports = new();
        }
    }

    private async Task RequestExport()
    {
        _requesting = true;
        try
        {
            var resp = await Api.RequestMyExportAsync().ConfigureAwait(false);

            if (resp.IsSuccessStatusCode)
            {
                Logger.LogInformation("Privacy.DataExport.UI data export requested; status {StatusCode}", (int)resp.StatusCode);
                Snackbar.Add(L["RequestedSnackbar"], Severity.Success);
            }
            else if (resp.StatusCode == HttpStatusCode.TooManyRequests)
            {
                var kind = await ParseRateLimitKindAsync(resp).ConfigureAwait(false);
                Logger.LogWarning("Privacy.DataExport.UI data export rate-limited; status {StatusCode}", (int)resp.StatusCode);
                // kind is a resource key, so this looks up either DailyLimitSnackbar or
                // InFlightSnackbar.
                Snackbar.Add(L[kind], Severity.Warning);
            }
            else
            {
                Logger.LogError("Privacy.DataExport.UI data export request failed; status {StatusCode}", (int)resp.StatusCode);
                Snackbar.Add(L["ErrorSnackbar"], Severity.Error);
            }

            // The reload runs after success and failure alike. LoadAsync catches its own
            // exceptions, so it cannot reach the catch below.
            await LoadAsync().ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            // Reached when the request call itself throws; the list is then not reloaded.
            Logger.LogError(ex, "Privacy.DataExport.UI data export request threw");
            Snackbar.Add(L["ErrorSnackbar"], Severity.Error);
        }
        finally
        {
            _requesting = false;
        }
    }

    /// <summary>
    /// Returns a localization key, not text. Example: a body of {"code":"DAILY_LIMIT"} matches
    /// case-insensitively and gives DailyLimitSnackbar. A different code, a non-string code, a
    /// missing property, a non-object root (TryGetProperty then throws) or an unparsable body all
    /// give InFlightSnackbar.
    /// </summary>
    private static async Task<string> ParseRateLimitKindAsync(HttpResponseMessage resp)
    {
        try
        {
            // The content stream is disposed when this method ends.
            await using var stream = await resp.Content.ReadAsStreamAsync().ConfigureAwait(false);
            using var doc = await JsonDocument.ParseAsync(stream).ConfigureAwait(false);
            if (doc.RootElement.TryGetProperty("code", out var codeEl) &&
                codeEl.ValueKind == JsonValueKind.String &&
                string.Equals(codeEl.GetString(), "daily_limit", StringComparison.OrdinalIgnoreCase))
            {
                return "DailyLimitSnackbar";
            }
        }
        catch
        {
            // Body wasn't the well-known shape; fall through to the in-flight copy.
        }

        return "InFlightSnackbar";
    }
}
