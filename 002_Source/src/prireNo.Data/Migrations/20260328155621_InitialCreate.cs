using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace prireNo.Data.Migrations
{
    /// <inheritdoc />
    public partial class InitialCreate : Migration
    {
    }
}
