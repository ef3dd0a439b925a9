/*
 * Mutable three-dimensional vector of doubles that implements the point interfaces, so it serves
 * as both a position and a direction. Callers read and write X, Y and Z directly and combine
 * vectors in place with Add, Multiply and Normalize. SubtractedFrom fills a destination the caller
 * supplies, so no new vector is allocated. Equality is approximate, with a tolerance of 1e-5 on
 * each coordinate.
 */
using System;

namespace zaldaNia.Geometry {
	/// <summary>
	/// Stores and manages vector coordinates in three dimensions.
	/// </summary>
	/// <seealso cref="IPointD"/>
	internal sealed class Vector3D : IMutablePointD
	{
		private const bool CHECK_POINTS = false;
		private double x;
		private double y;
		private double z;
		
		/// <summary>
		/// Leaves all three coordinates at the double default of 0.
		/// </summary>
		public Vector3D()
		{
		}
		// copy
		public Vector3D(IPointD point) : this(point.X, point.Y, point.Z) 
		{
		}

		public Vector3D(double x, double y, double z)
		{
			SetLocation(x, y, z);
		}


		public void Reset()
		{
			x = 0.0;
			y = 0.0;
			z = 0.0;
		}

		public double Length()
		{
			return Math.Sqrt(x*x + y*y + z*z);
		}

		/// <summary>
		/// Writes this vector minus point into dest and returns dest. Each coordinate is read
		/// before it is written, so dest may be this vector or point itself.
		/// </summary>
		public IMutablePointD SubtractedFrom(IPointD point, IMutablePointD dest)
		{
			dest.X = x - point.X;
			dest.Y = y - point.Y;
			dest.Z = z - point.Z;
			return dest;
		}

		public double DistanceTo(IPointD point)
		{
			return Math.Sqrt((x-point.X)*(x-point.X)+
				(y-point.Y)*(y-point.Y) +
				(z-point.Z)*(z-point.Z));
		}

		public double SquaredDistanceTo(IPointD point)
		{
			return (x-point.X)*(x-point.X)+
				(y-point.Y)*(y-point.Y)+ 
				(z-point.Z)*(z-point.Z);
		}

		/// <summary>
		/// A null point leaves the vector unchanged.
		/// </summary>
		public void Add(IPointD point)
		{
			if (point == null)
				return;
			x += point.X;
			y += point.Y;
			z += point.Z;
		}

		public void Add(double xV, double yV, double zV)
		{
			this.x += xV;
			this.y += yV;
			this.z += zV;
		}

		public void Add(IPointD point, double factor)
		{
			x += point.X * factor;
			y += point.Y * factor;
			z += point.Z * factor;
		}

		public double Scalar(IPointD point)
		{
			return x * point.X + y * point.Y + z * point.Z;
		}

		public void Multiply(double factor)
		{
			x *= factor;
			y *= factor;
			z *= factor;
		}

		public bool IsZero
		{
			get
			{
				return (x == 0) && (y == 0) && (z == 0);
			}
		}

		public void Normalize()
		{
			Normalize(1.0);
		}

		/// <summary>
		/// Scales the vector so its length becomes the given length. For example, (3, 4, 0) with
		/// length 10 has l = 5 and factor 2, giving (6, 8, 0). A zero vector has no direction and
		/// is left as it is.
		/// </summary>
		public void Normalize(double length)
		{
			double l = Length();
			if (l == 0)
				return;
			double factor = length / l;
			x *= factor;
			y *= factor;
			z *= factor;
		} 


		public double X
		{
			get { return x; }
			set { x = value; }
		}

		public double Y
		{
			get { return y; }
			set { y = value; }
		}

		public double Z
		{
			get { return z; }
			set { z = value; }
		}

		public void SetLocation(double x, double y, double z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public override string ToString()
		{
			return "Point3F{x=" + x + ", y=" + y + ", z=" + z + '}';
		}

		/// <summary>
		/// Compares each coordinate with a tolerance of 1e-5, so (1, 2, 3) equals (1.000001, 2, 3).
		/// This is an overload taking IPointD and does not override object.Equals.
		/// </summary>
		public bool Equals(IPointD point)
		{
			if (Math.Abs(point.X - x) > 1e-5)
				return false;
			if (Math.Abs(point.Y - y) > 1e-5)
				return false;
			return !(Math.Abs(point.Z - z) > 1e-5);
		}

		public static bool Equals(IPointD p1, IPointD p2)
		{
			if (Math.Abs(p2.X - p1.X) > 1e-5)
				return false;
			if (Math.Abs(p2.Z - p1.Z) > 1e-5)
				return false;
			return !(Math.Abs(p2.Y - p1.Y) > 1e-5);
		}
	}
}
