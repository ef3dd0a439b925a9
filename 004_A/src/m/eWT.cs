using System;

namespace m {
	/// <summary> A 3D vector that implements some common operations on vectors.
	/// </summary>
	sealed class eWT:eei {
		private double coordX;
		private double coordY;
		private double coordZ;

		/// <summary>
		/// Starts as the zero vector because doubles default to 0.
		/// </summary>
		public eWT() { }

		public eWT(double x,double y,double z) {
			ey(x);
			e0(y);
			e2(z);
		}
		/// <summary> Resets the coordinates of this vector to zero.
		/// </summary>
		public void RK() {
			coordX = 0.0;
			coordY = 0.0;
			coordZ = 0.0;
		}
		/// <summary> Calculates the length of this vector.
		/// </summary>
		public double RW() {
			return vU.x(coordX * coordX + coordY * coordY + coordZ * coordZ, 'ļ', 291);
		}
		/// <summary> Calculates the difference between this vector and a given vector,
		/// and stores the result in the a specified vector.
		/// 
		/// </summary>
		/// <param name="v2">the given vector
		/// </param>
		/// <param name="p2">the vector to allocate the result
		/// </param>
		public eei Rh(eea v2,eei p2) {
			p2.ey(coordX - v2.ex());
			p2.e0(coordY - v2.ez());
			p2.e2(coordZ - v2.e1());
			return p2;
		}
		/// <summary> Calculates the distance between this vector and a given vector.
		/// 
		/// </summary>
		/// <param name="v2">the given vector
		/// </param>
		public double aB(eea v2) {
			return vU.x((coordX - v2.ex()) * (coordX - v2.ex()) + (coordY - v2.ez()) * (coordY - v2.ez()) + (coordZ - v2.e1()) * (coordZ - v2.e1()), 'Ά', 921);
		}
		/// <summary> Calculates the square of the distance between this vector and a
		/// given vector.
		/// 
		/// </summary>
		/// <param name="v2">the given vector
		/// </param>
		public double ay(eea v2) {
			return (coordX - v2.ex()) * (coordX - v2.ex()) + (coordY - v2.ez()) * (coordY - v2.ez()) + (coordZ - v2.e1()) * (coordZ - v2.e1());
		}
		/// <summary> Calculates the sum of this vector and the given vector .
		/// The sum is kept in this vector.
		/// 
		/// </summary>
		/// <param name="v2">the given vector
		/// </param>
		public void aJ(eea v2) {
			// Adding null leaves the vector unchanged instead of throwing.
			if (v2 == null)
				return ;
			coordX += v2.ex();
			coordY += v2.ez();
			coordZ += v2.e1();
		}
		/// <summary> Calculates the sum of this vector and the given vector.The sum is
		/// kept in this vector.
		/// 
		/// </summary>
		/// <param name="x">the x-coordinate of the given vector
		/// </param>
		/// <param name="y">the y-coordinate of the given vector
		/// </param>
		/// <param name="z">the z-coordinate of the given vector
		/// </param>
		public void gM(double x,double y,double z) {
			coordX += x;
			coordY += y;
			coordZ += z;
		}
		/// <summary> Calculates the sum of this vector and the given vector multiplied
		/// by a double. 
		/// The sum is kept in this vector.
		/// 
		/// </summary>
		/// <param name="v2">the given vector
		/// </param>
		/// <param name="b">the skalar to multiply with
		/// </param>
		public void Rd(eea v2,double b) {
			coordX += v2.ex() * b;
			coordY += v2.ez() * b;
			coordZ += v2.e1() * b;
		}
		/// <summary> Calculates the scalar product of this vector with a given vector.
		/// 
		/// </summary>
		/// <param name="v2">a vector
		/// </param>
		/// <returns> the scalar product of this vector with the given vector
		/// </returns>
		public double aF(eea v2) {
			return coordX * v2.ex() + coordY * v2.ez() + coordZ * v2.e1();
		}
		/// <summary> Multiplies this vector by a skalar.
		/// The result is kept in this vector.
		/// 
		/// </summary>
		/// <param name="scalar">a skalar
		/// </param>
		public void aa(double scalar) {
			coordX *= scalar;
			coordY *= scalar;
			coordZ *= scalar;
		}
		/// <summary> Returns whether this vector equals the zero vector, i.e. all
		/// coordinates are zero.
		/// 
		/// </summary>
		public bool eu() {
			// Exact comparison: a vector with tiny nonzero coordinates is not treated as zero.
			return coordX == 0.0 && coordY == 0.0 && coordZ == 0.0;
		}
		/// <summary> Normalizes this vector.
		/// </summary>
		public void Rn() {
			aQ(1.0);
		}
		/// <summary> Sets the length of this vector to the specified value.
		/// 
		/// </summary>
		/// <param name="newLength">the desired length
		/// </param>
		public void aQ(double newLength) {
			// A zero vector is left unchanged, so after the call the length may still be zero
			// rather than newLength.
			double length = RW();
			if (length == 0) {
				// cannot normalize the zero vector
				return ;
			}
			// Example: length 5 and newLength 1 give scalar 0.2, so (3, 4, 0) becomes (0.6, 0.8,
			// 0).
			double scalar = newLength / length;
			// equal and faster then aa(1.0 / length);
			coordX *= scalar;
			coordY *= scalar;
			coordZ *= scalar;
		}
		/// <summary> Specifies the x-coordinate of the wrapped point.</summary>
		/// <returns> Specifies the x-coordinate of the wrapped point.
		/// </returns>
		public double ex() {
			return coordX;
		}
		public void ey(double value) {
			coordX = value;
		}
		/// <summary> Specifies the y-coordinate of the wrapped point.</summary>
		/// <returns> Specifies the y-coordinate of the wrapped point.
		/// </returns>
		public double ez() {
			return coordY;
		}
		public void e0(double value) {
			coordY = value;
		}
		/// <summary> Specifies the z-coordinate of the wrapped point.</summary>
		/// <returns> Specifies the z-coordinate of the wrapped point.
		/// </returns>
		public double e1() {
			return coordZ;
		}
		public void e2(double value) {
			coordZ = value;
		}
		public void gu(double x,double y,double z) {
			ey(x);
			e0(y);
			e2(z);
		}
		public override string ToString() {
			return "Point3F{x=" + coordX + ", y=" + coordY + ", z=" + coordZ + '}';
		}
		internal static System.Reflection.ConstructorInfo e<T0>(T0 type,System.Type[] parameterTypes,short first,short second) where T0:Type {
			object result = null;
			int counter = 0;
			int state = 10;
			while (true) {
				switch (state) {
					case 0:
					case 2: {
						state = 3;
						break;
					}
					case 1:
					case 4: {
						counter++;
						int low = 98;
						int high = 315;
						if (2520 > high - low * 8) {
							state = eHf.yV[280];
						} else {
							state = exs.RR[17];
						}
						break;
					}
					case 3: {
						if ((((second ^ first) - 65) ^ counter) == 0) {
							state = 6;
						} else {
							state = eOa.yU[399] - 37;
						}
						break;
					}
					case 5: {
						result = null;
						state = 1;
						break;
					}
					case 6: {
						result = type.GetConstructor(parameterTypes);
						state = eTq.RGY.O[55] - 8079;
						break;
					}
					case 8:
					case 9: {
						return (System.Reflection.ConstructorInfo) result;
					}
					case 10: {
						counter = 0;
						state = 3;
						break;
					}
					case 11: {
						char mark = yJ.Rdp.yy[222];
						eTq.yw[553] = (byte)(eTq.yw[553] & second & 200);
						state = mark - 6617;
						break;
					}
					default: {
						state = Bv.V[7] - 31391;
						break;
					}
				}
			}
		}
	}
}
