/*
 * Serves a REST API over package records held in the EF context and package files kept in a
 * "Repository" folder under the application base directory. Each action first runs one of two
 * permission helpers. Reads pass for anonymous callers and for users with any viewing or project
 * role. Uploads and deletions need an administrator, a manager or a ProjectContributor role. An
 * upload is buffered in memory, parsed as a NuGet archive for its id and version, hashed with
 * SHA-256, written to disk as "id.version.ext" and then inserted or updated in the database, while
 * listing keeps only the highest VersionSortKey per identification and pages the results.
 */
using prireNo.Data.Models;
using prireNo.Models;
using prireNo.Models.Packages;
using prireNo.Services.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using NuGet.Packaging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Claims;
using System.Text;
using System.Threading.Tasks;

namespace prireNo.Controllers
{
    [ApiController]
    [Route("api/[controller]")]
    public class PackageController : ControllerBase
    {
        /// <summary>
        /// Both access helpers query this on every request to turn a user id into role flags.
        /// </summary>
        private IPermissionService _permissionService;
        private readonly Microsoft.Extensions.Logging.ILogger<PackageController> _logger;
        private readonly IHttpContextAccessor _contextAccessor;
        private readonly pelvariaContext _context;
        /// <summary>
        /// Fixed at 30 in the constructor; GetAll uses it for Skip/Take and also reports it in the
        /// paged response.
        /// </summary>
        private readonly int _pageSize;
        public PackageController(Microsoft.Extensions.Logging.ILogger<PackageController> logger,
            IHttpContextAccessor contextAccessor, 
            pelvariaContext context, 
            IPermissionService permissionService)
        {
            this._permissionService = permissionService;
            this._logger = logger;
            this._contextAccessor = contextAccessor;
            this._context = context;
            this._pageSize = 30;
        }

        /// <summary>
        /// Write gate: a caller with no NameIdentifier claim gets false, so anonymous users can
        /// never upload or delete. Otherwise the caller needs an administrator or manager flag, or
        /// the ProjectContributor role in at least one project. Callers turn false into a 403
        /// Forbid.
        /// </summary>
        private async Task<bool> RequireManagerOrContributor()
        {
            var userId = User.FindFirstValue(ClaimTypes.NameIdentifier);
            if (userId == null)
            {
                return false;
            }

            var permissions = await this._permissionService.GetPermissionsAsync(userId);
            return permissions.IsSystemAdministrator 
                || permissions.IsSystemManager 
                || permissions.HasAnyProjectRole("ProjectContributor");
        }

        /// <summary>
        /// Read gate, more lenient than the write gate: a missing user claim yields true. An
        /// authenticated user needs an administrator or manager flag, the global ProjectViewer
        /// role, or at least one project role of any kind.
        /// </summary>
        private async Task<bool> RequireAnyProjectAccess()
        {
            var userId = User.FindFirstValue(ClaimTypes.NameIdentifier);
            if (userId == null)
            {
                // Non-authenticated reads allowed
                return true;
            }

            var permissions = await this._permissionService.GetPermissionsAsync(userId);
            return permissions.IsSystemAdministrator 
                || permissions.IsSystemManager 
                || permissions.GlobalRoles.Contains("ProjectViewer")
                || permissions.ProjectRoles.Count > 0;
        }

        /// <Summary> Gets all available packages - latest version from each package identificiation. </Summary>
        /// <returns> A list of packages.</returns>
        /// <response code="200">Returns the list of packages</response>
        /// <response code="400">If page number is not greater than 0</response>
        [HttpGet]
        [ProducesResponseType(200)]
        [ProducesResponseType(400)]
        public async Task<ActionResult<PagedResponseOffset<Package>>> GetAll(int pageNumber, string containsName="") 
        {
            // The access check runs before input validation, so a forbidden caller gets 403 even
            // when the page number is invalid.
            if (!await RequireAnyProjectAccess())
            {
                return Forbid();
            }

            if (pageNumber <= 0)
            {
                return BadRequest(new ProblemDetails
                {
                    Status = 400,
                    Title = "Unable to process package fetching request.",
                    Detail = $"Page number must be greater than 0."
                });
            }

            // Get the top id for each package identification (latest version)
            var latestPerPackage = _context.Packages
                .Where(x => x.PackageIdentification.Contains(containsName))
                .GroupBy(x => x.PackageIdentification)
                .Select(grp => grp.OrderByDescending(t => t.VersionSortKey).First().Id);

            // latestPerPackage is not run on its own; it is composed here as a subquery, so the
            // grouping happens in the database. With the default empty containsName, every
            // identification matches. Example: rows A 1.0, A 2.0 (higher sort key) and B 1.0
            // reduce to the ids of A 2.0 and B 1.0, ordered A then B.
            var query = _context.Packages
                .AsNoTracking()
                .Where(p => latestPerPackage.Contains(p.Id))
                .OrderBy(x => x.PackageIdentification);

            // The count covers the whole filtered set before paging, so the response can report
            // the total number of packages.
            int resultCount = await query.CountAsync();

            // Example: pageNumber 3 skips (3-1)*30 = 60 rows and takes rows 61 to 90. A page past
            // the end returns an empty list, not an error.
            var result = await query
                .Skip((pageNumber - 1) * _pageSize)
                .Take(_pageSize)
                .ToListAsync();

            return new PagedResponseOffset<Package>(result, pageNumber, _pageSize, resultCount);
        }

        /// <Summary> Return all available package identifications (distinct property) - ignoring versions. </Summary>
        /// <returns> A list of package identifications.</returns>
        /// <response code="200">Returns the list of package identifications</response>
        [HttpGet]
        [Route("identifications")]
        [ProducesResponseType(200)]
        public async Task<ActionResult<IEnumerable<string>>> GetAllPackageIdentifications()
        {
            if (!await RequireAnyProjectAccess())
            {
                return Forbid();
            }

            // Returns one entry per identification no matter how many versions exist, sorted by
            // the database's string ordering and with no paging.
            var result = await _context.Packages
                .Select(x => x.PackageIdentification)
                .Distinct()
                .OrderBy(x => x)
                .ToListAsync();

            return Ok(result);
        }

        /// <Summary> Downloads a package file. </Summary>
        /// <returns> A package file.</returns>
        /// <response code="200">Returns the file download</response>
        /// <response code="404">Package or file not found</response>
        [HttpGet]
        [Route("download")]
        public async Task<IActionResult> Download(int id)
        {
            if (!await RequireAnyProjectAccess())
            {
                return Forbid();
            }

            // A primary-key lookup; an unknown id returns 404 before the file system is touched.
            var package = _context.Packages.Find(id);
            if (package == null)
            {
                return NotFound();
            }

            // Path.GetFileName drops any directory part of the stored FileName, so only a bare
            // name is joined onto the repository folder.
            var repository = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "Repository"));
            var path = Path.GetFullPath(Path.Combine(repository, Path.GetFileName(package.FileName)));

            // Prevent path traversal
            if (!path.StartsWith(repository!, StringComparison.OrdinalIgnoreCase))
            {
                return BadRequest();
            }

            // A record can exist without its file on disk; that case also returns 404 instead of
            // failing inside PhysicalFile.
            if (!System.IO.File.Exists(path))
            {
                return NotFound();
            }

            // Return physical file stream with original filename
            return PhysicalFile(path, "application/octet-stream", Path.GetFileName(path));
        }

         /// <Summary> Gets a package by id.</Summary>
        /// <returns> A package.</returns>
        /// <response code="200">Returns the package</response>
        /// <response code="404">If the package is not found</response>
        [HttpGet("{id}")]
        [ProducesResponseType(200)]
        [ProducesResponseType(404)]
        [ProducesResponseType(400)]
        public async Task<ActionResult<Package>> GetAsync(int id)
        {
            if (!await RequireAnyProjectAccess())
            {
                return Forbid();
            }

            // An unknown id gives 404; no filtering by project is applied beyond the read gate.
            var package = await _context.Packages.FindAsync(id);
            if (package == null)
            {
                return NotFound();
            }
            return package;
        }

        /// <Summary> Gets all versions for a specific package identification. </Summary>
        /// <returns> A list of packages.</returns>
        /// <response code="200">Returns the list of packages</response>
        /// <response code="404">If package id is null or empty</response>
        [Route("versions")]
        [HttpGet]
        [ProducesResponseType(200)]
        [ProducesResponseType(404)]
        public async Task<ActionResult<IEnumerable<Package>>> GetVersions(string packageIdentification)
        {
            if (!await RequireAnyProjectAccess())
            {
                return Forbid();
            }

            // A null or empty identification is reported as 404 rather than 400.
            if( string.IsNullOrEmpty(packageIdentification) )
            {
                return NotFound();
            }

            // Matching is exact, with the newest version first by VersionSortKey. An unknown
            // identification returns 200 with an empty list.
            return await _context.Packages
                .Where(x => x.PackageIdentification == packageIdentification)
                .OrderByDescending(x => x.VersionSortKey)
                .ToListAsync();
        }

        /// <summary>
        /// Adds a package.
        /// </summary>
        /// <remarks>
        /// Sample request:
        /// 
        ///     POST /api/Package
        ///     Content-Type: multipart/form-data
        ///     PackageFile: &lt;binary file&gt; // Max allowed package size is currently 10 MB
        ///     OverWriteExisting: true (default) | false
        /// 
        /// Maximum allowed size is 10 Mb.
        /// 
        /// </remarks>
        /// <param name="packageModel">Package to be created.</param>
        /// <returns>Either created package or bad request if unable to create the package.</returns>
        /// <response code="201">Package was successfully created.</response>
        /// <response code="400">Unable to create package.</response>
        [HttpPost]
        [ProducesResponseType(typeof(Package), 201)]
        [ProducesResponseType(400)]
        [RequestSizeLimit(10 * 1024 * 1024)] // 10 MB
        public async Task<ActionResult> Post([FromForm] PackageModel packageModel)
        {
            // Require ProjectManageOrContributor to upload packages
            if (!await RequireManagerOrContributor())
            {
                // Permission is checked before the form is inspected, so an unauthorised upload
                // never reads the file.
                return Forbid();
            }

            // A form with no file part is rejected before any parsing or disk work.
            if (packageModel.PackageFile == null)
            {
                return BadRequest(new ProblemDetails
                {
                    Status = 400,
                    Title = "Unable to upload a package.",
                    Detail = $"Package file is required when submitting a new package."
                });
            }

            try
            {
                string uploadedPackageId;
                string uploadedPackageVersion;
                // The whole upload is buffered in memory; the RequestSizeLimit of 10 MB bounds its
                // size.
                using (var memoryStream = new MemoryStream())
                {

                    await packageModel.PackageFile.CopyToAsync(memoryStream);
                    using (var reader = new PackageArchiveReader(memoryStream))
                    {
                        // Id and version come from the manifest inside the archive, not from the
                        // uploaded file name.
                        var nuspec = reader.NuspecReader;

                        uploadedPackageId = nuspec.GetId();
                        uploadedPackageVersion = nuspec.GetVersion().ToString();

                        // Check if package with given identification and version already exists
                        var existingPackage = _context.Packages
                            .FirstOrDefault(x => x.PackageIdentification == uploadedPackageId && x.Version == uploadedPackageVersion);
                        // The duplicate test compares exact id and version strings. A match with
                        // OverWriteExisting false stops here. A match with it true goes on to
                        // replace the file and update that record.
                        if (existingPackage != null && !packageModel.OverWriteExisting)
                        {
                            return BadRequest(new ProblemDetails
                            {
                                Status = 400,
                                Title = "Unable to upload a package.",
                                Detail = $"An existing package was found with the same ID while option 'overwrite existing' was set to false."
                            });
                        }
                        // Rewind is required because earlier reads left the position elsewhere.
                        // HashData reads from the current position to the end.
                        memoryStream.Position = 0;
                        var sha256 = SHA256.HashData(memoryStream);
                        var sb = new StringBuilder();
                        // Each byte becomes two lowercase hex digits, so the 32-byte digest gives
                        // a 64-character string.
                        for (int i = 0; i < sha256.Length; i++)
                        {
                            sb.Append(sha256[i].ToString("x2"));
                        }
                        var sha256Hash = sb.ToString();
                        // Only the extension of the uploaded name is kept. Example: id "Foo",
                        // version "1.2.0" and upload "x.nupkg" give "Foo.1.2.0.nupkg".
                        var path = Path.Combine(System.AppContext.BaseDirectory, "Repository", uploadedPackageId + "." + uploadedPackageVersion + Path.GetExtension(packageModel.PackageFile.FileName));
                        // Rejects an id or version that makes the resolved file land outside the
                        // Repository folder itself, for example through separators or "..".
                        // Nothing has been written yet when this returns 400.
                        if (Path.GetDirectoryName(Path.GetFullPath(path)) != Path.Combine(System.AppContext.BaseDirectory, "Repository"))
                        {
                            return BadRequest(new ProblemDetails
                            {
                                Status = 400,
                                Title = "Unable to upload a package.",
                                Detail = $"The package identification is not a valid file name."
                            });
                        }
                        
                        // Rewind again, since hashing read the stream to its end.
                        memoryStream.Position = 0;
                        // File.Create truncates an existing file of the same name, so an overwrite
                        // replaces its bytes. If the Repository folder is missing, the
                        // DirectoryNotFoundException is an IOException and passes through the
                        // catch filter.
                        using (var fileStream = System.IO.File.Create(path))
                        {
                            await memoryStream.CopyToAsync(fileStream);
                        }
                        // On overwrite the record keeps its Id, FileName, identification and
                        // version; only the upload metadata, hash, size and description are
                        // refreshed.
                        if (existingPackage != null)
                        {
                            existingPackage.Created = System.DateTimeOffset.UtcNow;
                            existingPackage.CreatedBy = User.Identity!.Name!;
                            existingPackage.Sha256 = sha256Hash;
                            // The length cannot exceed the 10 MB request limit, so the conversion
                            // to int stays in range.
                            existingPackage.SizeInBytes = Convert.ToInt32(memoryStream.Length);
                            existingPackage.Description = nuspec.GetDescription();
                            await _context.SaveChangesAsync();
                            // Both a new upload and an overwrite answer 201 with a location
                            // pointing at the record's id.
                            return CreatedAtAction("Get", new { id = existingPackage.Id}, existingPackage);                            
                        } 
                        else
                        {
                            var package = new Package()
                            {
                                FileName = Path.GetFileName(path),
                                PackageIdentification = uploadedPackageId,
                                Sha256 = sha256Hash,
                                Created = System.DateTimeOffset.UtcNow,
                                CreatedBy = User.Identity!.Name!,
                                Description = nuspec.GetDescription(),
                                Version = uploadedPackageVersion,
                                SizeInBytes = Convert.ToInt32(memoryStream.Length)
                            };
                            // The file is already on disk here. A DbUpdateException from the save
                            // is excluded by the catch filter and propagates out of the action.
                            _context.Packages.Add(package);
                            await _context.SaveChangesAsync();
                            return CreatedAtAction("Get", new { id = package.Id }, package);
                        }
                        
                    }
                }
            }
            // Storing errors (file system, database) are no format errors: the exception filter logs them
            catch (Exception ex) when (ex is not IOException and not UnauthorizedAccessException and not DbUpdateException)
            {
                // Any other exception, such as an unreadable archive or a malformed manifest, is
                // reported as a format error with 400.
                return BadRequest(new ProblemDetails
                {
                    Status = 400,
                    Title = "Unable to upload a package.",
                    Detail = $"The package file provided is not in a valid format."
                });
            }
        }

        /// <Summary> Deletes a package from the repository.</Summary>
        /// <returns> Ok status</returns>
        [HttpDelete]
        [ProducesResponseType(200)]
        [ProducesResponseType(400)]
        public async Task<ActionResult> Delete(int id)
        {
            // Require manager or contributor to delete
            if (!await RequireManagerOrContributor())
            {
                return Forbid();
            }

            // Deletion is by primary key only, after the write gate has passed.
            Package? package = await _context.Packages.FindAsync(id);
            
            // An unknown id gives 400 here, unlike the read actions, which use 404.
            if( package == null )
            {
                return BadRequest(new ProblemDetails
                {
                    Status = 400,
                    Title = "Unable to delete requested package.",
                    Detail = $"A package with the given id does not exist."
                });
            }

            // The path is rebuilt from identification, version and the stored extension, which
            // matches the name Post writes. File.Delete does nothing when the file is absent, so a
            // missing file does not block removing the record.
            var path = Path.Combine(System.AppContext.BaseDirectory, "Repository", package.PackageIdentification + "." + package.Version + Path.GetExtension(package.FileName));
            System.IO.File.Delete(path);

            // The record is removed only after the file deletion returns. If File.Delete throws,
            // the record stays in the database.
            _context.Packages.Remove(package);
            await _context.SaveChangesAsync();
            return Ok(); 
        }
    }
}
