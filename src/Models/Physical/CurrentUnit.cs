namespace Valvalix.Models.Physical
{
	/// <summary>
	/// Describes frequently used electrical measurements.
	/// </summary>
	public enum CurrentUnit
	{
		/// <summary>
		/// No unit; unknown or unspecified unit.
		/// </summary>
		None,

		/// <summary>
		/// SI base unit of electric current.
		/// </summary>
		Amperes
	}
}
