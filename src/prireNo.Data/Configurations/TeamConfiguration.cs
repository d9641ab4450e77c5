/*
 * Makes team names unique, and makes system keys unique wherever one is set.
 */
using prireNo.Data.Models;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace prireNo.Data.Configurations;

public class TeamConfiguration : IEntityTypeConfiguration<Team>
{
    public void Configure(EntityTypeBuilder<Team> builder)
    {
        builder.HasIndex(t => t.Name, "IX_Team_Name")
            .IsUnique();

        // The filter leaves NULLs out of the index, so any number of teams may have no SystemKey
        // while each non-null key can appear only once.
        builder.HasIndex(t => t.SystemKey, "IX_Team_SystemKey")
            .IsUnique()
            .HasFilter("[SystemKey] IS NOT NULL");
    }
}
