/*
 * Defines VersionSortKey as a stored computed column that turns the Version text into a
 * fixed-width, zero-padded key, so that comparing keys as strings orders versions numerically. It
 * also indexes packages by identification and version.
 */
using prireNo.Data.Models;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace prireNo.Data.Configurations;

public class PackageConfiguration : IEntityTypeConfiguration<Package>
{
    public void Configure(EntityTypeBuilder<Package> builder)
    {
        // Each part appends '.0.0.0' so missing segments read as 0, and finds its segment between
        // dots with nested CHARINDEX calls. It then left-pads the segment with RIGHT('00000' + x,
        // 5), which keeps only the last five characters.
        const string major = "RIGHT('00000' + LEFT([Version] + '.0.0.0', CHARINDEX('.', [Version] + '.0.0.0') - 1), 5)";
        const string minor = "RIGHT('00000' + SUBSTRING([Version] + '.0.0.0', CHARINDEX('.', [Version] + '.0.0.0') + 1, CHARINDEX('.', [Version] + '.0.0.0', CHARINDEX('.', [Version] + '.0.0.0') + 1) - CHARINDEX('.', [Version] + '.0.0.0') - 1), 5)";
        const string patch = "RIGHT('00000' + SUBSTRING([Version] + '.0.0.0', CHARINDEX('.', [Version] + '.0.0.0', CHARINDEX('.', [Version] + '.0.0.0') + 1) + 1, CHARINDEX('.', [Version] + '.0.0.0', CHARINDEX('.', [Version] + '.0.0.0', CHARINDEX('.', [Version] + '.0.0.0') + 1) + 1) - CHARINDEX('.', [Version] + '.0.0.0', CHARINDEX('.', [Version] + '.0.0.0') + 1) - 1), 5)";
        const string build = "RIGHT('00000' + SUBSTRING([Version] + '.0.0.0', CHARINDEX('.', [Version] + '.0.0.0', CHARINDEX('.', [Version] + '.0.0.0', CHARINDEX('.', [Version] + '.0.0.0') + 1) + 1) + 1, CHARINDEX('.', [Version] + '.0.0.0', CHARINDEX('.', [Version] + '.0.0.0', CHARINDEX('.', [Version] + '.0.0.0', CHARINDEX('.', [Version] + '.0.0.0') + 1) + 1) + 1) - CHARINDEX('.', [Version] + '.0.0.0', CHARINDEX('.', [Version] + '.0.0.0', CHARINDEX('.', [Version] + '.0.0.0') + 1) + 1) - 1), 5)";

        // Version '1.2' becomes '1.2.0.0.0' and gives '00001.00002.00000.00000'. Version '10.0'
        // gives '00010…', which sorts after '9.0' ('00009…') even though '1' < '9'.
        var versionSortKeyExpression = $"{major} + '.' + {minor} + '.' + {patch} + '.' + {build}";

        // stored: true persists the value in the table and recomputes it when the row is written,
        // instead of evaluating it on every read.
        _ = builder.Property(p => p.VersionSortKey).HasComputedColumnSql(versionSortKeyExpression, stored: true);
        builder.HasIndex(e => new { e.PackageIdentification, e.Version }, "IX_Package_PackageIdentification_Version");
    }
}
