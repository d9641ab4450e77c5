/*
 * Holds values bound from the configuration section named by SectionName. GroupTeamMappings starts
 * as an empty dictionary rather than null.
 */
using System.Collections.Generic;

namespace prireNo.Models.Directory
{
    public class DirectorySettings
    {
        public const string SectionName = "DirectorySettings";

        public bool Enabled { get; set; }

        public string AuthDomain { get; set; }

        public string AuthContainer { get; set; }

        public Dictionary<string, string> GroupTeamMappings { get; set; } = new Dictionary<string, string>();
    }
}
