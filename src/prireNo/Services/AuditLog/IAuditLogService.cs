/*
 * Contract for recording an audited action on an entity, with optional id, name and details.
 */
namespace prireNo.Services.AuditLog
{
    public interface IAuditLogService
    {
        Task LogAsync(string action, string entityType, string? entityId, string? entityName, object? details = null);
    }
}
