/*
 * Contract for personal access tokens: creation returning the record and raw token, listing,
 * revocation, and validation yielding a principal or null.
 */
using System.Security.Claims;
using prireNo.Data.Models;

namespace prireNo.Services.AccessToken;

public interface IAccessTokenService
{
    Task<(PersonalAccessToken Token, string RawToken)> CreateAsync(string userId, string name, DateTimeOffset? expiresAt);
    Task<List<PersonalAccessToken>> ListByUserAsync(string userId);
    Task<List<PersonalAccessToken>> ListAllAsync();
    Task<bool> RevokeAsync(int tokenId, string requestingUserId, bool isAdmin);
    Task<ClaimsPrincipal?> ValidateAsync(string rawToken, string? ipAddress);
}
