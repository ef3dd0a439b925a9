/*
 * Mutable integer size with J as the width and r as the height. a returns the height and b the
 * width, while c and Clone return new copies. Equals and GetHashCode both use the two values.
 */
using System;

namespace T
{
	internal sealed class YiY : ICloneable
	{
		public int r;

		public int J;

		public YiY()
			: this(0, 0)
		{
		}

		/// <summary>
		/// Arguments come width first, then height, the reverse of the fields' declaration order.
		/// </summary>
		public YiY(int w, int h)
		{
			this.J = w;
			this.r = h;
		}

		public int a()
		{
			return r;
		}

		public int b()
		{
			return J;
		}

		public YiY c()
		{
			return new YiY(J, r);
		}

		public void a(YiY dimension)
		{
			J = dimension.b();
			r = dimension.a();
		}

		public void gy(int width, int height)
		{
			this.J = width;
			this.r = height;
		}

		public void gy(double width, double height)
		{
			this.J = fR.G(width);
			this.r = fR.G(height);
		}

		/// <summary>
		/// For example, width 2 and height 3 give (23*37+2)*37+3 = 31564.
		/// </summary>
		public override int GetHashCode()
		{
			int hashCode = 23;
			hashCode = 37 * hashCode + J;
			hashCode = 37 * hashCode + r;
			return hashCode;
		}

		public override bool Equals(object obj)
		{
			if (obj == (object)this)
			{
				return true;
			}
			if (!(obj is YiY))
			{
				return false;
			}
			YiY dim = (YiY)obj;
			if (dim.b() != J)
			{
				return false;
			}
			return dim.a() == r;
		}

		public override string ToString()
		{
			return YAq.L<Type>(YxB.n<object>(this, 933, 899), '\u0349', 881) + "[width=" + J + ",height=" + r + "]";
		}

		public object Clone()
		{
			return new YiY(b(), a());
		}
	}
}
