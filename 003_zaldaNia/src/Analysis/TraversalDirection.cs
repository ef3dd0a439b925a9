using System;
using Object = System.Object;

namespace zaldaNia.Analysis
{
	/// <summary>
	/// Specifies edge directions for graph traversal.
	/// </summary>
	/// <remarks>
	/// Some traversal strategies can be used with directed and with undirected graphs.
	/// With directed graphs, these strategies can follow proceed either in the direction
	/// of edges or against the direction of edges. This can be specified by one of the
	/// enum values.
	/// Other traversal strategies are specifically designed for directed graphs and
	/// typically work only in the direction of edges.
	/// </remarks>
	public enum TraversalDirection
	{
		/// <summary>
		/// Predecessor follows edges against their direction, Successor along it, and Both ignores
		/// direction.
		/// </summary>
		Predecessor,
		Successor,
		Both
	}
}
