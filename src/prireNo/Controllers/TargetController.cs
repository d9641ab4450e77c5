/*
 * Exposes an HTTP API for deployment targets: a filtered, paged list, status summary counts,
 * single lookup, and create, update and delete. Each target keeps its environment ids and role
 * names as "|"-joined strings and its health inside a JSON text column, so most filtering and
 * counting is done by splitting strings or matching substrings in memory. Reads are limited
 * through the permission service's accessible environment ids, and writes through
 * RequireEnvironmentManager. Creating a target, re-enabling one or changing its thumbprint first
 * runs a gRPC handshake pinned to the target's certificate thumbprint. Every successful write
 * records an audit entry with masked before/after snapshots.
 */
using prireNo.Data.Models;
using prireNo.Models;
using prireNo.Models.Targets;
using prireNo.Services.AuditLog;
using prireNo.Services.Authorization;
using prireNo.Services.Certificate;
using prireNo.Services.Licensing;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using System.Security.Claims;
using System.Text.Json;

namespace prireNo.Controllers
{
    /// <summary>
    /// Routes resolve under api/Target, because the [controller] token takes the class name without
    /// its Controller suffix.
    /// </summary>
    [ApiController]
    [Route("api/[controller]")]
    public class TargetController : ControllerBase
    {
        /// <summary>
        /// Used by every action to turn the caller's NameIdentifier claim into roles or accessible
        /// environment ids.
        /// </summary>
        private IPermissionService _permissionService;
        private readonly ILogger<TargetController> _logger;
        private readonly IHttpContextAccessor _contextAccessor;
        /// <summary>
        /// Database context holding the Targets and Environments sets that every action reads or
        /// changes.
        /// </summary>
        private readonly pelvariaContext _context;
        private readonly IAuditLogService _auditLog;
        private readonly ILicenseService _licenseService;

        /// <summary>
        /// GetAll uses this fixed value both to slice results and as the page size reported back in
        /// the response, so the client cannot choose it.
        /// </summary>
        private readonly int _pageSize;

        public TargetController(ILogger<TargetController> logger, IHttpContextAccessor contextAccessor, pelvariaContext context, IAuditLogService auditLog, ILicenseService licenseService, IPermissionService permissionService)
        {
            _permissionService = permissionService;
            _logger = logger;
            _contextAccessor = contextAccessor;
            _context = context;
            _auditLog = auditLog;
            _licenseService = licenseService;
            _pageSize = 30;
        }

        /// <summary>
        /// Requires the EnvironmentManager role on any environment, and on each environment id in the given "|"-separated lists.
        /// </summary>
        private async Task<bool> RequireEnvironmentManager(params string?[] environments)
        {
            // A request with no NameIdentifier claim fails the check outright, so each write
            // action answers 403.
            var userId = User.FindFirstValue(ClaimTypes.NameIdentifier);
            if (userId == null) return false;
            var permissions = await _permissionService.GetPermissionsAsync(userId);
            // Because && binds tighter than ||, a system administrator or system manager passes
            // regardless of the lists. Anyone else needs some EnvironmentManager role plus that
            // role on every listed id. For example, the lists "2|5" and "5|9" need the role on 2,
            // 5 and 9. An entry that is not an integer fails the check, and no lists or empty
            // lists add no requirement.
            return permissions.IsSystemAdministrator || permissions.IsSystemManager || permissions.HasAnyEnvironmentRole("EnvironmentManager")
                && environments.SelectMany(x => (x ?? "").Split('|', StringSplitOptions.RemoveEmptyEntries)).All(x => int.TryParse(x, out var id) && permissions.HasEnvironmentRole("EnvironmentManager", id));
        }

        [HttpGet]
        [ProducesResponseType(200)]
        [ProducesResponseType(400)]
        [ProducesResponseType(403)]
        public async Task<ActionResult<PagedResponseOffset<TargetModel>>> GetAll(int pageNumber, string containsName = "", string hasRoles = "", string hasEnvironments = "", bool? isDisabled = null, bool? isHealthy = null, bool? isUnavailable = null)
        {
            var userId = User.FindFirstValue(ClaimTypes.NameIdentifier);
            if (userId == null) return Forbid();

            HashSet<string>? allowedEnvIds = null;
            // A null result leaves the caller unrestricted, so allowedEnvIds stays null. An empty
            // set means the caller can see nothing, so the request is refused.
            var accessibleEnvIds = await _permissionService.GetAccessibleEnvironmentIdsAsync(userId);
            if (accessibleEnvIds != null)
            {
                if (accessibleEnvIds.Count == 0) return Forbid();
                // Ids are turned into strings so they can be compared with the split entries of
                // the stored "|"-joined Environments text. Only ids that still exist in the
                // Environments table are kept.
                var envIds = await _context.Environments.AsNoTracking().Where(e => accessibleEnvIds.Contains(e.Id)).Select(e => e.Id.ToString()).ToListAsync();
                allowedEnvIds = envIds.ToHashSet(StringComparer.OrdinalIgnoreCase);
            }

            // The page check runs after the permission lookup, so a caller with no access gets 403
            // rather than 400 for a bad page number.
            if (pageNumber <= 0)
            {
                return BadRequest(new ProblemDetails { Status = 400, Title = "Unable to process task fetching request.", Detail = "Page number must be greater than 0." });
            }

            // Only the name filter runs in the database. The default empty containsName matches
            // every name, and every later filter runs in memory over this list.
            var targetFetched = await _context.Targets.AsNoTracking().Where(x => x.Name.Contains(containsName)).ToListAsync();

            // Filter by environment access
            if (allowedEnvIds != null)
            {
                // For a restricted caller, a target with no environments is dropped, and a target
                // is kept when at least one of its stored environment ids is accessible.
                targetFetched = targetFetched.Where(t =>
                    !string.IsNullOrEmpty(t.Environments) &&
                    t.Environments.Split('|').Any(env => allowedEnvIds.Contains(env)))
                    .ToList();
            }

            // Asking explicitly for none of the three states returns an empty page with a total of
            // 0.
            if (isHealthy == false && isUnavailable == false && isDisabled == false)
            {
                return new PagedResponseOffset<TargetModel>(new List<TargetModel>(), pageNumber, _pageSize, 0);
            }

            // Null and false both keep only enabled targets, so disabled targets appear only when
            // isDisabled is true.
            if (isDisabled == true)
            {
                targetFetched = targetFetched.Where(x => x.Disabled).ToList();
            }
            else
            {
                targetFetched = targetFetched.Where(x => !x.Disabled).ToList();
            }

            // Health is matched as a substring of the raw JSON, including the quotes. With both
            // flags true, a target is kept when either status text appears. When neither flag is
            // true, no health filtering happens.
            if (isHealthy == true || isUnavailable == true)
            {
                if (isHealthy == true && isUnavailable == true)
                {
                    List<Target> newTargetFetched = new List<Target>(targetFetched);
                    foreach (Target target in targetFetched)
                    {
                        if (target.Json.Contains("\"Healthy\"") == false && target.Json.Contains("\"Unavailable\"") == false)
                        {
                            newTargetFetched.Remove(target);
                        }
                    }
                    targetFetched = newTargetFetched;
                }
                else if (isHealthy == true)
                {
                    List<Target> newTargetFetched = new List<Target>(targetFetched);
                    foreach (Target target in targetFetched)
                    {
                        if (target.Json.Contains("\"Healthy\"") == false)
                        {
                            newTargetFetched.Remove(target);
                        }
                    }
                    targetFetched = newTargetFetched;
                }
                else if (isUnavailable == true)
                {
                    List<Target> newTargetFetched = new List<Target>(targetFetched);
                    foreach (Target target in targetFetched)
                    {
                        if (target.Json.Contains("\"Unavailable\"") == false)
                        {
                            newTargetFetched.Remove(target);
                        }
                    }
                    targetFetched = newTargetFetched;
                }
            }

            // The four branches cover every combination of empty and non-empty hasEnvironments and
            // hasRoles, so the throw after them is never reached.
            if ((string.IsNullOrEmpty(hasEnvironments) && string.IsNullOrEmpty(hasRoles)))
            {
                List<TargetModel> filteredTargetsList = new List<TargetModel>() { };
                // TargetDetails comes from deserializing the stored Json column for each target,
                // so the response carries the structured health data.
                foreach (var target in targetFetched) filteredTargetsList.Add(new TargetModel()
                {
                    Created = target.Created,
                    Name = target.Name,
                    CreatedBy = target.CreatedBy,
                    Disabled = target.Disabled,
                    Environments = target.Environments,
                    Hostname = target.Hostname,
                    Id = target.Id,
                    Port = target.Port,
                    Roles = target.Roles,
                    TargetDetails = JsonSerializer.Deserialize<TargetDetails>(target.Json),
                    Thumbprint = target.Thumbprint
                });

                // The total is counted before paging, so it reflects every match. With 70 matches,
                // page 3 skips 60 and returns 10 items sorted by Name.
                var totalCount = filteredTargetsList.Count;
                var paginatedTargetList = filteredTargetsList.OrderBy(x => x.Name).Skip((pageNumber - 1) * _pageSize).Take(_pageSize).ToList();
                return new PagedResponseOffset<TargetModel>(paginatedTargetList, pageNumber, _pageSize, totalCount);
            }
            else if (!string.IsNullOrEmpty(hasRoles) && !string.IsNullOrEmpty(hasEnvironments))
            {
                List<Target> filteredTargets = new List<Target>();
                List<Target> filteredTargetsTemp = new List<Target>();

                // Query values are comma-separated while stored values are "|"-separated. Matching
                // is exact per entry and ignores case, so "3,7" matches a stored "7|12" but not
                // "17".
                HashSet<string> hasEnvironmentsSet = new HashSet<string>(hasEnvironments.Split(","), StringComparer.OrdinalIgnoreCase);
                HashSet<string> hasRolesSet = new HashSet<string>(hasRoles.Split(","), StringComparer.OrdinalIgnoreCase);

                // With both filters given, a target must match at least one requested environment
                // and also at least one requested role.
                foreach (var target in targetFetched)
                {
                    bool hasAnyEnvironment = target.Environments.Split("|").Any(item => hasEnvironmentsSet.Contains(item));
                    if (hasAnyEnvironment == true) filteredTargetsTemp.Add(target);
                }
                foreach (var target in filteredTargetsTemp)
                {
                    bool hasAnyRole = target.Roles.Split("|").Any(item => hasRolesSet.Contains(item));
                    if (hasAnyRole == true) filteredTargets.Add(target);
                }

                List<TargetModel> filteredTargetsList = new List<TargetModel>() { };
                foreach (var target in filteredTargets) filteredTargetsList.Add(new TargetModel()
                {
                    Created = target.Created,
                    Name = target.Name,
                    CreatedBy = target.CreatedBy,
                    Disabled = target.Disabled,
                    Environments = target.Environments,
                    Hostname = target.Hostname,
                    Id = target.Id,
                    Port = target.Port,
                    Roles = target.Roles,
                    TargetDetails = JsonSerializer.Deserialize<TargetDetails>(target.Json),
                    Thumbprint = target.Thumbprint
                });

                var totalCount = filteredTargetsList.Count;
                var paginatedTargetList = filteredTargetsList.OrderBy(x => x.Name).Skip((pageNumber - 1) * _pageSize).Take(_pageSize).ToList();
                return new PagedResponseOffset<TargetModel>(paginatedTargetList, pageNumber, _pageSize, totalCount);
            }
            else if (!string.IsNullOrEmpty(hasEnvironments) && string.IsNullOrEmpty(hasRoles))
            {
                List<Target> filteredTargets = new List<Target>();

                // Only environments are filtered here, with the same comma/pipe matching as above.
                HashSet<string> hasEnvironmentsSet = new HashSet<string>(hasEnvironments.Split(","), StringComparer.OrdinalIgnoreCase);

                foreach (var target in targetFetched)
                {
                    bool hasAnyEnvironment = target.Environments.Split("|").Any(item => hasEnvironmentsSet.Contains(item));
                    if (hasAnyEnvironment == true) filteredTargets.Add(target);

                }

                List<TargetModel> filteredTargetsList = new List<TargetModel>() { };
                foreach (var target in filteredTargets) filteredTargetsList.Add(new TargetModel()
                {
                    Created = target.Created,
                    Name = target.Name,
                    CreatedBy = target.CreatedBy,
                    Disabled = target.Disabled,
                    Environments = target.Environments,
                    Hostname = target.Hostname,
                    Id = target.Id,
                    Port = target.Port,
                    Roles = target.Roles,
                    TargetDetails = JsonSerializer.Deserialize<TargetDetails>(target.Json),
                    Thumbprint = target.Thumbprint
                });

                var totalCount = filteredTargetsList.Count;
                var paginatedTargetList = filteredTargetsList.OrderBy(x => x.Name).Skip((pageNumber - 1) * _pageSize).Take(_pageSize).ToList();
                return new PagedResponseOffset<TargetModel>(paginatedTargetList, pageNumber, _pageSize, totalCount);
            }
            else if (!string.IsNullOrEmpty(hasRoles) && string.IsNullOrEmpty(hasEnvironments))
            {
                List<Target> filteredTargets = new List<Target>();

                // Only roles are filtered here, by exact, case-insensitive role name.
                HashSet<string> hasRolesSet = new HashSet<string>(hasRoles.Split(","), StringComparer.OrdinalIgnoreCase);

                foreach (var target in targetFetched)
                {
                    bool hasAnyRole = target.Roles.Split("|").Any(item => hasRolesSet.Contains(item));
                    if (hasAnyRole == true) filteredTargets.Add(target);
                }

                List<TargetModel> filteredTargetsList = new List<TargetModel>() { };
                foreach (var target in filteredTargets) filteredTargetsList.Add(new TargetModel()
                {
                    Created = target.Created,
                    Name = target.Name,
                    CreatedBy = target.CreatedBy,
                    Disabled = target.Disabled,
                    Environments = target.Environments,
                    Hostname = target.Hostname,
                    Id = target.Id,
                    Port = target.Port,
                    Roles = target.Roles,
                    TargetDetails = JsonSerializer.Deserialize<TargetDetails>(target.Json),
                    Thumbprint = target.Thumbprint
                });

                var totalCount = filteredTargetsList.Count;
                var paginatedTargetList = filteredTargetsList.OrderBy(x => x.Name).Skip((pageNumber - 1) * _pageSize).Take(_pageSize).ToList();
                return new PagedResponseOffset<TargetModel>(paginatedTargetList, pageNumber, _pageSize, totalCount);
            }
            throw new InvalidOperationException();
        }

        [HttpGet]
        [Route("Summary")]
        [ProducesResponseType(200)]
        [ProducesResponseType(403)]
        public async Task<ActionResult<TargetSummary>> GetTargetsSummary()
        {
            var userId = User.FindFirstValue(ClaimTypes.NameIdentifier);
            if (userId == null) return Forbid();
            var permissions = await _permissionService.GetPermissionsAsync(userId);
            // Access needs system administrator or manager, the global EnvironmentViewer role, or
            // any environment role at all.
            if (!permissions.IsSystemAdministrator && !permissions.IsSystemManager &&
                !permissions.GlobalRoles.Contains("EnvironmentViewer") &&
                permissions.EnvironmentRoles.Count == 0) return Forbid();

            // The healthy test matches Healthy without quotes, while unavailable matches the
            // quoted word. All counts here run over the whole Targets table, not only the caller's
            // environments.
            var healthy = _context.Targets.Where(x => x.Json.Contains("Healthy") == true && x.Disabled == false);
            var unavailable = _context.Targets.Where(x => x.Json.Contains("\"Unavailable\"") == true && x.Disabled == false);
            var disabled = _context.Targets.Where(x => x.Disabled == true);
            TargetSummary summary = new TargetSummary();
            summary.Healthy = await healthy.CountAsync();
            summary.Disabled = await disabled.CountAsync();
            summary.Unavailable = await unavailable.CountAsync();
            // Total is the sum of the three counts, not a row count, so an enabled target whose
            // JSON matches neither status is left out of it.
            summary.Total = summary.Healthy + summary.Unavailable + summary.Disabled;
            // These two counts include disabled targets and treat null and empty text alike.
            summary.WithoutEnvironment = await _context.Targets.CountAsync(x => x.Environments == null || x.Environments == "");
            summary.WithoutRole = await _context.Targets.CountAsync(x => x.Roles == null || x.Roles == "");
            return summary;
        }

        [HttpGet]
        [Route("Summary/Environment")]
        [ProducesResponseType(200)]
        public async Task<ActionResult<TargetSummary>> GetTargetsSummaryForEnvironment(int environmentId)
        {
            var userId = User.FindFirstValue(ClaimTypes.NameIdentifier);
            // Access is decided per environment, unlike the role-based check in GetTargetsSummary.
            if (userId == null || !await _permissionService.CanViewEnvironmentAsync(userId, environmentId))
                return Forbid();

            // Every target is loaded into memory, because environment membership can only be
            // tested by splitting the stored string.
            var targets = _context.Targets.AsNoTracking().ToHashSet();
            List<Target> results = new List<Target>() { };
            List<Target> healthy = new List<Target>() { };
            List<Target> unavailable = new List<Target>() { };

            foreach (var target in targets)
            {
                string[] environments = target.Environments.Split("|");
                // The id is compared as an exact string per entry, so environment 4 matches "14|4"
                // through its second entry but does not match "14" alone.
                bool containsId = environments.Any(environmentId.ToString().Equals);
                if (containsId == true)
                {
                    results.Add(target);
                    // Uses the same substring rules as GetTargetsSummary, so the two summaries
                    // classify targets the same way.
                    if (target.Json.Contains("Healthy") == true && target.Disabled == false) healthy.Add(target);
                    if (target.Json.Contains("\"Unavailable\"") == true && target.Disabled == false) unavailable.Add(target);
                }
            }

            // WithoutEnvironment and WithoutRole are not filled in here, because every counted
            // target already belongs to this environment.
            TargetSummary summary = new TargetSummary();
            summary.Healthy = healthy.Count;
            summary.Disabled = results.Where(x => x.Disabled == true).Count();
            summary.Unavailable = unavailable.Where(x => x.Disabled == false).Count();
            summary.Total = summary.Healthy + summary.Unavailable + summary.Disabled;
            return summary;
        }

        [HttpGet("{id}")]
        [ProducesResponseType(200)]
        [ProducesResponseType(404)]
        [ProducesResponseType(400)]
        public async Task<ActionResult<Target?>> GetAsync(int id)
        {
            // The lookup comes before the caller check, so an unknown id gives 404 even to a
            // caller without access.
            var target = await _context.Targets.FindAsync(id);

            if (target == null)
            {
                return NotFound();
            }

            var userId = User.FindFirstValue(ClaimTypes.NameIdentifier);
            if (userId == null) return Forbid();

            // A target with no environments is returned to any caller with an id. Otherwise, a
            // restricted caller must share at least one environment with it.
            if (!string.IsNullOrEmpty(target.Environments))
            {
                var accessibleEnvIds = await _permissionService.GetAccessibleEnvironmentIdsAsync(userId);
                if (accessibleEnvIds != null)
                {
                    var envIds = await _context.Environments.AsNoTracking()
                        .Where(e => accessibleEnvIds.Contains(e.Id))
                        .Select(e => e.Id.ToString())
                        .ToListAsync();
                    var allowedEnvIds = envIds.ToHashSet(StringComparer.OrdinalIgnoreCase);
                    var targetEnvIds = target.Environments.Split('|');
                    if (!targetEnvIds.Any(env => allowedEnvIds.Contains(env)))
                        return Forbid();
                }
            }

            // The stored entity itself is returned, including the raw Json and Thumbprint, rather
            // than a TargetModel.
            return target;
        }

        [HttpPost()]
        [ProducesResponseType(typeof(Target), 201)]
        [ProducesResponseType(400)]
        public async Task<IActionResult> Post([FromBody] TargetDto target)
        {
            // This first check passes no environment lists, so it needs only the basic role; the
            // environments in the request are not checked on create.
            if (!await RequireEnvironmentManager()) return Forbid();

            // A missing, invalid or expired license blocks creation entirely.
            var license = await _licenseService.GetValidatedLicenseAsync();
            if (!license.IsCompliant)
                return BadRequest(new ProblemDetails { Status = 400, Title = "Unable to create a new deployment target.", Detail = "pelvaRia Server license is not configured, invalid, or expired." });

            if (license.License.MaxDeploymentTargets.HasValue)
            {
                // Only enabled targets count toward the cap. With a cap of 10 and 10 enabled
                // targets, the new one is refused even if disabled targets exist.
                var currentCount = await _context.Targets.CountAsync(t => !t.Disabled);
                if (currentCount >= license.License.MaxDeploymentTargets.Value)
                    return BadRequest(new ProblemDetails { Status = 400, Title = "Unable to create a new deployment target.", Detail = $"Licensed for max {license.License.MaxDeploymentTargets.Value} deployment targets." });
            }

            // Names must be unique, so a name already in use falls through to the duplicate-name
            // error at the end.
            var existingTarget = await _context.Targets.FirstOrDefaultAsync(x => x.Name.Equals(target.Name));
            if (existingTarget == null)
            {
                try
                {
                    HttpClientHandler httpHandler = new HttpClientHandler();
                    // The TLS callback ignores chain errors and accepts the connection only when
                    // the presented certificate's thumbprint equals the supplied one, compared
                    // without regard to case.
                    httpHandler.ServerCertificateCustomValidationCallback = (message, agentCertificate, chain, errors) =>
                        agentCertificate != null && string.Equals(agentCertificate.Thumbprint, target.Thumbprint, StringComparison.OrdinalIgnoreCase);
                    var address = $"https://{target.Hostname}:{target.Port}";
                    // The using declaration disposes the channel when the try block exits, on both
                    // success and early return.
                    using var channel = Grpc.Net.Client.GrpcChannel.ForAddress(address, new Grpc.Net.Client.GrpcChannelOptions { HttpHandler = httpHandler });
                    var client = new Agent.AgentClient(channel);

                    var certificateService = new CertificateService();
                    // The server's own certificate is loaded so its thumbprint can be sent to the
                    // agent in the handshake request.
                    var certificate = certificateService.LoadCertificate("pelvaRia Server");

                    var thumbprintResponse = await client.WhatIsYourThumbprintAsync(new ThumbPrintRequest { Thumbprint = certificate.Thumbprint });
                    // The agent passes two checks: the pinned TLS certificate, then its reply
                    // thumbprint, which must equal the one the caller supplied.
                    if (thumbprintResponse is null || !thumbprintResponse.Thumbprint.Equals(target.Thumbprint, StringComparison.OrdinalIgnoreCase))
                    {
                        return BadRequest(new ProblemDetails { Status = 400, Title = "Unable to create a new deployment target.", Detail = "The deployment target responded with a thumbprint that does not match the provided thumbprint." });
                    }

                    // A target that passed the handshake is stored as healthy, checked now, and
                    // not unavailable.
                    var targetDetails = new TargetDetails()
                    {
                        Health = new Health()
                        {
                            LastChecked = DateTimeOffset.UtcNow,
                            Status = HealthTimestamps.StatusHealthy,
                            UnavailableSince = null
                        }
                    };

                    Target newTarget = new Target
                    {
                        Name = target.Name,
                        Disabled = false,
                        Created = DateTimeOffset.UtcNow,
                        CreatedBy = User.Identity.Name!,
                        Json = System.Text.Json.JsonSerializer.Serialize(targetDetails),
                        Hostname = target.Hostname,
                        Port = target.Port,
                        Thumbprint = target.Thumbprint
                    };

                    // Environments are stored as "|"-joined ids and roles as "|"-joined names, the
                    // format every read action splits.
                    newTarget.Environments = string.Join("|", target.Environments.Select(x => x.Id));

                    newTarget.Roles = string.Join("|", target.Roles.Select(x => x.Name));

                    await _context.Targets.AddAsync(newTarget);
                    // Saving assigns newTarget.Id, which the audit entry and the CreatedAtAction
                    // location both need, so the save must come first.
                    await _context.SaveChangesAsync();

                    await _auditLog.LogAsync("Created", "Target",
                        newTarget.Id.ToString(), newTarget.Name,
                        new { After = TargetAuditSnapshot(newTarget) });

                    return CreatedAtAction("Get", new { id = newTarget.Id }, newTarget);
                }
                catch (Exception ex) when (ex is not DbUpdateException)
                {
                    // The exception filter lets DbUpdateException propagate. Any other failure,
                    // including a refused connection or a bad certificate, is reported as a failed
                    // handshake.
                    _logger.LogError("Unable to create a new deployment target. Exception: " + ex);
                    return BadRequest(new ProblemDetails { Status = 400, Title = "Unable to create a new deployment target.", Detail = "The deployment target failed to respond to handshake request." });
                }
            }
            // Reached only when a target with the same name already exists.
            return BadRequest(new ProblemDetails { Status = 400, Title = "Unable to create a new deployment target.", Detail = "A deployment target with the same name already exists." });
        }

        [HttpPut]
        [ProducesResponseType(200)]
        [ProducesResponseType(400)]
        public async Task<ActionResult> Put(int id, [FromBody] TargetDto updatedModel)
        {
            // A first cheap check before the lookup. The full check below also needs the target's
            // stored environments.
            if (!await RequireEnvironmentManager()) return Forbid();

            var existingTarget = await _context.Targets.FindAsync(id);
            if (existingTarget == null) return BadRequest();
            if (existingTarget.Name == null) return BadRequest();
            // The caller must manage every environment the target has now and every one it will
            // have after the update, so a target cannot be moved out of or into an environment the
            // caller does not manage.
            if (!await RequireEnvironmentManager(existingTarget.Environments, string.Join("|", updatedModel.Environments.Select(x => x.Id)))) return Forbid();

            // Taken before any field changes, so the audit entry can show the previous state.
            var oldSnapshot = TargetAuditSnapshot(existingTarget);
            // Re-enabling means going from disabled to enabled. A thumbprint change only counts
            // when the target stays or becomes enabled, so disabling a target never triggers a
            // handshake.
            bool isBeingEnabled = existingTarget.Disabled && !updatedModel.Disabled;
            bool isThumbprintChanging = !updatedModel.Disabled && !existingTarget.Thumbprint.Equals(updatedModel.Thumbprint, StringComparison.OrdinalIgnoreCase);

            if (isBeingEnabled)
            {
                // The cap is enforced only when the license is compliant and sets a maximum, so a
                // non-compliant license does not block enabling here.
                var license = await _licenseService.GetValidatedLicenseAsync();
                if (license.IsCompliant && license.License.MaxDeploymentTargets.HasValue)
                {
                    // This target is excluded from the count. With a cap of 5 and 5 other enabled
                    // targets, enabling it is refused.
                    var currentCount = await _context.Targets.CountAsync(t => !t.Disabled && t.Id != id);
                    if (currentCount >= license.License.MaxDeploymentTargets.Value)
                        return BadRequest(new ProblemDetails { Status = 400, Title = "Unable to enable the deployment target.", Detail = $"Licensed for max {license.License.MaxDeploymentTargets.Value} deployment targets." });
                }
            }

            if (isBeingEnabled || isThumbprintChanging)
            {
                try
                {
                    HttpClientHandler httpHandler = new HttpClientHandler();
                    httpHandler.ServerCertificateCustomValidationCallback = (message, agentCertificate, chain, errors) =>
                        agentCertificate != null && string.Equals(agentCertificate.Thumbprint, updatedModel.Thumbprint, StringComparison.OrdinalIgnoreCase);
                    // The handshake uses the new hostname, port and thumbprint, so the values
                    // being saved are the ones verified.
                    var address = $"https://{updatedModel.Hostname}:{updatedModel.Port}";
                    using var channel = Grpc.Net.Client.GrpcChannel.ForAddress(address, new Grpc.Net.Client.GrpcChannelOptions { HttpHandler = httpHandler });
                    var client = new Agent.AgentClient(channel);

                    var certificateService = new CertificateService();
                    var certificate = certificateService.LoadCertificate("pelvaRia Server");

                    var thumbprintResponse = await client.WhatIsYourThumbprintAsync(new ThumbPrintRequest { Thumbprint = certificate.Thumbprint });
                    if (thumbprintResponse is null || !thumbprintResponse.Thumbprint.Equals(updatedModel.Thumbprint, StringComparison.OrdinalIgnoreCase))
                    {
                        return BadRequest(new ProblemDetails { Status = 400, Title = "Unable to update the deployment target.", Detail = "The deployment target responded with a thumbprint that does not match the expected thumbprint." });
                    }

                    // After a successful handshake, only Status and LastChecked are rewritten in
                    // the stored JSON; other health fields such as UnavailableSince keep their
                    // stored values.
                    var targetDetails = System.Text.Json.JsonSerializer.Deserialize<TargetDetails>(existingTarget.Json);
                    targetDetails!.Health!.Status = HealthTimestamps.StatusHealthy;
                    targetDetails.Health!.LastChecked = DateTimeOffset.UtcNow;
                    existingTarget.Json = System.Text.Json.JsonSerializer.Serialize(targetDetails);
                }
                catch (Exception ex)
                {
                    // Unlike Post, every exception is caught here, database errors included, and
                    // reported as a failed health check.
                    _logger.LogError("Unable to update deployment target. Health check failed. Exception: " + ex);
                    return BadRequest(new ProblemDetails { Status = 400, Title = "Unable to update the deployment target.", Detail = "The deployment target failed to respond to the health check request." });
                }
            }

            // Every editable field is overwritten from the request, whether or not a handshake
            // ran.
            existingTarget.Name = updatedModel.Name;
            existingTarget.Hostname = updatedModel.Hostname;
            existingTarget.Port = updatedModel.Port;
            existingTarget.Thumbprint = updatedModel.Thumbprint;
            existingTarget.Disabled = updatedModel.Disabled;

            // Replaced with the same "|"-joined format used on create.
            existingTarget.Environments = string.Join("|", updatedModel.Environments.Select(x => x.Id));

            existingTarget.Roles = string.Join("|", updatedModel.Roles.Select(x => x.Name));

            // One save persists both the field changes and any health update made above.
            await _context.SaveChangesAsync();

            // The audit entry pairs the snapshot taken before the changes with one taken after.
            await _auditLog.LogAsync("Updated", "Target",
                existingTarget.Id.ToString(), existingTarget.Name,
                new { Before = oldSnapshot, After = TargetAuditSnapshot(existingTarget) });

            return Ok();
        }

        [HttpDelete]
        [ProducesResponseType(200)]
        [ProducesResponseType(400)]
        public async Task<ActionResult> Delete(int id)
        {
            // The basic role is checked first; the target's own environments are checked once it
            // has been loaded.
            if (!await RequireEnvironmentManager()) return Forbid();

            var targetToDelete = await _context.Targets.FindAsync(id);
            if (targetToDelete == null) return BadRequest();
            // The caller must manage every environment the target belongs to before it can be
            // deleted.
            if (!await RequireEnvironmentManager(targetToDelete.Environments)) return Forbid();
            // The snapshot is taken before removal so the audit entry can record what was deleted.
            var oldSnapshot = targetToDelete != null ? TargetAuditSnapshot(targetToDelete) : null;
            _context.Remove(targetToDelete!);
            await _context.SaveChangesAsync();

            await _auditLog.LogAsync("Deleted", "Target",
                id.ToString(), targetToDelete?.Name, oldSnapshot != null ? new { Before = oldSnapshot } : null);

            return Ok();
        }

        /// <summary>
        /// Builds the audit view of a target with the thumbprint masked, so audit entries never
        /// store it. Environments and Roles stay in their stored "|"-joined form.
        /// </summary>
        private static object TargetAuditSnapshot(Target target) => new
        {
            target.Name,
            target.Hostname,
            target.Port,
            Thumbprint = "********",
            target.Disabled,
            target.Environments,
            target.Roles
        };
    }
}
