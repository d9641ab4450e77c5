/*
 * Authenticates requests whose Authorization header carries a bearer token starting with "fdp_".
 * It passes the raw token and the caller's remote IP to IAccessTokenService.ValidateAsync and
 * wraps the returned principal in a ticket under the PersonalAccessToken scheme. A missing header,
 * a non-bearer header or a bearer token with another prefix yields NoResult, so other schemes can
 * still handle the request.
 */
using System.Security.Claims;
using System.Text.Encodings.Web;
using Microsoft.AspNetCore.Authentication;
using Microsoft.Extensions.Options;
using prireNo.Services.AccessToken;

namespace prireNo.Authentication;

public class PersonalAccessTokenHandler : AuthenticationHandler<AuthenticationSchemeOptions>
{
    private readonly IAccessTokenService _accessTokenService;
    private readonly IHttpContextAccessor _httpContextAccessor;

    public const string SchemeName = "PersonalAccessToken";

    public PersonalAccessTokenHandler(
        IOptionsMonitor<AuthenticationSchemeOptions> options,
        ILoggerFactory logger,
        UrlEncoder encoder,
        IAccessTokenService accessTokenService,
        IHttpContextAccessor httpContextAccessor)
        : base(options, logger, encoder)
    {
        _accessTokenService = accessTokenService;
        _httpContextAccessor = httpContextAccessor;
    }

    protected override async Task<AuthenticateResult> HandleAuthenticateAsync()
    {
        var authorization = Request.Headers.Authorization.ToString();

        if (string.IsNullOrEmpty(authorization) || !authorization.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
        {
            return AuthenticateResult.NoResult();
        }

        // Slicing after the seven-character "Bearer " prefix and trimming turns "bearer  fdp_abc "
        // into "fdp_abc"; the prefix match above ignores case, so lower-case "bearer" is accepted
        // too.
        var token = authorization["Bearer ".Length..].Trim();

        if (!token.StartsWith("fdp_"))
        {
            return AuthenticateResult.NoResult();
        }

        var clientIp = _httpContextAccessor.HttpContext?.Connection?.RemoteIpAddress?.ToString();

        var principal = await _accessTokenService.ValidateAsync(token, clientIp);

        // A null principal means the service rejected the token, so Fail is returned instead of
        // NoResult.
        if (principal == null)
        {
            return AuthenticateResult.Fail("Invalid or expired access token.");
        }

        var ticket = new AuthenticationTicket(principal, SchemeName);
        return AuthenticateResult.Success(ticket);
    }
}
