using System.Net;
using System.Net.Http.Json;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using Task = System.Threading.Tasks.Task;

namespace prireNo.Tests;

public sealed class AccessTokensHost : IDisposable
{
    public ServerHost Server { get; } = new("prireno_tests_i6_tokens");

    public void Dispose() => Server.Dispose();
}

public class AccessTokenTests(AccessTokensHost fixture) : IClassFixture<AccessTokensHost>
{
    private readonly ServerHost server = fixture.Server;

    private static async Task<JsonElement> JsonAsync(HttpResponseMessage response) => await response.Content.ReadFromJsonAsync<JsonElement>();

    private static HttpClient WithBearer(HttpClient client, string token)
    {
        client.DefaultRequestHeaders.Authorization = new("Bearer", token);
        return client;
    }

    [Fact]
    public async Task CreateShowsTheRawTokenOnceAndStoresItsHash()
    {
        var admin = await server.CreateAdminClientAsync();
        Assert.Equal("Token name is required.", (await JsonAsync(await admin.PostAsJsonAsync("/api/access-tokens", new { name = " " }))).GetProperty("title").GetString());
        Assert.Equal(HttpStatusCode.BadRequest, (await admin.PostAsJsonAsync("/api/access-tokens", new { name = "old", expiresAt = DateTimeOffset.UtcNow.AddDays(-1) })).StatusCode);

        var response = await admin.PostAsJsonAsync("/api/access-tokens", new { name = "build" });
        Assert.Equal(HttpStatusCode.Created, response.StatusCode);
        var created = await JsonAsync(response);
        var raw = created.GetProperty("rawToken").GetString()!;
        Assert.Equal(raw[..12], created.GetProperty("token").GetProperty("tokenPrefix").GetString());
        using var context = server.Database.CreateContext();
        var stored = context.PersonalAccessTokens.Single(t => t.Id == created.GetProperty("token").GetProperty("id").GetInt32());
        Assert.Equal(Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(raw))).ToLowerInvariant(), stored.TokenHash);
    }

    [Fact]
    public async Task ListShowsMyTokensAndManagersSeeAll()
    {
        var admin = await server.CreateAdminClientAsync();
        var user = await UserClients.TokenClientAsync(server, await UserClients.CreateUserAsync(admin, "lister"));

        Assert.All((await JsonAsync(await user.GetAsync("/api/access-tokens"))).EnumerateArray(), t => Assert.Equal("lister", t.GetProperty("userName").GetString()));
        Assert.Equal(HttpStatusCode.Forbidden, (await user.GetAsync("/api/access-tokens/all")).StatusCode);
        var all = (await JsonAsync(await admin.GetAsync("/api/access-tokens/all"))).EnumerateArray().Select(t => t.GetProperty("userName").GetString());
        Assert.Contains("lister", all);
        Assert.Contains("admin", all);
    }

    [Fact]
    public async Task RevokeIsForTheOwnerOrAManager()
    {
        var admin = await server.CreateAdminClientAsync();
        var user = await UserClients.TokenClientAsync(server, await UserClients.CreateUserAsync(admin, "revoker"));
        var adminToken = (await JsonAsync(await admin.PostAsJsonAsync("/api/access-tokens", new { name = "admin's" }))).GetProperty("token").GetProperty("id").GetInt32();
        var userToken = await JsonAsync(await user.PostAsJsonAsync("/api/access-tokens", new { name = "mine" }));

        Assert.Equal(HttpStatusCode.NotFound, (await user.DeleteAsync($"/api/access-tokens/{adminToken}")).StatusCode);
        Assert.Equal(HttpStatusCode.OK, (await admin.DeleteAsync($"/api/access-tokens/{userToken.GetProperty("token").GetProperty("id")}")).StatusCode);
        var revoked = WithBearer(server.CreateClient(), userToken.GetProperty("rawToken").GetString()!);
        Assert.Equal(HttpStatusCode.Unauthorized, (await revoked.GetAsync("/api/Users/whoami")).StatusCode);
        var own = (await JsonAsync(await user.GetAsync("/api/access-tokens"))).EnumerateArray().Single(t => t.GetProperty("name").GetString() == "tests");
        Assert.Equal(HttpStatusCode.OK, (await user.DeleteAsync($"/api/access-tokens/{own.GetProperty("id")}")).StatusCode);
        Assert.Equal(HttpStatusCode.Unauthorized, (await user.GetAsync("/api/Users/whoami")).StatusCode);
    }

    [Fact]
    public async Task BearerTokenReachesTheApiUntilItExpires()
    {
        var admin = await server.CreateAdminClientAsync();
        var created = await JsonAsync(await admin.PostAsJsonAsync("/api/access-tokens", new { name = "short", expiresAt = DateTimeOffset.UtcNow.AddHours(1) }));
        var client = WithBearer(server.CreateClient(), created.GetProperty("rawToken").GetString()!);

        Assert.Equal("admin", (await JsonAsync(await client.GetAsync("/api/Users/whoami"))).GetProperty("username").GetString());
        var id = created.GetProperty("token").GetProperty("id").GetInt32();
        using (var context = server.Database.CreateContext())
        {
            var token = context.PersonalAccessTokens.Single(t => t.Id == id);
            Assert.NotNull(token.LastUsedAt);
            token.ExpiresAt = DateTimeOffset.UtcNow.AddMinutes(-1);
            context.SaveChanges();
        }
        Assert.Equal(HttpStatusCode.Unauthorized, (await client.GetAsync("/api/Users/whoami")).StatusCode);
        Assert.Equal(HttpStatusCode.Unauthorized, (await WithBearer(server.CreateClient(), "fdp_nope").GetAsync("/api/Users/whoami")).StatusCode);
        Assert.Equal(HttpStatusCode.Unauthorized, (await WithBearer(server.CreateClient(), "not-a-pat").GetAsync("/api/Users/whoami")).StatusCode);
    }
}
