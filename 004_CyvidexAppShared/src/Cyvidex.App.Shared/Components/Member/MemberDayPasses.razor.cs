/*
 * Renders a member page with two panels: the day-pass options on sale and the member's passes
 * whose status is Active. On initialization both lists are fetched at the same time through the
 * API client for OrgId. Each load has its own loading and error flags, which the render methods
 * check in the order loading, error, empty, list. Buying an option asks the API for a checkout URL
 * and navigates to it with a full page load. A pass with a credential id gets a show-PIN button
 * that fetches the value into a dictionary; the card then renders that value with a hide button
 * that removes it. One busy flag disables the show buttons on all cards while a reveal call is
 * running.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Services;
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;
using MemberDayPassesResource = Cyvidex.App.Shared.Resources.Components.Member.MemberDayPasses;

namespace Cyvidex.App.Shared.Components.Member;

/// <summary>
/// Member-portal Day (and multi-day / week / month) pass purchase + the member's own
/// active passes shown with their validity window and a non-blocking PIN reveal/hide toggle.
/// </summary>
/// <remarks>
/// The reveal call's response persists ONLY in a render-local Dictionary keyed by the
/// pass's credential id; hiding removes it, so the value is not rendered again once hidden.
/// </remarks>
public class MemberDayPasses : ComponentBase
{
    /// <summary>
    /// Used by both loads and by checkout, and read only in OnInitializedAsync, which runs once per
    /// component instance. Setting a new value later does not reload either list.
    /// </summary>
    [Parameter]
    public Guid OrgId { get; set; }

    [Inject]
    private IStringLocalizer<MemberDayPassesResource> L { get; set; }

    [Inject]
    private ISnackbar Snackbar { get; set; }

    [Inject]
    private NavigationManager Nav { get; set; }

    [Inject]
    private ICyvidexApiClient Api { get; set; }

    /// <summary>
    /// Starts true because Blazor renders once before the awaited loads finish. Without it, that
    /// first render would show the empty-options message instead of the progress bar.
    /// </summary>
    private bool _optionsLoading = true;
    private bool _optionsLoadError;
    /// <summary>
    /// Starts as an empty array, and a null API result is also mapped to empty, so the Count check
    /// in BuildBuySection never meets null.
    /// </summary>
    private IReadOnlyList<DayPassOptionDto> _options = Array.Empty<DayPassOptionDto>();

    private bool _passesLoading = true;
    private bool _passesLoadError;
    /// <summary>
    /// After a successful load this holds only passes with Active status, because LoadPassesAsync
    /// filters out the others.
    /// </summary>
    private IReadOnlyList<MyDayPassDto> _activePasses = Array.Empty<MyDayPassDto>();

    /// <summary>
    /// The key is the credential id, not the pass id. Two passes that share a credential id would
    /// therefore show and hide their PIN together.
    /// </summary>
    private readonly Dictionary<Guid, string> _revealed = new();
    /// <summary>
    /// One flag shared by every pass card, not one per credential.
    /// </summary>
    private bool _revealBusy;

    protected override async Task OnInitializedAsync()
    {
        // Each load catches its own exceptions, so a failure in one does not stop the other from
        // finishing. WhenAll completes once both are done, and the component then renders with the
        // final state of both.
        await Task.WhenAll(LoadOptionsAsync(), LoadPassesAsync());
    }

    /// <summary>
    /// Sequence numbers are fixed for each position in the code, so the diffing can match frames
    /// between renders. Each RenderFragment lambda gets its own builder, which is why the numbering
    /// in a nested fragment is separate from the outer one.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudGrid>(0);
        builder.AddComponentParameter(1, "Spacing", 3);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(grid =>
        {
            grid.OpenComponent<MudItem>(3);
            grid.AddComponentParameter(4, "xs", 12);
            grid.AddAttribute(5, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<MudPaper>(6);
                item.AddComponentParameter(7, "Class", "pa-5");
                item.AddComponentParameter(8, "Elevation", 2);
                item.AddComponentParameter(9, "Style", "border-radius:16px;");
                item.AddComponentParameter(10, "data-testid", "day-pass-buy-card");
                // A method group used as a RenderFragment runs again on every render, so it always
                // reads the current loading, error and option fields.
                item.AddAttribute(11, "ChildContent", (RenderFragment)BuildBuySection);
                item.CloseComponent();
            }));
            grid.CloseComponent();
            grid.AddMarkupContent(71, "\r\n\r\n    ");
            grid.OpenComponent<MudItem>(72);
            grid.AddComponentParameter(73, "xs", 12);
            grid.AddAttribute(74, "ChildContent", (RenderFragment)BuildPassesSection);
            grid.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void BuildBuySection(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudText>(12);
        builder.AddComponentParameter(13, "Typo", Typo.subtitle1);
        builder.AddComponentParameter(14, "Style", "font-weight:600;");
        builder.AddComponentParameter(15, "Class", "mb-3");
        builder.AddAttribute(16, "ChildContent", (RenderFragment)(text => text.AddContent(17, L["BuyTitle"])));
        builder.CloseComponent();

        // Loading takes priority over error, and error over empty. An error therefore never shows
        // together with a stale empty message.
        if (_optionsLoading)
        {
            builder.OpenComponent<MudProgressLinear>(18);
            builder.AddComponentParameter(19, "Indeterminate", true);
            builder.AddComponentParameter(20, "Color", Color.Primary);
            builder.CloseComponent();
        }
        else if (_optionsLoadError)
        {
            builder.OpenComponent<MudAlert>(21);
            builder.AddComponentParameter(22, "Severity", Severity.Error);
            builder.AddComponentParameter(23, "data-testid", "day-pass-buy-load-error");
            builder.AddAttribute(24, "ChildContent", (RenderFragment)(alert => alert.AddContent(25, L["BuyLoadError"])));
            builder.CloseComponent();
        }
        else if (_options.Count == 0)
        {
            builder.OpenComponent<MudText>(26);
            builder.AddComponentParameter(27, "Typo", Typo.body2);
            builder.AddComponentParameter(28, "Class", "mud-text-secondary");
            builder.AddComponentParameter(29, "data-testid", "day-pass-buy-empty");
            builder.AddAttribute(30, "ChildContent", (RenderFragment)(text => text.AddContent(31, L["BuyEmpty"])));
            builder.CloseComponent();
        }
        else
        {
            builder.OpenComponent<MudGrid>(32);
            builder.AddComponentParameter(33, "Spacing", 2);
            builder.AddAttribute(34, "ChildContent", (RenderFragment)(grid =>
            {
                // A foreach loop variable is a fresh variable on each pass, so every card and
                // button lambda captures its own option.
                foreach (var option in _options)
                {
                    grid.OpenComponent<MudItem>(35);
                    grid.AddComponentParameter(36, "xs", 12);
                    grid.AddComponentParameter(37, "sm", 6);
                    grid.AddComponentParameter(38, "md", 4);
                    grid.AddAttribute(39, "ChildContent", (RenderFragment)(item => BuildOptionCard(item, option)));
                    grid.CloseComponent();
                }
            }));
            builder.CloseComponent();
        }
    }

    private void BuildOptionCard(RenderTreeBuilder builder, DayPassOptionDto option)
    {
        builder.OpenComponent<MudPaper>(40);
        builder.AddComponentParameter(41, "Outlined", true);
        builder.AddComponentParameter(42, "Class", "pa-4");
        builder.AddComponentParameter(43, "Style", "border-radius:10px;");
        builder.AddAttribute(44, "ChildContent", (RenderFragment)(card =>
        {
            card.OpenComponent<MudText>(45);
            card.AddComponentParameter(46, "Typo", Typo.subtitle2);
            card.AddComponentParameter(47, "Style", "font-weight:600;");
            card.AddComponentParameter(48, "Class", "mb-1");
            card.AddAttribute(49, "ChildContent", (RenderFragment)(text => text.AddContent(50, option.Name)));
            card.CloseComponent();
            card.AddMarkupContent(51, "\r\n                                ");
            card.OpenComponent<MudText>(52);
            card.AddComponentParameter(53, "Typo", Typo.body2);
            card.AddComponentParameter(54, "Class", "mb-1");
            // The price comes as a minor-unit integer plus a currency code; FormatPrice turns it
            // into display text, for example 1999 USD into "$19.99".
            card.AddAttribute(55, "ChildContent", (RenderFragment)(text => text.AddContent(56, FormatPrice(option.PriceCents, option.Currency))));
            card.CloseComponent();
            card.AddMarkupContent(57, "\r\n                                ");
            card.OpenComponent<MudText>(58);
            card.AddComponentParameter(59, "Typo", Typo.button);
            card.AddComponentParameter(60, "Class", "mb-2 mud-text-secondary");
            // The day count is passed as a format argument to the localized string, so the
            // resource text decides wording and plurals.
            card.AddAttribute(61, "ChildContent", (RenderFragment)(text => text.AddContent(62, L["BuyDuration", option.DurationDays])));
            card.CloseComponent();
            card.AddMarkupContent(63, "\r\n                                ");
            card.OpenComponent<MudButton>(64);
            card.AddComponentParameter(65, "Variant", Variant.Filled);
            card.AddComponentParameter(66, "Color", Color.Primary);
            // Because the callback is created with this component as receiver, the component
            // re-renders after CheckoutAsync finishes. That render picks up any snackbar or
            // navigation state.
            card.AddComponentParameter(67, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => CheckoutAsync(option)));
            // The option id makes each buy button's test id unique.
            card.AddComponentParameter(68, "data-testid", $"day-pass-buy-{option.Id}");
            card.AddAttribute(69, "ChildContent", (RenderFragment)(button => button.AddContent(70, L["BuyButton"])));
            card.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void BuildPassesSection(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudText>(75);
        builder.AddComponentParameter(76, "Typo", Typo.subtitle1);
        builder.AddComponentParameter(77, "Style", "font-weight:600;");
        builder.AddComponentParameter(78, "Class", "mb-3");
        builder.AddAttribute(79, "ChildContent", (RenderFragment)(text => text.AddContent(80, L["YourTitle"])));
        builder.CloseComponent();

        if (_passesLoading)
        {
            builder.OpenComponent<MudProgressLinear>(81);
            builder.AddComponentParameter(82, "Indeterminate", true);
            builder.AddComponentParameter(83, "Color", Color.Primary);
            builder.CloseComponent();
        }
        else if (_passesLoadError)
        {
            builder.OpenComponent<MudAlert>(84);
            builder.AddComponentParameter(85, "Severity", Severity.Error);
            builder.AddComponentParameter(86, "data-testid", "day-pass-your-load-error");
            builder.AddAttribute(87, "ChildContent", (RenderFragment)(alert => alert.AddContent(88, L["YourLoadError"])));
            builder.CloseComponent();
        }
        else if (_activePasses.Count == 0)
        {
            builder.OpenComponent<MudText>(89);
            builder.AddComponentParameter(90, "Typo", Typo.body2);
            builder.AddComponentParameter(91, "Class", "mud-text-secondary");
            builder.AddComponentParameter(92, "data-testid", "day-pass-your-empty");
            builder.AddAttribute(93, "ChildContent", (RenderFragment)(text => text.AddContent(94, L["YourEmpty"])));
            builder.CloseComponent();
        }
        else
        {
            // One card per Active pass, in the order the API returned them.
            foreach (var pass in _activePasses)
            {
                builder.OpenComponent<MudPaper>(95);
                builder.AddComponentParameter(96, "Class", "pa-5 mb-3");
                builder.AddComponentParameter(97, "Elevation", 2);
                builder.AddComponentParameter(98, "Style", "border-radius:16px;");
                builder.AddComponentParameter(99, "data-testid", "your-day-pass");
                builder.AddAttribute(100, "ChildContent", (RenderFragment)(card => BuildPassCard(card, pass)));
                builder.CloseComponent();
            }
        }
    }

    private void BuildPassCard(RenderTreeBuilder builder, MyDayPassDto pass)
    {
        builder.OpenComponent<MudText>(101);
        builder.AddComponentParameter(102, "Typo", Typo.subtitle1);
        builder.AddComponentParameter(103, "Style", "font-weight:600;");
        builder.AddComponentParameter(104, "Class", "mb-2");
        builder.AddAttribute(105, "ChildContent", (RenderFragment)(text => text.AddContent(106, pass.OptionName)));
        builder.CloseComponent();
        builder.AddMarkupContent(107, "\r\n                    ");
        builder.OpenComponent<MudText>(108);
        builder.AddComponentParameter(109, "Typo", Typo.body2);
        builder.AddComponentParameter(110, "Class", "mb-2");
        builder.AddComponentParameter(111, "data-testid", $"your-day-pass-window-{pass.Id}");
        builder.AddAttribute(112, "ChildContent", (RenderFragment)(text => text.AddContent(113,
            L["YourValidWindow", FormatWindowEdge(pass.ValidFrom), FormatWindowEdge(pass.ValidTo)])));
        builder.CloseComponent();

        // A pass with no credential shows only its name and validity window, with no PIN controls.
        if (!pass.CredentialId.HasValue)
        {
            return;
        }

        var credentialId = pass.CredentialId.Value;
        // If a PIN is cached for this credential, the card renders the value with a hide button
        // and returns early. Otherwise it falls through to the show button below.
        if (_revealed.TryGetValue(credentialId, out var pin))
        {
            builder.OpenElement(114, "div");
            builder.AddAttribute(115, "class", "d-flex align-center gap-2 mt-1");
            builder.OpenComponent<MudText>(116);
            builder.AddComponentParameter(117, "Typo", Typo.body1);
            builder.AddComponentParameter(118, "data-testid", $"day-pass-pin-{pass.Id}");
            builder.AddAttribute(119, "ChildContent", (RenderFragment)(text => text.AddContent(120, pin)));
            builder.CloseComponent();
            builder.AddMarkupContent(121, "\r\n                                ");
            builder.OpenComponent<MudButton>(122);
            builder.AddComponentParameter(123, "Size", Size.Small);
            builder.AddComponentParameter(124, "Variant", Variant.Text);
            builder.AddComponentParameter(125, "data-testid", $"day-pass-hide-pin-{pass.Id}");
            // HidePin is synchronous. The callback's re-render is what removes the PIN text from
            // the page.
            builder.AddComponentParameter(126, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => HidePin(credentialId)));
            builder.AddAttribute(127, "ChildContent", (RenderFragment)(button => button.AddContent(128, L["HidePin"])));
            builder.CloseComponent();
            builder.CloseElement();
            return;
        }

        builder.OpenComponent<MudButton>(129);
        builder.AddComponentParameter(130, "Size", Size.Small);
        builder.AddComponentParameter(131, "Variant", Variant.Outlined);
        builder.AddComponentParameter(132, "Color", Color.Primary);
        // While any reveal is running, the show buttons on all cards are disabled, not only the
        // one that was clicked.
        builder.AddComponentParameter(133, "Disabled", _revealBusy);
        builder.AddComponentParameter(134, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => RevealAsync(credentialId)));
        builder.AddComponentParameter(135, "data-testid", $"day-pass-show-pin-{pass.Id}");
        builder.AddAttribute(136, "ChildContent", (RenderFragment)(button => button.AddContent(137, L["ShowPin"])));
        builder.CloseComponent();
    }

    private async Task LoadOptionsAsync()
    {
        // The flags are reset first so that any call to this method begins in the loading state
        // with no old error.
        _optionsLoading = true;
        _optionsLoadError = false;
        try
        {
            var options = await Api.GetMemberDayPassOptionsAsync(OrgId);
            // A null response is treated like an empty list, so the section shows the empty
            // message rather than the error alert.
            _options = options ?? Array.Empty<DayPassOptionDto>();
        }
        catch (Exception)
        {
            // Any exception, of whatever type, leads to the error alert. The exception itself is
            // not kept.
            _optionsLoadError = true;
        }
        finally
        {
            // Runs on success and on failure alike, so the section never stays stuck on the
            // progress bar.
            _optionsLoading = false;
        }
    }

    private async Task LoadPassesAsync()
    {
        _passesLoading = true;
        _passesLoadError = false;
        try
        {
            var passes = await Api.GetMyDayPassesAsync(OrgId);
            // Example: a response with one Active pass and two passes in another status leaves one
            // entry here, and so one card.
            _activePasses = (passes ?? Array.Empty<MyDayPassDto>())
                .Where(p => p.Status == DayPassStatus.Active)
                .ToList();
        }
        catch (Exception)
        {
            _passesLoadError = true;
        }
        finally
        {
            _passesLoading = false;
        }
    }

    private async Task CheckoutAsync(DayPassOptionDto option)
    {
        try
        {
            // A null URL means the checkout could not be started for this option.
            var result = await Api.StartDayPassCheckoutAsync(OrgId, new StartDayPassCheckoutDto(option.Id));
            // A null result and a null URL both end here, with the same snackbar that an exception
            // produces.
            if (result?.Url == null)
            {
                Snackbar.Add(L["CheckoutUnavailable"], Severity.Error);
                return;
            }
            // forceLoad makes the browser do a full page load to the URL instead of routing inside
            // the app.
            Nav.NavigateTo(result.Url, forceLoad: true);
        }
        catch (Exception)
        {
            Snackbar.Add(L["CheckoutUnavailable"], Severity.Error);
        }
    }

    private async Task RevealAsync(Guid credentialId)
    {
        // This guard catches a second click that arrives before the disabled state has rendered.
        if (_revealBusy)
        {
            return;
        }
        _revealBusy = true;
        try
        {
            // If the result is null, nothing is stored. The show button appears again and no
            // message is given.
            var reveal = await Api.RevealMyCredentialAsync(credentialId);
            if (reveal != null)
            {
                // RESPONSE-LOCAL ONLY — removed again on hide.
                _revealed[credentialId] = reveal.Value;
            }
        }
        catch (Exception)
        {
            // Only exceptions produce this message. A null result, handled above, is silent.
            Snackbar.Add(L["RevealFailed"], Severity.Error);
        }
        finally
        {
            // Runs on every path, so the show buttons are enabled again even after a failure.
            _revealBusy = false;
        }
    }

    /// <summary>
    /// Removing a key that is not present does nothing, so a repeated hide click is harmless.
    /// </summary>
    private void HidePin(Guid credentialId)
        => _revealed.Remove(credentialId);

    // Minor-unit integer + ISO currency to a two-decimal currency display.
    private static string FormatPrice(int cents, string currency)
    {
        // The code is matched exactly and with case. For example, "EUR" uses de-DE, where 1250
        // becomes "12,50 €", but "eur" falls through to the fallback.
        var culture = currency switch
        {
            "EUR" => CultureInfo.GetCultureInfo("de-DE"),
            "GBP" => CultureInfo.GetCultureInfo("en-GB"),
            "USD" => CultureInfo.GetCultureInfo("en-US"),
            _ => null,
        };
        if (culture == null)
        {
            // Fallback for any other code: "CHF" with 123456 becomes "CHF 1,234.56". Dividing by
            // 100m keeps the cents, where integer division would drop them.
            return $"{currency} {(cents / 100m).ToString("N2", CultureInfo.InvariantCulture)}";
        }
        // C2 uses the chosen culture's symbol and separators. For example, 1999 gives "$19.99" for
        // USD and "£19.99" for GBP.
        return (cents / 100m).ToString("C2", culture);
    }

    /// <summary>
    /// Converts to the local time zone of the process running the code, then applies the current
    /// culture's short date and time pattern. A null value becomes an em dash.
    /// </summary>
    private static string FormatWindowEdge(DateTimeOffset? value)
        => value?.ToLocalTime().ToString("g") ?? "—";
}
