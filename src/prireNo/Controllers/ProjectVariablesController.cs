using prireNo.Data.Models;
using prireNo.DataProtection;
using prireNo.Models.Variables;
using prireNo.Services.AuditLog;
using prireNo.Services.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using System.Security.Claims;
using System.Text.Json;
using System.Linq;

namespace prireNo.Controllers
{
  [ApiController]
  [Route("api/[controller]")]
  public class ProjectVariablesController : ControllerBase
  {
    private readonly ILogger<ProjectVariablesController> _logger;
    private readonly IHttpContextAccessor _contextAccessor;
    private readonly pelvariaContext _context;
    private readonly IConfiguration _configuration;
    private readonly IAuditLogService _auditLog;

    private IPermissionService _permissionService;

    public ProjectVariablesController(ILogger<ProjectVariablesController> logger, IHttpContextAccessor contextAccessor, pelvariaContext context, IConfiguration configuration,
      IAuditLogService auditLog, IPermissionService permissionService)
    {
      _permissionService = permissionService;
      _logger = logger;
      _contextAccessor = contextAccessor;
      _context = context;
      _configuration = configuration;
      _auditLog = auditLog;
    }

    // ─────────────────────────────────────────────────────────────
    // GET api/ProjectVariables/{projectId}/effective-names
    // Returns every variable name available for a project, merged across
    // all linked Library Variable Sets (each in SortOrder) and the project's
    // own bucket.
    //
    // Names only (no values) — each name is listed once with the source that
    // supplies it and whether any of its values is sensitive. A later linked
    // set replaces an earlier one for the same name, and the project's own
    // variables replace library ones.
    // ─────────────────────────────────────────────────────────────
    [HttpGet("{projectId}/effective-names")]
    [ProducesResponseType(StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status403Forbidden)]
    public async Task<ActionResult<List<EffectiveVariableNameDto>>> GetEffectiveNamesAsync(int projectId)
    {
      var userId = User.FindFirstValue(System.Security.Claims.ClaimTypes.NameIdentifier);

      // Requires the ability to view the target project.
      if (userId == null || !await _permissionService.CanViewProjectAsync(userId, projectId)) {
          return Forbid();
      }

      // Linked Library Variable Sets in ascending SortOrder.
      var links = await _context.ProjectLibraryVariableSetLinks
        .AsNoTracking()
        .Where(l => l.ProjectId == projectId)
        .OrderBy(l => l.SortOrder)
        .Select(l => new
        {
          l.LibraryVariableSetId,
          Name = l.LibraryVariableSet.Name
        })
        .ToListAsync();

      var librarySetIds = links.Select(s => s.LibraryVariableSetId).ToList();
      var librarySetBuckets = librarySetIds.Count > 0
        ? await _context.Variables
            .AsNoTracking()
            .Where(v => v.SetType == "Library" && librarySetIds.Contains(v.OwnedBy))
            .Select(v => new { v.OwnedBy, v.Json })
            .ToListAsync()
        : new[] { new { OwnedBy = 0, Json = string.Empty } }.Take(0).ToList();

      // The project's own bucket is merged last.
      var projectBucket = await _context.Variables
        .AsNoTracking()
        .FirstOrDefaultAsync(v => v.SetType == "Project" && v.OwnedBy == projectId);

      // Walk links in SortOrder (links is already ordered) and merge each
      // library bucket in turn.
      var merged = new Dictionary<string, EffectiveVariableNameDto>(StringComparer.OrdinalIgnoreCase);

      foreach (var link in links)
      {
        var bucket = librarySetBuckets.FirstOrDefault(b => b.OwnedBy == link.LibraryVariableSetId);
        if (bucket == null) continue;

        Models.Variables.ProjectVariables? projectVariables = SafeDeserialize(bucket.Json);
        if (projectVariables?.Variables == null) continue;

        foreach (VariableModel variable in projectVariables.Variables)
        {
          if (string.IsNullOrWhiteSpace(variable.Name)) continue;
          merged[variable.Name] = new EffectiveVariableNameDto
          {
            Name = variable.Name,
            Source = link.Name,
            LibraryVariableSetId = link.LibraryVariableSetId,
            IsSensitive = variable.Values?.Any(x => x.IsSensitive) ?? false
          };
        }
      }

      // The project's own variables take precedence over library ones.
      if (projectBucket != null)
      {
        Models.Variables.ProjectVariables? projectVariables = SafeDeserialize(projectBucket.Json);

        if (projectVariables?.Variables != null)
        {
          foreach (VariableModel variable in projectVariables.Variables)
          {
            if (string.IsNullOrWhiteSpace(variable.Name)) continue;
            merged[variable.Name] = new EffectiveVariableNameDto
            {
              Name = variable.Name,
              Source = "Project",
              IsSensitive = variable.Values?.Any(x => x.IsSensitive) ?? false
            };
          }
        }
      }

      return merged.Values.OrderBy(d => d.Name, StringComparer.OrdinalIgnoreCase).ToList();
    }

    private static Models.Variables.ProjectVariables? SafeDeserialize(string? json)
    {
      if (string.IsNullOrWhiteSpace(json)) return null;
      try
      {
        return JsonSerializer.Deserialize<Models.Variables.ProjectVariables>(json);
      }
      catch (JsonException)
      {
        return null;
      }
    }

    // GET api/ProjectVariables/{projectId}
    // ─────────────────────────────────────────────────────────────
    // This call is only for Project level variables. Other variables
    // such as Tenant or Lifecycle variables are accessed in code
    // during deployment execution for resolution.
    // ─────────────────────────────────────────────────────────────
    [HttpGet("{projectId}")]
    [ProducesResponseType(StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status404NotFound)]
    [ProducesResponseType(StatusCodes.Status400BadRequest)]
    [ActionName("GetAsync")]
    public async Task<ActionResult<Models.Variables.ProjectVariables>> GetAsync(int projectId)
    {
      var userId = User.FindFirstValue(System.Security.Claims.ClaimTypes.NameIdentifier);

      // Requires the ability to view the target project.
      if (userId == null || !await _permissionService.CanViewProjectAsync(userId, projectId)) {
          return Forbid();
      }

      Variable? projectVariableBucket = await _context.Variables
        .FirstOrDefaultAsync(x => x.SetType == "Project" && x.OwnedBy == projectId);

      if (projectVariableBucket == null)
      {
        return new Models.Variables.ProjectVariables
        {
          Variables = new List<VariableModel>()
        };
      }

      Models.Variables.ProjectVariables variableRecord = JsonSerializer.Deserialize<Models.Variables.ProjectVariables>(projectVariableBucket.Json)!;

      if (variableRecord?.Variables is null)
      {
        return new Models.Variables.ProjectVariables
        {
          Variables = new List<VariableModel>()
        };
      }

      // Mask Sensitive Variable Values
      // Obtain the variable values from the variables
      // returned for the project.
      foreach (VariableModel variable in variableRecord.Variables)
      {
        IEnumerable<VariableValueModel> sensitiveVariables = variable.Values.Where(x => x.IsSensitive == true);

        foreach (VariableValueModel variableValue in sensitiveVariables)
        {
          variableValue.Value = null;
        }
      }
      // Update the projectVariables object
      variableRecord.Variables = variableRecord.Variables.OrderBy(x => x.Name).ToList();

      return variableRecord;
    }


    // POST api/ProjectVariables/{projectId}
    // ─────────────────────────────────────────────────────────────
    // Creates the project variable bucket in the variables table
    // when a new project is created in the portal.
    // ─────────────────────────────────────────────────────────────
    [HttpPost("{projectId}")]
    [ProducesResponseType(typeof(Models.Variables.ProjectVariables), StatusCodes.Status201Created)]
    [ProducesResponseType(StatusCodes.Status400BadRequest)]
    public async Task<IActionResult> Post(int projectId, [FromBody] Models.Variables.ProjectVariables variablesRequest)
    {
      var userId = User.FindFirstValue(System.Security.Claims.ClaimTypes.NameIdentifier);

      // Requires the ability to edit the target project's variables.
      if (userId == null || !await _permissionService.CanEditProjectAsync(userId, projectId)) {
          return Forbid();
      }

      if (await _context.Variables.FirstOrDefaultAsync(x => x.SetType == "Project" && x.OwnedBy == projectId) != null)
      {
        return BadRequest(new ProblemDetails
        {
          Status = 400,
          Title = "Unable to create new project variable bucket.",
          Detail = "A project variable bucket already exists."
        });
      }

      Project? project = await _context.Projects.FindAsync(projectId);
      if (project == null)
      {
        return BadRequest(new ProblemDetails
        {
          Status = 400,
          Title = "Unable to create new project variable bucket.",
          Detail = "Target project does not exist."
        });
      }

      // ENCRYPT VARIABLE VALUES
      foreach (VariableModel variable in variablesRequest.Variables)
      {
        variable.Name = variable.Name.Trim();

        // Obtain the variable values from the variables
        // returned for the project.
        IEnumerable<VariableValueModel> sensitiveVariables = variable.Values.Where(x => x.IsSensitive == true);

        foreach (VariableValueModel variableValue in sensitiveVariables)
        {
          // If the variable value not null, encrypt it.
          // If variable value is null, we don't encrypt it.
          if (string.IsNullOrEmpty(variableValue.Value) == false)
          {
            // Encrypt the variable value.
            string masterKey = _configuration.GetValue<string>("masterKey", "")!;
            string base64MasterKey = DataProtectionUtility.DecryptMasterKeyViaDPAPI(masterKey);
            var encryptionService = new EncryptionService(Convert.FromBase64String(base64MasterKey));

            // Use a different IV per variable for security.
            string iv = encryptionService.GenerateIV();
            string encryptedValue = encryptionService.Encrypt(variableValue.Value, iv);

            variableValue.Value = encryptedValue + "|" + iv;
          }

          // If the variable value is null, no encryption; it's simply empty.
        }
      }

      // Update the projectVariables object
      variablesRequest.Variables = variablesRequest.Variables.OrderBy(x => x.Name).ToList();

      var newVariableBucket = new Variable
      {
        SetType = "Project",
        OwnedBy = projectId,
        Json = JsonSerializer.Serialize(variablesRequest)
      };

      _context.Variables.Add(newVariableBucket);
      await _context.SaveChangesAsync();

      var maskedNewValues = MaskSensitiveValues(variablesRequest.Variables);
      await _auditLog.LogAsync("Created", "Variable", projectId.ToString(),
          $"Variables for project {projectId}",
          new { BucketCreated = maskedNewValues });

      return CreatedAtAction("GetAsync", new { projectId }, WithoutSensitiveValues(JsonSerializer.Deserialize<Models.Variables.ProjectVariables>(newVariableBucket.Json)!));
    }


    // PUT api/<ProjectVariablesController>/5
    [HttpPut("{projectId}")]
    [ProducesResponseType(typeof(Models.Variables.ProjectVariables), StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status400BadRequest)]
    public async Task<IActionResult> Put(int projectId,
      [FromBody] Models.Variables.ProjectVariables variablesRequest)
    {
      var userId = User.FindFirstValue(System.Security.Claims.ClaimTypes.NameIdentifier);

      // Requires the ability to edit the target project's variables.
      if (userId == null || !await _permissionService.CanEditProjectAsync(userId, projectId)) {
          return Forbid();
      }

      // First, lets check if the project exists
      Project? project = await _context.Projects.FindAsync(projectId);
      if (project == null)
      {
        return BadRequest(new ProblemDetails
        {
          Status = 400,
          Title = "Unable to update project variable bucket.",
          Detail = "Target project does not exist."
        });
      }

      Variable? projectVariableBucket = await _context.Variables
        .FirstOrDefaultAsync(x => x.SetType == "Project" && x.OwnedBy == projectId);

      var isCreate = projectVariableBucket == null;
      if (projectVariableBucket == null)
      {
        projectVariableBucket = new Variable
        {
          SetType = "Project",
          OwnedBy = projectId,
          Json = "{}"
        };
        _context.Variables.Add(projectVariableBucket);
      }

      Models.Variables.ProjectVariables? variableRecord = JsonSerializer.Deserialize<Models.Variables.ProjectVariables>(projectVariableBucket.Json);
      var existingVariables = variableRecord?.Variables ?? new List<VariableModel>();

      // ENCRYPT VARIABLE VALUES
      foreach (VariableModel variableFromRequest in variablesRequest.Variables)
      {
        variableFromRequest.Name = variableFromRequest.Name.Trim();

        IEnumerable<VariableValueModel> sensitiveVariables = variableFromRequest.Values.Where(x => x.IsSensitive == true);
        foreach (VariableValueModel variableValue in sensitiveVariables)
        {
          if (!string.IsNullOrEmpty(variableValue.Value))
          {
            // New value supplied — encrypt.
            string masterKey = _configuration.GetValue<string>("masterKey", "")!;
            string base64MasterKey = DataProtectionUtility.DecryptMasterKeyViaDPAPI(masterKey);
            var encryptionService = new EncryptionService(Convert.FromBase64String(base64MasterKey));
            string iv = encryptionService.GenerateIV();
            string encryptedValue = encryptionService.Encrypt(variableValue.Value, iv);
            variableValue.Value = encryptedValue + "|" + iv;
          }
          else
          {
            // Client omitted the value (masked in GET) — preserve the existing encrypted value
            // from the DB rather than storing "" and wiping the stored value.
            var matchingVariable  = existingVariables.FirstOrDefault(x => x.Id == variableFromRequest.Id);
            var matchingValue     = matchingVariable?.Values.FirstOrDefault(x => x.Id == variableValue.Id);
            if (matchingValue != null)
            {
              variableValue.Value = matchingValue.Value;
            }
          }
        }
      }

      // Update the projectVariables object
      variablesRequest.Variables = variablesRequest.Variables.OrderBy(x => x.Name).ToList();
      
      var maskedOldValues = MaskSensitiveValues(existingVariables);

      projectVariableBucket.Json = JsonSerializer.Serialize(variablesRequest);

      await _context.SaveChangesAsync();

      var maskedNewValues = MaskSensitiveValues(variablesRequest.Variables);
      await _auditLog.LogAsync(isCreate ? "Created" : "Updated", "Variable", projectId.ToString(),
          $"Variables for project {projectId}",
          isCreate ? (object)new { BucketCreated = maskedNewValues } : new { OldValues = maskedOldValues, NewValues = maskedNewValues });

      return Ok(WithoutSensitiveValues(JsonSerializer.Deserialize<Models.Variables.ProjectVariables>(projectVariableBucket.Json)!));
    }

    /// <summary>
    /// Blanks sensitive values in an answer, as GET does: a client that sends the answer back keeps the stored values.
    /// </summary>
    private static Models.Variables.ProjectVariables WithoutSensitiveValues(Models.Variables.ProjectVariables variableRecord)
    {
      foreach (VariableValueModel variableValue in variableRecord.Variables.SelectMany(x => x.Values).Where(x => x.IsSensitive == true))
      {
        variableValue.Value = null;
      }
      return variableRecord;
    }

    /// <summary>
    /// Masks sensitive values in variable lists for audit logging.
    /// Non-sensitive values are preserved for change tracking; sensitive values are replaced with "********".
    /// </summary>
    private static List<object> MaskSensitiveValues(List<VariableModel> variables)
    {
      return variables.Select(v => new
      {
        v.Id,
        v.Name,
        v.Description,
        v.Type,
        Values = v.Values.Select(val => new
        {
          val.Id,
          Value = val.IsSensitive ? "********" : val.Value,
          val.IsSensitive,
          val.Scope,
          val.IsCertificate,
          val.CertificateId,
          val.CertificateName
        }).ToList()
      }).ToList<object>();
    }
  }
}
