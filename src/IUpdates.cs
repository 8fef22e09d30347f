/*
 * Contract for finding outdated products under a directory and updating them, with optional
 * logging.
 */
namespace Updates;

public interface IUpdates
{
	IAsyncEnumerable<OutdatedProduct> Check(string scanningDirectory,
		string publicKeyFileName,
		Func<string, Task>? log = null);

	Task Update(IEnumerable<OutdatedProduct> outdatedProducts, Func<string, Task>? log = null);
}
