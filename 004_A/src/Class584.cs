using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Layout.Router.Polyline;

/// <summary>
/// Bundles the edges of an edge group that needs no hub node. Such a block has been turned so that
/// the grouped end is the source of every member, and its members are routed one after another in
/// one batch. A later member may start on any entrance of the paths already found for earlier
/// members (as <see cref="SharedPortPathSearchExtension"/> does for the members behind a hub),
/// a member that leaves the source cells through another cell than the first one did is charged
/// the invalid edge grouping penalty, and after the batch the shared segments of the members are
/// merged into segment groups, so the members leave the node at one port along a common trunk.
/// </summary>
/// <remarks>
/// The group ids themselves cannot be read here: the blocks clear them in the routing context when
/// they claim an edge end. The block of the edge stands for its group.
/// </remarks>
internal class Class584 : PathSearchExtension
{
	private double penalty;
	private NodeRoutingState currentBlock;
	private HashMap entrancesByBlock;
	private HashMap exitCellsByBlock;

	protected internal override void InitializeEdges(PathSearchContext context)
	{
		base.InitializeEdges(context);
		entrancesByBlock = new HashMap();
		exitCellsByBlock = new HashMap();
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

	protected override double CalculateCosts(CellEntrance currentEntrance, PartitionCell enteredCell, OrthogonalInterval enterInterval, EdgeCellInfo edgeCellInfo, double maxAllowedCosts)
	{
		double cost = 0.0;
		if (penalty > 0.0 && currentBlock != null && Context.IsSourceCell(currentEntrance.Cell) && !Context.IsSourceCell(enteredCell))
		{
			object cell = exitCellsByBlock[currentBlock];
			if (cell != null && cell != enteredCell)
			{
				cost = penalty;
			}
		}
		AddCostToVisualizationData("invalid edge grouping cost", cost, false);
		return cost;
	}

	/// <summary>
	/// Records the entrances of the member's path for the later members, and the cell through which
	/// the first member left the source cells.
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
		for (int i = 0; i < path.Length(); i++)
		{
			CellEntrance entrance = path.GetEntrance(i);
			if (i > 0 && exitCellsByBlock[currentBlock] == null && context.IsSourceCell(path.GetEntrance(i - 1).Cell) && !context.IsSourceCell(entrance.Cell))
			{
				exitCellsByBlock[currentBlock] = entrance.Cell;
			}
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
		exitCellsByBlock = null;
	}
}
