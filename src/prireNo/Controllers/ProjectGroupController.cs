/*
 * Serves create, read, update and delete endpoints for project groups, with each group's project
 * list trimmed to the projects the caller may view. GetAll keeps the full, unfiltered group list
 * in the memory cache for up to 60 seconds, and every read filters per caller through the
 * permission service, where a null set of ids means no restriction. Post, Put and Delete first
 * require a system administrator or manager, then save, write an audit entry and drop the cached
 * list so the next GetAll reloads from the database.
 */
using prireNo.Data.Models;
using prireNo.Services.Authorization;
using prireNo.Services.AuditLog;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Security.Claims;

namespace prireNo.Controllers
{
    [ApiController]
    [Route("api/[controller]")]
    public class ProjectGroupController : ControllerBase
    {
        /// <summary>
        /// Shared across requests: the cached list holds every group with all its projects, so it
        /// must never be handed to a caller without filtering.
        /// </summary>
        private readonly IMemoryCache memoryCache;
        private readonly IPermissionService permissionService;
        private readonly ILogger<ProjectGroupController> _logger;
        private readonly IHttpContextAccessor _contextAccessor;
        private readonly pelvariaContext _context;
        private readonly IAuditLogService _auditLog;
        /// <summary>
        /// Single key for the whole group list; each write action removes it after saving so the
        /// change is visible at once rather than after the expiry.
        /// </summary>
        private const string ProjectGroupsCacheKey = "ProjectGroups_All";

        public ProjectGroupController(ILogger<ProjectGroupController> logger, IHttpContextAccessor contextAccessor, pelvariaContext context, IAuditLogService auditLog, IMemoryCache cache, IPermissionService permissionService)
        {
            this.memoryCache = cache;
            this.permissionService = permissionService;
            _logger = logger;
            _contextAccessor = contextAccessor;
            _context = context;
            _auditLog = auditLog;
        }

        [HttpGet]
        [ProducesResponseType(200)]
        public async Task<IEnumerable<ProjectGroup>> GetAll()
        {
            // The caller's accessible project ids are fetched before the cache check because the
            // cached data is the same for every caller and filtering happens per request.
            var accessibleIds = await permissionService.GetAccessibleProjectIdsAsync(User.FindFirstValue(ClaimTypes.NameIdentifier)!);
            if (memoryCache.TryGetValue(ProjectGroupsCacheKey, out List<ProjectGroup> cached))
            {
                // The cached list is passed through the filter, which builds new group objects, so
                // one caller's view cannot shrink the shared entry.
                return WithAccessibleProjects(cached, accessibleIds);
            }

            // Loads every group with its projects, untracked and sorted by name; this whole list,
            // not a filtered one, is what gets cached.
            var projectGroups = _context.ProjectGroups
                .Include(x => x.Projects)
                .AsNoTracking()
                .OrderBy(x => x.Name)
                .ToList();

            // Expires 60 seconds after being stored; Post, Put and Delete remove it earlier.
            memoryCache.Set(ProjectGroupsCacheKey, projectGroups, TimeSpan.FromSeconds(60));
            return WithAccessibleProjects(projectGroups, accessibleIds);
        }

        /// <summary>
        /// Each group with only the projects the caller may view (null: all); the cached groups stay whole.
        /// </summary>
        private static IEnumerable<ProjectGroup> WithAccessibleProjects(List<ProjectGroup> projectGroups, HashSet<int>? accessibleIds) =>
            accessibleIds == null ? projectGroups : projectGroups.Select(x => new ProjectGroup { Id = x.Id, Name = x.Name, Description = x.Description, Projects = x.Projects.Where(p => accessibleIds.Contains(p.Id)).ToList() }).ToList();

        [HttpGet("{id}")]
        [ProducesResponseType(200)]
        [ProducesResponseType(404)]
        [ProducesResponseType(400)]
        public async Task<ActionResult<ProjectGroup>> GetAsync(int id)
        {
            // FindAsync returns a tracked entity, and its Projects is replaced below rather than
            // loaded through Include.
            var projectGroup = await _context.ProjectGroups.FindAsync(id);
            if (projectGroup == null)
            {
                return NotFound();
            }

            var accessibleIds = await permissionService.GetAccessibleProjectIdsAsync(User.FindFirstValue(ClaimTypes.NameIdentifier)!);
            // Projects are loaded separately by group id and filtered in the query. For example,
            // with accessible ids {3, 8}, a group holding projects 3, 5 and 8 returns only 3 and
            // 8. With null ids every project in the group is returned.
            projectGroup.Projects = _context.Projects.Where(x=>x.ProjectGroupId == id && (accessibleIds == null || accessibleIds.Contains(x.Id))).ToList();

            return projectGroup;
        }

        [HttpPost]
        [ProducesResponseType(typeof(ProjectGroup), 201)]
        [ProducesResponseType(400)]
        public async Task<IActionResult> Post([FromBody] ProjectGroup projectGroup)
        {
            // Get the authentication information from the controller
            string userId = User.FindFirstValue(ClaimTypes.NameIdentifier);
            // A missing user id claim or a caller who is neither administrator nor manager gets
            // 403 before any database work.
            if (userId == null || !await permissionService.IsSystemAdministratorOrManagerAsync(userId))
            {
                return Forbid();
            }

            // Name uniqueness is checked in the database with a plain equality comparison, so how
            // case is compared depends on the database collation.
            var existingProjectGroup = await _context.ProjectGroups.FirstOrDefaultAsync(x => x.Name.Equals(projectGroup.Name));
            if (existingProjectGroup == null)
            {
                await _context.ProjectGroups.AddAsync(projectGroup);
                await _context.SaveChangesAsync();
                // The audit entry is written only after SaveChangesAsync, so it records the Id
                // stored for the new group.
                await _auditLog.LogAsync("Created", "ProjectGroup", projectGroup.Id.ToString(), projectGroup.Name);
                // The cache is cleared after the save, not before, so a concurrent GetAll cannot
                // re-cache the list without the new group.
                memoryCache.Remove(ProjectGroupsCacheKey);
                return CreatedAtAction("Get", new { id = projectGroup.Id }, projectGroup);
            }
            else
            {
                return BadRequest(new ProblemDetails
                {
                    Status = StatusCodes.Status400BadRequest,
                    Title = "Unable to create a new project group.",
                    Detail = "A project group with the same name already exists."
                });
            }
        }

        /// <summary>
        /// With no route template, id binds from the query string, and the request body's own Id is
        /// ignored.
        /// </summary>
        [HttpPut]
        [ProducesResponseType(200)]
        [ProducesResponseType(400)]
        public async Task<ActionResult> Put(int id, [FromBody] ProjectGroup updatedModel)
        {
            // Get the authentication information from the controller
            string userId = User.FindFirstValue(ClaimTypes.NameIdentifier);
            if (userId == null || !await permissionService.IsSystemAdministratorOrManagerAsync(userId))
            {
                return Forbid();
            }

            var existingProjectGroup = await _context.ProjectGroups.FindAsync(id);

            if (existingProjectGroup == null)
            {
                // An unknown id returns 400, not 404.
                return BadRequest();
            }

            // Update the project group
            existingProjectGroup.Name = updatedModel.Name;
            existingProjectGroup.Description = updatedModel.Description;
            await _context.SaveChangesAsync();
            // The audit entry records the name after the update.
            await _auditLog.LogAsync("Updated", "ProjectGroup", existingProjectGroup.Id.ToString(), existingProjectGroup.Name);
            memoryCache.Remove(ProjectGroupsCacheKey);

            return Ok();
        }

        [HttpDelete]
        [ProducesResponseType(200)]
        [ProducesResponseType(400)]
        public async Task<ActionResult> Delete(int id)
        {
            // Get the authentication information from the controller
            string userId = User.FindFirstValue(ClaimTypes.NameIdentifier);
            if (userId == null || !await permissionService.IsSystemAdministratorOrManagerAsync(userId))
            {
                return Forbid();
            }

            var existingProjectGroup = await _context.ProjectGroups.FindAsync(id);

            if (existingProjectGroup == null)
            {
                return BadRequest();
            }

            // Check if there are any projects referencing this project group
            var projectCount = await _context.Projects.CountAsync(p => p.ProjectGroupId == id);

            // A group can be deleted only when no project points to it, so no project is left
            // referring to a removed group.
            if (projectCount == 0)
            {
                // Remove the project group if it is not referenced by any projects
                _context.ProjectGroups.Remove(existingProjectGroup);
                await _context.SaveChangesAsync();
                await _auditLog.LogAsync("Deleted", "ProjectGroup", existingProjectGroup.Id.ToString(), existingProjectGroup.Name);
                memoryCache.Remove(ProjectGroupsCacheKey);
                return Ok();
            }
            else
            {
                // Return a 400 Bad Request status with an error message if the project group is referenced by one or more projects
                return BadRequest(new ProblemDetails
                {
                    Status = StatusCodes.Status400BadRequest,
                    Title = "Unable to delete project group.",
                    Detail = "The project group is referenced by one or more projects."
                });
            }
        }
    }
}
