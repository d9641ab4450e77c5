/*
 * Serves HTTP endpoints to list, read, create, update and delete library variable sets, and to
 * list the projects linked to one. Each set's variables live as one JSON document in a Variables
 * row keyed by the library set type and the set Id. That document is read through SafeDeserialize
 * and written back whole on create and update. Every action first checks the caller's
 * NameIdentifier claim with the permission service: reads need view rights and writes need edit
 * rights. Sensitive values are encrypted before storage, masked with asterisks in audit entries
 * and set to null in responses, and serialization happens before the nulling so the stored
 * ciphertext survives.
 */
using prireNo.Data.Models;
using prireNo.DataProtection;
using prireNo.Models.Variables;
using prireNo.Services.AuditLog;
using prireNo.Services.Authorization;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using System.Security.Claims;
using System.Text.Json;

namespace prireNo.Controllers;

[ApiController]
[Route("api/[controller]")]
public class LibraryVariableSetController : ControllerBase
{
	/// <summary>
	/// Marks Variables rows owned by a library set; each query pairs it with OwnedBy holding the
	/// set Id and takes the first matching row.
	/// </summary>
	private const string LibrarySetType = "Library";

	private readonly ILogger<LibraryVariableSetController> _logger;
	private readonly pelvariaContext _context;
	private readonly IConfiguration _configuration;
	private readonly IAuditLogService _auditLog;
	private IPermissionService _permissionService;

	public LibraryVariableSetController(
		ILogger<LibraryVariableSetController> logger,
		pelvariaContext context,
		IConfiguration configuration,
		IAuditLogService auditLog,
		IPermissionService permissionService)
	{
	    _permissionService = permissionService;
		_logger = logger;
		_context = context;
		_configuration = configuration;
		_auditLog = auditLog;
	}

	[HttpGet]
	[ProducesResponseType(200)]
	[ProducesResponseType(403)]
	public async Task<ActionResult<List<LibraryVariableSetSummaryDto>>> GetAll()
	{
		string? userId = User.FindFirstValue(System.Security.Claims.ClaimTypes.NameIdentifier);
		// The permission service shown throws UnauthorizedAccessException on denial rather than
		// returning false, so a denied user leaves this method through that exception; Forbid is
		// reached only when the claim is missing.
		if (userId == null || !await _permissionService.CanViewLibraryVariableSetsAsync(userId))
		{
			return Forbid();
		}


		// The empty case below returns early, so the later Contains queries never run with an
		// empty Id list.
		List<prireNo.Data.Models.LibraryVariableSet> sets = await _context.LibraryVariableSets
			.AsNoTracking()
			.OrderBy(s => s.Name)
			.ToListAsync();

		if (sets.Count == 0)
		{
			return new List<LibraryVariableSetSummaryDto>();
		}

		List<int> setIds = sets.Select(s => s.Id).ToList();

		// Only the owner Id and JSON are fetched; variable counts come from deserializing the JSON
		// in memory, not from the database.
		var variableRows = await _context.Variables
			.AsNoTracking()
			.Where(v => v.SetType == LibrarySetType && setIds.Contains(v.OwnedBy))
			.Select(v => new { v.OwnedBy, v.Json })
			.ToListAsync();

		// Sets with no links get no entry here, which is why the summary falls back to 0 through
		// GetValueOrDefault.
		Dictionary<int, int> linkCounts = await _context.ProjectLibraryVariableSetLinks
			.AsNoTracking()
			.Where(l => setIds.Contains(l.LibraryVariableSetId))
			.GroupBy(l => l.LibraryVariableSetId)
			.Select(g => new { Id = g.Key, Count = g.Count() })
			.ToDictionaryAsync(x => x.Id, x => x.Count);

		return sets.Select(s =>
		{
		    // A linear scan per set takes the first row for that set; a missing row, blank JSON or
		    // JSON that fails to parse all give a count of 0.
		    var variableInfo = variableRows.FirstOrDefault(r => r.OwnedBy == s.Id);
			int count = 0;
			if (variableInfo != null)
			{
				count = SafeDeserialize(variableInfo.Json)?.Variables?.Count ?? 0;
			}

			return new LibraryVariableSetSummaryDto
			{
				Id = s.Id,
				Name = s.Name,
				Description = s.Description,
				CreatedOn = s.CreatedOn,
				UpdatedOn = s.UpdatedOn,
				VariableCount = count,
				LinkedProjectCount = linkCounts.GetValueOrDefault(s.Id, 0)
			};
		}).ToList();
	}

	[HttpGet("{id}")]
	[ProducesResponseType(200)]
	[ProducesResponseType(403)]
	[ProducesResponseType(404)]
	[ActionName("GetAsync")]
	public async Task<ActionResult<LibraryVariableSetDto>> GetAsync(int id)
	{
		string? userId = User.FindFirstValue(System.Security.Claims.ClaimTypes.NameIdentifier);
		if (userId == null || !await _permissionService.CanViewLibraryVariableSetsAsync(userId))
			return Forbid();

		LibraryVariableSet? set = await _context.LibraryVariableSets
			.AsNoTracking()
			.FirstOrDefaultAsync(s => s.Id == id);

		if (set == null)
			return NotFound();

		Variable? variable = await _context.Variables
			.AsNoTracking()
			.FirstOrDefaultAsync(v => v.SetType == LibrarySetType && v.OwnedBy == id);

		// A missing row and a parse failure both yield an empty list instead of an error.
		List<VariableModel> variables = variable != null
			? SafeDeserialize(variable.Json)?.Variables ?? new List<VariableModel>()
			: new List<VariableModel>();

		// Mask sensitive values before returning
		foreach (VariableModel variableModel in variables)
		{
			if (variableModel.Values != null)
			{
				// Only the deserialized copies are changed; the query used AsNoTracking and
				// nothing is saved, so the stored ciphertext is untouched.
				foreach (VariableValueModel val in variableModel.Values.Where(x => x.IsSensitive))
				{
					val.Value = null;
				}
			}
		}

		// Example: names "beta", "Alpha", "alpha2" come back as "Alpha", "alpha2", "beta".
		variables = variables.OrderBy(v => v.Name, StringComparer.OrdinalIgnoreCase).ToList();

		return new LibraryVariableSetDto
		{
			Id = set.Id,
			Name = set.Name,
			Description = set.Description,
			CreatedOn = set.CreatedOn,
			UpdatedOn = set.UpdatedOn,
			Variables = variables
		};
	}

	[HttpGet("{id}/usage")]
	[ProducesResponseType(200)]
	[ProducesResponseType(403)]
	[ProducesResponseType(404)]
	public async Task<ActionResult<List<LibraryVariableSetUsageDto>>> GetUsage(int id)
	{
		string? userId = User.FindFirstValue(System.Security.Claims.ClaimTypes.NameIdentifier);
		if (userId == null || !await _permissionService.CanViewLibraryVariableSetsAsync(userId))
			return Forbid();

		// Existence is checked separately so that an unknown Id gives 404 rather than an empty
		// list.
		bool exists = await _context.LibraryVariableSets
			.AnyAsync(s => s.Id == id);
		if (!exists)
			return NotFound();

		// Scope results to projects user has access to.
		HashSet<int>? accessibleProjects = await _permissionService.GetAccessibleProjectIdsAsync(userId);

		IQueryable<ProjectLibraryVariableSetLink> query = _context.ProjectLibraryVariableSetLinks
			.AsNoTracking()
			.Where(l => l.LibraryVariableSetId == id);

		// A null set means no filtering, which per the service shown is the administrator case; an
		// empty set filters out every link.
		if (accessibleProjects != null)
		{
			query = query.Where(l => accessibleProjects.Contains(l.ProjectId));
		}

		// The project name is read through the navigation inside the projection, so it becomes
		// part of the query without an Include.
		return await query
			.OrderBy(l => l.SortOrder)
			.Select(l => new LibraryVariableSetUsageDto
			{
				ProjectId = l.ProjectId,
				ProjectName = l.Project.Name,
				SortOrder = l.SortOrder
			})
			.ToListAsync();
	}

	[HttpPost]
	[ProducesResponseType(typeof(LibraryVariableSetDto), 201)]
	[ProducesResponseType(400)]
	[ProducesResponseType(403)]
	[ProducesResponseType(409)]
	public async Task<IActionResult> Post([FromBody] LibraryVariableSetWriteDto request)
	{
		string? userId = User.FindFirstValue(System.Security.Claims.ClaimTypes.NameIdentifier);
		if (userId == null || !await _permissionService.CanEditLibraryVariableSetsAsync(userId))
			return Forbid();

		if (string.IsNullOrWhiteSpace(request.Name))
		{
			return BadRequest(new ProblemDetails
			{
				Status = StatusCodes.Status400BadRequest,
				Title = "Unable to create library variable set.",
				Detail = "Name is required."
			});
		}

		// Trimming happens before the uniqueness check, so " Payments " conflicts with an existing
		// "Payments".
		request.Name = request.Name.Trim();

		bool nameConflict = await _context.LibraryVariableSets
			.AnyAsync(s => s.Name == request.Name);

		if (nameConflict)
		{
			return Conflict(new ProblemDetails
			{
				Status = StatusCodes.Status409Conflict,
				Title = "Unable to create library variable set.",
				Detail = $"A library variable set named '{request.Name}' already exists."
			});
		}

		DateTimeOffset now = DateTimeOffset.UtcNow;
		prireNo.Data.Models.LibraryVariableSet set = new prireNo.Data.Models.LibraryVariableSet
		{
			Name = request.Name,
			Description = request.Description,
			CreatedOn = now,
			UpdatedOn = now
		};

		_context.LibraryVariableSets.Add(set);
		// Saving now makes the database assign set.Id, which the Variables row needs as OwnedBy.
		await _context.SaveChangesAsync();

		// Encrypt sensitive values before persisting
		List<VariableModel> variables = request.Variables ?? new List<VariableModel>();
		// Encryption runs before sorting and serialization; with no current variables, empty
		// sensitive values are stored as sent.
		EncryptSensitiveValues(variables, currentVariables: null);
		// Null names become empty strings; the Select mutates the same objects in place.
		variables = variables
			.Select(v => { v.Name = (v.Name ?? string.Empty).Trim(); return v; })
			.OrderBy(v => v.Name, StringComparer.OrdinalIgnoreCase)
			.ToList();

		Variable variable = new prireNo.Data.Models.Variable
		{
			SetType = LibrarySetType,
			OwnedBy = set.Id,
			Json = JsonSerializer.Serialize(new ProjectVariables { Variables = variables })
		};

		_context.Variables.Add(variable);
		await _context.SaveChangesAsync();

		// Audit log — mask sensitive values
		await _auditLog.LogAsync(
			"Created",
			"LibraryVariableSet",
			entityId: set.Id.ToString(),
			entityName: set.Name,
			new { NewValues = new { set.Name, set.Description, Variables = MaskSensitiveValues(variables) } });

		// Mask sensitive values in the response
		foreach (VariableModel variableModel in variables)
		{
			// This runs after the JSON was serialized and saved and after the audit call, so only
			// the response loses the ciphertext; moving it earlier would store nulls.
			if (variableModel.Values != null)
			{
				foreach (VariableValueModel val in variableModel.Values.Where(x => x.IsSensitive))
				{
					val.Value = null;
				}
			}
		}

		LibraryVariableSetDto dto = new LibraryVariableSetDto
		{
			Id = set.Id,
			Name = set.Name,
			Description = set.Description,
			CreatedOn = set.CreatedOn,
			UpdatedOn = set.UpdatedOn,
			Variables = variables
		};

		// The Location header points at GetAsync, which is why that action carries an explicit
		// ActionName.
		return CreatedAtAction(nameof(GetAsync), new { id = set.Id }, dto);
	}

	[HttpPut("{id}")]
	[ProducesResponseType(typeof(LibraryVariableSetDto), 200)]
	[ProducesResponseType(400)]
	[ProducesResponseType(403)]
	[ProducesResponseType(404)]
	[ProducesResponseType(409)]
	public async Task<IActionResult> Put(int id, [FromBody] LibraryVariableSetWriteDto request)
	{
		string? userId = User.FindFirstValue(System.Security.Claims.ClaimTypes.NameIdentifier);
		if (userId == null || ! await _permissionService.CanEditLibraryVariableSetsAsync(userId))
			return Forbid();

		// Unlike the reads, this entity is loaded tracked, so the property assignments below are
		// written by the single SaveChangesAsync.
		prireNo.Data.Models.LibraryVariableSet? set = await _context.LibraryVariableSets
			.FirstOrDefaultAsync(s => s.Id == id);

		if (set == null)
			return NotFound();

		if (string.IsNullOrWhiteSpace(request.Name))
		{
			return BadRequest(new ProblemDetails
			{
				Status = StatusCodes.Status400BadRequest,
				Title = "Unable to update library variable set.",
				Detail = "Name is required."
			});
		}

		request.Name = request.Name.Trim();

		// The set's own Id is excluded, so saving a set under its unchanged name is not a
		// conflict.
		bool nameConflict = await _context.LibraryVariableSets
			.AnyAsync(s => s.Name == request.Name && s.Id != id);

		if (nameConflict)
		{
			return Conflict(new ProblemDetails
			{
				Status = StatusCodes.Status409Conflict,
				Title = "Unable to update library variable set.",
				Detail = $"A library variable set named '{request.Name}' already exists."
			});
		}

		Variable? variable = await _context.Variables
			.FirstOrDefaultAsync(v => v.SetType == LibrarySetType && v.OwnedBy == id);

		List<VariableModel> currentVariables = variable != null
			? SafeDeserialize(variable.Json)?.Variables ?? new List<VariableModel>()
			: new List<VariableModel>();

		List<VariableModel> incomingVariables = request.Variables ?? new List<VariableModel>();
		// The current variables are passed so that blank sensitive values inherit the stored
		// ciphertext; this must run before the incoming list is serialized.
		EncryptSensitiveValues(incomingVariables, currentVariables);
		incomingVariables = incomingVariables
			.Select(v => { v.Name = (v.Name ?? string.Empty).Trim(); return v; })
			.OrderBy(v => v.Name, StringComparer.OrdinalIgnoreCase)
			.ToList();

		// Capture old values for audit log before mutating
		var oldSnapshot = new { set.Name, set.Description, Variables = MaskSensitiveValues(currentVariables) };

		set.Name = request.Name;
		set.Description = request.Description;
		set.UpdatedOn = DateTimeOffset.UtcNow;

		string json = JsonSerializer.Serialize(new ProjectVariables { Variables = incomingVariables });

		// A set with no variables row gets one created here rather than failing.
		if (variable == null)
		{
			_context.Variables.Add(new prireNo.Data.Models.Variable
			{
				SetType = LibrarySetType,
				OwnedBy = id,
				Json = json
			});
		}
		else
		{
			variable.Json = json;
		}

		await _context.SaveChangesAsync();

		// Audit log — mask sensitive values
		await _auditLog.LogAsync(
			"Updated",
			"LibraryVariableSet",
			entityId: set.Id.ToString(),
			entityName: set.Name,
			new
			{
				OldValues = oldSnapshot,
				NewValues = new { set.Name, set.Description, Variables = MaskSensitiveValues(incomingVariables) }
			});

		// Mask sensitive values in response
		foreach (VariableModel variableModel in incomingVariables)
		{
			// As in Post, the nulling comes after the save and the audit call.
			if (variableModel.Values != null)
			{
				foreach (VariableValueModel val in variableModel.Values.Where(x => x.IsSensitive))
				{
					val.Value = null;
				}
			}
		}

		return Ok(new LibraryVariableSetDto
		{
			Id = set.Id,
			Name = set.Name,
			Description = set.Description,
			CreatedOn = set.CreatedOn,
			UpdatedOn = set.UpdatedOn,
			Variables = incomingVariables
		});
	}

	[HttpDelete("{id}")]
	[ProducesResponseType(204)]
	[ProducesResponseType(403)]
	[ProducesResponseType(404)]
	[ProducesResponseType(409)]
	public async Task<IActionResult> Delete(int id)
	{
		string? userId = User.FindFirstValue(System.Security.Claims.ClaimTypes.NameIdentifier);
		if (userId == null || !await _permissionService.CanEditLibraryVariableSetsAsync(userId))
			return Forbid();

		prireNo.Data.Models.LibraryVariableSet? set = await _context.LibraryVariableSets
			.FirstOrDefaultAsync(s => s.Id == id);

		if (set == null)
			return NotFound();

		// Deletion is refused while any project link remains, and the count goes into the 409
		// detail, for example "linked to 2 project(s)".
		int linkedCount = await _context.ProjectLibraryVariableSetLinks
			.CountAsync(l => l.LibraryVariableSetId == id);

		if (linkedCount > 0)
		{
			return Conflict(new ProblemDetails
			{
				Status = StatusCodes.Status409Conflict,
				Title = "Unable to delete library variable set.",
				Detail = $"This set is currently linked to {linkedCount} project(s). Unlink it from all projects before deleting."
			});
		}

		Variable? variable = await _context.Variables
			.FirstOrDefaultAsync(v => v.SetType == LibrarySetType && v.OwnedBy == id);

		if (variable != null)
		{
			// Both removals are committed by the same SaveChangesAsync.
			_context.Variables.Remove(variable);
		}

		_context.LibraryVariableSets.Remove(set);
		await _context.SaveChangesAsync();

		// Audit log
		await _auditLog.LogAsync(
			"Deleted",
			"LibraryVariableSet",
			entityId: id.ToString(),
			entityName: set.Name,
			new { OldValues = new { set.Name, set.Description } });

		return NoContent();
	}

	/// <summary>
	/// Turns missing, blank or malformed JSON into null so callers can fall back with ?? instead of
	/// handling JsonException; other exception types are not caught.
	/// </summary>
	private static ProjectVariables? SafeDeserialize(string? json)
	{
		if (string.IsNullOrWhiteSpace(json))
		{
			return null;
		}

		try
		{
			return JsonSerializer.Deserialize<ProjectVariables>(json);
		}
		catch (JsonException)
		{
			return null;
		}
	}

	/// <summary>
	/// Rewrites sensitive values in place on the incoming list. A non-empty value is encrypted with
	/// a fresh IV and stored as ciphertext, a pipe, then the IV. An empty or null value, when
	/// current variables are given, is replaced by the stored value matched first by variable Id
	/// and then by value Id; with no match it stays empty. Non-sensitive values are left alone.
	/// </summary>
	private void EncryptSensitiveValues(List<VariableModel> incoming, List<VariableModel>? currentVariables)
	{
		string? masterKeyBase64 = null;
		EncryptionService? encryptionService = null;

		foreach (VariableModel variableFromRequest in incoming)
		{
			if (variableFromRequest.Values == null)
			{
				continue;
			}

			foreach (VariableValueModel variableValue in variableFromRequest.Values.Where(x => x.IsSensitive))
			{
				if (!string.IsNullOrEmpty(variableValue.Value))
				{
					// The masterKey setting is passed through DecryptMasterKeyViaDPAPI and decoded
					// from base64 at most once per call, and only when some sensitive value needs
					// encrypting.
					if (encryptionService == null)
					{
						string masterKeyString = _configuration.GetValue<string>("masterKey", "")!;
						masterKeyBase64 ??= DataProtectionUtility.DecryptMasterKeyViaDPAPI(masterKeyString);
						encryptionService = new EncryptionService(Convert.FromBase64String(masterKeyBase64));
					}

					string iv = encryptionService.GenerateIV();
					string secretText = encryptionService.Encrypt(variableValue.Value, iv);
					variableValue.Value = $"{secretText}|{iv}";
				}
				else if (currentVariables != null)
				{
					// Example: an incoming variable Id 3 whose sensitive value Id 7 is empty takes
					// the already-stored Value of value 7 under variable 3.
					VariableModel? oldVariable = currentVariables.FirstOrDefault(x => x.Id == variableFromRequest.Id);
					VariableValueModel? oldValue = oldVariable?.Values?.FirstOrDefault(x => x.Id == variableValue.Id);

					// Preserve existing encrypted value when client sent an empty sensitive value
					if (oldValue != null)
					{
						variableValue.Value = oldValue.Value;
					}
				}
			}
		}
	}

	/// <summary>
	/// Builds audit copies in which sensitive values read "********", other values are kept, and a
	/// null Values list becomes empty; the input list is not modified.
	/// </summary>
	private static List<object> MaskSensitiveValues(List<VariableModel> variables)
	{
		return variables.Select(v => new
		{
			v.Id,
			v.Name,
			v.Description,
			v.Type,
			Values = (v.Values ?? new List<VariableValueModel>()).Select(val => new
			{
				val.Id,
				Value = val.IsSensitive ? "********" : val.Value,
				val.IsSensitive,
				val.Scope,
				val.IsCertificate,
				val.CertificateId,
				val.CertificateName
			}).ToList<object>()
		}).ToList<object>();
	}
}
