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
		DpKeyItemCollection<INode> dpKeyItemCollection_0;
		ItemMapping<INode, NodeHalo> itemMapping_0;
		zaldaNia.Algorithms.AbortHandler abortHandler_0;
		ItemMapping<IEdge, EdgeBundleDescriptor> itemMapping_1;
		/// <summary>
		/// NodeInfos is the only setting here without lazy creation; it stays null unless assigned.
		/// </summary>
		IMapper<INode, zaldaNia.Layout.Radial.RadialLayout.NodeInfo> imapper_0;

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
			get { return dpKeyItemCollection_0 ?? (dpKeyItemCollection_0 = new DpKeyItemCollection<INode>() { DpKey = LayoutKeys.AffectedNodesDpKey }); }
			set { dpKeyItemCollection_0 = value; }
		}

		/// <summary>
		/// Gets or sets a mapping of nodes to their <see cref="RadialLayout.NodeInfo"/>.
		/// </summary>
		/// <value>default: <c>null</c></value>
		/// <seealso cref="RadialLayout.NodeInfoDpKey"/>
		[CanBeNull]
		public IMapper<INode, zaldaNia.Layout.Radial.RadialLayout.NodeInfo> NodeInfos
		{
			get { return imapper_0; }
			set { imapper_0 = value; }
		}

		/// <summary>
		/// Space reserved for representing nodes or node labels.
		/// </summary>
		/// <value>default: an empty mapping</value>
		/// <seealso cref="NodeHalo.NodeHaloDpKey"/>
		[NotNull]
		public ItemMapping<INode, NodeHalo> NodeHalos
		{
			get { return itemMapping_0 ?? (itemMapping_0 = new ItemMapping<INode, NodeHalo>()); }
			set { itemMapping_0 = value; }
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
			get { return abortHandler_0 ?? (abortHandler_0 = new zaldaNia.Algorithms.AbortHandler()); }
			set { abortHandler_0 = value; }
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
			get { return itemMapping_1 ?? (itemMapping_1 = new ItemMapping<IEdge, EdgeBundleDescriptor>()); }
			set { itemMapping_1 = value; }
		}

		/// <summary>
		/// Registers the radial settings with the adapter; fields still null are passed through
		/// unchanged.
		/// </summary>
		protected internal override void Apply(zaldaNia.Layout.LayoutGraphAdapter adapter, zaldaNia.Layout.ILayoutAlgorithm layout, zaldaNia.Layout.CopiedLayoutGraph layoutGraph)
		{
			SetupItemMapping(adapter, layout, LayoutKeys.AffectedNodesDpKey, dpKeyItemCollection_0);
			// NodeInfos is handed over without the layout argument, unlike the other mappings, and
			// may be null when never assigned.
			SetupProvider(adapter, RadialLayout.NodeInfoDpKey, NodeInfos);
			SetupItemMapping(adapter, layout, NodeHalo.NodeHaloDpKey, itemMapping_0);
			SetupItemMapping(adapter, layout, EdgeBundling.EdgeBundleDescriptorDpKey, itemMapping_1);
			SetupConstant(adapter, zaldaNia.Algorithms.AbortHandler.AbortHandlerDpKey, abortHandler_0);
		}
	}
}
