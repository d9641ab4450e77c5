/*
 * Immutable record holding an archive file's name, byte size and creation time.
 */
namespace prireNo.Models;

public record ArchiveFileInfo
{
    public string FileName { get; init; } = string.Empty;
    public long SizeInBytes { get; init; }
    public DateTimeOffset CreatedAt { get; init; }
}
