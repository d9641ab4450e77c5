/*
 * Indexes personal access tokens by hash as a unique key and by owning user.
 */
using prireNo.Data.Models;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace prireNo.Data.Configurations;

public class PersonalAccessTokenConfiguration : IEntityTypeConfiguration<PersonalAccessToken>
{
    public void Configure(EntityTypeBuilder<PersonalAccessToken> builder)
    {
        // Two tokens with the same hash cannot both be stored, so a lookup by hash returns at most
        // one row.
        builder.HasIndex(e => e.TokenHash, "IX_PersonalAccessTokens_TokenHash")
            .IsUnique();

        builder.HasIndex(e => e.UserId, "IX_PersonalAccessTokens_UserId");
    }
}
