namespace A {
	public class LEE
		: RBE.BBE {
		public LEE() {
		}
		
		public virtual void Q(zaldaNia.jalsaTro.Algorithms.Graph sourceGraph, zaldaNia.jalsaTro.Algorithms.Graph targetGraph) { }
		
		/// <summary>
		/// Hook called with both graphs and the node and edge maps; it does nothing here.
		/// </summary>
		public virtual void M(zaldaNia.jalsaTro.Algorithms.Graph sourceGraph, zaldaNia.jalsaTro.Algorithms.Graph targetGraph, IVC nodeMap, IVC edgeMap) { }
		
		public virtual KSE V(zaldaNia.jalsaTro.Algorithms.Graph targetGraph, KSE original) {
			return targetGraph.IE();
		}
		
		/// <summary>
		/// Default edge factory; it ignores the original edge and links the given endpoints in the
		/// target graph.
		/// </summary>
		public virtual ABE I(zaldaNia.jalsaTro.Algorithms.Graph targetGraph, KSE source, KSE target, ABE original) {
			return targetGraph.ZE(source, target);
		}
		
		public virtual zaldaNia.jalsaTro.Algorithms.Graph Z() {
			return new zaldaNia.jalsaTro.Algorithms.Graph();
		}
	}
}
