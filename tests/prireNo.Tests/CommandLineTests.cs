using System.Net;
using System.Text.RegularExpressions;
using prireNo.Services;

namespace prireNo.Tests;

public sealed class FirstStartFixture : IDisposable
{
    public ServerProcess Server { get; } = new("prireno_tests_command_line");

    public string PlaintextConnectionString { get; private set; } = "";

    public string FirstStartOutput { get; private set; } = "";

    public bool FirstStartAnsweredUnauthorized { get; private set; }

    /// <summary>The server's first start, stopped once its API answers; done once for all the tests of the class.</summary>
    public async Task<string> FirstStartAsync()
    {
        if (FirstStartOutput == "")
        {
            PlaintextConnectionString = Server.Settings["ConnectionStrings"]!["pelvaRia"]!.GetValue<string>();
            var (process, output, address) = await Server.StartAsync();
            using (process)
            {
                using var client = new HttpClient { BaseAddress = address };
                FirstStartAnsweredUnauthorized = (await client.GetAsync("/api/Environment")).StatusCode == HttpStatusCode.Unauthorized;
                process.Kill();
                process.WaitForExit();
            }
            lock (output) FirstStartOutput = output.ToString();
        }
        return FirstStartOutput;
    }

    public void Dispose() => Server.Dispose();
}

public class CommandLineTests : IClassFixture<FirstStartFixture>
{
    private readonly FirstStartFixture fixture;

    public CommandLineTests(FirstStartFixture fixture) => this.fixture = fixture;

    private ServerProcess Server => fixture.Server;

    [Fact]
    public async Task FirstStartGeneratesKeysAndEncryptsSettingsAndSecondStartReusesThem()
    {
        var firstOutput = await fixture.FirstStartAsync();
        Assert.True(fixture.FirstStartAnsweredUnauthorized);
        Assert.Matches("Certificate thumbprint: [0-9A-F]{40}", firstOutput);
        Assert.Contains("pelvaRia master key generated and saved to appsettings.json.", firstOutput);
        Assert.Contains("User name: admin", firstOutput);
        var settings = Server.Settings;
        Assert.False(string.IsNullOrEmpty(settings["MasterKey"]!.GetValue<string>()));
        var connectionString = settings["ConnectionStrings"]!["pelvaRia"]!.GetValue<string>();
        Assert.True(ConnectionStringProtection.IsProtected(connectionString));

        var (process, output, address) = await Server.StartAsync();
        using (process)
        {
            using var client = new HttpClient { BaseAddress = address };
            Assert.Equal(HttpStatusCode.Unauthorized, (await client.GetAsync("/api/Environment")).StatusCode);
            Assert.Equal(HttpStatusCode.OK, (await client.GetAsync("/swagger/v1/swagger.json")).StatusCode);
            process.Kill();
            process.WaitForExit();
        }
        lock (output)
        {
            Assert.DoesNotContain("first time", output.ToString());
            Assert.DoesNotContain("User name: admin", output.ToString());
        }
        Assert.Equal(settings.ToJsonString(), Server.Settings.ToJsonString());
    }

    [Fact]
    public async Task ReplaceCertificateGeneratesANewOneThatTheServerThenUses()
    {
        var adminPassword = Regex.Match(await fixture.FirstStartAsync(), "Password: (\\S+)").Groups[1].Value;
        var first = Server.Run("-replace-certificate");
        var second = Server.Run("-replace-certificate");

        Assert.Equal(0, first.ExitCode);
        var thumbprints = new[] { first.Output, second.Output }
            .Select(output => Regex.Match(output, "New certificate thumbprint: ([0-9A-F]{40})").Groups[1].Value).ToList();
        Assert.All(thumbprints, thumbprint => Assert.NotEmpty(thumbprint));
        Assert.NotEqual(thumbprints[0], thumbprints[1]);
        var store = Path.Combine(Server.Folder, "home", ".dotnet", "corefx", "cryptography", "x509stores", "pelvaria");
        Assert.Equal([thumbprints[1] + ".pfx"], Directory.GetFiles(store).Select(Path.GetFileName));

        var (process, _, address) = await Server.StartAsync();
        using (process)
        {
            using var client = new HttpClient { BaseAddress = address };
            Assert.Equal(200, await UserClients.LoginAsync(client, "admin", adminPassword).Code());
            Assert.Equal(thumbprints[1], (await client.GetJsonAsync("/api/Certificates/pelvaria")).Text("thumbprint"));
            process.Kill();
        }
    }

    [Fact]
    public async Task MasterKeyIsGeneratedSetAndExportedOnlyToAnAdministratorAtAConsole()
    {
        var adminPassword = Regex.Match(await fixture.FirstStartAsync(), "Password: (\\S+)").Groups[1].Value;

        var generated = Server.Run("-generate-master-key -print-plaintext");
        Assert.Equal(0, generated.ExitCode);
        Assert.Equal(32, Convert.FromBase64String(generated.Output).Length);
        Assert.Contains("The plaintext master key follows on stdout.", generated.Error);
        Assert.Equal(generated.Output, ExportMasterKey(adminPassword));

        var key = Convert.ToBase64String(System.Security.Cryptography.RandomNumberGenerator.GetBytes(32));
        Assert.Equal(0, Server.Run("-set-master-key", key + "\n").ExitCode);
        Assert.Equal(key, ExportMasterKey(adminPassword));

        Assert.Equal(3, Server.Run("-set-master-key", "not a key!").ExitCode);
        Assert.Equal(3, Server.Run("-set-master-key", Convert.ToBase64String(new byte[16])).ExitCode);
        Assert.Equal(key, ExportMasterKey(adminPassword));

        Assert.Equal(2, Server.Run("-get-master-key", "admin\n").ExitCode);
        var wrongPassword = Server.RunInteractive("-get-master-key", ("username: ", "admin"), ("password: ", "wrong"));
        Assert.Equal(9, wrongPassword.ExitCode);
        var wrongPhrase = Server.RunInteractive("-get-master-key", ("username: ", "admin"), ("password: ", adminPassword), ("confirm: ", "yes"));
        Assert.Equal(3, wrongPhrase.ExitCode);
        Assert.DoesNotContain(key, wrongPhrase.Terminal);
    }

    [Fact]
    public async Task SetConnectionStringStoresItProtectedAndRefusesOneWithoutDatabase()
    {
        await fixture.FirstStartAsync();

        Assert.Equal(3, Server.Run("-set-connection-string", "Server=127.0.0.1;Port=5432").ExitCode);
        Assert.Equal(2, Server.Run("-set-connection-string", "").ExitCode);
        var result = Server.Run("-set-connection-string", fixture.PlaintextConnectionString);

        Assert.Equal(0, result.ExitCode);
        var stored = Server.Settings["ConnectionStrings"]!["pelvaRia"]!.GetValue<string>();
        Assert.True(ConnectionStringProtection.IsProtected(stored));
        Assert.DoesNotContain("Password", stored);
        // the server starts from it
        var (process, _, _) = await Server.StartAsync();
        using (process)
        {
            process.Kill();
        }
    }

    private string ExportMasterKey(string adminPassword)
    {
        var (exitCode, terminal) = Server.RunInteractive("-get-master-key",
            ("username: ", "admin"), ("password: ", adminPassword), ("confirm: ", "export master key"));
        Assert.Equal(0, exitCode);
        return terminal.TrimEnd().Split('\n')[^1].Split(' ')[^1].Trim();
    }
}
