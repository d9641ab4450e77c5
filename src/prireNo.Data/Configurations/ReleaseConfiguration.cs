/*
 * Links each release to its project through a named foreign key and an index on ProjectId.
 */
using prireNo.Data.Models;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace prireNo.Data.Configurations;

#pragma warning disable CA1861 // Avoid constant arrays as arguments
public class ReleaseConfiguration : IEntityTypeConfiguration<Release>
{
    public void Configure(EntityTypeBuilder<Release> builder)
    {
        builder.HasIndex(e => e.ProjectId, "IX_FK_Releases_Projects");

        // No OnDelete is set, so EF Core's default delete behavior applies: cascade when ProjectId
        // is required, client set-null when optional.
        builder.HasOne(d => d.Project)
            .WithMany(p => p.Releases)
            .HasForeignKey(d => d.ProjectId)
            .HasConstraintName("FK_Releases_Projects");
    }
}
#pragma warning restore CA1861 // Avoid constant arrays as arguments
