/*
 * A role label that a target can carry, identified only by its name.
 */
namespace prireNo.Models;

public class TargetRole
{
    public string Name { get; set; }
}
