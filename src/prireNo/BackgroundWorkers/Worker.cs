using System.Collections.Concurrent;
using Microsoft.EntityFrameworkCore;
using prireNo.Data.Models;
using prireNo.Interfaces;
using Task = System.Threading.Tasks.Task;

namespace prireNo.BackgroundWorkers;

/// <summary>
/// Picks up queued Deploy tasks every few seconds and starts each through the deployment service without waiting
/// for the others, so that a deployment awaiting manual approval holds up no other.
/// </summary>
public class Worker : BackgroundService
{
    private static readonly TimeSpan PollInterval = TimeSpan.FromSeconds(3);

    private readonly ILogger<Worker> _logger;
    private readonly IServiceProvider _serviceProvider;
    private readonly IDeploymentService _deploymentService;
    private readonly ConcurrentDictionary<int, Task> _running = new();

    public Worker(ILogger<Worker> logger, IServiceProvider serviceProvider, IDeploymentService deploymentService)
    {
        _logger = logger;
        _serviceProvider = serviceProvider;
        _deploymentService = deploymentService;
    }

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        while (!stoppingToken.IsCancellationRequested)
        {
            try
            {
                using var scope = _serviceProvider.CreateScope();
                var context = scope.ServiceProvider.GetRequiredService<pelvariaContext>();
                if (!await context.Database.CanConnectAsync(stoppingToken))
                {
                    _logger.LogWarning("Cannot connect to the database; deployment tasks are not picked up.");
                }
                else
                {
                    var queued = await context.Tasks.AsNoTracking()
                        .Where(x => x.Name == "Deploy" && x.State == "Queued")
                        .OrderBy(x => x.Queued)
                        .Select(x => x.Id)
                        .ToListAsync(stoppingToken);
                    foreach (var finished in _running.Where(r => r.Value.IsCompleted).Select(r => r.Key).ToList())
                    {
                        _running.TryRemove(finished, out _);
                    }
                    foreach (var taskId in queued.Where(id => !_running.ContainsKey(id)))
                    {
                        _logger.LogInformation("Starting deployment task with id: {TaskId}", taskId);
                        _running[taskId] = Task.Run(() => _deploymentService.TryExecuteDeployment(taskId, stoppingToken), CancellationToken.None);
                    }
                }
            }
            catch (OperationCanceledException) when (stoppingToken.IsCancellationRequested)
            {
                break;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Failed to pick up deployment tasks");
            }

            try
            {
                await Task.Delay(PollInterval, stoppingToken);
            }
            catch (OperationCanceledException)
            {
                break;
            }
        }

        await Task.WhenAll(_running.Values);
    }
}
