using System;
using zaldaNia.Algorithms.Util;

namespace zaldaNia.Algorithms.Geometry
{

	/// <summary>
	///  A basic convenient point two dimensional geometry class.
	///  Instances of this type contain basic point functionality such as
	///  calculation of distances, etc.
	/// </summary>
	public class Point2D : ICloneable
	{
		internal double xCoord;
		internal double yCoord;

		/// <summary>
		///  Standard constructor for a new Point2D. Set both x and y coordinate to 0.
		/// </summary>
		public Point2D()
		{
		}

		/// <summary>
		/// Creates new Point2D instance. Initializes the point with given ordinates.
		/// </summary>
		/// <param name="x">The x-ordinate of the Point</param>
		/// <param name="y">The y-ordinate of the Point</param>
		/// <seealso cref="Location">Location</seealso>
		public Point2D(double x, double y)
		{
			this.xCoord = x;
			this.yCoord = y;
		}

		/// <summary>
		/// Moves the point instance to the specified ordinates.
		/// </summary>
		/// <param name="x"> the ordinate to move this point to</param>
		/// <param name="y"> the ordinate to move this point to. </param>
		/// <seealso cref="X">X</seealso>
		/// <seealso cref="Y">Y</seealso>
		/// <seealso cref="Location">Location</seealso>
		public virtual void SetLocation(double x, double y)
		{
			this.xCoord = x;
			this.yCoord = y;
		}

		/// <summary>
		/// Moves the Point2D to the specified point.
		/// </summary>
		/// <seealso cref="SetLocation">SetLocation()</seealso>
		/// <exception cref="Exception">if given point is null.</exception>
		public virtual Point2D Location
		{
			// Reading value.X on a null value throws, so a null location is rejected.
			set { SetLocation(value.X, value.Y); }
		}

		/// <summary>
		/// The string representation of this Point2D instance.
		/// It has the this instance's class name and the current ordinates of this
		/// instance.
		/// </summary>
		public override string ToString()
		{
			// For example, a Point2D at (1, 2) yields the full type name followed by "[x=1,y=2]".
			// A subclass shows its own type name.
			return GetType().FullName + "[x=" + X + ",y=" + Y + "]";
		}

		/// <summary>
		/// Returns the square of the distance from the point (x1,y1)
		/// to the point (x2,y2)
		/// </summary>
		public static double DistanceSq(double x1, double y1, double x2, double y2)
		{
			// The squared form skips the square root. It is enough for comparing distances because
			// squaring keeps their order for non-negative values.
			double dx = x1 - x2;
			double dy = y1 - y2;
			return dx*dx + dy*dy;
		}

		/// <summary>
		/// Returns the distance between the points (x1,y1) and (x2,y2).
		/// </summary>
		public static double Distance(double x1, double y1, double x2, double y2)
		{
			double dx = x1 - x2;
			double dy = y1 - y2;
			return Math.Sqrt(dx*dx + dy*dy);
		}

		/// <summary>
		///  Calculates the square of the distance between this Points2D coordinates and given coordinates.
		/// </summary>
		/// <param name="x">The x component of the Point used to calculate a distance</param>
		/// <param name="y">The y component of the Point used to calculate a distance</param>
		public virtual double DistanceSq(double x, double y)
		{
			return DistanceSq(X, Y, x, y);
		}

		/// <summary>
		/// Returns the square of the distance between this point and the
		/// specified point p.
		/// </summary>
		/// <param name="p">
		///  The specified point to be compared to this <code>Point2D</code>
		/// </param>
		public virtual double DistanceSq(Point2D p)
		{
			return DistanceSq(p.X, p.Y);
		}

		/// <summary>
		/// Returns the distance between this point and the point (x,y).
		/// </summary>
		/// <param name="x"> the x coordinates of a point</param>
		/// <param name="y"> the y coordinates of a point.</param>
		public virtual double Distance(double x, double y)
		{
			return Distance(X, Y, x, y);
		}

		/// <summary>
		/// Returns the distance between this point and the
		/// specified point p.
		/// </summary>
		/// <param name="p">
		///  The specified point to be compared to this <code>Point2D</code>
		/// </param>
		public virtual double Distance(Point2D p)
		{
			return Distance(p.X, p.Y);
		}

		/// <summary>
		/// Returns a hash code based on both ordinates.
		/// </summary>
		public override int GetHashCode()
		{
			// Both ordinates are hashed from their bit patterns. Points with equal bits get equal
			// hashes, matching Equals for ordinary values.
			return 37 * (DoubleHash(X)) + DoubleHash(Y);
		}

		/// <summary>
		/// Determines whether other is equal to this instance.
		/// </summary>
		/// <returns>true, if other is a <see cref="Point2D"/> and has the same values as this instance.</returns>
		public override bool Equals(object other)
		{
			// Equality compares exact doubles with no tolerance, so points differing by rounding
			// are not equal.
			if (other == this)
				return true;
			if (!(other is Point2D))
			{
				return false;
			}
			Point2D pt = (Point2D) other;
			return (pt.X == X) && (pt.Y == Y);
		}

		/// <summary>
		///  The x-ordinate of this Point2D instance.
		/// </summary>
		public virtual double X
		{
			get { return xCoord; }
		}

		/// <summary>
		/// The y-ordinate of this Point2D instance.
		/// </summary>
		public virtual double Y
		{
			get { return yCoord; }
		}

		/// <summary>
		/// Returns a newly allocated <see cref="Point2D"/> object that is initialized to the same data member values as this instance.
		/// </summary>
		public virtual object Clone()
		{
			// The copy is always a plain Point2D, even when this instance is a subclass.
			return new Point2D(X, Y);
		}

		internal static int DoubleHash(double z)
		{
			long l = ArrayFactory.DoubleToLongBits(z);
			// The high 32 bits are folded into the low 32 bits, so both halves of the double
			// affect the hash.
			return (int) (l ^ (long) ((ulong) l >> 32));
		}
	}
}
