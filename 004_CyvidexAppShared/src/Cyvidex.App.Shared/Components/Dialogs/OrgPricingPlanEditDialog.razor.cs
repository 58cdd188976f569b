/*
 * Shows a dialog form for creating or editing one pricing plan of an organization, with its UI
 * built in code rather than markup. Form values live in private fields. In edit mode they are
 * seeded from `Plan` in `OnParametersSet`, and each field's change callback writes back to them.
 * `SaveAsync` checks the required text, turns the fee rows into input DTOs and calls either the
 * create or the update API. It closes the dialog with `Ok(true)` on success, or keeps it open and
 * shows a snackbar on a null result or a 409 conflict.
 */
using System.Net;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Services;
using Cyvidex.Shared.Dtos;
using OrgPricingPlanEditDialogResources = Cyvidex.App.Shared.Resources.Components.Dialogs.OrgPricingPlanEditDialog;

namespace Cyvidex.App.Shared.Components.Dialogs;

/// <summary>
/// Derives from ComponentBase and renders only through BuildRenderTree; because every EventCallback
/// is created with this as receiver, each field edit triggers a re-render of this component.
/// </summary>
public class OrgPricingPlanEditDialog : ComponentBase
{
    /// <summary>
    /// Supplied by the enclosing MudBlazor dialog; Cancel and SaveAsync use it to end the dialog,
    /// so the component only works when opened as a dialog.
    /// </summary>
    [CascadingParameter] private IMudDialogInstance Dialog { get; set; } = null!;

    /// <summary>
    /// Passed unchanged to both the create and the update call; the dialog itself never reads it
    /// otherwise.
    /// </summary>
    [Parameter] public Guid OrgId { get; set; }

    /// <summary>Null = create new; non-null = edit existing.</summary>
    [Parameter] public OrgPricingPlanDto? Plan { get; set; }

    /// <summary>
    /// Shared strings (Name, Slug, Cancel, Save, ErrorOccurred); L below holds the strings specific
    /// to this dialog.
    /// </summary>
    [Inject] private IStringLocalizer<Common> CL { get; set; } = null!;
    [Inject] private IStringLocalizer<OrgPricingPlanEditDialogResources> L { get; set; } = null!;
    [Inject] private ISnackbar Snackbar { get; set; } = null!;
    /// <summary>
    /// A null return from its plan methods is treated as failure, and an HttpRequestException with
    /// status 409 as a slug conflict.
    /// </summary>
    [Inject] private ICyvidexApiClient Api { get; set; } = null!;

    /// <summary>
    /// These defaults are what create mode starts with; edit mode overwrites them from Plan,
    /// including replacing the "EUR" currency default.
    /// </summary>
    private string _name = string.Empty;
    private string _nameDe = string.Empty;
    private string _slug = string.Empty;
    /// <summary>
    /// Money values are plain ints passed to the API exactly as entered; the dialog does no
    /// conversion or rounding.
    /// </summary>
    private int _monthlyPriceCents;
    private string _currency = "EUR";
    private int _setupFeeCents;
    private int _rank;
    private string _description = string.Empty;
    private string _descriptionDe = string.Empty;
    /// <summary>
    /// Only rendered and sent in edit mode; the create DTO has no active flag, so this stays true
    /// for new plans.
    /// </summary>
    private bool _active = true;
    /// <summary>
    /// Mutable working copy of the fees; edits touch only these rows, never Plan.Fees, until a save
    /// succeeds.
    /// </summary>
    private List<FeeRow> _fees = [];
    /// <summary>
    /// Drives the Save button's Disabled state so a second click cannot start another request while
    /// one is pending.
    /// </summary>
    private bool _busy;

    /// <summary>
    /// Mutable because the row editors assign Name, AmountCents and Recurring by index; SaveAsync
    /// converts each kept row to an OrgPricingPlanFeeInputDto.
    /// </summary>
    private sealed class FeeRow
    {
        public string Name { get; set; } = string.Empty;
        public int AmountCents { get; set; }
        public bool Recurring { get; set; }
    }

    /// <summary>
    /// The dialog body and its buttons are passed as method-backed RenderFragments, each with its
    /// own builder, so their sequence numbers start again at 0.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudDialog>(0);
        builder.AddComponentParameter(1, "DialogContent", (RenderFragment)BuildDialogContent);
        builder.AddComponentParameter(2, "DialogActions", (RenderFragment)BuildDialogActions);
        builder.CloseComponent();
    }

    /// <summary>
    /// Sequence numbers are fixed per call site and let Blazor diff renders; the conditional
    /// edit-only block and the fee loop keep their own fixed numbers, so any added element needs
    /// numbers not already used here.
    /// </summary>
    private void BuildDialogContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudTextField<string>>(0);
        builder.AddComponentParameter(1, "Label", CL["Name"].Value);
        builder.AddComponentParameter(2, "Required", true);
        builder.AddComponentParameter(3, "MaxLength", 64);
        builder.AddComponentParameter(4, "Value", _name);
        // Value plus ValueChanged forms the two-way binding: the callback stores the new text in
        // the field and the re-render passes it back as Value.
        builder.AddComponentParameter(5, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _name = value));
        builder.CloseComponent();

        builder.OpenComponent<MudTextField<string>>(6);
        builder.AddComponentParameter(7, "Label", L["NameDe"].Value);
        builder.AddComponentParameter(8, "MaxLength", 64);
        builder.AddComponentParameter(9, "Class", "mt-3");
        builder.AddComponentParameter(10, "Value", _nameDe);
        builder.AddComponentParameter(11, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _nameDe = value));
        builder.CloseComponent();

        builder.OpenComponent<MudTextField<string>>(12);
        builder.AddComponentParameter(13, "Label", CL["Slug"].Value);
        builder.AddComponentParameter(14, "Required", true);
        builder.AddComponentParameter(15, "MaxLength", 64);
        // The slug is editable only when creating; the update DTO carries no slug, so a changed
        // slug could not be sent anyway.
        builder.AddComponentParameter(16, "ReadOnly", Plan is not null);
        builder.AddComponentParameter(17, "HelperText", Plan is null ? L["SlugHelp"].Value : L["SlugImmutable"].Value);
        builder.AddComponentParameter(18, "Class", "mt-3");
        builder.AddComponentParameter(19, "Value", _slug);
        builder.AddComponentParameter(20, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _slug = value));
        builder.CloseComponent();

        builder.OpenComponent<MudNumericField<int>>(21);
        builder.AddComponentParameter(22, "Label", L["MonthlyPrice"].Value);
        builder.AddComponentParameter(23, "Required", true);
        // Min is enforced only by the input; SaveAsync does not recheck any numeric value.
        builder.AddComponentParameter(24, "Min", 0);
        builder.AddComponentParameter(25, "HelperText", L["MonthlyPriceHelp"].Value);
        builder.AddComponentParameter(26, "Class", "mt-3");
        builder.AddComponentParameter(27, "Value", _monthlyPriceCents);
        builder.AddComponentParameter(28, "ValueChanged", EventCallback.Factory.Create<int>(this, value => _monthlyPriceCents = value));
        builder.CloseComponent();

        builder.OpenComponent<MudTextField<string>>(29);
        builder.AddComponentParameter(30, "Label", L["Currency"].Value);
        builder.AddComponentParameter(31, "Required", true);
        // Limits the code to three characters; on save the currency is only checked for being
        // blank.
        builder.AddComponentParameter(32, "MaxLength", 3);
        builder.AddComponentParameter(33, "HelperText", L["CurrencyHelp"].Value);
        builder.AddComponentParameter(34, "Class", "mt-3");
        builder.AddComponentParameter(35, "Value", _currency);
        builder.AddComponentParameter(36, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _currency = value));
        builder.CloseComponent();

        builder.OpenComponent<MudNumericField<int>>(37);
        builder.AddComponentParameter(38, "Label", L["SetupFee"].Value);
        builder.AddComponentParameter(39, "Min", 0);
        builder.AddComponentParameter(40, "HelperText", L["SetupFeeHelp"].Value);
        builder.AddComponentParameter(41, "Class", "mt-3");
        builder.AddComponentParameter(42, "Value", _setupFeeCents);
        builder.AddComponentParameter(43, "ValueChanged", EventCallback.Factory.Create<int>(this, value => _setupFeeCents = value));
        builder.CloseComponent();

        builder.OpenComponent<MudNumericField<int>>(44);
        builder.AddComponentParameter(45, "Label", L["Rank"].Value);
        builder.AddComponentParameter(46, "Min", 0);
        // Rank is limited to 0–99 only in this input.
        builder.AddComponentParameter(47, "Max", 99);
        builder.AddComponentParameter(48, "HelperText", L["RankHelp"].Value);
        builder.AddComponentParameter(49, "Class", "mt-3");
        builder.AddComponentParameter(50, "Value", _rank);
        builder.AddComponentParameter(51, "ValueChanged", EventCallback.Factory.Create<int>(this, value => _rank = value));
        builder.CloseComponent();

        builder.OpenComponent<MudTextField<string>>(52);
        builder.AddComponentParameter(53, "Label", L["Description"].Value);
        builder.AddComponentParameter(54, "Lines", 2);
        builder.AddComponentParameter(55, "Class", "mt-3");
        builder.AddComponentParameter(56, "Value", _description);
        builder.AddComponentParameter(57, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _description = value));
        builder.CloseComponent();

        builder.OpenComponent<MudTextField<string>>(58);
        builder.AddComponentParameter(59, "Label", L["DescriptionDe"].Value);
        builder.AddComponentParameter(60, "Lines", 2);
        builder.AddComponentParameter(61, "Class", "mt-3");
        builder.AddComponentParameter(62, "Value", _descriptionDe);
        builder.AddComponentParameter(63, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _descriptionDe = value));
        builder.CloseComponent();

        // Edit-only section: the Active switch and the read-only Stripe identifiers.
        if (Plan is not null)
        {
            builder.OpenComponent<MudSwitch<bool>>(64);
            builder.AddComponentParameter(65, "Label", L["Active"].Value);
            builder.AddComponentParameter(66, "Color", Color.Primary);
            builder.AddComponentParameter(67, "Class", "mt-3");
            builder.AddComponentParameter(68, "Value", _active);
            builder.AddComponentParameter(69, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => _active = value));
            builder.CloseComponent();

            // The heading appears when at least one identifier exists; each identifier then
            // renders only if non-null. They are shown from Plan directly and never bound to a
            // field, so they are not sent back.
            if (Plan.StripeProductId is not null || Plan.StripePriceIdMonthly is not null)
            {
                builder.OpenComponent<MudText>(70);
                builder.AddComponentParameter(71, "Typo", Typo.subtitle2);
                builder.AddComponentParameter(72, "Class", "mt-4");
                builder.AddComponentParameter(73, "ChildContent", (RenderFragment)(content => content.AddContent(74, L["StripeIds"].Value)));
                builder.CloseComponent();

                if (Plan.StripeProductId is not null)
                {
                    builder.OpenComponent<MudTextField<string>>(75);
                    builder.AddComponentParameter(76, "Value", Plan.StripeProductId);
                    // These labels are literal text, not localized.
                    builder.AddComponentParameter(77, "Label", "Stripe Product ID");
                    builder.AddComponentParameter(78, "ReadOnly", true);
                    builder.AddComponentParameter(79, "Class", "mt-2");
                    builder.CloseComponent();
                }

                if (Plan.StripePriceIdMonthly is not null)
                {
                    builder.OpenComponent<MudTextField<string>>(80);
                    builder.AddComponentParameter(81, "Value", Plan.StripePriceIdMonthly);
                    builder.AddComponentParameter(82, "Label", "Stripe Price ID (Monthly)");
                    builder.AddComponentParameter(83, "ReadOnly", true);
                    builder.AddComponentParameter(84, "Class", "mt-2");
                    builder.CloseComponent();
                }
            }
        }

        builder.OpenComponent<MudText>(85);
        builder.AddComponentParameter(86, "Typo", Typo.subtitle2);
        builder.AddComponentParameter(87, "Class", "mt-4");
        builder.AddComponentParameter(88, "ChildContent", (RenderFragment)(content => content.AddContent(89, L["FeesTitle"].Value)));
        builder.CloseComponent();

        for (var i = 0; i < _fees.Count; i++)
        {
            // Copies the loop counter so each lambda captures its own index; capturing i would
            // leave every callback seeing the final value, _fees.Count, and indexing past the end.
            var idx = i;

            // Rows reuse the same sequence numbers and have no key, so Blazor matches them by
            // position; after removing row 1 of 3, the components that showed row 2 now show what
            // was row 3.
            builder.OpenElement(90, "div");
            builder.AddAttribute(91, "class", "d-flex align-center gap-2 mt-2");
            builder.AddAttribute(92, "data-testid", "fee-row");

            builder.OpenComponent<MudTextField<string>>(93);
            builder.AddComponentParameter(94, "Label", L["FeeNameLabel"].Value);
            builder.AddComponentParameter(95, "MaxLength", 64);
            builder.AddComponentParameter(96, "Style", "flex:1");
            builder.AddComponentParameter(97, "Value", _fees[idx].Name);
            builder.AddComponentParameter(98, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _fees[idx].Name = value));
            builder.CloseComponent();

            builder.OpenComponent<MudNumericField<int>>(99);
            builder.AddComponentParameter(100, "Label", L["FeeAmountLabel"].Value);
            builder.AddComponentParameter(101, "Min", 0);
            builder.AddComponentParameter(102, "Style", "width:140px");
            builder.AddComponentParameter(103, "Value", _fees[idx].AmountCents);
            builder.AddComponentParameter(104, "ValueChanged", EventCallback.Factory.Create<int>(this, value => _fees[idx].AmountCents = value));
            builder.CloseComponent();

            builder.OpenComponent<MudSwitch<bool>>(105);
            builder.AddComponentParameter(106, "Label", L["FeeRecurringLabel"].Value);
            builder.AddComponentParameter(107, "Color", Color.Primary);
            builder.AddComponentParameter(108, "Value", _fees[idx].Recurring);
            builder.AddComponentParameter(109, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => _fees[idx].Recurring = value));
            builder.CloseComponent();

            builder.OpenComponent<MudIconButton>(110);
            builder.AddComponentParameter(111, "Icon", Icons.Material.Filled.Delete);
            builder.AddComponentParameter(112, "Color", Color.Error);
            builder.AddComponentParameter(113, "Size", Size.Small);
            // The index is fixed at render time; RemoveFee range-checks it in case the list has
            // already shrunk.
            builder.AddComponentParameter(114, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => RemoveFee(idx)));
            builder.AddAttribute(115, "data-testid", "remove-fee-btn");
            builder.CloseComponent();

            builder.CloseElement();
        }

        builder.OpenComponent<MudButton>(116);
        builder.AddComponentParameter(117, "StartIcon", Icons.Material.Filled.Add);
        builder.AddComponentParameter(118, "Variant", Variant.Text);
        builder.AddComponentParameter(119, "Color", Color.Primary);
        // Appends a blank row; it is kept on save only once a name is typed.
        builder.AddComponentParameter(120, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, AddFee));
        builder.AddComponentParameter(121, "Class", "mt-2");
        builder.AddAttribute(122, "data-testid", "add-fee-btn");
        builder.AddComponentParameter(123, "ChildContent", (RenderFragment)(content => content.AddContent(124, L["AddFee"].Value)));
        builder.CloseComponent();
    }

    /// <summary>
    /// Cancel ends the dialog without a result; Save is disabled while a request is in flight.
    /// </summary>
    private void BuildDialogActions(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudButton>(0);
        builder.AddComponentParameter(1, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
        builder.AddComponentParameter(2, "ChildContent", (RenderFragment)(content => content.AddContent(3, CL["Cancel"].Value)));
        builder.CloseComponent();

        builder.OpenComponent<MudButton>(4);
        builder.AddComponentParameter(5, "Color", Color.Primary);
        builder.AddComponentParameter(6, "Variant", Variant.Filled);
        builder.AddComponentParameter(7, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveAsync));
        builder.AddComponentParameter(8, "Disabled", _busy);
        builder.AddComponentParameter(9, "ChildContent", (RenderFragment)(content => content.AddContent(10, CL["Save"].Value)));
        builder.CloseComponent();
    }

    /// <summary>
    /// Runs each time parameters are set and then copies Plan into the form fields; with a null
    /// Plan the field defaults are left untouched.
    /// </summary>
    protected override void OnParametersSet()
    {
        if (Plan is not null)
        {
            _name = Plan.Name;
            _nameDe = Plan.NameDe;
            _slug = Plan.Slug;
            _monthlyPriceCents = Plan.MonthlyPriceCents;
            _currency = Plan.Currency;
            _setupFeeCents = Plan.SetupFeeCents;
            _rank = Plan.Rank;
            // Null descriptions become empty strings so the text fields always bind a non-null
            // value; SaveAsync turns blank ones back into null.
            _description = Plan.Description ?? string.Empty;
            _descriptionDe = Plan.DescriptionDe ?? string.Empty;
            _active = Plan.Active;
            // Builds new FeeRow objects so edits in the dialog do not mutate the DTOs in
            // Plan.Fees.
            _fees = Plan.Fees
                .Select(f => new FeeRow { Name = f.Name, AmountCents = f.AmountCents, Recurring = f.Recurring })
                .ToList();
        }
    }

    private void AddFee() => _fees.Add(new FeeRow());

    private void RemoveFee(int index)
    {
        // An out-of-range index is ignored rather than throwing, for example when a click arrives
        // from a row rendered before the list shrank.
        if (index >= 0 && index < _fees.Count)
        {
            _fees.RemoveAt(index);
        }
    }

    private void Cancel() => Dialog.Cancel();

    private async Task SaveAsync()
    {
        // Name, slug and currency are required; whitespace-only counts as missing. The method
        // returns silently with no message, and _nameDe is not checked.
        if (string.IsNullOrWhiteSpace(_name) || string.IsNullOrWhiteSpace(_slug) || string.IsNullOrWhiteSpace(_currency))
        {
            return;
        }

        // Set before the first await; Blazor re-renders when the handler first yields, so the Save
        // button shows disabled during the request.
        _busy = true;
        try
        {
            // Rows with a blank name are dropped whatever their amount; for example, rows named
            // "Setup", "" and "Support" produce two fee inputs.
            var feeInputs = _fees
                .Where(f => !string.IsNullOrWhiteSpace(f.Name))
                .Select(f => new OrgPricingPlanFeeInputDto(f.Name, f.AmountCents, f.Recurring))
                .ToList();

            OrgPricingPlanDto? result;
            if (Plan is null)
            {
                // Create sends the slug and the fee list but no active flag.
                result = await Api.CreateOrgPricingPlanAsync(
                    OrgId,
                    new OrgPricingPlanCreateDto(
                        _slug,
                        _name,
                        _nameDe,
                        string.IsNullOrWhiteSpace(_description) ? null : _description,
                        string.IsNullOrWhiteSpace(_descriptionDe) ? null : _descriptionDe,
                        _monthlyPriceCents,
                        _currency,
                        _setupFeeCents,
                        _rank,
                        feeInputs));
            }
            else
            {
                // Update addresses the plan by OrgId and Plan.Id and sends _active, but not the
                // slug.
                result = await Api.UpdateOrgPricingPlanAsync(
                    OrgId,
                    Plan.Id,
                    new OrgPricingPlanUpdateDto(
                        _name,
                        _nameDe,
                        string.IsNullOrWhiteSpace(_description) ? null : _description,
                        string.IsNullOrWhiteSpace(_descriptionDe) ? null : _descriptionDe,
                        _monthlyPriceCents,
                        _currency,
                        _setupFeeCents,
                        _rank,
                        _active,
                        feeInputs));
            }

            // A null result shows a generic error and leaves the dialog open with its values, so
            // the user can retry.
            if (result is null)
            {
                Snackbar.Add(CL["ErrorOccurred"], Severity.Error);
                return;
            }

            // The caller receives only a true flag, not the saved plan, so it must reload to see
            // the result.
            Dialog.Close(DialogResult.Ok(true));
        }
        catch (HttpRequestException ex) when (ex.StatusCode == HttpStatusCode.Conflict)
        {
            // Only a 409 response is caught here and reported as a taken slug; any other exception
            // leaves this method after the finally block.
            Snackbar.Add(L["SlugTaken"], Severity.Warning);
        }
        finally
        {
            // Runs on every path after _busy was set, including the null-result return and
            // exceptions, so Save is enabled again; the validation return above exits before _busy
            // is ever set.
            _busy = false;
        }
    }
}
