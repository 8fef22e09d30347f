/*
 * Describes one file entry in a manifest, with its relative path, content hash and download
 * address.
 */
using System.Text.Json.Serialization;

namespace Updates;

public class FileEntry
{
    [JsonPropertyName("path")] public string Path { get; set; } = null!;

    [JsonPropertyName("hash")] public string Hash { get; set; } = null!;

    [JsonPropertyName("url")] public string Url { get; set; } = null!;
}
