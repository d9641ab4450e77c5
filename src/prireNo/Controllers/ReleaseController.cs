/*
 * Serves the HTTP API for a project's releases: listing and paging them, looking up one release,
 * and returning its stored package, certificate and variable data. It also creates releases,
 * refreshes their snapshots and deletes them. Each action reads the caller's id from the
 * NameIdentifier claim and asks the permission service for view or create rights on the release's
 * project. When a release is looked up by id, it is loaded first so its project is known. Version
 * ordering runs in memory through SortKey. Creation freezes the process JSON, a merged variable
 * snapshot, the newest package for each IIS step action and the certificates those actions use.
 * Creation and deletion are written to the audit log after saving.
 */
using prireNo.Data.Models;
using prireNo.Models;
using prireNo.Services.AuditLog;
using prireNo.Services.Authorization;
using prireNo.Services.Deployment.Variables;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using System.Security.Claims;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace prireNo.Controllers
{
    [ApiController]
    [Route("api/[controller]")]
    public class ReleaseController : ControllerBase
    {
        private readonly ILogger<ReleaseController> _logger;
        private readonly IHttpContextAccessor _contextAccessor;
        /// <summary>
        /// The EF Core context used for every read and write. Releases loaded without AsNoTracking
        /// are tracked, so changes to them are persisted by SaveChangesAsync.
        /// </summary>
        private readonly pelvariaContext _context;
        private readonly IAuditLogService _auditLog;
        private readonly IPermissionService _permissionService;
        private readonly IReleaseVariableSnapshotBuilder _variableSnapshotBuilder;
        /// <summary>
        /// A fixed page size of 30, shared by the release paging and deployment history paging
        /// endpoints. It is set in the constructor rather than injected.
        /// </summary>
        private readonly int _pageSize;
        public ReleaseController(ILogger<ReleaseController> logger, IHttpContextAccessor contextAccessor, pelvariaContext context, IAuditLogService auditLog, IPermissionService permissionService, IReleaseVariableSnapshotBuilder variableSnapshotBuilder)
        {
            _permissionService = permissionService;
            _logger = logger;
            _contextAccessor = contextAccessor;
            _context = context;
            _auditLog = auditLog;
            _variableSnapshotBuilder = variableSnapshotBuilder;
            _pageSize = 30;
        }

        [HttpGet]
        [ProducesResponseType(200)]
        [ProducesResponseType(400)]
        [ProducesResponseType(403)]
        public async Task<ActionResult<IEnumerable<Release>>> GetAll(int projectId)
        {
			// A missing NameIdentifier claim is handled the same way as a failed permission check:
			// the caller gets Forbid.
			var currentUserId = User.FindFirstValue(ClaimTypes.NameIdentifier);
			if (currentUserId == null || !await _permissionService.CanViewProjectAsync(currentUserId, projectId))
				return Forbid();

			// AsEnumerable moves evaluation into memory because SortKey is a C# method the
			// database cannot run. Every release of the project is loaded before sorting.
			return Ok(_context.Releases.AsNoTracking().Where(x => x.ProjectId == projectId).AsEnumerable().OrderByDescending(x => SortKey(x.Version)));
        }

        [HttpGet("AllForProjectPaginated")]
        [ProducesResponseType(200)]
        [ProducesResponseType(400)]
        public async Task<ActionResult<PagedResponseOffset<Release>>> GetAllPaginated(int pageNumber, int projectId, string containsVersion = "")
        {
			var currentUserId = User.FindFirstValue(ClaimTypes.NameIdentifier);
			if (currentUserId == null || !await _permissionService.CanViewProjectAsync(currentUserId, projectId))
				return Forbid();

			// The page number is validated only after the permission check passes, so an
			// unauthorised caller gets Forbid even for a bad page number.
			if (pageNumber <= 0)
            {
                return BadRequest(new ProblemDetails
                {
                    Status = 400,
                    Title = "Unable to process releases fetching request.",
                    Detail = "Page number must be greater than 0."
                });
            }
            // containsVersion defaults to an empty string, which matches every version, so leaving
            // it out pages over all of the project's releases. The whole filtered set is loaded
            // because SortKey ordering happens in memory.
            var allResults = _context.Releases.AsNoTracking().Where(x => x.Version.Contains(containsVersion) && x.ProjectId == projectId).AsEnumerable().ToList();
            var resultCount = allResults.Count();
            // Pages start at 1. For example, pageNumber 2 skips 30 and takes the next 30, which
            // are the 31st to 60th releases by descending version. A page past the end yields an
            // empty list, while resultCount still gives the full total.
            var paginatedResults = allResults.OrderByDescending(t => SortKey(t.Version)).Skip((pageNumber - 1) * _pageSize).Take(_pageSize).ToList();
            return new PagedResponseOffset<Release>(paginatedResults, pageNumber, _pageSize, resultCount);
        }

        [HttpGet("LatestUndeployedReleases/{projectId}")]
        [ProducesResponseType(200)]
        [ProducesResponseType(403)]
        public async Task<ActionResult<IEnumerable<Release>>> GetLatestUndeployedReleases(int projectId)
        {
            var currentUserId = User.FindFirstValue(ClaimTypes.NameIdentifier);
            if (currentUserId == null || !await _permissionService.CanViewProjectAsync(currentUserId, projectId))
                return Forbid();

            // Ids of releases that have any deployment in this project are collected into a set.
            // The in-memory filter below can then test each release with one lookup.
            var deployedReleaseIds = _context.Deployments
                .Where(x => x.ProjectId == projectId)
                .Select(x => x.ReleaseId)
                .Distinct()
                .ToHashSet();

            // Returns at most three releases with no deployment, highest version first. The result
            // is empty when every release has been deployed.
            return Ok(_context.Releases.AsNoTracking()
                .Where(x => x.ProjectId == projectId)
                .AsEnumerable()
                .Where(r => !deployedReleaseIds.Contains(r.Id))
                .OrderByDescending(x => SortKey(x.Version))
                .Take(3));
        }

        [HttpGet("LatestReleaseForProject/{projectId}")]
        [ProducesResponseType(200)]
        [ProducesResponseType(204)]
        [ProducesResponseType(403)]
        public async Task<ActionResult<Release?>> GetLatestReleaseForProject(int projectId)
        {
			var currentUserId = User.FindFirstValue(ClaimTypes.NameIdentifier);
			if (currentUserId == null || !await _permissionService.CanViewProjectAsync(currentUserId, projectId))
				return Forbid();

			// FirstOrDefault gives null when the project has no releases. ASP.NET Core's default
			// formatters write a null Ok value as 204 No Content.
			return Ok(_context.Releases.AsNoTracking().Where(x => x.ProjectId == projectId).AsEnumerable().OrderByDescending(x => SortKey(x.Version)).FirstOrDefault());
        }

        [HttpGet("{id}")]
        [ProducesResponseType(200)]
        [ProducesResponseType(404)]
        [ProducesResponseType(400)]
        public async Task<ActionResult<Release>> GetAsync(int id)
        {
            // The release is loaded before the permission check because its ProjectId is what the
            // check needs.
            var release = await _context.Releases.FindAsync(id);
            if (release is null)
            {
                return NotFound();
            }

            var currentUserId = User.FindFirstValue(ClaimTypes.NameIdentifier);
            if (currentUserId == null || !await _permissionService.CanViewProjectAsync(currentUserId, release.ProjectId))
                return Forbid();

            return release;
        }

        [HttpGet("SelectedPackages/{releaseId}")]
        [ProducesResponseType(200)]
        [ProducesResponseType(404)]
        [ProducesResponseType(400)]
        public async Task<ActionResult<Models.Release.ReleasePackages>> GetReleaseSelectedPackagesAsync(int releaseId)
        {
            var release = await _context.Releases.FindAsync(releaseId);
            if (release is null)
                return NotFound();

            var currentUserId = User.FindFirstValue(ClaimTypes.NameIdentifier);
            if (currentUserId == null || !await _permissionService.CanViewProjectAsync(currentUserId, release.ProjectId))
                return Forbid();

            // release.Json holds the ReleasePackages document that Post serialises. A document
            // without a SelectedPackages list is answered with NotFound.
            var deserializedReleasePackages = JsonSerializer.Deserialize<Models.Release.ReleasePackages>(release.Json);
            if (deserializedReleasePackages?.SelectedPackages == null) return NotFound();

            var identifiers = deserializedReleasePackages.SelectedPackages
                .Select(sp => sp.PackageIdentifier)
                .Distinct()
                .ToList();

            // Every stored version of each referenced package identification is loaded in one
            // query, then matched by exact version below.
            var packages = await _context.Packages
                .AsNoTracking()
                .Where(p => identifiers.Contains(p.PackageIdentification))
                .ToListAsync();

            // Keys on the (identification, version) pair. If two package rows share the same pair,
            // ToDictionary throws.
            var lookup = packages.ToDictionary(p => (p.PackageIdentification, p.Version));

            // Selected packages that still exist get their publish date and description refreshed
            // from the package table. Entries with no match keep their stored values. Nothing here
            // is saved; only the response changes.
            foreach (var sp in deserializedReleasePackages.SelectedPackages)
            {
                if (lookup.TryGetValue((sp.PackageIdentifier, sp.PackageVersion), out var package))
                {
                    sp.PackagePublishDate = package.Created;
                    sp.PackageDescription = package.Description;
                }
            }

            return deserializedReleasePackages;
        }

        [HttpGet("SelectedCertificates/{releaseId}")]
        [ProducesResponseType(200)]
        [ProducesResponseType(404)]
        [ProducesResponseType(400)]
        public async Task<ActionResult<List<Models.Release.SelectedCertificate>>> GetReleaseSelectedCertificatesAsync(int releaseId)
        {
            var release = await _context.Releases.FindAsync(releaseId);
            if (release is null)
                return NotFound();

            var currentUserId = User.FindFirstValue(ClaimTypes.NameIdentifier);
            if (currentUserId == null || !await _permissionService.CanViewProjectAsync(currentUserId, release.ProjectId))
                return Forbid();

            var deserializedReleasePackages = JsonSerializer.Deserialize<Models.Release.ReleasePackages>(release.Json);
            // Returns an empty list when the stored document has no certificate list.
            return deserializedReleasePackages?.SelectedCertificates ?? [];
        }

		[HttpGet("VariableSnapshot/{releaseId}")]
		[ProducesResponseType(200)]
		[ProducesResponseType(404)]
		[ProducesResponseType(400)]
		public async Task<ActionResult<Models.Variables.ProjectVariables>> GetVariableSnapshotAsync(int releaseId)
		{
			var release = await _context.Releases
				.FirstOrDefaultAsync(x => x.Id == releaseId);

			// Returns 404 both when the release is missing and when it has no variable snapshot
			// yet.
			if (release == null || release.VariableSnapshotJson == null)
				return NotFound();

			var currentUserId = User.FindFirstValue(ClaimTypes.NameIdentifier);
			if (currentUserId == null || !await _permissionService.CanViewProjectAsync(currentUserId, release.ProjectId))
				return Forbid();

			var deserializedReleaseVariables = JsonSerializer.Deserialize<Models.Variables.ProjectVariables>(release.VariableSnapshotJson);
			if (deserializedReleaseVariables?.Variables == null) return NotFound();

			foreach (var variable in deserializedReleaseVariables.Variables)
			{
				// Sensitive values are blanked only in this deserialised copy. The stored snapshot
				// keeps them because nothing is saved here.
				foreach (var sensitiveValue in variable.Values.Where(x => x.IsSensitive))
					sensitiveValue.Value = null;
			}

			// Variables are returned sorted by name, whatever order the snapshot stored them in.
			deserializedReleaseVariables.Variables = deserializedReleaseVariables.Variables.OrderBy(x => x.Name).ToList();

			return deserializedReleaseVariables;
		}

		[HttpPost("CreateVariableSnapshot/{releaseId}")]
		[ProducesResponseType(200)]
		[ProducesResponseType(404)]
		[ProducesResponseType(400)]
		public async Task<ActionResult> UpdateVariableSnapshotAsync(int releaseId)
		{
			// Loaded with tracking, so the snapshot assignments below are persisted by
			// SaveChangesAsync.
			var release = await _context.Releases
				.FirstOrDefaultAsync(x => x.Id == releaseId);

			if (release is null)
				return NotFound();

			var currentUserId = User.FindFirstValue(ClaimTypes.NameIdentifier);
			// Refreshing snapshots needs create-release rights, not just view rights.
			if (currentUserId == null || !await _permissionService.CanCreateReleaseAsync(currentUserId, release.ProjectId))
				return Forbid();

			// Both snapshots are rebuilt from the project's current state. A project without a
			// process gets the literal JSON "{}".
			var process = await _context.Processes.FirstOrDefaultAsync(x => x.ProjectId == release.ProjectId);
			if (process == null)
				release.ProcessSnapshotJson = "{}";
			else
				release.ProcessSnapshotJson = process.Json;

			release.VariableSnapshotJson = await _variableSnapshotBuilder.BuildAsync(release.ProjectId);
			await _context.SaveChangesAsync();
			return Ok();
		}

		[HttpGet]
		[Route("DeploymentHistory")]
        [ProducesResponseType(200)]
        [ProducesResponseType(400)]
		public async Task<ActionResult<PagedResponseOffset<DeploymentHistory>>> GetDeploymentHistory(int releaseId, int pageNumber)
		{
            // When the release does not exist, the permission check is skipped. The history query
            // then finds no rows and returns an empty page.
            var release = await _context.Releases.FindAsync(releaseId);
            if (release is not null)
            {
                var currentUserId = User.FindFirstValue(ClaimTypes.NameIdentifier);
                if (currentUserId == null || !await _permissionService.CanViewProjectAsync(currentUserId, release.ProjectId))
                    return Forbid();
            }

            if (pageNumber <= 0)
            {
                return BadRequest(new ProblemDetails
                {
                    Status = 400,
                    Title = "Unable to process package fetching request.",
                    Detail = "Page number must be greater than 0."
                });
            }
            // Counting and paging both run in the database, newest CreatedOn first. The count
            // covers all of the release's history rows, not just the current page.
            var query = _context.DeploymentHistories.Where(x => x.ReleaseId == releaseId);
            var resultCount = await query.CountAsync();
            
            var result = await query.OrderByDescending(x => x.CreatedOn).Skip((pageNumber - 1) * _pageSize).Take(_pageSize).AsNoTracking().ToListAsync();
            return new PagedResponseOffset<DeploymentHistory>(result, pageNumber, _pageSize, resultCount);
        }

		[HttpPost]
		[ProducesResponseType(typeof(Release), 201)]
		[ProducesResponseType(400)]
		[ProducesResponseType(403)]
		public async Task<IActionResult> Post([FromBody] ReleaseDto release)
		{
            var currentUserId = User.FindFirstValue(ClaimTypes.NameIdentifier);
            // Permission is checked against the project id in the request body, before confirming
            // that the project exists.
            if (currentUserId == null || !await _permissionService.CanCreateReleaseAsync(currentUserId, release.ProjectId))
                return Forbid();

			var project = await _context.Projects.FirstOrDefaultAsync(x => x.Id == release.ProjectId);
			if (project is null)
			{
				return BadRequest(new ProblemDetails
				{
					Status = 400,
					Title = "Unable to create a new release.",
					Detail = $"A project required to create requested release does not exist."
				});
			}

			// Uniqueness is an exact string match within the project, so "1.0" and "1.0.0" count
			// as different versions.
			var existingRelease = await _context.Releases.FirstOrDefaultAsync(x => x.Version == release.Version && x.ProjectId == release.ProjectId);
			if (existingRelease is not null)
			{
				return BadRequest(new ProblemDetails
				{
					Status = 400,
					Title = "Unable to create a new release.",
					Detail = $"An existing release with this version was found."
				});
			}

			var process = await _context.Processes.FirstOrDefaultAsync(x => x.ProjectId == project.Id);
			var processModel = process != null ? JsonSerializer.Deserialize<Models.Process.ProjectProcess>(process.Json) : null;
			// A process row whose JSON has a null or empty step list is rejected the same way as a
			// missing process.
			if (process is null || processModel?.Steps == null || processModel.Steps.Count == 0)
			{
				return BadRequest(new ProblemDetails
				{
					Status = 400,
					Title = "Unable to create a new release.",
					Detail = "The project has no deployment process defined. Define at least one process step before creating a release."
				});
			}

			// The snapshot is built once. It is used both to resolve certificate variables below
			// and as the release's stored variable snapshot.
			var mergedVariableSnapshotJson = await _variableSnapshotBuilder.BuildAsync(release.ProjectId);

			var releasePackages = new Models.Release.ReleasePackages();
			var selectedPackages = new List<Models.Release.SelectedPackage>();
			var selectedCertificates = new List<Models.Release.SelectedCertificate>();
			// Only actions with ActionType "IIS" contribute. Each one adds exactly one package
			// entry and at most one certificate entry.
			foreach (var step in processModel.Steps)
			{
				foreach (var action in step.StepActions.Where(x => x.ActionType == "IIS"))
				{
					// All versions of the referenced package are loaded, and the one with the
					// highest stored VersionSortKey is chosen. Any missing package aborts the
					// whole request before anything is saved.
					var packages = await _context.Packages.Where(x => x.PackageIdentification == action.Properties.ActionPackagePackageId).ToListAsync();
					var package = packages.OrderByDescending(x => x.VersionSortKey).FirstOrDefault();
					if (package is null)
					{
						return BadRequest(new ProblemDetails
						{
							Status = 400,
							Title = "Unable to create a new release.",
							Detail = $"One of the process steps references a package which does not exist. Package identification: {action.Properties.ActionPackagePackageId}"
						});
					}

					selectedPackages.Add(new Models.Release.SelectedPackage
					{
						ActionId = action.Id,
						PackageDescription = package.Description,
						PackageIdentifier = package.PackageIdentification,
						PackagePublishDate = package.Created,
						PackageVersion = package.Version,
						UsedByStepName = step.Name,
						UsedByStepId = step.Id
					});

					// Direct certificate ID in step action properties
					if (action.Properties.ActionIisWebSiteCertificateId.HasValue)
					{
						// A certificate id set directly on the action takes precedence. The
						// variable lookup below runs only when no direct id exists.
						var linkedCert = await _context.Certificates.AsNoTracking()
							.FirstOrDefaultAsync(x => x.Id == action.Properties.ActionIisWebSiteCertificateId.Value);
						if (linkedCert is null)
						{
							return BadRequest(new ProblemDetails
							{
								Status = 400,
								Title = "Unable to create a new release.",
								Detail = $"Certificate with id {action.Properties.ActionIisWebSiteCertificateId.Value} referenced in step [{step.Name}] does not exist in the certificate library."
							});
						}

						selectedCertificates.Add(new Models.Release.SelectedCertificate
						{
							CertificateId = linkedCert.Id,
							CertificateName = linkedCert.Name,
							Thumbprint = linkedCert.Thumbprint,
							Subject = linkedCert.Subject,
							NotAfter = linkedCert.NotAfter,
							UsedByStepName = step.Name,
							UsedByStepId = step.Id
						});
					}

					// Certificate ID via variable binding in the IIS site bindings
					if (!action.Properties.ActionIisWebSiteCertificateId.HasValue &&
						!string.IsNullOrEmpty(action.Properties.ActionIisWebSiteBindings))
					{
						// If no binding uses a certificate variable, or that variable has no
						// explicit certificate id, no certificate is recorded for this action and
						// no error is raised.
						var certIdFromVariable = ResolveCertificateIdFromBindingVariables(action.Properties.ActionIisWebSiteBindings, mergedVariableSnapshotJson);
						if (certIdFromVariable.HasValue)
						{
							var variableCert = await _context.Certificates.AsNoTracking()
								.FirstOrDefaultAsync(x => x.Id == certIdFromVariable.Value);
							if (variableCert is null)
							{
								return BadRequest(new ProblemDetails
								{
									Status = 400,
									Title = "Unable to create a new release.",
									Detail = $"Certificate with id {certIdFromVariable.Value} referenced via a certificate variable in step [{step.Name}] does not exist in the certificate library."
								});
							}

							selectedCertificates.Add(new Models.Release.SelectedCertificate
							{
								CertificateId = variableCert.Id,
								CertificateName = variableCert.Name,
								Thumbprint = variableCert.Thumbprint,
								Subject = variableCert.Subject,
								NotAfter = variableCert.NotAfter,
								UsedByStepName = step.Name,
								UsedByStepId = step.Id
							});
						}
					}
				}
			}

			releasePackages.SelectedPackages = selectedPackages;
			releasePackages.SelectedCertificates = selectedCertificates;

			// The process JSON stored on the release is the same document that was validated
			// above. The package choices are serialised into Json.
			var newRelease = new Release
			{
				Created = DateTimeOffset.UtcNow,
				CreatedBy = User.Identity.Name,
				Json = JsonSerializer.Serialize(releasePackages),
				ProjectId = release.ProjectId,
				Version = release.Version,
				ReleaseNotes = release.ReleaseNotes
			};
			newRelease.VariableSnapshotJson = mergedVariableSnapshotJson;
			newRelease.ProcessSnapshotJson = process.Json;
			_context.Releases.Add(newRelease);
			// Saving happens before the audit entry so that the database-generated Id is available
			// for it.
			await _context.SaveChangesAsync();

			await _auditLog.LogAsync("Created", "Release", newRelease.Id.ToString(), $"v{newRelease.Version}", new
			{
				New = new { newRelease.Version, newRelease.ReleaseNotes, releasePackages.SelectedPackages, releasePackages.SelectedCertificates }
			});

			// The name "Get" resolves to GetAsync because MVC trims the Async suffix from action
			// names by default. The Location header therefore points at the by-id endpoint.
			return CreatedAtAction("Get", new { id = newRelease.Id }, newRelease);
		}

		[HttpDelete]
		[ProducesResponseType(200)]
		[ProducesResponseType(400)]
		public async Task<ActionResult> Delete(int id)
		{
			// The permission check runs only when the release exists. A missing release gets 400
			// instead of 404.
			var releaseToDelete = await _context.Releases.FindAsync(id);
            if (releaseToDelete is not null)
            {
                var currentUserId = User.FindFirstValue(ClaimTypes.NameIdentifier);
                if (currentUserId == null || !await _permissionService.CanCreateReleaseAsync(currentUserId, releaseToDelete.ProjectId))
                    return Forbid();
            }

            if (releaseToDelete is null)
			{
				return BadRequest(new ProblemDetails
				{
					Status = 400,
					Title = "Unable to delete a release.",
					Detail = $"Target release does not exist."
				});
			}

			// Remove all related deployments
			var deploymentsToDelete = await _context.Deployments.Where(x => x.ReleaseId == id).ToListAsync();
			foreach (var deploymentToDelete in deploymentsToDelete)
			{
				// FirstOrDefaultAsync finds at most one history row per deployment, so at most one
				// is removed for each.
				var deploymentHistoryToDelete = await _context.DeploymentHistories.FirstOrDefaultAsync(x => x.DeploymentId == deploymentToDelete.Id);

				if (deploymentHistoryToDelete is not null)
				{
					_context.DeploymentHistories.Remove(deploymentHistoryToDelete);
				}
				_context.Deployments.Remove(deploymentToDelete);
			}

			// The version and notes are captured before removal so the audit entry can record the
			// old values.
			var oldSnapshot = new { releaseToDelete.Version, releaseToDelete.ReleaseNotes };

			_context.Releases.Remove(releaseToDelete);
			// A single SaveChangesAsync removes the release together with its deployments and the
			// history rows queued above.
			await _context.SaveChangesAsync();

			await _auditLog.LogAsync("Deleted", "Release", releaseToDelete.Id.ToString(), $"v{releaseToDelete.Version}", new { Old = oldSnapshot });
			return Ok();
		}

		// Release versions are free text: the numeric part orders them ("1" as 1.0, a "-suffix" ignored), anything else sorts last.
		private static Version SortKey(string version)
		{
			// Examples: "2.1.0-beta" becomes "2.1.0" and parses to 2.1.0. "3" becomes "3.0".
			// "1.4+build7" becomes "1.4". "abc", "v1.2" and five-part versions fail to parse and
			// become 0.0, so they come last in descending order.
			var numeric = version.Split('-', '+')[0];
			return Version.TryParse(numeric.Contains('.') ? numeric : numeric + ".0", out var parsed) ? parsed : new Version();
		}

		private static int? ResolveCertificateIdFromBindingVariables(string bindingsJson, string? mergedVariableSnapshotJson)
		{
			// The bindings property must hold a JSON array. Parse returns null only for the
			// literal JSON null, which yields no certificate.
			var bindings = JsonNode.Parse(bindingsJson)?.AsArray();
			if (bindings == null) return null;

			string? certificateVariableName = null;
			foreach (var binding in bindings)
			{
				// The first binding whose certificateSource is "variable" and whose
				// certificateVariable is non-empty decides the variable. Later bindings are
				// ignored.
				if (binding?["certificateSource"]?.GetValue<string>() == "variable")
				{
					certificateVariableName = binding["certificateVariable"]?.GetValue<string>();
					if (!string.IsNullOrEmpty(certificateVariableName))
						break;
				}
			}

			if (string.IsNullOrEmpty(certificateVariableName))
				return null;

			if (string.IsNullOrWhiteSpace(mergedVariableSnapshotJson))
				return null;

			// The snapshot is the same merged JSON that Post stores. The variable name is matched
			// ignoring case.
			var snapshot = JsonSerializer.Deserialize<Models.Variables.ProjectVariables>(mergedVariableSnapshotJson);
			var variable = snapshot?.Variables?.FirstOrDefault(v =>
				string.Equals(v.Name, certificateVariableName, StringComparison.OrdinalIgnoreCase));
			if (variable == null) return null;

			// Only return an explicit ID if at least one value has one.
			var explicitValue = variable.Values?.FirstOrDefault(v => v.CertificateId.HasValue);
			return explicitValue?.CertificateId;
		}
    }
}
