namespace Cyvidex.CustomerWebsite.Components;

/// <summary>One line of the opening-hours list: the day and its hours, ready to show.</summary>
public class OpeningHourDisplay
{
    public string Day { get; set; } = string.Empty;
    public string Hours { get; set; } = string.Empty;
}
