/*
 * Renders an organisation's website management screen by building the Blazor render tree by hand,
 * and drives loading and editing through the injected API client. OnParametersSetAsync calls
 * LoadAsync whenever OrgId changes. LoadAsync asks the API which state applies and fetches only
 * the data that state needs. RenderContent then picks a progress bar, an alert, an upgrade card, a
 * site-creation wizard or the full editor. The editor shows a checkout switch and a tab strip with
 * a builder tab, one tab per page with its sections, a Team tab and a Media tab. Section add, move
 * and remove share the _blockOpBusy flag and reload the editor from the API afterwards, while
 * single block or page saves only show a toast.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using MudBlazor;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Resources.Components.Site;
using Cyvidex.App.Shared.Components.Site.Builder;
using Cyvidex.App.Shared.Services;
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;
using Cyvidex.Sites.Content;

namespace Cyvidex.App.Shared.Components.Site;



/// <summary>
/// Written as a plain ComponentBase with a hand-built render tree, so every piece of UI comes from
/// the Render* methods below. BuildRenderTree is the root, and the RenderFragment delegates it
/// hands out read the component's fields each time they run.
/// </summary>
public class WebsiteEditor : ComponentBase
{
    /// <summary>
    /// SVG markup strings passed as the Icon or StartIcon parameter of MudBlazor buttons. These
    /// five constants are the only icons the component uses.
    /// </summary>
    private const string ArrowUpIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M7.41 15.41 12 10.83l4.59 4.58L18 14l-6-6-6 6z\"/>";
    private const string ArrowDownIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M7.41 8.59 12 13.17l4.59-4.58L18 10l-6 6-6-6 1.41-1.41z\"/>";
    private const string DeleteIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M6 19c0 1.1.9 2 2 2h8c1.1 0 2-.9 2-2V7H6v12zM19 4h-3.5l-1-1h-5l-1 1H5v2h14V4z\"/>";
    private const string AddIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19 13h-6v6h-2v-6H5v-2h6V5h2v6h6v2z\"/>";
    private const string UploadIcon = "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M5,20h14v-2H5V20z M5,10h4v6h6v-6h4l-7-7L5,10z\"/></g>";

    /// <summary>
    /// The org whose website is being managed.
    /// </summary>
    [Parameter] public Guid OrgId { get; set; }

    [Inject] private IStringLocalizer<Cyvidex.App.Shared.Resources.Common> CL { get; set; } = null!;
    [Inject] private IStringLocalizer<Cyvidex.App.Shared.Resources.Components.Site.SiteEditor> L { get; set; } = null!;
    [Inject] private NavigationManager Nav { get; set; } = null!;
    [Inject] private IDialogService DialogService { get; set; } = null!;
    [Inject] private ISnackbar Snackbar { get; set; } = null!;
    [Inject] private ICyvidexApiClient Api { get; set; } = null!;
    [Inject] private ILogger<WebsiteEditor> Logger { get; set; } = null!;
    [Inject] private IConfiguration Configuration { get; set; } = null!;

    /// <summary>
    /// Starts true so the first render shows the progress bar before OnParametersSetAsync has
    /// finished loading.
    /// </summary>
    private bool _loading = true;
    /// <summary>
    /// Null until LoadEditorAsync succeeds, and reset to null at the start of every LoadAsync. Most
    /// editor handlers return early or render nothing while it is null.
    /// </summary>
    private SiteEditorDto? _editor;
    /// <summary>
    /// Checked in RenderContent before _outcome, so a failed supporting fetch shows the error alert
    /// even when _outcome is already set.
    /// </summary>
    private bool _loadError;

    /// <summary>
    /// Which upgrade-card/no-site state to render instead of the editor (see
    /// <see cref="OrgWebsiteOutcome"/>). Set together with whichever supporting
    /// data each state needs (_billing / _profile).
    /// </summary>
    private OrgWebsiteOutcome? _outcome;
    private OrgBillingDto? _billing;
    private OrgProfileDto? _profile;
    /// <summary>
    /// Copied from _billing.Kind in the NotEntitled branch of LoadAsync and passed to
    /// SiteUpgradeCard as Kind.
    /// </summary>
    private OrganizationKind _orgKind;
    /// <summary>
    /// Starts at the default Guid, and OnParametersSetAsync compares OrgId against it to decide
    /// whether a reload is needed.
    /// </summary>
    private Guid _loadedOrgId;

    private bool _blockOpBusy; // serialize add/reorder/remove against each other
    private int  _activeTabIndex; // Builder tab, page tabs, then Team and Media tabs
    private IReadOnlyList<SiteMediaItemDto> _media = Array.Empty<SiteMediaItemDto>();
    /// <summary>
    /// A fresh Guid in "N" format (32 hex digits, no hyphens) makes the id unique per component
    /// instance, so the upload label's for attribute always targets this instance's hidden file
    /// input.
    /// </summary>
    private readonly string _uploadInputId = $"media-up-{Guid.NewGuid():N}";
    /// <summary>
    /// True while LoadMediaAsync is waiting on the API. The Media tab shows a spinner instead of
    /// the grid and upload controls during that time.
    /// </summary>
    private bool _mediaLoading;
    /// <summary>
    /// Guards OnMediaFileSelectedAsync against overlapping uploads. It also disables the upload
    /// button and swaps its text for a spinner.
    /// </summary>
    private bool _mediaUploading;
    // Toggle state for Publish Website Checkout — seeded from the editor detail
    // (carried on SiteEditorDto itself) and toggled locally + pushed via
    // Api.UpdateWebsiteSettingsAsync on change.
    private bool _checkoutEnabled;

    // The Team tab follows the Builder tab and the page tabs
    // (index = _editor.Pages.Count + 1), so Team blocks can deep-link into it
    // without hard-coding a page count.
    private int TeamTabIndex => (_editor?.Pages.Count ?? 0) + 1;

    /// <summary>
    /// Delegates the tab caption for a page to SitePageLabel.For, passing the editor localizer.
    /// </summary>
    private string PageTabLabel(EditorPageDto page) => SitePageLabel.For(L, page);

    /// <summary>
    /// Null while no editor is loaded. Otherwise it is resolved from configuration and the site
    /// slug, then cascaded to the tabs and used for media thumbnails.
    /// </summary>
    private string? SiteBaseUrl => _editor is null
        ? null
        : SiteCanvasOrigin.BaseUrlFor(Configuration, _editor.Slug, Logger);

    // Enquiries live on this component's route — derive the link from the
    // current client path.
    private string EnquiriesHref =>
        new Uri(Nav.Uri).AbsolutePath.TrimEnd('/') + "/enquiries";

    /// <summary>
    /// Wraps everything in PageShell. Actions and ChildContent are passed as method-group
    /// fragments, so they re-read the current state on every render rather than capturing it here.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageShell>(0);
        builder.AddComponentParameter(1, "Title", L["WebsiteEditorHeading"].Value);
        builder.AddComponentParameter(2, "Actions", (RenderFragment)RenderActions);
        builder.AddComponentParameter(3, "ChildContent", (RenderFragment)RenderContent);
        builder.CloseComponent();
    }

    /// <summary>
    /// Wraps a plain string as a RenderFragment. Localized strings passed here convert implicitly
    /// from LocalizedString to string.
    /// </summary>
    private static RenderFragment Text(string text) => b => b.AddContent(0, text);

    /// <summary>
    /// Header actions only appear once an editor is loaded. Before that, and in the upgrade,
    /// no-site, forbidden and error states, the Actions slot stays empty.
    /// </summary>
    private void RenderActions(RenderTreeBuilder builder)
    {
        if (_editor is null) return;

        builder.OpenComponent<MudLink>(0);
        // The public site link is built from the editor slug and opens in a new browser tab.
        builder.AddComponentParameter(1, "Href", "https://" + _editor.Slug + ".customer-sites.example");
        builder.AddComponentParameter(2, "Target", "_blank");
        builder.AddComponentParameter(3, "data-testid", "website-editor-view");
        builder.AddComponentParameter(4, "ChildContent", Text(L["ViewYourSite"]));
        builder.CloseComponent();

        // A literal space keeps the two links apart when they render inline.
        builder.AddMarkupContent(5, " ");

        builder.OpenComponent<MudLink>(6);
        builder.AddComponentParameter(7, "Href", EnquiriesHref);
        builder.AddComponentParameter(8, "Class", "ml-4");
        builder.AddComponentParameter(9, "data-testid", "website-editor-enquiries-link");
        builder.AddComponentParameter(10, "ChildContent", Text(L["EnquiriesLink"]));
        builder.CloseComponent();
    }

    /// <summary>
    /// Shared helper for single-message alerts in the error, forbidden and non-editable-block
    /// cases. Only the severity, test id and text vary.
    /// </summary>
    private void RenderAlert(RenderTreeBuilder builder, Severity severity, string testId, string text)
    {
        builder.OpenComponent<MudAlert>(0);
        builder.AddComponentParameter(1, "Severity", severity);
        builder.AddComponentParameter(2, "data-testid", testId);
        builder.AddComponentParameter(3, "ChildContent", Text(text));
        builder.CloseComponent();
    }

    /// <summary>
    /// The checks run in a fixed priority order: loading, then load error, then the three
    /// non-editor outcomes, then the editor. Only the first match renders. An editor that is null
    /// after loading, with no outcome matched, renders nothing.
    /// </summary>
    private void RenderContent(RenderTreeBuilder builder)
    {
        if (_loading)
        {
            builder.OpenComponent<MudProgressLinear>(0);
            builder.AddComponentParameter(1, "Indeterminate", true);
            builder.AddComponentParameter(2, "Color", Color.Primary);
            builder.AddComponentParameter(3, "Class", "mb-4");
            builder.CloseComponent();
            return;
        }

        if (_loadError)
        {
            RenderAlert(builder, Severity.Error, "website-editor-error", CL["ErrorOccurred"]);
            return;
        }

        // Forbidden loads no extra data, so only this alert is shown.
        if (_outcome == OrgWebsiteOutcome.Forbidden)
        {
            RenderAlert(builder, Severity.Warning, "website-editor-forbidden", L["WebsiteAccessDenied"]);
            return;
        }

        if (_outcome == OrgWebsiteOutcome.NotEntitled)
        {
            // The upgrade card needs the current tier name. An empty string is passed if billing
            // is somehow null, although LoadAsync flags that case as a load error, which is
            // checked earlier.
            builder.OpenComponent<SiteUpgradeCard>(10);
            builder.AddComponentParameter(11, "CurrentTierName", _billing?.TierName ?? "");
            builder.AddComponentParameter(12, "Kind", _orgKind);
            builder.CloseComponent();
            return;
        }

        if (_outcome == OrgWebsiteOutcome.NoWebsite)
        {
            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "data-testid", "website-editor-no-site");
            // When the profile fetch returns null, LoadAsync also sets _loadError, which is
            // checked earlier. In practice this branch therefore only reaches the wizard with a
            // profile present.
            if (_profile is not null)
            {
                builder.OpenComponent<CreateSiteWizard>(22);
                builder.AddComponentParameter(23, "OrgId", OrgId);
                builder.AddComponentParameter(24, "Profile", _profile);
                // When the wizard reports the site is ready, LoadAsync runs again from scratch.
                // The outcome should now be Found, and the editor replaces the wizard.
                builder.AddComponentParameter(25, "OnSiteReady", EventCallback.Factory.Create(this, LoadAsync));
                builder.CloseComponent();
            }
            builder.CloseElement();
            return;
        }

        if (_editor is not null)
        {
            RenderEditor(builder);
        }
    }

    private void RenderEditor(RenderTreeBuilder builder)
    {
        // The switch is bound one way through Value plus ValueChanged. What it shows is always
        // _checkoutEnabled, so a revert in OnCheckoutToggledAsync shows up on the next render.
        builder.OpenComponent<MudSwitch<bool>>(0);
        builder.AddComponentParameter(1, "Value", _checkoutEnabled);
        builder.AddComponentParameter(2, "Label", L["CheckoutToggle"].Value);
        builder.AddComponentParameter(3, "Color", Color.Primary);
        builder.AddComponentParameter(4, "data-testid", "website-editor-checkout-toggle");
        builder.AddComponentParameter(5, "ValueChanged", EventCallback.Factory.Create<bool>(this, OnCheckoutToggledAsync));
        builder.CloseComponent();

        builder.OpenComponent<MudText>(6);
        builder.AddComponentParameter(7, "Typo", Typo.caption);
        builder.AddComponentParameter(8, "Class", "mud-text-secondary");
        builder.AddComponentParameter(9, "ChildContent", Text(L["CheckoutToggleHelp"]));
        builder.CloseComponent();

        // SiteBaseUrl is cascaded under the name "SiteBaseUrl" so descendant forms can receive it
        // by name. It may be null if the base URL cannot be resolved.
        builder.OpenComponent<CascadingValue<string>>(10);
        builder.AddComponentParameter(11, "Value", SiteBaseUrl);
        builder.AddComponentParameter(12, "Name", "SiteBaseUrl");
        builder.AddComponentParameter(13, "ChildContent", (RenderFragment)RenderTabs);
        builder.CloseComponent();
    }

    /// <summary>
    /// ActivePanelIndex is driven from _activeTabIndex, and ActivePanelIndexChanged writes user
    /// clicks back. This keeps re-renders on the selected tab and lets OnManageTeam switch tabs in
    /// code.
    /// </summary>
    private void RenderTabs(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudTabs>(0);
        builder.AddComponentParameter(1, "Elevation", 2);
        builder.AddComponentParameter(2, "Rounded", true);
        builder.AddComponentParameter(3, "ApplyEffectsToContainer", true);
        builder.AddComponentParameter(4, "data-testid", "website-editor");
        builder.AddComponentParameter(5, "ActivePanelIndex", _activeTabIndex);
        builder.AddComponentParameter(6, "ActivePanelIndexChanged", EventCallback.Factory.Create<int>(this, index => _activeTabIndex = index));
        builder.AddComponentParameter(7, "ChildContent", (RenderFragment)RenderTabPanels);
        builder.CloseComponent();
    }

    /// <summary>
    /// Panel order is what TeamTabIndex relies on. With three pages, Builder is 0, the pages are 1
    /// to 3, Team is 4 (3 + 1) and Media is 5.
    /// </summary>
    private void RenderTabPanels(RenderTreeBuilder builder)
    {
        // Copied into a local so the panel lambdas capture the id value rather than reading
        // _editor when they run later.
        var websiteId = _editor!.WebsiteId;

        builder.OpenComponent<MudTabPanel>(0);
        builder.AddComponentParameter(1, "Text", L["BuilderTab"].Value);
        builder.AddComponentParameter(2, "data-testid", "website-editor-builder-tab");
        builder.AddComponentParameter(3, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenComponent<Cyvidex.App.Shared.Components.Site.Builder.SiteBuilder>(0);
            content.AddComponentParameter(1, "WebsiteId", websiteId);
            content.CloseComponent();
        }));
        builder.CloseComponent();

        // Pages are sorted by Order, so tab positions follow the page order from the API, not the
        // list order.
        foreach (var page in _editor.Pages.OrderBy(p => p.Order))
        {
            builder.OpenComponent<MudTabPanel>(4);
            builder.AddComponentParameter(5, "Text", PageTabLabel(page));
            // Each iteration of foreach gets its own page variable, so every tab lambda renders
            // its own page.
            builder.AddComponentParameter(6, "ChildContent", (RenderFragment)(content => RenderPageTab(content, page)));
            builder.CloseComponent();
        }

        // Captured here for the same reason as websiteId: the Team panel lambda gets the team as
        // it was when this fragment ran.
        var team = _editor.Team;
        builder.OpenComponent<MudTabPanel>(7);
        builder.AddComponentParameter(8, "Text", L["TeamTab"].Value);
        builder.AddComponentParameter(9, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenComponent<TeamEditor>(0);
            content.AddComponentParameter(1, "WebsiteId", websiteId);
            content.AddComponentParameter(2, "Team", team);
            content.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<MudTabPanel>(10);
        builder.AddComponentParameter(11, "Text", L["MediaTab"].Value);
        builder.AddComponentParameter(12, "data-testid", "website-media-tab");
        builder.AddComponentParameter(13, "ChildContent", (RenderFragment)RenderMediaTab);
        builder.CloseComponent();
    }

    /// <summary>
    /// Each page tab has a settings form, an expansion panel per block in Order order, and an
    /// add-section button. The sorted block list drives both the titles and the move handlers.
    /// </summary>
    private void RenderPageTab(RenderTreeBuilder builder, EditorPageDto page)
    {
        builder.OpenComponent<MudText>(0);
        builder.AddComponentParameter(1, "Typo", Typo.subtitle1);
        builder.AddComponentParameter(2, "Class", "mb-2");
        builder.AddComponentParameter(3, "Style", "font-weight:600");
        builder.AddComponentParameter(4, "ChildContent", Text(L["PageSettings"]));
        builder.CloseComponent();

        builder.OpenComponent<PageMetaForm>(5);
        builder.AddComponentParameter(6, "Page", page);
        // Saving page settings is routed through SavePageAsync with this page's id captured in the
        // lambda.
        builder.AddComponentParameter(7, "OnSave", EventCallback.Factory.Create<UpdatePageRequest>(this, req => SavePageAsync(page.Id, req)));
        builder.CloseComponent();

        // Sorted once per render. The same list instance is handed to every block title, so
        // MoveBlockAsync swaps ids in the same order the user sees.
        var orderedBlocks = page.Blocks.OrderBy(b => b.Order).ToList();

        builder.OpenComponent<MudExpansionPanels>(8);
        builder.AddComponentParameter(9, "Class", "mt-4");
        builder.AddComponentParameter(10, "MultiExpansion", true);
        builder.AddComponentParameter(11, "ChildContent", (RenderFragment)(panels =>
        {
            for (var i = 0; i < orderedBlocks.Count; i++)
            {
                var block = orderedBlocks[i];
                // The for-loop variable i is a single variable shared by every closure, so it is
                // copied into blockIndex to give each title lambda its own index.
                var blockIndex = i;
                panels.OpenComponent<MudExpansionPanel>(0);
                panels.AddComponentParameter(1, "data-testid", "block-row");
                // The title row gets the whole ordered list plus this block's position so it can
                // disable the first up and last down buttons and build the reorder id list.
                panels.AddComponentParameter(2, "TitleContent", (RenderFragment)(title => RenderBlockTitle(title, page.Id, orderedBlocks, blockIndex)));
                panels.AddComponentParameter(3, "ChildContent", (RenderFragment)(body => RenderBlockEditor(body, block)));
                panels.CloseComponent();
            }
        }));
        builder.CloseComponent();

        builder.OpenComponent<MudButton>(12);
        builder.AddComponentParameter(13, "Variant", Variant.Outlined);
        builder.AddComponentParameter(14, "StartIcon", AddIcon);
        builder.AddComponentParameter(15, "Size", Size.Small);
        builder.AddComponentParameter(16, "Class", "mt-3");
        // Disabled while another add, move or remove is in flight. AddBlockAsync also checks
        // _blockOpBusy itself.
        builder.AddComponentParameter(17, "Disabled", _blockOpBusy);
        builder.AddComponentParameter(18, "data-testid", "add-block");
        builder.AddComponentParameter(19, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => AddBlockAsync(page.Id)));
        builder.AddComponentParameter(20, "ChildContent", Text(L["AddSection"]));
        builder.CloseComponent();
    }

    /// <summary>
    /// Draws one section header: the localized type label stretched across the row, followed by up,
    /// down and delete icon buttons. Every button is disabled while _blockOpBusy is set.
    /// </summary>
    private void RenderBlockTitle(RenderTreeBuilder builder, Guid pageId, List<EditorBlockDto> orderedBlocks, int blockIndex)
    {
        var block = orderedBlocks[blockIndex];
        var blockCount = orderedBlocks.Count;

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "d-flex align-center");
        builder.AddAttribute(2, "style", "width:100%");

        builder.OpenComponent<MudText>(3);
        builder.AddComponentParameter(4, "Class", "flex-grow-1");
        builder.AddComponentParameter(5, "ChildContent", Text(BlockLabel(block.Type)));
        builder.CloseComponent();

        builder.OpenComponent<MudIconButton>(6);
        builder.AddComponentParameter(7, "Icon", ArrowUpIcon);
        builder.AddComponentParameter(8, "Size", Size.Small);
        // Up is also disabled on the first block, because it has no position above it.
        builder.AddComponentParameter(9, "Disabled", _blockOpBusy || blockIndex == 0);
        builder.AddComponentParameter(10, "data-testid", "block-move-up");
        builder.AddComponentParameter(11, "aria-label", L["MoveSectionUp"].Value);
        builder.AddComponentParameter(12, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => MoveBlockAsync(pageId, orderedBlocks, blockIndex, -1)));
        builder.CloseComponent();

        builder.OpenComponent<MudIconButton>(13);
        builder.AddComponentParameter(14, "Icon", ArrowDownIcon);
        builder.AddComponentParameter(15, "Size", Size.Small);
        // Down is disabled on the last block. With three blocks that is index 2 (count 3 minus 1).
        // A single block therefore has both arrows disabled.
        builder.AddComponentParameter(16, "Disabled", _blockOpBusy || blockIndex == blockCount - 1);
        builder.AddComponentParameter(17, "data-testid", "block-move-down");
        builder.AddComponentParameter(18, "aria-label", L["MoveSectionDown"].Value);
        builder.AddComponentParameter(19, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => MoveBlockAsync(pageId, orderedBlocks, blockIndex, 1)));
        builder.CloseComponent();

        builder.OpenComponent<MudIconButton>(20);
        builder.AddComponentParameter(21, "Icon", DeleteIcon);
        builder.AddComponentParameter(22, "Color", Color.Error);
        builder.AddComponentParameter(23, "Size", Size.Small);
        builder.AddComponentParameter(24, "Disabled", _blockOpBusy);
        builder.AddComponentParameter(25, "data-testid", "block-remove");
        builder.AddComponentParameter(26, "aria-label", L["RemoveSection"].Value);
        // Removal passes only the block id. The page is not needed because DeleteSiteBlockAsync is
        // keyed by website and block.
        builder.AddComponentParameter(27, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => RemoveBlockAsync(block.Id)));
        builder.CloseComponent();

        builder.CloseElement();
    }

    /// <summary>
    /// Maps the stored block type string to its form component, and for shared forms also to a
    /// field set or self-rendering kind. Matching is exact and case-sensitive, and any unlisted
    /// type gets the "not editable" info alert instead of a form.
    /// </summary>
    private void RenderBlockEditor(RenderTreeBuilder builder, EditorBlockDto block)
    {
        switch (block.Type)
        {
            case "Banner":            RenderBlockForm<BannerBlockForm>(builder, block); break;
            case "Features":          RenderBlockForm<FeaturesBlockForm>(builder, block); break;
            case "CustomerQuote":     RenderBlockForm<TestimonialsBlockForm>(builder, block); break;
            case "ContactForm":       RenderBlockForm<ServiceOffersBlockForm>(builder, block); break;
            case "Map":               RenderBlockForm<MapBlockForm>(builder, block); break;
            case "About":             RenderBlockForm<GeneralContentBlockForm>(builder, block, fieldSet: GeneralContentFieldSet.About); break;
            case "AboutIntro":        RenderBlockForm<GeneralContentBlockForm>(builder, block, fieldSet: GeneralContentFieldSet.AboutIntro); break;
            case "Video":             RenderBlockForm<GeneralContentBlockForm>(builder, block, fieldSet: GeneralContentFieldSet.Video); break;
            case "Gallery":           RenderBlockForm<GeneralContentBlockForm>(builder, block, fieldSet: GeneralContentFieldSet.Gallery); break;
            case "Reasons":           RenderBlockForm<GeneralContentBlockForm>(builder, block, fieldSet: GeneralContentFieldSet.Reasons); break;
            case "Partner":           RenderBlockForm<PartnerBlockForm>(builder, block); break;
            case "LegalText":         RenderBlockForm<LegalTextBlockForm>(builder, block); break;
            case "Counter":           RenderBlockForm<CounterBlockForm>(builder, block); break;
            case "Discount":          RenderBlockForm<DiscountBlockForm>(builder, block); break;
            // Only Team and TeamList receive manageTeam, which gives their form a callback that
            // jumps to the Team tab.
            case "Team":              RenderBlockForm<SelfRenderingBlockForm>(builder, block, kind: SelfRenderingBlockKind.Team, manageTeam: true); break;
            case "TeamList":          RenderBlockForm<SelfRenderingBlockForm>(builder, block, kind: SelfRenderingBlockKind.TeamList, manageTeam: true); break;
            case "Pricing":           RenderBlockForm<SelfRenderingBlockForm>(builder, block, kind: SelfRenderingBlockKind.Pricing); break;
            case "Courses":           RenderBlockForm<SelfRenderingBlockForm>(builder, block, kind: SelfRenderingBlockKind.Courses); break;
            case "Scheduler":         RenderBlockForm<SelfRenderingBlockForm>(builder, block, kind: SelfRenderingBlockKind.Scheduler); break;
            case "Contact":           RenderBlockForm<SelfRenderingBlockForm>(builder, block, kind: SelfRenderingBlockKind.Contact); break;
            case "ContactDetails":    RenderBlockForm<SelfRenderingBlockForm>(builder, block, kind: SelfRenderingBlockKind.ContactDetails); break;
            case "BlogList":          RenderBlockForm<SelfRenderingBlockForm>(builder, block, kind: SelfRenderingBlockKind.BlogList); break;
            case "BlogPost":          RenderBlockForm<SelfRenderingBlockForm>(builder, block, kind: SelfRenderingBlockKind.BlogPost); break;
            case "BlogPostList":      RenderBlockForm<SelfRenderingBlockForm>(builder, block, kind: SelfRenderingBlockKind.BlogPostList); break;
            case "BlogSidebar":       RenderBlockForm<SelfRenderingBlockForm>(builder, block, kind: SelfRenderingBlockKind.BlogSidebar); break;
            case "CourseDetail":      RenderBlockForm<SelfRenderingBlockForm>(builder, block, kind: SelfRenderingBlockKind.CourseDetail); break;
            case "TeamMemberDetails": RenderBlockForm<SelfRenderingBlockForm>(builder, block, kind: SelfRenderingBlockKind.TeamMemberDetails); break;
            case "DayPassCheckout":   RenderBlockForm<SelfRenderingBlockForm>(builder, block, kind: SelfRenderingBlockKind.DayPassCheckout); break;
            case "DayPassComplete":   RenderBlockForm<SelfRenderingBlockForm>(builder, block, kind: SelfRenderingBlockKind.DayPassComplete); break;
            case "DayPassCancel":     RenderBlockForm<SelfRenderingBlockForm>(builder, block, kind: SelfRenderingBlockKind.DayPassCancel); break;
            case "PurchaseComplete":  RenderBlockForm<SelfRenderingBlockForm>(builder, block, kind: SelfRenderingBlockKind.PurchaseComplete); break;
            case "PurchaseCancel":    RenderBlockForm<SelfRenderingBlockForm>(builder, block, kind: SelfRenderingBlockKind.PurchaseCancel); break;
            default:
                RenderAlert(builder, Severity.Info, "block-not-editable", L["BlockNotEditable"]);
                break;
        }
    }

    /// <summary>
    /// Sequence numbers stay fixed whether or not the optional parameters are added. This lets
    /// Blazor's diff line up the attributes that are present across renders.
    /// </summary>
    private void RenderBlockForm<TForm>(
        RenderTreeBuilder builder,
        EditorBlockDto block,
        GeneralContentFieldSet? fieldSet = null,
        SelfRenderingBlockKind? kind = null,
        bool manageTeam = false)
        where TForm : IComponent
    {
        builder.OpenComponent<TForm>(10);
        builder.AddComponentParameter(11, "Block", block);
        // Every form receives the website id alongside the block. The null-forgiving operator
        // relies on this method only being reached from the editor branch.
        builder.AddComponentParameter(12, "WebsiteId", _editor!.WebsiteId);
        if (fieldSet is not null)
            builder.AddComponentParameter(13, "FieldSet", fieldSet.Value);
        if (kind is not null)
            builder.AddComponentParameter(14, "Kind", kind.Value);
        if (manageTeam)
            builder.AddComponentParameter(15, "OnManageTeam", EventCallback.Factory.Create(this, () => _activeTabIndex = TeamTabIndex));
        // The block id is captured so that SaveBlockAsync updates this block whatever the form
        // sends.
        builder.AddComponentParameter(16, "OnSave", EventCallback.Factory.Create<UpdateBlockRequest>(this, req => SaveBlockAsync(block.Id, req)));
        builder.CloseComponent();
    }

    /// <summary>
    /// Shows a spinner while media loads. Otherwise it shows either an empty message or a thumbnail
    /// grid, followed in both cases by the hidden file input and its upload button.
    /// </summary>
    private void RenderMediaTab(RenderTreeBuilder builder)
    {
        if (_mediaLoading)
        {
            builder.OpenComponent<MudProgressCircular>(0);
            builder.AddComponentParameter(1, "Indeterminate", true);
            builder.AddComponentParameter(2, "Class", "d-block mx-auto my-4");
            builder.CloseComponent();
            return;
        }

        if (_media.Count == 0)
        {
            builder.OpenComponent<MudText>(3);
            builder.AddComponentParameter(4, "Typo", Typo.body2);
            builder.AddComponentParameter(5, "Class", "my-4");
            builder.AddComponentParameter(6, "ChildContent", Text(L["NoMedia"]));
            builder.CloseComponent();
        }
        else
        {
            // Copied into locals so the grid lambda uses the list and base URL from this render,
            // even if the fields change before it runs.
            var media = _media;
            var baseUrl = SiteBaseUrl;
            builder.OpenComponent<MudGrid>(7);
            builder.AddComponentParameter(8, "Spacing", 2);
            builder.AddComponentParameter(9, "Class", "mb-4");
            builder.AddComponentParameter(10, "ChildContent", (RenderFragment)(grid =>
            {
                foreach (var item in media)
                {
                    grid.OpenComponent<MudItem>(0);
                    // Responsive column widths out of 12: three thumbnails per row at xs, four at
                    // sm and six at md.
                    grid.AddComponentParameter(1, "xs", 4);
                    grid.AddComponentParameter(2, "sm", 3);
                    grid.AddComponentParameter(3, "md", 2);
                    grid.AddComponentParameter(4, "ChildContent", (RenderFragment)(cell =>
                    {
                        cell.OpenElement(0, "img");
                        // Each stored URL is passed with the site base URL to
                        // SiteCanvasOrigin.ToAbsolute to build the image source.
                        cell.AddAttribute(1, "src", SiteCanvasOrigin.ToAbsolute(item.Url, baseUrl));
                        cell.AddAttribute(2, "alt", item.Alt ?? "");
                        cell.AddAttribute(3, "style", "width:100%; height:80px; object-fit:cover; border-radius:8px;");
                        cell.AddAttribute(4, "data-testid", "website-media-thumb");
                        cell.CloseElement();
                    }));
                    grid.CloseComponent();
                }
            }));
            builder.CloseComponent();
        }

        // The file input is hidden with display:none. The button below is rendered as a label
        // whose for attribute points at this input, so clicking the button opens the file picker.
        builder.OpenComponent<InputFile>(11);
        builder.AddComponentParameter(12, "id", _uploadInputId);
        builder.AddComponentParameter(13, "OnChange", EventCallback.Factory.Create<InputFileChangeEventArgs>(this, OnMediaFileSelectedAsync));
        // The accept filter only limits what the browser's picker offers. It does not check what
        // is uploaded.
        builder.AddComponentParameter(14, "accept", "image/*");
        builder.AddComponentParameter(15, "style", "display:none");
        builder.AddComponentParameter(16, "data-testid", "website-media-upload");
        builder.CloseComponent();

        builder.OpenComponent<MudButton>(17);
        builder.AddComponentParameter(18, "HtmlTag", "label");
        builder.AddComponentParameter(19, "Variant", Variant.Outlined);
        builder.AddComponentParameter(20, "StartIcon", UploadIcon);
        builder.AddComponentParameter(21, "Disabled", _mediaUploading);
        builder.AddComponentParameter(22, "for", _uploadInputId);
        builder.AddComponentParameter(23, "ChildContent", (RenderFragment)(content =>
        {
            // The button content reads _mediaUploading when it renders, swapping to a small
            // spinner with "Uploading" during an upload.
            if (_mediaUploading)
            {
                content.OpenComponent<MudProgressCircular>(0);
                content.AddComponentParameter(1, "Size", Size.Small);
                content.AddComponentParameter(2, "Indeterminate", true);
                content.AddComponentParameter(3, "Class", "mr-2");
                content.CloseComponent();
                content.AddContent(4, L["Uploading"]);
                return;
            }
            content.AddContent(5, L["Upload"]);
        }));
        builder.CloseComponent();
    }

    // Re-loads when OrgId changes (the component may be reused across orgs
    // without being recreated).
    protected override async Task OnParametersSetAsync()
    {
        // Any change of OrgId reloads everything, and repeated parameter sets with the same OrgId
        // do nothing.
        if (OrgId != _loadedOrgId)
        {
            _loadedOrgId = OrgId;
            await LoadAsync();
        }
    }

    /// <summary>
    /// Clears the outcome, editor and supporting data first so nothing from a previous org or
    /// attempt stays on screen, then fetches the outcome. Each outcome triggers a different
    /// follow-up fetch. The method is also the wizard's OnSiteReady callback.
    /// </summary>
    private async Task LoadAsync()
    {
        _loading = true;
        _loadError = false;
        _outcome = null;
        _editor = null;
        _billing = null;
        _profile = null;
        try
        {
            // Resolve which state applies first — see <see cref="OrgWebsiteOutcome"/>.
            OrgWebsiteResult result = await Api.GetOrgWebsiteOutcomeAsync(OrgId);
            // Stored before the follow-up fetches, so RenderContent can pick the branch even if a
            // follow-up fetch then fails and sets _loadError.
            _outcome = result.Outcome;

            switch (result.Outcome)
            {
                // Only Found loads the editor. The website id comes from the outcome result rather
                // than from the org.
                case OrgWebsiteOutcome.Found:
                    // EditorOk guarantees WebsiteId is non-null (see OrgWebsiteResult).
                    await LoadEditorAsync(result.WebsiteId!.Value);
                    break;

                case OrgWebsiteOutcome.NotEntitled:
                    // The upgrade card needs the tier name and org kind, and both come from
                    // billing. A null billing response is treated as a load error.
                    _billing = await Api.GetOrgBillingAsync(OrgId);
                    if (_billing is null) { _loadError = true; break; }
                    _orgKind = _billing.Kind;
                    break;

                case OrgWebsiteOutcome.NoWebsite:
                    // The site-creation wizard needs the org profile, and a null response is
                    // treated as a load error.
                    _profile = await Api.GetOrgProfileAsync(OrgId);
                    if (_profile is null) { _loadError = true; }
                    break;

                // Forbidden, and any outcome not listed, need no further data. Only the alert, or
                // nothing, is rendered.
                case OrgWebsiteOutcome.Forbidden:
                default:
                    break;
            }
        }
        catch (HttpRequestException)
        {
            // An HttpRequestException from any of the fetches above switches the screen to the
            // generic error alert.
            _loadError = true;
        }
        finally
        {
            // Runs on success and on failure, so the progress bar is never left showing after a
            // load attempt ends.
            _loading = false;
        }
    }

    /// <summary>
    /// Loads the editor detail, seeds the checkout switch from it, then loads the media list. A
    /// null editor marks a load error and skips the rest.
    /// </summary>
    private async Task LoadEditorAsync(Guid websiteId)
    {
        _editor = await Api.GetSiteEditorAsync(websiteId);
        if (_editor is null) { _loadError = true; return; }

        // Checkout-enabled comes straight from the editor detail
        // (SiteEditorDto.CheckoutEnabled).
        _checkoutEnabled = _editor.CheckoutEnabled;

        // Load the latest media after the editor is loaded — the Media tab renders
        // inside the tab container once loading is done.
        await LoadMediaAsync();
    }

    /// <summary>
    /// Sends one block's form values to the API and reports the result with a toast. Any exception
    /// shows the generic error toast. The editor is not reloaded, so the local block data stays as
    /// the form left it.
    /// </summary>
    private async Task SaveBlockAsync(Guid blockId, UpdateBlockRequest req)
    {
        try
        {
            await Api.UpdateSiteBlockAsync(_editor!.WebsiteId, blockId, req);
            Snackbar.Add(CL["Updated"], Severity.Success);
        }
        catch { Snackbar.Add(CL["ErrorOccurred"], Severity.Error); }
    }

    /// <summary>
    /// Saves a page's settings from <see cref="PageMetaForm"/>. Shares the
    /// "Updated"/"ErrorOccurred" toasts with <see cref="SaveBlockAsync"/>.
    /// </summary>
    private async Task SavePageAsync(Guid pageId, UpdatePageRequest req)
    {
        try
        {
            await Api.UpdateSitePageAsync(_editor!.WebsiteId, pageId, req);
            Snackbar.Add(CL["Updated"], Severity.Success);
        }
        catch { Snackbar.Add(CL["ErrorOccurred"], Severity.Error); }
    }

    /// <summary>
    /// Flips the Publish Website Checkout toggle and persists it via
    /// <see cref="Api"/>.UpdateWebsiteSettingsAsync. The value is applied
    /// locally first so the UI updates instantly; on failure the toggle
    /// reverts and an error toast fires.
    /// </summary>
    private async Task OnCheckoutToggledAsync(bool value)
    {
        _checkoutEnabled = value;
        try
        {
            await Api.UpdateWebsiteSettingsAsync(_editor!.WebsiteId, new UpdateWebsiteSettingsRequest(value));
            Snackbar.Add(CL["Updated"], Severity.Success);
        }
        catch
        {
            // Since ValueChanged only fires when the value flips, !value is the state the switch
            // had before the click.
            _checkoutEnabled = !value;
            Snackbar.Add(CL["ErrorOccurred"], Severity.Error);
        }
    }

    /// <summary>
    /// Re-fetches the editor after a structural change so page and block order come from the
    /// server. A null response keeps the current editor, and exceptions propagate to the calling
    /// handler's catch.
    /// </summary>
    private async Task ReloadEditorAsync()
    {
        if (_editor is null) return;
        var refreshed = await Api.GetSiteEditorAsync(_editor.WebsiteId);
        if (refreshed is not null) _editor = refreshed;
    }

    /// <summary>
    /// Swaps the block at index with its neighbour at index + delta, sends the full new id order,
    /// then reloads. For example, ids [A, B, C] with index 1 and delta -1 give target 0 and send
    /// [B, A, C].
    /// </summary>
    private async Task MoveBlockAsync(Guid pageId, List<Cyvidex.Sites.Content.EditorBlockDto> ordered, int index, int delta)
    {
        // Repeats the button's disabled checks in code, so a click that arrives during another
        // operation or before an editor exists is ignored.
        if (_blockOpBusy || _editor is null) return;
        var target = index + delta;
        // Out-of-range moves, such as the first block moving up or the last moving down, return
        // without any API call.
        if (target < 0 || target >= ordered.Count) return;

        // The whole page's block ids are sent in their new order, not just the two that moved.
        var ids = ordered.Select(b => b.Id).ToList();
        (ids[index], ids[target]) = (ids[target], ids[index]);

        // Set only after validation, so rejected moves never disable the buttons. The finally
        // clears it even when the API call or reload throws.
        _blockOpBusy = true;
        try
        {
            await Api.ReorderSiteBlocksAsync(_editor.WebsiteId, pageId, ids);
            await ReloadEditorAsync();
            Snackbar.Add(L["SectionsReordered"], Severity.Success);
        }
        catch { Snackbar.Add(CL["ErrorOccurred"], Severity.Error); }
        finally { _blockOpBusy = false; }
    }

    private async Task AddBlockAsync(Guid pageId)
    {
        if (_blockOpBusy || _editor is null) return;
        // Asks for the new section type first. _blockOpBusy stays false while the dialog is open.
        var dialog = await DialogService.ShowAsync<AddBlockDialog>(L["AddSection"]);
        var result = await dialog.Result;
        // A cancelled or dismissed dialog, or one whose data is not a string, stops here before
        // any API call.
        if (result is null || result.Canceled || result.Data is not string type) return;

        _blockOpBusy = true;
        try
        {
            // The server creates the block from its type alone, and the reload then brings it into
            // the page's block list.
            await Api.AddSiteBlockAsync(_editor.WebsiteId, pageId, type);
            await ReloadEditorAsync();
            Snackbar.Add(L["SectionAdded"], Severity.Success);
        }
        catch { Snackbar.Add(CL["ErrorOccurred"], Severity.Error); }
        finally { _blockOpBusy = false; }
    }

    private async Task RemoveBlockAsync(Guid blockId)
    {
        if (_blockOpBusy || _editor is null) return;
        // Uses a yes/cancel message box, which returns a nullable bool.
        var confirmed = await DialogService.ShowMessageBoxAsync(
            L["RemoveSection"], L["ConfirmRemoveSection"], yesText: CL["Delete"], cancelText: CL["Cancel"]);
        // Only an explicit yes continues. Both false and null (dismissed) stop here.
        if (confirmed != true) return;

        _blockOpBusy = true;
        try
        {
            await Api.DeleteSiteBlockAsync(_editor.WebsiteId, blockId);
            await ReloadEditorAsync();
            Snackbar.Add(L["SectionRemoved"], Severity.Success);
        }
        catch { Snackbar.Add(CL["ErrorOccurred"], Severity.Error); }
        finally { _blockOpBusy = false; }
    }

    /// <summary>
    /// Fetches the website's media list. Both a null response and any exception leave an empty
    /// list, so the tab shows its "no media" text instead of an error.
    /// </summary>
    private async Task LoadMediaAsync()
    {
        if (_editor is null) return;
        _mediaLoading = true;
        try { _media = await Api.GetSiteMediaAsync(_editor.WebsiteId) ?? Array.Empty<SiteMediaItemDto>(); }
        catch { _media = Array.Empty<SiteMediaItemDto>(); }
        finally { _mediaLoading = false; }
    }

    /// <summary>
    /// Streams the chosen file to the API and then re-fetches the media list. A null upload result
    /// or any exception shows the upload-failed toast, and the finally always clears the uploading
    /// flag.
    /// </summary>
    private async Task OnMediaFileSelectedAsync(InputFileChangeEventArgs e)
    {
        if (_editor is null || _mediaUploading) return;
        _mediaUploading = true;
        // Forces a render before the first await so the button shows its spinner and turns
        // disabled while the file is read.
        StateHasChanged();
        try
        {
            var file = e.File;
            // The stream is capped at 10 * 1024 * 1024 = 10,485,760 bytes. A larger file makes
            // reading fail, and the catch reports it as an upload failure.
            await using var stream = file.OpenReadStream(maxAllowedSize: 10 * 1024 * 1024);
            var uploaded = await Api.UploadSiteMediaAsync(_editor.WebsiteId, stream, file.Name, file.ContentType);
            // Returning inside the try still runs the finally, so _mediaUploading is cleared on
            // this path too.
            if (uploaded is null) { Snackbar.Add(L["UploadFailed"], Severity.Error); return; }
            // Reloads the whole list rather than appending the returned item, so the grid matches
            // the server.
            await LoadMediaAsync();
        }
        catch { Snackbar.Add(L["UploadFailed"], Severity.Error); }
        finally { _mediaUploading = false; }
    }

    /// <summary>
    /// Maps a block type string to its localized section name, used in the expansion panel titles.
    /// A type not listed here falls back to the raw type string, so such a block still gets a
    /// readable title.
    /// </summary>
    private string BlockLabel(string blockType) => blockType switch
    {
        "Banner"        => L["BlockBanner"],
        "Features"      => L["BlockFeatures"],
        "CustomerQuote" => L["BlockTestimonials"],
        "ContactForm"   => L["BlockContactForm"],
        "Map"           => L["BlockMap"],
        "About"         => L["BlockAbout"],
        "AboutIntro"    => L["BlockAboutIntro"],
        "Video"         => L["BlockVideo"],
        "Gallery"       => L["BlockGallery"],
        "Reasons"       => L["BlockReasons"],
        "Partner"       => L["BlockPartner"],
        "LegalText"     => L["BlockLegalText"],
        "Team"          => L["BlockTeam"],
        "TeamList"      => L["BlockTeamList"],
        "Courses"       => L["BlockCourses"],
        "Scheduler"     => L["BlockScheduler"],
        "BlogList"      => L["BlockBlogList"],
        "BlogPost"      => L["BlockBlogPost"],
        "BlogPostList"  => L["BlockBlogPostList"],
        "BlogSidebar"   => L["BlockBlogSidebar"],
        "Pricing"       => L["BlockPricing"],
        "Contact"       => L["BlockContact"],
        "ContactDetails"=> L["BlockContactDetails"],
        "Counter"       => L["BlockCounter"],
        "Discount"      => L["BlockDiscount"],
        _               => blockType,
    };
}
