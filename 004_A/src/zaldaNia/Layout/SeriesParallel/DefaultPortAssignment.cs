namespace zaldaNia.Layout.SeriesParallel
{
	using zaldaNia.Algorithms;
	using zaldaNia.Algorithms.Util;
	using zaldaNia.Algorithms.Geometry;
	using System.Collections.Generic;

	/// <summary>
	/// An <see cref="IPortAssignment"/> implementation taking port constraints
	/// and port groups into account.
	/// </summary>
	/// <remarks>
	/// This class determines a port placement for a graph's edges while processing
	/// port constraints (see <see cref="PortConstraint"/> in order to comply with edge
	/// ordering and placement wishes. For example, if multiple edges leave their source
	/// node on the <see cref="PortSide.North" /> side, the placement of their source ports may
	/// be different based on the fact whether any of them is annotated with a north side port
	/// constraint or not. Furthermore, the order of the ports can be influenced by port constraints
	/// that determine how edges should be ordered w.r.t. others.
	/// </remarks>
	/// <seealso cref="PortConstraint"/>
	public class DefaultPortAssignment:IPortAssignment
	{
		private PortAssignmentMode mode;
		private double borderGapToPortGapRatio;
		private ForkStyle forkStyle;
		private System.Collections.Generic.IList<object> topConnectors;
		private System.Collections.Generic.IList<object> bottomConnectors;

		public DefaultPortAssignment():this(PortAssignmentMode.Center, 0.5)
		{
		}

		public DefaultPortAssignment(PortAssignmentMode mode, double ratio = 0.5)
		{
			Mode = mode;
			BorderGapToPortGapRatio = ratio;
		}

		/// <seealso cref="IPortAssignment.AssignPorts(LayoutGraph,zaldaNia.Algorithms.Node)"/>
		public virtual void AssignPorts(LayoutGraph graph, zaldaNia.Algorithms.Node node)
		{
			IDataProvider portGroupId1 = graph.GetDataProvider(PortConstraintKeys.SourceGroupIdDpKey);
			IDataProvider sourcePortConstraintDp = graph.GetDataProvider(PortConstraintKeys.SourcePortConstraintDpKey);
			IDataProvider portGroupId2 = graph.GetDataProvider(PortConstraintKeys.TargetGroupIdDpKey);
			IDataProvider targetPortConstraintDp = graph.GetDataProvider(PortConstraintKeys.TargetPortConstraintDpKey);
			// The shortcut applies only when no port group or port constraint data is registered
			// on the graph at all.
			if (portGroupId1 == null && sourcePortConstraintDp == null && portGroupId2 == null && targetPortConstraintDp == null)
			{
				// With no data registered and the AtNode fork style, the full path below still
				// runs, so the connector lists are read.
				if (ForkStyle != zaldaNia.Layout.SeriesParallel.ForkStyle.AtNode)
				{
					INodeLayout nodeLayout = graph.GetNodeLayout(node);
					int index = 0;
					for (zaldaNia.Algorithms.Edge inEdge = node.FirstInEdge; inEdge != null; inEdge = inEdge.NextInEdge)
					{
						IEdgeLayout edgeLayout = graph.GetEdgeLayout(inEdge);
						// In-edges end on the north side and out-edges start on the south side,
						// each numbered in adjacency order.
						PlacePort(nodeLayout, edgeLayout, PortSide.North, index++, node.InDegree, false);
					}
					index = 0;
					for (zaldaNia.Algorithms.Edge outEdge = node.FirstOutEdge; outEdge != null; outEdge = outEdge.NextOutEdge)
					{
						IEdgeLayout outEdgeLayout = graph.GetEdgeLayout(outEdge);
						PlacePort(nodeLayout, outEdgeLayout, PortSide.South, index++, node.OutDegree, true);
					}
					return;
				}
			}
			IEdgeMap groupedEdges = Maps.CreateHashedEdgeMap();
			IDataMap sourceGroups = Maps.CreateHashedDataMap();
			IDataMap targetGroups = Maps.CreateHashedDataMap();
			zaldaNia.Algorithms.EdgeList sourceGroupLeaders = new zaldaNia.Algorithms.EdgeList();
			zaldaNia.Algorithms.EdgeList targetGroupLeaders = new zaldaNia.Algorithms.EdgeList();
			zaldaNia.Algorithms.EdgeList bottomEdges = new zaldaNia.Algorithms.EdgeList();
			zaldaNia.Algorithms.EdgeList topEdges = new zaldaNia.Algorithms.EdgeList();
			zaldaNia.Algorithms.EdgeList rightEdges = new zaldaNia.Algorithms.EdgeList();
			zaldaNia.Algorithms.EdgeList leftEdges = new zaldaNia.Algorithms.EdgeList();
			for (zaldaNia.Algorithms.Edge inEdge = node.FirstInEdge; inEdge != null; inEdge = inEdge.NextInEdge)
			{
				// The first edge seen with a group id becomes its leader and is placed normally;
				// later edges with that id are only collected and later take the leader's point.
				if (portGroupId2 != null && portGroupId2.Get(inEdge) != null)
				{
					if (targetGroups.Get(portGroupId2.Get(inEdge)) != null)
					{
						((zaldaNia.Algorithms.EdgeList) targetGroups.Get(portGroupId2.Get(inEdge))).Add(inEdge);
						groupedEdges.SetBool(inEdge, true);
					}
					else
					{
						targetGroups.Set(portGroupId2.Get(inEdge), new zaldaNia.Algorithms.EdgeList());
						targetGroupLeaders.Add(inEdge);
					}
				}
				if (!groupedEdges.GetBool(inEdge))
				{
					// The same list is passed as both north and south, so every unconstrained or
					// north/south in-edge ends up on the top side.
					DistributeEdge(inEdge, node, targetPortConstraintDp, topEdges, topEdges, rightEdges, leftEdges);
				}
			}
			for (zaldaNia.Algorithms.Edge outEdge = node.FirstOutEdge; outEdge != null; outEdge = outEdge.NextOutEdge)
			{
				if (portGroupId1 != null && portGroupId1.Get(outEdge) != null)
				{
					if (sourceGroups.Get(portGroupId1.Get(outEdge)) != null)
					{
						((zaldaNia.Algorithms.EdgeList) sourceGroups.Get(portGroupId1.Get(outEdge))).Add(outEdge);
						groupedEdges.SetBool(outEdge, true);
					}
					else
					{
						sourceGroups.Set(portGroupId1.Get(outEdge), new zaldaNia.Algorithms.EdgeList());
						sourceGroupLeaders.Add(outEdge);
					}
				}
				if (!groupedEdges.GetBool(outEdge))
				{
					// Out-edges are passed the bottom list twice, so north/south constraints on a
					// source both lead to the bottom side.
					DistributeEdge(outEdge, node, sourcePortConstraintDp, bottomEdges, bottomEdges, rightEdges, leftEdges);
				}
			}
			// The east list is reversed so that it follows the opposite direction to the west
			// list.
			rightEdges.Reverse();
			if (ForkStyle == zaldaNia.Layout.SeriesParallel.ForkStyle.AtNode)
			{
				// Only sides with two or more edges are split; a single edge stays where it is.
				if (topEdges.Count > 1)
				{
					System.Collections.Generic.IList<object> topConnectors = GetTopConnectors();
					IDictionary<object, object> topEndPoints = new ReferenceDictionary();
					IToggleable topIterator = global::CollectionExtensions.AsIterator<object>(topConnectors);
					while (topIterator.IsEnabled())
					{
						EdgeGroupBounds.EdgeEndPoint endPoint = (EdgeGroupBounds.EdgeEndPoint) topIterator.GetValue();
						topEndPoints[endPoint.Edge()] = endPoint;
					}
					zaldaNia.Algorithms.EdgeList rightTopEdges = new zaldaNia.Algorithms.EdgeList();
					zaldaNia.Algorithms.IEdgeCursor edgeCursor = topEdges.Edges();
					while (edgeCursor.Ok)
					{
						zaldaNia.Algorithms.Edge edge = edgeCursor.Edge;
						// The top connectors must hold an end point for every top edge; a missing
						// one gives null here and the cast or GetX fails.
						EdgeGroupBounds.EdgeEndPoint topEndPoint = (EdgeGroupBounds.EdgeEndPoint) topEndPoints[edge];
						// An end point exactly at the node's centre X leaves the edge on the top
						// side.
						if (topEndPoint.GetX() < graph.GetCenterX(node))
						{
							topEdges.Remove(edge);
							// Top edges moved left go to the front of the west list, while bottom
							// edges moved left go to the back, keeping the order around the node.
							leftEdges.AddFirst(edge);
						}
						else if (topEndPoint.GetX() > graph.GetCenterX(node))
						{
							topEdges.Remove(edge);
							rightTopEdges.Add(edge);
						}
						edgeCursor.Next();
					}
					if (!rightTopEdges.IsEmpty())
					{
						rightEdges.AddAll(rightTopEdges);
					}
				}
				if (bottomEdges.Count > 1)
				{
					System.Collections.Generic.IList<object> bottomConnectors = GetBottomConnectors();
					IDictionary<object, object> bottomEndPoints = new ReferenceDictionary();
					IToggleable bottomIterator = global::CollectionExtensions.AsIterator<object>(bottomConnectors);
					while (bottomIterator.IsEnabled())
					{
						EdgeGroupBounds.EdgeEndPoint endPoint = (EdgeGroupBounds.EdgeEndPoint) bottomIterator.GetValue();
						bottomEndPoints[endPoint.Edge()] = endPoint;
					}
					zaldaNia.Algorithms.EdgeList rightBottomEdges = new zaldaNia.Algorithms.EdgeList();
					zaldaNia.Algorithms.IEdgeCursor bottomCursor = bottomEdges.Edges();
					while (bottomCursor.Ok)
					{
						zaldaNia.Algorithms.Edge bottomEdge = bottomCursor.Edge;
						EdgeGroupBounds.EdgeEndPoint bottomEndPoint = (EdgeGroupBounds.EdgeEndPoint) bottomEndPoints[bottomEdge];
						if (bottomEndPoint.GetX() < graph.GetCenterX(node))
						{
							bottomEdges.Remove(bottomEdge);
							leftEdges.Add(bottomEdge);
						}
						else if (bottomEndPoint.GetX() > graph.GetCenterX(node))
						{
							bottomEdges.Remove(bottomEdge);
							rightBottomEdges.AddFirst(bottomEdge);
						}
						bottomCursor.Next();
					}
					if (!rightBottomEdges.IsEmpty())
					{
						rightEdges.AddAll(rightBottomEdges);
					}
				}
			}
			AssignPortsToSide(graph, node, topEdges, PortSide.North);
			AssignPortsToSide(graph, node, bottomEdges, PortSide.South);
			AssignPortsToSide(graph, node, rightEdges, PortSide.East);
			AssignPortsToSide(graph, node, leftEdges, PortSide.West);
			// Group members are copied only after every leader has its port, since they reuse the
			// leader's relative point.
			CopyGroupPorts(graph, sourceGroupLeaders, sourceGroups, portGroupId1, node);
			CopyGroupPorts(graph, targetGroupLeaders, targetGroups, portGroupId2, node);
		}

		private void DistributeEdge(zaldaNia.Algorithms.Edge edge, zaldaNia.Algorithms.Node node, IDataProvider portConstraints, zaldaNia.Algorithms.EdgeList northEdges, zaldaNia.Algorithms.EdgeList southEdges, zaldaNia.Algorithms.EdgeList eastEdges, zaldaNia.Algorithms.EdgeList westEdges)
		{
			PortConstraint portConstraint = portConstraints != null ? (PortConstraint) portConstraints.Get(edge) : null;
			if (portConstraint != null && !portConstraint.AtAnySide)
			{
				// A strong constraint on a named side puts the edge in no list, so no port is
				// assigned to it here.
				if (!portConstraint.Strong)
				{
					switch (portConstraint.Side)
					{
						case PortSide.North:
							northEdges.Add(edge);
							return;
						case PortSide.South:
							southEdges.Add(edge);
							return;
						case PortSide.East:
							eastEdges.Add(edge);
							return;
						case PortSide.West:
							westEdges.Add(edge);
							return;
					}
				}
			}
			else
			{
				// With no constraint, or an any-side one, sources go south and targets go north.
				if (edge.Source == node)
				{
					southEdges.Add(edge);
					return;
				}
				northEdges.Add(edge);
			}
		}

		private void AssignPortsToSide(LayoutGraph graph, zaldaNia.Algorithms.Node node, zaldaNia.Algorithms.EdgeList edges, PortSide side)
		{
			if (edges.IsEmpty())
			{
				return;
			}
			INodeLayout nodeLayout = graph.GetNodeLayout(node);
			int index = 0;
			zaldaNia.Algorithms.IEdgeCursor edgeCursor = edges.Edges();
			while (edgeCursor.Ok)
			{
				zaldaNia.Algorithms.Edge edge = edgeCursor.Edge;
				IEdgeLayout edgeLayout = graph.GetEdgeLayout(edge);
				bool atSource = edge.Source == node;
				switch (side)
				{
					case PortSide.North:
					case PortSide.South:
						{
							// On the top or bottom side an edge keeps the side its own constraint
							// names, so a south-constrained in-edge collected on top is still
							// placed on the south border.
							PortConstraint portConstraint = atSource ? PortConstraint.GetSPC(graph, edge) : PortConstraint.GetTPC(graph, edge);
							PortSide portSide = portConstraint != null ? portConstraint.Side : side;
							PlacePort(nodeLayout, edgeLayout, portSide, index++, edges.Count, atSource);
							break;
						}
					default:
						{
							PlacePort(nodeLayout, edgeLayout, side, index++, edges.Count, atSource);
							break;
						}
				}
				edgeCursor.Next();
			}
		}

		private void CopyGroupPorts(LayoutGraph graph, zaldaNia.Algorithms.EdgeList groupLeaders, IDataMap groups, IDataProvider groupIds, zaldaNia.Algorithms.Node node)
		{
			if (groupLeaders.IsEmpty())
			{
				return;
			}
			zaldaNia.Algorithms.IEdgeCursor edgeCursor = groupLeaders.Edges();
			while (edgeCursor.Ok)
			{
				zaldaNia.Algorithms.Edge edge = edgeCursor.Edge;
				zaldaNia.Algorithms.IEdgeCursor memberCursor = ((zaldaNia.Algorithms.EdgeList) groups.Get(groupIds.Get(edge))).Edges();
				while (memberCursor.Ok)
				{
					zaldaNia.Algorithms.Edge member = memberCursor.Edge;
					if (member.Source == node)
					{
						// A grouped edge can belong to this node at either end, so the end that
						// touches the node decides which point is copied.
						graph.SetSourcePointRel(member, graph.GetSourcePointRel(edge));
					}
					else
					{
						graph.SetTargetPointRel(member, graph.GetTargetPointRel(edge));
					}
					memberCursor.Next();
				}
				edgeCursor.Next();
			}
		}

		private void PlacePort(INodeLayout nodeLayout, IEdgeLayout edgeLayout, PortSide side, int index, int count, bool atSource)
		{
			double width = nodeLayout.Width;
			double height = nodeLayout.Height;
			switch (mode)
			{
				case PortAssignmentMode.Center:
					if (atSource)
					{
						// Center mode places every port at the node's centre, whatever the side,
						// index or count.
						edgeLayout.SourcePoint = YPoint.Origin;
					}
					else
					{
						edgeLayout.TargetPoint = YPoint.Origin;
					}
					return;
				case PortAssignmentMode.Distributed:
					{
						double portBorderGap;
						double portDistanceDelta;
						YPoint point;
						switch (side)
						{
							case PortSide.West:
								portBorderGap = GetPortBorderGap(height, count);
								portDistanceDelta = GetPortDistanceDelta(height, count, portBorderGap);
								// Points are relative to the node's centre. For example, height
								// 100, three ports and ratio 0.5 give a gap of 0.5*100/3 ≈ 16.7
								// and a step of ≈33.3, so Y is ≈-33.3, 0 and 33.3.
								point = new YPoint(-width * 0.5, portBorderGap + (index * portDistanceDelta) - (height * 0.5));
								break;
							case PortSide.North:
								portBorderGap = GetPortBorderGap(width, count);
								portDistanceDelta = GetPortDistanceDelta(width, count, portBorderGap);
								point = new YPoint(portBorderGap + (index * portDistanceDelta) - (width * 0.5), -height * 0.5);
								break;
							case PortSide.South:
								portBorderGap = GetPortBorderGap(width, count);
								portDistanceDelta = GetPortDistanceDelta(width, count, portBorderGap);
								point = new YPoint(portBorderGap + (index * portDistanceDelta) - (width * 0.5), height * 0.5);
								break;
							case PortSide.East:
								portBorderGap = GetPortBorderGap(height, count);
								portDistanceDelta = GetPortDistanceDelta(height, count, portBorderGap);
								point = new YPoint(width * 0.5, portBorderGap + (index * portDistanceDelta) - (height * 0.5));
								break;
							// A side other than the four named ones places the port on the bottom
							// border for a source and on the top border for a target.
							default:
								portBorderGap = GetPortBorderGap(width, count);
								portDistanceDelta = GetPortDistanceDelta(width, count, portBorderGap);
								if (atSource)
								{
									point = new YPoint(portBorderGap + (index * portDistanceDelta) - (width * 0.5), height * 0.5);
								}
								else
								{
									point = new YPoint(portBorderGap + (index * portDistanceDelta) - (width * 0.5), -height * 0.5);
								}
								break;
						}
						if (atSource)
						{
							edgeLayout.SourcePoint = point;
						}
						else
						{
							edgeLayout.TargetPoint = point;
						}
						return;
					}
			}
		}

		/// <summary>
		/// Computes the gap between a border and the first/last port of that border based on
		/// <see cref="BorderGapToPortGapRatio"/> and the number of ports at the side.
		/// </summary>
		/// <returns> the port border gap for a side with the specified length and the specified number ports. </returns>
		protected virtual double GetPortBorderGap(double sideLength, int edgeCount)
		{
			// Zero or one port sits at the middle of the side.
			if (edgeCount <= 1)
			{
				return sideLength * 0.5;
			}
			double num = BorderGapToPortGapRatio;
			// The border gap is the ratio times the port step, and the side is 2*gap + (n-1)*step.
			// For example, length 100, n=5 and ratio 0.5 give 0.5*100/5 = 10.
			return num * (sideLength / ((double) edgeCount - 1 + 2.0 * num));
		}

		/// <summary>
		/// Computes the gap between adjacent ports based on the length of the side,
		/// the number of ports at the side and the precomputed gap between the first/last port
		/// and the border it are attached to.
		/// </summary>
		/// <returns> the gap between adjacent ports using the specified parameters. </returns>
		protected virtual double GetPortDistanceDelta(double sideLength, int edgeCount, double portBorderGap)
		{
			if (edgeCount <= 1)
			{
				return 0.0;
			}
			// Continuing the example, (100 - 20)/4 = 20 between neighbouring ports.
			return (sideLength - 2.0 * portBorderGap) / ((double) edgeCount - 1);
		}

		/// <summary>
		/// Gets or sets the port assignment mode.
		/// </summary>
		public virtual PortAssignmentMode Mode
		{
			get
			{
				return mode;
			}
			set
			{
				switch (value)
				{
					case PortAssignmentMode.Center:
					case PortAssignmentMode.Distributed:
						break;

					default:
						throw new System.ArgumentException("Unknown mode: " + value);
				}
				mode = value;
			}
		}

		/// <summary>
		/// Gets or sets the ratio of the gap between a border and the first/last port to the gap between adjacent ports.
		/// </summary>
		public virtual double BorderGapToPortGapRatio
		{
			get
			{
				return borderGapToPortGapRatio;
			}
			set
			{
				// A ratio of zero is allowed and puts the outer ports exactly on the corners.
				if (value < 0.0)
				{
					throw new System.ArgumentException("Negative ratio: " + value.ToString());
				}
				borderGapToPortGapRatio = value;
			}
		}

		/// <summary>
		/// Gets or sets the fork style.
		/// </summary>
		/// <returns> this instance's <see cref="ForkStyle"/>. </returns>
		/// <seealso cref="ForkStyle"/>
		public virtual ForkStyle ForkStyle
		{
			get
			{
				return forkStyle;
			}
			set
			{
				switch (value)
				{
					case zaldaNia.Layout.SeriesParallel.ForkStyle.OutsideNode:
					case zaldaNia.Layout.SeriesParallel.ForkStyle.AtNode:
						break;

					default:
						throw new System.ArgumentException("Unknown fork style: " + value);
				}
				forkStyle = value;
			}
		}

		/// <summary>
		/// <see cref="ForkLayouterStage"/> may use this special placement strategy which augments
		/// its placement algorithm if it has to compute a placement that allows the edges to meet
		/// in a single point at the respective node.
		/// </summary>
		/// <returns> list of fork graph edges in their order for their sources at the top border if needed </returns>
		/// <seealso cref="System.Collections.Generic.IList{E}"/>
		internal virtual System.Collections.Generic.IList<object> GetTopConnectors()
		{
			return topConnectors;
		}

		/// <seealso cref="GetTopConnectors()"/>
		internal virtual void SetTopConnectors(System.Collections.Generic.IList<object> topConnectors)
		{
			this.topConnectors = topConnectors;
		}

		/// <returns> list of fork graph edges in their order for their targets at the bottom border if needed </returns>
		internal virtual System.Collections.Generic.IList<object> GetBottomConnectors()
		{
			return bottomConnectors;
		}

		/// <seealso cref="GetBottomConnectors()"/>
		internal virtual void SetBottomConnectors(System.Collections.Generic.IList<object> bottomConnectors)
		{
			this.bottomConnectors = bottomConnectors;
		}
	}
}
