/*
 * Contract for computing a file's SHA-256 hash as a string.
 */
namespace Updates;

public interface IComputeSha256Service
{
	string Compute(string path);
}
