/*
 * Makes entity type, entity id, field and locale an alternate key, so each combination has one row
 * and none of the four can change after saving.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Cyvidex.Domain.Entities;

namespace Cyvidex.Data.Configurations;

internal sealed class TranslationConfiguration : IEntityTypeConfiguration<Translation>
{
    public void Configure(EntityTypeBuilder<Translation> b)
    {
        b.HasAlternateKey(x => new { x.EntityType, x.EntityId, x.Field, x.Locale });
    }
}
