/*
 * Turns a cycle entry's type and integer category code into a display label, using a fixed table
 * for each of the three known types and a plain fallback for any other type value.
 */
namespace Cyvidex.Domain.Enums;

/// <summary>Display labels for a cycle entry's category code, per <see cref="CycleEntryType" />.</summary>
public static class CycleEntryCategory
{
    /// <summary>
    /// An unlisted code gives "Unknown", so (MenstruationFlow, 0) yields "Unknown" while
    /// (OvulationTest, 2) yields "Positive". An undefined type shows "—" for code 0 and otherwise
    /// the code's digits, e.g. "7".
    /// </summary>
    public static string LabelFor(CycleEntryType type, int code) => type switch
    {
        CycleEntryType.MenstruationFlow => code switch
        {
            1 => "Light",
            2 => "Medium",
            3 => "Heavy",
            4 => "Spotting",
            _ => "Unknown",
        },
        CycleEntryType.OvulationTest => code switch
        {
            1 => "Negative",
            2 => "Positive",
            3 => "High",
            _ => "Unknown",
        },
        CycleEntryType.CervicalMucus => code switch
        {
            1 => "Dry",
            2 => "Sticky",
            3 => "Creamy",
            4 => "Egg white",
            _ => "Unknown",
        },
        _ => code == 0 ? "—" : code.ToString(),
    };
}
