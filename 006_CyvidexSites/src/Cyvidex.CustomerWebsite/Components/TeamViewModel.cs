using System.Collections.Generic;
using Cyvidex.SiteForge.Shared.Content.Company;

namespace Cyvidex.CustomerWebsite.Components;

/// <summary>
/// Represents the view model for a team component of the website.
/// </summary>
public class TeamViewModel
{
    /// <summary>
    /// Title and TitleSpan are rendered together, as in the other title-bearing view models.
    /// </summary>
    public string Title { get; set; } = string.Empty;
    public string Description { get; set; } = string.Empty;
    public List<TeamMemberViewModel> Members { get; set; } = new List<TeamMemberViewModel>();

    /// <summary>
    /// Gets or sets the title span (It'll be concatinated with the Title in the view).
    /// </summary>
    public string TitleSpan { get; set; } = string.Empty;
    
    /// <summary>
    /// GetAppointment holds text, not an action. It defaults to an empty string like every other
    /// string here.
    /// </summary>
    public string GetAppointment { get; set; } = string.Empty;
}
