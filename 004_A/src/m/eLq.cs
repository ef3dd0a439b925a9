/*
 * Models a circle with center E and radius K and finds where it meets lines and a rectangle's
 * edges. Qe(y) and Y(x) solve for crossings with a horizontal or vertical line, Qe(eD) handles a
 * general line, and Y(origin, size) combines the first two over the four edges of a box. Equality
 * and hashing use the center and radius, and ordering uses two of the center's members and then
 * the radius.
 */
using System;
using System.Runtime.CompilerServices;

namespace m
{
	
	internal sealed class eLq : IComparable
	{
		public eLq(ex center, double radius)
		{
			E = center;
			K = radius;
		}

		
		[SpecialName]
		public ex b()
		{
			return E;
		}

		
		/// <summary>
		/// Crossings with the horizontal line at y. With c = E.f and d = E.a_, solves t² − 2c·t +
		/// (c² + (y − d)² − K²) = 0 in half-coefficient form, so the roots are c ± √discriminant.
		/// Example: c = 0, d = 0, K = 5, y = 3 gives constant −16, discriminant 16, and points at t
		/// = −4 and 4. Returns null when there is no crossing, and one point only when the
		/// discriminant is exactly zero.
		/// </summary>
		public ex[] Qe(double y)
		{
			double linear = -2.0 * E.f;
			double constant = E.f * E.f + y * y - 2.0 * E.a_ * y + E.a_ * E.a_ - K * K;
			double discriminant = linear * linear / 4.0 - constant;
			if (discriminant < 0.0)
			{
				return null;
			}
			if (discriminant == 0.0)
			{
				return new ex[]
				{
					new ex(-linear / 2.0, y)
				};
			}
			discriminant = Math.Pow(discriminant, 0.5);
			return new ex[]
			{
				new ex(-linear / 2.0 - discriminant, y),
				new ex(-linear / 2.0 + discriminant, y)
			};
		}

		
		/// <summary>
		/// Same as Qe(y) with the roles of E.f and E.a_ swapped, for the vertical line at x.
		/// </summary>
		public ex[] Y(double x)
		{
			double linear = -2.0 * E.a_;
			double constant = E.a_ * E.a_ + x * x - 2.0 * E.f * x + E.f * E.f - K * K;
			double discriminant = linear * linear / 4.0 - constant;
			if (discriminant < 0.0)
			{
				return null;
			}
			if (discriminant == 0.0)
			{
				return new ex[]
				{
					new ex(x, -linear / 2.0)
				};
			}
			discriminant = Math.Pow(discriminant, 0.5);
			return new ex[]
			{
				new ex(x, -linear / 2.0 - discriminant),
				new ex(x, -linear / 2.0 + discriminant)
			};
		}

		
		/// <summary>
		/// Takes the line as H·x + R·y + e = 0. A zero H means the line is horizontal at y = −e/R
		/// and is solved for x. Otherwise x = (−R·y − e)/H is substituted into the circle, and the
		/// resulting quadratic in y is divided by its leading coefficient 1 + R²/H² before the same
		/// root step.
		/// </summary>
		public ex[] Qe(eD line)
		{
			double lineX = line.H;
			double lineY = line.R;
			double lineC = line.e;
			double centerX = E.f;
			double centerY = E.a_;
			if (line.H == 0.0)
			{
				double y = -lineC / lineY;
				double linear = -2.0 * centerX;
				double constant = (lineC / lineY + centerY) * (lineC / lineY + centerY) - K * K + centerX * centerX;
				double discriminant = linear * linear / 4.0 - constant;
				if (discriminant < 0.0)
				{
					return null;
				}
				if (discriminant != 0.0)
				{
					discriminant = Math.Pow(discriminant, 0.5);
					return new ex[]
					{
						new ex(-linear / 2.0 - discriminant, y),
						new ex(-linear / 2.0 + discriminant, y)
					};
				}
				return new ex[]
				{
					new ex(-linear / 2.0, y)
				};
			}
			else
			{
				double linear2 = ((2.0 * lineY * lineC + 2.0 * lineY * lineX * centerX) / (lineX * lineX) - 2.0 * centerY) / (1.0 + lineY * lineY / (lineX * lineX));
				double constant2 = (lineC * lineC / (lineX * lineX) + 2.0 * lineC * centerX / lineX + centerX * centerX + centerY * centerY - K * K) / (1.0 + lineY * lineY / (lineX * lineX));
				double discriminant2 = linear2 * linear2 / 4.0 - constant2;
				if (discriminant2 < 0.0)
				{
					return null;
				}
				if (discriminant2 == 0.0)
				{
					double y0 = -linear2 / 2.0;
					return new ex[]
					{
						new ex((-lineY * y0 - lineC) / lineX, y0)
					};
				}
				discriminant2 = Math.Pow(discriminant2, 0.5);
				double y1 = -linear2 / 2.0 - discriminant2;
				double y2 = -linear2 / 2.0 + discriminant2;
				return new ex[]
				{
					new ex((-lineY * y1 - lineC) / lineX, y1),
					new ex((-lineY * y2 - lineC) / lineX, y2)
				};
			}
		}

		
		/// <summary>
		/// Gathers crossings with the lines through the top and bottom edges that fall within the x
		/// range, inclusive, then crossings with the left and right lines within the y range. A
		/// crossing exactly at a corner passes both filters and is added twice.
		/// </summary>
		public ex[] Y(ex origin, WT size)
		{
			ex[] result = null;
			Wz hits = new Wz(2);
			Wz horizontal = new Wz(4);
			ex[] points = this.Qe(origin.a_);
			if (points != null)
			{
				for (int i = 0; i < points.Length; i++)
				{
					horizontal.Add(points[i]);
				}
			}
			points = this.Qe(origin.a_ + size.a);
			if (points != null)
			{
				for (int i = 0; i < points.Length; i++)
				{
					horizontal.Add(points[i]);
				}
			}
			Wq iterator = horizontal.g();
			while (iterator.s)
			{
				ex point = (ex)iterator.y();
				if (point.f >= origin.f && point.f <= origin.f + size.L)
				{
					hits.Add(point);
				}
			}
			Wz vertical = new Wz(4);
			points = this.Y(origin.f);
			if (points != null)
			{
				for (int i = 0; i < points.Length; i++)
				{
					vertical.Add(points[i]);
				}
			}
			points = this.Y(origin.f + size.L);
			if (points != null)
			{
				for (int i = 0; i < points.Length; i++)
				{
					vertical.Add(points[i]);
				}
			}
			Wq iterator2 = vertical.g();
			while (iterator2.s)
			{
				ex point2 = (ex)iterator2.y();
				if (point2.a_ >= origin.a_ && point2.a_ <= origin.a_ + size.a)
				{
					hits.Add(point2);
				}
			}
			if (hits.Count == 0)
			{
				return null;
			}
			result = new ex[hits.Count];
			// With exactly two hits, they are ordered by comparing eLm.A of each point's eK.K
			// value against the negated eK.K value of the rectangle's center. Other counts keep
			// the order in which the hits were found.
			if (hits.Count == 2)
			{
				ex first = (ex)hits.I(0);
				ex second = (ex)hits.I(1);
				eK o = new eK(1.0, 0.0);
				eK o2 = new eK(origin.f + size.L / 2.0, origin.a_ + size.a / 2.0);
				eK o3 = new eK(first.f, first.a_);
				eK o4 = new eK(second.f, second.a_);
				double centerAngle = eK.K(o, o2);
				double firstAngle = eK.K(o, o3);
				double secondAngle = eK.K(o, o4);
				if (eLm.A(firstAngle, -centerAngle) < eLm.A(secondAngle, -centerAngle))
				{
					result[0] = first;
					result[1] = second;
				}
				else
				{
					result[0] = second;
					result[1] = first;
				}
			}
			else
			{
				for (int i = 0; i < hits.Count; i++)
				{
					result[i] = (ex)hits.I(i);
				}
			}
			return result;
		}

		
		public override bool Equals(object obj)
		{
			if (this == obj)
			{
				return true;
			}
			if (!(obj is eLq))
			{
				return false;
			}
			eLq other = (eLq)obj;
			return other.K == K && other.E.Equals(E);
		}

		
		/// <summary>
		/// XORs the center's hash with the low 32 bits of the radius's IEEE bit pattern, matching
		/// Equals, which compares both.
		/// </summary>
		public override int GetHashCode()
		{
			return this.E.GetHashCode() ^ (int)BitConverter.DoubleToInt64Bits(this.K);
		}

		
		/// <summary>
		/// Orders by E.y, then E.w, then K; obj must be an eLq or the cast throws
		/// InvalidCastException.
		/// </summary>
		public int CompareTo(object obj)
		{
			eLq other = (eLq)obj;
			if (E.y < other.E.y)
			{
				return -1;
			}
			if (E.y > other.E.y)
			{
				return 1;
			}
			if (E.w < other.E.w)
			{
				return -1;
			}
			if (E.w > other.E.w)
			{
				return 1;
			}
			if (K < other.K)
			{
				return -1;
			}
			if (K > other.K)
			{
				return 1;
			}
			return 0;
		}

		
		/// <summary>
		/// Center, set once in the constructor and read by every intersection formula.
		/// </summary>
		public readonly ex E;

		
		/// <summary>
		/// Radius, used as K² in every intersection formula.
		/// </summary>
		public readonly double K;
	}
}
