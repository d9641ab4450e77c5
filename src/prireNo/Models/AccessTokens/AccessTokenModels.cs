using System;

namespace prireNo.Models.AccessTokens
{
    /// <summary>
    /// Metadata view of a token: only the 8-char prefix, never the raw value or its hash.
    /// </summary>
    public class AccessTokenDto
    {
        /// <summary>
        /// Stable identifier (row id) so the UI knows what to pass to the revoke
        /// endpoint without depending on the raw token.
        /// </summary>
        public int Id { get; set; }

        /// <summary>Admin-supplied label, e.g. "Build server".</summary>
        public string Name { get; set; } = string.Empty;

        /// <summary>First 8 chars of the raw token. Lets operators match rows in the UI to tokens in their secret store.</summary>
        public string TokenPrefix { get; set; } = string.Empty;

        public string UserName { get; set; }
        public string UserId { get; set; }

        /// <summary>
        /// IsExpired is recomputed against the clock on every read, so one DTO can serialise
        /// differently over time. Expiry exactly equal to now still counts as not expired.
        /// </summary>
        public DateTimeOffset? ExpiresAt { get; set; }
        public DateTimeOffset? LastUsedAt { get; set; }
        public string LastUsedIpAddress { get; set; }
        public DateTimeOffset Created { get; set; }
        /// <summary>
        /// Revoked and expired are independent flags; a token can be both.
        /// </summary>
        public DateTimeOffset? RevokedAt { get; set; }

        /// <summary>True when ExpiresAt has passed. NULL ExpiresAt means non-expiring.</summary>
        public bool IsExpired => ExpiresAt.HasValue && ExpiresAt.Value < DateTimeOffset.UtcNow;

        /// <summary>True when RevokedAt is set.</summary>
        public bool IsRevoked => RevokedAt.HasValue;
    }

    public class CreateAccessTokenRequest
    {
        /// <summary>Admin-supplied label. Required.</summary>
        public string Name { get; set; } = string.Empty;

        /// <summary>
        /// Admin-set expiration (UTC). NULL = non-expiring. The caller (Blazor) defaults
        /// this to 90 days from now and surfaces a "no expiration" checkbox.
        /// </summary>
        public DateTimeOffset? ExpiresAt { get; set; }
    }

    /// <summary>
    /// Wrapper returned by POST so the endpoint can JSON-serialise both the metadata
    /// row and the one-shot raw token in a single response.
    /// </summary>
    public class CreateAccessTokenResponse
    {
        /// <summary>
        /// Metadata row; it is paired with the raw value only in this create response.
        /// </summary>
        public AccessTokenDto Token { get; set; }

        /// <summary>
        /// The raw token, returned ONCE. Never persisted server-side; only its hash.
        /// Operators should copy it before navigating away from the page.
        /// </summary>
        public string RawToken { get; set; } = string.Empty;
    }
}
