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
	/// Holds node weights and an abort handler for a tree-map layout run.
	/// </summary>
	public class TreeMapLayoutData: LayoutData {
		//! <summary>
		//! Field for weights.
		//! </summary>
		private ItemMapping<INode, double> nodeWeights;
		/// <summary>
		/// Data provider for data used by the <seealso cref="TreeMapLayout.NodeWeightDpKey"/> 
		/// DpKey facility of <see cref="zaldaNia.Layout.Tree.TreeMapLayout"/>.
		/// </summary>
		/// <remarks>
		/// <para>
		/// See <see cref="zaldaNia.Layout.Tree.TreeMapLayout.NodeWeightDpKey"/> for more detail
		/// </para>
		/// </remarks>
		[NotNull]
		public ItemMapping<INode, double> NodeWeights {
			get {
				// Weights are doubles; a node with no entry leaves the weight to whatever the
				// layout reads for an absent value.
				return nodeWeights ?? (nodeWeights = new ItemMapping<INode, double>());
			}
			set { nodeWeights = value; }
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
			get { return abortHandler ?? (abortHandler = new AbortHandler()); }
			set { abortHandler = value; }
		}

		//! <summary>
		//! <p>Applies this data provider.</p>
		//! <p>This method is called by the adapter, it should not be called by clients, usually.</p>
		//! </summary>
		//! <param name="adapter">the adapter invoking this method that will also execute the algorithm later</param>
		//! <param name="layout">the algorithm that will be executed later</param>
		//! <param name="layoutGraph">the graph instance to be laid out.</param>
		protected internal override void Apply(LayoutGraphAdapter adapter, ILayoutAlgorithm layout, CopiedLayoutGraph layoutGraph) {
			// Passes the field, so weights that were never touched through the property go through
			// as null.
			SetupItemMapping(adapter, layout, TreeMapLayout.NodeWeightDpKey, nodeWeights);
			SetupConstant(adapter, AbortHandler.AbortHandlerDpKey, abortHandler);
		}
	}
}
