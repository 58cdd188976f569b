using Cyvidex.Domain.Common;
using Cyvidex.Domain.Enums;

namespace Cyvidex.Domain.Entities;

/// <summary>A resource a <see cref="BookableService" /> needs: a specific resource or any resource of a kind, in a quantity.</summary>
public class ServiceResourceRequirement : IAuditable, ISoftDeletable
{
    public Guid Id { get; set; } = EntityIds.New();
    public Guid BookableServiceId { get; set; }
    public Guid? SpecificResourceId { get; set; }
    public ResourceKind? RequiredKind { get; set; }
    public int Quantity { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public DateTimeOffset UpdatedAt { get; set; }
    public Guid? CreatedBy { get; set; }
    public Guid? UpdatedBy { get; set; }
    public DateTimeOffset? DeletedAt { get; set; }
}
