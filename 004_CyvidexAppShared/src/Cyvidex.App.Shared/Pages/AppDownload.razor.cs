/*
 * Builds a "get the app" page by writing the Blazor render tree in code instead of markup. On
 * initialization it asks the form-factor service whether it runs as the web host, and only in that
 * case loads a Windows release manifest. BuildRenderTree sets the browser title and a PageShell.
 * The shell's body is a grid of five store cards, then a Windows download panel that appears only
 * when a manifest with a current release was loaded. That panel changes its wording, colors and
 * install guidance depending on whether the current release is signed, and lists older releases in
 * a collapsible panel.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Components;
using Cyvidex.App.Shared.Resources.Pages;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Services;

namespace Cyvidex.App.Shared.Pages;

/// <summary>
/// Standalone "Get the app" page — direct Windows downloads with
/// store badges above. Every store link is empty until its submission
/// is live.
/// </summary>
[Route("/app")]
public class AppDownload : ComponentBase
{
    /// <summary>
    /// Each icon constant is raw SVG inner markup, passed straight through as the Icon parameter of
    /// StoreCard or the StartIcon parameter of MudButton.
    /// </summary>
    private const string GooglePlayIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M16 6V4c0-1.11-.89-2-2-2h-4c-1.11 0-2 .89-2 2v2H2v13c0 1.11.89 2 2 2h16c1.11 0 2-.89 2-2V6h-6zm-6-2h4v2h-4V4zM9 18V9l7.5 4L9 18z\"/>";
    private const string IphoneIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M15.5 1h-8C6.12 1 5 2.12 5 3.5v17C5 21.88 6.12 23 7.5 23h8c1.38 0 2.5-1.12 2.5-2.5v-17C18 2.12 16.88 1 15.5 1zm-4 21c-.83 0-1.5-.67-1.5-1.5s.67-1.5 1.5-1.5 1.5.67 1.5 1.5-.67 1.5-1.5 1.5zm4.5-4H7V4h9v14z\"/>";
    private const string IpadIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M21 4H3c-1.1 0-2 .9-2 2v12c0 1.1.9 2 2 2h18c1.1 0 1.99-.9 1.99-2L23 6c0-1.1-.9-2-2-2zm-2 14H5V6h14v12z\"/>";
    private const string MacIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M20 18c1.1 0 1.99-.9 1.99-2L22 5c0-1.1-.9-2-2-2H4c-1.1 0-2 .9-2 2v11c0 1.1.9 2 2 2H0c0 1.1.9 2 2 2h20c1.1 0 2-.9 2-2h-4zM4 5h16v11H4V5zm8 14c-.55 0-1-.45-1-1s.45-1 1-1 1 .45 1 1-.45 1-1 1z\"/>";
    private const string WindowsIcon = "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><g><path d=\"M11 11V3H5c-1.1 0-2 .9-2 2v6h8zm2 0h8V5c0-1.1-.9-2-2-2h-6v8zm-2 2H3v6c0 1.1.9 2 2 2h6v-8zm2 0v8h6c1.1 0 2-.9 2-2v-6h-8z\"/></g></g>";
    private const string DownloadIcon = "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M5,20h14v-2H5V20z M19,9h-4V3H9v6H5l7,7L19,9z\"/></g>";

    /// <summary>
    /// FormFactor decides whether the Windows panel can appear at all, and Releases is only called
    /// when it can; CL supplies shared strings such as the app title, while L supplies this page's
    /// strings.
    /// </summary>
    [Inject] private IFormFactor FormFactor { get; set; } = default!;
    [Inject] private IWindowsReleaseService Releases { get; set; } = default!;
    [Inject] private IStringLocalizer<Common> CL { get; set; } = default!;
    [Inject] private IStringLocalizer<Resources.Pages.AppDownload> L { get; set; } = default!;

    /// <summary>
    /// Both fields are set only in OnInitializedAsync; while the manifest fetch is awaited the
    /// first render sees a null manifest and omits the Windows panel, which then appears on the
    /// render that follows the completed task.
    /// </summary>
    private bool _isWebHost;
    private WindowsReleaseManifest? _manifest;

    // Store URLs; an empty URL renders its card disabled with a "coming soon" label.
    private string _googlePlayUrl = "";
    private string _appStoreIphoneUrl = "";
    private string _appStoreIpadUrl = "";
    private string _macAppStoreUrl = "";
    private string _microsoftStoreUrl = "";

    protected override async Task OnInitializedAsync()
    {
        // The comparison is ordinal, so only the exact string "Web" counts; any other value or
        // casing leaves the manifest unloaded.
        _isWebHost = string.Equals(FormFactor.GetFormFactor(), "Web", StringComparison.Ordinal);
        if (_isWebHost)
        {
            _manifest = await Releases.GetManifestAsync();
        }
    }

    /// <summary>
    /// Sequence numbers are fixed literals at each call site, which is what the renderer's diffing
    /// relies on; they must not be computed at run time.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title =>
        {
            title.AddContent(2, CL["AppTitle"].Value);
            title.AddMarkupContent(3, " — ");
            title.AddContent(4, L["GetTheApp"].Value);
        }));
        builder.CloseComponent();

        builder.OpenComponent<PageShell>(5);
        builder.AddComponentParameter(6, "Title", L["GetTheApp"].Value);
        builder.AddComponentParameter(7, "Subtitle", L["Subtitle"].Value);
        // The method group becomes the shell's body fragment, so the store grid and Windows panel
        // render inside PageShell.
        builder.AddAttribute(8, "ChildContent", (RenderFragment)BuildShellContent);
        builder.CloseComponent();
    }

    private void BuildShellContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudGrid>(0);
        builder.AddComponentParameter(1, "Spacing", 3);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)BuildStoreGrid);
        builder.CloseComponent();

        // The property pattern checks that both the manifest and its Current entry are non-null
        // and binds them, so the panel is skipped when either is missing, even on the web host.
        if (_isWebHost && _manifest is { Current: { } current } manifest)
        {
            // Only an explicit false marks the release as unsigned.
            var isUnsigned = current.Signed == false;
            builder.OpenComponent<MudPaper>(3);
            builder.AddComponentParameter(4, "Class", "mt-6 pa-5");
            builder.AddComponentParameter(5, "Elevation", 0);
            builder.AddComponentParameter(6, "Style", "border-radius: 20px;");
            builder.AddAttribute(7, "ChildContent", (RenderFragment)(paper => BuildWindowsDownload(paper, manifest, current, isUnsigned)));
            builder.CloseComponent();
        }
    }

    private void BuildStoreGrid(RenderTreeBuilder builder)
    {
        // The numbers 0 to 4 are the region sequences for the cards; the two App Store cards share
        // a title and differ only in caption, icon and URL.
        BuildStoreCard(builder, 0, "Google Play", L["Android"].Value, GooglePlayIcon, Color.Success, _googlePlayUrl);
        BuildStoreCard(builder, 1, "App Store", L["iPhone"].Value, IphoneIcon, Color.Info, _appStoreIphoneUrl);
        BuildStoreCard(builder, 2, "App Store", L["iPad"].Value, IpadIcon, Color.Info, _appStoreIpadUrl);
        BuildStoreCard(builder, 3, "Mac App Store", L["Mac"].Value, MacIcon, Color.Dark, _macAppStoreUrl);
        BuildStoreCard(builder, 4, "Microsoft Store", L["Windows"].Value, WindowsIcon, Color.Primary, _microsoftStoreUrl);
    }

    /// <summary>
    /// Opening a region gives each card a private sequence range, so every call can reuse 0 to 12.
    /// The breakpoints xs 12, sm 6 and md 4 put one, two or three cards per row, so five cards on a
    /// medium screen form a row of three and then a row of two.
    /// </summary>
    private void BuildStoreCard(RenderTreeBuilder builder, int sequence, string title, string caption, string icon, Color color, string storeUrl)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<MudItem>(0);
        builder.AddComponentParameter(1, "xs", 12);
        builder.AddComponentParameter(2, "sm", 6);
        builder.AddComponentParameter(3, "md", 4);
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(item =>
        {
            item.OpenComponent<StoreCard>(5);
            item.AddComponentParameter(6, "Title", title);
            item.AddComponentParameter(7, "Caption", caption);
            item.AddComponentParameter(8, "Icon", icon);
            item.AddComponentParameter(9, "Color", color);
            item.AddComponentParameter(10, "StoreUrl", storeUrl);
            // The disabled state depends only on the URL, so assigning a non-empty link to the
            // matching field is enough to enable a card.
            item.AddComponentParameter(11, "IsDisabled", string.IsNullOrEmpty(storeUrl));
            item.AddComponentParameter(12, "DisabledLabel", L["ComingSoon"].Value);
            item.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// The two branches use disjoint sequence numbers (0 to 7 when unsigned, 8 and 9 when signed),
    /// so the diff never matches one branch's frames to the other's.
    /// </summary>
    private void BuildWindowsDownload(RenderTreeBuilder builder, WindowsReleaseManifest manifest, WindowsReleaseEntry current, bool isUnsigned)
    {
        if (isUnsigned)
        {
            builder.OpenComponent<MudChip<string>>(0);
            builder.AddComponentParameter(1, "Size", Size.Small);
            builder.AddComponentParameter(2, "Color", Color.Warning);
            builder.AddComponentParameter(3, "Variant", Variant.Filled);
            builder.AddComponentParameter(4, "Class", "mb-3");
            builder.AddAttribute(5, "ChildContent", Text(L["PreviewBadge"].Value));
            builder.CloseComponent();
            BuildText(builder, 6, Typo.h6, null, L["WindowsUnsignedTitle"].Value);
            BuildText(builder, 7, Typo.body2, "mud-text-secondary mb-3", L["WindowsUnsignedCaption"].Value);
        }
        else
        {
            BuildText(builder, 8, Typo.h6, null, L["WindowsDirectDownload"].Value);
            BuildText(builder, 9, Typo.body2, "mud-text-secondary mb-3", L["WindowsDirectDownloadCaption"].Value);
        }

        builder.OpenComponent<MudStack>(10);
        builder.AddComponentParameter(11, "Row", true);
        builder.AddComponentParameter(12, "AlignItems", AlignItems.Center);
        builder.AddComponentParameter(13, "Spacing", 3);
        builder.AddComponentParameter(14, "Class", "flex-wrap");
        builder.AddAttribute(15, "ChildContent", (RenderFragment)(stack =>
        {
            stack.OpenComponent<MudButton>(16);
            stack.AddComponentParameter(17, "Href", current.DownloadUrl);
            stack.AddComponentParameter(18, "Variant", Variant.Filled);
            // An unsigned build's button uses the same warning color as its chip and alert.
            stack.AddComponentParameter(19, "Color", isUnsigned ? Color.Warning : Color.Primary);
            stack.AddComponentParameter(20, "StartIcon", DownloadIcon);
            stack.AddAttribute(21, "ChildContent", Text($"{L["Download"].Value} {current.Version}"));
            stack.CloseComponent();
            // The caption next to the button is the current release's metadata line from
            // FormatMeta.
            BuildText(stack, 22, Typo.caption, "mud-text-secondary", FormatMeta(current));
        }));
        builder.CloseComponent();

        if (isUnsigned)
        {
            builder.OpenComponent<MudAlert>(23);
            builder.AddComponentParameter(24, "Severity", Severity.Warning);
            builder.AddComponentParameter(25, "Variant", Variant.Outlined);
            builder.AddComponentParameter(26, "Class", "mt-3");
            builder.AddAttribute(27, "ChildContent", Text(L["UnsignedWarning"].Value));
            builder.CloseComponent();
            BuildText(builder, 28, Typo.subtitle2, "mt-4 mb-1", L["InstallStepsTitle"].Value);
            // A plain ordered list holds the three localized install steps.
            builder.OpenElement(29, "ol");
            builder.AddAttribute(30, "class", "mud-text-secondary");
            builder.AddAttribute(31, "style", "padding-left: 1.5rem; margin: 0;");
            builder.OpenElement(32, "li");
            builder.AddContent(33, L["InstallStep1"].Value);
            builder.CloseElement();
            builder.OpenElement(34, "li");
            builder.AddContent(35, L["InstallStep2"].Value);
            builder.CloseElement();
            builder.OpenElement(36, "li");
            builder.AddContent(37, L["InstallStep3"].Value);
            builder.CloseElement();
            builder.CloseElement();
        }
        else
        {
            BuildText(builder, 38, Typo.caption, "mt-3 mud-text-secondary", L["SmartScreenNote"].Value);
        }

        // The history panel appears only when there is at least one earlier entry; its heading
        // passes the count into the localized PreviousReleases format, so with 3 entries the
        // placeholder becomes 3.
        if (manifest.History.Count > 0)
        {
            builder.OpenComponent<MudExpansionPanels>(39);
            builder.AddComponentParameter(40, "Class", "mt-4");
            builder.AddComponentParameter(41, "Elevation", 0);
            builder.AddComponentParameter(42, "Gutters", false);
            builder.AddAttribute(43, "ChildContent", (RenderFragment)(panels =>
            {
                panels.OpenComponent<MudExpansionPanel>(44);
                panels.AddComponentParameter(45, "Text", string.Format(L["PreviousReleases"].Value, manifest.History.Count));
                // The history list is built inside the panel's own content fragment.
                panels.AddAttribute(46, "ChildContent", (RenderFragment)(panel => BuildHistory(panel, manifest)));
                panels.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }

    private void BuildHistory(RenderTreeBuilder builder, WindowsReleaseManifest manifest)
    {
        builder.OpenComponent<MudList<string>>(0);
        builder.AddComponentParameter(1, "Dense", true);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(list =>
        {
            // Every iteration reuses sequence 3, which Blazor allows in loops; because no keys are
            // set, entries are matched by position when the page re-renders.
            foreach (var entry in manifest.History)
            {
                list.OpenComponent<MudListItem<string>>(3);
                // The foreach variable is captured fresh on each iteration, so each list item's
                // fragment renders its own release.
                list.AddAttribute(4, "ChildContent", (RenderFragment)(item => BuildHistoryEntry(item, entry)));
                list.CloseComponent();
            }
        }));
        builder.CloseComponent();
    }

    private void BuildHistoryEntry(RenderTreeBuilder builder, WindowsReleaseEntry entry)
    {
        builder.OpenComponent<MudStack>(0);
        builder.AddComponentParameter(1, "Row", true);
        builder.AddComponentParameter(2, "AlignItems", AlignItems.Center);
        builder.AddComponentParameter(3, "Spacing", 2);
        builder.AddComponentParameter(4, "Class", "flex-wrap");
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(stack =>
        {
            stack.OpenComponent<MudLink>(6);
            stack.AddComponentParameter(7, "Href", entry.DownloadUrl);
            stack.AddComponentParameter(8, "Underline", Underline.Hover);
            // Each earlier version is shown as a link to that release's download URL.
            stack.AddAttribute(9, "ChildContent", Text(entry.Version));
            stack.CloseComponent();
            BuildText(stack, 10, Typo.caption, "mud-text-secondary", FormatMeta(entry));
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// The region lets callers assign one sequence to the whole text block while the inner frames
    /// use 0 to 3; Class is set only when a value is given, so MudText otherwise keeps its default.
    /// </summary>
    private static void BuildText(RenderTreeBuilder builder, int sequence, Typo typo, string? cssClass, string text)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<MudText>(0);
        builder.AddComponentParameter(1, "Typo", typo);
        if (cssClass != null)
        {
            builder.AddComponentParameter(2, "Class", cssClass);
        }
        builder.AddAttribute(3, "ChildContent", Text(text));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// AddContent inserts the string as text, so localized values are HTML-encoded rather than
    /// parsed as markup, unlike the dash added with AddMarkupContent.
    /// </summary>
    private static RenderFragment Text(string text) => content => content.AddContent(0, text);

    /// <summary>
    /// The size always comes first, followed by the architectures if any, the minimum OS if set,
    /// and the published date. For example, 52,428,800 bytes for x64 and arm64 with no minimum OS
    /// gives "50 MB • x64 / arm64 • " followed by the date in yyyy-MM-dd form.
    /// </summary>
    private string FormatMeta(WindowsReleaseEntry entry)
    {
        var parts = new List<string> { FormatSize(entry.SizeBytes) };
        if (entry.Architectures.Count > 0)
        {
            parts.Add(string.Join(" / ", entry.Architectures));
        }
        if (!string.IsNullOrEmpty(entry.MinOsVersion))
        {
            // MinWindows is a localized format string whose placeholder receives the version; it
            // is skipped when the version is null or empty.
            parts.Add(string.Format(L["MinWindows"], entry.MinOsVersion));
        }
        parts.Add(entry.PublishedAt.ToString("yyyy-MM-dd"));
        return string.Join(" • ", parts);
    }

    /// <summary>
    /// Units are binary powers of 1024. For example, 1,610,612,736 bytes gives "1.5 GB" and
    /// 52,428,800 bytes gives "50 MB".
    /// </summary>
    private static string FormatSize(long bytes)
    {
        const double kb = 1024.0;
        const double mb = kb * 1024.0;
        const double gb = mb * 1024.0;
        // Only the GB case keeps one decimal. A value just under 1 MB, such as 1,048,575 bytes, is
        // 1023.999 KB and rounds to "1024 KB", and 500 bytes shows as "0 KB". The decimal
        // separator follows the current culture.
        return bytes >= gb ? $"{bytes / gb:F1} GB" : bytes >= mb ? $"{bytes / mb:F0} MB" : $"{bytes / kb:F0} KB";
    }
}
