/*
 * Applies per-node mobility from a data provider under a key chosen by the caller. Nodes marked
 * immobile get energy 1 and weight 0. When inertia or stress providers exist, mobile nodes take
 * clamped values from them, and the state then recomputes mobility itself. Without those
 * providers, only the count of mobile nodes is passed on.
 */
using zaldaNia.Algorithms;
using zaldaNia.Layout;


internal class NodeMobilityStage : ILayerAssigner
{
	private object mobilityKey;

	internal NodeMobilityStage(object mobilityKey)
	{
		this.mobilityKey = mobilityKey;
	}

	public virtual void AssignLayer(OrganicLayoutContext context, OrganicLayoutState state)
	{
		LayoutGraph graph = state.GetLayoutGraph();
		IDataProvider mobility = graph.GetDataProvider(mobilityKey);
		if (mobility != null)
		{
			IDataProvider inertiaProvider = graph.GetDataProvider(global::zaldaNia.Layout.Organic.OrganicLayout.NodeInertiaDpKey);
			IDataProvider stressProvider = graph.GetDataProvider(global::zaldaNia.Layout.Organic.OrganicLayout.NodeStressDpKey);
			bool hasWeights = inertiaProvider != null || stressProvider != null;
			// The count starts at graph.N and drops by one for each immobile node.
			int mobileCount = graph.N;
			INodeCursor nodeCursor = graph.GetNodeCursor();
			while (nodeCursor.Ok)
			{
				Node node = nodeCursor.Node;
				if (!mobility.GetBool(node))
				{
					OrganicLayoutState.NodeData data = state.GetNodeData(node);
					data.SetEnergy(1.0);
					data.SetWeight(0.0);
					mobileCount--;
				}
				else if (hasWeights)
				{
					OrganicLayoutState.NodeData data = state.GetNodeData(node);
					// Inertia is floored at 0 and defaults to 0. Stress is clamped to the range
					// [0,1] and defaults to 1. For example, a stress value of 1.7 becomes 1 and
					// -0.2 becomes 0.
					double inertia = ((inertiaProvider != null) ? System.Math.Max(0.0, inertiaProvider.GetDouble(node)) : 0.0);
					data.SetEnergy(inertia);
					double stress = ((stressProvider != null) ? System.Math.Min(1.0, System.Math.Max(0.0, stressProvider.GetDouble(node))) : 1.0);
					data.SetWeight(stress);
				}
				nodeCursor.Next();
			}
			// When weights were set, the state derives mobility from the node data. Otherwise the
			// count worked out above is handed over.
			if (hasWeights)
			{
				state.UpdateMobility();
			}
			else
			{
				state.SetMobileNodeCount(mobileCount);
			}
		}
	}
}
