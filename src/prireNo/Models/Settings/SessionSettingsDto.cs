/*
 * Session lifetime settings: 720 minutes, or 12 hours, with sliding expiration by default.
 */
namespace prireNo.Models.Settings;

public class SessionSettingsDto
{
    public int SessionTimeoutMinutes { get; set; } = 720;
    public bool SlidingExpiration { get; set; } = true;
}
