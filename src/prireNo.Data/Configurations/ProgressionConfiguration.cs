/*
 * Names the Id primary key of progressions and makes progression names unique.
 */
using prireNo.Data.Models;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace prireNo.Data.Configurations;

public class ProgressionConfiguration : IEntityTypeConfiguration<Progression>
{
    public void Configure(EntityTypeBuilder<Progression> builder)
    {
        var primaryKey = builder.HasKey(e => e.Id);
        primaryKey.HasName("PK_Progression");

        // The database rejects a second progression with the same Name.
        builder.HasIndex(e => e.Name, "IX_Progression_Name")
            .IsUnique();
    }
}
