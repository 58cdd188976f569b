using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using MudBlazor;
using Cyvidex.App.Shared.Components;
using Cyvidex.App.Shared.Components.Dialogs;
using Cyvidex.App.Shared.Localization;
using Cyvidex.App.Shared.Navigation;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Resources.Pages;
using Cyvidex.App.Shared.Services;
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Pages
{
    // The self-serve hub (US2 "documentation"): published Help & FAQ entries for
    // the active gym, grouped by category, searchable, each opening in the
    // markdown viewer. Anonymous per ADR-P01.17 (not under /admin → not in
    // AdminRoutes). Help & FAQ is public — the hub itself never shows a
    // non-localisable name, so no language gate.
    public partial class Help : ComponentBase, IDisposable
    {
        [Inject] private ILogger<Help> Logger { get; set; } = null!;
        [Inject] private IStringLocalizer<Common> CL { get; set; } = null!;
        [Inject] private IStringLocalizer<Cyvidex.App.Shared.Resources.Pages.Help> L { get; set; } = null!;
        [Inject] private NavigationManager Nav { get; set; } = null!;
        [Inject] private IDialogService Dialogs { get; set; } = null!;
        [Inject] private ILanguageProvider Lang { get; set; } = null!;
        [Inject] private IActiveGymState ActiveGym { get; set; } = null!;
        [Inject] private ICyvidexApiClient Api { get; set; } = null!;

        // Marks the pending refetch/re-render as skippable when the page has
        // been navigated away from during a gym switch (zombie-component defence:
        // an awaited chain that resumes after Dispose would otherwise act on a
        // torn-down component).
        private bool _disposed;

        // Never hold a half-built list: keep the last-good set on failure,
        // re-seed only after a successful fetch.
        private List<HelpContentDto> _items = new();
        private string _search = string.Empty;
        private bool _loading = true;

        private string CurrentLang => Lang.CurrentLocale;

        protected override async Task OnInitializedAsync()
        {
            // Subscribe for refresh-on-org-change (ADR-P01.12): re-resolve the
            // entries when the active gym changes. The handler is fire-and-forget
            // on the synchronous event, so a failed recovery fetch keeps the
            // last-good data instead of propagating.
            ActiveGym.Changed += OnGymChanged;
            // Subscribing before the first fetch means a gym switch during that fetch still
            // triggers a refresh.
            await LoadAsync();
        }

        private async Task LoadAsync()
        {
            _loading = true;
            try
            {
                var fetched = await Api.GetHelpContentAsync(
                    CurrentLang, ActiveGym.ActiveGymId);
                // Assigned only after the await succeeds, so a throwing fetch leaves the previous
                // list in place.
                _items = fetched.ToList();
            }
            finally
            {
                // Cleared in finally so the loading state ends even when the fetch throws; the
                // exception still reaches the caller.
                _loading = false;
            }
        }

        /// <summary>
        /// An exception escaping an async void handler has no caller to observe it, so every path
        /// below is caught here.
        /// </summary>
        private async void OnGymChanged()
        {
            if (_disposed)
            {
                return;
            }
            try
            {
                await LoadAsync();
                // Checked again because Dispose can run while the fetch is awaited.
                if (!_disposed)
                {
                    // The Changed event may be raised outside the renderer's context, so the
                    // re-render is marshalled through InvokeAsync.
                    await InvokeAsync(StateHasChanged);
                }
            }
            catch (ObjectDisposedException)
            {
                // Navigated away mid-switch: the awaited chain resumed after
                // Dispose — benign, nothing to keep hydrated any more.
            }
            catch (OperationCanceledException)
            {
                // Circuit torn down during the awaited fetch/StateHasChanged —
                // benign.
            }
            catch (Exception ex)
            {
                // Recovery fetch failed (e.g. API restarting): keep the
                // last-good data already on screen rather than replacing it.
                Logger.LogWarning(ex, "Help: refresh-on-org-change failed; kept last-good");
            }
        }

        // Category-first grouping per spec prose (FAQ/Guide/News/Troubleshooting);
        // order by the enum value. Search filters title + body (per the spec
        // clarification: "matching title/body"); the match lands wherever the
        // grouping puts it.
        private List<IGrouping<HelpCategory, HelpContentDto>> FilteredGroups()
        {
            // A null or whitespace-only search means no filter; "  faq " matches "FAQ" because the
            // term is trimmed and compared case-insensitively.
            var term = _search?.Trim();
            IEnumerable<HelpContentDto> query = _items;
            if (!string.IsNullOrEmpty(term))
            {
                query = query.Where(
                    i => (i.Title?.Contains(term, System.StringComparison.OrdinalIgnoreCase) ?? false) ||
                         (i.BodyMarkdown?.Contains(term, System.StringComparison.OrdinalIgnoreCase) ?? false));
            }

            // Categories with no matching entries produce no group, and an empty list yields no
            // groups at all.
            return query
                .GroupBy(i => i.Category)
                .OrderBy(g => (int)g.Key)
                .ToList();
        }

        // Localized, never the enum member name (ADR-P01.28 / I-L10N-2).
        private string CategoryLabel(HelpCategory category)
        {
            return HelpCategoryLabels.Label(L, category);
        }

        // US3 / FR-8 / FR-12: the hub's ContactSupport entry point opens the
        // multi-capable support ticket wizard.
        private async Task OpenSupportWizardAsync()
        {
            var options = new DialogOptions
            {
                CloseButton = true,
                MaxWidth = MaxWidth.Small,
                FullWidth = true,
            };
            await Dialogs.ShowAsync<SupportTicketWizard>(
                L["ContactSupport"].Value, options);
        }

        public void Dispose()
        {
            // Set before unsubscribing so a handler already past its first check skips the
            // re-render.
            _disposed = true;
            // Unsubscribing stops the gym state from raising events into this component after it
            // is gone.
            ActiveGym.Changed -= OnGymChanged;
        }
    }
}
