/*
 * Orders the nodes within each layer of a hierarchic layout by their current x coordinates and
 * moves nodes onto their layer's vertical center, taking x for dummy nodes from the edge paths
 * they belong to. SequenceNodeLayers is the entry point. When layers contain group-bounds nodes
 * under an alternative group bounds provider, it first lays out those nodes with everything else
 * hidden. It then lays out the remaining nodes with temporary dummy nodes spanning the group's
 * width, and finally resequences all layers with the group's nodes kept together around the group
 * center. AssignCoordinates computes each layer's top, bottom and center, places every node by its
 * node data type, and sorts each layer by center x through GivenSequenceSequencer.
 * PrepareEdgePaths fills the edgePaths field, which GetPath, GetSourcePoint and GetTargetPoint
 * read and which is cleared after each AssignCoordinates pass.
 */
using System;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;

namespace zaldaNia.Layout.Hierarchic
{
	/// <summary>
	/// ISequencer implementation that determines the order of the nodes within a layer
	/// w.r.t to the x coordinates of the nodes. The x coordinates are adapted accordingly 
	/// after the sequencing. This means that the heuristic tries to keep the initial layout
	/// as good as possible w.r.t to the ordering of the nodes within a layer.
	/// </summary> 
	public class AsIsSequencer : ISequencer
	{
		/// <summary>
		/// Read from the graph's grouping data provider at the start of SequenceNodeLayers; used
		/// for parent-group lookups, group infos, alternative path edges and the final
		/// ApplyGroupLayerOrder call.
		/// </summary>
		private GroupHierarchy groupHierarchy;
		/// <summary>
		/// Fetched per SequenceNodeLayers call; most uses check it for null before calling into it.
		/// </summary>
		private RecursiveEdgeStage recursiveEdgeStage;
		/// <summary>
		/// Maps an edge to a YList of points that replaces the graph's own path of that edge in
		/// GetPath, GetSourcePoint and GetTargetPoint; filled by PrepareEdgePaths and set back to
		/// null at the end of every AssignCoordinates pass.
		/// </summary>
		private IEdgeMap edgePaths;
		private const double GroupDummyHeight = 4.0;
		private const double LayerOffset = 0.1;

		public virtual void SequenceNodeLayers(LayoutGraph graph, ILayers layers,
			ILayoutDataProvider layoutDataProvider, IItemFactory itemFactory)
		{
			// Must be set before anything else, since group bounds nodes, parent groups and group
			// infos below all come from this hierarchy.
			groupHierarchy = (GroupHierarchy) graph.GetDataProvider(HierarchicLayoutCore.GroupingSupportDpKey).Get(graph);
			recursiveEdgeStage = RecursiveEdgeStage.GetRecursiveEdgeStage(graph);
			bool hasGroupBoundsNodes = false;
			// When this provider is null the layer scan below is skipped, hasGroupBoundsNodes
			// stays false and the single-pass branch at the end runs.
			IDataProvider groupBoundsDP = graph.GetDataProvider(HierarchicLayout.AlternativeGroupBoundsDpKey);
			INodeMap groupBoundsNodes = groupHierarchy.ComputeGroupBoundsNodes(graph, layoutDataProvider,

				groupBoundsDP, null);
			GroupNodeInfo groupInfo = null;
			if (groupBoundsDP != null)
			{
				// For each layer holding a group-bounds node, walk up from that node's parent to
				// the nearest ancestor with alternative bounds; groupInfo keeps the group found
				// for the last such layer.
				for (int i = 0; i < layers.Size(); i++)
				{
					ListCell listCell;
					Node node = null;
					for (listCell = layers.GetLayer(i).List.FirstCell;
						listCell != null;
						listCell = listCell.Succ())
					{
						node = (Node) listCell.Info;
						if (groupBoundsNodes.GetBool(node))
						{
							break;
						}
					}

					// listCell is null here only when the inner loop ran to the end without
					// meeting a group-bounds node, so the layer is skipped.
					if (listCell == null)
					{
						continue;
					}

					hasGroupBoundsNodes = true;
					Node groupNode = groupHierarchy.GetParentGroup(node);
					while (groupBoundsDP.Get(groupNode) == null)
					{
						if (groupNode == null)
							break;
						groupNode = groupHierarchy.GetParentGroup(groupNode);
					}
					groupInfo = groupHierarchy.GetGroupInfo(groupNode);
				}
			}

			// Two passes: first only the group-bounds nodes are placed, then everything else is
			// placed around temporary dummies that occupy the group's width, so outside nodes do
			// not overlap the group.
			if (hasGroupBoundsNodes)
			{
				IDataMap layerIndices = Maps.CreateHashedDataMap();
				HierarchicLayoutCore.LayerList innerLayers = new HierarchicLayoutCore.LayerList(layoutDataProvider);
				// Nodes hidden here are restored by UnhideAll after the first pass; the same hider
				// is reused for the second pass.
				LayoutGraphHider layoutGraphHider = new LayoutGraphHider(graph);
				for (int l = 0; l < layers.Size(); )
				{
					ILayer layer = layers.GetLayer(l);
					ILayer innerLayer = null;
					for (ListCell listCell = layer.List.FirstCell; listCell != null; listCell = listCell.Succ())
					{
						Node node = (Node) listCell.Info;
						if (groupBoundsNodes.GetBool(node))
						{
							if (innerLayer == null)
							{
								// Inner layers are created only for layers that have group-bounds
								// nodes, so innerLayers contains no empty layers and its indices
								// differ from the original ones.
								innerLayer = innerLayers.Insert(LayerType.Normal, innerLayers.Size());
								layerIndices.SetInt(innerLayer, l);
							}
							innerLayer.Add(node);
						}
						else
						{
							layoutGraphHider.Hide(node);
						}
					}

					l++;
				}

				// Passing true makes PrepareEdgePaths clip alternative edge paths to the group's
				// clip bounds in this inner pass.
				this.AssignCoordinates(graph, innerLayers, layoutDataProvider, itemFactory, true);
				layoutGraphHider.UnhideAll();
				NodeList dummyNodes = new NodeList();
				// The group's alternative bounds give every dummy its x and width, and their top
				// seeds lastTop for empty layers.
				YRectangle groupBounds = groupInfo.AlternativeBounds;
				double lastTop = groupBounds.OriginY;
				HierarchicLayoutCore.LayerList outerLayers = new HierarchicLayoutCore.LayerList(layoutDataProvider);
				// State carried from one layer to the next to place the dummy of a layer that has
				// no normal nodes.
				bool previousEmpty = true;
				double previousMaxY = 0.0;
				for (int l = 0; l < layers.Size(); l++)
				{
					ILayer layer = layers.GetLayer(l);
					ILayer outerLayer = outerLayers.Insert(LayerType.Normal, outerLayers.Size());
					bool noNormalNodes = true;
					// Starting at the extremes lets the first normal node set both values; if a
					// layer has no normal node they stay extreme and noNormalNodes stays true.
					double minY = 1.7976931348623157E+308;
					double maxY = double.MinValue;
					ListCell listCell;
					for (listCell = layer.List.FirstCell; listCell != null; listCell = listCell.Succ())
					{
						Node node = (Node) listCell.Info;
						if (groupBoundsNodes.GetBool(node))
						{
							// Group-bounds nodes were positioned by the first pass, so they are
							// hidden while the outer nodes are placed.
							layoutGraphHider.Hide(node);
						}
						else
						{
							if (layoutDataProvider.GetNodeData(node).Type == NodeDataType.Normal)
							{
								noNormalNodes = false;
								minY = Math.Min(minY, graph.GetY(node));
								maxY = Math.Max(maxY, graph.GetY(node) + graph.GetHeight(node));
							}

							outerLayer.Add(node);
						}
					}

					// Each layer the group spans gets one dummy node as wide as the group bounds
					// and 4 units tall, so the outer pass sees the group's horizontal extent in
					// every spanned layer.
					if (l >= groupInfo.FirstLayer.Index &&
					    l <= groupInfo.LastLayer.Index)
					{
						Node dummyNode;
						dummyNode = graph.CreateNode();
						dummyNodes.Add(dummyNode);
						INodeData nodeData = itemFactory.CreateNormalNodeData(dummyNode);
						// The dummy's node data is set to the group's parent group when its data
						// object allows writing.
						if (nodeData is INodeDataWriter)
						{
							((INodeDataWriter) nodeData).SetNode(groupHierarchy.GetParentGroup(
								groupInfo.GroupNode));
						}

						// In the group's first layer the dummy sits at the smaller of the group's
						// top y and the layer's topmost normal node y.
						if (l == groupInfo.FirstLayer.Index)
						{
							graph.SetLocation(dummyNode, groupBounds.X,
								Math.Min(groupBounds.Y, minY));
						}
						else
						{
							double dummyY;
							// In a layer without normal nodes the dummy reuses lastTop when the
							// previous layer was empty too, since previousMaxY then still holds
							// double.MinValue; otherwise it sits 0.1 below the previous layer's
							// lowest bottom, e.g. previousMaxY 80 gives 80.1.
							if (noNormalNodes)
							{
								if (previousEmpty)
								{
									dummyY = lastTop;
								}
								else
								{
									dummyY = previousMaxY + 0.1;
									lastTop = dummyY;
								}
							}
							else
							{
								// With normal nodes the dummy aligns with the topmost of them, and
								// that y becomes lastTop for later empty layers.
								dummyY = minY;
								lastTop = dummyY;
							}

							graph.SetLocation(dummyNode, groupBounds.X, dummyY);
						}

						graph.SetSize(dummyNode, groupBounds.Width, 4.0);
						outerLayer.Add(dummyNode);
					}

					// Updated for every layer, including layers outside the group's span, so the
					// next layer always sees its direct predecessor.
					previousEmpty = noNormalNodes;
					previousMaxY = maxY;
				}

				this.AssignCoordinates(graph, outerLayers, layoutDataProvider, itemFactory, false);
				layoutGraphHider.UnhideAll();
				// The dummies only serve the outer pass and are removed from the graph before the
				// final resequencing.
				INodeCursor nodeCursor = dummyNodes.Nodes();
				while (nodeCursor.Ok)
				{
					Node node = nodeCursor.Node;
					graph.RemoveNode(node);
					nodeCursor.Next();
				}

				// The two passes added the nodes to temporary layer lists, so each node's layer
				// data is pointed back at its original layer before the original layers are
				// sorted.
				for (int l = 0; l < layers.Size(); l++)
				{
					ILayer layer = layers.GetLayer(l);
					for (ListCell listCell = layer.List.FirstCell;
						listCell != null;
						listCell = listCell.Succ())
					{
						Node node = (Node) listCell.Info;
						((INodeDataWriter) layoutDataProvider.GetNodeData(node)).SetLayer(layer);
					}
				}

				// Each original layer is sorted with NodeCenterXComparer, which compares
				// group-bounds nodes against outside nodes as if they sat at groupCenterX, keeping
				// the group's nodes together.
				double groupCenterX = groupBounds.X + groupBounds.Width * 0.5;
				GivenSequenceSequencer givenSequenceSequencer = new GivenSequenceSequencer(null);
				System.Collections.Generic.IComparer<object> sequenceComparer =
					new AsIsSequencer.NodeCenterXComparer(groupBoundsNodes, graph, groupCenterX);
				givenSequenceSequencer.SequenceComparer = sequenceComparer;
				givenSequenceSequencer.SequenceNodeLayers(graph, layers, layoutDataProvider, itemFactory);
			}
			else
			{
				// Without group-bounds nodes one pass over the original layers is enough.
				this.AssignCoordinates(graph, layers, layoutDataProvider, itemFactory, false);
			}

			// Runs on both branches after the layers have been sequenced.
			groupHierarchy.ApplyGroupLayerOrder(layers);
		}

		/// <summary>
		/// Places every node of the given layers and then sorts each layer by center x. Non-normal
		/// nodes are moved to their layer's center y and given an x derived from edge paths; normal
		/// nodes keep their position unless they have alternative group bounds. Recursive-edge
		/// dummies whose x cannot be decided yet are collected in pendingNodes and receive x later
		/// via PropagateCenterX.
		/// </summary>
		private void AssignCoordinates(LayoutGraph graph, ILayers layers,
			ILayoutDataProvider layoutDataProvider, IItemFactory itemFactory, bool clipAlternativePaths)
		{
			IDataProvider groupBoundsDP = graph.GetDataProvider(HierarchicLayout.AlternativeGroupBoundsDpKey);
			IDataProvider edgePathsDP = graph.GetDataProvider(HierarchicLayout.AlternativeEdgePathDpKey);
			int layerCount = layers.Size();
			// Tops start at double.MaxValue and bottoms at double.MinValue so the min and max
			// updates below work; layers holding no normal or group-edge proxy node keep these
			// values and are filled in afterwards.
			double[] layerTops = new double[layerCount];
			double[] layerBottoms = new double[layerCount];
			ArrayUtilities.FillDoubles(layerTops, 1.7976931348623157E+308);
			ArrayUtilities.FillDoubles(layerBottoms, double.MinValue);
			for (int i = 0; i < layerCount; i++)
			{
				for (ListCell listCell = layers.GetLayer(i).List.FirstCell;
					listCell != null;
					listCell = listCell.Succ())
				{
					Node node = (Node) listCell.Info;
					INodeData nodeData = layoutDataProvider.GetNodeData(node);
					if (nodeData.Type == NodeDataType.Normal ||
					    nodeData.Type == NodeDataType.ProxyForEdgeAtGroup)
					{
						// Alternative group bounds, when given for the node, take the place of its
						// own bounding box.
						YRectangle ep = GetNodeBounds(node, graph, groupBoundsDP);
						double height = ep.Height;
						double top = ep.Y;
						double bottom = top + height;
						if (layerBottoms[i] < bottom)
						{
							layerBottoms[i] = bottom;
						}

						if (layerTops[i] > top)
						{
							layerTops[i] = top;
						}
					}
				}
			}

			// Missing tops are filled from the layer above: the first layer uses its own bottom
			// minus 1, others the previous bottom plus 1 (e.g. 50 gives 51), or the previous top
			// plus 1 when that bottom is also unset. This runs before bottoms are filled, so it
			// sees only measured bottoms.
			for (int i = 0; i < layerCount; i++)
			{
				if (layerTops[i] == 1.7976931348623157E+308)
				{
					if (i < 1)
					{
						layerTops[i] = layerBottoms[i] - 1.0;
					}
					else if (layerBottoms[i - 1] != double.MinValue)
					{
						layerTops[i] = layerBottoms[i - 1] + 1.0;
					}
					else
					{
						layerTops[i] = layerTops[i - 1] + 1.0;
					}
				}
			}

			// Missing bottoms are filled walking upward so layerTops[i + 1] is already final: a
			// bottom takes the next layer's top, or the layer's own top plus 1 for the last layer.
			for (int i = layerCount - 1; i >= 0; i--)
			{
				if (layerBottoms[i] == double.MinValue)
				{
					if (i < layerCount - 1)
					{
						layerBottoms[i] = layerTops[i + 1];
					}
					else
					{
						layerBottoms[i] = layerTops[i] + 1.0;
					}
				}
			}

			// Ordinary layers are centered between their own top and bottom. Group node layers sit
			// in the gap between the neighbouring ordinary layers, with a source and target pair
			// sharing it: previous bottom 100 and next top 140 put the source layer at (300 + 140)
			// / 4 = 110 and the target layer at (100 + 420) / 4 = 130, while a lone one sits at
			// 120.
			double[] layerCenters = new double[layerCount];
			for (int i = 0; i < layerCount; i++)
			{
				ILayer layer = layers.GetLayer(i);
				if (layer.Type == LayerType.SourceGroupNodes)
				{
					if (layers.GetLayer(i + 1).Type == LayerType.TargetGroupNodes)
					{
						layerCenters[i] = (layerBottoms[i - 1] * 3.0 + layerTops[i + 2]) * 0.25;
					}
					else
					{
						layerCenters[i] = (layerBottoms[i - 1] + layerTops[i + 1]) * 0.5;
					}
				}
				else if (layer.Type == LayerType.TargetGroupNodes)
				{
					if (layers.GetLayer(i - 1).Type == LayerType.SourceGroupNodes)
					{
						layerCenters[i] = (layerBottoms[i - 2] + layerTops[i + 1] * 3.0) * 0.25;
					}
					else
					{
						layerCenters[i] = (layerBottoms[i - 1] + layerTops[i + 1]) * 0.5;
					}
				}
				else
				{
					layerCenters[i] = (layerTops[i] + layerBottoms[i]) * 0.5;
				}
			}

			// Must run before placement, because GetPath, GetSourcePoint and GetTargetPoint used
			// below read the edgePaths it fills.
			this.PrepareEdgePaths(graph, layoutDataProvider, layerTops, layerBottoms,
				layers, clipAlternativePaths);
			// processedNodes holds nodes already placed together with another node, so the layer
			// loop skips them when it reaches them; pendingNodes holds recursive-edge dummies that
			// still need an x.
			HashSet processedNodes = new HashSet();
			HashSet pendingNodes = new HashSet();
			for (int layerIndex = 0; layerIndex < layerCount; layerIndex++)
			{
				ILayer layer = layers.GetLayer(layerIndex);
				int nextLayer;
				int previousLayer;
				// previousLayer and nextLayer step over the paired group node layer so that they
				// always refer to the ordinary layers used for layerCenters.
				if (layer.Type == LayerType.SourceGroupNodes)
				{
					previousLayer = layerIndex - 1;
					if (layers.GetLayer(layerIndex + 1).Type == LayerType.TargetGroupNodes)
					{
						nextLayer = layerIndex + 2;
					}
					else
					{
						nextLayer = layerIndex + 1;
					}
				}
				else if (layer.Type == LayerType.TargetGroupNodes)
				{
					nextLayer = layerIndex + 1;
					if (layers.GetLayer(layerIndex - 1).Type == LayerType.SourceGroupNodes)
					{
						previousLayer = layerIndex - 2;
					}
					else
					{
						previousLayer = layerIndex - 1;
					}
				}
				else
				{
					previousLayer = layerIndex - 1;
					nextLayer = layerIndex + 1;
				}

				double yPos = layerCenters[layerIndex];
				for (ListCell layerCell = layer.List.FirstCell; layerCell != null; layerCell = layerCell.Succ())
				{
					Node node = (Node) layerCell.Info;
					if (!processedNodes.Contains(node))
					{
						INodeData nodeData = layoutDataProvider.GetNodeData(node);
						double centerX = graph.GetCenterX(node);
						byte type = (byte) nodeData.Type;
						switch (type)
						{
							// x is the average, over all incoming edges, of where each edge's path
							// crosses yPos between the path start and the next layer's top; the
							// associated edge is followed up to two levels to reach the edge that
							// carries the path. E.g. crossings at 10 and 30 give 20.
							case (byte) NodeDataType.SourceGroupNode:
							{
								centerX = 0.0;
								for (Edge inEdge = node.FirstInEdge; inEdge != null; inEdge = inEdge.NextInEdge)
								{
									Edge pathEdge = layoutDataProvider.GetEdgeData(inEdge).AssociatedEdge;
									IEdgeData pathEdgeData = layoutDataProvider.GetEdgeData(pathEdge);
									if (pathEdgeData != null && pathEdgeData.AssociatedEdge != null)
									{
										pathEdge = pathEdgeData.AssociatedEdge;
									}

									YList pointList = this.GetPath(graph, pathEdge);
									centerX += InterpolateXOnPath(pointList, ((YPoint) pointList.First).Y,
										layerTops[nextLayer], yPos);
								}

								centerX /= node.InDegree;
								graph.SetCenter(node, centerX, yPos);
								break;
							}
							// Mirror of the source group case, averaging over outgoing edges
							// between the previous layer's bottom and each path's end.
							case (byte) NodeDataType.TargetGroupNode:
							{
								centerX = 0.0;
								for (Edge outEdge = node.FirstOutEdge; outEdge != null; outEdge = outEdge.NextOutEdge)
								{
									Edge pathEdge = layoutDataProvider.GetEdgeData(outEdge).AssociatedEdge;
									IEdgeData pathEdgeData = layoutDataProvider.GetEdgeData(pathEdge);
									if (pathEdgeData != null && pathEdgeData.AssociatedEdge != null)
									{
										pathEdge = pathEdgeData.AssociatedEdge;
									}

									YList pointList = this.GetPath(graph, pathEdge);
									centerX += InterpolateXOnPath(pointList, layerBottoms[previousLayer],
										((YPoint) pointList.Last).Y, yPos);
								}

								centerX /= node.OutDegree;
								graph.SetCenter(node, centerX, yPos);
								break;
							}
							// The path is the edge's bends plus its end points, with the start
							// taken from the same-layer edge unless an alternative path exists.
							// Scanning backward from the end, the first point above both the start
							// point and yPos begins the segment, which ends at its successor; with
							// no such point the segment runs from the first to the last point of
							// the path.
							case (byte) NodeDataType.SourceBackLoopProxy:
							{
								Edge edge = nodeData.AssociatedEdge;
								IEdgeData edgeData = layoutDataProvider.GetEdgeData(edge);
								if (edgeData.AssociatedEdge != null)
								{
									edge = edgeData.AssociatedEdge;
								}

								YList path = this.GetInnerPath(graph, edge);
								Edge sameLayerEdge = (Edge) nodeData.FirstSameLayerEdgeCell.Info;
								bool hasAlternativePath = edgePathsDP != null && edgePathsDP.Get(edge) != null;
								path.AddFirst(this.GetSourcePoint(graph, hasAlternativePath ? edge : sameLayerEdge));
								path.AddLast(this.GetTargetPoint(graph, edge));
								YPoint segmentEnd = (YPoint) path.Last;
								YPoint segmentStart = (YPoint) path.First;
								ListCell listCell = path.LastCell.Pred();
								while (listCell != null)
								{
									YPoint point = (YPoint) listCell.Info;
									if (point.Y < segmentStart.Y && !(point.Y >= yPos))
									{
										segmentStart = point;
										segmentEnd = (YPoint) listCell.Succ().Info;
										break;
									}

									listCell = listCell.Pred();
								}

								// Linear interpolation at yPos, e.g. segment (0,0) to (20,40) and
								// yPos 10 give x 5; a horizontal segment gives its midpoint
								// instead.
								if (segmentEnd.Y != segmentStart.Y)
								{
									centerX = segmentStart.X +
									          (segmentEnd.X - segmentStart.X) * ((yPos -
									                                              segmentStart.Y) /
									                                             (segmentEnd.Y - segmentStart.Y));
								}
								else
								{
									centerX = (segmentStart.X + segmentEnd.X) * 0.5;
								}

								graph.SetCenter(node, centerX, yPos);
								break;
							}
							// Mirror of the source back-loop case: scanning forward from the
							// second point, the first point below both the end point and yPos ends
							// the segment, which starts at its predecessor.
							case (byte) NodeDataType.TargetBackLoopProxy:
							{
								Edge edge = nodeData.AssociatedEdge;
								IEdgeData edgeData = layoutDataProvider.GetEdgeData(edge);
								if (edgeData.AssociatedEdge != null)
								{
									edge = edgeData.AssociatedEdge;
								}

								YList path = this.GetInnerPath(graph, edge);
								Edge sameLayerEdge = (Edge) nodeData.FirstSameLayerEdgeCell.Info;
								bool hasAlternativePath = edgePathsDP != null && edgePathsDP.Get(edge) != null;
								path.AddLast(this.GetTargetPoint(graph, hasAlternativePath ? edge : sameLayerEdge));
								path.AddFirst(this.GetSourcePoint(graph, edge));
								YPoint segmentEnd = (YPoint) path.Last;
								YPoint segmentStart = (YPoint) path.First;
								ListCell listCell = path.FirstCell.Succ();
								while (listCell != null)
								{
									YPoint point = (YPoint) listCell.Info;
									if (point.Y > segmentEnd.Y && !(point.Y <= yPos))
									{
										segmentStart = (YPoint) listCell.Pred().Info;
										segmentEnd = point;
										break;
									}

									listCell = listCell.Succ();
								}

								if (segmentEnd.Y != segmentStart.Y)
								{
									centerX = segmentStart.X +
									          (segmentEnd.X - segmentStart.X) * ((yPos -
									                                              segmentStart.Y) /
									                                             (segmentEnd.Y - segmentStart.Y));
								}
								else
								{
									centerX = (segmentStart.X + segmentEnd.X) * 0.5;
								}

								graph.SetCenter(node, centerX, yPos);
								break;
							}
							// upward holds when the source port is at north or the target port at
							// south. The edge's bends are extended with the outer end points of
							// the two same-layer edges, ordered by which one reaches the edge's
							// source. Then the node takes the x where the first segment running in
							// the upward direction that spans the middle y of the two ends crosses
							// yPos.
							case (byte) NodeDataType.SameLayerCenterNode:
							{
								Edge edge = nodeData.AssociatedEdge;
								PortConstraint srcPortCons = layoutDataProvider.GetEdgeData(edge)
									.SourcePortConstraint;
								PortConstraint tgtPortCons = layoutDataProvider.GetEdgeData(edge)
									.TargetPortConstraint;
								bool upward = srcPortCons != null && srcPortCons.AtNorth ||
								              tgtPortCons != null && tgtPortCons.AtSouth;
								YList pointList = graph.GetPointList(edge);
								Edge firstSameLayerEdge = (Edge) nodeData.FirstSameLayerEdgeCell.Info;
								Edge secondSameLayerEdge = (Edge) nodeData.FirstSameLayerEdgeCell.Succ().Info;
								if (firstSameLayerEdge.Opposite(node) == edge.Source)
								{
									pointList.AddFirst(graph.GetSourcePointAbs(firstSameLayerEdge));
									pointList.AddLast(graph.GetTargetPointAbs(secondSameLayerEdge));
								}
								else
								{
									pointList.AddFirst(graph.GetSourcePointAbs(secondSameLayerEdge));
									pointList.AddLast(graph.GetTargetPointAbs(firstSameLayerEdge));
								}

								YPoint lower = (YPoint) pointList.First;
								YPoint upper = (YPoint) pointList.Last;
								double middleY = (lower.Y + upper.Y) * 0.5;
								ListCell listCell = pointList.FirstCell.Succ();
								while (listCell != null)
								{
									YPoint previous = (YPoint) listCell.Pred().Info;
									YPoint current = (YPoint) listCell.Info;
									// Only segments whose direction matches upward are considered;
									// with upward false these are segments whose y does not
									// increase.
									if (upward == current.Y > previous.Y)
									{
										lower = current.Y < previous.Y
											? current
											: previous;
										upper = current.Y > previous.Y
											? current
											: previous;
										if (lower.Y < middleY && upper.Y >= middleY)
										{
											break;
										}
									}

									listCell = listCell.Succ();
								}

								// If no segment was found, lower and upper can still be the two
								// ends; a zero height falls back to the midpoint of the first and
								// last points.
								if (upper.Y - lower.Y != 0.0)
								{
									centerX = lower.X + (upper.X - lower.X) *
									          ((yPos - lower.Y) /
									           (upper.Y - lower.Y));
								}
								else
								{
									centerX = (((YPoint) pointList.First).X +
									           ((YPoint) pointList.Last).X) * 0.5;
								}

								graph.SetCenter(node, centerX, yPos);
								break;
							}
							// Bends of recursive edges are collected with the other bends of the
							// same original edge in this layer and placed together by side; all
							// other bends take the x where their edge's path crosses yPos between
							// this layer's top and bottom.
							case (byte) NodeDataType.Bend:
							{
								Edge bendEdge = nodeData.AssociatedEdge;
								IEdgeData bendEdgeData = layoutDataProvider.GetEdgeData(bendEdge);
								INodeData sourceData = layoutDataProvider.GetNodeData(bendEdge.Source);
								INodeData targetData = layoutDataProvider.GetNodeData(bendEdge.Target);
								YPoint sourcePoint = null;
								YPoint targetPoint = null;
								bool isRecursive = false;
								bool usePathPlacement = false;
								Node sourceSideNode = null;
								Node middleNode = null;
								Node targetSideNode = null;
								if (bendEdgeData != null && bendEdgeData.AssociatedEdge != null)
								{
									// The original edge is reached by following associated-edge
									// links until they end or point back to themselves.
									Edge originalEdge = GetOriginalEdge(layoutDataProvider, nodeData);
									isRecursive = (recursiveEdgeStage != null && recursiveEdgeStage.IsRecursiveDummyEdge(originalEdge));
									if (isRecursive)
									{
										bendEdge = originalEdge;
										sourcePoint = this.GetSourcePoint(graph, bendEdge);
										targetPoint = this.GetTargetPoint(graph, bendEdge);
										int edgeStyle = recursiveEdgeStage.GetEdgeStyle(originalEdge);
										// For edge styles 4 and 5 the bend is placed along the
										// path like an ordinary bend; for other styles all
										// same-layer bends of the edge are placed together.
										if (edgeStyle != 4 && edgeStyle != 5)
										{
											NodeList bendNodes = GetBendNodesOfEdge(layer, originalEdge,
												layoutDataProvider);
											// One to three bend nodes of the edge are expected in
											// this layer; any other count throws.
											if (bendNodes.IsEmpty() || bendNodes.Count > 3)
											{
												throw new InvalidOperationException(
													"Zero or > 3 bend nodes of the edge in the same layer!");
											}

											INodeCursor nodeCursor = bendNodes.Nodes();
											while (nodeCursor.Ok)
											{
												Node bendNode = nodeCursor.Node;
												Edge associatedEdge =
													layoutDataProvider.GetNodeData(bendNode).AssociatedEdge;
												INodeData associatedSourceData = layoutDataProvider.GetNodeData(
													associatedEdge.Source);
												INodeData associatedTargetData =
													layoutDataProvider.GetNodeData(associatedEdge.Target);
												byte sourceType = (byte) associatedSourceData.Type;
												byte targetType = (byte) associatedTargetData.Type;
												// The side comes from a recursive-edge dummy at
												// either end of the bend's edge: 0 is source side, 1
												// target side, and any other value, including the -1
												// left when no dummy end exists and more than one
												// bend is present, goes to the middle slot.
												int side = -1;
												if (sourceType == (byte) NodeDataType.RecursiveEdgeDummy)
												{
													side = ((NodeDataTypes.RecursiveEdgeDummyNodeData) associatedSourceData).GetSide();
												}
												else if (targetType == (byte) NodeDataType.RecursiveEdgeDummy)
												{
													side = ((NodeDataTypes.RecursiveEdgeDummyNodeData) associatedTargetData).GetSide();
												}
												else if (bendNodes.Count == 1)
												{
													side = 2;
												}

												if (side == 0)
												{
													sourceSideNode = bendNode;
												}
												else if (side == 1)
												{
													targetSideNode = bendNode;
												}
												else
												{
													middleNode = bendNode;
												}

												// The collected bends are placed through the current
												// node, so they are marked to be skipped when the
												// layer loop reaches them.
												processedNodes.TryAdd(bendNode);
												nodeCursor.Next();
											}
										}
										else
										{
											usePathPlacement = true;
											processedNodes.TryAdd(node);
										}
									}
								}

								// With exactly one slot filled the node falls through to
								// PlaceRecursiveDummy further down; with all three filled
								// PlaceThreeDummies runs, otherwise PlaceTwoDummies, and continue
								// moves on to the next node of the layer.
								if (isRecursive && !usePathPlacement)
								{
									bool singleNode = middleNode != null && sourceSideNode == null && targetSideNode == null ||
									                  sourceSideNode != null && middleNode == null && targetSideNode == null ||
									                  targetSideNode != null && middleNode == null && sourceSideNode == null;
									if (!singleNode)
									{
										if (sourceSideNode != null && targetSideNode != null && middleNode != null)
										{
											this.PlaceThreeDummies(graph, layoutDataProvider, layerTops[layerIndex],
												layerBottoms[layerIndex], yPos,
												this.GetPath(graph, bendEdge), sourceSideNode, middleNode, targetSideNode,
												pendingNodes,
												bendEdge);
											continue;
										}

										this.PlaceTwoDummies(graph, layoutDataProvider, layerIndex, layerTops[layerIndex],
											layerBottoms[layerIndex], yPos, pendingNodes, bendEdge, sourceSideNode, middleNode,
											targetSideNode);
										continue;
									}
								}

								if (!isRecursive || usePathPlacement)
								{
									Node source = bendEdge.Source;
									Node target = bendEdge.Target;
									// When the interconnector has no associated edge, the source's
									// in-edges and then the target's out-edges are searched for
									// one whose associated edge runs between the same groups as
									// the bend's two end nodes.
									if (bendEdgeData.Type == EdgeDataType.GroupNodeInterconnector)
									{
										Edge interconnectedEdge = bendEdgeData.AssociatedEdge;
										if (interconnectedEdge == null)
										{
											Edge candidate = bendEdge.Source.FirstInEdge;
											interconnectedEdge = layoutDataProvider.GetEdgeData(candidate).AssociatedEdge;
											IEdgeData candidateData = layoutDataProvider.GetEdgeData(interconnectedEdge);
											while (candidate != null)
											{
												if (sourceData.GroupId.Equals(candidateData.SourceGroup) &&
												    targetData.GroupId.Equals(candidateData.TargetGroup))
												{
													break;
												}

												candidate = candidate.NextInEdge;
												if (candidate != null)
												{
													interconnectedEdge = layoutDataProvider.GetEdgeData(candidate)
														.AssociatedEdge;
													candidateData = layoutDataProvider.GetEdgeData(interconnectedEdge);
												}
											}

											if (candidate == null)
											{
												candidate = bendEdge.Target.FirstOutEdge;
												interconnectedEdge = layoutDataProvider.GetEdgeData(candidate).AssociatedEdge;
												candidateData = layoutDataProvider.GetEdgeData(interconnectedEdge);
												while (candidate != null)
												{
													if (sourceData.GroupId.Equals(candidateData.SourceGroup) &&
													    targetData.GroupId.Equals(candidateData.TargetGroup))
													{
														break;
													}

													candidate = candidate.NextOutEdge;
													interconnectedEdge = layoutDataProvider.GetEdgeData(candidate)
														.AssociatedEdge;
													candidateData = layoutDataProvider.GetEdgeData(interconnectedEdge);
												}
											}
										}

										// The bend is placed on the interconnected edge's path,
										// using that edge's own end points.
										source = bendEdge.Source;
										target = bendEdge.Target;
										bendEdge = interconnectedEdge;
										sourcePoint = this.GetSourcePoint(graph, bendEdge);
										targetPoint = this.GetTargetPoint(graph, bendEdge);
									}
									else
									{
										// When an end of the bend edge is a group node dummy, the
										// path comes from the associated edge and the point at
										// that end from its path; for recursive bends the real end
										// is read from the bend node's own associated edge.
										if (sourceData.Type == NodeDataType.SourceGroupNode ||
										    sourceData.Type == NodeDataType.TargetGroupNode)
										{
											if (isRecursive)
											{
												source = nodeData.AssociatedEdge.Source;
											}
											else
											{
												source = bendEdge.Source;
												bendEdge = layoutDataProvider.GetEdgeData(bendEdge)
													.AssociatedEdge;
											}

											target = bendEdge.Target;
											sourcePoint = this.GetSourcePoint(graph, bendEdge);
										}

										if (targetData.Type == NodeDataType.SourceGroupNode ||
										    targetData.Type == NodeDataType.TargetGroupNode)
										{
											if (isRecursive)
											{
												target = nodeData.AssociatedEdge.Target;
											}
											else
											{
												target = bendEdge.Target;
												bendEdge = layoutDataProvider.GetEdgeData(bendEdge)
													.AssociatedEdge;
											}

											source = bendEdge.Source;
											targetPoint = this.GetTargetPoint(graph, bendEdge);
										}
									}

									// The path is the edge's bends plus a start and an end: a
									// known end point, else one from an alternative path, else one
									// found by walking the dummy chain.
									YList path = this.GetInnerPath(graph, bendEdge);
									if (sourcePoint != null)
									{
										path.AddFirst(sourcePoint);
									}
									else if (edgePathsDP != null && edgePathsDP.Get(bendEdge) != null)
									{
										path.AddFirst(this.GetSourcePoint(graph, bendEdge));
									}
									else
									{
										// Walks upward along first in-edges from this node until
										// an edge coming from source is found, whose source point
										// starts the path; if the chain ends first, a group-edge
										// proxy source contributes its center.
										Edge inEdge = node.FirstInEdge;
										while (inEdge != null)
										{
											if (inEdge.Source == source)
											{
												break;
											}

											inEdge = inEdge.Source.FirstInEdge;
										}

										if (inEdge != null)
										{
											path.AddFirst(graph.GetSourcePointAbs(inEdge));
										}
										else if (sourceData.Type == NodeDataType.ProxyForEdgeAtGroup)
										{
											path.AddFirst(graph.GetCenter(bendEdge.Source));
										}
									}

									if (targetPoint != null)
									{
										path.AddLast(targetPoint);
									}
									else if (edgePathsDP != null && edgePathsDP.Get(bendEdge) != null)
									{
										path.AddLast(this.GetTargetPoint(graph, bendEdge));
									}
									else
									{
										// Mirror of the in-edge walk, following first out-edges
										// downward until an edge reaching target is found.
										Edge outEdge = node.FirstOutEdge;
										while (outEdge != null)
										{
											if (outEdge.Target == target)
											{
												break;
											}

											outEdge = outEdge.Target.FirstOutEdge;
										}

										if (outEdge != null)
										{
											path.AddLast(graph.GetTargetPointAbs(outEdge));
										}
										else if (targetData.Type == NodeDataType.ProxyForEdgeAtGroup)
										{
											path.AddLast(graph.GetCenter(bendEdge.Target));
										}
									}

									// x is read where the completed path crosses yPos, searching
									// only between this layer's top and bottom.
									double pathCenterX =
										InterpolateXOnPath(path, layerTops[layerIndex], layerBottoms[layerIndex], yPos);
									graph.SetCenter(node, pathCenterX, yPos);
								}
								else
								{
									// side is 0 when a source-side bend was found, 1 when only a
									// target-side one was, and 2 otherwise.
									sbyte side = (sbyte) ((sourceSideNode != null) ? 0 : ((targetSideNode != null) ? 1 : 2));
									this.PlaceRecursiveDummy(graph, layoutDataProvider, node, side,
										bendEdge, layerTops[layerIndex], layerBottoms[layerIndex], yPos, pendingNodes);
								}

								break;
							}
							// A group begin node is centered on the left edge of its group's
							// alternative bounds, and a group end node below on the right edge.
							case (byte) NodeDataType.GroupBegin:
							{
								GroupNodeInfo groupInfo = groupHierarchy.GetGroupInfo(
									nodeData.GroupNode);
								graph.SetCenter(node, groupInfo.AlternativeBounds.OriginX,
									yPos);
								break;
							}
							case (byte) NodeDataType.GroupEnd:
							{
								GroupNodeInfo groupInfo = groupHierarchy.GetGroupInfo(
									nodeData.GroupNode);
								graph.SetCenter(node,
									groupInfo.AlternativeBounds.OriginX +
									groupInfo.AlternativeBounds.WidthValue, yPos);
								break;
							}
							// When the first same-layer edge leads to another recursive-edge dummy
							// still in the graph, both are sorted into slots by side and placed
							// together by PlaceTwoDummies, with the neighbour marked as processed;
							// otherwise the node is placed alone.
							case (byte) NodeDataType.RecursiveEdgeDummy:
							{
								Node recursiveNeighbour = null;
								ListCell firstSameLayerEdgeCell = nodeData.FirstSameLayerEdgeCell;
								if (firstSameLayerEdgeCell != null)
								{
									recursiveNeighbour = ((Edge) firstSameLayerEdgeCell.Info).Opposite(node);
								}

								Edge associatedEdge =
									layoutDataProvider.GetNodeData(node).AssociatedEdge;
								if (recursiveNeighbour != null &&
								    graph.Contains(recursiveNeighbour) &&
								    layoutDataProvider.GetNodeData(recursiveNeighbour).Type ==
								    NodeDataType.RecursiveEdgeDummy)
								{
									Node sourceSideNode = null;
									Node targetSideNode = null;
									Node middleNode = null;
									switch (((NodeDataTypes.RecursiveEdgeDummyNodeData) layoutDataProvider.GetNodeData(node))
										.GetSide())
									{
										case 0:
											sourceSideNode = node;
											break;
										case 1:
											targetSideNode = node;
											break;
										default:
											middleNode = node;
											break;
									}

									switch (((NodeDataTypes.RecursiveEdgeDummyNodeData) layoutDataProvider.GetNodeData(
											recursiveNeighbour))
										.GetSide())
									{
										case 0:
											sourceSideNode = recursiveNeighbour;
											break;
										case 1:
											targetSideNode = recursiveNeighbour;
											break;
										default:
											middleNode = recursiveNeighbour;
											break;
									}

									processedNodes.TryAdd(recursiveNeighbour);
									this.PlaceTwoDummies(graph, layoutDataProvider, layerIndex, layerTops[layerIndex],
										layerBottoms[layerIndex], yPos, pendingNodes, associatedEdge, sourceSideNode, middleNode,
										targetSideNode);
								}
								else
								{
									sbyte side = ((NodeDataTypes.RecursiveEdgeDummyNodeData) layoutDataProvider
										.GetNodeData(node))
										.GetSide();
									this.PlaceRecursiveDummy(graph, layoutDataProvider, node, side,
										associatedEdge, layerTops[layerIndex], layerBottoms[layerIndex], yPos, pendingNodes);
								}

								break;
							}
							// For a proxy on a recursive dummy edge whose predecessor is pending,
							// the predecessor chain gets the x of the edge's end point at this
							// proxy.
							case (byte) NodeDataType.ProxyForEdgeAtGroup:
							{
								if (node.FirstInEdge != null && !pendingNodes.IsFixedSize())
								{
									Edge associatedEdge = nodeData.AssociatedEdge;
									if (recursiveEdgeStage != null && recursiveEdgeStage.IsRecursiveDummyEdge(associatedEdge))
									{
										Node predecessor = node.FirstInEdge.Source;
										if (pendingNodes.Contains(predecessor))
										{
											YPoint endPoint = (node == associatedEdge.Source)
												? this.GetSourcePoint(graph, associatedEdge)
												: this.GetTargetPoint(graph, associatedEdge);
											PropagateCenterX(graph, pendingNodes, node,
												node.FirstInEdge, endPoint.X);
										}
									}
								}

								break;
							}
							// A node with alternative group bounds is moved to their horizontal
							// center at yPos; other normal nodes keep their position. For each
							// in-edge whose original edge is a recursive dummy edge, pending
							// predecessors along that in-edge get the x of that edge's end point
							// at this node.
							case (byte) NodeDataType.Normal:
							{
								if (groupBoundsDP != null)
								{
									YRectangle yrectangle = (YRectangle) groupBoundsDP.Get(node);
									if (yrectangle != null)
									{
										graph.SetCenter(node, yrectangle.X + yrectangle.Width * 0.5,
											yPos);
									}
								}

								if (!pendingNodes.IsFixedSize())
								{
									IEdgeCursor inEdgeCursor = node.GetInEdgeCursor(null);
									while (inEdgeCursor.Ok)
									{
										Edge inEdge = inEdgeCursor.Edge;
										Edge originalEdge = inEdge;
										Edge associatedEdge = layoutDataProvider.GetEdgeData(originalEdge).AssociatedEdge;
										// Follows associated-edge links to the original edge,
										// stopping when a link is null or points back to the same
										// edge.
										while (associatedEdge != null)
										{
											if (associatedEdge == originalEdge)
											{
												break;
											}

											originalEdge = associatedEdge;
											associatedEdge = layoutDataProvider.GetEdgeData(originalEdge).AssociatedEdge;
										}

										if (recursiveEdgeStage != null && recursiveEdgeStage.IsRecursiveDummyEdge(originalEdge))
										{
											YPoint endPoint = (node == originalEdge.Source)
												? this.GetSourcePoint(graph, originalEdge)
												: this.GetTargetPoint(graph, originalEdge);
											PropagateCenterX(graph, pendingNodes, node, inEdge,
												endPoint.X);
										}

										inEdgeCursor.Next();
									}
								}

								break;
							}
						}
					}
				}
			}

			// Sorting each layer by the centers just assigned makes the node order within the
			// layer follow x.
			GivenSequenceSequencer givenSequenceSequencer = new GivenSequenceSequencer(null);
			System.Collections.Generic.IComparer<object> sequenceComparer = new AsIsSequencer.CenterXComparer(graph);
			givenSequenceSequencer.SequenceComparer = sequenceComparer;
			givenSequenceSequencer.SequenceNodeLayers(graph, layers, layoutDataProvider,
				itemFactory);
			// edgePaths is valid for one pass only, so a later AssignCoordinates call, such as the
			// outer pass after the clipped inner pass, starts without the previous paths.
			this.edgePaths = null;
			if (recursiveEdgeStage != null)
			{
				recursiveEdgeStage.ClearEdgeMaps();
			}
		}

		/// <summary>
		/// Fills edgePaths with the alternative paths of the group hierarchy's alternative path
		/// edges. Paths of edges the layout reversed are reversed so they run in layout direction.
		/// When clipAlternativePaths is set, some paths are replaced by the edge's current path
		/// clipped to a group's clip bounds. Finally the recursive edge stage adds its own paths to
		/// the same map.
		/// </summary>
		private void PrepareEdgePaths(LayoutGraph graph, ILayoutDataProvider layoutDataProvider,
			double[] layerTops, double[] layerBottoms, ILayers layers, bool clipAlternativePaths)
		{
			IDataProvider edgePathsDP = graph.GetDataProvider(HierarchicLayout.AlternativeEdgePathDpKey);
			IDataProvider groupBoundsDP = graph.GetDataProvider(HierarchicLayout.AlternativeGroupBoundsDpKey);
			EdgeList edgeList = groupHierarchy.GetAlternativePathEdges();
			if (edgeList != null && !edgeList.IsEmpty())
			{
				this.edgePaths = Maps.CreateHashedEdgeMap();
				IEdgeCursor edgeCursor = edgeList.Edges();
				while (edgeCursor.Ok)
				{
					Edge edge = edgeCursor.Edge;
					YList path = new YList(((YPointPath) edgePathsDP.Get(edge)).Cursor());
					if (layoutDataProvider.GetEdgeData(edge).Reversed)
					{
						path.Reverse();
					}

					this.edgePaths.Set(edge, path);
					edgeCursor.Next();
				}

				// For each alternative edge the end that is a group-bounds node selects the
				// nearest ancestor group with alternative bounds, and the edge's current path is
				// clipped to that group's clip bounds starting from that end.
				if (clipAlternativePaths)
				{
					INodeMap nodeMap = Maps.CreateHashedNodeMap();
					INodeMap groupBoundsNodes = groupHierarchy.ComputeGroupBoundsNodes(graph, layoutDataProvider, groupBoundsDP,
						nodeMap);
					IEdgeCursor alternativeEdgeCursor = edgeList.Edges();
					while (alternativeEdgeCursor.Ok)
					{
						Edge edge = alternativeEdgeCursor.Edge;
						if (groupHierarchy.IsAlternativeEdge(edge))
						{
							bool ft;
							// ft is true when the source is the group-bounds node, which makes
							// ClipPathToBounds work from the path's start.
							Node node = (ft = groupBoundsNodes.GetBool(edge.Source))
								? edge.Source
								: edge.Target;
							Node groupNode;
							groupNode = node;
							while (groupNode != null)
							{
								if (groupBoundsDP.Get(groupNode) != null)
								{
									break;
								}

								groupNode = groupHierarchy.GetParentGroup(groupNode);
							}

							if (!groupHierarchy.IsGroupNode(groupNode))
							{
								throw new InvalidOperationException("Did not find group node!");
							}

							if (groupNode != null)
							{
								// No clipping is done when the end node is this group's own
								// group-edge proxy.
								if (layoutDataProvider.GetNodeData(node).Type != NodeDataType.ProxyForEdgeAtGroup || layoutDataProvider.GetNodeData(node).GroupNode != groupNode)
								{
									GroupNodeInfo groupInfo = groupHierarchy.GetGroupInfo(groupNode);
									YList path = graph.GetPathList(edge);
									ClipPathToBounds(path, groupInfo.ClipBounds, ft);
									// A clipped path with fewer than two points is dropped,
									// leaving the alternative path stored above for this edge.
									if (path.Count >= 2)
									{
										this.edgePaths.Set(edge, path);
									}
								}
							}
						}

						alternativeEdgeCursor.Next();
					}
				}
			}

			if (recursiveEdgeStage != null)
			{
				if (recursiveEdgeStage.HasRecursiveEdges())
				{
					if (this.edgePaths == null)
					{
						this.edgePaths = Maps.CreateHashedEdgeMap();
					}

					recursiveEdgeStage.ComputeEdgePaths(graph, layoutDataProvider, this.edgePaths, layerTops,
						layerBottoms,
						layers, clipAlternativePaths);
				}
			}
		}

		/// <summary>
		/// Keeps the run of consecutive inside points first met from the chosen end, removes
		/// everything else, and appends the point where the path leaves the bounds. E.g. from the
		/// source, A outside, B and C inside and D outside yield B, C and a border point toward D;
		/// a path with no inside point ends up empty.
		/// </summary>
		private static void ClipPathToBounds(YList path, YRectangle bounds, bool fromSource)
		{
			if (fromSource)
			{
				ListCell listCell = path.FirstCell;
				while (listCell != null)
				{
					if (IsInside((YPoint) listCell.Info, bounds))
					{
						break;
					}

					listCell = listCell.Succ();
					// listCell has already moved on, so Pop removes the outside point just passed,
					// which is now the first point of the path.
					path.Pop();
				}

				if (listCell != null)
				{
					ListCell outsideCell = listCell.Succ();
					YPoint lastInside = (YPoint) listCell.Info;
					YPoint firstOutside = null;
					while (outsideCell != null)
					{
						if (!IsInside((YPoint) outsideCell.Info, bounds))
						{
							break;
						}

						lastInside = (YPoint) outsideCell.Info;
						outsideCell = outsideCell.Succ();
					}

					if (outsideCell != null)
					{
						firstOutside = (YPoint) outsideCell.Info;
						while (outsideCell != null)
						{
							ListCell nextCell = outsideCell.Succ();
							path.RemoveCell(outsideCell);
							outsideCell = nextCell;
						}
					}

					if (lastInside != null && firstOutside != null)
					{
						YPoint borderPoint = GetBorderPoint(lastInside, firstOutside, bounds);
						if (borderPoint != null)
						{
							path.AddLast(borderPoint);
						}
					}

					return;
				}
			}
			else
			{
				// Mirror of the forward case, walking from the last point backward and adding the
				// border point at the front.
				ListCell listCell = path.LastCell;
				while (listCell != null)
				{
					if (IsInside((YPoint) listCell.Info, bounds))
					{
						break;
					}

					listCell = listCell.Pred();
					path.PopLast();
				}

				if (listCell != null)
				{
					ListCell outsideCell = listCell.Pred();
					YPoint lastInside = (YPoint) listCell.Info;
					YPoint firstOutside = null;
					while (outsideCell != null)
					{
						if (!IsInside((YPoint) outsideCell.Info, bounds))
						{
							break;
						}

						lastInside = (YPoint) outsideCell.Info;
						outsideCell = outsideCell.Pred();
					}

					if (outsideCell != null)
					{
						firstOutside = (YPoint) outsideCell.Info;
						while (outsideCell != null)
						{
							ListCell previousCell = outsideCell.Pred();
							path.RemoveCell(outsideCell);
							outsideCell = previousCell;
						}
					}

					if (lastInside != null && firstOutside != null)
					{
						YPoint borderPoint = GetBorderPoint(lastInside, firstOutside, bounds);
						if (borderPoint != null)
						{
							path.AddFirst(borderPoint);
						}
					}
				}
			}
		}

		/// <summary>
		/// Bounds are inclusive, so points on the border count as inside.
		/// </summary>
		private static bool IsInside(YPoint point, YRectangle bounds)
		{
			return point.X <= bounds.OriginX + bounds.WidthValue &&
			       point.X >= bounds.OriginX &&
			       point.Y <= bounds.OriginY + bounds.HeightValue &&
			       point.Y >= bounds.OriginY;
		}

		/// <summary>
		/// Each coordinate of the inside point is moved to the border that the outside point lies
		/// beyond, independently per axis. E.g. bounds x 0..10 and y 0..10, inside (5,5) and
		/// outside (15,3) give (10,5).
		/// </summary>
		private static YPoint GetBorderPoint(YPoint inside, YPoint outside, YRectangle bounds)
		{
			double x = inside.X;
			double y = inside.Y;
			if (outside.X < bounds.X)
			{
				x = bounds.X;
			}
			else if (outside.X > bounds.X + bounds.Width)
			{
				x = bounds.X + bounds.Width;
			}

			if (outside.Y < bounds.Y)
			{
				y = bounds.Y;
			}
			else if (outside.Y > bounds.Y + bounds.Height)
			{
				y = bounds.Y + bounds.Height;
			}

			return new YPoint(x, y);
		}

		/// <summary>
		/// An entry in edgePaths takes priority over the graph's absolute target point.
		/// </summary>
		private YPoint GetTargetPoint(LayoutGraph graph, Edge edge)
		{
			if (this.edgePaths != null && this.edgePaths.Get(edge) != null)
			{
				return (YPoint) ((YList) this.edgePaths.Get(edge)).Last;
			}

			return graph.GetTargetPointAbs(edge);
		}

		/// <summary>
		/// An entry in edgePaths takes priority over the graph's absolute source point.
		/// </summary>
		private YPoint GetSourcePoint(LayoutGraph graph, Edge edge)
		{
			if (this.edgePaths != null && this.edgePaths.Get(edge) != null)
			{
				return (YPoint) ((YList) this.edgePaths.Get(edge)).First;
			}

			return graph.GetSourcePointAbs(edge);
		}

		/// <summary>
		/// A new list is built from the path, then its first and last points are removed, leaving
		/// only the bends.
		/// </summary>
		private YList GetInnerPath(LayoutGraph graph, Edge edge)
		{
			YList path = new YList(this.GetPath(graph, edge));
			path.RemoveCell(path.FirstCell);
			path.RemoveCell(path.LastCell);
			return path;
		}

		private YList GetPath(LayoutGraph graph, Edge edge)
		{
			if (this.edgePaths != null && this.edgePaths.Get(edge) != null)
			{
				return (YList) this.edgePaths.Get(edge);
			}

			return graph.GetPathList(edge);
		}

		/// <summary>
		/// Places one recursive-edge dummy at centerY. Its path (a side-specific segment when the
		/// recursive edge stage relocated bends, else the bends plus any ends lying in other
		/// layers) is split by PathSegmenter; if any segment exists, PlaceNodes puts the node in
		/// the slot for its side. Otherwise the node copies a settled predecessor's x, or, when it
		/// lies below its same-layer edge, takes the edge end's x for its side; if neither applies
		/// it becomes pending.
		/// </summary>
		private void PlaceRecursiveDummy(LayoutGraph graph, ILayoutDataProvider layoutDataProvider, Node node,
			sbyte side, Edge edge, double layerTop, double layerBottom, double centerY, HashSet pendingNodes)
		{
			INodeData nodeData = layoutDataProvider.GetNodeData(node);
			int layer = nodeData.Layer;
			YList path;
			if (this.recursiveEdgeStage.HasRelocatedBends(edge))
			{
				path = this.recursiveEdgeStage.GetPathSegment(edge, side,
					this.GetPath(graph, edge));
			}
			else
			{
				path = this.GetInnerPath(graph, edge);
				// Ends lying in the node's own layer are left out, so only points outside the
				// layer bound the segments.
				if (layer != layoutDataProvider.GetNodeData(edge.Source).Layer)
				{
					path.AddFirst(this.GetSourcePoint(graph, edge));
				}

				if (layer != layoutDataProvider.GetNodeData(edge.Target).Layer)
				{
					path.AddLast(this.GetTargetPoint(graph, edge));
				}
			}

			AsIsSequencer.PathSegmenter segmenter = new AsIsSequencer.PathSegmenter(graph, path, layerTop,
				layerBottom,
				centerY);
			if (segmenter.GetSegmentCount() >= 1)
			{
				if (side == 0)
				{
					segmenter.PlaceNodes(node, null, null, pendingNodes, edge, 1, true);
					return;
				}

				if (side == 1)
				{
					segmenter.PlaceNodes(null, null, node, pendingNodes, edge, 1, true);
					return;
				}

				segmenter.PlaceNodes(null, node, null, pendingNodes, edge, 1, true);
				return;
			}
			else
			{
				double centerX;
				// A predecessor that is not pending already has its final x, so the node simply
				// lines up with it.
				if (node.FirstInEdge != null && !pendingNodes.Contains(node.FirstInEdge.Source))
				{
					centerX = graph.GetCenterX(node.FirstInEdge.Source);
					graph.SetCenter(node, centerX, centerY);
					return;
				}

				Edge sameLayerEdge = null;
				if (nodeData.Type == NodeDataType.RecursiveEdgeDummy &&
				    nodeData.FirstSameLayerEdgeCell != null)
				{
					sameLayerEdge = (Edge) nodeData.FirstSameLayerEdgeCell.Info;
				}

				if (sameLayerEdge != null &&
				    !layoutDataProvider.GetEdgeData(sameLayerEdge).UpperSameLayerEdge)
				{
					double x;
					if (side == 1)
					{
						x = this.GetTargetPoint(graph, edge).X;
					}
					else if (side == 0)
					{
						x = this.GetSourcePoint(graph, edge).X;
					}
					else
					{
						// The middle slot takes the midpoint of the two ends, e.g. source x 10 and
						// target x 30 give 20.
						x = (this.GetSourcePoint(graph, edge).X +
						     this.GetTargetPoint(graph, edge).X) * 0.5;
					}

					graph.SetCenter(node, x, centerY);
					// Pending nodes above this one in the in-edge chain take the same x.
					PropagateCenterX(graph, pendingNodes, node, node.FirstInEdge, x);
					return;
				}

				pendingNodes.TryAdd(node);
				return;
			}
		}

		/// <summary>
		/// With relocated bends each dummy is placed on its own through PlaceRecursiveDummy.
		/// Otherwise the path is segmented: with at least three segments the dummies take segments
		/// by side; with fewer, each dummy copies a settled predecessor's x or reads the path at
		/// the layer top (source side), bottom (target side) or centerY (middle) and pushes that x
		/// up to its pending predecessors.
		/// </summary>
		private void PlaceThreeDummies(LayoutGraph graph, ILayoutDataProvider layoutDataProvider, double layerTop,
			double layerBottom, double centerY, YList path, Node sourceSideNode, Node middleNode, Node targetSideNode,
			HashSet pendingNodes, Edge edge)
		{
			if (this.recursiveEdgeStage.HasRelocatedBends(edge))
			{
				if (sourceSideNode != null)
				{
					this.PlaceRecursiveDummy(graph, layoutDataProvider, sourceSideNode, 0, edge, layerTop,
						layerBottom,
						centerY, pendingNodes);
				}

				if (middleNode != null)
				{
					this.PlaceRecursiveDummy(graph, layoutDataProvider, middleNode, 2, edge, layerTop,
						layerBottom,
						centerY, pendingNodes);
				}

				if (targetSideNode != null)
				{
					this.PlaceRecursiveDummy(graph, layoutDataProvider, targetSideNode, 1, edge, layerTop,
						layerBottom,
						centerY, pendingNodes);
				}
			}
			else
			{
				AsIsSequencer.PathSegmenter segmenter = new AsIsSequencer.PathSegmenter(graph, path,
					layerTop,
					layerBottom, centerY);
				if (segmenter.GetSegmentCount() >= 3)
				{
					segmenter.PlaceNodes(sourceSideNode, middleNode, targetSideNode, pendingNodes, edge, 3, false);
					return;
				}

				Node source = sourceSideNode.FirstInEdge.Source;
				if (!pendingNodes.Contains(source))
				{
					double centerX = graph.GetCenterX(source);
					graph.SetCenter(sourceSideNode, centerX, centerY);
				}
				else
				{
					double x = InterpolateXOnPath(path, layerTop, layerBottom, layerTop);
					graph.SetCenter(sourceSideNode, x, centerY);
					PropagateCenterX(graph, pendingNodes, sourceSideNode, sourceSideNode.FirstInEdge,
						x);
				}

				Node source2 = targetSideNode.FirstInEdge.Source;
				if (!pendingNodes.Contains(source2))
				{
					double centerX2 = graph.GetCenterX(source2);
					graph.SetCenter(targetSideNode, centerX2, centerY);
				}
				else
				{
					double x = InterpolateXOnPath(path, layerTop, layerBottom, layerBottom);
					graph.SetCenter(targetSideNode, x, centerY);
					PropagateCenterX(graph, pendingNodes, targetSideNode, targetSideNode.FirstInEdge,
						x);
				}

				Node source3 = middleNode.FirstInEdge.Source;
				if (!pendingNodes.Contains(source3))
				{
					double centerX3 = graph.GetCenterX(source3);
					graph.SetCenter(middleNode, centerX3, centerY);
				}
				else
				{
					double x = InterpolateXOnPath(path, layerTop, layerBottom, centerY);
					graph.SetCenter(middleNode, x, centerY);
					PropagateCenterX(graph, pendingNodes, middleNode, middleNode.FirstInEdge,
						x);
				}
			}
		}

		/// <summary>
		/// Like PlaceThreeDummies for two occupied slots; when the path yields fewer than two
		/// segments the dummies copy settled predecessors, otherwise become pending above the
		/// same-layer edge or take the edge end x values below it.
		/// </summary>
		private void PlaceTwoDummies(LayoutGraph graph, ILayoutDataProvider layoutDataProvider,
			int layerIndex, double layerTop, double layerBottom, double centerY, HashSet pendingNodes, Edge edge,
			Node sourceSideNode, Node middleNode, Node targetSideNode)
		{
			if (this.recursiveEdgeStage.HasRelocatedBends(edge))
			{
				if (sourceSideNode != null)
				{
					this.PlaceRecursiveDummy(graph, layoutDataProvider, sourceSideNode, 0, edge, layerTop,
						layerBottom,
						centerY, pendingNodes);
				}

				if (middleNode != null)
				{
					this.PlaceRecursiveDummy(graph, layoutDataProvider, middleNode, 2, edge, layerTop,
						layerBottom,
						centerY, pendingNodes);
				}

				if (targetSideNode != null)
				{
					this.PlaceRecursiveDummy(graph, layoutDataProvider, targetSideNode, 1, edge, layerTop,
						layerBottom,
						centerY, pendingNodes);
				}
			}
			else
			{
				YList path = this.GetInnerPath(graph, edge);
				bool sourceInLayer = layerIndex == layoutDataProvider.GetNodeData(edge.Source).Layer;
				bool targetInLayer = layerIndex == layoutDataProvider.GetNodeData(edge.Target).Layer;
				// The source point is added when the source lies in another layer, unless the bend
				// list is empty and the target lies in this layer.
				if (!sourceInLayer)
				{
					if (!path.IsEmpty() || !targetInLayer)
					{
						path.AddFirst(this.GetSourcePoint(graph, edge));
					}
				}

				// The target point is added only when the target lies in another layer and the
				// path already has points.
				if (!targetInLayer && !path.IsEmpty())
				{
					path.AddLast(this.GetTargetPoint(graph, edge));
				}

				AsIsSequencer.PathSegmenter segmenter = new AsIsSequencer.PathSegmenter(graph, path,
					layerTop,
					layerBottom, centerY);
				if (segmenter.GetSegmentCount() >= 2)
				{
					segmenter.PlaceNodes(sourceSideNode, middleNode, targetSideNode, pendingNodes, edge, 2, false);
					return;
				}

				// firstNode prefers the target-side dummy and secondNode the middle one, each
				// falling back to the source-side dummy.
				Node firstNode = targetSideNode ?? sourceSideNode;
				Node secondNode = middleNode ?? sourceSideNode;
				Edge firstInEdge = firstNode.FirstInEdge;
				Edge secondInEdge = secondNode.FirstInEdge;
				// When both predecessors are settled each dummy takes its predecessor's full
				// center, y included.
				if (firstInEdge != null && secondInEdge != null &&
				    !pendingNodes.Contains(firstInEdge.Source) &&
				    !pendingNodes.Contains(secondInEdge.Source))
				{
					graph.SetCenter(firstNode, graph.GetCenter(firstInEdge.Source));
					graph.SetCenter(secondNode,
						graph.GetCenter(secondInEdge.Source));
					return;
				}

				bool belowSameLayerEdge = false;
				INodeData nodeData = (sourceSideNode != null)
					? layoutDataProvider.GetNodeData(sourceSideNode)
					: layoutDataProvider.GetNodeData(middleNode);
				if (nodeData.Type == NodeDataType.RecursiveEdgeDummy)
				{
					Edge sameLayerEdge = (Edge) nodeData.FirstSameLayerEdgeCell.Info;
					belowSameLayerEdge = !layoutDataProvider.GetEdgeData(sameLayerEdge).UpperSameLayerEdge;
				}

				// Above the same-layer edge, or when the data type is not a recursive-edge dummy,
				// both dummies wait in pendingNodes for a later PropagateCenterX.
				if (!belowSameLayerEdge)
				{
					pendingNodes.TryAdd(firstNode);
					pendingNodes.TryAdd(secondNode);
					return;
				}

				// Below the same-layer edge each dummy takes the x of its side: source end, target
				// end, or their midpoint, e.g. 10 and 30 give 20 for the middle.
				double sourceX = this.GetSourcePoint(graph, edge).X;
				double targetX = this.GetTargetPoint(graph, edge).X;
				double middleX = (sourceX + targetX) * 0.5;
				if (middleNode != null)
				{
					graph.SetCenter(middleNode, middleX, centerY);
					PropagateCenterX(graph, pendingNodes, middleNode, middleNode.FirstInEdge, middleX);
				}

				if (sourceSideNode != null)
				{
					graph.SetCenter(sourceSideNode, sourceX, centerY);
					PropagateCenterX(graph, pendingNodes, sourceSideNode, sourceSideNode.FirstInEdge, sourceX);
				}

				if (targetSideNode != null)
				{
					graph.SetCenter(targetSideNode, targetX, centerY);
					PropagateCenterX(graph, pendingNodes, targetSideNode, targetSideNode.FirstInEdge, targetX);
				}
			}
		}

		/// <summary>
		/// Starting at the edge's source, walks up the chain of first in-edges while nodes are
		/// pending and sets each one's center x to x, keeping its y. The walk stops at the first
		/// settled node or at a node without in-edges; nodes are not removed from pendingNodes.
		/// </summary>
		internal static void PropagateCenterX(LayoutGraph graph, IObjectSet pendingNodes, Node node,
			Edge edge, double x)
		{
			if (node.FirstInEdge == null)
			{
				return;
			}

			Node source;
			for (source = edge.Source; pendingNodes.Contains(source); source = source.FirstInEdge.Source)
			{
				graph.SetCenter(source, x, graph.GetCenterY(source));
				if (source.FirstInEdge == null)
					break;
			}
		}

		/// <summary>
		/// Alternative group bounds, when given for the node, take the place of its bounding box.
		/// </summary>
		private static YRectangle GetNodeBounds(Node node, LayoutGraph graph,
			IDataProvider groupBoundsDP)
		{
			if (groupBoundsDP != null)
			{
				YRectangle yrectangle = (YRectangle) groupBoundsDP.Get(node);
				if (yrectangle != null)
				{
					return yrectangle;
				}
			}

			return graph.GetBoundingBox(node);
		}

		/// <summary>
		/// Linear interpolation of x at y, e.g. start (0,0), end (10,20) and y 5 give 2.5; a
		/// horizontal pair gives the midpoint of the two x values.
		/// </summary>
		internal static double InterpolateX(YPoint start, YPoint end, double y)
		{
			if (end.Y != start.Y)
			{
				return start.X + (end.X - start.X) *
					((y - start.Y) /
					 (end.Y - start.Y));
			}

			return (start.X + end.X) * 0.5;
		}

		/// <summary>
		/// The search bounds skip the end points: firstCell is the first inner point with y at
		/// least top, lastCell the last inner point with y at most bottom, and if they coincide
		/// that point's x is returned. Otherwise the first point from firstCell's predecessor
		/// onward with y at least y ends the segment that is interpolated. E.g. (0,0), (0,20),
		/// (20,60), (20,100) with top 30, bottom 50 and y 40 interpolate between (0,20) and
		/// (20,60), giving 10.
		/// </summary>
		internal static double InterpolateXOnPath(YList path, double top, double bottom, double y)
		{
			// With no inner points, interpolation runs directly between the two ends.
			if (path.Count < 3)
			{
				return InterpolateX((YPoint) path.First, (YPoint) path.Last, y);
			}

			ListCell firstCell = path.FirstCell.Succ();
			for (; firstCell.Succ() != null; firstCell = firstCell.Succ())
			{
				if (((YPoint) firstCell.Info).Y >= top)
				{
					break;
				}
			}

			ListCell lastCell = path.LastCell.Pred();
			for (; lastCell.Pred() != null; lastCell = lastCell.Pred())
			{
				if (((YPoint) lastCell.Info).Y <= bottom)
				{
					break;
				}
			}

			if (lastCell == firstCell)
			{
				return ((YPoint) firstCell.Info).X;
			}

			ListCell segmentCell;
			for (segmentCell = firstCell.Pred();
				segmentCell.Succ() != null;
				segmentCell = segmentCell.Succ())
			{
				if (((YPoint) segmentCell.Info).Y >= y)
				{
					break;
				}
			}

			// Reached only when no earlier point started a segment, so that point's x is returned
			// unchanged.
			if (segmentCell.Pred() == null)
			{
				return ((YPoint) segmentCell.Info).X;
			}

			YPoint start = (YPoint) segmentCell.Pred().Info;
			YPoint end = (YPoint) segmentCell.Info;
			if (start.Y != end.Y)
			{
				return start.X + (end.X - start.X) *
					((y - start.Y) /
					 (end.Y - start.Y));
			}

			return (start.X + end.X) * 0.5;
		}

		/// <summary>
		/// Collects the layer's bend dummies whose original edge is the given edge.
		/// </summary>
		private static NodeList GetBendNodesOfEdge(ILayer layer, Edge edge,
			ILayoutDataProvider layoutDataProvider)
		{
			NodeList nodeList = new NodeList();
			for (ListCell listCell = layer.List.FirstCell; listCell != null; listCell = listCell.Succ())
			{
				Node node = (Node) listCell.Info;
				INodeData nodeData = layoutDataProvider.GetNodeData(node);
				if (nodeData.Type == NodeDataType.Bend &&
				    edge.Equals(GetOriginalEdge(layoutDataProvider, nodeData)))
				{
					nodeList.Add(node);
				}
			}

			return nodeList;
		}

		/// <summary>
		/// Follows AssociatedEdge links until they end or point back to the same edge, returning
		/// the last edge reached.
		/// </summary>
		private static Edge GetOriginalEdge(ILayoutDataProvider layoutDataProvider, INodeData nodeData)
		{
			Edge edge = nodeData.AssociatedEdge;
			Edge associatedEdge = layoutDataProvider.GetEdgeData(edge).AssociatedEdge;
			while (associatedEdge != null)
			{
				if (associatedEdge == edge)
				{
					break;
				}

				edge = associatedEdge;
				associatedEdge = layoutDataProvider.GetEdgeData(edge).AssociatedEdge;
			}

			return edge;
		}

		/// <summary>
		/// Compares two nodes by center x, except when exactly one is a group-bounds node: that one
		/// is compared as if it sat at groupCenterX. Outside nodes thus sort entirely before or
		/// after the group's nodes, apart from ties at groupCenterX.
		/// </summary>
		private sealed class NodeCenterXComparer : System.Collections.Generic.IComparer<object>
		{
			private readonly INodeMap groupBoundsNodes;
			private readonly LayoutGraph graph;
			private readonly double groupCenterX;

			public NodeCenterXComparer(INodeMap groupBoundsNodes, LayoutGraph graph, double groupCenterX)
			{
				this.groupBoundsNodes = groupBoundsNodes;
				this.graph = graph;
				this.groupCenterX = groupCenterX;
			}

			/// <summary>
			/// The compared objects are cast to Node.
			/// </summary>
			public int Compare(object edge1, object edge2)
			{
				bool firstInGroup = this.groupBoundsNodes.GetBool(edge1);
				bool secondInGroup = this.groupBoundsNodes.GetBool(edge2);
				if (firstInGroup == secondInGroup)
				{
					return Comparers.Compare(this.graph.GetCenterX((Node) edge1),
						this.graph.GetCenterX((Node) edge2));
				}

				if (firstInGroup)
				{
					return Comparers.Compare(this.groupCenterX, this.graph.GetCenterX((Node) edge2));
				}

				return Comparers.Compare(this.graph.GetCenterX((Node) edge1), this.groupCenterX);
			}
		}

		/// <summary>
		/// Plain ascending order by node center x.
		/// </summary>
		private sealed class CenterXComparer : System.Collections.Generic.IComparer<object>
		{
			private readonly LayoutGraph graph;

			public CenterXComparer(LayoutGraph graph)
			{
				this.graph = graph;
			}

			public int Compare(object edge1, object edge2)
			{
				return Comparers.Compare(this.graph.GetCenterX((Node) edge1),
					this.graph.GetCenterX((Node) edge2));
			}
		}

		/// <summary>
		/// Splits a path into segments relative to one layer band between layerTop and layerBottom:
		/// pieces crossing the whole band are open at both ends, pieces entering or leaving it are
		/// open at one end, and runs of points staying inside are closed. PlaceNodes then assigns
		/// up to three dummies to these segments and reads their x at centerY.
		/// </summary>
		private class PathSegmenter
		{
			private readonly LayoutGraph graph;
			private readonly double layerTop;
			private readonly double layerBottom;
			private readonly double centerY;
			private YList segments;
			/// <summary>
			/// Counts of segments open at one end and at both ends; GetCandidateSegments uses them
			/// to choose which segments to offer.
			/// </summary>
			private int halfOpenCount;
			private int fullyOpenCount;

			internal PathSegmenter(LayoutGraph graph, YList path, double layerTop, double layerBottom,
				double centerY)
			{
				this.graph = graph;
				this.layerTop = layerTop;
				this.layerBottom = layerBottom;
				this.centerY = centerY;
				this.halfOpenCount = 0;
				this.fullyOpenCount = 0;
				this.BuildSegments(path);
			}

			internal int GetSegmentCount()
			{
				return this.segments.Count;
			}

			/// <summary>
			/// Walks consecutive point pairs and classifies each by which band edge it crosses.
			/// When a half-open segment is followed by a crossing from the opposite side, the two
			/// are merged into one segment open at both ends that carries the inner points in
			/// between. Inner points left at the end form a closed segment.
			/// </summary>
			private void BuildSegments(YList path)
			{
				this.segments = new YList();
				if (!path.IsEmpty())
				{
					AsIsSequencer.PathSegment openSegment = null;
					YPoint previous = (YPoint) path.FirstCell.Info;
					YList innerPoints = new YList();
					if (previous.Y > this.layerTop && previous.Y < this.layerBottom)
					{
						innerPoints.Add(previous);
					}

					HashSet usedPoints = new HashSet();
					for (ListCell listCell = path.FirstCell.Succ(); listCell != null; listCell = listCell.Succ())
					{
						YPoint current = (YPoint) listCell.Info;
						// Entering through the top: if the last open segment left through the
						// bottom, it is merged with this entry; otherwise a segment open at its
						// start is begun.
						if (previous.Y < this.layerTop && current.Y > this.layerTop &&
						    current.Y <= this.layerBottom)
						{
							innerPoints.Add(current);
							if (openSegment != null && !openSegment.IsOpenAtStart() && openSegment.IsOpenAtEnd())
							{
								this.ReplaceLastSegment(openSegment.endPoint, previous, innerPoints, usedPoints, true, true,
									true);
								openSegment = null;
							}
							else
							{
								openSegment = this.AddSegment(previous, current, null, true, false, usedPoints);
							}
						}
						else if (current.Y < this.layerTop && previous.Y > this.layerTop &&
						         previous.Y <= this.layerBottom)
						{
							if (openSegment != null && !openSegment.IsOpenAtStart() && openSegment.IsOpenAtEnd())
							{
								this.ReplaceLastSegment(openSegment.endPoint, current, innerPoints, usedPoints, true, true,
									true);
								openSegment = null;
							}
							else
							{
								if (!innerPoints.IsEmpty())
								{
									// The last collected inner point is the point leaving the band
									// and becomes the end of the half-open segment, so it is
									// dropped from the closed run.
									innerPoints.RemoveCell(innerPoints.LastCell);
									this.AddInnerSegment(innerPoints, usedPoints);
									innerPoints.Clear();
								}

								openSegment = this.AddSegment(current, previous, null, true, false, usedPoints);
							}
						}
						else if (previous.Y > this.layerBottom && current.Y >= this.layerTop &&
						         current.Y < this.layerBottom)
						{
							innerPoints.Add(current);
							if (openSegment != null && openSegment.IsOpenAtStart() && !openSegment.IsOpenAtEnd())
							{
								this.ReplaceLastSegment(previous, openSegment.startPoint, innerPoints, usedPoints, true, true,
									false);
								openSegment = null;
							}
							else
							{
								openSegment = this.AddSegment(current, previous, null, false, true, usedPoints);
							}
						}
						else if (current.Y > this.layerBottom && previous.Y >= this.layerTop &&
						         previous.Y < this.layerBottom)
						{
							if (openSegment != null && openSegment.IsOpenAtStart() && !openSegment.IsOpenAtEnd())
							{
								this.ReplaceLastSegment(current, openSegment.startPoint, innerPoints, usedPoints, true, true,
									false);
								openSegment = null;
							}
							else
							{
								if (!innerPoints.IsEmpty())
								{
									innerPoints.RemoveCell(innerPoints.LastCell);
									this.AddInnerSegment(innerPoints, usedPoints);
									innerPoints.Clear();
								}

								openSegment = this.AddSegment(previous, current, null, false, true, usedPoints);
							}
						}
						else if (previous.Y < this.layerTop && current.Y > this.layerBottom)
						{
							this.AddSegment(previous, current, null, true, true, usedPoints);
							openSegment = null;
						}
						else if (previous.Y > this.layerBottom && current.Y < this.layerTop)
						{
							this.AddSegment(current, previous, null, true, true, usedPoints);
							openSegment = null;
						}
						else if (current.Y > this.layerTop && current.Y < this.layerBottom)
						{
							innerPoints.Add(current);
						}

						previous = current;
					}

					if (!innerPoints.IsEmpty())
					{
						this.AddInnerSegment(innerPoints, usedPoints);
					}
				}
			}

			/// <summary>
			/// Points already used by another segment are skipped, and if none remain no segment is
			/// added.
			/// </summary>
			private void AddInnerSegment(YList points, HashSet usedPoints)
			{
				YList unusedPoints = new YList();
				for (int i = 0; i < points.Count; i++)
				{
					YPoint point = (YPoint) points[i];
					if (!usedPoints.Contains(point))
					{
						unusedPoints.Add(point);
					}
				}

				if (!unusedPoints.IsEmpty())
				{
					this.AddSegment(null, null, unusedPoints, false, false, usedPoints);
				}
			}

			/// <summary>
			/// Removes the last segment, which callers only do for a half-open one, hence the
			/// halfOpenCount decrement. The replacement is added from start to end with the inner
			/// points, reversed when requested, and the shared inner point list is then cleared for
			/// the next run.
			/// </summary>
			private void ReplaceLastSegment(YPoint end, YPoint start, YList innerPoints, HashSet usedPoints,
				bool openAtStart, bool openAtEnd, bool reverse)
			{
				this.segments.RemoveCell(this.segments.LastCell);
				this.halfOpenCount--;
				if (reverse)
				{
					innerPoints.Reverse();
				}

				this.AddSegment(start, end, innerPoints, openAtStart, openAtEnd, usedPoints);
				innerPoints.Clear();
			}

			/// <summary>
			/// Records all end and inner points as used so AddInnerSegment does not turn them into
			/// a second segment, and updates the open counts.
			/// </summary>
			private AsIsSequencer.PathSegment AddSegment(YPoint start, YPoint end, YList innerPoints,
				bool openAtStart, bool openAtEnd, HashSet usedPoints)
			{
				AsIsSequencer.PathSegment segment = new AsIsSequencer.PathSegment(start, end, innerPoints,
					openAtStart,
					openAtEnd);
				this.segments.Add(segment);
				if (start != null)
				{
					usedPoints.TryAdd(start);
				}

				if (end != null)
				{
					usedPoints.TryAdd(end);
				}

				if (innerPoints != null && !innerPoints.IsEmpty())
				{
					for (int i = 0; i < innerPoints.Count; i++)
					{
						YPoint point = (YPoint) innerPoints[i];
						usedPoints.TryAdd(point);
					}
				}

				if (openAtEnd & openAtStart)
				{
					this.fullyOpenCount++;
				}
				else if (openAtEnd | openAtStart)
				{
					this.halfOpenCount++;
				}

				return segment;
			}

			/// <summary>
			/// A middle-only placement prefers segments open at both ends when there are enough of
			/// them; otherwise any open segments when enough exist; otherwise all segments. In the
			/// last case the returned list is the segments list itself, so removals in PlaceNodes
			/// also shorten it.
			/// </summary>
			private YList GetCandidateSegments(int requiredCount, bool middleOnly)
			{
				YList candidates;
				if (middleOnly && this.fullyOpenCount >= requiredCount)
				{
					candidates = new YList();
					for (ListCell listCell = this.segments.FirstCell; listCell != null; listCell = listCell.Succ())
					{
						AsIsSequencer.PathSegment segment = (AsIsSequencer.PathSegment) listCell.Info;
						if (segment.IsOpenBothEnds())
						{
							candidates.Add(segment);
						}
					}
				}
				else if (this.fullyOpenCount + this.halfOpenCount >= requiredCount)
				{
					candidates = new YList();
					for (ListCell listCell = this.segments.FirstCell; listCell != null; listCell = listCell.Succ())
					{
						AsIsSequencer.PathSegment segment = (AsIsSequencer.PathSegment) listCell.Info;
						if (segment.IsOpenAtStart() || segment.IsOpenAtEnd())
						{
							candidates.Add(segment);
						}
					}
				}
				else
				{
					candidates = this.segments;
				}

				return candidates;
			}

			/// <summary>
			/// With alignWithPredecessors set and more candidates than required, each dummy whose
			/// predecessor is settled and is not an end of the edge takes the candidate closest to
			/// that predecessor's x. The rest take the first candidate (source side) and the last
			/// (target side); the middle dummy takes the first or last when only one side dummy
			/// exists, else index Count / 2, e.g. 5 candidates give index 2.
			/// </summary>
			internal void PlaceNodes(Node sourceSideNode, Node middleNode, Node targetSideNode, HashSet pendingNodes, Edge edge,
				int requiredCount, bool alignWithPredecessors)
			{
				bool middleOnly = middleNode != null && sourceSideNode == null && targetSideNode == null;
				YList candidates = this.GetCandidateSegments(requiredCount, middleOnly);
				bool sourceSidePlaced = sourceSideNode == null;
				bool targetSidePlaced = targetSideNode == null;
				bool middlePlaced = middleNode == null;
				if (alignWithPredecessors && candidates.Count > requiredCount)
				{
					Node source = edge.Source;
					Node target = edge.Target;
					if (sourceSideNode != null && sourceSideNode.FirstInEdge != null)
					{
						Node predecessor = sourceSideNode.FirstInEdge.Source;
						if (predecessor != source && predecessor != target && !pendingNodes.Contains(predecessor))
						{
							sourceSidePlaced = true;
							double x = this.graph.GetCenterX(predecessor);
							this.PlaceAtClosestSegment(sourceSideNode, pendingNodes, candidates, x);
						}
					}

					if (targetSideNode != null && targetSideNode.FirstInEdge != null)
					{
						Node predecessor = targetSideNode.FirstInEdge.Source;
						if (predecessor != source && predecessor != target && !pendingNodes.Contains(predecessor))
						{
							targetSidePlaced = true;
							double x = this.graph.GetCenterX(predecessor);
							this.PlaceAtClosestSegment(targetSideNode, pendingNodes, candidates, x);
						}
					}

					if (middleNode != null && middleNode.FirstInEdge != null)
					{
						Node predecessor = middleNode.FirstInEdge.Source;
						if (predecessor != source && predecessor != target && !pendingNodes.Contains(predecessor))
						{
							middlePlaced = true;
							double x = this.graph.GetCenterX(predecessor);
							this.PlaceAtClosestSegment(middleNode, pendingNodes, candidates, x);
						}
					}
				}

				if (!sourceSidePlaced)
				{
					this.PlaceOnSegment(sourceSideNode, pendingNodes, (AsIsSequencer.PathSegment) candidates.First);
					candidates.RemoveCell(candidates.FirstCell);
				}

				if (!targetSidePlaced)
				{
					this.PlaceOnSegment(targetSideNode, pendingNodes, (AsIsSequencer.PathSegment) candidates.Last);
					candidates.RemoveCell(candidates.LastCell);
				}

				if (!middlePlaced)
				{
					if (sourceSideNode != null && targetSideNode == null)
					{
						this.PlaceOnSegment(middleNode, pendingNodes, (AsIsSequencer.PathSegment) candidates.First);
						return;
					}

					if (sourceSideNode == null && targetSideNode != null)
					{
						this.PlaceOnSegment(middleNode, pendingNodes, (AsIsSequencer.PathSegment) candidates.Last);
						return;
					}

					this.PlaceOnSegment(middleNode, pendingNodes,
						(AsIsSequencer.PathSegment) candidates[candidates.Count / 2]);
				}
			}

			/// <summary>
			/// Ties keep the earlier candidate, and a distance of 0 ends the search early; the
			/// chosen candidate is removed so no other dummy reuses it.
			/// </summary>
			private void PlaceAtClosestSegment(Node node, HashSet pendingNodes, YList candidates, double targetX)
			{
				double minDistance = 1.7976931348623157E+308;
				double bestX = 1.7976931348623157E+308;
				ListCell bestCell = null;
				for (ListCell listCell = candidates.FirstCell; listCell != null; listCell = listCell.Succ())
				{
					double x = ((AsIsSequencer.PathSegment) listCell.Info).GetXAt(this.layerTop, this.layerBottom,
						this.centerY);
					double distance = Math.Abs(targetX - x);
					if (distance < minDistance)
					{
						minDistance = distance;
						bestCell = listCell;
						bestX = x;
						if (minDistance == 0.0)
							break;
					}
				}

				candidates.RemoveCell(bestCell);
				this.graph.SetCenter(node, bestX, this.centerY);
				AsIsSequencer.PropagateCenterX(this.graph, pendingNodes, node, node.FirstInEdge, bestX);
			}

			/// <summary>
			/// Does not remove the segment; PlaceNodes removes it from the candidates itself.
			/// </summary>
			private void PlaceOnSegment(Node node, HashSet pendingNodes, AsIsSequencer.PathSegment segment)
			{
				double x = segment.GetXAt(this.layerTop, this.layerBottom, this.centerY);
				this.graph.SetCenter(node, x, this.centerY);
				AsIsSequencer.PropagateCenterX(this.graph, pendingNodes, node, node.FirstInEdge, x);
			}
		}

		/// <summary>
		/// A piece of an edge path within one layer band; innerPoints is null for segments made
		/// only of two end points.
		/// </summary>
		private class PathSegment
		{
			private YList innerPoints;
			internal YPoint startPoint;
			internal YPoint endPoint;
			private bool openAtStart;
			private bool openAtEnd;

			internal PathSegment(YPoint startPoint, YPoint endPoint, YList innerPoints, bool openAtStart, bool openAtEnd)
			{
				this.startPoint = startPoint;
				this.endPoint = endPoint;
				if (innerPoints != null)
				{
					this.innerPoints = new YList(innerPoints);
				}

				this.openAtStart = openAtStart;
				this.openAtEnd = openAtEnd;
			}

			/// <summary>
			/// Closed segments return the average x of their inner points, e.g. 10 and 30 give 20.
			/// Open segments with inner points interpolate along start, inner points and end,
			/// adding the two end points only for the call and removing them afterward; segments
			/// without inner points interpolate between start and end.
			/// </summary>
			internal double GetXAt(double top, double bottom, double y)
			{
				if (this.innerPoints != null && !this.openAtStart && !this.openAtEnd)
				{
					double sum = 0.0;
					for (int i = 0; i < this.innerPoints.Count; i++)
					{
						YPoint point = (YPoint) this.innerPoints[i];
						sum += point.X;
					}

					return sum / (double) this.innerPoints.Count;
				}

				if (this.innerPoints != null)
				{
					this.innerPoints.AddFirst(this.startPoint);
					this.innerPoints.AddLast(this.endPoint);
					double result = AsIsSequencer.InterpolateXOnPath(this.innerPoints, top, bottom, y);
					this.innerPoints.RemoveCell(this.innerPoints.FirstCell);
					this.innerPoints.RemoveCell(this.innerPoints.LastCell);
					return result;
				}

				return AsIsSequencer.InterpolateX(this.startPoint, this.endPoint, y);
			}

			internal bool IsOpenBothEnds()
			{
				return this.openAtEnd && this.openAtStart;
			}

			internal bool IsOpenAtStart()
			{
				return this.openAtStart;
			}

			internal bool IsOpenAtEnd()
			{
				return this.openAtEnd;
			}
		}
	}
}
