namespace Cyvidex.CustomerWebsite.Components;

/// <summary>One member in the TeamList component.</summary>
public class TeamListMemberViewModel
{
    public string Name { get; set; } = string.Empty;
    public string Position { get; set; } = string.Empty;
    public string Image { get; set; } = string.Empty;
}
