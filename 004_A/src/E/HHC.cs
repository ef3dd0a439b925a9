/*
 * A mutable three-component double vector that changes in place. It can be zeroed, offset, scaled
 * or set to a given length, and it measures its length and its dot product and distance against
 * any HBT read through ex, ez and e1.
 */
using System;
namespace E
{
	internal sealed class HHC : HBF
	{
		private double x;
		private double y;
		private double z;
		public HHC()
		{
		}
		public HHC(double a, double b, double c)
		{
			this.ey(a);
			this.e0(b);
			this.e2(c);
		}
		public void Fk()
		{
			this.x = 0.0;
			this.y = 0.0;
			this.z = 0.0;
		}
		public double FR()
		{
			return Math.Sqrt(this.x * this.x + this.y * this.y + this.z * this.z);
		}
		/// <summary>
		/// Writes the difference this − a into b and returns b, leaving this unchanged, so a caller
		/// can reuse one output instance; e.g. (3,4,0) − (1,1,0) gives (2,3,0).
		/// </summary>
		public HBF Fo(HBT a, HBF b)
		{
			b.ey(this.x - a.ex());
			b.e0(this.y - a.ez());
			b.e2(this.z - a.e1());
			return b;
		}
		public double vM(HBT a)
		{
			return Math.Sqrt((this.x - a.ex()) * (this.x - a.ex()) + (this.y - a.ez()) * (this.y - a.ez()) + (this.z - a.e1()) * (this.z - a.e1()));
		}
		/// <summary>
		/// Gives the same sum as vM without the square root, which is cheaper when distances are
		/// only compared.
		/// </summary>
		public double vq(HBT a)
		{
			return (this.x - a.ex()) * (this.x - a.ex()) + (this.y - a.ez()) * (this.y - a.ez()) + (this.z - a.e1()) * (this.z - a.e1());
		}
		/// <summary>
		/// A null argument leaves the vector unchanged.
		/// </summary>
		public void vN(HBT a)
		{
			if (a == null)
			{
				return;
			}
			this.x += a.ex();
			this.y += a.ez();
			this.z += a.e1();
		}
		public void HW(double a, double b, double c)
		{
			this.x += a;
			this.y += b;
			this.z += c;
		}
		public void FF(HBT a, double b)
		{
			this.x += a.ex() * b;
			this.y += a.ez() * b;
			this.z += a.e1() * b;
		}
		public double vI(HBT a)
		{
			return this.x * a.ex() + this.y * a.ez() + this.z * a.e1();
		}
		public void vv(double a)
		{
			this.x *= a;
			this.y *= a;
			this.z *= a;
		}
		public bool eu()
		{
			return this.x == 0.0 && this.y == 0.0 && this.z == 0.0;
		}
		public void FW()
		{
			this.va(1.0);
		}
		/// <summary>
		/// Keeps the direction and scales by a / current length; e.g. (3,4,0) with a = 10 has
		/// length 5 and scale 2, giving (6,8,0). A zero vector has no direction, so it stays as it
		/// is. A negative a flips the direction.
		/// </summary>
		public void va(double a)
		{
			double length = this.FR();
			if (length == 0.0)
			{
				return;
			}
			double scale = a / length;
			this.x *= scale;
			this.y *= scale;
			this.z *= scale;
		}
		public double ex()
		{
			return this.x;
		}
		public void ey(double a)
		{
			this.x = a;
		}
		public double ez()
		{
			return this.y;
		}
		public void e0(double a)
		{
			this.y = a;
		}
		public double e1()
		{
			return this.z;
		}
		public void e2(double a)
		{
			this.z = a;
		}
		public void Hy(double a, double b, double c)
		{
			this.ey(a);
			this.e0(b);
			this.e2(c);
		}
		public override string ToString()
		{
			return Iv.i(new object[]
			{
				"Point3F{x=",
				this.x,
				", y=",
				this.y,
				", z=",
				this.z,
				'}'
			}, 134, 170);
		}
	}
}
