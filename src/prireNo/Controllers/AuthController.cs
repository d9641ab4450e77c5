/*
 * Serves the JSON endpoints for cookie sign-in on top of ASP.NET Core Identity. Login tries a
 * local Identity account first and then the directory service, which creates or refreshes a
 * directory-sourced user and syncs its teams before the cookie is issued. ExternalLogin and
 * ExternalLoginCallback form a two-request OIDC round trip that ends in the same application
 * cookie. Every user record carries an AuthenticationSource, and each sign-in path refuses an
 * account whose source is not its own. Config reports the same enablement tests that the login
 * paths apply, and sign-ins, failures and sign-outs go to the audit log.
 */
using System.Security.Claims;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Options;
using prireNo.Data.Models;
using prireNo.Filters;
using prireNo.Models;
using prireNo.Models.Oidc;
using prireNo.Models.Directory;
using prireNo.Services.AuditLog;
using prireNo.Services.Directory;

namespace prireNo.Controllers;

/// <summary>
/// Routed at api/auth. With ApiController, an invalid model state is answered with 400 before any
/// action body runs.
/// </summary>
[ApiController]
[Route("api/[controller]")]
[AllowDuringMaintenance]
public class AuthController : ControllerBase
{
    private readonly UserManager<ApplicationUser> _userManager;
    private readonly SignInManager<ApplicationUser> _signInManager;
    private readonly IDirectoryAuthenticationService _directoryAuth;
    private readonly IAuditLogService _auditLog;
    /// <summary>
    /// The settings objects are read through .Value inside each action. With IOptions&lt;T&gt;,
    /// that value is built once for the application's lifetime.
    /// </summary>
    private readonly IOptions<LocalAuthSettings> _localAuthOptions;
    private readonly IOptions<OidcSettings> _oidcOptions;
    private readonly IOptions<DirectorySettings> _directoryOptions;

    public AuthController(
        UserManager<ApplicationUser> userManager,
        SignInManager<ApplicationUser> signInManager,
        IDirectoryAuthenticationService directoryAuth,
        IAuditLogService auditLog,
        IOptions<LocalAuthSettings> localAuthOptions,
        IOptions<OidcSettings> oidcOptions,
        IOptions<DirectorySettings> directoryOptions)
    {
        _userManager = userManager;
        _signInManager = signInManager;
        _directoryAuth = directoryAuth;
        _auditLog = auditLog;
        _localAuthOptions = localAuthOptions;
        _oidcOptions = oidcOptions;
        _directoryOptions = directoryOptions;
    }

    /// <summary>
    /// Resolves credentials in two phases and answers with a generic 401 for every credential
    /// failure. Only the lockout, a directory outage and a failed user creation get distinct
    /// responses.
    /// </summary>
    [HttpPost("login")]
    [AllowAnonymous]
    [Microsoft.AspNetCore.RateLimiting.EnableRateLimiting("auth")]
    [ProducesResponseType(200)]
    [ProducesResponseType(typeof(ProblemDetails), 400)]
    [ProducesResponseType(typeof(ProblemDetails), 401)]
    [ProducesResponseType(typeof(ProblemDetails), 429)]
    [ProducesResponseType(typeof(ProblemDetails), 503)]
    public async Task<ActionResult<LoginResponse>> Login([FromBody] LoginRequest request)
    {
        // The LoginRequest defaults turn missing JSON fields into empty strings, so an omitted
        // field also lands here.
        if (string.IsNullOrWhiteSpace(request.Username) || string.IsNullOrWhiteSpace(request.Password))
        {
            return BadRequest(new ProblemDetails
            {
                Status = StatusCodes.Status400BadRequest,
                Title = "Username and password are required."
            });
        }

        var localAuth = _localAuthOptions.Value;
        // The lookup runs before the local-auth check. A local user is therefore tried locally
        // only when local auth is enabled; otherwise the name goes on to phase 2.
        var localUser = await _userManager.FindByNameAsync(request.Username);

        // Phase 1: If local auth is enabled, try local Identity authentication first
        if (localAuth.Enabled && localUser != null && localUser.AuthenticationSource == AuthenticationSource.Local)
        {
            // This checks the password and, with lockoutOnFailure, counts the failure toward
            // Identity lockout. It issues no cookie, so SignInAsync is called separately below.
            var result = await _signInManager.CheckPasswordSignInAsync(localUser, request.Password, lockoutOnFailure: true);
            if (result.Succeeded)
            {
                localUser.LastLogin = DateTime.UtcNow;
                await _userManager.UpdateAsync(localUser);

                // RememberMe selects a persistent cookie rather than a session cookie.
                await _signInManager.SignInAsync(localUser, request.RememberMe);

                await _auditLog.LogAsync("Login", "User", localUser.Id, localUser.UserName, new { Provider = "Local" });

                return Ok(new LoginResponse { Username = localUser.UserName! });
            }
            else if (result.IsLockedOut)
            {
                // Reported as locked out whether or not the password just given was correct.
                await _auditLog.LogAsync("LoginLockedOut", "User", localUser.Id, localUser.UserName, null);
                return Unauthorized(new ProblemDetails
                {
                    Status = StatusCodes.Status401Unauthorized,
                    Title = "Account is locked out. Try again later."
                });
            }

            // Wrong password — do not fall through to directory
            await _auditLog.LogAsync("LoginFailed", "User", localUser.Id, localUser.UserName, new { Provider = "Local" });
            return Unauthorized(new ProblemDetails
            {
                Status = StatusCodes.Status401Unauthorized,
                Title = "Invalid username or password."
            });
        }

        // Phase 2: If directory auth is enabled, try Active Directory
        var directorySettings = _directoryOptions.Value;
        // This is the same test Config reports as DirectoryEnabled. When it fails, any name not
        // handled by phase 1 gets the generic 401, audited with a null user id.
        if (!directorySettings.Enabled || string.IsNullOrEmpty(directorySettings.AuthDomain))
        {
            await _auditLog.LogAsync("LoginFailed", "User", null, request.Username, null);
            return Unauthorized(new ProblemDetails
            {
                Status = StatusCodes.Status401Unauthorized,
                Title = "Invalid username or password."
            });
        }

        // Synchronous call; its result carries the outage flag, the success flag, the canonical
        // name, profile values and group names.
        var directoryResult = _directoryAuth.ValidateCredentials(request.Username, request.Password);

        // An unreachable server is reported as 503 so clients can tell it from bad credentials. No
        // audit entry is written for it.
        if (directoryResult.ServerDown)
        {
            return StatusCode(StatusCodes.Status503ServiceUnavailable, new ProblemDetails
            {
                Status = StatusCodes.Status503ServiceUnavailable,
                Title = "Unable to reach the domain controller."
            });
        }

        if (!directoryResult.Succeeded)
        {
            await _auditLog.LogAsync("LoginFailed", "User", null, request.Username, new { Provider = "Directory" });
            return Unauthorized(new ProblemDetails
            {
                Status = StatusCodes.Status401Unauthorized,
                Title = "Invalid username or password."
            });
        }

        // Create or update the directory user in Identity DB using the canonical SAM account name
        var samAccountName = directoryResult.SamAccountName ?? request.Username;
        // The canonical name from the directory may differ from the typed one. The user record and
        // the returned username both use the canonical name.
        var appUser = await _userManager.FindByNameAsync(samAccountName);
        // This rejects Local and Oidc accounts alike. A Local account reaches here when local auth
        // is disabled.
        if (appUser != null && appUser.AuthenticationSource != AuthenticationSource.Directory)
        {
            // Another source's account of the same name: directory credentials do not sign into it
            await _auditLog.LogAsync("LoginFailed", "User", appUser.Id, appUser.UserName, new { Provider = "Directory" });
            return Unauthorized(new ProblemDetails
            {
                Status = StatusCodes.Status401Unauthorized,
                Title = "Invalid username or password."
            });
        }
        if (appUser == null)
        {
            // Created without a password, so this record has no local password hash and cannot
            // pass the phase 1 check.
            appUser = new ApplicationUser
            {
                UserName = samAccountName,
                DisplayName = directoryResult.DisplayName,
                Email = directoryResult.Email,
                AuthenticationSource = AuthenticationSource.Directory,
                Created = DateTime.UtcNow,
                LastLogin = DateTime.UtcNow
            };
            var createResult = await _userManager.CreateAsync(appUser);
            if (!createResult.Succeeded)
            {
                // The Identity error descriptions are joined into Detail. No sign-in or audit
                // entry follows.
                return BadRequest(new ProblemDetails
                {
                    Status = StatusCodes.Status400BadRequest,
                    Title = "Unable to create user.",
                    Detail = String.Join(" ", createResult.Errors.Select(e => e.Description))
                });
            }
        }
        else
        {
            appUser.LastLogin = DateTime.UtcNow;
            // Only non-empty directory values overwrite stored ones, so a blank attribute keeps
            // the previous display name or email.
            if (!string.IsNullOrEmpty(directoryResult.DisplayName))
                appUser.DisplayName = directoryResult.DisplayName;
            if (!string.IsNullOrEmpty(directoryResult.Email))
                appUser.Email = directoryResult.Email;
            await _userManager.UpdateAsync(appUser);
        }

        // Sync directory group memberships to teams
        await _directoryAuth.SyncTeamsAsync(appUser, directoryResult.GroupNames);

        // The cookie is issued only after the team sync has finished, on first and later logins
        // alike.
        await _signInManager.SignInAsync(appUser, request.RememberMe);

        await _auditLog.LogAsync("Login", "User", appUser.Id, appUser.UserName, new { Provider = "Directory" });

        // This returns the canonical name rather than request.Username.
        return Ok(new LoginResponse { Username = samAccountName });
    }

    /// <summary>
    /// Anonymous access lets a caller without a valid cookie still get 200.
    /// </summary>
    [HttpPost("logout")]
    [AllowAnonymous]
    [ProducesResponseType(200)]
    public async Task<ActionResult> Logout()
    {
        var username = User.Identity?.Name;
        // The audit entry is written before sign-out while User still holds the old principal. For
        // an anonymous call the logged name is null.
        await _auditLog.LogAsync("Logout", "User", null, username, null);
        await _signInManager.SignOutAsync();
        return Ok();
    }

    [HttpGet("status")]
    [AllowAnonymous]
    [ProducesResponseType(200)]
    public ActionResult<AuthStatusResponse> Status()
    {
        // Reads the principal that the authentication middleware built from the request's cookie.
        if (User.Identity?.IsAuthenticated == true)
        {
            return Ok(new AuthStatusResponse
            {
                Authenticated = true,
                Username = User.Identity.Name
            });
        }

        return Ok(new AuthStatusResponse { Authenticated = false });
    }

    /// <summary>
    /// The Directory and OIDC flags require both Enabled and a non-empty domain or authority,
    /// matching the checks in Login and ExternalLogin. A client that hides a disabled option
    /// therefore matches the server's behaviour.
    /// </summary>
    [HttpGet("config")]
    [AllowAnonymous]
    [ProducesResponseType(200)]
    public ActionResult<AuthConfigResponse> Config()
    {
        var oidc = _oidcOptions.Value;
        var dir = _directoryOptions.Value;
        var local = _localAuthOptions.Value;

        return Ok(new AuthConfigResponse
        {
            LocalEnabled = local.Enabled,
            DirectoryEnabled = dir.Enabled && !string.IsNullOrEmpty(dir.AuthDomain),
            OidcEnabled = oidc.Enabled && !string.IsNullOrEmpty(oidc.Authority),
            OidcDisplayName = oidc.DisplayName
        });
    }

    /// <summary>
    /// First half of the OIDC round trip: it answers with a Challenge that redirects the browser to
    /// the external provider.
    /// </summary>
    [HttpGet("external-login")]
    [AllowAnonymous]
    [Microsoft.AspNetCore.RateLimiting.EnableRateLimiting("auth")]
    [ProducesResponseType(302)]
    [ProducesResponseType(400)]
    [ProducesResponseType(typeof(ProblemDetails), 429)]
    public IActionResult ExternalLogin([FromQuery] string? returnUrl)
    {
        var oidc = _oidcOptions.Value;
        if (!oidc.Enabled || string.IsNullOrEmpty(oidc.Authority))
        {
            return BadRequest(new ProblemDetails
            {
                Status = StatusCodes.Status400BadRequest,
                Title = "External authentication is not configured."
            });
        }

        // Url.IsLocalUrl rejects absolute URLs and protocol-relative forms such as //host. Only
        // paths within this app survive, and anything else becomes "/".
        if (string.IsNullOrEmpty(returnUrl) || !Url.IsLocalUrl(returnUrl))
            returnUrl = "/";

        // The provider returns to ExternalLoginCallback with returnUrl in its query string.
        var properties = new AuthenticationProperties
        {
            RedirectUri = Url.Action(nameof(ExternalLoginCallback), new { returnUrl }),
            Items = { { "scheme", "ExternalOidc" } }
        };

        return Challenge(properties, "ExternalOidc");
    }

    [HttpGet("external-login-callback")]
    [AllowAnonymous]
    [ProducesResponseType(302)]
    public async Task<IActionResult> ExternalLoginCallback([FromQuery] string? returnUrl)
    {
        // Reads the principal held under Identity's external cookie scheme. A missing or failed
        // result ends in a redirect, because this is a browser navigation rather than an API call.
        var authResult = await HttpContext.AuthenticateAsync(IdentityConstants.ExternalScheme);
        if (!authResult.Succeeded)
        {
            return Redirect("/?error=external-login-failed");
        }

        var principal = authResult.Principal;
        // Each value falls back through standard and short claim names. Example: with only an
        // "email" claim present, name and displayName both become that email.
        var email = principal.FindFirstValue(System.Security.Claims.ClaimTypes.Email)
            ?? principal.FindFirstValue("email");
        var name = principal.FindFirstValue(System.Security.Claims.ClaimTypes.Name)
            ?? principal.FindFirstValue("name")
            ?? email;
        var displayName = principal.FindFirstValue(System.Security.Claims.ClaimTypes.GivenName)
            ?? principal.FindFirstValue("name")
            ?? name;

        // The name becomes the UserName, so a principal with no name, no email and no given name
        // cannot be matched or created.
        if (string.IsNullOrEmpty(name))
        {
            return Redirect("/?error=external-login-no-name");
        }

        // Find or create the user
        var appUser = await _userManager.FindByNameAsync(name);
        // The email is consulted only when no user has the claimed name.
        if (appUser == null && !string.IsNullOrEmpty(email))
        {
            appUser = await _userManager.FindByEmailAsync(email);
        }

        // Only an account of the external provider is signed into by it
        if (appUser != null && appUser.AuthenticationSource != AuthenticationSource.Oidc)
        {
            return Redirect("/?error=external-login-failed");
        }

        if (appUser == null)
        {
            appUser = new ApplicationUser
            {
                UserName = name,
                DisplayName = displayName,
                Email = email,
                AuthenticationSource = AuthenticationSource.Oidc,
                Created = DateTime.UtcNow,
                LastLogin = DateTime.UtcNow
            };
            // Creation can fail on a taken or invalid username, among other reasons.
            var createResult = await _userManager.CreateAsync(appUser);
            if (!createResult.Succeeded)
            {
                // Username may already exist — fall back to the email's local part
                var fallbackName = email?.Split('@')[0] ?? Guid.NewGuid().ToString("N")[..8];
                appUser.UserName = fallbackName;
                // On a collision the name gets "_" plus 4 hex digits. Only this one check is made
                // before the retry.
                var existing = await _userManager.FindByNameAsync(fallbackName);
                if (existing != null)
                {
                    // Still collides — make it unique
                    appUser.UserName = fallbackName + "_" + Guid.NewGuid().ToString("N")[..4];
                }
                // A second failure ends the flow without signing in.
                var retryResult = await _userManager.CreateAsync(appUser);
                if (!retryResult.Succeeded)
                {
                    return Redirect("/?error=external-login-failed");
                }
            }
        }
        else
        {
            // As on the directory path, only non-empty provider values overwrite stored ones.
            appUser.LastLogin = DateTime.UtcNow;
            if (!string.IsNullOrEmpty(displayName))
                appUser.DisplayName = displayName;
            if (!string.IsNullOrEmpty(email))
                appUser.Email = email;
            await _userManager.UpdateAsync(appUser);
        }

        // External sign-ins always get a session cookie; there is no RememberMe on this path.
        await _signInManager.SignInAsync(appUser, isPersistent: false);
        await _auditLog.LogAsync("Login", "User", appUser.Id, appUser.UserName, new { Provider = "Oidc" });

        // Clean up the external cookie
        await HttpContext.SignOutAsync(IdentityConstants.ExternalScheme);

        // returnUrl came back through the query string, so it is checked again rather than
        // trusting the check in ExternalLogin.
        if (string.IsNullOrEmpty(returnUrl) || !Url.IsLocalUrl(returnUrl))
            returnUrl = "/";

        return Redirect(returnUrl);
    }

    /// <summary>
    /// This action lacks AllowAnonymous, so it runs under whatever authorization applies by
    /// default.
    /// </summary>
    [HttpGet("permissions")]
    [ProducesResponseType(200)]
    [ProducesResponseType(401)]
    public async Task<ActionResult<prireNo.Models.Teams.UserPermissionsDto>> GetPermissions(
        [FromServices] prireNo.Services.Authorization.IPermissionService permissionService)
    {
        // The NameIdentifier claim holds the Identity user id, so the permission lookup is keyed
        // by id rather than by name.
        var userId = User.FindFirstValue(ClaimTypes.NameIdentifier);
        if (userId == null)
            return Unauthorized();

        var permissions = await permissionService.GetPermissionsAsync(userId);

        // Each role collection is copied into a List, and each dictionary value into a List, so
        // the DTO holds only plain lists.
        return Ok(new prireNo.Models.Teams.UserPermissionsDto
        {
            IsSystemAdministrator = permissions.IsSystemAdministrator,
            IsSystemManager = permissions.IsSystemManager,
            GlobalRoles = permissions.GlobalRoles.ToList(),
            ProjectRoles = permissions.ProjectRoles.ToDictionary(kvp => kvp.Key, kvp => kvp.Value.ToList()),
            EnvironmentRoles = permissions.EnvironmentRoles.ToDictionary(kvp => kvp.Key, kvp => kvp.Value.ToList())
        });
    }

    [HttpPost("change-password")]
    [Microsoft.AspNetCore.RateLimiting.EnableRateLimiting("auth")]
    [ProducesResponseType(200)]
    [ProducesResponseType(typeof(ProblemDetails), 400)]
    [ProducesResponseType(typeof(ProblemDetails), 401)]
    [ProducesResponseType(typeof(ProblemDetails), 429)]
    public async Task<ActionResult> ChangePassword([FromBody] prireNo.Models.Users.ChangePasswordRequest request)
    {
        // GetUserAsync resolves the user from the id claim. It returns null when there is no such
        // claim or the user record no longer exists.
        var user = await _userManager.GetUserAsync(User);
        if (user == null)
        {
            return Unauthorized(new ProblemDetails
            {
                Status = StatusCodes.Status401Unauthorized,
                Title = "User not found."
            });
        }

        // Directory and OIDC accounts have no local password to change.
        if (user.AuthenticationSource != AuthenticationSource.Local)
        {
            return BadRequest(new ProblemDetails
            {
                Status = StatusCodes.Status400BadRequest,
                Title = "Password change is only available for local accounts."
            });
        }

        // Identity verifies CurrentPassword and applies the password validators. Any failure is
        // reported as 400 with the error descriptions.
        var result = await _userManager.ChangePasswordAsync(user, request.CurrentPassword, request.NewPassword);
        if (!result.Succeeded)
        {
            return BadRequest(new ProblemDetails
            {
                Status = StatusCodes.Status400BadRequest,
                Title = "Unable to change password.",
                Detail = string.Join(" ", result.Errors.Select(e => e.Description))
            });
        }

        // Changing the password updates the security stamp. Refreshing the cookie keeps the
        // current session valid afterwards.
        await _signInManager.RefreshSignInAsync(user);
        await _auditLog.LogAsync("PasswordChanged", "User", user.Id, user.UserName, null);

        return Ok();
    }
}

/// <summary>
/// The fields default to empty strings, so a missing field reaches Login's required-field check.
/// </summary>
public class LoginRequest
{
    public string Username { get; set; } = string.Empty;
    public string Password { get; set; } = string.Empty;
    public bool RememberMe { get; set; }
}

public class LoginResponse
{
    public string Username { get; set; } = string.Empty;
}

public class AuthStatusResponse
{
    public bool Authenticated { get; set; }
    public string? Username { get; set; }
}

/// <summary>
/// OidcDisplayName is sent even when OidcEnabled is false.
/// </summary>
public class AuthConfigResponse
{
    public bool LocalEnabled { get; set; }
    public bool DirectoryEnabled { get; set; }
    public bool OidcEnabled { get; set; }
    public string OidcDisplayName { get; set; } = string.Empty;
}
