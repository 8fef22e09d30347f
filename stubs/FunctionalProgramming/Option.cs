// Stand-in for the FunctionalProgramming library, which no registry serves: only the members that
// the Updates library calls, written from those callers.
namespace FunctionalProgramming;

// Only == and != are called: Equals and GetHashCode stay as the struct has them.
#pragma warning disable CS0660, CS0661
/// <summary>
/// A value that may be absent. The default value is None, so an optional parameter can default to it.
/// </summary>
public readonly struct Option<T>
{
	internal Option(T value)
	{
		Value = value;
		IsSome = true;
	}

	internal T Value { get; }

	internal bool IsSome { get; }

	public R Match<R>(Func<T, R> some, Func<R> none) => IsSome ? some(Value) : none();

	/// <summary>
	/// A null value gives None.
	/// </summary>
	public static implicit operator Option<T>(T? value) => value is null ? default : new Option<T>(value);

	public static implicit operator Option<T>(NoneType _) => default;

	public static bool operator ==(Option<T> left, Option<T> right) =>
		left.IsSome == right.IsSome && (!left.IsSome || EqualityComparer<T>.Default.Equals(left.Value, right.Value));

	public static bool operator !=(Option<T> left, Option<T> right) => !(left == right);
}

/// <summary>
/// The type of <see cref="Prelude.None"/>, which converts to None of every option type.
/// </summary>
public readonly struct NoneType;

/// <summary>
/// The one value of a computation that yields nothing.
/// </summary>
public readonly struct Unit
{
	public static readonly Unit Default = default;
}
