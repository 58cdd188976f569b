/*
 * Holds a team member's content: string Id, Name and a separate LastName, position, short
 * description, image and an Expert flag.
 */
namespace Cyvidex.SiteForge.Shared.Content.Team;

public class TeamMember
{
    public string Id { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public string LastName { get; set; } = string.Empty;
    public string Position { get; set; } = string.Empty;
    public string ShortDescription { get; set; } = string.Empty;
    public string Image { get; set; } = string.Empty;
    public bool Expert { get; set; }
}
