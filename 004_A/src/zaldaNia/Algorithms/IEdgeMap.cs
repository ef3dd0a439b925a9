namespace zaldaNia.Algorithms
{
	/// <summary>
	/// A data map whose keys are the edges of a graph.
	/// </summary>
	/// <seealso cref="Graph.CreateEdgeMap"/>
	public interface IEdgeMap : IDataMap
	{
	}
}
