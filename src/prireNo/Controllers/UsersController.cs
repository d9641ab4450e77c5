/*
 * Exposes an HTTP API for managing user accounts held in ASP.NET Core Identity: listing, paging,
 * reading, creating, updating, deleting, resetting passwords and unlocking. Apart from whoami,
 * every action first calls RequireManagerAccess and returns 403 when the caller is neither a
 * system administrator nor a manager. Account data is read and written through UserManager, and
 * each successful change is recorded through the audit log service. Users are returned to the
 * client as UserDto objects built in one of two places, which must be kept in step: MapToDtoAsync
 * and the inline projections in the list endpoints.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using System.Security.Claims;
using prireNo.Data.Models;
using prireNo.Models;
using prireNo.Models.Users;
using prireNo.Services.AuditLog;
using prireNo.Services.Authorization;
using Task = System.Threading.Tasks.Task;

namespace prireNo.Controllers;

[ApiController]
[Route("api/[controller]")]
public class UsersController : ControllerBase
{
    /// <summary>
    /// Identity user store wrapper used for every lookup, write, password and lockout operation in
    /// this controller.
    /// </summary>
    private UserManager<ApplicationUser> _userManager;
    /// <summary>
    /// Answers whether a user id belongs to a system administrator or manager; consulted only
    /// through RequireManagerAccess.
    /// </summary>
    private IPermissionService _permissionService;
    private readonly ILogger<UsersController> _logger;
    /// <summary>
    /// Records successful Created, Updated, Deleted, PasswordReset and Unlocked actions as an
    /// action name, the entity kind "User", the user id and the username.
    /// </summary>
    private readonly IAuditLogService _auditLog;

    public UsersController(
        ILogger<UsersController> logger,
        UserManager<ApplicationUser> userManager,
        IAuditLogService auditLog,
        IPermissionService permissionService)
    {
        _userManager = userManager;
        _permissionService = permissionService;
        _logger = logger;
        _auditLog = auditLog;
    }

    /// <summary>
    /// Reads the caller's id from the NameIdentifier claim. When the claim is missing it returns
    /// false without calling the permission service, so a caller without an id is always refused.
    /// </summary>
    private async Task<bool> RequireManagerAccess()
    {
        var userId = User.FindFirstValue(ClaimTypes.NameIdentifier);
        return userId is not null && await _permissionService.IsSystemAdministratorOrManagerAsync(userId);
    }

    /// <summary>
    /// Returns the authenticated user's profile.
    /// Available to any authenticated user so the client can display access info.
    /// </summary>
    [HttpGet("whoami")]
    [ProducesResponseType(200)]
    [ProducesResponseType(401)]
    public async Task<ActionResult<UserDto>> WhoAmI()
    {
        // GetUserAsync resolves the account from the caller's claims; a token whose user no longer
        // exists yields null and therefore 401.
        var user = await _userManager.GetUserAsync(User);
        if (user is null) return Unauthorized();
        return Ok(await MapToDtoAsync(user, await _userManager.IsLockedOutAsync(user)));
    }

    [HttpGet]
    [ProducesResponseType(200)]
    public async Task<ActionResult<IEnumerable<UserDto>>> GetAll()
    {
        if (!await RequireManagerAccess()) return Forbid();

        // Loads every user sorted by username into memory, with no paging; the paginated endpoint
        // is the bounded alternative.
        var users = await _userManager.Users.OrderBy(u => u.UserName).ToListAsync();
        // One timestamp is taken before mapping, so every row's lockout state is judged against
        // the same instant. It is derived from LockoutEnd alone, with no per-user store call as in
        // MapToDtoAsync.
        var now = DateTimeOffset.UtcNow;
        var dtos = users.Select(user => new UserDto
        {
            Id = user.Id,
            Username = user.UserName ?? string.Empty,
            DisplayName = user.DisplayName,
            Email = user.Email,
            AuthenticationSource = user.AuthenticationSource,
            Created = user.Created,
            LastLogin = user.LastLogin,
            IsLockedOut = user.LockoutEnd.HasValue && user.LockoutEnd.Value > now
        }).ToList();

        return Ok(dtos);
    }

    [HttpGet("paginated")]
    [ProducesResponseType(200)]
    [ProducesResponseType(400)]
    public async Task<ActionResult<PagedResponseOffset<UserDto>>> GetAllPaginated(int pageNumber, string containsUsername = "")
    {
        if (!await RequireManagerAccess()) return Forbid();
        // Pages are numbered from 1. Zero or a negative value is rejected before any query runs,
        // so Skip never gets a negative offset.
        if (pageNumber <= 0)
        {
            return BadRequest(new ProblemDetails
            {
                Status = StatusCodes.Status400BadRequest,
                Title = "Unable to process user fetching request.",
                Detail = "Page number must be greater than 0.",
            });
        }

        var query = _userManager.Users.AsQueryable();

        // A blank or whitespace-only filter is ignored and every user is paged. The filter matches
        // usernames containing the text anywhere, not only at the start.
        if (!String.IsNullOrWhiteSpace(containsUsername))
        {
            query = query.Where(u => u.UserName!.Contains(containsUsername));
        }

        // The total is counted on the filtered query before Skip and Take, so it reports all
        // matches rather than the size of this page.
        var totalRecords = await query.CountAsync();

        // The page size is fixed at 30. For example, pageNumber 3 skips (3 - 1) * 30 = 60 rows and
        // takes rows 61 to 90. The ordering by username keeps pages stable between requests.
        var users = await query
            .OrderBy(u => u.UserName)
            .Skip((pageNumber - 1) * 30)
            .Take(30)
            .ToListAsync();

        var now = DateTimeOffset.UtcNow;
        var dtos = users.Select(user => new UserDto
        {
            Id = user.Id,
            Username = user.UserName ?? string.Empty,
            DisplayName = user.DisplayName,
            Email = user.Email,
            AuthenticationSource = user.AuthenticationSource,
            Created = user.Created,
            LastLogin = user.LastLogin,
            IsLockedOut = user.LockoutEnd.HasValue && user.LockoutEnd.Value > now
        }).ToList();

        // The same page size of 30 is passed to the response so the client can work out the page
        // count from totalRecords.
        return new PagedResponseOffset<UserDto>(dtos, pageNumber, 30, totalRecords);
    }

    [HttpGet("{id}")]
    [ProducesResponseType(200)]
    [ProducesResponseType(404)]
    public async Task<ActionResult<UserDto>> GetById(string id)
    {
        if (!await RequireManagerAccess()) return Forbid();

        // An unknown id gives 404 only after the permission check, so callers without access
        // cannot use this to probe which ids exist.
        var user = await _userManager.FindByIdAsync(id);
        if (user is null) return NotFound();

        return Ok(await MapToDtoAsync(user, await _userManager.IsLockedOutAsync(user)));
    }

    [HttpPost]
    [ProducesResponseType(typeof(UserDto), 201)]
    [ProducesResponseType(typeof(ProblemDetails), 400)]
    public async Task<ActionResult<UserDto>> Create([FromBody] CreateUserRequest request)
    {
        if (!await RequireManagerAccess()) return Forbid();

        // Both fields are checked for whitespace-only values as well as empty or null ones, before
        // any lookup takes place.
        if (String.IsNullOrWhiteSpace(request.Username) || String.IsNullOrWhiteSpace(request.Password))
        {
            return BadRequest(new ProblemDetails
            {
                Status = StatusCodes.Status400BadRequest,
                Title = "Username and password are required."
            });
        }

        // Duplicate usernames are caught here to return a clear message. CreateAsync would
        // otherwise report the clash only among its general errors.
        var existingUser = await _userManager.FindByNameAsync(request.Username);
        if (existingUser is not null)
        {
            return BadRequest(new ProblemDetails
            {
                Status = StatusCodes.Status400BadRequest,
                Title = "A user with this username already exists."
            });
        }

        // Accounts made here are always local, so they are the only kind ResetPassword will later
        // accept.
        var user = new ApplicationUser
        {
            UserName = request.Username,
            DisplayName = request.DisplayName,
            Email = request.Email,
            AuthenticationSource = AuthenticationSource.Local,
            Created = DateTime.UtcNow
        };

        // CreateAsync hashes the password and applies Identity's user and password validators.
        // Every failure message is joined with spaces into Detail.
        var result = await _userManager.CreateAsync(user, request.Password);
        if (!result.Succeeded)
        {
            return BadRequest(new ProblemDetails
            {
                Status = StatusCodes.Status400BadRequest,
                Title = "Unable to create user.",
                Detail = String.Join(" ", result.Errors.Select(e => e.Description))
            });
        }

        _logger.LogInformation("Local user {Username} created by {CreatedBy}", user.UserName, User.Identity?.Name);
        await _auditLog.LogAsync("Created", "User", user.Id, user.UserName);

        // The 201 response carries a Location header pointing to GetById. Lockout is passed as
        // false because a new account has no lockout end.
        return CreatedAtAction(nameof(GetById), new { id = user.Id }, await MapToDtoAsync(user, false));
    }

    [HttpPut("{id}")]
    [ProducesResponseType(200)]
    [ProducesResponseType(404)]
    [ProducesResponseType(typeof(ProblemDetails), 400)]
    public async Task<ActionResult<UserDto>> Update(string id, [FromBody] UpdateUserRequest request)
    {
        if (!await RequireManagerAccess()) return Forbid();

        var user = await _userManager.FindByIdAsync(id);
        if (user is null) return NotFound();

        // Only the display name and email are changed. The username, authentication source and
        // dates are kept, and null values in the request overwrite the stored ones.
        user.DisplayName = request.DisplayName;
        user.Email = request.Email;

        var result = await _userManager.UpdateAsync(user);
        if (!result.Succeeded)
        {
            return BadRequest(new ProblemDetails
            {
                Status = StatusCodes.Status400BadRequest,
                Title = "Unable to update user.",
                Detail = String.Join(" ", result.Errors.Select(e => e.Description))
            });
        }
        await _auditLog.LogAsync("Updated", "User", user.Id, user.UserName);

        return Ok(await MapToDtoAsync(user, await _userManager.IsLockedOutAsync(user)));
    }

    [HttpDelete("{id}")]
    [ProducesResponseType(200)]
    [ProducesResponseType(404)]
    [ProducesResponseType(typeof(ProblemDetails), 400)]
    public async Task<ActionResult> Delete(string id)
    {
        if (!await RequireManagerAccess()) return Forbid();

        var user = await _userManager.FindByIdAsync(id);
        if (user is null) return NotFound();

        // The caller is loaded to prevent self-deletion. If the caller's account cannot be
        // resolved, currentUser is null, the ids never match and deletion proceeds.
        var currentUser = await _userManager.GetUserAsync(User);
        if (currentUser?.Id == user.Id)
        {
            return BadRequest(new ProblemDetails
            {
                Status = StatusCodes.Status400BadRequest,
                Title = "You cannot delete your own account."
            });
        }

        // The audit entry and log line are written only after a successful delete, using fields of
        // the in-memory user object that are still available.
        var result = await _userManager.DeleteAsync(user);
        if (!result.Succeeded)
        {
            return BadRequest(new ProblemDetails
            {
                Status = StatusCodes.Status400BadRequest,
                Title = "Unable to delete user.",
                Detail = String.Join(" ", result.Errors.Select(e => e.Description))
            });
        }

        _logger.LogInformation("User {Username} deleted by {DeletedBy}", user.UserName, User.Identity?.Name);
        await _auditLog.LogAsync("Deleted", "User", user.Id, user.UserName);
        return Ok();
    }

    [HttpPost("{id}/reset-password")]
    [ProducesResponseType(200)]
    [ProducesResponseType(404)]
    [ProducesResponseType(typeof(ProblemDetails), 400)]
    public async Task<ActionResult> ResetPassword(string id, [FromBody] ResetPasswordRequest request)
    {
        if (!await RequireManagerAccess()) return Forbid();

        var user = await _userManager.FindByIdAsync(id);
        if (user is null) return NotFound();

        // Accounts from other authentication sources are refused, so their passwords are never
        // changed here.
        if (user.AuthenticationSource != AuthenticationSource.Local)
        {
            return BadRequest(new ProblemDetails
            {
                Status = StatusCodes.Status400BadRequest,
                Title = "Password reset is only available for local accounts."
            });
        }

        // A reset token is generated and used immediately, which lets a manager set a new password
        // without the old one or any email step. Identity's password rules still apply, and a
        // failure becomes a 400 with the joined messages.
        var resetToken = await _userManager.GeneratePasswordResetTokenAsync(user);
        var result = await _userManager.ResetPasswordAsync(user, resetToken, request.NewPassword);
        if (!result.Succeeded)
        {
            return BadRequest(new ProblemDetails
            {
                Status = StatusCodes.Status400BadRequest,
                Title = "Unable to reset password.",
                Detail = String.Join(" ", result.Errors.Select(e => e.Description))
            });
        }

        // Clear any lockout so the user can log in immediately
        await _userManager.SetLockoutEndDateAsync(user, null);
        // Clearing the failed-attempt count along with the lockout end means the next failed login
        // starts counting from zero.
        await _userManager.ResetAccessFailedCountAsync(user);

        _logger.LogInformation("Password reset for user {Username} by {ResetBy}", user.UserName, User.Identity?.Name);
        await _auditLog.LogAsync("PasswordReset", "User", user.Id, user.UserName);
        return Ok();
    }

    [HttpPost("{id}/unlock")]
    [ProducesResponseType(200)]
    [ProducesResponseType(404)]
    public async Task<ActionResult> Unlock(string id)
    {
        if (!await RequireManagerAccess()) return Forbid();

        var user = await _userManager.FindByIdAsync(id);
        if (user is null) return NotFound();

        // Unlocking clears the lockout end and the failed-attempt count without touching the
        // password. It works the same for any authentication source.
        await _userManager.SetLockoutEndDateAsync(user, null);
        await _userManager.ResetAccessFailedCountAsync(user);
        await _auditLog.LogAsync("Unlocked", "User", user.Id, user.UserName);
        return Ok();
    }

    /// <summary>
    /// Mapping is synchronous and wrapped in a completed task. The caller provides the lockout
    /// state, which WhoAmI, GetById and Update obtain from IsLockedOutAsync and Create sets to
    /// false.
    /// </summary>
    private static Task<UserDto> MapToDtoAsync(ApplicationUser user, bool isLockedOut) =>
        Task.FromResult(new UserDto
        {
            Id = user.Id,
            Username = user.UserName ?? string.Empty,
            DisplayName = user.DisplayName,
            Email = user.Email,
            AuthenticationSource = user.AuthenticationSource,
            Created = user.Created,
            LastLogin = user.LastLogin,
            IsLockedOut = isLockedOut
        });
}
