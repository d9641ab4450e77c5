/*
 * Serves two endpoints that only System Administrators may use. The first gathers a snapshot of
 * runtime, memory, disk, processor and entity-count figures, plus the newest log lines. The second
 * returns the tail of a log file the caller names. Both endpoints pass through RequireSystemAdmin
 * first and return Forbid when it fails. Both read logs through ReadTail, which streams a file and
 * keeps only its last lines. Uptime is measured against a start time captured once per process in
 * a static field.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security.Claims;
using prireNo.Data.Models;
using prireNo.Models.Diagnostics;
using prireNo.Services.Authorization;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Process = System.Diagnostics.Process;

namespace prireNo.Controllers
{
  /// <summary>
  /// Controller exposing diagnostic, performance, and log file information about
  /// the running pelvaRia server. Restricted to System Administrators.
  /// </summary>
  [ApiController]
  [Route("api/[controller]")]
  public class DiagnosticsController : ControllerBase
  {
    /// <summary>
    /// Evaluated once, when the class is first used, from the OS-reported process start time, so
    /// every request measures uptime against this same value.
    /// </summary>
    private static readonly DateTime ServerStartedUtc = Process.GetCurrentProcess().StartTime.ToUniversalTime();
    private readonly pelvariaContext _context;
    private readonly UserManager<ApplicationUser> _userManager;
    private readonly IPermissionService _permissionService;

    public DiagnosticsController(
      pelvariaContext context,
      UserManager<ApplicationUser> userManager,
      IPermissionService permissionService)
    {
      _context = context;
      _userManager = userManager;
      _permissionService = permissionService;
    }

    /// <summary>
    /// Returns true when the current user is a System Administrator.
    /// </summary>
    private async Task<bool> RequireSystemAdmin()
    {
      var userId = User.FindFirstValue(ClaimTypes.NameIdentifier);
      // A request without a NameIdentifier claim short-circuits to false, so the permission
      // service is never asked about a null id.
      return userId != null && await _permissionService.IsSystemAdministratorAsync(userId);
    }

    /// <summary>
    /// Returns diagnostic and performance information about the server.
    /// Restricted to System Administrators.
    /// </summary>
    [HttpGet]
    [ProducesResponseType(200)]
    public async Task<ActionResult<DiagnosticsResponse>> Get()
    {
      // Every figure below, including the database counts and log lines, is withheld unless this
      // check passes.
      if (!await RequireSystemAdmin())
        return Forbid();

      // For example, a start at 10:00 UTC and a request at 11:30 UTC give 1h 30m, which
      // FormatUptime renders as "1h 30m 0s".
      var uptime = DateTime.UtcNow - ServerStartedUtc;

      // GC and process information.
      using var process = Process.GetCurrentProcess();

      // Supplies the heap size and the total-available and memory-load figures used for physical
      // memory below; for example, 16 GB available with a 12 GB load is reported as 4 GB free.
      var gcInfo = GC.GetGCMemoryInfo();
      var workingSet = process.WorkingSet64;
      var privateMemory = process.PrivateMemorySize64;

      // Storage (on the drive the application is installed to).
      var root = Path.GetPathRoot(AppContext.BaseDirectory);
      // When the path root is empty or the drive is not ready, the disk fields stay at zero and
      // the name stays null instead of throwing.
      long totalDisk = 0, freeDisk = 0;
      string diskName = null;
      if (!string.IsNullOrEmpty(root))
      {
        var drive = new DriveInfo(root);
        if (drive.IsReady)
        {
          totalDisk = drive.TotalSize;
          freeDisk = drive.AvailableFreeSpace;
          diskName = drive.Name;
        }
      }

      // The entity counts are awaited one after another inside this initializer; EF Core does not
      // allow concurrent operations on a single DbContext, so they must not be started in
      // parallel.
      var response = new DiagnosticsResponse
      {
        ServerVersion = typeof(Program).Assembly.GetName().Version?.ToString(),
        DotNetVersion = RuntimeInformation.FrameworkDescription,
        OperatingSystem = $"{RuntimeInformation.OSDescription} ({RuntimeInformation.OSArchitecture})",
        MachineName = System.Environment.MachineName,

        ServerStartedUtc = ServerStartedUtc,
        Uptime = FormatUptime(uptime),

        WorkingSetBytes = workingSet,
        PrivateMemoryBytes = privateMemory,
        GcTotalMemoryBytes = GC.GetTotalMemory(false),
        GcHeapSizeBytes = gcInfo.HeapSizeBytes,
        Gen0Collections = GC.CollectionCount(0),
        Gen1Collections = GC.CollectionCount(1),
        Gen2Collections = GC.CollectionCount(2),

        // Approximation of physical memory used (memory load on the system).
        TotalPhysicalMemoryBytes = gcInfo.TotalAvailableMemoryBytes,
        AvailablePhysicalMemoryBytes = gcInfo.TotalAvailableMemoryBytes - gcInfo.MemoryLoadBytes,

        DiskName = diskName,
        TotalDiskSpaceBytes = totalDisk,
        FreeDiskSpaceBytes = freeDisk,

        ProcessorCount = System.Environment.ProcessorCount,
        ThreadCount = process.Threads.Count,

        EnvironmentCount = await _context.Environments.CountAsync(),
        DeploymentTargetCount = await _context.Targets.CountAsync(),
        ProjectGroupCount = await _context.ProjectGroups.CountAsync(),
        ProjectCount = await _context.Projects.CountAsync(),
        ReleaseCount = await _context.Releases.CountAsync(),
        DeploymentCount = await _context.Deployments.CountAsync(),
        PackageCount = await _context.Packages.CountAsync(),
        CertificateCount = await _context.Certificates.CountAsync(),
        ProgressionCount = await _context.Progressions.CountAsync(),
        LibraryVariableSetCount = await _context.LibraryVariableSets.CountAsync(),
        UserCount = await _userManager.Users.CountAsync()
      };

      // Populate the most recent log entries from the most recent log file.
      var logsFolder = Path.Combine(AppContext.BaseDirectory, "Logs");
      // Without a Logs folder, LogFiles and LogEntries are left unset on the response.
      if (Directory.Exists(logsFolder))
      {
        // Names are sorted descending, so the file whose name sorts last is taken as the most
        // recent; this follows time order only if the suffix after the prefix sorts in date order.
        var logFiles = Directory.GetFiles(logsFolder, "pelvaRia_server_log_*.txt")
          .Select(Path.GetFileName)
          .OrderByDescending(f => f)
          .ToList();
        response.LogFiles = logFiles;

        if (logFiles.Count > 0)
        {
          var mostRecentLog = Path.Combine(logsFolder, logFiles[0]);
          // The tail size is fixed at 200 lines, the same as the default for GetLogFile.
          response.LogEntries = ReadTail(mostRecentLog, 200);
        }
      }

      return Ok(response);
    }

    /// <summary>
    /// Returns the most recent lines of a specific log file.
    /// Restricted to System Administrators.
    /// </summary>
    [HttpGet("logs/{fileName}")]
    [ProducesResponseType(200)]
    [ProducesResponseType(404)]
    [ProducesResponseType(400)]
    public async Task<ActionResult<IList<string>>> GetLogFile(string fileName, [FromQuery] int lines = 200)
    {
      if (!await RequireSystemAdmin())
        return Forbid();

      // Only a bare file name with the server-log prefix and the .txt suffix is accepted;
      // rejecting invalid file name characters, which include directory separators, keeps the
      // combined path within the Logs folder.
      if (string.IsNullOrWhiteSpace(fileName) ||
          fileName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 ||
          !fileName.StartsWith("pelvaRia_server_log_", StringComparison.OrdinalIgnoreCase) ||
          !fileName.EndsWith(".txt", StringComparison.OrdinalIgnoreCase))
      {
        return BadRequest(new ProblemDetails { Status = 400, Title = "Invalid log file name." });
      }

      var logsFolder = Path.Combine(AppContext.BaseDirectory, "Logs");
      var filePath = Path.Combine(logsFolder, fileName);

      // Checked before ReadTail, so a missing file becomes a 404 instead of an exception from
      // FileStream.
      if (!System.IO.File.Exists(filePath))
        return NotFound(new ProblemDetails { Status = 404, Title = "Log file not found." });

      // For example, lines=0 becomes 1 and lines=10000 becomes 5000, which bounds how many lines
      // ReadTail keeps in memory.
      lines = Math.Clamp(lines, 1, 5000);
      return Ok(ReadTail(filePath, lines));
    }

    /// <summary>
    /// Reads the trailing portion of a file, returning at most the requested number of lines.
    /// </summary>
    private static List<string> ReadTail(string filePath, int lineCount)
    {
      // Use a circular buffer so only the requested number of lines is kept in memory.
      using var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
      // The stream opens with FileShare.ReadWrite so the file can be read while a logger still
      // holds it open for writing.
      using var reader = new StreamReader(stream);

      // The capacity is one above the limit because the queue briefly holds lineCount+1 lines
      // between Enqueue and Dequeue.
      var buffer = new Queue<string>(lineCount + 1);
      string line;
      while ((line = reader.ReadLine()) != null)
      {
        buffer.Enqueue(line);
        if (buffer.Count > lineCount)
          buffer.Dequeue();
      }

      return buffer.ToList();
    }

    /// <summary>
    /// Picks the precision by magnitude, and (int)TotalDays truncates: 2 days 5 hours 7 minutes
    /// gives "2d 5h 7m", 90 minutes gives "1h 30m 0s" and 45 seconds gives "0m 45s".
    /// </summary>
    private static string FormatUptime(TimeSpan ts)
    {
      if (ts.TotalDays >= 1)
        return $"{(int)ts.TotalDays}d {ts.Hours}h {ts.Minutes}m";
      if (ts.TotalHours >= 1)
        return $"{ts.Hours}h {ts.Minutes}m {ts.Seconds}s";
      return $"{ts.Minutes}m {ts.Seconds}s";
    }
  }
}
