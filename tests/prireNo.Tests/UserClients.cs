using System.Net.Http.Json;
using System.Text.Json;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using prireNo.Data.Models;
using prireNo.Services.AccessToken;
using Task = System.Threading.Tasks.Task;

namespace prireNo.Tests;

/// <summary>The server on a database of its own for one test class, with a client signed in as the admin.</summary>
public sealed class ClassHost<T> : IDisposable
{
    public ClassHost()
    {
        Server = new ServerHost("prireno_tests_i6_" + typeof(T).Name.ToLowerInvariant());
        Admin = Server.CreateAdminClientAsync().GetAwaiter().GetResult();
    }

    public ServerHost Server { get; }
    public HttpClient Admin { get; }

    public void Dispose() => Server.Dispose();
}

/// <summary>Local users made through the API, clients signed in as them, and short forms for reading answers.</summary>
public static class UserClients
{
    public const string Password = "Test-pass1";

    public static async Task<string> CreateUserAsync(HttpClient admin, string username)
    {
        var response = await admin.PostAsJsonAsync("/api/Users", new { username, password = Password, displayName = username });
        response.EnsureSuccessStatusCode();
        return (await response.JsonAsync()).GetProperty("id").GetString()!;
    }

    public static async Task<HttpClient> AdminClientAsync<T>(WebApplicationFactory<T> server) where T : class
    {
        using var scope = server.Services.CreateScope();
        var admin = await scope.ServiceProvider.GetRequiredService<UserManager<ApplicationUser>>().FindByNameAsync("admin");
        return await TokenClientAsync(server, admin!.Id);
    }

    /// <summary>A client signed in as a new user whose team holds <paramref name="role"/> (on one environment or project if given).</summary>
    public static async Task<HttpClient> CreateUserClientAsync(ServerHost server, string name, string? role, int? environmentId = null, int? projectId = null)
    {
        using var scope = server.Services.CreateScope();
        var user = new ApplicationUser { UserName = name, AuthenticationSource = AuthenticationSource.Local, Created = DateTime.UtcNow };
        Assert.True((await scope.ServiceProvider.GetRequiredService<UserManager<ApplicationUser>>().CreateAsync(user)).Succeeded);
        var team = new Team { Name = name, Created = DateTimeOffset.UtcNow };
        team.Members.Add(new TeamMember { UserId = user.Id, Added = DateTimeOffset.UtcNow });
        if (role != null) team.RoleAssignments.Add(new TeamRoleAssignment { Role = role, EnvironmentId = environmentId, ProjectId = projectId });
        var context = scope.ServiceProvider.GetRequiredService<pelvariaContext>();
        context.Teams.Add(team);
        await context.SaveChangesAsync();
        return await TokenClientAsync(server, user.Id);
    }

    public static async Task<HttpClient> TokenClientAsync<T>(WebApplicationFactory<T> server, string userId) where T : class
    {
        using var scope = server.Services.CreateScope();
        var (_, rawToken) = await scope.ServiceProvider.GetRequiredService<IAccessTokenService>().CreateAsync(userId, "tests", null);
        var client = server.CreateClient();
        client.DefaultRequestHeaders.Authorization = new("Bearer", rawToken);
        return client;
    }

    public static Task<HttpResponseMessage> LoginAsync(HttpClient client, string username, string password = Password) =>
        client.PostAsJsonAsync("/api/Auth/login", new { username, password });

    public static async Task<JsonElement> JsonAsync(this HttpResponseMessage response) => await response.Content.ReadFromJsonAsync<JsonElement>();

    public static async Task<JsonElement> GetJsonAsync(this HttpClient client, string url) => await (await client.GetAsync(url)).JsonAsync();

    public static string Text(this JsonElement json, string name) => json.GetProperty(name).GetString()!;

    public static async Task<int> Code(this Task<HttpResponseMessage> response) => (int)(await response).StatusCode;

    public static async Task<JsonElement> Json(this Task<HttpResponseMessage> response) => await (await response).JsonAsync();

    public static async Task<string> Body(this Task<HttpResponseMessage> response) => await (await response).Content.ReadAsStringAsync();
}
