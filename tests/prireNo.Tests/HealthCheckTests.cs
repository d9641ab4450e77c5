using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using prireNo.Data.Models;
using prireNo.Interfaces;
using Task = System.Threading.Tasks.Task;

namespace prireNo.Tests;

public class HealthCheckTests : IDisposable
{
    private readonly ServerHost server = new("prireno_tests_health_check");
    private readonly AgentProcess agent = new();

    public void Dispose()
    {
        server.Dispose();
        agent.Dispose();
    }

    [Fact]
    public async Task QueuedHealthCheckMarksAnsweringAgentHealthyAndStoppedOneUnavailable()
    {
        int taskId;
        using (var context = server.Database.CreateContext())
        {
            const string json = "{\"Health\":{\"Status\":\"Unknown\"}}";
            context.Targets.AddRange(
                new Target { Name = "web-1", Hostname = "127.0.0.1", Port = agent.Port, Thumbprint = agent.Thumbprint, Json = json },
                new Target { Name = "web-2", Hostname = "127.0.0.1", Port = ServerProcess.FreePort(), Thumbprint = agent.Thumbprint, Json = json });
            var task = new Data.Models.Task { Name = "Health", State = "Queued", Queued = DateTimeOffset.UtcNow, Description = "Health check" };
            context.Tasks.Add(task);
            context.SaveChanges();
            taskId = task.Id;
        }

        server.CreateClient();

        using var scope = server.Services.CreateScope();
        var database = scope.ServiceProvider.GetRequiredService<pelvariaContext>();
        for (var waited = 0; database.Tasks.AsNoTracking().Single(t => t.Id == taskId).State is "Queued" or "InProgress"; waited++)
        {
            Assert.True(waited < 120, "the health check did not finish");
            await Task.Delay(500);
        }
        Assert.Equal("Failed", database.Tasks.Single(t => t.Id == taskId).State);
        var log = await scope.ServiceProvider.GetRequiredService<ITaskLoggingService>().TryGetTaskLog(taskId);
        var healthy = log.Single().TaskLogEntryChildren.Single(entry => entry.Title.EndsWith("web-1"));
        Assert.True(healthy.Status == "Success", string.Join("\n", healthy.TaskLogEntryElements.Select(element => element.Details)));
        var targets = database.Targets.OrderBy(t => t.Name).ToList();
        Assert.Contains("\"Status\":\"Healthy\"", targets[0].Json);
        Assert.Contains("\"Status\":\"Unavailable\"", targets[1].Json);
        Assert.Contains(healthy.TaskLogEntryElements, element => element.Details.StartsWith("Agent version: "));
        // the next check is queued
        Assert.Single(database.Tasks, t => t.Name == "Health" && t.State == "Queued");
    }
}
