/*
 * Serves an HTTP API for reading and replacing each project's step-based process, which is stored
 * as a JSON string on a process row. Every action first reads the caller's name-identifier claim
 * and asks the permission service about it, returning 403 when the claim is missing or access is
 * denied. Reads turn the stored JSON into a ProjectProcess and copy the row's keys onto it. The
 * update validates timeouts, swaps the JSON, saves, then writes an audit entry holding the old and
 * new snapshots.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using prireNo.Data.Models;
using prireNo.Models.Process;
using prireNo.Services.AuditLog;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System.Threading.Tasks;
using System.Security.Claims;
using prireNo.Services.Authorization;
using prireNo.Services.Validation;

namespace prireNo.Controllers
{
    [ApiController]
    [Route("api/[controller]")]
    public class ProcessController : ControllerBase
    {
        IPermissionService _permissionService;
        private readonly ILogger<ProcessController> _logger;
        private readonly IHttpContextAccessor _contextAccessor;
        private readonly pelvariaContext _context;
        private readonly IAuditLogService _auditLog;

        public ProcessController(ILogger<ProcessController> logger, IHttpContextAccessor contextAccessor,
            pelvariaContext context, IAuditLogService auditLog, IPermissionService permissionService)
        {
            _permissionService = permissionService;
            _logger = logger;
            _contextAccessor = contextAccessor;
            _context = context;
            _auditLog = auditLog;
        }

        [HttpGet]
        [ProducesResponseType(200)]
        public async Task<ActionResult<IEnumerable<Process>>> GetAll()
        {
            var userId = User.FindFirstValue(ClaimTypes.NameIdentifier);
            if (userId is null) return Forbid();
            // Loads every process row into memory, newest first; project filtering happens
            // afterwards on the loaded list.
            var processes = _context.Processes.AsNoTracking()
                .OrderByDescending(x => x.Created).ToList();
            var accessibleIds = await _permissionService.GetAccessibleProjectIdsAsync(userId);
            // A null list from the permission service leaves the list unfiltered, while an empty
            // list filters out every process.
            if (accessibleIds != null)
                processes = processes.Where(p => accessibleIds.Contains(p.ProjectId)).ToList();
            return Ok(processes);
        }

        [HttpGet("{projectId}")]
        [ProducesResponseType(200)]
        [ProducesResponseType(404)]
        [ProducesResponseType(400)]
        public async Task<ActionResult<ProjectProcess>> GetAsync(int projectId)
        {
            var userId = User.FindFirstValue(ClaimTypes.NameIdentifier);
            // Permission is checked before the project lookup, so a caller without view rights
            // gets 403 even for a project id that does not exist.
            if (userId is null || !await _permissionService.CanViewProjectAsync(userId, projectId)) return Forbid();
            var project = await _context.Projects.FindAsync(projectId);
            if (project == null)
            {
                return BadRequest(new ProblemDetails
                {
                    Status = 400,
                    Title = "Unable to get requested process.",
                    Detail = "There is no project matching the requested project id."
                });
            }

            // Only the first process row for the project is read; the query sets no ordering.
            var sqlProcess = await _context.Processes.FirstOrDefaultAsync(x => x.ProjectId == projectId);
            if (sqlProcess == null)
            {
                return NotFound();
            }

            var processObject = JsonSerializer.Deserialize<ProjectProcess>(sqlProcess.Json);
            // A stored document without steps is answered as 404, the same as a missing row.
            if (processObject.Steps == null)
            {
                return NotFound();
            }
            // Id and ProjectId come from the row rather than the JSON, so the response carries the
            // database keys whatever the stored document holds.
            processObject.Id = sqlProcess.Id;
            processObject.ProjectId = sqlProcess.ProjectId;
            return processObject;
        }

        [HttpPut("{projectId}")]
        [ProducesResponseType(typeof(ProjectProcess), 200)]
        [ProducesResponseType(400)]
        public async Task<IActionResult> Put(int projectId, [FromBody] prireNo.Models.Process.ProjectProcess projectProcess)
        {
            var userId = User.FindFirstValue(ClaimTypes.NameIdentifier);
            if (userId is null || !await _permissionService.CanEditProjectAsync(userId, projectId)) return Forbid();
            // Timeouts are validated before any database lookup, and every error message is joined
            // with spaces into one detail string.
            var timeoutErrors = ProcessValidator.ValidateTimeouts(projectProcess);
            if (timeoutErrors.Count > 0)
            {
                return BadRequest(new ProblemDetails
                {
                    Status = 400,
                    Title = "Invalid step configuration.",
                    Detail = string.Join(" ", timeoutErrors)
                });
            }

            var targetProcess = await _context.Processes.FirstOrDefaultAsync(x => x.ProjectId == projectId);
            if (targetProcess == null)
            {
                return BadRequest(new ProblemDetails
                {
                    Status = 400,
                    Title = "Unable to update target process.",
                    Detail = "Target process does not exist."
                });
            }

            var project = await _context.Projects.FindAsync(projectId);
            if (project == null)
            {
                return BadRequest(new ProblemDetails
                {
                    Status = 400,
                    Title = "Unable to update project process.",
                    Detail = "Target project does not exist."
                });
            }

            // The previous document is deserialized before Json is overwritten, so the audit entry
            // can record the prior state.
            var oldSnapshot = JsonSerializer.Deserialize<ProjectProcess>(targetProcess.Json);
            targetProcess.Json = JsonSerializer.Serialize(projectProcess);
            await _context.SaveChangesAsync();
            // The audit entry is written only after SaveChangesAsync returns, so a save that
            // throws leaves no audit record.
            await _auditLog.LogAsync("Updated", "Process", projectId.ToString(),
                $"Process for project {project.Name}",
                new { Old = oldSnapshot, New = projectProcess });

            // The response is the request body after a serialize and deserialize round trip;
            // unlike GetAsync, it does not copy the row's Id and ProjectId onto the result.
            return Ok(JsonSerializer.Deserialize<ProjectProcess>(targetProcess.Json));
        }
    }
}
