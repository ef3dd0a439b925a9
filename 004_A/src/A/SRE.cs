namespace A {
	using Graph = zaldaNia.jalsaTro.Algorithms.Graph;

/// <summary>
/// Creates a copy of a graph and keeps track of the mapping between
/// the original and the copied nodes and edges.
/// </summary>
internal class SRE{
	
	/// <summary>The graph to convert.</summary>
	protected WRE azh;
	
	/// <summary>The original graph.</summary>
	protected Graph azi;
	
	/// <summary>The new graph.</summary>
	protected Graph azj;
	
	protected WGE azk;
	
	/// <summary>Maps edges in the new graph to the corresponding edge in the original
	/// graph.</summary>
	private DB newToOldEdge;
	
	/// <summary>Maps edges in the original graph to the corresponding edge in the new
	/// graph.</summary>
	private DB oldToNewEdge;
	
	/// <summary>Maps nodes in the original graph to the corresponding node in the new
	/// graph.</summary>
	private PQO oldToNewNode;
	
	/// <summary>Maps nodes in the new graph to the corresponding node in the original
	/// graph.</summary>
	private BB newToOldNode;
	
	/// <summary>Creates a new converter instance.</summary>
	public SRE(WRE source){
		// The original graph and the tree are both taken from the source, so the converter always
		// works on the graph the source holds.
		azh = source;
		azi = azh.Q();
		azk = azh.W();
		azj = new Graph();
		// Mappers are registered on the graphs; they stay attached until V removes them.
		newToOldEdge = azj.TO();
		oldToNewEdge = YSO.W();
		oldToNewNode = new HWO();
		newToOldNode = azj.ZE();
	}
	
	/// <summary>Removes the mapper instances of this converter from the graph instances
	/// and clears the new graph.</summary>
	public virtual void  V(){
		// Each mapper is removed from the graph that created it; the old-to-new edge mapper
		// belongs to the original graph.
		azj.EO(newToOldEdge);
		azi.EO(oldToNewEdge);
		oldToNewNode.I();
		azj.UO(newToOldNode);
		azj.QE();
	}
	
	/// <summary>Returns the original edge of a copy of an edge.</summary>
	public virtual HH D(HH edge){
		return (HH) newToOldEdge.R(edge);
	}
	
	/// <summary>Returns the copy of the specified edge in the converted graph.</summary>
	public virtual HH J(HH edge){
		return (HH) oldToNewEdge.R(edge);
	}
	
	/// <summary>
	/// Returns a copy of the specified node in the converted graph.
	/// </summary>
	public virtual FP T(IPE node){
		return (FP) oldToNewNode.G(node);
	}
	
	/// <summary>
	/// Returns the original node of a copy of a node.
	/// </summary>
	public virtual IPE T(FP copy){
		return (IPE) newToOldNode.R(copy);
	}
	
	/// <summary>Sets a copy of an edge.</summary>
	/// <param name="original">The original edge.</param>
	/// <param name="copy">The copy of the original edge in the converted graph.</param>
	protected virtual void  T(HH original, HH copy){
		// Both directions are set together so D and J stay inverse to each other.
		newToOldEdge.P(copy, original);
		oldToNewEdge.P(original, copy);
	}
	
	/// <summary>Sets a copy of a node.</summary>
	/// <param name="original">The original node.</param>
	/// <param name="copy">The copy of the original node.</param>
	protected virtual void  T(IPE original, FP copy){
		oldToNewNode.F(original, copy);
		newToOldNode.P(copy, original);
	}
	
	/// <summary>Copies the nodes and edges into the new graph.</summary>
	public virtual void  O(){
		// Clearing the new graph and the node map makes repeated calls start empty instead of
		// adding a second copy.
		azj.QE();
		oldToNewNode.I();
		azh.G();
		MPE nc = azh.D();
		// All nodes are copied before any edge, because the edge loop looks up the copies of both
		// end nodes.
		while (nc.M) {
			IPE n = nc.KU();
			FP copy = azj.VU();
			this.T(n, copy);
			nc.L();
		}
		for (nc = azh.D(); nc.M; nc.L()) {
			IPE node = nc.KU();
			FP copy = this.T(node);
			EB ec = node.T();
			while (ec.M) {
				HH org = ec.WU;
				// The target is found through the counterpart edge returned by the source rather
				// than the edge's own end nodes.
				HH counterpart = azh.R(org);
				FP target = this.T(azh.V(counterpart));
				HH newEdge = azj.RU(copy, target);
				this.T(org, newEdge);
				ec.L();
			}
		}
	}
}
}
