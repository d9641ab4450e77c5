using System.Net;
using System.Net.Http.Json;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Configuration;
using pelvaRia.Oidc;
using Task = System.Threading.Tasks.Task;

namespace prireNo.Tests;

/// <summary>The server with local, directory (stand-in file) and OIDC (stand-in provider) sign-in enabled.</summary>
public sealed class SignInHost : IAsyncLifetime
{
    private readonly ServerHost server = new("prireno_tests_i6_signin");
    private WebApplication provider = null!;

    public string DirectoryFile { get; } = Path.GetTempFileName();
    public WebApplicationFactory<Program> Host { get; private set; } = null!;

    public async Task InitializeAsync()
    {
        var hash = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes("Dir-pass1")));
        File.WriteAllText(DirectoryFile, $$"""{ "users": [ { "name": "jdoe", "passwordSha256": "{{hash}}", "displayName": "Jane Doe", "email": "jdoe@corp.example", "groups": ["Deployers"] } ] }""");
        provider = OidcProvider.Build(["--urls", "http://127.0.0.1:0", "--ClientId", "pelvaria", "--ClientSecret", "s3cret", "--UserName", "sso.user", "--Email", "sso@corp.example", "--DisplayName", "Sso User"]);
        await provider.StartAsync();
        Host = server.WithWebHostBuilder(builder => builder.ConfigureAppConfiguration((_, configuration) => configuration.AddInMemoryCollection(new Dictionary<string, string?>
        {
            ["DirectorySettings:Enabled"] = "true",
            ["DirectorySettings:AuthDomain"] = "corp.example",
            ["DirectorySettings:GroupTeamMappings:Deployers"] = "Ops",
            ["DirectorySettings:DirectoryFile"] = DirectoryFile,
            ["OidcSettings:Enabled"] = "true",
            ["OidcSettings:Authority"] = provider.Urls.First(),
            ["OidcSettings:ClientId"] = "pelvaria",
            ["OidcSettings:ClientSecret"] = "s3cret",
            ["OidcSettings:DisplayName"] = "Corporate SSO",
            ["OidcSettings:RequireHttpsMetadata"] = "false"
        })));
    }

    public async Task DisposeAsync()
    {
        Host.Dispose();
        server.Dispose();
        await provider.DisposeAsync();
        File.Delete(DirectoryFile);
    }
}

// The "auth" rate limit (10 a minute from one address) covers every login here: keep their number below it.
public class SignInTests(SignInHost fixture) : IClassFixture<SignInHost>
{
    private readonly WebApplicationFactory<Program> host = fixture.Host;

    private static async Task<JsonElement> JsonAsync(HttpResponseMessage response) => await response.Content.ReadFromJsonAsync<JsonElement>();

    [Fact]
    public async Task LocalSignInGivesACookieSession()
    {
        await UserClients.CreateUserAsync(await UserClients.AdminClientAsync(host), "bob");
        var client = host.CreateClient();

        Assert.Equal(HttpStatusCode.BadRequest, (await UserClients.LoginAsync(client, "", "x")).StatusCode);
        var login = await UserClients.LoginAsync(client, "bob");
        Assert.Equal("bob", (await JsonAsync(login)).GetProperty("username").GetString());
        Assert.Equal("bob", (await JsonAsync(await client.GetAsync("/api/Users/whoami"))).GetProperty("username").GetString());
    }

    [Fact]
    public async Task ExternalSignInRunsThroughTheProvider()
    {
        var client = host.CreateClient(new WebApplicationFactoryClientOptions { BaseAddress = new Uri("https://localhost"), AllowAutoRedirect = false });
        Assert.Equal("/?error=external-login-failed", (await client.GetAsync("/api/Auth/external-login-callback")).Headers.Location!.OriginalString);

        var challenge = await client.GetAsync("/api/Auth/external-login?returnUrl=/projects");
        using var browser = new HttpClient();
        var form = await browser.GetStringAsync(challenge.Headers.Location);
        string Field(string name) => WebUtility.HtmlDecode(Regex.Match(form, $"name=\"{name}\" value=\"([^\"]*)\"").Groups[1].Value);
        var signIn = await client.PostAsync("/signin-oidc", new FormUrlEncodedContent(new Dictionary<string, string> { ["code"] = Field("code"), ["state"] = Field("state") }));
        var callback = await client.GetAsync(signIn.Headers.Location);

        Assert.Equal("/projects", callback.Headers.Location!.OriginalString);
        var me = await JsonAsync(await client.GetAsync("/api/Users/whoami"));
        Assert.Equal(("sso.user", "Sso User", "sso@corp.example", 2), (me.GetProperty("username").GetString(), me.GetProperty("displayName").GetString(), me.GetProperty("email").GetString(), me.GetProperty("authenticationSource").GetInt32()));
    }

    [Fact]
    public async Task SignOutEndsTheSession()
    {
        await UserClients.CreateUserAsync(await UserClients.AdminClientAsync(host), "carol");
        var client = host.CreateClient();
        await UserClients.LoginAsync(client, "carol");

        Assert.Equal(HttpStatusCode.OK, (await client.PostAsync("/api/Auth/logout", null)).StatusCode);
        Assert.False((await JsonAsync(await client.GetAsync("/api/Auth/status"))).GetProperty("authenticated").GetBoolean());
    }

    [Fact]
    public async Task ConfigNamesTheEnabledSignInMethods()
    {
        var config = await JsonAsync(await host.CreateClient().GetAsync("/api/Auth/config"));
        Assert.Equal("""{"localEnabled":true,"directoryEnabled":true,"oidcEnabled":true,"oidcDisplayName":"Corporate SSO"}""", config.GetRawText());
    }

    [Fact]
    public async Task StatusTellsWhetherTheCallerIsSignedIn()
    {
        Assert.False((await JsonAsync(await host.CreateClient().GetAsync("/api/Auth/status"))).GetProperty("authenticated").GetBoolean());
        var status = await JsonAsync(await (await UserClients.AdminClientAsync(host)).GetAsync("/api/Auth/status"));
        Assert.Equal("admin", status.GetProperty("username").GetString());
    }

    [Fact]
    public async Task PermissionsShowTheCallersRoles()
    {
        Assert.Equal(HttpStatusCode.Unauthorized, (await host.CreateClient().GetAsync("/api/Auth/permissions")).StatusCode);
        var permissions = await JsonAsync(await (await UserClients.AdminClientAsync(host)).GetAsync("/api/Auth/permissions"));
        Assert.True(permissions.GetProperty("isSystemAdministrator").GetBoolean());
        Assert.Equal(["SystemAdministrator", "SystemManager"], permissions.GetProperty("globalRoles").EnumerateArray().Select(r => r.GetString()).Order());
    }

    [Fact]
    public async Task ChangePasswordNeedsTheCurrentOne()
    {
        var client = await UserClients.TokenClientAsync(host, await UserClients.CreateUserAsync(await UserClients.AdminClientAsync(host), "dave"));

        var wrong = await client.PostAsJsonAsync("/api/Auth/change-password", new { currentPassword = "nope", newPassword = "New-pass2" });
        Assert.Equal("Unable to change password.", (await JsonAsync(wrong)).GetProperty("title").GetString());
        Assert.Equal(HttpStatusCode.OK, (await client.PostAsJsonAsync("/api/Auth/change-password", new { currentPassword = UserClients.Password, newPassword = "New-pass2" })).StatusCode);
    }

    [Fact]
    public async Task WhoAmIShowsTheCallersProfile()
    {
        Assert.Equal(HttpStatusCode.Unauthorized, (await host.CreateClient().GetAsync("/api/Users/whoami")).StatusCode);
        var me = await JsonAsync(await (await UserClients.AdminClientAsync(host)).GetAsync("/api/Users/whoami"));
        Assert.Equal(("admin", "Administrator"), (me.GetProperty("username").GetString(), me.GetProperty("displayName").GetString()));
    }

    [Fact]
    public async Task DirectorySignInCreatesTheUserAndSyncsMappedTeams()
    {
        var admin = await UserClients.AdminClientAsync(host);
        var team = await JsonAsync(await admin.PostAsJsonAsync("/api/Teams", new { name = "Ops" }));
        var client = host.CreateClient();

        Assert.Equal(HttpStatusCode.Unauthorized, (await UserClients.LoginAsync(client, "jdoe", "wrong")).StatusCode);
        Assert.Equal(HttpStatusCode.OK, (await UserClients.LoginAsync(client, "JDOE", "Dir-pass1")).StatusCode);
        var me = await JsonAsync(await client.GetAsync("/api/Users/whoami"));
        Assert.Equal(("jdoe", "Jane Doe", 1), (me.GetProperty("username").GetString(), me.GetProperty("displayName").GetString(), me.GetProperty("authenticationSource").GetInt32()));
        var members = (await JsonAsync(await admin.GetAsync($"/api/Teams/{team.GetProperty("id")}"))).GetProperty("members");
        Assert.Equal("jdoe", members.EnumerateArray().Single().GetProperty("username").GetString());

        // an unreadable directory stands for an unreachable domain controller
        File.Move(fixture.DirectoryFile, fixture.DirectoryFile + ".off");
        try
        {
            Assert.Equal(HttpStatusCode.ServiceUnavailable, (await UserClients.LoginAsync(host.CreateClient(), "jdoe", "Dir-pass1")).StatusCode);
        }
        finally
        {
            File.Move(fixture.DirectoryFile + ".off", fixture.DirectoryFile);
        }
    }
}
