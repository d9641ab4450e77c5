/*
 * Background service that moves audit log rows older than 90 days into a gzip-compressed
 * JSON-lines file and then deletes them from the database, repeating every 24 hours. Each cycle
 * creates a fresh DI scope and skips the work if the database is unreachable. Otherwise it makes
 * sure a queued "AuditLogArchive" task row exists, claims the oldest queued one and runs
 * ArchiveOldEntries. It then records success or failure on the task row and in a task log entry.
 * The finally block queues the next task through a new scope, so each run leaves a queued task
 * behind for a later cycle.
 */
using System.IO.Compression;
using Microsoft.EntityFrameworkCore;
using prireNo.Data.Models;
using prireNo.Data.Models.Logs;
using prireNo.Interfaces;
using Task = System.Threading.Tasks.Task;

namespace prireNo.BackgroundWorkers.AuditLogArchive
{
    public class AuditLogArchiveWorker : BackgroundService
    {
        private readonly ILogger<AuditLogArchiveWorker> _logger;
        private readonly IServiceProvider _serviceProvider;
        private readonly ITaskLoggingService _taskLoggingService;
        /// <summary>
        /// Rows read per query when writing the archive and when deleting; for example, 12,000 old
        /// rows are read as 5000, 5000 and 2000, and a fourth, empty read ends the loop.
        /// </summary>
        private const int BatchSize = 5000;
        /// <summary>
        /// Lives under the application base directory and is created on demand by ArchiveOldEntries
        /// before the first file is written.
        /// </summary>
        private static readonly string ArchivePath = Path.Combine(AppContext.BaseDirectory, "Archives", "AuditLog");
        /// <summary>
        /// Makes each archived line use camelCase property names; it is static so every
        /// serialization reuses the same options instance.
        /// </summary>
        private static readonly System.Text.Json.JsonSerializerOptions JsonOptions = new System.Text.Json.JsonSerializerOptions
        {
            PropertyNamingPolicy = System.Text.Json.JsonNamingPolicy.CamelCase
        };

        public AuditLogArchiveWorker(ILogger<AuditLogArchiveWorker> logger, IServiceProvider serviceProvider, ITaskLoggingService taskLoggingService)
        {
            _logger = logger;
            _serviceProvider = serviceProvider;
            _taskLoggingService = taskLoggingService;
        }

        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            while (!stoppingToken.IsCancellationRequested)
            {
                try
                {
                    _logger.LogInformation("Audit log archive worker running...");

                    // The database context is resolved from a scope created per cycle rather than
                    // injected, so each cycle gets its own context, and the context is disposed
                    // when the cycle ends.
                    using (var scope = _serviceProvider.CreateScope())
                    {
                        var context = scope.ServiceProvider.GetRequiredService<pelvariaContext>();

                        // When the check fails, nothing else runs in this cycle and the loop falls
                        // through to the 24-hour delay.
                        if (!context.Database.CanConnect())
                        {
                            _logger.LogWarning("Database is not reachable. Skipping audit log archive cycle.");
                        }
                        else
                        {
                            // Scheduling before the lookup means that on a first run with no
                            // queued task, a task is created here and then picked up by the query
                            // below in the same cycle.
                            await ScheduleNextArchiveTask(context, stoppingToken);

                            var task = await context.Tasks
                                .Where(x => x.State == "Queued" && x.Name == "AuditLogArchive")
                                .OrderBy(x => x.Queued)
                                .FirstOrDefaultAsync(stoppingToken);

                            if (task != null)
                            {
                                // Marking the task InProgress and saving before archiving matters
                                // for the finally block. Its scheduling call uses a separate
                                // context and only creates a new task when no Queued row remains;
                                // if this state were not saved, it would still see this task as
                                // Queued and add nothing.
                                task.Started = DateTimeOffset.UtcNow;
                                task.State = "InProgress";
                                await context.SaveChangesAsync(stoppingToken);

                                var taskLog = new TaskLogEntry
                                {
                                    Id = task.Id.ToString(),
                                    Title = "Audit log archival",
                                    Started = DateTimeOffset.UtcNow,
                                    TaskLogEntryChildren = new List<TaskLogEntry>(),
                                    TaskLogEntryElements = new List<TaskLogEntryElement>()
                                };

                                try
                                {
                                    var archivedCount = await ArchiveOldEntries(context, stoppingToken);

                                    task.Completed = DateTimeOffset.UtcNow;
                                    task.State = "Success";
                                    // Started was set and saved above, so the duration is the
                                    // whole-second span of the archive run, rounded by
                                    // Convert.ToInt32.
                                    task.DurationInSeconds = Convert.ToInt32((task.Completed.Value - task.Started.Value).TotalSeconds);
                                    await context.SaveChangesAsync(stoppingToken);

                                    taskLog.Status = "Success";
                                    taskLog.Ended = DateTimeOffset.UtcNow;
                                    taskLog.TaskLogEntryElements.Add(new TaskLogEntryElement
                                    {
                                        Id = Guid.NewGuid().ToString(),
                                        OccurredAt = DateTimeOffset.UtcNow,
                                        Severity = "Info",
                                        Details = archivedCount > 0
                                            ? $"Archived {archivedCount} audit log entries older than 90 days"
                                            : "No audit log entries older than 90 days to archive"
                                    });

                                    _logger.LogInformation("Finished audit log archive task with id: {TaskId}. Archived {Count} entries.", task.Id, archivedCount);
                                }
                                catch (Exception ex) when (!stoppingToken.IsCancellationRequested)
                                {
                                    _logger.LogError(ex, "Audit log archive task {TaskId} failed.", task.Id);

                                    taskLog.Status = "Failed";
                                    taskLog.Ended = DateTimeOffset.UtcNow;
                                    taskLog.TaskLogEntryElements.Add(new TaskLogEntryElement
                                    {
                                        Id = Guid.NewGuid().ToString(),
                                        OccurredAt = DateTimeOffset.UtcNow,
                                        Severity = "Error",
                                        Details = "Audit log archival failed: " + ex.Message
                                    });

                                    // A fresh context reloads the task by id, so only the failure
                                    // fields are saved and any pending changes left in the main
                                    // context by the failed archive run are not saved with them.
                                    try
                                    {
                                        using var failScope = _serviceProvider.CreateScope();
                                        var failContext = failScope.ServiceProvider.GetRequiredService<pelvariaContext>();
                                        var failTask = await failContext.Tasks.FindAsync(new object[] { task.Id }, stoppingToken);
                                        if (failTask != null)
                                        {
                                            failTask.Completed = DateTimeOffset.UtcNow;
                                            failTask.State = "Failed";
                                            failTask.DurationInSeconds = Convert.ToInt32((failTask.Completed.Value - failTask.Started.Value).TotalSeconds);
                                            failTask.ErrorDetails = ex.Message;
                                            await failContext.SaveChangesAsync(stoppingToken);
                                        }
                                    }
                                    catch (Exception persistEx)
                                    {
                                        // A failure to record the failed state is only logged, so
                                        // the original archive error does not get replaced by this
                                        // one.
                                        _logger.LogError(persistEx, "Failed to persist failure state for audit log archive task {TaskId}.", task.Id);
                                    }
                                }
                                finally
                                {
                                    // Writing the task log and scheduling the next run are each
                                    // wrapped on their own, so a failure in one is logged and does
                                    // not stop the other.
                                    try
                                    {
                                        await _taskLoggingService.TryAddTaskLogEntry(taskLog);
                                    }
                                    catch (Exception logEx)
                                    {
                                        _logger.LogError(logEx, "Failed to write task log for audit log archive task {TaskId}.", task.Id);
                                    }

                                    try
                                    {
                                        // Scheduling uses its own scope and context, independent
                                        // of the context the archive run used.
                                        using var scheduleScope = _serviceProvider.CreateScope();
                                        var scheduleContext = scheduleScope.ServiceProvider.GetRequiredService<pelvariaContext>();
                                        await ScheduleNextArchiveTask(scheduleContext, stoppingToken);
                                    }
                                    catch (Exception scheduleEx)
                                    {
                                        _logger.LogError(scheduleEx, "Failed to schedule next audit log archive task.");
                                    }
                                }
                            }
                        }
                    }
                }
                catch (OperationCanceledException) when (stoppingToken.IsCancellationRequested)
                {
                    break;
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, "An error occurred while archiving audit logs. The worker will retry in the next cycle.");
                }

                // A cancellation during this wait throws OperationCanceledException here, outside
                // the try block, so it leaves ExecuteAsync directly instead of reaching the break
                // above.
                await Task.Delay(TimeSpan.FromHours(24), stoppingToken);
            }
        }

        /// <summary>
        /// Counts matching rows first and returns 0 without touching the file system when there are
        /// none. Otherwise it streams them into a temp file, renames the temp file to the final
        /// name and then deletes the rows, returning the number written. The cutoff is computed
        /// once, so the write and delete passes select the same rows by timestamp.
        /// </summary>
        private async Task<int> ArchiveOldEntries(pelvariaContext context, CancellationToken stoppingToken)
        {
            var cutoff = DateTimeOffset.UtcNow.AddDays(-90);

            var count = await context.AuditLog
                .CountAsync(e => e.Timestamp < cutoff, stoppingToken);

            if (count == 0)
            {
                _logger.LogInformation("No audit log entries older than 90 days to archive.");
                return 0;
            }

            Directory.CreateDirectory(ArchivePath);

            // The name depends only on the UTC date, so at most one archive file is produced per
            // UTC day.
            var fileName = $"audit-log-archive-{DateTime.UtcNow:yyyy-MM-dd}.jsonl.gz";
            var finalPath = Path.Combine(ArchivePath, fileName);

            // If today's file already exists, the method returns 0 and deletes no rows, even if
            // old rows remain.
            if (File.Exists(finalPath))
            {
                _logger.LogInformation("Archive file {FileName} already exists. Skipping this cycle.", fileName);
                return 0;
            }

            var tempPath = finalPath + ".tmp";
            var archivedCount = 0;

            try
            {
                await using (var fileStream = new FileStream(tempPath, FileMode.Create, FileAccess.Write))
                await using (var gzipStream = new GZipStream(fileStream, CompressionLevel.Optimal))
                await using (var writer = new StreamWriter(gzipStream))
                {
                    // Keyset paging by Id: when a batch ends with Id 5000, the next query asks for
                    // Id > 5000. No-tracking reads keep the context from holding every row it has
                    // written.
                    var lastId = 0L;

                    while (true)
                    {
                        var batch = await context.AuditLog
                            .AsNoTracking()
                            .Where(e => e.Timestamp < cutoff && e.Id > lastId)
                            .OrderBy(e => e.Id)
                            .Take(BatchSize)
                            .ToListAsync(stoppingToken);

                        if (batch.Count == 0)
                        {
                            break;
                        }

                        foreach (var entry in batch)
                        {
                            await writer.WriteLineAsync(System.Text.Json.JsonSerializer.Serialize(entry, JsonOptions));
                        }

                        lastId = batch[^1].Id;
                        archivedCount += batch.Count;
                    }
                }

                // The rename runs only after the writer, gzip and file streams are disposed, so
                // the compressed data is complete before the file gets its final name; rows are
                // deleted only after that rename succeeds.
                File.Move(tempPath, finalPath);

                // Each pass queries from the start again without an Id cursor, because rows
                // removed by the previous save no longer match the filter; the loop stops when no
                // old rows remain.
                while (true)
                {
                    var batch = await context.AuditLog
                        .Where(e => e.Timestamp < cutoff)
                        .OrderBy(e => e.Id)
                        .Take(BatchSize)
                        .ToListAsync(stoppingToken);

                    if (batch.Count == 0)
                    {
                        break;
                    }

                    context.AuditLog.RemoveRange(batch);
                    await context.SaveChangesAsync(stoppingToken);
                }

                _logger.LogInformation("Archived {Count} audit log entries to {FileName}.", archivedCount, fileName);
                return archivedCount;
            }
            catch
            {
                if (File.Exists(tempPath))
                {
                    File.Delete(tempPath);
                }
                throw;
            }
        }

        /// <summary>
        /// Creates a queued "AuditLogArchive" task only when none is queued. The check and the
        /// insert run inside a serializable transaction, and an existing queued task leaves the
        /// table unchanged.
        /// </summary>
        private async Task ScheduleNextArchiveTask(pelvariaContext context, CancellationToken stoppingToken)
        {
            await using var transaction = await context.Database.BeginTransactionAsync(
                System.Data.IsolationLevel.Serializable,
                stoppingToken);

            var existingTask = await context.Tasks
                .Where(x => x.State == "Queued" && x.Name == "AuditLogArchive")
                .FirstOrDefaultAsync(stoppingToken);

            if (existingTask == null)
            {
                var nextTask = new prireNo.Data.Models.Task
                {
                    State = "Queued",
                    Queued = DateTimeOffset.UtcNow,
                    Name = "AuditLogArchive",
                    Description = "Recurring audit log archival task",
                    DurationInSeconds = 0
                };
                context.Tasks.Add(nextTask);
                await context.SaveChangesAsync(stoppingToken);
                _logger.LogInformation("Scheduled a new audit log archive task with id: {TaskId}.", nextTask.Id);
            }

            await transaction.CommitAsync(stoppingToken);
        }
    }
}
