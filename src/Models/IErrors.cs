using System;
using System.Collections.Generic;

namespace Valvalix.Models
{
	/// <summary>
	/// Provides access to a collection of parse errors.
	/// </summary>
	public interface IErrors
	{
		/// <summary>
		/// Gets the collection of parse errors that occurred while trying to parse input.
		/// </summary>
		IEnumerable<(DateTime timestamp, string message)> errors { get; }
	}
}
