/*
 * Writes one audit record per call: LogAsync takes the acting user's name, ID and remote IP from
 * the current HTTP request when there is one, turns optional details into compact camelCase JSON,
 * and saves the entry straight away.
 */
using System;
using System.Security.Claims;
using System.Text.Json;
using System.Threading.Tasks;

using prireNo.Data.Models;

using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;
using Task = System.Threading.Tasks.Task;

namespace prireNo.Services.AuditLog
{
    public class AuditLogService : IAuditLogService
    {
        private pelvariaContext _context;
        private IHttpContextAccessor _httpContextAccessor;
        private UserManager<ApplicationUser> _userManager;

        public AuditLogService(pelvariaContext context, IHttpContextAccessor httpContextAccessor, UserManager<ApplicationUser> userManager)
        {
            _context = context;
            _httpContextAccessor = httpContextAccessor;
            _userManager = userManager;
        }

        public async Task LogAsync(string action, string entityType, string entityId, string entityName, object? details = null)
        {
            var httpContext = _httpContextAccessor.HttpContext;
            var userName = httpContext?.User?.Identity?.Name;
            // The ID comes from the NameIdentifier claim; only when that claim is missing for an
            // authenticated user is the user looked up through UserManager to fill it in.
            var userId = httpContext?.User?.FindFirstValue(ClaimTypes.NameIdentifier);
            if (userId == null && httpContext?.User?.Identity?.IsAuthenticated == true)
            {
                var user = await _userManager.GetUserAsync(httpContext.User);
                userId = user?.Id;
            }

            // Outside a request the HTTP context is null, so UserId and IpAddress stay null.
            var entry = new AuditLogEntry
            {
                Timestamp = DateTimeOffset.UtcNow,
                UserId = userId,
                UserName = userName ?? entityName ?? "(anonymous)",
                Action = action,
                EntityType = entityType,
                EntityId = entityId,
                EntityName = entityName,
                Details = details != null ? JsonSerializer.Serialize(details, JsonOptions) : null,
                IpAddress = httpContext?.Connection?.RemoteIpAddress?.ToString(),
            };

            _context.AuditLog.Add(entry);
            // SaveChangesAsync commits every change pending on this context, not just the new
            // entry, so calling LogAsync in the middle of an operation also writes the caller's
            // tracked edits.
            await _context.SaveChangesAsync();
        }

        private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions
        {
            PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
            WriteIndented = false,
        };
    }
}
