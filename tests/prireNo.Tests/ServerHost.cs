using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using prireNo.Data.Models;

namespace prireNo.Tests;

/// <summary>
/// The real server (Program.CreateHostBuilder + Startup) in-process, on a test database of its own,
/// initialised as Program.Main does before it runs the host.
/// </summary>
public sealed class ServerHost : WebApplicationFactory<Program>
{
    private static int servers;

    public ServerHost(string databaseName)
    {
        Database = new TestDatabase(databaseName);
        // Every server of this test process keeps its task logs in one folder, by task id: give each its own ids.
        using var context = Database.CreateContext();
        context.Database.Migrate();
        context.Database.ExecuteSqlRaw($"ALTER TABLE \"Task\" ALTER COLUMN \"Id\" RESTART WITH {Interlocked.Increment(ref servers) * 1_000_000}");
    }

    public TestDatabase Database { get; }

    protected override void ConfigureWebHost(IWebHostBuilder builder)
    {
        builder.ConfigureAppConfiguration((_, configuration) => configuration.AddInMemoryCollection(new Dictionary<string, string?>
        {
            ["ConnectionStrings:pelvaRia"] = Database.ConnectionString,
            // as the first start generates it: a DPAPI-protected AES-256 key
            ["MasterKey"] = Convert.ToBase64String(ProtectedData.Protect(
                System.Text.Encoding.UTF8.GetBytes(Convert.ToBase64String(System.Security.Cryptography.RandomNumberGenerator.GetBytes(32))),
                null, System.Security.Cryptography.DataProtectionScope.LocalMachine))
        }));
    }

    protected override IHost CreateHost(IHostBuilder builder)
    {
        var host = base.CreateHost(builder);
        Startup.InitializeDatabase(host.Services, host.Services.GetRequiredService<IConfiguration>());
        return host;
    }

    /// <summary>A client signed in as the seeded admin through a personal access token.</summary>
    public Task<HttpClient> CreateAdminClientAsync() => UserClients.AdminClientAsync(this);

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
        Database.Dispose();
    }
}
