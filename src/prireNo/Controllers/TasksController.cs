/*
 * Serves the task API: it fetches one task, lists every task, returns paged lists for each task
 * state, and cancels tasks. Project-level access comes from the permission service. Reads of a
 * single task check the caller only when the task has a project. List reads need a user id from
 * the NameIdentifier claim and then keep only project-less tasks and tasks in projects the service
 * reports as accessible. All paged endpoints share one pattern: build a filtered query, count it,
 * then take one fixed-size page from it. Cancel branches on the task's state, updating the task,
 * its deployment history and any pending manual intervention through the shared context, or
 * signalling the cancellation service, and then writes an audit entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;
using prireNo.Services.AuditLog;
using prireNo.Data.Models;
using prireNo.Models;
using prireNo.Services.TaskCancellation;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Task = prireNo.Data.Models.Task;
using prireNo.Services.Authorization;

namespace prireNo.Controllers
{
    /// <summary>
    /// The [controller] token resolves to "Tasks", so every action here sits under api/tasks.
    /// </summary>
    [Route("api/[controller]")]
    [ApiController]
    public class TasksController : ControllerBase
    {
        /// <summary>
        /// Answers whether a user may view a given project, and which project ids a user can
        /// access, where null means no restriction.
        /// </summary>
        private readonly IPermissionService _permissionService;


        private readonly ILogger<TasksController> _logger;
        private readonly IHttpContextAccessor _contextAccessor;
        /// <summary>
        /// The EF Core context behind Tasks, DeploymentHistories and ManualInterventions; edits to
        /// loaded entities persist only when SaveChangesAsync runs.
        /// </summary>
        private readonly pelvariaContext _context;
        /// <summary>
        /// Tracks in-flight tasks by id; Cancel asks it whether a task is registered and whether
        /// its steps have started before signalling it.
        /// </summary>
        private readonly ITaskCancellationService _taskCancellationService;
        private readonly IAuditLogService _auditLog;

        /// <summary>
        /// Rows per page for every paged endpoint; page N skips (N - 1) * _pageSize rows.
        /// </summary>
        private readonly int _pageSize;


        public TasksController(ILogger<TasksController> logger, 
            IHttpContextAccessor contextAccessor, 
            pelvariaContext context, 
            ITaskCancellationService taskCancellationService, 
            IAuditLogService auditLog,
            IPermissionService permissionService)
        {
            this._permissionService = permissionService;

            _logger = logger;
            _contextAccessor = contextAccessor;
            _context = context;
            _taskCancellationService = taskCancellationService;
            _auditLog = auditLog;
            // Fixed at 30; no constructor argument or setting changes it.
            _pageSize = 30;
        }

        // GET api/tasks/5
        [HttpGet("{id}")]
        [ProducesResponseType(200)]
        [ProducesResponseType(404)]
        [ProducesResponseType(400)]
        public async Task<ActionResult<Task>> GetAsync(int id)
        {
            // Include loads the Deployments collection so the returned task carries it;
            // FirstOrDefaultAsync yields null for an unknown id.
            var item = await _context.Tasks
                .Include(x => x.Deployments)
                .FirstOrDefaultAsync(x => x.Id == id);

            if (item == null)
            {
                // No task with this id, so the response is 404.
                return NotFound();
            }

            // Check if user can access this task's project
            if (item.ProjectId.HasValue)
            {
                // Null when the caller has no NameIdentifier claim; that case is treated as
                // forbidden.
                string userId = User.FindFirstValue(ClaimTypes.NameIdentifier);
                // The || short-circuits, so the permission service is never called with a null
                // user id.
                if (userId == null || !await _permissionService.CanViewProjectAsync(userId, item.ProjectId.Value))
                {
                    return Forbid();
                }
            }

            // Tasks without a ProjectId reach this point with no permission check, even for
            // callers with no user id.
            return item;
        }

        // GET api/tasks
        [HttpGet]
        [ProducesResponseType(200)]
        [ProducesResponseType(400)]
        public async Task<ActionResult<IEnumerable<Task>>> GetAll()
        {
            // Get in-progress tasks first, then queued tasks, then all other tasks by completion time
            var inProgressTasks = await _context.Tasks
                .Where(x => x.State == "InProgress")
                .OrderByDescending(x => x.Started)
                .ToListAsync();
            
            // Queued tasks follow in-progress ones, newest queue time first.
            var queuedTasks = await _context.Tasks
                .Where(x => x.State == "Queued")
                .OrderByDescending(x => x.Queued)
                .ToListAsync();

            // Every remaining state, terminal or otherwise, lands here, ordered by completion time
            // descending.
            var otherTasks = await _context.Tasks
                .Where(x => x.State != "Queued" && x.State != "InProgress")
                .OrderByDescending(x => x.Completed)
                .ToListAsync();

            // Concatenation fixes the response order as in-progress, then queued, then the rest;
            // the later Where keeps that order.
            var allTasks = new List<Task>();
            allTasks.AddRange(inProgressTasks);
            allTasks.AddRange(queuedTasks);
            allTasks.AddRange(otherTasks);

            // The claim check runs after the three loads; a caller without an id gets 403 and the
            // loaded lists are discarded.
            string userId = User.FindFirstValue(ClaimTypes.NameIdentifier);
            if (userId == null) return Forbid();

            // Filter by accessible projects
            HashSet<int> accessibleIds = await _permissionService.GetAccessibleProjectIdsAsync(userId);

            // A null set means no restriction and every task is returned; an empty set leaves only
            // project-less tasks.
            if (accessibleIds != null)
            {
                // Filtering happens in memory, on the already-loaded lists.
                allTasks = allTasks.Where(x => x.ProjectId == null || accessibleIds.Contains(x.ProjectId.Value)).ToList();
            }
            return Ok(allTasks);
        }

        // GET api/tasks/queued?pageNumber=1
        [HttpGet]
        [ProducesResponseType(200)]
        [ProducesResponseType(400)]
        [Route("queued")]
        public async Task<ActionResult<PagedResponseOffset<Task>>> GetQueued(int pageNumber)
        {
            // Page numbers start at 1; zero or negative values get a 400 with ProblemDetails.
            if (pageNumber <= 0)
            {
                return BadRequest(new ProblemDetails
                {
                    Status = 400,
                    Title = "Unable to process task fetching request.",
                    Detail = "Page number must be greater than 0."
                });
            }
            string userId = User.FindFirstValue(ClaimTypes.NameIdentifier);
            if (userId == null) return Forbid();

            // Captured by the query predicate below: when null, the first condition is true and no
            // project filter applies.
            HashSet<int> accessibleProjectIds = await _permissionService.GetAccessibleProjectIdsAsync(userId);

            // AsNoTracking returns read-only entities, since this endpoint never saves them.
            var baseQuery = _context.Tasks
                .AsNoTracking()
                .Where(x => x.State == "Queued")
                .Where(x => accessibleProjectIds == null || x.ProjectId == null || accessibleProjectIds.Contains(x.ProjectId.Value));

            // The total is counted on the filtered query before paging, so it reflects every
            // queued task the caller may see.
            var queuedTasksCount = await baseQuery.CountAsync();
            // Example: pageNumber 2 gives Skip(30).Take(30), which is rows 31 to 60 by newest
            // queue time; a page past the end returns an empty list with the real total.
            var queuedTasks = await baseQuery
                .OrderByDescending(x => x.Queued)
                .Skip((pageNumber - 1) * _pageSize)
                .Take(_pageSize)
                .ToListAsync();

            // Items, current page, page size and total count, in that order.
            return new PagedResponseOffset<Task>(queuedTasks, pageNumber, _pageSize, queuedTasksCount);
        }

        // GET api/tasks/running?pageNumber=1
        [HttpGet]
        [ProducesResponseType(200)]
        [ProducesResponseType(400)]
        [Route("running")]
        public async Task<ActionResult<PagedResponseOffset<Task>>> GetRunning(int pageNumber)
        {
            // Same validation, filtering and paging as GetQueued; only the state filter and sort
            // key differ.
            if (pageNumber <= 0)
            {
                return BadRequest(new ProblemDetails
                {
                    Status = 400,
                    Title = "Unable to process task fetching request.",
                    Detail = "Page number must be greater than 0."
                });
            }
            string userId = User.FindFirstValue(ClaimTypes.NameIdentifier);
            if (userId == null) return Forbid();

            HashSet<int> accessibleProjectIds = await _permissionService.GetAccessibleProjectIdsAsync(userId);

            var baseQuery = _context.Tasks
                .AsNoTracking()
                .Where(x => x.State == "InProgress")
                .Where(x => accessibleProjectIds == null || x.ProjectId == null || accessibleProjectIds.Contains(x.ProjectId.Value));

            // Counts every in-progress task visible to the caller, before paging.
            var runningTasksCount = await baseQuery.CountAsync();
            // Running tasks sort by start time, newest first.
            var runningTasks = await baseQuery
                .OrderByDescending(x => x.Started)
                .Skip((pageNumber - 1) * _pageSize)
                .Take(_pageSize)
                .ToListAsync();

            return new PagedResponseOffset<Task>(runningTasks, pageNumber, _pageSize, runningTasksCount);
        }

        // GET api/tasks/succeeded?pageNumber=1
        [HttpGet]
        [ProducesResponseType(200)]
        [ProducesResponseType(400)]
        [Route("succeeded")]
        public async Task<ActionResult<PagedResponseOffset<Task>>> GetSucceeded(int pageNumber)
        {
            // Same pattern as GetQueued, filtered to the "Success" state.
            if (pageNumber <= 0)
            {
                return BadRequest(new ProblemDetails
                {
                    Status = 400,
                    Title = "Unable to process task fetching request.",
                    Detail = "Page number must be greater than 0."
                });
            }
            string userId = User.FindFirstValue(ClaimTypes.NameIdentifier);
            if (userId == null) return Forbid();

            HashSet<int> accessibleProjectIds = await _permissionService.GetAccessibleProjectIdsAsync(userId);

            var baseQuery = _context.Tasks
                .AsNoTracking()
                .Where(x => x.State == "Success")
                .Where(x => accessibleProjectIds == null || x.ProjectId == null || accessibleProjectIds.Contains(x.ProjectId.Value));

            var completedTasksCount = await baseQuery.CountAsync();
            // Succeeded tasks sort by completion time, most recent first.
            var completedTasks = await baseQuery
                .OrderByDescending(x => x.Completed)
                .Skip((pageNumber - 1) * _pageSize)
                .Take(_pageSize)
                .ToListAsync();

            return new PagedResponseOffset<Task>(completedTasks, pageNumber, _pageSize, completedTasksCount);
        }

        // GET api/tasks/failed?pageNumber=1
        [HttpGet]
        [ProducesResponseType(200)]
        [ProducesResponseType(400)]
        [Route("failed")]
        public async Task<ActionResult<PagedResponseOffset<Task>>> GetFailed(int pageNumber)
        {
            // Same pattern as GetQueued, filtered to the "Failed" state.
            if (pageNumber <= 0)
            {
                return BadRequest(new ProblemDetails
                {
                    Status = 400,
                    Title = "Unable to process task fetching request.",
                    Detail = "Page number must be greater than 0."
                });
            }
            string userId = User.FindFirstValue(ClaimTypes.NameIdentifier);
            if (userId == null) return Forbid();

            HashSet<int> accessibleProjectIds = await _permissionService.GetAccessibleProjectIdsAsync(userId);

            var baseQuery = _context.Tasks
                .AsNoTracking()
                .Where(x => x.State == "Failed")
                .Where(x => accessibleProjectIds == null || x.ProjectId == null || accessibleProjectIds.Contains(x.ProjectId.Value));

            var failedTasksCount = await baseQuery.CountAsync();
            // Failed tasks sort by completion time, most recent first.
            var failedTasks = await baseQuery
                .OrderByDescending(x => x.Completed)
                .Skip((pageNumber - 1) * _pageSize)
                .Take(_pageSize)
                .ToListAsync();

            return new PagedResponseOffset<Task>(failedTasks, pageNumber, _pageSize, failedTasksCount);
        }

        // GET api/tasks/cancelled?pageNumber=1
        [HttpGet]
        [ProducesResponseType(200)]
        [ProducesResponseType(400)]
        [Route("cancelled")]
        public async Task<ActionResult<PagedResponseOffset<Task>>> GetCancelled(int pageNumber)
        {
            // Same pattern as GetQueued, filtered to the "Cancelled" state.
            if (pageNumber <= 0)
            {
                return BadRequest(new ProblemDetails
                {
                    Status = 400,
                    Title = "Unable to process task fetching request.",
                    Detail = "Page number must be greater than 0."
                });
            }
            string userId = User.FindFirstValue(ClaimTypes.NameIdentifier);
            if (userId == null) return Forbid();

            HashSet<int> accessibleProjectIds = await _permissionService.GetAccessibleProjectIdsAsync(userId);

            var baseQuery = _context.Tasks
                .AsNoTracking()
                .Where(x => x.State == "Cancelled")
                .Where(x => accessibleProjectIds == null || x.ProjectId == null || accessibleProjectIds.Contains(x.ProjectId.Value));

            var cancelledTasksCount = await baseQuery.CountAsync();
            // Cancelled tasks sort by completion time, most recent first.
            var cancelledTasks = await baseQuery
                .OrderByDescending(x => x.Completed)
                .Skip((pageNumber - 1) * _pageSize)
                .Take(_pageSize)
                .ToListAsync();

            return new PagedResponseOffset<Task>(cancelledTasks, pageNumber, _pageSize, cancelledTasksCount);
        }

        // POST api/tasks/{id}/cancel
        [HttpPost("{id}/cancel")]
        [ProducesResponseType(200)]
        [ProducesResponseType(404)]
        [ProducesResponseType(400)]
        public async Task<IActionResult> Cancel(int id)
        {
            // FindAsync looks up by primary key and returns a tracked entity, so later edits to it
            // are saved by SaveChangesAsync.
            var task = await _context.Tasks.FindAsync(id);
            if (task == null)
            {
                return NotFound();
            }

            // Verify user can view this task's project
            if (task.ProjectId.HasValue)
            {
                string userId = User.FindFirstValue(ClaimTypes.NameIdentifier);
                if (userId == null || !await _permissionService.CanViewProjectAsync(userId, task.ProjectId.Value))
                {
                    return Forbid();
                }
            }

            // Check if task is already in a terminal state
            if (task.State == "Cancelled" || task.State == "Success" || task.State == "Failed")
            {
                // Cancelled, Success and Failed cannot be cancelled again; the current state goes
                // in the error detail.
                return BadRequest(new ProblemDetails
                {
                    Status = 400,
                    Title = "Unable to cancel the task.",
                    Detail = $"Task is already in a terminal state: {task.State}."
                });
            }

            // Handle Queued tasks - can be cancelled directly
            if (task.State == "Queued")
            {
                // A queued task is cancelled in place; no duration is set in this branch.
                task.State = "Cancelled";
                task.Completed = DateTimeOffset.UtcNow;
                
                // For deployment tasks, also update the deployment history
                if (task.Name == "Deploy")
                {
                    // Only the first history row with this TaskId is updated, and a missing row is
                    // skipped silently.
                    var deploymentHistory = await _context.DeploymentHistories
                        .FirstOrDefaultAsync(x => x.TaskId == task.Id);
                    if (deploymentHistory != null)
                    {
                        deploymentHistory.TaskState = "Cancelled";
                        deploymentHistory.CompletedOn = task.Completed;
                    }
                }

                // One save commits the task and history changes together; if it throws, no audit
                // entry is written.
                await _context.SaveChangesAsync();
                _logger.LogInformation($"Task {id} cancelled while in Queued state.");

                // The audit entry uses the "Deployment" type label whatever the task's name.
                await _auditLog.LogAsync("Cancelled", "Deployment", task.Id.ToString(), task.Description, null);
                return Ok();
            }

            // Handle AwaitingManualApproval or Approved tasks
            if (task.State == "AwaitingManualApproval" || task.State == "Approved")
            {
                // Directly cancel the task
                task.State = "Cancelled";
                // One timestamp feeds both Completed and the duration below.
                task.Completed = DateTimeOffset.UtcNow;
                // Example: Started 10:00:00 and Completed 10:02:30.6 give 150.6 seconds, which
                // Convert.ToInt32 rounds to 151; with no Started value the duration is 0.
                task.DurationInSeconds = task.Started.HasValue ? Convert.ToInt32((task.Completed.Value - task.Started.Value).TotalSeconds) : 0;

                // Also cancel any pending manual intervention
                var pendingIntervention = await _context.ManualInterventions
                    .FirstOrDefaultAsync(x => x.TaskId == task.Id && x.State == "Pending");
                // Only the first pending intervention for the task is matched; others stay
                // Pending.
                if (pendingIntervention != null)
                {
                    pendingIntervention.State = "Cancelled";
                    // Takes a fresh UtcNow, so it can differ slightly from task.Completed.
                    pendingIntervention.CompletedOn = DateTimeOffset.UtcNow;
                }

                // Update deployment history if applicable
                if (task.Name == "Deploy")
                {
                    var deploymentHistory = await _context.DeploymentHistories
                        .FirstOrDefaultAsync(x => x.TaskId == task.Id);
                    if (deploymentHistory != null)
                    {
                        deploymentHistory.TaskState = "Cancelled";
                        deploymentHistory.CompletedOn = task.Completed;
                    }
                }

                // Saves the task, intervention and history changes in one call.
                await _context.SaveChangesAsync();
                _logger.LogInformation($"Task {id} cancelled while awaiting manual approval.");

                await _auditLog.LogAsync("Cancelled", "Deployment", task.Id.ToString(), task.Description, null);
                return Ok();
            }

            // Handle InProgress tasks - try to cancel via cancellation service
            if (task.State == "InProgress")
            {
                // Check if the task is registered with the cancellation service
                if (_taskCancellationService.IsRegistered(id))
                {
                    // For deployment tasks, check if steps have started
                    if (task.Name == "Deploy" && _taskCancellationService.HaveStepsStarted(id))
                    {
                        // Deploy tasks whose process steps have begun are refused; registered
                        // tasks with other names are always signalled.
                        return BadRequest(new ProblemDetails
                        {
                            Status = 400,
                            Title = "Unable to cancel the task.",
                            Detail = "Deployment process steps have already started executing."
                        });
                    }

                    // Attempt cancellation via the service
                    _taskCancellationService.Cancel(id);
                    // This branch sends only the signal; nothing is written to the database, so
                    // the row stays InProgress at this point.
                    _logger.LogInformation($"Cancellation signal sent for in-progress task {id}.");

                    // The audit entry is written when the signal is sent, not when the task
                    // actually stops.
                    await _auditLog.LogAsync("Cancelled", "Deployment", task.Id.ToString(), task.Description, null);
                    return Ok();
                }
                else
                {
                    // Task is InProgress but not registered with cancellation service
                    // Allow cancellation by updating the state directly
                    task.State = "Cancelled";
                    // Same updates as the approval branch, except there is no manual intervention
                    // lookup.
                    task.Completed = DateTimeOffset.UtcNow;
                    task.DurationInSeconds = task.Started.HasValue ? Convert.ToInt32((task.Completed.Value - task.Started.Value).TotalSeconds) : 0;

                    // Update deployment history if applicable
                    if (task.Name == "Deploy")
                    {
                        var deploymentHistory = await _context.DeploymentHistories
                            .FirstOrDefaultAsync(x => x.TaskId == task.Id);
                        if (deploymentHistory != null)
                        {
                            deploymentHistory.TaskState = "Cancelled";
                            deploymentHistory.CompletedOn = task.Completed;
                        }
                    }

                    // Persists the direct cancellation of an untracked in-progress task.
                    await _context.SaveChangesAsync();
                    _logger.LogInformation($"Task {id} cancelled directly (not tracked by cancellation service).");

                    await _auditLog.LogAsync("Cancelled", "Deployment", task.Id.ToString(), task.Description, null);
                    return Ok();
                }
            }

            // Unknown state
            return BadRequest(new ProblemDetails
            {
                Status = 400,
                Title = "Unable to cancel the task.",
                Detail = $"Task is in an unexpected state: {task.State}."
            });
        }
    }
}
