/*
 * Holds the display data of one team member for the team component, including an Expert flag
 * defaulting to false.
 */
namespace Cyvidex.CustomerWebsite.Components;

/// <summary>One member in the team component.</summary>
public class TeamMemberViewModel
{
    public string Name { get; set; } = string.Empty;
    public string Position { get; set; } = string.Empty;
    public string ShortDescription { get; set; } = string.Empty;
    public string Image { get; set; } = string.Empty;
    public bool Expert { get; set; }
}
