/*
 * Exposes deployment endpoints: fetch one deployment, create a new one, and summarise a project's
 * deployments per environment. Each action first checks the caller's NameIdentifier claim against
 * the permission service and returns Forbid when the claim is missing or access is denied.
 * Creation then validates the license, the referenced rows and the project's progression order
 * before writing a Task, a Deployment and a DeploymentHistory row in that order, each saved
 * separately so the next row can use the generated key of the previous one. The summary is built
 * in memory from one query of the project's deployments and one of its releases.
 */
using prireNo.Data.Models;
using prireNo.Models.Deployment;
using prireNo.Models.Progressions;
using prireNo.Services.AuditLog;
using prireNo.Services.Authorization;
using prireNo.Services.Licensing;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using System.Security.Claims;
using System.Text.Json;

namespace prireNo.Controllers
{
    [ApiController]
    [Route("api/[controller]")]
    public class DeploymentController : ControllerBase
    {
        private readonly ILogger<DeploymentController> _logger;
        private readonly IHttpContextAccessor _contextAccessor;
        /// <summary>
        /// Database context shared by every action here for both reads and writes.
        /// </summary>
        private readonly pelvariaContext _context;
        private readonly IAuditLogService _auditLog;
        private readonly ILicenseService _licenseService;
        private readonly IPermissionService _permissionService;

        /// <summary>
        /// All dependencies are injected; the controller holds no other state.
        /// </summary>
        public DeploymentController(
            ILogger<DeploymentController> logger,
            IHttpContextAccessor contextAccessor,
            pelvariaContext context,
            IAuditLogService auditLog,
            ILicenseService licenseService,
            IPermissionService permissionService)
        {
            _logger = logger;
            _contextAccessor = contextAccessor;
            _context = context;
            _auditLog = auditLog;
            _licenseService = licenseService;
            _permissionService = permissionService;
        }

        [HttpGet("{id}")]
        [ProducesResponseType(StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status404NotFound)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        public async Task<ActionResult<Deployment>> GetAsync(int id)
        {
            // The deployment is loaded before the permission check because the project to check
            // comes from its ProjectId, so an unknown id gives NotFound without any permission
            // lookup.
            var deployment = await _context.Deployments
                .Include(d => d.Environment)
                .Include(d => d.Release)
                .Include(d => d.DeploymentHistories)
                .FirstOrDefaultAsync(d => d.Id == id);

            if (deployment == null)
            {
                return NotFound();
            }

            var userId = User.FindFirstValue(System.Security.Claims.ClaimTypes.NameIdentifier);
            if (userId == null || !await _permissionService.CanViewProjectAsync(userId, deployment.ProjectId))
            {
                return Forbid();
            }

            return deployment;
        }

        [HttpPost]
        [ProducesResponseType(typeof(Deployment), StatusCodes.Status201Created)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [ProducesResponseType(StatusCodes.Status403Forbidden)]
        public async Task<IActionResult> Post([FromBody] DeploymentModel deploymentModel)
        {
            var userId = User.FindFirstValue(System.Security.Claims.ClaimTypes.NameIdentifier);
            // Permission is checked per project and target environment before any other
            // validation.
            if (userId == null || !await _permissionService.CanDeployAsync(userId, deploymentModel.ProjectId, deploymentModel.EnvironmentId))
            {
                return Forbid();
            }

            // 1. Check license compliance
            var license = await _licenseService.GetValidatedLicenseAsync();
            // A non-compliant license stops creation before any reference is looked up.
            if (!license.IsCompliant)
            {
                return BadRequest(new ProblemDetails
                {
                    Status = StatusCodes.Status400BadRequest,
                    Title = "Unable to create a new deployment.",
                    Detail = "pelvaRia Server license is not configured, invalid, or expired."
                });
            }

            // 2. Validate references
            var targetProject = await _context.Projects.FindAsync(deploymentModel.ProjectId);
            if (targetProject == null)
            {
                return BadRequest(new ProblemDetails
                {
                    Status = StatusCodes.Status400BadRequest,
                    Title = "Unable to create a new deployment.",
                    Detail = "Referenced project does not exist."
                });
            }

            var targetEnvironment = await _context.Environments.FindAsync(deploymentModel.EnvironmentId);
            if (targetEnvironment == null)
            {
                return BadRequest(new ProblemDetails
                {
                    Status = StatusCodes.Status400BadRequest,
                    Title = "Unable to create a new deployment.",
                    Detail = "Referenced environment does not exist."
                });
            }

            var targetRelease = await _context.Releases.FindAsync(deploymentModel.ReleaseId);
            // A release that exists but belongs to a different project is rejected with the same
            // message as a missing one.
            if (targetRelease == null || targetRelease.ProjectId != targetProject.Id)
            {
                return BadRequest(new ProblemDetails
                {
                    Status = StatusCodes.Status400BadRequest,
                    Title = "Unable to create a new deployment.",
                    Detail = "Referenced release does not exist."
                });
            }

            // Validate progression order (enforces if a progression is assigned to the project)
            var progression = await _context.Progressions
                .AsNoTracking()
                .FirstOrDefaultAsync(p => p.Id == targetProject.ProgressionId);

            // When the project's ProgressionId matches no progression row, the order check is
            // skipped entirely and any environment may be targeted.
            if (progression != null)
            {
                // A Json value that deserializes to null is treated as an empty list, and an empty
                // list also skips the order check.
                var phases = JsonSerializer.Deserialize<List<ProgressionPhaseDto>>(progression.Json) ?? new List<ProgressionPhaseDto>();
                if (phases.Count > 0)
                {
                    // Phases are ranked by SortOrder, not by their position in the stored JSON;
                    // FindIndex returns the first ranked phase that lists the target environment.
                    var orderedPhases = phases.OrderBy(p => p.SortOrder).ToList();
                    
                    // Find phase containing current environment
                    var currentPhaseIndex = orderedPhases.FindIndex(p => p.EnvironmentIds.Contains(deploymentModel.EnvironmentId));
                    if (currentPhaseIndex < 0)
                    {
                        return BadRequest(new ProblemDetails
                        {
                            Status = StatusCodes.Status400BadRequest,
                            Title = "Unable to create a new deployment.",
                            Detail = $"Environment \"{targetEnvironment.Name}\" is not part of the project's progression \"{progression.Name}\"."
                        });
                    }

                    // Verify prior phases were successfully deployed
                    if (currentPhaseIndex > 0)
                    {
                        // Every earlier phase must already hold a successful history row for this
                        // same project and release in at least one of its environments. For phases
                        // A (env 10), B (envs 20, 21) and C (env 30), deploying to 30 gives index
                        // 2, so A needs a success in 10 and B in 20 or 21. The loop returns at the
                        // first phase that fails, in SortOrder order.
                        var priorPhases = orderedPhases.Take(currentPhaseIndex);
                        foreach (var priorPhase in priorPhases)
                        {
                            var hasSuccessfulDeployment = await _context.DeploymentHistories
                                .AnyAsync(dh => dh.ProjectId == deploymentModel.ProjectId &&
                                                dh.ReleaseId == deploymentModel.ReleaseId &&
                                                priorPhase.EnvironmentIds.Contains(dh.EnvironmentId) &&
                                                dh.TaskState == "Success");

                            if (!hasSuccessfulDeployment)
                            {
                                return BadRequest(new ProblemDetails
                                {
                                    Status = StatusCodes.Status400BadRequest,
                                    Title = "Unable to create a new deployment.",
                                    Detail = $"Release {targetRelease.Version} must be successfully deployed to phase \"{priorPhase.Name}\" before it can be deployed to \"{targetEnvironment.Name}\"."
                                });
                            }
                        }
                    }
                }
            }

            // 3. Create Task representing this deployment action
            var deploymentTask = new Data.Models.Task
            {
                Name = "Deploy",
                Description = $"Deploy {targetProject.Name} release {targetRelease.Version} to {targetEnvironment.Name}",
                EnvironmentId = targetEnvironment.Id,
                ProjectId = targetProject.Id,
                Queued = DateTimeOffset.UtcNow,
                State = "Queued"
            };

            // Saved immediately so the database assigns deploymentTask.Id, which the Deployment
            // and history rows below both reference.
            _context.Tasks.Add(deploymentTask);
            await _context.SaveChangesAsync();

            // 4. Create Deployment record, linked to task
            var deployment = new Deployment
            {
                ProjectId = targetProject.Id,
                EnvironmentId = targetEnvironment.Id,
                ReleaseId = targetRelease.Id,
                Created = DateTimeOffset.UtcNow,
                CreatedBy = User.Identity!.Name!,
                Json = "{}",
                TaskId = deploymentTask.Id
            };

            _context.Deployments.Add(deployment);
            // Saved before the history row so deployment.Id is populated for DeploymentId. The
            // three saves are separate calls, so if a later one throws, the rows saved earlier
            // remain.
            await _context.SaveChangesAsync();

            // 5. Create DeploymentHistory entry immediately so it appears in Releases-by-Phase views
            var history = new DeploymentHistory
            {
                DeploymentId = deployment.Id,
                ProjectId = targetProject.Id,
                ReleaseId = targetRelease.Id,
                ReleaseVersion = targetRelease.Version,
                EnvironmentId = targetEnvironment.Id,
                DeployedBy = User.Identity!.Name!,
                CreatedOn = DateTimeOffset.UtcNow,
                QueuedOn = deploymentTask.Queued,
                TaskState = "Queued",
                TaskId = deploymentTask.Id
            };

            // The row starts as Queued with the task's queue time, so it only satisfies the
            // progression check above once its TaskState becomes "Success".
            _context.DeploymentHistories.Add(history);
            await _context.SaveChangesAsync();

            // The audit entry is written only after all three rows are saved, keyed by the new
            // deployment id.
            await _auditLog.LogAsync(
                "Created",
                "Deployment",
                deployment.Id.ToString(),
                $"{targetProject.Name} v{targetRelease.Version} to {targetEnvironment.Name}",
                new { Project = targetProject.Name, Release = targetRelease.Version, Environment = targetEnvironment.Name, TaskId = deploymentTask.Id });

            // "Get" resolves to GetAsync because ASP.NET Core trims the Async suffix from action
            // names by default.
            return CreatedAtAction("Get", new { id = deployment.Id }, deployment);
        }

        /// <summary>
        /// Gets a summary of the latest and last successful deployment for each environment this project has been deployed to.
        /// Also returns up to 3 recently created releases that have NEVER been deployed to that environment.
        /// </summary>
        [HttpGet("SummaryForProject")]
        [ProducesResponseType(StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status404NotFound)]
        public async Task<ActionResult<IEnumerable<EnvironmentDeploymentSummary>>> GetDeploymentsSummaryForProject(int projectId)
        {
            // Unlike GetAsync, the permission check runs before the project lookup, so a caller
            // without view rights gets Forbid even for a nonexistent project id.
            var userId = User.FindFirstValue(System.Security.Claims.ClaimTypes.NameIdentifier);
            if (userId == null || !await _permissionService.CanViewProjectAsync(userId, projectId))
            {
                return Forbid();
            }

            // Used only to return NotFound; the project entity itself is not read further.
            var project = await _context.Projects.FindAsync(projectId);
            if (project == null)
            {
                return NotFound();
            }

            // Load deployments for this project sorted descending by created date
            var allProjectDeployments = await _context.Deployments
                .Include(d => d.Release)
                .Include(d => d.Environment)
                .Include(d => d.Task)
                .Where(d => d.ProjectId == projectId)
                .OrderByDescending(d => d.Created)
                .ToListAsync();

            // Load project releases
            var projectReleases = await _context.Releases
                .Where(r => r.ProjectId == projectId)
                .ToListAsync();

            // Gather distinct environments this project has been deployed to
            var deployedEnvs = allProjectDeployments
                .GroupBy(d => d.EnvironmentId)
                .Select(g => g.First().Environment)
                .ToList();

            // Only environments with at least one deployment of this project get a summary, so
            // environments never deployed to are absent from the result.
            var summaries = new List<EnvironmentDeploymentSummary>();

            foreach (var env in deployedEnvs)
            {
                // The list is already sorted newest first, so this filter keeps that order and the
                // first element is the most recent deployment here.
                var envDeployments = allProjectDeployments
                    .Where(d => d.EnvironmentId == env.Id)
                    .OrderByDescending(d => d.Created)
                    .ToList();

                var summary = new EnvironmentDeploymentSummary
                {
                    EnvironmentId = env.Id,
                    EnvironmentName = env.Name
                };

                // Every environment in the loop came from at least one deployment, so latest is
                // always found.
                var latest = envDeployments.FirstOrDefault();
                if (latest != null)
                {
                    // A deployment without a loaded Task reports an empty TaskState rather than
                    // null.
                    summary.LatestDeployment = new DeploymentSummaryEntry
                    {
                        DeploymentId = latest.Id,
                        ReleaseId = latest.ReleaseId,
                        ReleaseVersion = latest.Release.Version,
                        ProjectId = latest.ProjectId,
                        TaskState = latest.Task?.State ?? string.Empty,
                        DeploymentCreated = latest.Created
                    };

                    // This skips any deployment of the same release as the latest one, so it finds
                    // the most recent successful deployment of a different release. If releases 5,
                    // 5, 4 were deployed newest first and all succeeded, the entry shows release
                    // 4, even though release 5 also succeeded.
                    var lastSuccessful = envDeployments.FirstOrDefault(d => d.Task != null && d.Task.State == "Success" && d.ReleaseId != latest.ReleaseId);
                    if (lastSuccessful != null)
                    {
                        summary.LatestSuccessfulDeployment = new DeploymentSummaryEntry
                        {
                            DeploymentId = lastSuccessful.Id,
                            ReleaseId = lastSuccessful.ReleaseId,
                            ReleaseVersion = lastSuccessful.Release.Version,
                            ProjectId = lastSuccessful.ProjectId,
                            TaskState = lastSuccessful.Task!.State,
                            DeploymentCreated = lastSuccessful.Created
                        };
                    }

                    // Undeployed releases: created after the latest deployed release's created date, not deployed to this env
                    var deployedReleaseIds = envDeployments.Select(d => d.ReleaseId).Distinct().ToHashSet();
                    // The cutoff is the latest deployed release's own creation time, not the time
                    // it was deployed.
                    var latestDeployedReleaseCreated = latest.Release.Created;

                    // A release counts as pending only if it was never deployed here and was
                    // created after that cutoff; the three newest are kept. With release 5
                    // deployed latest, releases 6 and 7 appear when never deployed here, while an
                    // older, never-deployed release 3 does not.
                    var pendingReleases = projectReleases
                        .Where(r => !deployedReleaseIds.Contains(r.Id) && r.Created > latestDeployedReleaseCreated)
                        .OrderByDescending(r => r.Created)
                        .Take(3)
                        .Select(r => new UndeployedReleaseSummary
                        {
                            ReleaseId = r.Id,
                            ReleaseVersion = r.Version,
                            Created = r.Created
                        })
                        .ToList();

                    summary.RecentUndeployedReleases = pendingReleases;
                }

                // Summaries are added in the order of each environment's first appearance in the
                // newest-first list, so the environment with the most recent deployment comes
                // first.
                summaries.Add(summary);
            }

            return summaries;
        }
    }
}
