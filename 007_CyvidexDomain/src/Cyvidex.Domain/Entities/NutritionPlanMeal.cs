/*
 * Holds one meal of a nutrition plan as data only. It is tied to its plan by NutritionPlanId and
 * placed by Order. Calories is a whole number, and the macros are a separate Macros value.
 */
using Cyvidex.Domain.Common;
using Cyvidex.Domain.ValueObjects;

namespace Cyvidex.Domain.Entities;

/// <summary>One ordered meal of a <see cref="NutritionPlan" />: calories and macros.</summary>
public class NutritionPlanMeal : IAuditable, ISoftDeletable
{
    public Guid Id { get; set; } = EntityIds.New();
    public Guid NutritionPlanId { get; set; }
    public int Order { get; set; }
    public string Name { get; set; } = string.Empty;
    public int Calories { get; set; }
    /// <summary>
    /// Starts as new(0, 0, 0), so a freshly constructed meal has zeroed macros rather than null.
    /// </summary>
    public Macros Macros { get; set; } = new(0, 0, 0);
    public string Notes { get; set; } = string.Empty;
    public DateTimeOffset CreatedAt { get; set; }
    public DateTimeOffset UpdatedAt { get; set; }
    public Guid? CreatedBy { get; set; }
    public Guid? UpdatedBy { get; set; }
    public DateTimeOffset? DeletedAt { get; set; }
}
