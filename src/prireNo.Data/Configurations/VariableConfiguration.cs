/*
 * Maps variables to an Id primary key named PK_Variables, which is plural, unlike the other key
 * names.
 */
using prireNo.Data.Models;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace prireNo.Data.Configurations;

public class VariableConfiguration : IEntityTypeConfiguration<Variable>
{
    public void Configure(EntityTypeBuilder<Variable> builder)
    {
        var primaryKey = builder.HasKey(e => e.Id);
        primaryKey.HasName("PK_Variables");
    }
}
