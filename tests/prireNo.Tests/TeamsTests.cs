using System.Net.Http.Json;
using Microsoft.Extensions.DependencyInjection;
using prireNo.Data.Models;
using prireNo.Services.Authorization;
using static prireNo.Tests.UserClients;
using Task = System.Threading.Tasks.Task;

namespace prireNo.Tests;

public class TeamsTests(ClassHost<TeamsTests> fixture) : IClassFixture<ClassHost<TeamsTests>>
{
    private readonly ServerHost server = fixture.Server;
    private readonly HttpClient admin = fixture.Admin;

    private async Task<int> TeamAsync(string name) => (await admin.PostAsJsonAsync("/api/Teams", new { name }).Json()).GetProperty("id").GetInt32();

    private async Task<int> SystemTeamAsync(string key) =>
        (await admin.GetJsonAsync("/api/Teams")).EnumerateArray().First(t => t.Text("systemKey") == key).GetProperty("id").GetInt32();

    private async Task<(int Team, string User, HttpClient Client)> MemberAsync(string name)
    {
        var (team, user) = (await TeamAsync(name), await CreateUserAsync(admin, name + ".user"));
        await admin.PostAsJsonAsync($"/api/Teams/{team}/members", new { userIds = new[] { user } });
        return (team, user, await TokenClientAsync(server, user));
    }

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
        await TeamAsync("Alpha");
        var teams = (await admin.GetJsonAsync("/api/Teams")).EnumerateArray().Select(t => t.Text("name"));
        Assert.Equal(["Administrators", "Everyone", "Alpha"], teams.Take(3));

        var administrators = await admin.GetJsonAsync($"/api/Teams/{await SystemTeamAsync("administrators")}");
        Assert.Equal("admin", administrators.GetProperty("members")[0].Text("username"));
        Assert.Equal("SystemAdministrator", administrators.GetProperty("roleAssignments")[0].Text("role"));
        Assert.Equal(404, await admin.GetAsync("/api/Teams/9999").Code());
    }

    [Fact]
    public async Task CreateNeedsAFreeName()
    {
        Assert.Equal(400, await admin.PostAsJsonAsync("/api/Teams", new { name = " " }).Code());
        Assert.Equal(201, await admin.PostAsJsonAsync("/api/Teams", new { name = "Bravo", description = "b" }).Code());
        Assert.Equal(409, await admin.PostAsJsonAsync("/api/Teams", new { name = "Bravo" }).Code());
        Assert.Equal(409, await admin.PostAsJsonAsync("/api/Teams", new { name = " Bravo " }).Code());
    }

    [Fact]
    public async Task UpdateRenamesTeamsButNotSystemOnes()
    {
        var (id, _) = (await TeamAsync("Charlie"), await TeamAsync("Taken"));

        Assert.Equal("Cannot rename system teams.", await admin.PutAsJsonAsync($"/api/Teams/{await SystemTeamAsync("everyone")}", new { name = "All" }).Body());
        Assert.Equal(409, await admin.PutAsJsonAsync($"/api/Teams/{id}", new { name = "Taken" }).Code());
        Assert.Equal(409, await admin.PutAsJsonAsync($"/api/Teams/{id}", new { name = " Taken " }).Code());
        Assert.Equal(200, await admin.PutAsJsonAsync($"/api/Teams/{id}", new { name = "Charlie 2", description = "renamed" }).Code());
        Assert.Equal("Charlie 2", (await admin.GetJsonAsync($"/api/Teams/{id}")).Text("name"));
    }

    [Fact]
    public async Task DeleteRemovesTeamsButNotSystemOnes()
    {
        var id = await TeamAsync("Delta");

        Assert.Equal("Cannot delete system teams.", await admin.DeleteAsync($"/api/Teams/{await SystemTeamAsync("administrators")}").Body());
        Assert.Equal(204, await admin.DeleteAsync($"/api/Teams/{id}").Code());
        Assert.Equal(404, await admin.GetAsync($"/api/Teams/{id}").Code());
    }

    [Fact]
    public async Task MembersAreAddedOnceAndRemoved()
    {
        var (id, user, _) = await MemberAsync("Echo");

        Assert.Equal("At least one user ID is required.", await admin.PostAsJsonAsync($"/api/Teams/{id}/members", new { userIds = Array.Empty<string>() }).Body());
        Assert.Equal(400, await admin.PostAsJsonAsync($"/api/Teams/{await SystemTeamAsync("everyone")}/members", new { userIds = new[] { user } }).Code());
        Assert.Equal(200, await admin.PostAsJsonAsync($"/api/Teams/{id}/members", new { userIds = new[] { user } }).Code());
        Assert.Equal(1, (await admin.GetJsonAsync($"/api/Teams/{id}")).GetProperty("memberCount").GetInt32());
        var twice = await CreateUserAsync(admin, "echo.twice");
        Assert.Equal(200, await admin.PostAsJsonAsync($"/api/Teams/{id}/members", new { userIds = new[] { twice, twice } }).Code());
        Assert.Equal(2, (await admin.GetJsonAsync($"/api/Teams/{id}")).GetProperty("memberCount").GetInt32());
        Assert.Equal(204, await admin.DeleteAsync($"/api/Teams/{id}/members/{user}").Code());
        Assert.Equal(404, await admin.DeleteAsync($"/api/Teams/{id}/members/{user}").Code());
    }

    [Fact]
    public async Task GrantingARoleChecksItsScopeAndTakesEffectAtOnce()
    {
        var (id, _, client) = await MemberAsync("Foxtrot");
        var (project, environment) = AddProjectAndEnvironment("fox");
        Assert.Equal(403, await client.GetAsync("/api/Users").Code());

        foreach (var invalid in new object[]
        {
            new { role = "Nope" }, new { role = "ProjectViewer", environmentId = environment }, new { role = "EnvironmentViewer", projectId = project },
            new { role = "SystemManager", projectId = project }, new { role = "LibraryVariableSetEditor", environmentId = environment }
        })
        {
            Assert.Equal(400, await admin.PostAsJsonAsync($"/api/Teams/{id}/roles", invalid).Code());
        }
        Assert.Equal("fox", (await admin.PostAsJsonAsync($"/api/Teams/{id}/roles", new { role = "ProjectViewer", projectId = project }).Json()).Text("projectName"));
        Assert.Equal(400, await admin.PostAsJsonAsync($"/api/Teams/{id}/roles", new { role = "ProjectViewer", projectId = project }).Code());
        Assert.Equal(201, await admin.PostAsJsonAsync($"/api/Teams/{id}/roles", new { role = "SystemManager" }).Code());
        Assert.Equal(200, await client.GetAsync("/api/Users").Code());
    }

    [Fact]
    public async Task RevokingARoleTakesEffectAtOnce()
    {
        var (id, _, client) = await MemberAsync("Golf");
        var assignment = (await admin.PostAsJsonAsync($"/api/Teams/{id}/roles", new { role = "SystemManager" }).Json()).GetProperty("id");
        Assert.Equal(200, await client.GetAsync("/api/Teams").Code());

        Assert.Equal(404, await admin.DeleteAsync($"/api/Teams/{id + 1000}/roles/{assignment}").Code());
        Assert.Equal(204, await admin.DeleteAsync($"/api/Teams/{id}/roles/{assignment}").Code());
        Assert.Equal(403, await client.GetAsync("/api/Teams").Code());
    }

    [Fact]
    public async Task PermissionsFollowRoleHierarchyScopeAndTheEveryoneTeam()
    {
        var (id, user, _) = await MemberAsync("Hotel");
        var ((p1, e1), (p2, e2)) = (AddProjectAndEnvironment("hotel1"), AddProjectAndEnvironment("hotel2"));
        await admin.PostAsJsonAsync($"/api/Teams/{id}/roles", new { role = "ProjectLead", projectId = p1 });
        await admin.PostAsJsonAsync($"/api/Teams/{id}/roles", new { role = "EnvironmentViewer", environmentId = e1 });
        using var scope = server.Services.CreateScope();
        var permissions = scope.ServiceProvider.GetRequiredService<IPermissionService>();

        Assert.True(await permissions.CanCreateReleaseAsync(user, p1) && await permissions.CanEditProjectAsync(user, p1) && await permissions.CanDeployAsync(user, p1, e1));
        Assert.False(await permissions.CanDeployAsync(user, p1, e2) || await permissions.CanViewProjectAsync(user, p2) || await permissions.CanManageEnvironmentAsync(user, e1));
        Assert.Equal([p1], await permissions.GetAccessibleProjectIdsAsync(user));
        Assert.Equal([e1], await permissions.GetAccessibleEnvironmentIdsAsync(user));
        Assert.False(await permissions.IsSystemAdministratorOrManagerAsync(user));

        // a global role of the Everyone team reaches every user, members of no team included
        var everyone = await SystemTeamAsync("everyone");
        var assignment = (await admin.PostAsJsonAsync($"/api/Teams/{everyone}/roles", new { role = "EnvironmentManager" }).Json()).GetProperty("id");
        var loner = await CreateUserAsync(admin, "loner");
        Assert.True(await permissions.CanManageEnvironmentAsync(loner, e2) && await permissions.CanViewEnvironmentAsync(user, e2));
        Assert.Null(await permissions.GetAccessibleEnvironmentIdsAsync(loner));
        await admin.DeleteAsync($"/api/Teams/{everyone}/roles/{assignment}");
    }
}
