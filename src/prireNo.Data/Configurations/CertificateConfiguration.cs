/*
 * Names the certificate table's Id primary key and indexes Thumbprint without a unique constraint.
 */
using prireNo.Data.Models;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace prireNo.Data.Configurations;

public class CertificateConfiguration : IEntityTypeConfiguration<Certificate>
{
    public void Configure(EntityTypeBuilder<Certificate> builder)
    {
        // HasKey returns a key builder, and that builder sets the constraint name.
        var primaryKey = builder.HasKey(e => e.Id);
        primaryKey.HasName("PK_Certificate");

        builder.HasIndex(e => e.Thumbprint, "IX_Certificate_Thumbprint");
    }
}
