using prireNo.Data.Models;
using Microsoft.EntityFrameworkCore;

namespace prireNo.Services.Authorization;

public class PermissionService : IPermissionService
{
	private readonly pelvariaContext _context;

	private readonly ILogger<PermissionService> _logger;

	private const string ADMIN_PERMISSION = "0003";

	public PermissionService(
		pelvariaContext context,
		ILogger<PermissionService> logger)
	{
		_context = context;
		_logger = logger;
	}

	/// <summary>
	/// Gets all effective permission keys for a user across all their roles.
	/// </summary>
	public async Task<HashSet<string>> GetUserPermissionsAsync(
		string userId)
	{
		User? user = await _context.Users
			.AsNoTracking()
			.Include(u => u.UserRoles)
				.ThenInclude(ur => ur.Role)
					.ThenInclude(r => r.RolePermissions)
							.ThenInclude(rp => rp.Permission)
			.FirstOrDefaultAsync(u =>
				u.Id == userId &&
				u.IsActive);

		if (user == null)
			return new HashSet<string>();

		HashSet<string> permissions = new HashSet<string>();

		foreach (UserRole? userRole in user.UserRoles)
		{
			if (!userRole.Role.IsActive)
				continue;

			foreach (RolePermission? rolePermission in
				userRole.Role.RolePermissions)
			{
				permissions.Add(rolePermission.Permission.PermissionKey);
			}
		}

		_logger.LogDebug(
			"User {UserId} has {Count} effective permissions",
			userId,
			permissions.Count);

		return permissions;
	}

	/// <summary>
	/// Checks if user has a specific permission.
	/// Administrators automatically have all permissions.
	/// </summary>
	public async Task<bool> HasPermissionAsync(
		string userId,
		string permissionKey)
	{
		HashSet<string> userPermissions = await GetUserPermissionsAsync(userId);

		// Check for actual permission OR administrator override (0003)
		bool hasPermission = userPermissions.Contains(permissionKey) ||
							userPermissions.Contains(ADMIN_PERMISSION);

		if (hasPermission)
		{
			_logger.LogDebug(
				"User {UserId} has permission: {PermissionKey}{AdminOverride}",
				userId,
				permissionKey,
				userPermissions.Contains(ADMIN_PERMISSION) && !userPermissions.Contains(permissionKey)
					? " (via Administrator override)"
					: "");
		}
		else
		{
			_logger.LogDebug(
				"User {UserId} does NOT have permission: {PermissionKey}",
				userId,
				permissionKey);
		}

		return hasPermission;
	}

	/// <summary>
	/// Checks if user has access to per-section Library Variable Sets permission.
	/// </summary>
	public async Task<bool> HasVariableSetAccessAsync(
		string  userId,
		int     variableSetSectionId,
		bool    canEdit)
	{
		LibraryVariableSetSection? section = await _context.LibraryVariableSetSections.
			AsNoTracking().
				SingleOrDefaultAsync(s => s.Id == variableSetSectionId);
				if (section == null) return false;
				
		string requiredPermission = canEdit
			? section.EditPermissionKey
			: section.ViewPermissionKey;

		bool hasPermission = await HasPermissionAsync(
			userId,
			requiredPermission);

		_logger.LogDebug(
			"User {UserId} variable set access: {Result}",
			userId,
			hasPermission);

		return hasPermission;
	}

	/// <summary>
	/// Gets all project IDs the user has access to
	/// based on their PROJECT permissions.
	/// Returns null if user has ADMIN override (access to all projects).
	/// </summary>
	public async Task<HashSet<int>?> GetAccessibleProjectIdsAsync(
		string userId)
	{
		HashSet<string> userPermissions = await GetUserPermissionsAsync(userId);

		// Administrator has access to all projects
		if (userPermissions.Contains(ADMIN_PERMISSION))
		{
			_logger.LogDebug(
				"User {UserId} has Administrator override - access to all projects",
				userId);
			return null; // null means "all projects"
		}

		HashSet<int> projectIds = new HashSet<int>();

		foreach (string permission in userPermissions)
		{
			if (permission.StartsWith(Permissions.PREFIX_VIEW) ||
				permission.StartsWith(Permissions.PREFIX_EDIT))
			{
				int? projectId = ExtractProjectId(permission);

				if (projectId.HasValue)
					projectIds.Add(projectId.Value);
			}
		}

		_logger.LogDebug(
			"User {UserId} has access to {Count} projects",
			userId,
			projectIds.Count);

		return projectIds;
	}

	/// <summary>
	/// Extracts project ID from permission key.
	/// Example: "3-3-42" returns 42
	/// </summary>
	private int? ExtractProjectId(string permissionKey)
	{
		string[] parts = permissionKey.Split(Permissions.SEPARATOR);

		if (parts.Length == 3 &&
			int.TryParse(parts[2], out int projectId))
		{
			return projectId;
		}

		return null;
	}

	/// <summary>
	/// Checks if user has Variable Sets permission for a specific section.
	/// Throws UnauthorizedAccessException if permission denied.
	/// </summary>
	public async Task<bool> CanViewVariableSetSectionsAsync(
		string userId,
		int sectionId)
	{
	    LibraryVariableSetSection? section = await _context.LibraryVariableSetSections.
			AsNoTracking().
				SingleOrDefaultAsync(s => s.Id == sectionId);
				if (section == null) return false;
		string requiredPermission = section.ViewPermissionKey;

		bool hasPermission = await HasPermissionAsync(
			userId,
			requiredPermission);

		if (!hasPermission)
		{
			throw new UnauthorizedAccessException(
				$"You do not have permission to view Library Variable Sets {section}");
		}

		return true;
	}

	/// <summary>
	/// Checks if user has Variable Sets edit permission for a specific section.
	/// Throws UnauthorizedAccessException if permission denied.
	/// </summary>
	public async Task<bool> CanEditVariableSetSectionsAsync(
		string userId,
		int sectionId)
	{
	    LibraryVariableSetSection? section = await _context.LibraryVariableSetSections.
			AsNoTracking().
				SingleOrDefaultAsync(s => s.Id == sectionId);
				if (section == null) return false;
		string requiredPermission = section.EditPermissionKey;
		bool hasPermission = await HasPermissionAsync(
			userId,
			requiredPermission);

		if (!hasPermission)
		{
			throw new UnauthorizedAccessException(
				$"You do not have permission to edit Library Variable Sets {section}");
		}

		return true;
	}

	/// <summary>
	/// Checks if user has access to a project's channel.
	/// Throws UnauthorizedAccessException if permission denied.
	/// </summary>
	public async Task<bool> HasChannelAccessAsync(
		string userId,
		int projectId)
	{
		string requiredPermission =
			$"{Permissions.ChannelView}{Permissions.PREFIX_VIEW}{projectId}";

		bool hasPermission = await HasPermissionAsync(
			userId,
			requiredPermission);

		if (!hasPermission)
		{
			throw new UnauthorizedAccessException(
				"You do not have permission to view Channel");
		}

		_logger.LogDebug(
			"User {UserId} has channel access for project {ProjectId}",
			userId,
			projectId);

		return true;
	}

	/// <summary>
	/// Checks if user has single-variable edit permission for a specific section.
	/// Throws UnauthorizedAccessException if permission denied.
	/// </summary>
	public async Task<bool> CanEditSingleVariableSectionsAsync(
		string userId,
		int sectionId)
	{
	    LibraryVariableSetSection? section = await _context.LibraryVariableSetSections.
			AsNoTracking().
				SingleOrDefaultAsync(s => s.Id == sectionId);
				if (section == null) return false;
		string requiredPermission = section.EditSinglePermissionKey;

		bool hasPermission = await HasPermissionAsync(
			userId,
			requiredPermission);

		if (!hasPermission)
		{
			throw new UnauthorizedAccessException(
				$"You do not have permission to edit Variables in Section: {section.Id}");
		}

		return true;
	}

	/// <summary>
	/// Checks if user has edit permission for Variables in a
	/// specific section.
	/// Throws UnauthorizedAccessException if permission denied.
	/// </summary>
	public async Task<bool> CanEditVariableSectionsAsync(
		string userId,
		int sectionId)
	{
		LibraryVariableSetSection? section = await _context.LibraryVariableSetSections.
			AsNoTracking().
				SingleOrDefaultAsync(s => s.Id == sectionId);
				if (section == null) return false;
		string requiredPermission = section.EditPermissionKey;

		bool hasPermission = await HasPermissionAsync(
			userId,
			requiredPermission);

		if (!hasPermission)
		{
			throw new UnauthorizedAccessException(
				$"You do not have permission to edit Variables in Section: {sectionId}");
		}

		return true;
	}

	/// <summary>
	/// Checks if user has access to library variable sets.
	/// </summary>
	public async Task<bool> CanViewLibraryVariableSetsAsync(string userId)
	{
		bool hasPermission = await HasPermissionAsync(userId, $"{Permissions.LibraryVariableSetSection}");

		if (!hasPermission)
		{
			throw new UnauthorizedAccessException($"User {userId} does not have permission to view Library Variable Sets");
		}

		return true;
	}

	/// <summary>
	/// Checks if user can edit library variable sets.
	/// </summary>
	public async Task<bool> CanEditLibraryVariableSetsAsync(string userId)
	{
		bool hasPermission = await HasPermissionAsync(userId, $"{Permissions.LibraryVariableSetSection}{Permissions.PREFIX_EDIT}");

		if (!hasPermission)
		{
			throw new UnauthorizedAccessException($"User {userId} does not have permission to edit Library Variable Sets");
		}

		return true;
	}
}
