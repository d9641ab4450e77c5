/*
 * Ties each history row to its deployment and its project, and indexes project-with-environment
 * and release lookups. EnvironmentId and ReleaseId get indexes here but no relationship.
 */
using prireNo.Data.Models;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace prireNo.Data.Configurations;

#pragma warning disable CA1861 // Avoid constant arrays as arguments
public class DeploymentHistoryConfiguration : IEntityTypeConfiguration<DeploymentHistory>
{
    public void Configure(EntityTypeBuilder<DeploymentHistory> builder)
    {
        // ClientSetNull on both links means the database rejects deleting a deployment or project
        // that still has history rows, unless EF has already nulled their keys on tracked
        // entities.
        builder.HasOne(d => d.Deployment)
            .WithMany(p => p.DeploymentHistories)
            .HasForeignKey(d => d.DeploymentId)
            .OnDelete(DeleteBehavior.ClientSetNull)
            .HasConstraintName("FK_DeploymentHistory_Deployment");

        builder.HasOne(d => d.Project)
            .WithMany(p => p.DeploymentHistories)
            .HasForeignKey(d => d.ProjectId)
            .OnDelete(DeleteBehavior.ClientSetNull)
            .HasConstraintName("FK_DeploymentHistory_Project");

        // ProjectId leads this index, so it also serves queries that filter by project alone.
        builder.HasIndex(e => new { e.ProjectId, e.EnvironmentId }, "IX_DeploymentHistory_ProjectId_EnvironmentId");

        builder.HasIndex(e => e.ReleaseId, "IX_DeploymentHistory_ReleaseId");
    }
}
#pragma warning restore CA1861 // Avoid constant arrays as arguments
