/*
 * A real node with a number (Ik), a least-ancestor value, a low point, a parent edge and an HqF
 * list of HCB child roots. kI, kM, kW and ky(int) compare a number against these values and
 * against the low point of the first or last child root's child. HZ merges one child root into
 * this node by splicing the root's edges onto one side. lO does the same at the end for every root
 * gathered through ky(HCB).
 */
using System;
using System.Text;
using zaldaNia.jalsaTro.Algorithms;
namespace E
{
	internal sealed partial class Hqk : HqX
	{
		private SN originalNode;
		private int dfsNumber;
		private int leastAncestor;
		private int lowPoint;
		private HqF childRoots;
		private HqM parentEdge;
		internal Hqk(SN node, int number, HqM parent) : base()
		{
			// These starting values are overwritten below, so the low point and the least ancestor
			// both begin at number.
			this.dfsNumber = -1;
			this.leastAncestor = 2147483647;
			this.lowPoint = 2147483647;
			this.originalNode = null;
			this.childRoots = new HqF();
			this.X = new ai();
			this.t = new ai();
			this.S = null;
			this.originalNode = node;
			this.dfsNumber = number;
			this.lowPoint = number;
			this.leastAncestor = number;
			this.parentEdge = parent;
		}
		public override string ToString()
		{
			if (this.M != null)
			{
				return new StringBuilder().Append(this.Ik()).Append(": ").Append(this.M).ToString();
			}
			return new StringBuilder().Append(this.Ik()).ToString();
		}
		internal override string IR()
		{
			return this.Ik() + "";
		}
		internal override Hqk Iy()
		{
			return this;
		}
		internal HqZ kW(HCB root)
		{
			return this.childRoots.kU(root);
		}
		internal HqZ kI(HCB root)
		{
			return this.childRoots.kX(root);
		}
		internal HqF G()
		{
			return this.childRoots;
		}
		internal ai Q()
		{
			return this.X;
		}
		internal HqM HZ(HCB root, int rootSide, int side)
		{
			HqM rootEdge = root.w(rootSide);
			if (rootEdge == null)
			{
				Console.Error.WriteLine("Error!");
			}
			HqX rootNeighbor = rootEdge.kR(root);
			// When the neighbor lacks two distinct ends, its side defaults to the opposite side;
			// rootSide 0 gives 1.
			int rootNeighborSide = rootNeighbor.IX(rootEdge, rootSide ^ 1);
			HqM edge = this.w(side);
			HqX neighbor = edge.kR(this);
			// Vq takes an unembedded original edge off an end of neighbor before neighborSide is
			// computed. Any edge taken is added back below: at the front for side 0, at the end
			// for side 1.
			HqM shortcut = neighbor.Vq();
			int neighborSide = neighbor.IX(edge, side ^ 1);
			// HqG.l receives the summed weight of the two edges. Two plain edges give 2, and an
			// HCH of weight 3 plus a plain edge gives 4.
			HqM result = HqG.l(rootNeighbor, neighbor, rootNeighborSide, neighborSide, rootEdge.IT() + edge.IT());
			if (shortcut != null)
			{
				if (neighborSide == 0)
				{
					neighbor.kq(shortcut);
				}
				else if (neighborSide == 1)
				{
					neighbor.kM(shortcut);
				}
			}
			root.B();
			// When the sides match, the root's edge list is reversed before splicing, so its edges
			// join in the opposite order.
			if (rootSide == side)
			{
				root.w();
			}
			if (side == 0)
			{
				this.M.kv(((HqX)root).G());
			}
			else
			{
				this.M.ka(((HqX)root).G());
			}
			return result;
		}
		internal void ky(HCB root)
		{
			if (this.L == null)
			{
				this.L = new ai();
			}
			this.L.Add(root);
		}
		internal void lO()
		{
			if (this.L != null)
			{
				SI iterator = this.L.g();
				while (iterator.HasNext)
				{
					HCB root = (HCB)iterator.F();
					this.M.ka(((HqX)root).G());
					root.B();
				}
			}
		}
		internal ai ll()
		{
			return this.L;
		}
		internal override int Ik()
		{
			return this.dfsNumber;
		}
		internal void IX(int number, HqM parent)
		{
			this.dfsNumber = number;
			this.leastAncestor = number;
			this.lowPoint = number;
			this.parentEdge = parent;
		}
		internal SN lG()
		{
			return this.originalNode;
		}
		internal HqM lp()
		{
			return this.parentEdge;
		}
		internal int lH()
		{
			if (this.parentEdge == null)
			{
				return -1;
			}
			// Gives the number of the other endpoint of the parent edge, or -1 when there is no
			// parent edge.
			return this.parentEdge.kR(this).Ik();
		}
		internal void kN(int ancestor)
		{
			this.leastAncestor = NI.AG.q(this.leastAncestor, ancestor, 14, '`');
			// After this call, the low point is never above the least ancestor.
			this.lowPoint = Math.Min(this.leastAncestor, this.lowPoint);
		}
		internal void kq(int value)
		{
			this.lowPoint = NI.AG.q(this.lowPoint, value, 644, '˪');
		}
		internal int lU()
		{
			return this.lowPoint;
		}
		internal void ky(HqM edge)
		{
			this.X.X(edge);
		}
		internal ai lA()
		{
			return this.t;
		}
		internal HqM lc()
		{
			return (HqM)this.X.R;
		}
		internal void kW(HqM edge)
		{
			this.t.X(edge);
		}
		internal int lX()
		{
			if (this.t.g)
			{
				return -1;
			}
			return ((HqM)this.t.R).w().Ik();
		}
		internal int lE()
		{
			if (this.t.g)
			{
				return 2147483647;
			}
			return ((HqM)this.t.P).w().Ik();
		}
		internal HqM ld()
		{
			if (this.t.g)
			{
				return null;
			}
			return (HqM)this.t.B();
		}
		internal HqM lr()
		{
			if (this.t.g)
			{
				return null;
			}
			return (HqM)this.t.R;
		}
		internal bool kI(int number)
		{
			// Otherwise the first child root's child must have a low point below number. An empty
			// child-root list gives false, because aE then returns the sentinel's null root.
			if (this.leastAncestor < number)
			{
				return true;
			}
			if (this.childRoots.aE() == null)
			{
				return false;
			}
			return this.childRoots.aE().kc(number);
		}
		internal bool kN(HCB root)
		{
			return this.childRoots.aE() == root;
		}
		internal bool kM(int number)
		{
			return this.childRoots.ag() != null && this.childRoots.ag().B(number);
		}
		internal bool kW(int number)
		{
			return this.kM(number) || this.lX() == number;
		}
		internal bool ky(int number)
		{
			return !this.kW(number) && !this.kI(number);
		}
		internal void ky(HZ edge)
		{
			if (this.S == null)
			{
				this.S = new ai();
			}
			this.S.Add(edge);
		}
		internal ai lF()
		{
			return this.S;
		}
		internal void ky(ai edges)
		{
			this.S = edges;
		}
	}
}
