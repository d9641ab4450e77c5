// Stand-in for Microsoft.EntityFrameworkCore.SqlServer: this machine has no SQL Server, so UseSqlServer hands on
// to PostgreSQL through Npgsql. The model's T-SQL (bracketed identifiers, CHARINDEX, string '+') is made to run
// there: brackets become double quotes, and every migration first creates charindex() and a text + text operator.
// SQL Server's SERIALIZABLE transactions wait on each other's locks, where PostgreSQL's abort one of them: here they
// run one at a time under a transaction-scoped advisory lock instead.
using System.Data;
using System.Data.Common;
using System.Text.RegularExpressions;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Migrations.Operations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Infrastructure.Internal;
using Npgsql.EntityFrameworkCore.PostgreSQL.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Migrations.Operations;

namespace Microsoft.EntityFrameworkCore;

public static class SqlServerDbContextOptionsExtensions
{
    public static DbContextOptionsBuilder UseSqlServer(this DbContextOptionsBuilder optionsBuilder, string? connectionString)
    {
        // SQL Server's datetime2 keeps the value as given; Npgsql's legacy timestamp behaviour does the same.
        AppContext.SetSwitch("Npgsql.EnableLegacyTimestampBehavior", true);
        return optionsBuilder.UseNpgsql(connectionString)
            .ReplaceService<IMigrationsSqlGenerator, TransactSqlMigrationsSqlGenerator>()
            .AddInterceptors(new SerializableTransactionInterceptor());
    }
}

public class SerializableTransactionInterceptor : DbTransactionInterceptor
{
    private const string Lock = "SELECT pg_advisory_xact_lock(7294511)";

    public override async ValueTask<InterceptionResult<DbTransaction>> TransactionStartingAsync(
        DbConnection connection, TransactionStartingEventData eventData, InterceptionResult<DbTransaction> result,
        CancellationToken cancellationToken = default)
    {
        if (eventData.IsolationLevel != IsolationLevel.Serializable) return result;
        var transaction = await connection.BeginTransactionAsync(IsolationLevel.ReadCommitted, cancellationToken);
        await using var command = connection.CreateCommand();
        command.Transaction = transaction;
        command.CommandText = Lock;
        await command.ExecuteNonQueryAsync(cancellationToken);
        return InterceptionResult<DbTransaction>.SuppressWithResult(transaction);
    }
}

#pragma warning disable EF1001 // Npgsql's generator and options are internal API
public class TransactSqlMigrationsSqlGenerator : NpgsqlMigrationsSqlGenerator
{
    private const string TransactSqlFunctions = """
        CREATE OR REPLACE FUNCTION charindex(text, text) RETURNS integer
            LANGUAGE sql IMMUTABLE AS 'SELECT strpos($2, $1)';
        CREATE OR REPLACE FUNCTION charindex(text, text, integer) RETURNS integer
            LANGUAGE sql IMMUTABLE AS 'SELECT CASE strpos(substr($2, greatest($3, 1)), $1) WHEN 0 THEN 0
                ELSE strpos(substr($2, greatest($3, 1)), $1) + greatest($3, 1) - 1 END';
        DO $$ BEGIN
            IF NOT EXISTS (SELECT 1 FROM pg_operator WHERE oprname = '+'
                AND oprleft = 'text'::regtype AND oprright = 'text'::regtype) THEN
                CREATE OPERATOR + (LEFTARG = text, RIGHTARG = text, FUNCTION = textcat);
            END IF;
        END $$;
        """;

    public TransactSqlMigrationsSqlGenerator(MigrationsSqlGeneratorDependencies dependencies, INpgsqlSingletonOptions npgsqlSingletonOptions)
        : base(dependencies, npgsqlSingletonOptions)
    {
    }

    public override IReadOnlyList<MigrationCommand> Generate(
        IReadOnlyList<MigrationOperation> operations,
        IModel? model = null,
        MigrationsSqlGenerationOptions options = MigrationsSqlGenerationOptions.Default)
    {
        foreach (var column in operations.OfType<CreateTableOperation>().SelectMany(t => t.Columns))
        {
            column.ComputedColumnSql = QuoteBrackets(column.ComputedColumnSql);
        }
        foreach (var index in operations.OfType<CreateIndexOperation>())
        {
            index.Filter = QuoteBrackets(index.Filter);
        }
        if (operations.Any(o => o is NpgsqlCreateDatabaseOperation or NpgsqlDropDatabaseOperation))
        {
            return base.Generate(operations, model, options);
        }
        return base.Generate(operations.Prepend(new SqlOperation { Sql = TransactSqlFunctions }).ToList(), model, options);
    }

    private static string? QuoteBrackets(string? sql)
        => sql == null ? null : Regex.Replace(sql, @"\[([^\]]+)\]", "\"$1\"");
}
#pragma warning restore EF1001
