using prireNo.Data.Models;
using Task = System.Threading.Tasks.Task;

namespace prireNo.Services.Directory
{
    /// <summary>
    /// Service for directory authentication and sync
    /// </summary>
    public interface IDirectoryAuthenticationService
    {
        /// <summary>
        /// Validates directory credentials
        /// </summary>
        DirectoryAuthResult ValidateCredentials(string username, string password);

        /// <summary>
        /// Synchronizes AD groups to application teams for a user
        /// </summary>
        /// <param name="appUser">Application user</param>
        /// <param name="adGroupNames">AD group names</param>
        Task SyncTeamsAsync(ApplicationUser appUser, IEnumerable<string> adGroupNames);
    }
}
