using zaldaNia.Algorithms;

/// <summary>
/// A test that a graph passes or fails, such as a planarity test.
/// </summary>
internal interface IGraphFilter
{
	/// <summary>Whether the graph passes the test.</summary>
	bool AcceptsGraph(Graph graph);
}
