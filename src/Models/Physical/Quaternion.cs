/*
 * Holds four double components x, y, z and w that can be reached by name or by index 0 to 3. It
 * has a factory that sets all four to zero and a string form that joins the components with
 * commas.
 */
using System;

namespace Valvalix.Models.Physical
{
	public struct Quaternion
	{
		public double x, y, z, w;

		
		public static Quaternion Zero()
		{
			return new Quaternion(0.0, 0.0, 0.0, 0.0);
		}


		/// <summary>
		/// The index order is x, y, z, w. Anything outside 0 to 3 throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		public double this[int index]
		{
			get
			{
				switch (index)
				{
					case 0:		return x;
					case 1:		return y;
					case 2:		return z;
					case 3:		return w;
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
					case 3:		w = value;	break;
					default:	throw new ArgumentOutOfRangeException();
				}
			}
		}


		public Quaternion(double x, double y, double z, double w)
		{
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		public override string ToString()
		{
			return string.Format(
				"{0}, {1}, {2}, {3}",
				x, y, z, w
			);
		}
	}
}
