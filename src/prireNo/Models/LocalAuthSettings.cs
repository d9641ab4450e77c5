namespace prireNo.Models;

/// <summary>
/// Settings for the username + password authentication path.
/// The feature is enabled by default.
/// </summary>
public class LocalAuthSettings
{
    /// <summary>
    /// Only an explicit false turns it off; an unset value stays enabled.
    /// </summary>
    public bool Enabled { get; set; } = true;
}
