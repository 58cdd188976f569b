/*
 * Defines one custom category (name, colour, icon) of a medication plan, linked by
 * MedicationPlanId. Plan entries refer to it through their CustomCategoryId.
 */
using Cyvidex.Domain.Common;

namespace Cyvidex.Domain.Entities;

/// <summary>A user-defined category (name, colour, icon) grouping the entries of a <see cref="MedicationPlan" />.</summary>
public class MedicationCategory : IAuditable, ISoftDeletable
{
    public Guid Id { get; set; } = EntityIds.New();
    public Guid MedicationPlanId { get; set; }
    public string Name { get; set; } = string.Empty;
    /// <summary>
    /// Holds a colour as hex text, for example "#3366FF"; this type does not check the format.
    /// </summary>
    public string ColorHex { get; set; } = string.Empty;
    public string IconKey { get; set; } = string.Empty;
    /// <summary>
    /// An int position among a plan's categories.
    /// </summary>
    public int Order { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public DateTimeOffset UpdatedAt { get; set; }
    public Guid? CreatedBy { get; set; }
    public Guid? UpdatedBy { get; set; }
    public DateTimeOffset? DeletedAt { get; set; }
}
