/*
 * Contract for authorization checks keyed by user id. It covers a full permission set, yes/no
 * checks per project and per environment, and access to library variable sets. It also returns the
 * project and environment ids a user can reach and tests for system administrator or manager
 * roles. Two invalidation methods, one for a single user and one for all users, discard cached
 * results.
 */
namespace prireNo.Services.Authorization;

public interface IPermissionService
{
    Task<UserPermissions> GetPermissionsAsync(string userId);
    Task<bool> CanViewProjectAsync(string userId, int projectId);
    Task<bool> CanEditProjectAsync(string userId, int projectId);
    Task<bool> CanCreateReleaseAsync(string userId, int projectId);
    Task<bool> CanDeployAsync(string userId, int projectId, int environmentId);
    Task<bool> CanViewEnvironmentAsync(string userId, int environmentId);
    Task<bool> CanManageEnvironmentAsync(string userId, int environmentId);
    Task<bool> CanViewLibraryVariableSetsAsync(string userId);
    Task<bool> CanEditLibraryVariableSetsAsync(string userId);
    Task<HashSet<int>> GetAccessibleProjectIdsAsync(string userId);
    Task<HashSet<int>> GetAccessibleEnvironmentIdsAsync(string userId);
    Task<bool> IsSystemAdministratorAsync(string userId);
    Task<bool> IsSystemManagerAsync(string userId);
    Task<bool> IsSystemAdministratorOrManagerAsync(string userId);
    void InvalidateCache(string userId);
    void InvalidateCacheAll();
}
