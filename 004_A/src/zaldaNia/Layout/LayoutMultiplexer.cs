namespace zaldaNia.Layout
{
	using Node = zaldaNia.Algorithms.Node;
	using INodeCursor = zaldaNia.Algorithms.INodeCursor;
	using NodeDpKey = zaldaNia.Algorithms.NodeDpKey<ILayoutAlgorithm>;
	using IDataProvider = zaldaNia.Algorithms.IDataProvider;
	/// <summary>
	/// Layout that delegates calls to different layout implementations based on the delegate key stored with
	/// the node instances.
	/// </summary>
	/// <remarks>
	/// <para>
	/// Node instances are associated with the appropriate layouter using a node data provider association
	/// registered under the key <see cref="LayoutDpKey"/>.
	/// </para>
	/// <para>
	/// If none of the nodes contains an association with the delegates, the inner core layout
	/// will be executed.
	/// </para>
	/// </remarks>
	public class LayoutMultiplexer : LayoutStageBase
	{
		public static readonly NodeDpKey LayoutDpKey = new NodeDpKey(typeof(LayoutMultiplexer), "LayoutDpKey");


		/// <summary>
		/// Passing null leaves the core layout unset, so when no node maps to a delegate the
		/// fallback core layout is whatever a caller assigns later; if that is null, nothing runs.
		/// </summary>
		public LayoutMultiplexer() : base(null)
		{
		}

		public override void ApplyLayout(LayoutGraph graph)
		{
			ILayoutAlgorithm al = getCoreLayout(graph);
			// A null result means no delegate and no core layout, and the graph is then left
			// unchanged.
			if (al != null)
			{
				al.ApplyLayout(graph);
			}
		}

		/// <summary>
		/// Returns the core layout to be executed. This implementation scans
		/// for the first non-null node data under access via the <see cref="LayoutDpKey"/>
		/// </summary>
		protected virtual ILayoutAlgorithm getCoreLayout(LayoutGraph graph)
		{
			ILayoutAlgorithm layouter = null;
			IDataProvider idp = graph.GetDataProvider(LayoutDpKey);
			if (idp != null)
			{
				INodeCursor nc = graph.GetNodeCursor();
				// Only the first node, in cursor order, that has a non-null delegate decides the
				// algorithm for the whole graph; delegates stored on later nodes are ignored.
				while (nc.Ok)
				{
					layouter = (ILayoutAlgorithm)idp.Get(nc.Node);
					if (layouter != null)
					{
						break;
					}
					nc.Next();
				}
			}
			if (layouter != null)
			{
				return layouter;
			}
			else
			{
				return CoreLayout;
			}
		}
	}
}
