/*
 * Renders the org billing tab from the state loaded in the partial class: a progress bar until
 * _billing is set, then a grid with a plan card, an optional tier picker and an invoice card. The
 * plan card's button depends on HasStripeCustomer. With a Stripe customer it calls ManageAsync;
 * without one it calls ToggleUpgradePickerAsync, which flips _showUpgradePicker and loads _tiers.
 * Each tier card in the picker calls UpgradeToTierAsync. Each event handler only changes fields or
 * navigates away, and the next render reads those fields again. The integer passed to every
 * builder call is a fixed sequence number that the renderer uses to match nodes between renders.
 */
namespace Cyvidex.App.Shared.Components.Admin;

public partial class OrgBilling : Microsoft.AspNetCore.Components.ComponentBase
{
    /// <summary>
    /// Runs on every render, not just once, so each branch below re-evaluates _billing,
    /// _showUpgradePicker and _tiers as they stand after the last parameter set or event handler.
    /// Every Open call must be matched by a Close call at the same nesting level. A missing or
    /// extra Close makes the frame tree unbalanced and rendering fails.
    /// </summary>
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        // _billing stays null until OnParametersSetAsync finishes awaiting GetOrgBillingAsync. The
        // first render after the component is created therefore always takes this branch.
        if (_billing is null)
        {
            __builder.OpenComponent<global::MudBlazor.MudProgressLinear>(0);
            __builder.AddComponentParameter(1, "Indeterminate", (object?)(true));
            __builder.AddComponentParameter(2, "Color", (object?)(global::MudBlazor.Color.Primary));
            __builder.AddComponentParameter(3, "Class", (object?)("mb-4"));
            __builder.CloseComponent();
            // Returning here is required because everything below dereferences _billing without a
            // null check. The progress component is already closed, so the frame tree stays
            // balanced.
            return;
        }
        __builder.OpenComponent<global::MudBlazor.MudGrid>(4);
        __builder.AddComponentParameter(5, "Spacing", (object?)(3));
        // This lambda and the nested ones below run when MudGrid renders its child content, not at
        // this point. They read the component's fields at that time rather than copying them now.
        __builder.AddAttribute(6, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
            __builder2.OpenComponent<global::MudBlazor.MudItem>(7);
            __builder2.AddComponentParameter(8, "xs", (object?)(12));
            __builder2.AddAttribute(9, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                __builder3.OpenComponent<global::MudBlazor.MudPaper>(10);
                __builder3.AddComponentParameter(11, "Class", (object?)("pa-5"));
                __builder3.AddComponentParameter(12, "Elevation", (object?)(2));
                __builder3.AddComponentParameter(13, "Style", (object?)("border-radius:16px;"));
                __builder3.AddComponentParameter(14, "data-testid", (object?)("org-billing-plan-card"));
                __builder3.AddAttribute(15, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                    __builder4.OpenComponent<global::MudBlazor.MudText>(16);
                    __builder4.AddComponentParameter(17, "Typo", (object?)(global::MudBlazor.Typo.h6));
                    __builder4.AddComponentParameter(18, "Style", (object?)("font-weight:700;"));
                    __builder4.AddComponentParameter(19, "Class", (object?)("mb-2"));
                    __builder4.AddAttribute(20, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                        __builder5.AddContent(21, L["PlanTitle"]);
                    }
                    ));
                    __builder4.CloseComponent();
                    // Whitespace text carried over from the markup layout between sibling
                    // elements. It only adds a text node and has no effect on behaviour.
                    __builder4.AddMarkupContent(22, "\r\n\r\n                ");
                    __builder4.OpenElement(23, "div");
                    __builder4.AddAttribute(24, "class", "d-flex align-center gap-3 mb-3 flex-wrap");
                    __builder4.OpenComponent<global::MudBlazor.MudText>(25);
                    __builder4.AddComponentParameter(26, "Typo", (object?)(global::MudBlazor.Typo.h5));
                    __builder4.AddComponentParameter(27, "data-testid", (object?)("org-billing-tier-name"));
                    __builder4.AddAttribute(28, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                        __builder5.AddContent(29, _billing.TierName);
                    }
                    ));
                    __builder4.CloseComponent();
                    // The status chip appears only while there is an active subscription. Status
                    // is shown as the raw string from the DTO and is not passed through the
                    // localizer.
                    if (_billing.HasActiveSubscription)
                    {
                        __builder4.OpenComponent<global::MudBlazor.MudChip<string>>(30);
                        __builder4.AddComponentParameter(31, "Color", (object?)(global::MudBlazor.Color.Primary));
                        __builder4.AddComponentParameter(32, "Size", (object?)(global::MudBlazor.Size.Small));
                        __builder4.AddComponentParameter(33, "data-testid", (object?)("org-billing-status"));
                        __builder4.AddAttribute(34, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                            __builder5.AddContent(35, _billing.Status);
                        }
                        ));
                        __builder4.CloseComponent();
                    }
                    __builder4.CloseElement();
                    __builder4.AddMarkupContent(36, "\r\n\r\n                ");
                    __builder4.OpenElement(37, "div");
                    __builder4.AddAttribute(38, "class", "d-flex gap-4 flex-wrap mb-3");
                    __builder4.OpenComponent<global::MudBlazor.MudText>(39);
                    __builder4.AddComponentParameter(40, "Typo", (object?)(global::MudBlazor.Typo.body2));
                    __builder4.AddAttribute(41, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                        __builder5.AddContent(42, L["LimitMembers"]);
                        __builder5.AddContent(43, ": ");
                        // A null limit means the tier does not cap this resource, so the localized
                        // Unlimited text is shown instead. For example, MaxMembers = 25 renders
                        // L["LimitMembers"] followed by ": 25", while MaxMembers = null renders
                        // the label followed by ": " and L["Unlimited"].
                        __builder5.AddContent(44, _billing.MaxMembers.HasValue ? _billing.MaxMembers.ToString() : L["Unlimited"]);
                    }
                    ));
                    __builder4.CloseComponent();
                    __builder4.AddMarkupContent(45, "\r\n                    ");
                    __builder4.OpenComponent<global::MudBlazor.MudText>(46);
                    __builder4.AddComponentParameter(47, "Typo", (object?)(global::MudBlazor.Typo.body2));
                    __builder4.AddAttribute(48, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                        __builder5.AddContent(49, L["LimitStaff"]);
                        __builder5.AddContent(50, ": ");
                        __builder5.AddContent(51, _billing.MaxStaff.HasValue ? _billing.MaxStaff.ToString() : L["Unlimited"]);
                    }
                    ));
                    __builder4.CloseComponent();
                    __builder4.AddMarkupContent(52, "\r\n                    ");
                    __builder4.OpenComponent<global::MudBlazor.MudText>(53);
                    __builder4.AddComponentParameter(54, "Typo", (object?)(global::MudBlazor.Typo.body2));
                    __builder4.AddAttribute(55, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                        __builder5.AddContent(56, L["LimitLocations"]);
                        __builder5.AddContent(57, ": ");
                        __builder5.AddContent(58, _billing.MaxLocations.HasValue ? _billing.MaxLocations.ToString() : L["Unlimited"]);
                    }
                    ));
                    __builder4.CloseComponent();
                    __builder4.CloseElement();
                    // The renewal line needs both conditions: an active subscription and a known
                    // period end. If either is missing, no renewal text is rendered, not even an
                    // empty line.
                    if (_billing.HasActiveSubscription)
                    {
                        if (_billing.CurrentPeriodEnd.HasValue)
                        {
                            __builder4.OpenComponent<global::MudBlazor.MudText>(59);
                            __builder4.AddComponentParameter(60, "Typo", (object?)(global::MudBlazor.Typo.body2));
                            __builder4.AddComponentParameter(61, "Class", (object?)("mb-3"));
                            __builder4.AddComponentParameter(62, "data-testid", (object?)("org-billing-renews"));
                            __builder4.AddAttribute(63, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                                __builder5.AddContent(64, L["RenewsOn"]);
                                __builder5.AddContent(65, " ");
                                // The "d" format gives the short date pattern of the current
                                // culture, so the same date can read differently for users with
                                // different UI cultures.
                                __builder5.AddContent(66, _billing.CurrentPeriodEnd.Value.ToString("d"));
                            }
                            ));
                            __builder4.CloseComponent();
                        }
                    }
                    // Exactly one of the two buttons below is rendered. The choice depends only on
                    // HasStripeCustomer and not on HasActiveSubscription.
                    __builder4.OpenElement(67, "div");
                    __builder4.AddAttribute(68, "class", "mt-2");
                    if (_billing.HasStripeCustomer)
                    {
                        __builder4.OpenComponent<global::MudBlazor.MudButton>(69);
                        __builder4.AddComponentParameter(70, "Variant", (object?)(global::MudBlazor.Variant.Filled));
                        __builder4.AddComponentParameter(71, "Color", (object?)(global::MudBlazor.Color.Primary));
                        __builder4.AddComponentParameter(72, "data-testid", (object?)("org-billing-manage-btn"));
                        // ManageAsync requests a portal URL. If the API returns null it shows an
                        // info snackbar and stays on the page; otherwise it does a full-page
                        // navigation away from the app.
                        __builder4.AddComponentParameter(73, "OnClick", (object?)(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, ManageAsync)));
                        __builder4.AddAttribute(74, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                            __builder5.AddContent(75, L["ManageBilling"]);
                        }
                        ));
                        __builder4.CloseComponent();
                    }
                    else
                    {
                        __builder4.OpenComponent<global::MudBlazor.MudButton>(76);
                        __builder4.AddComponentParameter(77, "Variant", (object?)(global::MudBlazor.Variant.Filled));
                        __builder4.AddComponentParameter(78, "Color", (object?)(global::MudBlazor.Color.Secondary));
                        __builder4.AddComponentParameter(79, "data-testid", (object?)("org-billing-upgrade-btn"));
                        // Each click toggles the picker, so clicking a second time hides it.
                        // _tiers is fetched only on the first open and is reused on later toggles
                        // while the same org stays loaded.
                        __builder4.AddComponentParameter(80, "OnClick", (object?)(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, ToggleUpgradePickerAsync)));
                        __builder4.AddAttribute(81, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                            __builder5.AddContent(82, L["Upgrade"]);
                        }
                        ));
                        __builder4.CloseComponent();
                    }
                    __builder4.CloseElement();
                }
                ));
                __builder3.CloseComponent();
            }
            ));
            __builder2.CloseComponent();
            // The picker needs both the toggle flag and no Stripe customer. An org with a Stripe
            // customer never sees it, even if the flag were set.
            if (_showUpgradePicker && !_billing.HasStripeCustomer)
            {
                __builder2.OpenComponent<global::MudBlazor.MudItem>(83);
                __builder2.AddComponentParameter(84, "xs", (object?)(12));
                __builder2.AddAttribute(85, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                    __builder3.OpenComponent<global::MudBlazor.MudPaper>(86);
                    __builder3.AddComponentParameter(87, "Class", (object?)("pa-4"));
                    __builder3.AddComponentParameter(88, "Elevation", (object?)(1));
                    __builder3.AddComponentParameter(89, "Style", (object?)("border-radius:12px;"));
                    __builder3.AddComponentParameter(90, "data-testid", (object?)("org-billing-upgrade-picker"));
                    __builder3.AddAttribute(91, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                        __builder4.OpenComponent<global::MudBlazor.MudText>(92);
                        __builder4.AddComponentParameter(93, "Typo", (object?)(global::MudBlazor.Typo.subtitle1));
                        __builder4.AddComponentParameter(94, "Class", (object?)("mb-3"));
                        __builder4.AddComponentParameter(95, "Style", (object?)("font-weight:600;"));
                        __builder4.AddAttribute(96, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                            __builder5.AddContent(97, L["ChoosePlan"]);
                        }
                        ));
                        __builder4.CloseComponent();
                        // _tiers is still null while ToggleUpgradePickerAsync is awaiting
                        // GetPlatformPricingAsync. The handler's first await lets the component
                        // render this progress bar before the list arrives.
                        if (_tiers is null)
                        {
                            __builder4.OpenComponent<global::MudBlazor.MudProgressLinear>(98);
                            __builder4.AddComponentParameter(99, "Indeterminate", (object?)(true));
                            __builder4.AddComponentParameter(100, "Color", (object?)(global::MudBlazor.Color.Primary));
                            __builder4.CloseComponent();
                        }
                        else
                        {
                            // If no pricing tier has MonthlyPriceCents above zero, the filtered
                            // list is empty. The grid then renders with no cards and no message.
                            __builder4.OpenComponent<global::MudBlazor.MudGrid>(101);
                            __builder4.AddComponentParameter(102, "Spacing", (object?)(2));
                            __builder4.AddAttribute(103, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                                foreach (var tier in _tiers)
                                {
                                    // The click handler below closes over this local, so each
                                    // card's callback starts checkout for the tier drawn on that
                                    // card.
                                    var captured = tier;
                                    __builder5.OpenComponent<global::MudBlazor.MudItem>(104);
                                    __builder5.AddComponentParameter(105, "xs", (object?)(12));
                                    __builder5.AddComponentParameter(106, "sm", (object?)(6));
                                    __builder5.AddComponentParameter(107, "md", (object?)(4));
                                    __builder5.AddAttribute(108, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder6) => {
                                        __builder6.OpenComponent<global::MudBlazor.MudPaper>(109);
                                        __builder6.AddComponentParameter(110, "Outlined", (object?)(true));
                                        __builder6.AddComponentParameter(111, "Class", (object?)("pa-3"));
                                        __builder6.AddComponentParameter(112, "Style", (object?)("border-radius:8px; cursor:pointer;"));
                                        // The test id includes the tier's slug so tests can target
                                        // a specific card. For example, a tier whose Slug is pro
                                        // gets org-billing-tier-pro.
                                        __builder6.AddComponentParameter(113, "data-testid", (object?)("org-billing-tier-" + tier.Slug));
                                        // Clicking anywhere on the card starts a monthly checkout
                                        // for that tier through UpgradeToTierAsync. If the API
                                        // returns no URL, an info snackbar is shown and the page
                                        // stays put; otherwise the browser does a full load of the
                                        // checkout URL.
                                        __builder6.AddComponentParameter(114, "onclick", (object?)(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => UpgradeToTierAsync(captured))));
                                        __builder6.AddAttribute(115, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder7) => {
                                            __builder7.OpenComponent<global::MudBlazor.MudText>(116);
                                            __builder7.AddComponentParameter(117, "Typo", (object?)(global::MudBlazor.Typo.subtitle2));
                                            __builder7.AddComponentParameter(118, "Style", (object?)("font-weight:600;"));
                                            __builder7.AddAttribute(119, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder8) => {
                                                __builder8.AddContent(120, tier.Name);
                                            }
                                            ));
                                            __builder7.CloseComponent();
                                            __builder7.AddMarkupContent(121, "\r\n                                        ");
                                            __builder7.OpenComponent<global::MudBlazor.MudText>(122);
                                            __builder7.AddComponentParameter(123, "Typo", (object?)(global::MudBlazor.Typo.body2));
                                            __builder7.AddAttribute(124, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder8) => {
                                                // FormatPrice divides cents by 100 and formats as
                                                // currency with two decimals. EUR uses German
                                                // formatting and every other currency uses US
                                                // formatting. For example, 1999 with EUR gives 19,99
                                                // €, and 1999 with USD gives $19.99.
                                                __builder8.AddContent(125, FormatPrice(tier.MonthlyPriceCents, tier.Currency));
                                            }
                                            ));
                                            __builder7.CloseComponent();
                                        }
                                        ));
                                        __builder6.CloseComponent();
                                    }
                                    ));
                                    __builder5.CloseComponent();
                                }
                            }
                            ));
                            __builder4.CloseComponent();
                        }
                    }
                    ));
                    __builder3.CloseComponent();
                }
                ));
                __builder2.CloseComponent();
            }
            // The invoice card is rendered on every successful load, whether or not the picker is
            // open, so invoice history always sits below the plan card.
            __builder2.OpenComponent<global::MudBlazor.MudItem>(126);
            __builder2.AddComponentParameter(127, "xs", (object?)(12));
            __builder2.AddAttribute(128, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                __builder3.OpenComponent<global::MudBlazor.MudPaper>(129);
                __builder3.AddComponentParameter(130, "Class", (object?)("pa-5"));
                __builder3.AddComponentParameter(131, "Elevation", (object?)(2));
                __builder3.AddComponentParameter(132, "Style", (object?)("border-radius:16px;"));
                __builder3.AddComponentParameter(133, "data-testid", (object?)("org-billing-invoices"));
                __builder3.AddAttribute(134, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                    __builder4.OpenComponent<global::MudBlazor.MudText>(135);
                    __builder4.AddComponentParameter(136, "Typo", (object?)(global::MudBlazor.Typo.subtitle1));
                    __builder4.AddComponentParameter(137, "Class", (object?)("mb-3"));
                    __builder4.AddComponentParameter(138, "Style", (object?)("font-weight:600;"));
                    __builder4.AddAttribute(139, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                        __builder5.AddContent(140, L["InvoicesTitle"]);
                    }
                    ));
                    __builder4.CloseComponent();
                    // An empty invoice list shows a single localized message instead of an empty
                    // table, so tests can check for either the no-invoices id or the table id.
                    if (_billing.Invoices.Count == 0)
                    {
                        __builder4.OpenComponent<global::MudBlazor.MudText>(141);
                        __builder4.AddComponentParameter(142, "Typo", (object?)(global::MudBlazor.Typo.body2));
                        __builder4.AddComponentParameter(143, "data-testid", (object?)("org-billing-no-invoices"));
                        __builder4.AddAttribute(144, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                            __builder5.AddContent(145, L["NoInvoices"]);
                        }
                        ));
                        __builder4.CloseComponent();
                    }
                    else
                    {
                        // MudSimpleTable wraps plain thead and tbody elements. The header and row
                        // cells below are raw HTML elements, not MudBlazor components.
                        __builder4.OpenComponent<global::MudBlazor.MudSimpleTable>(146);
                        __builder4.AddComponentParameter(147, "Dense", (object?)(true));
                        __builder4.AddComponentParameter(148, "Hover", (object?)(true));
                        __builder4.AddComponentParameter(149, "data-testid", (object?)("org-billing-invoice-table"));
                        __builder4.AddAttribute(150, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                            __builder5.OpenElement(151, "thead");
                            __builder5.OpenElement(152, "tr");
                            __builder5.OpenElement(153, "th");
                            __builder5.AddContent(154, L["ColDate"]);
                            __builder5.CloseElement();
                            __builder5.AddMarkupContent(155, "\r\n                                ");
                            __builder5.OpenElement(156, "th");
                            __builder5.AddContent(157, L["ColAmount"]);
                            __builder5.CloseElement();
                            __builder5.AddMarkupContent(158, "\r\n                                ");
                            __builder5.OpenElement(159, "th");
                            __builder5.AddContent(160, L["ColStatus"]);
                            __builder5.CloseElement();
                            __builder5.CloseElement();
                            __builder5.CloseElement();
                            __builder5.AddMarkupContent(161, "\r\n                        ");
                            __builder5.OpenElement(162, "tbody");
                            // Rows appear in the order the DTO returns them, because no sorting is
                            // done here. No key is set, so the renderer matches rows by position
                            // between renders.
                            foreach (var invoice in _billing.Invoices)
                            {
                                // The same sequence number is used for every row because every row
                                // comes from this same position in the loop. Sequence numbers
                                // identify where in the code a frame comes from, not which item it
                                // shows.
                                __builder5.OpenElement(163, "tr");
                                __builder5.AddAttribute(164, "data-testid", "org-billing-invoice-row");
                                __builder5.OpenElement(165, "td");
                                // The issue date uses the current culture's short date pattern,
                                // the same format as the renewal line above.
                                __builder5.AddContent(166, invoice.IssuedAt.ToString("d"));
                                __builder5.CloseElement();
                                __builder5.AddMarkupContent(167, "\r\n                                    ");
                                __builder5.OpenElement(168, "td");
                                __builder5.AddAttribute(169, "data-testid", "org-billing-invoice-amount");
                                // FormatInvoiceAmount applies the same cents-to-currency rule as
                                // FormatPrice but reads AmountCents and Currency from the invoice.
                                // For example, 4900 with EUR gives 49,00 €.
                                __builder5.AddContent(170, FormatInvoiceAmount(invoice));
                                __builder5.CloseElement();
                                __builder5.AddMarkupContent(171, "\r\n                                    ");
                                __builder5.OpenElement(172, "td");
                                __builder5.AddContent(173, invoice.Status);
                                __builder5.CloseElement();
                                __builder5.CloseElement();
                            }
                            // This closes the tbody, which stays open through the whole loop so
                            // that every row is nested inside it.
                            __builder5.CloseElement();
                        }
                        ));
                        __builder4.CloseComponent();
                    }
                }
                ));
                __builder3.CloseComponent();
            }
            ));
            __builder2.CloseComponent();
        }
        ));
        // This closes the outer MudGrid opened right after the null check. It is the last frame,
        // so the grid is the component's only root node once billing data has loaded.
        __builder.CloseComponent();
    }
}
