using Microsoft.EntityFrameworkCore;
using prireNo.Data.Models;

namespace prireNo.Tests;

public class SchemaTests : IDisposable
{
    private readonly TestDatabase database = new("prireno_tests_schema");

    public void Dispose() => database.Dispose();

    [Fact]
    public void MigratedSchemaComputesVersionSortKeyAndKeepsSystemKeysUnique()
    {
        using (var context = database.CreateContext())
        {
            context.Database.Migrate();
            foreach (var version in new[] { "1.10.0", "2.0", "1.9.0" })
            {
                context.Packages.Add(new Package { PackageIdentification = "Web", Version = version, FileName = $"Web.{version}.nupkg" });
            }
            context.Teams.AddRange(new Team { Name = "A" }, new Team { Name = "B" }, new Team { Name = "Everyone", SystemKey = "everyone" });
            context.SaveChanges();
        }

        using (var context = database.CreateContext())
        {
            var packages = context.Packages.OrderBy(p => p.VersionSortKey).ToList();
            Assert.Equal(new[] { "1.9.0", "1.10.0", "2.0" }, packages.Select(p => p.Version));
            // the value SQL Server computes from the same expression
            Assert.Equal("00001.00010.00000.0.0.0", packages[1].VersionSortKey);

            context.Teams.Add(new Team { Name = "Everyone again", SystemKey = "everyone" });
            Assert.Throws<DbUpdateException>(() => context.SaveChanges());
        }
    }
}
