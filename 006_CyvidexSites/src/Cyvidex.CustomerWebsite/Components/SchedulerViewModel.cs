using Cyvidex.SiteForge.Shared.Content.Course;
using System.Collections.Generic;
using System;
using Microsoft.AspNetCore.Components;

namespace Cyvidex.CustomerWebsite.Components;

/// <summary>
/// View model for the 24/7 Scheduler component.
/// </summary>
public class SchedulerViewModel
{
    /// <summary>
    /// Gets or sets the list of courses.
    /// </summary>
    public IEnumerable<Course> Courses { get; set; } = Array.Empty<Course>();

    /// <summary>
    /// Gets or sets the base folder for image resolution.
    /// </summary>
    public string Folder { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets the section title.
    /// </summary>
    public string Title { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets the title span (It'll be concatinated with the Title in the view).
    /// </summary>
    public string TitleSpan { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets the accessibility label for the day selector.
    /// </summary>
    public string DaysLabel { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets the column header for the time row.
    /// </summary>
    public string TimeLabel { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets the label for the show-all option.
    /// </summary>
    public string ShowAllLabel { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets the tab label for the 24/7 day.
    /// </summary>
    public string Label247 { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets the message shown when no classes are scheduled for a given day.
    /// </summary>
    public string NoCourse { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets the course details.
    /// </summary>
    public string CourseDetails { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets the list of buttons for each day.
    /// </summary>
    public List<string> DayButtons { get; set; } = new List<string>();

    /// <summary>
    /// Gets or sets the dictionary containing the day names indexed by day of week.
    /// </summary>
    public Dictionary<DayOfWeek, string> DayNameMap { get; set; } = new Dictionary<DayOfWeek, string>();

    /// <summary>
    /// Gets or sets the list of all possible time slots.
    /// </summary>
    public List<TimeOnly> AllTimes { get; set; } = new List<TimeOnly>();
    
    /// <summary>
    /// Hour bounds are plain ints. Nothing here checks them against 0–23 or that FirstHour does not
    /// exceed LastHour, and both read as 0 until set.
    /// </summary>
    public int FirstHour { get; set; }
    public int LastHour { get; set; }
    /// <summary>
    /// Keys use the default ordinal comparer, so lookups are case-sensitive. The indexer throws on
    /// a missing key, so use TryGetValue when a key may be absent.
    /// </summary>
    public Dictionary<string, string> CourseInfoMap { get; set; } = new Dictionary<string, string>();
    /// <summary>
    /// Starts empty rather than null, like CourseInfoMap, and follows the same key rules.
    /// </summary>
    public Dictionary<string, string> CourseNameMap { get; set; } = new Dictionary<string, string>();
}
