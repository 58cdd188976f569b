/*
 * Stores one form sent from a website. It records the site, optionally the page and block the form
 * came from, a form name, optional submitter contact details, and the raw payload as JSON text
 * with a status.
 */
using Cyvidex.Domain.Common;
using Cyvidex.Domain.Enums;

namespace Cyvidex.Domain.Entities;

/// <summary>A form submitted on a <see cref="Website" />, relayed to the organization's enquiries inbox.</summary>
public class SiteFormSubmission : IAuditable, ISoftDeletable
{
    public Guid Id { get; set; } = EntityIds.New();
    public Guid WebsiteId { get; set; }
    /// <summary>
    /// PageId and BlockId are nullable, so a submission can name no specific page or block.
    /// </summary>
    public Guid? PageId { get; set; }
    public Guid? BlockId { get; set; }
    public string FormName { get; set; } = string.Empty;
    public string? SubmitterName { get; set; }
    public string? SubmitterEmail { get; set; }
    public string? SubmitterPhone { get; set; }
    public string? PayloadJson { get; set; }
    public SiteFormSubmissionStatus Status { get; set; }
    /// <summary>
    /// Consent is kept in three fields: the flag, the text that was shown and the time it was
    /// given, and the text and time are nullable.
    /// </summary>
    public bool ConsentGiven { get; set; }
    public string? ConsentText { get; set; }
    public DateTimeOffset? ConsentAt { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public DateTimeOffset UpdatedAt { get; set; }
    public Guid? CreatedBy { get; set; }
    public Guid? UpdatedBy { get; set; }
    public DateTimeOffset? DeletedAt { get; set; }
}
