/*
 * Holds a fixed, in-code registry of the widget types a page editor can place, each with a lookup
 * key, a localisation resource key, an icon hint, an ordered property schema and a flag for
 * whether it can hold child widgets. BuildCatalog produces the list once, when the class is first
 * used, and All exposes it. TryGet looks up one entry by exact, case-sensitive key by scanning
 * that list. In the list as built here, every one of the nineteen entries has AcceptsChildren set
 * to false.
 */
namespace Cyvidex.Sites.Widgets;

/// <summary>
/// Describes one widget type: Key is the string TryGet matches on, DisplayNameResourceKey names a
/// localised label rather than holding display text itself, and PropSchema lists the widget's
/// properties in the order they are declared in BuildCatalog.
/// </summary>
public record WidgetDefinition(
    string Key,
    string DisplayNameResourceKey,
    string IconHint,
    IReadOnlyList<WidgetPropDefinition> PropSchema,
    bool AcceptsChildren);

public static class WidgetCatalog
{
    /// <summary>
    /// A static property initializer fills this, so BuildCatalog runs a single time during type
    /// initialisation and every caller shares the same list instance, with entries in the order
    /// BuildCatalog writes them.
    /// </summary>
    public static IReadOnlyList<WidgetDefinition> All { get; } = BuildCatalog();

    /// <summary>
    /// Sets definition and returns true when an entry's Key equals the given key, otherwise leaves
    /// definition null and returns false. For example "Heading" finds the heading entry, but
    /// "heading" does not, because the comparison is ordinal. A null key matches nothing here,
    /// since every Key in the catalog is a non-null literal, so it returns false rather than
    /// throwing.
    /// </summary>
    public static bool TryGet(string key, out WidgetDefinition? definition)
    {
        // FirstOrDefault walks All from the start and stops at the first match, so lookup time
        // grows with the list length. If two entries ever shared a Key, only the earlier one could
        // be returned; the keys built below are all distinct.
        definition = All.FirstOrDefault(w => string.Equals(w.Key, key, StringComparison.Ordinal));
        // Because WidgetDefinition is a record class, FirstOrDefault yields null when nothing
        // matches, so a null check is enough to tell found from not found.
        return definition is not null;
    }

    /// <summary>
    /// The collection expression builds the list in one pass. Within each schema the required
    /// properties carry a null default, except Spacer's Height, which is required yet defaults to
    /// 24. Optional properties default either to null or to a literal such as "H2" for Heading's
    /// Level, "Primary" for Button's Style or 24 for Icon's Size. The CMS-bound blocks each take a
    /// single optional List property of ids. The two form widgets keep their whole configuration in
    /// one required Text property named FormSettings. Adding a widget means appending an entry with
    /// a new, unique Key, since TryGet returns only the first entry that matches.
    /// </summary>
    private static IReadOnlyList<WidgetDefinition> BuildCatalog() =>
    [
        // ------------------------------------------------------------------
        // Text & Media primitives
        // ------------------------------------------------------------------
        new(
            Key: "Text",
            DisplayNameResourceKey: "widget.text.name",
            IconHint: "text_fields",
            PropSchema:
            [
                new WidgetPropDefinition("Content", WidgetPropType.RichText, Required: true, DefaultValue: null),
            ],
            AcceptsChildren: false),

        new(
            Key: "Heading",
            DisplayNameResourceKey: "widget.heading.name",
            IconHint: "title",
            PropSchema:
            [
                new WidgetPropDefinition("Content", WidgetPropType.Text, Required: true, DefaultValue: null),
                new WidgetPropDefinition("Level", WidgetPropType.Enum, Required: false, DefaultValue: "H2"),
            ],
            AcceptsChildren: false),

        new(
            Key: "Image",
            DisplayNameResourceKey: "widget.image.name",
            IconHint: "image",
            PropSchema:
            [
                new WidgetPropDefinition("MediaId", WidgetPropType.MediaId, Required: true, DefaultValue: null),
                new WidgetPropDefinition("Alt", WidgetPropType.Text, Required: false, DefaultValue: null),
            ],
            AcceptsChildren: false),

        new(
            Key: "Button",
            DisplayNameResourceKey: "widget.button.name",
            IconHint: "smart_button",
            PropSchema:
            [
                new WidgetPropDefinition("Label", WidgetPropType.Text, Required: true, DefaultValue: null),
                new WidgetPropDefinition("Url", WidgetPropType.Url, Required: true, DefaultValue: null),
                new WidgetPropDefinition("Style", WidgetPropType.Enum, Required: false, DefaultValue: "Primary"),
            ],
            AcceptsChildren: false),

        new(
            Key: "Spacer",
            DisplayNameResourceKey: "widget.spacer.name",
            IconHint: "height",
            PropSchema:
            [
                new WidgetPropDefinition("Height", WidgetPropType.Number, Required: true, DefaultValue: 24),
            ],
            AcceptsChildren: false),

        new(
            Key: "Divider",
            DisplayNameResourceKey: "widget.divider.name",
            IconHint: "horizontal_rule",
            PropSchema:
            [
                new WidgetPropDefinition("Style", WidgetPropType.Enum, Required: false, DefaultValue: "Solid"),
            ],
            AcceptsChildren: false),

        new(
            Key: "Icon",
            DisplayNameResourceKey: "widget.icon.name",
            IconHint: "star",
            PropSchema:
            [
                new WidgetPropDefinition("IconHint", WidgetPropType.Text, Required: true, DefaultValue: null),
                new WidgetPropDefinition("Size", WidgetPropType.Number, Required: false, DefaultValue: 24),
            ],
            AcceptsChildren: false),

        new(
            Key: "Slideshow",
            DisplayNameResourceKey: "widget.slideshow.name",
            IconHint: "slideshow",
            PropSchema:
            [
                new WidgetPropDefinition("MediaIds", WidgetPropType.MediaIdList, Required: true, DefaultValue: null),
            ],
            AcceptsChildren: false),

        new(
            Key: "Video",
            DisplayNameResourceKey: "widget.video.name",
            IconHint: "movie",
            PropSchema:
            [
                new WidgetPropDefinition("Url", WidgetPropType.Url, Required: true, DefaultValue: null),
                new WidgetPropDefinition("Title", WidgetPropType.Text, Required: false, DefaultValue: null),
            ],
            AcceptsChildren: false),

        new(
            Key: "Map",
            DisplayNameResourceKey: "widget.map.name",
            IconHint: "map",
            PropSchema:
            [
                new WidgetPropDefinition("MapUrl", WidgetPropType.Url, Required: true, DefaultValue: null),
            ],
            AcceptsChildren: false),

        new(
            Key: "Gallery",
            DisplayNameResourceKey: "widget.gallery.name",
            IconHint: "grid_view",
            PropSchema:
            [
                new WidgetPropDefinition("MediaIds", WidgetPropType.MediaIdList, Required: true, DefaultValue: null),
            ],
            AcceptsChildren: false),

        // ------------------------------------------------------------------
        // Presentational blocks
        // ------------------------------------------------------------------
        new(
            Key: "OpeningHours",
            DisplayNameResourceKey: "widget.openinghours.name",
            IconHint: "schedule",
            PropSchema:
            [
                new WidgetPropDefinition("Entries", WidgetPropType.List, Required: true, DefaultValue: null),
            ],
            AcceptsChildren: false),

        new(
            Key: "SocialLinks",
            DisplayNameResourceKey: "widget.sociallinks.name",
            IconHint: "share",
            PropSchema:
            [
                new WidgetPropDefinition("Links", WidgetPropType.List, Required: true, DefaultValue: null),
            ],
            AcceptsChildren: false),

        // ------------------------------------------------------------------
        // CMS-bound dynamic blocks. All reference CMS entities by id list.
        // ------------------------------------------------------------------
        new(
            Key: "TeamGrid",
            DisplayNameResourceKey: "widget.teamgrid.name",
            IconHint: "groups",
            PropSchema:
            [
                new WidgetPropDefinition("MemberIds", WidgetPropType.List, Required: false, DefaultValue: null),
            ],
            AcceptsChildren: false),

        new(
            Key: "CourseSchedule",
            DisplayNameResourceKey: "widget.courseschedule.name",
            IconHint: "calendar_month",
            PropSchema:
            [
                new WidgetPropDefinition("CourseIds", WidgetPropType.List, Required: false, DefaultValue: null),
            ],
            AcceptsChildren: false),

        new(
            Key: "Testimonials",
            DisplayNameResourceKey: "widget.testimonials.name",
            IconHint: "format_quote",
            PropSchema:
            [
                new WidgetPropDefinition("TestimonialIds", WidgetPropType.List, Required: false, DefaultValue: null),
            ],
            AcceptsChildren: false),

        new(
            Key: "PricingTable",
            DisplayNameResourceKey: "widget.pricingtable.name",
            IconHint: "sell",
            PropSchema:
            [
                new WidgetPropDefinition("PlanIds", WidgetPropType.List, Required: false, DefaultValue: null),
            ],
            AcceptsChildren: false),

        // ------------------------------------------------------------------
        // Form widgets — the editor stores a settings blob.
        // ------------------------------------------------------------------
        new(
            Key: "ContactForm",
            DisplayNameResourceKey: "widget.contactform.name",
            IconHint: "mail",
            PropSchema:
            [
                new WidgetPropDefinition("FormSettings", WidgetPropType.Text, Required: true, DefaultValue: null),
            ],
            AcceptsChildren: false),

        new(
            Key: "RegistrationForm",
            DisplayNameResourceKey: "widget.registrationform.name",
            IconHint: "how_to_reg",
            PropSchema:
            [
                new WidgetPropDefinition("FormSettings", WidgetPropType.Text, Required: true, DefaultValue: null),
            ],
            AcceptsChildren: false),
    ];
}
