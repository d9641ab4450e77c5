using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using Microsoft.Extensions.DependencyInjection;
using prireNo.Data.Models;
using Task = System.Threading.Tasks.Task;

namespace prireNo.Tests;

public sealed class ProgressionHost : IDisposable
{
    public ServerHost Server { get; } = new("prireno_tests_i7_progressions");

    public void Dispose() => Server.Dispose();
}

public class ProgressionTests : IClassFixture<ProgressionHost>
{
    private readonly ServerHost server;

    public ProgressionTests(ProgressionHost host) => server = host.Server;

    private async Task<(HttpClient Client, int Test, int Production)> AdminWithEnvironmentsAsync(string prefix)
    {
        var client = await server.CreateAdminClientAsync();
        return (client, await EnvironmentTests.CreateEnvironmentAsync(client, prefix + " test"), await EnvironmentTests.CreateEnvironmentAsync(client, prefix + " production"));
    }

    private static object Model(string name, params (string Name, int[] EnvironmentIds)[] phases) =>
        new { name, description = "d", phases = phases.Select((p, i) => new { name = p.Name, sortOrder = i, environmentIds = p.EnvironmentIds }) };

    private static async Task<int> CreateAsync(HttpClient client, object model)
    {
        var response = await client.PostAsJsonAsync("/api/Progression", model);
        Assert.Equal(HttpStatusCode.Created, response.StatusCode);
        return (await response.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("id").GetInt32();
    }

    [Fact]
    public async Task BrowseProgressions()
    {
        var (client, test, production) = await AdminWithEnvironmentsAsync("Browse");
        var id = await CreateAsync(client, Model("Browse", ("Test", [test]), ("Production", [production])));

        var page = await client.GetFromJsonAsync<JsonElement>("/api/Progression?pageNumber=1&containsName=Brow");
        Assert.Equal(2, page.GetProperty("data").EnumerateArray().Single().GetProperty("phaseCount").GetInt32());
        var detail = await client.GetFromJsonAsync<JsonElement>($"/api/Progression/{id}");
        Assert.Equal(production, detail.GetProperty("phases")[1].GetProperty("environmentIds")[0].GetInt32());
        Assert.Equal(HttpStatusCode.BadRequest, (await client.GetAsync("/api/Progression?pageNumber=0")).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync("/api/Progression/9999")).StatusCode);
    }

    [Fact]
    public async Task CreateProgression()
    {
        var (client, test, _) = await AdminWithEnvironmentsAsync("Create");
        var response = await client.PostAsJsonAsync("/api/Progression", Model("Create", ("Test", [test])));

        Assert.Equal(HttpStatusCode.Created, response.StatusCode);
        Assert.Equal(1, (await response.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("phaseCount").GetInt32());
        var noPhases = await client.PostAsJsonAsync("/api/Progression", Model("No phases"));
        Assert.Equal(HttpStatusCode.BadRequest, noPhases.StatusCode);
        Assert.Contains("At least one phase is required.", await noPhases.Content.ReadAsStringAsync());
    }

    [Fact]
    public async Task UpdateProgression()
    {
        var (client, test, production) = await AdminWithEnvironmentsAsync("Update");
        var id = await CreateAsync(client, Model("Update", ("Test", [test])));

        Assert.Equal(HttpStatusCode.OK, (await client.PutAsJsonAsync($"/api/Progression/{id}", Model("Updated", ("Test", [test]), ("Production", [production])))).StatusCode);
        Assert.Equal(2, (await client.GetFromJsonAsync<JsonElement>($"/api/Progression/{id}")).GetProperty("phases").GetArrayLength());
        Assert.Equal(HttpStatusCode.NotFound, (await client.PutAsJsonAsync("/api/Progression/9999", Model("Missing", ("Test", [test])))).StatusCode);
    }

    [Fact]
    public async Task DeleteProgression()
    {
        var (client, test, _) = await AdminWithEnvironmentsAsync("Delete");
        var id = await CreateAsync(client, Model("Delete", ("Test", [test])));

        Assert.Equal(HttpStatusCode.OK, (await client.DeleteAsync($"/api/Progression/{id}")).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await client.DeleteAsync($"/api/Progression/{id}")).StatusCode);
    }

    [Fact]
    public async Task InvalidPhasesAndTakenNamesAreRefused()
    {
        var (client, test, production) = await AdminWithEnvironmentsAsync("Rules");
        await CreateAsync(client, Model("Taken", ("Test", [test])));
        var other = await CreateAsync(client, Model("Other", ("Test", [test])));

        var cases = new (object Model, string Detail)[]
        {
            (Model(" ", ("Test", [test])), "Name is required."),
            (Model("P", (" ", [test])), "Phase at position 0 has an empty name."),
            (Model("P", ("Test", [])), "Phase 'Test' must have at least one environment."),
            (Model("P", ("Test", [test]), ("test", [production])), "Duplicate phase names found: Test."),
            (Model("P", ("Test", [test, 9999])), "The following environment IDs do not exist: 9999."),
            (Model("Taken", ("Test", [test])), "A progression with this name already exists."),
        };
        foreach (var (model, detail) in cases)
        {
            var response = await client.PostAsJsonAsync("/api/Progression", model);
            Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
            Assert.Equal(detail, (await response.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("detail").GetString());
        }
        var clash = await client.PutAsJsonAsync($"/api/Progression/{other}", Model("Taken", ("Test", [test])));
        Assert.Contains("Another progression with this name already exists.", await clash.Content.ReadAsStringAsync());
    }

    [Fact]
    public async Task ProgressionUsedByProjectsIsNotDeleted()
    {
        var (client, test, _) = await AdminWithEnvironmentsAsync("InUse");
        var id = await CreateAsync(client, Model("InUse", ("Test", [test])));
        using (var context = server.Database.CreateContext())
        {
            var group = new ProjectGroup { Name = "Group" };
            context.Projects.Add(new Project { Name = "Shop", ProjectGroup = group, ProgressionId = id, Created = DateTimeOffset.UtcNow });
            await context.SaveChangesAsync();
        }

        var response = await client.DeleteAsync($"/api/Progression/{id}");
        Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
        Assert.Contains("used by 1 project(s): Shop.", await response.Content.ReadAsStringAsync());
        Assert.Equal(HttpStatusCode.OK, (await client.GetAsync($"/api/Progression/{id}")).StatusCode);
    }

    [Fact]
    public async Task OnlyManagersChangeProgressions()
    {
        var (admin, test, _) = await AdminWithEnvironmentsAsync("Viewer");
        var id = await CreateAsync(admin, Model("Viewer", ("Test", [test])));
        var viewer = await UserClients.CreateUserClientAsync(server, "progressionviewer", null);

        Assert.Equal(HttpStatusCode.OK, (await viewer.GetAsync($"/api/Progression/{id}")).StatusCode);
        Assert.Equal(HttpStatusCode.Forbidden, (await viewer.PostAsJsonAsync("/api/Progression", Model("Mine", ("Test", [test])))).StatusCode);
        Assert.Equal(HttpStatusCode.Forbidden, (await viewer.PutAsJsonAsync($"/api/Progression/{id}", Model("Mine", ("Test", [test])))).StatusCode);
        Assert.Equal(HttpStatusCode.Forbidden, (await viewer.DeleteAsync($"/api/Progression/{id}")).StatusCode);
    }
}
