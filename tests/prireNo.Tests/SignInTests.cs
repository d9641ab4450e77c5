using System.Net;
using System.Net.Http.Json;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using prireNo.Data.Models;
using pelvaRia.Oidc;
using static prireNo.Tests.UserClients;
using Task = System.Threading.Tasks.Task;

namespace prireNo.Tests;

/// <summary>The server with local, directory (stand-in file) and OIDC (stand-in provider) sign-in enabled.</summary>
public sealed class SignInHost : IAsyncLifetime
{
    private readonly ServerHost server = new("prireno_tests_i6_signin");
    private WebApplication provider = null!;

    public string DirectoryFile { get; } = Path.GetTempFileName();
    public WebApplicationFactory<Program> Host { get; private set; } = null!;
    public HttpClient Admin { get; private set; } = null!;

    public async Task InitializeAsync()
    {
        var hash = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes("Dir-pass1")));
        File.WriteAllText(DirectoryFile, $$"""
            { "users": [ { "name": "jdoe", "passwordSha256": "{{hash}}", "displayName": "Jane Doe", "email": "jdoe@corp.example", "groups": ["Deployers"] },
              { "name": "lee", "passwordSha256": "{{hash}}", "groups": [] }, { "name": "Kim Lee", "passwordSha256": "{{hash}}", "groups": [] } ] }
            """);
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
        Admin = await AdminClientAsync(Host);
    }

    public async Task DisposeAsync()
    {
        Host.Dispose();
        server.Dispose();
        await provider.DisposeAsync();
        File.Delete(DirectoryFile);
    }
}

// The "auth" rate limit (10 a minute from one address) covers every login here: keep their number within it.
public class SignInTests(SignInHost fixture) : IClassFixture<SignInHost>
{
    private readonly WebApplicationFactory<Program> host = fixture.Host;
    private readonly HttpClient admin = fixture.Admin;

    [Fact]
    public async Task LocalSignInGivesACookieSession()
    {
        await CreateUserAsync(admin, "bob");
        var client = host.CreateClient();

        Assert.Equal(400, await LoginAsync(client, "", "x").Code());
        Assert.Equal("bob", (await LoginAsync(client, "bob").Json()).Text("username"));
        Assert.Equal("bob", (await client.GetJsonAsync("/api/Users/whoami")).Text("username"));
    }

    [Fact]
    public async Task ExternalSignInRunsThroughTheProvider()
    {
        var client = host.CreateClient(new WebApplicationFactoryClientOptions { BaseAddress = new Uri("https://localhost"), AllowAutoRedirect = false });
        Assert.Equal("/?error=external-login-failed", (await client.GetAsync("/api/Auth/external-login-callback")).Headers.Location!.OriginalString);

        async Task<string> SignInThroughProviderAsync()
        {
            var challenge = await client.GetAsync("/api/Auth/external-login?returnUrl=/projects");
            using var browser = new HttpClient();
            var form = await browser.GetStringAsync(challenge.Headers.Location);
            string Field(string name) => WebUtility.HtmlDecode(Regex.Match(form, $"name=\"{name}\" value=\"([^\"]*)\"").Groups[1].Value);
            var signIn = await client.PostAsync("/signin-oidc", new FormUrlEncodedContent(new Dictionary<string, string> { ["code"] = Field("code"), ["state"] = Field("state") }));
            return (await client.GetAsync(signIn.Headers.Location)).Headers.Location!.OriginalString;
        }

        Assert.Equal("/projects", await SignInThroughProviderAsync());
        var me = await client.GetJsonAsync("/api/Users/whoami");
        Assert.Equal(("sso.user", "Sso User", "sso@corp.example", 2), (me.Text("username"), me.Text("displayName"), me.Text("email"), me.GetProperty("authenticationSource").GetInt32()));

        // the provider's name is now a local account's: it does not sign into that account
        await SetAuthenticationSourceAsync("sso.user", AuthenticationSource.Local);
        await client.PostAsync("/api/Auth/logout", null);
        Assert.Equal("/?error=external-login-failed", await SignInThroughProviderAsync());
        Assert.False((await client.GetJsonAsync("/api/Auth/status")).GetProperty("authenticated").GetBoolean());
    }

    private async Task SetAuthenticationSourceAsync(string username, AuthenticationSource source)
    {
        using var scope = host.Services.CreateScope();
        var users = scope.ServiceProvider.GetRequiredService<UserManager<ApplicationUser>>();
        var user = await users.FindByNameAsync(username);
        if (user == null)
        {
            Assert.True((await users.CreateAsync(new ApplicationUser { UserName = username, AuthenticationSource = source, Created = DateTime.UtcNow })).Succeeded);
            return;
        }
        user.AuthenticationSource = source;
        Assert.True((await users.UpdateAsync(user)).Succeeded);
    }

    [Fact]
    public async Task SignOutEndsTheSession()
    {
        await CreateUserAsync(admin, "carol");
        var client = host.CreateClient();
        await LoginAsync(client, "carol");

        Assert.Equal(200, await client.PostAsync("/api/Auth/logout", null).Code());
        Assert.False((await client.GetJsonAsync("/api/Auth/status")).GetProperty("authenticated").GetBoolean());
    }

    [Fact]
    public async Task ConfigNamesTheEnabledSignInMethods()
    {
        var config = await host.CreateClient().GetJsonAsync("/api/Auth/config");
        Assert.Equal("""{"localEnabled":true,"directoryEnabled":true,"oidcEnabled":true,"oidcDisplayName":"Corporate SSO"}""", config.GetRawText());
    }

    [Fact]
    public async Task StatusTellsWhetherTheCallerIsSignedIn()
    {
        Assert.False((await host.CreateClient().GetJsonAsync("/api/Auth/status")).GetProperty("authenticated").GetBoolean());
        Assert.Equal("admin", (await admin.GetJsonAsync("/api/Auth/status")).Text("username"));
    }

    [Fact]
    public async Task PermissionsShowTheCallersRoles()
    {
        var permissions = await admin.GetJsonAsync("/api/Auth/permissions");
        Assert.True(permissions.GetProperty("isSystemAdministrator").GetBoolean());
        Assert.Equal(["SystemAdministrator", "SystemManager"], permissions.GetProperty("globalRoles").EnumerateArray().Select(r => r.GetString()).Order());
    }

    [Fact]
    public async Task WhoAmIShowsTheCallersProfile()
    {
        Assert.Equal("Administrator", (await admin.GetJsonAsync("/api/Users/whoami")).Text("displayName"));
    }

    [Fact]
    public async Task DirectorySignInCreatesTheUserAndSyncsMappedTeams()
    {
        var team = (await admin.PostAsJsonAsync("/api/Teams", new { name = "Ops" }).Json()).GetProperty("id");
        var client = host.CreateClient();

        Assert.Equal(401, await LoginAsync(client, "jdoe", "wrong").Code());
        Assert.Equal(200, await LoginAsync(client, "JDOE", "Dir-pass1").Code());
        var me = await client.GetJsonAsync("/api/Users/whoami");
        Assert.Equal(("jdoe", "Jane Doe", 1), (me.Text("username"), me.Text("displayName"), me.GetProperty("authenticationSource").GetInt32()));
        Assert.Equal("jdoe", (await admin.GetJsonAsync($"/api/Teams/{team}")).GetProperty("members").EnumerateArray().Single().Text("username"));

        // a directory name that is another source's account, or that is no valid user name, signs in no one
        await SetAuthenticationSourceAsync("lee", AuthenticationSource.Oidc);
        Assert.Equal(401, await LoginAsync(host.CreateClient(), "lee", "Dir-pass1").Code());
        Assert.Equal("Unable to create user.", (await LoginAsync(host.CreateClient(), "Kim Lee", "Dir-pass1").Json()).Text("title"));

        // an unreadable directory stands for an unreachable domain controller
        File.Move(fixture.DirectoryFile, fixture.DirectoryFile + ".off");
        try
        {
            Assert.Equal(503, await LoginAsync(host.CreateClient(), "jdoe", "Dir-pass1").Code());
        }
        finally
        {
            File.Move(fixture.DirectoryFile + ".off", fixture.DirectoryFile);
        }
    }
}
