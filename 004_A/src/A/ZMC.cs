/*
 * Priority queue of graph nodes with integer keys, built on an XCS heap. The cells array maps each
 * node's U to its heap cell, with a null entry meaning the node is not queued, and the array grows
 * when a U lies past its end.
 */
using System;
using zaldaNia.jalsaTro.Algorithms;

namespace A
{
	public class ZMC : KMC
	{
		private XCS heap;
		private XCS.WCS[] cells;
		private zaldaNia.jalsaTro.Algorithms.Graph graph;

		public ZMC(zaldaNia.jalsaTro.Algorithms.Graph g)
		{
			graph = g;
			heap = new XCS(g.BS);
			cells = new XCS.WCS[g.BS];
		}
		
		public virtual void Q(KSE n, int i)
		{
			XCS.WCS key = this.heap.S(i, (object) n);
			if (n.U < this.cells.Length)
			{
				this.cells[n.U] = key;
			}
			else
			{
				// The new length is the larger of twice the old length and U + 1; for example,
				// length 4 and U 5 give 8.
				XCS.WCS[] newKey = new XCS.WCS[System.Math.Max(2 * this.cells.Length, n.U + 1)];
				System.Array.Copy(this.cells, 0, newKey, 0, this.cells.Length);
				this.cells = newKey;
				this.cells[n.U] = key;
			}
		}
		
		public virtual void J(KSE n, int i)
		{
			XCS.WCS key = this.cells[n.U];
			this.heap.L(key, i);
		}
		
		public virtual void W(KSE n, int i)
		{
			XCS.WCS key = this.cells[n.U];
			this.heap.P(key, i);
		}
		
		public virtual void BE(KSE n, int i)
		{
			this.heap.S(this.cells[n.U], i);
		}
		
		/// <summary>
		/// Reads the minimum, removes it from the heap and clears the node's cell, so Z reports
		/// false afterwards.
		/// </summary>
		public virtual KSE D()
		{
			XCS.WCS element = heap.P();
			heap.S(element);
			KSE node = (KSE) element.P;
			cells[node.U] = null;
			return node;
		}
		
		public virtual KSE M => (KSE) heap.P().P;
		
		public virtual int SE => heap.P().S;
		
		public virtual bool Z(KSE n)
		{
			return !(cells[n.U] == null);
		}
		
		public virtual bool I => heap.S();
		
		public virtual int CE()
		{
			return heap.R();
		}
		
		public virtual int U(KSE n)
		{
			return cells[n.U].S;
		}
		
		public virtual void G(KSE n)
		{
			heap.S(cells[n.U]);
			cells[n.U] = null;
		}
		
		/// <summary>
		/// Clears the cells of nodes that are still queued, then empties the heap.
		/// </summary>
		public virtual void H()
		{
			REE nc = graph.IS();
			while (nc.O)
			{
				if (Z(nc.RE))
				{
					cells[nc.RE.U] = null;
				}
				nc.G();
			}
			heap.T();
		}
		
		public virtual void O()
		{
		}
	}
}
