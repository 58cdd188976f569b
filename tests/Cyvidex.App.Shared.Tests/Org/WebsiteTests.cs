/*
 * Drives the website builder page and its enquiries inbox through bunit against a FakeApi whose
 * routes each test registers, then checks both the rendered markup and the JSON bodies the page
 * sent. AtGym signs a manager into an active gym organisation, and Show renders a page inside the
 * MudBlazor providers it needs. Editor and Block build one site with a single home page, and Body
 * pulls out the one recorded request body for a call. Many tests re-register the editor GET route
 * inside a mutation's handler, so the page's reload after saving sees the new state. The original
 * editor answer must therefore be registered before the page opens.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using AngleSharp.Dom;
using Bunit.Rendering;
using Cyvidex.App.Shared.Pages.Gym;
using Cyvidex.App.Shared.Services;
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;
using Cyvidex.Sites.Content;
using Cyvidex.Sites.Theme;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;

namespace Cyvidex.App.Shared.Tests.Org;

/// <summary>The website builder (/gym/website) and its enquiries inbox (/gym/website/enquiries).</summary>
public class WebsiteTests
{
    /// <summary>
    /// Site, Home, Pricing and Map are shared by every test so that routes and expected bodies can
    /// be built from them; they are fresh Guids per run, so no test relies on their values.
    /// </summary>
    private static readonly Guid Site = Guid.NewGuid();
    private static readonly Guid Home = Guid.NewGuid();
    private static readonly Guid Pricing = Guid.NewGuid();
    private static readonly Guid Map = Guid.NewGuid();

    /// <summary>Signs Gina in as the manager of Riverside gym, made the active organisation; returns its id.</summary>
    private static async Task<Guid> AtGym(UiContext ui)
    {
        var org = Guid.NewGuid();
        var me = UiContext.Member("Gina", new OrgLocationDto(org, OrganizationKind.Gym, "Riverside", "riverside") { Roles = OrgRole.Administrator });
        // The me answer keeps the Administrator role in the organisation and also lifts the user's
        // own role to GymManager, so the page sees a manager.
        ui.Api.Json("GET /api/v1/me", me with { User = me.User with { Roles = UserRole.GymManager } });
        // Registers an empty IConfiguration so that anything resolving one during rendering gets
        // an instance.
        ui.Services.AddSingleton<IConfiguration>(new ConfigurationBuilder().Build());
        // Sets the active organisation before any page renders, through the state backed by the
        // context's MemoryStorage, so the page loads this organisation's website.
        await ui.Services.GetRequiredService<IActiveGymState>().SetAsync(org);
        return org;
    }

    /// <summary>
    /// The popover and dialog providers come before the page; without them MudBlazor dropdowns and
    /// dialogs have nowhere to render, and the section-type list and removal confirmation could not
    /// be found.
    /// </summary>
    private static IRenderedComponent<ContainerFragment> Show<TPage>(UiContext ui) where TPage : IComponent => ui.Render(b =>
    {
        b.OpenComponent<MudPopoverProvider>(0); b.CloseComponent();
        b.OpenComponent<MudDialogProvider>(1); b.CloseComponent();
        b.OpenComponent<MudSnackbarProvider>(2); b.CloseComponent();
        b.OpenComponent<TPage>(3); b.CloseComponent();
    });

    private static HttpResponseMessage Ok(object body) => new(HttpStatusCode.OK) { Content = JsonContent.Create(body) };

    /// <summary>
    /// Content is serialized with JsonSerializerOptions.Web, whose camelCase naming keeps keys such
    /// as mapUrl as written; null content leaves the block with no content element.
    /// </summary>
    private static EditorBlockDto Block(Guid id, string type, int order, object? content = null) =>
        new(id, type, order, true, content is null ? null : JsonSerializer.SerializeToElement(content, JsonSerializerOptions.Web));

    /// <summary>
    /// Builds a site with one "home" page at "/", titled "Welcome", whose visibility comes from
    /// homeVisible and which holds the given blocks in the order passed.
    /// </summary>
    private static SiteEditorDto Editor(bool homeVisible = true, params EditorBlockDto[] blocks) => new(
        Site, "riverside", "gym", null, null, false, false,
        [new EditorPageDto(Home, "home", "/", 0, "Welcome", null, homeVisible, blocks)], []);

    /// <summary>
    /// The default page has Pricing at order 0 and Map at order 1 with an existing map URL, so a
    /// Map edit has a value to replace.
    /// </summary>
    private static SiteEditorDto Editor() =>
        Editor(true, Block(Pricing, "Pricing", 0), Block(Map, "Map", 1, new { mapUrl = "https://maps.example/old" }));

    /// <summary>Riverside has a website; opens the page and the tab of its home page (titled "Welcome").</summary>
    private static IRenderedComponent<ContainerFragment> OpenHomePage(UiContext ui, Guid org, SiteEditorDto editor)
    {
        // Three GETs are needed to open the editor: the organisation's website reference resolving
        // to Site, the editor content, and an empty media list.
        ui.Api.Json($"GET /api/v1/admin/orgs/{org}/website", new WebsiteRefDto(Site));
        ui.Api.Json($"GET /api/v1/admin/sites/{Site}/editor", editor);
        ui.Api.Json($"GET /api/v1/admin/sites/{Site}/media", Array.Empty<SiteMediaItemDto>());
        var cut = Show<WebsiteEditorPage>(ui);
        // The click runs inside WaitForAssertion because the tabs appear only after the async
        // loads; First throws until the "Welcome" tab exists, which makes the wait retry.
        cut.WaitForAssertion(() => cut.FindAll(".mud-tab").First(t => t.TextContent.Trim() == "Welcome").Click());
        // The page meta form appears only once the home page's tab content has rendered, so
        // callers get a page ready for interaction.
        cut.WaitForElement("[data-testid=page-meta-form]");
        return cut;
    }

    private static IElement Button(IRenderedComponent<ContainerFragment> cut, string text)
    {
        IElement? button = null;
        // The lookup retries until a button with exactly this trimmed text exists, for example a
        // dialog button that renders after the click that opens it; if it never appears,
        // WaitForAssertion throws at its timeout, so the null-forgiving return is reached only
        // with a found button.
        cut.WaitForAssertion(() => button = cut.FindAll("button").First(b => b.TextContent.Trim() == text));
        return button!;
    }

    /// <summary>
    /// Assert.Single fails when the call was made zero times or more than once, so reading a body
    /// also checks that the page sent exactly one such request.
    /// </summary>
    private static string Body(UiContext ui, string call) => Assert.Single(ui.Api.Calls, c => c.Call == call).Body!;

    // ── Create a site from the blueprint (CreateSiteWizard → POST /admin/orgs/{org}/website) ──

    [Fact]
    public async Task Creating_a_website_sends_the_chosen_palette_and_business_details_and_opens_the_editor()
    {
        await using var ui = new UiContext();
        var org = await AtGym(ui);
        // A 404 for the website lookup means the organisation has no site yet, which makes the
        // page show the creation wizard instead of the editor.
        ui.Api.Status($"GET /api/v1/admin/orgs/{org}/website", HttpStatusCode.NotFound);
        // The profile supplies the business name that the request later carries as the meta title.
        ui.Api.Json($"GET /api/v1/admin/org/{org}/profile",
            new OrgProfileDto(org, OrganizationKind.Gym, "Riverside Gym", null, "hi@riverside.example", null, null, null, null, null, null, null, null, null, []));
        ui.Api.Json($"GET /api/v1/admin/sites/{Site}/editor", Editor());
        // Before answering, the handler re-registers the website lookup to return the new site, so
        // the page's next lookup finds it and switches to the editor.
        ui.Api.On($"POST /api/v1/admin/orgs/{org}/website", _ =>
        {
            ui.Api.Json($"GET /api/v1/admin/orgs/{org}/website", new WebsiteRefDto(Site));
            return Ok(new ProvisionSiteResponse(Site, "riverside", "gym", 6));
        });

        var cut = Show<WebsiteEditorPage>(ui);
        cut.WaitForElement("[data-testid=create-site-wizard]");
        // The wizard is walked step by step: next, choose a preset, next, type a slogan, next,
        // then finish.
        cut.Find("button[data-testid=wizard-next]").Click();
        // Presets render after the step change, so the click is retried until the "Fresh green"
        // card exists.
        cut.WaitForAssertion(() => cut.FindAll("[data-testid=wizard-preset]").First(p => p.TextContent.Contains("Fresh green")).Click());
        cut.Find("button[data-testid=wizard-next]").Click();
        cut.WaitForElement("input[data-testid=wizard-slogan]").Input("Lift with us");
        cut.Find("button[data-testid=wizard-next]").Click();
        cut.WaitForElement("button[data-testid=wizard-finish]").Click();

        cut.WaitForAssertion(() => Assert.NotNull(cut.Find("[data-testid=website-editor]")));
        var sent = JsonSerializer.Deserialize<ProvisionSiteRequest>(Body(ui, $"POST /api/v1/admin/orgs/{org}/website"), JsonSerializerOptions.Web)!;
        // The request is expected to carry the preset's primary colour and heading font, the
        // profile's business name as meta title and the typed slogan as meta description.
        Assert.Equal(("#059669", "Montserrat", "Riverside Gym", "Lift with us"), (sent.Palette!.Primary, sent.HeadingFont, sent.MetaTitle, sent.MetaDescription));
    }

    // ── Add / edit / reorder / delete a section (the page tab of WebsiteEditor) ──

    [Fact]
    public async Task Adding_a_section_posts_the_chosen_type_and_shows_it_on_the_page()
    {
        await using var ui = new UiContext();
        var org = await AtGym(ui);
        var cut = OpenHomePage(ui, org, Editor());
        // The handler swaps the editor answer to three blocks with the new Counter at order 2, so
        // the reload after adding shows it last.
        ui.Api.On($"POST /api/v1/admin/sites/{Site}/pages/{Home}/blocks", _ =>
        {
            ui.Api.Json($"GET /api/v1/admin/sites/{Site}/editor", Editor(true, Block(Pricing, "Pricing", 0), Block(Map, "Map", 1), Block(Guid.NewGuid(), "Counter", 2)));
            return Ok(new AddBlockResponse(Guid.NewGuid()));
        });

        cut.Find("button[data-testid=add-block]").Click();
        // MudSelect opens its list on mouse down, so the select's input control receives MouseDown
        // rather than a click.
        cut.WaitForAssertion(() => cut.Find("[data-testid=add-block-dialog] .mud-input-control").MouseDown());
        // The list shows the display name "Counters", while the posted body carries the block type
        // "Counter".
        cut.WaitForAssertion(() => cut.FindAll(".mud-popover-open .mud-list-item").First(i => i.TextContent.Trim() == "Counters").Click());
        cut.Find("button[data-testid=add-block-confirm]").Click();

        // Three rows can only appear after the page reloads the editor from the swapped route, so
        // this proves both the post and the reload happened.
        cut.WaitForAssertion(() => Assert.Equal(3, cut.FindAll("[data-testid=block-row]").Count));
        Assert.Contains("Counters", cut.FindAll("[data-testid=block-row]")[2].TextContent);
        Assert.Contains("\"type\":\"Counter\"", Body(ui, $"POST /api/v1/admin/sites/{Site}/pages/{Home}/blocks"));
    }

    [Fact]
    public async Task Editing_a_map_section_saves_its_new_url()
    {
        await using var ui = new UiContext();
        var org = await AtGym(ui);
        var cut = OpenHomePage(ui, org, Editor());
        // Only the PUT is answered; the editor route keeps the original two blocks.
        ui.Api.Status($"PUT /api/v1/admin/sites/{Site}/blocks/{Map}", HttpStatusCode.NoContent);

        // Row 1 is the Map block in the default editor, and expanding its panel header reveals the
        // map form.
        cut.FindAll("[data-testid=block-row] .mud-expand-panel-header")[1].Click();
        cut.WaitForElement("textarea[data-testid=map-url]").Change("https://maps.example/riverside");
        cut.Find("button[data-testid=map-save]").Click();

        cut.WaitForAssertion(() => Assert.Contains("Changes saved.", cut.Markup));
        var body = Body(ui, $"PUT /api/v1/admin/sites/{Site}/blocks/{Map}");
        Assert.Contains("\"mapUrl\":\"https://maps.example/riverside\"", body);
        Assert.Contains("\"isEnabled\":true", body);
    }

    [Fact]
    public async Task A_page_with_features_and_discount_sections_opens_and_an_edited_feature_is_saved()
    {
        await using var ui = new UiContext();
        var org = await AtGym(ui);
        var features = Guid.NewGuid();
        // Feature and discount content are passed as arrays, so each block's content is serialized
        // as a JSON array of items.
        var cut = OpenHomePage(ui, org, Editor(true,
            Block(features, "Features", 0, new[] { new FeatureContent("Sauna", "", "Spa") }),
            Block(Guid.NewGuid(), "Discount", 1, new[] { new DiscountContent("Spring offer") })));
        ui.Api.Status($"PUT /api/v1/admin/sites/{Site}/blocks/{features}", HttpStatusCode.NoContent);

        // The discount panel is opened first to check that its form renders, then the features
        // panel is opened for the edit.
        cut.FindAll("[data-testid=block-row] .mud-expand-panel-header")[1].Click();
        cut.WaitForElement("[data-testid=discount-block-form]");
        cut.FindAll("[data-testid=block-row] .mud-expand-panel-header")[0].Click();
        // The first input of the features form holds the first feature's name, which the body
        // assertion expects to become the new name.
        cut.WaitForAssertion(() => cut.Find("[data-testid=features-block-form] input").Change("Steam room"));
        cut.Find("button[data-testid=features-save]").Click();

        cut.WaitForAssertion(() => Assert.Contains("Changes saved.", cut.Markup));
        Assert.Contains("\"name\":\"Steam room\"", Body(ui, $"PUT /api/v1/admin/sites/{Site}/blocks/{features}"));
    }

    [Fact]
    public async Task Moving_a_section_down_sends_the_new_order_and_shows_the_reloaded_page()
    {
        await using var ui = new UiContext();
        var org = await AtGym(ui);
        var cut = OpenHomePage(ui, org, Editor());
        // The handler swaps the editor to Map at order 0 and Pricing at order 1, the order the
        // page should show after reloading.
        ui.Api.On($"PUT /api/v1/admin/sites/{Site}/pages/{Home}/block-order", _ =>
        {
            ui.Api.Json($"GET /api/v1/admin/sites/{Site}/editor", Editor(true, Block(Map, "Map", 0), Block(Pricing, "Pricing", 1)));
            return new HttpResponseMessage(HttpStatusCode.NoContent);
        });

        // Moving the first row down moves Pricing below Map.
        cut.FindAll("[data-testid=block-row] button[data-testid=block-move-down]")[0].Click();

        cut.WaitForAssertion(() => Assert.Contains("Map", cut.FindAll("[data-testid=block-row]")[0].TextContent));
        Assert.Contains("Section order saved.", cut.Markup);
        // The order request lists every block id of the page in its new order, not just the moved
        // block.
        Assert.Contains($"\"blockIds\":[\"{Map}\",\"{Pricing}\"]", Body(ui, $"PUT /api/v1/admin/sites/{Site}/pages/{Home}/block-order"));
    }

    [Fact]
    public async Task Removing_a_section_asks_first_then_deletes_it()
    {
        await using var ui = new UiContext();
        var org = await AtGym(ui);
        var cut = OpenHomePage(ui, org, Editor());
        ui.Api.On($"DELETE /api/v1/admin/sites/{Site}/blocks/{Pricing}", _ =>
        {
            ui.Api.Json($"GET /api/v1/admin/sites/{Site}/editor", Editor(true, Block(Map, "Map", 0)));
            return new HttpResponseMessage(HttpStatusCode.NoContent);
        });

        // Row 0 is Pricing, the block whose DELETE route is registered.
        cut.FindAll("[data-testid=block-row] button[data-testid=block-remove]")[0].Click();
        cut.WaitForAssertion(() => Assert.Contains("Remove this section from the page?", cut.Markup));
        // The confirmation must appear before anything is deleted, so no DELETE call may have been
        // recorded yet.
        Assert.DoesNotContain(ui.Api.Calls, c => c.Call.StartsWith("DELETE"));
        Button(cut, "Delete").Click();

        // A single row after the reload shows that the DELETE ran and the page fetched the swapped
        // editor.
        cut.WaitForAssertion(() => Assert.Single(cut.FindAll("[data-testid=block-row]")));
        Assert.Contains("Section removed.", cut.Markup);
        Assert.Single(ui.Api.Calls, c => c.Call == $"DELETE /api/v1/admin/sites/{Site}/blocks/{Pricing}");
    }

    // ── Publish a page (PageMetaForm "Page visible" → PUT pages/{id}) ──

    [Fact]
    public async Task Making_a_hidden_page_visible_saves_it_as_enabled()
    {
        await using var ui = new UiContext();
        var org = await AtGym(ui);
        // The home page starts hidden and holds only the Map block.
        var cut = OpenHomePage(ui, org, Editor(false, Block(Map, "Map", 0)));
        ui.Api.Status($"PUT /api/v1/admin/sites/{Site}/pages/{Home}", HttpStatusCode.NoContent);

        // Single also checks that the meta form has exactly one checkbox, the visibility switch.
        cut.FindAll("[data-testid=page-meta-form] .mud-checkbox input").Single().Change(true);
        cut.Find("button[data-testid=page-meta-save]").Click();

        cut.WaitForAssertion(() => Assert.Contains("Changes saved.", cut.Markup));
        var body = Body(ui, $"PUT /api/v1/admin/sites/{Site}/pages/{Home}");
        Assert.Contains("\"isEnabled\":true", body);
        // The page PUT carries the unchanged title along with the new visibility.
        Assert.Contains("\"title\":\"Welcome\"", body);
    }

    // ── Change the theme (SiteBuilder → Theme panel → PUT sites/{id}/theme) ──

    [Fact]
    public async Task Picking_a_palette_preset_and_saving_sends_that_theme()
    {
        await using var ui = new UiContext();
        var org = await AtGym(ui);
        // The stored palette's primary colour and fonts differ from the values expected after
        // saving, so those values can only come from the chosen preset.
        var blue = new SiteThemePalette("#2563EB", "#1E40AF", "#F59E0B", "#FFFFFF", "#F8FAFC", "#0F172A", "#64748B", "#E2E8F0");
        // No media route is registered here, so the media lookup gets FakeApi's 404.
        ui.Api.Json($"GET /api/v1/admin/orgs/{org}/website", new WebsiteRefDto(Site));
        ui.Api.Json($"GET /api/v1/admin/sites/{Site}/editor", Editor());
        ui.Api.Json($"GET /api/v1/admin/sites/{Site}/theme",
            new SiteThemeResponse(true, new SiteTheme(blue, new SiteThemeFonts("Poppins", "Roboto"), new SiteThemeScale(16, 1.25, 8, 8, 1200))));
        ui.Api.Status($"PUT /api/v1/admin/sites/{Site}/theme", HttpStatusCode.NoContent);

        var cut = Show<WebsiteEditorPage>(ui);
        // The side panel switch is retried until its "Theme" toggle has rendered, then opens the
        // theme panel.
        cut.WaitForAssertion(() => cut.FindAll("[data-testid=builder-side-panel-switch] .mud-toggle-item").First(t => t.TextContent.Contains("Theme")).Click());
        cut.WaitForElement("[data-testid=theme-preset-fresh-green]").Click();
        cut.Find("button[data-testid=theme-save]").Click();

        cut.WaitForAssertion(() => Assert.Contains("Theme saved.", cut.Markup));
        var sent = JsonSerializer.Deserialize<SiteTheme>(Body(ui, $"PUT /api/v1/admin/sites/{Site}/theme"), JsonSerializerOptions.Web)!;
        // The preset replaces the palette and both fonts while the base font size stays at the
        // stored 16.
        Assert.Equal(("#059669", "Montserrat", "Open Sans", 16), (sent.Palette.Primary, sent.Fonts.Heading, sent.Fonts.Body, sent.Scale.BaseFontPx));
    }

    // ── The media library (the Media tab of WebsiteEditor) ──

    [Fact]
    public async Task The_media_tab_shows_each_picture_from_the_sites_own_address()
    {
        await using var ui = new UiContext();
        var org = await AtGym(ui);
        var picture = Guid.NewGuid();
        ui.Api.Json($"GET /api/v1/admin/orgs/{org}/website", new WebsiteRefDto(Site));
        ui.Api.Json($"GET /api/v1/admin/sites/{Site}/editor", Editor());
        // The media item's URL is a relative path under the site.
        ui.Api.Json($"GET /api/v1/admin/sites/{Site}/media", new[] { new SiteMediaItemDto(picture, $"/_media/{picture}", "image/jpeg", "Squat rack") });

        var cut = Show<WebsiteEditorPage>(ui);
        cut.WaitForAssertion(() => cut.FindAll(".mud-tab").First(t => t.TextContent.Trim() == "Media").Click());

        // The thumbnail is expected to load from the site's own host, built from its slug,
        // followed by the item's relative path.
        cut.WaitForAssertion(() => Assert.Equal($"https://riverside.cyvidex.site/_media/{picture}",
            cut.Find("img[data-testid=website-media-thumb]").GetAttribute("src")));
    }

    // ── Read an enquiry (SiteEnquiriesInbox → SiteEnquiryDetailDialog) ──

    [Fact]
    public async Task Opening_a_new_enquiry_marks_it_read_and_shows_what_the_visitor_wrote()
    {
        await using var ui = new UiContext();
        var org = await AtGym(ui);
        // The enquiry starts as New, with the visitor's message inside a JSON string field.
        var enquiry = new SiteFormSubmissionDto(Guid.NewGuid(), Home, null, "Contact", "Tom Baker", "tom@example.org", null,
            "{\"message\":\"Do you offer a trial week?\"}", SiteFormSubmissionStatus.New, DateTimeOffset.UtcNow, false, null, null);
        ui.Api.Json($"GET /api/v1/admin/orgs/{org}/website", new WebsiteRefDto(Site));
        // The form submissions lookup is answered with a paged result holding just this one
        // enquiry.
        ui.Api.Json($"GET /api/v1/admin/sites/{Site}/form-submissions", new PagedResult<SiteFormSubmissionDto>([enquiry], 0, 25, 1));
        ui.Api.Status($"PUT /api/v1/admin/sites/{Site}/form-submissions/{enquiry.Id}/status", HttpStatusCode.NoContent);

        var cut = Show<WebsiteEnquiriesPage>(ui);
        // Clicking the card that names the visitor opens the enquiry's detail dialog.
        cut.WaitForAssertion(() => cut.FindAll(".x-grid-card").Single(c => c.TextContent.Contains("Tom Baker")).Click());

        cut.WaitForAssertion(() => Assert.Contains("Do you offer a trial week?", cut.Find("[data-testid=enquiry-detail]").TextContent));
        Assert.Contains("tom@example.org", cut.Find("[data-testid=enquiry-detail]").TextContent);
        // Opening a New enquiry must send exactly one status body, with the Read status as its
        // integer value rather than its name.
        Assert.Equal($"{{\"status\":{(int)SiteFormSubmissionStatus.Read}}}", Body(ui, $"PUT /api/v1/admin/sites/{Site}/form-submissions/{enquiry.Id}/status"));
    }
}
