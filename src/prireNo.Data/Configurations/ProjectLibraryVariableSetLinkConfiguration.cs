/*
 * Configures the join rows between projects and library variable sets, keyed by the pair so a set
 * is linked to a given project at most once.
 */
using prireNo.Data.Models;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace prireNo.Data.Configurations;

public class ProjectLibraryVariableSetLinkConfiguration : IEntityTypeConfiguration<ProjectLibraryVariableSetLink>
{
    public void Configure(EntityTypeBuilder<ProjectLibraryVariableSetLink> builder)
    {
        // ProjectId leads the composite key, so lookups by LibraryVariableSetId alone rely on the
        // separate index below.
        var primaryKey = builder.HasKey(e => new { e.ProjectId, e.LibraryVariableSetId });
        primaryKey.HasName("PK_ProjectLibraryVariableSetLink");

        builder.HasIndex(e => e.LibraryVariableSetId, "IX_ProjectLibraryVariableSetLink_LibraryVariableSetId");

        // Deleting a project removes its links. WithMany() has no argument because Project has no
        // collection of these links.
        _ = builder.HasOne(e => e.Project)
            .WithMany()
            .HasForeignKey(e => e.ProjectId)
            .OnDelete(DeleteBehavior.Cascade);

        // Restrict means a variable set still linked to any project cannot be deleted.
        _ = builder.HasOne(e => e.LibraryVariableSet)
            .WithMany(e => e.ProjectLinks)
            .HasForeignKey(e => e.LibraryVariableSetId)
            .OnDelete(DeleteBehavior.Restrict);
    }
}
