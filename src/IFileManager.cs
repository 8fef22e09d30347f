/*
 * File-system operations that UpdateService uses to create directories, check, write, move and
 * delete files; directory scans take a search pattern and option.
 */
using FunctionalProgramming;

namespace Updates;

internal interface IFileManager
{
	Task<string> ReadAllText(string fileName);

	IEnumerable<string> ScanDirectory(string path, string searchPattern,
		SearchOption searchOption);

	void CreateDirectory(string directory);

	Task WriteAllBytes(string fileName, byte[] bytes);

	bool ExistsFile(string fileName);

	void DeleteFile(string fileName);

	void MoveFile(string sourceFileName, string destFileName);

	Task WriteAllText(string path, string contents);
}
