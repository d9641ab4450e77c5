/*
 * Names the Id primary key of library variable sets and makes their names unique.
 */
using prireNo.Data.Models;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace prireNo.Data.Configurations;

public class LibraryVariableSetConfiguration : IEntityTypeConfiguration<LibraryVariableSet>
{
    public void Configure(EntityTypeBuilder<LibraryVariableSet> builder)
    {
        var primaryKey = builder.HasKey(e => e.Id);
        primaryKey.HasName("PK_LibraryVariableSet");

        // A second set with an existing Name is rejected by the database on insert or update.
        builder.HasIndex(e => e.Name, "IX_LibraryVariableSet_Name")
            .IsUnique();
    }
}
