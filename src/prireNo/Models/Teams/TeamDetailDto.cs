namespace prireNo.Models.Teams;

public class TeamDetailDto : TeamDto
{
    public List<TeamMemberDto> Members { get; set; } = new();
    public List<TeamRoleAssignmentDto> RoleAssignments { get; set; } = new();
}

public class TeamMemberDto
{
    public string UserId { get; set; } = string.Empty;
    public string Username { get; set; } = string.Empty;
    public string? DisplayName { get; set; }
    public string? Email { get; set; }
    public DateTimeOffset Added { get; set; }
}

public class AddTeamMembersRequest
{
    public List<string> UserIds { get; set; } = new();
}
