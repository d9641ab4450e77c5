using System.ComponentModel.DataAnnotations;
using System.Security.Claims;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using prireNo.Data.Models;
using prireNo.DataProtection;
using prireNo.Filters;
using prireNo.Models;
using prireNo.Models.Directory;
using prireNo.Models.Oidc;
using prireNo.Models.Settings;
using prireNo.Services.AuditLog;
using prireNo.Services.Authorization;
using prireNo.Services.MaintenanceMode;

namespace prireNo.Controllers;

/// <summary>
/// Server settings: maintenance mode, the SMTP server (with a test e-mail), sign-in methods and the session lifetime.
/// SMTP settings live in the "smtp" Configuration row with their secrets encrypted; the sign-in and session settings
/// live in appsettings.json, where the program reads them at start.
/// </summary>
[ApiController]
[Route("api/[controller]")]
public class SettingsController : ControllerBase
{
    private const string SmtpConfigurationKey = "smtp";

    private static readonly JsonSerializerOptions JsonOptions = new()
    {
        PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
        PropertyNameCaseInsensitive = true
    };

    private readonly pelvariaContext _context;
    private readonly IConfiguration _configuration;
    private readonly IMaintenanceModeService _maintenanceMode;
    private readonly IAuditLogService _auditLog;
    private readonly IPermissionService _permissionService;

    public SettingsController(pelvariaContext context, IConfiguration configuration, IMaintenanceModeService maintenanceMode, IAuditLogService auditLog, IPermissionService permissionService)
    {
        _context = context;
        _configuration = configuration;
        _maintenanceMode = maintenanceMode;
        _auditLog = auditLog;
        _permissionService = permissionService;
    }

    private async Task<bool> RequireSystemAdmin()
    {
        var userId = User.FindFirstValue(ClaimTypes.NameIdentifier);
        return userId != null && await _permissionService.IsSystemAdministratorAsync(userId);
    }

    [HttpGet("maintenance-mode")]
    [ProducesResponseType(200)]
    public async Task<ActionResult<MaintenanceModeDto>> GetMaintenanceMode()
    {
        return await _maintenanceMode.GetAsync();
    }

    [HttpPut("maintenance-mode")]
    [AllowDuringMaintenance]
    [ProducesResponseType(200)]
    public async Task<ActionResult<MaintenanceModeDto>> PutMaintenanceMode([FromBody] MaintenanceModeDto model)
    {
        if (!await RequireSystemAdmin())
            return Forbid();

        await _maintenanceMode.SetAsync(model.Enabled, User.Identity?.Name, model.Message);
        await _auditLog.LogAsync("Updated", "Settings", "maintenance-mode", "Maintenance mode", new { model.Enabled, model.Message });
        return await _maintenanceMode.GetAsync();
    }

    /// <summary>
    /// Returns the SMTP settings without their secrets.
    /// </summary>
    [HttpGet("smtp")]
    [ProducesResponseType(200)]
    public async Task<ActionResult<SmtpSettings>> GetSmtp()
    {
        if (!await RequireSystemAdmin())
            return Forbid();

        var row = await _context.Configurations.AsNoTracking().FirstOrDefaultAsync(x => x.Item == SmtpConfigurationKey);
        var settings = row != null ? JsonSerializer.Deserialize<SmtpSettings>(row.Json, JsonOptions) ?? new SmtpSettings() : new SmtpSettings();
        settings.Password = null;
        settings.OAuthClientSecret = null;
        return settings;
    }

    /// <summary>
    /// Saves the SMTP settings, encrypting the password and the OAuth client secret; an empty secret keeps the stored one.
    /// </summary>
    [HttpPut("smtp")]
    [ProducesResponseType(200)]
    public async Task<ActionResult> PutSmtp([FromBody] SmtpSettings model)
    {
        if (!await RequireSystemAdmin())
            return Forbid();

        var row = await _context.Configurations.FirstOrDefaultAsync(x => x.Item == SmtpConfigurationKey);
        var stored = row != null ? JsonSerializer.Deserialize<SmtpSettings>(row.Json, JsonOptions) : null;

        if (!string.IsNullOrEmpty(model.Password) || !string.IsNullOrEmpty(model.OAuthClientSecret))
        {
            var encryptionService = CreateEncryptionService();
            if (!string.IsNullOrEmpty(model.Password))
                model.Password = EncryptField(encryptionService, model.Password);
            if (!string.IsNullOrEmpty(model.OAuthClientSecret))
                model.OAuthClientSecret = EncryptField(encryptionService, model.OAuthClientSecret);
        }
        if (string.IsNullOrEmpty(model.Password))
            model.Password = stored?.Password;
        if (string.IsNullOrEmpty(model.OAuthClientSecret))
            model.OAuthClientSecret = stored?.OAuthClientSecret;

        var json = JsonSerializer.Serialize(model, JsonOptions);
        if (row == null)
            _context.Configurations.Add(new Configuration { Item = SmtpConfigurationKey, Json = json });
        else
            row.Json = json;
        await _context.SaveChangesAsync();

        await _auditLog.LogAsync("Updated", "Settings", SmtpConfigurationKey, "SMTP settings", new { model.Host, model.Port, model.UseSsl, model.Username, model.FromAddress, model.AuthMode });
        return Ok();
    }

    /// <summary>
    /// Queues a "TestEmail" task; the test e-mail worker sends it with the saved SMTP settings.
    /// </summary>
    [HttpPost("smtp/test")]
    [ProducesResponseType(200)]
    public async Task<ActionResult<int>> PostTestEmail([Required] string emailAddress)
    {
        if (!await RequireSystemAdmin())
            return Forbid();

        var task = new Data.Models.Task
        {
            Name = "TestEmail",
            Description = $"Send a test e-mail to {emailAddress}",
            Json = JsonSerializer.Serialize(new { emailAddress }),
            Queued = DateTimeOffset.UtcNow,
            State = "Queued"
        };
        _context.Tasks.Add(task);
        await _context.SaveChangesAsync();

        await _auditLog.LogAsync("Created", "Task", task.Id.ToString(), task.Description);
        return task.Id;
    }

    /// <summary>
    /// Returns the sign-in methods (local accounts, directory, OpenID Connect) without the OIDC client secret.
    /// </summary>
    [HttpGet("authentication")]
    [ProducesResponseType(200)]
    public async Task<ActionResult<AuthenticationSettingsDto>> GetAuthentication()
    {
        if (!await RequireSystemAdmin())
            return Forbid();

        var settings = new AuthenticationSettingsDto
        {
            LocalEnabled = _configuration.GetSection("LocalAuthSettings").Get<LocalAuthSettings>()?.Enabled ?? true,
            Directory = _configuration.GetSection(DirectorySettings.SectionName).Get<DirectorySettingsDto>() ?? new DirectorySettingsDto(),
            Oidc = _configuration.GetSection(OidcSettings.SectionName).Get<OidcSettingsDto>() ?? new OidcSettingsDto()
        };
        settings.Oidc.ClientSecret = null;
        return settings;
    }

    /// <summary>
    /// Saves the sign-in methods to appsettings.json; an empty OIDC client secret keeps the stored one. They take effect at the next start.
    /// </summary>
    [HttpPut("authentication")]
    [ProducesResponseType(200)]
    public async Task<ActionResult> PutAuthentication([FromBody] AuthenticationSettingsDto model)
    {
        if (!await RequireSystemAdmin())
            return Forbid();

        if (string.IsNullOrEmpty(model.Oidc.ClientSecret))
            model.Oidc.ClientSecret = _configuration["OidcSettings:ClientSecret"];

        SaveAppSettings(new Dictionary<string, object>
        {
            ["LocalAuthSettings"] = new LocalAuthSettings { Enabled = model.LocalEnabled },
            [DirectorySettings.SectionName] = model.Directory,
            [OidcSettings.SectionName] = model.Oidc
        });

        await _auditLog.LogAsync("Updated", "Settings", "authentication", "Authentication settings",
            new { model.LocalEnabled, DirectoryEnabled = model.Directory.Enabled, OidcEnabled = model.Oidc.Enabled, model.Oidc.Authority });
        return Ok();
    }

    [HttpGet("session")]
    [ProducesResponseType(200)]
    public async Task<ActionResult<SessionSettingsDto>> GetSession()
    {
        if (!await RequireSystemAdmin())
            return Forbid();

        return _configuration.GetSection("SessionSettings").Get<SessionSettingsDto>() ?? new SessionSettingsDto();
    }

    /// <summary>
    /// Saves the sign-in session's lifetime to appsettings.json; it takes effect at the next start.
    /// </summary>
    [HttpPut("session")]
    [ProducesResponseType(200)]
    public async Task<ActionResult> PutSession([FromBody] SessionSettingsDto model)
    {
        if (!await RequireSystemAdmin())
            return Forbid();

        SaveAppSettings(new Dictionary<string, object> { ["SessionSettings"] = model });

        await _auditLog.LogAsync("Updated", "Settings", "session", "Session settings", model);
        return Ok();
    }

    /// <summary>
    /// Writes the given sections into the server's appsettings.json, keeping their other keys, and reloads the configuration.
    /// </summary>
    private void SaveAppSettings(Dictionary<string, object> sections)
    {
        var appSettingsPath = Path.Combine(AppContext.BaseDirectory, "appsettings.json");
        var settingsObj = JsonNode.Parse(System.IO.File.ReadAllText(appSettingsPath), documentOptions: new JsonDocumentOptions
        {
            CommentHandling = JsonCommentHandling.Skip
        })!;

        foreach (var (name, value) in sections)
        {
            var section = settingsObj[name] as JsonObject ?? new JsonObject();
            foreach (var (key, node) in JsonSerializer.SerializeToNode(value)!.AsObject())
            {
                section[key] = node?.DeepClone();
            }
            settingsObj[name] = section;
        }

        System.IO.File.WriteAllText(appSettingsPath, settingsObj.ToJsonString(new JsonSerializerOptions { WriteIndented = true }));
        (_configuration as IConfigurationRoot)?.Reload();
    }

    /// <summary>
    /// Creates an <see cref="EncryptionService"/> from the DPAPI-protected master key in the configuration.
    /// </summary>
    private EncryptionService CreateEncryptionService()
    {
        var encryptedMasterKey = _configuration.GetValue<string>("MasterKey", "");
        var base64Key = DataProtectionUtility.DecryptMasterKeyViaDPAPI(encryptedMasterKey);
        return new EncryptionService(Convert.FromBase64String(base64Key));
    }

    /// <summary>
    /// Encrypts a settings field and stores it as "cipherText|IV".
    /// </summary>
    private static string EncryptField(EncryptionService encryptionService, string plaintext)
    {
        var iv = encryptionService.GenerateIV();
        var cipherText = encryptionService.Encrypt(plaintext, iv);
        return $"{cipherText}|{iv}";
    }

    /// <summary>
    /// Decrypts a settings field stored encrypted as "cipherText|IV".
    /// </summary>
    public static string DecryptField(EncryptionService encryptionService, string encryptedWithIv)
    {
        var parts = encryptedWithIv.Split('|');
        return encryptionService.Decrypt(parts[0], parts[1]);
    }
}
