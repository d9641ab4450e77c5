/*
 * Links each process to its project with a named foreign key and an index on ProjectId.
 */
using prireNo.Data.Models;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace prireNo.Data.Configurations;

#pragma warning disable CA1861 // Avoid constant arrays as arguments
public class ProcessConfiguration : IEntityTypeConfiguration<Process>
{
    public void Configure(EntityTypeBuilder<Process> builder)
    {
        builder.HasIndex(e => e.ProjectId, "IX_FK_Process_Project");

        // No OnDelete is set, so EF Core's default delete behavior applies: cascade when ProjectId
        // is required, client set-null when optional.
        builder.HasOne(d => d.Project)
            .WithMany(p => p.Processes)
            .HasForeignKey(d => d.ProjectId)
            .HasConstraintName("FK_Process_Project");
    }
}
#pragma warning restore CA1861 // Avoid constant arrays as arguments
