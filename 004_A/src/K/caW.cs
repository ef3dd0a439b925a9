using zaldaNia.jalsaTro.Algorithms;

namespace k {
  /// <summary>
  /// Base class providing a unified way to map from original to reduced and
  /// back again.
  /// </summary>
  internal class caW
  {
    protected clt j;
	protected zaldaNia.jalsaTro.Algorithms.Graph cny;
	protected zaldaNia.jalsaTro.Algorithms.Graph cnz;
	protected clN coa;
	private Hj reducedToOriginalEdges;
	private Hj originalToReducedEdges;
	private XV originalToReducedNodes;
    private He reducedToOriginalNodes;
	public caW(clt source)
	{
	  // The reduced graph and its maps are owned here; cN must run to release the maps taken from
	  // both graphs.
	  j = source;
	  cny = j.d();
	  coa = j.e();
	  cnz = new zaldaNia.jalsaTro.Algorithms.Graph();
	  reducedToOriginalEdges = cnz.Hf();
	  originalToReducedEdges = XO.C();
	  originalToReducedNodes = new Xj();
	  reducedToOriginalNodes = cnz.HK();
	}

	/// <summary>
	/// call when done and to allow resuse of Reducer for reduction
	/// </summary>
	public virtual void cN() {
      // Maps are released before cnz is cleared, while both graphs still exist.
      cnz.UU(reducedToOriginalEdges);
	  cny.UU(originalToReducedEdges);
	  originalToReducedNodes.NE();
	  cnz.Uy(reducedToOriginalNodes);
	  cnz.C();
	}
	/// <summary>
	/// Reduced to Original
	/// </summary>
	public virtual Hd u(Hd edge) {
	  return (Hd)reducedToOriginalEdges.F(edge);
	}

    /// <summary>
	/// Original to Reduced
	/// </summary>
	public virtual Hd m(Hd edge) {
	  return (Hd)originalToReducedEdges.F(edge);
	}

	/// <summary>
	/// if node
	/// </summary>
	public virtual Hg TU(cli node)
	{
	  return (Hg)originalToReducedNodes.NA(node);
	}
	public virtual cli TU(Hg node) 
	{
	  return (cli)reducedToOriginalNodes.F(node);
	}

	/// <summary>
	/// store correspondence
	/// </summary>
	protected virtual void cG(Hd original, Hd reduced) 
	{
	  // Both directions are written together so u and m stay inverses of each other; if an edge is
	  // mapped twice, the later pair overwrites the earlier one.
	  reducedToOriginalEdges.D(reduced, original);
	  originalToReducedEdges.D(original, reduced);
	}

	/// <summary>
	/// store correspondence
	/// </summary>
	protected virtual void cG(cli original, Hg reduced) 
	{
	  originalToReducedNodes.P(original, reduced);
      reducedToOriginalNodes.D(reduced, original);
	}
	  
	/// <summary>
	/// construct mapping from original to reduced
	/// </summary>
	public virtual void m()
	{
	  // The reduced graph is rebuilt from scratch on each call. The old edge entries are
	  // overwritten, not removed, on the next call.
	  cnz.C();
	  originalToReducedNodes.NE();
	  j.W();
	  clF nodeCursor = j.H();
	  while (nodeCursor.j) {
		cli node = nodeCursor.hd();
	    Hg reducedNode = cnz.t();
		cG(node, reducedNode);
	    nodeCursor.G();
      }
	  // Edges are mapped in a second pass because every endpoint must already have a reduced node.
	  // For example, with nodes a and b and an edge a to b, the pass creates a', b', and then a'
	  // to b'.
	  nodeCursor = j.H();
	  while (nodeCursor.j) {
		cli node = nodeCursor.hd();
		Hg reducedSource = TU(node);
		HK edges = node.e();
		while (edges.j) {
		  Hd edge = edges.Q;
		  Hd mappedEdge = j.B(edge);
	      // The target comes from j's mapping of the edge, not from the edge's own endpoint; a
	      // target without a reduced node gives null here.
	      Hg reducedTarget = TU(j.Y(mappedEdge));
          Hd reducedEdge = cnz.t(reducedSource, reducedTarget);
		  cG(edge, reducedEdge);
		  edges.G();
        }
		nodeCursor.G();
      }
	}
  }
}
