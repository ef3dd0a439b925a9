/*
 * Keeps a working shape derived from an original shape and a matrix, and moves, measures or
 * reshapes that working copy. Every translation helper ends in Y(dx, dy). The direction-based
 * helpers pick one of four borders through ID(bVs) and measure a point against it in gA. They then
 * move the shape by that amount, project the point onto the border, or extend the border to the
 * point. X rebuilds the working shape from the original and the matrix. The static J, U and a
 * methods run state loops driven by their code and key arguments and by shared arrays.
 */
using System;
using Yth;
namespace T
{
	public class Yts
	{
		private sf.wk originalShape;
		private bVY modificationMatrix;
		private sf.wk shape;
		
		protected Yts()
		{
		}
		
		internal Yts(bVY modificationMatrix, sf.wk originalShape)
		{
			if (originalShape == null)
			{
				throw new ArgumentNullException("originalShape was null");
			}
			if (modificationMatrix == null)
			{
				throw new ArgumentNullException("modificationMatrix was null");
			}
			this.originalShape = originalShape;
			this.modificationMatrix = modificationMatrix;
			// The working shape comes from originalShape.F applied to modificationMatrix.k();
			// afterwards the original is read only by X and h.
			this.shape = originalShape.F(modificationMatrix.k());
		}
		
		internal virtual void F(double x, double y)
		{
			this.shape.Y(x, y);
		}
		
		internal virtual void s(double x, double y, double width, double height)
		{
			this.shape.l(x, y, width, height);
		}
		
		internal virtual void Y(double x, double y, double width, double height)
		{
			this.shape.t(x, y, width, height);
		}
		
		internal virtual YG ID(int index)
		{
			return this.shape.B(index);
		}
		
		internal virtual YA Q()
		{
			return this.shape.C;
		}
		
		internal virtual double E()
		{
			return this.shape.h;
		}
		
		internal virtual double F()
		{
			return this.shape.W;
		}
		
		internal virtual double P()
		{
			return this.shape.c;
		}
		
		/// <summary>
		/// Midpoint of g_ and X; l below is the midpoint of c and K.
		/// </summary>
		internal virtual double O()
		{
			return (this.shape.g_ + this.shape.X) * 0.5;
		}
		
		internal virtual double l()
		{
			return (this.shape.c + this.shape.K) * 0.5;
		}
		
		internal virtual double V()
		{
			return this.shape.g_;
		}
		
		internal virtual double Y()
		{
			return this.shape.X;
		}
		
		internal virtual double d()
		{
			return this.shape.K;
		}
		
		internal virtual double G()
		{
			return this.shape.V;
		}
		
		internal virtual double k()
		{
			return this.shape.h_;
		}
		
		internal virtual void r()
		{
			this.shape.l();
		}
		
		internal virtual double P(double offset)
		{
			return this.V() + offset;
		}
		
		internal virtual double l(double offset)
		{
			return this.P() + offset;
		}
		
		internal virtual double n(double offset)
		{
			// n and j subtract their offset, while P and l add theirs.
			return this.Y() - offset;
		}
		
		internal virtual double j(double offset)
		{
			return this.d() - offset;
		}
		
		/// <summary>
		/// Applies shape.O with the other working shape, then rebuilds both working shapes from
		/// their originals through X, in that order.
		/// </summary>
		internal virtual void IA(Yts other)
		{
			this.shape.O(other.shape);
			this.X();
			other.X();
		}
		
		/// <summary>
		/// Single-axis moves: F and B move by +distance on the first axis and w by -distance; G and
		/// u move by +distance on the second axis and i by -distance.
		/// </summary>
		internal virtual void F(double distance)
		{
			this.B(distance);
		}
		
		internal virtual void i(double distance)
		{
			this.G(- distance);
		}
		
		internal virtual void G(double distance)
		{
			this.Y(0, distance);
		}
		
		internal virtual void u(double distance)
		{
			this.G(distance);
		}
		
		internal virtual void w(double distance)
		{
			this.B(- distance);
		}
		
		internal virtual void B(double distance)
		{
			this.Y(distance, 0);
		}
		
		internal virtual void Y(double dx, double dy)
		{
			this.shape.G(dx, dy);
		}
		
		internal virtual sf.wk h()
		{
			return this.originalShape;
		}
		
		internal virtual void X()
		{
			this.shape.Q(this.originalShape, this.modificationMatrix);
		}
		
		/// <summary>
		/// w, P, s and n move the shape toward point along a fixed direction until distance
		/// remains; the one-argument forms use distance 0.
		/// </summary>
		internal virtual bVs w(YG point, double distance)
		{
			return this.MoveToward(bVs.B, point, distance, false);
		}
		
		internal virtual bVs P(YG point, double distance)
		{
			return this.MoveToward(bVs.cou, point, distance, false);
		}
		
		internal virtual bVs s(YG point, double distance)
		{
			return this.MoveToward(bVs.x, point, distance, false);
		}
		
		internal virtual bVs n(YG point, double distance)
		{
			return this.F(point, distance, false);
		}
		
		internal virtual bVs O(YG point)
		{
			return this.MoveToward(bVs.B, point, 0, false);
		}
		
		internal virtual bVs z(YG point)
		{
			return this.MoveToward(bVs.cou, point, 0, false);
		}
		
		internal virtual bVs PD(YG point)
		{
			return this.MoveToward(bVs.x, point, 0, false);
		}
		
		internal virtual bVs PP(YG point)
		{
			return this.F(point, 0, false);
		}
		
		internal virtual bVs F(YG point, double distance, bool onlyForward)
		{
			return this.MoveToward(bVs.A, point, distance, onlyForward);
		}
		
		private bVs MoveToward(bVs direction, YG point, double distance, bool onlyForward)
		{
			bVs movement = this.GetMovement(direction, point, distance, onlyForward);
			this.Y(movement.k(0), movement.k(1));
			return movement;
		}
		
		private bVs GetMovement(bVs direction, YG point, double distance, bool onlyForward)
		{
			// length is the measured gap minus distance; e.g. a gap of 50 with distance 10 moves
			// by 40, and with onlyForward a negative length returns bVs.l instead.
			double length = this.gA(direction, point) - distance;
			if (onlyForward)
			{
				if (length < 0)
				{
					return bVs.l;
				}
			}
			return direction.IT(length);
		}
		
		internal virtual double gA(bVs direction, YG point)
		{
			// The sign of direction.G() decides whether the point or the border is the receiver of
			// x.
			return (direction.G() < 0)?point.x(this.ID(direction)):this.ID(direction).x(point);
		}
		
		internal virtual double gA(int directionIndex, YG point)
		{
			return this.gA(bVs.G(directionIndex), point);
		}
		
		/// <summary>
		/// Maps the direction constants to border indices 0 to 2; any direction other than A, cou
		/// or B falls through to 3.
		/// </summary>
		internal virtual YG ID(bVs direction)
		{
			if (OJ.Q<object, object>(direction, bVs.A, 306, 266))
			{
				return this.ID(0);
			}
			if (OJ.Q<object, object>(direction, bVs.cou, 364, 340))
			{
				return this.ID(1);
			}
			if (OJ.Q<object, object>(direction, bVs.B, 376, 320))
			{
				return this.ID(2);
			}
			return this.ID(3);
		}
		
		internal virtual YG Pl(YG point)
		{
			return this.ProjectOnBorder(bVs.cou, point);
		}
		
		internal virtual YG PC(YG point)
		{
			return this.ProjectOnBorder(bVs.B, point);
		}
		
		internal virtual YG Pn(YG point)
		{
			return this.ProjectOnBorder(bVs.x, point);
		}
		
		internal virtual YG PR(YG point)
		{
			return this.ProjectOnBorder(bVs.A, point);
		}
		
		/// <summary>
		/// Changes and returns the passed point, using P against the border for negative directions
		/// and G otherwise.
		/// </summary>
		private YG ProjectOnBorder(bVs direction, YG point)
		{
			YG border = this.ID(direction);
			if (direction.G() < 0)
			{
				point.P(border);
			}
			else
			{
				point.G(border);
			}
			return point;
		}
		
		internal virtual void Px(YG point)
		{
			this.ExtendBorder(bVs.cou, point);
		}
		
		internal virtual void PK(YG point)
		{
			this.ExtendBorder(bVs.B, point);
		}
		
		internal virtual void Pj(YG point)
		{
			this.ExtendBorder(bVs.x, point);
		}
		
		internal virtual void PF(YG point)
		{
			this.ExtendBorder(bVs.A, point);
		}
		
		/// <summary>
		/// The reverse of ProjectOnBorder: here the border is changed by the point.
		/// </summary>
		private void ExtendBorder(bVs direction, YG point)
		{
			YG border = this.ID(direction);
			if (direction.G() < 0)
			{
				border.P(point);
			}
			else
			{
				border.G(point);
			}
		}
		
		/// <summary>
		/// Merges each Yts from the collection in iteration order through IA(Yts), so the working
		/// shapes are rebuilt after every merge.
		/// </summary>
		internal virtual void IA(vk shapes)
		{
			vY cursor = ((vf) shapes).m();
			while (cursor.T)
			{
				Yts other = (Yts) cursor.J();
				this.IA(other);
			}
		}
		
		internal virtual YA n()
		{
			return this.shape.g;
		}
		
		/// <summary>
		/// Translates so that G() and k() become x and y; e.g. G()=5, k()=7 and Q(10,10) moves by
		/// (5,3).
		/// </summary>
		internal virtual void Q(double x, double y)
		{
			this.Y(x - this.G(), y - this.k());
		}
		
		/// <summary>
		/// Pi extends the cou and x borders to point; PA extends the B and A borders.
		/// </summary>
		internal virtual void Pi(YG point)
		{
			this.Px(point);
			this.Pj(point);
		}
		
		internal virtual void PA(YG point)
		{
			this.PK(point);
			this.PF(point);
		}
		
		internal virtual double z()
		{
			return this.P() - this.d();
		}
		
		internal virtual bVY Ub()
		{
			return this.modificationMatrix;
		}
		
		internal virtual double UU()
		{
			return this.V() - this.Y();
		}
		
		/// <summary>
		/// Runs a state loop over code, key, a counter and entries read from shared arrays;
		/// depending on the path it returns Math.Min(first, second) or a fixed constant, and one
		/// path rewrites an entry of YNt.JK.
		/// </summary>
		internal static double J(double first, double second, short code, char key)
		{
			double result = 0.0;
			int counter = 0;
			char[] chars = YtB.K;
			byte[] bytes = AA.H;
			int[] ints = YtG.JN;
			byte[] table = fU.Ls.JA;
			int state = 6;
			while (true)
			{
				switch (state)
				{
				case 6:
					counter = 0;
					state = chars[357] - 34594;
					break;
				case 1:
					state = (((key ^ code) - 47 ^ counter) == 0) ? 4 : 10;
					break;
				case 10:
					result = 0.5756133781843316;
					state = bytes[118];
					break;
				case 4:
					result = Math.Min(first, second);
					state = 3;
					break;
				case 3:
				case 9:
					counter++;
					state = ints[212] - 3689;
					break;
				case 5:
					state = 1;
					break;
				case 0:
				case 7:
					return result;
				case 8:
				case 11:
				{
					int next = table[101] - 222;
					YNt.JK[136] = (byte) ((YNt.JK[136] ^ code) & 18);
					state = next;
					break;
				}
				default:
					state = 6;
					break;
				}
			}
		}
		
		/// <summary>
		/// Same kind of loop for a single value: the result is the Abs, Acos, Floor or Exp of
		/// value, or a fixed constant, chosen by code, key and shared array entries.
		/// </summary>
		internal static double U(double value, short code, char key)
		{
			double result = 0.0;
			int counter = 0;
			int[] ints = Ypt.bon.Jt;
			byte[] bytes = YAA.Jc;
			byte[] moreBytes = AA.H;
			byte[] table = YAJ.Ju;
			int state = 5;
			while (true)
			{
				switch (state)
				{
				case 5:
					counter = 0;
					state = 3;
					break;
				case 3:
				case 13:
					switch ((key ^ code) - 47 ^ counter)
					{
					case 0:
						state = 2;
						break;
					case 1:
						state = bytes[71] - 220;
						break;
					case 2:
						state = moreBytes[40] - moreBytes[121];
						break;
					case 3:
						state = 4;
						break;
					default:
						state = ints[82] - 45953;
						break;
					}
					break;
				case 6:
					result = 0.5756133781843316;
					state = 0;
					break;
				case 2:
					result = Math.Abs(value);
					state = 0;
					break;
				case 11:
					result = Math.Acos(value);
					state = table[101] / 9;
					break;
				case 9:
					result = Math.Floor(value);
					state = 0;
					break;
				case 4:
					result = Math.Exp(value);
					state = 0;
					break;
				case 0:
				case 12:
					counter++;
					state = 10;
					break;
				case 7:
				case 8:
				case 14:
					state = 3;
					break;
				case 10:
					return result;
				default:
					state = 5;
					break;
				}
			}
		}
		
		/// <summary>
		/// Returns Console.Error or null depending on code, key and shared array entries, and
		/// rewrites an entry of YtB.K just before returning.
		/// </summary>
		internal static System.IO.TextWriter a(short code, char key)
		{
			System.IO.TextWriter writer = null;
			int counter = 0;
			int[] ints = Ypt.bon.Jt;
			byte[] bytes = AA.H;
			char[] chars = YfB.Z;
			int state = 0;
			while (true)
			{
				switch (state)
				{
				case 0:
					counter = 0;
					state = ints[52] - 41367;
					break;
				case 1:
					state = (((key ^ code) - 47 ^ counter) == 0) ? 11 : bytes[212] - 74;
					break;
				case 2:
					counter++;
					state = ((key * key + key) % 2 == 0) ? 4 : 10;
					break;
				case 4:
					YtB.K[259] = (char) ((YtB.K[259] - code) & 161);
					return writer;
				case 5:
					state = 1;
					break;
				case 7:
				case 8:
					writer = null;
					state = 2;
					break;
				case 9:
					state = 2;
					break;
				case 10:
					state = chars[138] - 35382;
					break;
				case 11:
					writer = Console.Error;
					state = 2;
					break;
				default:
					state = 0;
					break;
				}
			}
		}
	}
}
