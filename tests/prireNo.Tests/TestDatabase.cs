using Microsoft.EntityFrameworkCore;
using Npgsql;
using prireNo.Data.Models;

namespace prireNo.Tests;

/// <summary>
/// A database of its own for one test class on the test PostgreSQL server (stubs/postgres.sh), dropped at the end.
/// </summary>
public sealed class TestDatabase : IDisposable
{
    private const string Server = "Server=127.0.0.1;Port=5432;User Id=pelvaria;Password=pelvaria";

    private readonly string name;

    static TestDatabase()
    {
        // as UseSqlServer does; it must be set before this class first uses Npgsql
        AppContext.SetSwitch("Npgsql.EnableLegacyTimestampBehavior", true);
    }

    public TestDatabase(string name)
    {
        this.name = name;
        ConnectionString = $"{Server};Database={name}";
        Drop();
    }

    public string ConnectionString { get; }

    public pelvariaContext CreateContext()
    {
        var options = new DbContextOptionsBuilder<pelvariaContext>();
        options.UseSqlServer(ConnectionString);
        return new pelvariaContext(options.Options);
    }

    public void Dispose() => Drop();

    private void Drop()
    {
        NpgsqlConnection.ClearAllPools();
        using var connection = new NpgsqlConnection($"{Server};Database=postgres");
        connection.Open();
        using var command = new NpgsqlCommand($"DROP DATABASE IF EXISTS \"{name}\" WITH (FORCE)", connection);
        for (var attempt = 1; ; attempt++)
        {
            try
            {
                command.ExecuteNonQuery();
                return;
            }
            // PostgreSQL 15 refuses to end an autovacuum worker busy on the database; the worker is gone a moment later
            catch (PostgresException e) when (e.SqlState == PostgresErrorCodes.InsufficientPrivilege && attempt < 40)
            {
                Thread.Sleep(250);
            }
        }
    }
}
