/*
 * Team management contracts: team summaries with member and role counts, and role assignments
 * optionally scoped to a project or environment. They also cover create, update and add-role
 * requests and a user's resolved permissions.
 */
namespace prireNo.Models.Teams;

public class TeamDto
{
    public int Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public string? Description { get; set; }
    public bool IsSystem { get; set; }
    public string? SystemKey { get; set; }
    public int MemberCount { get; set; }
    public int RoleAssignmentCount { get; set; }
}

public class TeamRoleAssignmentDto
{
    public int Id { get; set; }
    public string Role { get; set; } = string.Empty;
    /// <summary>
    /// ProjectId and EnvironmentId are both nullable, so an assignment may carry either scope, both
    /// or neither.
    /// </summary>
    public int? ProjectId { get; set; }
    public string? ProjectName { get; set; }
    public int? EnvironmentId { get; set; }
    public string? EnvironmentName { get; set; }
}

public class CreateTeamRequest
{
    public string Name { get; set; } = string.Empty;
    public string? Description { get; set; }
}

public class UpdateTeamRequest
{
    public string Name { get; set; } = string.Empty;
    public string? Description { get; set; }
}

public class AddTeamRoleRequest
{
    public string Role { get; set; } = string.Empty;
    public int? ProjectId { get; set; }
    public int? EnvironmentId { get; set; }
}

public class UserPermissionsDto
{
    public bool IsSystemAdministrator { get; set; }
    public bool IsSystemManager { get; set; }
    public List<string> GlobalRoles { get; set; } = new();
    /// <summary>
    /// Roles are keyed by project id and by environment id, and each dictionary and the global list
    /// start empty, not null.
    /// </summary>
    public Dictionary<int, List<string>> ProjectRoles { get; set; } = new();
    public Dictionary<int, List<string>> EnvironmentRoles { get; set; } = new();
}
