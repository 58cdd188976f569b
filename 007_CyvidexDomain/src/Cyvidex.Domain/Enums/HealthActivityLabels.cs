namespace Cyvidex.Domain.Enums;

/// <summary>Display labels for a sleep segment's stage code.</summary>
public static class HealthActivityLabels
{
    /// <summary>
    /// Code 0 and anything outside 0–6 both read "Unknown", e.g. 9 gives "Unknown".
    /// </summary>
    public static string SleepStageLabel(int stageCode) => stageCode switch
    {
        0 => "Unknown",
        1 => "Awake",
        2 => "Sleeping",
        3 => "Out of bed",
        4 => "Light sleep",
        5 => "Deep sleep",
        6 => "REM sleep",
        _ => "Unknown",
    };
}
