using zaldaNia.Annotations;
using zaldaNia.Graph;
namespace zaldaNia.Layout.Radial
{
	/// <summary>
	/// Instances of this class are used to configure the behavior of the
	/// <see cref="zaldaNia.Layout.Radial.RadialLayout"/> on a per-graph basis.
	/// </summary>
	public class RadialLayoutData : LayoutData
	{
		DpKeyItemCollection<INode> centerNodes;
		ItemMapping<INode, NodeHalo> nodeHalos;
		zaldaNia.Algorithms.AbortHandler abortHandler;
		ItemMapping<IEdge, EdgeBundleDescriptor> edgeBundleDescriptors;
		/// <summary>
		/// NodeInfos is the only setting here without lazy creation; it stays null unless assigned.
		/// </summary>
		IMapper<INode, zaldaNia.Layout.Radial.RadialLayout.NodeInfo> nodeInfos;

		/// <summary>
		/// Gets the set of 'fixed' center nodes.
		/// </summary>
		/// <value>default: an empty collection</value>
		/// <seealso cref="zaldaNia.Layout.LayoutKeys.AffectedNodesDpKey"/>
		[NotNull]
		public DpKeyItemCollection<INode> CenterNodes
		{
			// Center nodes are stored under the affected-nodes key, so the radial layout reads its
			// fixed centers from the same key other layouts use for affected nodes.
			get { return centerNodes ?? (centerNodes = new DpKeyItemCollection<INode>() { DpKey = LayoutKeys.AffectedNodesDpKey }); }
			set { centerNodes = value; }
		}

		/// <summary>
		/// Gets or sets a mapping of nodes to their <see cref="RadialLayout.NodeInfo"/>.
		/// </summary>
		/// <value>default: <c>null</c></value>
		/// <seealso cref="RadialLayout.NodeInfoDpKey"/>
		[CanBeNull]
		public IMapper<INode, zaldaNia.Layout.Radial.RadialLayout.NodeInfo> NodeInfos
		{
			get { return nodeInfos; }
			set { nodeInfos = value; }
		}

		/// <summary>
		/// Space reserved for representing nodes or node labels.
		/// </summary>
		/// <value>default: an empty mapping</value>
		/// <seealso cref="NodeHalo.NodeHaloDpKey"/>
		[NotNull]
		public ItemMapping<INode, NodeHalo> NodeHalos
		{
			get { return nodeHalos ?? (nodeHalos = new ItemMapping<INode, NodeHalo>()); }
			set { nodeHalos = value; }
		}

		/// <summary>
		/// Specifies an abort handler to gain means for aborting the layout
		/// process and receiving information on the algorithm's ongoing progress.
		/// </summary>
		/// <value>default: zaldaNia.Algorithms.AbortHandler</value>
		/// <seealso cref="zaldaNia.Algorithms.AbortHandler.AbortHandlerDpKey"></seealso>
		[CanBeNull]
		public zaldaNia.Algorithms.AbortHandler AbortHandler
		{
			get { return abortHandler ?? (abortHandler = new zaldaNia.Algorithms.AbortHandler()); }
			set { abortHandler = value; }
		}

		/// <summary>
		/// Allows to route edges in a bundled manner starting and/or ending in the same node.
		/// </summary>
		/// <value>default: an empty mapping</value>
		/// <seealso cref="EdgeBundling.EdgeBundleDescriptorDpKey">
		/// </seealso>
		/// <seealso cref="EdgeBundleDescriptor"/>
		[NotNull]
		public ItemMapping<IEdge, EdgeBundleDescriptor> EdgeBundleDescriptors
		{
			get { return edgeBundleDescriptors ?? (edgeBundleDescriptors = new ItemMapping<IEdge, EdgeBundleDescriptor>()); }
			set { edgeBundleDescriptors = value; }
		}

		/// <summary>
		/// Registers the radial settings with the adapter; fields still null are passed through
		/// unchanged.
		/// </summary>
		protected internal override void Apply(zaldaNia.Layout.LayoutGraphAdapter adapter, zaldaNia.Layout.ILayoutAlgorithm layout, zaldaNia.Layout.CopiedLayoutGraph layoutGraph)
		{
			SetupItemMapping(adapter, layout, LayoutKeys.AffectedNodesDpKey, centerNodes);
			// NodeInfos is handed over without the layout argument, unlike the other mappings, and
			// may be null when never assigned.
			SetupProvider(adapter, RadialLayout.NodeInfoDpKey, NodeInfos);
			SetupItemMapping(adapter, layout, NodeHalo.NodeHaloDpKey, nodeHalos);
			SetupItemMapping(adapter, layout, EdgeBundling.EdgeBundleDescriptorDpKey, edgeBundleDescriptors);
			SetupConstant(adapter, zaldaNia.Algorithms.AbortHandler.AbortHandlerDpKey, abortHandler);
		}
	}
}
