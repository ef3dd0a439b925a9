/*
 * Gathers the circular layout's per-item inputs (circle ids, custom groups, node halos and edge
 * bundle descriptors) plus an abort handler, and hands them to the layout graph adapter when Apply
 * runs. Each property creates its container the first time it is read. Apply, however, reads the
 * backing fields directly, so an input that was never read or assigned reaches setup as null.
 */
using zaldaNia.Algorithms;
using zaldaNia.Annotations;
using zaldaNia.Graph;

namespace zaldaNia.Layout.Circular
{		
	public class CircularLayoutData : LayoutData
	{
		private IMapper<INode, int> circleIds;
		private ItemMapping<INode, object> customGroups;
		private ItemMapping<INode, NodeHalo> nodeHalos;
		private AbortHandler abortHandler;
		private ItemMapping<IEdge, EdgeBundleDescriptor> edgeBundleDescriptors;
		
		[NotNull]
		public IMapper<INode, int> CircleIds
		{
			get
			{
				// CircleIds is a plain mapper backed by a dictionary, so Apply registers it with
				// SetupProvider rather than SetupItemMapping.
				return circleIds ?? (circleIds = new DictionaryMapper<INode, int>());
			}
			set
			{
				circleIds = value;
			}
		}
		
		[NotNull]
		public ItemMapping<INode, object> CustomGroups
		{
			get
			{
				return customGroups ?? (customGroups = new ItemMapping<INode, object>());
			}
			set
			{
				customGroups = value;
			}
		}
		
		[NotNull]
		public ItemMapping<INode, NodeHalo> NodeHalos
		{
			get
			{
				return nodeHalos ?? (nodeHalos = new ItemMapping<INode, NodeHalo>());
			}
			set
			{
				nodeHalos = value;
			}
		}
		
		[CanBeNull]
		public AbortHandler AbortHandler
		{
			get
			{
				// Reading this never yields null. If null is assigned through the setter, the next
				// read replaces it with a fresh handler.
				return abortHandler ?? (abortHandler = new AbortHandler());
			}
			set
			{
				abortHandler = value;
			}
		}
		
		[NotNull]
		public ItemMapping<IEdge, EdgeBundleDescriptor> EdgeBundleDescriptors
		{
			get
			{
				return edgeBundleDescriptors ?? (edgeBundleDescriptors = new ItemMapping<IEdge, EdgeBundleDescriptor>());
			}
			set
			{
				edgeBundleDescriptors = value;
			}
		}
		
		protected internal override void Apply(LayoutGraphAdapter adapter, ILayoutAlgorithm layout, CopiedLayoutGraph layoutGraph)
		{
			LayoutData.SetupProvider(adapter, CircularLayout.CircleIdDpKey, circleIds);
			LayoutData.SetupItemMapping(adapter, layout, CircularLayout.CustomGroupsDpKey, customGroups);
			LayoutData.SetupItemMapping(adapter, layout, NodeHalo.NodeHaloDpKey, nodeHalos);
			LayoutData.SetupItemMapping(adapter, layout, EdgeBundling.EdgeBundleDescriptorDpKey, edgeBundleDescriptors);
			LayoutData.SetupConstant(adapter, AbortHandler.AbortHandlerDpKey, abortHandler);
		}
	}
}
