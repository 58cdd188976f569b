using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.Shared.Bmp;

/// <summary>
/// Parses the XML payload encoded inside a Bundeseinheitlicher Medikationsplan
/// (BMP) QR / Data Matrix per the UKF schema. Pure domain logic; no I/O.
/// </summary>
/// <remarks>
/// <para>UKF tag codes: <c>&lt;MP&gt; &lt;P&gt; &lt;A&gt; &lt;O&gt; &lt;S&gt; &lt;M&gt; &lt;W&gt;</c>.</para>
/// <para>The parser is permissive — unknown tags are ignored, unknown attributes are skipped.</para>
/// </remarks>
public static class BmpUkfParser
{
    // UKF element + attribute codes, kept central so a schema change only edits one place.
    private const string AttrVersion = "v";
    private const string AttrLanguage = "l";

    private const string TagPatient = "P";
    private const string TagAuthor = "A";
    private const string AttrAuthorName = "n";
    private const string AttrAuthorTimestamp = "t";
    private const string TagObservations = "O";

    private const string TagSection = "S";
    private const string AttrSectionTitle = "t";

    private const string TagMedication = "M";
    private const string AttrPzn = "p";
    private const string AttrFormCode = "f";
    // Dose quadrants (morning, noon, evening, night) — each is a free-text fragment, e.g. "1", "~", "2,5", "".
    private const string AttrDoseMorning = "m";
    private const string AttrDoseNoon = "d";
    private const string AttrDoseEvening = "a";
    private const string AttrDoseNight = "n";
    private const string AttrDoseFreeText = "t";
    private const string AttrUnit = "e";
    private const string AttrHinweis = "i";
    private const string AttrGrund = "r";

    private const string TagWirkstoff = "W";
    private const string AttrWirkstoffName = "w";
    private const string AttrWirkstoffStrength = "s";

    /// <summary>
    /// Never throws on bad input. Blank, malformed or non-MP payloads return Success false with
    /// warnings, and the checksum is still computed over the raw text.
    /// </summary>
    public static ParsedBmp Parse(string payload)
    {
        var warnings = new List<string>();
        // A null payload lands here too; ComputeChecksum hashes null as empty text.
        if (string.IsNullOrWhiteSpace(payload))
        {
            warnings.Add("Empty barcode payload.");
            return new ParsedBmp(false, null, Array.Empty<BmpScanEntryDto>(), warnings, ComputeChecksum(payload));
        }

        XDocument doc;
        try
        {
            // Malformed XML makes XDocument.Parse throw, and its message becomes a warning instead
            // of an exception.
            doc = XDocument.Parse(payload);
        }
        catch (Exception ex)
        {
            warnings.Add("Not valid XML: " + ex.Message);
            return new ParsedBmp(false, null, Array.Empty<BmpScanEntryDto>(), warnings, ComputeChecksum(payload));
        }

        var root = doc.Root;
        // LocalName is compared, so an MP root is accepted under any namespace.
        if (root is null || root.Name.LocalName != "MP")
        {
            warnings.Add("Root element must be <MP>; got <" + (root?.Name.LocalName ?? "(null)") + ">.");
            return new ParsedBmp(false, null, Array.Empty<BmpScanEntryDto>(), warnings, ComputeChecksum(payload));
        }

        var version = root.Attribute(AttrVersion)?.Value;
        var language = root.Attribute(AttrLanguage)?.Value;
        // A non-German language only adds a warning; parsing continues.
        if (!string.IsNullOrEmpty(language) && !language.StartsWith("de", StringComparison.OrdinalIgnoreCase))
        {
            warnings.Add("BMP language '" + language + "' is unusual — KBV BMP is German-only.");
        }

        var patient = root.Element(TagPatient);
        if (patient is null)
        {
            warnings.Add("No <P> patient element found — uncommon for a BMP, continuing.");
        }

        var author = root.Element(TagAuthor);
        var authorName = author?.Attribute(AttrAuthorName)?.Value;
        DateTimeOffset? timestamp = default;
        var tsAttr = author?.Attribute(AttrAuthorTimestamp)?.Value;
        // A timestamp without an offset is read as UTC, and the result is converted to UTC. If it
        // can't be parsed, the timestamp stays null and no warning is added.
        if (!string.IsNullOrWhiteSpace(tsAttr) && DateTimeOffset.TryParse(tsAttr, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AssumeUniversal | System.Globalization.DateTimeStyles.AdjustToUniversal, out var parsed))
        {
            timestamp = parsed;
        }

        var sections = root.Elements(TagSection).ToList();
        var entries = new List<BmpScanEntryDto>();

        // Root-level M elements are read only when there is no S element. Once any S exists, M
        // elements directly under the root are skipped.
        if (sections.Count == 0)
        {
            // No <S> wrappers at all, just direct <M> children under the root.
            foreach (var m in root.Elements(TagMedication))
            {
                entries.Add(ParseEntry(m, BmpSection.Unspecified, null, warnings));
            }
        }
        else
        {
            foreach (var s in sections)
            {
                // The trimmed title is also passed on as the custom category, so ParseEntry
                // prefixes it to each entry's Hinweis.
                var title = s.Attribute(AttrSectionTitle)?.Value?.Trim();
                var section = ClassifySection(title);
                foreach (var m in s.Elements(TagMedication))
                {
                    entries.Add(ParseEntry(m, section, title, warnings));
                }
            }
        }

        var header = new BmpScanHeaderDto(version, authorName, null, timestamp, ComputeChecksum(payload));
        return new ParsedBmp(true, header, entries, warnings, header.Checksum);
    }

    /// <summary>
    /// Maps the optional <c>&lt;S t="..."/&gt;</c> title to a <see cref="BmpSection"/>. Free-text + permissive: case-insensitive match.
    /// </summary>
    private static BmpSection ClassifySection(string? title)
    {
        if (string.IsNullOrWhiteSpace(title))
        {
            return BmpSection.Unspecified;
        }

        var t = title.Trim();
        // Contains("Bedarf") already covers the first two checks. Bedarf is tested first, so a
        // title that matches both Bedarf and Temporär classifies as Bedarf.
        if (t.Equals("Bedarf", StringComparison.OrdinalIgnoreCase) ||
            t.Equals("Bedarfsmedikation", StringComparison.OrdinalIgnoreCase) ||
            t.Contains("Bedarf", StringComparison.OrdinalIgnoreCase) ||
            t.Equals("PRN", StringComparison.OrdinalIgnoreCase))
        {
            return BmpSection.Bedarf;
        }

        // Only exact titles match here, so something like "Temporäre Medikation" stays
        // Unspecified.
        if (t.Equals("Temporär", StringComparison.OrdinalIgnoreCase) ||
            t.Equals("Temporaer", StringComparison.OrdinalIgnoreCase) ||
            t.Equals("Temporärmedikation", StringComparison.OrdinalIgnoreCase) ||
            t.Equals("Temporaermedikation", StringComparison.OrdinalIgnoreCase))
        {
            return BmpSection.Temporaer;
        }

        return BmpSection.Unspecified;
    }

    private static BmpScanEntryDto ParseEntry(XElement m, BmpSection section, string? customCategory, List<string> warnings)
    {
        var pzn = m.Attribute(AttrPzn)?.Value?.Trim();
        var w = m.Element(TagWirkstoff);
        var ingredient = w?.Attribute(AttrWirkstoffName)?.Value?.Trim();
        var strength = w?.Attribute(AttrWirkstoffStrength)?.Value?.Trim();

        // Product name fallback: prefer the drug name; PZN surfaces only as a last-resort label.
        var product = !string.IsNullOrEmpty(ingredient) ? ingredient : (!string.IsNullOrEmpty(pzn) ? "PZN " + pzn : "(unknown)");
        if (string.IsNullOrEmpty(pzn) && string.IsNullOrEmpty(ingredient))
        {
            warnings.Add("Medication entry missing both <p> PZN and <W w> ingredient — using placeholder name.");
        }

        var formCode = m.Attribute(AttrFormCode)?.Value?.Trim();
        var formFreeText = MapFormLabel(formCode);

        var hinweis = m.Attribute(AttrHinweis)?.Value?.Trim();
        var grund = m.Attribute(AttrGrund)?.Value?.Trim();
        // A title "Selbstmedikation" with Hinweis "abends" gives "[Selbstmedikation] abends". An
        // empty Hinweis gives just "[Selbstmedikation]".
        if (!string.IsNullOrEmpty(customCategory))
        {
            hinweis = string.IsNullOrEmpty(hinweis) ? "[" + customCategory + "]" : "[" + customCategory + "] " + hinweis;
        }

        return new BmpScanEntryDto(
            Section: section,
            Kind: MedicationEntryKind.Unknown,
            TradeName: product,
            ActiveIngredient: ingredient,
            StrengthText: strength,
            FormCode: formCode,
            FormLabel: formFreeText,
            DosageMorning: m.Attribute(AttrDoseMorning)?.Value?.Trim(),
            DosageNoon: m.Attribute(AttrDoseNoon)?.Value?.Trim(),
            DosageEvening: m.Attribute(AttrDoseEvening)?.Value?.Trim(),
            DosageNight: m.Attribute(AttrDoseNight)?.Value?.Trim(),
            DosageFreeText: m.Attribute(AttrDoseFreeText)?.Value?.Trim(),
            UnitCode: m.Attribute(AttrUnit)?.Value?.Trim(),
            Hinweis: hinweis,
            Grund: grund,
            Pzn: NormalizePzn(pzn));
    }

    /// <summary>
    /// Maps form codes (TAB / HKM / FTA / RET / KAP / SAL / TRO / ILO / PFL / BRT / SIR / PEN / LSG) to a German label. Unknown codes map to null.
    /// </summary>
    private static string? MapFormLabel(string? code)
    {
        if (string.IsNullOrEmpty(code))
        {
            return null;
        }

        // Codes are upper-cased first, so "tab" and "Tab" both map to Tablette.
        return code.ToUpperInvariant() switch
        {
            "TAB" or "TABL" => "Tablette",
            "FTA" => "Filmtablette",
            "RET" or "RETTABL" => "Retardtablette",
            "BRT" or "BRTABL" => "Brausetablette",
            "KAP" or "HKM" or "KAPS" => "Kapsel",
            "TRO" => "Tropfen",
            "SAL" => "Salbe",
            "ILO" or "INJ" => "Injektionslösung",
            "PEN" => "Injektionspen",
            "PFL" => "Pflaster",
            "SIR" or "LSG" or "LÖSUNG" => "Lösung",
            _ => null,
        };
    }

    /// <summary>
    /// Drops any leading/trailing whitespace; blank input yields null.
    /// We don't validate the check digit; we just trim.
    /// </summary>
    private static string? NormalizePzn(string? raw)
    {
        // The caller has already trimmed the PZN. This step turns a blank PZN into null.
        if (string.IsNullOrWhiteSpace(raw))
        {
            return null;
        }

        var trimmed = raw.Trim();
        return trimmed;
    }

    private static string ComputeChecksum(string? payload)
    {
        // Hashes the UTF-8 bytes of the payload and returns 64 upper-case hex characters.
        var bytes = Encoding.UTF8.GetBytes(payload ?? string.Empty);
        var hash = SHA256.HashData(bytes);
        return Convert.ToHexString(hash);
    }

    /// <summary>
    /// Result of a parse attempt.
    /// </summary>
    /// <param name="Success">True iff the payload was well-formed XML with a root <c>&lt;MP&gt;</c> element. Entries may be empty even on success.</param>
    /// <param name="Header">Populated when <paramref name="Success"/> is true; null otherwise.</param>
    /// <param name="Entries">Parsed medications in source order.</param>
    /// <param name="Warnings">Soft issues the caller can surface ("missing patient block", etc.).</param>
    /// <param name="Checksum">SHA-256 over the raw payload. Echoed on the header too.</param>
    public sealed record ParsedBmp(
        bool Success,
        BmpScanHeaderDto? Header,
        IReadOnlyList<BmpScanEntryDto> Entries,
        IReadOnlyList<string> Warnings,
        string Checksum);
}
