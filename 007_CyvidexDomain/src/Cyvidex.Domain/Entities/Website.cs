/*
 * Describes an organization's public site: its slug, template key, optional default meta title and
 * description, and flags for publishing and checkout. The configuration allows one non-deleted
 * site per organization and one per slug.
 */
using Cyvidex.Domain.Common;

namespace Cyvidex.Domain.Entities;

/// <summary>An organization's public website: its slug, template, default SEO metadata and publish / checkout switches.</summary>
public class Website : IAuditable, ISoftDeletable
{
    public Guid Id { get; set; } = EntityIds.New();
    public Guid OrganizationId { get; set; }
    /// <summary>
    /// The unique slug index skips rows that have DeletedAt set, so soft-deleting a site frees its
    /// slug for another site.
    /// </summary>
    public string Slug { get; set; } = string.Empty;
    public string TemplateKey { get; set; } = string.Empty;
    public string? DefaultMetaTitle { get; set; }
    public string? DefaultMetaDescription { get; set; }
    public bool IsPublished { get; set; }
    public bool CheckoutEnabled { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public DateTimeOffset UpdatedAt { get; set; }
    public Guid? CreatedBy { get; set; }
    public Guid? UpdatedBy { get; set; }
    public DateTimeOffset? DeletedAt { get; set; }
}
