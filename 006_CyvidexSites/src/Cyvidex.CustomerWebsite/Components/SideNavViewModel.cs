/*
 * Holds the image folder, the opening-hours heading and entries, and the short description text
 * for a view to render.
 */
namespace Cyvidex.CustomerWebsite.Components;
public class SideNavViewModel
{
    public string Folder { get; set; } = string.Empty;
    public string OpeningHoursTitle { get; set; } = string.Empty;
    public List<OpeningHourDisplay> OpeningHours { get; set; } = new List<OpeningHourDisplay>();
    public string ShortDescription { get; set; } = string.Empty;
}
