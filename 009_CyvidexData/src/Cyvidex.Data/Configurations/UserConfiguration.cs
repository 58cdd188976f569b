using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Cyvidex.Domain.Entities;

namespace Cyvidex.Data.Configurations;

internal sealed class UserConfiguration : IEntityTypeConfiguration<User>
{
    public void Configure(EntityTypeBuilder<User> b)
    {
        // Soft-deleted (wiped) accounts drop out of every query; provisioning looks past this filter on purpose.
        b.HasQueryFilter(x => x.DeletedAt == null);
        b.HasIndex(x => x.AuthSubject).IsUnique().HasDatabaseName("IX_Users_AuthSubject")
            .HasFilter("[AuthSubject] IS NOT NULL AND [DeletedAt] IS NULL");
        b.HasIndex(x => x.Email).IsUnique().HasDatabaseName("IX_Users_Email")
            .HasFilter("[Email] IS NOT NULL AND [DeletedAt] IS NULL");
    }
}
