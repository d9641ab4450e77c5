/*
 * Configures membership rows linking users to teams. A user joins a given team at most once, and
 * deleting the team or the user removes the membership.
 */
using prireNo.Data.Models;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace prireNo.Data.Configurations;

public class TeamMemberConfiguration : IEntityTypeConfiguration<TeamMember>
{
    public void Configure(EntityTypeBuilder<TeamMember> builder)
    {
        // The index is unique on the pair, and TeamId leads it, so it also serves listing one
        // team's members.
        builder.HasIndex(tm => new { tm.TeamId, tm.UserId }, "IX_TeamMember_TeamId_UserId")
            .IsUnique();

        _ = builder.HasOne(tm => tm.Team)
            .WithMany(t => t.Members)
            .HasForeignKey(tm => tm.TeamId)
            .OnDelete(DeleteBehavior.Cascade)
            .HasConstraintName("FK_TeamMember_Team");

        // WithMany() has no argument because the user type exposes no collection of memberships.
        _ = builder.HasOne(tm => tm.User)
            .WithMany()
            .HasForeignKey(tm => tm.UserId)
            .OnDelete(DeleteBehavior.Cascade)
            .HasConstraintName("FK_TeamMember_User");
    }
}
