using System;
using System.Collections.Generic;
using Cyvidex.SiteForge.Shared.Content.Course;

namespace Cyvidex.CustomerWebsite.Components;

/// <summary>
/// View model for the <c>Timetable</c> component.
/// </summary>
public class TimetableViewModel
{
    /// <summary>
    /// Gets or sets the resolved list of courses with their schedule.
    /// </summary>
    public IEnumerable<Course> Courses { get; set; } = Array.Empty<Course>();

    /// <summary>
    /// Gets or sets the dictionary containing the course names indexed by course id.
    /// </summary>
    public Dictionary<string, string> CourseNameMap { get; set; } = new Dictionary<string, string>();

    /// <summary>
    /// Gets or sets the base folder for image resolution.
    /// </summary>
    public string Folder { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets the section title (Timetable component title).
    /// </summary>
    public string Title { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets the title span (It'll be concatinated with the title.).
    /// </summary>
    public string TitleSpan { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets the dictionary containing the day names indexed by day of week (0–6).
    /// </summary>
    public Dictionary<DayOfWeek, string> DayNames { get; set; } = new Dictionary<DayOfWeek, string>();
    
    /// <summary>
    /// Unlike the maps above, these bounds are not range-checked here. Both read as 0 until the
    /// caller sets them, and nothing checks that FirstHour does not exceed LastHour.
    /// </summary>
    public int FirstHour { get; set; }
    public int LastHour { get; set; }
    
    /// <summary>
    /// Defaults to an empty string, so an unset label is an empty string rather than null.
    /// </summary>
    public string CourseDetailsLabel { get; set; } = string.Empty;
}
