// Stand-in for the FunctionalProgramming library, which no registry serves: only the members that
// the Updates library calls, written from those callers.
using static FunctionalProgramming.Prelude;

namespace FunctionalProgramming;

/// <summary>
/// Chains over options and tasks of options. An asynchronous step is awaited before the chain goes on.
/// </summary>
public static class OptionExtensions
{
	public static Option<T> AsOption<T>(this T? value) where T : class => value;

	/// <summary>
	/// Throws when the option is None.
	/// </summary>
	public static T Unwrap<T>(this Option<T> option) =>
		option.IsSome ? option.Value : throw new InvalidOperationException("The option holds no value.");

	/// <summary>
	/// Runs the action when the option is None, and returns the option as it was.
	/// </summary>
	public static Option<T> IfNone<T>(this Option<T> option, Action none)
	{
		if (!option.IsSome)
			none();
		return option;
	}

	public static Option<R> Map<T, R>(this Option<T> option, Func<T, R> map) =>
		option.IsSome ? Some(map(option.Value)) : None;

	public static async Task<Option<R>> Map<T, R>(this Option<T> option, Func<T, Task<R>> map) =>
		option.IsSome ? Some(await map(option.Value)) : None;

	public static Task<Option<R>> Bind<T, R>(this Option<T> option, Func<T, Task<Option<R>>> bind) =>
		option.IsSome ? bind(option.Value) : Task.FromResult<Option<R>>(None);

	public static async Task<Option<R>> Bind<T, R>(this Task<Option<T>> task, Func<T, Task<Option<R>>> bind) =>
		await (await task).Bind(bind);

	public static Option<T> Where<T>(this Option<T> option, Func<T, bool> predicate) =>
		option.IsSome && predicate(option.Value) ? option : None;

	/// <summary>
	/// Runs the action when the predicate holds, and returns the option as it was.
	/// </summary>
	public static Option<T> If<T>(this Option<T> option, Func<T, bool> predicate, Action<T> action)
	{
		if (option.IsSome && predicate(option.Value))
			action(option.Value);
		return option;
	}

	public static Option<T> Tap<T>(this Option<T> option, Action<T> action)
	{
		if (option.IsSome)
			action(option.Value);
		return option;
	}

	public static async Task<Option<T>> Tap<T>(this Option<T> option, Func<T, Task> action)
	{
		if (option.IsSome)
			await action(option.Value);
		return option;
	}

	public static async Task<Option<T>> Tap<T>(this Task<Option<T>> task, Action<T> action) =>
		(await task).Tap(action);

	public static async Task<Option<T>> Tap<T>(this Task<Option<T>> task, Func<T, Task> action) =>
		await (await task).Tap(action);

	/// <summary>
	/// Runs the action on one item after another, each awaited, and gives Some once all are done, so
	/// that the chain can go on with Tap.
	/// </summary>
	public static async Task<Option<Unit>> ForEach<T>(this IEnumerable<T> items, Func<T, Task> action)
	{
		foreach (var item in items)
			await action(item);
		return Some(Unit.Default);
	}

	public static Task<T> AsTask<T>(this T value) => Task.FromResult(value);

	public static async Task<R> Apply<T, R>(this Task<Func<T, R>> function, Task<T> argument) =>
		(await function)(await argument);

	public static R Apply<T1, T2, R>(this (T1, T2) tuple, Func<T1, T2, R> function) =>
		function(tuple.Item1, tuple.Item2);

	public static Task Ignore<T>(this Task<T> task) => task;
}
