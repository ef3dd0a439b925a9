/*
 * Finds an orthogonal path for the current edge through the partition cells with an A*-style
 * search, and records port points at the chosen border. FindPath walks the segment requests of an
 * edge and searches each one that still lacks a path, then joins the segment paths. Each search
 * goes through DoPathSearchAttempts, which resets the fallback flags and retries findPath with
 * fewer constraints until a path appears. Several methods share fields that only hold valid data
 * during one attempt, such as the gray candidate maps, ownerTargetCell and targetNodeHalo. A
 * per-cell cache of crossing penalties lives across searches and is rebuilt when the crossing
 * penalties change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout;
using zaldaNia.Layout.Grouping;
using zaldaNia.Layout.Router.Polyline;

/// <summary>
/// Searches orthogonal edge paths through the graph partition using a variation of the A-Star
/// algorithm over <see cref="CellEntrance"/> objects.
/// </summary>
internal class PathSearchAdapter
{
	/// <summary>
	/// Tolerance used to push the target-side center line just outside the halo band and to count
	/// nearly touching source and target bounds as overlapping.
	/// </summary>
	private const double Epsilon = 1e-6;

	/// <summary>
	/// Set by FindPath or FindPathInDirection before any helper runs; every helper reads the
	/// current request, the source and target cells and the penalties through it.
	/// </summary>
	PathSearchContext pathSearchContext;
	readonly PathSearchConfiguration pathSearchConfiguration;
	readonly GraphPartition graphPartition;

	/// <summary>
	/// Fallback flags, both set to true at the start of DoPathSearchAttempts and cleared one at a
	/// time as attempts fail. They keep their last value after the search, and ApplyStrongPorts
	/// reads the first one.
	/// </summary>
	bool allowRoutingThroughIntersectedNodesInNodeToEdgeDistance;
	bool allowRoutingAroundNodesInNodeToEdgeDistance;
	/// <summary>
	/// Nodes in the source or target cells whose bounding box contains the source or target
	/// obstacle. checkDetectedGNodesInsideCell ignores them, so an edge that starts inside such a
	/// node gets no distance penalty from it.
	/// </summary>
	HashSet enclosingNeighborNodes;

	/// <summary>
	/// Contains as key a cell next to a source cell and as value a list of port candidate entries
	/// whose candidate is located on the border towards that cell.
	/// </summary>
	private HashMap grayCandidates;

	/// <summary>
	/// Contains as key a cell next to a target cell and as value a list of port candidate entries
	/// whose candidate is located on the border towards that cell.
	/// </summary>
	private HashMap grayCandidatesAtTarget;

	/// <summary>
	/// Candidate intervals at the target used to estimate the remaining edge length.
	/// </summary>
	private ObjectArrayList grayTargetCells;

	/// <summary>
	/// True only when a minimum node-to-edge distance is set and one of the two distance penalties
	/// is positive. The first fallback turns it off, which makes getPenaltyHor return 0.
	/// </summary>
	private bool detectEdgeOverlaps;
	private PenaltySettings penaltySettings;

	/// <summary>
	/// Maps each PartitionCell to the largest active crossing penalty of the obstacles in it, as a
	/// double. It survives between searches and is replaced only when
	/// nodeToEdgePenaltyActivationChanged reports a difference.
	/// </summary>
	private IDataMap penaltyESTerCachingMap;
	/// <summary>
	/// True when the combined target cell bounds contain the combined source cell bounds. It lets
	/// the search enter target cells freely and sets the bend heuristic to two bends.
	/// </summary>
	private bool cellsContainTargetNode;
	private bool sourceNodeContainsCells;
	/// <summary>
	/// Set by doPerSourceAndSourceAndTargetChecks. While true, checkIfPathIntersectsResPathGap
	/// returns false, so neither target-side gap penalty applies.
	/// </summary>
	private bool nodeNodeDistancePenaltyRelevant = false;
	private bool printVisualizationData;

	/// <summary>
	/// The combined target cell and the halo of the target node, both set for one
	/// DoPathSearchAttempts call and cleared by postPathSearch.
	/// </summary>
	private PartitionCell ownerTargetCell;
	private NodeHalo targetNodeHalo;
	/// <summary>
	/// Fetched again on every search so that IsGrouped sees the current graph's data; a null
	/// provider means no node counts as grouped.
	/// </summary>
	private IDataProvider groupedNodesDp;

	/// <summary>
	/// Create a new instance using the provided path search configuration.
	/// </summary>
	/// <param name="pathSearchConfiguration">The path search configuration to use</param>
	internal PathSearchAdapter(PathSearchConfiguration pathSearchConfiguration)
	{
		// The partition is taken once from the edge router, so all searches of this instance use
		// that same partition.
		this.pathSearchConfiguration = pathSearchConfiguration;
		this.graphPartition = pathSearchConfiguration.EdgeRouter.Partition;
		// Starts empty, and on the first search nodeToEdgePenaltyActivationChanged returns false
		// because penaltySettings is still null.
		this.penaltyESTerCachingMap = Maps.CreateHashedDataMap();
	}

	internal virtual bool IsVisualizationEnabled()
	{
		return printVisualizationData;
	}

	internal virtual void SetVisualizationEnabled(bool printVisualizationData)
	{
		this.printVisualizationData = printVisualizationData;
	}


	/// <summary>
	/// Use AStar to search a path through the graph partition.
	/// </summary>
	/// <param name="theCurrentPathSearchContext">The current path search context</param>
	/// <returns>the found edge path</returns>
	internal virtual Path FindPath(PathSearchContext theCurrentPathSearchContext)
	{
		// The context and the grouping provider must be set before the cache check, because the
		// check reads the penalties of the current edge through the context.
		this.pathSearchContext = theCurrentPathSearchContext;
		this.groupedNodesDp = pathSearchConfiguration.Graph.GetDataProvider(GroupingKeys.GroupDpKey);

		// This compares the penalty settings of the previous search, still held in the field, with
		// those of the current edge. So it must run before the field is overwritten below.
		if (nodeToEdgePenaltyActivationChanged())
		{
			//reset cache if penalties changed
			penaltyESTerCachingMap = Maps.CreateHashedDataMap();
		}

		penaltySettings = pathSearchContext.CurrentEdgeLayoutDescriptor.PenaltySettings;

		SegmentedPathRequest request = theCurrentPathSearchContext.GetEdgePathRequest(theCurrentPathSearchContext.CurrentEdge);

		// Each segment request has its own source and target; together they form the route of one
		// edge.
		IList<object> parts = request.GetSegmentRequests();


		// Stays null for the first segment, so the first segment can leave its source cells in any
		// direction.
		Direction lockedMirroredTargetEnterDirection = null;

		for (int i = 0, n = parts.Count; i < n; i++)
		{
			PathRequest part = (PathRequest)parts[i];
			// Segments that already carry a path are kept as they are and not searched again.
			if (part.FoundPath == null)
			{
				theCurrentPathSearchContext.CurrentRequest = part;

				if (i > 0)
				{
					Path prevPath = ((PathRequest)parts[i - 1]).FoundPath;

					// The next segment starts where the previous one ended. Locking the mirrored
					// direction of how the previous path entered its last cell keeps the new
					// segment from leaving that cell back along the way it came.
					lockedMirroredTargetEnterDirection = prevPath.GetEntrance(prevPath.Length() - 1).EnterDirection.Mirror;
				}

				// A failed segment ends the whole edge with null. Paths already stored on earlier
				// segments stay set on their requests.
				Path search = DoPathSearchAttempts(lockedMirroredTargetEnterDirection);
				if (search != null)
				{
					part.SetFoundPath(search);
				}
				else
				{
					//search failed
					return null;
				}
			}
		}
		// Reached only when every segment has a path. The segment paths are combined into one path
		// for the edge.
		return Path.JoinFoundPaths(request, theCurrentPathSearchContext, graphPartition);
	}

	/// <summary>
	/// Prepares the same state as FindPath but searches only the context's current request. It uses
	/// the caller's locked direction and does not join paths.
	/// </summary>
	internal virtual Path FindPathInDirection(PathSearchContext theCurrentPathSearchContext, Direction lockedMirroredTargetEnterDirection)
	{
		this.pathSearchContext = theCurrentPathSearchContext;
		this.groupedNodesDp = pathSearchConfiguration.Graph.GetDataProvider(GroupingKeys.GroupDpKey);

		if (nodeToEdgePenaltyActivationChanged())
		{
			//reset cache if penalties changed
			penaltyESTerCachingMap = Maps.CreateHashedDataMap();
		}

		penaltySettings = pathSearchContext.CurrentEdgeLayoutDescriptor.PenaltySettings;

		return DoPathSearchAttempts(lockedMirroredTargetEnterDirection);
	}

	/// <summary>
	/// A node counts as grouped only when the group provider exists and flags it. Grouped nodes get
	/// the group distance penalty and add no node crossing penalty.
	/// </summary>
	private bool IsGrouped(Node node)
	{
		return groupedNodesDp != null && groupedNodesDp.GetBool(node);
	}

	/// <summary>
	/// Use AStar to search a path through the graph partition.
	/// </summary>
	/// <param name="lockedMirroredTargetEnterDirection">
	/// Possibly <code>null</code>. If non-<code>null</code>, the path may not leave a source cell
	/// in the direction that is indicated here.
	/// </param>
	/// <returns>the found path or <code>null</code> if no path was found</returns>
	private Path DoPathSearchAttempts(Direction lockedMirroredTargetEnterDirection)
	{
		//fallback option:
		allowRoutingThroughIntersectedNodesInNodeToEdgeDistance = true;

		// start with allowing routing around nodes and allowing to route through nodes in node to edge distance
		allowRoutingAroundNodesInNodeToEdgeDistance = true;

		// Example: with a minimum distance of 10 and a node distance penalty of 5, detection is
		// on. With a minimum distance of 0 it stays off whatever the penalties are.
		detectEdgeOverlaps = pathSearchConfiguration.EdgeRouter.MinimumNodeToEdgeDistance > 0 &&
		                     (penaltySettings.MinimumNodeToEdgeDistancePenalty > 0 ||
		                     penaltySettings.MinimumGroupNodeToEdgeDistancePenalty > 0);

		// we need the combined constraints of all nodes at the target
		ownerTargetCell = pathSearchContext.CombinedTargetCell;

		// The current request was set on the context by the caller before this point.
		PathRequest currentRequest = pathSearchContext.CurrentRequest;

		// Both preparation steps depend on ownerTargetCell being set just above. The second step
		// fills enclosingNeighborNodes, which cost computation reads later.
		doPerSourceAndSourceAndTargetChecks(currentRequest);
		doPerPathRequestPreparations(currentRequest);

		NodeHalo targetNodeHalo;

		// Only node targets have a halo; any other obstacle uses the zero halo, so the gap center
		// line sits right next to the target cell.
		if (currentRequest.Target.Data is Node)
		{
			Node target = (Node)pathSearchContext.CurrentRequest.Target.Data;
			NodeHalo nodeHalo = NodeHalo.GetHalo(this.pathSearchConfiguration.Graph, target);
			targetNodeHalo = nodeHalo;
		}
		else
		{
			targetNodeHalo = NodeHalo.ZeroHalo;
		}

		this.targetNodeHalo = targetNodeHalo;

		//initial search loop
		Path result = findPath(lockedMirroredTargetEnterDirection);

		// The fallbacks relax constraints in a fixed order and keep them relaxed. First, if
		// overlap detection was on, the search retries without the node-to-edge distance costs.
		if (result == null)
		{
			//fallback search 1
			if (detectEdgeOverlaps)
			{
				//retry without edge overlap detection
				detectEdgeOverlaps = false;
				result = findPath(lockedMirroredTargetEnterDirection);
			}
		}

		// Second fallback: isCellBlocked now returns false, so cells with crossing obstacles can
		// be entered.
		if (result == null)
		{
			//fallback search 2
			allowRoutingAroundNodesInNodeToEdgeDistance = false;
			result = findPath(lockedMirroredTargetEnterDirection);
		}

		// Third fallback: hasPortCandidates returns true for every border, so port candidates no
		// longer restrict which cells the path can start or end through.
		if (result == null)
		{
			//fallback search 3
			allowRoutingThroughIntersectedNodesInNodeToEdgeDistance = false;
			result = findPath(lockedMirroredTargetEnterDirection);
		}

		// Clears the per-attempt target state. The gray candidate maps are kept, so
		// ApplyStrongPorts can still read them after this search.
		postPathSearch();
		return result;
	}

	private Path findPath(Direction lockedMirroredTargetEnterDirection)
	{
		PathRequest currentRequest = pathSearchContext.CurrentRequest;
		// Every attempt rebuilds the gray maps, because hasPortCandidates adds entries to them as
		// a side effect and a retry must not see entries from an earlier attempt.
		this.grayCandidates = new HashMap();
		this.grayCandidatesAtTarget = new HashMap();
		this.grayTargetCells = new ObjectArrayList();
		DistancePenaltyExtension.InitializeCandidateIntervals(pathSearchContext, grayTargetCells);

		HashMap targetNeighborToTargetCell = new HashMap();
		// Must run before the queue is set up. It fills grayCandidatesAtTarget and maps each
		// usable neighbor of a target cell to the target cell it borders.
		HashSet targetNeighbors = collectTargetNeighbors(targetNeighborToTargetCell);
		if (targetNeighbors.IsFixedSize())
		{
			return null;
		}

		HashMap entrances = new HashMap();
		IDataMap queueData = new FallBackQueueDataMap();
		// Both the provider and the acceptor of the queue are FallBackQueueDataMap, which keeps
		// the queue's bookkeeping on each CellEntrance.
		DoublePriorityMap queue = new DoublePriorityMap(100, queueData, queueData);
		// Seeds the queue with the entrances from source cells into their neighbors. An empty
		// queue means no source border was allowed, and the attempt ends.
		initializeQueue(queue, entrances, lockedMirroredTargetEnterDirection);
		if (queue.IsEmpty())
		{
			return null;
		}

		// Holds the entrances into target cells. When one of them is dequeued, it is the cheapest
		// complete path found so far.
		HashSet targetEntrances = new HashSet();
		while (!queue.IsEmpty())
		{
			// Marking the entrance as out of the queue finalizes it: later lookups by the same key
			// skip it, because only missing or still-queued entries are updated.
			CellEntrance current = (CellEntrance)queue.Dequeue();
			current.SetInQueue(false);
			if (!targetEntrances.IsFixedSize() && targetEntrances.Contains(current))
			{
				if (IsVisualizationEnabled())
				{
					PathSearch pathSearch = pathSearchContext.PathSearch;
					pathSearch.AddVisualizationData(current.PreviousEntrance, null, null, null, pathSearchContext, null, new int[1], 0, false);
					pathSearch.AddVisualizationData(current, null, null, null, pathSearchContext, null, new int[1], 0, false);
				}
				// Rebuilds the path by following PreviousEntrance links back from the target
				// entrance to the source.
				return PathSearch.BuildPath(current);
			}

			addVisualizationData(current, null);
			// Expands every neighbor of the dequeued cell. The key (neighbor, this cell,
			// direction) tells apart entries into the same cell from different sides.
			IToggleable neighbors = CollectionExtensions.AsIterator<object>(graphPartition.GetNeighbors(current.Cell));
			while (neighbors.IsEnabled())
			{
				PartitionCell neighbor = (PartitionCell)neighbors.GetValue();
				EntranceKey key = new EntranceKey(neighbor, current);
				CellEntrance existing = (CellEntrance)entrances[key];
				// Neighbors whose entrance under this key was already finalized are not visited
				// again.
				if (existing == null || existing.IsInQueue())
				{
					pathSearchContext.PathSearch.TotalVisits++;
					pathSearchContext.PathSearch.NeighborVisitCount++;
					// A neighbor of a target cell is expanded in two steps: an entrance into the
					// neighbor, then straight on into the bordering target cell. Only the target
					// entrance is queued.
					if (targetNeighbors.Contains(neighbor))
					{
						CellEntrance neighborEntrance = createInitialCellEntrance(neighbor, current, currentRequest);
						addVisualizationData(current, neighborEntrance);
						neighborEntrance.Costs = computeBendCosts(neighborEntrance);

						// The gray entries under this neighbor hold the best fixed candidate per
						// target cell. Only the entry for this target cell pins the end point; if
						// several match, the last one wins.
						PartitionCell targetCell = (PartitionCell)targetNeighborToTargetCell[neighbor];
						IList<object> entries = (IList<object>)grayCandidatesAtTarget[neighbor];
						YPoint pinnedEndPoint = null;
						if (entries != null)
						{
							IToggleable entryIterator = CollectionExtensions.AsIterator<object>(entries);
							while (entryIterator.IsEnabled())
							{
								PortCandidateEntry entry = (PortCandidateEntry)entryIterator.GetValue();
								if (entry.GetCell() == targetCell)
								{
									pinnedEndPoint = pathSearchContext.CurrentRequest.GetPortCandidateInfo().GetPortPoint(entry.GetCandidate(), false);
								}
							}
						}

						// The pinned end point shrinks the entry interval into the target cell to
						// the single port coordinate. Without a pin, the interval is the common
						// border.
						CellEntrance targetEntrance = createInitialCellEntrance(targetCell, neighborEntrance, currentRequest, pinnedEndPoint);
						addVisualizationData(neighborEntrance, targetEntrance);
						targetEntrance.Costs = computeBendCosts(targetEntrance);
						targetEntrances.TryAdd(targetEntrance);
						// Target entrances are queued by their actual cost alone, with no
						// heuristic, and they are never stored in the entrances map.
						queue.Insert(targetEntrance, targetEntrance.Costs);
					}
					else if (!isCellBlocked(neighbor))
					{
						// Source cells can be entered again only when the source cell bounds
						// contain the target cell bounds. Target cells other than those reached
						// through the branch above can be entered only when the target cell bounds
						// contain the source cell bounds.
						if (!pathSearchContext.IsSourceCell(neighbor) || sourceNodeContainsCells)
						{
							if (!pathSearchContext.IsTargetCell(neighbor) || cellsContainTargetNode)
							{
								CellEntrance neighborEntrance = createInitialCellEntrance(neighbor, current, currentRequest);
								addVisualizationData(current, neighborEntrance);
								neighborEntrance.Costs = computeBendCosts(neighborEntrance);
								neighborEntrance.HeuristicCosts = computeBendCostsHeuristic(neighborEntrance);
								// A* priority: the cost so far plus the estimated remaining bends
								// and length.
								double priority = neighborEntrance.Costs + neighborEntrance.HeuristicCosts;
								// An entrance replaces a queued one under the same key only when
								// its priority is strictly lower. A tie keeps the older entrance.
								if (existing == null || priority < existing.Costs + existing.HeuristicCosts)
								{
									if (existing != null)
									{
										queue.Remove(existing);
										existing.SetInQueue(false);
									}
									queue.Insert(neighborEntrance, priority);
									entrances[key] = neighborEntrance;
									neighborEntrance.SetInQueue(true);
								}

								// Debug output only: it records whether this entrance made it into
								// the queue and with which priority.
								if (IsVisualizationEnabled())
								{
									PathSearchExtension pathSearchExtension = new QueuePriorityExtension();
									pathSearchExtension.InitializeEdges(pathSearchContext);
									if (neighborEntrance.IsInQueue())
									{
										pathSearchExtension.AddCostToVisualizationData("SUM (-> queue priority)", priority, false);
									}
									else
									{
										pathSearchExtension.AddCostToVisualizationData("NOT ADDED TO QUEUE!", -1, false);
									}
								}
							}
						}
					}
				}
			}
		}
		return null;
	}

	private void postPathSearch()
	{
		// These fields are only valid during one DoPathSearchAttempts call and are released once
		// it ends.
		this.ownerTargetCell = null;
		this.enclosingNeighborNodes = null;
		this.grayTargetCells = null;
		targetNodeHalo = null;
	}

	private void doPerPathRequestPreparations(PathRequest currentRequest)
	{
		// Rebuilt for each request. Nodes are taken from the cells of both the source and the
		// target obstacle.
		this.enclosingNeighborNodes = new HashSet();
		IObstaclePartition obstaclePartition = graphPartition.Partition;
		LayoutGraph graph = pathSearchConfiguration.Graph;
		Obstacle source = currentRequest.Source;
		Obstacle target = currentRequest.Target;
		findInterferingCellNeighbourNodes(graph, source, target, obstaclePartition.GetCells(source));
		findInterferingCellNeighbourNodes(graph, source, target, obstaclePartition.GetCells(target));
	}


	private void findInterferingCellNeighbourNodes(LayoutGraph graph, Obstacle sourceO, Obstacle targetO,
			IList<object> cells)
	{
		IEnumerator cit = cells.GetEnumerator();
		while (cit.MoveNext())
		{
			PartitionCell partitionCell = (PartitionCell)cit.Current;
			IEnumerator nit = graphPartition.GetNodes(partitionCell).GetEnumerator();
			while (nit.MoveNext())
			{
				Node neighborNode = (Node)nit.Current;
				// The source and target objects are skipped, as are nodes already recorded.
				if (!this.enclosingNeighborNodes.Contains(neighborNode) && (!(neighborNode.Equals(sourceO.Data))) && (!(neighborNode.Equals(targetO.Data))))
				{
					YRectangle neighborNodeRectangle = graph.GetBoundingBox(neighborNode);
					// A node is recorded when its box contains the whole bounds of either
					// endpoint. A node that only overlaps an endpoint is not recorded.
					if (neighborNodeRectangle.Contains(sourceO.Bounds) || neighborNodeRectangle.Contains(targetO.Bounds))
					{
						this.enclosingNeighborNodes.TryAdd(neighborNode);
					}
				}
			}
		}
	}

	private double computeBendCosts(CellEntrance current)
	{
		// The entrance cost adds up the parent's cost, the bend penalty, the length penalty, the
		// crossing-distance penalty and the two target gap penalties. This needs PreviousEntrance,
		// and its edge cell info, to be set.
		double penaltyBend = getPenaltyBendForAStarCost(current);
		double penaltyESTer = getPenaltyESTer(current);
		double penaltyHor = getPenaltyHor(current);
		double penaltyMfls = getPenaltyESTErMFLSCost(current);
		double penaltyLastBendLongnessCost = getPenaltyESTErMFLSCostByGroup(current);
		double result = 0;
		result = current.PreviousEntrance.Costs + penaltyBend + penaltyESTer + penaltyHor + penaltyMfls + penaltyLastBendLongnessCost;

		//the visualizationData needs only update when print its values
		if (printVisualizationData)
		{
			// Debug breakdown of the cost parts, written only when visualization is on.
			PathSearchExtension pathSearchExtension = new CostBreakdownExtension();
			pathSearchExtension.InitializeEdges(pathSearchContext);
			pathSearchExtension.AddCostToVisualizationData("Bend(s)", penaltyBend, false);
			pathSearchExtension.AddCostToVisualizationData("Edge Length", penaltyESTer, false);
			pathSearchExtension.AddCostToVisualizationData("Min Last Segment Length", penaltyMfls, false);
			pathSearchExtension.AddCostToVisualizationData("Node-Edge Dist.", penaltyHor, false);
			pathSearchExtension.AddCostToVisualizationData("Bend in Node-Edge Dist.", penaltyLastBendLongnessCost, false);

			pathSearchExtension.AddCostToVisualizationData("NORMAL SUM", result, false);
		}
		return result;
	}

	private double computeBendCostsHeuristic(CellEntrance current)
	{
		// The estimate adds the expected bends and the remaining Manhattan distance to the nearest
		// target interval, both scaled like the real costs.
		double heurBend = getPenaltyBendHeuristic(current);
		double heurEst = getPenaltyESTerHeuristic(current);

		if (printVisualizationData)
		{
			PathSearchExtension pathSearchExtension = new HeuristicBreakdownExtension();
			pathSearchExtension.InitializeEdges(pathSearchContext);

			pathSearchExtension.AddCostToVisualizationData("HEUR Bend(s)", heurBend, false);
			pathSearchExtension.AddCostToVisualizationData("HEUR Edge Length", heurEst, false);
			pathSearchExtension.AddCostToVisualizationData("HEUR SUM", heurBend + heurEst, false);
		}

		return heurBend + heurEst;
	}

	private double getPenaltyBendHeuristic(CellEntrance current)
	{
		// Estimates bends left to the target: zero when the bend penalty is zero or the cell is
		// already a target cell. It is two bends when the cell lies fully beyond the target cell
		// or the source cell is inside the target. It is zero when the entry interval crosses the
		// target border, and one bend otherwise.
		double bendCost = penaltySettings.BendPenalty;
		if (bendCost == 0.0d)
		{
			return 0;
		}
		if (this.cellsContainTargetNode)
		{
			return 2 * bendCost;
		}
		if (pathSearchContext.IsTargetCell(current.Cell))
		{
			return 0;
		}
		if (BendPenaltyCostCalculator.IsCellFullyBeyond(current, this.ownerTargetCell))
		{
			return 2 * bendCost;
		}
		else if (BendPenaltyCostCalculator.IntersectsCellBorder(current, this.ownerTargetCell))
		{
			return 0;
		}
		else
		{
			return 1 * bendCost;
		}
	}

	private double getPenaltyESTerHeuristic(CellEntrance current)
	{
		double estCost = penaltySettings.EdgeLengthPenalty;

		if (estCost == 0.0d)
		{
			return 0.0d;
		}

		// Example: a remaining distance of 50, a maximum distance of 200 and a length penalty of 1
		// give 50 / 200 * 1 * 4 = 1.0.
		return (getLapLength(current) / pathSearchContext.GetMaximumDistance() * estCost) * 4;
	}

	private double getLapLength(CellEntrance current)
	{
		// Returns 0 when there are no target candidate intervals; otherwise it returns the
		// smallest Manhattan distance from this entry interval to any of them.
		double lapLength = 0D;
		//there are targetCandidates
		if (!this.grayTargetCells.IsEmpty())
		{
			//reset lap length to max value so that if reduced next time it's actually smaller and we store the smaller value during iteration of grayTargetCells
			lapLength = double.MaxValue;
			OrthogonalInterval currentInterval = current.EnterInterval;

			IEnumerator it = this.grayTargetCells.GetEnumerator();
			while (it.MoveNext())
			{
				OrthogonalInterval nextInterval = (OrthogonalInterval)it.Current;

				double td = currentInterval.ManhattanDistanceTo(nextInterval);
				if (td < lapLength)
				{
					lapLength = td;
				}
			}
		}

		return lapLength;
	}

	internal virtual void ApplyStrongPorts(PathSearchContext currentPathSearchContext)
	{
		// Runs only when the last search did not need the third fallback, because that fallback
		// stops recording gray candidates. It must follow the search whose gray maps it reads.
		if (this.allowRoutingThroughIntersectedNodesInNodeToEdgeDistance)
		{
			PortAssignment pci = currentPathSearchContext.GetEdgePathRequest(currentPathSearchContext.CurrentEdge).GetPortCandidateInfo();

			addPathSearchCostsInternal(currentPathSearchContext, pci, true);
			addPathSearchCostsInternal(currentPathSearchContext, pci, false);
		}
	}

	private void addPathSearchCostsInternal(PathSearchContext pathSearchContext, PortAssignment pci, bool sourceCellsAdded)
	{
		Edge edge = pathSearchContext.CurrentEdge;

		Path path = pathSearchContext.PathSearchResult.GetPath(edge);
		EdgeInfo edgeInfo = pathSearchContext.PathSearchResult.GetEdgeInfo(edge);

		// For the source side the endpoint cell is the path's first entrance and the border cell
		// is the second. For the target side they are the last entrance and its predecessor.
		CellEntrance targetEntrance = path.GetEntrance(sourceCellsAdded ? 0 : path.Length() - 1);

		PartitionCell interferenceCell = (sourceCellsAdded ? path.GetEntrance(1).Cell : targetEntrance.PreviousEntrance.Cell);


		// The gray entries were stored under the neighbor cell outside the endpoint, so the lookup
		// uses that border cell as the key.
		IList<object> portCandidates = (sourceCellsAdded ? grayCandidates : grayCandidatesAtTarget)[interferenceCell] as IList<object>;

		if (portCandidates != null)
		{
			PartitionCell interferingCell = targetEntrance.Cell;
			IEnumerator it = portCandidates.GetEnumerator();
			while (it.MoveNext())
			{
				PortCandidateEntry st = (PortCandidateEntry)it.Current;
				if (st.GetCell() == interferingCell)
				{
					// Only the entry that belongs to the endpoint cell the path actually used
					// becomes the strong port. The first match ends the method.
					YPoint strongPortPoint = pci.GetPortPoint(st.GetCandidate(), sourceCellsAdded);

					if (sourceCellsAdded)
					{
						edgeInfo.StrongSourcePort = strongPortPoint;
					}
					else
					{
						edgeInfo.StrongTargetPort = strongPortPoint;
					}

					return;
				}
			}
		}
	}

	private bool isCellBlocked(PartitionCell cell)
	{
		// A cell is blocked only while routing around nodes is allowed and any crossing penalty of
		// its obstacles is positive. The value is taken from the cache when present.
		return allowRoutingAroundNodesInNodeToEdgeDistance && checkFCOnCollissionsWithNeighbourNodes(pathSearchContext, pathSearchConfiguration, cell, penaltyESTerCachingMap) > 0;
	}

	private bool[] checkDetectedGNodesInsideCell(PartitionCell cell)
	{
		// Index 0 reports a regular node and index 1 a grouped node inside the cell's node-to-edge
		// distance. The edge's own end nodes and enclosing nodes do not count.
		IList<object> nodes = (IList<object>)cell.GetData(PartitionCellKeys.NodesInNodeToEdgeDistanceKey);
		bool[] result = new bool[2];
		if (nodes != null)
		{
			Edge edge = pathSearchContext.CurrentEdge;
			IToggleable it = CollectionExtensions.AsIterator<object>(nodes);
			while (it.IsEnabled())
			{
				Node node = (Node)it.GetValue();
				if (node != edge.Source && node != edge.Target && !enclosingNeighborNodes.Contains(node))
				{
					if (IsGrouped(node))
					{
						result[1] = true;
					}
					else
					{
						result[0] = true;
					}
				}
			}
		}
		return result;
	}

	private void initializeQueue(DoublePriorityMap queue, HashMap entrances, Direction lockedMirroredTargetEnterDirection)
	{
		// Every border from a source cell into a non-source neighbor is a possible start, provided
		// a port candidate fits that border and the direction is not the locked one.
		for (int i = 0; i < pathSearchContext.SourceCellCount(); i++)
		{
			PartitionCell sourceCell = pathSearchContext.GetSourceCell(i);
			CellEntrance sourceEntrance = new CellEntrance(sourceCell);
			IToggleable neighbors = CollectionExtensions.AsIterator<object>(graphPartition.GetNeighbors(sourceCell));
			while (neighbors.IsEnabled())
			{
				PartitionCell neighbor = (PartitionCell)neighbors.GetValue();
				// hasPortCandidates runs first on purpose, because it may add the gray entry for
				// this border that is read right after it.
				if (!pathSearchContext.IsSourceCell(neighbor) && hasPortCandidates(sourceCell, neighbor, true)
				    && lockedMirroredTargetEnterDirection != PathSearch.GetEnterDirection(sourceCell, neighbor))
				{
					// The first entry recorded for this source cell pins the start point to its
					// port location.
					IList<object> entries = (IList<object>)grayCandidates[neighbor];
					YPoint pinnedStartPoint = null;
					if (entries != null)
					{
						IToggleable entryIterator = CollectionExtensions.AsIterator<object>(entries);
						while (entryIterator.IsEnabled())
						{
							PortCandidateEntry entry = (PortCandidateEntry)entryIterator.GetValue();
							if (entry.GetCell() == sourceCell)
							{
								pinnedStartPoint = pathSearchContext.CurrentRequest.GetPortCandidateInfo().GetPortPoint(entry.GetCandidate(), true);
								break;
							}
						}
					}

					// Start entrances get no path cost here, only a heuristic, which also serves
					// as their queue priority.
					CellEntrance entrance = createInitialCellEntrance(neighbor, sourceEntrance, pathSearchContext.CurrentRequest, pinnedStartPoint);
					entrance.HeuristicCosts = computeBendCostsHeuristic(entrance);
					EntranceKey key = new EntranceKey(neighbor, sourceEntrance);
					CellEntrance existing = (CellEntrance)entrances[key];
					// Two source cells that reach the same neighbor in the same direction share a
					// key. The entrance with the lower heuristic is kept.
					if (existing == null || entrance.HeuristicCosts < existing.HeuristicCosts)
					{
						if (existing != null)
						{
							queue.Remove(existing);
							existing.SetInQueue(false);
						}
						queue.Insert(entrance, entrance.HeuristicCosts);
						entrance.SetInQueue(true);
						entrances[key] = entrance;
					}
				}
			}
		}
	}

	private HashSet collectTargetNeighbors(IDictionary<object, object> neighborToTargetCell)
	{
		// Gathers the non-target neighbors of target cells that have a fitting port candidate and
		// are not blocked. Each neighbor maps to the last target cell that reached it.
		HashSet result = new HashSet();
		ObjectArrayList allNeighbors = new ObjectArrayList();
		for (int i = 0; i < pathSearchContext.TargetCellCount(); i++)
		{
			PartitionCell targetCell = pathSearchContext.GetTargetCell(i);
			IToggleable neighbors = CollectionExtensions.AsIterator<object>(graphPartition.GetNeighbors(targetCell));
			while (neighbors.IsEnabled())
			{
				PartitionCell neighbor = (PartitionCell)neighbors.GetValue();
				// A neighbor already taken for one target cell is not checked again for another. A
				// neighbor that was only blocked the first time is checked again.
				if (!result.Contains(neighbor) && !pathSearchContext.IsTargetCell(neighbor) && hasPortCandidates(targetCell, neighbor, false))
				{
					allNeighbors.Add(neighbor);
					neighborToTargetCell[neighbor] = targetCell;
					if (!isCellBlocked(neighbor))
					{
						result.TryAdd(neighbor);
					}
				}
			}
		}
		if (result.IsFixedSize() && !allNeighbors.IsEmpty())
		{
			result.ContainsAll(allNeighbors);
		}
		return result;
	}

	/// <summary>
	/// Tells whether the border between cell and neighbor can hold a port. As a side effect, it
	/// records the cheapest fixed candidate lying on that border in the gray map for this side.
	/// </summary>
	private bool hasPortCandidates(PartitionCell cell, PartitionCell neighbor, bool atSource)
	{
		// After the third fallback every border is accepted and no gray entry is recorded.
		if (!allowRoutingThroughIntersectedNodesInNodeToEdgeDistance)
		{
			return true;
		}
		PortAssignment portAssignment = pathSearchContext.CurrentRequest.GetPortCandidateInfo();
		IList<object> candidates = portAssignment.GetCandidates(atSource);
		// A request without candidates on this side accepts every border.
		if (candidates != null && !CollectionExtensions.IsEmptyCollection<object>(candidates))
		{
			// The arguments are ordered so that the first cell is always the endpoint cell: the
			// cell at the source, or the neighbor cell at the target.
			IList<object> cellCandidates = portAssignment.SelectCellCandidates(candidates, atSource ? cell : neighbor, atSource ? neighbor : cell, atSource);
			bool found = false;
			if (!CollectionExtensions.IsEmptyCollection<object>(cellCandidates))
			{
				ObjectArrayList fixedCandidates = null;
				OrthogonalInterval border = PathSearch.GetCommonBorder(cell, neighbor);
				IToggleable it = CollectionExtensions.AsIterator<object>(cellCandidates);
				while (it.IsEnabled())
				{
					PortCandidate candidate = (PortCandidate)it.GetValue();
					// A fixed candidate counts only if its port point lies on the common border.
					// Example: on a vertical border spanning y 10 to 40, a port at y 25 counts and
					// one at y 50 does not.
					if (candidate.Fixed)
					{
						YPoint point = portAssignment.GetPortPoint(candidate, atSource);
						double location = border.Vertical ? point.Y : point.X;
						if (border.Range.Contains(location))
						{
							if (fixedCandidates == null)
							{
								fixedCandidates = new ObjectArrayList(4);
							}
							found = true;
							fixedCandidates.Add(candidate);
						}
					}
					else
					{
						// A free candidate can be placed anywhere, so it accepts the border
						// without pinning anything.
						found = true;
					}
				}

				if (fixedCandidates != null)
				{
					// The best == null test makes the first candidate the start value. After that,
					// only a strictly lower cost replaces it, so among equal costs the earliest
					// one wins.
					double minCost = double.Epsilon;
					PortCandidate best = null;
					IToggleable fixedIterator = fixedCandidates.GetIterator();
					while (fixedIterator.IsEnabled())
					{
						PortCandidate candidate = (PortCandidate)fixedIterator.GetValue();
						if (candidate.Cost < minCost || best == null)
						{
							best = candidate;
							minCost = candidate.Cost;
						}
					}
					// Entries are stored under the neighbor cell together with the endpoint cell,
					// because one neighbor can border several source or target cells.
					HashMap candidateMap = atSource ? grayCandidates : grayCandidatesAtTarget;
					IList<object> entries = (IList<object>)candidateMap[neighbor];
					if (entries == null)
					{
						entries = new ObjectArrayList();
						candidateMap[neighbor] = entries;
					}
					entries.Add(new PortCandidateEntry(best, cell));
				}
			}
			// False means only fixed candidates exist and none of them lies on this border.
			return found;
		}
		return true;
	}

	private void addVisualizationData(CellEntrance current, CellEntrance next)
	{
		// Does nothing unless visualization is on. A null next entrance records only the current
		// cell.
		if (IsVisualizationEnabled())
		{
			PartitionCell nextCell = next == null ? null : next.Cell;
			OrthogonalInterval nextInterval = next == null ? null : next.EnterInterval;
			PathSearch pathSearch = pathSearchContext.PathSearch;
			pathSearch.AddVisualizationData(current, nextCell, null, null, pathSearchContext, nextInterval, pathSearch.VisitedNeighborCounts, pathSearch.NeighborVisitCount, false);
		}
	}

	/// <summary>
	/// Checks whether the crossing penalties changed since the last search, which invalidates the
	/// cached cell penalties.
	/// </summary>
	private bool nodeToEdgePenaltyActivationChanged()
	{
		// The cached cell penalties depend only on these three crossing penalties. If any of them
		// differs between the previous edge and the current one, the cache is rebuilt.
		if (penaltySettings != null)
		{
			PenaltySettings currPenaltySettings = pathSearchContext.CurrentEdgeLayoutDescriptor.PenaltySettings;
			if (penaltySettings.NodeCrossingPenalty != currPenaltySettings.NodeCrossingPenalty)
			{
				return true;
			}
			if (penaltySettings.NodeLabelCrossingPenalty != currPenaltySettings.NodeLabelCrossingPenalty)
			{
				return true;
			}
			if (penaltySettings.EdgeLabelCrossingPenalty != currPenaltySettings.EdgeLabelCrossingPenalty)
			{
				return true;
			}
		}
		return false;
	}


	/// <summary>
	/// Calculates the edge length cost of moving from the previous enter interval to the current one.
	/// </summary>
	/// <param name="current"> the current cell entrance </param>
	/// <returns> the edge length cost </returns>
	private double getPenaltyESTer(CellEntrance current)
	{
		double esCost = penaltySettings.EdgeLengthPenalty;

		if (esCost == 0.0d)
		{
			return 0.0d;
		}

		// The step length is the Manhattan distance between the previous and the current entry
		// interval, normalized by the maximum distance, times the penalty, times 4, the same scale
		// as the heuristic.
		return ((current.PreviousEntrance.EnterInterval.ManhattanDistanceTo(current.EnterInterval) / pathSearchContext.GetMaximumDistance()) * esCost) * 4;
	}

	private double getPenaltyBendForAStarCost(CellEntrance current)
	{
		double bendCost = penaltySettings.BendPenalty;
		if (bendCost == 0.0d)
		{
			return 0;
		}

		// The connection type of the previous cell gives the bend count: one for Bending, two for
		// UTurn and StraightBending, and none for any other type.
		switch (current.PreviousEdgeCellInfo.Type)
		{
			case RoutingType.Bending:
				return bendCost;

			case RoutingType.UTurn:
			case RoutingType.StraightBending:
				return 2 * bendCost;

			default:
				return 0;
		}
	}

	/// <summary>
	/// Calculates the penalty for violating the minimum last segment length at the target.
	/// </summary>
	/// <param name="current"> instance of <seealso cref="CellEntrance"/> describing the current cell </param>
	/// <returns> the penalty value used to evaluate the <code>current</code> cell </returns>
	private double getPenaltyESTErMFLSCost(CellEntrance current)
	{
		double mflsCost = penaltySettings.MinimumFirstLastSegmentLengthPenalty;
		// Applies only when both the penalty and the minimum last segment length are nonzero, and
		// only to entrances into a target cell.
		double mflsLength = pathSearchContext.CurrentRequest.Descriptor.MinimumLastSegmentLength;

		if (mflsCost != 0.0d && mflsLength != 0.0d)
		{
			if (pathSearchContext.IsTargetCell(current.Cell))
			{
				//check if a path does not touch the node close enough
				if (checkIfPathIntersectsResPathGap(current, mflsLength))
				{
					return mflsCost;
				}
				return 0.0d;
			}
		}
		return 0.0d;
	}

	/// <summary>
	/// Calculates the penalty for bends within the node to edge distance at the target.
	/// </summary>
	/// <param name="current">current cell entrance</param>
	/// <returns>the penalty for bends within the node to edge distance in the current cell</returns>
	private double getPenaltyESTErMFLSCostByGroup(CellEntrance current)
	{
		// Like the minimum last segment check, but it uses the router's node-to-edge distance as
		// the gap width.
		double cost = penaltySettings.BendsInNodeToEdgeDistancePenalty;
		double dist = pathSearchConfiguration.EdgeRouter.MinimumNodeToEdgeDistance;
		if (cost != 0.0d && dist != 0.0d)
		{
			if (this.pathSearchContext.IsTargetCell(current.Cell))
			{
				//check if a path does not touch the node close enough
				if (checkIfPathIntersectsResPathGap(current, dist))
				{
					return cost;
				}
				return 0.0d;
			}
		}
		return 0.0d;
	}

	/// <summary>
	/// This method calculates the node - EDGE DISTANCE overlap costs.
	/// </summary>
	/// <param name="current"> current cell entrance </param>
	/// <returns> the costs of crossing normal node - node to edge distance or group node (if applicable) - node to edge distance in the current cell </returns>
	private double getPenaltyHor(CellEntrance current)
	{
		// Returns 0 after the first fallback. Otherwise it returns the larger of the node and
		// group distance penalties that the cell triggers.
		if (!this.detectEdgeOverlaps)
		{
			return 0;
		}

		bool[] checkResult = checkDetectedGNodesInsideCell(current.Cell);
		double nodesCost = checkResult[0] ? penaltySettings.MinimumNodeToEdgeDistancePenalty : 0;
		double groupNodesCost = checkResult[1] ? penaltySettings.MinimumGroupNodeToEdgeDistancePenalty : 0;


		return System.Math.Max(nodesCost, groupNodesCost);
	}

	/// <summary>
	/// Checks whether an inbound edge closely skims past the opposing node. Will result in an edge bend in this skim area
	/// </summary>
	/// <param name="current"> instance of <seealso cref="CellEntrance"/> describing the current cell </param>
	/// <param name="resDist"> minimum result distance </param>
	/// <returns> <code>true</code> if case of an edge bend inside the skim radius, <code>false</code> otherwise </returns>
	private bool checkIfPathIntersectsResPathGap(CellEntrance current, double resDist)
	{
		// Returns false when the source and target cells nest or lie close together, and when
		// there is no previous entrance or the last step neither bent nor turned.
		if (nodeNodeDistancePenaltyRelevant)
		{
			return false;
		}
		CellEntrance prevEntry = current.PreviousEntrance;
		if (prevEntry == null)
		{
			return false;
		}

		RoutingType cellConnectivityType = current.PreviousEdgeCellInfo.Type;
		if (cellConnectivityType == RoutingType.Bending || cellConnectivityType == RoutingType.UTurn)
		{

			Interval previousInterval;

			// For a bend, the coordinates where the turn can happen are the range of the previous
			// entry interval. For a U-turn, they are the full extent of the previous cell across
			// the entry direction.
			if (cellConnectivityType == RoutingType.Bending)
			{
				previousInterval = prevEntry.EnterInterval.Range;
			}
			else
			{
				PartitionCell prevCell = prevEntry.Cell;
				if (current.EnterInterval.Vertical)
				{
					previousInterval = new Interval(prevCell.MinX, prevCell.MaxX);
				}
				else
				{
					previousInterval = new Interval(prevCell.MinY, prevCell.MaxY);
				}
			}

			double centerLine;
			// Example: entering Down into a target cell with MinY 100, a halo top of 5 and a gap
			// of 10 gives a center line at 85 minus Epsilon. A previous range of 90 to 120 misses
			// that line, so the penalty applies.
			if (Direction.Down.Equals(current.EnterDirection))
			{
				centerLine = ownerTargetCell.MinY - targetNodeHalo.Top - resDist - Epsilon;
			}
			else if (Direction.Up.Equals(current.EnterDirection))
			{
				centerLine = ownerTargetCell.MaxY + targetNodeHalo.bottom + resDist + Epsilon;
			}
			else if (Direction.Right.Equals(current.EnterDirection))
			{
				centerLine = ownerTargetCell.MaxX + targetNodeHalo.right + resDist + Epsilon;
			}
			else
			{
				centerLine = ownerTargetCell.MinX - targetNodeHalo.left - resDist - Epsilon;
			}

			// The penalty applies when the turn cannot happen at the required distance from the
			// target, that is, when the center line lies outside the possible turn range.
			if (!previousInterval.Contains(centerLine)) //check if a path does not touch the node close enough
			{
				return true;
			}
		}
		return false;
	}

	private void doPerSourceAndSourceAndTargetChecks(PathRequest currentRequest)
	{
		// A request whose source equals its target skips the bounds checks. Both the containment
		// flag and the gap flag are turned off.
		if (currentRequest.Source.Equals(currentRequest.Target))
		{
			this.nodeNodeDistancePenaltyRelevant = false;
			this.cellsContainTargetNode = false;
			return;
		}
		YRectangle sourceCellBounds = this.pathSearchContext.CombinedSourceCell.Bounds;
		YRectangle targetCellBounds = ownerTargetCell.Bounds;
		// The containment tests read ownerTargetCell, so this must run after it is set.
		this.cellsContainTargetNode = targetCellBounds.Contains(sourceCellBounds);
		this.sourceNodeContainsCells = sourceCellBounds.Contains(targetCellBounds);
		if (!this.cellsContainTargetNode && !this.sourceNodeContainsCells)
		{
			// The gap penalties are switched off when the source and target cell bounds overlap or
			// lie within Epsilon of each other. Example: a source spanning x 0 to 50 and a target
			// starting at x 50.0000005 still count as overlapping.
			this.nodeNodeDistancePenaltyRelevant = (sourceCellBounds.X + sourceCellBounds.Width > (targetCellBounds.X - Epsilon)) && (sourceCellBounds.Y + sourceCellBounds.Height > (targetCellBounds.Y - Epsilon)) && (sourceCellBounds.X < (targetCellBounds.X + targetCellBounds.Width + Epsilon)) && (sourceCellBounds.Y < (targetCellBounds.Y + targetCellBounds.Height + Epsilon));
		}
		else
		{
			// If one set of bounds contains the other, the gap penalties are always switched off.
			this.nodeNodeDistancePenaltyRelevant = true;
		}
	}

	private static CellEntrance createInitialCellEntrance(PartitionCell current, CellEntrance previous, PathRequest currentRequest)
	{
		return createInitialCellEntrance(current, previous, currentRequest, null);
	}

	/// <summary>
	/// Builds the entrance into the current cell from the previous one. It sets the direction, the
	/// entry interval and, if the previous entrance has an interval, the edge cell info that the
	/// cost methods read.
	/// </summary>
	private static CellEntrance createInitialCellEntrance(PartitionCell current, CellEntrance previous, PathRequest currentRequest, YPoint pinnedStartPoint)
	{
		CellEntrance cellEntrance = new CellEntrance(current);
		cellEntrance.PreviousEntrance = previous;
		Direction direction = PathSearch.GetDirectionToCell(previous, current);
		cellEntrance.EnterDirection = direction;
		OrthogonalInterval orthogonalInterval = null;

		PartitionCell previousCell = previous.Cell;
		OrthogonalInterval prevInterval = previous.EnterInterval;
		// A pinned port point reduces the entry interval to that single coordinate on the border.
		if (pinnedStartPoint != null)
		{
			//the interval is pinned to the port location
			orthogonalInterval = createOrthogonalIntervalForCellCrossing(previousCell, current, direction, pinnedStartPoint);
		}
		else
		{
			OrthogonalInterval candidate = PathSearch.GetCommonBorder(previousCell, current);
			orthogonalInterval = candidate;

			// When the path keeps going in the same direction, the entry interval is narrowed to
			// its overlap with the previous one, which keeps a straight line possible. If they do
			// not overlap, the full border is used.
			if (prevInterval != null && direction.Equals(previous.EnterDirection))
			{
				Interval intersection = Interval.CalculateIntersection(prevInterval.Range, candidate.Range);
				if (intersection != null)
				{
					orthogonalInterval = new OrthogonalInterval(intersection, candidate.Location, candidate.Vertical);
				}
			}
		}
		cellEntrance.EnterInterval = orthogonalInterval;

		// Without a previous interval, as at the source entrance, no edge cell info is attached.
		if (prevInterval != null)
		{
			EdgeCellInfo newCellInfo = new EdgeCellInfo(currentRequest, previousCell, prevInterval, orthogonalInterval, previous.EnterDirection, direction, 0);
			cellEntrance.PreviousEdgeCellInfo = newCellInfo;
		}
		return cellEntrance;
	}

	private static OrthogonalInterval createOrthogonalIntervalForCellCrossing(PartitionCell c, PartitionCell to, Direction direction, YPoint pinnedStartPoint)
	{
		double borderLineLocation;

		// For vertical moves the border is horizontal and lies at the smaller MaxY of the two
		// cells. Example: MaxY 100 and 140 with a pin at x 30 give the interval [30, 30] at y 100.
		if (Direction.Down.Equals(direction) || Direction.Up.Equals(direction))
		{
			borderLineLocation = System.Math.Min(c.MaxY, to.MaxY);
			return new OrthogonalInterval(new Interval(pinnedStartPoint.X, pinnedStartPoint.X), borderLineLocation, false);
		}
		else if (Direction.Left.Equals(direction) || Direction.Right.Equals(direction))
		{
			borderLineLocation = System.Math.Min(c.MaxX, to.MaxX);
			return new OrthogonalInterval(new Interval(pinnedStartPoint.Y, pinnedStartPoint.Y), borderLineLocation, true);
		}
		// Only the four axis directions are valid here; any other value throws.
		throw new System.InvalidOperationException("Invalid enter direction");
	}


	private double checkFCOnCollissionsWithNeighbourNodes(PathSearchContext pathSearchContext,
						  PathSearchConfiguration pathSearchConfiguration, PartitionCell partitionCell, IDataMap penaltyESTerCachingSet_Map)
	{
		// A cached value is returned at once, including a cached zero, so each cell is computed
		// only once per cache lifetime.
		if (penaltyESTerCachingSet_Map != null && penaltyESTerCachingSet_Map.Get(partitionCell) != null)
		{
			//value already cached
			return penaltyESTerCachingSet_Map.GetDouble(partitionCell);
		}

		GraphPartition graphPartition = pathSearchConfiguration.EdgeRouter.Partition;

		// determine penalties
		PenaltySettings warnings = pathSearchContext.CurrentEdgeLayoutDescriptor.PenaltySettings;
		double nodeCrossingPenalty = warnings.NodeCrossingPenalty;
		double nodeLabelCrossingPenalty = warnings.NodeLabelCrossingPenalty;
		double edgeLabelCrossingPenalty = warnings.EdgeLabelCrossingPenalty;
		// With all three crossing penalties at zero, no cell can be blocked, so zero is cached
		// without going through the obstacles.
		if (nodeCrossingPenalty == 0 && nodeLabelCrossingPenalty == 0 && edgeLabelCrossingPenalty == 0)
		{
			// no crossing penalty is active, so cache zero for the current cell
			if (penaltyESTerCachingSet_Map != null)
			{
				penaltyESTerCachingSet_Map.SetDouble(partitionCell, 0.0);
			}

			return 0;
		}

		double result = 0.0d;

		IEnumerator hits = graphPartition.GetObstacles(partitionCell).GetEnumerator();
		while (hits.MoveNext())
		{
			// Obstacles of other kinds add nothing. Grouped nodes also add nothing to the node
			// crossing penalty.
			Object hit = ((Obstacle)hits.Current).Data;
			if (hit is Node)
			{
				Node n = (Node)hit;
				if (!IsGrouped(n))
				{
					// The result is the largest penalty among the obstacle kinds present, not
					// their sum.
					result = System.Math.Max(nodeCrossingPenalty, result);
				}
			}
			else if (hit is LabelHolder.LabelData)
			{
				result = System.Math.Max(nodeLabelCrossingPenalty, result);
			}
			else if (hit is EdgeLabelBounds.EdgeLabelData)
			{
				result = System.Math.Max(edgeLabelCrossingPenalty, result);
			}

		}

		// The computed value is cached even when it is zero.
		if (penaltyESTerCachingSet_Map != null)
		{
			penaltyESTerCachingSet_Map.SetDouble(partitionCell, result);
		}

		return result;
	}

	/// <summary>
	/// These three types add nothing to PathSearchExtension; each one is created just to write one
	/// kind of visualization row.
	/// </summary>
	private sealed class QueuePriorityExtension : PathSearchExtension
	{
	}

	private sealed class CostBreakdownExtension : PathSearchExtension
	{
	}

	private sealed class HeuristicBreakdownExtension : PathSearchExtension
	{
	}

	/// <summary>
	/// Pairs a chosen port candidate with the endpoint cell whose border it lies on, and is stored
	/// in the gray maps under the neighbor cell.
	/// </summary>
	private class PortCandidateEntry
	{
		private PortCandidate portCandidate;
		private PartitionCell cell;

		internal PortCandidateEntry(PortCandidate pc, PartitionCell c)
		{
			this.portCandidate = pc;
			this.cell = c;
		}

		internal virtual PortCandidate GetCandidate()
		{
			return portCandidate;
		}

		internal virtual PartitionCell GetCell()
		{
			return cell;
		}
	}

	/// <summary>
	/// Lets the priority queue keep its per-item data directly on each CellEntrance. Only object
	/// Get and Set are supported.
	/// </summary>
	private class FallBackQueueDataMap : IDataMap, IDataProvider, IDataAcceptor
	{
		/// <summary>
		/// The holder must be a CellEntrance; any other type makes the cast fail.
		/// </summary>
		public virtual void Set(object dataHolder, object value)
		{
			((CellEntrance)dataHolder).SetFallBackQueueInfo(value);
		}

		public virtual void SetInt(object dataHolder, int value)
		{
			// The typed accessors throw because the queue only uses the object form.
			throw new System.NotSupportedException();
		}

		public virtual void SetDouble(object dataHolder, double value)
		{
			throw new System.NotSupportedException();
		}

		public virtual void SetBool(object dataHolder, bool value)
		{
			throw new System.NotSupportedException();
		}

		public virtual object Get(object dataHolder)
		{
			return ((CellEntrance)dataHolder).GetFallBackQueueInfo();
		}

		public virtual int GetInt(object dataHolder)
		{
			throw new System.NotSupportedException();
		}

		public virtual double GetDouble(object dataHolder)
		{
			throw new System.NotSupportedException();
		}

		public virtual bool GetBool(object dataHolder)
		{
			throw new System.NotSupportedException();
		}
	}

	/// <summary>
	/// Identifies an entrance by target cell id, source cell id and direction, so that different
	/// paths into the same cell from the same side replace one another in the entrances map.
	/// </summary>
	private class EntranceKey
	{
		private readonly int partitionCellId;
		private readonly int cellEntranceId;
		private readonly int direction;

		internal EntranceKey(PartitionCell partitionCell, CellEntrance cellEntrance)
		{
			this.partitionCellId = partitionCell.Id;
			this.cellEntranceId = cellEntrance.Cell.Id;
			// The direction is derived from the entrance and the cell, so two keys with the same
			// pair of cells always match unless the direction derived from the entrance differs.
			Direction enterDirection = PathSearch.GetDirectionToCell(cellEntrance, partitionCell);
			this.direction = enterDirection.GetDirection();
		}

		public override bool Equals(Object other)
		{
			if (this == other)
			{
				return true;
			}
			if (other == null || GetType() != other.GetType())
			{
				return false;
			}
			EntranceKey key = (EntranceKey)other;
			if (partitionCellId != key.partitionCellId)
			{
				return false;
			}
			if (cellEntranceId != key.cellEntranceId)
			{
				return false;
			}
			if (direction != key.direction)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Standard combination with factor 31. Example: cell ids 3 and 5 with direction 2 give (3
		/// * 31 + 5) * 31 + 2 = 3040.
		/// </summary>
		public override int GetHashCode()
		{
			int result = partitionCellId;
			result = 31 * result + cellEntranceId;
			result = 31 * result + direction;
			return result;
		}
	}
}
