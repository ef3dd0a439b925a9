using System;
namespace zaldaNia.jalsaTro.Algorithms
{
	
	/// <summary> 
	/// This ILayerer implementation provides the determination of the graph layers in the case that the layer
	/// for each Node is already contained in a data provider of the graph under a given key.
	/// </summary>
	/// <seealso cref="GivenLayersLayerer.LAYER_ID_KEY">
	/// </seealso>
	public class GivenLayersLayerer:ILayerer, IIncrementalLayerer
	{
		
		/// <summary> 
		/// The input data <see cref="IDataProvider"/> key for specifying the mapping of nodes to layers, i.e. the
		/// integer layer ids.
		/// </summary>
		public static readonly System.Object LAYER_ID_KEY = "y.layout.hierarchic.GivenLayersLayerer.LAYER_ID_KEY";
		
		/// <summary>
		/// Assigns consecutive layer indices to the nodes according to their layer ids and returns the number of layers.
		/// </summary>
		public virtual int AssignLayers(Graph graph, IDataProvider contentLayerIdDataMap, INodeDataAcceptor edgeLayers)
		{
			// Gaps between the given layer ids are removed. For example, ids 3,3,7,8 become layers
			// 0,0,1,2 and the method returns 3.
			if (!graph.IsEmpty)
			{
				Node[] nodeArray = graph.GetNodeArray();
				// Sorting by id lets one pass detect gaps; equal ids stay in the same layer.
				Comparers.Sort((Array) nodeArray, Comparers.CreateIntDataComparer(contentLayerIdDataMap));
				int layerID = contentLayerIdDataMap.GetInt(nodeArray[0]);
				int curLayerID = layerID;
				int minLayerID = layerID;
				for (int i = 0; i < nodeArray.Length; i++)
				{
					int nextLayerID = contentLayerIdDataMap.GetInt(nodeArray[i]);
					if ((nextLayerID - curLayerID) > 1)
					{
						// The offset grows by the size of each gap, so later nodes shift up by the
						// total gap seen so far.
						minLayerID += (nextLayerID - curLayerID) - 1;
					}
					curLayerID = nextLayerID;
					edgeLayers.SetInt(nodeArray[i], nextLayerID - minLayerID);
				}
				return curLayerID - minLayerID + 1;
			}
			else
			{
				return 0;
			}
		}
		
		public virtual int AssignNodeLayer(LayoutGraph graph, INodeMap layerMap, EdgeList reversedEdges)
		{
			if (graph.IsEmpty)
			{
				return 0;
			}
			IDataProvider layerIds = graph.GetDataProvider(LAYER_ID_KEY);
			if (layerIds == null)
			{
				throw new System.ArgumentException("Given graph does not yield LAYER_ID_KEY DataProvider");
			}
			int layerCount = AssignLayers(graph, layerIds, layerMap);
			// Edges whose given layers run upward are reported as reversed.
			reversedEdges.Splice(LayeringUtil.GetReversedEdges(graph, layerMap));
			return layerCount;
		}
		
		public virtual void AssignLayers(LayoutGraph graph, ILayers layers, ILayoutDataProvider layoutData)
		{
			new OldLayererWrapper(this).AssignLayers(graph, layers, layoutData);
		}
	}
}
