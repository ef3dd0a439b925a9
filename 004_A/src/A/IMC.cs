/*
 * Priority queue of graph nodes with double keys, built on a YCS heap. The cells array maps each
 * node's U to its heap cell, so key reads, key changes and removal go through that array. A null
 * entry means the node is not queued.
 */
using System;
using zaldaNia.jalsaTro.Algorithms;

namespace A
{
	public class IMC : AMC
	{
		private YCS heap;
		private YCS.UCS[] cells;
		private zaldaNia.jalsaTro.Algorithms.Graph graph;

		public IMC(zaldaNia.jalsaTro.Algorithms.Graph g)
		{
			graph = g;
			heap = new YCS(g.BS);
			cells = new YCS.UCS[g.BS];
		}
		
		public virtual void K(KSE n, double i)
		{
			YCS.UCS key = this.heap.S(i, (object) n);
			if (n.U < this.cells.Length)
			{
				this.cells[n.U] = key;
			}
			else
			{
				// The new length is the larger of twice the old length and U + 1; for example,
				// length 4 and U 9 give 10.
				YCS.UCS[] newKey = new YCS.UCS[System.Math.Max(2 * this.cells.Length, n.U + 1)];
				System.Array.Copy(this.cells, 0, newKey, 0, this.cells.Length);
				this.cells = newKey;
				this.cells[n.U] = key;
			}
		}
		
		public virtual void I(KSE n, double i)
		{
			YCS.UCS key = this.cells[n.U];
			this.heap.L(key, i);
		}
		
		public virtual void D(KSE n, double i)
		{
			YCS.UCS key = this.cells[n.U];
			this.heap.P(key, i);
		}
		
		public virtual void J(KSE n, double i)
		{
			this.heap.S(this.cells[n.U], i);
		}
		
		/// <summary>
		/// Reads the minimum cell, removes it from the heap and clears the node's entry, so R
		/// reports false afterwards.
		/// </summary>
		public virtual KSE F()
		{
			YCS.UCS element = heap.P();
			heap.S(element);
			KSE node = (KSE) element.P;
			cells[node.U] = null;
			return node;
		}
		
		public virtual KSE V => (KSE) heap.P().P;
		
		public virtual double H => heap.P().S;
		
		public virtual bool R(KSE n)
		{
			return !(cells[n.U] == null);
		}
		
		public virtual bool T => heap.S();
		
		public virtual int U()
		{
			return heap.R();
		}
		
		public virtual double Q(KSE n)
		{
			return cells[n.U].S;
		}
		
		public virtual void O(KSE n)
		{
			heap.S(cells[n.U]);
			cells[n.U] = null;
		}
		
		/// <summary>
		/// Clears the cell of every node that is still queued, then empties the heap.
		/// </summary>
		public virtual void Z()
		{
			REE nc = graph.IS();
			while (nc.O)
			{
				if (R(nc.RE))
				{
					cells[nc.RE.U] = null;
				}
				nc.G();
			}
			heap.T();
		}
		
		public virtual void M()
		{
		}
	}
}
