/*
 * Maps each deployment's links to its environment, project, release and task, giving each key
 * column a named index and each link a named foreign key constraint. The aliases make Environment
 * and Task resolve to the model types.
 */
using prireNo.Data.Models;
using Environment = prireNo.Data.Models.Environment;
using Task = prireNo.Data.Models.Task;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace prireNo.Data.Configurations;

#pragma warning disable CA1861 // Avoid constant arrays as arguments
public class DeploymentConfiguration : IEntityTypeConfiguration<Deployment>
{
    public void Configure(EntityTypeBuilder<Deployment> builder)
    {
        builder.HasIndex(e => e.EnvironmentId, "IX_FK_Deployments_Environments");
        builder.HasIndex(e => e.ProjectId, "IX_FK_Deployments_Projects");
        builder.HasIndex(e => e.ReleaseId, "IX_FK_Deployments_Releases");
        builder.HasIndex(e => e.TaskId, "IX_Deployments_TaskId");

        // No OnDelete is set here, or for Project and Task below, so EF Core's default applies:
        // cascade when the key is required, client set-null when it is optional.
        builder.HasOne(d => d.Environment)
            .WithMany(p => p.Deployments)
            .HasForeignKey(d => d.EnvironmentId)
            .HasConstraintName("FK_Deployments_Environments");

        builder.HasOne(d => d.Project)
            .WithMany(p => p.Deployments)
            .HasForeignKey(d => d.ProjectId)
            .HasConstraintName("FK_Deployments_Projects");

        // With ClientSetNull, deleting a release nulls ReleaseId only on deployments EF is
        // tracking. The database constraint takes no action, so untracked rows still referencing
        // the release make the delete fail.
        builder.HasOne(d => d.Release)
            .WithMany(p => p.Deployments)
            .HasForeignKey(d => d.ReleaseId)
            .OnDelete(DeleteBehavior.ClientSetNull)
            .HasConstraintName("FK_Deployments_Releases");

        builder.HasOne(d => d.Task)
            .WithMany(p => p.Deployments)
            .HasForeignKey(d => d.TaskId)
            .HasConstraintName("FK_Deployment_Task");
    }
}
#pragma warning restore CA1861 // Avoid constant arrays as arguments
