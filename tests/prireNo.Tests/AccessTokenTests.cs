using System.Net;
using System.Net.Http.Json;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using static prireNo.Tests.UserClients;
using Task = System.Threading.Tasks.Task;

namespace prireNo.Tests;

public class AccessTokenTests(ClassHost<AccessTokenTests> fixture) : IClassFixture<ClassHost<AccessTokenTests>>
{
    private readonly ServerHost server = fixture.Server;
    private readonly HttpClient admin = fixture.Admin;

    private static HttpClient WithBearer(HttpClient client, string token)
    {
        client.DefaultRequestHeaders.Authorization = new("Bearer", token);
        return client;
    }

    [Fact]
    public async Task CreateShowsTheRawTokenOnceAndStoresItsHash()
    {
        Assert.Equal("Token name is required.", (await admin.PostAsJsonAsync("/api/access-tokens", new { name = " " }).Json()).Text("title"));
        Assert.Equal(400, await admin.PostAsJsonAsync("/api/access-tokens", new { name = "old", expiresAt = DateTimeOffset.UtcNow.AddDays(-1) }).Code());

        var response = await admin.PostAsJsonAsync("/api/access-tokens", new { name = "build" });
        Assert.Equal(HttpStatusCode.Created, response.StatusCode);
        var created = await response.JsonAsync();
        var raw = created.Text("rawToken");
        Assert.Equal(raw[..12], created.GetProperty("token").Text("tokenPrefix"));
        using var context = server.Database.CreateContext();
        var stored = context.PersonalAccessTokens.Single(t => t.Id == created.GetProperty("token").GetProperty("id").GetInt32());
        Assert.Equal(Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(raw))).ToLowerInvariant(), stored.TokenHash);
    }

    [Fact]
    public async Task ListShowsMyTokensAndManagersSeeAll()
    {
        var user = await TokenClientAsync(server, await CreateUserAsync(admin, "lister"));

        Assert.All((await user.GetJsonAsync("/api/access-tokens")).EnumerateArray(), t => Assert.Equal("lister", t.Text("userName")));
        Assert.Equal(403, await user.GetAsync("/api/access-tokens/all").Code());
        var all = (await admin.GetJsonAsync("/api/access-tokens/all")).EnumerateArray().Select(t => t.Text("userName"));
        Assert.Contains("lister", all);
        Assert.Contains("admin", all);
    }

    [Fact]
    public async Task RevokeIsForTheOwnerOrAManager()
    {
        var user = await TokenClientAsync(server, await CreateUserAsync(admin, "revoker"));
        var adminToken = (await admin.PostAsJsonAsync("/api/access-tokens", new { name = "admin's" }).Json()).GetProperty("token").GetProperty("id").GetInt32();
        var userToken = await user.PostAsJsonAsync("/api/access-tokens", new { name = "mine" }).Json();

        Assert.Equal(404, await user.DeleteAsync($"/api/access-tokens/{adminToken}").Code());
        Assert.Equal(200, await admin.DeleteAsync($"/api/access-tokens/{userToken.GetProperty("token").GetProperty("id")}").Code());
        var revoked = WithBearer(server.CreateClient(), userToken.Text("rawToken"));
        Assert.Equal(401, await revoked.GetAsync("/api/Users/whoami").Code());
        var own = (await user.GetJsonAsync("/api/access-tokens")).EnumerateArray().Single(t => t.Text("name") == "tests");
        Assert.Equal(200, await user.DeleteAsync($"/api/access-tokens/{own.GetProperty("id")}").Code());
        Assert.Equal(401, await user.GetAsync("/api/Users/whoami").Code());
    }

    [Fact]
    public async Task BearerTokenReachesTheApiUntilItExpires()
    {
        var created = await admin.PostAsJsonAsync("/api/access-tokens", new { name = "short", expiresAt = DateTimeOffset.UtcNow.AddHours(1) }).Json();
        var client = WithBearer(server.CreateClient(), created.Text("rawToken"));

        Assert.Equal("admin", (await client.GetJsonAsync("/api/Users/whoami")).Text("username"));
        var id = created.GetProperty("token").GetProperty("id").GetInt32();
        using (var context = server.Database.CreateContext())
        {
            var token = context.PersonalAccessTokens.Single(t => t.Id == id);
            Assert.NotNull(token.LastUsedAt);
            token.ExpiresAt = DateTimeOffset.UtcNow.AddMinutes(-1);
            context.SaveChanges();
        }
        Assert.Equal(401, await client.GetAsync("/api/Users/whoami").Code());
        Assert.Equal(401, await WithBearer(server.CreateClient(), "fdp_nope").GetAsync("/api/Users/whoami").Code());
        Assert.Equal(401, await WithBearer(server.CreateClient(), "not-a-pat").GetAsync("/api/Users/whoami").Code());
    }

    [Fact]
    public async Task ChangePasswordNeedsTheCurrentOne()
    {
        var client = await TokenClientAsync(server, await CreateUserAsync(admin, "dave"));

        Assert.Equal("Unable to change password.", (await client.PostAsJsonAsync("/api/Auth/change-password", new { currentPassword = "nope", newPassword = "New-pass2" }).Json()).Text("title"));
        Assert.Equal(200, await client.PostAsJsonAsync("/api/Auth/change-password", new { currentPassword = Password, newPassword = "New-pass2" }).Code());
    }
}
