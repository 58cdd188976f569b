/*
 * Stores one medication line of a plan, linked by MedicationPlanId, placed by Order and Section,
 * and optionally grouped by CustomCategoryId. The product is described by trade name, active
 * ingredient, strength, and form code and label. The dosage is split into morning, noon, evening
 * and night fields, plus a free-text field. StartDate and EndDate are nullable, so a line can be
 * open-ended.
 */
using Cyvidex.Domain.Common;
using Cyvidex.Domain.Enums;

namespace Cyvidex.Domain.Entities;

/// <summary>One medication line of a <see cref="MedicationPlan" />.</summary>
public class MedicationPlanEntry : IAuditable, ISoftDeletable
{
    public Guid Id { get; set; } = EntityIds.New();
    public Guid MedicationPlanId { get; set; }
    public int Order { get; set; }
    public BmpSection Section { get; set; }
    /// <summary>
    /// Nullable; when set, it points to a MedicationCategory by id.
    /// </summary>
    public Guid? CustomCategoryId { get; set; }
    public MedicationEntryKind Kind { get; set; }
    public string TradeName { get; set; } = string.Empty;
    public string ActiveIngredient { get; set; } = string.Empty;
    public string StrengthText { get; set; } = string.Empty;
    public string FormCode { get; set; } = string.Empty;
    public string FormLabel { get; set; } = string.Empty;
    /// <summary>
    /// The dosage fields are strings, so values such as "1/2" fit. For example, 1, 0, 1, 0 across
    /// morning, noon, evening and night is one dose in the morning and one in the evening.
    /// </summary>
    public string DosageMorning { get; set; } = string.Empty;
    public string DosageNoon { get; set; } = string.Empty;
    public string DosageEvening { get; set; } = string.Empty;
    public string DosageNight { get; set; } = string.Empty;
    public string DosageFreeText { get; set; } = string.Empty;
    public string UnitCode { get; set; } = string.Empty;
    public string Hinweis { get; set; } = string.Empty;
    public string Grund { get; set; } = string.Empty;
    /// <summary>
    /// A stored flag, kept apart from the text fields.
    /// </summary>
    public bool IsAllergyConcern { get; set; }
    public string ObservationPeriod { get; set; } = string.Empty;
    public string Pzn { get; set; } = string.Empty;
    public string AtcCode { get; set; } = string.Empty;
    public DateTimeOffset? StartDate { get; set; }
    public DateTimeOffset? EndDate { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public DateTimeOffset UpdatedAt { get; set; }
    public Guid? CreatedBy { get; set; }
    public Guid? UpdatedBy { get; set; }
    public DateTimeOffset? DeletedAt { get; set; }
}
