using System.Text.Json;
using System.Text.Json.Nodes;

namespace prireNo.Services;

/// <summary>
/// Reads the server's settings from the appsettings.json beside the executable.
/// </summary>
public static class ServerConfigurationService
{
    /// <summary>The DPAPI-protected master key, or null when none has been generated yet.</summary>
    public static string? GetServerMasterKey()
    {
        var appSettingsPath = Path.Combine(AppContext.BaseDirectory, "appsettings.json");
        if (!File.Exists(appSettingsPath)) return null;
        var settings = JsonNode.Parse(File.ReadAllText(appSettingsPath), documentOptions: new JsonDocumentOptions
        {
            CommentHandling = JsonCommentHandling.Skip
        });
        return settings?["MasterKey"]?.GetValue<string>();
    }
}
