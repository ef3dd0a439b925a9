namespace zaldaNia.jalsaTro.Algorithms.Layout.Hierarchic
{
	using System;
	using zaldaNia.jalsaTro.Algorithms;
	/// <summary>
	/// Uses given integer layer ids, closing gaps between ids while keeping their order.
	/// </summary>
	public class GivenLayersLayerer : IHierarchicLayerer, ILayerer
	{
		public GivenLayersLayerer()
		{
		}
		//
		// <summary>
		// Data provider key that must be used to specify the layer of each node.
		// </summary>
		// 
		public static readonly object LAYER_ID_KEY = "y.layout.hierarchic.GivenLayersLayerer.LAYER_ID_KEY";

		// <summary>
		// Assigns to each node the layer given by its integer id. The layer numbers are compactified.
		// </summary>
		// <returns>the number of layers used.
		// </returns>
		public virtual int AssignCompactLayers(Graph graph, IDataProvider nodeId, IDataAcceptor layerAssignment)
		{
			if (graph.Empty)
			{
				return 0;
			}
			Node[] nodes = graph.GetNodeArray();
			// Sorting by id lets each gap be counted once as it is reached.
			Comparers.Sort(nodes, Comparers.CreateIntDataComparer(nodeId));
			int firstId = nodeId.GetInt(nodes[0]);
			int lastNewId = firstId;
			// Starts at the smallest id, so the first layer maps to 0. Ids 3, 3, 7, 8 give layers
			// 0, 0, 1, 2.
			int count = firstId;
			for (int i = 0; i < nodes.Length; ++i)
			{
				int nodeLayer = nodeId.GetInt(nodes[i]);
				if (nodeLayer - lastNewId > 1)
				{
					// Every unused id between two used ones shifts the later layers up by one.
					count += nodeLayer - lastNewId - 1;
				}
				layerAssignment.SetInt(nodes[i], nodeLayer - count);
				lastNewId = nodeLayer;
			}
			// The last id minus the total shift plus one gives the number of layers, 3 in the
			// example above.
			return lastNewId - count + 1;
		}

		// 
		// <summary>
		// Assign layers for nodes in the given graph using the layers specified by the graph. The layers must be specified
		// by providing a data provider using the key LAYER_ID_KEY. This provider must map nodes to integers.
		// The integer data values are interpreted as layer ids. The calculated layer numbers are compactified.
		// Edges pointing upwards are reversed and added to <code>reversedEdges</code>.
		// </summary>
		// <returns>the number of layers this hierarchic layerer used for assigning layers to nodes.
		// </returns>
		public virtual int CalculateLayering(LayoutGraph graph, INodeMap layerAssignment, EdgeList reversedEdges)
		{
			if (graph.Empty)
			{
				return 0;
			}
			IDataProvider layerIDs = graph.GetDataProvider(LAYER_ID_KEY);
			if (layerIDs == null)
			{
				throw new ArgumentException("Given graph does not yield LAYER_ID_KEY DataProvider");
			}
			int layerCount = this.AssignCompactLayers(graph, layerIDs, layerAssignment);
			reversedEdges.Splice(EdgeReverser.ReverseUpwardEdges(graph, layerAssignment));
			return layerCount;
		}
		public virtual void AssignLayers(LayoutGraph graph, ILayers layers, ILayoutDataProvider ldp)
		{
			new OldLayererWrapper(this).AssignLayers(graph, layers, ldp);
		}
	}
}
