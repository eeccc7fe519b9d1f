namespace Valvalix.Models
{
	/// <summary>
	/// Describes an interface that parses input into some form of output.
	/// </summary>
	/// <typeparam name="TInput">The type of input; e.g. <see cref="string"/>.</typeparam>
	public interface IParser<TInput> : IErrors, IWarnings
	{
		/// <summary>
		/// Gets the output object resulting from <see cref="TryParse(TInput)"/>.
		/// </summary>
		object output { get; }

		/// <summary>
		/// Tries to parse the given input into the output.
		/// </summary>
		/// <param name="input">The input to parse.</param>
		/// <returns>True, if the parse was successful (i.e. can be retrieved as <see cref="IParser{TInput, TOutput}.output"/>),
		/// otherwise False.</returns>
		bool TryParse(TInput input);
	}

	/// <summary>
	/// Describes an interface that parses input into some form of output.
	/// </summary>
	/// <typeparam name="TInput">The type of input; e.g. <see cref="string"/>.</typeparam>
	/// <typeparam name="TOutput">The type of output.</typeparam>
	public interface IParser<TInput, TOutput> : IParser<TInput>, IErrors, IWarnings
	{
		/// <summary>
		/// Gets the output object resulting from <see cref="IParser{TInput}.TryParse(TInput)"/>.
		/// </summary>
		new TOutput output { get; }
	}
}
