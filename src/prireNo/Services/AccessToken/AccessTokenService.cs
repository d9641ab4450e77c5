using prireNo.Authentication;
using prireNo.Data.Models;
using prireNo.Interfaces;
using prireNo.Models;
using Microsoft.EntityFrameworkCore;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Text;

namespace prireNo.Services.AccessToken;

/// <summary>
/// Personal access token lifecycle. Tokens are generated as
/// <c>fdp_&lt;base64(32 random bytes)&gt;</c>, hashed with
/// SHA-256 on the way in, and the raw value is returned exactly
/// once on creation. The stored row holds only the hash + a
/// stable prefix (the first 12 chars of the raw token) so the
/// admin UI can display a recognisable prefix without disclosing
/// any secret material.
/// </summary>
public class AccessTokenService : IAccessTokenService
{
    private const string TokenPrefixValue = "fdp_";
    private pelvariaContext Db { get; }

    public AccessTokenService(pelvariaContext context)
    {
        Db = context;
    }

    public async Task<(PersonalAccessToken Token, string RawToken)> CreateAsync(
        string userId,
        string name,
        DateTimeOffset? expiresAt)
    {
        var randomBytes = RandomNumberGenerator.GetBytes(32);
        var rawToken = TokenPrefixValue + Convert.ToBase64String(randomBytes);
        var tokenHash = ComputeHash(rawToken);

        var token = new PersonalAccessToken
        {
            UserId = userId,
            Name = name,
            TokenHash = tokenHash,
            TokenPrefix = rawToken[..Math.Min(12, rawToken.Length)],
            ExpiresAt = expiresAt,
            Created = DateTimeOffset.UtcNow,
        };

        Db.PersonalAccessTokens.Add(token);
        await Db.SaveChangesAsync();

        return (token, rawToken);
    }

    public async Task<List<PersonalAccessToken>> ListByUserAsync(string userId)
    {
        return await Db.PersonalAccessTokens
            .AsNoTracking()
            .Include(t => t.User)
            .Where(t => t.UserId == userId)
            .OrderByDescending(t => t.Created)
            .ToListAsync();
    }

    public async Task<List<PersonalAccessToken>> ListAllAsync()
    {
        return await Db.PersonalAccessTokens
            .AsNoTracking()
            .Include(t => t.User)
            .OrderByDescending(t => t.Created)
            .ToListAsync();
    }

    public async Task<bool> RevokeAsync(int tokenId, string requestingUserId, bool isAdmin)
    {
        var token = await Db.PersonalAccessTokens.FindAsync(tokenId);
        if (token == null)
        {
            return false;
        }

        // Owner OR admin can revoke. Admins can revoke any subject's token.
        if (!isAdmin && token.UserId != requestingUserId)
        {
            return false;
        }

        token.RevokedAt = DateTimeOffset.UtcNow;
        await Db.SaveChangesAsync();
        return true;
    }

    public async Task<ClaimsPrincipal?> ValidateAsync(string rawToken, string? ipAddress)
    {
        var hash = ComputeHash(rawToken);

        var token = await Db.PersonalAccessTokens
            .Include(t => t.User)
            .FirstOrDefaultAsync(t => t.TokenHash == hash);

        if (token == null)
        {
            return null;
        }

        // RevokedAt and ExpiresAt both invalidate the token.
        if (token.RevokedAt != null)
        {
            return null;
        }

        if (token.ExpiresAt != null &&
            token.ExpiresAt.Value < DateTimeOffset.UtcNow)
        {
            return null;
        }

        var user = token.User;
        if (user == null)
        {
            return null;
        }

        // Record the usage only once the token is bound to an existing user.
        token.LastUsedAt = DateTimeOffset.UtcNow;
        token.LastUsedIpAddress = ipAddress;
        await Db.SaveChangesAsync();

        // Minimal principal embedding the user identity plus the
        // subject id, so tokens only need to bind back to a user.
        var claims = new List<Claim>
        {
            new(ClaimTypes.NameIdentifier, user.Id),
            new(ClaimTypes.Name, user.UserName ?? string.Empty),
        };

        var identity = new ClaimsIdentity(claims, PersonalAccessTokenHandler.SchemeName);
        return new ClaimsPrincipal(identity);
    }

    private static string ComputeHash(string input)
    {
        var bytes = SHA256.HashData(Encoding.UTF8.GetBytes(input));
        return Convert.ToHexString(bytes).ToLowerInvariant();
    }
}
