namespace Valvalix.Models
{
	/// <summary>
	/// Describes an object that can consume an <see cref="IValueParseContext"/>.
	/// </summary>
	public interface IValueParseContextConsumer
	{
		/// <summary>
		/// Gets the <see cref="IValueParseContext"/>, or null.
		/// </summary>
		IValueParseContext valueParseContext { get; }
	}
}
