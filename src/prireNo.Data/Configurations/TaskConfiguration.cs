/*
 * Indexes tasks by State and by ProjectId. The Task alias makes the name resolve to the model type
 * rather than any other Task type in scope.
 */
using prireNo.Data.Models;
using Task = prireNo.Data.Models.Task;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace prireNo.Data.Configurations;

#pragma warning disable CA1861 // Avoid constant arrays as arguments
public class TaskConfiguration : IEntityTypeConfiguration<Task>
{
    public void Configure(EntityTypeBuilder<Task> builder)
    {
        // These are two separate single-column indexes rather than one composite index, and no
        // relationships are configured here.
        builder.HasIndex(e => e.State, "IX_Task_State");

        builder.HasIndex(e => e.ProjectId, "IX_Task_ProjectId");
    }
}
#pragma warning restore CA1861 // Avoid constant arrays as arguments
