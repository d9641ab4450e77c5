using System.Collections.Generic;

namespace prireNo.Services.Directory
{
    /// <summary>
    /// Normalised outcome of a directory (LDAP / Active Directory) sign-in check.
    /// </summary>
    public class DirectoryAuthResult
    {
        /// <summary>True when the credentials are accepted by the directory.</summary>
        public bool Succeeded { get; init; }

        /// <summary>
        /// True when the directory is unreachable or returned an error.
        /// </summary>
        public bool ServerDown { get; init; }

        /// <summary>sAMAccountName of the authenticated account, when known.</summary>
        public string? SamAccountName { get; init; }

        /// <summary>Display name from the directory.</summary>
        public string? DisplayName { get; init; }

        /// <summary>
        /// Optional email attribute.
        /// </summary>
        public string? Email { get; init; }

        /// <summary>
        /// Group names the account belongs to.
        /// </summary>
        public IReadOnlyList<string> GroupNames { get; init; } = System.Array.Empty<string>();
    }
}
