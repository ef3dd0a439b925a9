/*
 * Priority queue of graph nodes ordered by an IComparer over arbitrary key objects, built on a DCS
 * heap. ptrMap links each node to its heap cell, and a null mapping means the node is not queued.
 * The short constructor backs ptrMap with an array of XE slots wrapped by TJC.S.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace A
{
	public class MMC : QMC
	{
		private DCS heap;
		private IEE ptrMap;
		private zaldaNia.jalsaTro.Algorithms.Graph graph;

		public MMC(zaldaNia.jalsaTro.Algorithms.Graph g, System.Collections.IComparer comparator) : this(g, comparator, TJC.S((object[]) new DCS.MCS[g.XE]))
		{
		}
		
		public MMC(zaldaNia.jalsaTro.Algorithms.Graph g, System.Collections.IComparer comparator, IEE ptrLink)
		{
			graph = g;
			heap = new DCS(g.XE, comparator);
			ptrMap = ptrLink;
		}
		
		public virtual void T(KSE it, object key)
		{
			DCS.MCS scPtr = heap.S((object) it, key);
			ptrMap.H(it, scPtr);
		}
		
		public virtual void R(KSE it, object key)
		{
			heap.L((DCS.MCS) ptrMap.Q(it), key);
		}
		
		public virtual void D(KSE it, object key)
		{
			heap.P((DCS.MCS) ptrMap.Q(it), key);
		}
		
		public virtual void J(KSE it, object key)
		{
			heap.S((DCS.MCS) ptrMap.Q(it), key);
		}
		
		public virtual KSE K()
		{
			DCS.MCS element = heap.P();
			heap.S(element);
			KSE node = (KSE) element.S;
			ptrMap.H(node, null);
			return node;
		}
		
		public virtual KSE F => (KSE) heap.P().S;
		
		public virtual object H => heap.P().P;
		
		public virtual void U(KSE it)
		{
			heap.S((DCS.MCS) ptrMap.Q(it));
			ptrMap.H(it, null);
		}
		
		/// <summary>
		/// Clears the mappings of queued nodes before emptying the heap, so no node keeps a cell
		/// from the old heap.
		/// </summary>
		public virtual void V()
		{
			REE nc = graph.IS();
			while (nc.O)
			{
				if (I(nc.RE))
				{
					ptrMap.H(nc.RE, null);
				}
				nc.G();
			}
			heap.T();
		}
		
		public virtual bool I(KSE it)
		{
			return !(ptrMap.Q(it) == null);
		}
		
		public virtual bool Q => heap.S();
		
		public virtual int M()
		{
			return heap.L();
		}
		
		public virtual object Z(KSE it)
		{
			return ((DCS.MCS) ptrMap.Q(it)).P;
		}
	}
}
