/*
 * For each edge, gathers the port candidates at both ends from port constraints, edge port
 * candidates or node port candidate sets, and uses the first of these that applies. When exactly
 * one fixed candidate at an end lies outside its node, a 1x1 obstacle is placed at that port. The
 * edge's first or last path request is then redirected to start or end on that obstacle. This
 * redirect happens only when the edge has no edge block and the port violation penalty outweighs
 * the other penalties.
 */
using System;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Layout;
using zaldaNia.Layout.Router.Polyline;
using zaldaNia.Algorithms.Geometry;

//准备分区操作
internal class PortObstacleAdapter : GraphPartitionExtensionAdapter {
	private const double ObstacleSize = 1.0;

	private const double Epsilon = 0.000001;

	public override void PreparePartition(PathSearchConfiguration configuration, GraphPartition graphPartition)
	{
		base.PreparePartition(configuration, graphPartition);
		LayoutGraph graph = configuration.Graph;
		PolylineRoutingContext layoutDataProvider = configuration.GetLayoutDataProvider();
		IDataProvider nodePortCandidateSetDataProvider = graph.GetDataProvider(PortCandidateSet.NodePortCandidateSetDpKey);
		// Nothing in the graph can supply a port, so the partition is left as the base adapter
		// prepared it.
		if (!layoutDataProvider.HasPortConstraints() && nodePortCandidateSetDataProvider == null && !layoutDataProvider.HasPortCandidates())
		{
			return;
		}
		IEdgeCursor edgeCursor = graph.GetEdgeCursor();
		while (edgeCursor.Ok)
		{
			zaldaNia.Algorithms.Edge edge = edgeCursor.Edge;
			Node source = edge.Source;
			Node target = edge.Target;
			ObjectArrayList sourceCandidates = new ObjectArrayList();
			ObjectArrayList targetCandidates = new ObjectArrayList();
			// A port constraint takes precedence. Edge candidates are used only without one, and
			// node candidate sets only when neither exists.
			if (HasPortConstraint(graph, edge))
			{
				PortConstraint fromNodeConstraint = layoutDataProvider.GetPortConstraint(edge, true);
				if (fromNodeConstraint != null)
				{
					sourceCandidates.Add(ToPortCandidate(fromNodeConstraint, graph, edge, true));
				}
				PortConstraint toNodeConstraint = layoutDataProvider.GetPortConstraint(edge, false);
				if (toNodeConstraint != null)
				{
					targetCandidates.Add(ToPortCandidate(toNodeConstraint, graph, edge, false));
				}
			}
			else if (HasEdgePortCandidates(layoutDataProvider, edge))
			{
				System.Collections.Generic.ICollection<object> collection = layoutDataProvider.GetPortCandidates(edge, true);
				if (collection != null && !CollectionExtensions.IsEmptyCollection(collection))
				{
					sourceCandidates.AddAll(collection);
				}
				ICollection<object> collection2 = layoutDataProvider.GetPortCandidates(edge, false);
				if (collection2 != null && !CollectionExtensions.IsEmptyCollection(collection2))
				{
					targetCandidates.AddAll(collection2);
				}
			}
			else if (HasNodePortCandidateSets(edge, nodePortCandidateSetDataProvider))
			{
				// Node sets are read for both endpoints even if only one has a set, so each lookup
				// is null-checked.
				PortCandidateSet portCandidateSet = (PortCandidateSet)nodePortCandidateSetDataProvider.Get(source);
				if (portCandidateSet != null)
				{
					IToggleable sourceEntries = portCandidateSet.EntriesI;
					while (sourceEntries.IsEnabled())
					{
						sourceCandidates.Add(((PortCandidateSet.IEntry)sourceEntries.GetValue()).PortCandidate);
					}
				}
				PortCandidateSet portCandidateSet2 = (PortCandidateSet)nodePortCandidateSetDataProvider.Get(target);
				if (portCandidateSet2 != null)
				{
					IToggleable targetEntries = portCandidateSet2.EntriesI;
					while (targetEntries.IsEnabled())
					{
						targetCandidates.Add(((PortCandidateSet.IEntry)targetEntries.GetValue()).PortCandidate);
					}
				}
			}
			Obstacle obstacle = CreatePortObstacle(graph, source, sourceCandidates);
			// The obstacle is used only when the edge has no edge block and port violations
			// dominate the penalty settings.
			if (obstacle != null && !layoutDataProvider.HasEdgeBlock(edge) && PortViolationDominates(layoutDataProvider, edge))
			{
				SegmentedPathRequest edgeInfo = layoutDataProvider.GetEdgeInfo(edge, graphPartition);
				// The source side is always the first segment request, and the redirect applies
				// only if that request really starts at the source node.
				PathRequest pathRequest = (PathRequest)edgeInfo.GetSegmentRequests()[0];
				if (pathRequest.IsAtSourceNode())
				{
					pathRequest.SetSource(obstacle);
					edgeInfo.SetSource(obstacle);
					ObjectArrayList newSourceCandidates = new ObjectArrayList(1);
					PortCandidate portCandidate = (PortCandidate)sourceCandidates[0];
					// The new candidate sits at offset 0,0 because the obstacle itself is the port
					// location. Direction and cost are copied from the first collected candidate.
					newSourceCandidates.Add(PortCandidate.CreateCandidate(0.0, 0.0, portCandidate.Direction, portCandidate.Cost));
					// Both the segment request and the whole edge request get the same source and
					// candidates, so they stay consistent.
					pathRequest.SetSourcePortCandidates(newSourceCandidates);
					edgeInfo.SetSourcePortCandidates(newSourceCandidates);
				}
			}
			Obstacle obstacle2 = CreatePortObstacle(graph, target, targetCandidates);
			if (obstacle2 != null && !layoutDataProvider.HasEdgeBlock(edge) && PortViolationDominates(layoutDataProvider, edge))
			{
				SegmentedPathRequest edgeInfo2 = layoutDataProvider.GetEdgeInfo(edge, graphPartition);
				IList<object> list = edgeInfo2.GetSegmentRequests();
				// The target side is the last segment request, mirroring the source handling
				// above.
				PathRequest pathRequest2 = (PathRequest)list[list.Count - 1];
				if (pathRequest2.IsAtTargetNode())
				{
					pathRequest2.SetTarget(obstacle2);
					edgeInfo2.SetTarget(obstacle2);
					ObjectArrayList newTargetCandidates = new ObjectArrayList(1);
					PortCandidate portCandidate2 = (PortCandidate)targetCandidates[0];
					newTargetCandidates.Add(PortCandidate.CreateCandidate(0.0, 0.0, portCandidate2.Direction, portCandidate2.Cost));
					pathRequest2.SetTargetPortCandidates(newTargetCandidates);
					edgeInfo2.SetTargetPortCandidates(newTargetCandidates);
				}
			}
			edgeCursor.Next();
		}
	}

	/// <summary>
	/// Creates a partition obstacle for every fixed candidate outside the node. It returns one only
	/// when exactly one candidate qualified, and returns null for zero or two or more.
	/// </summary>
	private Obstacle CreatePortObstacle(LayoutGraph graph, Node node, ObjectArrayList candidates)
	{
		GraphPartition graphPartition = GraphPartition;
		Obstacle obstacle = null;
		bool found = false;
		for (int i = 0; i < candidates.Count; i++)
		{
			PortCandidate portCandidate = (PortCandidate)candidates[i];
			if (portCandidate.Fixed && IsPortOutsideNode(graph, node, portCandidate))
			{
				YPoint location = GetPortLocation(graph, node, portCandidate);
				// A 1x1 square centred on the port; a port at (10,20) gives bounds (9.5,19.5,1,1).
				YRectangle bounds = new YRectangle(location.X - 0.5, location.Y - 0.5, 1.0, 1.0);
				Obstacle obstacle2 = graphPartition.CreateObstacle(bounds, new PortObstacleData());
				if (!found)
				{
					obstacle = obstacle2;
				}
				else
				{
					obstacle = null;
				}
				found = true;
			}
		}
		return obstacle;
	}

	//检查是否存在端口约束
	private bool HasPortConstraint(LayoutGraph graph, zaldaNia.Algorithms.Edge edge)
	{
		return PortConstraint.HasPC(graph, edge);
	}

	//检查是否存在端口候选集
	private bool HasEdgePortCandidates(PolylineRoutingContext context, zaldaNia.Algorithms.Edge edge)
	{
		ICollection<object> collection = context.GetPortCandidates(edge, true);
		ICollection<object> collection2 = context.GetPortCandidates(edge, false);
		if (collection != null && !CollectionExtensions.IsEmptyCollection<object>(collection))
		{
			return true;
		}
		return collection2 != null && !CollectionExtensions.IsEmptyCollection(collection2);
	}

	private bool HasNodePortCandidateSets(zaldaNia.Algorithms.Edge edge, IDataProvider dataProvider)
	{
		// True if either endpoint has a candidate set. It is false when no node candidate set
		// provider exists.
		return dataProvider != null && (dataProvider.Get(edge.Source) != null || dataProvider.Get(edge.Target) != null);
	}

	private static YPoint GetPortLocation(LayoutGraph graph, Node node, PortCandidate portCandidate)
	{
		YPoint center = graph.GetCenter(node);
		// Candidate offsets are relative to the node centre, not its top-left corner.
		double x = center.X + portCandidate.XOffset;
		double y = center.Y + portCandidate.YOffset;
		return new YPoint(x, y);
	}

	internal static bool IsPortOutsideRectangle(YRectangle rectangle, PortCandidate portCandidate)
	{
		// Enlarges the rectangle by 0.000001 on each side, so a port on the border or within that
		// distance of it does not count as outside.
		YRectangle enlarged = new YRectangle(rectangle.X - 0.000001, rectangle.Y - 0.000001, rectangle.Width + 0.000002, rectangle.Height + 0.000002);
		YPoint center = new YPoint(rectangle.X + rectangle.Width / 2.0, rectangle.Y + rectangle.Height / 2.0);
		return IsOutside(enlarged, center, portCandidate);
	}

	internal static bool IsPortOutsideNode(LayoutGraph graph, Node node, PortCandidate portCandidate)
	{
		INodeLayout nodeLayout = graph.GetNodeLayout(node);
		// Uses the same tolerance as IsPortOutsideRectangle, applied to the node's layout bounds.
		YRectangle enlarged = new YRectangle(nodeLayout.X - 0.000001, nodeLayout.Y - 0.000001, nodeLayout.Width + 0.000002, nodeLayout.Height + 0.000002);
		YPoint center = graph.GetCenter(node);
		return IsOutside(enlarged, center, portCandidate);
	}

	private static bool IsOutside(YRectangle rectangle, YPoint center, PortCandidate portCandidate)
	{
		YPoint location = new YPoint(center.X + portCandidate.XOffset, center.Y + portCandidate.YOffset);
		return !YRectangle.Contains(rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height, location.X, location.Y, true);
	}

	private static PortCandidate ToPortCandidate(PortConstraint portConstraint, LayoutGraph graph, zaldaNia.Algorithms.Edge edge, bool atSource)
	{
		// The AtAnySide case passes 255 instead of the constraint's side.
		int side = (portConstraint.AtAnySide ? 255 : (sbyte)portConstraint.Side);
		// A strong constraint becomes a fixed candidate at the edge's current relative end point
		// with cost 0. A weak one only fixes the direction.
		if (portConstraint.Strong)
		{
			YPoint yPoint = (atSource ? graph.GetSourcePointRel(edge) : graph.GetTargetPointRel(edge));
			return PortCandidate.CreateCandidate(yPoint.X, yPoint.Y, (PortDirections)side, 0.0);
		}
		return PortCandidate.CreateCandidate((PortDirections)side);
	}

	private static bool PortViolationDominates(PolylineRoutingContext context, zaldaNia.Algorithms.Edge edge)
	{
		PenaltySettings penaltySettings = context.GetEdgeLayoutDescriptor(edge).PenaltySettings;
		double num = penaltySettings.PortViolationPenalty;
		// A port violation penalty of 10 or less never dominates.
		if (num <= 10.0)
		{
			return false;
		}
		// Bend and edge crossing penalties are scaled by 5 before comparing. For example, a
		// penalty of 50 with bend 8 (giving 40), edge crossing 9 (giving 45) and all other
		// penalties below 50 returns true.
		return num > penaltySettings.BendPenalty * 5.0 && num > penaltySettings.EdgeLabelCrossingPenalty && num > penaltySettings.NodeLabelCrossingPenalty && num > penaltySettings.NodeCrossingPenalty && num > penaltySettings.GroupNodeCrossingPenalty && num > penaltySettings.EdgeCrossingPenalty * 5.0;
	}

	/// <summary>
	/// Empty marker attached to each obstacle that CreatePortObstacle makes.
	/// </summary>
	internal class PortObstacleData
	{
	}
}
