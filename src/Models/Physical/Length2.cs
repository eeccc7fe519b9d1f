/*
 * Holds a two-component length as two Length fields that can be reached by name or by index 0 and
 * 1. It can be built from ready Length values, or from one unit plus two numbers in either
 * argument order, and In converts each component to another unit.
 */
using System;

namespace Valvalix.Models.Physical
{
	[Serializable]
	public struct Length2
	{
		public Length x, y;
		
		
		public static Length2 Zero(LengthUnit unit = LengthUnit.Meters)
		{
			return new Length2(
				Length.Zero(unit),
				Length.Zero(unit)
			);
		}


		/// <summary>
		/// Index 0 is x and index 1 is y. Any other index throws ArgumentOutOfRangeException, for
		/// both get and set.
		/// </summary>
		public Length this[int index]
		{
			get
			{
				switch (index)
				{
					case 0:		return x;
					case 1:		return y;
					default:	throw new ArgumentOutOfRangeException();
				}
			}
			set
			{
				switch (index)
				{
					case 0:		x = value;	break;
					case 1:		y = value;	break;
					default:	throw new ArgumentOutOfRangeException();
				}
			}
		}

		public Length2(Length x, Length y)
		{
			this.x = x;
			this.y = y;
		}

		public Length2(LengthUnit unit, double x, double y)
			: this(
				new Length(unit, x),
				new Length(unit, y)
			) 
		{}

		public Length2(double x, double y, LengthUnit unit)
			: this(
				new Length(unit, x),
				new Length(unit, y)
			)
		{}

		public Length2 In(LengthUnit unit)
		{
			return new Length2(
				x.In(unit),
				y.In(unit)
			);
		}

		public override string ToString()
		{
			return string.Format(
				"{0}, {1}",
				x, y
			);
		}
	}
}
