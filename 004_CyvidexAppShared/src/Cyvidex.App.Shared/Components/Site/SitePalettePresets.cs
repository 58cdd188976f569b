/*
 * Defines a fixed catalog of ready-made color and font themes for the site editor, plus lookups
 * over it. Each preset pairs a stable key with a resource key for its display name, an eight-color
 * SitePaletteDto, and heading and body font names. DefaultKeyFor picks a key for an organization
 * kind. Get resolves a key to its preset and falls back to the first entry for unknown keys, so
 * callers always receive a preset.
 */
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Components.Site;

/// <summary>
/// Curated ready-made palettes for the site editor; display names are resolved
/// through their resource keys.
/// </summary>
internal sealed record SitePalettePreset(
    string Key,
    string NameResourceKey,
    SitePaletteDto Palette,
    string HeadingFont,
    string BodyFont);

/// <summary>
/// Default selection and fallback both point to modern-blue. Any key returned by a new branch in
/// DefaultKeyFor must exist in All, otherwise Get quietly substitutes the first preset.
/// </summary>
internal static class SitePalettePresets
{
    /// <summary>Default preset key for a new site of the given kind, when no snapshot exists yet.</summary>
    public static string DefaultKeyFor(OrganizationKind kind) => kind switch
    {
        OrganizationKind.Club => "modern-blue",
        _ => "modern-blue",
    };

    /// <summary>
    /// Keys are compared with exact, case-sensitive string equality. An unknown, null or
    /// differently cased key such as Modern-Blue therefore yields modern-blue, the first entry.
    /// </summary>
    public static SitePalettePreset Get(string key) =>
        All.FirstOrDefault(p => p.Key == key) ?? All[0];

    /// <summary>
    /// Order matters, because Get's fallback uses index 0. Keys should stay unique, since
    /// FirstOrDefault returns only the first match. The first entry's key is what DefaultKeyFor
    /// returns for every kind, so the default and the fallback agree.
    /// </summary>
    public static IReadOnlyList<SitePalettePreset> All { get; } =
    [
        new SitePalettePreset(
            "modern-blue",
            "PresetModernBlue",
            new SitePaletteDto(
                Primary: "#2563EB",
                Secondary: "#1E40AF",
                Accent: "#F59E0B",
                Background: "#FFFFFF",
                Surface: "#F8FAFC",
                Text: "#0F172A",
                TextMuted: "#64748B",
                Border: "#E2E8F0"),
            HeadingFont: "Poppins",
            BodyFont: "Roboto"),

        new SitePalettePreset(
            "fresh-green",
            "PresetFreshGreen",
            new SitePaletteDto(
                Primary: "#059669",
                Secondary: "#047857",
                Accent: "#F97316",
                Background: "#FFFFFF",
                Surface: "#F0FDF4",
                Text: "#14532D",
                TextMuted: "#4B5563",
                Border: "#D1FAE5"),
            HeadingFont: "Montserrat",
            BodyFont: "Open Sans"),

        new SitePalettePreset(
            "warm-earth",
            "PresetWarmEarth",
            new SitePaletteDto(
                Primary: "#B45309",
                Secondary: "#92400E",
                Accent: "#16A34A",
                Background: "#FFFBF5",
                Surface: "#FDF6EC",
                Text: "#292524",
                TextMuted: "#78716C",
                Border: "#EAD9BE"),
            HeadingFont: "Nunito",
            BodyFont: "Inter"),

        new SitePalettePreset(
            "soft-rose",
            "PresetSoftRose",
            new SitePaletteDto(
                Primary: "#DB2777",
                Secondary: "#9D174D",
                Accent: "#F59E0B",
                Background: "#FFF7FB",
                Surface: "#FDF2F8",
                Text: "#3F0D25",
                TextMuted: "#78716C",
                Border: "#FBCFE8"),
            HeadingFont: "Playfair Display",
            BodyFont: "Source Sans 3"),

        new SitePalettePreset(
            "bold-violet",
            "PresetBoldViolet",
            new SitePaletteDto(
                Primary: "#7C3AED",
                Secondary: "#5B21B6",
                Accent: "#F59E0B",
                Background: "#FFFFFF",
                Surface: "#F5F3FF",
                Text: "#1E1B4B",
                TextMuted: "#6B7280",
                Border: "#E9E5FF"),
            HeadingFont: "Merriweather",
            BodyFont: "Lato"),

        new SitePalettePreset(
            "classic-mono",
            "PresetClassicMono",
            new SitePaletteDto(
                Primary: "#111827",
                Secondary: "#374151",
                Accent: "#DC2626",
                Background: "#FFFFFF",
                Surface: "#F3F4F6",
                Text: "#111827",
                TextMuted: "#6B7280",
                Border: "#D1D5DB"),
            HeadingFont: "Poppins",
            BodyFont: "Roboto"),
    ];
}
