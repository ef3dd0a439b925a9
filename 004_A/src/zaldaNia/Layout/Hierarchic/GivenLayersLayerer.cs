/*
 * Takes node layers from integer ids the graph supplies under LayerIdDpKey and renumbers them from
 * 0 without gaps, then reverses back edges against those layers; AssignLayers passes the work
 * through a BfsLayerAssigner wrapping this instance.
 */
using System;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Util;
namespace zaldaNia.Layout.Hierarchic
{
	public class GivenLayersLayerer : INodeLayerAssigner, ILayerer
	{
		public static readonly NodeDpKey<int> LayerIdDpKey = new NodeDpKey<int>(typeof(GivenLayersLayerer), "LayerIdDpKey");

		public virtual int Normalize(Graph graph, IDataProvider layerId, IDataAcceptor normalizedLayerId)
		{
			if (graph.Empty)
			{
				return 0;
			}
			Node[] nodeArray = graph.GetNodeArray();
			ArraySorter.SortArrayWithComparer(nodeArray, Comparers.CreateIntDataComparer(layerId));
			int previousId;
			int shift = previousId = layerId.GetInt(nodeArray[0]);
			for (int i = 0; i < nodeArray.Length; i++)
			{
				int currentId = layerId.GetInt(nodeArray[i]);
				// Each gap between sorted ids adds to shift, so equal ids share a layer and the
				// lowest becomes 0: ids 3, 3, 5, 8 give shifts 3, 3, 4, 6 and layers 0, 0, 1, 2,
				// and the return is 8 - 6 + 1 = 3.
				if (currentId - previousId > 1)
				{
					shift += currentId - previousId - 1;
				}
				normalizedLayerId.SetInt(nodeArray[i], currentId - shift);
				previousId = currentId;
			}
			return previousId - shift + 1;
		}

		internal virtual int AssignNodeLayer(LayoutGraph graph, INodeMap layerID, EdgeList reversedEdges)
		{
			if (graph.Empty)
			{
				return 0;
			}
			IDataProvider dataProvider = graph.GetDataProvider(GivenLayersLayerer.LayerIdDpKey);
			if (dataProvider == null)
			{
				throw new System.ArgumentException("Given graph does not yield LAYER_ID_KEY DataProvider");
			}
			int result = this.Normalize(graph, dataProvider, layerID);
			// This must follow normalizing, because the back edges are found from the layers now
			// in layerID; the edges returned are spliced onto the caller's list.
			reversedEdges.Splice(BackEdgeReverser.ReverseBackEdges(graph, layerID));
			return result;
		}

		int INodeLayerAssigner.AssignNodeLayer(LayoutGraph graph, INodeMap layerID, EdgeList reversedEdges)
		{
			return this.AssignNodeLayer(graph, layerID, reversedEdges);
		}

		public virtual void AssignLayers(LayoutGraph graph, ILayers layers, ILayoutDataProvider layoutDataProvider)
		{
			new BfsLayerAssigner(this).AssignLayers(graph, layers, layoutDataProvider);
		}
	}
}
