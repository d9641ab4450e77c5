/*
 * Creates the full starting PostgreSQL schema for pelvariaContext in a single Up pass. It covers
 * the ASP.NET Core Identity tables, an audit log, and the application's project, environment,
 * deployment, package, team and variable tables. Every operation goes through the one
 * migrationBuilder, which records the steps in call order. Tables with no foreign keys come first,
 * each dependent table comes only after the tables it references, and all indexes come last, after
 * every table exists. Many application tables keep their main payload in a Json text column beside
 * a few queryable columns. The referential action on each foreign key decides what a delete does:
 * remove dependent rows, block the delete, or clear the column.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;
using prireNo.Data.Models;

#nullable disable

namespace prireNo.Data.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(pelvariaContext))]
    [Migration("20260328155621_InitialCreate")]
    public partial class InitialCreate : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Role Id is text with no value generation, so the caller must supply it on insert.
            // The table is created before AspNetRoleClaims and AspNetUserRoles because their
            // foreign keys point at it.
            migrationBuilder.CreateTable(
                name: "AspNetRoles",
                columns: table => new
                {
                    Id = table.Column<string>(type: "text", nullable: false),
                    Name = table.Column<string>(type: "character varying(256)", maxLength: 256, nullable: true),
                    NormalizedName = table.Column<string>(type: "character varying(256)", maxLength: 256, nullable: true),
                    ConcurrencyStamp = table.Column<string>(type: "text", nullable: true)
                },
                constraints: table =>
                {
                    // The key covers Id only. The uniqueness of NormalizedName comes from
                    // RoleNameIndex, created further down, not from this constraint.
                    table.PrimaryKey("PK_AspNetRoles", x => x.Id);
                });

            // Adds DisplayName, AuthenticationSource, Created and LastLogin to the standard
            // Identity user columns. Created and LastLogin are "timestamp without time zone"
            // mapped to DateTime, so PostgreSQL stores no offset and the zone is whatever the
            // writing code used. LockoutEnd and the application tables use timestamptz instead.
            // The 256-character limits make the database reject longer user names and emails.
            migrationBuilder.CreateTable(
                name: "AspNetUsers",
                columns: table => new
                {
                    Id = table.Column<string>(type: "text", nullable: false),
                    DisplayName = table.Column<string>(type: "text", nullable: true),
                    AuthenticationSource = table.Column<int>(type: "integer", nullable: false),
                    Created = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    LastLogin = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    UserName = table.Column<string>(type: "character varying(256)", maxLength: 256, nullable: true),
                    NormalizedUserName = table.Column<string>(type: "character varying(256)", maxLength: 256, nullable: true),
                    Email = table.Column<string>(type: "character varying(256)", maxLength: 256, nullable: true),
                    NormalizedEmail = table.Column<string>(type: "character varying(256)", maxLength: 256, nullable: true),
                    EmailConfirmed = table.Column<bool>(type: "boolean", nullable: false),
                    PasswordHash = table.Column<string>(type: "text", nullable: true),
                    SecurityStamp = table.Column<string>(type: "text", nullable: true),
                    ConcurrencyStamp = table.Column<string>(type: "text", nullable: true),
                    PhoneNumber = table.Column<string>(type: "text", nullable: true),
                    PhoneNumberConfirmed = table.Column<bool>(type: "boolean", nullable: false),
                    TwoFactorEnabled = table.Column<bool>(type: "boolean", nullable: false),
                    LockoutEnd = table.Column<DateTimeOffset>(type: "timestamp with time zone", nullable: true),
                    LockoutEnabled = table.Column<bool>(type: "boolean", nullable: false),
                    AccessFailedCount = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    // The text Id is supplied by the application. Claims, logins, role links,
                    // tokens, personal access tokens and team memberships all reference this
                    // column with cascade delete, so removing a user removes those rows too.
                    table.PrimaryKey("PK_AspNetUsers", x => x.Id);
                });

            // AuditLog is the only table here with a bigint key; the other generated keys are
            // integer. UserId and UserName are plain text with no foreign key, so entries survive
            // deletion of the user, and UserName keeps whatever value was written at the time.
            // Action and EntityType are required; the other descriptive columns may be null.
            migrationBuilder.CreateTable(
                name: "AuditLog",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Timestamp = table.Column<DateTimeOffset>(type: "timestamp with time zone", nullable: false),
                    UserId = table.Column<string>(type: "text", nullable: true),
                    UserName = table.Column<string>(type: "text", nullable: true),
                    Action = table.Column<string>(type: "text", nullable: false),
                    EntityType = table.Column<string>(type: "text", nullable: false),
                    EntityId = table.Column<string>(type: "text", nullable: true),
                    EntityName = table.Column<string>(type: "text", nullable: true),
                    Details = table.Column<string>(type: "text", nullable: true),
                    IpAddress = table.Column<string>(type: "text", nullable: true)
                },
                constraints: table =>
                {
                    // The primary key is the identity Id. All lookups by entity, time or user go
                    // through the four AuditLog indexes created further down.
                    table.PrimaryKey("PK_AuditLog", x => x.Id);
                });

            // IdentityByDefaultColumn maps to GENERATED BY DEFAULT AS IDENTITY, and every
            // generated Id in this schema uses it. The database fills Id when an insert leaves it
            // out but accepts an explicit value. An explicit value does not advance the identity
            // sequence, so a later generated Id can clash with one inserted by hand. Certificate
            // keeps Thumbprint, Subject and NotAfter as columns beside Json.
            // AvailableInEnvironments is free text, not a foreign key, and ArchivedOn stays null
            // unless a value is written.
            migrationBuilder.CreateTable(
                name: "Certificate",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Name = table.Column<string>(type: "text", nullable: false),
                    Thumbprint = table.Column<string>(type: "text", nullable: false),
                    Subject = table.Column<string>(type: "text", nullable: false),
                    NotAfter = table.Column<DateTimeOffset>(type: "timestamp with time zone", nullable: false),
                    AvailableInEnvironments = table.Column<string>(type: "text", nullable: true),
                    CreatedOn = table.Column<DateTimeOffset>(type: "timestamp with time zone", nullable: false),
                    ArchivedOn = table.Column<DateTimeOffset>(type: "timestamp with time zone", nullable: true),
                    Json = table.Column<string>(type: "text", nullable: false)
                },
                constraints: table =>
                {
                    // Thumbprint is not part of the key, and its index further down is not unique,
                    // so two certificate rows may share a thumbprint.
                    table.PrimaryKey("PK_Certificate", x => x.Id);
                });

            // Each row is only an Item name and a Json payload. Nothing in this schema indexes
            // Item or makes it unique, so two rows may carry the same Item value.
            migrationBuilder.CreateTable(
                name: "Configuration",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Item = table.Column<string>(type: "text", nullable: false),
                    Json = table.Column<string>(type: "text", nullable: false)
                },
                constraints: table =>
                {
                    // Configuration has no foreign keys in either direction, so its rows can be
                    // inserted or deleted independently of all other tables.
                    table.PrimaryKey("PK_Configuration", x => x.Id);
                });

            // Name is required but nothing here makes it unique. Deployment and TeamRoleAssignment
            // reference Environment.Id through foreign keys. Task.EnvironmentId,
            // DeploymentHistory.EnvironmentId and Target.Environments do not, so the database
            // never checks those values against this table.
            migrationBuilder.CreateTable(
                name: "Environment",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Name = table.Column<string>(type: "text", nullable: false),
                    Description = table.Column<string>(type: "text", nullable: true),
                    Json = table.Column<string>(type: "text", nullable: false),
                    Created = table.Column<DateTimeOffset>(type: "timestamp with time zone", nullable: false),
                    CreatedBy = table.Column<string>(type: "text", nullable: true)
                },
                constraints: table =>
                {
                    // Deleting an environment removes its Deployment rows by cascade and clears
                    // EnvironmentId on team role assignments. The delete fails if
                    // DeploymentHistory rows still reference a removed deployment.
                    table.PrimaryKey("PK_Environment", x => x.Id);
                });

            // Name is made unique by IX_LibraryVariableSet_Name further down. CreatedOn and
            // UpdatedOn are both non-null, so every insert carries both timestamps. Projects reach
            // these sets only through ProjectLibraryVariableSetLink.
            migrationBuilder.CreateTable(
                name: "LibraryVariableSet",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Name = table.Column<string>(type: "text", nullable: false),
                    Description = table.Column<string>(type: "text", nullable: true),
                    CreatedOn = table.Column<DateTimeOffset>(type: "timestamp with time zone", nullable: false),
                    UpdatedOn = table.Column<DateTimeOffset>(type: "timestamp with time zone", nullable: false)
                },
                constraints: table =>
                {
                    // The Restrict foreign key from ProjectLibraryVariableSetLink means a set
                    // cannot be deleted while any project still links to it.
                    table.PrimaryKey("PK_LibraryVariableSet", x => x.Id);
                });

            // TaskId and ProjectId are required integers with no foreign key or index. The
            // database never checks that the task or project exists, and it keeps intervention
            // rows when either one is deleted. State is required text, while CompletedOn,
            // CompletedBy and Notes are nullable.
            migrationBuilder.CreateTable(
                name: "ManualIntervention",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    TaskId = table.Column<int>(type: "integer", nullable: false),
                    ProjectId = table.Column<int>(type: "integer", nullable: false),
                    StepName = table.Column<string>(type: "text", nullable: false),
                    State = table.Column<string>(type: "text", nullable: false),
                    CompletedOn = table.Column<DateTimeOffset>(type: "timestamp with time zone", nullable: true),
                    CompletedBy = table.Column<string>(type: "text", nullable: true),
                    Notes = table.Column<string>(type: "text", nullable: true),
                    CreatedOn = table.Column<DateTimeOffset>(type: "timestamp with time zone", nullable: false)
                },
                constraints: table =>
                {
                    // With no index other than the key, a search by TaskId or ProjectId reads the
                    // whole table.
                    table.PrimaryKey("PK_ManualIntervention", x => x.Id);
                });

            // VersionSortKey is declared with computedColumnSql and stored: true, so the database
            // derives it from Version and persists it on write; application inserts should not set
            // it. SizeInBytes is a 32-bit integer, so it holds at most 2,147,483,647 bytes.
            // Sha256, Description and CreatedBy may be null.
            migrationBuilder.CreateTable(
                name: "Package",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    PackageIdentification = table.Column<string>(type: "text", nullable: false),
                    Version = table.Column<string>(type: "text", nullable: false),
                    VersionSortKey = table.Column<string>(type: "text", nullable: true, computedColumnSql: "RIGHT('00000' + LEFT([Version] + '.0.0.0', CHARINDEX('.', [Version] + '.0.0.0') - 1), 5) + '.' + RIGHT('00000' + SUBSTRING([Version] + '.0.0.0', CHARINDEX('.', [Version] + '.0.0.0') + 1, CHARINDEX('.', [Version] + '.0.0.0', CHARINDEX('.', [Version] + '.0.0.0') + 1) - CHARINDEX('.', [Version] + '.0.0.0') - 1), 5) + '.' + RIGHT('00000' + SUBSTRING([Version] + '.0.0.0', CHARINDEX('.', [Version] + '.0.0.0', CHARINDEX('.', [Version] + '.0.0.0') + 1) + 1, CHARINDEX('.', [Version] + '.0.0.0', CHARINDEX('.', [Version] + '.0.0.0', CHARINDEX('.', [Version] + '.0.0.0') + 1) + 1) - CHARINDEX('.', [Version] + '.0.0.0', CHARINDEX('.', [Version] + '.0.0.0') + 1) - 1), 5) + '.' + RIGHT('00000' + SUBSTRING([Version] + '.0.0.0', CHARINDEX('.', [Version] + '.0.0.0', CHARINDEX('.', [Version] + '.0.0.0', CHARINDEX('.', [Version] + '.0.0.0') + 1) + 1) + 1, CHARINDEX('.', [Version] + '.0.0.0', CHARINDEX('.', [Version] + '.0.0.0', CHARINDEX('.', [Version] + '.0.0.0', CHARINDEX('.', [Version] + '.0.0.0') + 1) + 1) + 1) - CHARINDEX('.', [Version] + '.0.0.0', CHARINDEX('.', [Version] + '.0.0.0', CHARINDEX('.', [Version] + '.0.0.0') + 1) + 1) - 1), 5)", stored: true),
                    FileName = table.Column<string>(type: "text", nullable: false),
                    Description = table.Column<string>(type: "text", nullable: true),
                    Sha256 = table.Column<string>(type: "text", nullable: true),
                    SizeInBytes = table.Column<int>(type: "integer", nullable: false),
                    Created = table.Column<DateTimeOffset>(type: "timestamp with time zone", nullable: false),
                    CreatedBy = table.Column<string>(type: "text", nullable: true)
                },
                constraints: table =>
                {
                    // Only Id is unique. The later index on PackageIdentification and Version is
                    // not unique, so the same identification and version can be stored twice.
                    table.PrimaryKey("PK_Package", x => x.Id);
                });

            // Progression rows are referenced by Project.ProgressionId with Restrict, and
            // IX_Progression_Name makes Name unique, so each name appears once.
            migrationBuilder.CreateTable(
                name: "Progression",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Name = table.Column<string>(type: "text", nullable: false),
                    Description = table.Column<string>(type: "text", nullable: true),
                    Json = table.Column<string>(type: "text", nullable: false),
                    CreatedOn = table.Column<DateTimeOffset>(type: "timestamp with time zone", nullable: false)
                },
                constraints: table =>
                {
                    // Because of the Restrict foreign key, a progression can be deleted only after
                    // no project points at it.
                    table.PrimaryKey("PK_Progression", x => x.Id);
                });

            // Project.ProjectGroupId references this table with no onDelete argument, which EF
            // passes as NoAction. A group therefore cannot be deleted while any project still
            // belongs to it.
            migrationBuilder.CreateTable(
                name: "ProjectGroup",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Name = table.Column<string>(type: "text", nullable: false),
                    Description = table.Column<string>(type: "text", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ProjectGroup", x => x.Id);
                });

            // Roles and Environments are required text, not foreign keys, so whatever they list is
            // never checked against Environment or any role table. Port is a plain integer with no
            // range constraint. Disabled is a required boolean, so inserts must state it.
            migrationBuilder.CreateTable(
                name: "Target",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Name = table.Column<string>(type: "text", nullable: false),
                    Hostname = table.Column<string>(type: "text", nullable: false),
                    Port = table.Column<int>(type: "integer", nullable: false),
                    Thumbprint = table.Column<string>(type: "text", nullable: false),
                    Roles = table.Column<string>(type: "text", nullable: false),
                    Environments = table.Column<string>(type: "text", nullable: false),
                    Disabled = table.Column<bool>(type: "boolean", nullable: false),
                    Json = table.Column<string>(type: "text", nullable: false),
                    Created = table.Column<DateTimeOffset>(type: "timestamp with time zone", nullable: false),
                    CreatedBy = table.Column<string>(type: "text", nullable: true)
                },
                constraints: table =>
                {
                    // No index exists on Hostname or Thumbprint, so nothing stops two targets from
                    // sharing either value.
                    table.PrimaryKey("PK_Target", x => x.Id);
                });

            // State is required text and is indexed by IX_Task_State for filtering by state.
            // Queued is required, while Started and Completed are nullable. DurationInSeconds is a
            // required integer. ProjectId is indexed but is not a foreign key, and EnvironmentId
            // is neither.
            migrationBuilder.CreateTable(
                name: "Task",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Name = table.Column<string>(type: "text", nullable: false),
                    Description = table.Column<string>(type: "text", nullable: true),
                    State = table.Column<string>(type: "text", nullable: false),
                    Queued = table.Column<DateTimeOffset>(type: "timestamp with time zone", nullable: false),
                    Started = table.Column<DateTimeOffset>(type: "timestamp with time zone", nullable: true),
                    Completed = table.Column<DateTimeOffset>(type: "timestamp with time zone", nullable: true),
                    DurationInSeconds = table.Column<int>(type: "integer", nullable: false),
                    ErrorDetails = table.Column<string>(type: "text", nullable: true),
                    Json = table.Column<string>(type: "text", nullable: true),
                    ProjectId = table.Column<int>(type: "integer", nullable: true),
                    EnvironmentId = table.Column<int>(type: "integer", nullable: true)
                },
                constraints: table =>
                {
                    // Deployment.TaskId references this key with cascade, so deleting a task
                    // deletes its deployments. The delete fails if DeploymentHistory rows still
                    // reference those deployments.
                    table.PrimaryKey("PK_Task", x => x.Id);
                });

            // Name gets a unique index, and so does SystemKey. IsSystem is a required flag kept
            // separately from SystemKey, and nothing in the schema ties the two together.
            migrationBuilder.CreateTable(
                name: "Team",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Name = table.Column<string>(type: "text", nullable: false),
                    Description = table.Column<string>(type: "text", nullable: true),
                    IsSystem = table.Column<bool>(type: "boolean", nullable: false),
                    SystemKey = table.Column<string>(type: "text", nullable: true),
                    Created = table.Column<DateTimeOffset>(type: "timestamp with time zone", nullable: false),
                    CreatedBy = table.Column<string>(type: "text", nullable: true)
                },
                constraints: table =>
                {
                    // Deleting a team cascades to both TeamMember and TeamRoleAssignment, removing
                    // its memberships and role assignments.
                    table.PrimaryKey("PK_Team", x => x.Id);
                });

            // The key constraint is named PK_Variables even though the table is Variable, and
            // errors will report that name. OwnedBy is an integer with no foreign key, and SetType
            // is limited to 50 characters. The payload column is spelled JSON in capitals. Because
            // identifiers are created quoted and PostgreSQL folds unquoted names to lower case,
            // hand-written SQL must quote "JSON" exactly, as it must for every mixed-case name
            // here.
            migrationBuilder.CreateTable(
                name: "Variable",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    OwnedBy = table.Column<int>(type: "integer", nullable: false),
                    SetType = table.Column<string>(type: "character varying(50)", maxLength: 50, nullable: false),
                    JSON = table.Column<string>(type: "text", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Variables", x => x.Id);
                });

            // From here on, each table has foreign keys, so each one is created only after the
            // tables it points to.
            migrationBuilder.CreateTable(
                name: "AspNetRoleClaims",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    RoleId = table.Column<string>(type: "text", nullable: false),
                    ClaimType = table.Column<string>(type: "text", nullable: true),
                    ClaimValue = table.Column<string>(type: "text", nullable: true)
                },
                constraints: table =>
                {
                    // Id is generated, and RoleId carries the link back to the role.
                    table.PrimaryKey("PK_AspNetRoleClaims", x => x.Id);
                    // Cascade: deleting a role deletes its claims. PostgreSQL does not index a
                    // referencing column on its own, so IX_AspNetRoleClaims_RoleId is added later
                    // for lookups by role.
                    table.ForeignKey(
                        name: "FK_AspNetRoleClaims_AspNetRoles_RoleId",
                        column: x => x.RoleId,
                        principalTable: "AspNetRoles",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Same shape as role claims, keyed per user instead of per role.
            migrationBuilder.CreateTable(
                name: "AspNetUserClaims",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    UserId = table.Column<string>(type: "text", nullable: false),
                    ClaimType = table.Column<string>(type: "text", nullable: true),
                    ClaimValue = table.Column<string>(type: "text", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AspNetUserClaims", x => x.Id);
                    // Cascade: deleting a user deletes that user's claims, and
                    // IX_AspNetUserClaims_UserId supports lookups by user.
                    table.ForeignKey(
                        name: "FK_AspNetUserClaims_AspNetUsers_UserId",
                        column: x => x.UserId,
                        principalTable: "AspNetUsers",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "AspNetUserLogins",
                columns: table => new
                {
                    LoginProvider = table.Column<string>(type: "text", nullable: false),
                    ProviderKey = table.Column<string>(type: "text", nullable: false),
                    ProviderDisplayName = table.Column<string>(type: "text", nullable: true),
                    UserId = table.Column<string>(type: "text", nullable: false)
                },
                constraints: table =>
                {
                    // The composite key means one provider key under one login provider maps to
                    // exactly one user. Linking the same external account to a second user fails
                    // with a key violation.
                    table.PrimaryKey("PK_AspNetUserLogins", x => new { x.LoginProvider, x.ProviderKey });
                    // Cascade: deleting a user removes that user's external logins, and the later
                    // UserId index serves lookups of logins per user.
                    table.ForeignKey(
                        name: "FK_AspNetUserLogins_AspNetUsers_UserId",
                        column: x => x.UserId,
                        principalTable: "AspNetUsers",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "AspNetUserRoles",
                columns: table => new
                {
                    UserId = table.Column<string>(type: "text", nullable: false),
                    RoleId = table.Column<string>(type: "text", nullable: false)
                },
                constraints: table =>
                {
                    // The pair key rejects giving the same role to a user twice. Because UserId
                    // leads the key, it also serves lookups by user, while
                    // IX_AspNetUserRoles_RoleId serves lookups by role.
                    table.PrimaryKey("PK_AspNetUserRoles", x => new { x.UserId, x.RoleId });
                    // Cascade from the role side: deleting a role removes every user's link to it.
                    table.ForeignKey(
                        name: "FK_AspNetUserRoles_AspNetRoles_RoleId",
                        column: x => x.RoleId,
                        principalTable: "AspNetRoles",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // Cascade from the user side: deleting a user removes all of that user's role
                    // links.
                    table.ForeignKey(
                        name: "FK_AspNetUserRoles_AspNetUsers_UserId",
                        column: x => x.UserId,
                        principalTable: "AspNetUsers",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "AspNetUserTokens",
                columns: table => new
                {
                    UserId = table.Column<string>(type: "text", nullable: false),
                    LoginProvider = table.Column<string>(type: "text", nullable: false),
                    Name = table.Column<string>(type: "text", nullable: false),
                    Value = table.Column<string>(type: "text", nullable: true)
                },
                constraints: table =>
                {
                    // One Value per user, provider and token name. Storing a token again under the
                    // same three values must update the existing row rather than insert a new one.
                    table.PrimaryKey("PK_AspNetUserTokens", x => new { x.UserId, x.LoginProvider, x.Name });
                    // Cascade: deleting a user deletes all of that user's stored tokens.
                    table.ForeignKey(
                        name: "FK_AspNetUserTokens_AspNetUsers_UserId",
                        column: x => x.UserId,
                        principalTable: "AspNetUsers",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // TokenHash is required and made unique by IX_PersonalAccessTokens_TokenHash, so no
            // two tokens share a hash. TokenPrefix is stored beside it. ExpiresAt, LastUsedAt,
            // LastUsedIpAddress and RevokedAt are nullable and stay null until written.
            migrationBuilder.CreateTable(
                name: "PersonalAccessTokens",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    UserId = table.Column<string>(type: "text", nullable: false),
                    Name = table.Column<string>(type: "text", nullable: false),
                    TokenHash = table.Column<string>(type: "text", nullable: false),
                    TokenPrefix = table.Column<string>(type: "text", nullable: false),
                    ExpiresAt = table.Column<DateTimeOffset>(type: "timestamp with time zone", nullable: true),
                    LastUsedAt = table.Column<DateTimeOffset>(type: "timestamp with time zone", nullable: true),
                    LastUsedIpAddress = table.Column<string>(type: "text", nullable: true),
                    Created = table.Column<DateTimeOffset>(type: "timestamp with time zone", nullable: false),
                    RevokedAt = table.Column<DateTimeOffset>(type: "timestamp with time zone", nullable: true)
                },
                constraints: table =>
                {
                    // Id is generated, and the token row belongs to one user through UserId.
                    table.PrimaryKey("PK_PersonalAccessTokens", x => x.Id);
                    // Cascade: deleting a user deletes that user's personal access tokens.
                    table.ForeignKey(
                        name: "FK_PersonalAccessTokens_AspNetUsers_UserId",
                        column: x => x.UserId,
                        principalTable: "AspNetUsers",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Both ProjectGroupId and ProgressionId are required, so a project can only be
            // inserted once its group and progression rows exist. That is why this table comes
            // after Progression and ProjectGroup.
            migrationBuilder.CreateTable(
                name: "Project",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Name = table.Column<string>(type: "text", nullable: false),
                    Description = table.Column<string>(type: "text", nullable: true),
                    ProjectGroupId = table.Column<int>(type: "integer", nullable: false),
                    ProgressionId = table.Column<int>(type: "integer", nullable: false),
                    Logo = table.Column<string>(type: "text", nullable: true),
                    Created = table.Column<DateTimeOffset>(type: "timestamp with time zone", nullable: false),
                    CreatedBy = table.Column<string>(type: "text", nullable: true)
                },
                constraints: table =>
                {
                    // Project.Id is the parent for Process, Release, Deployment,
                    // ProjectLibraryVariableSetLink, TeamRoleAssignment and DeploymentHistory.
                    table.PrimaryKey("PK_Project", x => x.Id);
                    // Restrict: PostgreSQL refuses, at once, to delete a progression that any
                    // project still uses.
                    table.ForeignKey(
                        name: "FK_Project_Progression",
                        column: x => x.ProgressionId,
                        principalTable: "Progression",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                    // No onDelete is given, so NoAction applies. Deleting a group that still has
                    // projects fails when the statement finishes.
                    table.ForeignKey(
                        name: "FK_Project_ProjectGroup",
                        column: x => x.ProjectGroupId,
                        principalTable: "ProjectGroup",
                        principalColumn: "Id");
                });

            // Memberships have their own generated Id. The unique index on (TeamId, UserId)
            // created later stops the same user joining one team twice.
            migrationBuilder.CreateTable(
                name: "TeamMember",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    TeamId = table.Column<int>(type: "integer", nullable: false),
                    UserId = table.Column<string>(type: "text", nullable: false),
                    Added = table.Column<DateTimeOffset>(type: "timestamp with time zone", nullable: false)
                },
                constraints: table =>
                {
                    // Id is the key, while the team and user pair is enforced separately by
                    // IX_TeamMember_TeamId_UserId.
                    table.PrimaryKey("PK_TeamMember", x => x.Id);
                    // Cascade: deleting a team removes its memberships.
                    table.ForeignKey(
                        name: "FK_TeamMember_Team",
                        column: x => x.TeamId,
                        principalTable: "Team",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // Cascade: deleting a user removes that user from every team.
                    table.ForeignKey(
                        name: "FK_TeamMember_User",
                        column: x => x.UserId,
                        principalTable: "AspNetUsers",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Each Process row belongs to one project. Nothing makes ProjectId unique, so the
            // schema allows several Process rows per project.
            migrationBuilder.CreateTable(
                name: "Process",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    ProjectId = table.Column<int>(type: "integer", nullable: false),
                    Json = table.Column<string>(type: "text", nullable: false),
                    Created = table.Column<DateTimeOffset>(type: "timestamp with time zone", nullable: false),
                    CreatedBy = table.Column<string>(type: "text", nullable: true)
                },
                constraints: table =>
                {
                    // The key is the generated Id, and IX_FK_Process_Project serves lookups by
                    // project.
                    table.PrimaryKey("PK_Process", x => x.Id);
                    // Cascade: deleting a project deletes its processes.
                    table.ForeignKey(
                        name: "FK_Process_Project",
                        column: x => x.ProjectId,
                        principalTable: "Project",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "ProjectLibraryVariableSetLink",
                columns: table => new
                {
                    ProjectId = table.Column<int>(type: "integer", nullable: false),
                    LibraryVariableSetId = table.Column<int>(type: "integer", nullable: false),
                    SortOrder = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    // The pair key links a library variable set to a project at most once.
                    // SortOrder is not unique, so two links of one project may share a position.
                    table.PrimaryKey("PK_ProjectLibraryVariableSetLink", x => new { x.ProjectId, x.LibraryVariableSetId });
                    // The constraint name is cut to 63 characters and ends with "~", because
                    // PostgreSQL identifiers are limited to 63 bytes. Restrict blocks deleting a
                    // set that any project still links to.
                    table.ForeignKey(
                        name: "FK_ProjectLibraryVariableSetLink_LibraryVariableSet_LibraryVar~",
                        column: x => x.LibraryVariableSetId,
                        principalTable: "LibraryVariableSet",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                    // Cascade: deleting a project drops its links. The linked sets remain.
                    table.ForeignKey(
                        name: "FK_ProjectLibraryVariableSetLink_Project_ProjectId",
                        column: x => x.ProjectId,
                        principalTable: "Project",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Version is required text, but nothing here makes it unique per project.
            // ProcessSnapshotJson and VariableSnapshotJson are nullable, unlike Json.
            migrationBuilder.CreateTable(
                name: "Release",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    ProjectId = table.Column<int>(type: "integer", nullable: false),
                    Version = table.Column<string>(type: "text", nullable: false),
                    ReleaseNotes = table.Column<string>(type: "text", nullable: true),
                    Json = table.Column<string>(type: "text", nullable: false),
                    ProcessSnapshotJson = table.Column<string>(type: "text", nullable: true),
                    VariableSnapshotJson = table.Column<string>(type: "text", nullable: true),
                    Created = table.Column<DateTimeOffset>(type: "timestamp with time zone", nullable: false),
                    CreatedBy = table.Column<string>(type: "text", nullable: true)
                },
                constraints: table =>
                {
                    // The generated Id is what Deployment.ReleaseId points at.
                    table.PrimaryKey("PK_Release", x => x.Id);
                    // Cascade: deleting a project deletes its releases.
                    table.ForeignKey(
                        name: "FK_Releases_Projects",
                        column: x => x.ProjectId,
                        principalTable: "Project",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // TeamId is required, while ProjectId and EnvironmentId are nullable. A row may
            // therefore name a project, an environment, both, or neither.
            migrationBuilder.CreateTable(
                name: "TeamRoleAssignment",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    TeamId = table.Column<int>(type: "integer", nullable: false),
                    Role = table.Column<string>(type: "text", nullable: false),
                    ProjectId = table.Column<int>(type: "integer", nullable: true),
                    EnvironmentId = table.Column<int>(type: "integer", nullable: true)
                },
                constraints: table =>
                {
                    // The key is the generated Id. The later four-column index on team, role,
                    // project and environment is not unique, so identical assignments are not
                    // rejected.
                    table.PrimaryKey("PK_TeamRoleAssignment", x => x.Id);
                    // SetNull: deleting an environment keeps the assignment but clears its
                    // EnvironmentId. A row with TeamId 3, ProjectId 7 and EnvironmentId 2 becomes
                    // TeamId 3, ProjectId 7 and EnvironmentId null once environment 2 is deleted.
                    table.ForeignKey(
                        name: "FK_TeamRoleAssignment_Environment",
                        column: x => x.EnvironmentId,
                        principalTable: "Environment",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.SetNull);
                    // SetNull on the project side works the same way: the assignment stays, with
                    // ProjectId cleared.
                    table.ForeignKey(
                        name: "FK_TeamRoleAssignment_Project",
                        column: x => x.ProjectId,
                        principalTable: "Project",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.SetNull);
                    // Cascade: deleting a team deletes its role assignments.
                    table.ForeignKey(
                        name: "FK_TeamRoleAssignment_Team",
                        column: x => x.TeamId,
                        principalTable: "Team",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // All four references are required, so Deployment is created only after Task,
            // Environment, Project and Release exist.
            migrationBuilder.CreateTable(
                name: "Deployment",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    ProjectId = table.Column<int>(type: "integer", nullable: false),
                    EnvironmentId = table.Column<int>(type: "integer", nullable: false),
                    ReleaseId = table.Column<int>(type: "integer", nullable: false),
                    TaskId = table.Column<int>(type: "integer", nullable: false),
                    Json = table.Column<string>(type: "text", nullable: false),
                    Created = table.Column<DateTimeOffset>(type: "timestamp with time zone", nullable: false),
                    CreatedBy = table.Column<string>(type: "text", nullable: true)
                },
                constraints: table =>
                {
                    // The generated Id is what DeploymentHistory.DeploymentId points at.
                    table.PrimaryKey("PK_Deployment", x => x.Id);
                    // Cascade: deleting a task deletes its deployments.
                    table.ForeignKey(
                        name: "FK_Deployment_Task",
                        column: x => x.TaskId,
                        principalTable: "Task",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // Cascade: deleting an environment deletes the deployments made to it.
                    table.ForeignKey(
                        name: "FK_Deployments_Environments",
                        column: x => x.EnvironmentId,
                        principalTable: "Environment",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // Cascade: deleting a project deletes its deployments. The same delete also
                    // removes its releases through FK_Releases_Projects.
                    table.ForeignKey(
                        name: "FK_Deployments_Projects",
                        column: x => x.ProjectId,
                        principalTable: "Project",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // NoAction: deleting a release on its own fails while deployments still
                    // reference it. PostgreSQL checks NO ACTION at the end of the statement, so a
                    // project delete that cascades away both its releases and its deployments
                    // passes this check.
                    table.ForeignKey(
                        name: "FK_Deployments_Releases",
                        column: x => x.ReleaseId,
                        principalTable: "Release",
                        principalColumn: "Id");
                });

            // History rows copy ReleaseVersion, DeployedBy and TaskState as plain values.
            // ReleaseId, EnvironmentId and TaskId have no foreign key, so they may keep ids whose
            // rows are gone.
            migrationBuilder.CreateTable(
                name: "DeploymentHistory",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    DeploymentId = table.Column<int>(type: "integer", nullable: false),
                    ProjectId = table.Column<int>(type: "integer", nullable: false),
                    ReleaseId = table.Column<int>(type: "integer", nullable: false),
                    EnvironmentId = table.Column<int>(type: "integer", nullable: false),
                    ReleaseVersion = table.Column<string>(type: "text", nullable: false),
                    DeployedBy = table.Column<string>(type: "text", nullable: true),
                    CreatedOn = table.Column<DateTimeOffset>(type: "timestamp with time zone", nullable: false),
                    QueuedOn = table.Column<DateTimeOffset>(type: "timestamp with time zone", nullable: false),
                    TaskId = table.Column<int>(type: "integer", nullable: false),
                    TaskState = table.Column<string>(type: "text", nullable: false),
                    CompletedOn = table.Column<DateTimeOffset>(type: "timestamp with time zone", nullable: true)
                },
                constraints: table =>
                {
                    // The key is the generated Id, with lookups by deployment, by project and
                    // environment, and by release served by three later indexes.
                    table.PrimaryKey("PK_DeploymentHistory", x => x.Id);
                    // NoAction: a deployment with history rows cannot be deleted. This also makes
                    // any cascade from Task, Environment or Project that would remove that
                    // deployment fail at the end of its statement.
                    table.ForeignKey(
                        name: "FK_DeploymentHistory_Deployment",
                        column: x => x.DeploymentId,
                        principalTable: "Deployment",
                        principalColumn: "Id");
                    // NoAction: a project cannot be deleted while history rows reference it. Those
                    // rows must be removed first for a project delete to succeed.
                    table.ForeignKey(
                        name: "FK_DeploymentHistory_Project",
                        column: x => x.ProjectId,
                        principalTable: "Project",
                        principalColumn: "Id");
                });

            // The indexes are created after every table exists. Many of them cover foreign key
            // columns, which PostgreSQL does not index on its own.
            migrationBuilder.CreateIndex(
                name: "IX_AspNetRoleClaims_RoleId",
                table: "AspNetRoleClaims",
                column: "RoleId");

            // Unique on NormalizedName, so two roles cannot share a normalized name. PostgreSQL
            // treats NULLs as distinct here, so several roles with a null name do not collide.
            migrationBuilder.CreateIndex(
                name: "RoleNameIndex",
                table: "AspNetRoles",
                column: "NormalizedName",
                unique: true);

            // Supports finding a user's claims by UserId.
            migrationBuilder.CreateIndex(
                name: "IX_AspNetUserClaims_UserId",
                table: "AspNetUserClaims",
                column: "UserId");

            // Supports listing a user's external logins. The primary key starts with LoginProvider
            // and cannot serve a lookup by UserId.
            migrationBuilder.CreateIndex(
                name: "IX_AspNetUserLogins_UserId",
                table: "AspNetUserLogins",
                column: "UserId");

            // Supports lookups by RoleId, which the (UserId, RoleId) key cannot serve because
            // RoleId is its second column.
            migrationBuilder.CreateIndex(
                name: "IX_AspNetUserRoles_RoleId",
                table: "AspNetUserRoles",
                column: "RoleId");

            // Not unique, so the database accepts two users with the same normalized email.
            migrationBuilder.CreateIndex(
                name: "EmailIndex",
                table: "AspNetUsers",
                column: "NormalizedEmail");

            // Unique, so two users cannot share a normalized user name. Null names do not collide.
            migrationBuilder.CreateIndex(
                name: "UserNameIndex",
                table: "AspNetUsers",
                column: "NormalizedUserName",
                unique: true);

            // Serves filters on EntityType alone.
            migrationBuilder.CreateIndex(
                name: "IX_AuditLog_EntityType",
                table: "AuditLog",
                column: "EntityType");

            // Serves lookups of one entity's entries by type and id. With EntityType leading, it
            // can also serve a filter on EntityType alone.
            migrationBuilder.CreateIndex(
                name: "IX_AuditLog_EntityType_EntityId",
                table: "AuditLog",
                columns: new[] { "EntityType", "EntityId" });

            // Serves ordering and range filters on Timestamp.
            migrationBuilder.CreateIndex(
                name: "IX_AuditLog_Timestamp",
                table: "AuditLog",
                column: "Timestamp");

            // Serves lookups by UserId, even though the column has no foreign key.
            migrationBuilder.CreateIndex(
                name: "IX_AuditLog_UserId",
                table: "AuditLog",
                column: "UserId");

            // Not unique: it speeds up thumbprint lookups but accepts duplicates.
            migrationBuilder.CreateIndex(
                name: "IX_Certificate_Thumbprint",
                table: "Certificate",
                column: "Thumbprint");

            // Indexes Deployment.TaskId for the cascade from Task and for lookups by task.
            migrationBuilder.CreateIndex(
                name: "IX_Deployments_TaskId",
                table: "Deployment",
                column: "TaskId");

            // Indexes EnvironmentId for the cascade from Environment and for per-environment
            // queries.
            migrationBuilder.CreateIndex(
                name: "IX_FK_Deployments_Environments",
                table: "Deployment",
                column: "EnvironmentId");

            // Indexes ProjectId for the cascade from Project and for per-project queries.
            migrationBuilder.CreateIndex(
                name: "IX_FK_Deployments_Projects",
                table: "Deployment",
                column: "ProjectId");

            // Indexes ReleaseId, so the NoAction check on a release delete can find referencing
            // deployments without reading the whole table.
            migrationBuilder.CreateIndex(
                name: "IX_FK_Deployments_Releases",
                table: "Deployment",
                column: "ReleaseId");

            // Lets the NoAction check on a deployment delete find its history rows.
            migrationBuilder.CreateIndex(
                name: "IX_DeploymentHistory_DeploymentId",
                table: "DeploymentHistory",
                column: "DeploymentId");

            // ProjectId leads, so the index serves filters on a project alone or on a project and
            // environment together, but not on an environment alone.
            migrationBuilder.CreateIndex(
                name: "IX_DeploymentHistory_ProjectId_EnvironmentId",
                table: "DeploymentHistory",
                columns: new[] { "ProjectId", "EnvironmentId" });

            // Indexes ReleaseId for lookups, even though the column has no foreign key.
            migrationBuilder.CreateIndex(
                name: "IX_DeploymentHistory_ReleaseId",
                table: "DeploymentHistory",
                column: "ReleaseId");

            // Unique: inserting a second set with an existing Name fails with a unique violation.
            migrationBuilder.CreateIndex(
                name: "IX_LibraryVariableSet_Name",
                table: "LibraryVariableSet",
                column: "Name",
                unique: true);

            // Serves lookups by identification, or by identification and version. It is not
            // unique, so the same version may exist twice.
            migrationBuilder.CreateIndex(
                name: "IX_Package_PackageIdentification_Version",
                table: "Package",
                columns: new[] { "PackageIdentification", "Version" });

            // Unique on TokenHash, so each hash matches at most one token row and an insert with a
            // duplicate hash fails.
            migrationBuilder.CreateIndex(
                name: "IX_PersonalAccessTokens_TokenHash",
                table: "PersonalAccessTokens",
                column: "TokenHash",
                unique: true);

            // Supports listing a user's tokens and the cascade from AspNetUsers.
            migrationBuilder.CreateIndex(
                name: "IX_PersonalAccessTokens_UserId",
                table: "PersonalAccessTokens",
                column: "UserId");

            // Supports finding a project's processes and the cascade from Project.
            migrationBuilder.CreateIndex(
                name: "IX_FK_Process_Project",
                table: "Process",
                column: "ProjectId");

            // Unique: two progressions cannot share a Name.
            migrationBuilder.CreateIndex(
                name: "IX_Progression_Name",
                table: "Progression",
                column: "Name",
                unique: true);

            // Lets the Restrict check on a progression delete find projects quickly.
            migrationBuilder.CreateIndex(
                name: "IX_Project_ProgressionId",
                table: "Project",
                column: "ProgressionId");

            // Lets the NoAction check on a project group delete find member projects.
            migrationBuilder.CreateIndex(
                name: "IX_Project_ProjectGroupId",
                table: "Project",
                column: "ProjectGroupId");

            // LibraryVariableSetId is the second column of the link key, so this index serves
            // lookups by set and the Restrict check.
            migrationBuilder.CreateIndex(
                name: "IX_ProjectLibraryVariableSetLink_LibraryVariableSetId",
                table: "ProjectLibraryVariableSetLink",
                column: "LibraryVariableSetId");

            // Supports listing a project's releases and the cascade from Project.
            migrationBuilder.CreateIndex(
                name: "IX_FK_Releases_Projects",
                table: "Release",
                column: "ProjectId");

            // Indexes Task.ProjectId for lookups, even though it has no foreign key.
            migrationBuilder.CreateIndex(
                name: "IX_Task_ProjectId",
                table: "Task",
                column: "ProjectId");

            // Serves filters on task State.
            migrationBuilder.CreateIndex(
                name: "IX_Task_State",
                table: "Task",
                column: "State");

            // Unique: two teams cannot share a Name.
            migrationBuilder.CreateIndex(
                name: "IX_Team_Name",
                table: "Team",
                column: "Name",
                unique: true);

            // Unique on SystemKey, so two teams cannot share a key. In PostgreSQL, NULLs never
            // collide in a unique index, so any number of teams may have no SystemKey.
            migrationBuilder.CreateIndex(
                name: "IX_Team_SystemKey",
                table: "Team",
                column: "SystemKey",
                unique: true,
                filter: "[SystemKey] IS NOT NULL");

            // Unique pair: adding a user to a team they already belong to fails with a unique
            // violation.
            migrationBuilder.CreateIndex(
                name: "IX_TeamMember_TeamId_UserId",
                table: "TeamMember",
                columns: new[] { "TeamId", "UserId" },
                unique: true);

            // UserId is the second column of the pair index, so this separate index serves lookups
            // of a user's teams.
            migrationBuilder.CreateIndex(
                name: "IX_TeamMember_UserId",
                table: "TeamMember",
                column: "UserId");

            // Lets the SetNull action on an environment delete find the affected assignments.
            migrationBuilder.CreateIndex(
                name: "IX_TeamRoleAssignment_EnvironmentId",
                table: "TeamRoleAssignment",
                column: "EnvironmentId");

            // Lets the SetNull action on a project delete find the affected assignments.
            migrationBuilder.CreateIndex(
                name: "IX_TeamRoleAssignment_ProjectId",
                table: "TeamRoleAssignment",
                column: "ProjectId");

            // Not unique, so it only speeds up lookups by team, then role, then scope. TeamId
            // leads, so it also serves the cascade from Team.
            migrationBuilder.CreateIndex(
                name: "IX_TeamRoleAssignment_Team_Role_Scope",
                table: "TeamRoleAssignment",
                columns: new[] { "TeamId", "Role", "ProjectId", "EnvironmentId" });
        }
    }
}
