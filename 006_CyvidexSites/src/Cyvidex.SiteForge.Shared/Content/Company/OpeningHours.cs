/*
 * One opening period with start and end times and an optional break time.
 */
using System;

namespace Cyvidex.SiteForge.Shared.Content.Company;

public class OpeningHours
{
    public string Id { get; set; } = string.Empty;
    public DateTime Start { get; set; }
    public DateTime End { get; set; }
    public DateTime? Break {  get; set; }
}
