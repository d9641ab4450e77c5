/*
 * Input for a deployment target with a required name, hostname and thumbprint of up to 50
 * characters each. The Environment alias keeps the data model type apart from System.Environment.
 */
using prireNo.Data.Models;
using System.ComponentModel.DataAnnotations;
using Environment = prireNo.Data.Models.Environment;

namespace prireNo.Models.Targets;

public class TargetDto
{
    [Required, MaxLength(50)]
    public string? Name { get; set; }
    [Required, MaxLength(50)]
    public string? Hostname { get; set; }
    public int Port { get; set; }
    [Required, MaxLength(50)]
    public string? Thumbprint { get; set; }
    public bool Disabled { get; set; }
    public List<TargetRole>? Roles { get; set; }
    public List<Environment>? Environments { get; set; }
}
