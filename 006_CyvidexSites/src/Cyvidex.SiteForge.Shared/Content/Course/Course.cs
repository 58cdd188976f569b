namespace Cyvidex.SiteForge.Shared.Content.Course;

/// <summary>
/// A class or course the company runs, with the times it takes place.
/// </summary>
public class Course
{
    public string Id { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public string Description { get; set; } = string.Empty;
    public string Image { get; set; } = string.Empty;
    public List<CourseTime> Times { get; set; } = new List<CourseTime>();
}
