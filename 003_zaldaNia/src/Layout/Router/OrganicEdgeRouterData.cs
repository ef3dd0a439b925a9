/*
 * Holds the edges the organic edge router should handle and an abort handler, and Apply registers
 * both with the adapter. The lazily created containers only exist once a getter has been read;
 * until then Apply passes null.
 */
using zaldaNia.Graph;
using zaldaNia.Algorithms;
using zaldaNia.Annotations;

namespace zaldaNia.Layout.Router
{		
	public class OrganicEdgeRouterData : LayoutData
	{
		private ItemCollection<IEdge> affectedEdges;
		private AbortHandler abortHandler;
		
		[NotNull]
		public ItemCollection<IEdge> AffectedEdges
		{
			get
			{
				return affectedEdges ?? (affectedEdges = new ItemCollection<IEdge>());
			}
			set
			{
				affectedEdges = value;
			}
		}
		
		[CanBeNull]
		public AbortHandler AbortHandler
		{
			get
			{
				// Never returns null: if null is assigned here, the next read swaps in a new
				// handler.
				return abortHandler ?? (abortHandler = new AbortHandler());
			}
			set
			{
				abortHandler = value;
			}
		}
		
		protected internal override void Apply(LayoutGraphAdapter adapter, ILayoutAlgorithm layout, CopiedLayoutGraph layoutGraph)
		{
			LayoutData.SetupItemMapping(adapter, layout, OrganicEdgeRouter.AffectedEdgesDpKey, affectedEdges);
			LayoutData.SetupConstant(adapter, AbortHandler.AbortHandlerDpKey, abortHandler);
		}
	}
}
