using System.Security.Cryptography;
using System.Text.Json.Serialization;
using System.Threading.RateLimiting;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;
using prireNo.Authentication;
using prireNo.Data.Models;
using prireNo.Filters;
using prireNo.Interfaces;
using prireNo.Models;
using prireNo.Models.Directory;
using prireNo.Models.Oidc;
using prireNo.Services.AuditLog;
using prireNo.Services.Authorization;
using prireNo.Services.Deployment;
using prireNo.Services.Deployment.Variables;
using prireNo.Services.Directory;
using prireNo.Services.Licensing;
using prireNo.Services.MaintenanceMode;
using Serilog;
using Task = System.Threading.Tasks.Task;

namespace prireNo;

/// <summary>
/// The web host's composition: logging, services, the request pipeline, and the database at start-up.
/// </summary>
public class Startup
{
    private const string AuthenticationSelector = "pelvaRia";

    private static readonly string LogFilePath = Path.Combine(AppContext.BaseDirectory, "Logs", "pelvaRia_server_log_.txt");

    public Startup(IConfiguration configuration)
    {
        Configuration = configuration;
    }

    public IConfiguration Configuration { get; }

    /// <summary>
    /// Logs to standard error and the rolling server log file until the host's logger takes over; standard output
    /// stays clean for the command-line switches that print a key there.
    /// </summary>
    public static void ConfigureBootstrapLogger()
    {
        Log.Logger = new LoggerConfiguration()
            .MinimumLevel.Information()
            .MinimumLevel.Override("Microsoft", Serilog.Events.LogEventLevel.Warning)
            .WriteTo.Console(standardErrorFromLevel: Serilog.Events.LogEventLevel.Verbose)
            .WriteTo.File(LogFilePath, rollingInterval: RollingInterval.Day)
            .CreateBootstrapLogger();
    }

    public void ConfigureServices(IServiceCollection services)
    {
        services.AddSerilog(logger => logger
            .MinimumLevel.Information()
            .MinimumLevel.Override("Microsoft", Serilog.Events.LogEventLevel.Warning)
            .MinimumLevel.Override("Microsoft.Hosting.Lifetime", Serilog.Events.LogEventLevel.Information)
            .WriteTo.Console()
            .WriteTo.File(LogFilePath, rollingInterval: RollingInterval.Day));

        services.AddMemoryCache();
        services.AddIdentity<ApplicationUser, IdentityRole>(options =>
            {
                options.Lockout.MaxFailedAccessAttempts = 5;
                options.Lockout.DefaultLockoutTimeSpan = TimeSpan.FromMinutes(15);
            })
            .AddEntityFrameworkStores<pelvariaContext>()
            .AddDefaultTokenProviders();
        services.ConfigureApplicationCookie(options =>
        {
            options.Cookie.Name = "pelvaRia.Auth";
            options.Cookie.HttpOnly = true;
            options.Cookie.SameSite = SameSiteMode.Strict;
            options.ExpireTimeSpan = TimeSpan.FromMinutes(Configuration.GetValue("SessionSettings:SessionTimeoutMinutes", 720));
            options.SlidingExpiration = Configuration.GetValue("SessionSettings:SlidingExpiration", true);
            options.Events.OnRedirectToLogin = context =>
            {
                context.Response.StatusCode = StatusCodes.Status401Unauthorized;
                return Task.CompletedTask;
            };
            options.Events.OnRedirectToAccessDenied = context =>
            {
                context.Response.StatusCode = StatusCodes.Status403Forbidden;
                return Task.CompletedTask;
            };
        });

        // Requests carrying "Bearer fdp_…" are personal access tokens; everything else uses the Identity cookie.
        services.AddAuthentication(options =>
            {
                options.DefaultScheme = AuthenticationSelector;
                options.DefaultAuthenticateScheme = AuthenticationSelector;
                options.DefaultChallengeScheme = AuthenticationSelector;
                options.DefaultForbidScheme = AuthenticationSelector;
                options.DefaultSignInScheme = IdentityConstants.ApplicationScheme;
            })
            .AddPolicyScheme(AuthenticationSelector, AuthenticationSelector, options => options.ForwardDefaultSelector = context =>
                context.Request.Headers.Authorization.ToString().StartsWith("Bearer fdp_", StringComparison.OrdinalIgnoreCase)
                    ? PersonalAccessTokenHandler.SchemeName
                    : IdentityConstants.ApplicationScheme)
            .AddScheme<AuthenticationSchemeOptions, PersonalAccessTokenHandler>(PersonalAccessTokenHandler.SchemeName, null);
        services.AddAuthorization(options => options.FallbackPolicy = new AuthorizationPolicyBuilder()
            .AddAuthenticationSchemes(IdentityConstants.ApplicationScheme, PersonalAccessTokenHandler.SchemeName)
            .RequireAuthenticatedUser()
            .Build());

        services.AddRateLimiter(options =>
        {
            options.RejectionStatusCode = StatusCodes.Status429TooManyRequests;
            options.AddPolicy("auth", context => RateLimitPartition.GetFixedWindowLimiter(
                context.Connection.RemoteIpAddress?.ToString() ?? "unknown",
                _ => new FixedWindowRateLimiterOptions { PermitLimit = 10, Window = TimeSpan.FromMinutes(1) }));
        });

        services.AddControllers(options =>
            {
                options.Filters.Add<ExceptionFilter>();
                options.Filters.Add<MaintenanceModeFilter>();
                // the models mark required members with [Required]; a non-nullable member alone is not a requirement
                options.SuppressImplicitRequiredAttributeForNonNullableReferenceTypes = true;
            })
            .AddJsonOptions(options => options.JsonSerializerOptions.ReferenceHandler = ReferenceHandler.IgnoreCycles);
        services.AddOpenApiDocument(settings =>
        {
            settings.Title = "pelvaRia Server API";
            settings.OperationProcessors.Add(new FormDataValidationOperationProcessor());
        });

        services.Configure<DirectorySettings>(Configuration.GetSection(DirectorySettings.SectionName));
        services.Configure<LocalAuthSettings>(Configuration.GetSection("LocalAuthSettings"));
        services.Configure<OidcSettings>(Configuration.GetSection(OidcSettings.SectionName));
        services.AddScoped<IDirectoryAuthenticationService, DirectoryAuthenticationService>();
        System.DirectoryServices.AccountManagement.PrincipalContext.DirectoryFile ??= Configuration["DirectorySettings:DirectoryFile"];
        var oidc = Configuration.GetSection(OidcSettings.SectionName).Get<OidcSettings>();
        if (oidc is { Enabled: true } && !string.IsNullOrEmpty(oidc.Authority))
        {
            // The provider's answer lands in the Identity external cookie, which AuthController's callback reads.
            services.AddAuthentication().AddOpenIdConnect("ExternalOidc", oidc.DisplayName, options =>
            {
                Configuration.GetSection(OidcSettings.SectionName).Bind(options);
                options.SignInScheme = IdentityConstants.ExternalScheme;
                options.ResponseType = "code";
                options.Scope.Add("email");
            });
        }

        services.AddScoped<IPermissionService, PermissionService>();
        services.AddScoped<IAuditLogService, AuditLogService>();
        services.AddScoped<IMaintenanceModeService, MaintenanceModeService>();
        services.AddScoped<ILicenseService, LicenseService>();
        services.AddScoped<IReleaseVariableSnapshotBuilder, ReleaseVariableSnapshotBuilder>();
        services.AddSingleton<ITemplateVariableService, TemplateVariableService>();
    }

    public void Configure(IApplicationBuilder app, IWebHostEnvironment env)
    {
        app.UseForwardedHeaders();
        app.UseResponseCompression();
        app.UseOpenApi();
        app.UseRouting();
        app.UseRateLimiter();
        app.UseAuthentication();
        app.UseAuthorization();
        app.UseEndpoints(endpoints => endpoints.MapControllers());
    }

    /// <summary>
    /// Migrates the database, creates the server's folders and seeds what the program reads before anything writes it:
    /// the "everyone" team, the administrators team and, on a database without users, the local "admin" account.
    /// </summary>
    public static void InitializeDatabase(IServiceProvider services, IConfiguration configuration)
    {
        foreach (var folder in new[] { "Repository", Path.Combine("Archives", "AuditLog"), "Logs" })
        {
            Directory.CreateDirectory(Path.Combine(AppContext.BaseDirectory, folder));
        }

        using var scope = services.CreateScope();
        var context = scope.ServiceProvider.GetRequiredService<pelvariaContext>();
        context.Database.Migrate();

        if (!context.Teams.Any(t => t.SystemKey == "everyone"))
        {
            context.Teams.Add(new Team { Name = "Everyone", Description = "Every user of the server.", IsSystem = true, SystemKey = "everyone", Created = DateTimeOffset.UtcNow });
        }
        var administrators = context.Teams.FirstOrDefault(t => t.SystemKey == "administrators");
        if (administrators == null)
        {
            administrators = new Team { Name = "Administrators", Description = "System administrators.", IsSystem = true, SystemKey = "administrators", Created = DateTimeOffset.UtcNow };
            administrators.RoleAssignments.Add(new TeamRoleAssignment { Role = "SystemAdministrator" });
            context.Teams.Add(administrators);
        }
        context.SaveChanges();

        var userManager = scope.ServiceProvider.GetRequiredService<UserManager<ApplicationUser>>();
        if (userManager.Users.Any()) return;

        var password = Convert.ToBase64String(RandomNumberGenerator.GetBytes(15)).Replace('/', '-').Replace('+', '_') + "Aa1!";
        var admin = new ApplicationUser { UserName = "admin", DisplayName = "Administrator", AuthenticationSource = AuthenticationSource.Local, Created = DateTime.UtcNow };
        var result = userManager.CreateAsync(admin, password).GetAwaiter().GetResult();
        if (!result.Succeeded)
        {
            throw new InvalidOperationException("Failed to create the admin user: " + string.Join(" ", result.Errors.Select(e => e.Description)));
        }
        context.TeamMembers.Add(new TeamMember { TeamId = administrators.Id, UserId = admin.Id, Added = DateTimeOffset.UtcNow });
        context.SaveChanges();

        Console.WriteLine("An administrator account has been created for the first sign-in.");
        Console.WriteLine("User name: admin");
        Console.WriteLine("Password: " + password);
        Console.WriteLine("Change this password after signing in; it is not shown again.");
    }
}
