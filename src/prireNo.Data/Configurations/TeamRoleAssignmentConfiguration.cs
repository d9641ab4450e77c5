/*
 * Configures role grants to a team, optionally narrowed to a project and an environment. Deleting
 * the team removes its assignments, while deleting a project or environment keeps them with that
 * scope column set to null.
 */
using prireNo.Data.Models;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace prireNo.Data.Configurations;

public class TeamRoleAssignmentConfiguration : IEntityTypeConfiguration<TeamRoleAssignment>
{
    public void Configure(EntityTypeBuilder<TeamRoleAssignment> builder)
    {
        // The index is not unique, so the same team, role and scope may be stored more than once.
        // Its column order also serves lookups by team alone, or by team and role.
        builder.HasIndex(tra => new { tra.TeamId, tra.Role, tra.ProjectId, tra.EnvironmentId }, "IX_TeamRoleAssignment_Team_Role_Scope");

        _ = builder.HasOne(tra => tra.Team)
            .WithMany(t => t.RoleAssignments)
            .HasForeignKey(tra => tra.TeamId)
            .OnDelete(DeleteBehavior.Cascade)
            .HasConstraintName("FK_TeamRoleAssignment_Team");

        // SetNull is applied by the database itself, so rows EF is not tracking are updated too,
        // unlike ClientSetNull.
        _ = builder.HasOne(tra => tra.Project)
            .WithMany()
            .HasForeignKey(tra => tra.ProjectId)
            .OnDelete(DeleteBehavior.SetNull)
            .HasConstraintName("FK_TeamRoleAssignment_Project");

        _ = builder.HasOne(tra => tra.Environment)
            .WithMany()
            .HasForeignKey(tra => tra.EnvironmentId)
            .OnDelete(DeleteBehavior.SetNull)
            .HasConstraintName("FK_TeamRoleAssignment_Environment");
    }
}
