using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Cyvidex.Domain.Entities;

namespace Cyvidex.Data.Configurations;

internal sealed class NutritionPlanMealConfiguration : IEntityTypeConfiguration<NutritionPlanMeal>
{
    public void Configure(EntityTypeBuilder<NutritionPlanMeal> b)
    {
        // Macros is a value object (record without a key): map it as an owned type stored in the meal's own row.
        b.OwnsOne(x => x.Macros);
        b.Navigation(x => x.Macros).IsRequired();
    }
}
