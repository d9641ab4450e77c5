using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

namespace prireNo.Tests;

/// <summary>
/// The real server (Program.CreateHostBuilder + Startup) in-process, on a test database of its own,
/// initialised as Program.Main does before it runs the host.
/// </summary>
public sealed class ServerHost : WebApplicationFactory<Program>
{
    public ServerHost(string databaseName)
    {
        Database = new TestDatabase(databaseName);
    }

    public TestDatabase Database { get; }

    protected override void ConfigureWebHost(IWebHostBuilder builder)
    {
        builder.ConfigureAppConfiguration((_, configuration) => configuration.AddInMemoryCollection(new Dictionary<string, string?>
        {
            ["ConnectionStrings:pelvaRia"] = Database.ConnectionString
        }));
    }

    protected override IHost CreateHost(IHostBuilder builder)
    {
        var host = base.CreateHost(builder);
        Startup.InitializeDatabase(host.Services, host.Services.GetRequiredService<IConfiguration>());
        return host;
    }

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
        Database.Dispose();
    }
}
