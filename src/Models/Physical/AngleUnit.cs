namespace Valvalix.Models.Physical
{
    /// <summary>
    /// Describes frequently used angle units.
    /// </summary>
    public enum AngleUnit : byte
	{
		/// <summary>
		/// No unit; unknown or unspecified unit.
		/// </summary>
		None,

		/// <summary>
		/// Rotations around a full circle.
		/// </summary>
		Rotations,

		/// <see cref="https://en.wikipedia.org/wiki/Radian"/>
		Radians,
		/// <see cref="https://en.wikipedia.org/wiki/Degree_(angle)"/>
		Degrees,
		/// <see cref="https://en.wikipedia.org/wiki/Gradian"/>
		Gradians,
	}
}
