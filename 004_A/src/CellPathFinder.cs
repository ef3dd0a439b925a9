/*
 * Decides, for one path request, whether a coarse pre-routing over partition cells is needed. If
 * it is, it marks the cells a path should take through penalized areas, such as crossed nodes or
 * labels. SearchPath first runs a priority search from the cells around the source toward the
 * cells around the target. If that search meets the target side, or the request is of a kind that
 * skips pre-routing, the shared PartitionCellState is marked suppressed. Otherwise cells are
 * flooded into regions of equal penalty state, and the regions become nodes of a small graph whose
 * edges cost 1 for entering a penalized region. The cells of the cheapest region paths are then
 * reserved and ranked. Per-cell obstacle sets, cell region values and the region graph survive
 * across calls until one of the three crossing penalties changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Layout;

using zaldaNia.Algorithms.Util;
using zaldaNia.Layout.Router.Polyline;

internal class CellPathFinder
{
	private readonly PathSearchConfiguration configuration;

	private readonly GraphPartition partition;

	/// <summary>
	/// Set at the start of each SearchPath call. Every helper reads the current request, its source
	/// and target cells and the pre-routing result through this field, so the helpers only make
	/// sense during that call.
	/// </summary>
	private PathSearchContext context;

	/// <summary>
	/// Settings of the latest request. The next request's settings are compared against them, and
	/// ComputePenalties reads its penalty values from here.
	/// </summary>
	private PenaltySettings activeSettings;

	/// <summary>
	/// Maps a cell to the set of obstacle data (nodes, node label data, edge label data) that
	/// penalizes it. An empty set marks a cell that was checked and found unpenalized.
	/// </summary>
	private HashMap cellObstacles;

	/// <summary>
	/// One node per region value. It is built by BuildRegionGraph and reused while regionGraphDirty
	/// stays false.
	/// </summary>
	private Graph regionGraph;

	/// <summary>
	/// Cost 1 when an edge enters a penalized region and 0 otherwise, so a path's total counts the
	/// penalized regions it enters.
	/// </summary>
	private IEdgeMap regionEdgeCosts;

	/// <summary>
	/// Maps a region value (the Id of the cell that started the flood) to its region node.
	/// </summary>
	private IDataMap regionNodes;

	/// <summary>
	/// Maps a region node to the YList of cells that share its value.
	/// </summary>
	private INodeMap regionCells;

	/// <summary>
	/// Starts true so that the first search builds the region graph.
	/// </summary>
	private bool regionGraphDirty = true;

	internal CellPathFinder(PathSearchConfiguration pathSearchConfiguration)
	{
		configuration = pathSearchConfiguration;
		partition = pathSearchConfiguration.EdgeRouter.Partition;
		cellObstacles = new HashMap();
	}

	internal virtual void SearchPath(PathSearchContext pathSearchContext)
	{
		// Stored before anything else because CheckSuppressed, ComputeRegions and the other
		// helpers reach the request only through this field.
		context = pathSearchContext;
		PartitionCellState preRoutingResult = pathSearchContext.GetPreRoutingResult();
		PenaltySettings penaltySettings = pathSearchContext.CurrentRequest.Descriptor.PenaltySettings;
		// Changed crossing penalties invalidate cached obstacle sets, cell region values and the
		// region graph together. The first call skips this branch because activeSettings is still
		// null, but the dirty flag already starts true.
		if (PenaltiesChanged(penaltySettings))
		{
			cellObstacles = new HashMap();
			preRoutingResult.ResetCellValues();
			regionGraphDirty = true;
		}
		// Must be set before CheckSuppressed, because ComputePenalties reads the penalties from
		// activeSettings.
		activeSettings = penaltySettings;
		// Besides deciding suppression, CheckSuppressed stores StartCell and EndCell, which the
		// region lookup below relies on.
		bool suppressed = CheckSuppressed(true);
		preRoutingResult.IsSuppressed = suppressed;
		if (suppressed)
		{
			return;
		}
		// Regions are flooded from the request's first source cell. Later calls reuse the graph
		// and the cell values for as long as the penalties stay the same.
		if (regionGraphDirty)
		{
			YList regionCellList = ComputeRegions();
			BuildRegionGraph(regionCellList);
			regionGraphDirty = false;
		}
		// Start and end cells are mapped to region nodes through the region value stored on each
		// cell.
		Node sourceNode = (Node)regionNodes.Get(preRoutingResult.GetCellValue(preRoutingResult.StartCell));
		Node targetNode = (Node)regionNodes.Get(preRoutingResult.GetCellValue(preRoutingResult.EndCell));
		ObjectArrayList paths = new ObjectArrayList();
		int minCost = int.MaxValue;
		// Asks for up to 10 cheapest region paths but keeps only those that cost as much as the
		// first. Because minCost starts at int.MaxValue, the first path is always kept, and the
		// first costlier path ends the loop.
		ICursor cursor = ShortestPaths.KShortestPathsCursor(regionGraph, regionEdgeCosts, sourceNode, targetNode, 10);
		while (cursor.Ok)
		{
			EdgeList edgeList = (EdgeList)cursor.Current;
			int cost = 0;
			IEdgeCursor edgeCursor = edgeList.Edges();
			while (edgeCursor.Ok)
			{
				cost += regionEdgeCosts.GetInt(edgeCursor.Edge);
				edgeCursor.Next();
			}
			if (cost > minCost)
			{
				break;
			}
			minCost = cost;
			paths.Add(edgeList);
			cursor.Next();
		}
		foreach (EdgeList path in paths)
		{
			// Ranks count down from the start region toward the end region, dropping by one after
			// every second edge. For a 4-edge path, rankCount is 2: the targets of the first two
			// edges get rank 1, the third gets rank 0, and the fourth enters the target node and
			// assigns nothing.
			int rankCount = path.Count / 2;
			preRoutingResult.SetObjectRank(preRoutingResult.GetCellValue(preRoutingResult.StartCell), rankCount);
			preRoutingResult.SetObjectRank(preRoutingResult.GetCellValue(preRoutingResult.EndCell), 0);
			int rank = rankCount - 1;
			bool odd = false;
			IEdgeCursor pathCursor = path.Edges();
			while (pathCursor.Ok)
			{
				Node target = pathCursor.Edge.Target;
				// The target region's cells are neither reserved nor ranked; its value already
				// received rank 0 above.
				if (target != targetNode)
				{
					foreach (PartitionCell cell in (YList)regionCells.Get(target))
					{
						preRoutingResult.AddReservedCell(cell);
						AddObstacleNodes(preRoutingResult, cell);
						preRoutingResult.SetCellRank(cell, rank);
					}
					if (odd)
					{
						rank--;
					}
				}
				// Toggled on every edge, including the one into the target, so the decrement
				// happens after every second reserved region.
				odd = !odd;
				pathCursor.Next();
			}
		}
	}

	/// <summary>
	/// Only the three crossing penalties are compared; PortViolationPenalty is not. Returns false
	/// when no settings have been stored yet.
	/// </summary>
	private bool PenaltiesChanged(PenaltySettings newSettings)
	{
		if (activeSettings != null && (newSettings.NodeCrossingPenalty != activeSettings.NodeCrossingPenalty || newSettings.NodeLabelCrossingPenalty != activeSettings.NodeLabelCrossingPenalty || newSettings.EdgeLabelCrossingPenalty != activeSettings.EdgeLabelCrossingPenalty))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Turns the flooded cells into a graph with one node per distinct cell value and links regions
	/// whose cells touch in the partition with edges in both directions. A region's penalty flag
	/// comes from its first listed cell, which is consistent because flooding only joins cells with
	/// the same penalty state.
	/// </summary>
	private void BuildRegionGraph(YList cells)
	{
		regionEdgeCosts = Maps.CreateHashedEdgeMap();
		regionNodes = Maps.CreateHashedDataMap();
		regionCells = Maps.CreateHashedNodeMap();
		regionGraph = new Graph();
		INodeMap nodeMap = Maps.CreateHashedNodeMap();
		PartitionCellState preRoutingResult = context.GetPreRoutingResult();
		foreach (PartitionCell cell in cells)
		{
			object key = preRoutingResult.GetCellValue(cell);
			Node node = (Node)regionNodes.Get(key);
			if (node == null)
			{
				Node regionNode = regionGraph.CreateNode();
				regionNodes.Set(key, regionNode);
				YList cellList = new YList();
				regionCells.Set(regionNode, cellList);
				cellList.Add(cell);
				nodeMap.SetBool(regionNode, HasPenalty(cell));
			}
			else
			{
				((YList)regionCells.Get(node)).Add(cell);
			}
		}
		INodeCursor nodeCursor = regionGraph.GetNodeCursor();
		while (nodeCursor.Ok)
		{
			Node current = nodeCursor.Node;
			YList nodeCells = (YList)regionCells.Get(current);
			// Kept per region node, so each neighboring value is handled once even when many of
			// the region's cells border it. The region's own value is filtered out by the Equals
			// test.
			HashSet visitedValues = new HashSet();
			foreach (PartitionCell cell in nodeCells)
			{
				foreach (PartitionCell neighbor in partition.GetNeighbors(cell))
				{
					object value = preRoutingResult.GetCellValue(neighbor);
					if (visitedValues.TryAdd(value) && !preRoutingResult.GetCellValue(cell).Equals(value))
					{
						Node neighborNode = (Node)regionNodes.Get(value);
						// Edges are always created in pairs, so checking one direction is enough
						// to avoid duplicates when the other region is visited later.
						if (neighborNode.GetEdgeFrom(current) == null)
						{
							regionGraph.CreateEdge(current, neighborNode);
							regionGraph.CreateEdge(neighborNode, current);
						}
					}
				}
			}
			nodeCursor.Next();
		}
		IEdgeCursor edgeCursor = regionGraph.GetEdgeCursor();
		while (edgeCursor.Ok)
		{
			Edge edge = edgeCursor.Edge;
			// The cost depends only on the entered region. For example, the chain free, penalized,
			// free costs 0 + 1 = 1 in one direction and 1 + 0 = 1 in the other.
			if (nodeMap.GetBool(edge.Target))
			{
				regionEdgeCosts.SetInt(edge, 1);
			}
			else
			{
				regionEdgeCosts.SetInt(edge, 0);
			}
			edgeCursor.Next();
		}
	}

	/// <summary>
	/// Assigns a region value to every cell reachable from the first source cell and returns the
	/// cells in flood order. Each pending cell that still lacks a value when popped starts a new
	/// region named by its own Id. Cells claimed by an earlier flood are skipped, so a cell queued
	/// several times is flooded once.
	/// </summary>
	private YList ComputeRegions()
	{
		YList cells = new YList();
		PartitionCellState preRoutingResult = context.GetPreRoutingResult();
		PartitionCell sourceCell = context.GetSourceCell(0);
		// The return value is discarded. The call lets ComputePenalties cache the source cell's
		// obstacle set when penalties are active.
		HasPenalty(sourceCell);
		preRoutingResult.SetCellValue(sourceCell, sourceCell.Id);
		YList pending = new YList();
		pending.Add(sourceCell);
		while (!pending.IsEmpty())
		{
			PartitionCell partitionCell = (PartitionCell)pending.Pop();
			// The source cell already carries its value, so it is let through explicitly.
			if (preRoutingResult.GetCellValue(partitionCell) == null || sourceCell.Equals(partitionCell))
			{
				FloodRegion(cells, preRoutingResult, pending, partitionCell);
			}
		}
		return cells;
	}

	/// <summary>
	/// Floods from startCell and gives its region value to adjoining unassigned cells that have the
	/// same penalty state. Unassigned cells that differ go to pending so they can later start their
	/// own region.
	/// </summary>
	private void FloodRegion(YList cells, PartitionCellState state, YList pending, PartitionCell startCell)
	{
		YList queue = new YList();
		// Local to this flood, so a neighbor checked once is not rechecked from another cell of
		// the same region.
		HashSet visited = new HashSet();
		queue.Add(startCell);
		visited.TryAdd(startCell);
		object regionValue = state.GetCellValue(startCell);
		if (regionValue == null)
		{
			regionValue = startCell.Id;
			state.SetCellValue(startCell, regionValue);
		}
		while (!queue.IsEmpty())
		{
			PartitionCell partitionCell = (PartitionCell)queue.Pop();
			cells.Add(partitionCell);
			bool penalized = HasPenalty(partitionCell);
			foreach (PartitionCell neighbor in partition.GetNeighbors(partitionCell))
			{
				if (!visited.TryAdd(neighbor))
				{
					continue;
				}
				object neighborValue = state.GetCellValue(neighbor);
				// Already belongs to this region, for example the seeded source cell's region.
				if (regionValue.Equals(neighborValue))
				{
					queue.Add(neighbor);
					continue;
				}
				// Already claimed by a different region.
				if (neighborValue != null)
				{
					continue;
				}
				// Two free cells join. Two penalized cells join only when both have cached
				// obstacle sets with the same elements, so a cell over node A and a cell over
				// nodes A and B end up in different regions.
				bool sameRegion = true;
				if (HasPenalty(neighbor))
				{
					if (!penalized || !HaveSameObstacles(partitionCell, neighbor))
					{
						sameRegion = false;
					}
				}
				else if (penalized)
				{
					sameRegion = false;
				}
				if (sameRegion)
				{
					state.SetCellValue(neighbor, regionValue);
					queue.Add(neighbor);
				}
				else
				{
					pending.Add(neighbor);
				}
			}
		}
	}

	/// <summary>
	/// True when either end is a port obstacle, when any fixed source candidate lies outside the
	/// source bounds, or when any fixed target candidate lies outside the target bounds.
	/// </summary>
	private static bool RequiresNoPreRouting(PathRequest request)
	{
		Obstacle source = request.Source;
		Obstacle target = request.Target;
		if (!IsPortObstacle(source.Data) && !IsPortObstacle(target.Data))
		{
			PortAssignment portCandidateInfo = request.GetPortCandidateInfo();
			foreach (PortCandidate candidate in portCandidateInfo.GetFixedCandidates(true))
			{
				if (PortObstacleAdapter.IsPortOutsideRectangle(source.Bounds, candidate))
				{
					return true;
				}
			}
			foreach (PortCandidate candidate in portCandidateInfo.GetFixedCandidates(false))
			{
				if (PortObstacleAdapter.IsPortOutsideRectangle(target.Bounds, candidate))
				{
					return true;
				}
			}
			return false;
		}
		return true;
	}

	private static bool IsPortObstacle(object data)
	{
		return data is PortObstacleAdapter.PortObstacleData;
	}

	/// <summary>
	/// False unless both cells already have cached sets, so cells whose penalties were never
	/// computed never count as alike.
	/// </summary>
	private bool HaveSameObstacles(PartitionCell first, PartitionCell second)
	{
		return cellObstacles.ContainsKey(first) && cellObstacles.ContainsKey(second) && HaveSameElements((IObjectSet)cellObstacles[first], (IObjectSet)cellObstacles[second]);
	}

	/// <summary>
	/// Equal counts plus containment of every element of first in second establish that the two
	/// sets are equal.
	/// </summary>
	private static bool HaveSameElements(IObjectSet first, IObjectSet second)
	{
		if (first.Count != second.Count)
		{
			return false;
		}
		foreach (object element in first)
		{
			if (!second.Contains(element))
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Returns true to skip pre-routing for direct-content requests, requests that
	/// RequiresNoPreRouting accepts, no end cells, self loops, no start cells, or a search that
	/// reaches an end cell. It returns false when the search exhausts its queue. EndCell and
	/// StartCell are stored on the way, as soon as they are known.
	/// </summary>
	private bool CheckSuppressed(bool fromSource)
	{
		PartitionCellState preRoutingResult = context.GetPreRoutingResult();
		if (context.CurrentRequest.IsDirectContent())
		{
			return true;
		}
		if (RequiresNoPreRouting(context.CurrentRequest))
		{
			return true;
		}
		// A one-element array used as an out parameter. FindEndCells sets it to false when it had
		// to fall back to penalized end cells.
		bool[] hasFreeCells = new bool[1];
		ObjectArrayList endCells = FindEndCells(fromSource, hasFreeCells);
		if (endCells.IsEmpty())
		{
			return true;
		}
		preRoutingResult.EndCell = (PartitionCell)endCells[0];
		if (context.CurrentEdge.SelfLoop)
		{
			return true;
		}
		// The search is steered toward the bounding cell around all end cells.
		PartitionCell targetArea = PartitionCell.CreateEnclosingCell(endCells);
		IDataMap dataMap = Maps.CreateHashedDataMap();
		DoublePriorityMap queue = new DoublePriorityMap(100, dataMap, dataMap);
		HashSet endValues = null;
		// End region values are collected only when the end cells were free. The values stay null
		// until regions have been flooded by an earlier search.
		if (hasFreeCells[0])
		{
			endValues = new HashSet();
			foreach (PartitionCell cell in endCells)
			{
				object value = preRoutingResult.GetCellValue(cell);
				if (value != null)
				{
					endValues.TryAdd(value);
				}
			}
		}
		ObjectArrayList startCells = new ObjectArrayList();
		HashSet visited = new HashSet();
		HashSet endCellSet = new HashSet(endCells);
		AddStartEntrances(queue, targetArea, visited, startCells, fromSource);
		if (startCells.IsEmpty())
		{
			return true;
		}
		preRoutingResult.StartCell = (PartitionCell)startCells[0];
		// Once a dequeued cell is unpenalized the flag stays set, and from then on only
		// unpenalized neighbors are queued. Until then, the search may cross the penalized cells
		// around the start.
		bool leftPenalizedArea = false;
		while (!queue.IsEmpty())
		{
			CellEntrance current = (CellEntrance)queue.Dequeue();
			if (!leftPenalizedArea)
			{
				leftPenalizedArea = !HasPenalty(current.Cell);
			}
			// Visualization data is recorded only for the source-side search and only when the
			// path search accepts debug data. It does not change the result.
			if (fromSource && context.PathSearch.AddDebugData(context, true))
			{
				current.EnterDirection = PathSearch.GetDirectionToCell(current.PreviousEntrance, current.Cell);
				ObjectArrayList startEntrances = new ObjectArrayList(startCells.Count);
				foreach (PartitionCell startCell in startCells)
				{
					startEntrances.Add(new CellEntrance(startCell));
				}
				context.PathSearch.AddVisualizationData(current, null, startEntrances, null, context, null, new int[1], preRoutingResult.Level, true);
			}
			foreach (PartitionCell neighbor in partition.GetNeighbors(current.Cell))
			{
				// Counts every neighbor examined, including those skipped as visited, and is
				// handed to the visualization.
				preRoutingResult.Level++;
				if (!visited.TryAdd(neighbor))
				{
					continue;
				}
				// Collects every newly reached cell, but only its first element became StartCell.
				startCells.Add(neighbor);
				if (endCellSet.Contains(neighbor))
				{
					if (fromSource && context.PathSearch.AddDebugData(context, true))
					{
						CellEntrance cellEntrance = new CellEntrance(neighbor);
						cellEntrance.PreviousEntrance = current;
						cellEntrance.EnterDirection = PathSearch.GetDirectionToCell(current, cellEntrance.Cell);
						context.PathSearch.AddVisualizationData(cellEntrance, null, null, null, context, null, new int[1], preRoutingResult.Level, true);
					}
					return true;
				}
				// A neighbor's region value can end the search early. When a valued neighbor
				// passes the first test, the answer is whether it shares a region with an end
				// cell.
				if (endValues != null)
				{
					object neighborValue = preRoutingResult.GetCellValue(neighbor);
					if ((neighborValue == null && !endValues.IsFixedSize()) || (neighborValue != null && endValues.IsFixedSize()))
					{
						return false;
					}
					if (neighborValue != null)
					{
						return endValues.Contains(neighborValue);
					}
				}
				if (!leftPenalizedArea || !HasPenalty(neighbor))
				{
					CellEntrance nextEntrance = new CellEntrance(neighbor);
					nextEntrance.PreviousEntrance = current;
					// The priority is the Manhattan distance from the neighbor's bounds to the end
					// area.
					queue.Insert(nextEntrance, GetDistance(targetArea, neighbor));
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Seeds the queue with each neighbor of the source cells (or the target cells when fromSource
	/// is false) that is not one of those cells itself. Each seed links back to its origin cell,
	/// and marking it visited on insertion keeps a neighbor shared by two origin cells from being
	/// added twice.
	/// </summary>
	private void AddStartEntrances(DoublePriorityMap queue, PartitionCell targetArea, IObjectSet visitedCells, IList<object> startCells, bool fromSource)
	{
		for (int i = 0; (fromSource ? i < context.SourceCellCount() : i < context.TargetCellCount()); i++)
		{
			PartitionCell partitionCell = (fromSource ? context.GetSourceCell(i) : context.GetTargetCell(i));
			foreach (PartitionCell neighbor in partition.GetNeighbors(partitionCell))
			{
				bool isOwnCell = (fromSource ? context.IsSourceCell(neighbor) : context.IsTargetCell(neighbor));
				if (!visitedCells.Contains(neighbor) && !isOwnCell)
				{
					CellEntrance cellEntrance = new CellEntrance(neighbor);
					cellEntrance.PreviousEntrance = new CellEntrance(partitionCell);
					queue.Insert(cellEntrance, GetDistance(targetArea, neighbor));
					visitedCells.TryAdd(neighbor);
					startCells.Add(neighbor);
				}
			}
		}
	}

	/// <summary>
	/// Sums the three penalty components of a cell and caches the array per cell. For example, a
	/// cell over a node and an edge label, with penalties 5 and 2, yields 7.
	/// </summary>
	private double GetPenalty(PartitionCell cell, IDictionary<object, object> penaltyCache)
	{
		double[] penalties;
		if (penaltyCache[cell] != null)
		{
			penalties = (double[])penaltyCache[cell];
		}
		else
		{
			penalties = ComputePenalties(cell);
			penaltyCache[cell] = penalties;
		}
		double sum = 0.0;
		if (penalties != null)
		{
			for (int i = 0; i < penalties.Length; i++)
			{
				sum += penalties[i];
			}
		}
		return sum;
	}

	/// <summary>
	/// Collects end cells around the opposite endpoint: neighbors with no crossing penalty whose
	/// border with that endpoint's cell has a port candidate. If there are none, it builds a graph
	/// from free space into the penalized cells and makes each cell on the cheapest paths an end
	/// cell and a blocked cell. The penalties met along the way are recorded as bounds on the
	/// pre-routing result.
	/// </summary>
	private ObjectArrayList FindEndCells(bool fromSource, bool[] hasFreeCells)
	{
		ObjectArrayList endCells = new ObjectArrayList();
		HashSet visited = new HashSet();
		hasFreeCells[0] = true;
		YList penalizedCells = new YList();
		HashMap penaltyCache = new HashMap();
		IDataMap portViolations = Maps.CreateHashedDataMap();
		for (int i = 0; (fromSource ? i < context.TargetCellCount() : i < context.SourceCellCount()); i++)
		{
			PartitionCell partitionCell = (fromSource ? context.GetTargetCell(i) : context.GetSourceCell(i));
			foreach (PartitionCell neighbor in partition.GetNeighbors(partitionCell))
			{
				bool isOwnCell = (fromSource ? context.IsTargetCell(neighbor) : context.IsSourceCell(neighbor));
				if (visited.Contains(neighbor) || isOwnCell)
				{
					continue;
				}
				bool free = true;
				if (GetPenalty(neighbor, penaltyCache) > 0.0)
				{
					penalizedCells.Add(neighbor);
					free = false;
				}
				// The side is inverted because, when searching from the source, the end cells
				// border the target.
				bool hasCandidate = HasPortCandidate(partitionCell, neighbor, !fromSource);
				// A cell first seen without a candidate is marked as a port violation. A later
				// endpoint cell that offers a candidate on the shared border clears the mark.
				if (portViolations.Get(neighbor) == null && !hasCandidate)
				{
					penalizedCells.Add(neighbor);
					portViolations.SetBool(neighbor, true);
					free = false;
				}
				else if (hasCandidate)
				{
					portViolations.SetBool(neighbor, false);
				}
				if (free)
				{
					visited.TryAdd(neighbor);
					endCells.Add(neighbor);
				}
			}
		}
		if (endCells.IsEmpty())
		{
			hasFreeCells[0] = false;
			PartitionCellState preRoutingResult = context.GetPreRoutingResult();
			IDataMap cellNodes = Maps.CreateHashedDataMap();
			INodeMap nodeCells = Maps.CreateHashedNodeMap();
			IEdgeMap edgeCosts = Maps.CreateHashedEdgeMap();
			Graph graph = new Graph();
			Node root = BuildPenaltyGraph(graph, penalizedCells, cellNodes, nodeCells, edgeCosts, penaltyCache, portViolations, fromSource);
			YList cheapestPaths = new YList();
			double minCost = double.MaxValue;
			// Examines up to 4 root paths per penalized cell. Ties with the global minimum
			// accumulate across cells, a cheaper path discards them, and a costlier path stops
			// that cell's cursor.
			foreach (PartitionCell penalizedCell in penalizedCells)
			{
				Node cellNode = (Node)cellNodes.Get(penalizedCell);
				ICursor cursor = ShortestPaths.KShortestPathsCursor(graph, edgeCosts, root, cellNode, 4);
				while (cursor.Ok)
				{
					EdgeList edgeList = (EdgeList)cursor.Current;
					double cost = 0.0;
					IEdgeCursor edgeCursor = edgeList.Edges();
					while (edgeCursor.Ok)
					{
						cost += edgeCosts.GetDouble(edgeCursor.Edge);
						edgeCursor.Next();
					}
					if (cost < minCost)
					{
						minCost = cost;
						cheapestPaths.Clear();
						cheapestPaths.Add(edgeList);
					}
					else if (cost == minCost)
					{
						cheapestPaths.Add(edgeList);
					}
					else
					{
						break;
					}
					cursor.Next();
				}
			}
			foreach (EdgeList path in cheapestPaths)
			{
				IEdgeCursor pathCursor = path.Edges();
				while (pathCursor.Ok)
				{
					// Only edge targets are read, and the root is only ever an edge source, so it
					// never maps to a cell.
					Node pathTarget = pathCursor.Edge.Target;
					PartitionCell pathCell = (PartitionCell)nodeCells.Get(pathTarget);
					if (visited.TryAdd(pathCell))
					{
						endCells.Add(pathCell);
						double[] penalties = (double[])penaltyCache[pathCell];
						if (penalties != null)
						{
							// Each bound keeps the largest value seen of one component: indices 0,
							// 1 and 2 are the node, node label and edge label penalties.
							preRoutingResult.RightBound = Math.Max(preRoutingResult.RightBound, penalties[0]);
							preRoutingResult.BottomBound = Math.Max(preRoutingResult.BottomBound, penalties[1]);
							preRoutingResult.TopBound = Math.Max(preRoutingResult.TopBound, penalties[2]);
						}
						if (portViolations.GetBool(pathCell))
						{
							preRoutingResult.LeftBound = activeSettings.PortViolationPenalty;
						}
						preRoutingResult.AddBlockedCell(pathCell);
						AddObstacleNodes(preRoutingResult, pathCell);
					}
					pathCursor.Next();
				}
			}
		}
		return endCells;
	}

	/// <summary>
	/// Floods from the given cells through adjoining penalized cells, skipping the endpoint's own
	/// cells, and links each pair with an edge that points from the neighbor to the cell being
	/// expanded. A root node stands for free space: each cell that borders a zero-penalty cell gets
	/// one root edge costing its own penalty. A neighbor edge costs the neighbor's penalty unless
	/// both cells have the same obstacle set, and both kinds of edge add PortViolationPenalty when
	/// the receiving cell is a port violation.
	/// </summary>
	private Node BuildPenaltyGraph(Graph graph, IList<object> cells, IDataMap cellNodes, INodeMap nodeCells, IEdgeMap edgeCosts, HashMap penaltyCache, IDataMap portViolations, bool fromSource)
	{
		YList pending = new YList();
		Node root;
		foreach (PartitionCell cell in cells)
		{
			// Duplicate cells in the input get a single node.
			if (cellNodes.Get(cell) == null)
			{
				Node cellNode = graph.CreateNode();
				cellNodes.Set(cell, cellNode);
				nodeCells.Set(cellNode, cell);
				pending.Add(cell);
			}
		}
		root = graph.CreateNode();
		while (!pending.IsEmpty())
		{
			PartitionCell partitionCell = (PartitionCell)pending.Pop();
			Node currentNode = (Node)cellNodes.Get(partitionCell);
			bool connectedToRoot = false;
			foreach (PartitionCell neighbor in partition.GetNeighbors(partitionCell))
			{
				if (fromSource ? context.IsTargetCell(neighbor) : context.IsSourceCell(neighbor))
				{
					continue;
				}
				double neighborPenalty = GetPenalty(neighbor, penaltyCache);
				if (neighborPenalty == 0.0)
				{
					if (!connectedToRoot)
					{
						Edge rootEdge = graph.CreateEdge(root, currentNode);
						double rootCost = GetPenalty(partitionCell, penaltyCache);
						if (portViolations.GetBool(partitionCell))
						{
							rootCost += activeSettings.PortViolationPenalty;
						}
						edgeCosts.SetDouble(rootEdge, rootCost);
						connectedToRoot = true;
					}
					continue;
				}
				Node neighborNode = (Node)cellNodes.Get(neighbor);
				if (neighborNode == null)
				{
					neighborNode = graph.CreateNode();
					cellNodes.Set(neighbor, neighborNode);
					nodeCells.Set(neighborNode, neighbor);
					pending.Add(neighbor);
				}
				if (neighborNode.GetEdgeTo(currentNode) == null)
				{
					Edge edge = graph.CreateEdge(neighborNode, currentNode);
					double edgeCost = 0.0;
					if (!HaveSameObstacles(partitionCell, neighbor))
					{
						edgeCost += neighborPenalty;
					}
					if (portViolations.GetBool(partitionCell))
					{
						edgeCost += activeSettings.PortViolationPenalty;
					}
					edgeCosts.SetDouble(edge, edgeCost);
				}
			}
		}
		return root;
	}

	/// <summary>
	/// Only obstacles whose data is a graph Node are handed to the state; label obstacles are
	/// ignored.
	/// </summary>
	private void AddObstacleNodes(PartitionCellState state, PartitionCell cell)
	{
		foreach (Obstacle obstacle in partition.GetObstacles(cell))
		{
			if (obstacle.Data is Node)
			{
				state.AddNode((Node)obstacle.Data);
			}
		}
	}

	/// <summary>
	/// Uses the border segment shared by the two cells to ask the request's port assignment for a
	/// candidate on the given side.
	/// </summary>
	private bool HasPortCandidate(PartitionCell cell, PartitionCell neighbor, bool atSource)
	{
		PortAssignment portCandidateInfo = context.CurrentRequest.GetPortCandidateInfo();
		OrthogonalInterval portAvoidanceInterval = PathSearch.GetCommonBorder(cell, neighbor);
		return portCandidateInfo.HasCandidateFor(portAvoidanceInterval, atSource);
	}

	private static double GetDistance(PartitionCell targetArea, PartitionCell cell)
	{
		return cell.Bounds.GetManhattanDistance(targetArea.Bounds);
	}

	/// <summary>
	/// A cached set answers directly, and an empty set means unpenalized. Otherwise
	/// ComputePenalties decides and may cache the set as a side effect.
	/// </summary>
	private bool HasPenalty(PartitionCell cell)
	{
		if (cellObstacles.ContainsKey(cell))
		{
			return !CollectionExtensions.IsEmptyCollection<object>((IObjectSet)cellObstacles[cell]);
		}
		return ComputePenalties(cell) != null;
	}

	/// <summary>
	/// Returns the node, node label and edge label penalties for a cell. It returns null when all
	/// three settings are zero or no obstacle incurs a penalty. Each component takes the full
	/// setting once if any matching obstacle exists, so two crossed nodes with NodeCrossingPenalty
	/// 5 still give 5. Virtual nodes and group nodes are not counted.
	/// </summary>
	private double[] ComputePenalties(PartitionCell cell)
	{
		double nodePenalty = activeSettings.NodeCrossingPenalty;
		double nodeLabelPenalty = activeSettings.NodeLabelCrossingPenalty;
		double edgeLabelPenalty = activeSettings.EdgeLabelCrossingPenalty;
		if (nodePenalty == 0.0 && nodeLabelPenalty == 0.0 && edgeLabelPenalty == 0.0)
		{
			return null;
		}
		HashSet crossed;
		// The set is stored only on the first computation. For a cached cell, crossed is null and
		// the ?. calls leave the existing set untouched. A cell with no penalizing obstacle keeps
		// an empty set.
		if (!cellObstacles.ContainsKey(cell))
		{
			crossed = new HashSet();
			cellObstacles[cell] = crossed;
		}
		else
		{
			crossed = null;
		}
		double[] penalties = new double[3];
		bool penalized = false;
		IList<object> obstacles = partition.GetObstacles(cell);
		PolylineRoutingContext routingContext = configuration.GetLayoutDataProvider();
		foreach (Obstacle obstacle in obstacles)
		{
			object data = obstacle.Data;
			if (nodePenalty > 0.0 && data is Node && !routingContext.IsVirtualNode((Node)data))
			{
				Node node = (Node)data;
				if (!configuration.Grouping.IsGroupNode(node))
				{
					penalties[0] = nodePenalty;
					penalized = true;
					crossed?.TryAdd(node);
				}
			}
			else if (nodeLabelPenalty > 0.0 && data is LabelHolder.LabelData)
			{
				penalties[1] = nodeLabelPenalty;
				penalized = true;
				crossed?.TryAdd(data);
			}
			else if (edgeLabelPenalty > 0.0 && data is EdgeLabelBounds.EdgeLabelData)
			{
				penalties[2] = edgeLabelPenalty;
				penalized = true;
				crossed?.TryAdd(data);
			}
		}
		if (!penalized)
		{
			return null;
		}
		return penalties;
	}
}
