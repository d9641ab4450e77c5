using Microsoft.AspNetCore.Identity.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;

namespace prireNo.Data.Models;

/// <summary>
/// The server's database: the Identity tables and every entity of the data model.
/// </summary>
public class pelvariaContext : IdentityDbContext<ApplicationUser>
{
    public pelvariaContext(DbContextOptions<pelvariaContext> options)
        : base(options)
    {
    }

    public DbSet<AuditLogEntry> AuditLog { get; set; }
    public DbSet<Certificate> Certificates { get; set; }
    public DbSet<Configuration> Configurations { get; set; }
    public DbSet<DeploymentHistory> DeploymentHistories { get; set; }
    public DbSet<Deployment> Deployments { get; set; }
    public DbSet<Environment> Environments { get; set; }
    public DbSet<LibraryVariableSet> LibraryVariableSets { get; set; }
    public DbSet<ManualIntervention> ManualInterventions { get; set; }
    public DbSet<Package> Packages { get; set; }
    public DbSet<PersonalAccessToken> PersonalAccessTokens { get; set; }
    public DbSet<Process> Processes { get; set; }
    public DbSet<Progression> Progressions { get; set; }
    public DbSet<ProjectGroup> ProjectGroups { get; set; }
    public DbSet<ProjectLibraryVariableSetLink> ProjectLibraryVariableSetLinks { get; set; }
    public DbSet<Project> Projects { get; set; }
    public DbSet<Release> Releases { get; set; }
    public DbSet<Target> Targets { get; set; }
    public DbSet<Task> Tasks { get; set; }
    public DbSet<TeamMember> TeamMembers { get; set; }
    public DbSet<TeamRoleAssignment> TeamRoleAssignments { get; set; }
    public DbSet<Team> Teams { get; set; }
    public DbSet<Variable> Variables { get; set; }

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        base.OnModelCreating(modelBuilder);
        modelBuilder.ApplyConfigurationsFromAssembly(typeof(pelvariaContext).Assembly);
    }
}
