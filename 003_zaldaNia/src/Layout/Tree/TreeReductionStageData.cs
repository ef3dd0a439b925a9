using zaldaNia.Annotations;
using zaldaNia.Graph;
using zaldaNia.Layout;

namespace zaldaNia.Layout.Tree
{
	/// <summary>
	/// Holds which edges sit outside the tree and how edges are bundled, both read by the tree
	/// reduction stage.
	/// </summary>
	public class TreeReductionStageData: LayoutData {
		//! <summary>
		//! Field for non tree edges.
		//! </summary>
		private ItemCollection<IEdge> nonTreeEdges;
		/// <summary>
		/// Data provider for data used by the <seealso cref="TreeReductionStage.NonTreeEdgesDpKey"/> 
		/// DpKey facility of <see cref="zaldaNia.Layout.Tree.TreeReductionStage"/>.
		/// </summary>
		/// <remarks>
		/// <para>
		/// See <see cref="zaldaNia.Layout.Tree.TreeReductionStage.NonTreeEdgesDpKey"/>
		/// for more detail.
		/// </para>
		/// </remarks>
		[NotNull]
		public ItemCollection<IEdge> NonTreeEdges {
			// The first read creates and keeps an empty collection, so additions made through the
			// property reach Apply.
			get { return nonTreeEdges ?? (nonTreeEdges = new ItemCollection<IEdge>()); }
			set { nonTreeEdges = value; }
		}

		//! <summary>
		//! Field for storing edge bundle descriptors.
		//! </summary>
		private ItemMapping<IEdge, EdgeBundleDescriptor> edgeBundleDescriptors;
		/// <summary>
		/// Data provider for data used by the <seealso cref="EdgeBundling.EdgeBundleDescriptorDpKey"/> 
		/// DpKey facility of layout algorithms with edge bundling support.
		/// </summary>
		[NotNull]
		public ItemMapping<IEdge, EdgeBundleDescriptor> EdgeBundleDescriptors {
			get {
				return edgeBundleDescriptors ?? (edgeBundleDescriptors = new ItemMapping<IEdge, EdgeBundleDescriptor>());
			}
			set { edgeBundleDescriptors = value; }
		}

		//! <summary>
		//! <p>Applies this data provider.</p>
		//! <p>This method is called by the adapter, it should not be called by clients, usually.</p>
		//! </summary>
		//! <param name="adapter">the adapter invoking this method that will also execute the algorithm later</param>
		//! <param name="layout">the algorithm that will be executed later</param>
		//! <param name="layoutGraph">the graph instance to be laid out.</param>
		protected internal override void Apply(LayoutGraphAdapter adapter, ILayoutAlgorithm layout, CopiedLayoutGraph layoutGraph) {
			// No abort handler is registered here, unlike the other layout data classes.
			SetupItemMapping(adapter, layout, TreeReductionStage.NonTreeEdgesDpKey, nonTreeEdges);
			SetupItemMapping(adapter, layout, EdgeBundling.EdgeBundleDescriptorDpKey, edgeBundleDescriptors);
		}
	}
}
