/*
 * Exposes HTTP endpoints under api/[controller] to list, read, create, update and delete projects
 * and to serve a project's logo image. Every action first reads the caller's name-identifier claim
 * and asks the permission service whether the action is allowed, returning Forbid when the claim
 * is missing or the check fails. Listing reads through an in-memory cache that holds every
 * project, and each successful create, update or delete removes that entry so the next listing
 * reloads from the database. Writes are recorded through the audit log service after the database
 * save, creation is also gated by the license service, and updates can store an uploaded logo
 * under the ProjectLogos folder that the logo endpoint later reads back.
 */
using prireNo.Data.Models;
using prireNo.Models;
using prireNo.Models.Project;
using prireNo.Services.AuditLog;
using prireNo.Services.Authorization;
using prireNo.Services.Licensing;
using prireNo.Services.Media;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using System.Security.Claims;
using Project = prireNo.Data.Models.Project;
using Process = prireNo.Data.Models.Process;
using Task = System.Threading.Tasks.Task;

namespace prireNo.Controllers;

/// <summary>
/// Projects controller.
/// </summary>
[ApiController]
[Route("api/[controller]")]
public class ProjectController : ControllerBase
{
    /// <summary>
    /// Holds the unfiltered project list under ProjectsCacheKey and is shared across requests, so
    /// per-user filtering must happen after reading from it, never before storing into it.
    /// </summary>
    private readonly IMemoryCache    _cache;
    private readonly IPermissionService _permissionService;

    private readonly ILogger<ProjectController> _logger;
    private readonly IHttpContextAccessor _contextAccessor;
    private readonly pelvariaContext _context;
    private readonly IConfiguration _configuration;
    private readonly IAuditLogService _auditLog;
    private readonly prireNo.Services.Licensing.ILicenseService _licenseService;

    /// <summary>
    /// Initializes a new instance of the <see cref="ProjectController"/> class.
    /// </summary>
    public ProjectController(ILogger<ProjectController> logger, IHttpContextAccessor contextAccessor, pelvariaContext context, IConfiguration configuration,
        IAuditLogService auditLog, prireNo.Services.Licensing.ILicenseService licenseService,
        IMemoryCache cache, IPermissionService permissionService)
    {
        _cache = cache;
        _permissionService = permissionService;
        _logger = logger;
        _contextAccessor = contextAccessor;
        _context = context;
        _configuration = configuration;
        _auditLog = auditLog;
        _licenseService = licenseService;
    }

    /// <summary>
    /// Single key for the full, name-ordered project list; GetAll fills it and Post, Put and Delete
    /// remove it after their changes are saved.
    /// </summary>
    const string ProjectsCacheKey = "Projects_All";

    /// <summary>
    /// Retrieves all existing projects using an async method and returns the result as a list of projects.
    /// </summary>
    /// <returns>Returns IEnumerable{Project}</returns>
    [HttpGet]
    [ProducesResponseType(200)]
    public async Task<ActionResult<IEnumerable<Project>>> GetAll()
    {
        List<Project> projects;

        if (_cache.TryGetValue(ProjectsCacheKey, out List<Project> cachedProjects))
        {
            projects = cachedProjects;
        }
        else
        {
            // AsNoTracking keeps the cached entities detached from this request's context, since
            // the list outlives the request; the entry expires 60 seconds after it is set, whether
            // or not it is read.
            projects = _context.Projects.AsNoTracking().OrderBy(x => x.Name).ToList();
            _cache.Set(ProjectsCacheKey, projects, TimeSpan.FromSeconds(60));
        }

        // Filter by user access
        var userId = User.FindFirstValue(ClaimTypes.NameIdentifier);
        // The cache is consulted before this check, so a request without the claim may still fill
        // the cache but never receives any projects.
        if (userId == null)
            return Forbid();

        // Filtering builds a new list and leaves the cached list intact for other callers; for
        // example, cached projects 1, 2 and 3 with accessible ids {2} return only project 2.
        var accessibleIds = await _permissionService.GetAccessibleProjectIdsAsync(userId);
        if (accessibleIds != null) // null = no restriction
            projects = projects.Where(p => accessibleIds.Contains(p.Id)).ToList();

        return Ok(projects);
    }

    /// <summary>
    /// Retrieves a project by its ID asynchronously.
    /// </summary>
    /// <param name="id">The unique identifier of the project to retrieve.</param>
    /// <returns>Returns ActionResult{Project}</returns>
    [HttpGet("{id}")]
    [ProducesResponseType(200)]
    [ProducesResponseType(404)]
    [ProducesResponseType(403)]
    [ProducesResponseType(400)]
    public async Task<ActionResult<Project>> GetAsync(int id)
    {
        var userId = User.FindFirstValue(ClaimTypes.NameIdentifier);
        // Permission is checked before the lookup, so a caller without view rights gets 403 even
        // for an id that does not exist, rather than 404.
        if (userId == null || !await _permissionService.CanViewProjectAsync(userId, id))
            return Forbid();

        var project = await _context.Projects.FindAsync(id);

        if (project == null)
        {
            return NotFound();
        }

        // The implicit conversion to ActionResult returns a 200 response with the project as its
        // body.
        return project;
    }

    /// <summary>
    /// Creates a new project based on the provided project model.
    /// </summary>
    /// <returns>Returns new {Project}</returns>
    [HttpPost]
    [ProducesResponseType(typeof(Project), 201)]
    [ProducesResponseType(400)]
    public async Task<IActionResult> Post([FromBody] ProjectModel model)
    {
        var userId = User.FindFirstValue(ClaimTypes.NameIdentifier);
        // Only system administrators or managers may create projects; other roles get 403 before
        // any license or input check runs.
        if (userId == null || !await _permissionService.IsSystemAdministratorOrManagerAsync(userId))
            return Forbid();

        var license = await _licenseService.GetValidatedLicenseAsync();
        // A non-compliant license blocks every creation, regardless of how many projects already
        // exist.
        if (!license.IsCompliant)
        {
            return BadRequest(new ProblemDetails
            {
                Status = StatusCodes.Status400BadRequest,
                Title = "Unable to create a new project.",
                Detail = "pelvaRia Server license is not configured, invalid, or expired."
            });
        }

        // The cap applies only when MaxProjects has a value; with a limit of 5 and 5 existing
        // projects, the count 5 is not below 5, so a sixth project is rejected.
        if (license.License.MaxProjects is int maxProjects &&
            await _context.Projects.CountAsync() >= maxProjects)
        {
            return BadRequest(new ProblemDetails
            {
                Status = StatusCodes.Status400BadRequest,
                Title = "Unable to create a new project.",
                Detail = $"Licensed for max {license.License.MaxProjects} projects."
            });
        }

        // Zero or negative ids are rejected without a query; positive ids must match an existing
        // progression row.
        if (model.ProgressionId <= 0 || !await _context.Progressions.AnyAsync(p => p.Id == model.ProgressionId))
        {
            return BadRequest(new ProblemDetails
            {
                Status = StatusCodes.Status400BadRequest,
                Title = "Unable to create a new project.",
                Detail = "A valid progression must be selected."
            });
        }

        // Only when no project with this exact name is found does creation proceed; otherwise
        // control falls through to the duplicate-name BadRequest at the end.
        var project = await _context.Projects.FirstOrDefaultAsync(x => x.Name.Equals(model.Name));

        if (project == null)
        {
            var newproject = new Project
            {
                Name = model.Name,
                Description = model.Description,
                ProjectGroupId = model.ProjectGroupId,
                ProgressionId = model.ProgressionId,
                Created = DateTimeOffset.UtcNow,
                CreatedBy = User.Identity.Name,
            };

            await _context.Projects.AddAsync(newproject);
            // Saved before the process is built so the database assigns newproject.Id, which the
            // process row needs as its ProjectId.
            await _context.SaveChangesAsync();
            

            // Each new project starts with one process whose JSON holds an empty Steps array.
            Process process = new()
            {
                Created = DateTimeOffset.UtcNow,
                CreatedBy = User.Identity.Name,
                ProjectId = newproject.Id,
                Json = "{\"Steps\": []}",
            };
            await _context.Processes.AddAsync(process);
            await _context.SaveChangesAsync();

            // Audit and cache invalidation run only after both saves have succeeded.
            await _auditLog.LogAsync("Created", "Project", newproject.Id.ToString(), newproject.Name);
            _cache.Remove(ProjectsCacheKey);
            // "Get" names GetAsync, because ASP.NET Core drops the Async suffix from action names
            // by default, so the Location header points at the new project's id route.
            return CreatedAtAction("Get", new { id = newproject.Id }, newproject);
        }

        return BadRequest(new ProblemDetails
        {
            Status = StatusCodes.Status400BadRequest,
            Title = "Unable to create a new project.",
            Detail = "A project with the same name already exists."
        });
    }

    /// <summary>
    /// Retrieves the logo of the specified project.
    /// </summary>
    /// <param name="projectId">Id of the project whose logo should be retrieved.</param>
    /// <returns>Logo defined for requested project.</returns>
    [HttpGet("logo")]
    public async Task<IActionResult> Logo(int projectId)
    {
        var userId = User.FindFirstValue(ClaimTypes.NameIdentifier);
        // The project id comes from the query string, and view permission is required just as for
        // reading the project itself.
        if (userId == null || !await _permissionService.CanViewProjectAsync(userId, projectId))
            return Forbid();

        var project = await _context.Projects.FindAsync(projectId);
        if (project == null)
        {
            return NotFound();
        }

        // A project without a stored logo returns 404, the same as an unknown project.
        if (string.IsNullOrEmpty(project.Logo))
        {
            return NotFound(); 
        }

        var logoPath = Path.Combine(AppContext.BaseDirectory, "ProjectLogos");
        // GetFullPath resolves any ".." segments in the stored name, so the prefix test below sees
        // the real target; a stored value of "../x.png" resolves outside ProjectLogos and yields
        // BadRequest.
        var fullPath = Path.GetFullPath(Path.Combine(logoPath, project.Logo));

        if (!fullPath.StartsWith(Path.GetFullPath(logoPath), StringComparison.OrdinalIgnoreCase))
            return BadRequest();

        if (!System.IO.File.Exists(fullPath))
        {
            return NotFound();
        }

        var fileBytes = await System.IO.File.ReadAllBytesAsync(fullPath);

        // The content type follows the file name: a name ending in ".png" is sent as image/png and
        // any other as image/jpeg.
        return File(fileBytes, fullPath.EndsWith(".png") ? "image/png" : "image/jpeg");
    }

    /// <summary>
    /// Update project and logo.
    /// </summary>
    /// <returns>Returns Ok or BadRequest</returns>
    [HttpPut]
    [ProducesResponseType(200)]
    [ProducesResponseType(400)]
    [RequestSizeLimit(10 * 1024 * 1024)] // 10MB
    public async Task<ActionResult> Put([FromForm] ProjectModel updatedModel)
    {
        var userId = User.FindFirstValue(ClaimTypes.NameIdentifier);
        // Permission is checked against the id in the submitted form, which is also the project
        // that gets modified.
        if (userId == null || !await _permissionService.CanEditProjectAsync(userId, updatedModel.Id))
            return Forbid();

        var existingProject = await _context.Projects.FindAsync(updatedModel.Id);
        if (existingProject == null)
        {
            return BadRequest(new ProblemDetails
            {
                Status = StatusCodes.Status400BadRequest,
                Title = "Unable to modify a project.",
                Detail = "Requested project was not found."
            });
        }

        // The name conflict check excludes the project being edited, so saving it under its own
        // unchanged name is allowed.
        if (await _context.Projects.AnyAsync(x => x.Name.Equals(updatedModel.Name) && x.Id != updatedModel.Id))
        {
            return BadRequest(new ProblemDetails
            {
                Status = StatusCodes.Status400BadRequest,
                Title = "Unable to modify a project.",
                Detail = "A project with the same name already exists."
            });
        }

        // These assignments stay unsaved if the progression check below fails, because
        // SaveChangesAsync runs only at the end of the method.
        existingProject.Name = updatedModel.Name;
        existingProject.Description = updatedModel.Description;
        existingProject.ProjectGroupId = updatedModel.ProjectGroupId;
        if (updatedModel.ProgressionId <= 0 || !await _context.Progressions.AnyAsync(p => p.Id == updatedModel.ProgressionId))
        {
            return BadRequest(new ProblemDetails
            {
                Status = StatusCodes.Status400BadRequest,
                Title = "Unable to modify a project.",
                Detail = "A valid progression must be selected."
            });
        }
        existingProject.ProgressionId = updatedModel.ProgressionId;

        // UseDefaultLogo wins over an uploaded file; when neither is set, the stored logo is left
        // unchanged.
        if (updatedModel.UseDefaultLogo)
        {
            existingProject.Logo = null;
        }
        else if (updatedModel.LogoFile != null)
        {
            //
            // validate
            //
            using (var memoryStream = new MemoryStream())
            {
                // The upload is buffered in memory so its format can be detected from the content
                // and the same bytes reused for writing.
                await updatedModel.LogoFile.CopyToAsync(memoryStream);

                // The detected extension, not the uploaded file name, decides the stored file's
                // extension.
                if (!MediaFormatAnalysisService.IsSupportedMediaFormat(memoryStream, out string extension))
                {
                    ModelState.AddModelError(nameof(updatedModel.LogoFile), "Only JPG and PNG media types are allowed.");
                    return ValidationProblem(ModelState);
                }

                // A new GUID-based name per upload means a replaced logo never overwrites an
                // existing file.
                var mediaId = Guid.NewGuid().ToString() + "." + extension;
                // if this file is already registered, something went wrong, skip it
                if (_context.Projects.Any(x => x.Logo == mediaId))
                {
                    ModelState.AddModelError(nameof(updatedModel.LogoFile), "pelvaRia could not process this file.");
                    return ValidationProblem(ModelState);
                }

                // store in filesystem
                var folder = Path.Combine(AppContext.BaseDirectory, "ProjectLogos");
                // CreateDirectory does nothing when the folder already exists, so the first upload
                // creates ProjectLogos.
                Directory.CreateDirectory(folder);

                if (folder == null)
                {
                    ModelState.AddModelError(nameof(updatedModel.LogoFile), "pelvaRia could not process this file. Invalid media storage path.");
                    return ValidationProblem(ModelState);
                }

                // The media service writes the buffered bytes into the folder under mediaId, and
                // the logo reference is only changed when it reports success.
                bool isSaved = await MediaUploadService.ProcessNonVideoUploadRequest(memoryStream, extension, folder, mediaId);

                if (!isSaved)
                {
                    ModelState.AddModelError(nameof(updatedModel.LogoFile), "We could not process this file. Please try again in a few minutes.");
                    return ValidationProblem(ModelState);
                }

                // Set logo to new projects to media id
                existingProject.Logo = mediaId;
            }
        }


        // One save covers both the field edits and any new logo name.
        await _context.SaveChangesAsync();
        await _auditLog.LogAsync("Updated", "Project", existingProject.Id.ToString(), existingProject.Name);
        _cache.Remove(ProjectsCacheKey);
        return Ok();
    }

    /// <summary>
    /// Deletes the project.
    /// </summary>
    /// <param name="id">Id of the project to delete.</param>
    [HttpDelete]
    [ProducesResponseType(200)]
    [ProducesResponseType(400)]
    public async Task<ActionResult> Delete(int id)
    {
        var userId = User.FindFirstValue(ClaimTypes.NameIdentifier);
        // Deletion needs the same administrator or manager role as creation, not per-project edit
        // rights.
        if (userId == null || !await _permissionService.IsSystemAdministratorOrManagerAsync(userId))
            return Forbid();

        var existingProject = await _context.Projects.FindAsync(id);
        if (existingProject == null)
        {
            // An unknown id returns 400 here, not 404 as in the read endpoints.
            return BadRequest();
        }

        // These queries are deferred; RemoveRange runs them and marks every matching row for
        // deletion.
        var deploymentHistories = _context.DeploymentHistories.Where(x => x.ProjectId == id);
        var deployments = _context.Deployments.Where(x => x.ProjectId == id);

        _context.DeploymentHistories.RemoveRange(deploymentHistories);
        _context.Deployments.RemoveRange(deployments);
        _context.Projects.Remove(existingProject);

        // Deployment histories, deployments and the project are removed together in this single
        // save.
        await _context.SaveChangesAsync();
        // The deleted entity is still in memory, so its id and name remain available for the audit
        // entry.
        await _auditLog.LogAsync("Deleted", "Project", existingProject.Id.ToString(), existingProject.Name);
        _cache.Remove(ProjectsCacheKey);
        return Ok();
    }
}
