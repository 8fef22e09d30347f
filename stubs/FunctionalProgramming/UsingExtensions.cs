// Stand-in for the FunctionalProgramming library, which no registry serves: only the members that
// the Updates library calls, written from those callers.
namespace FunctionalProgramming;

public static class UsingExtensions
{
	/// <summary>
	/// Disposes only once the task that uses the resource has completed.
	/// </summary>
	public static async Task<R> Using<TDisposable, R>(this TDisposable disposable, Func<TDisposable, Task<R>> use)
		where TDisposable : IDisposable
	{
		using (disposable)
			return await use(disposable);
	}
}
