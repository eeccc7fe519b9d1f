namespace Valvalix.Models.Physical
{
	/// <summary>
	/// Describes frequently used length measurements.
	/// </summary>
	public enum LengthUnit
	{
		/// <summary>
		/// No unit; unknown or unspecified unit.
		/// </summary>
		None,

		/// <summary>
		/// The member order sets the underlying integer values. Reordering or inserting members
		/// changes any stored numeric values.
		/// </summary>
		Millimeters,
		Centimeters,
		Meters,
		Twentieths,
		Points,
		Picas,
		Barleycorns,
		Digits,
		Inches,
		Nails,
		Palms,
		Shatments,
		Links,
		Spans,
		Feet,
		Cubits,
		Paces,
		Yards,
		Steps,
		Ropes,
		Rods,
		Chains,
		Furlongs,
		Miles,
		Leagues,
		Fathoms,
		Cables,
		NauticalMiles,
		Micrometers
	}
}
