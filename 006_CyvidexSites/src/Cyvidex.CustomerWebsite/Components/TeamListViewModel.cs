using System.Collections.Generic;
using System.Xml.Schema;
using Cyvidex.SiteForge.Shared.Content.Company;

namespace Cyvidex.CustomerWebsite.Components;

/// <summary>
/// Represents the view model for a TeamList component of the website.
/// </summary>
public class TeamListViewModel
{
    /// <summary>
    /// The view renders this together with TitleSpan below.
    /// </summary>
    public string Title { get; set; } = string.Empty;
    /// <summary>
    /// Starts as an empty list, so a view can enumerate it without a null check.
    /// </summary>
    public List<TeamListMemberViewModel> Members { get; set; } = new List<TeamListMemberViewModel>();

    /// <summary>
    /// Gets or sets the title span (It'll be concatinated with the Title in the view).
    /// </summary>
    public string TitleSpan { get; set; } = string.Empty;
}
