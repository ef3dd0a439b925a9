// ReSharper disable once CheckNamespace
internal class SortedEdgeListFactory
{
	internal zaldaNia.Layout.LayoutGraph layoutGraph;

	internal OrthogonalEdgeRouter nodeClassifier;

	private zaldaNia.Algorithms.EdgeList edges;

	public SortedEdgeListFactory(zaldaNia.Layout.LayoutGraph layoutGraph, zaldaNia.Algorithms.EdgeList edges, OrthogonalEdgeRouter nodeClassifier)
	{
		this.layoutGraph = layoutGraph;
		this.nodeClassifier = nodeClassifier;
		this.edges = edges;
	}

	/// <summary>
	/// Builds a new EdgeList from the stored edges and sorts it with an EdgePortComparer made from
	/// the stored graph and router. Edges at nodes with edge data, and edges with fixed port
	/// candidates, get the most negative priorities.
	/// </summary>
	public virtual zaldaNia.Algorithms.EdgeList GetSortedEdges()
	{
		var comparer = new EdgePortComparer(layoutGraph, nodeClassifier);
		var edgeList = new zaldaNia.Algorithms.EdgeList(edges);
		edgeList.Sort(comparer);
		return edgeList;
	}
}
