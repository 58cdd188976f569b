/*
 * Renders a routed page that loads one patient's detail record for the GUID in the URL and shows
 * it with MudBlazor components, built by hand through RenderTreeBuilder calls rather than Razor
 * markup. LoadAsync fetches a TherapistPatientDetailDto from the API client and stores it in
 * _detail, and every render method reads that shared field. BuildRenderTree wraps the content in
 * TherapistGuard, then picks one of three views: a loading skeleton, an empty state when no detail
 * came back, or a header followed by tabs for overview, treatment plans, medical notes and body
 * metrics. Buttons open MudBlazor dialogs or a delete confirmation. After a confirmed change the
 * page shows a snackbar and calls LoadAsync again, so the view is always rebuilt from fresh server
 * data and never patched in place.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Microsoft.Extensions.Localization;
using Cyvidex.App.Shared.Resources;
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Pages.Therapist;

/// <summary>
/// The ":guid" constraint means only URLs whose last segment parses as a GUID reach this page, and
/// Blazor binds that segment to UserId.
/// </summary>
[Route("/therapist/patients/{UserId:guid}")]
public class PatientDetail : ComponentBase
{
    /// <summary>
    /// Each of these constants holds inner SVG markup that is passed as the Icon or StartIcon
    /// parameter of MudBlazor components and EmptyState. Some are used in more than one place:
    /// PracticeIcon marks both the shared-practice chips and each treatment-plan row, and
    /// PlansIcon, NotesIcon and MetricsIcon each serve both a tab header and that tab's empty
    /// state.
    /// </summary>
    private const string PersonOffIcon = "<rect fill=\"none\" height=\"24\" width=\"24\"/><g><path d=\"M8.65,5.82C9.36,4.72,10.6,4,12,4c2.21,0,4,1.79,4,4c0,1.4-0.72,2.64-1.82,3.35L8.65,5.82z M20,17.17 c-0.02-1.1-0.63-2.11-1.61-2.62c-0.54-0.28-1.13-0.54-1.77-0.76L20,17.17z M21.19,21.19L2.81,2.81L1.39,4.22l8.89,8.89 c-1.81,0.23-3.39,0.79-4.67,1.45C4.61,15.07,4,16.1,4,17.22V20h13.17l2.61,2.61L21.19,21.19z\"/></g>";
    private const string PracticeIcon = "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><g><path d=\"M20,6h-4V4c0-1.1-0.9-2-2-2h-4C8.9,2,8,2.9,8,4v2H4C2.9,6,2,6.9,2,8v12c0,1.1,0.9,2,2,2h16c1.1,0,2-0.9,2-2V8 C22,6.9,21.1,6,20,6z M10,4h4v2h-4V4z M16,15h-3v3h-2v-3H8v-2h3v-3h2v3h3V15z\"/></g></g>";
    private const string WarningIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M1 21h22L12 2 1 21zm12-3h-2v-2h2v2zm0-4h-2v-4h2v4z\"/>";
    private const string PersonIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 12c2.21 0 4-1.79 4-4s-1.79-4-4-4-4 1.79-4 4 1.79 4 4 4zm0 2c-2.67 0-8 1.34-8 4v2h16v-2c0-2.66-5.33-4-8-4z\"/>";
    private const string AddIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19 13h-6v6h-2v-6H5v-2h6V5h2v6h6v2z\"/>";
    private const string EditIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M3 17.25V21h3.75L17.81 9.94l-3.75-3.75L3 17.25zM20.71 7.04c.39-.39.39-1.02 0-1.41l-2.34-2.34c-.39-.39-1.02-.39-1.41 0l-1.83 1.83 3.75 3.75 1.83-1.83z\"/>";
    private const string InfoIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 2C6.48 2 2 6.48 2 12s4.48 10 10 10 10-4.48 10-10S17.52 2 12 2zm1 15h-2v-6h2v6zm0-8h-2V7h2v2z\"/>";
    private const string PlansIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19 3h-4.18C14.4 1.84 13.3 1 12 1c-1.3 0-2.4.84-2.82 2H5c-1.1 0-2 .9-2 2v14c0 1.1.9 2 2 2h14c1.1 0 2-.9 2-2V5c0-1.1-.9-2-2-2zm-7 0c.55 0 1 .45 1 1s-.45 1-1 1-1-.45-1-1 .45-1 1-1zm2 14H7v-2h7v2zm3-4H7v-2h10v2zm0-4H7V7h10v2z\"/>";
    private const string NotesIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M3 18h12v-2H3v2zM3 6v2h18V6H3zm0 7h18v-2H3v2z\"/>";
    private const string MetricsIcon = "<g><path d=\"M0,0h24v24H0V0z\" fill=\"none\"/></g><g><g><path d=\"M19,3H5C3.9,3,3,3.9,3,5v14c0,1.1,0.9,2,2,2h14c1.1,0,2-0.9,2-2V5C21,3.9,20.1,3,19,3z M12,12c-1.66,0-3-1.34-3-3 s1.34-3,3-3s3,1.34,3,3S13.66,12,12,12z\"/><rect height=\"1\" width=\"1\" x=\"10\" y=\"8.5\"/><rect height=\"1\" width=\"1\" x=\"11.5\" y=\"8.5\"/><rect height=\"1\" width=\"1\" x=\"13\" y=\"8.5\"/></g></g>";
    private const string AddCircleIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 2C6.48 2 2 6.48 2 12s4.48 10 10 10 10-4.48 10-10S17.52 2 12 2zm5 11h-4v4h-2v-4H7v-2h4V7h2v4h4v2z\"/>";
    private const string DeleteIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M6 19c0 1.1.9 2 2 2h8c1.1 0 2-.9 2-2V7H6v12zM19 4h-3.5l-1-1h-5l-1 1H5v2h14V4z\"/>";

    /// <summary>
    /// Blazor can reuse this component instance when the user navigates to a different patient, in
    /// which case only this value changes. OnParametersSetAsync compares it with _loadedUserId to
    /// decide whether to fetch again.
    /// </summary>
    [Parameter]
    public Guid UserId { get; set; }

    /// <summary>
    /// The framework assigns injected properties before any lifecycle method runs, so "= default!"
    /// only silences nullable warnings and is never the value the code actually uses.
    /// </summary>
    [Inject] private IStringLocalizer<Common> CL { get; set; } = default!;
    [Inject] private IStringLocalizer<Resources.Pages.Therapist.PatientDetail> L { get; set; } = default!;
    [Inject] private NavigationManager Nav { get; set; } = default!;
    [Inject] private ISnackbar Snackbar { get; set; } = default!;
    [Inject] private IDialogService Dialogs { get; set; } = default!;
    [Inject] private Services.ICyvidexApiClient Api { get; set; } = default!;

    /// <summary>
    /// Starts as true so that the first render, which can happen before the fetch finishes, shows
    /// the skeleton instead of the "not accessible" empty state.
    /// </summary>
    private bool _loading = true;
    /// <summary>
    /// Holds null both before the first load and when the API returns no detail.
    /// RenderGuardedContent uses _loading to tell those two cases apart.
    /// </summary>
    private TherapistPatientDetailDto? _detail;
    /// <summary>
    /// Records which UserId the current or in-flight load was started for. It stays null until the
    /// first LoadAsync call, so the first comparison in OnParametersSetAsync can never match by
    /// accident.
    /// </summary>
    private Guid? _loadedUserId;

    /// <summary>
    /// Every builder call takes a sequence number that must stay fixed for that call site. The
    /// renderer diffs frames between renders by these numbers, so moving or renumbering a call
    /// changes how updates are matched. Calls inside a loop reuse the same number on every
    /// iteration on purpose.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title =>
        {
            // Produces a browser title such as "<AppTitle> — <patient name>". Before a load
            // succeeds it falls back to the localized "Patients" text, because _detail is still
            // null.
            title.AddContent(2, CL["AppTitle"].Value);
            title.AddMarkupContent(3, " — ");
            title.AddContent(4, _detail?.User.DisplayName ?? CL["Patients"].Value);
        }));
        builder.CloseComponent();

        // RenderGuardedContent is passed as a delegate and not called here. It therefore reads
        // _loading and _detail at the moment TherapistGuard renders its child content.
        builder.OpenComponent<Components.TherapistGuard>(6);
        builder.AddAttribute(7, "ChildContent", (RenderFragment)RenderGuardedContent);
        builder.CloseComponent();
    }

    /// <summary>
    /// Chooses exactly one of three outputs, checked in this order: still loading, loaded but null,
    /// and loaded with data. Each early return keeps the later branches from dereferencing a null
    /// _detail.
    /// </summary>
    private void RenderGuardedContent(RenderTreeBuilder builder)
    {
        if (_loading)
        {
            builder.OpenComponent<MudProgressLinear>(8);
            builder.AddComponentParameter(9, "Indeterminate", true);
            builder.AddComponentParameter(10, "Color", Color.Primary);
            builder.AddComponentParameter(11, "Class", "mb-4");
            builder.CloseComponent();
            builder.OpenComponent<MudSkeleton>(13);
            builder.AddComponentParameter(14, "Height", "80px");
            builder.AddComponentParameter(15, "SkeletonType", SkeletonType.Rectangle);
            builder.AddComponentParameter(16, "Class", "mb-3");
            builder.CloseComponent();
            builder.OpenComponent<MudSkeleton>(18);
            builder.AddComponentParameter(19, "Height", "40px");
            builder.AddComponentParameter(20, "SkeletonType", SkeletonType.Rectangle);
            builder.CloseComponent();
            return;
        }

        // A null result after loading has finished shows the same message no matter why the API
        // returned nothing.
        if (_detail is null)
        {
            builder.OpenComponent<Components.EmptyState>(21);
            builder.AddComponentParameter(22, "Icon", PersonOffIcon);
            builder.AddComponentParameter(23, "Message", L["PatientNotAccessible"].Value);
            builder.CloseComponent();
            return;
        }

        builder.OpenComponent<Components.PageShell>(24);
        builder.AddComponentParameter(25, "Title", _detail.User.DisplayName);
        builder.AddAttribute(26, "Breadcrumbs", (RenderFragment)(crumbs =>
        {
            crumbs.OpenComponent<Components.Navigation.PageBreadcrumbs>(27);
            // The last crumb has a null link because it stands for the current page. The first two
            // link back up the therapist area.
            crumbs.AddComponentParameter(28, "Items", (IReadOnlyList<Components.Navigation.PageBreadcrumbs.Crumb>)new[]
            {
                new Components.Navigation.PageBreadcrumbs.Crumb(CL["TherapistArea"].Value, "/therapist"),
                new Components.Navigation.PageBreadcrumbs.Crumb(CL["Patients"].Value, "/therapist/patients"),
                new Components.Navigation.PageBreadcrumbs.Crumb(_detail.User.DisplayName, null)
            });
            crumbs.CloseComponent();
        }));
        // RenderPatientContent is reached only through this branch, which is why it can assume
        // _detail is not null.
        builder.AddAttribute(29, "ChildContent", (RenderFragment)RenderPatientContent);
        builder.CloseComponent();
    }

    /// <summary>
    /// Draws the header card, an optional allergies alert and the tab strip. The tab bodies are
    /// separate methods that the tabs invoke as render fragments. The local "detail" captures the
    /// non-null _detail once so that the nested lambdas share it.
    /// </summary>
    private void RenderPatientContent(RenderTreeBuilder builder)
    {
        var detail = _detail!;

        builder.OpenComponent<MudPaper>(30);
        builder.AddComponentParameter(31, "Class", "x-elevated pa-5 mb-6 d-flex align-center gap-4 flex-wrap");
        builder.AddComponentParameter(32, "Elevation", 2);
        builder.AddComponentParameter(33, "Style", "border-radius: 16px;");
        builder.AddAttribute(34, "ChildContent", (RenderFragment)(header =>
        {
            header.OpenComponent<MudAvatar>(35);
            header.AddComponentParameter(36, "Size", Size.Large);
            header.AddComponentParameter(37, "Color", Color.Success);
            header.AddComponentParameter(38, "Style", "width: 64px; height: 64px; font-size: 1.5rem;");
            header.AddAttribute(39, "ChildContent", (RenderFragment)(avatar =>
                avatar.AddContent(40, (object)(detail.User.DisplayName.Length > 0 ? detail.User.DisplayName[0] : '?'))));
            header.CloseComponent();

            header.OpenElement(42, "div");
            header.AddAttribute(43, "class", "flex-grow-1");
            header.OpenComponent<MudText>(44);
            header.AddComponentParameter(45, "Typo", Typo.body2);
            header.AddComponentParameter(46, "Class", "mud-text-secondary");
            // The email is passed through AddContent, which HTML-encodes it. A null email shows as
            // a dash.
            header.AddAttribute(47, "ChildContent", (RenderFragment)(text => text.AddContent(48, detail.User.Email ?? "—")));
            header.CloseComponent();
            // The wrapper div and its chips are emitted only when at least one shared practice
            // exists, so an empty list adds no stray empty div.
            if (detail.SharedPractices.Count > 0)
            {
                header.OpenElement(49, "div");
                header.AddAttribute(50, "class", "d-flex flex-wrap gap-1 mt-2");
                foreach (var practice in detail.SharedPractices)
                {
                    header.OpenComponent<MudChip<string>>(51);
                    header.AddComponentParameter(52, "Size", (Size?)Size.Small);
                    header.AddComponentParameter(53, "Icon", PracticeIcon);
                    header.AddComponentParameter(54, "Variant", (Variant?)Variant.Outlined);
                    header.AddComponentParameter(55, "Color", (Color?)Color.Default);
                    header.AddAttribute(56, "ChildContent", (RenderFragment)(chip => chip.AddContent(57, practice.Name)));
                    header.CloseComponent();
                }
                header.CloseElement();
            }
            header.CloseElement();
        }));
        builder.CloseComponent();

        // The null-forgiving Profile! inside the lambda is justified here. A null Profile makes
        // Profile?.AllergiesNote null, IsNullOrWhiteSpace then returns true, and the whole alert
        // is skipped.
        if (!string.IsNullOrWhiteSpace(detail.Profile?.AllergiesNote))
        {
            builder.OpenComponent<MudAlert>(58);
            builder.AddComponentParameter(59, "Severity", Severity.Warning);
            builder.AddComponentParameter(60, "Class", "mb-4");
            builder.AddComponentParameter(61, "Icon", WarningIcon);
            builder.AddAttribute(62, "ChildContent", (RenderFragment)(alert =>
            {
                alert.OpenElement(63, "strong");
                alert.AddContent(64, L["Allergies"].Value);
                alert.AddContent(65, ":");
                alert.CloseElement();
                alert.AddContent(66, " ");
                alert.AddContent(67, detail.Profile!.AllergiesNote);
            }));
            builder.CloseComponent();
        }

        // There are four tabs in fixed order. The three data tabs show a badge with their list
        // count, and the overview tab has none. The badge counts come from the same lists the tab
        // bodies iterate, so they always agree with what the tab shows.
        builder.OpenComponent<MudTabs>(68);
        builder.AddComponentParameter(69, "Elevation", 0);
        builder.AddComponentParameter(70, "Rounded", true);
        builder.AddComponentParameter(71, "ApplyEffectsToContainer", true);
        builder.AddComponentParameter(72, "TabPanelsClass", "pt-4");
        builder.AddAttribute(73, "ChildContent", (RenderFragment)(tabs =>
        {
            tabs.OpenComponent<MudTabPanel>(74);
            tabs.AddComponentParameter(75, "Text", CL["Overview"].Value);
            tabs.AddComponentParameter(76, "Icon", PersonIcon);
            tabs.AddAttribute(77, "ChildContent", (RenderFragment)RenderOverview);
            tabs.CloseComponent();

            tabs.OpenComponent<MudTabPanel>(170);
            tabs.AddComponentParameter(171, "Text", L["TreatmentPlans"].Value);
            tabs.AddComponentParameter(172, "Icon", PlansIcon);
            // BadgeData is typed as object in MudTabPanel, so the int count is boxed explicitly to
            // match that parameter type.
            tabs.AddComponentParameter(173, "BadgeData", (object)detail.TreatmentPlans.Count);
            tabs.AddComponentParameter(174, "BadgeColor", Color.Primary);
            tabs.AddAttribute(175, "ChildContent", (RenderFragment)RenderTreatmentPlans);
            tabs.CloseComponent();

            tabs.OpenComponent<MudTabPanel>(256);
            tabs.AddComponentParameter(257, "Text", L["MedicalNotes"].Value);
            tabs.AddComponentParameter(258, "Icon", NotesIcon);
            tabs.AddComponentParameter(259, "BadgeData", (object)detail.RecentMedicalNotes.Count);
            tabs.AddComponentParameter(260, "BadgeColor", Color.Primary);
            tabs.AddAttribute(261, "ChildContent", (RenderFragment)RenderMedicalNotes);
            tabs.CloseComponent();

            tabs.OpenComponent<MudTabPanel>(315);
            tabs.AddComponentParameter(316, "Text", CL["BodyMetrics"].Value);
            tabs.AddComponentParameter(317, "Icon", MetricsIcon);
            tabs.AddComponentParameter(318, "BadgeData", (object)detail.RecentBodyMetrics.Count);
            tabs.AddComponentParameter(319, "BadgeColor", Color.Primary);
            tabs.AddAttribute(320, "ChildContent", (RenderFragment)RenderBodyMetrics);
            tabs.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Shows the profile create/edit button and then either an empty state or two cards, one for
    /// insurance and one for clinical data. The button is emitted before the null check so that a
    /// patient with no profile can still get one created.
    /// </summary>
    private void RenderOverview(RenderTreeBuilder builder)
    {
        var detail = _detail!;

        builder.OpenElement(78, "div");
        builder.AddAttribute(79, "class", "d-flex justify-end mb-3");
        builder.OpenComponent<MudButton>(80);
        builder.AddComponentParameter(81, "Variant", Variant.Outlined);
        builder.AddComponentParameter(82, "Color", Color.Primary);
        // Both the icon and the label switch on whether a profile exists. OpenEditProfileAsync
        // uses the same test for its dialog title and snackbar text.
        builder.AddComponentParameter(83, "StartIcon", detail.Profile is null ? AddIcon : EditIcon);
        builder.AddComponentParameter(84, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenEditProfileAsync));
        builder.AddAttribute(85, "ChildContent", (RenderFragment)(button =>
            button.AddContent(86, (detail.Profile is null ? L["CreateProfile"] : L["EditProfile"]).Value)));
        builder.CloseComponent();
        builder.CloseElement();

        if (detail.Profile is null)
        {
            builder.OpenComponent<Components.EmptyState>(87);
            builder.AddComponentParameter(88, "Icon", InfoIcon);
            builder.AddComponentParameter(89, "Message", L["NoProfile"].Value);
            builder.CloseComponent();
            return;
        }

        var profile = detail.Profile;

        builder.OpenComponent<MudGrid>(90);
        builder.AddComponentParameter(91, "Spacing", 3);
        builder.AddAttribute(92, "ChildContent", (RenderFragment)(grid =>
        {
            grid.OpenComponent<MudItem>(93);
            grid.AddComponentParameter(94, "xs", 12);
            grid.AddComponentParameter(95, "md", 6);
            grid.AddAttribute(96, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<MudPaper>(97);
                item.AddComponentParameter(98, "Class", "x-elevated pa-4");
                item.AddComponentParameter(99, "Elevation", 2);
                item.AddComponentParameter(100, "Style", "border-radius: 16px;");
                item.AddAttribute(101, "ChildContent", (RenderFragment)(paper =>
                {
                    paper.OpenComponent<MudText>(102);
                    paper.AddComponentParameter(103, "Typo", Typo.h6);
                    paper.AddComponentParameter(104, "Class", "mb-3");
                    paper.AddAttribute(105, "ChildContent", (RenderFragment)(text => text.AddContent(106, L["Insurance"].Value)));
                    paper.CloseComponent();

                    paper.OpenComponent<MudText>(108);
                    paper.AddComponentParameter(109, "Typo", Typo.body2);
                    paper.AddAttribute(110, "ChildContent", (RenderFragment)(text =>
                    {
                        text.OpenElement(111, "strong");
                        text.AddContent(112, L["Carrier"].Value);
                        text.AddContent(113, ":");
                        text.CloseElement();
                        text.AddContent(114, " ");
                        // Missing profile fields render as a dash instead of an empty value, so
                        // each label always has visible text after it.
                        text.AddContent(115, profile.InsuranceCarrier ?? "—");
                    }));
                    paper.CloseComponent();

                    paper.OpenComponent<MudText>(117);
                    paper.AddComponentParameter(118, "Typo", Typo.body2);
                    paper.AddAttribute(119, "ChildContent", (RenderFragment)(text =>
                    {
                        text.OpenElement(120, "strong");
                        text.AddContent(121, L["MemberId"].Value);
                        text.AddContent(122, ":");
                        text.CloseElement();
                        text.AddContent(123, " ");
                        text.AddContent(124, profile.InsuranceMemberId ?? "—");
                    }));
                    paper.CloseComponent();

                    paper.OpenComponent<MudText>(126);
                    paper.AddComponentParameter(127, "Typo", Typo.body2);
                    paper.AddComponentParameter(128, "Class", "mt-2");
                    paper.AddAttribute(129, "ChildContent", (RenderFragment)(text =>
                    {
                        text.OpenElement(130, "strong");
                        text.AddContent(131, L["DateOfBirth"].Value);
                        text.AddContent(132, ":");
                        text.CloseElement();
                        // AddMarkupContent inserts raw markup, so it is used only with constant
                        // literals like this space. All patient data goes through AddContent,
                        // which encodes it.
                        text.AddMarkupContent(133, " ");
                        // The "yyyy-MM-dd" pattern gives a fixed, culture-independent layout such
                        // as a four-digit year, a two-digit month and a two-digit day. A null date
                        // shows a dash.
                        text.AddContent(134, profile.DateOfBirth is { } dateOfBirth ? dateOfBirth.ToString("yyyy-MM-dd") : "—");
                    }));
                    paper.CloseComponent();
                }));
                item.CloseComponent();
            }));
            grid.CloseComponent();

            grid.OpenComponent<MudItem>(136);
            grid.AddComponentParameter(137, "xs", 12);
            grid.AddComponentParameter(138, "md", 6);
            grid.AddAttribute(139, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<MudPaper>(140);
                item.AddComponentParameter(141, "Class", "x-elevated pa-4");
                item.AddComponentParameter(142, "Elevation", 2);
                item.AddComponentParameter(143, "Style", "border-radius: 16px;");
                item.AddAttribute(144, "ChildContent", (RenderFragment)(paper =>
                {
                    paper.OpenComponent<MudText>(145);
                    paper.AddComponentParameter(146, "Typo", Typo.h6);
                    paper.AddComponentParameter(147, "Class", "mb-3");
                    paper.AddAttribute(148, "ChildContent", (RenderFragment)(text => text.AddContent(149, L["Clinical"].Value)));
                    paper.CloseComponent();

                    paper.OpenComponent<MudText>(151);
                    paper.AddComponentParameter(152, "Typo", Typo.body2);
                    paper.AddAttribute(153, "ChildContent", (RenderFragment)(text =>
                    {
                        text.OpenElement(154, "strong");
                        text.AddContent(155, L["Conditions"].Value);
                        text.AddContent(156, ":");
                        text.CloseElement();
                        text.AddMarkupContent(157, " ");
                        text.AddContent(158, profile.ConditionsNote ?? "—");
                    }));
                    paper.CloseComponent();

                    paper.OpenComponent<MudText>(160);
                    paper.AddComponentParameter(161, "Typo", Typo.body2);
                    paper.AddComponentParameter(162, "Class", "mt-2");
                    paper.AddAttribute(163, "ChildContent", (RenderFragment)(text =>
                    {
                        text.OpenElement(164, "strong");
                        text.AddContent(165, L["EmergencyContact"].Value);
                        text.AddContent(166, ":");
                        text.CloseElement();
                        text.AddMarkupContent(167, " ");
                        // Each half falls back on its own, so a missing name with phone "555-0100"
                        // renders as "— · 555-0100". Both missing gives "— · —".
                        text.AddContent(168, (profile.EmergencyContactName ?? "—") + " · " + (profile.EmergencyContactPhone ?? "—"));
                    }));
                    paper.CloseComponent();
                }));
                item.CloseComponent();
            }));
            grid.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// The "New plan" button is always shown above the list, including when the list is empty. Each
    /// plan becomes a dense MudListItem whose Value is the plan DTO itself and whose body is drawn
    /// by RenderPlanItem.
    /// </summary>
    private void RenderTreatmentPlans(RenderTreeBuilder builder)
    {
        var detail = _detail!;

        builder.OpenElement(176, "div");
        builder.AddAttribute(177, "class", "d-flex justify-end mb-3");
        builder.OpenComponent<MudButton>(178);
        builder.AddComponentParameter(179, "Variant", Variant.Filled);
        builder.AddComponentParameter(180, "Color", Color.Primary);
        builder.AddComponentParameter(181, "StartIcon", AddIcon);
        builder.AddComponentParameter(182, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenCreatePlanAsync));
        builder.AddAttribute(183, "ChildContent", (RenderFragment)(button => button.AddContent(184, L["NewPlan"].Value)));
        builder.CloseComponent();
        builder.CloseElement();

        if (detail.TreatmentPlans.Count == 0)
        {
            builder.OpenComponent<Components.EmptyState>(185);
            builder.AddComponentParameter(186, "Icon", PlansIcon);
            builder.AddComponentParameter(187, "Message", L["NoTreatmentPlans"].Value);
            builder.CloseComponent();
            return;
        }

        builder.OpenComponent<MudList<TreatmentPlanDto>>(188);
        builder.AddComponentParameter(189, "Dense", true);
        builder.AddAttribute(190, "ChildContent", (RenderFragment)(list =>
        {
            // Each iteration of C# foreach has its own "plan" variable. That is why the item
            // lambda and the button callbacks in RenderPlanItem each bind to their own plan and
            // not to the last one in the list.
            foreach (var plan in detail.TreatmentPlans)
            {
                list.OpenComponent<MudListItem<TreatmentPlanDto>>(191);
                list.AddComponentParameter(192, "Value", plan);
                list.AddAttribute(193, "ChildContent", (RenderFragment)(item => RenderPlanItem(item, plan)));
                list.CloseComponent();
            }
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Lays out one plan row: a colored icon, a text block with title, meta line and optional goal,
    /// a status chip, and the log, edit and delete buttons. The row is the whole content of one
    /// list item.
    /// </summary>
    private void RenderPlanItem(RenderTreeBuilder builder, TreatmentPlanDto plan)
    {
        builder.OpenElement(194, "div");
        builder.AddAttribute(195, "class", "d-flex align-center w-100 gap-3");

        builder.OpenComponent<MudIcon>(196);
        builder.AddComponentParameter(197, "Icon", PracticeIcon);
        // StatusColor also colors the status chip further down, so the icon and the chip always
        // match for a given status.
        builder.AddComponentParameter(198, "Color", StatusColor(plan.Status));
        builder.CloseComponent();

        builder.OpenElement(200, "div");
        builder.AddAttribute(201, "class", "flex-grow-1");
        builder.OpenComponent<MudText>(202);
        builder.AddComponentParameter(203, "Typo", Typo.body2);
        builder.AddComponentParameter(204, "Style", "font-weight:600;");
        builder.AddAttribute(205, "ChildContent", (RenderFragment)(text => text.AddContent(206, plan.Title)));
        builder.CloseComponent();

        builder.OpenComponent<MudText>(208);
        builder.AddComponentParameter(209, "Typo", Typo.caption);
        builder.AddComponentParameter(210, "Class", "mud-text-secondary");
        builder.AddAttribute(211, "ChildContent", (RenderFragment)(text =>
        {
            text.AddContent(212, plan.TherapistDisplayName ?? "—");
            text.AddMarkupContent(213, " · ");
            // Dates are stored as instants and converted with ToLocalTime, then formatted as "MMM
            // d, yyyy" in the current culture. The shown day can therefore depend on the viewer's
            // time zone.
            text.AddContent(214, plan.StartDate.ToLocalTime().ToString("MMM d, yyyy"));
            text.AddMarkupContent(215, " ");
            // The " → end" part appears only when an end date exists. An open-ended plan renders
            // an empty string here, leaving only the start date.
            text.AddContent(216, plan.EndDate is { } endDate ? $" → {endDate.ToLocalTime():MMM d, yyyy}" : "");
            text.AddMarkupContent(217, " · ");
            // The count and the localized "Sessions" word are separate content nodes, and no
            // plural form is chosen: 1 and 5 both use the same word.
            text.AddContent(218, plan.SessionCount);
            text.AddContent(219, " ");
            text.AddContent(220, L["Sessions"].Value);
        }));
        builder.CloseComponent();

        // The goal line is added only for non-whitespace text, so plans without a goal take no
        // extra vertical space.
        if (!string.IsNullOrWhiteSpace(plan.Goal))
        {
            builder.OpenComponent<MudText>(221);
            builder.AddComponentParameter(222, "Typo", Typo.caption);
            builder.AddComponentParameter(223, "Class", "mud-text-secondary");
            builder.AddAttribute(224, "ChildContent", (RenderFragment)(text =>
            {
                text.OpenElement(225, "em");
                text.AddContent(226, plan.Goal);
                text.CloseElement();
            }));
            builder.CloseComponent();
        }
        builder.CloseElement();

        builder.OpenComponent<MudChip<string>>(228);
        builder.AddComponentParameter(229, "Size", (Size?)Size.Small);
        builder.AddComponentParameter(230, "Variant", (Variant?)Variant.Outlined);
        builder.AddComponentParameter(231, "Color", (Color?)StatusColor(plan.Status));
        // The chip shows the enum member's name as text. It does not go through the localizer, so
        // it reads the same in every language.
        builder.AddAttribute(232, "ChildContent", (RenderFragment)(chip => chip.AddContent(233, (object)plan.Status)));
        builder.CloseComponent();

        builder.OpenComponent<MudTooltip>(235);
        builder.AddComponentParameter(236, "Text", L["LogSession"].Value);
        builder.AddAttribute(237, "ChildContent", (RenderFragment)(tooltip =>
        {
            tooltip.OpenComponent<MudIconButton>(238);
            tooltip.AddComponentParameter(239, "Icon", AddCircleIcon);
            tooltip.AddComponentParameter(240, "Size", Size.Small);
            tooltip.AddComponentParameter(241, "Color", Color.Primary);
            tooltip.AddComponentParameter(242, "aria-label", L["LogSession"]);
            // Wrapped in a lambda so that the clicked plan is passed on. The tooltip gives the
            // icon-only button a visible hint, and aria-label gives it an accessible name.
            tooltip.AddComponentParameter(243, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenLogSessionAsync(plan)));
            tooltip.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<MudIconButton>(245);
        builder.AddComponentParameter(246, "Icon", EditIcon);
        builder.AddComponentParameter(247, "Size", Size.Small);
        builder.AddComponentParameter(248, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenEditPlanAsync(plan)));
        builder.CloseComponent();

        builder.OpenComponent<MudIconButton>(250);
        builder.AddComponentParameter(251, "Icon", DeleteIcon);
        builder.AddComponentParameter(252, "Size", Size.Small);
        builder.AddComponentParameter(253, "Color", Color.Error);
        // Deletion is not immediate: ConfirmDeletePlanAsync first asks for confirmation in a
        // dialog.
        builder.AddComponentParameter(254, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ConfirmDeletePlanAsync(plan)));
        builder.CloseComponent();

        builder.CloseElement();
    }

    /// <summary>
    /// Mirrors the treatment-plan tab: an always-present "New note" button, then an empty state or
    /// one card per note. There is no list wrapper here, so the cards simply stack.
    /// </summary>
    private void RenderMedicalNotes(RenderTreeBuilder builder)
    {
        var detail = _detail!;

        builder.OpenElement(262, "div");
        builder.AddAttribute(263, "class", "d-flex justify-end mb-3");
        builder.OpenComponent<MudButton>(264);
        builder.AddComponentParameter(265, "Variant", Variant.Filled);
        builder.AddComponentParameter(266, "Color", Color.Primary);
        builder.AddComponentParameter(267, "StartIcon", AddIcon);
        builder.AddComponentParameter(268, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenCreateNoteAsync));
        builder.AddAttribute(269, "ChildContent", (RenderFragment)(button => button.AddContent(270, L["NewNote"].Value)));
        builder.CloseComponent();
        builder.CloseElement();

        if (detail.RecentMedicalNotes.Count == 0)
        {
            builder.OpenComponent<Components.EmptyState>(271);
            builder.AddComponentParameter(272, "Icon", NotesIcon);
            builder.AddComponentParameter(273, "Message", L["NoMedicalNotes"].Value);
            builder.CloseComponent();
            return;
        }

        // The notes are shown in the order the DTO provides them, with no sorting or filtering
        // applied here.
        foreach (var note in detail.RecentMedicalNotes)
        {
            builder.OpenComponent<MudPaper>(274);
            builder.AddComponentParameter(275, "Class", "x-elevated pa-4 mb-3");
            builder.AddComponentParameter(276, "Elevation", 1);
            builder.AddComponentParameter(277, "Style", "border-radius: 12px;");
            builder.AddAttribute(278, "ChildContent", (RenderFragment)(paper => RenderNote(paper, note)));
            builder.CloseComponent();
        }
    }

    /// <summary>
    /// Each note card has a header row with the title plus the author and date on the left and the
    /// edit and delete buttons on the right, followed by the body. The captured note is handed to
    /// both button callbacks.
    /// </summary>
    private void RenderNote(RenderTreeBuilder builder, MedicalNoteDto note)
    {
        builder.OpenElement(279, "div");
        builder.AddAttribute(280, "class", "d-flex align-center justify-space-between mb-2");

        builder.OpenElement(281, "div");
        builder.OpenComponent<MudText>(282);
        builder.AddComponentParameter(283, "Typo", Typo.subtitle1);
        builder.AddComponentParameter(284, "Style", "font-weight:600;");
        builder.AddAttribute(285, "ChildContent", (RenderFragment)(text => text.AddContent(286, note.Title)));
        builder.CloseComponent();

        builder.OpenComponent<MudText>(288);
        builder.AddComponentParameter(289, "Typo", Typo.caption);
        builder.AddComponentParameter(290, "Class", "mud-text-secondary");
        builder.AddAttribute(291, "ChildContent", (RenderFragment)(text =>
        {
            text.AddContent(292, note.AuthorDisplayName ?? "—");
            text.AddMarkupContent(293, " · ");
            // Shows only the date part, converted to local time. Two notes from the same day
            // cannot be told apart by time on this card.
            text.AddContent(294, note.NoteAt.ToLocalTime().ToString("MMM d, yyyy"));
        }));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(296, "div");
        builder.AddAttribute(297, "class", "d-flex gap-1");
        builder.OpenComponent<MudIconButton>(298);
        builder.AddComponentParameter(299, "Icon", EditIcon);
        builder.AddComponentParameter(300, "Size", Size.Small);
        builder.AddComponentParameter(301, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenEditNoteAsync(note)));
        builder.CloseComponent();

        builder.OpenComponent<MudIconButton>(303);
        builder.AddComponentParameter(304, "Icon", DeleteIcon);
        builder.AddComponentParameter(305, "Size", Size.Small);
        builder.AddComponentParameter(306, "Color", Color.Error);
        builder.AddComponentParameter(307, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ConfirmDeleteNoteAsync(note)));
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();

        builder.OpenComponent<MudText>(309);
        builder.AddComponentParameter(310, "Typo", Typo.body2);
        // pre-wrap keeps the line breaks and spacing typed into the note body, which AddContent
        // would otherwise collapse in normal HTML flow.
        builder.AddComponentParameter(311, "Style", "white-space:pre-wrap;");
        builder.AddAttribute(312, "ChildContent", (RenderFragment)(text => text.AddContent(313, note.Body)));
        builder.CloseComponent();
    }

    /// <summary>
    /// A read-only tab: unlike plans and notes it has no create button and no per-row actions. Each
    /// metric becomes one table row under five fixed headers.
    /// </summary>
    private void RenderBodyMetrics(RenderTreeBuilder builder)
    {
        var detail = _detail!;

        if (detail.RecentBodyMetrics.Count == 0)
        {
            builder.OpenComponent<Components.EmptyState>(321);
            builder.AddComponentParameter(322, "Icon", MetricsIcon);
            builder.AddComponentParameter(323, "Message", L["NoBodyMetrics"].Value);
            builder.CloseComponent();
            return;
        }

        builder.OpenComponent<MudSimpleTable>(324);
        builder.AddComponentParameter(325, "Dense", true);
        builder.AddComponentParameter(326, "Hover", true);
        builder.AddComponentParameter(327, "Style", "background:transparent;");
        builder.AddAttribute(328, "ChildContent", (RenderFragment)(table =>
        {
            table.OpenElement(329, "thead");
            table.OpenElement(330, "tr");
            table.OpenElement(331, "th");
            table.AddContent(332, L["DateCol"].Value);
            table.CloseElement();
            table.OpenElement(334, "th");
            table.AddContent(335, L["Weight"].Value);
            table.CloseElement();
            table.OpenElement(337, "th");
            table.AddContent(338, L["BodyFat"].Value);
            table.CloseElement();
            table.OpenElement(340, "th");
            table.AddContent(341, L["RestingHr"].Value);
            table.CloseElement();
            table.OpenElement(343, "th");
            table.AddContent(344, L["Sleep"].Value);
            table.CloseElement();
            table.CloseElement();
            table.CloseElement();

            table.OpenElement(346, "tbody");
            // The cell order in each row must follow the header order above: date, weight, body
            // fat, resting heart rate, sleep.
            foreach (var metric in detail.RecentBodyMetrics)
            {
                table.OpenElement(347, "tr");
                table.OpenElement(348, "td");
                table.AddContent(349, metric.MeasuredAt.ToLocalTime().ToString("MMM d, yyyy"));
                table.CloseElement();
                table.OpenElement(351, "td");
                // F1 rounds to one decimal using the current culture's separator, so a weight of
                // 72.46 shows as "72.5 kg". Any null value shows a dash in that cell.
                table.AddContent(352, metric.WeightKg is { } weight ? $"{weight:F1} kg" : "—");
                table.CloseElement();
                table.OpenElement(354, "td");
                table.AddContent(355, metric.BodyFatPct is { } bodyFat ? $"{bodyFat:F1} %" : "—");
                table.CloseElement();
                table.OpenElement(357, "td");
                // Heart rate is printed without a format specifier, so a value of 58 renders as
                // "58 bpm".
                table.AddContent(358, metric.RestingHeartRate is { } heartRate ? $"{heartRate} bpm" : "—");
                table.CloseElement();
                table.OpenElement(360, "td");
                // Sleep uses the same one-decimal rounding, so 6.04 hours renders as "6.0 h".
                table.AddContent(361, metric.SleepHours is { } sleep ? $"{sleep:F1} h" : "—");
                table.CloseElement();
                table.CloseElement();
            }
            table.CloseElement();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Blazor calls OnParametersSetAsync right after this method. Because LoadAsync has already set
    /// _loadedUserId, that follow-up check finds a match and does not fetch a second time.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await LoadAsync();
    }

    /// <summary>
    /// Reloads only when the route id has actually changed, for example when navigating from one
    /// patient straight to another on the same component instance. A parameter set that repeats the
    /// same id does not trigger a new fetch.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        if (_loadedUserId != UserId)
        {
            await LoadAsync();
        }
    }

    /// <summary>
    /// All data refreshes go through this method: the first load, a route change, and every
    /// successful dialog or delete. _detail is replaced as a whole, never merged, so the page
    /// always reflects exactly what the API returned.
    /// </summary>
    private async Task LoadAsync()
    {
        _loading = true;
        // Set before the await so that a parameter pass arriving during the fetch sees the same id
        // and does not start a second request.
        _loadedUserId = UserId;
        _detail = await Api.GetTherapistPatientDetailAsync(UserId);
        _loading = false;
    }

    /// <summary>
    /// All dialog handlers follow the same pattern. They build named parameters, show the dialog,
    /// await its Result, and only on a non-null, non-canceled result show a snackbar and reload.
    /// Any other outcome leaves the page untouched.
    /// </summary>
    private async Task OpenCreatePlanAsync()
    {
        // Dictionary keys must match the dialog component's parameter property names exactly,
        // because MudBlazor sets the parameters by those names.
        var parameters = new DialogParameters { ["PatientUserId"] = UserId };
        var dialog = await Dialogs.ShowAsync<Components.Dialogs.TreatmentPlanEditDialog>(L["NewPlan"], parameters);
        var result = await dialog.Result;
        if (result is not null && !result.Canceled)
        {
            Snackbar.Add(CL["Created"], Severity.Success);
            await LoadAsync();
        }
    }

    /// <summary>
    /// The existing plan DTO is passed through as "Plan", alongside the patient id, for the same
    /// dialog that creates plans.
    /// </summary>
    private async Task OpenEditPlanAsync(TreatmentPlanDto plan)
    {
        var parameters = new DialogParameters
        {
            ["PatientUserId"] = UserId,
            ["Plan"] = plan
        };
        var dialog = await Dialogs.ShowAsync<Components.Dialogs.TreatmentPlanEditDialog>(L["EditPlan"], parameters);
        var result = await dialog.Result;
        if (result is not null && !result.Canceled)
        {
            Snackbar.Add(CL["Updated"], Severity.Success);
            await LoadAsync();
        }
    }

    /// <summary>
    /// Only the plan id is passed. A logged session changes the session count, so the reload
    /// refreshes the count shown in the plan row.
    /// </summary>
    private async Task OpenLogSessionAsync(TreatmentPlanDto plan)
    {
        var parameters = new DialogParameters { ["TreatmentPlanId"] = plan.Id };
        var dialog = await Dialogs.ShowAsync<Components.Dialogs.TreatmentSessionLogDialog>(L["LogSession"], parameters);
        var result = await dialog.Result;
        if (result is not null && !result.Canceled)
        {
            Snackbar.Add(CL["Created"], Severity.Success);
            await LoadAsync();
        }
    }

    /// <summary>
    /// Deletion takes two steps. A confirmation dialog must return a non-canceled result, and only
    /// then is the API called. A dismissed dialog returns before any request is sent.
    /// </summary>
    private async Task ConfirmDeletePlanAsync(TreatmentPlanDto plan)
    {
        var parameters = new DialogParameters
        {
            ["Message"] = string.Format(L["DeletePlanConfirm"].Value, plan.Title),
            ["ConfirmText"] = CL["ConfirmDelete"].Value
        };
        var dialog = await Dialogs.ShowAsync<Components.Dialogs.ConfirmDialog>(L["DeletePlan"], parameters);
        var result = await dialog.Result;
        if (result is null || result.Canceled) return;

        // If the delete call throws, the user sees an error snackbar and no reload runs, so the
        // plan stays visible as it was.
        try
        {
            await Api.DeleteTreatmentPlanAsync(plan.Id);
            Snackbar.Add(CL["Deleted"], Severity.Success);
            await LoadAsync();
        }
        catch (Exception)
        {
            Snackbar.Add(CL["ErrorOccurred"], Severity.Error);
        }
    }

    /// <summary>
    /// _detail! relies on this handler being reachable only from the overview tab, which is
    /// rendered only when _detail is not null. A null Profile is passed on as-is, which lets the
    /// same dialog handle both create and edit.
    /// </summary>
    private async Task OpenEditProfileAsync()
    {
        var parameters = new DialogParameters
        {
            ["PatientUserId"] = UserId,
            ["Profile"] = _detail!.Profile
        };
        var title = _detail.Profile is null ? L["CreateProfile"].Value : L["EditProfile"].Value;
        var dialog = await Dialogs.ShowAsync<Components.Dialogs.PatientProfileEditDialog>(title, parameters);
        var result = await dialog.Result;
        if (result is not null && !result.Canceled)
        {
            // This reads _detail before LoadAsync replaces it, so a patient who had no profile
            // gets "Created" and one who had a profile gets "Updated". Moving the reload above
            // this line would read the new profile and always say "Updated".
            Snackbar.Add(_detail.Profile is null ? CL["Created"] : CL["Updated"], Severity.Success);
            await LoadAsync();
        }
    }

    private async Task OpenCreateNoteAsync()
    {
        var parameters = new DialogParameters { ["PatientUserId"] = UserId };
        var dialog = await Dialogs.ShowAsync<Components.Dialogs.MedicalNoteEditDialog>(L["NewNote"], parameters);
        var result = await dialog.Result;
        if (result is not null && !result.Canceled)
        {
            Snackbar.Add(CL["Created"], Severity.Success);
            await LoadAsync();
        }
    }

    /// <summary>
    /// Works like OpenEditPlanAsync: the note DTO is passed as "Note" to the same dialog that
    /// OpenCreateNoteAsync opens without it.
    /// </summary>
    private async Task OpenEditNoteAsync(MedicalNoteDto note)
    {
        var parameters = new DialogParameters
        {
            ["PatientUserId"] = UserId,
            ["Note"] = note
        };
        var dialog = await Dialogs.ShowAsync<Components.Dialogs.MedicalNoteEditDialog>(L["EditNote"], parameters);
        var result = await dialog.Result;
        if (result is not null && !result.Canceled)
        {
            Snackbar.Add(CL["Updated"], Severity.Success);
            await LoadAsync();
        }
    }

    /// <summary>
    /// Works like ConfirmDeletePlanAsync, using the note title in the confirmation text and the
    /// note id for the delete call.
    /// </summary>
    private async Task ConfirmDeleteNoteAsync(MedicalNoteDto note)
    {
        var parameters = new DialogParameters
        {
            ["Message"] = string.Format(L["DeleteNoteConfirm"].Value, note.Title),
            ["ConfirmText"] = CL["ConfirmDelete"].Value
        };
        var dialog = await Dialogs.ShowAsync<Components.Dialogs.ConfirmDialog>(L["DeleteNote"], parameters);
        var result = await dialog.Result;
        if (result is null || result.Canceled) return;

        try
        {
            await Api.DeleteMedicalNoteAsync(note.Id);
            Snackbar.Add(CL["Deleted"], Severity.Success);
            await LoadAsync();
        }
        catch (Exception)
        {
            Snackbar.Add(CL["ErrorOccurred"], Severity.Error);
        }
    }

    /// <summary>
    /// Maps each plan status to a MudBlazor color. Any status not listed, including values added to
    /// the enum later, falls back to Color.Default, so a new status still renders without an
    /// exception.
    /// </summary>
    private static Color StatusColor(TreatmentPlanStatus status) => status switch
    {
        TreatmentPlanStatus.Active => Color.Success,
        TreatmentPlanStatus.Completed => Color.Info,
        TreatmentPlanStatus.Paused => Color.Warning,
        _ => Color.Default
    };
}
