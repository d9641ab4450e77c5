/*
 * Resolves what a user may do from team role assignments, taking both the everyone team's
 * assignments and those of each team the user belongs to. Each assigned role is widened through
 * PermissionRole.Includes and filed as global, project-scoped or environment-scoped in a
 * UserPermissions object. That object is cached in memory for five minutes per user. Every Can*,
 * Is* and GetAccessible* method goes through GetPermissionsAsync and then asks the UserPermissions
 * helpers. InvalidateCache drops one user's entry, and InvalidateCacheAll cancels a shared token
 * that every cached entry is tied to.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using prireNo.Data.Models;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Primitives;
using Microsoft.EntityFrameworkCore;

namespace prireNo.Services.Authorization
{
    /// <summary>
    /// Service for resolving user permissions based on team role assignments.
    /// </summary>
    public class PermissionService : IPermissionService
    {
        private readonly pelvariaContext _context;
        private readonly IMemoryCache _cache;
        private const string CachePrefix = "UserPermissions_";
        private static readonly TimeSpan CacheDuration = TimeSpan.FromMinutes(5);
        /// <summary>
        /// Static, so it is shared by every instance; each cache entry is tied to the token that is
        /// current when the entry is stored, and cancelling that token evicts all of those entries
        /// together.
        /// </summary>
        private static CancellationTokenSource _cacheResetTokenSource = new CancellationTokenSource();

        public PermissionService(pelvariaContext context, IMemoryCache cache)
        {
            _context = context;
            _cache = cache;
        }

        /// <summary>
        /// Gets all permissions for a user with caching.
        /// </summary>
        public async Task<UserPermissions> GetPermissionsAsync(string userId)
        {
            // For example, user ID "abc" maps to the key "UserPermissions_abc".
            var cacheKey = $"{CachePrefix}{userId}";

            if (_cache.TryGetValue(cacheKey, out UserPermissions? cached) && cached != null)
            {
                return cached;
            }

            var permissions = new UserPermissions { UserId = userId };

            // Get team role assignments for the 'everyone' team
            var everyoneAssignments = await _context.TeamRoleAssignments
                .AsNoTracking()
                .Where(tra => tra.Team.SystemKey == "everyone")
                .ToListAsync();

            // Get team IDs for the user
            var memberTeamIds = await _context.TeamMembers
                .AsNoTracking()
                .Where(tm => tm.UserId == userId)
                .Select(tm => tm.TeamId)
                .ToListAsync();

            // Skips the second query when the user is in no team, so no query is built from an
            // empty ID list.
            var roleAssignments = memberTeamIds.Count > 0
                ? await _context.TeamRoleAssignments
                    .AsNoTracking()
                    .Where(tra => memberTeamIds.Contains(tra.TeamId))
                    .ToListAsync()
                : new List<TeamRoleAssignment>();

            // The same assignment can appear twice, for instance through the everyone team and a
            // membership row for it; this does no harm because every target below is a set or a
            // boolean flag.
            var assignments = everyoneAssignments.Concat(roleAssignments);

            foreach (var assignment in assignments)
            {
                // The role itself plus every role reachable through the include map, so holding a
                // higher role passes checks for the roles it includes.
                var expandedRoles = ExpandRoleHierarchy(assignment.Role);

                foreach (var role in expandedRoles)
                {
                    // These flags are set whatever the assignment's scope, so an administrator
                    // role scoped to one project still makes the user an administrator everywhere.
                    if (role == "SystemAdministrator")
                        permissions.IsSystemAdministrator = true;
                    if (role == "SystemManager")
                        permissions.IsSystemManager = true;

                    // A project ID takes precedence: an assignment that carries both a project and
                    // an environment ID is filed only under the project.
                    if (assignment.ProjectId == null && assignment.EnvironmentId == null)
                    {
                        // Global role
                        permissions.GlobalRoles.Add(role);
                    }
                    else if (assignment.ProjectId != null)
                    {
                        // Project-scoped role
                        if (!permissions.ProjectRoles.ContainsKey(assignment.ProjectId.Value))
                            permissions.ProjectRoles[assignment.ProjectId.Value] = new HashSet<string>();
                        permissions.ProjectRoles[assignment.ProjectId.Value].Add(role);
                    }
                    else if (assignment.EnvironmentId != null)
                    {
                        // Environment-scoped role
                        if (!permissions.EnvironmentRoles.ContainsKey(assignment.EnvironmentId.Value))
                            permissions.EnvironmentRoles[assignment.EnvironmentId.Value] = new HashSet<string>();
                        permissions.EnvironmentRoles[assignment.EnvironmentId.Value].Add(role);
                    }
                }
            }

            // The entry expires after five minutes at most, or earlier when InvalidateCacheAll
            // cancels the token read here.
            var cacheOptions = new MemoryCacheEntryOptions()
                .SetAbsoluteExpiration(CacheDuration)
                .AddExpirationToken(new CancellationChangeToken(_cacheResetTokenSource.Token));

            _cache.Set(cacheKey, permissions, cacheOptions);
            return permissions;
        }

        public async Task<bool> CanViewProjectAsync(string userId, int projectId)
        {
            var permissions = await GetPermissionsAsync(userId);
            return permissions.HasProjectRole("ProjectViewer", projectId);
        }

        public async Task<bool> CanEditProjectAsync(string userId, int projectId)
        {
            var permissions = await GetPermissionsAsync(userId);
            return permissions.HasProjectRole("ProjectContributor", projectId);
        }

        public async Task<bool> CanCreateReleaseAsync(string userId, int projectId)
        {
            var permissions = await GetPermissionsAsync(userId);
            return permissions.HasProjectRole("ProjectLead", projectId);
        }

        public async Task<bool> CanDeployAsync(string userId, int projectId, int environmentId)
        {
            var permissions = await GetPermissionsAsync(userId);
            // Both conditions must hold. For example, ProjectDeployer on project 3 with no
            // environment role gives false for any environment, unless the user is an
            // administrator or manager or holds EnvironmentViewer globally.
            return permissions.HasProjectRole("ProjectDeployer", projectId) &&
                   permissions.HasEnvironmentRole("EnvironmentViewer", environmentId);
        }

        public async Task<bool> CanViewEnvironmentAsync(string userId, int environmentId)
        {
            var permissions = await GetPermissionsAsync(userId);
            return permissions.HasEnvironmentRole("EnvironmentViewer", environmentId);
        }

        public async Task<bool> CanManageEnvironmentAsync(string userId, int environmentId)
        {
            var permissions = await GetPermissionsAsync(userId);
            return permissions.HasEnvironmentRole("EnvironmentManager", environmentId);
        }

        public async Task<bool> CanViewLibraryVariableSetsAsync(string userId)
        {
            var permissions = await GetPermissionsAsync(userId);
            // Users with any project viewer role (global or project-specific) can view library variable sets
            if (permissions.IsSystemAdministrator || permissions.IsSystemManager)
                return true;
            // True for ProjectViewer held globally or on at least one project, or for a global
            // LibraryVariableSetEditor role.
            return permissions.HasAnyProjectRole("ProjectViewer") ||
                   permissions.GlobalRoles.Contains("LibraryVariableSetEditor");
        }

        public async Task<bool> CanEditLibraryVariableSetsAsync(string userId)
        {
            var permissions = await GetPermissionsAsync(userId);
            if (permissions.IsSystemAdministrator || permissions.IsSystemManager)
                return true;
            // Editing needs the global role; holding the role on a project does not count, because
            // only GlobalRoles is checked.
            return permissions.GlobalRoles.Contains("LibraryVariableSetEditor");
        }

        public async Task<HashSet<int>?> GetAccessibleProjectIdsAsync(string userId)
        {
            var permissions = await GetPermissionsAsync(userId);

            // If user has global ProjectViewer, they can see all projects
            if (permissions.IsSystemAdministrator || permissions.IsSystemManager || permissions.GlobalRoles.Contains("ProjectViewer"))
                return null; // null means all

            // Every project with any role counts, not only ProjectViewer: ProjectDeployer alone on
            // project 7 yields {7}. A user with no project roles gets an empty set, which callers
            // must keep apart from the null that means all projects.
            return permissions.ProjectRoles.Keys.ToHashSet();
        }

        public async Task<HashSet<int>?> GetAccessibleEnvironmentIdsAsync(string userId)
        {
            var permissions = await GetPermissionsAsync(userId);

            // If user has global EnvironmentViewer, they can see all environments
            if (permissions.IsSystemAdministrator || permissions.IsSystemManager || permissions.GlobalRoles.Contains("EnvironmentViewer"))
                return null; // null means all

            // Same rule for environments: any environment-scoped role counts, and an empty set
            // means none.
            return permissions.EnvironmentRoles.Keys.ToHashSet();
        }

        public async Task<bool> IsSystemAdministratorAsync(string userId)
        {
            var permissions = await GetPermissionsAsync(userId);
            return permissions.IsSystemAdministrator;
        }

        public async Task<bool> IsSystemManagerAsync(string userId)
        {
            var permissions = await GetPermissionsAsync(userId);
            return permissions.IsSystemManager;
        }

        public async Task<bool> IsSystemAdministratorOrManagerAsync(string userId)
        {
            var permissions = await GetPermissionsAsync(userId);
            return permissions.IsSystemAdministrator || permissions.IsSystemManager;
        }

        /// <summary>
        /// Invalidates the cache for a user.
        /// </summary>
        public void InvalidateCache(string userId)
        {
            // Removes only this user's entry; the others stay until they expire or
            // InvalidateCacheAll runs.
            _cache.Remove($"{CachePrefix}{userId}");
        }

        /// <summary>
        /// Invalidates all permission caches.
        /// </summary>
        public void InvalidateCacheAll()
        {
            // swapped atomically and not disposed: a concurrent request may still read the old source's token
            Interlocked.Exchange(ref _cacheResetTokenSource, new CancellationTokenSource()).Cancel();
        }

        /// <summary>
        /// Works recursively. If the include map lists one role under another, and that role lists
        /// a third, expanding the first returns all three. Roles missing from the map come back on
        /// their own.
        /// </summary>
        private static HashSet<string> ExpandRoleHierarchy(string role)
        {
            var result = new HashSet<string> { role };

            if (PermissionRole.Includes.TryGetValue(role, out var included))
            {
                foreach (var includedRole in included)
                {
                    result.UnionWith(ExpandRoleHierarchy(includedRole));
                }
            }

            return result;
        }
    }

    /// <summary>
    /// Cached user permissions.
    /// </summary>
    public class UserPermissions
    {
        public string UserId { get; set; } = string.Empty;
        /// <summary>
        /// Set by a SystemAdministrator role in any scope; it makes every Has* check pass.
        /// </summary>
        public bool IsSystemAdministrator { get; set; }
        public bool IsSystemManager { get; set; }
        /// <summary>
        /// Roles from assignments that have neither a project nor an environment ID; each one
        /// applies to every project and environment.
        /// </summary>
        public HashSet<string> GlobalRoles { get; set; } = new();
        /// <summary>
        /// Keyed by project ID; a key exists only when at least one role was assigned for that
        /// project.
        /// </summary>
        public Dictionary<int, HashSet<string>> ProjectRoles { get; set; } = new();
        public Dictionary<int, HashSet<string>> EnvironmentRoles { get; set; } = new();

        /// <summary>
        /// Checks run in order: administrator or manager, then the global role, then the role on
        /// this project. For example, ProjectViewer held only on project 2 gives true for 2 and
        /// false for 5.
        /// </summary>
        public bool HasProjectRole(string role, int projectId)
        {
            // Admins and managers implicitly have all project roles
            if (IsSystemAdministrator || IsSystemManager) return true;
            if (GlobalRoles.Contains(role)) return true;
            return ProjectRoles.TryGetValue(projectId, out var roles) && roles.Contains(role);
        }

        public bool HasEnvironmentRole(string role, int environmentId)
        {
            if (IsSystemAdministrator || IsSystemManager) return true;
            if (GlobalRoles.Contains(role)) return true;
            return EnvironmentRoles.TryGetValue(environmentId, out var roles) && roles.Contains(role);
        }

        /// <summary>
        /// True when the role is held globally or on at least one project, whichever project that
        /// is.
        /// </summary>
        public bool HasAnyProjectRole(string role)
        {
            if (IsSystemAdministrator || IsSystemManager) return true;
            if (GlobalRoles.Contains(role)) return true;
            return ProjectRoles.Values.Any(roles => roles.Contains(role));
        }

        /// <summary>
        /// The environment counterpart of HasAnyProjectRole, with the same order of checks.
        /// </summary>
        public bool HasAnyEnvironmentRole(string role)
        {
            if (IsSystemAdministrator || IsSystemManager) return true;
            if (GlobalRoles.Contains(role)) return true;
            return EnvironmentRoles.Values.Any(roles => roles.Contains(role));
        }
    }
}
