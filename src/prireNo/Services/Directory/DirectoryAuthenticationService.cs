/*
 * Checks a username and password against Active Directory or the local machine account store, then
 * reads the account name, display name, email and authorization groups. Separately, it reconciles
 * a user's team memberships with the configured group-to-team mappings. The GroupNames it returns
 * are the shape SyncTeamsAsync takes. SyncTeamsAsync only adds or removes memberships in teams
 * named by the mappings and leaves every other membership alone. Both methods read the same
 * DirectorySettings, and only SyncTeamsAsync uses the database context.
 */
using prireNo.Data.Models;
using prireNo.Models.Directory;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Options;
using System.DirectoryServices.AccountManagement;
using Task = System.Threading.Tasks.Task;

namespace prireNo.Services.Directory;

public class DirectoryAuthenticationService : IDirectoryAuthenticationService
{
    private readonly pelvariaContext _db;
    private readonly ILogger<DirectoryAuthenticationService> _logger;
    private readonly DirectorySettings _settings;

    public DirectoryAuthenticationService(
        IOptions<DirectorySettings> settings,
        pelvariaContext dbContext,
        ILogger<DirectoryAuthenticationService> logger)
    {
        _db = dbContext;
        _logger = logger;
        _settings = settings.Value;
    }

    public DirectoryAuthResult ValidateCredentials(string username, string password)
    {
        try
        {
            var domain = _settings.AuthDomain;
            var container = _settings.AuthContainer;
            // This is true only when AuthDomain is set to something other than "Machine", compared
            // case-insensitively; an empty AuthDomain uses the current domain without explicit
            // credentials.
            var isDomainAuth = !string.IsNullOrEmpty(domain) && !string.Equals(domain, "Machine", StringComparison.OrdinalIgnoreCase);

            PrincipalContext principalContext;

            if (string.IsNullOrEmpty(domain))
            {
                principalContext = new PrincipalContext(ContextType.Domain);
            }
            else if (string.Equals(domain, "Machine", StringComparison.OrdinalIgnoreCase))
            {
                principalContext = new PrincipalContext(ContextType.Machine);
            }
            else
            {
                // A named domain is bound with the user's own credentials over simple bind, and
                // the container narrows the directory location searched.
                principalContext = new PrincipalContext(ContextType.Domain, domain, container, ContextOptions.SimpleBind, username, password);
            }

            using (principalContext)
            {
                // Domain auth repeats SimpleBind for validation; the default-domain and machine
                // contexts use the default validation options.
                var valid = isDomainAuth
                    ? principalContext.ValidateCredentials(username, password, ContextOptions.SimpleBind)
                    : principalContext.ValidateCredentials(username, password);

                if (!valid)
                {
                    // A rejected login leaves ServerDown false, which tells it apart from the
                    // unreachable-server result below.
                    return new DirectoryAuthResult { Succeeded = false };
                }

                using var user = UserPrincipal.FindByIdentity(principalContext, username);
                // If the user can't be found after validating, the typed username stands in for
                // the account name, and the display name, email and groups stay empty.
                var samAccountName = user?.SamAccountName ?? username;

                var groupNames = new List<string>();
                if (user is not null)
                {
                    // Group lookup failures are logged and swallowed, so the login still succeeds
                    // with whatever groups were collected before the failure, possibly none.
                    try
                    {
                        using var groups = user.GetAuthorizationGroups();
                        foreach (var group in groups)
                        {
                            if (!string.IsNullOrEmpty(group.Name))
                            {
                                groupNames.Add(group.Name);
                            }
                            // Each group principal is disposed as soon as its name has been read.
                            group.Dispose();
                        }
                    }
                    catch (Exception groupEx)
                    {
                        _logger.LogWarning(groupEx, "Unable to retrieve AD groups for user {Username}", samAccountName);
                    }
                }

                return new DirectoryAuthResult
                {
                    Succeeded = true,
                    SamAccountName = samAccountName,
                    DisplayName = user?.DisplayName,
                    Email = user?.EmailAddress,
                    GroupNames = groupNames,
                };
            }
        }
        catch (PrincipalServerDownException)
        {
            // Only an unreachable server is turned into a result; any other exception propagates
            // to the caller.
            return new DirectoryAuthResult { Succeeded = false, ServerDown = true };
        }
    }

    public async Task SyncTeamsAsync(ApplicationUser appUser, IEnumerable<string> adGroupNames)
    {
        // With no mappings configured, nothing is reconciled, so existing memberships are kept as
        // they are.
        if (_settings.GroupTeamMappings.Count == 0)
            return;

        // The copy uses a case-insensitive comparer, so a directory group name matches its mapping
        // key regardless of case.
        var mappings = new Dictionary<string, string>(_settings.GroupTeamMappings, StringComparer.OrdinalIgnoreCase);

        var targetTeamNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        foreach (var adGroup in adGroupNames)
        {
            if (mappings.TryGetValue(adGroup, out var teamName)
                && !string.IsNullOrWhiteSpace(teamName))
            {
                targetTeamNames.Add(teamName);
            }
        }

        // Every non-blank mapped team counts as managed; memberships in teams outside this set are
        // never loaded or removed.
        var managedTeamNames = mappings.Values
            .Where(v => !string.IsNullOrWhiteSpace(v))
            .ToHashSet(StringComparer.OrdinalIgnoreCase);

        var managedTeams = await _db.Teams
            .Where(t => managedTeamNames.Contains(t.Name))
            .ToListAsync();

        var foundTeamNames = managedTeams
            .Select(t => t.Name)
            .ToList();

        // Mapped team names with no matching team row are logged on each call and otherwise
        // ignored.
        var missingTeams = managedTeamNames
            .Except(foundTeamNames, StringComparer.OrdinalIgnoreCase)
            .ToList();

        foreach (var missing in missingTeams)
        {
            _logger.LogWarning(
                "Directory GroupTeamMappings references team '{Team}' which does not exist; skipping.",
                missing);
        }

        // Example: with mappings "Dev Group" to "Developers" and "Ops Group" to "Operations", a
        // user only in "dev group" targets Developers. A membership in Operations is removed, and
        // one in Developers is added if absent.
        var targetTeamIds = managedTeams
            .Where(t => targetTeamNames.Contains(t.Name))
            .Select(t => t.Id)
            .ToHashSet();

        var managedTeamIds = managedTeams.Select(t => t.Id).ToHashSet();

        // This is restricted to managed teams, so the removal step below can only drop memberships
        // the mappings control.
        var currentMemberships = await _db.TeamMembers
            .Where(tm => tm.UserId == appUser.Id && managedTeamIds.Contains(tm.TeamId))
            .ToListAsync();

        var currentTeamIds = currentMemberships.Select(m => m.TeamId).ToHashSet();

        var teamIdsToAdd = targetTeamIds.Except(currentTeamIds).ToList();
        foreach (var teamId in teamIdsToAdd)
        {
            _db.TeamMembers.Add(new TeamMember
            {
                TeamId = teamId,
                UserId = appUser.Id,
                Added = DateTimeOffset.UtcNow
            });
        }

        var membershipsToRemove = currentMemberships
            .Where(m => !targetTeamIds.Contains(m.TeamId))
            .ToList();

        if (membershipsToRemove.Count > 0)
            _db.TeamMembers.RemoveRange(membershipsToRemove);

        // Changes are saved once, and only when something was added or removed; the log entries
        // are written after the save.
        if (teamIdsToAdd.Count > 0 || membershipsToRemove.Count > 0)
        {
            await _db.SaveChangesAsync();

            if (teamIdsToAdd.Count > 0)
            {
                var addedNames = managedTeams
                    .Where(t => teamIdsToAdd.Contains(t.Id))
                    .Select(t => t.Name);
                _logger.LogInformation(
                    "Added user {Username} to teams [{Teams}] from directory group sync",
                    appUser.UserName,
                    string.Join(", ", addedNames));
            }

            if (membershipsToRemove.Count > 0)
            {
                // Names come from the loaded managed teams, so the list matches the memberships
                // just removed.
                var removedNames = managedTeams
                    .Where(t => membershipsToRemove.Any(m => m.TeamId == t.Id))
                    .Select(t => t.Name);
                _logger.LogInformation(
                    "Removed user {Username} from teams [{Teams}] from directory group sync",
                    appUser.UserName,
                    string.Join(", ", removedNames));
            }
        }
    }
}
