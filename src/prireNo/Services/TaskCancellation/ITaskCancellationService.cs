namespace prireNo.Services.TaskCancellation;

public interface ITaskCancellationService
{
    /// <summary>
    /// Returns the token the task observes. Cancel and Unregister act on the same task id.
    /// </summary>
    CancellationToken Register(int taskId);
    void Cancel(int taskId);
    void Unregister(int taskId);
    bool IsRegistered(int taskId);

    /// <summary>
    /// Marks that step execution has begun for a task.
    /// </summary>
    void MarkStepsStarted(int taskId);

    /// <summary>
    /// Returns whether step execution has been marked as started for this task.
    /// </summary>
    bool HaveStepsStarted(int taskId);
}
