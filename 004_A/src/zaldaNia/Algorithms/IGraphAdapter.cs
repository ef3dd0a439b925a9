using System.Collections;

namespace zaldaNia.Algorithms
{
	/// <summary>
	/// A read-only view of a graph structure: its node and edge objects, the end points of its
	/// edges and the data providers registered with it.
	/// </summary>
	/// <remarks>
	/// <see cref="Graph"/> implements it, and so do adapters of other graph models, so that a
	/// layout graph can be copied from either.
	/// </remarks>
	public interface IGraphAdapter
	{
		/// <summary>The node objects of the graph.</summary>
		IEnumerable NodeObjects();

		/// <summary>The edge objects of the graph.</summary>
		IEnumerable EdgeObjects();

		/// <summary>The source node object of the given edge object.</summary>
		object GetSource(object edge);

		/// <summary>The target node object of the given edge object.</summary>
		object GetTarget(object edge);

		/// <summary>The data provider registered under the given key, or <c>null</c>.</summary>
		IDataProvider GetDataProvider(object providerKey);

		/// <summary>The keys of all registered data providers.</summary>
		object[] DataProviderKeys { get; }
	}
}
