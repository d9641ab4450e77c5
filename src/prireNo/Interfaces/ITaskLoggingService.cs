/*
 * Contract for storing a task log entry and reading a task's entries by id.
 */
using prireNo.Data.Models.Logs;

namespace prireNo.Interfaces
{
    public interface ITaskLoggingService
    {
        Task TryAddTaskLogEntry(TaskLogEntry taskLogEntry);
        Task<List<TaskLogEntry>> TryGetTaskLog(int taskId);
    }
}
