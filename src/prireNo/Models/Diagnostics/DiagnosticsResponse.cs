using System;
using System.Collections.Generic;

namespace prireNo.Models.Diagnostics
{
    /// <summary>
    /// A point-in-time snapshot; none of the figures update after the response is built.
    /// </summary>
    public class DiagnosticsResponse
    {
        /// <summary>Running prireNo version (e.g. 1.7.23).</summary>
        public string ServerVersion { get; set; }

        /// <summary>Human-readable .NET runtime version (e.g. .NET 10.0.0).</summary>
        public string DotNetVersion { get; set; }

        /// <summary>Operating system description from RuntimeInformation.OSDescription.</summary>
        public string OperatingSystem { get; set; }

        /// <summary>Machine name of the server host.</summary>
        public string MachineName { get; set; }

        /// <summary>UTC time the server process started.</summary>
        public DateTime ServerStartedUtc { get; set; }

        /// <summary>Human-readable uptime (days/hours/minutes).</summary>
        public string Uptime { get; set; }

        /// <summary>Total environments in the database.</summary>
        public int EnvironmentCount { get; set; }

        /// <summary>Total deployment targets across all environments.</summary>
        public int DeploymentTargetCount { get; set; }

        /// <summary>Total project groups.</summary>
        public int ProjectGroupCount { get; set; }

        /// <summary>Total projects.</summary>
        public int ProjectCount { get; set; }

        /// <summary>Total releases across all projects.</summary>
        public int ReleaseCount { get; set; }

        /// <summary>Total deployments (lifetime).</summary>
        public int DeploymentCount { get; set; }

        /// <summary>Total packages in the package repository.</summary>
        public int PackageCount { get; set; }

        /// <summary>Total certificates in the database.</summary>
        public int CertificateCount { get; set; }

        /// <summary>Total progression entries.</summary>
        public int ProgressionCount { get; set; }

        /// <summary>Total library variable sets.</summary>
        public int LibraryVariableSetCount { get; set; }

        /// <summary>Total users.</summary>
        public int UserCount { get; set; }

        /// <summary>Memory info.</summary>
        public long WorkingSetBytes { get; set; }

        /// <summary>
        /// Raw byte counts; any KB/MB formatting is left to the client.
        /// </summary>
        public long PrivateMemoryBytes { get; set; }

        public long GcTotalMemoryBytes { get; set; }

        public long GcHeapSizeBytes { get; set; }

        /// <summary>
        /// If filled from GC.CollectionCount, Gen0 ≥ Gen1 ≥ Gen2, because a higher-generation
        /// collection also counts for the lower generations.
        /// </summary>
        public int Gen0Collections { get; set; }

        public int Gen1Collections { get; set; }

        public int Gen2Collections { get; set; }

        /// <summary>System-level memory.</summary>
        public long TotalPhysicalMemoryBytes { get; set; }

        /// <summary>
        /// Free ratio is Available / Total. For example, 4 GiB available of 16 GiB is 25%.
        /// </summary>
        public long AvailablePhysicalMemoryBytes { get; set; }

        /// <summary>Disk info (drive serving log directory / package repo).</summary>
        public string DiskName { get; set; }

        /// <summary>
        /// Used space is Total minus Free. For example, 500 GB total with 120 GB free means 380 GB
        /// used.
        /// </summary>
        public long TotalDiskSpaceBytes { get; set; }

        public long FreeDiskSpaceBytes { get; set; }

        /// <summary>CPU count.</summary>
        public int ProcessorCount { get; set; }

        /// <summary>Thread count in this process.</summary>
        public int ThreadCount { get; set; }

        /// <summary>List of log files on disk (relative paths).</summary>
        public IList<string> LogFiles { get; set; } = new List<string>();

        /// <summary>Log entries for selected file (if ?file= query is provided).</summary>
        public IList<string> LogEntries { get; set; } = new List<string>();
    }
}
