namespace zaldaNia.Algorithms
{
	/// <summary>
	/// A cursor over the graph objects of one list of a graph. The same cursor serves as node
	/// cursor over the graph's nodes and as edge cursor over its edges.
	/// </summary>
	internal interface IObjectCursor : INodeCursor, IEdgeCursor
	{
	}
}
