namespace Valvalix.Models.Physical
{
	/// <summary>
	/// Describes frequently used temperature units.
	/// </summary>
	public enum TemperatureUnit
	{
		/// <summary>
		/// No unit; unknown or unspecified unit.
		/// </summary>
		None,

		/// <summary>
		/// The member order sets the underlying values, so the spelling "Celcius" is part of any
		/// name-based text.
		/// </summary>
		Celcius,
		Fahrenheit,
		Kelvin
	}
}
