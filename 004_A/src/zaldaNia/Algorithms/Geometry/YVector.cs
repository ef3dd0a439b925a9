using System;

namespace zaldaNia.Algorithms.Geometry
{
	/// <summary>
	/// A vector in the plane with double coordinates. <see cref="Scale"/> and <see cref="Norm"/>
	/// change the vector itself; the other operations return new objects.
	/// </summary>
	/// <remarks>
	/// Coordinates are screen coordinates: y grows downwards. Angles are measured as seen on the
	/// screen, counter-clockwise, so the angle from the x axis to (0,-1) is π/2.
	/// </remarks>
	public class YVector
	{
		private double dx;

		private double dy;

		/// <summary>Creates the vector (dx,dy).</summary>
		public YVector(double dx, double dy)
		{
			this.dx = dx;
			this.dy = dy;
		}

		/// <summary>Creates a copy of the given vector.</summary>
		public YVector(YVector vector) : this(vector.dx, vector.dy)
		{
		}

		/// <summary>Creates the vector that points from (x2,y2) to (x1,y1).</summary>
		public YVector(double x1, double y1, double x2, double y2) : this(x1 - x2, y1 - y2)
		{
		}

		/// <summary>
		/// Creates the vector that points from <paramref name="second"/> to <paramref name="first"/>;
		/// with no second point, the vector from the origin to the first.
		/// </summary>
		public YVector(YPoint first, YPoint second)
		{
			if (second == null)
			{
				this.dx = first.X;
				this.dy = first.Y;
			}
			else
			{
				this.dx = first.X - second.X;
				this.dy = first.Y - second.Y;
			}
		}

		/// <summary>Creates the vector from the origin to the given point.</summary>
		public YVector(YPoint point) : this(point.X, point.Y)
		{
		}

		/// <summary>The x component.</summary>
		public double X { get { return this.dx; } }

		/// <summary>The y component.</summary>
		public double Y { get { return this.dy; } }

		/// <summary>The euclidean length of this vector.</summary>
		public virtual double Length()
		{
			return Math.Sqrt(this.dx * this.dx + this.dy * this.dy);
		}

		/// <summary>Multiplies this vector by the given factor.</summary>
		public virtual void Scale(double factor)
		{
			this.dx *= factor;
			this.dy *= factor;
		}

		/// <summary>Adds the given vector to this one.</summary>
		public virtual void Add(YVector other)
		{
			this.dx += other.dx;
			this.dy += other.dy;
		}

		/// <summary>Scales this vector to length 1; a zero vector stays as it is.</summary>
		public virtual void Norm()
		{
			double length = this.Length();
			if (length > 0d)
			{
				this.dx /= length;
				this.dy /= length;
			}
		}

		/// <summary>Same as <see cref="Norm"/>.</summary>
		public virtual void Normalize()
		{
			this.Norm();
		}

		/// <summary>
		/// Returns this vector turned by the given angle in radians. A positive angle turns it
		/// clockwise as seen on the screen, from the x axis towards (0,1).
		/// </summary>
		public virtual YVector Rotate(double angle)
		{
			double cos = Math.Cos(angle);
			double sin = Math.Sin(angle);
			return new YVector(this.dx * cos - this.dy * sin, this.dx * sin + this.dy * cos);
		}

		/// <summary>The point reached from <paramref name="point"/> along <paramref name="vector"/>.</summary>
		public static YPoint Add(YPoint point, YVector vector)
		{
			return new YPoint(point.X + vector.dx, point.Y + vector.dy);
		}

		/// <summary>The sum of the two vectors.</summary>
		public static YVector Add(YVector first, YVector second)
		{
			return new YVector(first.dx + second.dx, first.dy + second.dy);
		}

		/// <summary>The scalar (dot) product of the two vectors.</summary>
		public static double ScalarProduct(YVector first, YVector second)
		{
			return first.dx * second.dx + first.dy * second.dy;
		}

		/// <summary>
		/// The angle in [0, 2π) by which <paramref name="second"/> must be turned counter-clockwise
		/// (as seen on the screen) to point like <paramref name="first"/>. The angle from the x axis
		/// to (0,-1), which points up on the screen, is π/2.
		/// </summary>
		public static double Angle(YVector first, YVector second)
		{
			double angle = Math.Atan2(-first.dy, first.dx) - Math.Atan2(-second.dy, second.dx);
			return YVector.AddAngle(angle, 0d);
		}

		/// <summary>The sum of the two angles, brought into [0, 2π).</summary>
		public static double AddAngle(double angle, double delta)
		{
			double sum = (angle + delta) % (2d * Math.PI);
			if (sum < 0d)
			{
				sum += 2d * Math.PI;
			}
			if (sum >= 2d * Math.PI)
			{
				sum = 0d;
			}
			return sum;
		}

		/// <summary>
		/// Whether <paramref name="first"/> points to the right of <paramref name="second"/>, as
		/// seen on the screen looking along <paramref name="second"/>.
		/// </summary>
		public static bool RightOf(YVector first, YVector second)
		{
			return second.dx * first.dy - second.dy * first.dx > 0d;
		}

		/// <summary>
		/// A vector of length 1 orthogonal to the given one: (x,y) gives (-y,x) scaled to length 1.
		/// </summary>
		public static YVector OrthoNormal(YVector vector)
		{
			YVector result = new YVector(-vector.dy, vector.dx);
			result.Norm();
			return result;
		}

		public override bool Equals(object other)
		{
			if ((object)this == other)
			{
				return true;
			}
			YVector vector = other as YVector;
			return vector != null && this.dx == vector.dx && this.dy == vector.dy;
		}

		public override int GetHashCode()
		{
			long bits = LangSupport.DoubleToLongBits(this.dx) ^ LangSupport.DoubleToLongBits(this.dy) * 31L;
			return (int)(bits ^ (bits >> 32));
		}

		public override string ToString()
		{
			return "X: " + this.dx.ToString() + " Y: " + this.dy.ToString();
		}
	}
}
