/*
 * Holds one help item, FAQ or article by Kind, with the English and German titles and bodies side
 * by side. Scope places it; OrgKind and OrganizationId are both nullable, so a row can carry
 * neither, one or both of them. Audience and Category classify it, Status holds its state, and
 * SortOrder orders it.
 */
using Cyvidex.Domain.Common;
using Cyvidex.Domain.Enums;

namespace Cyvidex.Domain.Entities;

/// <summary>A help FAQ entry or article in English and German, scoped to the platform, an organization kind or one organization.</summary>
public class HelpContent : IAuditable, ISoftDeletable
{
    public Guid Id { get; set; } = EntityIds.New();
    public HelpContentKind Kind { get; set; }
    public HelpContentScope Scope { get; set; }
    public OrganizationKind? OrgKind { get; set; }
    public Guid? OrganizationId { get; set; }
    public HelpAudience Audience { get; set; }
    public HelpCategory Category { get; set; }
    /// <summary>
    /// Slug is a plain string, with no uniqueness or format enforced on this type.
    /// </summary>
    public string Slug { get; set; } = string.Empty;
    public string TitleEn { get; set; } = string.Empty;
    public string BodyEn { get; set; } = string.Empty;
    public string TitleDe { get; set; } = string.Empty;
    public string BodyDe { get; set; } = string.Empty;
    public HelpContentStatus Status { get; set; }
    /// <summary>
    /// An int order key: items at 10 and 20 leave room for a 15 between them.
    /// </summary>
    public int SortOrder { get; set; }
    public bool IsSystemSeed { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public DateTimeOffset UpdatedAt { get; set; }
    public Guid? CreatedBy { get; set; }
    public Guid? UpdatedBy { get; set; }
    public DateTimeOffset? DeletedAt { get; set; }
}
