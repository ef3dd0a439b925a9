using zaldaNia.Algorithms;

/// <summary>
/// A chain of edges of a flow network that share one capacity. The min-cost-flow solvers give
/// every edge of the chain the chain's capacity; a chain of two edges pairs an edge with its
/// partner (see <see cref="GetMappedEdge"/>).
/// </summary>
internal class FlowEdgeChain
{
	private readonly EdgeList edges;
	private int capacity;

	/// <summary>
	/// The edges of the chain in the order they were added; rebuilt after every add so that it
	/// matches the list.
	/// </summary>
	public Edge[] EndEdges;

	/// <summary>
	/// The flow pushed forward over the edges of this chain so far.
	/// </summary>
	public int Flow;

	public FlowEdgeChain(int capacity)
	{
		this.edges = new EdgeList();
		this.capacity = capacity;
		this.EndEdges = new Edge[0];
	}

	public FlowEdgeChain(Edge edge, int capacity) : this(capacity)
	{
		AddEdge(edge);
	}

	/// <summary>
	/// The flow a chain may carry in total, which is its capacity.
	/// </summary>
	public int MaxFlow
	{
		get { return capacity; }
	}

	public virtual int GetCapacity()
	{
		return capacity;
	}

	public virtual void AddEdge(Edge edge)
	{
		edges.Add(edge);
		EndEdges = edges.ToEdgeArray();
	}

	public virtual IEdgeCursor GetEdgeCursor()
	{
		return edges.Edges();
	}

	public virtual Edge[] GetEdges()
	{
		return EndEdges;
	}

	/// <summary>
	/// Returns the other edge of a pair: the first edge for any edge that is not the first one.
	/// Chains are expected to hold two edges when this is called.
	/// </summary>
	public virtual Edge GetMappedEdge(Edge edge)
	{
		if (EndEdges[0] != edge)
		{
			return EndEdges[0];
		}
		return EndEdges[1];
	}
}
