using Microsoft.EntityFrameworkCore;
using prireNo.Data.Models;

namespace prireNo.Tests;

public class SchemaTests : IDisposable
{
    private readonly TestDatabase database = new("prireno_tests_schema");

    public void Dispose() => database.Dispose();

    [Fact]
    public void MigratedSchemaKeepsTeamSystemKeysUnique()
    {
        using var context = database.CreateContext();
        context.Database.Migrate();
        context.Teams.AddRange(new Team { Name = "A" }, new Team { Name = "B" }, new Team { Name = "Everyone", SystemKey = "everyone" });
        context.SaveChanges();

        context.Teams.Add(new Team { Name = "Everyone again", SystemKey = "everyone" });
        Assert.Throws<DbUpdateException>(() => context.SaveChanges());
    }
}
