/*
 * Runs a daily health check of deployment targets as a long-lived hosted service. Each cycle opens
 * a DI scope for the database context and fails an "InProgress" Health task that has run longer
 * than 300 seconds. It then takes the oldest "Queued" Health task and checks every enabled target
 * concurrently through CheckTargetAsync, which calls the agent over gRPC and pins the agent's TLS
 * certificate by thumbprint. Each check's updated details are written back into the target's Json,
 * and the child log entries decide the task state and the parent task log. After a
 * reachable-database cycle, ScheduleNextHealthCheckTask makes sure a queued Health task exists for
 * the next cycle.
 */
using System.Text.Json;
using static prireNo.Agent;
using prireNo.Data.Models;
using prireNo.Data.Models.Logs;
using prireNo.Interfaces;
using prireNo.Models.Targets;
using prireNo.Services.Certificate;
using Grpc.Core;
using Grpc.Net.Client;
using Microsoft.EntityFrameworkCore;
using Google.Protobuf;
using System.Data;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;
using Task = System.Threading.Tasks.Task;

namespace prireNo.BackgroundWorkers.HealthCheck;

public class HealthCheckWorker : BackgroundService
{
    
    private readonly ILogger<HealthCheckWorker> _logger;
    private readonly IServiceProvider _serviceProvider;
    /// <summary>
    /// Receives the timeout entries and the parent task log entry that holds one child entry per
    /// checked target.
    /// </summary>
    private readonly ITaskLoggingService _taskLoggingService;

    public HealthCheckWorker(ILogger<HealthCheckWorker> logger, IServiceProvider serviceProvider, ITaskLoggingService taskLoggingService)
    {
        _logger = logger;
        _serviceProvider = serviceProvider;
        _taskLoggingService = taskLoggingService;
    }

    /// <summary>
    /// Each loop iteration is one full cycle followed by a 24-hour wait, so a task queued at the
    /// end of one cycle is processed in the next.
    /// </summary>
    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        while (!stoppingToken.IsCancellationRequested)
        {
            // Declared outside the try so the finally block can dispose it whatever happens; it
            // stays null if the try fails before CreateScope runs.
            IServiceScope? scope = null;
            try
            {
                _logger.LogInformation($"Healthcheck worker running...");

                // create a scope so as to access scoped services whilst in a singleton service
                scope = _serviceProvider.CreateScope();
                // This one context is shared by the stale-task check, the queued-task processing
                // and the scheduling step for the whole cycle.
                var context = scope.ServiceProvider.GetRequiredService<pelvariaContext>();
                
                // check ef core connection is reachable
                if (!context.Database.CanConnect())
                {
                    // An unreachable database skips the whole cycle, including scheduling, and the
                    // next attempt comes only after the 24-hour delay.
                    _logger.LogWarning("Database is not reachable. Skipping health check cycle.");
                }
                else
                {
                    // set task to failed state if taking longer than 300 seconds
                    var inProgressHealthCheckTask = await context.Tasks.Where(x => x.State == "InProgress" && x.Name == "Health" && x.Started != default).OrderBy(x => x.Queued).FirstOrDefaultAsync(stoppingToken);
                    // Only the oldest in-progress Health task with a start time is checked; any
                    // others are left untouched this cycle.
                    if (inProgressHealthCheckTask is not null)
                    {
                        // For example, a task started at 10:00:00 and checked at 10:06:00 gives
                        // 360 seconds, which exceeds 300, so it is marked Failed with a duration
                        // of 360.
                        var seconds = DateTimeOffset.UtcNow.Subtract(inProgressHealthCheckTask.Started!.Value).TotalSeconds;
                        if (seconds > 300)
                        {
                            inProgressHealthCheckTask.State = "Failed";
                            inProgressHealthCheckTask.Completed = DateTimeOffset.UtcNow;
                            inProgressHealthCheckTask.DurationInSeconds = Convert.ToInt32(seconds);
                            inProgressHealthCheckTask.ErrorDetails = $"The health check task timed out after {inProgressHealthCheckTask.DurationInSeconds} seconds";
                            // The failed state is saved before the log entry is written, so the
                            // task row records the timeout even if logging does not succeed.
                            await context.SaveChangesAsync();

                            await _taskLoggingService.TryAddTaskLogEntry(new Data.Models.Logs.TaskLogEntry
                            {
                                Id = inProgressHealthCheckTask.Id.ToString(),
                                Started = inProgressHealthCheckTask.Started!.Value,
                                Ended = DateTimeOffset.UtcNow,
                                Status = "Failed",
                                Title = "Target health check",
                            });
                        }
                    }
                    
                    // Only one queued task, the one queued earliest, is processed per cycle.
                    var queuedHealthCheckTask = await context.Tasks.Where(x => x.State == "Queued" && x.Name == "Health").OrderBy(x => x.Queued).FirstOrDefaultAsync(stoppingToken);
                    if (queuedHealthCheckTask is not null)
                    {
                        // Marking the task InProgress with a start time and saving before the
                        // targets are checked lets a later cycle's 300-second check fail it if
                        // this cycle never finishes.
                        queuedHealthCheckTask.Started = DateTimeOffset.UtcNow;
                        queuedHealthCheckTask.State = "InProgress";
                        await context.SaveChangesAsync(stoppingToken);
                        
                        // Disabled targets are neither checked nor updated. With no enabled
                        // targets, the task has no children and ends as Success.
                        var targets = await context.Targets.Where(x => !x.Disabled).ToListAsync();

                        // create task log entry
                        TaskLogEntry targetTaskLog = new()
                        {
                            Id = queuedHealthCheckTask.Id.ToString(),
                            Title = $"Target healthcheck",
                            Started = DateTimeOffset.UtcNow,
                            TaskLogEntryChildren = [],
                            TaskLogEntryElements = []
                        };
                        
                        var certificateService = new CertificateService();
                        // The thumbprint of this server certificate is sent in every request to
                        // each agent.
                        var cert = certificateService.LoadCertificate("pelvaRia Server")!;

                        // All targets are checked in parallel. The results come back in target
                        // order, and each one carries the changed details instead of writing to
                        // the context, so only this method touches the context.
                        var results = await Task.WhenAll(targets.Select(target => CheckTargetAsync(target, cert.Thumbprint, queuedHealthCheckTask.Id, stoppingToken)));

                        foreach (var result in results)
                        {
                            // This writes into the tracked Target entity, so the next
                            // SaveChangesAsync stores every target's new details in one call.
                            result.Target.Json = JsonSerializer.Serialize(result.TargetInfo);
                            targetTaskLog.TaskLogEntryChildren.Add(result.LogEntry);
                        }

                        await context.SaveChangesAsync(stoppingToken);

                        queuedHealthCheckTask.Completed = DateTimeOffset.UtcNow;
                        
                        // A single failed target fails the whole task; for example, three targets
                        // with one failure give Failed for both the task and its log.
                        var anyFailed = targetTaskLog.TaskLogEntryChildren.Any(x => x.Status == "Failed");
                        targetTaskLog.Status = anyFailed ? "Failed" : "Success";
                        
                        queuedHealthCheckTask.State = anyFailed ? "Failed" : "Success";
                        // Convert.ToInt32 rounds to the nearest whole second, with ties going to
                        // the even value, so 12.5 becomes 12 and 13.5 becomes 14.
                        queuedHealthCheckTask.DurationInSeconds = Convert.ToInt32((queuedHealthCheckTask.Completed.Value - queuedHealthCheckTask.Started.Value).TotalSeconds);
                        await context.SaveChangesAsync(stoppingToken);
                    
                        _logger.LogInformation($"Finished processing health check task with id: {queuedHealthCheckTask.Id}.");

                        // Ended is set after the database saves, so the log's time span can be
                        // slightly longer than DurationInSeconds.
                        targetTaskLog.Ended = DateTimeOffset.UtcNow;
                        await _taskLoggingService.TryAddTaskLogEntry(targetTaskLog);

                        // The task just processed is no longer Queued, so this call normally adds
                        // a fresh queued task for the next cycle.
                        await ScheduleNextHealthCheckTask(context, stoppingToken);
                    }
                    else
                    {
                        // With nothing queued, this only creates a task, so a fresh start runs its
                        // first target checks one delay period later.
                        await ScheduleNextHealthCheckTask(context, stoppingToken);
                    }
                }
            }
            catch (OperationCanceledException) when (stoppingToken.IsCancellationRequested)
            {
                // graceful shutdown
                break;
            }
            catch (Exception ex)
            {
                // keep the loop alive on failure.
                _logger.LogError(ex, "An error occurred while processing health checks. The worker will retry in the next cycle.");
            }
            finally
            {
                // Disposing the scope also disposes the scoped context created within it.
                scope?.Dispose();
            }

            // The delay sits outside the try, so cancellation while waiting is not caught by the
            // handlers above.
            await Task.Delay(TimeSpan.FromHours(24), stoppingToken);
        }
    }

    /// <summary>
    /// Checks one target and returns the result without touching the database: it builds a child
    /// log entry, asks the agent nine questions at once, verifies the agent's thumbprint, and
    /// updates the target's health details.
    /// </summary>
    private async Task<TargetCheckResult> CheckTargetAsync(Target target, string serverThumbprint, int taskId, CancellationToken ct)
    {
        // The Id joins the task and target ids; for example, task 42 and target 7 give
        // "42-target-7".
        var targetTaskLogEntry = new TaskLogEntry()
        {
            Id = $"{taskId}-target-{target.Id}",
            Title = $"Health check for deployment target: {target.Name}",
            Started = DateTimeOffset.UtcNow,
            TaskLogEntryElements = [],
            TaskLogEntryChildren = []
        };

        var targetInfo = JsonSerializer.Deserialize<TargetDetails>(target.Json)!;
        // The previous status and unavailable-since value are captured before any change, so
        // ComputeUnavailableSince can compare them with the new status.
        var previousStatus = targetInfo.Health?.Status;
        var previousUnavailableSince = targetInfo.Health?.UnavailableSince;
        
        // The callback ignores the errors argument and accepts the server certificate only when
        // its hash string matches the stored Thumbprint, ignoring case, instead of relying on
        // chain validation.
        var handler = new HttpClientHandler
        {
            ServerCertificateCustomValidationCallback = (message, cert, chain, errors) =>
            {
                if (cert is null) return false;
                return cert.GetCertHashString()?.Equals(target.Thumbprint, StringComparison.OrdinalIgnoreCase) ?? false;
            }
        };

        // DisposeHttpClient lets the channel dispose the HttpClient built on this handler, and the
        // using declaration keeps the channel open until every awaited call below has completed.
        using var channel = GrpcChannel.ForAddress($"https://{target.Hostname}:{target.Port}", new GrpcChannelOptions { HttpHandler = handler, DisposeHttpClient = true});
        var client = new AgentClient(channel);

        try
        {
            // All nine calls start before any await, so they run at the same time over one
            // channel, and each one carries the server thumbprint.
            var uptimeTask = client.WhatIsYourUpTimeAsync(new UpTimeRequest() { Thumbprint = serverThumbprint }, cancellationToken: ct).ResponseAsync;
            var thumbprintTask = client.WhatIsYourThumbprintAsync(new ThumbPrintRequest() { Thumbprint = serverThumbprint }, cancellationToken: ct).ResponseAsync;
            var diskSpaceTask = client.HowMuchAvailableDiskSpaceDoYouHaveAsync(new AvailableDiskSpaceRequest() { Thumbprint = serverThumbprint }, cancellationToken: ct).ResponseAsync;
            var osVersionTask = client.OSVersionAsync(new OSVersionRequest() { Thumbprint = serverThumbprint }, cancellationToken: ct).ResponseAsync;
            var identityTask = client.IdentityAsync(new IdentityRequest() { Thumbprint = serverThumbprint }, cancellationToken: ct).ResponseAsync;
            var isLocalAdminTask = client.IsLocalAdminAsync(new IsLocalAdministratorRequest() { Thumbprint = serverThumbprint }, cancellationToken: ct).ResponseAsync;
            var hostnameTask = client.HostnameAsync(new HostnameRequest() { Thumbprint = serverThumbprint }, cancellationToken: ct).ResponseAsync;
            var frameworkTask = client.FrameworkAsync(new FrameworkRequest() { Thumbprint = serverThumbprint }, cancellationToken: ct).ResponseAsync;
            var agentVersionTask = client.AgentVersionAsync(new AgentVersionRequest() { Thumbprint = serverThumbprint }, cancellationToken: ct).ResponseAsync;
        
            // WhenAll throws if any call fails, so one failed query sends the target to the catch
            // block as unavailable, even when the thumbprint call succeeded.
            await Task.WhenAll(uptimeTask, thumbprintTask, diskSpaceTask, osVersionTask, identityTask, isLocalAdminTask, hostnameTask, frameworkTask, agentVersionTask);
            var thumbprint = await thumbprintTask;
            // A thumbprint mismatch is treated as unavailable, like an unreachable target. The
            // early return skips the information elements below.
            if (thumbprint is null || !thumbprint.Thumbprint.Equals(target.Thumbprint, StringComparison.OrdinalIgnoreCase))
            {
                var unavailableAt = DateTimeOffset.UtcNow;
                targetInfo.Health!.Status = HealthTimestamps.StatusUnavailable;
                targetInfo.Health.LastChecked = unavailableAt;
                // The previous status and timestamp go in with the new status and time, so the
                // helper alone decides whether the outage start is kept or replaced.
                targetInfo.Health.UnavailableSince = HealthTimestamps.ComputeUnavailableSince(
                    previousStatus, previousUnavailableSince, HealthTimestamps.StatusUnavailable, unavailableAt);
                targetTaskLogEntry.Status = "Failed";
                targetTaskLogEntry.Ended = DateTimeOffset.UtcNow;
                targetTaskLogEntry.TaskLogEntryElements.Add(new TaskLogEntryElement()
                {
                    Id = Guid.NewGuid().ToString(),
                    Details = $"The target with id: {target.Id} and name {target.Name} did not respond with required target thumbprint. Target hostname: {target.Hostname}, port: {target.Port}",
                    OccurredAt = DateTimeOffset.UtcNow,
                    Severity = "Error"
                });
                return new TargetCheckResult(target, targetInfo, targetTaskLogEntry);
            }
        
            var okAt = DateTimeOffset.UtcNow;
            // This success path uses the same helper with the healthy status, so the
            // unavailable-since value is set in the same way on every path.
            targetInfo.Health!.Status = HealthTimestamps.StatusHealthy;
            targetInfo.Health.LastChecked = okAt;
            targetInfo.Health.UnavailableSince = HealthTimestamps.ComputeUnavailableSince(
                previousStatus, previousUnavailableSince, HealthTimestamps.StatusHealthy, okAt);
            targetTaskLogEntry.Status = "Success";
            targetTaskLogEntry.Ended = DateTimeOffset.UtcNow;
            // Every call has already finished at this point, so these awaits only read their
            // results and wait on no further network calls.
            targetTaskLogEntry.TaskLogEntryElements.AddRange(
                new TaskLogEntryElement()
                {
                    Id = Guid.NewGuid().ToString(),
                    Details = $"Hostname: {(await hostnameTask).Hostname}",
                    OccurredAt = DateTimeOffset.UtcNow,
                    Severity = "Info"
                },
                new TaskLogEntryElement()
                {
                    Id = Guid.NewGuid().ToString(),
                    Details = $"OS version: {(await osVersionTask).Version}",
                    OccurredAt = DateTimeOffset.UtcNow,
                    Severity = "Info"
                },
                new TaskLogEntryElement()
                {
                    Id = Guid.NewGuid().ToString(),
                    Details = $"Identity: {(await identityTask).Identity}",
                    OccurredAt = DateTimeOffset.UtcNow,
                    Severity = "Info"
                },
                new TaskLogEntryElement()
                {
                    Id = Guid.NewGuid().ToString(),
                    Details = $"Is local administrator: {(await isLocalAdminTask).Result}",
                    OccurredAt = DateTimeOffset.UtcNow,
                    Severity = "Info"
                },
                new TaskLogEntryElement()
                {
                    Id = Guid.NewGuid().ToString(),
                    Details = $"Framework: {(await frameworkTask).Version}",
                    OccurredAt = DateTimeOffset.UtcNow,
                    Severity = "Info"
                },
                new TaskLogEntryElement()
                {
                    Id = Guid.NewGuid().ToString(),
                    Details = $"Agent version: {(await agentVersionTask).Version}",
                    OccurredAt = DateTimeOffset.UtcNow,
                    Severity = "Info"
                },
                new TaskLogEntryElement()
                {
                    Id = Guid.NewGuid().ToString(),
                    Details = $"Available disk space (bytes): {(await diskSpaceTask).AvailableBytes}",
                    OccurredAt = DateTimeOffset.UtcNow,
                    Severity = "Info"
                },
                new TaskLogEntryElement()
                {
                    Id = Guid.NewGuid().ToString(),
                    Details = $"Uptime (seconds): {(await uptimeTask).UpSince}",
                    OccurredAt = DateTimeOffset.UtcNow,
                    Severity = "Info"
                });
        }
        catch (Exception e)
        {
            // Cancellation of ct also ends up here, so the target is recorded as unavailable and a
            // result is still returned rather than the exception reaching WhenAll.
            var failedAt = DateTimeOffset.UtcNow;
            targetInfo.Health!.Status = HealthTimestamps.StatusUnavailable;
            targetInfo.Health.LastChecked = failedAt;
            targetInfo.Health.UnavailableSince = HealthTimestamps.ComputeUnavailableSince(
                previousStatus, previousUnavailableSince, HealthTimestamps.StatusUnavailable, failedAt);
            targetTaskLogEntry.Status = "Failed";
            targetTaskLogEntry.Ended = DateTimeOffset.UtcNow;
            targetTaskLogEntry.TaskLogEntryElements.Add(new TaskLogEntryElement()
            {
                Details = $"The target with id: {target.Id} and name {target.Name} was unavailable. Target hostname: {target.Hostname}, port: {target.Port}. Error: {e.Message}",
                OccurredAt = DateTimeOffset.UtcNow,
                Severity = "Error"
            });
        }
        return new TargetCheckResult(target, targetInfo, targetTaskLogEntry);
    }

    /// <summary>
    /// The serializable transaction makes the existence check and the insert act as one unit
    /// against other connections running the same logic.
    /// </summary>
    private async Task ScheduleNextHealthCheckTask(pelvariaContext context, CancellationToken stoppingToken)
    {
        await using var transaction = await context.Database.BeginTransactionAsync(IsolationLevel.Serializable, stoppingToken);
        var existingTask = await context.Tasks
            .FirstOrDefaultAsync(x => x.State == "Queued" && x.Name == "Health", stoppingToken);
        if (existingTask is null)
        {
            // Started is left unset, and the timeout check needs a start time, so a queued task is
            // never timed out before it is picked up.
            var nextHealthCheckTask = new Data.Models.Task()
            {
                State = "Queued",
                Queued = DateTimeOffset.UtcNow,
                Name = "Health",
                Description = $"Recurring deployment target healthcheck task",
                DurationInSeconds = 0
            };
            context.Tasks.Add(nextHealthCheckTask);
            await context.SaveChangesAsync(stoppingToken);
            _logger.LogInformation($"Scheduled a new health check task with id: {nextHealthCheckTask.Id}.");
        }
        // The commit runs even when nothing was added, which ends the transaction that the check
        // opened.
        await transaction.CommitAsync(stoppingToken);
    }

    /// <summary>
    /// Carries the tracked target, its changed details and its child log entry back to the loop,
    /// which serializes and stores them.
    /// </summary>
    private record TargetCheckResult(Target Target, TargetDetails TargetInfo, TaskLogEntry LogEntry);
}
