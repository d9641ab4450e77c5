using System;
using System.Collections.Generic;

namespace prireNo.Data.Models.Logs
{
    /// <summary>
    /// Represents an individual log task entry, including its status, timing, and associated child entries and log
    /// data.
    /// </summary>
    /// <remarks>Use this class to track hierarchical log tasks, where each entry can have multiple child
    /// entries and log entry elements. Entries are identified by a unique identifier.</remarks>
    public class TaskLogEntry
    {
        /// <summary>
        /// Gets or sets the unique identifier for the entity.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the title associated with the current object.
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Gets or sets the date and time when the associated process began.
        /// </summary>
        public DateTimeOffset Started { get; set; }

        /// <summary>
        /// Gets or sets the date and time, including offset, when the event ended.
        /// </summary>
        public DateTimeOffset Ended { get; set; }

        /// <summary>
        /// Gets or sets the current status of the associated entity.
        /// </summary>
        public string Status { get; set; }

        /// <summary>
        /// Gets or sets the collection of child task log entries associated with this log entry.
        /// </summary>
        public List<TaskLogEntry> TaskLogEntryChildren {  get; set; }

        /// <summary>
        /// Gets or sets the collection of log entry elements associated with this log entry.
        /// </summary>
        public List<TaskLogEntryElement> TaskLogEntryElements { get; set; }
    }
}
