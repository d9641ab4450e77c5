/*
 * Returns the stored log entries of one task through an HTTP GET by task id. The handler looks the
 * task up in the database context and answers 404 when it is absent. For a task tied to a project,
 * it requires the caller's name-identifier claim and a view permission from the permission service
 * before reading anything. The entries come from the task logging service, and any exception it
 * throws becomes a 400 problem response.
 */
using System;

namespace prireNo.Controllers
{
    using System.Collections.Generic;
    using System.Security.Claims;
    using System.Threading.Tasks;
    using prireNo.Data.Models;
    using prireNo.Data.Models.Logs;
    using prireNo.Interfaces;
    using prireNo.Services.Authorization;
    using Microsoft.AspNetCore.Authorization;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.Extensions.Logging;
    using Task = prireNo.Data.Models.Task;

    /// <summary>
    /// API controller to read logs of tasks.
    /// </summary>
    [Route("api/[controller]")]
    [ApiController]
    public class TasksLogController : ControllerBase
    {
        private readonly ILogger<TasksLogController> _logger;
        private readonly ITaskLoggingService _taskLoggingService;
        private readonly pelvariaContext _context;
        private readonly IPermissionService _permissionService;

        public TasksLogController(ILogger<TasksLogController> logger, ITaskLoggingService taskLoggingService,
            pelvariaContext context, IPermissionService permissionService)
        {
            this._logger = logger;
            this._taskLoggingService = taskLoggingService;
            this._context = context;
            this._permissionService = permissionService;
        }


        /// <summary>
        /// Gets the task log.
        /// </summary>
        /// <param name="id">The task id.</param>
        /// <returns>Task with specified id.</returns>
        [HttpGet("{id}")]
        [ProducesResponseType(200)]
        [ProducesResponseType(404)]
        [ProducesResponseType(400)]
        [ProducesResponseType(403)]
        public async Task<ActionResult<List<TaskLogEntry>>> GetAsync(int id)
        {
            // FindAsync yields null when no task has this key, which the next check turns into a
            // 404.
            var task = await this._context.Tasks.FindAsync(id);
            
            if (task == null)
            {
                return NotFound();
            }

            // Check project permission for reading task logs
            if (task.ProjectId.HasValue)
            {
                // The claim is read only for project tasks; a task whose ProjectId is null skips
                // the whole permission check.
                var userId = User.FindFirstValue(System.Security.Claims.ClaimTypes.NameIdentifier);
                if (userId == null)
                {
                    // A caller without a name-identifier claim gets 403 here, not 401.
                    return Forbid();
                }

                if (!await this._permissionService.CanViewProjectAsync(userId, task.ProjectId.Value))
                {
                    return Forbid();
                }
            }

            try
            {
                // The awaited result from the service is returned as the response.
                return await this._taskLoggingService.TryGetTaskLog(task.Id);
            }
            catch (Exception)
            {
                // The caught exception is dropped, so the response body carries only the task id
                // and a fixed message.
                return BadRequest(new ProblemDetails()
                {
                    Status = 400, Title = "Unable to read task log.",
                    Detail = $"Referenced task log for task id {task.Id} does not exist. See server log for further details."
                });
            }
        }
    }
}
