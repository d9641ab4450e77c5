using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using Microsoft.Extensions.DependencyInjection;
using prireNo.Data.Models;
using prireNo.Services.Authorization;
using Task = System.Threading.Tasks.Task;

namespace prireNo.Tests;

public sealed class TeamsHost : IDisposable
{
    public ServerHost Server { get; } = new("prireno_tests_i6_teams");

    public void Dispose() => Server.Dispose();
}

public class TeamsTests(TeamsHost fixture) : IClassFixture<TeamsHost>
{
    private readonly ServerHost server = fixture.Server;

    private static async Task<JsonElement> JsonAsync(HttpResponseMessage response) => await response.Content.ReadFromJsonAsync<JsonElement>();

    private static async Task<int> CreateTeamAsync(HttpClient admin, string name) =>
        (await JsonAsync(await admin.PostAsJsonAsync("/api/Teams", new { name }))).GetProperty("id").GetInt32();

    private (int Project, int Environment) AddProjectAndEnvironment(string name)
    {
        using var context = server.Database.CreateContext();
        var project = new Project { Name = name, ProjectGroup = new ProjectGroup { Name = name }, Progression = new Progression { Name = name } };
        var environment = new prireNo.Data.Models.Environment { Name = name };
        context.AddRange(project, environment);
        context.SaveChanges();
        return (project.Id, environment.Id);
    }

    [Fact]
    public async Task BrowseListsSystemTeamsFirstAndShowsDetails()
    {
        var admin = await server.CreateAdminClientAsync();
        await CreateTeamAsync(admin, "Alpha");

        var teams = (await JsonAsync(await admin.GetAsync("/api/Teams"))).EnumerateArray().ToList();
        Assert.True(teams.TakeWhile(t => t.GetProperty("isSystem").GetBoolean()).Select(t => t.GetProperty("systemKey").GetString()).Order().SequenceEqual(["administrators", "everyone"]));
        var administrators = await JsonAsync(await admin.GetAsync($"/api/Teams/{teams.First(t => t.GetProperty("systemKey").GetString() == "administrators").GetProperty("id")}"));
        Assert.Equal("admin", administrators.GetProperty("members")[0].GetProperty("username").GetString());
        Assert.Equal("SystemAdministrator", administrators.GetProperty("roleAssignments")[0].GetProperty("role").GetString());
        Assert.Equal(HttpStatusCode.NotFound, (await admin.GetAsync("/api/Teams/9999")).StatusCode);
    }

    [Fact]
    public async Task CreateNeedsAFreeName()
    {
        var admin = await server.CreateAdminClientAsync();
        Assert.Equal(HttpStatusCode.BadRequest, (await admin.PostAsJsonAsync("/api/Teams", new { name = " " })).StatusCode);
        Assert.Equal(HttpStatusCode.Created, (await admin.PostAsJsonAsync("/api/Teams", new { name = "Bravo", description = "b" })).StatusCode);
        Assert.Equal(HttpStatusCode.Conflict, (await admin.PostAsJsonAsync("/api/Teams", new { name = "Bravo" })).StatusCode);
    }

    [Fact]
    public async Task UpdateRenamesTeamsButNotSystemOnes()
    {
        var admin = await server.CreateAdminClientAsync();
        var id = await CreateTeamAsync(admin, "Charlie");
        await CreateTeamAsync(admin, "Taken");
        var everyone = (await JsonAsync(await admin.GetAsync("/api/Teams"))).EnumerateArray().First(t => t.GetProperty("systemKey").GetString() == "everyone").GetProperty("id");

        Assert.Equal("Cannot rename system teams.", await (await admin.PutAsJsonAsync($"/api/Teams/{everyone}", new { name = "All" })).Content.ReadAsStringAsync());
        Assert.Equal(HttpStatusCode.Conflict, (await admin.PutAsJsonAsync($"/api/Teams/{id}", new { name = "Taken" })).StatusCode);
        Assert.Equal(HttpStatusCode.OK, (await admin.PutAsJsonAsync($"/api/Teams/{id}", new { name = "Charlie 2", description = "renamed" })).StatusCode);
        Assert.Equal("Charlie 2", (await JsonAsync(await admin.GetAsync($"/api/Teams/{id}"))).GetProperty("name").GetString());
    }

    [Fact]
    public async Task DeleteRemovesTeamsButNotSystemOnes()
    {
        var admin = await server.CreateAdminClientAsync();
        var id = await CreateTeamAsync(admin, "Delta");
        var administrators = (await JsonAsync(await admin.GetAsync("/api/Teams"))).EnumerateArray().First(t => t.GetProperty("systemKey").GetString() == "administrators").GetProperty("id");

        Assert.Equal("Cannot delete system teams.", await (await admin.DeleteAsync($"/api/Teams/{administrators}")).Content.ReadAsStringAsync());
        Assert.Equal(HttpStatusCode.NoContent, (await admin.DeleteAsync($"/api/Teams/{id}")).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await admin.GetAsync($"/api/Teams/{id}")).StatusCode);
    }

    [Fact]
    public async Task MembersAreAddedOnceAndRemoved()
    {
        var admin = await server.CreateAdminClientAsync();
        var id = await CreateTeamAsync(admin, "Echo");
        var userId = await UserClients.CreateUserAsync(admin, "echo.user");
        var everyone = (await JsonAsync(await admin.GetAsync("/api/Teams"))).EnumerateArray().First(t => t.GetProperty("systemKey").GetString() == "everyone").GetProperty("id");

        Assert.Equal("At least one user ID is required.", await (await admin.PostAsJsonAsync($"/api/Teams/{id}/members", new { userIds = Array.Empty<string>() })).Content.ReadAsStringAsync());
        Assert.Equal(HttpStatusCode.BadRequest, (await admin.PostAsJsonAsync($"/api/Teams/{everyone}/members", new { userIds = new[] { userId } })).StatusCode);
        Assert.Equal(HttpStatusCode.OK, (await admin.PostAsJsonAsync($"/api/Teams/{id}/members", new { userIds = new[] { userId } })).StatusCode);
        Assert.Equal(HttpStatusCode.OK, (await admin.PostAsJsonAsync($"/api/Teams/{id}/members", new { userIds = new[] { userId } })).StatusCode);
        Assert.Equal(1, (await JsonAsync(await admin.GetAsync($"/api/Teams/{id}"))).GetProperty("memberCount").GetInt32());

        Assert.Equal(HttpStatusCode.NoContent, (await admin.DeleteAsync($"/api/Teams/{id}/members/{userId}")).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await admin.DeleteAsync($"/api/Teams/{id}/members/{userId}")).StatusCode);
    }

    [Fact]
    public async Task GrantingARoleChecksItsScopeAndTakesEffectAtOnce()
    {
        var admin = await server.CreateAdminClientAsync();
        var id = await CreateTeamAsync(admin, "Foxtrot");
        var userId = await UserClients.CreateUserAsync(admin, "fox");
        await admin.PostAsJsonAsync($"/api/Teams/{id}/members", new { userIds = new[] { userId } });
        var user = await UserClients.TokenClientAsync(server, userId);
        var (project, environment) = AddProjectAndEnvironment("fox");
        Assert.Equal(HttpStatusCode.Forbidden, (await user.GetAsync("/api/Users")).StatusCode);

        foreach (var invalid in new object[]
        {
            new { role = "Nope" }, new { role = "ProjectViewer", environmentId = environment }, new { role = "EnvironmentViewer", projectId = project },
            new { role = "SystemManager", projectId = project }, new { role = "LibraryVariableSetEditor", environmentId = environment }
        })
        {
            Assert.Equal(HttpStatusCode.BadRequest, (await admin.PostAsJsonAsync($"/api/Teams/{id}/roles", invalid)).StatusCode);
        }
        var granted = await admin.PostAsJsonAsync($"/api/Teams/{id}/roles", new { role = "ProjectViewer", projectId = project });
        Assert.Equal("fox", (await JsonAsync(granted)).GetProperty("projectName").GetString());
        Assert.Equal(HttpStatusCode.BadRequest, (await admin.PostAsJsonAsync($"/api/Teams/{id}/roles", new { role = "ProjectViewer", projectId = project })).StatusCode);

        Assert.Equal(HttpStatusCode.Created, (await admin.PostAsJsonAsync($"/api/Teams/{id}/roles", new { role = "SystemManager" })).StatusCode);
        Assert.Equal(HttpStatusCode.OK, (await user.GetAsync("/api/Users")).StatusCode);
    }

    [Fact]
    public async Task RevokingARoleTakesEffectAtOnce()
    {
        var admin = await server.CreateAdminClientAsync();
        var id = await CreateTeamAsync(admin, "Golf");
        var userId = await UserClients.CreateUserAsync(admin, "golf.user");
        await admin.PostAsJsonAsync($"/api/Teams/{id}/members", new { userIds = new[] { userId } });
        var user = await UserClients.TokenClientAsync(server, userId);
        var assignment = (await JsonAsync(await admin.PostAsJsonAsync($"/api/Teams/{id}/roles", new { role = "SystemManager" }))).GetProperty("id").GetInt32();
        Assert.Equal(HttpStatusCode.OK, (await user.GetAsync("/api/Teams")).StatusCode);

        Assert.Equal(HttpStatusCode.NotFound, (await admin.DeleteAsync($"/api/Teams/{id + 1000}/roles/{assignment}")).StatusCode);
        Assert.Equal(HttpStatusCode.NoContent, (await admin.DeleteAsync($"/api/Teams/{id}/roles/{assignment}")).StatusCode);
        Assert.Equal(HttpStatusCode.Forbidden, (await user.GetAsync("/api/Teams")).StatusCode);
    }

    [Fact]
    public async Task PermissionsFollowRoleHierarchyScopeAndTheEveryoneTeam()
    {
        var admin = await server.CreateAdminClientAsync();
        var id = await CreateTeamAsync(admin, "Hotel");
        var userId = await UserClients.CreateUserAsync(admin, "hotel.user");
        await admin.PostAsJsonAsync($"/api/Teams/{id}/members", new { userIds = new[] { userId } });
        var (p1, e1) = AddProjectAndEnvironment("hotel1");
        var (p2, e2) = AddProjectAndEnvironment("hotel2");
        await admin.PostAsJsonAsync($"/api/Teams/{id}/roles", new { role = "ProjectLead", projectId = p1 });
        await admin.PostAsJsonAsync($"/api/Teams/{id}/roles", new { role = "EnvironmentViewer", environmentId = e1 });
        using var scope = server.Services.CreateScope();
        var permissions = scope.ServiceProvider.GetRequiredService<IPermissionService>();

        Assert.True(await permissions.CanCreateReleaseAsync(userId, p1) && await permissions.CanEditProjectAsync(userId, p1) && await permissions.CanDeployAsync(userId, p1, e1));
        Assert.False(await permissions.CanDeployAsync(userId, p1, e2) || await permissions.CanViewProjectAsync(userId, p2) || await permissions.CanManageEnvironmentAsync(userId, e1));
        Assert.Equal([p1], await permissions.GetAccessibleProjectIdsAsync(userId));
        Assert.Equal([e1], await permissions.GetAccessibleEnvironmentIdsAsync(userId));
        Assert.False(await permissions.IsSystemAdministratorOrManagerAsync(userId));

        // a global role of the Everyone team reaches every user, members of no team included
        var everyone = (await JsonAsync(await admin.GetAsync("/api/Teams"))).EnumerateArray().First(t => t.GetProperty("systemKey").GetString() == "everyone").GetProperty("id");
        var assignment = (await JsonAsync(await admin.PostAsJsonAsync($"/api/Teams/{everyone}/roles", new { role = "EnvironmentManager" }))).GetProperty("id");
        var loner = await UserClients.CreateUserAsync(admin, "loner");
        Assert.True(await permissions.CanManageEnvironmentAsync(loner, e2) && await permissions.CanViewEnvironmentAsync(userId, e2));
        Assert.Null(await permissions.GetAccessibleEnvironmentIdsAsync(loner));
        await admin.DeleteAsync($"/api/Teams/{everyone}/roles/{assignment}");
    }
}
