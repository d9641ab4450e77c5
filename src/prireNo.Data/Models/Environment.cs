using System.ComponentModel.DataAnnotations.Schema;

namespace prireNo.Data.Models;

/// <summary>
/// A deployment environment.
/// </summary>
[Table("Environment")]
public class Environment
{
    public int Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public string? Description { get; set; }
    public string Json { get; set; } = string.Empty;
    public DateTimeOffset Created { get; set; }
    public string? CreatedBy { get; set; }
    public ICollection<Deployment> Deployments { get; set; } = new List<Deployment>();
}
