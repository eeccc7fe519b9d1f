/*
 * Pairs a float amount with a TemperatureUnit. The two constructors take the same arguments in
 * either order.
 */
using System;

namespace Valvalix.Models.Physical
{
	[Serializable]
	public struct Temperature
	{
		public TemperatureUnit unit;
		public float units;

		public Temperature(float units, TemperatureUnit unit)
		{
			this.unit = unit;
			this.units = units;
		}


		public Temperature(TemperatureUnit unit, float units)
			: this(units, unit) {}
	}
}
