/*
 * Shows a MudBlazor dialog, built in code with RenderTreeBuilder, that creates a new platform
 * price tier or edits an existing one. When Tier is supplied, OnParametersSet copies its values
 * into private fields, and each input reads and writes one of those fields through a
 * Value/ValueChanged pair. SaveAsync checks the required text fields and then calls the create or
 * update API, depending on whether Tier is null. A non-null result closes the dialog with
 * Ok(true), a null result shows an error snackbar, and an HTTP 409 shows a slug warning. The _busy
 * flag disables Save while a request is running.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Microsoft.Extensions.Localization;
using Cyvidex.App.Shared.Services;
using Cyvidex.Shared.Dtos;
using CL = Cyvidex.App.Shared.Resources.Common;
using L = Cyvidex.App.Shared.Resources.Components.Dialogs.PriceTierEditDialog;

namespace Cyvidex.App.Shared.Components.Dialogs;

public class PriceTierEditDialog : ComponentBase
{
    /// <summary>
    /// Cascaded by the enclosing dialog host. Cancel and a successful save both go through it, so
    /// the component only works when it is shown as a dialog.
    /// </summary>
    [CascadingParameter] private IMudDialogInstance Dialog { get; set; } = null!;
    /// <summary>
    /// Null selects create mode. Non-null selects edit mode: the slug field is disabled, the Active
    /// switch and the Stripe ids are shown, and SaveAsync calls the update endpoint.
    /// </summary>
    [Parameter] public PlatformPriceTierDto? Tier { get; set; }
    /// <summary>
    /// Only read when building the create request; in edit mode OnParametersSet replaces it with
    /// Tier.Kind.
    /// </summary>
    [Parameter] public Domain.Enums.OrganizationKind Kind { get; set; }

    [Inject] private IStringLocalizer<CL> CL { get; set; } = null!;
    [Inject] private IStringLocalizer<L> L { get; set; } = null!;
    [Inject] private ISnackbar Snackbar { get; set; } = null!;
    [Inject] private ICyvidexApiClient Api { get; set; } = null!;

    private string _name = string.Empty;
    private string _slug = string.Empty;
    private string _nameDe = string.Empty;
    /// <summary>
    /// Default currency for a new tier; edit mode overwrites it with the tier's currency.
    /// </summary>
    private string _currency = "EUR";
    private string _description = string.Empty;
    private string _descriptionDe = string.Empty;
    /// <summary>
    /// A set, so the same feature name cannot be held twice.
    /// </summary>
    private HashSet<string> _features = [];
    /// <summary>
    /// Only editable and only sent in edit mode; in create mode this default is not part of the
    /// request.
    /// </summary>
    private bool _active = true;
    private bool _busy;

    /// <summary>
    /// Sequence numbers are fixed literals tied to source position, so Blazor's diffing can match
    /// frames between renders; new elements need their own numbers rather than reusing ones already
    /// in use here.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudDialog>(0);
        builder.AddAttribute(1, "DialogContent", (RenderFragment)(content =>
        {
            content.OpenComponent<MudTextField<string>>(2);
            content.AddComponentParameter(3, "Label", CL["Name"].Value);
            content.AddComponentParameter(4, "Required", true);
            content.AddComponentParameter(5, "MaxLength", 64);
            content.AddComponentParameter(6, "Value", _name);
            // Because the callback is created with this as receiver, the component re-renders
            // after each edit, so the bound field and the displayed value stay in step.
            content.AddComponentParameter(7, "ValueChanged", EventCallback.Factory.Create<string>(this, v => _name = v));
            content.CloseComponent();

            content.OpenComponent<MudTextField<string>>(8);
            content.AddComponentParameter(9, "Label", CL["Slug"].Value);
            content.AddComponentParameter(10, "Required", true);
            content.AddComponentParameter(11, "MaxLength", 64);
            // An existing tier's slug cannot be changed here; the update request does not carry
            // _slug at all.
            content.AddComponentParameter(12, "Disabled", Tier is not null);
            content.AddComponentParameter(13, "HelperText", Tier is null ? L["SlugHelp"].Value : L["SlugImmutable"].Value);
            content.AddComponentParameter(14, "Class", "mt-3");
            content.AddComponentParameter(15, "Value", _slug);
            content.AddComponentParameter(16, "ValueChanged", EventCallback.Factory.Create<string>(this, v => _slug = v));
            content.CloseComponent();

            content.OpenComponent<MudTextField<string>>(17);
            content.AddComponentParameter(18, "Label", L["NameDe"].Value);
            content.AddComponentParameter(19, "MaxLength", 64);
            content.AddComponentParameter(20, "Class", "mt-3");
            content.AddComponentParameter(21, "Value", _nameDe);
            content.AddComponentParameter(22, "ValueChanged", EventCallback.Factory.Create<string>(this, v => _nameDe = v));
            content.CloseComponent();

            // Integer only, with a lower bound of 0; SaveAsync sends whatever value is held
            // without checking it again.
            content.OpenComponent<MudNumericField<int>>(23);
            content.AddComponentParameter(24, "Label", L["MonthlyPrice"].Value);
            content.AddComponentParameter(25, "Required", true);
            content.AddComponentParameter(26, "Min", 0);
            content.AddComponentParameter(27, "HelperText", L["MonthlyPriceHelp"].Value);
            content.AddComponentParameter(28, "Class", "mt-3");
            content.AddComponentParameter(29, "Value", _monthlyPriceCents);
            content.AddComponentParameter(30, "ValueChanged", EventCallback.Factory.Create<int>(this, v => _monthlyPriceCents = v));
            content.CloseComponent();

            content.OpenComponent<MudNumericField<int>>(31);
            content.AddComponentParameter(32, "Label", L["Rank"].Value);
            // The range 0 to 3 is enforced only by this field's Min and Max; SaveAsync does not
            // check it.
            content.AddComponentParameter(33, "Min", 0);
            content.AddComponentParameter(34, "Max", 3);
            content.AddComponentParameter(35, "HelperText", L["RankHelp"].Value);
            content.AddComponentParameter(36, "Class", "mt-3");
            content.AddComponentParameter(37, "Value", _rank);
            content.AddComponentParameter(38, "ValueChanged", EventCallback.Factory.Create<int>(this, v => _rank = v));
            content.CloseComponent();

            content.OpenComponent<MudTextField<string>>(39);
            content.AddComponentParameter(40, "Label", L["Currency"].Value);
            content.AddComponentParameter(41, "Required", true);
            // MaxLength 3 limits typing, but SaveAsync only rejects an empty or whitespace-only
            // currency, so shorter values are still sent.
            content.AddComponentParameter(42, "MaxLength", 3);
            content.AddComponentParameter(43, "HelperText", L["CurrencyHelp"].Value);
            content.AddComponentParameter(44, "Class", "mt-3");
            content.AddComponentParameter(45, "Value", _currency);
            content.AddComponentParameter(46, "ValueChanged", EventCallback.Factory.Create<string>(this, v => _currency = v));
            content.CloseComponent();

            // Nullable field: clearing it stores null in _maxMembers, and null is passed on to the
            // request as is. The lower bound of 1 applies only to values that are entered.
            content.OpenComponent<MudNumericField<int?>>(47);
            content.AddComponentParameter(48, "Label", L["MaxMembers"].Value);
            content.AddComponentParameter(49, "Min", (int?)1);
            content.AddComponentParameter(50, "HelperText", L["MaxMembersHelp"].Value);
            content.AddComponentParameter(51, "Class", "mt-3");
            content.AddComponentParameter(52, "Value", _maxMembers);
            content.AddComponentParameter(53, "ValueChanged", EventCallback.Factory.Create<int?>(this, v => _maxMembers = v));
            content.CloseComponent();

            content.OpenComponent<MudNumericField<int?>>(54);
            content.AddComponentParameter(55, "Label", L["MaxStaff"].Value);
            content.AddComponentParameter(56, "Min", (int?)1);
            content.AddComponentParameter(57, "Class", "mt-3");
            content.AddComponentParameter(58, "Value", _maxStaff);
            content.AddComponentParameter(59, "ValueChanged", EventCallback.Factory.Create<int?>(this, v => _maxStaff = v));
            content.CloseComponent();

            content.OpenComponent<MudNumericField<int?>>(60);
            content.AddComponentParameter(61, "Label", L["MaxLocations"].Value);
            content.AddComponentParameter(62, "Min", (int?)1);
            content.AddComponentParameter(63, "Class", "mt-3");
            content.AddComponentParameter(64, "Value", _maxLocations);
            content.AddComponentParameter(65, "ValueChanged", EventCallback.Factory.Create<int?>(this, v => _maxLocations = v));
            content.CloseComponent();

            content.OpenComponent<MudTextField<string>>(66);
            content.AddComponentParameter(67, "Label", L["Description"].Value);
            content.AddComponentParameter(68, "Lines", 2);
            content.AddComponentParameter(69, "Class", "mt-3");
            content.AddComponentParameter(70, "Value", _description);
            content.AddComponentParameter(71, "ValueChanged", EventCallback.Factory.Create<string>(this, v => _description = v));
            content.CloseComponent();

            content.OpenComponent<MudTextField<string>>(72);
            content.AddComponentParameter(73, "Label", L["DescriptionDe"].Value);
            content.AddComponentParameter(74, "Lines", 2);
            content.AddComponentParameter(75, "Class", "mt-3");
            content.AddComponentParameter(76, "Value", _descriptionDe);
            content.AddComponentParameter(77, "ValueChanged", EventCallback.Factory.Create<string>(this, v => _descriptionDe = v));
            content.CloseComponent();

            content.OpenComponent<MudSelect<string>>(78);
            content.AddComponentParameter(79, "Label", L["Features"].Value);
            content.AddComponentParameter(80, "MultiSelection", true);
            // The HashSet is handed over as IReadOnlyCollection<string> to match the select's
            // parameter type. The change callback replaces _features with a new set rather than
            // changing the old one.
            content.AddComponentParameter(81, "SelectedValues", (IReadOnlyCollection<string>)_features);
            content.AddComponentParameter(82, "SelectedValuesChanged",
                EventCallback.Factory.Create<IReadOnlyCollection<string>>(this, vals => _features = vals.ToHashSet()));
            content.AddComponentParameter(83, "Class", "mt-3");
            content.AddAttribute(84, "ChildContent", (RenderFragment)(items =>
            {
                // Offers every name of the FeatureArea enum as a plain string, so features are
                // stored and sent by name, not by numeric value. The same sequence numbers 85 to
                // 88 repeat in each iteration, which is how Blazor expects frames inside a loop.
                foreach (var feature in Enum.GetNames<Domain.Enums.FeatureArea>())
                {
                    items.OpenComponent<MudSelectItem<string>>(85);
                    items.AddComponentParameter(86, "Value", feature);
                    items.AddAttribute(87, "ChildContent", (RenderFragment)(text => text.AddContent(88, feature)));
                    items.CloseComponent();
                }
            }));
            content.CloseComponent();

            // Edit-only section: a brand-new tier has no active flag to toggle and no Stripe ids
            // to show.
            if (Tier is not null)
            {
                content.OpenComponent<MudSwitch<bool>>(89);
                content.AddComponentParameter(90, "Label", L["Active"].Value);
                content.AddComponentParameter(91, "Color", Color.Primary);
                content.AddComponentParameter(92, "Class", "mt-3");
                content.AddComponentParameter(93, "Value", _active);
                content.AddComponentParameter(94, "ValueChanged", EventCallback.Factory.Create<bool>(this, v => _active = v));
                content.CloseComponent();

                // The Stripe heading is shown only when at least one id is present. Each id is
                // shown read-only, straight from Tier, and is never copied into a field or sent
                // back.
                if (Tier.StripeProductId is not null || Tier.StripePriceIdMonthly is not null || Tier.StripePriceIdAnnual is not null)
                {
                    content.OpenComponent<MudText>(95);
                    content.AddComponentParameter(96, "Typo", Typo.subtitle2);
                    content.AddComponentParameter(97, "Class", "mt-4");
                    content.AddAttribute(98, "ChildContent", (RenderFragment)(text => text.AddContent(99, L["StripeIds"].Value)));
                    content.CloseComponent();

                    if (Tier.StripeProductId is not null)
                    {
                        content.OpenComponent<MudTextField<string>>(100);
                        content.AddComponentParameter(101, "Value", Tier.StripeProductId);
                        // These labels are literal text and do not go through the localizer.
                        content.AddComponentParameter(102, "Label", "Stripe Product ID");
                        content.AddComponentParameter(103, "ReadOnly", true);
                        content.AddComponentParameter(104, "Class", "mt-2");
                        content.CloseComponent();
                    }
                    if (Tier.StripePriceIdMonthly is not null)
                    {
                        content.OpenComponent<MudTextField<string>>(105);
                        content.AddComponentParameter(106, "Value", Tier.StripePriceIdMonthly);
                        content.AddComponentParameter(107, "Label", "Stripe Price ID (Monthly)");
                        content.AddComponentParameter(108, "ReadOnly", true);
                        content.AddComponentParameter(109, "Class", "mt-2");
                        content.CloseComponent();
                    }
                    if (Tier.StripePriceIdAnnual is not null)
                    {
                        content.OpenComponent<MudTextField<string>>(110);
                        content.AddComponentParameter(111, "Value", Tier.StripePriceIdAnnual);
                        content.AddComponentParameter(112, "Label", "Stripe Price ID (Annual)");
                        content.AddComponentParameter(113, "ReadOnly", true);
                        content.AddComponentParameter(114, "Class", "mt-2");
                        content.CloseComponent();
                    }
                }
            }
        }));
        builder.AddAttribute(115, "DialogActions", (RenderFragment)(actions =>
        {
            actions.OpenComponent<MudButton>(116);
            actions.AddComponentParameter(117, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            actions.AddAttribute(118, "ChildContent", (RenderFragment)(text => text.AddContent(119, CL["Cancel"].Value)));
            actions.CloseComponent();

            actions.OpenComponent<MudButton>(120);
            actions.AddComponentParameter(121, "Color", Color.Primary);
            actions.AddComponentParameter(122, "Variant", Variant.Filled);
            actions.AddComponentParameter(123, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveAsync));
            // Read at each render; it is true only while SaveAsync is waiting on the API.
            actions.AddComponentParameter(124, "Disabled", _busy);
            actions.AddAttribute(125, "ChildContent", (RenderFragment)(text => text.AddContent(126, CL["Save"].Value)));
            actions.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Copies the tier's values into the editing fields. It runs after every parameter update, so
    /// if the host supplies parameters again, unsaved edits are reset to Tier's values. In create
    /// mode nothing is copied and the field defaults remain.
    /// </summary>
    protected override void OnParametersSet()
    {
        if (Tier is not null)
        {
            _name = Tier.Name;
            _slug = Tier.Slug;
            _nameDe = Tier.NameDe;
            _monthlyPriceCents = Tier.MonthlyPriceCents;
            _rank = Tier.Rank;
            _currency = Tier.Currency;
            _maxMembers = Tier.MaxMembers;
            _maxStaff = Tier.MaxStaff;
            _maxLocations = Tier.MaxLocations;
            _description = Tier.Description;
            _descriptionDe = Tier.DescriptionDe;
            // Copied into a new set so that toggling features in the dialog does not change
            // Tier.Features before the save succeeds.
            _features = [.. Tier.Features];
            _active = Tier.Active;
            // Overwrites the Kind parameter from inside the component so that the tier's own kind
            // wins over whatever the host passed in.
            Kind = Tier.Kind;
        }
    }

    /// <summary>
    /// Numeric editing state. In create mode these start at 0 and null, and those values are sent
    /// unless the user changes them.
    /// </summary>
    private int _monthlyPriceCents;
    private int _rank;
    private int? _maxMembers;
    private int? _maxStaff;
    private int? _maxLocations;

    private void Cancel() => Dialog.Cancel();

    private async Task SaveAsync()
    {
        // Name, slug and currency are the only checks before sending. A failed check returns
        // silently: no snackbar is shown and the dialog stays open.
        if (string.IsNullOrWhiteSpace(_name) || string.IsNullOrWhiteSpace(_slug) ||
            string.IsNullOrWhiteSpace(_currency))
            return;

        // Set before the first await, so the render that Blazor does when the async handler yields
        // already shows Save disabled. This prevents a second click from sending a duplicate
        // request.
        _busy = true;
        try
        {
            // A List snapshot of the selected names, shared by both request shapes.
            var features = _features.ToList();
            PlatformPriceTierDto? result;
            if (Tier is null)
            {
                // The constructor takes kind, slug, name, currency and member limit by position,
                // together with fixed literal values. Price, rank, the other limits, the
                // translations and the features are set through initializers.
                result = await Api.CreatePlatformPriceTierAsync(
                    new PlatformPriceTierCreateDto(Kind, _slug, _name,
                        0, _currency, _maxMembers, null)
                    {
                        MonthlyPriceCents = _monthlyPriceCents,
                        Rank = _rank,
                        MaxStaff = _maxStaff,
                        MaxLocations = _maxLocations,
                        NameDe = _nameDe,
                        Description = _description,
                        DescriptionDe = _descriptionDe,
                        Features = features,
                    });
            }
            else
            {
                // Addressed by the original tier's Id. Slug and Kind are not part of the update;
                // the active flag is.
                result = await Api.UpdatePlatformPriceTierAsync(
                    Tier.Id,
                    new PlatformPriceTierUpdateDto(_name, null, _currency, _maxMembers, _active, null)
                    {
                        MonthlyPriceCents = _monthlyPriceCents,
                        Rank = _rank,
                        MaxStaff = _maxStaff,
                        MaxLocations = _maxLocations,
                        NameDe = _nameDe,
                        Description = _description,
                        DescriptionDe = _descriptionDe,
                        Features = features,
                    });
            }
            // A null result is treated as failure: the dialog stays open with the user's input
            // intact, so Save can be tried again.
            if (result is null)
                Snackbar.Add(CL["ErrorOccurred"], Severity.Error);
            else
                Dialog.Close(DialogResult.Ok(true));
        }
        catch (System.Net.Http.HttpRequestException ex) when (ex.StatusCode == System.Net.HttpStatusCode.Conflict)
        {
            // Only an HTTP 409 is reported here, as a taken slug. Other exceptions leave the
            // handler, and the finally block still clears _busy so the Save button becomes usable
            // again.
            Snackbar.Add(L["SlugTaken"], Severity.Warning);
        }
        finally { _busy = false; }
    }
}
