/*
 * Defines the JSON shape of a manifest file. Fields missing from the JSON deserialize as null,
 * despite the non-nullable declarations.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Updates;

public class Manifest
{
    [JsonPropertyName("productVersion")] public string ProductVersion { get; set; } = null!;

    [JsonPropertyName("files")] public List<FileEntry> Files { get; set; } = null!;

    [JsonPropertyName("serverBase")] public string ServerBase { get; set; } = null!;

    [JsonPropertyName("productName")] public string ProductName { get; set; } = null!;
}
