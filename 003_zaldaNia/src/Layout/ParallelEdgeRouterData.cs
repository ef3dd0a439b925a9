using zaldaNia.Annotations;
using zaldaNia.Algorithms;
using zaldaNia.Graph;

namespace zaldaNia.Layout
{
	/// <summary>
	/// Specialization for <see cref="ParallelEdgeRouter"/> to customize the <see cref="AffectedEdges"/> and
	/// <see cref="LeadingEdges"/> attributes of the <see cref="ParallelEdgeRouter"/> class.
	/// </summary>
	public class ParallelEdgeRouterData : LayoutData
	{
		/// <summary>
		/// Each field stays null until its getter runs, so Apply can tell an untouched setting from
		/// an empty one that was read or assigned.
		/// </summary>
		private ItemCollection<IEdge> affectedEdges;
		private ItemCollection<IEdge> leadingEdges;
		private AbortHandler abortHandler;

		/// <summary>
		/// Gets or sets the edges to which the algorithm applies.
		/// </summary>
		[NotNull]
		public ItemCollection<IEdge> AffectedEdges
		{
			get
			{
				// Reading the property creates an empty collection on first access, so callers can
				// add edges without assigning one first.
				if (affectedEdges == null) affectedEdges = new ItemCollection<IEdge>();
				return affectedEdges;
			}
			set
			{
				affectedEdges = value;
			}
		}

		/// <summary>
		/// Gets or sets the edges that determine the routing direction.
		/// </summary>
		[NotNull]
		public ItemCollection<IEdge> LeadingEdges
		{
			get
			{
				if (leadingEdges == null) leadingEdges = new ItemCollection<IEdge>();
				return leadingEdges;
			}
			set
			{
				leadingEdges = value;
			}
		}

		/// <summary>
		/// Specifies a cancellation mechanism for the <see cref="ParallelEdgeRouter"/> algorithm.
		/// </summary>
		[CanBeNull]
		public AbortHandler AbortHandler
		{
			get
			{
				// A handler is created on first read even though the property may be null, so
				// reading it always yields a handler to register.
				if (abortHandler == null) abortHandler = new AbortHandler();
				return abortHandler;
			}
			set
			{
				abortHandler = value;
			}
		}

		/// <summary>
		/// Registers the configured items with the layout graph adapter.
		/// </summary>
		protected internal override void Apply(LayoutGraphAdapter adapter, ILayoutAlgorithm layout, CopiedLayoutGraph layoutGraph)
		{
			// Passes the backing fields rather than the properties, so settings never read or
			// assigned go through as null.
			LayoutData.SetupItemMapping<IEdge>(adapter, layout, ParallelEdgeRouter.AffectedEdgesDpKey, affectedEdges);
			LayoutData.SetupItemMapping<IEdge>(adapter, layout, ParallelEdgeRouter.LeadingEdgeDpKey, leadingEdges);
			// Registered on the adapter alone, without the layout, unlike the edge collections
			// above.
			LayoutData.SetupConstant<AbortHandler>(adapter, AbortHandler.AbortHandlerDpKey, abortHandler);
		}
	}
}
