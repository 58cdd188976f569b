namespace Cyvidex.Shared.Dtos;

/// <summary>Wire representation of SitePalette — the eight semantic roles that seed every bespoke template.</summary>
public sealed record SitePaletteDto(
    string Primary,
    string Secondary,
    string Accent,
    string Background,
    string Surface,
    string Text,
    string TextMuted,
    string Border);
