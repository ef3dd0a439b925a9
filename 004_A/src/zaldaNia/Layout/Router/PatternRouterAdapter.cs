using zaldaNia.Algorithms;

namespace zaldaNia.Layout.Router
{
	/// <summary>
	/// The stage through which <see cref="ChannelEdgeRouter"/> and <see cref="BusRouter"/> run a
	/// router derived from <c>OrthogonalEdgeRouter</c> (alone or wrapped in its region and
	/// partition stages): it runs that router on the graph when there is anything to route, and
	/// checks for an abort afterwards, so a cancelled run stops before the caller goes on with
	/// half-routed edges.
	/// </summary>
	internal class PatternRouterAdapter : LayoutStageBase
	{
		public PatternRouterAdapter(ILayoutAlgorithm coreLayout) : base(coreLayout)
		{
		}

		public override void ApplyLayout(LayoutGraph graph)
		{
			if (graph.EdgeCount == 0)
			{
				return;
			}
			ApplyLayoutCore(graph);
			AbortHandler.GetFromGraph(graph).Check();
		}
	}
}
