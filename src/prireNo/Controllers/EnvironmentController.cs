/*
 * Exposes create, read, update and delete endpoints for environments, pairing a short-lived
 * in-memory cache of the full list with per-user checks from the permission service. List reads
 * filter the cached list down to what the user may see, and single reads check view rights on the
 * id. Create, update and delete check management rights, write through the DbContext and record an
 * audit entry. They then remove the cache entry so the next list read reloads from the database.
 * The cache key is shared by all users, so filtering is applied after the cache lookup, never
 * inside the cached query.
 */
using System.Security.Claims;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using prireNo.Data.Models;
using prireNo.Services.AuditLog;
using Microsoft.AspNetCore.Identity;
using prireNo.DataProtection;
using Microsoft.Extensions.Caching.Memory;
using prireNo.Services.Authorization;

namespace prireNo.Controllers
{
  [ApiController]
  [Route("api/[controller]")]
  public class EnvironmentController : ControllerBase
  {
    private readonly ILogger<EnvironmentController> _logger;
    private readonly Microsoft.AspNetCore.Http.IHttpContextAccessor _contextAccessor;
    private readonly pelvariaContext _context;
    private readonly IAuditLogService _auditLog;
    private readonly IMemoryCache _cache;
    private readonly IPermissionService _permissionService;

    /// <summary>
    /// One key holds the whole name-ordered list for every user, and each mutating action removes
    /// it.
    /// </summary>
    private const string EnvironmentsCacheKey = "Environments_All";

    public EnvironmentController(
      ILogger<EnvironmentController> logger, 
    Microsoft.AspNetCore.Http.IHttpContextAccessor contextAccessor,
         pelvariaContext context,
         IAuditLogService auditLog,
      IMemoryCache cache,
      IPermissionService permissionService)
    {
      _cache = cache;
      _permissionService = permissionService;
      _logger = logger;
      _contextAccessor = contextAccessor;
      _context = context;
      _auditLog = auditLog;
    }

    [HttpGet]
    [ProducesResponseType(200)]
    public async Task<ActionResult<IEnumerable<Data.Models.Environment>>> GetAll()
    {
      // Use cached environments if available
      List<Data.Models.Environment> environments;
      // On a miss the list is loaded untracked, ordered by name and cached for an absolute 60
      // seconds, so changes made outside these actions can take up to that long to appear.
      if (!_cache.TryGetValue(EnvironmentsCacheKey, out List<Data.Models.Environment> cachedEnvironments))
      {
        environments = _context.Environments
            .AsNoTracking()
            .OrderBy(x => x.Name)
            .ToList();
        _cache.Set(EnvironmentsCacheKey, environments, TimeSpan.FromSeconds(60));
      }
      else
      {
        environments = cachedEnvironments;
      }

      // Filter based on user environment access
      var userId = User.FindFirstValue(System.Security.Claims.ClaimTypes.NameIdentifier);
      if (userId == null)
      {
        return Forbid();
      }

      // A null result means the user may see every environment, so the list is returned
      // unfiltered; otherwise ToList builds a new list, leaving the cached instance unchanged for
      // other requests.
      var accessibleIds = await _permissionService.GetAccessibleEnvironmentIdsAsync(userId);
      if (accessibleIds != null)
      {
        // User doesn't have access to all environments, filter the list
        environments = environments.Where(e => accessibleIds.Contains(e.Id)).ToList();
      }

      return Ok(environments);
    }

    [HttpGet("{id}")]
    [ProducesResponseType(200)]
    [ProducesResponseType(404)]
    [ProducesResponseType(403)]
    [ProducesResponseType(400)]
    public async Task<ActionResult<Data.Models.Environment>> GetAsync(int id)
    {
      // Check if user has access to this environment
      var userId = User.FindFirstValue(System.Security.Claims.ClaimTypes.NameIdentifier);
      // View rights are checked before the lookup, so a forbidden id gets 403 whether or not it
      // exists.
      if (userId == null || !await _permissionService.CanViewEnvironmentAsync(userId, id))
      {
        return Forbid();
      }

      // FindAsync looks up by primary key and can return an entity this context already tracks
      // without querying.
      var environment = await _context.Environments.FindAsync(id);

      if (environment == null)
        return NotFound();

      return environment;
    }

    // POST api/Environment
    [HttpPost]
    [ProducesResponseType(typeof(Data.Models.Environment), 201)]
    [ProducesResponseType(400)]
    [ProducesResponseType(403)]
    public async Task<IActionResult> Post([FromBody] Data.Models.Environment environment)
    {
      // Only users who can manage environments can create new ones
      var userId = User.FindFirstValue(System.Security.Claims.ClaimTypes.NameIdentifier);
      if (userId == null)
      {
        return Forbid();
      }

      // Creation has no existing id to check against, so it is gated by global standing instead:
      // system administrator, system manager, or the EnvironmentManager role.
      var permissions = await _permissionService.GetPermissionsAsync(userId);
      if (!permissions.IsSystemAdministrator && !permissions.IsSystemManager && !permissions.GlobalRoles.Contains("EnvironmentManager"))
      {
        return Forbid();
      }

      // A name already in use leads to the 400 below instead of a second row with the same name.
      var existing = await _context.Environments.FirstOrDefaultAsync(x => x.Name.Equals(environment.Name));
      if (existing == null)
      {
        // The server sets these fields itself and starts Json as an empty object, overwriting
        // whatever the client sent for them.
        environment.Created = DateTimeOffset.UtcNow;
        environment.CreatedBy = User.Identity?.Name;
        environment.Json = "{}";

        await _context.Environments.AddAsync(environment);
        await _context.SaveChangesAsync();
        // Logged after SaveChangesAsync, so the Id recorded is the one the save produced.
        await _auditLog.LogAsync("Created", "Environment", environment.Id.ToString(), environment.Name, new { environment.Name, environment.Description });

        // Invalidate cache
        _cache.Remove(EnvironmentsCacheKey);

        // The Location header points to the single-environment action for the new id.
        return CreatedAtAction("Get", new { id = environment.Id }, environment);
      }
      else
      {
        return BadRequest(new Microsoft.AspNetCore.Mvc.ProblemDetails
        {
          Status = 400,
          Title = "Unable to create a new environment.",
          Detail = "An environment with the same name already exists."
        });
      }
    }

    // PUT api/Environment
    [HttpPut]
    [ProducesResponseType(200)]
    [ProducesResponseType(400)]
    [ProducesResponseType(403)]
    public async Task<ActionResult> Put(int id, [FromBody] Data.Models.Environment updatedModel)
    {
      // The route template has no id, so id binds from the query string, as in PUT
      // api/Environment?id=5; an id inside the body is not used for the lookup.
      var userId = User.FindFirstValue(System.Security.Claims.ClaimTypes.NameIdentifier);
      if (userId == null || !await _permissionService.CanManageEnvironmentAsync(userId, id))
      {
        return Forbid();
      }

      var existingEnvironment = await _context.Environments.FindAsync(id);

      // A missing environment yields 400 here, not 404.
      if (existingEnvironment == null)
      {
        return BadRequest();
      }
      // Only Name and Description are copied; a null Name is rejected, while a null Description
      // clears the stored one.
      if (updatedModel.Name == null)
        return BadRequest();
      // Captured before the assignments so the audit entry can show both the old and the new
      // values.
      var oldSnapshot = new { existingEnvironment.Name, existingEnvironment.Description };
      existingEnvironment.Name = updatedModel.Name;
      existingEnvironment.Description = updatedModel.Description;
      await _context.SaveChangesAsync();
      await _auditLog.LogAsync("Updated", "Environment", existingEnvironment.Id.ToString(), existingEnvironment.Name, new { before = oldSnapshot, after = new { existingEnvironment.Name, existingEnvironment.Description } });

      // Invalidate cache
      _cache.Remove(EnvironmentsCacheKey);

      return Ok();
    }

    // DELETE api/Environment
    [HttpDelete]
    [ProducesResponseType(200)]
    [ProducesResponseType(400)]
    [ProducesResponseType(403)]
    public async Task<ActionResult> Delete(int id)
    {
      // Deletion needs the same management right as updating the given id.
      var userId = User.FindFirstValue(System.Security.Claims.ClaimTypes.NameIdentifier);
      if (userId == null || !await _permissionService.CanManageEnvironmentAsync(userId, id))
      {
        return Forbid();
      }

      var existingEnvironment = await _context.Environments.FindAsync(id);

      if (existingEnvironment == null)
      {
        return BadRequest();
      }
      // The snapshot is taken before Remove; the removed entity object still holds its Id and Name
      // after the save, which the audit call uses.
      var oldSnapshot = new { existingEnvironment.Name, existingEnvironment.Description };
      _context.Environments.Remove(existingEnvironment);

      await _context.SaveChangesAsync();
      await _auditLog.LogAsync("Deleted", "Environment", existingEnvironment.Id.ToString(), existingEnvironment.Name, new { before = oldSnapshot });

      // Invalidate cache
      _cache.Remove(EnvironmentsCacheKey);

      return Ok();
    }
  }
}
