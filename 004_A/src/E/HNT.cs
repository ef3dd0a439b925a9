/*
 * Orders the nodes of a graph: fu must run first to bind N and size the per-node arrays and lists.
 * RM then moves all nodes into bxt and repeatedly gathers candidates with IN for gJ, throwing when
 * none can be found.
 */
using System ;
using Y.D ;
using Y.Q ;

namespace E {
	
	internal partial class HNT {
		
		protected zaldaNia.jalsaTro.Algorithms.Graph N ;
		
		protected bool bxr ;
		
		protected int[] U ;
		
		protected bool[] bxs ;
		
		protected Sr bxt ;
		
		protected Sr bxu ;
		
		protected Sr C ;
		
		protected WI bxv ;
		
		protected long M = 1306737L ;
		
		public 
		virtual void
		fu (zaldaNia.jalsaTro.Algorithms.Graph graph)
		{
			N = graph ;
			U = new int[graph.T] ;
			bxs = new bool[graph.T] ;
			bxt = new Sy (graph.T) ;
			bxu = new Sy (graph.T) ;
			C = new Sy (graph.T) ;
			bxv = new WI (M) ;
		}
		
		public 
		virtual void
		a (bool value)
		{
			bxr = value ;
		}
		
		public 
		virtual void
		RM (SS result)
		{
			IM () ;
			result.Clear () ;
			bxt.Clear () ;
			So cursor ;
			cursor = N.Rt () ;
			while (cursor.m) {
				bxt.Add (cursor.w) ;
				cursor.J () ;
			}
			if (((Sv)bxt).g) {
				return ;
			}
			this.IN (bxt, C) ;
			if (((Sv)C).g) {
				throw new Exception ("Graph consists only of directed circles") ;
			}
			// Candidates are sought in bxu first and in bxt only when that yields none; the loop
			// stops only when bxt is empty or an exception is thrown.
			gJ (bxt, C, bxu, result) ;
			while (!((Sv)bxt).g) {
				this.IN (bxu, C) ;
				if (((Sv)C).g) {
					this.IN (bxt, C) ;
				}
				if (((Sv)C).g) {
					throw new Exception ("Graph contains a directed circle") ;
				}
				gJ (bxt, C, bxu, result) ;
			}
		}
		
		protected 
		virtual SN
		a (Sr nodes)
		{
			// Throws on an empty list; otherwise returns the element at the index bxv.eP gives for
			// the list size.
			if (nodes.i == 0) {
				throw new Exception ("Given an empty list!") ;
			}
			int index ;
			index = bxv.eP (nodes.i) ;
			return (SN)nodes.J (index) ;
		}
	}
}
