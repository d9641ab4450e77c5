using System.ComponentModel.DataAnnotations.Schema;

namespace prireNo.Data.Models;

/// <summary>
/// One entry of the audit log.
/// </summary>
[Table("AuditLog")]
public class AuditLogEntry
{
    public long Id { get; set; }
    public DateTimeOffset Timestamp { get; set; }
    public string? UserId { get; set; }
    public string? UserName { get; set; }
    public string Action { get; set; } = string.Empty;
    public string EntityType { get; set; } = string.Empty;
    public string? EntityId { get; set; }
    public string? EntityName { get; set; }
    public string? Details { get; set; }
    public string? IpAddress { get; set; }
}
