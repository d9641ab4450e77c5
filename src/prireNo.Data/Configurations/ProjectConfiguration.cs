/*
 * Links projects to a project group and to a progression, each with its own delete rule.
 */
using prireNo.Data.Models;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace prireNo.Data.Configurations;

#pragma warning disable CA1861 // Avoid constant arrays as arguments
public class ProjectConfiguration : IEntityTypeConfiguration<Project>
{
    public void Configure(EntityTypeBuilder<Project> builder)
    {
        // ClientSetNull means EF nulls ProjectGroupId on tracked projects when their group is
        // deleted. The database constraint takes no action, so untracked referencing rows block
        // the delete.
        builder.HasOne(d => d.ProjectGroup)
            .WithMany(p => p.Projects)
            .HasForeignKey(d => d.ProjectGroupId)
            .OnDelete(DeleteBehavior.ClientSetNull)
            .HasConstraintName("FK_Project_ProjectGroup");

        // Restrict means a progression cannot be deleted while any project still references it.
        builder.HasOne(d => d.Progression)
            .WithMany(p => p.Projects)
            .HasForeignKey(d => d.ProgressionId)
            .OnDelete(DeleteBehavior.Restrict)
            .HasConstraintName("FK_Project_Progression");
    }
}
#pragma warning restore CA1861 // Avoid constant arrays as arguments
