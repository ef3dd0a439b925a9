namespace zaldaNia.Algorithms
{
	/// <summary>
	/// A data map whose keys are the nodes of a graph.
	/// </summary>
	/// <seealso cref="Graph.CreateNodeMap"/>
	public interface INodeMap : IDataMap
	{
	}
}
