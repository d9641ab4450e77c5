using System.Net;
using Microsoft.AspNetCore.Identity;
using Microsoft.Extensions.DependencyInjection;
using prireNo.Data.Models;
using Task = System.Threading.Tasks.Task;

namespace prireNo.Tests;

public class StartupTests : IDisposable
{
    private readonly ServerHost server = new("prireno_tests_startup");

    public void Dispose() => server.Dispose();

    [Fact]
    public async Task FirstStartSeedsAdministratorAndAnswersAnonymousCallsWith401()
    {
        var client = server.CreateClient();

        Assert.Equal(HttpStatusCode.Unauthorized, (await client.GetAsync("/api/Environment")).StatusCode);
        Assert.Equal(HttpStatusCode.OK, (await client.GetAsync("/swagger/v1/swagger.json")).StatusCode);

        using var scope = server.Services.CreateScope();
        var users = scope.ServiceProvider.GetRequiredService<UserManager<ApplicationUser>>();
        var admin = await users.FindByNameAsync("admin");
        Assert.NotNull(admin);
        var permissions = scope.ServiceProvider.GetRequiredService<prireNo.Services.Authorization.IPermissionService>();
        Assert.True(await permissions.IsSystemAdministratorAsync(admin.Id));

        // a second start reuses the seeded data
        Startup.InitializeDatabase(server.Services, scope.ServiceProvider.GetRequiredService<Microsoft.Extensions.Configuration.IConfiguration>());
        var context = scope.ServiceProvider.GetRequiredService<pelvariaContext>();
        Assert.Equal(1, context.Users.Count());
        Assert.Equal(2, context.Teams.Count());
    }
}
