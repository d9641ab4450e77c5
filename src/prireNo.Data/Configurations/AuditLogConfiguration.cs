/*
 * Adds named indexes to the audit log table for lookups by time, by user, by entity type or by one
 * specific entity.
 */
using prireNo.Data.Models;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace prireNo.Data.Configurations;

public class AuditLogConfiguration : IEntityTypeConfiguration<AuditLogEntry>
{
    public void Configure(EntityTypeBuilder<AuditLogEntry> builder)
    {
        builder.HasIndex(e => e.Timestamp, "IX_AuditLog_Timestamp");
        builder.HasIndex(e => e.UserId, "IX_AuditLog_UserId");
        builder.HasIndex(e => e.EntityType, "IX_AuditLog_EntityType");
        // EntityType leads this index, so it finds all entries for one entity by type and id.
        builder.HasIndex(e => new { e.EntityType, e.EntityId }, "IX_AuditLog_EntityType_EntityId");
    }
}
