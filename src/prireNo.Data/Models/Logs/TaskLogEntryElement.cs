using System;

namespace prireNo.Data.Models.Logs
{
    /// <summary>
    /// Represents a single log entry element associated with a specific log entry, including its timestamp, severity,
    /// and details.
    /// </summary>
    /// <remarks>Use this class to capture individual events or messages within a log entry, such as errors,
    /// warnings, or informational notes.</remarks>
    public class TaskLogEntryElement
    {
        /// <summary>
        /// Gets or sets the unique identifier for the current instance.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the date and time, including offset, when the associated event occurred.
        /// </summary>
        public DateTimeOffset OccurredAt { get; set; }

        /// <summary>
        /// Gets or sets the severity level associated with the current record.
        /// </summary>
        public string Severity { get; set; }

        /// <summary>
        /// Gets or sets additional information about the entity.
        /// </summary>
        public string Details { get; set; }
    }
}
