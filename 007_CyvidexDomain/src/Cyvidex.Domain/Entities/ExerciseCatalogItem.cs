/*
 * Describes one exercise of the shared catalogue, which carries no owner or organization id. Slug
 * and Name identify it, and the enum fields classify it by category, primary muscle and equipment.
 */
using Cyvidex.Domain.Common;
using Cyvidex.Domain.Enums;

namespace Cyvidex.Domain.Entities;

/// <summary>An entry of the shared exercise catalogue.</summary>
public class ExerciseCatalogItem : IAuditable, ISoftDeletable
{
    public Guid Id { get; set; } = EntityIds.New();
    public string Slug { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public ExerciseCategory Category { get; set; }
    public MuscleGroup PrimaryMuscle { get; set; }
    public EquipmentKind Equipment { get; set; }
    /// <summary>
    /// A plain int, with no range enforced on this type.
    /// </summary>
    public int DifficultyLevel { get; set; }
    /// <summary>
    /// In seconds: a value of 90 is one and a half minutes.
    /// </summary>
    public int DefaultRestSeconds { get; set; }
    public string Description { get; set; } = string.Empty;
    public string MediaUrl { get; set; } = string.Empty;
    public DateTimeOffset CreatedAt { get; set; }
    public DateTimeOffset UpdatedAt { get; set; }
    public Guid? CreatedBy { get; set; }
    public Guid? UpdatedBy { get; set; }
    public DateTimeOffset? DeletedAt { get; set; }
}
