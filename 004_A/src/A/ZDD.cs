/*
 * Holds a circle as a centre wi and radius wj, built directly, from two points and a radius, or
 * from three points. Intersection methods solve a quadratic along horizontal or vertical lines, a
 * general line, or a box's four edges. They return null when nothing meets and a single point for
 * a tangent. CompareTo orders by centre first, then by radius.
 */
using System;

namespace A
{
	internal class ZDD : IComparable
	{
		public readonly OR wi;

		public readonly double wj;

		public ZDD(double I)
		{
			wi = OR.D;
			wj = I;
		}

		public ZDD(OR I, OR Q, double D)
		{
			var wR = new WR(Q, I);
			wR.K(0.5);
			OR or = WR.S(I, wR);
			WR wL = WR.L(wR);
			double num = wR.G();
			double num2 = Math.Sqrt(D * D - num * num);
			wL.K(num2);
			wi = WR.S(or, wL);
			wj = D;
		}
		/// <summary>
		/// Solves for the point equidistant from all three inputs, using M and T as the two
		/// coordinates; num is twice the cross product of the edge offsets and is zero exactly when
		/// the points are collinear.
		/// </summary>
		public ZDD(OR I, OR Q, OR D)
		{
			double m = I.M;
			double oR = I.T;
			double m2 = Q.M;
			double oR2 = Q.T;
			double m3 = D.M;
			double oR3 = D.T;
			double m4 = (m * m + oR * oR) * (oR2 - oR3) + (m2 * m2 + oR2 * oR2) * (oR3 - oR) + (m3 * m3 + oR3 * oR3) * (oR - oR2);
			double m5 = -(m * m + oR * oR) * (m2 - m3) - (m2 * m2 + oR2 * oR2) * (m3 - m) - (m3 * m3 + oR3 * oR3) * (m - m2);
			double num = 2.0 * ((m2 - m) * (oR3 - oR) - (m3 - m) * (oR2 - oR));
			if (num == 0.0)
			{
				throw new ArgumentException("Points are collinear");
			}

			wi = new OR(m4 / num, m5 / num);
			wj = OR.S(wi, I);
		}

		public ZDD(OR I, double Q)
		{
			wi = I;
			wj = Q;
		}

		public virtual OR Q()
		{
			return wi;
		}

		public double I()
		{
			return wj;
		}

		public virtual OR[] I(double I)
		{
			double num = -2.0 * wi.M;
			double num2 = wi.M * wi.M + I * I - 2.0 * wi.T * I + wi.T * wi.T - wj * wj;
			double num3 = num * num / 4.0 - num2;
			if (num3 < 0.0)
			{
				return null;
			}

			OR[] array;
			if (num3 == 0.0)
			{
				array = new[] {new OR(-num / 2.0, I)};
			}
			else
			{
				array = new OR[2];
				num3 = Math.Sqrt(num3);
				array[0] = new OR(-num / 2.0 - num3, I);
				array[1] = new OR(-num / 2.0 + num3, I);
			}

			return array;
		}

		/// <summary>
		/// Works like I(double) with the roles of M and T swapped, for the line where M equals I.
		/// </summary>
		public virtual OR[] Q(double I)
		{
			double num = -2.0 * wi.T;
			double num2 = wi.T * wi.T + I * I - 2.0 * wi.M * I + wi.M * wi.M - wj * wj;
			double num3 = num * num / 4.0 - num2;
			if (num3 < 0.0)
			{
				return null;
			}

			OR[] array;
			if (num3 == 0.0)
			{
				array = new[] {new OR(I, -num / 2.0)};
			}
			else
			{
				array = new OR[2];
				num3 = Math.Sqrt(num3);
				array[0] = new OR(I, -num / 2.0 - num3);
				array[1] = new OR(I, -num / 2.0 + num3);
			}

			return array;
		}

		/// <summary>
		/// Intersects with the line I.T·x + I.F·y + I.S = 0, with x as M and y as T, substituting x
		/// to get a quadratic in y. When I.T is zero, the line is y = −I.S / I.F and the quadratic
		/// is in x instead.
		/// </summary>
		public virtual OR[] I(LC I)
		{
			OR[] array;
			double num = I.T;
			double num2 = I.F;
			double num3 = I.S;
			double m = wi.M;
			double oR = wi.T;
			if (I.T != 0.0)
			{
				double num4 = ((2.0 * num2 * num3 + 2.0 * num2 * num * m) / (num * num) - 2.0 * oR) / (1.0 + num2 * num2 / (num * num));
				double num5 = (num3 * num3 / (num * num) + 2.0 * num3 * m / num + m * m + oR * oR - wj * wj) / (1.0 + num2 * num2 / (num * num));
				double num6 = num4 * num4 / 4.0 - num5;
				if (num6 < 0.0)
				{
					return null;
				}

				if (num6 == 0.0)
				{
					array = new OR[1];
					double num8 = -num4 / 2.0;
					double num7 = (-num2 * num8 - num3) / num;
					array[0] = new OR(num7, num8);
				}
				else
				{
					array = new OR[2];
					num6 = Math.Sqrt(num6);
					double num8 = -num4 / 2.0 - num6;
					double num7 = (-num2 * num8 - num3) / num;
					array[0] = new OR(num7, num8);
					num8 = -num4 / 2.0 + num6;
					num7 = (-num2 * num8 - num3) / num;
					array[1] = new OR(num7, num8);
				}
			}
			else
			{
				double num9 = -num3 / num2;
				double num10 = -2.0 * m;
				double num11 = (num3 / num2 + oR) * (num3 / num2 + oR) - wj * wj + m * m;
				double num12 = num10 * num10 / 4.0 - num11;
				if (num12 < 0.0)
				{
					return null;
				}

				if (num12 == 0.0)
				{
					array = new OR[1];
					double num7 = -num10 / 2.0;
					array[0] = new OR(num7, num9);
				}
				else
				{
					array = new OR[2];
					num12 = Math.Sqrt(num12);
					double num7 = -num10 / 2.0 - num12;
					array[0] = new OR(num7, num9);
					num7 = -num10 / 2.0 + num12;
					array[1] = new OR(num7, num9);
				}
			}

			return array;
		}

		public virtual OR[] I(OR I, ER Q)
		{
			OR[] array = null;
			var rqd = new RQD(2);
			var rqd2 = new RQD(4);
			OR[] array2 = this.I(I.T);
			if (array2 != null)
			{
				for (int j = 0; j < array2.Length; j++)
				{
					rqd2.L(array2[j]);
				}
			}

			OR[] array3 = this.I(I.T + Q.CQ);
			if (array3 != null)
			{
				for (int i = 0; i < array3.Length; i++)
				{
					rqd2.L(array3[i]);
				}
			}

			IH ih = rqd2.WQ();
			while (ih.G)
			{
				var oR = (OR) ih.P();
				if (oR.M >= I.M && oR.M <= I.M + Q.WQ)
				{
					rqd.L(oR);
				}
			}

			var rqd3 = new RQD(4);
			OR[] array4 = this.Q(I.M);
			if (array4 != null)
			{
				for (int k = 0; k < array4.Length; k++)
				{
					rqd3.L(array4[k]);
				}
			}

			OR[] array5 = this.Q(I.M + Q.WQ);
			if (array5 != null)
			{
				for (int l = 0; l < array5.Length; l++)
				{
					rqd3.L(array5[l]);
				}
			}

			IH ih2 = rqd3.WQ();
			while (ih2.G)
			{
				var or3 = (OR) ih2.P();
				if (or3.T >= I.T && or3.T <= I.T + Q.CQ)
				{
					rqd.L(or3);
				}
			}

		    if (rqd.get_Count() == 0)
		    {
		        return null;
		    }

		    array = new OR[rqd.get_Count()];
		    // With exactly two points, they are ordered by comparing the MQD.I value of each
		    // point's WR.U result, taken against the box centre's.
		    if (rqd.get_Count() == 2)
		    {
		        var or4 = (OR) rqd.BD(0);
		        var or5 = (OR) rqd.BD(1);
		        var wS = new WR(1.0, 0.0);
		        var wR = new WR(I.M + Q.WQ / 2.0, I.T + Q.CQ / 2.0);
		        var wR2 = new WR(or4.M, or4.T);
		        var wR3 = new WR(or5.M, or5.T);
		        double num = WR.U(wS, wR);
		        double num2 = WR.U(wS, wR2);
		        double num3 = WR.U(wS, wR3);
		        if (MQD.I(num2, -num) < MQD.I(num3, -num))
		        {
		            array[0] = or4;
		            array[1] = or5;
		        }
		        else
		        {
		            array[0] = or5;
		            array[1] = or4;
		        }
		    }
		    else
		    {
		        for (int m = 0; m < rqd.get_Count(); m++)
		            array[m] = (OR) rqd.BD(m);
		    }

		    return array;
		}

		public override bool Equals(object o)
		{
			if (this == o)
				return true;

			if (!(o is ZDD))
				return false;

			var zdd = (ZDD) o;
			if (zdd.wj != wj)
				return false;

			return zdd.wi.Equals(wi);
		}

		public override int GetHashCode()
		{
			return wi.GetHashCode() ^ (int) YEM.K(wj);
		}

		/// <summary>
		/// Orders by wi.I, then wi.Q, then radius; the cast throws for an argument that is not a
		/// ZDD.
		/// </summary>
		public virtual int CompareTo(object o)
		{
			var zdd = (ZDD) o;
			if (wi.I < zdd.wi.I)
			{
				return -1;
			}

			if (wi.I > zdd.wi.I)
			{
				return 1;
			}

			if (wi.Q < zdd.wi.Q)
			{
				return -1;
			}

			if (wi.Q > zdd.wi.Q)
			{
				return 1;
			}

			if (wj < zdd.wj)
			{
				return -1;
			}

			return wj > zdd.wj ? 1 : 0;
		}
	}
}
