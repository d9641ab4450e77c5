/*
 * Provides an HTTP API for listing, reading, creating, updating and deleting progressions. Each
 * progression is stored as a row whose ordered phases are held as a JSON string in its Json
 * column. Post, Put and Delete first call RequireManagerAccess and return Forbid when it fails.
 * Post and Put then run ValidateModel before touching the database. Each write saves its changes
 * before writing an audit log entry, so an entry is only written after a save that did not throw,
 * and it can use the saved row's Id. Both read endpoints deserialize the Json column on every
 * request to count or return the phases.
 */
using System.Security.Claims;
using System.Text.Json;
using prireNo.Data.Models;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Server.HttpSys;
using prireNo.Services.Authorization;
using Microsoft.AspNetCore.Mvc;
using prireNo.Models;
using prireNo.Services.AuditLog;
using Microsoft.EntityFrameworkCore;
using prireNo.Models.Progressions;

namespace prireNo.Controllers
{
    [ApiController]
    [Route("api/[controller]")]
    public class ProgressionController : ControllerBase
    {
        /// <summary>
        /// Permission lookups that RequireManagerAccess uses to gate the three write endpoints.
        /// </summary>
        private readonly IPermissionService _permissionService;
        private readonly ILogger<ProgressionController> _logger;
        /// <summary>
        /// EF Core context through which Progressions, Projects and Environments are all queried.
        /// </summary>
        private readonly pelvariaContext _context;
        private readonly IAuditLogService _auditLog;
        /// <summary>
        /// Page size for GetAll, fixed at 30 in the constructor; both the Skip/Take offset and the
        /// paged response use it.
        /// </summary>
        private readonly int _pageSize;

        public ProgressionController(
            ILogger<ProgressionController> logger,
            pelvariaContext context,
            IAuditLogService auditLog,
            IPermissionService permissionService)
        {
            _permissionService = permissionService;
            _logger = logger;
            _context = context;
            _auditLog = auditLog;
            _pageSize = 30;
        }

        /// <summary>
        /// Check if the current user is a system administrator or a manager.
        /// </summary>
        /// <returns>True if the current user is a system administrator or a manager, false otherwise.</returns>
        private async Task<bool> RequireManagerAccess()
        {
            // Reads the NameIdentifier claim. A request without that claim yields null, and the
            // method then returns false without calling the permission service.
            var userId = User.FindFirstValue(System.Security.Claims.ClaimTypes.NameIdentifier);
            bool hasAccess = userId is not null;

            // userId! is safe to pass here because hasAccess is only true when the claim was
            // found.
            if (hasAccess) hasAccess = await _permissionService.IsSystemAdministratorOrManagerAsync(userId!);

            return hasAccess;
        }

        /// <summary>
        /// Get all progressions that contain the specified name.
        /// </summary>
        /// <param name="pageNumber">Page number of the record requested.</param>
        /// <param name="containsName">(Optional) The name to search for.</param>
        /// <returns>A page of progressions if successful, BadRequest if the page number is invalid.</returns>
        [HttpGet]
        [ProducesResponseType(200)]
        [ProducesResponseType(400)]
        public async Task<ActionResult<PagedResponseOffset<ProgressionListItemDto>>> GetAll(int pageNumber, string containsName = "")
        {
            // Page numbers start at 1; zero or a negative value would give a negative Skip offset
            // below.
            if (pageNumber <= 0) 
            {
                return BadRequest(new ProblemDetails
                {
                    Status = 400,
                    Title = "Unable to process progression fetching request.",
                    Detail = "Page number must be greater than 0."
                });
            }

            // No tracking is needed because the rows are only projected into DTOs and never saved.
            var query = _context.Progressions.AsNoTracking().AsQueryable();

            // Blank or whitespace-only search text means no filter, so every progression is
            // listed.
            if (!string.IsNullOrWhiteSpace(containsName))
            {
                query = query.Where(x => x.Name.Contains(containsName));
            }

            // The count runs after the name filter but before paging, so totalRecords is the size
            // of the whole filtered set, not of one page.
            int totalRecords = await query.CountAsync();

            // Rows come newest first. For example, pageNumber 3 skips (3-1)*30 = 60 rows and takes
            // rows 61 to 90. A page past the end returns an empty list with the same total.
            var progressions = await query
                .OrderByDescending(x => x.CreatedOn)
                .Skip((pageNumber - 1) * _pageSize)
                .Take(_pageSize)
                .ToListAsync();

            // This projection runs in memory after ToListAsync, because JSON parsing cannot be
            // translated into the database query. Each row's Json is parsed only to count its
            // phases.
            var items = progressions.Select(p =>
            {
                // If Json holds the JSON literal null, Deserialize returns null and PhaseCount
                // falls back to 0. Malformed JSON throws a JsonException instead.
                var phases = JsonSerializer.Deserialize<List<ProgressionPhaseDto>>(p.Json);
                return new ProgressionListItemDto
                {
                    Id = p.Id,
                    Name = p.Name,
                    Description = p.Description,
                    PhaseCount = phases?.Count ?? 0,
                    CreatedOn = p.CreatedOn
                };
            }).ToList();

            return new PagedResponseOffset<ProgressionListItemDto>(items, pageNumber, _pageSize, totalRecords);
        }

        /// <summary>
        /// Get a progression by its id, including full phase details.
        /// </summary>
        /// <param name="id">Identifier of the requested progression.</param>
        /// <returns>ProgressionDetailDto if successful, NotFound if not found.</returns>
        [HttpGet("{id}")]
        [ProducesResponseType(200)]
        [ProducesResponseType(404)]
        [ActionName("GetAsync")]
        public async Task<ActionResult<ProgressionDetailDto>> GetAsync(int id)
        {
            // Read-only lookup; nothing is saved here, so the entity is not tracked.
            var progression = await _context.Progressions
                .AsNoTracking()
                .FirstOrDefaultAsync(x => x.Id == id);

            if (progression == null) return NotFound();

            // A null result from a stored JSON null is replaced by an empty list, so Phases in the
            // response is never null.
            var phases = JsonSerializer.Deserialize<List<ProgressionPhaseDto>>(progression.Json)
                ?? new List<ProgressionPhaseDto>();

            return new ProgressionDetailDto
            {
                Id = progression.Id,
                Name = progression.Name,
                Description = progression.Description,
                CreatedOn = progression.CreatedOn,
                Phases = phases
            };
        }

        /// <summary>
        /// Create a new progression.
        /// </summary>
        /// <param name="model">The progression payload containing name, description, and ordered phases.</param>
        /// <returns>201 Created if successful, BadRequest if validation fails.</returns>
        [HttpPost]
        [ProducesResponseType(201)]
        [ProducesResponseType(400)]
        public async Task<ActionResult> Post([FromBody] ProgressionCreateUpdateModel model)
        {
            // Permission is checked before validation, so a caller without access gets 403 even
            // when the body is invalid.
            if (!await RequireManagerAccess()) return Forbid();

            var validateResult = await ValidateModel(model);
            if (validateResult != null) return validateResult;

            // Progression names must be unique. Name has already passed ValidateModel, so it is
            // non-blank here.
            bool exists = await _context.Progressions.FirstOrDefaultAsync(x => x.Name == model.Name) != null;
            
            if (exists)
            {
                return BadRequest(new ProblemDetails
                {
                    Status = 400,
                    Title = "Unable to create progression.",
                    Detail = "A progression with this name already exists."
                });
            }

            // Phases are serialized in the order they were submitted, which is how phase order is
            // kept. CreatedOn is set in UTC.
            var progression = new Progression
            {
                Name = model.Name,
                Description = model.Description,
                CreatedOn = DateTimeOffset.UtcNow,
                Json = JsonSerializer.Serialize(model.Phases)
            };

            _context.Progressions.Add(progression);
            // Saving first fills in the generated Id, which the log message, the audit entry and
            // the Location header all use.
            await _context.SaveChangesAsync();

            _logger.LogInformation("Progression '{Name}' created.", progression.Name);

            // A creation has nothing to compare against, so the audit payload records only the
            // submitted values under New.
            await _auditLog.LogAsync("Created", "Progression", progression.Id.ToString(), progression.Name, new
            {
                New = new
                {
                    model.Name,
                    model.Description,
                    model.Phases
                }
            });

            // Returns 201 with a Location header pointing at GetAsync for the new id. PhaseCount
            // is taken from the model, which ValidateModel guarantees is non-empty.
            return CreatedAtAction(nameof(GetAsync), new { id = progression.Id }, new ProgressionListItemDto
            {
                Id = progression.Id,
                Name = progression.Name,
                Description = progression.Description,
                PhaseCount = model.Phases.Count,
                CreatedOn = progression.CreatedOn
            });
        }

        /// <summary>
        /// Update an existing progression by its id.
        /// </summary>
        /// <param name="id">The progression id.</param>
        /// <param name="model">Updated progression details (name, description, phases).</param>
        /// <returns>Ok if update is successful, BadRequest if an error occurs, NotFound if the progression does not exist.</returns>
        [HttpPut("{id}")]
        [ProducesResponseType(200)]
        [ProducesResponseType(404)]
        [ProducesResponseType(400)]
        public async Task<ActionResult> Put(int id, [FromBody] ProgressionCreateUpdateModel model)
        {
            if (!await RequireManagerAccess()) return Forbid();

            var validateResult = await ValidateModel(model);
            if (validateResult != null) return validateResult;

            // FindAsync returns a tracked entity, so assigning its properties below is enough for
            // SaveChangesAsync to write them.
            var progression = await _context.Progressions.FindAsync(id);
            if (progression == null) return NotFound();

            // The row being edited is excluded, so keeping the current name is allowed. For
            // example, saving progression 5 under its own name passes this check.
            bool exists = await _context.Progressions
                .FirstOrDefaultAsync(x => x.Name == model.Name && x.Id != id) != null;

            if (exists)
            {
                return BadRequest(new ProblemDetails
                {
                    Status = 400,
                    Title = "Unable to update progression.",
                    Detail = "Another progression with this name already exists."
                });
            }

            // Capture old snapshot before mutation
            var oldPhases = JsonSerializer.Deserialize<List<ProgressionPhaseDto>>(progression.Json);
            // The anonymous object copies the current string references, so reassigning the
            // entity's properties below leaves this snapshot unchanged.
            var oldSnapshot = new { progression.Name, progression.Description, Phases = oldPhases };

            progression.Name = model.Name;
            progression.Description = model.Description;
            // The phase list is replaced as a whole; nothing from the old list is merged in.
            progression.Json = JsonSerializer.Serialize(model.Phases);

            await _context.SaveChangesAsync();

            // Write audit entry after successful SaveChangesAsync
            await _auditLog.LogAsync("Updated", "Progression", progression.Id.ToString(), progression.Name, new
            {
                Old = oldSnapshot,
                New = new
                {
                    model.Name,
                    model.Description,
                    model.Phases
                }
            });

            // Returns 200 with no body, unlike Post, which returns the created item.
            return Ok();
        }

        /// <summary>
        /// Delete an existing progression by its id.
        /// Blocked if any project is currently using this progression.
        /// </summary>
        /// <param name="id">The progression id.</param>
        /// <returns>Ok if deleted successfully, NotFound if it does not exist, BadRequest if in use.</returns>
        [HttpDelete("{id}")]
        [ProducesResponseType(200)]
        [ProducesResponseType(404)]
        [ProducesResponseType(400)]
        public async Task<ActionResult> Delete(int id)
        {
            if (!await RequireManagerAccess()) return Forbid();
            
            var progression = await _context.Progressions.FindAsync(id);
            
            if (progression == null) return NotFound();

            // Only Id and Name are fetched, because they are used just for the error message and
            // the projects extension.
            var inUseProjects = await _context.Projects
                .Where(p => p.ProgressionId == id)
                .Select(p => new { p.Id, p.Name })
                .ToListAsync();

            // Deletion is refused while any project still references this progression. For
            // example, two projects A and B produce "used by 2 project(s): A, B." and list their
            // ids and names under the projects extension.
            if (inUseProjects.Count > 0)
            {
                var projectNames = inUseProjects.Select(p => p.Name).ToList();
                return BadRequest(new ProblemDetails
                {
                    Status = 400,
                    Title = "Unable to delete progression.",
                    Detail = $"This progression is currently used by {inUseProjects.Count} project(s): {string.Join(", ", projectNames)}. " +
                             "Reassign them to a different progression before deleting.",
                    Extensions = { ["projects"] = inUseProjects }
                });
            }

            // Capture old snapshot
            var oldPhases = JsonSerializer.Deserialize<List<ProgressionPhaseDto>>(progression.Json);
            // The snapshot is taken before Remove, so the audit entry keeps the content of the
            // deleted progression.
            var oldSnapshot = new { progression.Name, progression.Description, Phases = oldPhases };

            _context.Progressions.Remove(progression);
            await _context.SaveChangesAsync();

            _logger.LogInformation("Progression '{Name}' deleted.", progression.Name);

            // The removed entity object still holds its Id and Name after the save, so both are
            // available for the audit entry.
            await _auditLog.LogAsync("Deleted", "Progression", progression.Id.ToString(), progression.Name, new { Deleted = oldSnapshot });

            return Ok();
        }

        // ------------------------------------------------------------------
        // Validation
        // ------------------------------------------------------------------

        /// <summary>
        /// Validates the shape of the model and also enforces environment ID referential integrity.
        /// </summary>
        private async Task<ActionResult?> ValidateModel(ProgressionCreateUpdateModel model)
        {
            // Checks run in order, and the first failure is returned as a 400; a null return means
            // the model is valid.
            if (string.IsNullOrWhiteSpace(model.Name))
                return BadRequest(new ProblemDetails { Status = 400, Title = "Unable to save progression.", Detail = "Name is required." });

            if (model.Phases == null || model.Phases.Count == 0)
                return BadRequest(new ProblemDetails { Status = 400, Title = "Unable to save progression.", Detail = "At least one phase is required." });

            // The position in the error message is zero-based. For example, a blank name on the
            // second phase reports "position 1".
            for (int i = 0; i < model.Phases.Count; i++)
            {
                var phase = model.Phases[i];
                if (string.IsNullOrWhiteSpace(phase.Name))
                {
                    return BadRequest(new ProblemDetails { Status = 400, Title = "Unable to save progression.", Detail = $"Phase at position {i} has an empty name." });
                }

                // The null and empty check here also protects the SelectMany below from a null
                // EnvironmentIds list.
                if (phase.EnvironmentIds == null || phase.EnvironmentIds.Count == 0)
                {
                    return BadRequest(new ProblemDetails { Status = 400, Title = "Unable to save progression.", Detail = $"Phase '{phase.Name}' must have at least one environment." });
                }
            }

            // Names are compared case-insensitively, so "Build" and "build" count as duplicates.
            // The name reported is the spelling of the first phase in each group.
            var duplicateNames = model.Phases
                .GroupBy(p => p.Name, StringComparer.OrdinalIgnoreCase)
                .Where(g => g.Count() > 1)
                .Select(g => g.Key)
                .ToList();

            if (duplicateNames.Count > 0)
            {
                return BadRequest(new ProblemDetails { Status = 400, Title = "Unable to save progression.", Detail = $"Duplicate phase names found: {string.Join(", ", duplicateNames)}." });
            }

            // Check referenced environment IDs exist in the DB
            var allEnvIds = model.Phases.SelectMany(p => p.EnvironmentIds).Distinct().ToList();
            // The distinct ids are checked in a single query, and only the ids found in the
            // database come back.
            var existingEnvIds = await _context.Environments
                .Where(e => allEnvIds.Contains(e.Id))
                .Select(e => e.Id)
                .ToListAsync();

            // Except yields the requested ids that are missing from the database. For example,
            // requesting {1, 2, 7} when only {1, 2} exist reports 7.
            var missingEnvIds = allEnvIds.Except(existingEnvIds).ToList();
            if (missingEnvIds.Count > 0)
            {
                return BadRequest(new ProblemDetails { Status = 400, Title = "Unable to save progression.", Detail = $"The following environment IDs do not exist: {string.Join(", ", missingEnvIds)}." });
            }

            // Null tells Post and Put to go on with saving.
            return null;
        }
    }
}
