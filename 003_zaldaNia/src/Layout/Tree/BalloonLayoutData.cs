using System;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Annotations;
using zaldaNia.Layout;
using zaldaNia.Graph;
using Key = System.Object;

namespace zaldaNia.Layout.Tree
{
	/// <summary>
	/// Holds the per-item settings a balloon layout run reads, and hands each one to the adapter
	/// under its own DpKey when Apply is called.
	/// </summary>
	public class BalloonLayoutData
		: LayoutData {
		//! <summary>
		//! Field for storing the interleaved nodes.
		//! </summary>
		private ItemCollection<INode> interleavedNodes;
		/// <summary>
		/// Data provider for data used by the 
		/// <seealso cref="BalloonLayout.InterleavedNodesDpKey"/> DpKey facility of 
		/// <see cref="zaldaNia.Layout.Tree.BalloonLayout"/>.
		/// </summary>
		/// <remarks>
		/// <para>
		/// See <see cref="zaldaNia.Layout.Tree.BalloonLayout.InterleavedNodesDpKey"/> for more detail.
		/// </para>
		/// <para>
		/// The default data provider is an empty <see cref="zaldaNia.Layout.ItemCollection{TItem}"/>.
		/// </para>
		/// </remarks>
		[NotNull]
		public ItemCollection<INode> InterleavedNodes {
			// The first read creates and keeps an empty collection, so reading the property always
			// yields the instance Apply will later register.
			get { return interleavedNodes ?? (interleavedNodes = new ItemCollection<INode>()); }
			set { interleavedNodes = value; }
		}

		//! <summary>
		//! Field for storing the node halos.
		//! </summary>
		private ItemMapping<INode, NodeHalo> nodeHalos;
		/// <summary>
		/// Data provider for data used by the <seealso cref="NodeHalo.NodeHaloDpKey"/> 
		/// DpKey facility of several layout algorithms with node halo support.
		/// </summary>
		/// <remarks>
		/// <para>
		/// The default data provider is an empty <see cref="zaldaNia.Layout.ItemMapping{TItem, TValue}"/>.
		/// </para>
		/// </remarks>
		[NotNull]
		public ItemMapping<INode, NodeHalo> NodeHalos {
			get { return nodeHalos ?? (nodeHalos = new ItemMapping<INode, NodeHalo>()); }
			set { nodeHalos = value; }
		}
		
		//! <summary>
		//! Field for storing the AbortHandler.
		//! </summary>
		private AbortHandler abortHandler;
		 /// <summary>
		 ///  Data provider for the <seealso cref="zaldaNia.Algorithms.AbortHandler.AbortHandlerDpKey"/> DpKey facility of all
		 ///  layout algorithms.
		 /// </summary>
		 /// <remarks>
		 /// <para>
		 /// The default value is a new <see cref="zaldaNia.Algorithms.AbortHandler"/> instance.
		 /// </para>
		 /// </remarks>
		[CanBeNull]
		public AbortHandler AbortHandler {
			// The getter never returns null even though the property is marked CanBeNull;
			// assigning null only lasts until the next read creates a fresh handler.
			get { return abortHandler ?? (abortHandler = new AbortHandler()); }
			set { abortHandler = value; }
		}

		//! <summary>
		//! Field for storing the selected root.
		//! </summary>
		private SingleItem<INode> treeRoot;
		/// <summary>
		/// Data provider for data used by the <seealso cref="BalloonLayout.SelectedRootDpKey"/> 
		/// DpKey facility of the <see cref="zaldaNia.Layout.Tree.BalloonLayout"/>.
		/// </summary>
		/// <remarks>
		/// <para>
		/// See <see cref="zaldaNia.Layout.Tree.BalloonLayout.SelectedRootDpKey"/> for more detail.
		/// </para>
		/// <para>
		/// The default data provider is a <see cref="zaldaNia.Layout.SingleItem{TItem}"/>.
		/// </para>
		/// </remarks>
		[NotNull]
		public SingleItem<INode> TreeRoot {
			get { return treeRoot ?? (treeRoot = new SingleItem<INode>()); }
			set { treeRoot = value; }
		}

		//! <summary>
		//! Field for storing edge label placement.
		//! </summary>
		private ItemMapping<ILabel, PreferredPlacementDescriptor> edgeLabelPreferredPlacement;
		///<summary>
		/// Data provider for data used by the EdgeLabelPreferredPlacement DpKey facility of the BalloonLayout.
		/// </summary>
		/// <remarks>
		/// <para>
		/// See <see cref="zaldaNia.Layout.LayoutGraphAdapter.EdgeLabelLayoutPreferredPlacementDescriptorDpKey"/> for more
		/// detail.
		/// </para>
		/// <para>
		/// The default data provider is an empty item mapping
		/// </para>
		/// </remarks>
		[NotNull]
		public ItemMapping<ILabel, PreferredPlacementDescriptor> EdgeLabelPreferredPlacement {
			get { return edgeLabelPreferredPlacement ?? (edgeLabelPreferredPlacement = new ItemMapping<ILabel, PreferredPlacementDescriptor>()); }
			set { edgeLabelPreferredPlacement = value; }
		}

		//! <summary>
		//! <p>Applies this data provider.</p>
		//! <p>This method is called by the adapter, it should not be called by clients, usually.</p>
		//! </summary>
		//! <param name="adapter">the adapter invoking this method that will also execute the algorithm later</param>
		//! <param name="layout">the algorithm that will be executed later</param>
		//! <param name="layoutGraph">the graph instance to be laid out.</param>
		protected internal override void Apply (LayoutGraphAdapter adapter, ILayoutAlgorithm layout, CopiedLayoutGraph layoutGraph) {
			// Apply reads the backing fields, not the properties, so a setting whose property was
			// never read or set is passed on as null rather than as a new empty instance.
			SetupItemMapping (adapter, layout, BalloonLayout.InterleavedNodesDpKey, interleavedNodes);
			SetupItemMapping (adapter, layout, NodeHalo.NodeHaloDpKey, nodeHalos);
			// The root is resolved against the nodes of the adapted graph, so the chosen node must
			// belong to that graph.
			SetupItemMapping (adapter, layout, BalloonLayout.SelectedRootDpKey, treeRoot, adapter.AdaptedGraph.Nodes);
			// The abort handler is registered as one graph-wide constant instead of a per-item
			// mapping, so every step of the run shares the same instance.
			SetupConstant (adapter, AbortHandler.AbortHandlerDpKey, abortHandler);
			SetupItemMapping (adapter, layout, LayoutGraphAdapter.EdgeLabelLayoutPreferredPlacementDescriptorDpKey, edgeLabelPreferredPlacement);
		}

}
}
