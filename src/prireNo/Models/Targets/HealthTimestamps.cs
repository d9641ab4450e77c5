namespace prireNo.Models.Targets;

/// <summary>
/// Pure helpers for the <see cref="Health.UnavailableSince"/> lifecycle.
/// </summary>
/// <remarks>
/// Three lifecycle states, encoded by the (Status, UnavailableSince)
/// pair:
///   • Healthy → null
///   • Unavailable, previously Unavailable with a stamp → preserve the
///     previous UnavailableSince
///   • Unavailable otherwise → stamp "now"
/// </remarks>
public static class HealthTimestamps
{
    /// <summary>
    /// Status comparisons are ordinal and case-sensitive, so stored strings must match these
    /// exactly.
    /// </summary>
    public const string StatusHealthy = "Healthy";
    public const string StatusUnavailable = "Unavailable";

    /// <summary>
    /// "Now" is passed in so callers control the exact stamp value.
    /// </summary>
    public static DateTimeOffset? ComputeUnavailableSince(
        string? previousStatus,
        DateTimeOffset? previousUnavailableSince,
        string newStatus,
        DateTimeOffset now)
    {
        // Anything other than Unavailable carries no unavailable timestamp.
        if (newStatus != StatusUnavailable) return null;

        // Stay-unavailable cycles preserve the original stamp.
        bool stillUnavailable =
            previousStatus == StatusUnavailable &&
            previousUnavailableSince.HasValue;
        // Previous Unavailable stamped 10:00 and new Unavailable at 10:05 returns 10:00. Previous
        // Healthy, or Unavailable with no stamp, returns 10:05. "unavailable" in lower case
        // returns null.
        return stillUnavailable ? previousUnavailableSince : now;
    }
}
