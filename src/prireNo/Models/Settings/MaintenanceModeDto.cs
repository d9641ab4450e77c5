/*
 * Records whether maintenance mode is on, since when, by whom and with what message.
 */
namespace prireNo.Models.Settings;

public class MaintenanceModeDto
{
    public bool Enabled { get; set; }
    public DateTimeOffset? EnabledAt { get; set; }
    public string? EnabledByUsername { get; set; }
    public string? Message { get; set; }
}
