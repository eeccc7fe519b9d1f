using System;
using System.Collections.Generic;

namespace Valvalix.Models
{
	/// <summary>
	/// Provides access to a collection of parse warnings.
	/// </summary>
	public interface IWarnings
	{
		/// <summary>
		/// Gets the collection of parse warnings that occurred while trying to parse input.
		/// </summary>
		IEnumerable<(DateTime timestamp, string message)> warnings { get; }
	}
}
