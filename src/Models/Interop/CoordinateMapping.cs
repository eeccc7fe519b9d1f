using System;

namespace Valvalix.Models.Interop
{
	/// <summary>
	/// Describes how two axes map onto each other,
	/// including order and polarity.
	/// </summary>
	[Serializable]
	public struct CoordinateMapping
	{
		/// <summary>
		/// The zero-based coordinate index to target.
		/// </summary>
		public int index;
		/// <summary>
		/// Gets whether the current coordinate index should be flipped on the target coordinate index.
		/// </summary>
		public bool flip;

		/// <summary>
		/// Implicitly casts an <see cref="int"/> into a <see cref="CoordinateMapping"/>, where negative values indicate flipping.
		/// </summary>
		/// <param name="index">A value from -2 through 2, where the sign is represented in the <see cref="flip"/> member and the value
		/// is represented in the <see cref="index"/> member.</param>
		public static implicit operator CoordinateMapping(int index)
		{
			// Zero has no negative, so -0 can't express a flipped X axis. Example: -2 gives index
			// 2 with flip true, and 0 always gives index 0 unflipped.
			return new CoordinateMapping(Math.Abs(index), index < 0);
		}

		/// <summary>
		/// Implicitly casts a positive-signed <see cref="ValueTuple{T1, T2}"/> into a <see cref="CoordinateMapping"/>.
		/// </summary>
		/// <param name="tuple">The <see cref="ValueTuple{T1, T2}"/> to cast from.</param>
		/// <returns>A <see cref="CoordinateMapping"/>, representing the given <see paramref="tuple"/>.</returns>
		public static implicit operator CoordinateMapping((int index, bool flip) tuple)
		{
			return new CoordinateMapping(tuple.index, tuple.flip);
		}

		/// <summary>
		/// Implicitly casts a positive-signed <see cref="ValueTuple{T1, T2}"/> into a <see cref="CoordinateMapping"/>.
		/// </summary>
		/// <param name="tuple">The <see cref="ValueTuple{T1, T2}"/> to cast from.</param>
		/// <returns>A <see cref="CoordinateMapping"/>, representing the given <see paramref="tuple"/>.</returns>
		public static implicit operator CoordinateMapping((int index, long sign) tuple)
		{
			switch(tuple.sign) {
				case -1: return new CoordinateMapping(tuple.index, true);
				case 1: return new CoordinateMapping(tuple.index, false);
				// Any sign other than exactly 1 or -1 throws, including 0.
				default: throw new ArgumentException("Value must be either 1 or -1.", nameof(tuple.sign));
			}
		}

		/// <summary>
		/// Implicitly casts a positive-signed <see cref="ValueTuple{T1, T2}"/> into a <see cref="CoordinateMapping"/>.
		/// </summary>
		/// <param name="tuple">The <see cref="ValueTuple{T1, T2}"/> to cast from.</param>
		/// <returns>A <see cref="CoordinateMapping"/>, representing the given <see paramref="tuple"/>.</returns>
		public static implicit operator CoordinateMapping((int index, double sign) tuple)
		{
			switch(tuple.sign) {
				case -1.0: return new CoordinateMapping(tuple.index, true);
				case 1.0: return new CoordinateMapping(tuple.index, false);
				// The comparison is exact, so a computed value such as -0.9999999 throws rather
				// than rounding to -1.
				default: throw new ArgumentException("Value must be either 1.0 or -1.0.", nameof(tuple.sign));
			}
		}

		/// <summary>
		/// Gets this <see cref="CoordinateMapping"/> flipped in polarity.
		/// </summary>
		public CoordinateMapping flipped => new CoordinateMapping(index, !flip);


		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="index">The target coordinate index.</param>
		/// <param name="flip">Whether to flip (reverse the polarity) of the source coordinate index
		/// as it maps onto the target index.</param>
		public CoordinateMapping(int index, bool flip)
		{
			this.index = index;
			this.flip = flip;
		}

		/// <inheritdoc/>
		public override string ToString()
		{
			// This prints a flipped mapping to index 2 as "-2", matching the int cast. A flipped
			// index 0 prints "-0", which the int cast reads back as unflipped.
			return $"{(flip ? "-" : "")}{index}";
		}
	}


	/// <summary>
	/// Describes how a two-element vector maps to another two-element vector.
	/// </summary>
	[Serializable]
	public struct CoordinateMapping2
	{
		/// <summary>
		/// Gets/sets the <see cref="CoordinateMapping"/> for the element at the given index.
		/// </summary>
		/// <param name="index">The index of the element to get/set.</param>
		/// <exception cref="IndexOutOfRangeException">
		/// Thrown when <paramref name="index"/> is negative or is equal to or greater than 2.
		/// </exception>
		public CoordinateMapping this[int index] {
			get {
				switch(index) {
					case 0: return x;
					case 1: return y;
					default: throw new IndexOutOfRangeException();
				}
			}
			set {
				switch(index) {
					case 0: x = value; break;
					case 1: y = value; break;
					default: throw new IndexOutOfRangeException();
				}
			}
		}

		/// <summary>
		/// The <see cref="CoordinateMapping"/> for the X-coordinate.
		/// </summary>
		public CoordinateMapping x;

		/// <summary>
		/// The <see cref="CoordinateMapping"/> for the Y-coordinate.
		/// </summary>
		public CoordinateMapping y;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="x">The <see cref="CoordinateMapping"/> for the X-coordinate.</param>
		/// <param name="y">The <see cref="CoordinateMapping"/> for the Y-coordinate.</param>
		public CoordinateMapping2(CoordinateMapping x, CoordinateMapping y)
		{
			this.x = x;
			this.y = y;
		}


		/// <summary>
		/// Inverts the direction of the mapping.
		/// </summary>
		public CoordinateMapping2 Invert() 
		{
			var map = default(CoordinateMapping2);
			// Each source axis i is written into the slot named by its target index. Example: x→1
			// and y→-0 gives x←0 flipped and y←0. The flip carries over unchanged because negation
			// is its own inverse.
			for(int i = 0, _i = 2; i < _i; i++) {
				var cm = this[i];
				// Every index must be in range and distinct. An out-of-range index throws
				// IndexOutOfRangeException. A duplicate overwrites an earlier slot, and the
				// unwritten slot stays at default (index 0, no flip).
				map[cm.index] = new CoordinateMapping(i, cm.flip);
			}
			return map;
		}

		#region mapping

		void Mux(int i, float value, ref float x, ref float y)
		{
			var cm = this[i];
			var sign = cm.flip ? -1f : 1f;
			// The selector is the target index. Source element i is written to slot cm.index, with
			// the sign applied when flip is set.
			switch(i = cm.index) {
				case 0: x = value * sign; break;
				case 1: y = value * sign; break;
				default: throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Maps the given coordinate into its mapped result.
		/// </summary>
		/// <param name="x">The X-coordinate to map.</param>
		/// <param name="y">The Y-coordinate to map.</param>
		public void Map(ref float x, ref float y)
		{
			// The inputs are copied first because the first Mux may overwrite the ref that the
			// second one still needs. Example: with the swap mapping (1, 0), x=3 and y=5 yield x=5
			// and y=3.
			float vx = x, vy = y;
			Mux(0, vx, ref x, ref y);
			// If both mappings target the same index, the later write wins and the other output
			// keeps its input value.
			Mux(1, vy, ref x, ref y);
		}
		#endregion

		/// <inheritdoc/>
		public override string ToString()
		{
			return $"(0:{x}, 1:{y})";
		}
	}

	/// <summary>
	/// Describes how a three-element vector maps to another three-element vector.
	/// </summary>
	[Serializable]
	public struct CoordinateMapping3
	{
		/// <summary>
		/// Gets/sets the <see cref="CoordinateMapping"/> for the element at the given index.
		/// </summary>
		/// <param name="index">The index of the element to get/set.</param>
		/// <exception cref="IndexOutOfRangeException">
		/// Thrown when <paramref name="index"/> is negative or is equal to or greater than 3.
		/// </exception>
		public CoordinateMapping this[int index] {
			get {
				switch(index) {
					case 0: return x;
					case 1: return y;
					case 2: return z;
					default: throw new IndexOutOfRangeException();
				}
			}
			set {
				switch(index) {
					case 0: x = value; break;
					case 1: y = value; break;
					case 2: z = value; break;
					default: throw new IndexOutOfRangeException();
				}
			}
		}

		/// <summary>
		/// The <see cref="CoordinateMapping"/> for the X-coordinate.
		/// </summary>
		public CoordinateMapping x;

		/// <summary>
		/// The <see cref="CoordinateMapping"/> for the Y-coordinate.
		/// </summary>
		public CoordinateMapping y;

		/// <summary>
		/// The <see cref="CoordinateMapping"/> for the Z-coordinate.
		/// </summary>
		public CoordinateMapping z;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="x">The <see cref="CoordinateMapping"/> for the X-coordinate.</param>
		/// <param name="y">The <see cref="CoordinateMapping"/> for the Y-coordinate.</param>
		/// <param name="z">The <see cref="CoordinateMapping"/> for the Z-coordinate.</param>
		public CoordinateMapping3(CoordinateMapping x, CoordinateMapping y, CoordinateMapping z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		/// <summary>
		/// Inverts the direction of the mapping.
		/// </summary>
		public CoordinateMapping3 Invert() 
		{
			var map = default(CoordinateMapping3);
			for(int i = 0, _i = 3; i < _i; i++) {
				var cm = this[i];
				// This is the same inversion as the two-element form. The indices must form a
				// permutation of 0 through 2, or slots are lost and left at default.
				map[cm.index] = new CoordinateMapping(i, cm.flip);
			}
			return map;
		}

		#region mapping

		void Mux(int i, float value, ref float x, ref float y, ref float z)
		{
			var cm = this[i];
			var sign = cm.flip ? -1f : 1f;
			// An index of 3 or more, or a negative index, throws ArgumentOutOfRangeException here,
			// during mapping.
			switch(i = cm.index) {
				case 0: x = value * sign; break;
				case 1: y = value * sign; break;
				case 2: z = value * sign; break;
				default: throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Maps the given coordinate into its mapped result.
		/// </summary>
		/// <param name="x">The X-coordinate to map.</param>
		/// <param name="y">The Y-coordinate to map.</param>
		/// <param name="z">The Z-coordinate to map.</param>
		public void Map(ref float x, ref float y, ref float z)
		{
			// The snapshot prevents a permuted write from feeding a later Mux. Example: (1, 2, 0)
			// with (1, 2, 3) gives x=3, y=1, z=2.
			float vx = x, vy = y, vz = z;
			Mux(0, vx, ref x, ref y, ref z);
			Mux(1, vy, ref x, ref y, ref z);
			Mux(2, vz, ref x, ref y, ref z);
		}
		#endregion

		/// <inheritdoc/>
		public override string ToString() 
		{
			return $"(0:{x}, 1:{y}, 2:{z})";
		}
	}

	/// <summary>
	/// Describes how a four-element vector maps to another four-element vector.
	/// </summary>
	[Serializable]
	public struct CoordinateMapping4
	{
		/// <summary>
		/// Gets/sets the <see cref="CoordinateMapping"/> for the element at the given index.
		/// </summary>
		/// <param name="index">The index of the element to get/set.</param>
		/// <exception cref="IndexOutOfRangeException">
		/// Thrown when <paramref name="index"/> is negative or is equal to or greater than 4.
		/// </exception>
		public CoordinateMapping this[int index] {
			get {
				switch(index) {
					case 0: return x;
					case 1: return y;
					case 2: return z;
					case 3: return w;
					default: throw new IndexOutOfRangeException();
				}
			}
			set {
				switch(index) {
					case 0: x = value; break;
					case 1: y = value; break;
					case 2: z = value; break;
					case 3: w = value; break;
					default: throw new IndexOutOfRangeException();
				}
			}
		}

		/// <summary>
		/// The <see cref="CoordinateMapping"/> for the X-coordinate.
		/// </summary>
		public CoordinateMapping x;

		/// <summary>
		/// The <see cref="CoordinateMapping"/> for the Y-coordinate.
		/// </summary>
		public CoordinateMapping y;

		/// <summary>
		/// The <see cref="CoordinateMapping"/> for the Z-coordinate.
		/// </summary>
		public CoordinateMapping z;

		/// <summary>
		/// The <see cref="CoordinateMapping"/> for the W-coordinate.
		/// </summary>
		public CoordinateMapping w;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="x">The <see cref="CoordinateMapping"/> for the X-coordinate.</param>
		/// <param name="y">The <see cref="CoordinateMapping"/> for the Y-coordinate.</param>
		/// <param name="z">The <see cref="CoordinateMapping"/> for the Z-coordinate.</param>
		/// <param name="w">The <see cref="CoordinateMapping"/> for the W-coordinate.</param>
		public CoordinateMapping4(CoordinateMapping x, CoordinateMapping y, CoordinateMapping z, CoordinateMapping w)
		{
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		/// <summary>
		/// Inverts the direction of the mapping.
		/// </summary>
		public CoordinateMapping4 Invert()
		{
			var map = default(CoordinateMapping4);
			for(int i = 0, _i = 4; i < _i; i++) {
				var cm = this[i];
				// The indices must be a permutation of 0 through 3. Duplicates overwrite each
				// other, and any missing slot keeps default (index 0, no flip).
				map[cm.index] = new CoordinateMapping(i, cm.flip);
			}
			return map;
		}

		#region mapping

		void Mux(int i, float value, ref float x, ref float y, ref float z, ref float w)
		{
			var cm = this[i];
			var sign = cm.flip ? -1f : 1f;
			// The valid targets are 0 through 3, and anything else throws. The index comes from
			// the mapping, not from i.
			switch(i = cm.index) {
				case 0: x = value * sign; break;
				case 1: y = value * sign; break;
				case 2: z = value * sign; break;
				case 3: w = value * sign; break;
				default: throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Maps the given coordinate into its mapped result.
		/// </summary>
		/// <param name="x">The X-coordinate to map.</param>
		/// <param name="y">The Y-coordinate to map.</param>
		/// <param name="z">The Z-coordinate to map.</param>
		/// <param name="w">The W-coordinate to map.</param>
		public void Map(ref float x, ref float y, ref float z, ref float w)
		{
			// All four inputs are captured before any write so that every output is taken from the
			// original vector.
			float vx = x, vy = y, vz = z, vw = w;
			Mux(0, vx, ref x, ref y, ref z, ref w);
			Mux(1, vy, ref x, ref y, ref z, ref w);
			Mux(2, vz, ref x, ref y, ref z, ref w);
			Mux(3, vw, ref x, ref y, ref z, ref w);
		}
		#endregion

		/// <inheritdoc/>
		public override string ToString()
		{
			return $"(0:{x}, 1:{y}, 2:{z}, 3:{w})";
		}
	}
}
