/*
 * A Kns node numbered by id, holding minimum and limit values that only decrease until jQ resets
 * them, an entries list of Knf faces, and an optional parent edge. The int queries Tf, TC, Rs and
 * Rl compare a value against minimum and against the partner limits of the first and last faces.
 * pZ merges a face into this node by joining the edges around it through KMd.C and splicing the
 * face's edge list into d.
 */
using System;

namespace W
{
	internal sealed partial class Kne : Kns
	{
		private sH key;
		private int id;
		private int minimum;
		private int limit;
		private Knw entries;
		private Kni parentEdge;
		internal Kne(sH data, int number, Kni edge)
		{
			id = -1;
			minimum = System.Int32.MaxValue;
			this.limit = System.Int32.MaxValue;
			key = null;
			entries = new Knw();
			y = new KY();
			T = new KY();
			q = null;
			key = data;
			id = number;
			this.limit = number;
			minimum = number;
			parentEdge = edge;
		}
		public override string ToString()
		{
			if (d != null)
			{
				return jl() + ": " + (d);
			}
			else
			{
				return System.Convert.ToString(jl());
			}
		}
		internal override string js()
		{
			return jl().ToString();
		}
		internal override Kne jb()
		{
			return this;
		}
		internal KnY Rs(Knf face)
		{
			return entries.RE(face);
		}
		internal KnY Tf(Knf face)
		{
			return entries.Rb(face);
		}
		internal Knw jT()
		{
			return entries;
		}
		internal KY jR()
		{
			return y;
		}
		internal Kni pZ(Knf face, int side, int end)
		{
			Kni edge = face.K(side);
			if (edge == null)
			{
				System.Console.Out.WriteLine("Error!");
			}
			Kns opposite = edge.RY(face);
			int oppositeSide = opposite.jQ(edge, side ^ 1);
			Kni other = K(end);
			Kns otherOpposite = other.RY(this);
			Kni shortcut = otherOpposite.I();
			int otherSide = otherOpposite.jQ(other, end ^ 1);
			Kni result = KMd.C(opposite, otherOpposite, oppositeSide, otherSide, (edge.jk() + other.jk()));
			if (shortcut != null)
			{
				if (otherSide == 0)
				{
					otherOpposite.TZ(shortcut);
				}
				else if (otherSide == 1)
				{
					otherOpposite.TC(shortcut);
				}
			}
			face.J();
			if (side == end)
			{
				face.S();
			}
			if (end == 0)
			{
				d.Rp(face.o());
			}
			else
			{
				d.RH(face.o());
			}
			return result;
		}
		internal void Rl(Knf face)
		{
			if (clp == null)
			{
				clp = new KY();
			}
			clp.Add(face);
		}
		/// <summary>
		/// Appends the edge list of each face collected by Rl to d and marks each face removed;
		/// nothing happens before the first Rl.
		/// </summary>
		internal void ja()
		{
			if (clp != null)
			{
				sB cursor = clp.H();
				while (cursor.g)
				{
					Knf face = (Knf) cursor.Y();
					d.RH(face.o());
					face.J();
				}
			}
		}
		internal KY jG()
		{
			return clp;
		}
		internal override int jl()
		{
			return id;
		}
		internal void jQ(int number, Kni edge)
		{
			id = number;
			minimum = number;
			this.limit = number;
			parentEdge = edge;
		}
		internal sH jO()
		{
			return key;
		}
		internal Kni jQ()
		{
			return parentEdge;
		}
		/// <summary>
		/// Id of the parent edge's other end, or -1 when there is no parent edge.
		/// </summary>
		internal int jm()
		{
			if (parentEdge == null)
			{
				return -1;
			}
			return parentEdge.RY(this).jl();
		}
		/// <summary>
		/// Keeps limit no larger than minimum: with minimum 5 and limit 3, RW(4) gives minimum 4
		/// and limit 3.
		/// </summary>
		internal void RW(int value)
		{
			minimum = Math.Min(minimum, value);
			this.limit = Math.Min(minimum, this.limit);
		}
		internal void TZ(int value)
		{
			this.limit = Math.Min(this.limit, value);
		}
		internal int jD()
		{
			return this.limit;
		}
		internal void Rl(Kni edge)
		{
			y.h(edge);
		}
		internal KY jU()
		{
			return T;
		}
		internal Kni jf()
		{
			return (Kni)y.R;
		}
		internal void Rs(Kni edge)
		{
			T.h(edge);
		}
		internal int jC()
		{
			if (T.h)
			{
				return -1;
			}
			return ((Kni)T.R).M().jl();
		}
		internal int jZ()
		{
			if (T.h)
			{
				return System.Int32.MaxValue;
			}
			return ((Kni)T.J).M().jl();
		}
		internal Kni sW()
		{
			if (T.h)
			{
				return (null);
			}
			Kni edge = (Kni)T.K();
			return (edge);
		}
		internal Kni sH()
		{
			if (T.h)
			{
				return null;
			}
			return (Kni)T.R;
		}
		/// <summary>
		/// True when minimum is below value, or when the first face's partner has a limit below
		/// value.
		/// </summary>
		internal bool Tf(int value)
		{
			if (minimum < value)
			{
				return true;
			}
			if (entries.J() != null && entries.J().Ri(value))
			{
				return true;
			}
			return false;
		}
		internal bool RW(Knf face)
		{
			return (entries.J() == face);
		}
		internal bool TC(int value)
		{
			return ((entries.v() != null) && (entries.v().F(value)));
		}
		internal bool Rs(int value)
		{
			return (TC(value) || jC() == value);
		}
		internal bool Rl(int value)
		{
			return (!(Rs(value)) && !(Tf(value)));
		}
		internal void Rl(Kz node)
		{
			if (q == null)
			{
				q = new KY();
			}
			q.Add(node);
		}
		internal KY sp()
		{
			return q;
		}
		internal void Rl(KY nodes)
		{
			q = nodes;
		}
	}
}
