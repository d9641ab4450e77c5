using System.IO.Compression;
using System.Net;
using System.Net.Http.Json;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Options;
using prireNo.BackgroundWorkers.AuditLogArchive;
using prireNo.BackgroundWorkers.TestEmail;
using prireNo.Data.Models;
using prireNo.Services.AccessToken;
using Task = System.Threading.Tasks.Task;

namespace prireNo.Tests;

public class AdministrationTests : IDisposable
{
    private readonly ServerHost server = new("prireno_tests_i11_admin");

    public void Dispose() => server.Dispose();

    private static async Task<JsonElement> Json(HttpResponseMessage response)
    {
        Assert.True(response.IsSuccessStatusCode, $"{(int)response.StatusCode} {await response.Content.ReadAsStringAsync()}");
        return await response.Content.ReadFromJsonAsync<JsonElement>();
    }

    /// <summary>Runs a hosted worker's cycle now, as a start of the server does.</summary>
    private static async Task RunWorkerCycleAsync<TWorker>(IServiceProvider services) where TWorker : BackgroundService
    {
        var worker = services.GetServices<IHostedService>().OfType<TWorker>().Single();
        await worker.StopAsync(CancellationToken.None);
        await worker.StartAsync(CancellationToken.None);
    }

    private static async Task WaitUntil(Func<bool> condition)
    {
        for (var i = 0; i < 100 && !condition(); i++) await Task.Delay(200);
        Assert.True(condition());
    }

    [Fact]
    public async Task MaintenanceModeBlocksOtherUsersWritesButNotReadsAdministratorsOrTheToggleAndIsAudited()
    {
        var admin = await server.CreateAdminClientAsync();
        var viewer = await UserClients.CreateUserClientAsync(server, "viewer", null);

        var state = await Json(await admin.PutAsJsonAsync("/api/Settings/maintenance-mode", new { enabled = true, message = "Upgrade" }));
        Assert.True(state.GetProperty("enabled").GetBoolean());
        Assert.Equal("admin", state.GetProperty("enabledByUsername").GetString());

        var blocked = await viewer.PutAsJsonAsync("/api/Settings/session", new { sessionTimeoutMinutes = 60 });
        Assert.Equal(HttpStatusCode.ServiceUnavailable, blocked.StatusCode);
        Assert.True((await blocked.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("maintenanceMode").GetBoolean());
        Assert.Equal("Upgrade", (await Json(await viewer.GetAsync("/api/Settings/maintenance-mode"))).GetProperty("message").GetString());
        // the toggle carries [AllowDuringMaintenance]: a non-administrator meets its own permission check, not the 503
        Assert.Equal(HttpStatusCode.Forbidden, (await viewer.PutAsJsonAsync("/api/Settings/maintenance-mode", new { enabled = false })).StatusCode);
        Assert.Equal(HttpStatusCode.OK, (await admin.PutAsJsonAsync("/api/Settings/smtp", new { host = "127.0.0.1", port = 25 })).StatusCode);

        Assert.False((await Json(await admin.PutAsJsonAsync("/api/Settings/maintenance-mode", new { enabled = false }))).GetProperty("enabled").GetBoolean());

        // J97: the audit log shows both toggles; page 0 and non-managers are refused
        var page = await Json(await admin.GetAsync("/api/AuditLog?pageNumber=1&entityType=Settings&entityId=maintenance-mode&userName=adm"));
        Assert.Equal(2, page.GetProperty("totalRecords").GetInt32());
        Assert.Equal(HttpStatusCode.BadRequest, (await admin.GetAsync("/api/AuditLog?pageNumber=0")).StatusCode);
        Assert.Equal(HttpStatusCode.Forbidden, (await viewer.GetAsync("/api/AuditLog?pageNumber=1")).StatusCode);
    }

    [Fact]
    public async Task ArchiveWorkerMovesEntriesOlderThan90DaysIntoAFileThatListsDownloadsAndDeletes()
    {
        var archives = Path.Combine(AppContext.BaseDirectory, "Archives", "AuditLog");
        var fileName = $"audit-log-archive-{DateTime.UtcNow:yyyy-MM-dd}.jsonl.gz";
        File.Delete(Path.Combine(archives, fileName));
        _ = server.Services;
        using (var context = server.Database.CreateContext())
        {
            context.AuditLog.AddRange(
                new AuditLogEntry { Timestamp = DateTimeOffset.UtcNow.AddDays(-91), Action = "Deleted", EntityType = "Project", EntityId = "old" },
                new AuditLogEntry { Timestamp = DateTimeOffset.UtcNow.AddDays(-89), Action = "Deleted", EntityType = "Project", EntityId = "recent" });
            await context.SaveChangesAsync();
        }

        await RunWorkerCycleAsync<AuditLogArchiveWorker>(server.Services);
        await WaitUntil(() =>
        {
            using var c = server.Database.CreateContext();
            var states = c.Tasks.Where(t => t.Name == "AuditLogArchive").Select(t => t.State).ToList();
            return c.AuditLog.Count() == 1 && states.Contains("Queued") && !states.Contains("InProgress");
        });
        using (var context = server.Database.CreateContext())
        {
            Assert.Equal("recent", context.AuditLog.Single().EntityId);
            Assert.Contains(context.Tasks.ToList(), t => t.Name == "AuditLogArchive" && t.State == "Success");
            Assert.Contains(context.Tasks.ToList(), t => t.Name == "AuditLogArchive" && t.State == "Queued");
        }

        var admin = await server.CreateAdminClientAsync();
        var list = await Json(await admin.GetAsync("/api/AuditLogArchive?pageNumber=1"));
        Assert.Equal(fileName, list.GetProperty("data")[0].GetProperty("fileName").GetString());
        Assert.Equal(HttpStatusCode.BadRequest, (await admin.GetAsync("/api/AuditLogArchive?pageNumber=0")).StatusCode);

        var download = await admin.GetAsync($"/api/AuditLogArchive/download?fileName={fileName}");
        using var reader = new StreamReader(new GZipStream(await download.Content.ReadAsStreamAsync(), CompressionMode.Decompress));
        var lines = (await reader.ReadToEndAsync()).Split('\n', StringSplitOptions.RemoveEmptyEntries);
        Assert.Equal("old", JsonDocument.Parse(lines.Single()).RootElement.GetProperty("entityId").GetString());
        Assert.Equal(HttpStatusCode.BadRequest, (await admin.GetAsync("/api/AuditLogArchive/download?fileName=../appsettings.json")).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await admin.GetAsync("/api/AuditLogArchive/download?fileName=audit-log-archive-2000-01-01.jsonl.gz")).StatusCode);

        var invalid = new HttpRequestMessage(HttpMethod.Delete, "/api/AuditLogArchive") { Content = JsonContent.Create(new[] { "notes.txt" }) };
        Assert.Equal(HttpStatusCode.BadRequest, (await admin.SendAsync(invalid)).StatusCode);
        var delete = new HttpRequestMessage(HttpMethod.Delete, "/api/AuditLogArchive") { Content = JsonContent.Create(new[] { fileName }) };
        Assert.Equal(HttpStatusCode.OK, (await admin.SendAsync(delete)).StatusCode);
        Assert.Equal(0, (await Json(await admin.GetAsync("/api/AuditLogArchive?pageNumber=1"))).GetProperty("totalRecords").GetInt32());
    }

    [Fact]
    public async Task DiagnosticsShowTheServerAndItsLogsToAdministratorsOnly()
    {
        var admin = await server.CreateAdminClientAsync();
        var viewer = await UserClients.CreateUserClientAsync(server, "viewer", null);

        var diagnostics = await Json(await admin.GetAsync("/api/Diagnostics"));
        Assert.Equal(2, diagnostics.GetProperty("userCount").GetInt32());
        var logFile = diagnostics.GetProperty("logFiles")[0].GetString();
        Assert.Single((await Json(await admin.GetAsync($"/api/Diagnostics/logs/{logFile}?lines=1"))).EnumerateArray());

        Assert.Equal(HttpStatusCode.BadRequest, (await admin.GetAsync("/api/Diagnostics/logs/appsettings.json")).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await admin.GetAsync("/api/Diagnostics/logs/pelvaRia_server_log_19990101.txt")).StatusCode);
        Assert.Equal(HttpStatusCode.Forbidden, (await viewer.GetAsync("/api/Diagnostics")).StatusCode);
    }

    [Fact]
    public async Task LicenceNotSignedByTheVendorIsStoredButLeavesTheServerNonCompliant()
    {
        var admin = await server.CreateAdminClientAsync();
        var viewer = await UserClients.CreateUserClientAsync(server, "viewer", null);
        Assert.Equal(HttpStatusCode.NotFound, (await admin.GetAsync("/api/License")).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await admin.GetAsync("/api/License/status")).StatusCode);

        var licence = new { companyName = "Example Ltd", licenseType = "Enterprise", notAfter = DateTime.UtcNow.AddYears(1), maxProjects = 10, signature = "bm90IGEgc2lnbmF0dXJl" };
        Assert.Equal(HttpStatusCode.Forbidden, (await viewer.PutAsJsonAsync("/api/License", licence)).StatusCode);
        Assert.Equal(HttpStatusCode.OK, (await admin.PutAsJsonAsync("/api/License", licence)).StatusCode);

        Assert.Equal("bm90IGEgc2lnbmF0dXJl", (await Json(await admin.GetAsync("/api/License"))).GetProperty("signature").GetString());
        var status = await Json(await viewer.GetAsync("/api/License/status"));
        Assert.False(status.GetProperty("isCompliant").GetBoolean());
        Assert.Equal(10, status.GetProperty("maxProjects").GetInt32());
        Assert.Equal("Example Ltd", status.GetProperty("companyName").GetString());
    }

    [Fact]
    public async Task SmtpSettingsKeepTheirSecretsEncryptedAndTheTestEmailReachesTheServer()
    {
        var protectedKey = Convert.ToBase64String(ProtectedData.Protect(
            Encoding.UTF8.GetBytes(Convert.ToBase64String(RandomNumberGenerator.GetBytes(32))), null, DataProtectionScope.LocalMachine));
        var host = server.WithWebHostBuilder(builder => builder.ConfigureAppConfiguration((_, configuration) =>
            configuration.AddInMemoryCollection(new Dictionary<string, string?> { ["MasterKey"] = protectedKey })));
        var admin = await UserClients.AdminClientAsync(host);

        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var received = RunSmtpSinkAsync(listener);
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        Assert.Equal(HttpStatusCode.OK, (await admin.PutAsJsonAsync("/api/Settings/smtp",
            new { host = "127.0.0.1", port, username = "mailer", password = "s3cret", fromAddress = "pelvaria@example.test" })).StatusCode);
        // an empty password keeps the stored one; reads never show it
        Assert.Equal(HttpStatusCode.OK, (await admin.PutAsJsonAsync("/api/Settings/smtp",
            new { host = "127.0.0.1", port, username = "mailer", password = "", fromAddress = "pelvaria@example.test" })).StatusCode);
        Assert.Equal(JsonValueKind.Null, (await Json(await admin.GetAsync("/api/Settings/smtp"))).GetProperty("password").ValueKind);
        using (var context = server.Database.CreateContext())
        {
            Assert.DoesNotContain("s3cret", context.Configurations.Single(c => c.Item == "smtp").Json);
        }

        Assert.Equal(HttpStatusCode.BadRequest, (await admin.PostAsync("/api/Settings/smtp/test", null)).StatusCode);
        var taskId = (await Json(await admin.PostAsync("/api/Settings/smtp/test?emailAddress=ops@example.test", null))).GetInt32();
        await RunWorkerCycleAsync<TestEmailWorker>(host.Services);
        var transcript = await received.WaitAsync(TimeSpan.FromSeconds(20));
        Assert.Contains("\0mailer\0s3cret", transcript);
        Assert.Contains("RCPT TO:<ops@example.test>", transcript);
        Assert.Contains("Subject: pelvaRia SMTP Test", transcript);
        await WaitUntil(() => { using var c = server.Database.CreateContext(); return c.Tasks.Find(taskId)!.State == "Success"; });

        // a TestEmail task without a recipient fails with the worker's reason
        using (var context = server.Database.CreateContext())
        {
            context.Tasks.Add(new Data.Models.Task { Name = "TestEmail", State = "Queued", Queued = DateTimeOffset.UtcNow });
            await context.SaveChangesAsync();
        }
        await RunWorkerCycleAsync<TestEmailWorker>(host.Services);
        await WaitUntil(() => { using var c = server.Database.CreateContext(); return c.Tasks.Any(t => t.Name == "TestEmail" && t.State == "Failed"); });
        using (var context = server.Database.CreateContext())
        {
            Assert.Equal("No recipient email address found in task arguments.", context.Tasks.Single(t => t.State == "Failed").ErrorDetails);
        }
    }

    /// <summary>A minimal SMTP server for one message, returning the transcript with AUTH PLAIN decoded.</summary>
    private static async Task<string> RunSmtpSinkAsync(TcpListener listener)
    {
        using var client = await listener.AcceptTcpClientAsync();
        listener.Stop();
        using var stream = client.GetStream();
        using var reader = new StreamReader(stream);
        using var writer = new StreamWriter(stream) { AutoFlush = true, NewLine = "\r\n" };
        var transcript = new StringBuilder();
        await writer.WriteLineAsync("220 sink");
        var inData = false;
        while (await reader.ReadLineAsync() is { } line)
        {
            transcript.AppendLine(line);
            if (inData) { if (line == ".") { inData = false; await writer.WriteLineAsync("250 queued"); } continue; }
            var command = line.ToUpperInvariant();
            if (command.StartsWith("EHLO")) await writer.WriteLineAsync("250-sink\r\n250 AUTH PLAIN");
            else if (command.StartsWith("AUTH PLAIN")) { transcript.AppendLine(Encoding.UTF8.GetString(Convert.FromBase64String(line[11..]))); await writer.WriteLineAsync("235 ok"); }
            else if (command.StartsWith("DATA")) { inData = true; await writer.WriteLineAsync("354 go"); }
            else if (command.StartsWith("QUIT")) { await writer.WriteLineAsync("221 bye"); break; }
            else await writer.WriteLineAsync("250 ok");
        }
        return transcript.ToString();
    }

    [Fact]
    public async Task AuthenticationAndSessionSettingsAreSavedToAppSettingsAndReadBackWithoutTheClientSecret()
    {
        var appSettingsPath = Path.Combine(AppContext.BaseDirectory, "appsettings.json");
        var original = await File.ReadAllTextAsync(appSettingsPath);
        try
        {
            // as in a run from the output folder, the configuration is read from the appsettings.json the server writes
            var host = server.WithWebHostBuilder(builder => builder.UseContentRoot(AppContext.BaseDirectory));
            var admin = await UserClients.AdminClientAsync(host);
            Assert.Equal(720, (await Json(await admin.GetAsync("/api/Settings/session"))).GetProperty("sessionTimeoutMinutes").GetInt32());
            Assert.Equal(HttpStatusCode.OK, (await admin.PutAsJsonAsync("/api/Settings/session", new { sessionTimeoutMinutes = 480, slidingExpiration = false })).StatusCode);
            Assert.Equal(HttpStatusCode.OK, (await admin.PutAsJsonAsync("/api/Settings/authentication", new
            {
                localEnabled = true,
                directory = new { enabled = false, groupTeamMappings = new Dictionary<string, string> { ["Ops"] = "Administrators" } },
                oidc = new { enabled = false, authority = "https://sso.example.test", clientId = "pelvaria", clientSecret = "oidc-secret" }
            })).StatusCode);
            Assert.Equal(HttpStatusCode.BadRequest, (await admin.PutAsJsonAsync("/api/Settings/session", new { sessionTimeoutMinutes = "8h" })).StatusCode);

            var session = await Json(await admin.GetAsync("/api/Settings/session"));
            Assert.Equal(480, session.GetProperty("sessionTimeoutMinutes").GetInt32());
            Assert.False(session.GetProperty("slidingExpiration").GetBoolean());
            var authentication = await Json(await admin.GetAsync("/api/Settings/authentication"));
            Assert.Equal("Administrators", authentication.GetProperty("directory").GetProperty("groupTeamMappings").GetProperty("Ops").GetString());
            Assert.Equal("https://sso.example.test", authentication.GetProperty("oidc").GetProperty("authority").GetString());
            Assert.Equal(JsonValueKind.Null, authentication.GetProperty("oidc").GetProperty("clientSecret").ValueKind);

            var saved = JsonDocument.Parse(await File.ReadAllTextAsync(appSettingsPath)).RootElement;
            Assert.Equal("oidc-secret", saved.GetProperty("OidcSettings").GetProperty("ClientSecret").GetString());
            Assert.Equal(480, saved.GetProperty("SessionSettings").GetProperty("SessionTimeoutMinutes").GetInt32());

            // the next start gives the sign-in cookie that lifetime
            var restarted = server.WithWebHostBuilder(builder => builder.UseContentRoot(AppContext.BaseDirectory));
            var cookie = restarted.Services.GetRequiredService<IOptionsMonitor<CookieAuthenticationOptions>>().Get(IdentityConstants.ApplicationScheme);
            Assert.Equal(TimeSpan.FromMinutes(480), cookie.ExpireTimeSpan);
            Assert.False(cookie.SlidingExpiration);
        }
        finally
        {
            await File.WriteAllTextAsync(appSettingsPath, original);
        }
    }
}
