using System.Collections.Concurrent;
using System.Text.Json;
using prireNo.Data.Models.Logs;
using prireNo.Interfaces;

namespace prireNo.Services.TaskLogging;

/// <summary>
/// Stores each task's log as a JSON file, <c>TaskLogs/{taskId}.json</c> under the application folder.
/// </summary>
public class TaskLoggingService : ITaskLoggingService
{
    private readonly ILogger<TaskLoggingService> _logger;
    private readonly ConcurrentDictionary<int, SemaphoreSlim> _locks = new();
    private readonly string _directory = Path.Combine(AppContext.BaseDirectory, "TaskLogs");

    public TaskLoggingService(ILogger<TaskLoggingService> logger)
    {
        _logger = logger;
    }

    /// <summary>
    /// Stores a top-level entry as its task's log, replacing a stored entry with the same Id.
    /// </summary>
    public async Task TryAddTaskLogEntry(TaskLogEntry taskLogEntry)
    {
        ArgumentNullException.ThrowIfNull(taskLogEntry);
        var taskId = int.Parse(taskLogEntry.Id);
        var gate = _locks.GetOrAdd(taskId, _ => new SemaphoreSlim(1, 1));
        await gate.WaitAsync();
        try
        {
            var path = GetPath(taskId);
            var entries = File.Exists(path) ? await ReadAsync(path) : new List<TaskLogEntry>();
            var index = entries.FindIndex(x => x.Id == taskLogEntry.Id);
            if (index >= 0)
            {
                entries[index] = taskLogEntry;
            }
            else
            {
                entries.Add(taskLogEntry);
            }

            System.IO.Directory.CreateDirectory(_directory);
            var tempPath = path + ".tmp";
            await File.WriteAllTextAsync(tempPath, JsonSerializer.Serialize(entries));
            File.Move(tempPath, path, overwrite: true);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Unable to write the task log for task {TaskId}.", taskId);
            throw;
        }
        finally
        {
            gate.Release();
        }
    }

    /// <summary>
    /// Returns the stored log of a task; throws <see cref="FileNotFoundException"/> when the task has none.
    /// </summary>
    public async Task<List<TaskLogEntry>> TryGetTaskLog(int taskId)
    {
        var gate = _locks.GetOrAdd(taskId, _ => new SemaphoreSlim(1, 1));
        await gate.WaitAsync();
        try
        {
            var path = GetPath(taskId);
            if (!File.Exists(path))
            {
                throw new FileNotFoundException($"No task log exists for task id {taskId}.", path);
            }

            return await ReadAsync(path);
        }
        finally
        {
            gate.Release();
        }
    }

    private string GetPath(int taskId) => Path.Combine(_directory, $"{taskId}.json");

    private static async Task<List<TaskLogEntry>> ReadAsync(string path)
    {
        await using var stream = File.OpenRead(path);
        return await JsonSerializer.DeserializeAsync<List<TaskLogEntry>>(stream) ?? new List<TaskLogEntry>();
    }
}
