/*
 * Exercises the public-site building blocks by their outputs. Contact-form submissions are
 * validated, then mapped to a submitter, a reply-to address and a JSON payload, and form settings
 * are checked for unusable values. Per-breakpoint styles cascade from desktop to tablet to phone
 * and become scoped CSS with media queries. The remaining tests cover theme variables, tenant
 * slugs taken from the host name, robots.txt and sitemap text, starter sites for each organisation
 * kind, and the widget catalog. A shared contact form and a theme factory feed several tests.
 */
using System.Text.Json;
using Cyvidex.Domain.Entities;
using Cyvidex.Domain.Enums;
using Cyvidex.Sites;
using Cyvidex.Sites.Forms;
using Cyvidex.Sites.Layout;
using Cyvidex.Sites.Provisioning;
using Cyvidex.Sites.Rendering;
using Cyvidex.Sites.Theme;
using Cyvidex.Sites.Widgets;

namespace Cyvidex.Tests;

public class SitesTests
{
    /// <summary>
    /// Four fields cover text, email, phone and checkbox validation, and the two required ones give
    /// ExtractSubmitter its name and email.
    /// </summary>
    private static readonly FormSettings Contact = new(
        [
            new FormField("fullName", "Your name", FormFieldType.Text, Required: true),
            new FormField("mail", "E-mail", FormFieldType.Email, Required: true),
            new FormField("tel", "Phone", FormFieldType.Phone, Required: false),
            new FormField("newsletter", "Newsletter", FormFieldType.Checkbox, Required: false),
        ],
        "We store your data to answer you.",
        new FormDestination(new EmailDestination(["owner@gym.example"], "New enquiry")));

    /// <summary>
    /// Builds the field lookup that the validator reads. A key that is not listed matches the
    /// default tuple, so the lookup returns null, which is how a missing optional field such as tel
    /// is simulated.
    /// </summary>
    private static Func<string, string?> Form(params (string Key, string Value)[] values) =>
        name => values.FirstOrDefault(v => v.Key == name).Value;

    [Fact]
    public void Submission_is_validated_then_mapped_to_submitter_reply_to_and_payload()
    {
        var result = FormSubmissionValidator.Validate(Contact,
            Form(("fullName", "  Ada Lovelace "), ("mail", "ada@example.org"), ("newsletter", "ON")));

        Assert.True(result.IsValid);
        // Values are trimmed, the checkbox value "ON" becomes "true", and the missing tel field is
        // left out entirely rather than stored as empty.
        Assert.Equal([new("fullName", "Ada Lovelace"), new("mail", "ada@example.org"), new KeyValuePair<string, string>("newsletter", "true")],
            result.Values);
        // Phone is null because tel was not submitted.
        Assert.Equal(new FormSubmitterIdentity("Ada Lovelace", "ada@example.org", null), FormSubmissionMapper.ExtractSubmitter(Contact, result.Values));
        // With no ReplyToField set, the reply-to address falls back to the email field's value.
        Assert.Equal("ada@example.org", FormSubmissionMapper.ResolveReplyTo(Contact, result.Values));
        var payload = JsonDocument.Parse(FormSubmissionMapper.BuildPayloadJson(Contact, result.Values)).RootElement;
        // The payload is a JSON array whose entries carry the field's display label, not its key.
        Assert.Equal("Your name", payload[0].GetProperty("label").GetString());
    }

    [Fact]
    public void Submission_errors_name_the_field_and_the_rule()
    {
        var result = FormSubmissionValidator.Validate(Contact,
            Form(("fullName", "   "), ("mail", "not-an-address"), ("tel", "12ab"), ("newsletter", "maybe")));

        // Errors are listed in field order, one per field. A whitespace-only value counts as
        // missing for a required field.
        Assert.Equal(
            [
                new FormValidationError("fullName", FormValidationErrorCode.Required),
                new FormValidationError("mail", FormValidationErrorCode.NotAnEmailAddress),
                new FormValidationError("tel", FormValidationErrorCode.NotAPhoneNumber),
                new FormValidationError("newsletter", FormValidationErrorCode.NotABoolean),
            ],
            result.Errors);
        // A 201-character name is rejected as TooLong even when every other field is valid.
        Assert.Contains(FormSubmissionValidator.Validate(Contact, Form(("fullName", new string('x', 201)), ("mail", "a@b.c"))).Errors,
            e => e.Code == FormValidationErrorCode.TooLong);
    }

    [Fact]
    public void Reply_to_prefers_the_designated_field()
    {
        var settings = Contact with { Destinations = new FormDestination(new EmailDestination(["o@x.example"], "s", ReplyToField: "tel")) };
        // The designated field is used even when a mail field exists and its value is not an email
        // address.
        Assert.Equal("0301234567", FormSubmissionMapper.ResolveReplyTo(settings, [new("mail", "a@b.c"), new("tel", "0301234567")]));
    }

    [Fact]
    public void Form_settings_report_every_unusable_value()
    {
        Assert.Empty(FormSettingsValidator.Validate(Contact));
        // The settings have several problems at once: a second field whose name differs only by
        // case, an extra field named x_website, empty consent text, and a recipient that is not an
        // address.
        var bad = new FormSettings(
            [new FormField("name", "Name", FormFieldType.Text, true), new FormField("NAME", "Again", FormFieldType.Text, false),
             new FormField("x_website", "Trap", FormFieldType.Text, false)],
            "",
            new FormDestination(new EmailDestination(["not an address"], "s")));

        Assert.False(FormSettingsValidator.TryValidate(bad, out var errors));
        // The validator must return all errors in one pass instead of stopping at the first, and
        // three are expected here.
        Assert.Equal(3, errors.Count);
        // A destination with no email target is reported as exactly one error.
        Assert.Single(FormSettingsValidator.Validate(Contact with { Destinations = new FormDestination() }));
    }

    [Fact]
    public void Style_cascades_desktop_then_tablet_then_phone_and_overrides_clear_per_breakpoint()
    {
        var desktop = new StyleSet(PaddingTop: 40, FontSize: 18, TextColor: "ink");
        var overrides = new BreakpointOverrides(Tablet: new StyleSet(PaddingTop: 24), Phone: new StyleSet(FontSize: 14));

        // Desktop has no override, so the base instance itself is returned rather than a copy.
        Assert.Same(desktop, LayoutResolver.ResolveEffectiveStyle(desktop, overrides, Breakpoint.Desktop));
        Assert.Equal(new StyleSet(PaddingTop: 24, FontSize: 18, TextColor: "ink"), LayoutResolver.ResolveEffectiveStyle(desktop, overrides, Breakpoint.Tablet));
        // Phone inherits the tablet PaddingTop of 24 and then applies its own FontSize of 14,
        // while TextColor passes through from desktop.
        Assert.Equal(new StyleSet(PaddingTop: 24, FontSize: 14, TextColor: "ink"), LayoutResolver.ResolveEffectiveStyle(desktop, overrides, Breakpoint.Phone));

        Assert.True(LayoutResolver.IsOverridden(overrides, Breakpoint.Tablet, "PaddingTop"));
        Assert.False(LayoutResolver.IsOverridden(overrides, Breakpoint.Desktop, "PaddingTop"));
        // ClearOverride returns a new overrides value; the assertion two lines below checks that
        // the original keeps its tablet PaddingTop.
        var cleared = LayoutResolver.ClearOverride(overrides, Breakpoint.Tablet, "PaddingTop")!;
        Assert.False(LayoutResolver.IsOverridden(cleared, Breakpoint.Tablet, "PaddingTop"));
        Assert.Equal(24, overrides.Tablet!.PaddingTop); // the input is not mutated
        // Desktop has no override slot, so clearing one is an invalid operation, and an unknown
        // property name such as "Colour" is an argument error.
        Assert.Throws<InvalidOperationException>(() => LayoutResolver.ClearOverride(overrides, Breakpoint.Desktop, "PaddingTop"));
        Assert.Throws<ArgumentException>(() => LayoutResolver.IsOverridden(overrides, Breakpoint.Phone, "Colour"));
    }

    [Fact]
    public void Grid_block_css_has_a_rule_per_node_and_media_queries_for_overrides()
    {
        var row = Guid.Parse("11111111-1111-1111-1111-111111111111");
        var col = Guid.Parse("22222222-2222-2222-2222-222222222222");
        var layout = new BlockLayout(LayoutMode.Grid,
        [
            new RowLayout(row, [new ColumnLayout { Id = col, Span = 6, Style = new StyleSet(Visible: false) }],
                new StyleSet(Gap: 16, Background: new BackgroundToken(BackgroundKind.Color, "surface"), FontWeight: FontWeightToken.Bold),
                new BreakpointOverrides(Phone: new StyleSet(Gap: 8))),
        ]);

        // The row rule uses theme variables and pixel units, a hidden column becomes display:none,
        // and the phone Gap override is wrapped in a 640px max-width media query keyed by the same
        // row id.
        Assert.Equal(
            $"[data-x-row=\"{row}\"]{{background-color:var(--x-surface);font-weight:700;gap:16px;}}" +
            $"[data-x-col=\"{col}\"]{{display:none;}}" +
            $"@media (max-width: 640px){{[data-x-row=\"{row}\"]{{gap:8px;}}}}",
            StyleSheetBuilder.Build(layout));
        // Template mode emits no CSS, even though the rows are unchanged.
        Assert.Equal("", StyleSheetBuilder.Build(layout with { Mode = LayoutMode.Template }));
        // Span is checked when it is set, and 13 is out of range.
        Assert.Throws<ArgumentOutOfRangeException>(() => new ColumnLayout { Id = col, Span = 13 });
    }

    private static SiteTheme Theme(string primary = "#2563EB", string heading = "Inter") => new(
        new SiteThemePalette(primary, "#abc", "#10B981", "#FFFFFF", "#F8FAFC", "#0F172A", "#64748B", "#E2E8F0"),
        new SiteThemeFonts(heading, "Roboto"),
        new SiteThemeScale(16, 1.25, 8, 4, 1200));

    [Fact]
    public void Theme_css_carries_colours_fonts_and_scale_and_refuses_unsafe_values()
    {
        var css = ThemeCssEmitter.Emit(Theme());
        // Each colour is followed by its RGB triple. The three-digit #abc is expanded to AA, BB,
        // CC, giving 170, 187, 204.
        Assert.StartsWith(":root{--primary-color:#2563EB;--primary-color-rgb:37, 99, 235;--secondary-color:#abc;--secondary-color-rgb:170, 187, 204;", css);
        Assert.Contains("--x-font-heading:Inter;", css);
        Assert.Contains("--x-scale-ratio:1.25;", css);
        // A null theme yields an empty string instead of throwing.
        Assert.Equal("", ThemeCssEmitter.Emit(null));

        // A colour that tries to break out of the declaration, an unaccepted font name and a null
        // scale all throw InvalidThemeException instead of producing CSS.
        Assert.Throws<InvalidThemeException>(() => ThemeCssEmitter.Emit(Theme(primary: "red;}body{display:none")));
        Assert.Throws<InvalidThemeException>(() => ThemeCssEmitter.Emit(Theme(heading: "Comic Sans MS")));
        Assert.Throws<InvalidThemeException>(() => ThemeCssEmitter.Emit(Theme() with { Scale = null! }));
    }

    [Fact]
    public void Tenant_slug_comes_from_a_single_label_under_the_base_domain()
    {
        // Host matching ignores case and a port, and the result is lowercased.
        Assert.Equal("demo-gym", SiteSlugResolver.SlugFromHost("Demo-Gym.cyvidex.site:443", "cyvidex.site"));
        // Hosts with two labels under the base domain, the www label, foreign domains and IPv6
        // literals all give null.
        Assert.Null(SiteSlugResolver.SlugFromHost("a.b.cyvidex.site", "cyvidex.site"));
        Assert.Null(SiteSlugResolver.SlugFromHost("www.cyvidex.site", "cyvidex.site"));
        Assert.Null(SiteSlugResolver.SlugFromHost("demo.other.example", "cyvidex.site"));
        Assert.Null(SiteSlugResolver.SlugFromHost("[::1]:5000", "cyvidex.site"));
        // The api subdomain and the bare base domain are platform hosts, not tenant sites.
        Assert.True(SiteSlugResolver.IsReservedPlatformHost("api.cyvidex.site", "cyvidex.site"));
        Assert.True(SiteSlugResolver.IsReservedPlatformHost("cyvidex.site", "cyvidex.site"));
        Assert.False(SiteSlugResolver.IsReservedPlatformHost("demo.cyvidex.site", "cyvidex.site"));
    }

    [Fact]
    public void Robots_txt_and_sitemap_list_the_site()
    {
        // The text uses LF line endings and ends with a newline after the Sitemap line.
        Assert.Equal("User-agent: *\nAllow: /\n\nSitemap: https://demo.cyvidex.site/sitemap.xml\n",
            RobotsTxtBuilder.Build("https://demo.cyvidex.site/sitemap.xml"));
        var xml = System.Xml.Linq.XDocument.Parse(SiteMapXmlBuilder.Build(["https://demo.cyvidex.site/", "https://demo.cyvidex.site/About"]));
        System.Xml.Linq.XNamespace ns = "http://www.sitemaps.org/schemas/sitemap/0.9";
        // The URLs must come back in input order as loc elements inside url elements of the
        // sitemap namespace.
        Assert.Equal(["https://demo.cyvidex.site/", "https://demo.cyvidex.site/About"], xml.Root!.Elements(ns + "url").Select(u => u.Element(ns + "loc")!.Value));
    }

    [Fact]
    public void Every_kind_has_a_starter_site_with_home_contact_and_legal_pages()
    {
        foreach (var kind in new[] { OrganizationKind.Gym, OrganizationKind.Practice, OrganizationKind.Club, OrganizationKind.PersonalTrainer,
                     OrganizationKind.Spa, OrganizationKind.HairSalon, OrganizationKind.BeautySalon })
        {
            var site = SiteBlueprints.Get(kind);
            Assert.Equal(kind, site.Kind);
            var keys = site.Pages.Select(p => p.PageKey).ToList();
            // Page keys within one blueprint must not repeat, and the home route "/" must come
            // first.
            Assert.Equal(keys.Distinct(), keys);
            Assert.Equal("/", site.Pages[0].Route);
            Assert.Contains(SitePageKeys.Contact, keys);
            // The imprint page holds exactly one block, of type LegalText.
            Assert.Contains(site.Pages, p => p.PageKey == SitePageKeys.LegalImprint && p.Blocks.SequenceEqual([SiteBlockType.LegalText]));
        }
        Assert.Contains(SiteBlueprints.Get(OrganizationKind.Gym).Pages, p => p.PageKey == SitePageKeys.DayPassStart);
        // Setting the page key to "shop" is rejected when the page object is built.
        Assert.Throws<ArgumentException>(() => new SiteBlueprintPage { PageKey = "shop", Route = "/Shop" });
        // Staffing has no blueprint, so Get throws instead of returning a default.
        Assert.Throws<KeyNotFoundException>(() => SiteBlueprints.Get(OrganizationKind.Staffing));
    }

    [Fact]
    public void Builder_widget_catalog_describes_each_widgets_props()
    {
        Assert.True(WidgetCatalog.TryGet("Heading", out var heading));
        // The schema of each widget gives a default and a required flag for each of its props:
        // Heading defaults Level to H2 and requires Content.
        Assert.Equal("H2", heading!.PropSchema.Single(p => p.Name == "Level").DefaultValue);
        Assert.True(heading.PropSchema.Single(p => p.Name == "Content").Required);
        Assert.False(WidgetCatalog.TryGet("Marquee", out _));
        // Keys in the catalog are unique, so the distinct count equals the total count.
        Assert.Equal(WidgetCatalog.All.Count, WidgetCatalog.All.Select(w => w.Key).Distinct().Count());
    }
}
