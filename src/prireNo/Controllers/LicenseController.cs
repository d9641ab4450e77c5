/*
 * Serves the single license record kept as JSON in the Configurations row whose Item is "license".
 * Reading and replacing that raw record both pass through RequireSystemAdmin first, while the
 * status endpoint asks the licensing service for a validated license and adds live project and
 * target counts from the database. PutAsync inserts the row when it is absent and overwrites it
 * otherwise, so repeated calls keep updating the same row rather than adding new ones.
 */
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

using prireNo.Data.Models;
using prireNo.Models.License;

namespace prireNo.Controllers;

[Route("api/[controller]")]
[ApiController]
public class LicenseController : ControllerBase
{
    private readonly ILogger<ReleaseController> _logger;
    private readonly IHttpContextAccessor _contextAccessor;
    private readonly pelvariaContext _context;
    private readonly prireNo.Services.Licensing.ILicenseService _licenseService;
    private prireNo.Services.Authorization.IPermissionService _permissionService;

    public LicenseController(ILogger<ReleaseController> logger, IHttpContextAccessor contextAccessor, pelvariaContext context, prireNo.Services.Licensing.ILicenseService licenseService, prireNo.Services.Authorization.IPermissionService permissionService)
    {
        _permissionService = permissionService;
        _logger = logger;
        _contextAccessor = contextAccessor;
        _context = context;
        _licenseService = licenseService;
    }

    /// <summary>
    /// Returns true when the current caller is a SystemAdministrator.
    /// License maintenance is system-wide, so no projectId argument is relevant.
    /// </summary>
    private async Task<bool> RequireSystemAdmin()
    {
        // The user id comes from the NameIdentifier claim; when it is absent the && short-circuits
        // to false without calling the permission service.
        var userId = User.FindFirstValue(System.Security.Claims.ClaimTypes.NameIdentifier);
        return userId != null && await _permissionService.IsSystemAdministratorAsync(userId);
    }

    [HttpGet]
    [ProducesResponseType(200)]
    public async Task<ActionResult<prireNo.Models.License.License>> GetAsync()
    {
        // License is global configuration, but also contains company info.
        // Protecting with SystemAdministrator as project viewers might
        // not need to see the raw license key/details.
        if (!await RequireSystemAdmin())
        {
            // Non-admins get 403 and the configuration row is never read for them.
            return Forbid();
        }

        // Looks the record up by its fixed key; FirstOrDefaultAsync takes the first match if
        // several rows share it.
        Configuration? dbRow = await _context.Configurations.Where(x => x.Item.Equals("license")).FirstOrDefaultAsync();

        if (dbRow == null)
        {
            return NotFound();
        }

        // The stored JSON is deserialized as-is into the License model and returned with 200.
        return JsonSerializer.Deserialize<prireNo.Models.License.License>(dbRow.Json);
    }

    [HttpGet("status")]
    [ProducesResponseType(200)]
    public async Task<ActionResult<LicenseStatus>> GetStatusAsync()
    {
        // Validation is delegated to the licensing service; a result whose License is null is
        // reported as 404.
        var validatedLicense = await _licenseService.GetValidatedLicenseAsync();

        if (validatedLicense.License == null)
        {
            return NotFound();
        }

        // Limits come from the license, but the current counts are queried live: every project
        // row, and only targets that are not disabled, so disabling a target lowers
        // CurrentTargetCount. A missing Perpetual flag counts as false, and IsCommunity matches
        // "Community" in any case, so "community" gives true.
        var status = new LicenseStatus
        {
            NotAfter = validatedLicense.License.NotAfter,
            IsCompliant = validatedLicense.IsCompliant,
            MaxProjects = validatedLicense.License.MaxProjects,
            MaxDeploymentTargets = validatedLicense.License.MaxDeploymentTargets,
            CurrentProjectCount = await _context.Projects.CountAsync(),
            CurrentTargetCount = await _context.Targets.CountAsync(t => !t.Disabled),
            LicenseType = validatedLicense.License.LicenseType,
            CompanyName = validatedLicense.License.CompanyName,
            IsPerpetual = validatedLicense.License.Perpetual.GetValueOrDefault(false),
            MaintenanceUntil = validatedLicense.License.MaintenanceUntil,
            MaintenanceExpired = validatedLicense.MaintenanceExpired,
            IsCommunity = string.Equals(validatedLicense.License.LicenseType, "Community", System.StringComparison.OrdinalIgnoreCase),
            RenewalPriceUsd = validatedLicense.License.RenewalPriceUsd
        };

        return status;
    }

    [HttpPut]
    [ProducesResponseType(200)]
    public async Task<ActionResult> PutAsync([FromBody] prireNo.Models.License.LicenseDto license)
    {
        if (!await RequireSystemAdmin())
        {
            return Forbid();
        }

        // Same fixed key as GetAsync; the row found here is tracked, so assigning Json is enough
        // for SaveChangesAsync to update it.
        Configuration? dbRow = await _context.Configurations.Where(x => x.Item == "license").FirstOrDefaultAsync();

        if (dbRow != null)
        {
            dbRow.Json = JsonSerializer.Serialize(license);
        }
        else
        {
            // First write: creates the row so later reads and updates find it.
            var newRow = new Configuration
            {
                Item = "license",
                Json = JsonSerializer.Serialize(license)
            };
            _context.Configurations.Add(newRow);
        }

        // A single save covers either branch, the update or the insert.
        await _context.SaveChangesAsync();

        return Ok("License updated"); 
    }
}
