// Stand-in for the FunctionalProgramming library, which no registry serves: only the members that
// the Updates library calls, written from those callers.
namespace FunctionalProgramming;

/// <summary>
/// Functions meant to be imported with "using static".
/// </summary>
public static class Prelude
{
	public static NoneType None => default;

	public static Option<T> Some<T>(T value) => new(value);

	public static Func<T1, Func<T2, R>> Curry<T1, T2, R>(Func<T1, T2, R> function) =>
		first => second => function(first, second);
}
