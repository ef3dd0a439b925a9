/*
 * Drains a work list seeded by source.gy(): items whose iw() holds add item.a() to the result, and
 * each other item is applied to the builder and expanded into the nodes of a fresh inherited RM
 * order.
 */
using Y.D ;
using Y.Q ;

namespace E {
	internal sealed class HNF : HNT {
		
		private zaldaNia.jalsaTro.Algorithms.Graph graph ;
		
		private Had source ;
		
		public 
		HNF (zaldaNia.jalsaTro.Algorithms.Graph graph, Had source)
		{
			this.graph = graph ;
			this.source = source ;
		}
		
		public override 
		void
		RM (SS result)
		{
			HNW builder ;
			builder = new HNW (graph, source) ;
			builder.lp () ;
			builder.lO () ;
			ai pending ;
			pending = new ai () ;
			SS order ;
			order = new SS () ;
			@or hider ;
			hider = new @or (graph) ;
			builder.ll () ;
			pending.Z (source.gy ()) ;
			while (!pending.g) {
				Hay item ;
				item = (Hay)pending.u () ;
				if (item.iw ()) {
					result.X ((object)item.a ()) ;
				} else {
					builder.Jb (item) ;
					hider.jj () ;
					order.Clear () ;
					// fu rebuilds HNT's per-node arrays from the graph's current node count before
					// each base RM call.
					fu (graph) ;
					base.RM (order) ;
					So cursor ;
					cursor = order.D () ;
					cursor.X () ;
					while (cursor.m) {
						pending.Z (source.a (cursor.w)) ;
						cursor.R () ;
					}
					hider.jk () ;
					builder.K (item) ;
				}
			}
			builder.lG () ;
			builder.lH () ;
			builder.Q () ;
		}
	}
}
