/*
 * A course slot held as date-times and as weekday plus times of day.
 */
namespace Cyvidex.SiteForge.Shared.Content.Course;

public class CourseTime
{
    public DateTime Start { get; set; }
    public DateTime End { get; set; }
    public DayOfWeek Day { get; set; }
    public TimeOnly StartTime { get; set; }
    public TimeOnly EndTime { get; set; }
}
