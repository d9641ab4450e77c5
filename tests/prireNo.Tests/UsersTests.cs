using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using Microsoft.AspNetCore.Identity;
using Microsoft.Extensions.DependencyInjection;
using prireNo.Data.Models;
using static prireNo.Tests.UserClients;
using Task = System.Threading.Tasks.Task;

namespace prireNo.Tests;

public class UsersTests(ClassHost<UsersTests> fixture) : IClassFixture<ClassHost<UsersTests>>
{
    private readonly ServerHost server = fixture.Server;
    private readonly HttpClient admin = fixture.Admin;

    [Fact]
    public async Task BrowseIsForManagers()
    {
        var id = await CreateUserAsync(admin, "browsed");

        Assert.Contains("browsed", (await admin.GetJsonAsync("/api/Users")).EnumerateArray().Select(u => u.Text("username")));
        var page = await admin.GetJsonAsync("/api/Users/paginated?pageNumber=1&containsUsername=rowse");
        Assert.Equal(1, page.GetProperty("totalRecords").GetInt32());
        Assert.Equal(400, await admin.GetAsync("/api/Users/paginated?pageNumber=0").Code());
        Assert.Equal("browsed", (await admin.GetJsonAsync($"/api/Users/{id}")).Text("username"));
        Assert.Equal(404, await admin.GetAsync("/api/Users/nobody").Code());
        Assert.Equal(403, await (await TokenClientAsync(server, id)).GetAsync("/api/Users").Code());
    }

    [Fact]
    public async Task CreateMakesALocalUser()
    {
        Assert.Equal(400, await admin.PostAsJsonAsync("/api/Users", new { username = "erin", password = "" }).Code());
        Assert.Contains("Passwords must", (await admin.PostAsJsonAsync("/api/Users", new { username = "erin", password = "short" }).Json()).Text("detail"));

        var response = await admin.PostAsJsonAsync("/api/Users", new { username = "erin", password = Password, email = "erin@example.org" });
        Assert.Equal(HttpStatusCode.Created, response.StatusCode);
        Assert.Equal(0, (await response.JsonAsync()).GetProperty("authenticationSource").GetInt32());
        Assert.Equal("A user with this username already exists.", (await admin.PostAsJsonAsync("/api/Users", new { username = "erin", password = Password }).Json()).Text("title"));
    }

    [Fact]
    public async Task UpdateChangesDisplayNameAndEmail()
    {
        var id = await CreateUserAsync(admin, "frank");

        Assert.Equal(404, await admin.PutAsJsonAsync("/api/Users/nobody", new { displayName = "X" }).Code());
        var updated = await admin.PutAsJsonAsync($"/api/Users/{id}", new { displayName = "Frank F.", email = "frank@example.org" }).Json();
        Assert.Equal(("Frank F.", "frank@example.org"), (updated.Text("displayName"), updated.Text("email")));
    }

    [Fact]
    public async Task DeleteRemovesOthersButNotMyself()
    {
        var id = await CreateUserAsync(admin, "gone");
        var adminId = (await admin.GetJsonAsync("/api/Users/whoami")).Text("id");

        Assert.Equal("You cannot delete your own account.", (await admin.DeleteAsync($"/api/Users/{adminId}").Json()).Text("title"));
        Assert.Equal(200, await admin.DeleteAsync($"/api/Users/{id}").Code());
        Assert.Equal(404, await admin.GetAsync($"/api/Users/{id}").Code());
    }

    [Fact]
    public async Task ResetPasswordIsForLocalAccounts()
    {
        var id = await CreateUserAsync(admin, "henry");
        var directoryUser = new ApplicationUser { UserName = "dir.user", AuthenticationSource = AuthenticationSource.Directory, Created = DateTime.UtcNow };
        using (var scope = server.Services.CreateScope())
        {
            await scope.ServiceProvider.GetRequiredService<UserManager<ApplicationUser>>().CreateAsync(directoryUser);
        }

        Assert.Equal("Password reset is only available for local accounts.", (await admin.PostAsJsonAsync($"/api/Users/{directoryUser.Id}/reset-password", new { newPassword = "Reset-pass1" }).Json()).Text("title"));
        Assert.Equal(200, await admin.PostAsJsonAsync($"/api/Users/{id}/reset-password", new { newPassword = "Reset-pass1" }).Code());
        Assert.Equal(200, await LoginAsync(server.CreateClient(), "henry", "Reset-pass1").Code());
    }

    [Fact]
    public async Task FiveWrongPasswordsLockTheAccountUntilUnlocked()
    {
        var id = await CreateUserAsync(admin, "ivy");
        var client = server.CreateClient();
        for (var i = 0; i < 5; i++)
        {
            Assert.Equal(401, await LoginAsync(client, "ivy", "wrong").Code());
        }

        Assert.Equal("Account is locked out. Try again later.", (await LoginAsync(client, "ivy").Json()).Text("title"));
        Assert.True((await admin.GetJsonAsync($"/api/Users/{id}")).GetProperty("isLockedOut").GetBoolean());
        Assert.Equal(404, await admin.PostAsync("/api/Users/nobody/unlock", null).Code());
        Assert.Equal(200, await admin.PostAsync($"/api/Users/{id}/unlock", null).Code());
        Assert.Equal(200, await LoginAsync(client, "ivy").Code());
    }

    [Fact]
    public async Task ExternalSignInNeedsOidcSettings()
    {
        var response = await server.CreateClient().GetAsync("/api/Auth/external-login");
        Assert.Equal("External authentication is not configured.", (await response.JsonAsync()).Text("title"));
    }
}
