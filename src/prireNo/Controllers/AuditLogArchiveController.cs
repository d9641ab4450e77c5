/*
 * Lists, downloads and deletes compressed audit-log archive files kept in an Archives/AuditLog
 * folder under the application's base directory, and only administrators and managers may use it.
 * Every action first checks the caller through the permission service. Download and delete then
 * accept only names matching the dated archive pattern. They also confirm that the resolved path
 * lies inside the archive folder before touching the file system.
 */
using System.Security.Claims;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using System.Text.RegularExpressions;
using prireNo.Models;
using prireNo.Services.Authorization;

namespace prireNo.Controllers;

[ApiController]
[Route("api/[controller]")]
public partial class AuditLogArchiveController : ControllerBase
{
    private readonly IPermissionService _permissionService;
    /// <summary>
    /// Set to 20 files per page in the constructor.
    /// </summary>
    private readonly int _pageSize;

    private static readonly string ArchivePath = Path.Combine(AppContext.BaseDirectory, "Archives", "AuditLog");

    public AuditLogArchiveController(IPermissionService permissionService)
    {
        _permissionService = permissionService;
        _pageSize = 20;
    }

    private async Task<bool> RequireManagerAccess()
    {
        var userId = User.FindFirstValue(ClaimTypes.NameIdentifier);
        return userId is not null && await _permissionService.IsSystemAdministratorOrManagerAsync(userId);
    }

    /// <summary>
    /// Only a bare name of the form audit-log-archive-YYYY-MM-DD.jsonl.gz passes, so names with
    /// directory separators or parent-directory segments are rejected before Path.Combine.
    /// </summary>
    [GeneratedRegex(@"^audit-log-archive-\d{4}-\d{2}-\d{2}\.jsonl\.gz$")]
    private static partial Regex FileNamePattern();

    [HttpGet]
    [ProducesResponseType(200)]
    [ProducesResponseType(400)]
    public async Task<ActionResult<PagedResponseOffset<ArchiveFileInfo>>> GetAll(int pageNumber)
    {
        if (!await RequireManagerAccess()) return Forbid();
        if (pageNumber <= 0)
            return BadRequest(new ProblemDetails { Status = StatusCodes.Status400BadRequest, Title = "Page number must be greater than 0." });

        // A missing archive folder is treated as an empty listing with zero total records instead
        // of an error.
        if (!Directory.Exists(ArchivePath))
            return new PagedResponseOffset<ArchiveFileInfo>(new List<ArchiveFileInfo>(), pageNumber, _pageSize, 0);

        // Names carry the date in year-month-day order, so sorting by name descending lists the
        // newest archive first.
        var allFiles = Directory.GetFiles(ArchivePath, "audit-log-archive-*.jsonl.gz")
            .Select(f => new System.IO.FileInfo(f))
            .OrderByDescending(f => f.Name)
            .ToList();

        var totalRecords = allFiles.Count;

        // Page 1 skips nothing, while page 3 skips 40 files and takes up to 20, so a page past the
        // end returns an empty list with the full total.
        var files = allFiles
            .Skip((pageNumber - 1) * _pageSize)
            .Take(_pageSize)
            .Select(f => new ArchiveFileInfo
            {
                FileName = f.Name,
                SizeInBytes = f.Length,
                CreatedAt = new DateTimeOffset(f.CreationTimeUtc)
            })
            .ToList();

        return new PagedResponseOffset<ArchiveFileInfo>(files, pageNumber, _pageSize, totalRecords);
    }

    [HttpGet("download")]
    [ProducesResponseType(typeof(FileResult), 200)]
    [ProducesResponseType(400)]
    [ProducesResponseType(404)]
    public async Task<IActionResult> Download(string fileName)
    {
        if (!await RequireManagerAccess()) return Forbid();
        if (!FileNamePattern().IsMatch(fileName)) return BadRequest();

        var basePath = Path.GetFullPath(ArchivePath);
        var filePath = Path.GetFullPath(Path.Combine(basePath, fileName));

        // As a second guard after normalisation, the full path must still begin with the archive
        // folder's full path, compared case-insensitively.
        if (!filePath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
            return BadRequest();

        if (!System.IO.File.Exists(filePath)) return NotFound();

        // Served as a generic binary download under the requested file name.
        return PhysicalFile(filePath, "application/octet-stream", fileName);
    }

    [HttpDelete]
    [ProducesResponseType(200)]
    [ProducesResponseType(400)]
    public async Task<IActionResult> Delete([FromBody] string[] fileNames)
    {
        if (!await RequireManagerAccess()) return Forbid();

        var basePath = Path.GetFullPath(ArchivePath);

        // Names are validated one at a time inside the loop, so when a later name is rejected,
        // files earlier in the array have already been deleted.
        foreach (var fileName in fileNames)
        {
            if (!FileNamePattern().IsMatch(fileName))
                return BadRequest(new ProblemDetails { Status = StatusCodes.Status400BadRequest, Title = $"Invalid file name: {fileName}" });

            var filePath = Path.GetFullPath(Path.Combine(basePath, fileName));

            if (!filePath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
                return BadRequest();

            // A name that passes validation but has no file is skipped without error, so the call
            // still returns 200.
            if (System.IO.File.Exists(filePath))
                System.IO.File.Delete(filePath);
        }

        return Ok();
    }
}
