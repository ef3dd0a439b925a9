using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Layout;
using zaldaNia.Layout.Router.Polyline;

/// <summary>
/// Bundles the edges of an edge group that needs no hub node. Such a block has been turned so that
/// the grouped end is the source of every member, and its members are routed one after another in
/// one batch. A later member may start on any entrance of the paths already found for earlier
/// members (as <see cref="SharedPortPathSearchExtension"/> does for the members behind a hub),
/// a member whose first segment leaves the owner in another direction than the earlier members'
/// did, or runs on where none of their first segments' locations is left, is charged the invalid
/// edge grouping penalty, and after the batch the shared segments of the members are merged into
/// segment groups, so the members leave the node at one port along a common trunk.
/// </summary>
/// <remarks>
/// The group ids themselves cannot be read here: the blocks clear them in the routing context when
/// they claim an edge end. The block of the edge stands for its group.
/// </remarks>
internal class EdgeGroupingExtension : PathSearchExtension
{
	private double penalty;
	private NodeRoutingState currentBlock;
	private HashMap entrancesByBlock;
	private HashMap trunksByBlock;

	protected internal override void InitializeEdges(PathSearchContext context)
	{
		base.InitializeEdges(context);
		entrancesByBlock = new HashMap();
		trunksByBlock = new HashMap();
	}

	/// <summary>
	/// Only members of a primary block without hub count, and only at the block's owner as source.
	/// </summary>
	protected internal override void InitializeCurrentEdge(PathSearchContext context)
	{
		base.InitializeCurrentEdge(context);
		currentBlock = null;
		PolylineRoutingContext routingContext = Configuration.GetLayoutDataProvider();
		if (!routingContext.HasBlocks())
		{
			return;
		}
		Edge edge = context.CurrentEdge;
		NodeRoutingState block = routingContext.GetEdgeBlock(edge);
		if (block != null && !block.HasPendingNode() && !block.IsSecondary() && !edge.SelfLoop && edge.Source == block.OwnerNode())
		{
			currentBlock = block;
		}
	}

	protected internal override void InitializeCurrentPathRequest(PathSearchContext context)
	{
		base.InitializeCurrentPathRequest(context);
		penalty = context.CurrentEdgeLayoutDescriptor.PenaltySettings.InvalidEdgeGroupingPenalty;
	}

	/// <summary>
	/// Offers the entrances of earlier members' paths, free of cost, to a request that starts at
	/// the owner; cells that are source or target cells of this request are left out.
	/// </summary>
	protected internal override void AppendStartEntrances(IList<object> allStartEntrances)
	{
		if (currentBlock == null || Context.CurrentRequest.Source.Data != currentBlock.OwnerNode())
		{
			return;
		}
		ObjectArrayList entrances = (ObjectArrayList) entrancesByBlock[currentBlock];
		if (entrances == null)
		{
			return;
		}
		for (int i = 0; i < entrances.Count; i++)
		{
			CellEntrance entrance = (CellEntrance) entrances[i];
			if (!Context.IsSourceCell(entrance.Cell) && !Context.IsTargetCell(entrance.Cell))
			{
				entrance.SetTargetActive(false);
				entrance.Costs = 0.0;
				allStartEntrances.Add(entrance);
			}
		}
	}

	protected internal override double CalculateStartEntranceCost(CellEntrance startEntrance)
	{
		return CalculateCosts(startEntrance.PreviousEntrance, startEntrance.EnterDirection, startEntrance.EnterInterval);
	}

	protected override double CalculateCosts(CellEntrance currentEntrance, PartitionCell enteredCell, OrthogonalInterval enterInterval, EdgeCellInfo edgeCellInfo, double maxAllowedCosts)
	{
		double cost = CalculateCosts(currentEntrance, edgeCellInfo.ExitDirection, enterInterval);
		AddCostToVisualizationData("invalid edge grouping cost", cost, false);
		return cost;
	}

	/// <summary>
	/// The penalty for the step in the given direction through the given interval after the given
	/// entrance of a member's path, charged once: at the start if the member leaves in another
	/// direction than the trunk, else at the step where its first segment runs on beyond the
	/// trunk's locations.
	/// </summary>
	private double CalculateCosts(CellEntrance entrance, Direction direction, OrthogonalInterval interval)
	{
		Trunk trunk = currentBlock != null ? (Trunk) trunksByBlock[currentBlock] : null;
		if (penalty <= 0.0 || trunk == null || Context.CurrentRequest.Source.Data != currentBlock.OwnerNode())
		{
			return 0.0;
		}
		Interval range = null;
		for (CellEntrance e = entrance; e.PreviousEntrance != null; e = e.PreviousEntrance)
		{
			range = e.EnterDirection != trunk.Direction ? null : range == null ? e.EnterInterval.Range : Interval.CalculateIntersection(range, e.EnterInterval.Range);
			if (range == null || !range.Intersects(trunk.Range))
			{
				// the first segment ended before, or was charged already
				return 0.0;
			}
		}
		if (direction != trunk.Direction)
		{
			return range == null ? penalty : 0.0;
		}
		range = Interval.CalculateIntersection(range ?? interval.Range, interval.Range);
		return range != null && range.Intersects(trunk.Range) ? 0.0 : penalty;
	}

	/// <summary>
	/// Records the entrances of the member's path for the later members, and narrows the trunk to
	/// the locations its first segment shares with the earlier members' ones.
	/// </summary>
	protected internal override void FinalizeCurrentEdge(PathSearchContext context)
	{
		base.FinalizeCurrentEdge(context);
		if (currentBlock == null)
		{
			return;
		}
		Path path = context.PathSearch.GetFinalizedPath(context.CurrentEdge);
		if (path == null)
		{
			return;
		}
		ObjectArrayList entrances = (ObjectArrayList) entrancesByBlock[currentBlock];
		if (entrances == null)
		{
			entrances = new ObjectArrayList();
			entrancesByBlock[currentBlock] = entrances;
		}
		Trunk trunk = path.Length() > 1 ? new Trunk(path.GetEntrance(1).EnterDirection, path.GetEntrance(1).EnterInterval.Range) : null;
		for (int i = 2; trunk != null && i < path.Length() && path.GetEntrance(i).EnterDirection == trunk.Direction && trunk.Range.Intersects(path.GetEntrance(i).EnterInterval.Range); i++)
		{
			trunk.Range = Interval.CalculateIntersection(trunk.Range, path.GetEntrance(i).EnterInterval.Range);
		}
		Trunk earlier = (Trunk) trunksByBlock[currentBlock];
		if (earlier == null)
		{
			trunksByBlock[currentBlock] = trunk;
		}
		else if (trunk != null && trunk.Direction == earlier.Direction && trunk.Range.Intersects(earlier.Range))
		{
			earlier.Range = Interval.CalculateIntersection(earlier.Range, trunk.Range);
		}
		for (int i = 0; i < path.Length(); i++)
		{
			CellEntrance entrance = path.GetEntrance(i);
			if (entrance.EnterInterval != null && entrance.PreviousEntrance != null && !entrances.Contains(entrance))
			{
				entrances.Add(entrance);
			}
		}
	}

	/// <summary>
	/// Merges the shared segments of each block routed in this batch, once per block.
	/// </summary>
	protected internal override void FinalizeEdges(PathSearchContext context)
	{
		base.FinalizeEdges(context);
		PolylineRoutingContext routingContext = Configuration.GetLayoutDataProvider();
		if (!routingContext.HasBlocks())
		{
			return;
		}
		HashSet handledBlocks = new HashSet();
		IEdgeCursor edges = context.Edges;
		while (edges.Ok)
		{
			NodeRoutingState block = routingContext.GetEdgeBlock(edges.Edge);
			if (block != null && !block.HasPendingNode() && !block.IsSecondary() && entrancesByBlock[block] != null && handledBlocks.TryAdd(block))
			{
				SharedPortPathSearchExtension.PartitionSharedSegments(context, block);
			}
			edges.Next();
		}
	}

	protected internal override void CleanUp()
	{
		base.CleanUp();
		currentBlock = null;
		entrancesByBlock = null;
		trunksByBlock = null;
	}

	/// <summary>The direction in which a block's members leave the owner, and the locations their first segments share.</summary>
	private sealed class Trunk
	{
		internal readonly Direction Direction;
		internal Interval Range;

		internal Trunk(Direction direction, Interval range)
		{
			Direction = direction;
			Range = range;
		}
	}
}
