/*
 * Describes a deployment target for display, with roles and environments flattened to strings. It
 * also carries nested endpoint and health details, and aggregate counts for a summary banner.
 */
namespace prireNo.Models.Targets;

public class TargetModel
{
    public int Id { get; set; }
    public string? Name { get; set; }
    public string? Hostname { get; set; }
    public int Port { get; set; }
    public DateTimeOffset Created { get; set; }
    public string? CreatedBy { get; set; }
    /// <summary>
    /// Roles and Environments are single strings here, unlike the lists in TargetDto.
    /// </summary>
    public string? Roles { get; set; }
    public string? Environments { get; set; }
    public string? Thumbprint { get; set; }
    public bool Disabled { get; set; }
    public TargetDetails? TargetDetails { get; set; }
}

public class TargetDetails
{
    public Endpoint? Endpoint { get; set; }
    public object[]? ProjectIds { get; set; }
    public Health? Health { get; set; }
}

public class Endpoint
{
    public string? Uri { get; set; }
    public string? DeploymentTargetType { get; set; }
    public string? Thumbprint { get; set; }
}

public class Health
{
    public string? Status { get; set; }
    public DateTimeOffset? LastChecked { get; set; }
    /// <summary>
    /// Stays null while the target is healthy. Across consecutive Unavailable checks,
    /// HealthTimestamps.ComputeUnavailableSince keeps the stamp from the first failed check rather
    /// than the latest.
    /// </summary>
    public DateTimeOffset? UnavailableSince { get; set; }
}

// Aggregate counts for the inventory banner.
public class TargetSummary
{
    public int Disabled { get; set; }
    public int Healthy { get; set; }
    public int Unavailable { get; set; }
    public int Total { get; set; }
    public int WithoutEnvironment { get; set; }
    public int WithoutRole { get; set; }
}
