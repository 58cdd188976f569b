/*
 * Shows an organisation's sold day passes in an admin card and lets the owner void or refund the
 * active ones. Initialisation and every filter change call LoadAsync, which fetches the list for
 * OrgId and the selected status into _passes and sets _loading and _loadError. BuildRenderTree
 * reads those three fields to pick a progress bar, an error alert, an empty message or a table.
 * The void and refund buttons call the API and then reuse LoadAsync to refresh the table; on
 * failure they raise a snackbar and leave the current rows in place.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Services;
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Components.Gym;

/// <summary>
/// Admin surface of the gym day pass product:
/// sold (and void/refunded) day passes for an organisation, with void / refund actions
/// for the gym owner.
/// </summary>
public class GymDayPassAdmin : ComponentBase
{
    /// <summary>
    /// Read on every API call rather than copied once; a load runs only at initialisation, on a
    /// filter change and after a successful void or refund.
    /// </summary>
    [Parameter] public Guid OrgId { get; set; }
    [Inject] private IStringLocalizer<Common> L { get; set; } = null!;
    [Inject] private ISnackbar Snackbar { get; set; } = null!;
    [Inject] private ICyvidexApiClient Api { get; set; } = null!;

    /// <summary>
    /// Starts true because Blazor renders once before OnInitializedAsync's awaited load finishes;
    /// that first render then shows the progress bar rather than the empty-list message.
    /// </summary>
    private bool _loading = true;
    private bool _loadError;
    /// <summary>
    /// Null means no status filter. The value is passed unchanged to GetSoldDayPassesAsync, and the
    /// select's first item maps to null.
    /// </summary>
    private DayPassStatus? _filter;
    /// <summary>
    /// Kept non-null, starting empty and replaced by an empty array when the API returns null, so
    /// the render code can read Count without a null check.
    /// </summary>
    private IReadOnlyList<AdminDayPassDto> _passes = Array.Empty<AdminDayPassDto>();

    protected override async Task OnInitializedAsync() => await LoadAsync();

    /// <summary>
    /// Shared by initialisation, filtering, void and refund. It catches every exception itself, so
    /// callers never see a load failure and only the flags report it.
    /// </summary>
    private async Task LoadAsync()
    {
        _loading = true;
        // Cleared before each attempt so that a retry after an earlier failure can replace the
        // alert with fresh rows.
        _loadError = false;
        try
        {
            // On failure this assignment never runs and _passes keeps the previous rows, but the
            // render branch for _loadError hides them behind the alert.
            _passes = await Api.GetSoldDayPassesAsync(OrgId, _filter) ?? Array.Empty<AdminDayPassDto>();
        }
        catch (Exception)
        {
            // A failed load shows an inline error and keeps the rest of the admin page working.
            _loadError = true;
        }
        finally
        {
            // Runs on both success and failure, so the progress bar is always replaced by one of
            // the other render branches.
            _loading = false;
        }
    }

    /// <summary>
    /// Called from the select's ValueChanged callback. The select does not write _filter itself, so
    /// this method is the only place the filter changes.
    /// </summary>
    private async Task OnFilterChangedAsync(DayPassStatus? value)
    {
        // Must be assigned before LoadAsync, which reads _filter when it builds the request.
        _filter = value;
        await LoadAsync();
    }

    /// <summary>
    /// Any call that does not throw counts as success. The table is then reloaded so the row shows
    /// its new status and, no longer Active, loses its buttons.
    /// </summary>
    private async Task VoidAsync(Guid id)
    {
        try
        {
            await Api.VoidDayPassAsync(OrgId, id);
            // LoadAsync swallows its own errors, so the catch below only ever reports a failure of
            // VoidDayPassAsync itself.
            await LoadAsync();
        }
        catch (Exception)
        {
            Snackbar.Add(L["AcxSoldPassesVoidFailed"], Severity.Error);
        }
    }

    /// <summary>
    /// Has two failure paths, a false result and a thrown exception, and both show the same
    /// localized snackbar message.
    /// </summary>
    private async Task RefundAsync(Guid id)
    {
        try
        {
            var ok = await Api.RefundDayPassAsync(OrgId, id);
            if (!ok)
            {
                Snackbar.Add(L["AcxSoldPassesRefundFailed"], Severity.Error);
                // Skips the reload on a false result, so the row stays Active and its buttons
                // remain for another attempt.
                return;
            }
            await LoadAsync();
        }
        catch (Exception)
        {
            Snackbar.Add(L["AcxSoldPassesRefundFailed"], Severity.Error);
        }
    }

    /// <summary>
    /// Maps each known status to its resource key, so Refunded gives "AcxDayPassStatusRefunded".
    /// Any value not listed falls through to its enum name, and that name is what the localizer
    /// receives.
    /// </summary>
    private static string StatusKey(DayPassStatus status) => status switch
    {
        DayPassStatus.PendingPayment => "AcxDayPassStatusPendingPayment",
        DayPassStatus.Active => "AcxDayPassStatusActive",
        DayPassStatus.Voided => "AcxDayPassStatusVoided",
        DayPassStatus.Refunded => "AcxDayPassStatusRefunded",
        DayPassStatus.Expired => "AcxDayPassStatusExpired",
        _ => status.ToString()
    };

    /// <summary>
    /// Sequence numbers are fixed per source position so that Blazor's diffing can match frames
    /// between renders. Inside the foreach every row reuses the same numbers, which is how repeated
    /// content is expected to appear.
    /// </summary>
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<MudPaper>(0);
        __builder.AddComponentParameter(1, "Class", (object?)"pa-5");
        __builder.AddComponentParameter(2, "Elevation", (object?)2);
        __builder.AddComponentParameter(3, "Style", (object?)"border-radius:16px;");
        __builder.AddComponentParameter(4, "data-testid", (object?)"day-pass-admin");
        // Everything below is the MudPaper's child content: a header row with title, spacer and
        // filter, followed by exactly one of four state views.
        __builder.AddAttribute(5, "ChildContent", (RenderFragment)((__builder2) =>
        {
            __builder2.OpenElement(6, "div");
            __builder2.AddAttribute(7, "class", "d-flex align-center gap-2 mb-3");
            __builder2.OpenComponent<MudText>(8);
            __builder2.AddComponentParameter(9, "Typo", (object?)global::MudBlazor.Typo.h6);
            __builder2.AddComponentParameter(10, "Style", (object?)"font-weight:600;");
            __builder2.AddAttribute(11, "ChildContent", (RenderFragment)((__builder3) =>
            {
                __builder3.AddContent(12, L["AcxSoldPassesTitle"]);
            }
            ));
            __builder2.CloseComponent();
            __builder2.AddMarkupContent(13, "\r\n        ");
            __builder2.OpenComponent<MudSpacer>(14);
            __builder2.CloseComponent();
            __builder2.AddMarkupContent(15, "\r\n        ");
            // Value and ValueChanged are wired separately, so the displayed selection only changes
            // after OnFilterChangedAsync stores the new value and the component re-renders.
            __builder2.OpenComponent<MudSelect<DayPassStatus?>>(16);
            __builder2.AddComponentParameter(17, "Value", (object?)_filter);
            // Created with this component as the receiver, so Blazor re-renders it after the async
            // handler runs and the reloaded list appears.
            __builder2.AddComponentParameter(18, "ValueChanged", (object?)Microsoft.AspNetCore.Components.EventCallback.Factory.Create<DayPassStatus?>(this, OnFilterChangedAsync));
            __builder2.AddComponentParameter(19, "Variant", (object?)global::MudBlazor.Variant.Outlined);
            __builder2.AddComponentParameter(20, "Margin", (object?)global::MudBlazor.Margin.Dense);
            __builder2.AddComponentParameter(21, "Style", (object?)"min-width:160px;");
            __builder2.AddComponentParameter(22, "data-testid", (object?)"sold-pass-filter");
            __builder2.AddAttribute(23, "ChildContent", (RenderFragment)((__builder3) =>
            {
                __builder3.OpenComponent<MudSelectItem<DayPassStatus?>>(24);
                // Selecting this item yields null, which LoadAsync sends as "no filter" and which
                // returns every status.
                __builder3.AddComponentParameter(25, "Value", (object?)default(DayPassStatus?));
                __builder3.AddAttribute(26, "ChildContent", (RenderFragment)((__builder4) =>
                {
                    __builder4.AddContent(27, L["AcxSoldPassesFilterAll"]);
                }
                ));
                __builder3.CloseComponent();
                __builder3.AddMarkupContent(28, "\r\n            ");
                __builder3.OpenComponent<MudSelectItem<DayPassStatus?>>(29);
                // Each item is cast to the nullable type so its Value matches the select's
                // DayPassStatus? type parameter.
                __builder3.AddComponentParameter(30, "Value", (object?)(DayPassStatus?)DayPassStatus.PendingPayment);
                __builder3.AddAttribute(31, "ChildContent", (RenderFragment)((__builder4) =>
                {
                    __builder4.AddContent(32, L["AcxDayPassStatusPendingPayment"]);
                }
                ));
                __builder3.CloseComponent();
                __builder3.AddMarkupContent(33, "\r\n            ");
                __builder3.OpenComponent<MudSelectItem<DayPassStatus?>>(34);
                __builder3.AddComponentParameter(35, "Value", (object?)(DayPassStatus?)DayPassStatus.Active);
                __builder3.AddAttribute(36, "ChildContent", (RenderFragment)((__builder4) =>
                {
                    __builder4.AddContent(37, L["AcxDayPassStatusActive"]);
                }
                ));
                __builder3.CloseComponent();
                __builder3.AddMarkupContent(38, "\r\n            ");
                __builder3.OpenComponent<MudSelectItem<DayPassStatus?>>(39);
                __builder3.AddComponentParameter(40, "Value", (object?)(DayPassStatus?)DayPassStatus.Voided);
                __builder3.AddAttribute(41, "ChildContent", (RenderFragment)((__builder4) =>
                {
                    __builder4.AddContent(42, L["AcxDayPassStatusVoided"]);
                }
                ));
                __builder3.CloseComponent();
                __builder3.AddMarkupContent(43, "\r\n            ");
                __builder3.OpenComponent<MudSelectItem<DayPassStatus?>>(44);
                __builder3.AddComponentParameter(45, "Value", (object?)(DayPassStatus?)DayPassStatus.Refunded);
                __builder3.AddAttribute(46, "ChildContent", (RenderFragment)((__builder4) =>
                {
                    __builder4.AddContent(47, L["AcxDayPassStatusRefunded"]);
                }
                ));
                __builder3.CloseComponent();
                __builder3.AddMarkupContent(48, "\r\n            ");
                __builder3.OpenComponent<MudSelectItem<DayPassStatus?>>(49);
                __builder3.AddComponentParameter(50, "Value", (object?)(DayPassStatus?)DayPassStatus.Expired);
                __builder3.AddAttribute(51, "ChildContent", (RenderFragment)((__builder4) =>
                {
                    __builder4.AddContent(52, L["AcxDayPassStatusExpired"]);
                }
                ));
                __builder3.CloseComponent();
            }
            ));
            __builder2.CloseComponent();
            __builder2.CloseElement();
            // Checked first, so the bar also shows during a reload while a stale error or list is
            // still in memory. _loadError is already reset by then in any case.
            if (_loading)
            {
                __builder2.OpenComponent<MudProgressLinear>(53);
                __builder2.AddComponentParameter(54, "Indeterminate", (object?)true);
                __builder2.AddComponentParameter(55, "Color", (object?)global::MudBlazor.Color.Primary);
                __builder2.CloseComponent();
            }
            else if (_loadError)
            {
                __builder2.OpenComponent<MudAlert>(56);
                __builder2.AddComponentParameter(57, "Severity", (object?)global::MudBlazor.Severity.Error);
                __builder2.AddComponentParameter(58, "data-testid", (object?)"sold-pass-load-error");
                __builder2.AddAttribute(59, "ChildContent", (RenderFragment)((__builder3) =>
                {
                    __builder3.AddContent(60, L["AcxSoldPassesLoadError"]);
                }
                ));
                __builder2.CloseComponent();
            }
            else if (_passes.Count == 0)
            {
                __builder2.OpenComponent<MudText>(61);
                __builder2.AddComponentParameter(62, "Typo", (object?)global::MudBlazor.Typo.body2);
                __builder2.AddComponentParameter(63, "Class", (object?)"mud-text-secondary");
                __builder2.AddComponentParameter(64, "data-testid", (object?)"sold-pass-empty");
                __builder2.AddAttribute(65, "ChildContent", (RenderFragment)((__builder3) =>
                {
                    __builder3.AddContent(66, L["AcxSoldPassesEmpty"]);
                }
                ));
                __builder2.CloseComponent();
            }
            else
            {
                __builder2.OpenComponent<MudSimpleTable>(67);
                __builder2.AddComponentParameter(68, "Dense", (object?)true);
                __builder2.AddComponentParameter(69, "Hover", (object?)true);
                __builder2.AddAttribute(70, "ChildContent", (RenderFragment)((__builder3) =>
                {
                    __builder3.OpenElement(71, "thead");
                    __builder3.OpenElement(72, "tr");
                    __builder3.OpenElement(73, "th");
                    __builder3.AddContent(74, L["AcxSoldPassesColBuyer"]);
                    __builder3.CloseElement();
                    __builder3.AddMarkupContent(75, "\r\n                    ");
                    __builder3.OpenElement(76, "th");
                    __builder3.AddContent(77, L["AcxSoldPassesColOption"]);
                    __builder3.CloseElement();
                    __builder3.AddMarkupContent(78, "\r\n                    ");
                    __builder3.OpenElement(79, "th");
                    __builder3.AddContent(80, L["AcxSoldPassesColValidFrom"]);
                    __builder3.CloseElement();
                    __builder3.AddMarkupContent(81, "\r\n                    ");
                    __builder3.OpenElement(82, "th");
                    __builder3.AddContent(83, L["AcxSoldPassesColValidTo"]);
                    __builder3.CloseElement();
                    __builder3.AddMarkupContent(84, "\r\n                    ");
                    __builder3.OpenElement(85, "th");
                    __builder3.AddContent(86, L["AcxSoldPassesColStatus"]);
                    __builder3.CloseElement();
                    __builder3.AddMarkupContent(87, "\r\n                    ");
                    __builder3.OpenElement(88, "th");
                    __builder3.AddContent(89, L["AcxSoldPassesColAmount"]);
                    __builder3.CloseElement();
                    // The extra empty header cell lines up with the action column that each row
                    // always emits.
                    __builder3.AddMarkupContent(90, "\r\n                    <th></th>");
                    __builder3.CloseElement();
                    __builder3.CloseElement();
                    __builder3.AddMarkupContent(91, "\r\n            ");
                    __builder3.OpenElement(92, "tbody");
                    // C# gives each foreach iteration its own p, so each button lambda below
                    // captures the Id of its own row.
                    foreach (var p in _passes)
                    {
                        __builder3.OpenElement(93, "tr");
                        // Every row carries the same test id, while the buttons carry per-pass ids
                        // built from p.Id.
                        __builder3.AddAttribute(94, "data-testid", "sold-pass-row");
                        __builder3.OpenElement(95, "td");
                        __builder3.AddContent(96, p.BuyerEmail);
                        __builder3.CloseElement();
                        __builder3.AddMarkupContent(97, "\r\n                        ");
                        __builder3.OpenElement(98, "td");
                        __builder3.AddContent(99, p.OptionName);
                        __builder3.CloseElement();
                        __builder3.AddMarkupContent(100, "\r\n                        ");
                        __builder3.OpenElement(101, "td");
                        // A missing date shows an em dash. "g" is the short date plus short time
                        // pattern of the current culture, applied after conversion to local time.
                        __builder3.AddContent(102, p.ValidFrom?.ToLocalTime().ToString("g") ?? "—");
                        __builder3.CloseElement();
                        __builder3.AddMarkupContent(103, "\r\n                        ");
                        __builder3.OpenElement(104, "td");
                        __builder3.AddContent(105, p.ValidTo?.ToLocalTime().ToString("g") ?? "—");
                        __builder3.CloseElement();
                        __builder3.AddMarkupContent(106, "\r\n                        ");
                        __builder3.OpenElement(107, "td");
                        __builder3.AddContent(108, L[StatusKey(p.Status)]);
                        __builder3.CloseElement();
                        __builder3.AddMarkupContent(109, "\r\n                        ");
                        __builder3.OpenElement(110, "td");
                        // The amount is stored in cents and divided as decimal to avoid float
                        // rounding, so 1250 becomes 12.50 and 5 becomes 0.05. The separator
                        // follows the current culture.
                        __builder3.AddContent(111, ((decimal)p.AmountCents / 100m).ToString("0.00"));
                        __builder3.AddContent(112, " ");
                        __builder3.AddContent(113, p.Currency);
                        __builder3.CloseElement();
                        __builder3.AddMarkupContent(114, "\r\n                        ");
                        __builder3.OpenElement(115, "td");
                        // Only Active passes get actions. The cell is still emitted empty for
                        // other statuses to keep the columns aligned.
                        if (p.Status == DayPassStatus.Active)
                        {
                            __builder3.OpenComponent<MudButton>(116);
                            __builder3.AddComponentParameter(117, "Size", (object?)global::MudBlazor.Size.Small);
                            // Same receiver pattern as the filter, so after the void and its
                            // reload the component re-renders with the updated rows.
                            __builder3.AddComponentParameter(118, "OnClick", (object?)Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => VoidAsync(p.Id)));
                            __builder3.AddComponentParameter(119, "data-testid", (object?)$"void-{p.Id}");
                            __builder3.AddAttribute(120, "ChildContent", (RenderFragment)((__builder4) =>
                            {
                                __builder4.AddContent(121, L["AcxSoldPassesVoid"]);
                            }
                            ));
                            __builder3.CloseComponent();
                            __builder3.AddMarkupContent(122, "\r\n                                ");
                            __builder3.OpenComponent<MudButton>(123);
                            __builder3.AddComponentParameter(124, "Size", (object?)global::MudBlazor.Size.Small);
                            __builder3.AddComponentParameter(125, "Color", (object?)global::MudBlazor.Color.Error);
                            // Coloured as an error to set the refund apart from the void button;
                            // it shares the row's captured Id.
                            __builder3.AddComponentParameter(126, "OnClick", (object?)Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => RefundAsync(p.Id)));
                            __builder3.AddComponentParameter(127, "data-testid", (object?)$"refund-{p.Id}");
                            __builder3.AddAttribute(128, "ChildContent", (RenderFragment)((__builder4) =>
                            {
                                __builder4.AddContent(129, L["AcxSoldPassesRefund"]);
                            }
                            ));
                            __builder3.CloseComponent();
                        }
                        __builder3.CloseElement();
                        __builder3.CloseElement();
                    }
                    __builder3.CloseElement();
                }
                ));
                __builder2.CloseComponent();
            }
        }
        ));
        __builder.CloseComponent();
    }
}
