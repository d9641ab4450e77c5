using System.Net.Http.Json;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using prireNo.Data.Models;
using prireNo.Services.AccessToken;
using Task = System.Threading.Tasks.Task;

namespace prireNo.Tests;

/// <summary>Local users made through the API, and clients signed in as them.</summary>
public static class UserClients
{
    public const string Password = "Test-pass1";

    public static async Task<string> CreateUserAsync(HttpClient admin, string username)
    {
        var response = await admin.PostAsJsonAsync("/api/Users", new { username, password = Password, displayName = username });
        response.EnsureSuccessStatusCode();
        return (await response.Content.ReadFromJsonAsync<Dictionary<string, object>>())!["id"].ToString()!;
    }

    public static async Task<HttpClient> AdminClientAsync<T>(WebApplicationFactory<T> server) where T : class
    {
        using var scope = server.Services.CreateScope();
        var admin = await scope.ServiceProvider.GetRequiredService<UserManager<ApplicationUser>>().FindByNameAsync("admin");
        return await TokenClientAsync(server, admin!.Id);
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
}
