using System.Collections.Concurrent;

namespace prireNo.Services.TaskCancellation;

/// <summary>
/// In-memory, thread-safe registry of cancellation sources for running tasks.
/// </summary>
public class TaskCancellationService : ITaskCancellationService
{
    private readonly ConcurrentDictionary<int, CancellationTokenSource> _sources = new();
    private readonly ConcurrentDictionary<int, bool> _stepsStarted = new();

    /// <summary>
    /// Creates a cancellation source for the task (replacing an existing one) and returns its token.
    /// </summary>
    public CancellationToken Register(int taskId)
    {
        var source = new CancellationTokenSource();
        CancellationTokenSource? previous = null;
        _sources.AddOrUpdate(taskId, source, (_, old) =>
        {
            previous = old;
            return source;
        });
        previous?.Dispose();
        return source.Token;
    }

    /// <summary>
    /// Cancels the task's source; does nothing when the task is not registered.
    /// </summary>
    public void Cancel(int taskId)
    {
        if (_sources.TryGetValue(taskId, out var source))
        {
            try
            {
                source.Cancel();
            }
            catch (ObjectDisposedException)
            {
            }
        }
    }

    /// <summary>
    /// Removes and disposes the task's source and clears its "steps started" mark.
    /// </summary>
    public void Unregister(int taskId)
    {
        if (_sources.TryRemove(taskId, out var source))
        {
            source.Dispose();
        }

        _stepsStarted.TryRemove(taskId, out _);
    }

    /// <summary>
    /// Returns whether a cancellation source is registered for the task.
    /// </summary>
    public bool IsRegistered(int taskId) => _sources.ContainsKey(taskId);

    /// <summary>
    /// Marks that step execution has begun for a task.
    /// </summary>
    public void MarkStepsStarted(int taskId) => _stepsStarted[taskId] = true;

    /// <summary>
    /// Returns whether step execution has been marked as started for this task.
    /// </summary>
    public bool HaveStepsStarted(int taskId) => _stepsStarted.ContainsKey(taskId);
}
