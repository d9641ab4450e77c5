/*
 * Reads and replaces the ordered list of library variable sets linked to one project. GetAsync
 * needs view rights on the project and returns each link with its set's name and description,
 * ordered by SortOrder. Put needs edit rights on the project plus view rights on library variable
 * sets, and treats the request as the complete new list. It drops duplicates, rejects unknown set
 * ids before changing anything, then removes, updates and adds links in a single save. It then
 * writes an audit entry holding the old and new lists.
 */
using prireNo.Data.Models;
using prireNo.Models.Variables;
using prireNo.Services.Authorization;
using prireNo.Services.AuditLog;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;

namespace prireNo.Controllers
{
    [ApiController]
    [Route("api/projects/{projectId}/libraryvariablesetlinks")]
    public class ProjectLibraryVariableSetLinkController : ControllerBase
    {
        private readonly IPermissionService permissionService;
        private readonly ILogger<ProjectLibraryVariableSetLinkController> _logger;
        private readonly pelvariaContext _context;
        private readonly IAuditLogService _auditLog;

        public ProjectLibraryVariableSetLinkController(ILogger<ProjectLibraryVariableSetLinkController> logger, pelvariaContext context, IAuditLogService auditLog, IPermissionService permissionService)
        {
            this.permissionService = permissionService;
            _logger = logger;
            _context = context;
            _auditLog = auditLog;
        }

        [HttpGet]
        [ProducesResponseType(200)]
        [ProducesResponseType(403)]
        public async Task<ActionResult<List<ProjectLibraryVariableSetLinkDto>>> GetAsync(int projectId)
        {
            string userId = User.FindFirstValue(ClaimTypes.NameIdentifier);
            if (userId == null || !await permissionService.CanViewProjectAsync(userId, projectId))
                return Forbid();

            // Projects straight into DTOs through the LibraryVariableSet navigation, so only the
            // needed columns are read and no entities are tracked.
            return await _context.ProjectLibraryVariableSetLinks
                .AsNoTracking()
                .Where(l => l.ProjectId == projectId)
                .OrderBy(l => l.SortOrder)
                .Select(l => new ProjectLibraryVariableSetLinkDto
                {
                    LibraryVariableSetId = l.LibraryVariableSetId,
                    Name = l.LibraryVariableSet.Name,
                    Description = l.LibraryVariableSet.Description,
                    SortOrder = l.SortOrder
                })
                .ToListAsync();
        }

        [HttpPut]
        [ProducesResponseType(200)]
        [ProducesResponseType(400)]
        [ProducesResponseType(403)]
        [ProducesResponseType(404)]
        public async Task<IActionResult> Put(int projectId, [FromBody] List<ProjectLibraryVariableSetLinkWriteDto> request)
        {
            string userId = User.FindFirstValue(ClaimTypes.NameIdentifier);
            // Editing the project alone is not enough; the caller must also be allowed to view
            // library variable sets.
            if (userId == null || !await permissionService.CanEditProjectAsync(userId, projectId) || !await permissionService.CanViewLibraryVariableSetsAsync(userId))
                return Forbid();

            var project = await _context.Projects.FindAsync(projectId);
            if (project == null) return NotFound();

            // A missing body counts as an empty list, which removes every link of the project.
            if (request == null) request = new();

            // Duplicate set ids are collapsed with the last entry winning, and the order follows
            // each id's first appearance. For example, [{5, order 1}, {7, order 2}, {5, order 3}]
            // becomes [{5, order 3}, {7, order 2}].
            var deduped = request.GroupBy(l => l.LibraryVariableSetId).Select(g => g.Last()).ToList();
            if (deduped.Count > 0)
            {
                var setIds = deduped.Select(l => l.LibraryVariableSetId).ToList();

                var existingSetIds = await _context.LibraryVariableSets
                    .Where(s => setIds.Contains(s.Id))
                    .Select(s => s.Id)
                    .ToListAsync();

                // Every requested set must exist; the 400 response lists the unknown ids. This
                // runs before any link is touched, so a rejected request leaves the links as they
                // were.
                var missingSetIds = setIds.Except(existingSetIds).ToList();
                if (missingSetIds.Count > 0)
                {
                    return BadRequest(new ProblemDetails
                    {
                        Status = StatusCodes.Status400BadRequest,
                        Title = "Unable to update linked variable sets.",
                        Detail = $"Library variable set(s) not found: {string.Join(", ", missingSetIds)}."
                    });
                }
            }

            var existingLinks = await _context.ProjectLibraryVariableSetLinks
                .Where(l => l.ProjectId == projectId)
                .ToListAsync();

            // Captured before any change so the audit entry can show the earlier state.
            var oldSnapshot = existingLinks
                .OrderBy(l => l.SortOrder)
                .Select(l => new { l.LibraryVariableSetId, l.SortOrder })
                .ToList();

            var incomingIds = deduped.Select(l => l.LibraryVariableSetId).ToHashSet();

            // Remove links not in request
            foreach (var existing in existingLinks)
            {
                // Links whose set is missing from the request are removed, since the request is
                // the full list.
                if (!incomingIds.Contains(existing.LibraryVariableSetId))
                    _context.ProjectLibraryVariableSetLinks.Remove(existing);
            }

            // Update existing and add new
            foreach (var req in deduped)
            {
                // Matching is by set id within this project's loaded links. A match keeps its row
                // and only takes the new SortOrder.
                var existing = existingLinks.FirstOrDefault(l => l.LibraryVariableSetId == req.LibraryVariableSetId);
                if (existing == null)
                {
                    _context.ProjectLibraryVariableSetLinks.Add(new ProjectLibraryVariableSetLink
                    {
                        ProjectId = projectId,
                        LibraryVariableSetId = req.LibraryVariableSetId,
                        SortOrder = req.SortOrder
                    });
                }
                else
                {
                    // SortOrder values are stored exactly as sent; none are renumbered or checked
                    // for repeats.
                    existing.SortOrder = req.SortOrder;
                }
            }

            // Removals, additions and order updates are written together in one SaveChangesAsync
            // call.
            await _context.SaveChangesAsync();

            // Built from the deduplicated request, which matches what was just saved.
            var newSnapshot = deduped
                .OrderBy(l => l.SortOrder)
                .Select(l => new { l.LibraryVariableSetId, l.SortOrder })
                .ToList();

            await _auditLog.LogAsync("Updated", "ProjectLibraryVariableSetLink", projectId.ToString(), $"Linked sets for project {projectId}", new { Old = oldSnapshot, New = newSnapshot });

            return Ok();
        }
    }
}
