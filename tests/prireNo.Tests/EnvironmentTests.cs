using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using Microsoft.AspNetCore.Identity;
using Microsoft.Extensions.DependencyInjection;
using prireNo.Data.Models;
using prireNo.Services.AccessToken;
using Task = System.Threading.Tasks.Task;

namespace prireNo.Tests;

public sealed class EnvironmentHost : IDisposable
{
    public ServerHost Server { get; } = new("prireno_tests_i7_environments");

    public void Dispose() => Server.Dispose();
}

public class EnvironmentTests : IClassFixture<EnvironmentHost>
{
    private readonly ServerHost server;

    public EnvironmentTests(EnvironmentHost host) => server = host.Server;

    internal static async Task<int> CreateEnvironmentAsync(HttpClient client, string name)
    {
        var response = await client.PostAsJsonAsync("/api/Environment", new { name, description = "for tests" });
        Assert.Equal(HttpStatusCode.Created, response.StatusCode);
        return (await response.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("id").GetInt32();
    }

    [Fact]
    public async Task BrowseEnvironments()
    {
        var client = await server.CreateAdminClientAsync();
        var id = await CreateEnvironmentAsync(client, "Browse");

        var all = await client.GetFromJsonAsync<JsonElement>("/api/Environment");
        Assert.Contains(all.EnumerateArray(), e => e.GetProperty("name").GetString() == "Browse");
        Assert.Equal("Browse", (await client.GetFromJsonAsync<JsonElement>($"/api/Environment/{id}")).GetProperty("name").GetString());
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync("/api/Environment/9999")).StatusCode);
    }

    [Fact]
    public async Task CreateEnvironment()
    {
        var client = await server.CreateAdminClientAsync();
        var response = await client.PostAsJsonAsync("/api/Environment", new { name = "Create", description = "d", json = "ignored" });

        Assert.Equal(HttpStatusCode.Created, response.StatusCode);
        Assert.Equal("{}", (await response.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("json").GetString());
        var duplicate = await client.PostAsJsonAsync("/api/Environment", new { name = "Create" });
        Assert.Equal(HttpStatusCode.BadRequest, duplicate.StatusCode);
        Assert.Contains("same name already exists", await duplicate.Content.ReadAsStringAsync());
    }

    [Fact]
    public async Task UpdateEnvironment()
    {
        var client = await server.CreateAdminClientAsync();
        var id = await CreateEnvironmentAsync(client, "Update");

        Assert.Equal(HttpStatusCode.OK, (await client.PutAsJsonAsync($"/api/Environment?id={id}", new { name = "Updated", description = "new" })).StatusCode);
        Assert.Equal("Updated", (await client.GetFromJsonAsync<JsonElement>($"/api/Environment/{id}")).GetProperty("name").GetString());
        Assert.Equal(HttpStatusCode.BadRequest, (await client.PutAsJsonAsync("/api/Environment?id=9999", new { name = "X" })).StatusCode);
        Assert.Equal(HttpStatusCode.BadRequest, (await client.PutAsJsonAsync($"/api/Environment?id={id}", new { name = (string?)null })).StatusCode);
    }

    [Fact]
    public async Task DeleteEnvironment()
    {
        var client = await server.CreateAdminClientAsync();
        var id = await CreateEnvironmentAsync(client, "Delete");

        Assert.Equal(HttpStatusCode.OK, (await client.DeleteAsync($"/api/Environment?id={id}")).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync($"/api/Environment/{id}")).StatusCode);
        Assert.Equal(HttpStatusCode.BadRequest, (await client.DeleteAsync($"/api/Environment?id={id}")).StatusCode);
    }

    [Fact]
    public async Task EnvironmentScopedManagerSeesAndManagesOnlyItsEnvironment()
    {
        var admin = await server.CreateAdminClientAsync();
        var own = await CreateEnvironmentAsync(admin, "Own");
        var other = await CreateEnvironmentAsync(admin, "Other");
        var manager = await UserClients.CreateUserClientAsync(server, "envmanager", "EnvironmentManager", own);

        var visible = await manager.GetFromJsonAsync<JsonElement>("/api/Environment");
        Assert.Equal(new[] { own }, visible.EnumerateArray().Select(e => e.GetProperty("id").GetInt32()));
        Assert.Equal(HttpStatusCode.Forbidden, (await manager.GetAsync($"/api/Environment/{other}")).StatusCode);
        Assert.Equal(HttpStatusCode.OK, (await manager.PutAsJsonAsync($"/api/Environment?id={own}", new { name = "Own" })).StatusCode);
        Assert.Equal(HttpStatusCode.Forbidden, (await manager.PutAsJsonAsync($"/api/Environment?id={other}", new { name = "Mine" })).StatusCode);
        Assert.Equal(HttpStatusCode.Forbidden, (await manager.DeleteAsync($"/api/Environment?id={other}")).StatusCode);
        // creating needs a global role, not one scoped to an environment
        Assert.Equal(HttpStatusCode.Forbidden, (await manager.PostAsJsonAsync("/api/Environment", new { name = "New" })).StatusCode);
    }
}
