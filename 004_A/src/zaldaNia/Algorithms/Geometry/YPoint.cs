using System;

namespace zaldaNia.Algorithms.Geometry
{
	/// <summary>
	/// An immutable point in the plane with double coordinates.
	/// </summary>
	/// <remarks>
	/// Points are compared by value (<see cref="Equals(object)"/>) and ordered by x, then by y
	/// (<see cref="CompareTo(object)"/>). As a class a point may be <c>null</c>, which callers use
	/// to mean "no point given".
	/// </remarks>
	public class YPoint : IComparable
	{
		/// <summary>The point (0,0).</summary>
		public static readonly YPoint Origin = new YPoint(0d, 0d);

		// The coordinates; X/Y and the older names x/y read them.
		internal readonly double XValue;

		internal readonly double YValue;

		/// <summary>Creates the point (0,0).</summary>
		public YPoint() : this(0d, 0d)
		{
		}

		/// <summary>Creates the point (x,y).</summary>
		public YPoint(double x, double y)
		{
			this.XValue = x;
			this.YValue = y;
		}

		/// <summary>The x coordinate.</summary>
		public double X { get { return this.XValue; } }

		/// <summary>The y coordinate.</summary>
		public double Y { get { return this.YValue; } }

		internal double x { get { return this.XValue; } }

		internal double y { get { return this.YValue; } }

		/// <summary>Returns a new point moved by the given offsets; this point stays as it is.</summary>
		public virtual YPoint MoveBy(double dx, double dy)
		{
			return new YPoint(this.XValue + dx, this.YValue + dy);
		}

		/// <summary>The euclidean distance of this point to the point (x,y).</summary>
		public virtual double DistanceTo(double x, double y)
		{
			return YPoint.Distance(this.XValue, this.YValue, x, y);
		}

		/// <summary>The euclidean distance of this point to the given point.</summary>
		public virtual double DistanceTo(YPoint point)
		{
			return YPoint.Distance(this.XValue, this.YValue, point.XValue, point.YValue);
		}

		/// <summary>The euclidean distance of the two points.</summary>
		public static double Distance(YPoint first, YPoint second)
		{
			return YPoint.Distance(first.XValue, first.YValue, second.XValue, second.YValue);
		}

		/// <summary>The euclidean distance of the points (x1,y1) and (x2,y2).</summary>
		public static double Distance(double x1, double y1, double x2, double y2)
		{
			double dx = x2 - x1;
			double dy = y2 - y1;
			return Math.Sqrt(dx * dx + dy * dy);
		}

		/// <summary>The point halfway between the two points.</summary>
		public static YPoint MidPoint(YPoint first, YPoint second)
		{
			return new YPoint((first.XValue + second.XValue) * 0.5d, (first.YValue + second.YValue) * 0.5d);
		}

		/// <summary>The sum of the two points taken as vectors.</summary>
		public static YPoint Add(YPoint first, YPoint second)
		{
			return new YPoint(first.XValue + second.XValue, first.YValue + second.YValue);
		}

		/// <summary>The point with x and y exchanged: (x,y) gives (y,x).</summary>
		public static YPoint Swap(YPoint point)
		{
			return new YPoint(point.YValue, point.XValue);
		}

		/// <summary>Orders points by x, then by y.</summary>
		public virtual int CompareTo(object other)
		{
			YPoint point = (YPoint)other;
			if (this.XValue < point.XValue)
			{
				return -1;
			}
			if (this.XValue > point.XValue)
			{
				return 1;
			}
			if (this.YValue < point.YValue)
			{
				return -1;
			}
			if (this.YValue > point.YValue)
			{
				return 1;
			}
			return 0;
		}

		public override bool Equals(object other)
		{
			if ((object)this == other)
			{
				return true;
			}
			YPoint point = other as YPoint;
			return point != null && this.XValue == point.XValue && this.YValue == point.YValue;
		}

		public override int GetHashCode()
		{
			long bits = LangSupport.DoubleToLongBits(this.XValue) ^ LangSupport.DoubleToLongBits(this.YValue) * 31L;
			return (int)(bits ^ (bits >> 32));
		}

		public override string ToString()
		{
			return "X: " + this.XValue.ToString() + " Y: " + this.YValue.ToString();
		}
	}
}
