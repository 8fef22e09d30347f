/*
 * Thin wrapper over System.IO that implements IFileManager, so the services reach the disk only
 * through that interface. Directory scans are enumerated lazily. CreateDirectory succeeds when the
 * directory already exists.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Updates;

internal class FileManager : IFileManager
{
    public Task<string> ReadAllText(string fileName) => File.ReadAllTextAsync(fileName);

    public IEnumerable<string> ScanDirectory(string path, string searchPattern, SearchOption searchOption) =>
        Directory.EnumerateFiles(path, searchPattern, searchOption);

    public void CreateDirectory(string directory)
    {
        Directory.CreateDirectory(directory);
    }

    public Task WriteAllBytes(string fileName, byte[] bytes) => File.WriteAllBytesAsync(fileName, bytes);

    public bool ExistsFile(string fileName)
    {
        return File.Exists(fileName);
    }

    public void DeleteFile(string fileName)
    {
        File.Delete(fileName);
    }

    public void MoveFile(string sourceFileName, string destFileName)
    {
        // The true argument overwrites any existing destination file instead of throwing.
        File.Move(sourceFileName, destFileName, true);
    }

    public Task WriteAllText(string path, string contents) => File.WriteAllTextAsync(path, contents);
}
