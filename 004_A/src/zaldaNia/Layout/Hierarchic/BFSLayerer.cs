/*
 * Assigns layers by breadth-first search. Start nodes are the nodes marked in the core-node data
 * provider or, failing that, each component's nodes with in-degree zero. Edges that point back to
 * an earlier layer are then reversed and recorded, and AssignLayers reaches this logic through a
 * DelegatingLayerer.
 */
using zaldaNia.Algorithms;

namespace zaldaNia.Layout.Hierarchic
{
	public class BFSLayerer : INodeLayerAssigner, ILayerer
	{
		public static readonly NodeDpKey<bool> CoreNodesDpKey = new NodeDpKey<bool>(typeof(BFSLayerer), "CoreNodesDpKey");

		/// <summary> Creates an instance of BFSLayerer.
		/// </summary>
		public BFSLayerer()
		{
		}
		
		/// <summary>
		/// Fills layerID with each node's layer index and returns the layer count.
		/// </summary>
		internal virtual int AssignNodeLayer(LayoutGraph graph, INodeMap layerID, EdgeList reversedEdges)
		{
			if (graph.Empty)
			{
				return 0;
			}

			NodeList[] layers = null;
			IDataProvider coreNodes = graph.GetDataProvider(CoreNodesDpKey);
			NodeList start = new NodeList();
			if (coreNodes != null)
			{
				INodeCursor nc = graph.GetNodeCursor();
				while (nc.Ok)
				{
					if (coreNodes.GetBool(nc.Node))
					{
						start.Add(nc.Node);
					}
					nc.Next();
				}
			}
			// Covers both a missing data provider and one that marks no node.
			if (start.IsEmpty())
			{
				NodeList[] components = GraphConnectivity.ConnectedComponents(graph);
				foreach (NodeList nl in components)
				{
					bool first = false;
					INodeCursor nc = nl.Nodes();
					while (nc.Ok)
					{
						if (nc.Node.InDegree == 0)
						{
							start.Add(nc.Node);
							first = true;
						}
						nc.Next();
					}
					// A component without any in-degree-zero node, such as a pure cycle, still
					// gets its first node as a start, so BFS reaches every component.
					if (!first)
					{
						start.Add(nl.FirstNode());
					}
				}
			}
			layers = Bfs.GetLayers(graph, start, layerID);
			reversedEdges.Clear();
			IEdgeCursor ec = graph.GetEdgeCursor();
			while (ec.Ok)
			{
				Edge edge = ec.Edge;
				// Only backward edges are reversed: source layer 3 and target layer 1 is reversed,
				// while same-layer edges are kept.
				if (layerID.GetInt(edge.Source) > layerID.GetInt(edge.Target))
				{
					reversedEdges.Push(edge);
					graph.ReverseEdge(edge);
				}
				ec.Next();
			}
			
			return layers.Length;
		}

		int INodeLayerAssigner.AssignNodeLayer(LayoutGraph graph, INodeMap layerID, EdgeList reversedEdges)
		{
			return AssignNodeLayer(graph, layerID, reversedEdges);
		}
		
		/// <inheritdoc/>
		public virtual void AssignLayers(LayoutGraph graph, ILayers layers, ILayoutDataProvider layoutDataProvider)
		{
			// Routes ILayerer calls through the INodeLayerAssigner implementation above.
			new DelegatingLayerer(this).AssignLayers(graph, layers, layoutDataProvider);
		}
	}
}
