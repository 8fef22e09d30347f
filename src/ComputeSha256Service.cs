/*
 * Hashes a file's contents with SHA-256 and returns a lowercase hex string of 64 characters with
 * no separators.
 */
using System;
using System.Security.Cryptography;
using System.IO;

namespace Updates;

internal class ComputeSha256Service : IComputeSha256Service
{
    public string Compute(string path)
    {
        using var sha256 = SHA256.Create();
        using var stream = File.OpenRead(path);
        return BitConverter.ToString(sha256.ComputeHash(stream))
            .Replace("-", "")
            .ToLowerInvariant();
    }
}
