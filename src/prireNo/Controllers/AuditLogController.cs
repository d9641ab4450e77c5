/*
 * Returns a filtered, paged view of audit log entries from the database to callers the permission
 * service recognises as administrators or managers. Each optional query parameter adds a Where
 * clause to one query. That query is counted once for the total and then ordered and sliced for
 * the requested page.
 */
using System.Security.Claims;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using prireNo.Data.Models;
using prireNo.Models;
using prireNo.Services.Authorization;

namespace prireNo.Controllers;

[ApiController]
[Route("api/[controller]")]
public class AuditLogController : ControllerBase
{
    private readonly pelvariaContext _context;
    private readonly IPermissionService _permissionService;
    /// <summary>
    /// Set to 50 entries per page.
    /// </summary>
    private readonly int _pageSize;

    public AuditLogController(pelvariaContext context, IPermissionService permissionService)
    {
        _context = context;
        _permissionService = permissionService;
        _pageSize = 50;
    }

    private async Task<bool> RequireManagerAccess()
    {
        var userId = User.FindFirstValue(ClaimTypes.NameIdentifier);
        return userId is not null && await _permissionService.IsSystemAdministratorOrManagerAsync(userId);
    }

    [HttpGet]
    [ProducesResponseType(200)]
    [ProducesResponseType(400)]
    public async Task<ActionResult<PagedResponseOffset<AuditLogEntry>>> GetAll(
        int pageNumber,
        string? entityType = null, 
        string? entityId = null,
        string? userId = null,
        DateTimeOffset? from = null,
        DateTimeOffset? to = null,
        string? userName = null
    )
    {
        if (!await RequireManagerAccess()) 
            return Forbid();

        if (pageNumber <= 0)
            return BadRequest(new ProblemDetails { Status = StatusCodes.Status400BadRequest, Title = "Page number must be greater than 0." });
            
        // AsNoTracking is used because the entries are only read and returned, never modified.
        var query = _context.AuditLog.AsNoTracking().AsQueryable();

        // Each filter applies only when its parameter is non-empty. Entity type, entity id and
        // user id must match exactly, while user name matches any entry whose name contains the
        // given text.
        if (!string.IsNullOrEmpty(entityType))
            query = query.Where(e => e.EntityType == entityType);
        if (!string.IsNullOrEmpty(entityId))
            query = query.Where(e => e.EntityId == entityId);
        if (!string.IsNullOrEmpty(userId))
            query = query.Where(e => e.UserId == userId);
        if (!string.IsNullOrEmpty(userName))
            query = query.Where(e => e.UserName.Contains(userName));
        // Both bounds are inclusive, so setting from and to to the same instant selects the
        // entries stamped exactly then.
        if ( from.HasValue)
            query = query.Where(e => e.Timestamp >= from.Value);
        if (to.HasValue)
            query = query.Where(e => e.Timestamp <= to.Value);

        // The count is taken after filtering but before paging, so the total covers every match.
        // Page 3 then skips 100 entries and takes up to 50, newest first.
        var totalRecords = await query.CountAsync();
        var entries = await query
            .OrderByDescending(e => e.Timestamp)
            .Skip((pageNumber - 1) * _pageSize)
            .Take(_pageSize)
            .ToListAsync();

        return new PagedResponseOffset<AuditLogEntry>(entries, pageNumber, _pageSize, totalRecords);
    }
}
