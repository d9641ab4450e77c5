using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using Microsoft.AspNetCore.Identity;
using Microsoft.Extensions.DependencyInjection;
using prireNo.Data.Models;
using Task = System.Threading.Tasks.Task;

namespace prireNo.Tests;

public sealed class UsersHost : IDisposable
{
    public ServerHost Server { get; } = new("prireno_tests_i6_users");

    public void Dispose() => Server.Dispose();
}

public class UsersTests(UsersHost fixture) : IClassFixture<UsersHost>
{
    private readonly ServerHost server = fixture.Server;

    private static async Task<JsonElement> JsonAsync(HttpResponseMessage response) => await response.Content.ReadFromJsonAsync<JsonElement>();

    [Fact]
    public async Task BrowseIsForManagers()
    {
        var admin = await server.CreateAdminClientAsync();
        var id = await UserClients.CreateUserAsync(admin, "browsed");

        Assert.Contains("browsed", (await JsonAsync(await admin.GetAsync("/api/Users"))).EnumerateArray().Select(u => u.GetProperty("username").GetString()));
        var page = await JsonAsync(await admin.GetAsync("/api/Users/paginated?pageNumber=1&containsUsername=rowse"));
        Assert.Equal(1, page.GetProperty("totalRecords").GetInt32());
        Assert.Equal(HttpStatusCode.BadRequest, (await admin.GetAsync("/api/Users/paginated?pageNumber=0")).StatusCode);
        Assert.Equal("browsed", (await JsonAsync(await admin.GetAsync($"/api/Users/{id}"))).GetProperty("username").GetString());
        Assert.Equal(HttpStatusCode.NotFound, (await admin.GetAsync("/api/Users/nobody")).StatusCode);
        Assert.Equal(HttpStatusCode.Forbidden, (await (await UserClients.TokenClientAsync(server, id)).GetAsync("/api/Users")).StatusCode);
    }

    [Fact]
    public async Task CreateMakesALocalUser()
    {
        var admin = await server.CreateAdminClientAsync();
        Assert.Equal(HttpStatusCode.BadRequest, (await admin.PostAsJsonAsync("/api/Users", new { username = "erin", password = "" })).StatusCode);
        Assert.Contains("Passwords must", (await JsonAsync(await admin.PostAsJsonAsync("/api/Users", new { username = "erin", password = "short" }))).GetProperty("detail").GetString());

        var response = await admin.PostAsJsonAsync("/api/Users", new { username = "erin", password = UserClients.Password, email = "erin@example.org" });
        Assert.Equal(HttpStatusCode.Created, response.StatusCode);
        Assert.Equal(0, (await JsonAsync(response)).GetProperty("authenticationSource").GetInt32());
        Assert.Equal("A user with this username already exists.", (await JsonAsync(await admin.PostAsJsonAsync("/api/Users", new { username = "erin", password = UserClients.Password }))).GetProperty("title").GetString());
    }

    [Fact]
    public async Task UpdateChangesDisplayNameAndEmail()
    {
        var admin = await server.CreateAdminClientAsync();
        var id = await UserClients.CreateUserAsync(admin, "frank");

        Assert.Equal(HttpStatusCode.NotFound, (await admin.PutAsJsonAsync("/api/Users/nobody", new { displayName = "X" })).StatusCode);
        var updated = await JsonAsync(await admin.PutAsJsonAsync($"/api/Users/{id}", new { displayName = "Frank F.", email = "frank@example.org" }));
        Assert.Equal(("Frank F.", "frank@example.org"), (updated.GetProperty("displayName").GetString(), updated.GetProperty("email").GetString()));
    }

    [Fact]
    public async Task DeleteRemovesOthersButNotMyself()
    {
        var admin = await server.CreateAdminClientAsync();
        var id = await UserClients.CreateUserAsync(admin, "gone");
        var adminId = (await JsonAsync(await admin.GetAsync("/api/Users/whoami"))).GetProperty("id").GetString();

        Assert.Equal("You cannot delete your own account.", (await JsonAsync(await admin.DeleteAsync($"/api/Users/{adminId}"))).GetProperty("title").GetString());
        Assert.Equal(HttpStatusCode.OK, (await admin.DeleteAsync($"/api/Users/{id}")).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await admin.GetAsync($"/api/Users/{id}")).StatusCode);
    }

    [Fact]
    public async Task ResetPasswordIsForLocalAccounts()
    {
        var admin = await server.CreateAdminClientAsync();
        var id = await UserClients.CreateUserAsync(admin, "henry");
        var directoryUser = new ApplicationUser { UserName = "dir.user", AuthenticationSource = AuthenticationSource.Directory, Created = DateTime.UtcNow };
        using (var scope = server.Services.CreateScope())
        {
            await scope.ServiceProvider.GetRequiredService<UserManager<ApplicationUser>>().CreateAsync(directoryUser);
        }

        Assert.Equal("Password reset is only available for local accounts.", (await JsonAsync(await admin.PostAsJsonAsync($"/api/Users/{directoryUser.Id}/reset-password", new { newPassword = "Reset-pass1" }))).GetProperty("title").GetString());
        Assert.Equal(HttpStatusCode.OK, (await admin.PostAsJsonAsync($"/api/Users/{id}/reset-password", new { newPassword = "Reset-pass1" })).StatusCode);
        Assert.Equal(HttpStatusCode.OK, (await UserClients.LoginAsync(server.CreateClient(), "henry", "Reset-pass1")).StatusCode);
    }

    [Fact]
    public async Task FiveWrongPasswordsLockTheAccountUntilUnlocked()
    {
        var admin = await server.CreateAdminClientAsync();
        var id = await UserClients.CreateUserAsync(admin, "ivy");
        var client = server.CreateClient();
        for (var i = 0; i < 5; i++)
        {
            Assert.Equal(HttpStatusCode.Unauthorized, (await UserClients.LoginAsync(client, "ivy", "wrong")).StatusCode);
        }

        Assert.Equal("Account is locked out. Try again later.", (await JsonAsync(await UserClients.LoginAsync(client, "ivy"))).GetProperty("title").GetString());
        Assert.True((await JsonAsync(await admin.GetAsync($"/api/Users/{id}"))).GetProperty("isLockedOut").GetBoolean());
        Assert.Equal(HttpStatusCode.NotFound, (await admin.PostAsync("/api/Users/nobody/unlock", null)).StatusCode);
        Assert.Equal(HttpStatusCode.OK, (await admin.PostAsync($"/api/Users/{id}/unlock", null)).StatusCode);
        Assert.Equal(HttpStatusCode.OK, (await UserClients.LoginAsync(client, "ivy")).StatusCode);
    }

    [Fact]
    public async Task ExternalSignInNeedsOidcSettings()
    {
        var response = await server.CreateClient().GetAsync("/api/Auth/external-login");
        Assert.Equal("External authentication is not configured.", (await JsonAsync(response)).GetProperty("title").GetString());
    }
}
