/*
 * Builds, in code, a MudBlazor dialog that walks the user through filing a support ticket: pick
 * who handles it (the platform or the active gym's organisation), enter a subject while matching
 * help articles are suggested, then add a description and priority, and submit through the API
 * client. BuildRenderTree puts BuildStepper in the dialog body and BuildActions in its footer, and
 * both read the shared _step index, which Next, Back and the stepper's ActiveIndexChanged move.
 * Setting ForcedTarget removes the category step, so every later step index drops by one. Help
 * content is fetched once, on the first subject change, and then filtered locally on each
 * keystroke. A successful submit closes the dialog with the created ticket as its result.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using MudBlazor;
using Cyvidex.App.Shared.Localization;
using Cyvidex.App.Shared.Navigation;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Services;
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Components.Dialogs;

public class SupportTicketWizard : ComponentBase
{
    [CascadingParameter] private IMudDialogInstance Dialog { get; set; } = null!;
    /// <summary>
    /// When set, this fixes the handler, hides the category step and is copied into _target during
    /// initialisation.
    /// </summary>
    [Parameter] public SupportTicketHandler? ForcedTarget { get; set; }

    [Inject] private ILogger<SupportTicketWizard> Logger { get; set; } = null!;
    [Inject] private IStringLocalizer<Common> CL { get; set; } = null!;
    [Inject] private IStringLocalizer<Cyvidex.App.Shared.Resources.Components.Dialogs.SupportTicketWizard> L { get; set; } = null!;
    [Inject] private ISnackbar Snackbar { get; set; } = null!;
    [Inject] private NavigationManager Nav { get; set; } = null!;
    [Inject] private ILanguageProvider Lang { get; set; } = null!;
    [Inject] private IMeProvider Me { get; set; } = null!;
    [Inject] private IActiveGymState ActiveGym { get; set; } = null!;
    [Inject] private ICyvidexApiClient Api { get; set; } = null!;

    /// <summary>
    /// Zero-based index of the visible step, kept between 0 and LastStep; with ForcedTarget, 0 is
    /// subject and 1 is details, otherwise 0 is category, 1 subject and 2 details.
    /// </summary>
    private int _step;
    /// <summary>
    /// Starts as Platform; Org can only be picked when an active gym exists, unless ForcedTarget
    /// supplies it.
    /// </summary>
    private SupportTicketHandler _target = SupportTicketHandler.Platform;
    private string _subject = string.Empty;
    private string _description = string.Empty;
    private SupportTicketPriority _priority = SupportTicketPriority.Normal;
    /// <summary>
    /// Name of the active gym's location, shown in the Org category title; stays empty when it
    /// can't be resolved.
    /// </summary>
    private string _orgName = string.Empty;
    /// <summary>
    /// True while SubmitAsync awaits the API, which disables the submit button.
    /// </summary>
    private bool _busy;
    /// <summary>
    /// Set before the fetch starts, so a failed load is not retried and later keystrokes don't
    /// start a second request.
    /// </summary>
    private bool _helpLoaded;
    private List<HelpContentDto> _allHelp = new();
    /// <summary>
    /// Refilled on every subject change with at most five matching help items.
    /// </summary>
    private readonly List<HelpContentDto> _suggestions = new();

    private int FirstStep => 0;
    /// <summary>
    /// Last index is 1 when the category step is hidden and 2 otherwise.
    /// </summary>
    private int LastStep => ForcedTarget.HasValue ? 1 : 2;
    /// <summary>
    /// The subject step sits at index 0 without the category step and at 1 with it.
    /// </summary>
    private int SubjectStepIndex => ForcedTarget.HasValue ? 0 : 1;

    private string SubjectPlaceholder => _target == SupportTicketHandler.Org
        ? L["SubjectPlaceholderOrg"]
        : L["SubjectPlaceholderPlatform"];

    /// <summary>
    /// Only the subject step blocks Next, until the subject has a non-whitespace character; the
    /// category step always has a selected value, so it never blocks.
    /// </summary>
    private bool CanAdvance => _step != SubjectStepIndex || !string.IsNullOrWhiteSpace(_subject);
    /// <summary>
    /// Both text fields must have non-whitespace content; priority and target always hold a value.
    /// </summary>
    private bool CanSubmit => !string.IsNullOrWhiteSpace(_subject) && !string.IsNullOrWhiteSpace(_description);

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudDialog>(0);
        // Method groups cast to RenderFragment, so the stepper and buttons are rebuilt from
        // current state on each render.
        builder.AddComponentParameter(1, "DialogContent", (RenderFragment)BuildStepper);
        builder.AddComponentParameter(2, "DialogActions", (RenderFragment)BuildActions);
        builder.CloseComponent();
    }

    private void BuildStepper(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudStepper>(0);
        builder.AddComponentParameter(1, "ShowResetButton", false);
        builder.AddComponentParameter(2, "Class", "x-ticket-wizard");
        builder.AddComponentParameter(3, "Style", "min-width: 320px;");
        builder.AddComponentParameter(4, "ActiveIndex", _step);
        // Keeps _step in sync when the stepper itself changes the active index, so the footer
        // buttons match the shown step.
        builder.AddComponentParameter(5, "ActiveIndexChanged", EventCallback.Factory.Create<int>(this, value => _step = value));
        // The wizard renders its own navigation buttons in the dialog actions.
        builder.AddComponentParameter(6, "ActionContent", (RenderFragment<MudStepper>)(stepper => content => { }));
        builder.AddComponentParameter(7, "ChildContent", (RenderFragment)(steps =>
        {
            // Steps use fixed sequence numbers 0, 10 and 20 whether or not the category step
            // exists, so subject and details keep stable positions for rendering.
            if (!ForcedTarget.HasValue)
                AddStep(steps, 0, L["StepCategory"], BuildCategoryStep);
            AddStep(steps, 10, L["StepSubject"], BuildSubjectStep);
            AddStep(steps, 20, L["StepDetails"], BuildDetailsStep);
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Uses the given sequence and the next two, so callers space their sequences by ten to avoid
    /// overlap.
    /// </summary>
    private static void AddStep(RenderTreeBuilder builder, int sequence, string title, RenderFragment content)
    {
        builder.OpenComponent<MudStep>(sequence);
        builder.AddComponentParameter(sequence + 1, "Title", title);
        builder.AddComponentParameter(sequence + 2, "ChildContent", content);
        builder.CloseComponent();
    }

    private void BuildCategoryStep(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudText>(0);
        builder.AddComponentParameter(1, "Typo", Typo.subtitle1);
        builder.AddComponentParameter(2, "Class", "mb-3");
        builder.AddComponentParameter(3, "ChildContent", TextContent(L["ChooseCategory"]));
        builder.CloseComponent();

        builder.OpenComponent<MudList<SupportTicketHandler>>(4);
        builder.AddComponentParameter(5, "data-testid", "ticket-wizard-category");
        builder.AddComponentParameter(6, "SelectedValue", _target);
        // Selecting a list item writes straight into _target, which the submit uses.
        builder.AddComponentParameter(7, "SelectedValueChanged", EventCallback.Factory.Create<SupportTicketHandler>(this, value => _target = value));
        builder.AddComponentParameter(8, "ChildContent", (RenderFragment)(items =>
        {
            AddCategory(items, 0, SupportTicketHandler.Platform, Icons.Material.Filled.Apps,
                "ticket-wizard-category-platform", L["CatPlatformTitle"], L["CatPlatformDesc"]);
            // The organisation option appears only when an active gym is set.
            if (ActiveGym.ActiveGymId.HasValue)
            {
                // The title resource is formatted with _orgName, which may be empty if the name
                // could not be resolved.
                AddCategory(items, 10, SupportTicketHandler.Org, Icons.Material.Filled.Business,
                    "ticket-wizard-category-org", L["CatOrgTitle", _orgName], L["CatOrgDesc"]);
            }
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Uses sequence through sequence + 4; the nested content is a separate fragment, so its own
    /// sequences restart at zero.
    /// </summary>
    private static void AddCategory(RenderTreeBuilder builder, int sequence, SupportTicketHandler value, string icon,
        string testId, string title, string description)
    {
        builder.OpenComponent<MudListItem<SupportTicketHandler>>(sequence);
        builder.AddComponentParameter(sequence + 1, "Value", value);
        builder.AddComponentParameter(sequence + 2, "Icon", icon);
        builder.AddComponentParameter(sequence + 3, "data-testid", testId);
        builder.AddComponentParameter(sequence + 4, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenComponent<MudText>(0);
            content.AddComponentParameter(1, "Typo", Typo.subtitle2);
            content.AddComponentParameter(2, "ChildContent", TextContent(title));
            content.CloseComponent();

            content.OpenComponent<MudText>(3);
            content.AddComponentParameter(4, "Typo", Typo.body2);
            content.AddComponentParameter(5, "Class", "mud-text-secondary");
            content.AddComponentParameter(6, "ChildContent", TextContent(description));
            content.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void BuildSubjectStep(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudTextField<string>>(0);
        builder.AddComponentParameter(1, "AutoFocus", true);
        builder.AddComponentParameter(2, "Label", L["SubjectLabel"].Value);
        builder.AddComponentParameter(3, "Placeholder", SubjectPlaceholder);
        builder.AddComponentParameter(4, "Immediate", true);
        builder.AddComponentParameter(5, "MaxLength", 200);
        builder.AddComponentParameter(6, "Variant", Variant.Outlined);
        builder.AddComponentParameter(7, "Class", "mb-3");
        builder.AddComponentParameter(8, "data-testid", "ticket-wizard-subject");
        builder.AddComponentParameter(9, "Value", _subject);
        // With Immediate set, this fires per keystroke: the subject is stored first, so the
        // suggestion rebuild filters on the new text.
        builder.AddComponentParameter(10, "ValueChanged", EventCallback.Factory.Create<string>(this, async value =>
        {
            _subject = value;
            await OnSubjectChanged();
        }));
        builder.CloseComponent();

        // With no suggestions, the heading, the list and the answered button are all left out.
        if (_suggestions.Count == 0) return;

        builder.OpenComponent<MudText>(11);
        builder.AddComponentParameter(12, "Typo", Typo.subtitle2);
        builder.AddComponentParameter(13, "Class", "mb-1");
        builder.AddComponentParameter(14, "ChildContent", TextContent(L["SuggestionsTitle"]));
        builder.CloseComponent();

        builder.OpenComponent<MudList<string>>(15);
        builder.AddComponentParameter(16, "Dense", true);
        builder.AddComponentParameter(17, "ChildContent", (RenderFragment)(list =>
        {
            foreach (var item in _suggestions)
            {
                list.OpenComponent<MudListItem<string>>(0);
                list.AddComponentParameter(1, "Icon", Icons.Material.Filled.Article);
                // Each suggestion links to its help article by slug and opens in a new browser
                // tab.
                list.AddComponentParameter(2, "Href", AppRoutes.Pages.HelpArticle(item.Slug));
                list.AddComponentParameter(3, "Target", "_blank");
                list.AddComponentParameter(4, "data-testid", "ticket-wizard-suggestion");
                list.AddComponentParameter(5, "ChildContent", TextContent(item.Title));
                list.CloseComponent();
            }
        }));
        builder.CloseComponent();

        builder.OpenComponent<MudButton>(18);
        builder.AddComponentParameter(19, "Variant", Variant.Text);
        builder.AddComponentParameter(20, "Color", Color.Primary);
        builder.AddComponentParameter(21, "StartIcon", Icons.Material.Filled.Check);
        // Lets the user close the wizard without a ticket when a suggested article already helped.
        builder.AddComponentParameter(22, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ThisAnswered));
        builder.AddComponentParameter(23, "Class", "mt-2");
        builder.AddComponentParameter(24, "data-testid", "ticket-wizard-answered");
        builder.AddComponentParameter(25, "ChildContent", TextContent(L["ThisAnswered"]));
        builder.CloseComponent();
    }

    private void BuildDetailsStep(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudTextField<string>>(0);
        builder.AddComponentParameter(1, "Label", L["DescriptionLabel"].Value);
        builder.AddComponentParameter(2, "Placeholder", L["DescriptionPlaceholder"].Value);
        builder.AddComponentParameter(3, "Immediate", true);
        builder.AddComponentParameter(4, "Lines", 5);
        builder.AddComponentParameter(5, "MaxLength", 2000);
        builder.AddComponentParameter(6, "Variant", Variant.Outlined);
        builder.AddComponentParameter(7, "Class", "mb-3");
        builder.AddComponentParameter(8, "data-testid", "ticket-wizard-description");
        builder.AddComponentParameter(9, "Value", _description);
        // Stored on every keystroke, so CanSubmit and the submit button's state follow the typed
        // text.
        builder.AddComponentParameter(10, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _description = value));
        builder.CloseComponent();

        builder.OpenComponent<MudSelect<SupportTicketPriority>>(11);
        builder.AddComponentParameter(12, "Label", L["PriorityLabel"].Value);
        builder.AddComponentParameter(13, "Variant", Variant.Outlined);
        builder.AddComponentParameter(14, "Value", _priority);
        builder.AddComponentParameter(15, "ValueChanged", EventCallback.Factory.Create<SupportTicketPriority>(this, value => _priority = value));
        builder.AddComponentParameter(16, "ChildContent", (RenderFragment)(items =>
        {
            // Priorities are listed from lowest to highest, each taking three sequences from a
            // base spaced by ten.
            AddPriority(items, 0, SupportTicketPriority.Low, L["PriorityLow"]);
            AddPriority(items, 10, SupportTicketPriority.Normal, L["PriorityNormal"]);
            AddPriority(items, 20, SupportTicketPriority.High, L["PriorityHigh"]);
            AddPriority(items, 30, SupportTicketPriority.Urgent, L["PriorityUrgent"]);
        }));
        builder.CloseComponent();
    }

    private static void AddPriority(RenderTreeBuilder builder, int sequence, SupportTicketPriority value, string text)
    {
        builder.OpenComponent<MudSelectItem<SupportTicketPriority>>(sequence);
        builder.AddComponentParameter(sequence + 1, "Value", value);
        builder.AddComponentParameter(sequence + 2, "ChildContent", TextContent(text));
        builder.CloseComponent();
    }

    private void BuildActions(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudButton>(0);
        builder.AddComponentParameter(1, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
        builder.AddComponentParameter(2, "ChildContent", TextContent(CL["Cancel"]));
        builder.CloseComponent();

        // Back is hidden on the first step.
        if (_step > FirstStep)
        {
            builder.OpenComponent<MudButton>(3);
            builder.AddComponentParameter(4, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Back));
            builder.AddComponentParameter(5, "data-testid", "ticket-wizard-back");
            builder.AddComponentParameter(6, "ChildContent", TextContent(L["Back"]));
            builder.CloseComponent();
        }

        // Before the last step the footer shows Next; on the last step it shows Submit instead.
        if (_step < LastStep)
        {
            builder.OpenComponent<MudButton>(7);
            builder.AddComponentParameter(8, "Color", Color.Primary);
            builder.AddComponentParameter(9, "Variant", Variant.Filled);
            builder.AddComponentParameter(10, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Next));
            builder.AddComponentParameter(11, "Disabled", !CanAdvance);
            builder.AddComponentParameter(12, "data-testid", "ticket-wizard-next");
            builder.AddComponentParameter(13, "ChildContent", TextContent(L["Next"]));
            builder.CloseComponent();
        }
        else
        {
            builder.OpenComponent<MudButton>(14);
            builder.AddComponentParameter(15, "Color", Color.Primary);
            builder.AddComponentParameter(16, "Variant", Variant.Filled);
            builder.AddComponentParameter(17, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SubmitAsync));
            // Disabled while a submit is in flight, so a second click can't send a duplicate
            // ticket.
            builder.AddComponentParameter(18, "Disabled", _busy || !CanSubmit);
            builder.AddComponentParameter(19, "data-testid", "ticket-wizard-submit");
            builder.AddComponentParameter(20, "ChildContent", TextContent(L["Submit"]));
            builder.CloseComponent();
        }
    }

    /// <summary>
    /// Wraps a plain string as a RenderFragment for ChildContent parameters; a null string renders
    /// nothing.
    /// </summary>
    private static RenderFragment TextContent(string? text) => builder => builder.AddContent(0, text);

    protected override async Task OnInitializedAsync()
    {
        // A forced target overrides the Platform default before the first render.
        if (ForcedTarget.HasValue)
            _target = ForcedTarget.Value;

        try
        {
            var me = await Me.GetMeAsync();
            var gymId = ActiveGym.ActiveGymId;
            // Takes the name of the first location whose Id equals the active gym id; a null
            // profile or no match gives an empty string.
            _orgName = me?.Locations.FirstOrDefault(l => l.Id == gymId)?.Name ?? string.Empty;
        }
        catch (Exception ex)
        {
            // A failed lookup is only logged; the wizard still opens, with an empty organisation
            // name.
            Logger.LogWarning(ex, "Support.TicketWizard.ResolveOrgName failed gymId={GymId}", ActiveGym.ActiveGymId);
        }
    }

    /// <summary>
    /// Closes the dialog as cancelled, returning no ticket.
    /// </summary>
    private void Cancel() => Dialog.Cancel();

    private void Back()
    {
        // The guard keeps _step from going below zero.
        if (_step > FirstStep) _step--;
    }

    private void Next()
    {
        // The guard keeps _step from passing LastStep.
        if (_step < LastStep) _step++;
    }

    /// <summary>
    /// Closes the dialog as cancelled, so the caller sees the same result as Cancel.
    /// </summary>
    private void ThisAnswered() => Dialog.Cancel();

    private async Task OnSubjectChanged()
    {
        // Lazy-load help content the first time the user types in the subject.
        await EnsureHelpLoadedAsync();
        // The rebuild runs after the load, so the first keystroke already sees the fetched list.
        RebuildSuggestions();
    }

    private async Task EnsureHelpLoadedAsync()
    {
        if (_helpLoaded) return;
        _helpLoaded = true;
        try
        {
            // Fetches help for the current locale and the active gym id, which may be null.
            var all = await Api.GetHelpContentAsync(Lang.CurrentLocale, ActiveGym.ActiveGymId);
            _allHelp = all.ToList();
        }
        catch (Exception ex)
        {
            Logger.LogWarning(ex, "Support.TicketWizardHelp.Load failed");
            // On failure the list is reset to empty, so no suggestions appear for the rest of the
            // dialog's life.
            _allHelp = new();
        }
    }

    private void RebuildSuggestions()
    {
        _suggestions.Clear();
        // Trimming means an all-space subject clears the suggestions instead of matching every
        // title with a space.
        var term = _subject?.Trim();
        if (string.IsNullOrEmpty(term)) return;

        // Matches titles that contain the trimmed subject, ignoring case, and keeps the first five
        // in fetched order; for example "pass" matches "Reset your password" and "Passes and
        // memberships", while items with a null title are skipped.
        _suggestions.AddRange(_allHelp
            .Where(i => i.Title?.Contains(term, StringComparison.OrdinalIgnoreCase) == true)
            .Take(5));
    }

    private async Task SubmitAsync()
    {
        // Checked again so a call that slips past the disabled button sends no incomplete ticket.
        if (!CanSubmit) return;
        _busy = true;
        try
        {
            // The ticket carries the active gym id, which may be null, with the subject,
            // description, priority and handler.
            var dto = new SupportTicketCreateDto(ActiveGym.ActiveGymId, _subject, _description, _priority, _target);
            var result = await Api.CreateSupportTicketAsync(dto);

            // A null result counts as failure: an error is shown and the dialog stays open so the
            // user can retry.
            if (result is null)
            {
                Logger.LogWarning("Support.TicketWizard.Submit failed target={Target} priority={Priority} (null result)", _target, _priority);
                Snackbar.Add(L["SubmitError"], Severity.Error);
                return;
            }

            Logger.LogInformation("Support.TicketWizard.Submit ok target={Target} priority={Priority}", _target, _priority);
            Snackbar.Add(L["SubmitSuccess"], Severity.Success);
            // The created ticket is handed back to whoever opened the dialog.
            Dialog.Close(DialogResult.Ok(result));
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, "Support.TicketWizard.Submit failed target={Target} priority={Priority}", _target, _priority);
            Snackbar.Add(L["SubmitError"], Severity.Error);
        }
        finally
        {
            // Always re-enables submit, after success, a null result or an exception.
            _busy = false;
        }
    }
}
