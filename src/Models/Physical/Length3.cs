/*
 * Holds a three-component length whose x, y and z fields can also be reached by index. A zero
 * factory builds all three components in a single given unit.
 */
using System;

namespace Valvalix.Models.Physical
{
	[Serializable]
	public struct Length3
	{
		public Length x, y, z;
		
		
		public static Length3 Zero(LengthUnit unit = LengthUnit.Meters)
		{
			return new Length3(
				Length.Zero(unit),
				Length.Zero(unit),
				Length.Zero(unit)
			);
		}


		/// <summary>
		/// Indices 0, 1 and 2 map to x, y and z. Any other index throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		public Length this[int index]
		{
			get
			{
				switch (index)
				{
					case 0:		return x;
					case 1:		return y;
					case 2:		return z;
					default:	throw new ArgumentOutOfRangeException();
				}
			}
			set
			{
				switch (index)
				{
					case 0:		x = value;	break;
					case 1:		y = value;	break;
					case 2:		z = value;	break;
					default:	throw new ArgumentOutOfRangeException();
				}
			}
		}

		public Length3(Length x, Length y, Length z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public override string ToString()
		{
			return string.Format(
				"{0}, {1}, {2}",
				x, y, z
			);
		}
	}
}
