/*
 * Assigns grouping ids to the free ends of edges, so that edges sharing an end at a busy node are
 * bundled, then hands each edge's source and target id to itemFactory.DS. S first records every
 * node's layer index. It then counts, per node, the eligible outgoing and incoming edges, splits
 * them into forward and reversed, and stores the negated counts in four ZMC queues. A greedy loop
 * repeatedly takes the node with the largest count, groups its edges and lowers the counts at the
 * opposite ends, because an edge that has a group at one end is never grouped at the other.
 * IsFreeEnd and IsReversed are the filters shared by the counting and grouping steps.
 */
namespace A
{
	internal class ALS
	{
		private static readonly object TEST_SOURCE_GROUP_ID = "AutoEdgeGroupConstraintHandler.TEST_SOURCE_GROUP_ID";
		private static readonly object TEST_TARGET_GROUP_ID = "AutoEdgeGroupConstraintHandler.TEST_TARGET_GROUP_ID";

		/// <summary>
		/// An end is not free when nodeData maps the node at that end (O at source, G at target) to
		/// a non-null value. It is also not free when the edge's data has a constraint at that end
		/// (J or O) whose W is false, or a candidate collection (H or G) whose G is false. Missing
		/// edge data counts as free.
		/// </summary>
		private static bool IsFreeEnd(ABE edge, GVE layoutData, bool atSource, OBE nodeData)
		{
			if (atSource)
			{
				if (nodeData != null && nodeData.Q(edge.O) != null)
				{
					return false;
				}
				UVE edgeData = layoutData.L(edge);
				if (edgeData == null)
				{
					return true;
				}
				if (edgeData.J != null && !edgeData.J.W)
				{
					return false;
				}
				if (edgeData.H != null && !edgeData.H.G)
				{
					return false;
				}
				return true;
			}
			else
			{
				if (nodeData != null && nodeData.Q(edge.G) != null)
				{
					return false;
				}
				UVE edgeData = layoutData.L(edge);
				if (edgeData == null)
				{
					return true;
				}
				if (edgeData.O != null && !edgeData.O.W)
				{
					return false;
				}
				if (edgeData.G != null && !edgeData.G.G)
				{
					return false;
				}
				return true;
			}
		}

		internal static void S(FZE graph, WVE layers, GVE layoutData, YVE itemFactory)
		{
			// nodeData may be null, in which case IsFreeEnd skips its node check.
			OBE nodeData = graph.RE(THE.S);
			// Node-to-layer map; IsReversed compares the two ends through it.
			IEE layerIndex = TJC.L();
			int i = 0;
			while (i < layers.V())
			{
				XVE layer = layers.R(i);
				REE layerNodes = layer.Q.OS();
				while (layerNodes.O)
				{
					KSE layerNode = layerNodes.RE;
					layerIndex.G(layerNode, i);
					layerNodes.G();
				}
				i++;
			}
			XBE sourceGroups = TJC.R();
			XBE targetGroups = TJC.R();
			// Keys are negated counts, so the code reads -SE as the largest count: nodes with
			// counts 3 and 1 get keys -3 and -1.
			ZMC forwardOutQueue = new ZMC(graph);
			ZMC forwardInQueue = new ZMC(graph);
			ZMC backwardOutQueue = new ZMC(graph);
			ZMC backwardInQueue = new ZMC(graph);
			REE nodeCursor = graph.IS();
			while (nodeCursor.O)
			{
				KSE node = nodeCursor.RE;
				int forwardOut = 0;
				int backwardOut = 0;
				YBE outEdges = node.JE();
				while (outEdges.O)
				{
					ABE edge = outEdges.PE;
					// Edges with BE set are never counted here and never grouped below.
					if (!edge.BE && IsFreeEnd(edge, layoutData, true, nodeData))
					{
						if (!IsReversed(edge, layerIndex))
						{
							forwardOut++;
						}
						else
						{
							backwardOut++;
						}
					}
					outEdges.G();
				}
				forwardOutQueue.Q(node, -forwardOut);
				backwardOutQueue.Q(node, -backwardOut);
				int forwardIn = 0;
				int backwardIn = 0;
				YBE inEdges = node.DE();
				while (inEdges.O)
				{
					ABE edge = inEdges.PE;
					if (!edge.BE && IsFreeEnd(edge, layoutData, false, nodeData))
					{
						if (!IsReversed(edge, layerIndex))
						{
							forwardIn++;
						}
						else
						{
							backwardIn++;
						}
					}
					inEdges.G();
				}
				forwardInQueue.Q(node, -forwardIn);
				backwardInQueue.Q(node, -backwardIn);
				nodeCursor.G();
			}
			// Runs only while at least one out queue and at least one in queue still hold nodes.
			while ((!forwardOutQueue.I || !backwardOutQueue.I) && (!forwardInQueue.I || !backwardInQueue.I))
			{
				int maxIn = 0;
				bool useBackwardIn = false;
				int maxOut = 0;
				bool useBackwardOut = false;
				if (!forwardOutQueue.I)
				{
					maxOut = -forwardOutQueue.SE;
				}
				// Using >= lets the reversed queue win ties: forward 3 and reversed 3 give maxOut
				// 3 with useBackwardOut true.
				if (!backwardOutQueue.I && -backwardOutQueue.SE >= maxOut)
				{
					maxOut = -backwardOutQueue.SE;
					useBackwardOut = true;
				}
				if (!forwardInQueue.I)
				{
					maxIn = -forwardInQueue.SE;
				}
				if (!backwardInQueue.I && -backwardInQueue.SE >= maxIn)
				{
					maxIn = -backwardInQueue.SE;
					useBackwardIn = true;
				}
				// No node has more than one candidate edge on either side, so no group of two or
				// more can form.
				if (maxIn <= 1 && maxOut <= 1)
				{
					break;
				}
				// Ties between the in side and the out side go to the out side.
				if (maxIn <= maxOut)
				{
					if (!useBackwardOut)
					{
						KSE node = forwardOutQueue.D();
						YBE edges = node.JE();
						while (edges.O)
						{
							ABE edge = edges.PE;
							// An edge that already has a target group is skipped, so no edge gets
							// both groups.
							if (targetGroups.Q(edge) == null && !edge.BE && IsFreeEnd(edge, layoutData, true, nodeData) && !IsReversed(edge, layerIndex))
							{
								// All qualifying out edges of this node share one id, and the
								// prefix keeps its forward and reversed groups apart.
								object groupId = "outforward" + node.U;
								sourceGroups.H(edge, groupId);
								// Adding 1 to the target's negative key lowers its remaining
								// incoming count by one, since this edge can no longer join a
								// target group. This only happens if the target is still queued.
								if (forwardInQueue.Z(edge.G))
								{
									forwardInQueue.BE(edge.G, forwardInQueue.U(edge.G) + 1);
								}
							}
							edges.G();
						}
					}
					else
					{
						KSE node = backwardOutQueue.D();
						YBE edges = node.JE();
						while (edges.O)
						{
							ABE edge = edges.PE;
							if (targetGroups.Q(edge) == null && !edge.BE && IsFreeEnd(edge, layoutData, true, nodeData) && IsReversed(edge, layerIndex))
							{
								object groupId = "outbackward" + node.U;
								sourceGroups.H(edge, groupId);
								if (backwardInQueue.Z(edge.G))
								{
									backwardInQueue.BE(edge.G, backwardInQueue.U(edge.G) + 1);
								}
							}
							edges.G();
						}
					}
				}
				else
				{
					if (!useBackwardIn)
					{
						KSE node = forwardInQueue.D();
						YBE edges = node.DE();
						while (edges.O)
						{
							ABE edge = edges.PE;
							// Mirror of the out case: edges already holding a source group are
							// skipped, and the source node's out count drops by one.
							if (sourceGroups.Q(edge) == null && !edge.BE && IsFreeEnd(edge, layoutData, false, nodeData) && !IsReversed(edge, layerIndex))
							{
								object groupId = "inforward" + node.U;
								targetGroups.H(edge, groupId);
								if (forwardOutQueue.Z(edge.O))
								{
									forwardOutQueue.BE(edge.O, forwardOutQueue.U(edge.O) + 1);
								}
							}
							edges.G();
						}
					}
					else
					{
						KSE node = backwardInQueue.D();
						YBE edges = node.DE();
						while (edges.O)
						{
							ABE edge = edges.PE;
							if (sourceGroups.Q(edge) == null && !edge.BE && IsFreeEnd(edge, layoutData, false, nodeData) && IsReversed(edge, layerIndex))
							{
								object groupId = "inbackward" + node.U;
								targetGroups.H(edge, groupId);
								if (backwardOutQueue.Z(edge.O))
								{
									backwardOutQueue.BE(edge.O, backwardOutQueue.U(edge.O) + 1);
								}
							}
							edges.G();
						}
					}
				}
			}
			// Every edge is passed, with null for any end that got no group.
			YBE edgeCursor = graph.ZS();
			while (edgeCursor.O)
			{
				ABE edge = edgeCursor.PE;
				object sourceGroup = sourceGroups.Q(edge);
				object targetGroup = targetGroups.Q(edge);
				itemFactory.DS(edge, sourceGroup, targetGroup);
				edgeCursor.G();
			}
			// When the graph provides a GBE under this key, the chosen source ids are copied into
			// it for every edge; the target key below works the same way.
			if (graph.RE(TEST_SOURCE_GROUP_ID) is GBE)
			{
				GBE testSourceGroups = (GBE)graph.RE(TEST_SOURCE_GROUP_ID);
				YBE edges = graph.ZS();
				while (edges.O)
				{
					ABE edge = edges.PE;
					testSourceGroups.H(edge, sourceGroups.Q(edge));
					edges.G();
				}
			}
			if (graph.RE(TEST_TARGET_GROUP_ID) is GBE)
			{
				GBE testTargetGroups = (GBE)graph.RE(TEST_TARGET_GROUP_ID);
				YBE edges = graph.ZS();
				while (edges.O)
				{
					ABE edge = edges.PE;
					testTargetGroups.H(edge, targetGroups.Q(edge));
					edges.G();
				}
			}
		}

		/// <summary>
		/// Equal layers count as forward; only a strictly higher layer at O makes the edge
		/// reversed.
		/// </summary>
		private static bool IsReversed(ABE edge, IEE layerIndex)
		{
			return layerIndex.J(edge.O) > layerIndex.J(edge.G);
		}
	}
}
