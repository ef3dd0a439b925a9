/*
 * Mutable three-component vector of doubles implementing AAM. Most operations change this instance
 * in place, while gR writes into the supplied result instead. pZ returns the plain sum of squared
 * component differences, and pd and ga pass such sums to Bz.V.
 */
using System.Runtime.CompilerServices;
using YY;

namespace E {
	internal sealed class AAs : AAM {
		private double x;
		private double y;
		private double z;

		public AAs() {
		}

		/// <summary>
		/// Sets the components through the same setters as ey, e0 and e2.
		/// </summary>
		public AAs(double x, double y, double z) {
			this.ey(x);
			this.e0(y);
			this.e2(z);
		}

		public void gk() {
			this.x = 0.0;
			this.y = 0.0;
			this.z = 0.0;
		}

		public double ga() {
			return Bz.V(this.x * this.x + this.y * this.y + this.z * this.z, 923, 980);
		}

		/// <summary>
		/// Writes this minus other, one component at a time, into result and returns result.
		/// </summary>
		public AAM gR(AAo other, AAM result) {
			result.ey(this.x - other.ex());
			result.e0(this.y - other.ez());
			result.e2(this.z - other.e1());
			return result;
		}

		public double pd(AAo other) {
			return Bz.V((this.x - other.ex()) * (this.x - other.ex()) + (this.y - other.ez()) * (this.y - other.ez()) + (this.z - other.e1()) * (this.z - other.e1()), 807, 872);
		}

		public double pZ(AAo other) {
			return (this.x - other.ex()) * (this.x - other.ex()) + (this.y - other.ez()) * (this.y - other.ez()) + (this.z - other.e1()) * (this.z - other.e1());
		}

		/// <summary>
		/// A null argument is ignored rather than added.
		/// </summary>
		public void vw(AAo other) {
			if (other == null) {
				return;
			}
			this.x += other.ex();
			this.y += other.ez();
			this.z += other.e1();
		}

		public void bT(double dx, double dy, double dz) {
			this.x += dx;
			this.y += dy;
			this.z += dz;
		}

		public void gg(AAo other, double factor) {
			this.x += other.ex() * factor;
			this.y += other.ez() * factor;
			this.z += other.e1() * factor;
		}

		public double pL(AAo other) {
			return this.x * other.ex() + this.y * other.ez() + this.z * other.e1();
		}

		public void vb(double factor) {
			this.x *= factor;
			this.y *= factor;
			this.z *= factor;
		}

		/// <summary>
		/// True only when all three components are exactly 0.0.
		/// </summary>
		public bool eu() {
			if (this.x == 0.0 && this.y == 0.0) {
				return this.z == 0.0;
			}
			return false;
		}

		public void gp() {
			this.vM(1.0);
		}

		/// <summary>
		/// A vector whose ga value is 0 is left unchanged. Otherwise each component is multiplied
		/// by length / ga; for ga 4 and length 2, every component is halved. gp calls this method
		/// with 1.0.
		/// </summary>
		public void vM(double length) {
			double current = this.ga();
			if (current == 0.0) {
				return;
			}
			double scale = length / current;
			this.x *= scale;
			this.y *= scale;
			this.z *= scale;
		}
		
		public double ex() {
			return this.x;
		}
		
		public void ey(double value) {
			this.x = value;
		}
		
		public double ez() {
			return this.y;
		}
		
		public void e0(double value) {
			this.y = value;
		}

		public double e1() {
			return this.z;
		}
		
		public void e2(double value) {
			this.z = value;
		}
		
		public void bN(double x, double y, double z) {
			this.ey(x);
			this.e0(y);
			this.e2(z);
		}

		public override string ToString() {
			return AnA.g(new object[] {
				"Point3F{x=", 
				this.x, ", y=", 
				this.y, ", z=", 
				this.z, '}'
			}, 933, 979);
		}
	}
}
