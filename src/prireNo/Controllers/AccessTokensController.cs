/*
 * Exposes HTTP endpoints for listing, creating and revoking personal access tokens, hands storage
 * to the token service and records each creation and revocation in the audit log. Callers are
 * identified through the user manager or the NameIdentifier claim. Listing every user's tokens
 * also requires the permission service to report administrator or manager rights. Every token
 * leaving the controller passes through MapToDto, so all responses share one shape, and only the
 * create response adds the raw token string.
 */
using System.Security.Claims;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http.Extensions;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc;
using prireNo.Data.Models;
using prireNo.Models.AccessTokens;
using prireNo.Services.AccessToken;
using prireNo.Services.AuditLog;
using prireNo.Services.Authorization;

namespace prireNo.Controllers;

[ApiController]
[Route("api/access-tokens")]
public class AccessTokensController : ControllerBase
{
    private readonly IAccessTokenService _accessTokenService;
    private readonly UserManager<ApplicationUser> _userManager;
    private readonly IAuditLogService _auditLog;
    private readonly IPermissionService _permissionService;

    public AccessTokensController(IAccessTokenService accessTokenService, UserManager<ApplicationUser> userManager,
                                  IAuditLogService auditLog, IPermissionService permissionService)
    {
        _accessTokenService = accessTokenService;
        _userManager = userManager;
        _auditLog = auditLog;
        _permissionService = permissionService;
    }

    /// <summary>
    /// Returns false when the NameIdentifier claim is absent, so a caller without that claim gets
    /// Forbid (403) from GetAllTokens rather than a 401.
    /// </summary>
    private async Task<bool> RequireManagerAccess()
    {
        var userId = User.FindFirstValue(ClaimTypes.NameIdentifier);
        return userId is not null && await _permissionService.IsSystemAdministratorOrManagerAsync(userId);
    }

    [HttpGet]
    [ProducesResponseType(StatusCodes.Status200OK)]
    public async Task<ActionResult<IEnumerable<AccessTokenDto>>> GetMyTokens()
    {
        var user = await _userManager.GetUserAsync(User);
        if (user is null) 
            return Unauthorized();

        var tokens = await _accessTokenService.ListByUserAsync(user.Id);
        return Ok(tokens.Select(MapToDto));
    }

    [HttpGet("all")]
    [ProducesResponseType(StatusCodes.Status200OK)]
    public async Task<ActionResult<IEnumerable<AccessTokenDto>>> GetAllTokens()
    {
        if (!await RequireManagerAccess()) 
            return Forbid();

        var tokens = await _accessTokenService.ListAllAsync();
        return Ok(tokens.Select(MapToDto));
    }

    [HttpPost]
    [ProducesResponseType(typeof(CreateAccessTokenResponse), StatusCodes.Status201Created)]
    [ProducesResponseType(typeof(ProblemDetails), StatusCodes.Status400BadRequest)]
    public async Task<ActionResult<CreateAccessTokenResponse>> Create([FromBody] CreateAccessTokenRequest request)
    {
        // Both request checks run before the user lookup, so a malformed request is rejected with
        // 400 no matter who sends it.
        if (string.IsNullOrWhiteSpace(request.Name))
            return BadRequest(new ProblemDetails { Status = StatusCodes.Status400BadRequest, Title = "Token name is required." });

        // A null ExpiresAt skips this check, while a value equal to the current instant fails
        // because the comparison is <=.
        if (request.ExpiresAt.HasValue && request.ExpiresAt.Value <= DateTimeOffset.UtcNow)
            return BadRequest(new ProblemDetails { Status = StatusCodes.Status400BadRequest, Title = "Expiration date must be in the future." });

        var user = await _userManager.GetUserAsync(User);
        if (user is null) 
            return Unauthorized();

        // The service returns the stored entity and the raw token string as a pair, and the raw
        // value goes back to the caller in the response below.
        var (token, rawToken) = await _accessTokenService.CreateAsync(user.Id, request.Name, request.ExpiresAt);

        await _auditLog.LogAsync("Created", "AccessToken", token.Id.ToString(), token.Name);

        // MapToDto reads UserName through the User navigation, which would otherwise give null, so
        // attaching the current user here fills it in.
        token.User = user;

        // The Location header points at the caller's token list, since no route in this controller
        // returns a single token.
        return CreatedAtAction(nameof(GetMyTokens), new CreateAccessTokenResponse
        {
            Token = MapToDto(token),
            RawToken = rawToken
        });
    }

    [HttpDelete("{id}")]
    [ProducesResponseType(StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status404NotFound)]
    public async Task<ActionResult> Revoke(int id)
    {
        var user = await _userManager.GetUserAsync(User);
        if (user is null) 
            return Unauthorized();

        // Privilege is looked up from the caller's id and passed with that id to the service,
        // which reports whether a matching token was found. A false result maps to 404, and no
        // audit entry is written.
        var isPrivileged = await _permissionService.IsSystemAdministratorOrManagerAsync(user.Id);
        var found = await _accessTokenService.RevokeAsync(id, user.Id, isPrivileged);
        
        if (!found) 
            return NotFound();

        await _auditLog.LogAsync("Revoked", "AccessToken", id.ToString(), null);
        return Ok();
    }

    /// <summary>
    /// UserName is null whenever the token's User navigation is not populated, and the other fields
    /// are copied straight from the entity.
    /// </summary>
    private static AccessTokenDto MapToDto(PersonalAccessToken token)
    {
        return new AccessTokenDto
        {
            Id = token.Id,
            Name = token.Name,
            TokenPrefix = token.TokenPrefix,
            UserName = token.User?.UserName,
            UserId = token.UserId,
            ExpiresAt = token.ExpiresAt,
            LastUsedAt = token.LastUsedAt,
            LastUsedIpAddress = token.LastUsedIpAddress,
            Created = token.Created,
            RevokedAt = token.RevokedAt
        };
    }
}
