namespace zaldaNia.Layout.Tree
{
	using System;
	using System.Collections;

	using Edge = zaldaNia.Algorithms.Edge;
	using IDataProvider = zaldaNia.Algorithms.IDataProvider;
	using Node = zaldaNia.Algorithms.Node;
	using IComparable = System.IComparable;
	using IComparer = System.Collections.IComparer;
    using System.Collections.Generic;

    /// <summary>
	/// <see cref="IComparer{T}">Comparer implementation</see> that orders the children of a <see cref="Node"/> based on
	/// an <see cref="IComparable"/> object that is associated with each node.
	/// </summary>
	/// <remarks>
	/// This <see cref="IComparer{T}"/> can be used to control the order of the children
	/// induced by the parent connectors.
	/// It can for example be used to control the order of the child nodes
	/// in a <see cref="DefaultNodePlacer"/> to be better
	/// suited for e.g. a <see cref="Organization.OrgLayouter"/>.
	/// <p>
	/// The comparer uses the <see cref="NodeOrderComparableDpKey"/> to
	/// associate the node with an <see cref="IComparable"/> object.
	/// </p>
	/// If no <c>IComparable</c> object is specified, the node is assumed to be
	/// smaller than all its siblings, that for which a value was specified.
	/// </remarks>
	public class NodeOrderComparer : IComparer<object>, zaldaNia.Algorithms.Util.Comparers.IOrderedComparer
	{
		/// <summary>
		/// The default property key to mark the users preferred orientation. </summary>
		public static readonly zaldaNia.Algorithms.NodeDpKey<IComparable> NodeOrderComparableDpKey = new zaldaNia.Algorithms.NodeDpKey<IComparable>(typeof(NodeOrderComparer),"NodeOrderComparableDpKey");

		/// <summary>
		/// Constructs a new <c>NodeOrderComparer</c> instance.
		/// </summary>
		/// <remarks>
		/// The respective <see cref="IComparable"/> objects for the child
		/// nodes of a <see cref="Node"/> are found by querying the data provider associated
		/// to <see cref="NodeOrderComparableDpKey"/> on <see cref="Graph.GetDataProvider(object)">the graph</see>. A node
		/// without a specified <c>IComparable</c> is always smaller than its siblings with one.
		/// </remarks>
		public NodeOrderComparer()
		{
		}

		/// <summary>
		/// Orders the specified edges by ordering their target nodes
		/// based on comparing the corresponding <see cref="IComparable">comparables</see>
		/// associated with the target nodes.
		/// </summary>
		public virtual int Compare(object edge1, object edge2)
		{
			Node child1 = ((Edge) edge1).Target;
			Node child2 = ((Edge) edge2).Target;
			// The data provider is looked up on the first child's graph; both edges are assumed to
			// be in that graph.
			IDataProvider comparableInfo = child1.Graph.GetDataProvider(NodeOrderComparer.NodeOrderComparableDpKey);
			if (comparableInfo == null)
			{
				// Without a provider all children are equal, so a stable sort keeps their existing
				// order.
				return 0;
			}
			object comparable1 = comparableInfo.Get(child1);
			object comparable2 = comparableInfo.Get(child2);
			// Anything that is not an IComparable, including null, sorts before children with a
			// value; two such children tie.
			if (!(comparable1 is IComparable))
			{
				if (comparable2 is IComparable)
				{
					return - 1;
				}
				return 0;
			}
			IComparable c1 = (IComparable) comparable1;
			if (!(comparable2 is IComparable))
			{
				return 1;
			}
			// Comparing values of different types depends on CompareTo and may throw an
			// ArgumentException.
			return c1.CompareTo(comparable2);
		}
	}
}
