/*
 * Supplies 3x3 matrix and 3-vector arithmetic, a Denavit-Hartenberg style frame accumulator and a
 * planar two-arm linkage solver, plus fixed-width text output for debugging. Matrices are the
 * value type Matrix3x3, read and written through its [row, column] indexer, and vectors are plain
 * double tuples. AccumulateFrameOffset chains PopulateRotationMatrix, MultiplyMatrices,
 * MultiplyVector and AddVectors to advance a rotation R and a position p in place by one
 * FrameOffsets entry, so repeated calls walk a joint chain starting from, for example, an identity
 * R and a zero p. Solve turns two base angles and a PantographOffsets into the points of a
 * PantographSolution, and the nested Debug class prints these types as labelled, column-aligned
 * rows.
 */
using System;
using System.Linq;

namespace Valvalix.HardwareAPI.Kinematics {
	public static class MathUtility {
		/// <summary>
		/// Multiply degrees by this to get radians, e.g. 90 * (pi / 180) = pi / 2;
		/// RADIANS_TO_DEGREES is its reciprocal.
		/// </summary>
		public const double DEGREES_TO_RADIANS = Math.PI / 180;
		public const double RADIANS_TO_DEGREES = 180 / Math.PI;

		public static Matrix3x3<double> PopulateIdentityMatrix() {
			Matrix3x3<double> result = new();
			for ( int i = 0; i < 3; i++ ) {
				for ( int j = 0; j < 3; j++ ) {
					// Every cell is written, so the result does not depend on the zeroed default
					// from new().
					result[i, j] = ( i == j ) ? 1 : 0;
				}
			}
			return result;
		}

		/// <summary>
		/// Builds Rz(theta) times Rx(alpha), both angles in radians. AccumulateFrameOffset passes
		/// alpha = 0 to get a pure z rotation, because cos 0 = 1 and sin 0 = 0 reduce the alpha
		/// terms to the identity, and theta = 0 to get a pure x rotation.
		/// </summary>
		public static Matrix3x3<double> PopulateRotationMatrix( in double theta, in double alpha ) {
			Matrix3x3<double> result = new();
			double cosTheta = Math.Cos(theta);
			double sinTheta = Math.Sin(theta);
			double cosAlpha = Math.Cos(alpha);
			double sinAlpha = Math.Sin(alpha);
			result[0, 0] = cosTheta;
			result[0, 1] = -sinTheta * cosAlpha;
			result[0, 2] = sinTheta * sinAlpha;
			result[1, 0] = sinTheta;
			result[1, 1] = cosTheta * cosAlpha;
			result[1, 2] = -cosTheta * sinAlpha;
			result[2, 0] = 0;
			result[2, 1] = sinAlpha;
			result[2, 2] = cosAlpha;
			return result;
		}

		public static (double x, double y, double z) AddVectors( in (double x, double y, double z) a, in (double x, double y, double z) b ) {
			return ( a.x + b.x, a.y + b.y, a.z + b.z );
		}

		public static (double x, double y, double z) SubtractVectors( in (double x, double y, double z) a, in (double x, double y, double z) b ) {
			return ( a.x - b.x, a.y - b.y, a.z - b.z );
		}

		/// <summary>
		/// Multiplies the matrix by the vector taken as a column: each result component is one row
		/// of T dotted with the vector.
		/// </summary>
		public static (double x, double y, double z) MultiplyVector( in Matrix3x3<double> T, in (double x, double y, double z) vector ) {
			(double x, double y, double z) result = new();
			result.x = ( T[0, 0] * vector.x ) + ( T[0, 1] * vector.y ) + ( T[0, 2] * vector.z );
			result.y = ( T[1, 0] * vector.x ) + ( T[1, 1] * vector.y ) + ( T[1, 2] * vector.z );
			result.z = ( T[2, 0] * vector.x ) + ( T[2, 1] * vector.y ) + ( T[2, 2] * vector.z );
			return result;
		}

		/// <summary>
		/// Reads A[j, i] into result[i, j]; the result is a separate struct, so A is left
		/// unchanged.
		/// </summary>
		public static Matrix3x3<T> Transpose<T>( in Matrix3x3<T> A ) where T : struct, IEquatable<T>, IFormattable {
			Matrix3x3<T> result = new();
			for ( int i = 0; i < 3; i++ ) {
				for ( int j = 0; j < 3; j++ ) {
					result[i, j] = A[j, i];
				}
			}
			return result;
		}

		/// <summary>
		/// Order matters: A * B is not B * A in general. The result is a fresh struct, so the same
		/// matrix may be passed as both A and B.
		/// </summary>
		public static Matrix3x3<double> MultiplyMatrices( in Matrix3x3<double> A, in Matrix3x3<double> B ) {
			Matrix3x3<double> result = new();
			// Row i of A times column j of B.
			result[0, 0] = ( A[0, 0] * B[0, 0] ) + ( A[0, 1] * B[1, 0] ) + ( A[0, 2] * B[2, 0] );
			result[0, 1] = ( A[0, 0] * B[0, 1] ) + ( A[0, 1] * B[1, 1] ) + ( A[0, 2] * B[2, 1] );
			result[0, 2] = ( A[0, 0] * B[0, 2] ) + ( A[0, 1] * B[1, 2] ) + ( A[0, 2] * B[2, 2] );
			result[1, 0] = ( A[1, 0] * B[0, 0] ) + ( A[1, 1] * B[1, 0] ) + ( A[1, 2] * B[2, 0] );
			result[1, 1] = ( A[1, 0] * B[0, 1] ) + ( A[1, 1] * B[1, 1] ) + ( A[1, 2] * B[2, 1] );
			result[1, 2] = ( A[1, 0] * B[0, 2] ) + ( A[1, 1] * B[1, 2] ) + ( A[1, 2] * B[2, 2] );
			result[2, 0] = ( A[2, 0] * B[0, 0] ) + ( A[2, 1] * B[1, 0] ) + ( A[2, 2] * B[2, 0] );
			result[2, 1] = ( A[2, 0] * B[0, 1] ) + ( A[2, 1] * B[1, 1] ) + ( A[2, 2] * B[2, 1] );
			result[2, 2] = ( A[2, 0] * B[0, 2] ) + ( A[2, 1] * B[1, 2] ) + ( A[2, 2] * B[2, 2] );
			return result;
		}

		/// <summary>
		/// Inverts by the adjugate over the determinant, expanded along the first row. A is passed
		/// by ref but only read. Example: diag(2, 4, 1) has det = 8, so result[0, 0] = (4 * 1 - 0)
		/// / 8 = 0.5.
		/// </summary>
		public static Matrix3x3<double> InvertMatrix( ref Matrix3x3<double> A ) {
			double det =
				(A[0, 0] * A[1, 1] * A[2, 2]) -
				(A[0, 0] * A[1, 2] * A[2, 1]) -
				(A[0, 1] * A[1, 0] * A[2, 2]) +
				(A[0, 1] * A[1, 2] * A[2, 0]) +
				(A[0, 2] * A[1, 0] * A[2, 1]) -
				(A[0, 2] * A[1, 1] * A[2, 0]);
			Matrix3x3<double> result = new();
			// Only an exactly zero determinant takes this branch and returns all-NaN cells; a
			// nearly singular matrix still divides by its tiny det and yields very large entries.
			if ( det == 0 ) {
				result[0, 0] = double.NaN;
				result[0, 1] = double.NaN;
				result[0, 2] = double.NaN;
				result[1, 0] = double.NaN;
				result[1, 1] = double.NaN;
				result[1, 2] = double.NaN;
				result[2, 0] = double.NaN;
				result[2, 1] = double.NaN;
				result[2, 2] = double.NaN;
				return result;
			}
			result[0, 0] =  ( (A[1, 1] * A[2, 2]) - (A[1, 2] * A[2, 1]) ) / det;
			result[0, 1] = -( (A[0, 1] * A[2, 2]) - (A[0, 2] * A[2, 1]) ) / det;
			result[0, 2] =  ( (A[0, 1] * A[1, 2]) - (A[0, 2] * A[1, 1]) ) / det;
			result[1, 0] = -( (A[1, 0] * A[2, 2]) - (A[1, 2] * A[2, 0]) ) / det;
			result[1, 1] =  ( (A[0, 0] * A[2, 2]) - (A[0, 2] * A[2, 0]) ) / det;
			result[1, 2] = -( (A[0, 0] * A[1, 2]) - (A[0, 2] * A[1, 0]) ) / det;
			result[2, 0] =  ( (A[1, 0] * A[2, 1]) - (A[1, 1] * A[2, 0]) ) / det;
			result[2, 1] = -( (A[0, 0] * A[2, 1]) - (A[0, 1] * A[2, 0]) ) / det;
			result[2, 2] =  ( (A[0, 0] * A[1, 1]) - (A[0, 1] * A[1, 0]) ) / det;
			return result;
		}

		/// <summary>
		/// Applies one joint step in this order: move d along the current z axis, rotate by theta
		/// about z, move a along the resulting x axis, then rotate by alpha about x. The a offset
		/// must use ROld, the frame after theta but before alpha; applying alpha first would point
		/// that offset the wrong way. R is placed on the left of each product, so each rotation is
		/// about the current local axes.
		/// </summary>
		public static void AccumulateFrameOffset( ref Matrix3x3<double> R, ref (double x, double y, double z) p, double d, double theta, double a, double alpha ) {
			p = AddVectors(p, MultiplyVector(R, (0, 0, d)));
			Matrix3x3<double> ROffset = PopulateRotationMatrix(theta, 0);
			Matrix3x3<double> ROld = MultiplyMatrices(R, ROffset);
			p = AddVectors(p, MultiplyVector(ROld, (a, 0, 0)));
			ROffset = PopulateRotationMatrix(0, alpha);
			R = MultiplyMatrices(ROld, ROffset);
		}

		/// <summary>
		/// Convenience overload that unpacks a FrameOffsets into the same step.
		/// </summary>
		public static void AccumulateFrameOffset( ref Matrix3x3<double> R, ref (double x, double y, double z) p, in FrameOffsets f ) {
			AccumulateFrameOffset(ref R, ref p, f.d, f.theta, f.a, f.alpha);
		}

		/// <summary>
		/// Takes precomputed cosines and sines so callers that already have them skip the trig; the
		/// position math uses only c1, s1, c2, s2. Ma is the tip of arm l1 pivoting at the origin,
		/// and Mb is the tip of arm l2 pivoting at (ap, 0).
		/// </summary>
		public static PantographSolution Solve( PantographOffsets p, double theta1, double theta2, double c1, double s1, double c2, double s2 ) {
			PantographSolution result = new PantographSolution();
			(double x, double y) Ma = ( p.l1 * c1, p.l1 * s1 );
			(double x, double y) Mb = ( ( p.l2 * c2 ) + p.ap, p.l2 * s2 );
			(double x, double y) H = ( Mb.x - Ma.x, Mb.y - Ma.y );

			// If Ma and Mb coincide, d is 0 and the divisions below produce NaN or infinity.
			double dsq = ( H.x * H.x ) + ( H.y * H.y );
			double d = Math.Sqrt(dsq);
			H.x /= d;
			H.y /= d;

			// Law of cosines rearranged as (L1^2 + d^2 - L2^2) / (2 L1 d), the cosine of the angle
			// at Ma between H and link L1. If the two tips are out of reach, |lambda| exceeds 1
			// and the square root below becomes NaN. Example: l1 = l2 = ap = L1 = L2 = 1 and both
			// angles 90 degrees give Ma = (0, 1), Mb = (1, 1), H = (1, 0), d = 1, lambda = 0.5, h1
			// = (0.5, 0), h2 = (0, 0.866) and Pee = (0.5, 1.866).
			double lambda = ( ( p.L2 * p.L2 ) - dsq - ( p.L1 * p.L1 ) ) / ( -2d * p.L1 * d );
			(double x, double y) h1 = ( p.L1 * lambda * H.x, p.L1 * lambda * H.y );

			// Component perpendicular to H, sin of that angle. The sign of h2 picks one of the two
			// assembly modes: the unit H rotated by +90 degrees, whatever the sign of lambda.
			double sqrt = Math.Sqrt(1d - ( lambda * lambda ));
			(double x, double y) h2 = ( -p.L1 * sqrt * H.y, p.L1 * sqrt * H.x );

			result.Pa = Ma;
			result.Pb = Mb;
			// H was normalised in place above, so the stored H is the unit direction, not Mb - Ma.
			result.H = H;
			result.h1 = h1;
			result.h2 = h2;
			// Ma plus the two components of link L1, so the distance from Ma to Pee is L1 whenever
			// lambda is within [-1, 1].
			result.Pee = ( p.l1 * c1 + h1.x + h2.x, p.l1 * s1 + h1.y + h2.y );
			return result;
		}

		/// <summary>
		/// Computes the cosines and sines of the two angles, in radians, and delegates to the
		/// overload above.
		/// </summary>
		public static PantographSolution Solve( PantographOffsets p, double theta1, double theta2 ) {
			double c1 = Math.Cos(theta1), s1 = Math.Sin(theta1);
			double c2 = Math.Cos(theta2), s2 = Math.Sin(theta2);
			return Solve(p, theta1, theta2, c1, s1, c2, s2);
		}

		public static class Debug {
			public const int DEFAULT_PRECISION   = 3;
			public const int DEFAULT_LABEL_WIDTH = 12;

			/// <summary>
			/// Appends ": " and right-pads to labelWidth. Longer labels are not cut, so they shift
			/// the columns that follow.
			/// </summary>
			public static string Label( string label, int labelWidth = DEFAULT_LABEL_WIDTH ) {
				return ( label + ": " ).PadRight(labelWidth, ' ');
			}

			public static string Format( double n,   int precision ) {
				// Precision 3 builds the custom format "0.000", so 0.5 prints as "0.500".
				// ToString(format) uses the current culture, so the decimal separator can differ
				// between machines.
				string format = "0." + new string('0', precision);
				// Pads to precision + 2 characters, e.g. width 5 for precision 3; a negative value
				// such as -0.5 becomes "-0.500", which is wider than that.
				return n.ToString(format).PadLeft(precision + 2, ' ');
			}

			public static string Format( float n,    int precision ) {
				string format = "0." + new string('0', precision);
				return n.ToString(format).PadLeft(precision + 2, ' ');
			}

			public static string Format( string label, double          n, int precision = DEFAULT_PRECISION, int  labelWidth = DEFAULT_LABEL_WIDTH ) {
				return Label(label, labelWidth) + Format(n, precision);
			}

			public static string Format( string label, float           n, int precision = DEFAULT_PRECISION, int  labelWidth = DEFAULT_LABEL_WIDTH ) {
				return Label(label, labelWidth) + Format(n, precision);
			}

			public static string Format( string label, (double x, double y, double z) v, int precision = DEFAULT_PRECISION, int labelWidth = DEFAULT_LABEL_WIDTH ) {
				return Label(label, labelWidth) + Format(v.x, precision) + Format(v.y, precision) + Format(v.z, precision);
			}

			public static string Format( string label, (float x, float y, float z) v, int precision = DEFAULT_PRECISION, int labelWidth = DEFAULT_LABEL_WIDTH ) {
				return Label(label, labelWidth) + Format(v.x, precision) + Format(v.y, precision) + Format(v.z, precision);
			}

			public static string Format( string label, double[] a,                    int precision = DEFAULT_PRECISION, int labelWidth = DEFAULT_LABEL_WIDTH ) {
				// The values are concatenated with no separator beyond each one's left padding.
				// Like every overload here, a null array is not checked.
				return Label(label, labelWidth) + string.Join("", a.Select(x => Format(x, precision)));
			}

			public static string Format( string label, float[] a,                    int precision = DEFAULT_PRECISION, int labelWidth = DEFAULT_LABEL_WIDTH ) {
				return Label(label, labelWidth) + string.Join("", a.Select(x => Format(x, precision)));
			}

			public static string Format( string label, in Matrix3x3<double> M, int precision = DEFAULT_PRECISION, int labelWidth = DEFAULT_LABEL_WIDTH ) {
				label = Label(label, labelWidth);
				// Later rows are indented by the padded label's length, so all three rows line up
				// under the first.
				string indent = new string(' ', label.Length);
				return label      + Format(M[0, 0], precision) + Format(M[0, 1], precision) + Format(M[0, 2], precision) + "\n"
				     + indent     + Format(M[1, 0], precision) + Format(M[1, 1], precision) + Format(M[1, 2], precision) + "\n"
				     + indent     + Format(M[2, 0], precision) + Format(M[2, 1], precision) + Format(M[2, 2], precision);
			}

			public static string Format( string label, in Matrix3x3<float>  M, int precision = DEFAULT_PRECISION, int labelWidth = DEFAULT_LABEL_WIDTH ) {
				label = Label(label, labelWidth);
				string indent = new string(' ', label.Length);
				return label      + Format(M[0, 0], precision) + Format(M[0, 1], precision) + Format(M[0, 2], precision) + "\n"
				     + indent     + Format(M[1, 0], precision) + Format(M[1, 1], precision) + Format(M[1, 2], precision) + "\n"
				     + indent     + Format(M[2, 0], precision) + Format(M[2, 1], precision) + Format(M[2, 2], precision);
			}
		}
	}

	/// <summary>
	/// Mutable value type whose fields are named row-then-column, and new() leaves every cell at
	/// T's default. Assigning or returning it copies the struct, so the methods above build new
	/// results rather than changing their inputs.
	/// </summary>
	public struct Matrix3x3<T> {
		public T m00, m01, m02,
		         m10, m11, m12,
		         m20, m21, m22;

		public T this[int row, int column] {
			// Any row or column outside 0 to 2 throws IndexOutOfRangeException, both here and in
			// the setter.
			get => ( row, column ) switch {
				( 0, 0 ) => m00,
				( 0, 1 ) => m01,
				( 0, 2 ) => m02,
				( 1, 0 ) => m10,
				( 1, 1 ) => m11,
				( 1, 2 ) => m12,
				( 2, 0 ) => m20,
				( 2, 1 ) => m21,
				( 2, 2 ) => m22,
				_        => throw new IndexOutOfRangeException()
			};
			set {
				switch (row) {
					case 0:
						switch (column) {
							case 0: m00 = value; return;
							case 1: m01 = value; return;
							case 2: m02 = value; return;
							default: throw new IndexOutOfRangeException();
						}
					case 1:
						switch (column) {
							case 0: m10 = value; return;
							case 1: m11 = value; return;
							case 2: m12 = value; return;
							default: throw new IndexOutOfRangeException();
						}
					case 2:
						switch (column) {
							case 0: m20 = value; return;
							case 1: m21 = value; return;
							case 2: m22 = value; return;
							default: throw new IndexOutOfRangeException();
						}
					default: throw new IndexOutOfRangeException();
				}
			}
		}

		public ((T x, T y, T z) xAxis, (T x, T y, T z) yAxis, (T x, T y, T z) zAxis) rows {
			get => ( ( m00, m01, m02 ), ( m10, m11, m12 ), ( m20, m21, m22 ) );
			set {
				var (rxAxis, ryAxis, rzAxis) = value;
				m00 = rxAxis.x;
				m01 = rxAxis.y;
				m02 = rxAxis.z;
				m10 = ryAxis.x;
				m11 = ryAxis.y;
				m12 = ryAxis.z;
				m20 = rzAxis.x;
				m21 = rzAxis.y;
				m22 = rzAxis.z;
			}
		}

		public ((T x, T y, T z) xAxis, (T x, T y, T z) yAxis, (T x, T y, T z) zAxis) columns {
			// Returns the transpose view: each tuple is one column of the matrix. For a rotation
			// matrix from PopulateRotationMatrix, these columns are the rotated frame's axes.
			get => ( ( m00, m10, m20 ), ( m01, m11, m21 ), ( m02, m12, m22 ) );
			set {
				var (cxAxis, cyAxis, czAxis) = value;
				m00 = cxAxis.x;
				m10 = cxAxis.y;
				m20 = cxAxis.z;
				m01 = cyAxis.x;
				m11 = cyAxis.y;
				m21 = cyAxis.z;
				m02 = czAxis.x;
				m12 = czAxis.y;
				m22 = czAxis.z;
			}
		}
	}

	/// <summary>
	/// Output of Solve: Pa and Pb are the arm tips, H is the unit vector from Pa to Pb, h1 and h2
	/// are link L1's components along and across H, and Pee is where the two distal links meet.
	/// </summary>
	public struct PantographSolution {
		public (double x, double y) Pa;
		public (double x, double y) Pb;
		public (double x, double y) H;
		public (double x, double y) h1;
		public (double x, double y) h2;
		public (double x, double y) Pee;
	}

	[Serializable]
	public struct FrameOffsets {
		/// <summary>
		/// One joint step for AccumulateFrameOffset: d and a are distances and theta and alpha are
		/// angles in radians, applied in the order that method sets out.
		/// </summary>
		public double d, a, theta, alpha;
	}

	/// <summary>
	/// Angles and torques travel as float arrays, positions and forces as float tuples, and the
	/// Jacobian as a double Matrix3x3, which a caller can get from JacobianCalculation and pass to
	/// VelocityCalculation and TorqueCalculation.
	/// </summary>
	public interface I3DOFKinematics {
		(float x, float y, float z) ForwardKinematics( in float[] angles );
		bool                        InverseKinematics( in (float x, float y, float z) vector, ref float[] angles );
		Matrix3x3<double>           JacobianCalculation( in float[] angles );
		(float x, float y, float z) VelocityCalculation( in Matrix3x3<double> jacobian, in float[] angularVelocities );
		bool                        TorqueCalculation( in Matrix3x3<double> jacobian, in (float x, float y, float z) force, ref float[] torques );
	}

	[Serializable]
	public struct PantographOffsets {
		/// <summary>
		/// As Solve uses them, l1 and l2 are the arm lengths from the base pivots at (0, 0) and
		/// (ap, 0), and L1 and L2 are the links from those arm tips that meet at Pee.
		/// </summary>
		public double l1, L1, l2, L2, ap;
	}
}
