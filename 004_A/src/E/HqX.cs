/*
 * A node whose Hqe M holds its incident HqM edges, with the first and last edges serving as sides
 * 0 and 1. Subclasses supply the number, the label and the real node. The methods here add edges
 * at an end, remove end edges, and tell which side an edge sits on.
 */
using System;
using System.Text;
using zaldaNia.jalsaTro.Algorithms;
namespace E
{
	internal abstract class HqX
	{
		internal Hqe M;
		internal HqX()
		{
			this.M = new Hqe();
		}
		internal abstract string IR();
		internal abstract int Ik();
		internal abstract Hqk Iy();
		internal virtual string L()
		{
			return this.M.ToString();
		}
		internal virtual Hqe G()
		{
			return this.M;
		}
		internal virtual HqM kI(HqM edge)
		{
			return this.M.ks(edge);
		}
		internal virtual HqM K()
		{
			return this.M.da();
		}
		internal virtual HqM w()
		{
			return this.M.dt();
		}
		internal virtual HqM w(int side)
		{
			return (side == 0) ? this.M.da() : this.M.dt();
		}
		internal virtual int IX(HqM edge, int defaultSide)
		{
			// When M lacks two distinct end edges (it is empty, or one edge is at both ends),
			// defaultSide is returned without checking edge.
			if (!this.M.db())
			{
				return defaultSide;
			}
			if (this.M.da() == edge)
			{
				return 0;
			}
			if (this.M.dt() == edge)
			{
				return 1;
			}
			throw new Exception(new StringBuilder().Append("Edge ").Append(edge).Append(" not adjacent to the node").Append(this).Append("!").ToString());
		}
		internal virtual HqM Vq()
		{
			// Checks the first end and then the last for an edge with unembedded originals. It
			// removes that cell from M and returns its edge, or returns null when neither end
			// qualifies.
			if (this.M.da().IX())
			{
				return this.M.dd().h().D();
			}
			if (this.M.dt().IX())
			{
				return this.M.dC().h().D();
			}
			return null;
		}
		internal virtual bool VV()
		{
			return this.M.db();
		}
		internal virtual HqT kM(HqM edge)
		{
			return this.M.ka(edge);
		}
		internal virtual HqT kq(HqM edge)
		{
			return this.M.kv(edge);
		}
		internal virtual void D(int side)
		{
			HqX opposite = null;
			HqM shortcut = null;
			switch (side)
			{
			case 0:
				// Only an edge without originals is accepted at that end. It is removed here, and
				// also from the opposite node if it sits at either end of that node's list. Any
				// other edge, or a side other than 0 or 1, throws.
				if (!this.M.da().IU())
				{
					break;
				}
				opposite = this.M.da().kR(this);
				shortcut = this.M.dd().h().D();
				if (opposite.K() == shortcut)
				{
					opposite.G().dd().h();
					return;
				}
				if (opposite.w() == shortcut)
				{
					opposite.G().dC().h();
				}
				return;
			case 1:
				if (this.M.dt().IU())
				{
					opposite = this.M.dt().kR(this);
					shortcut = this.M.dC().h().D();
					if (opposite.K() == shortcut)
					{
						opposite.G().dd().h();
						return;
					}
					if (opposite.w() == shortcut)
					{
						opposite.G().dC().h();
					}
					return;
				}
				break;
			}
			throw new Exception("Couldn't find any Shortcut-Edge!");
		}
		internal virtual void HZ(HqM newEdge, HqM endEdge, int side)
		{
			if (this.M.da() == endEdge)
			{
				// When endEdge is the first edge, newEdge is prepended if the list has two
				// distinct ends or side is 0, and appended otherwise. When endEdge is only the
				// last edge, newEdge is appended.
				if (this.VV())
				{
					this.kq(newEdge);
					return;
				}
				if (side == 0)
				{
					this.kq(newEdge);
					return;
				}
				this.kM(newEdge);
				return;
			}
			else
			{
				if (this.M.dt() != endEdge)
				{
					throw new Exception("Edge was not found!");
				}
				this.kM(newEdge);
				return;
			}
		}
		internal virtual void kN(HqM edge)
		{
			if (this.M.da() == edge)
			{
				this.M.dd().h();
				return;
			}
			if (this.M.dt() == edge)
			{
				this.M.dC().h();
				return;
			}
			this.M.kJ(edge);
		}
		internal virtual bool IW()
		{
			return false;
		}
	}
}
