/*
 * Holds one logged meal of a user as a flat record: a time span, a meal type, a name and one
 * nullable double for each nutrient. It links to nothing but the user and the source record, and
 * it has no behavior of its own. Id is set from EntityIds.New() when the object is constructed, so
 * a new entry has an id before anything else assigns one. It also carries creation and update
 * stamps and a nullable DeletedAt alongside IAuditable and ISoftDeletable.
 */
using Cyvidex.Domain.Common;
using Cyvidex.Domain.Enums;

namespace Cyvidex.Domain.Entities;

/// <summary>One logged food / meal of a user with its measured nutrients (grams; energy in kcal), deduplicated per user by its source record id.</summary>
public class NutritionEntry : IAuditable, ISoftDeletable
{
    public Guid Id { get; set; } = EntityIds.New();
    public Guid UserId { get; set; }
    /// <summary>
    /// ExternalId defaults to an empty string rather than null.
    /// </summary>
    public string ExternalId { get; set; } = string.Empty;
    public DateTimeOffset StartAt { get; set; }
    public DateTimeOffset EndAt { get; set; }
    public MealType MealType { get; set; }
    public string Name { get; set; } = string.Empty;
    /// <summary>
    /// Every nutrient from here on is nullable, so an entry can hold only the nutrients its source
    /// supplied, and a missing value stays distinct from a measured 0.
    /// </summary>
    public double? EnergyKcal { get; set; }
    public double? Protein { get; set; }
    public double? TotalFat { get; set; }
    public double? SaturatedFat { get; set; }
    public double? TransFat { get; set; }
    public double? MonounsaturatedFat { get; set; }
    public double? PolyunsaturatedFat { get; set; }
    public double? Carbohydrates { get; set; }
    public double? Sugar { get; set; }
    public double? Fiber { get; set; }
    public double? Cholesterol { get; set; }
    public double? Sodium { get; set; }
    public double? Potassium { get; set; }
    public double? Calcium { get; set; }
    public double? Iron { get; set; }
    public double? Magnesium { get; set; }
    public double? Zinc { get; set; }
    public double? Phosphorus { get; set; }
    public double? VitaminA { get; set; }
    public double? VitaminC { get; set; }
    public double? VitaminD { get; set; }
    public double? VitaminE { get; set; }
    public double? VitaminK { get; set; }
    public double? Thiamin { get; set; }
    public double? Riboflavin { get; set; }
    public double? Niacin { get; set; }
    public double? VitaminB6 { get; set; }
    public double? VitaminB12 { get; set; }
    public double? Folate { get; set; }
    public double? Biotin { get; set; }
    public double? PantothenicAcid { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public DateTimeOffset UpdatedAt { get; set; }
    public Guid? CreatedBy { get; set; }
    public Guid? UpdatedBy { get; set; }
    public DateTimeOffset? DeletedAt { get; set; }
}
