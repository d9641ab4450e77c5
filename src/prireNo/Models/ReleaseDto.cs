/*
 * Release input: a required version of up to 50 characters, short notes and raw JSON.
 */
using System.ComponentModel.DataAnnotations;

namespace prireNo.Models;

public class ReleaseDto
{
    public int ProjectId { get; set; }
    [Required, MaxLength(50)]
    public string Version { get; set; }
    [MaxLength(50)]
    public string ReleaseNotes { get; set; }
    public string Json { get; set; }
}
