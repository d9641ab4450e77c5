/*
 * Serves the api/Teams endpoints for listing, reading, creating, renaming and deleting teams, and
 * for managing each team's members and role assignments. Every action first resolves the caller's
 * NameIdentifier claim and asks the permission service whether that user is a system administrator
 * or manager, returning 403 otherwise. Reads project straight into DTOs with untracked queries.
 * Writes follow one order: change the EF context, save, invalidate the affected permission cache
 * entries (per user for membership changes, all entries for team deletion and role changes), then
 * record an audit entry.
 */
using System.Security.Claims;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using prireNo.Data.Models;
using prireNo.Models.Teams;
using prireNo.Services.AuditLog;
using prireNo.Services.Authorization;

namespace prireNo.Controllers;

/// <summary>
/// ApiController makes model-binding failures answer 400 before an action runs, and the route
/// resolves to api/Teams.
/// </summary>
[ApiController]
[Route("api/[controller]")]
public class TeamsController : ControllerBase
{
    /// <summary>
    /// Per-request EF context; entities loaded with FindAsync are tracked, so edits to them are
    /// persisted by the next SaveChangesAsync.
    /// </summary>
    private readonly pelvariaContext _context;
    /// <summary>
    /// Used in two roles: answering the manager check, and dropping cached permissions once
    /// membership or role assignments change.
    /// </summary>
    private readonly IPermissionService _permissionService;
    private readonly IAuditLogService _auditLog;

    public TeamsController(pelvariaContext context, IPermissionService permissionService, IAuditLogService auditLog)
    {
        _context = context;
        _permissionService = permissionService;
        _auditLog = auditLog;
    }

    /// <summary>
    /// Yields null when the principal carries no NameIdentifier claim, for example an
    /// unauthenticated request.
    /// </summary>
    private string? GetUserId() => User.FindFirstValue(ClaimTypes.NameIdentifier);

    /// <summary>
    /// Short-circuits on a null user id, so the permission service is only consulted for identified
    /// callers.
    /// </summary>
    private async Task<bool> RequireManagerAccess()
    {
        var userId = GetUserId();
        return userId != null && await _permissionService.IsSystemAdministratorOrManagerAsync(userId);
    }

    [HttpGet]
    [ProducesResponseType(StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status403Forbidden)]
    public async Task<ActionResult<List<TeamDto>>> GetAll()
    {
        if (!await RequireManagerAccess())
            return Forbid();

        // System teams sort first (key 0) and then by name. For example, non-system "Alpha" and
        // system "Zeta" come back as Zeta, Alpha. The member and assignment counts are computed in
        // the query rather than by loading the collections.
        var teams = await _context.Teams
            .AsNoTracking()
            .OrderBy(t => t.IsSystem ? 0 : 1)
            .ThenBy(t => t.Name)
            .Select(t => new TeamDto
            {
                Id = t.Id,
                Name = t.Name,
                Description = t.Description,
                IsSystem = t.IsSystem,
                SystemKey = t.SystemKey,
                MemberCount = t.Members.Count,
                RoleAssignmentCount = t.RoleAssignments.Count
            })
            .ToListAsync();

        return Ok(teams);
    }

    [HttpGet("{id}")]
    [ProducesResponseType(StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status403Forbidden)]
    [ProducesResponseType(StatusCodes.Status404NotFound)]
    public async Task<ActionResult<TeamDetailDto>> Get(int id)
    {
        if (!await RequireManagerAccess())
            return Forbid();

        // One query projects the team together with its members, sorted by username, and its role
        // assignments, sorted by role string. Project and environment names stay null for
        // assignments without that scope.
        var team = await _context.Teams
            .AsNoTracking()
            .Where(t => t.Id == id)
            .Select(t => new TeamDetailDto
            {
                Id = t.Id,
                Name = t.Name,
                Description = t.Description,
                IsSystem = t.IsSystem,
                SystemKey = t.SystemKey,
                MemberCount = t.Members.Count,
                RoleAssignmentCount = t.RoleAssignments.Count,
                Members = t.Members
                    .Select(m => new TeamMemberDto
                    {
                        UserId = m.UserId,
                        Username = m.User.UserName!,
                        DisplayName = m.User.DisplayName,
                        Email = m.User.Email,
                        Added = m.Added
                    })
                    .OrderBy(m => m.Username)
                    .ToList(),
                RoleAssignments = t.RoleAssignments
                    .Select(ra => new TeamRoleAssignmentDto
                    {
                        Id = ra.Id,
                        Role = ra.Role,
                        ProjectId = ra.ProjectId,
                        ProjectName = ra.Project != null ? ra.Project.Name : null,
                        EnvironmentId = ra.EnvironmentId,
                        EnvironmentName = ra.Environment != null ? ra.Environment.Name : null
                    })
                    .OrderBy(ra => ra.Role)
                    .ToList()
            })
            .FirstOrDefaultAsync();

        // The access check runs first, so a non-manager gets 403 even for an id that does not
        // exist.
        if (team == null)
            return NotFound();

        return Ok(team);
    }

    [HttpPost]
    [ProducesResponseType(StatusCodes.Status201Created)]
    [ProducesResponseType(StatusCodes.Status400BadRequest)]
    [ProducesResponseType(StatusCodes.Status403Forbidden)]
    [ProducesResponseType(StatusCodes.Status409Conflict)]
    public async Task<ActionResult<TeamDto>> Create([FromBody] CreateTeamRequest request)
    {
        if (!await RequireManagerAccess())
            return Forbid();

        // Whitespace-only names such as "   " are rejected here, before any trimming.
        if (string.IsNullOrWhiteSpace(request.Name))
            return BadRequest("Team name is required.");

        // Compares against the trimmed name, so " Ops " collides with an existing "Ops".
        var exists = await _context.Teams.AnyAsync(t => t.Name == request.Name.Trim());
        if (exists)
            return Conflict($"A team named '{request.Name}' already exists.");

        // IsSystem is forced to false, so this endpoint cannot create system teams. CreatedBy may
        // be null when the identity has no name.
        var team = new Team
        {
            Name = request.Name.Trim(),
            Description = request.Description?.Trim(),
            IsSystem = false,
            Created = DateTimeOffset.UtcNow,
            CreatedBy = User.Identity?.Name
        };

        _context.Teams.Add(team);
        // The save has to come first, because the database-generated Id is only available after it
        // for the audit entry and the Location header.
        await _context.SaveChangesAsync();

        await _auditLog.LogAsync("Create", "Team", team.Id.ToString(), team.Name, null);

        // Answers 201 with a Location header pointing at Get for the new id. The counts are zero
        // because a fresh team has no members or roles.
        return CreatedAtAction(nameof(Get), new { id = team.Id }, new TeamDto
        {
            Id = team.Id,
            Name = team.Name,
            Description = team.Description,
            IsSystem = team.IsSystem,
            MemberCount = 0,
            RoleAssignmentCount = 0
        });
    }

    [HttpPut("{id}")]
    [ProducesResponseType(StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status400BadRequest)]
    [ProducesResponseType(StatusCodes.Status403Forbidden)]
    [ProducesResponseType(StatusCodes.Status404NotFound)]
    [ProducesResponseType(StatusCodes.Status409Conflict)]
    public async Task<ActionResult> Update(int id, [FromBody] UpdateTeamRequest request)
    {
        if (!await RequireManagerAccess())
            return Forbid();

        var team = await _context.Teams.FindAsync(id);
        if (team == null)
            return NotFound();

        // A system team rejects the whole update, description included. This check runs before the
        // body is validated.
        if (team.IsSystem)
            return BadRequest("Cannot rename system teams.");

        if (string.IsNullOrWhiteSpace(request.Name))
            return BadRequest("Team name is required.");

        // Excluding the team's own id lets a request that keeps the same name and changes only the
        // description succeed.
        var nameConflict = await _context.Teams.AnyAsync(t => t.Name == request.Name.Trim() && t.Id != id);
        if (nameConflict)
            return Conflict($"A team named '{request.Name}' already exists.");

        team.Name = request.Name.Trim();
        // A null Description clears the stored description instead of leaving it unchanged.
        team.Description = request.Description?.Trim();
        await _context.SaveChangesAsync();

        await _auditLog.LogAsync("Update", "Team", team.Id.ToString(), team.Name, null);
        return Ok();
    }

    [HttpDelete("{id}")]
    [ProducesResponseType(StatusCodes.Status204NoContent)]
    [ProducesResponseType(StatusCodes.Status400BadRequest)]
    [ProducesResponseType(StatusCodes.Status403Forbidden)]
    [ProducesResponseType(StatusCodes.Status404NotFound)]
    public async Task<ActionResult> Delete(int id)
    {
        if (!await RequireManagerAccess())
            return Forbid();

        var team = await _context.Teams.FindAsync(id);
        if (team == null)
            return NotFound();

        if (team.IsSystem)
            return BadRequest("Cannot delete system teams.");

        _context.Teams.Remove(team);
        await _context.SaveChangesAsync();
        // A deleted team takes its role grants away from every member, and the member ids are not
        // collected here, so every cached entry is dropped.
        _permissionService.InvalidateCacheAll();

        // The removed entity is still in memory, so its Id and Name remain readable for the audit
        // entry.
        await _auditLog.LogAsync("Delete", "Team", team.Id.ToString(), team.Name, null);
        return NoContent();
    }

    [HttpPost("{id}/members")]
    [ProducesResponseType(StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status400BadRequest)]
    [ProducesResponseType(StatusCodes.Status403Forbidden)]
    [ProducesResponseType(StatusCodes.Status404NotFound)]
    public async Task<ActionResult> AddMembers(int id, [FromBody] AddTeamMembersRequest request)
    {
        if (!await RequireManagerAccess())
            return Forbid();

        var team = await _context.Teams.FindAsync(id);
        if (team == null)
            return NotFound();

        // The team whose SystemKey is "everyone" has implicit membership, so explicit rows are
        // refused for it.
        if (team.SystemKey == "everyone")
            return BadRequest("Cannot manually add members to the Everyone team. All users are implicit members.");

        if (request.UserIds.Count == 0)
            return BadRequest("At least one user ID is required.");

        // Fetches only the requested ids that already belong to the team, as a set for quick
        // lookups.
        var existingMemberUserIds = await _context.TeamMembers
            .Where(tm => tm.TeamId == id && request.UserIds.Contains(tm.UserId))
            .Select(tm => tm.UserId)
            .ToHashSetAsync();

        // Distinct drops repeated ids, and existing members are skipped. For example, a request of
        // [a, b, b, c] where a is already a member adds b and c, so the count is 2.
        var newMembers = request.UserIds
            .Distinct()
            .Where(uid => !existingMemberUserIds.Contains(uid))
            .Select(uid => new TeamMember
            {
                TeamId = id,
                UserId = uid,
                Added = DateTimeOffset.UtcNow
            })
            .ToList();

        // When nothing is new, there is no save, no cache change and no audit entry, and the call
        // still returns 200, so repeating a request is harmless.
        if (newMembers.Count > 0)
        {
            _context.TeamMembers.AddRange(newMembers);
            await _context.SaveChangesAsync();

            // Only the users actually added have their cached permissions dropped.
            foreach (var member in newMembers)
                _permissionService.InvalidateCache(member.UserId);

            await _auditLog.LogAsync("AddMembers", "Team", team.Id.ToString(), $"Added {newMembers.Count} member(s) to {team.Name}", null);
        }
        return Ok();
    }

    [HttpDelete("{id}/members/{userId}")]
    [ProducesResponseType(StatusCodes.Status204NoContent)]
    [ProducesResponseType(StatusCodes.Status400BadRequest)]
    [ProducesResponseType(StatusCodes.Status403Forbidden)]
    [ProducesResponseType(StatusCodes.Status404NotFound)]
    public async Task<ActionResult> RemoveMember(int id, string userId)
    {
        if (!await RequireManagerAccess())
            return Forbid();

        var team = await _context.Teams.FindAsync(id);
        if (team == null)
            return NotFound();

        if (team.SystemKey == "everyone")
            return BadRequest("Cannot remove members from the Everyone team. All users are implicit members.");

        // A missing team and a user who is not a member both produce 404.
        var member = await _context.TeamMembers
            .FirstOrDefaultAsync(tm => tm.TeamId == id && tm.UserId == userId);

        if (member == null)
            return NotFound();

        _context.TeamMembers.Remove(member);
        await _context.SaveChangesAsync();
        // Invalidated after the save, so the next permission lookup for this user reads the
        // reduced membership.
        _permissionService.InvalidateCache(userId);

        await _auditLog.LogAsync("RemoveMember", "Team", team.Id.ToString(), $"Removed member from {team.Name}", null);
        return NoContent();
    }

    [HttpPost("{id}/roles")]
    [ProducesResponseType(StatusCodes.Status201Created)]
    [ProducesResponseType(StatusCodes.Status400BadRequest)]
    [ProducesResponseType(StatusCodes.Status403Forbidden)]
    [ProducesResponseType(StatusCodes.Status404NotFound)]
    public async Task<ActionResult<TeamRoleAssignmentDto>> AddRoleAssignment(int id, [FromBody] AddTeamRoleRequest request)
    {
        if (!await RequireManagerAccess())
            return Forbid();

        var team = await _context.Teams.FindAsync(id);
        if (team == null)
            return NotFound();

        // The role must be one of PermissionRole.All, and the error text lists the accepted
        // values.
        if (!PermissionRole.All.Contains(request.Role))
            return BadRequest($"Invalid role '{request.Role}'. Valid roles: {string.Join(", ", PermissionRole.All)}");

        // Scope rules: project roles may not carry an environment, environment roles may not carry
        // a project, and system and library roles carry neither. Scope ids are optional, so an
        // unscoped project role passes. A role found in several sets must satisfy each matching
        // rule.
        if (PermissionRole.AllProject.Contains(request.Role))
        {
            if (request.EnvironmentId.HasValue)
                return BadRequest("Project roles cannot be scoped to an environment.");
        }

        if (PermissionRole.AllEnvironment.Contains(request.Role))
        {
            if (request.ProjectId.HasValue)
                return BadRequest("Environment roles cannot be scoped to a project.");
        }

        if (PermissionRole.AllSystem.Contains(request.Role))
        {
            if (request.ProjectId.HasValue || request.EnvironmentId.HasValue)
                return BadRequest("System roles cannot be scoped to a project or environment.");
        }

        if (PermissionRole.AllLibrary.Contains(request.Role))
        {
            if (request.ProjectId.HasValue || request.EnvironmentId.HasValue)
                return BadRequest("Library roles cannot be scoped to a project or environment.");
        }

        // The nullable scope ids are compared with C# null semantics, so two unscoped assignments
        // of the same role count as duplicates.
        var exists = await _context.TeamRoleAssignments.AnyAsync(tra =>
            tra.TeamId == id &&
            tra.Role == request.Role &&
            tra.ProjectId == request.ProjectId &&
            tra.EnvironmentId == request.EnvironmentId);

        // A duplicate assignment answers 400 here, whereas a duplicate team name answers 409.
        if (exists)
            return BadRequest("This role assignment already exists on this team.");

        var assignment = new TeamRoleAssignment
        {
            TeamId = id,
            Role = request.Role,
            ProjectId = request.ProjectId,
            EnvironmentId = request.EnvironmentId
        };

        _context.TeamRoleAssignments.Add(assignment);
        await _context.SaveChangesAsync();
        // Role changes affect every member of the team, so the whole cache is cleared instead of
        // selected users.
        _permissionService.InvalidateCacheAll();

        // The detail text reads, for example, "Added role R to Ops (project: 5)", with the
        // environment suffix added only when an environment id was given.
        await _auditLog.LogAsync(
            "AddRoleAssignment",
            "Team",
            team.Id.ToString(),
            $"Added role {request.Role} to {team.Name}" +
                (request.ProjectId.HasValue ? $" (project: {request.ProjectId})" : "") +
                (request.EnvironmentId.HasValue ? $" (environment: {request.EnvironmentId})" : ""),
            null);

        string? projectName = null;
        string? environmentName = null;

        // The scope ids were never checked against existing rows. FindAsync returns null for an id
        // with no row, which leaves the corresponding name null in the response.
        if (assignment.ProjectId.HasValue)
        {
            var project = await _context.Projects.FindAsync(assignment.ProjectId.Value);
            projectName = project?.Name;
        }
        if (assignment.EnvironmentId.HasValue)
        {
            var env = await _context.Environments.FindAsync(assignment.EnvironmentId.Value);
            environmentName = env?.Name;
        }

        // Location points at the owning team's Get, because no endpoint returns a single
        // assignment. The body carries the new assignment's Id.
        return CreatedAtAction(nameof(Get), new { id }, new TeamRoleAssignmentDto
        {
            Id = assignment.Id,
            Role = assignment.Role,
            ProjectId = assignment.ProjectId,
            ProjectName = projectName,
            EnvironmentId = assignment.EnvironmentId,
            EnvironmentName = environmentName
        });
    }

    [HttpDelete("{id}/roles/{assignmentId}")]
    [ProducesResponseType(StatusCodes.Status204NoContent)]
    [ProducesResponseType(StatusCodes.Status403Forbidden)]
    [ProducesResponseType(StatusCodes.Status404NotFound)]
    public async Task<ActionResult> RemoveRoleAssignment(int id, int assignmentId)
    {
        if (!await RequireManagerAccess())
            return Forbid();

        // Matching on both ids means an assignment that belongs to a different team yields 404.
        var assignment = await _context.TeamRoleAssignments
            .FirstOrDefaultAsync(tra => tra.Id == assignmentId && tra.TeamId == id);

        if (assignment == null)
            return NotFound();

        _context.TeamRoleAssignments.Remove(assignment);
        await _context.SaveChangesAsync();
        _permissionService.InvalidateCacheAll();

        // The team itself is not loaded here, so the audit text names the team by id.
        await _auditLog.LogAsync("RemoveRoleAssignment", "Team", id.ToString(), $"Removed role {assignment.Role} from team {id}", null);
        return NoContent();
    }
}
