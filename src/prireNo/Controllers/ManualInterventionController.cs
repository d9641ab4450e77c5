/*
 * Lets users list pending manual interventions and approve or reject them, gating reads on project
 * view rights and decisions on deploy rights for the task's project and environment. A decision
 * only applies to an intervention still in the Pending state; it then stamps the intervention,
 * moves the linked task and its deployment history to a matching state when they are found, saves
 * once, and afterwards appends a child entry to the task's log and writes an audit record. Approve
 * and Reject follow the same order and differ in the states written and in Reject also closing out
 * the task's timing and error details.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using prireNo.Data.Models;
using prireNo.Interfaces;

namespace prireNo.Controllers;

[ApiController]
[Route("api/[controller]")]
public class ManualInterventionController : ControllerBase
{
    private readonly ILogger<ManualInterventionController> _logger;
    private readonly IHttpContextAccessor _contextAccessor;
    private readonly pelvariaContext _context;
    private readonly ITaskLoggingService _taskLoggingService;
    private readonly prireNo.Services.AuditLog.IAuditLogService _auditLog;
    private prireNo.Services.Authorization.IPermissionService _permissionService;

    public ManualInterventionController(
        ILogger<ManualInterventionController> logger,
        IHttpContextAccessor contextAccessor,
        pelvariaContext context,
        ITaskLoggingService taskLoggingService,
        prireNo.Services.AuditLog.IAuditLogService auditLog,
        prireNo.Services.Authorization.IPermissionService permissionService)
    {
        _permissionService = permissionService;
        _logger = logger;
        _contextAccessor = contextAccessor;
        _context = context;
        _taskLoggingService = taskLoggingService;
        _auditLog = auditLog;
    }

    [HttpGet("pending")]
    [ProducesResponseType(200)]
    public async Task<ActionResult<List<ManualIntervention>>> GetPending([FromQuery] int? projectId)
    {
        // No NameIdentifier claim means there is no user to check rights for, so the request is
        // refused before any query.
        var userId = User.FindFirstValue(System.Security.Claims.ClaimTypes.NameIdentifier);
        if (userId == null) return Forbid();

        // With a projectId the view right is checked up front and the project filter runs in the
        // database.
        if (projectId.HasValue && !await _permissionService.CanViewProjectAsync(userId, projectId.Value))
            return Forbid();

        var query = _context.ManualInterventions
            .AsNoTracking()
            .Where(x => x.State == "Pending");

        if (projectId.HasValue)
        {
            query = query.Where(x => x.ProjectId == projectId.Value);
        }

        var interventions = await query.OrderByDescending(x => x.CreatedOn).ToListAsync();

        // Filter by project access when returning all pending items
        if (!projectId.HasValue)
        {
            // Without a projectId all pending rows are loaded, newest first, and then filtered in
            // memory to the projects this user can reach; a null result leaves the list
            // unfiltered, so every pending intervention is returned.
            var accessibleIds = await _permissionService.GetAccessibleProjectIdsAsync(userId);
            if (accessibleIds != null)
                interventions = interventions.Where(i => accessibleIds.Contains(i.ProjectId)).ToList();
        }

        return Ok(interventions);
    }

    [HttpGet("task/{taskId}")]
    [ProducesResponseType(200)]
    [ProducesResponseType(404)]
    public async Task<ActionResult<ManualIntervention>> GetByTask(int taskId)
    {
        // Only Pending interventions are considered, so a task whose interventions are all decided
        // yields 404. The existence check runs before the permission check, so a missing item
        // gives 404 and one the user cannot view gives 403.
        var intervention = await _context.ManualInterventions
            .AsNoTracking()
            .FirstOrDefaultAsync(x => x.TaskId == taskId && x.State == "Pending");

        if (intervention == null) return NotFound();

        var userId = User.FindFirstValue(System.Security.Claims.ClaimTypes.NameIdentifier);
        if (userId == null || !await _permissionService.CanViewProjectAsync(userId, intervention.ProjectId))
            return Forbid();

        return Ok(intervention);
    }

    [HttpPost("{id}/approve")]
    [ProducesResponseType(200)]
    [ProducesResponseType(404)]
    [ProducesResponseType(400)]
    public async Task<IActionResult> Approve(int id, [FromBody] ManualInterventionResponse response)
    {
        // FindAsync returns a tracked entity, so the changes made below are written by
        // SaveChangesAsync.
        var intervention = await _context.ManualInterventions.FindAsync(id);
        if (intervention == null) return NotFound();

        var userId = User.FindFirstValue(System.Security.Claims.ClaimTypes.NameIdentifier);
        // When the task row is missing, the environment id falls back to 0 for the deploy check.
        var environmentId = (await _context.Tasks.FindAsync(intervention.TaskId))?.EnvironmentId ?? 0;
        if (userId == null || !await _permissionService.CanDeployAsync(userId, intervention.ProjectId, environmentId))
            return Forbid();

        // Blocks a second decision: an intervention already Approved or Rejected gets 400 with its
        // current state in the detail; this runs only after the deploy check has passed.
        if (intervention.State != "Pending")
            return BadRequest(new Microsoft.AspNetCore.Mvc.ProblemDetails
            {
                Status = 400,
                Title = "Unable to approve the intervention.",
                Detail = $"Intervention is already in state: {intervention.State}."
            });

        // Display name recorded on the intervention and in both logs; it falls back to "Unknown"
        // when the identity has no name.
        var currentUser = _contextAccessor.HttpContext?.User?.Identity?.Name ?? "Unknown";

        intervention.State = "Approved";
        intervention.CompletedOn = DateTimeOffset.UtcNow;
        intervention.CompletedBy = currentUser;
        intervention.Notes = response?.Notes;

        // Finds the same task as above; EF returns the instance it already tracks, so the State
        // change is saved together with the intervention.
        var task = await _context.Tasks.FindAsync(intervention.TaskId);
        if (task != null)
        {
            task.State = "Approved";
        }

        // Only the first deployment for the task and the first history row for that deployment are
        // updated; if either is missing, the intervention and task are still saved.
        var deployment = await _context.Deployments.FirstOrDefaultAsync(x => x.TaskId == intervention.TaskId);
        if (deployment != null)
        {
            var deploymentHistory = await _context.DeploymentHistories.FirstOrDefaultAsync(x => x.DeploymentId == deployment.Id);
            if (deploymentHistory != null)
            {
                deploymentHistory.TaskState = "Approved";
            }
        }

        // Saving happens before the task log and audit writes, so the decision is stored even if
        // those later calls fail.
        await _context.SaveChangesAsync();

        await AppendToTaskLog(intervention.TaskId, new Data.Models.Logs.TaskLogEntry
        {
            Id = Guid.NewGuid().ToString(),
            Title = $"Manual approval for step [{intervention.StepName}] — Approved by {currentUser}",
            Started = DateTimeOffset.UtcNow,
            Ended = DateTimeOffset.UtcNow,
            Status = "Success",
            TaskLogEntryChildren = new List<Data.Models.Logs.TaskLogEntry>(),
            TaskLogEntryElements = new List<Data.Models.Logs.TaskLogEntryElement>
            {
                new()
                {
                    Id = Guid.NewGuid().ToString(),
                    Details = $"Approved by {currentUser}. Notes: {response?.Notes ?? "None"}",
                    OccurredAt = DateTimeOffset.UtcNow,
                    Severity = "Success"
                }
            }
        });

        _logger.LogInformation($"Manual intervention {id} approved by {currentUser} for task {intervention.TaskId}.");

        // The audit record is written last, keyed by the intervention id as a string.
        await _auditLog.LogAsync("Approved", "ManualIntervention", id.ToString(), $"Step [{intervention.StepName}] approved by {currentUser}");
        return Ok();
    }

    [HttpPost("{id}/reject")]
    [ProducesResponseType(200)]
    [ProducesResponseType(404)]
    [ProducesResponseType(400)]
    public async Task<IActionResult> Reject(int id, [FromBody] ManualInterventionResponse response)
    {
        var intervention = await _context.ManualInterventions.FindAsync(id);
        if (intervention == null) return NotFound();

        var userId = User.FindFirstValue(System.Security.Claims.ClaimTypes.NameIdentifier);
        var environmentId = (await _context.Tasks.FindAsync(intervention.TaskId))?.EnvironmentId ?? 0;
        if (userId == null || !await _permissionService.CanDeployAsync(userId, intervention.ProjectId, environmentId))
            return Forbid();

        if (intervention.State != "Pending")
            return BadRequest(new Microsoft.AspNetCore.Mvc.ProblemDetails
            {
                Status = 400,
                Title = "Unable to reject the intervention.",
                Detail = $"Intervention is already in state: {intervention.State}."
            });

        var currentUser = _contextAccessor.HttpContext?.User?.Identity?.Name ?? "Unknown";

        intervention.State = "Rejected";
        intervention.CompletedOn = DateTimeOffset.UtcNow;
        intervention.CompletedBy = currentUser;
        intervention.Notes = response?.Notes;

        // Rejection fails the task outright and fills in its completion time, duration and error
        // text.
        var task = await _context.Tasks.FindAsync(intervention.TaskId);
        if (task != null)
        {
            task.State = "Failed";
            task.Completed = DateTimeOffset.UtcNow;
            // Duration is whole seconds from Started to Completed, e.g. started 10:00:00 and
            // completed 10:02:30 gives 150; with no Started time it is 0.
            task.DurationInSeconds = task.Started.HasValue
                ? Convert.ToInt32((task.Completed.Value - task.Started.Value).TotalSeconds)
                : 0;
            task.ErrorDetails = $"Manual intervention for step [{intervention.StepName}] was rejected by {currentUser}.";
        }

        var deployment = await _context.Deployments.FirstOrDefaultAsync(x => x.TaskId == intervention.TaskId);
        if (deployment != null)
        {
            var deploymentHistory = await _context.DeploymentHistories.FirstOrDefaultAsync(x => x.DeploymentId == deployment.Id);
            if (deploymentHistory != null)
            {
                deploymentHistory.TaskState = "Failed";
                // Uses the task's Completed time, or null when the task row was not found.
                deploymentHistory.CompletedOn = task?.Completed;
            }
        }

        await _context.SaveChangesAsync();

        await AppendToTaskLog(intervention.TaskId, new Data.Models.Logs.TaskLogEntry
        {
            Id = Guid.NewGuid().ToString(),
            Title = $"Manual approval for step [{intervention.StepName}] — Rejected by {currentUser}",
            Started = DateTimeOffset.UtcNow,
            Ended = DateTimeOffset.UtcNow,
            Status = "Failed",
            TaskLogEntryChildren = new List<Data.Models.Logs.TaskLogEntry>(),
            TaskLogEntryElements = new List<Data.Models.Logs.TaskLogEntryElement>
            {
                new()
                {
                    Id = Guid.NewGuid().ToString(),
                    Details = $"Rejected by {currentUser}. Notes: {response?.Notes ?? "None"}",
                    OccurredAt = DateTimeOffset.UtcNow,
                    Severity = "Failed"
                }
            }
        });

        _logger.LogInformation($"Manual intervention {id} rejected by {currentUser} for task {intervention.TaskId}.");

        await _auditLog.LogAsync("Rejected", "ManualIntervention", id.ToString(), $"Step [{intervention.StepName}] rejected by {currentUser}");
        return Ok();
    }

    /// <summary>
    /// Attaches the decision under the first top-level entry of the task's log and pushes that
    /// entry's Ended time to now; if the log is null or empty, the entry is dropped and nothing is
    /// written.
    /// </summary>
    private async System.Threading.Tasks.Task AppendToTaskLog(int taskId, Data.Models.Logs.TaskLogEntry childEntry)
    {
        var taskLog = await _taskLoggingService.TryGetTaskLog(taskId);
        var topLevelEntry = taskLog?.FirstOrDefault();

        if (topLevelEntry != null)
        {
            // Creates the children list when the stored entry has none, so Add does not fail on
            // null.
            topLevelEntry.TaskLogEntryChildren ??= new List<Data.Models.Logs.TaskLogEntry>();
            topLevelEntry.TaskLogEntryChildren.Add(childEntry);
            topLevelEntry.Ended = DateTimeOffset.UtcNow;

            await _taskLoggingService.TryAddTaskLogEntry(topLevelEntry);
        }
    }
}

/// <summary>
/// Notes are optional; a null response or null Notes is stored as null on the intervention and
/// shown as "None" in the task log.
/// </summary>
public class ManualInterventionResponse
{
    public string? Notes { get; set; }
}
