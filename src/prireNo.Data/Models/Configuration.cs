using System.ComponentModel.DataAnnotations.Schema;

namespace prireNo.Data.Models;

/// <summary>
/// A server setting stored as JSON under its item name.
/// </summary>
[Table("Configuration")]
public class Configuration
{
    public int Id { get; set; }
    public string Item { get; set; } = string.Empty;
    public string Json { get; set; } = string.Empty;
}
