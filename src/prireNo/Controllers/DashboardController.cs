/*
 * Builds the newest deployment status for each project and environment pair and caches the
 * unfiltered list for fifteen seconds under one key that all callers share. Each request then
 * filters that list to the project ids the permission service returns for the caller. The list is
 * assembled in three steps: one grouped deployment query, Id-keyed lookups, then an in-memory
 * join. The cache is filled before the user check, so a request without a user id can still
 * populate it.
 */
using System.Security.Claims;
using prireNo.Data.Models;
using prireNo.Models;
using prireNo.Services.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;

namespace prireNo.Controllers;

[ApiController]
[Route("api/[controller]")]
public class DashboardController : ControllerBase
{
    private IMemoryCache _cache;
    private IPermissionService _permissionService;
    private readonly ILogger<DashboardController> _logger;
    private readonly IHttpContextAccessor _contextAccessor;
    private readonly pelvariaContext _context;

    public DashboardController(
        ILogger<DashboardController> logger,
        IHttpContextAccessor contextAccessor,
        pelvariaContext context,
        IMemoryCache cache,
        IPermissionService permissionService)
    {
        _cache = cache;
        _permissionService = permissionService;
        _logger = logger;
        _contextAccessor = contextAccessor;
        _context = context;
    }

    /// <summary>
    /// The key does not vary by user, so the cached list always holds every project. Per-user
    /// filtering must stay after the cache read.
    /// </summary>
    private const string DashboardCacheKey = "Dashboard_Latest";

    [HttpGet]
    [Route("LatestForAllProjects")]
    [ProducesResponseType(200)]
    public async System.Threading.Tasks.Task<ActionResult<IEnumerable<DashboardProjectDeploymentStatus>>> GetLatestForAllProjects()
    {
        if (!_cache.TryGetValue(DashboardCacheKey, out List<DashboardProjectDeploymentStatus>? all))
        {
            all = new List<DashboardProjectDeploymentStatus>();

            // 1. Get the latest deployment per project and environment, including its task
            var deployments = _context.Deployments
                .Include(t => t.Task)
                .GroupBy(t => new { t.ProjectId, t.EnvironmentId })
                .Select(grp => grp.OrderByDescending(t => t.Created).First())
                .ToList();

            // Only releases referenced by the chosen deployments are loaded, rather than the whole
            // Releases table.
            HashSet<int> deployedReleaseIds = deployments.Select(x => x.ReleaseId)
                .ToHashSet();

            // 2. Fetch "flat" lookups for the data we need
            var environments = _context.Environments.AsNoTracking()
                .ToDictionary(x => x.Id);
            // These lookups load entire tables keyed by Id. The indexers in the loop below throw
            // KeyNotFoundException if a deployment points at an id that is absent here.
            var projects = _context.Projects.AsNoTracking().ToDictionary(x => x.Id);
            var groups = _context.ProjectGroups.AsNoTracking().ToDictionary(x => x.Id);
            var releases = _context.Releases.AsNoTracking()
                .Where(r => deployedReleaseIds.Contains(r.Id))
                .ToDictionary(x => x.Id);

            // 3. "Stitch" them together in memory
            foreach (var d in deployments)
            {
                var project = projects[d.ProjectId];
                var group = groups[project.ProjectGroupId];

                all.Add(new DashboardProjectDeploymentStatus
                {
                    ProjectId = d.ProjectId,
                    ProjectName = project.Name,
                    ProjectGroupId = group.Id,
                    ProjectGroupName = group.Name,
                    DeploymentId = d.Id,
                    DeploymentCreated = d.Created,
                    EnvironmentId = d.EnvironmentId,
                    EnvironmentName = environments[d.EnvironmentId].Name,
                    ReleaseId = d.ReleaseId,
                    ReleaseVersion = releases[d.ReleaseId].Version,
                    TaskState = d.Task.State
                });
            }

            // The expiry is absolute, so a new deployment can take up to 15 seconds to show.
            // Permission changes apply at once because filtering happens outside the cache.
            _cache.Set(DashboardCacheKey, all, TimeSpan.FromSeconds(15));
        }

        var userId = User.FindFirstValue(System.Security.Claims.ClaimTypes.NameIdentifier);
        if (userId is null) return Forbid();

        var accessibleIds = await _permissionService.GetAccessibleProjectIdsAsync(userId);

        // A null result leaves the list unfiltered, so the caller sees every project. An empty set
        // hides all of them.
        if (accessibleIds != null)
        {
            // ToList builds a new list, so the shared cached instance is never narrowed for other
            // users.
            all = all.Where(d => accessibleIds.Contains(d.ProjectId)).ToList();
        }

        return Ok(all);
    }
}
