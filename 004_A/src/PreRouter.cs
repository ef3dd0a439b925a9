/*
 * Builds a routing graph over the partition cells as the search reaches them. For each path
 * request it runs a cost-bounded best-first search outward from the target cells and stores
 * per-side costs on the cells, which the path search reads back as entrance estimates. Prepare,
 * reached through InitializeRequest, must run before GetEntranceCost, reached through
 * GetEstimatedCosts. Prepare first syncs the cached edge costs with the request's penalties and
 * applies paths queued by AddPath. It then waives penalties caused by the request's own end nodes,
 * enclosing groups and end-node labels, runs ComputeSideCosts, and undoes those per-request
 * changes. Cells, side nodes and edges persist across requests in routingGraph and createdCells,
 * while the reset lists and exemption sets are rebuilt on each active Prepare. Each edge's cost is
 * the sum of separately cached components, so a changed penalty updates only its own component.
 */
using System;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Layout;
using zaldaNia.Layout.Grouping;
using zaldaNia.Layout.Router.Polyline;

/// <summary>
/// Estimates, for the current request, the cost from each side of each reached cell to the target
/// cells, so the main path search can rank cell entrances by it.
/// </summary>
internal class PreRouter
	{
		/// <summary>
		/// Supplies the edge router, the graph with its node label layouts and the grouping support
		/// used throughout.
		/// </summary>
		private PathSearchConfiguration configuration;
		private GraphPartition partition;
		/// <summary>
		/// Start node of the side-cost search; Prepare links it with zero-cost edges to the leaving
		/// side nodes of each target cell and removes those edges again after the search.
		/// </summary>
		private PreRouter.RoutingNode rootNode;
		private PreRouter.RoutingGraph routingGraph;
		/// <summary>
		/// Every partition cell that has received a RoutingCell; the Update methods and the
		/// side-cost write-back in ComputeSideCosts walk this list.
		/// </summary>
		private ObjectArrayList createdCells;
		/// <summary>
		/// Maps a group node to the routing cells registered under it by RegisterGroupCell, so
		/// their crossing costs can be cleared when the group encloses an end of the request.
		/// </summary>
		private INodeMap groupNodeToCells;
		/// <summary>
		/// Group nodes whose bounding box contains the source or target bounds of the current
		/// request; rebuilt by each active Prepare.
		/// </summary>
		private HashSet enclosingGroupNodes;
		/// <summary>
		/// Maps a node label layout to the routing cells holding that label, so cells can be
		/// cleared when the label belongs to an end node.
		/// </summary>
		private HashMap labelToCells;
		private HashSet endNodeLabels;
		/// <summary>
		/// Cells whose node-to-edge distance costs are waived for the current request because every
		/// node whose zone covers them is an end or an enclosing group.
		/// </summary>
		private HashSet ignoredDistanceCells;
		/// <summary>
		/// Maps a node to the routing cells lying in its node-to-edge distance zone, filled as
		/// cells are created.
		/// </summary>
		private INodeMap distanceNodeToCells;
		/// <summary>
		/// Edges whose distance or crossing cost was zeroed for the current request; the end of
		/// Prepare restores them.
		/// </summary>
		private EdgeList resetDistanceEdges;
		private EdgeList resetCrossingEdges;
		/// <summary>
		/// Edges whose marker holds the port violation penalty during the search; Prepare sets the
		/// markers back to 0 afterwards.
		/// </summary>
		private EdgeList portViolationEdges;
		/// <summary>
		/// Finished paths from AddPath, applied at the start of the next active Prepare and then
		/// popped off.
		/// </summary>
		private YList pendingPaths;
		private PathSearchContext context;
		/// <summary>
		/// The penalties and descriptor the cached edge costs were last computed for; Prepare
		/// compares each request's settings with these to decide what to recompute.
		/// </summary>
		private PenaltySettings currentPenaltySettings;
		private EdgeLayoutDescriptor currentDescriptor;
		/// <summary>
		/// Divisor that turns a cell's width or height into a relative length for the length costs.
		/// </summary>
		private double maximumDistance;
		/// <summary>
		/// False until Prepare completes for the current request; GetEntranceCost returns 0 while
		/// it is false.
		/// </summary>
		private bool isActive;
		/// <summary>
		/// Distance at which ComputeSideCosts stops; it is also the base from which estimates for
		/// unreached or unsettled sides are subtracted.
		/// </summary>
		private double costLimit;
		/// <summary>
		/// Smallest improvement that counts as a shorter distance when relaxing an edge, so
		/// rounding noise does not requeue nodes.
		/// </summary>
		private const double Epsilon = 1.0E-07;
		/// <summary>
		/// Side node indices. Going by AddPortViolationCosts, the odd indices 1, 3, 5 and 7 are the
		/// leaving nodes of the north, east, south and west sides. Each even index one below is the
		/// entering node of the same side.
		/// </summary>
		internal const int SideIndex0 = 0;
		internal const int SideIndex1 = 1;
		internal const int SideIndex2 = 2;
		internal const int SideIndex3 = 3;
		internal const int SideIndex4 = 4;
		internal const int SideIndex5 = 5;
		internal const int SideIndex6 = 6;
		internal const int SideIndex7 = 7;

		/// <summary>
		/// The pending path list is created here rather than in Initialize, so AddPath works before
		/// the first request is prepared.
		/// </summary>
		internal PreRouter(PathSearchConfiguration pathSearchConfiguration)
		{
			configuration = pathSearchConfiguration;
			partition = pathSearchConfiguration.EdgeRouter.Partition;
			pendingPaths = new YList();
		}

		/// <summary>
		/// Called lazily by the first Prepare that gets past its early returns; the graph and
		/// registries then persist across requests.
		/// </summary>
		private void Initialize()
		{
			createdCells = new ObjectArrayList();
			routingGraph = new PreRouter.RoutingGraph();
			rootNode = routingGraph.CreateRoutingNode();
			groupNodeToCells = zaldaNia.Algorithms.Util.Maps.CreateHashedNodeMap();
			distanceNodeToCells = zaldaNia.Algorithms.Util.Maps.CreateHashedNodeMap();
			labelToCells = new HashMap();
		}

		/// <summary>
		/// Adds the two edges across the border two neighboring cells share, one in each direction.
		/// Each edge runs from a leaving node of one cell to the entering node of the facing side
		/// of the other. For Up, toCell's south leaving node 5 links to fromCell's north entering
		/// node 0, and fromCell's north leaving node 1 links to toCell's south entering node 4.
		/// </summary>
		private void ConnectCells(PreRouter.RoutingCell fromCell, PreRouter.RoutingCell toCell)
		{
			Direction direction = PathSearch.GetEnterDirection(fromCell.cell, toCell.cell);
			if (direction.Equals(Direction.Up))
			{
				this.CreateConnection(toCell, 5, fromCell, 0);
				this.CreateConnection(fromCell, 1, toCell, 4);
			}
			else if (direction.Equals(Direction.Down))
			{
				this.CreateConnection(toCell, 1, fromCell, 4);
				this.CreateConnection(fromCell, 5, toCell, 0);
			}
			else if (direction.Equals(Direction.Right))
			{
				this.CreateConnection(toCell, 7, fromCell, 2);
				this.CreateConnection(fromCell, 3, toCell, 6);
			}
			else
			{
				this.CreateConnection(toCell, 3, fromCell, 6);
				this.CreateConnection(fromCell, 7, toCell, 2);
			}
		}

		/// <summary>
		/// Returns the stored cost of the side a path comes in through. Moving Up means entering
		/// through the south side, so side 5 is read; Down reads 1, Right reads 7 and Left reads 3.
		/// </summary>
		internal virtual double GetEntranceCost(CellEntrance cellEntrance)
		{
			if (!this.isActive)
			{
				return 0.0;
			}

			Direction enterDirection = cellEntrance.EnterDirection;
			PartitionCell cell = cellEntrance.Cell;
			// A cell the side-cost search never reached has no routing cell and gets a rough value
			// instead.
			if (cell.GetRoutingGraphCell() == null)
			{
				return this.EstimateUnexploredCellCost(cell);
			}

			if (enterDirection.Equals(Direction.Up))
			{
				return cell.GetSideCost(5);
			}

			if (enterDirection.Equals(Direction.Down))
			{
				return cell.GetSideCost(1);
			}

			if (enterDirection.Equals(Direction.Right))
			{
				return cell.GetSideCost(7);
			}

			return cell.GetSideCost(3);
		}

		/// <summary>
		/// Computes costLimit minus the smallest crossing penalty that applies in the cell, clamped
		/// at 0. The node-to-edge distance penalty is subtracted instead when it is larger and some
		/// zone node is neither an end nor an enclosing group. For example, with costLimit 40, one
		/// crossable node at 5 and a qualifying distance penalty of 8, the result is 32; with
		/// nothing applicable it is 40.
		/// </summary>
		private double EstimateUnexploredCellCost(PartitionCell partitionCell)
		{
			double crossingCost = 0.0;
			double nodeCrossingPenalty = currentPenaltySettings.NodeCrossingPenalty;
			double labelCrossingPenalty = currentPenaltySettings.NodeLabelCrossingPenalty;
			double labelCrossingPenalty2 = currentPenaltySettings.EdgeLabelCrossingPenalty;
			double labelCrossingPenalty3 = currentPenaltySettings.GroupNodeCrossingPenalty;
			PathRequest currentRequest = this.context.CurrentRequest;
			object sourceData = currentRequest.Source.Data;
			object targetData = currentRequest.Target.Data;
			// A group node counts with the group penalty unless it encloses an end; any other node
			// that is not an end counts with the node crossing penalty. Node labels count only
			// when they belong to the current edge's end nodes.
			if (nodeCrossingPenalty > 0.0 || labelCrossingPenalty > 0.0 || (labelCrossingPenalty2 > 0.0 || labelCrossingPenalty3 > 0.0))
			{
				double minPenalty = double.MaxValue;
				IToggleable obstacles = CollectionExtensions.AsIterator<object>(this.partition.GetObstacles(partitionCell));
				while (obstacles.IsEnabled())
				{
					object data = ((zaldaNia.Layout.Router.Polyline.Obstacle) obstacles.GetValue()).Data;
					if (data is Node)
					{
						Node node = (Node) data;
						if (this.configuration.Grouping.IsGroupNode(node) && labelCrossingPenalty3 > 0.0 && !this.enclosingGroupNodes.Contains(node))
							minPenalty = Math.Min(minPenalty, labelCrossingPenalty3);
						else if (nodeCrossingPenalty > 0.0 && sourceData != (object) node && targetData != (object) node)
							minPenalty = Math.Min(minPenalty, nodeCrossingPenalty);
					}
					else if (labelCrossingPenalty > 0.0 && data is LabelHolder.LabelData && this.endNodeLabels.Contains(((LabelHolder.LabelData) data).GetLabelLayout()))
					{
						minPenalty = Math.Min(minPenalty, labelCrossingPenalty);
					}
					else if (labelCrossingPenalty2 > 0.0 && data is EdgeLabelBounds.EdgeLabelData)
					{
						minPenalty = Math.Min(minPenalty, labelCrossingPenalty2);
					}
				}

				// minPenalty still at MaxValue means no obstacle applied, so crossingCost stays 0.
				if (minPenalty != double.MaxValue)
					crossingCost = minPenalty;
			}
			double distancePenalty = this.currentPenaltySettings.MinimumNodeToEdgeDistancePenalty;
			// The distance penalty only matters when it exceeds the crossing cost, and the first
			// qualifying zone node decides the result at once.
			if (distancePenalty > crossingCost && distancePenalty > 0.0)
			{
				IList<object> distanceNodes = (IList<object>) partitionCell.GetData(PartitionCellKeys.NodesInNodeToEdgeDistanceKey);
				if (distanceNodes != null && !CollectionExtensions.IsEmptyCollection<object>(distanceNodes))
				{
					IToggleable iterator = CollectionExtensions.AsIterator<object>(distanceNodes);
					while (iterator.IsEnabled())
					{
						Node node = (Node) iterator.GetValue();
						if (!this.enclosingGroupNodes.Contains(node) && (object) node != sourceData && (object) node != targetData)
							return Math.Max(0.0, this.costLimit - distancePenalty);
					}
				}
			}

			return Math.Max(0.0, this.costLimit - crossingCost);
		}

		/// <summary>
		/// Readies the estimates for the context's current request; any early return leaves
		/// isActive false, so GetEntranceCost yields 0 for the whole request. The order is fixed:
		/// cached costs are synced before stored paths are applied with them, exemptions are
		/// collected before cells are created so CreateRoutingCell sees them, and the per-request
		/// changes are undone after ComputeSideCosts.
		/// </summary>
		internal virtual void Prepare(PathSearchContext pathSearchContext)
		{
			this.context = pathSearchContext;
			this.isActive = false;
			if (!context.GetPreRoutingResult().IsPreRoutingEnabled() || context.GetPreRoutingResult().IsPreRoutingSuppressed())
				return;
			if (context.IsReroutingActive())
				return;
			PathRequest currentRequest = context.CurrentRequest;
			// A request whose source and target are the same gets no estimates.
			if (currentRequest.Source == currentRequest.Target)
				return;

			if (currentRequest.IsDirectContent())
				return;
			// Port obstacles at either end, or source and target areas that overlap or touch, also
			// skip pre-routing.
			if (PreRouter.IsPortObstacle(currentRequest.Source.Data) || PreRouter.IsPortObstacle(currentRequest.Target.Data) || PreRouter.AreEndCellsOverlapping(this.context))
				return;
			if (this.routingGraph == null)
				this.Initialize();
			EdgeLayoutDescriptor descriptor = context.CurrentRequest.Descriptor;
			PenaltySettings penaltySettings = descriptor.PenaltySettings;
			// On the first request both comparison helpers return true, so nothing is recomputed
			// and the new settings are simply stored.
			if (!PreRouter.HasSameEdgeDistance(descriptor, this.currentDescriptor))
			   this.UpdateEdgeDistance(descriptor);
			// Each Update method compares against the previous settings itself and only rewrites
			// the component whose penalty changed, so they must run before currentPenaltySettings
			// is replaced.
			if (!PreRouter.HasSamePenalties(penaltySettings, this.currentPenaltySettings))
			{
				this.UpdateEdgeCrossingCosts(penaltySettings);
				this.UpdateNodeDistanceCosts(penaltySettings);
				this.UpdateBendCosts(penaltySettings);
				this.UpdateLengthCosts(penaltySettings);
				this.UpdateEdgeDistanceCosts(penaltySettings);
				this.UpdateCrossingCosts(penaltySettings);
			}
			this.currentDescriptor = descriptor;
			this.currentPenaltySettings = penaltySettings;
			// Value put back onto edges whose node-to-edge distance cost is waived for this
			// request; CreateConnection uses the same minimum when it first sets the cost.
			double distanceCost = Math.Min(currentPenaltySettings.MinimumNodeToEdgeDistancePenalty, currentPenaltySettings.MinimumGroupNodeToEdgeDistancePenalty);
			this.maximumDistance = pathSearchContext.GetMaximumDistance();
			// Paths finished since the last request refresh crossing counts and density in the
			// cells they passed, using the settings just stored.
			while (!this.pendingPaths.IsEmpty())
				this.ApplyPath((Path) this.pendingPaths.Pop());
			// The Clear methods called below and during the search append to these fresh
			// per-request lists.
			this.resetDistanceEdges = new EdgeList();
			this.resetCrossingEdges = new EdgeList();
			this.portViolationEdges = new EdgeList();
			double portViolationPenalty = this.currentPenaltySettings.PortViolationPenalty;
			this.ignoredDistanceCells = new HashSet();
			this.enclosingGroupNodes = new HashSet();
			// Labels of the current edge's end nodes are exempt from label crossing costs; cells
			// already registered for them are cleared here, later ones in RegisterLabelCell.
			if (this.configuration.EdgeRouter.ConsiderNodeLabels)
			{
				this.endNodeLabels = new HashSet();
				this.CollectNodeLabels(this.context.CurrentEdge.Source);
				this.CollectNodeLabels(this.context.CurrentEdge.Target);
			}
			// Groups enclosing either end are exempt from crossing and distance penalties, and so
			// are the distance zones of the end nodes themselves.
			this.CollectEnclosingGroups(this.context.CurrentRequest.Source.Bounds);
			this.CollectEnclosingGroups(this.context.CurrentRequest.Target.Bounds);
			this.IgnoreNodeDistance(this.context.CurrentEdge.Source);
			this.IgnoreNodeDistance(this.context.CurrentEdge.Target);
			EdgeList edgeList = new EdgeList();
			// Each target cell loses its crossing costs and is linked from the root to its four
			// leaving nodes, so the search starts from the target at cost 0. The allowed-direction
			// flags are parked in blockedSides so CreateConnection can add port violation costs to
			// edges created later in the search.
			bool[] allowedSides = this.GetAllowedPortSides(pathSearchContext);
			for (int index = 0; index < pathSearchContext.TargetCellCount(); ++index)
			{
				PreRouter.RoutingCell routingCell = pathSearchContext.GetTargetCell(index).GetRoutingGraphCell();
				if (routingCell == null)
					routingCell = this.CreateRoutingCell(pathSearchContext.GetTargetCell(index));
				routingCell.blockedSides = allowedSides;
				this.ClearCrossingCosts(routingCell);
				edgeList.Add(this.routingGraph.CreateRoutingEdge(this.rootNode, routingCell.sides[1]));
				edgeList.Add(this.routingGraph.CreateRoutingEdge(this.rootNode, routingCell.sides[5]));
				edgeList.Add(this.routingGraph.CreateRoutingEdge(this.rootNode, routingCell.sides[7]));
				edgeList.Add(this.routingGraph.CreateRoutingEdge(this.rootNode, routingCell.sides[3]));
				PreRouter.AddPortViolationCosts(routingCell, allowedSides, this.portViolationEdges, portViolationPenalty);
			}
			// Marks source cells so ComputeSideCosts can tell when the search first reaches one;
			// they are exempt from crossing costs as well.
			for (int index = 0; index < pathSearchContext.SourceCellCount(); ++index)
			{
				PreRouter.RoutingCell routingCell = pathSearchContext.GetSourceCell(index).GetRoutingGraphCell();
				if (routingCell == null)
					routingCell = this.CreateRoutingCell(pathSearchContext.GetSourceCell(index));
				routingCell.isSourceCell = true;
				this.ClearCrossingCosts(routingCell);
			}
			this.ComputeSideCosts(this.routingGraph, this.rootNode);
			// From here the per-request changes are undone: port markers, source marks, parked
			// port flags, root edges, then waived distance and crossing costs.
			IEdgeCursor edgeCursor1 = this.portViolationEdges.Edges();
			while (edgeCursor1.Ok)
			{
				((PreRouter.RoutingEdge) edgeCursor1.Edge).marker = 0.0;
				edgeCursor1.Next();
			}
			for (int index = 0; index < pathSearchContext.SourceCellCount(); ++index)
				pathSearchContext.GetSourceCell(index).GetRoutingGraphCell().isSourceCell = false;
			for (int index = 0; index < pathSearchContext.TargetCellCount(); ++index)
				pathSearchContext.GetTargetCell(index).GetRoutingGraphCell().blockedSides = null;
			IEdgeCursor edgeCursor2 = edgeList.Edges();
			while (edgeCursor2.Ok)
			{
				this.routingGraph.RemoveEdge(edgeCursor2.Edge);
				edgeCursor2.Next();
			}
			IEdgeCursor edgeCursor3 = this.resetDistanceEdges.Edges();
			while (edgeCursor3.Ok)
			{
				((PreRouter.RoutingEdge) edgeCursor3.Edge).distanceCost = distanceCost;
				edgeCursor3.Next();
			}
			IEdgeCursor edgeCursor4 = this.resetCrossingEdges.Edges();
			while (edgeCursor4.Ok)
			{
				PreRouter.RoutingEdge routingEdge = (PreRouter.RoutingEdge) edgeCursor4.Edge;
				// originalCost holds the crossing cost set by SetCrossingCosts or
				// CreateConnection, so the waiver is lifted here.
				routingEdge.currentCost = routingEdge.originalCost;
				edgeCursor4.Next();
			}
			this.isActive = true;
		}

		private static bool IsPortObstacle(object data)
		{
			return data is PortObstacleAdapter.PortObstacleData;
		}

		/// <summary>
		/// When any of the four crossing penalties changed, rebuilds the label and group registries
		/// from scratch and recomputes crossing costs for every created cell. clearForEndNodes is
		/// false because Prepare applies the end-node exemptions itself right afterwards.
		/// </summary>
		private void UpdateCrossingCosts(PenaltySettings settings)
		{
			if (PreRouter.HasSameCrossingPenalties(settings, this.currentPenaltySettings))
				return;
			this.groupNodeToCells = zaldaNia.Algorithms.Util.Maps.CreateHashedNodeMap();
			this.labelToCells = new HashMap();
			IToggleable iterator = this.createdCells.AsObjectCollection();
			while (iterator.IsEnabled())
			{
				PartitionCell partitionCell = (PartitionCell)iterator.GetValue();
				this.ComputeCrossingCosts(partitionCell, settings, false);
			}
		}

		/// <summary>
		/// Collects the obstacles in the cell that carry an active crossing penalty into
		/// crossedNodes and stores the smallest such penalty as minCost. Leaving a cell with
		/// several obstacles is thus charged one penalty, not one per obstacle: a plain node at 10
		/// plus an edge label at 3 give minCost 3. A cell whose crossed objects are all group nodes
		/// is also registered under its innermost groups.
		/// </summary>
		private void ComputeCrossingCosts(PartitionCell partitionCell, PenaltySettings settings, bool clearForEndNodes)
		{
			double crossingPenalty1 = settings.NodeCrossingPenalty;
			double crossingPenalty2 = settings.NodeLabelCrossingPenalty;
			double crossingPenalty3 = settings.EdgeLabelCrossingPenalty;
			double crossingPenalty4 = settings.GroupNodeCrossingPenalty;
			PreRouter.RoutingCell routingCell = partitionCell.GetRoutingGraphCell();
			NodeList nodeList = new NodeList();
			HashSet crossed = new HashSet();
			double num = double.MaxValue;
			IToggleable iterator = CollectionExtensions.AsIterator<object>(this.partition.GetObstacles(partitionCell));
			while (iterator.IsEnabled())
			{
				object data = ((zaldaNia.Layout.Router.Polyline.Obstacle)iterator.GetValue()).Data;
				// Unlike EstimateUnexploredCellCost, end nodes and enclosing groups are not
				// skipped here.
				if (data is Node)
				{
					bool flag = this.configuration.Grouping.IsGroupNode((Node) data);
					if (flag && crossingPenalty4 > 0.0)
					{
						nodeList.Add(data);
						crossed.TryAdd(data);
						num = Math.Min(num, crossingPenalty4);
					}
					else if (!flag && crossingPenalty1 > 0.0)
					{
						crossed.TryAdd(data);
						num = Math.Min(num, crossingPenalty1);
					}
				}
				else if (crossingPenalty2 > 0.0 && data is LabelHolder.LabelData)
				{
					INodeLabelLayout inodeLabelLayout = ((LabelHolder.LabelData) data).GetLabelLayout();
					this.RegisterLabelCell(routingCell, inodeLabelLayout, clearForEndNodes);
					crossed.TryAdd(data);
					num = Math.Min(num, crossingPenalty2);
				}
				else if (crossingPenalty3 > 0.0 && data is EdgeLabelBounds.EdgeLabelData)
				{
					crossed.TryAdd(data);
					num = Math.Min(num, crossingPenalty3);
				}
			}
			// SetCrossingCosts updates existing leaving edges. A cell still being created has none
			// yet, and CreateConnection copies minCost onto its leaving edges as they are made.
			if (crossed.Count > 0)
			{
				routingCell.minCost = num;
				this.SetCrossingCosts(routingCell, num);
				if (crossed.Count == nodeList.Count)
					this.RegisterGroupCell(routingCell, nodeList, clearForEndNodes);
			}
			else
				routingCell.minCost = 0.0;
			// Set even when empty, so HasCrossedNodes can read it for every created cell.
			routingCell.crossedNodes = crossed;
		}

		/// <summary>
		/// Recomputes the four straight pass edges of each cell as the crossed extent divided by
		/// maximumDistance times the penalty. The width is used when the edge starts at the east or
		/// west entering node (2 or 6), the height otherwise. For example, width 80,
		/// maximumDistance 400 and penalty 5 give 1.
		/// </summary>
		private void UpdateLengthCosts(PenaltySettings settings)
		{
			if (settings.EdgeLengthPenalty == this.currentPenaltySettings.EdgeLengthPenalty)
				return;
			double edgeLengthPenalty = settings.EdgeLengthPenalty;
			IEdgeCursor edgeCursor = this.routingGraph.GetEdgeCursor();
			while (edgeCursor.Ok)
			{
				PreRouter.RoutingEdge routingEdge = (PreRouter.RoutingEdge) edgeCursor.Edge;
				if (routingEdge.isFixed)
				{
					PreRouter.RoutingNode routingNode = (PreRouter.RoutingNode) routingEdge.Source;
					PreRouter.RoutingCell routingCell = routingNode.cell;
					double num = ((object) routingCell.sides[2] == (object) routingNode || (object) routingCell.sides[6] == (object) routingNode ? routingCell.cell.Width : routingCell.cell.Height) / this.maximumDistance;
					routingEdge.lengthCost = num * edgeLengthPenalty;
				}
				edgeCursor.Next();
			}
		}

		/// <summary>
		/// edgeKind is 0 for straight passes and border edges, 1 for turns and 2 for U-turns, so
		/// base cost becomes none, one or two bend penalties.
		/// </summary>
		private void UpdateBendCosts(PenaltySettings settings)
		{
			if (settings.BendPenalty == this.currentPenaltySettings.BendPenalty)
				return;
			double bendPenalty = settings.BendPenalty;
			IEdgeCursor edgeCursor = this.routingGraph.GetEdgeCursor();
			while (edgeCursor.Ok)
			{
				PreRouter.RoutingEdge routingEdge = (PreRouter.RoutingEdge) edgeCursor.Edge;
				routingEdge.baseCost = (double) routingEdge.edgeKind * bendPenalty;
				edgeCursor.Next();
			}
		}

		/// <summary>
		/// Runs when either the node or the group distance penalty changed, and writes the node
		/// penalty onto every edge flagged with a distance penalty.
		/// </summary>
		private void UpdateNodeDistanceCosts(PenaltySettings settings)
		{
			if (settings.MinimumNodeToEdgeDistancePenalty == this.currentPenaltySettings.MinimumNodeToEdgeDistancePenalty && settings.MinimumGroupNodeToEdgeDistancePenalty == this.currentPenaltySettings.MinimumGroupNodeToEdgeDistancePenalty)
				return;
			double nodeToEdgeDistancePenalty = settings.MinimumNodeToEdgeDistancePenalty;
			IEdgeCursor edgeCursor = this.routingGraph.GetEdgeCursor();
			while (edgeCursor.Ok)
			{
				PreRouter.RoutingEdge routingEdge = (PreRouter.RoutingEdge) edgeCursor.Edge;
				if (routingEdge.hasDistancePenalty)
					routingEdge.distanceCost = nodeToEdgeDistancePenalty;
				edgeCursor.Next();
			}
		}

		/// <summary>
		/// Called when the minimum edge-to-edge distance changed. It drops every density cost and
		/// rechecks each created cell's side crowding against the new distance, using the penalty
		/// still held in currentPenaltySettings. UpdateEdgeDistanceCosts may then overwrite that
		/// value if the penalty changed too.
		/// </summary>
		private void UpdateEdgeDistance(EdgeLayoutDescriptor descriptor)
		{
			IEdgeCursor edgeCursor = this.routingGraph.GetEdgeCursor();
			while (edgeCursor.Ok)
			{
				PreRouter.RoutingEdge routingEdge = (PreRouter.RoutingEdge) edgeCursor.Edge;
				if (routingEdge.hasDensity)
				{
					routingEdge.hasDensity = false;
					routingEdge.density = 0.0;
				}
				edgeCursor.Next();
			}
			IToggleable iterator = this.createdCells.AsObjectCollection();
			while (iterator.IsEnabled())
			{
				PartitionCell partitionCell = (PartitionCell)iterator.GetValue();
				PreRouter.RoutingCell routingCell = partitionCell.GetRoutingGraphCell();
				this.UpdateEdgeDensity(partitionCell, routingCell, descriptor.MinimumEdgeToEdgeDistance, this.currentPenaltySettings.MinimumEdgeToEdgeDistancePenalty);
			}
		}

		/// <summary>
		/// Only edges that UpdateEdgeDensity flagged as crowded get the new penalty.
		/// </summary>
		private void UpdateEdgeDistanceCosts(PenaltySettings settings)
		{
			if (settings.MinimumEdgeToEdgeDistancePenalty == this.currentPenaltySettings.MinimumEdgeToEdgeDistancePenalty)
				return;
			double edgeToEdgeDistancePenalty = settings.MinimumEdgeToEdgeDistancePenalty;
			IEdgeCursor edgeCursor = this.routingGraph.GetEdgeCursor();
			while (edgeCursor.Ok)
			{
				PreRouter.RoutingEdge routingEdge = (PreRouter.RoutingEdge) edgeCursor.Edge;
				if (routingEdge.hasDensity)
					routingEdge.density = edgeToEdgeDistancePenalty;
				edgeCursor.Next();
			}
		}

		/// <summary>
		/// Because crossingCount is kept per edge, this is a plain rescale: 3 crossings at penalty
		/// 2 cost 6.
		/// </summary>
		private void UpdateEdgeCrossingCosts(PenaltySettings settings)
		{
			if (settings.EdgeCrossingPenalty == this.currentPenaltySettings.EdgeCrossingPenalty)
				return;
			double edgeCrossingPenalty = settings.EdgeCrossingPenalty;
			IEdgeCursor edgeCursor = this.routingGraph.GetEdgeCursor();
			while (edgeCursor.Ok)
			{
				PreRouter.RoutingEdge routingEdge = (PreRouter.RoutingEdge) edgeCursor.Edge;
				routingEdge.crossingCost = edgeCrossingPenalty * (double) routingEdge.crossingCount;
				edgeCursor.Next();
			}
		}

		/// <summary>
		/// Adds each label of the node to endNodeLabels and clears crossing costs in the cells
		/// already registered under it.
		/// </summary>
		private void CollectNodeLabels(Node node)
		{
			foreach (INodeLabelLayout nodeLabelLayout in this.configuration.Graph.GetNodeLabelLayout(node))
			{
				this.endNodeLabels.TryAdd(nodeLabelLayout);
				IList<object> cells = (IList<object>) this.labelToCells[nodeLabelLayout];
				if (cells != null)
				{
					IToggleable iterator = CollectionExtensions.AsIterator<object>(cells);
					while (iterator.IsEnabled())
					{
						PreRouter.RoutingCell routingCell = (PreRouter.RoutingCell)iterator.GetValue();
						this.ClearCrossingCosts(routingCell);
					}
				}
			}
		}

		/// <summary>
		/// Waives crossing costs on the cell's leaving edges for the current request, the only
		/// edges that carry them. It also marks the cell visited, which makes EstimateCost skip its
		/// minCost. The edges are recorded in resetCrossingEdges so Prepare can restore
		/// originalCost afterwards.
		/// </summary>
		private void ClearCrossingCosts(PreRouter.RoutingCell routingCell)
		{
			PreRouter.RoutingNode[] sides = routingCell.sides;
			this.ClearOutCrossingCosts(sides[1]);
			this.ClearOutCrossingCosts(sides[5]);
			this.ClearOutCrossingCosts(sides[7]);
			this.ClearOutCrossingCosts(sides[3]);
			routingCell.isVisited = true;
		}

		private void ClearOutCrossingCosts(PreRouter.RoutingNode routingNode)
		{
			IEdgeCursor outEdgeCursor = routingNode.GetOutEdgeCursor(null);
			while (outEdgeCursor.Ok)
			{
				PreRouter.RoutingEdge routingEdge = (PreRouter.RoutingEdge) outEdgeCursor.Edge;
				// Edges with no crossing cost need no restore and stay off the list.
				if (routingEdge.originalCost > 0.0)
				{
					routingEdge.currentCost = 0.0;
					this.resetCrossingEdges.Add(routingEdge);
				}
				outEdgeCursor.Next();
			}
		}

		/// <summary>
		/// Sets both original and current cost, so a later restore brings back this value.
		/// </summary>
		private void SetCrossingCosts(PreRouter.RoutingCell routingCell, double cost)
		{
			PreRouter.RoutingNode[] sides = routingCell.sides;
			this.SetOutCrossingCosts(sides[1], cost);
			this.SetOutCrossingCosts(sides[5], cost);
			this.SetOutCrossingCosts(sides[7], cost);
			this.SetOutCrossingCosts(sides[3], cost);
		}

		private void SetOutCrossingCosts(PreRouter.RoutingNode routingNode, double cost)
		{
			IEdgeCursor outEdgeCursor = routingNode.GetOutEdgeCursor(null);
			while (outEdgeCursor.Ok)
			{
				PreRouter.RoutingEdge routingEdge = (PreRouter.RoutingEdge) outEdgeCursor.Edge;
				routingEdge.originalCost = cost;
				routingEdge.currentCost = cost;
				outEdgeCursor.Next();
			}
		}

		/// <summary>
		/// Collects the group nodes whose bounding box contains the given bounds, clears crossing
		/// costs in the cells registered under them, and waives their distance zones.
		/// </summary>
		private void CollectEnclosingGroups(YRectangle bounds)
		{
			IToggleable iterator = this.GetGroupNodes(bounds).AsObjectCollection();
			while (iterator.IsEnabled())
			{
				Node node = (Node) iterator.GetValue();
				if (this.configuration.Graph.GetBoundingBox(node).Contains(bounds))
				{
					this.enclosingGroupNodes.TryAdd(node);
					IList<object> cells = (IList<object>) this.groupNodeToCells.Get(node);
					if (cells != null)
					{
						IToggleable cellIterator = CollectionExtensions.AsIterator<object>(cells);
						while (cellIterator.IsEnabled())
						{
							PreRouter.RoutingCell routingCell = (PreRouter.RoutingCell)cellIterator.GetValue();
							this.ClearCrossingCosts(routingCell);
						}
					}
					this.IgnoreNodeDistance(node);
				}
			}
		}

		/// <summary>
		/// Candidates come from every cell overlapping the bounds; a group spanning several cells
		/// is kept once by the set.
		/// </summary>
		private HashSet GetGroupNodes(YRectangle bounds)
		{
			IList<object> cells = this.partition.GetCells(bounds);
			HashSet groupNodes = new HashSet();
			GroupingSupport grouping = this.configuration.Grouping;
			IToggleable iterator = CollectionExtensions.AsIterator<object>(cells);
			while (iterator.IsEnabled())
			{
				PartitionCell partitionCell = (PartitionCell)iterator.GetValue();
				IToggleable nodeIterator = CollectionExtensions.AsIterator<object>(this.partition.GetNodes(partitionCell));
				while (nodeIterator.IsEnabled())
				{
					Node node = (Node)nodeIterator.GetValue();
					if (grouping.IsGroupNode(node))
						groupNodes.TryAdd(node);
				}
			}
			return groupNodes;
		}

		/// <summary>
		/// Waives node-to-edge distance costs in each cell of the node's zone, unless the cell also
		/// lies in the zone of another node that is neither an end nor an enclosing group. A cell
		/// with a single zone node is cleared at once, since that node is the given one. Cells
		/// already waived are skipped.
		/// </summary>
		private void IgnoreNodeDistance(Node node)
		{
			IList<object> cells = (IList<object>) this.distanceNodeToCells.Get(node);
			if (cells == null)
				return;
			IToggleable iterator = CollectionExtensions.AsIterator<object>(cells);
			while (iterator.IsEnabled())
			{
				PreRouter.RoutingCell routingCell = (PreRouter.RoutingCell)iterator.GetValue();
				if (!this.ignoredDistanceCells.Contains(routingCell))
				{
					HashSet distanceNodes = routingCell.GetNodeToEdgeNodes();
					bool flag = true;
					if (distanceNodes.Count > 1)
					{
						object sourceData = this.context.CurrentRequest.Source.Data;
						object targetData = this.context.CurrentRequest.Target.Data;
						IToggleable nodeIterator = distanceNodes.AsObjectCollection();
						while (nodeIterator.IsEnabled())
						{
							Node distanceNode = (Node)nodeIterator.GetValue();
							if (!this.enclosingGroupNodes.Contains(distanceNode) && sourceData != (object) distanceNode && targetData != (object) distanceNode)
							{
								flag = false;
								break;
							}
						}
					}
					if (flag)
					{
						this.ClearDistanceCosts(routingCell);
						this.ignoredDistanceCells.TryAdd(routingCell);
					}
				}
			}
		}

		/// <summary>
		/// Zeroes the distance cost on the cell's leaving edges and records them for restoring at
		/// the end of Prepare.
		/// </summary>
		private void ClearDistanceCosts(PreRouter.RoutingCell routingCell)
		{
			PreRouter.RoutingNode[] sides = routingCell.sides;
			this.ClearOutDistanceCosts(sides[1]);
			this.ClearOutDistanceCosts(sides[5]);
			this.ClearOutDistanceCosts(sides[7]);
			this.ClearOutDistanceCosts(sides[3]);
		}

		private void ClearOutDistanceCosts(PreRouter.RoutingNode routingNode)
		{
			IEdgeCursor outEdgeCursor = routingNode.GetOutEdgeCursor(null);
			while (outEdgeCursor.Ok)
			{
				PreRouter.RoutingEdge routingEdge = (PreRouter.RoutingEdge) outEdgeCursor.Edge;
				if (routingEdge.hasDistancePenalty)
				{
					routingEdge.distanceCost = 0.0;
					this.resetDistanceEdges.Add(routingEdge);
				}
				outEdgeCursor.Next();
			}
		}

		/// <summary>
		/// Builds the routing cell for a partition cell and registers it everywhere it is looked
		/// up. The partition cell must point to it before ComputeCrossingCosts, which looks it up.
		/// CreateEdges must precede UpdateEdgeCrossings, which reads the straight pass edges.
		/// </summary>
		private PreRouter.RoutingCell CreateRoutingCell(PartitionCell partitionCell)
		{
			PreRouter.RoutingCell routingCell = new PreRouter.RoutingCell(partitionCell, this.routingGraph);
			for (int index = 0; index < routingCell.sides.Length; ++index)
				routingCell.sides[index].cell = routingCell;
			partitionCell.SetRoutingGraphCell(routingCell);
			this.ComputeCrossingCosts(partitionCell, this.currentPenaltySettings, true);
			routingCell.CreateEdges(this.routingGraph, this.currentPenaltySettings, this.maximumDistance);
			this.createdCells.Add(partitionCell);
			this.UpdateEdgeCrossings(partitionCell, routingCell, this.currentPenaltySettings.EdgeCrossingPenalty);
			// Registers the cell under every node whose distance zone covers it, for later use by
			// IgnoreNodeDistance.
			IList<object> distanceNodes = (IList<object>) partitionCell.GetData(PartitionCellKeys.NodesInNodeToEdgeDistanceKey);
			if (distanceNodes != null && !CollectionExtensions.IsEmptyCollection<object>(distanceNodes))
			{
				routingCell.hasNodeEdgeDistance = true;
				bool flag = true;
				object sourceData = this.context.CurrentRequest.Source.Data;
				object targetData = this.context.CurrentRequest.Target.Data;
				IToggleable iterator = CollectionExtensions.AsIterator<object>(distanceNodes);
				while (iterator.IsEnabled())
				{
					Node node = (Node) iterator.GetValue();
					IList<object> list = (IList<object>) this.distanceNodeToCells.Get(node);
					if (list == null)
					{
						list = new ObjectArrayList();
						this.distanceNodeToCells.Set(node, list);
					}
					list.Add(routingCell);
					if (!this.enclosingGroupNodes.Contains(node) && sourceData != (object) node && targetData != (object) node)
						flag = false;
				}

				// When every zone node is exempt, the cell joins ignoredDistanceCells; its costs
				// are cleared once ExpandCell has created its leaving edges.
				if (flag)
					this.ignoredDistanceCells.TryAdd(routingCell);
			}
			return routingCell;
		}

		/// <summary>
		/// Counts the straight segments already routed through the cell and charges each straight
		/// pass for the ones it would cross. A segment leaving vertically is crossed by the two
		/// horizontal passes, 6 to 3 and 2 to 7, and any other by the two vertical ones. For
		/// example, two vertical and one horizontal segment at penalty 4 cost 8 across and 4 up or
		/// down.
		/// </summary>
		private void UpdateEdgeCrossings(PartitionCell partitionCell, PreRouter.RoutingCell routingCell, double crossingPenalty)
		{
			YList list = partitionCell.GetCellEdgeSegmentManager().GetEdgeCellInfos();
			// Without segments the previous counts and costs stay as they are.
			if (list == null || list.IsEmpty())
				return;
			PreRouter.RoutingEdge leftToRight = routingCell.GetSideEdge(6, 3);
			leftToRight.crossingCount = 0;
			PreRouter.RoutingEdge rightToLeft = routingCell.GetSideEdge(2, 7);
			rightToLeft.crossingCount = 0;
			PreRouter.RoutingEdge topToBottom = routingCell.GetSideEdge(0, 5);
			topToBottom.crossingCount = 0;
			PreRouter.RoutingEdge bottomToTop = routingCell.GetSideEdge(4, 1);
			bottomToTop.crossingCount = 0;
			for (ListCell listCell = list.FirstCell; listCell != null; listCell = listCell.Succ())
			{
				EdgeCellInfo edgeCellInfo = (EdgeCellInfo) listCell.Info;
				sbyte num = (sbyte) edgeCellInfo.Type;
				if (num == (sbyte) RoutingType.StraightBending || num == (sbyte) RoutingType.Straight)
				{
					if (edgeCellInfo.ExitDirection.Vertical)
					{
						++leftToRight.crossingCount;
						++rightToLeft.crossingCount;
					}
					else
					{
						++topToBottom.crossingCount;
						++bottomToTop.crossingCount;
					}
				}
			}
			leftToRight.crossingCost = (double) leftToRight.crossingCount * crossingPenalty;
			rightToLeft.crossingCost = (double) rightToLeft.crossingCount * crossingPenalty;
			topToBottom.crossingCost = (double) topToBottom.crossingCount * crossingPenalty;
			bottomToTop.crossingCost = (double) bottomToTop.crossingCount * crossingPenalty;
		}

		/// <summary>
		/// With clearForEndNodes set, a label of an end node clears the cell's crossing costs at
		/// once; the cell is registered either way.
		/// </summary>
		private void RegisterLabelCell(PreRouter.RoutingCell routingCell, INodeLabelLayout labelLayout, bool clearForEndNodes)
		{
			if (clearForEndNodes && this.endNodeLabels.Contains(labelLayout))
				this.ClearCrossingCosts(routingCell);
			IList<object> list = (IList<object>) this.labelToCells[labelLayout];
			if (list == null)
			{
				list = new ObjectArrayList();
				this.labelToCells[labelLayout] = list;
			}
			list.Add(routingCell);
		}

		/// <summary>
		/// Registers the cell only under the innermost of its group nodes: a node that is the
		/// parent of another node in the list is skipped. For a cell inside group B nested in group
		/// A, parents holds A and A's parent, so only B gets the cell. With clearForEndNodes set, a
		/// registered group that encloses an end clears the cell at once.
		/// </summary>
		private void RegisterGroupCell(PreRouter.RoutingCell routingCell, NodeList groupNodes, bool clearForEndNodes)
		{
			GroupingSupport grouping = this.configuration.Grouping;
			HashSet parents = new HashSet();
			INodeCursor inodeCursor1 = groupNodes.Nodes();
			while (inodeCursor1.Ok)
			{
				Node node = inodeCursor1.Node;
				Node parent = grouping.GetParent(node);
				parents.TryAdd(parent);
				inodeCursor1.Next();
			}
			INodeCursor inodeCursor2 = groupNodes.Nodes();
			while (inodeCursor2.Ok)
			{
				Node node = inodeCursor2.Node;
				if (!parents.Contains(node))
				{
					IList<object> list = (IList<object>) this.groupNodeToCells.Get(node);
					if (list == null)
					{
						list = new ObjectArrayList();
						this.groupNodeToCells.Set(node, list);
					}
					list.Add(routingCell);
					if (clearForEndNodes && this.enclosingGroupNodes.Contains(node))
						this.ClearCrossingCosts(routingCell);
				}
				inodeCursor2.Next();
			}
		}

		/// <summary>
		/// Returns null, meaning no restriction, when there are no port candidates or one candidate
		/// allows any direction. Otherwise it flags North, East, South and West at indices 0 to 3
		/// for each direction some candidate allows.
		/// </summary>
		private bool[] GetAllowedPortSides(PathSearchContext pathSearchContext)
		{
			IList<object> candidates = pathSearchContext.CurrentRequest.GetPortCandidateInfo().GetCandidates(false);
			bool[] flagArray = new bool[4];
			if (candidates != null && !CollectionExtensions.IsEmptyCollection<object>(candidates))
			{
				IToggleable iterator = CollectionExtensions.AsIterator<object>(candidates);
				while (iterator.IsEnabled())
				{
					PortCandidate portCandidate = (PortCandidate)iterator.GetValue();
					if (portCandidate.Direction == PortDirections.Any)
						return null;
					if (portCandidate.IsInDirection(PortDirections.North))
						flagArray[0] = true;
					if (portCandidate.IsInDirection(PortDirections.East))
						flagArray[1] = true;
					if (portCandidate.IsInDirection(PortDirections.South))
						flagArray[2] = true;
					if (portCandidate.IsInDirection(PortDirections.West))
						flagArray[3] = true;
				}
				return flagArray;
			}
			return null;
		}

		/// <summary>
		/// For each direction no candidate allows, charges the penalty on edges leaving the target
		/// cell through the matching side: North via 1, East via 3, South via 5, West via 7. Since
		/// the search starts at the target, reaching the target through such a side becomes more
		/// expensive.
		/// </summary>
		private static void AddPortViolationCosts(PreRouter.RoutingCell routingCell, bool[] allowedSides, EdgeList edges, double penalty)
		{
			if (allowedSides == null)
				return;
			if (!allowedSides[0])
				PreRouter.AddPortViolationCost(routingCell.sides[1].GetOutEdgeCursor(null), edges, penalty);
			if (!allowedSides[1])
				PreRouter.AddPortViolationCost(routingCell.sides[3].GetOutEdgeCursor(null), edges, penalty);
			if (!allowedSides[2])
				PreRouter.AddPortViolationCost(routingCell.sides[5].GetOutEdgeCursor(null), edges, penalty);
			if (!allowedSides[3])
				PreRouter.AddPortViolationCost(routingCell.sides[7].GetOutEdgeCursor(null), edges, penalty);
		}

		/// <summary>
		/// A marker of 0 means unmarked, so each edge enters the list once even when
		/// CreateConnection calls this again for later edges.
		/// </summary>
		private static void AddPortViolationCost(IEdgeCursor edgeCursor, EdgeList edges, double penalty)
		{
			while (edgeCursor.Ok)
			{
				PreRouter.RoutingEdge routingEdge = (PreRouter.RoutingEdge) edgeCursor.Edge;
				if (routingEdge.marker == 0.0)
				{
					routingEdge.marker = penalty;
					edges.Add(routingEdge);
				}
				edgeCursor.Next();
			}
		}

		/// <summary>
		/// Queues a finished path so the next active Prepare can update crossing and density costs
		/// in the cells it passed; nothing is queued while the edge router reroutes.
		/// </summary>
		internal virtual void AddPath(Path path)
		{
			if (this.configuration.EdgeRouter.Rerouting)
				return;
			this.pendingPaths.Add(path);
		}

		// The names the path search calls these steps by.
		internal virtual void RegisterPath(Path path)
		{
			AddPath(path);
		}

		internal virtual void InitializeRequest(PathSearchContext pathSearchContext)
		{
			Prepare(pathSearchContext);
		}

		internal virtual double GetEstimatedCosts(CellEntrance cellEntrance)
		{
			return GetEntranceCost(cellEntrance);
		}

		/// <summary>
		/// For each entrance with a predecessor, refreshes crossing counts and density in the cell
		/// the path came from, if that cell has a routing cell. Cells without one get their
		/// crossing counts when CreateRoutingCell builds them.
		/// </summary>
		private void ApplyPath(Path path)
		{
			double crossingPenalty = this.currentPenaltySettings.EdgeCrossingPenalty;
			double distancePenalty = this.currentPenaltySettings.MinimumEdgeToEdgeDistancePenalty;
			double edgeToEdgeDistance = this.currentDescriptor.MinimumEdgeToEdgeDistance;
			// With neither edge crossings nor edge-to-edge distance penalized, there is nothing to
			// update.
			if (crossingPenalty <= 0.0 && distancePenalty <= 0.0)
				return;
			IToggleable iterator = path.GetEntrances().AsObjectCollection();
			while (iterator.IsEnabled())
			{
				CellEntrance cellEntrance = (CellEntrance)iterator.GetValue();
				CellEntrance previousEntrance = cellEntrance.PreviousEntrance;
				EdgeCellInfo previousEdgeCellInfo = cellEntrance.PreviousEdgeCellInfo;
				if (previousEntrance != null && previousEdgeCellInfo != null)
				{
					PreRouter.RoutingCell routingCell = previousEntrance.Cell.GetRoutingGraphCell();
					if (routingCell != null)
					{
						PartitionCell cell = previousEntrance.Cell;
						if (crossingPenalty > 0.0)
							this.UpdateEdgeCrossings(cell, routingCell, crossingPenalty);
						if (distancePenalty > 0.0 && edgeToEdgeDistance > 0.0)
							this.UpdateEdgeDensity(cell, routingCell, edgeToEdgeDistance, distancePenalty);
					}
				}
			}
		}

		/// <summary>
		/// Counts edge segments on each side of the cell and charges the penalty for leaving
		/// through a side that holds more segments than fit at the minimum distance. Top and bottom
		/// hold 1 + floor(width / minimumDistance) and left and right use the height. For example,
		/// width 30 and distance 10 allow 4, so a fifth segment on top triggers the cost.
		/// </summary>
		private void UpdateEdgeDensity(PartitionCell partitionCell, PreRouter.RoutingCell routingCell, double minimumDistance, double penalty)
		{
			int[] numArray = new int[4];
			HashSet[] rangesPerSide = new HashSet[4]
			{
				new HashSet(),
				new HashSet(),
				new HashSet(),
				new HashSet()
			};
			YList list = partitionCell.GetCellEdgeSegmentManager().GetEdgeCellInfos();
			if (list != null && !list.IsEmpty())
			{
				ListCell listCell = list.FirstCell;
				while (listCell != null)
				{
					EdgeCellInfo edgeCellInfo = (EdgeCellInfo) listCell.Info;
					Direction direction1 = edgeCellInfo.EnterDirection;
					if (direction1 != null)
					{
						// An entering segment is counted on the side it comes in through, the
						// mirror of its enter direction, and a leaving segment on the side of its
						// exit direction.
						int direction2 = direction1.Mirror.GetDirection();
						// An interval with positive size counts every time; zero-size ones count
						// once per distinct range on a side, so segments meeting at the same point
						// count as one.
						if (edgeCellInfo.EnterInterval.Size > 0.0 || rangesPerSide[direction2].TryAdd(edgeCellInfo.EnterInterval.Range))
							++numArray[direction2];
					}
					Direction exitDirection = edgeCellInfo.ExitDirection;
					if (exitDirection != null)
					{
						int direction2 = exitDirection.GetDirection();
						if (edgeCellInfo.ExitInterval.Size > 0.0 || rangesPerSide[direction2].TryAdd(edgeCellInfo.ExitInterval.Range))
							++numArray[direction2];
					}
					listCell = listCell.Succ();
				}
				int num1 = 1 + LangSupport.TruncateToInt(Math.Floor(partitionCell.Width / minimumDistance));
				int num2 = 1 + LangSupport.TruncateToInt(Math.Floor(partitionCell.Height / minimumDistance));
				// The cost goes on the edges into the side's leaving node, which are every way of
				// leaving the cell through that side.
				if (numArray[Direction.Up.GetDirection()] > num1)
					this.SetDensityCost(penalty, routingCell.sides[1]);
				if (numArray[Direction.Down.GetDirection()] > num1)
					this.SetDensityCost(penalty, routingCell.sides[5]);
				if (numArray[Direction.Right.GetDirection()] > num2)
					this.SetDensityCost(penalty, routingCell.sides[3]);
				if (numArray[Direction.Left.GetDirection()] > num2)
					this.SetDensityCost(penalty, routingCell.sides[7]);
			}
		}

		private void SetDensityCost(double penalty, PreRouter.RoutingNode routingNode)
		{
			IEdgeCursor inEdgeCursor = routingNode.GetInEdgeCursor(null);
			while (inEdgeCursor.Ok)
			{
				PreRouter.RoutingEdge routingEdge = (PreRouter.RoutingEdge) inEdgeCursor.Edge;
				routingEdge.density = penalty;
				routingEdge.hasDensity = true;
				inEdgeCursor.Next();
			}
		}

		/// <summary>
		/// Runs a best-first search from the root with priority equal to distance plus
		/// EstimateCost, creating and connecting cells through ExpandCell as it reaches them. When
		/// a source-cell side is first popped, costLimit becomes its distance plus two bend
		/// penalties, and the search stops once a popped node exceeds that limit. For example, a
		/// source side at 30 with bend penalty 5 gives limit 40. If no source cell is reached, it
		/// throws.
		/// </summary>
		private void ComputeSideCosts(zaldaNia.Algorithms.Graph graph, PreRouter.RoutingNode start)
		{
			if (graph.NodeCount == 0)
				return;
			DistancePriorityQueue queue = new DistancePriorityQueue(graph);
			start.distance = 0.0;
			queue.Add(start, 0.0);
			bool flag = false;
			this.costLimit = double.MaxValue;
			while (!queue.IsEmpty())
			{
				PreRouter.RoutingNode current = (PreRouter.RoutingNode)queue.RemoveMin();
				current.isInQueue = false;
				double distance = current.distance;
				if (distance > this.costLimit)
					break;
				// Two extra bends of slack let sides near the cheapest source route settle with
				// exact distances too.
				if (!flag && (object) current != (object) this.rootNode && current.cell.isSourceCell)
				{
					this.costLimit = distance + 2.0 * this.currentPenaltySettings.BendPenalty;
					flag = true;
				}
				// The root has no cell, so only real side nodes trigger expansion.
				if ((object) current != (object) this.rootNode && !current.cell.isExpanded)
					this.ExpandCell(current);
				for (Edge edge = current.FirstOutEdge; edge != null; edge = edge.NextOutEdge)
				{
					if (edge.SelfLoop)
						break;
					PreRouter.RoutingNode target = (PreRouter.RoutingNode)edge.Target;
					double num = distance + ((PreRouter.RoutingEdge)edge).GetTotalCost();
					// A node reached for the first time is queued at once, except the start node.
					// Later visits only update the node if they improve its distance by more than
					// Epsilon, re-adding nodes already removed from the queue.
					if (!target.isQueued && (object)target != (object)start)
					{
						target.distance = num;
						queue.Add(target, num + this.EstimateCost(target));
						target.isInQueue = true;
					}
					else if (num + Epsilon < target.distance)
					{
						target.distance = num;
						if (queue.Contains(target))
							queue.DecreasePriority(target, num + this.EstimateCost(target));
						else
							queue.Add(target, num + this.EstimateCost(target));
					}
					else
						continue;
					target.isQueued = true;
				}
			}
			if (!flag)
				throw new InvalidOperationException("Did not reach source cell in pre-routing.");
			// Writes each side's result into its partition cell and resets the node state, so the
			// next search starts from unreached nodes.
			IToggleable iterator = this.createdCells.AsObjectCollection();
			while (iterator.IsEnabled())
			{
				PartitionCell partitionCell = (PartitionCell) iterator.GetValue();
				PreRouter.RoutingCell routingCell = partitionCell.GetRoutingGraphCell();
				for (int index = 0; index < 8; ++index)
				{
					PreRouter.RoutingNode side = routingCell.sides[index];
					double distance = side.distance;
					// Settled sides within the limit store their exact distance. Sides still
					// waiting in the queue or never reached get costLimit minus their
					// EstimateCost, clamped at 0: limit 40 and estimate 8 give 32.
					if (distance <= this.costLimit && (!side.isQueued || !side.isInQueue))
						partitionCell.SetSideCost(index, distance);
					else
					{
						double num = this.EstimateCost(side);
						if (num > 0.0)
							partitionCell.SetSideCost(index, Math.Max(0.0, this.costLimit - num));
						else
							partitionCell.SetSideCost(index, this.costLimit);
					}
					side.distance = double.MaxValue;
					side.isQueued = false;
					side.isInQueue = false;
				}
				// Clearing isVisited ends this request's crossing waivers as far as EstimateCost
				// is concerned.
				routingCell.isVisited = false;
			}
		}

		/// <summary>
		/// Sums the penalties the node's cell charges on leaving that are not waived for this
		/// request. These are the smaller distance penalty if the cell lies in a distance zone not
		/// ignored, and minCost if it crosses objects and was not cleared. For example, distance
		/// penalties 6 and 4 with minCost 3 give 7.
		/// </summary>
		private double EstimateCost(PreRouter.RoutingNode routingNode)
		{
			PreRouter.RoutingCell routingCell = routingNode.cell;
			double num = 0.0;
			if (routingCell.hasNodeEdgeDistance && !this.ignoredDistanceCells.Contains(routingCell))
				num += Math.Min(this.currentPenaltySettings.MinimumNodeToEdgeDistancePenalty, this.currentPenaltySettings.MinimumGroupNodeToEdgeDistancePenalty);
			if (routingCell.HasCrossedNodes() && !routingCell.isVisited)
				num += routingCell.minCost;
		   
			return num;
		}

		/// <summary>
		/// Marks the cell expanded and links it to each neighbor not yet expanded, creating routing
		/// cells for neighbors seen for the first time.
		/// </summary>
		private void ExpandCell(PreRouter.RoutingNode routingNode)
		{
			PreRouter.RoutingCell expandedCell = routingNode.cell;
			expandedCell.isExpanded = true;
			IList<object> neighbors = this.partition.GetNeighbors(expandedCell.cell);
			if (CollectionExtensions.IsEmptyCollection<object>(neighbors))
				return;
			IToggleable iterator = CollectionExtensions.AsIterator<object>(neighbors);
			while (iterator.IsEnabled())
			{
				PartitionCell partitionCell = (PartitionCell) iterator.GetValue();
				PreRouter.RoutingCell routingCell = partitionCell.GetRoutingGraphCell();
				if (routingCell == null)
					routingCell = this.CreateRoutingCell(partitionCell);
				// Skipping expanded neighbors keeps edge pairs from being added twice for cells
				// that list each other as neighbors.
				if (!routingCell.isExpanded)
				{
					this.ConnectCells(expandedCell, routingCell);
					// The new edges start with full costs, so waivers already applied to either
					// cell are applied again to cover them.
					if (expandedCell.isVisited)
						this.ClearCrossingCosts(expandedCell);
					if (routingCell.isVisited)
						this.ClearCrossingCosts(routingCell);
					if (this.ignoredDistanceCells.Contains(expandedCell))
						this.ClearDistanceCosts(expandedCell);
					if (this.ignoredDistanceCells.Contains(routingCell))
						this.ClearDistanceCosts(routingCell);
				}
			}
		}

		/// <summary>
		/// Builds one border edge and charges it the costs of leaving fromCell. It gets the smaller
		/// node-to-edge distance penalty when fromCell lies in a distance zone and toCell is not in
		/// exactly the same zones. It gets fromCell's minCost when toCell does not cross exactly
		/// the same objects, so moving inside one obstacle or zone is not charged again.
		/// </summary>
		private PreRouter.RoutingEdge CreateConnection(PreRouter.RoutingCell fromCell, int fromSide, PreRouter.RoutingCell toCell, int toSide)
		{
			PreRouter.RoutingEdge routingEdge = this.routingGraph.CreateRoutingEdge(fromCell.sides[fromSide], toCell.sides[toSide]);
			if (fromCell.hasNodeEdgeDistance && !PreRouter.HaveSameDistanceNodes(fromCell, toCell))
			{
				routingEdge.distanceCost = Math.Min(this.currentPenaltySettings.MinimumNodeToEdgeDistancePenalty, this.currentPenaltySettings.MinimumGroupNodeToEdgeDistancePenalty);
				routingEdge.hasDistancePenalty = true;
			}
			double minCost = fromCell.minCost;
			if (fromCell.HasCrossedNodes() && (!toCell.HasCrossedNodes() || !PreRouter.HaveSameCrossedObjects(fromCell, toCell)))
			{
				routingEdge.currentCost = minCost;
				routingEdge.originalCost = minCost;
			}
			// blockedSides is only set on target cells while Prepare runs, so edges created during
			// the search get port violation costs too.
			if (toCell.blockedSides != null)
				PreRouter.AddPortViolationCosts(toCell, toCell.blockedSides, this.portViolationEdges, this.currentPenaltySettings.PortViolationPenalty);
			return routingEdge;
		}

		/// <summary>
		/// Compares the two cells' zone node sets for equality; a second cell outside any zone
		/// never matches.
		/// </summary>
		private static bool HaveSameDistanceNodes(PreRouter.RoutingCell firstCell, PreRouter.RoutingCell secondCell)
		{
			if (!secondCell.hasNodeEdgeDistance)
			return false;
			HashSet firstNodes = firstCell.GetNodeToEdgeNodes();
			HashSet secondNodes = secondCell.GetNodeToEdgeNodes();
			if (firstNodes.Count != secondNodes.Count)
				return false;
			IToggleable iterator = firstNodes.AsObjectCollection();
			while (iterator.IsEnabled())
			{
				if (!secondNodes.Contains(iterator.GetValue()))
					return false;
			}
			return true;
		}

		/// <summary>
		/// Compares the two cells' crossed object sets for equality, first by count and then member
		/// by member.
		/// </summary>
		private static bool HaveSameCrossedObjects(PreRouter.RoutingCell firstCell, PreRouter.RoutingCell secondCell)
		{
			HashSet firstCrossed = firstCell.crossedNodes;
			HashSet secondCrossed = secondCell.crossedNodes;
			if (firstCrossed.Count != secondCrossed.Count)
				return false;
			IToggleable iterator = firstCrossed.AsObjectCollection();
			while (iterator.IsEnabled())
			{
				if (!secondCrossed.Contains(iterator.GetValue()))
					return false;
			}
			return true;
		}

		/// <summary>
		/// Returns true when there is no previous descriptor, so the first request triggers no
		/// density rebuild.
		/// </summary>
		private static bool HasSameEdgeDistance(EdgeLayoutDescriptor descriptor, EdgeLayoutDescriptor previousDescriptor)
		{
			if (previousDescriptor == null)
				return true;
			return descriptor.MinimumEdgeToEdgeDistance == previousDescriptor.MinimumEdgeToEdgeDistance;
		}

		/// <summary>
		/// Compares every penalty the cached edge costs depend on; returns true when there are no
		/// previous settings.
		/// </summary>
		private static bool HasSamePenalties(PenaltySettings settings, PenaltySettings previousSettings)
		{
			if (previousSettings == null)
				return true;
			if (PreRouter.HasSameCrossingPenalties(settings, previousSettings) && settings.MinimumGroupNodeToEdgeDistancePenalty == previousSettings.MinimumGroupNodeToEdgeDistancePenalty && (settings.MinimumNodeToEdgeDistancePenalty == previousSettings.MinimumNodeToEdgeDistancePenalty && settings.MinimumEdgeToEdgeDistancePenalty == previousSettings.MinimumEdgeToEdgeDistancePenalty && settings.BendPenalty == previousSettings.BendPenalty) && settings.EdgeCrossingPenalty == previousSettings.EdgeCrossingPenalty)
				return settings.EdgeLengthPenalty == previousSettings.EdgeLengthPenalty;
			return false;
		}

		private static bool HasSameCrossingPenalties(PenaltySettings settings, PenaltySettings previousSettings)
		{
			if (settings.NodeCrossingPenalty == previousSettings.NodeCrossingPenalty && settings.NodeLabelCrossingPenalty == previousSettings.NodeLabelCrossingPenalty && settings.EdgeLabelCrossingPenalty == previousSettings.EdgeLabelCrossingPenalty)
				return settings.GroupNodeCrossingPenalty == previousSettings.GroupNodeCrossingPenalty;
			return false;
		}

		/// <summary>
		/// Tests whether the combined source and target rectangles intersect, widened by 1E-06, so
		/// rectangles that only touch count. For example, a source spanning x 0 to 10 and a target
		/// spanning x 10 to 20 overlap in x, since 10 &gt; 10 − 1E-06.
		/// </summary>
		private static bool AreEndCellsOverlapping(PathSearchContext pathSearchContext)
		{
			YRectangle sourceBounds = pathSearchContext.CombinedSourceCell.Bounds;
			YRectangle targetBounds = pathSearchContext.CombinedTargetCell.Bounds;
			if (sourceBounds.OriginX + sourceBounds.WidthValue > targetBounds.OriginX - 1E-06 && sourceBounds.OriginY + sourceBounds.HeightValue > targetBounds.OriginY - 1E-06 && sourceBounds.OriginX < targetBounds.OriginX + targetBounds.WidthValue + 1E-06)
				return sourceBounds.OriginY < targetBounds.OriginY + targetBounds.HeightValue + 1E-06;
			return false;
		}

		/// <summary>
		/// Routing-graph counterpart of a partition cell: eight side nodes joined by sixteen
		/// internal edges, plus flags set by Prepare and the search.
		/// </summary>
		internal class RoutingCell
		{
			internal readonly PartitionCell cell;
			internal readonly PreRouter.RoutingNode[] sides;
			/// <summary>
			/// Set by ClearCrossingCosts and cleared at the end of ComputeSideCosts; while set,
			/// EstimateCost ignores minCost.
			/// </summary>
			internal bool isVisited;
			/// <summary>
			/// Smallest active crossing penalty among the cell's obstacles, or 0 when none applies.
			/// </summary>
			internal double minCost;
			/// <summary>
			/// Objects in the cell that carry an active crossing penalty, compared between
			/// neighbors by HaveSameCrossedObjects.
			/// </summary>
			internal HashSet crossedNodes;
			/// <summary>
			/// True when some node's distance zone covers the cell.
			/// </summary>
			internal bool hasNodeEdgeDistance;
			internal HashSet nodeToEdgeNodes;
			/// <summary>
			/// Set only while Prepare runs, to detect when the search first reaches a source.
			/// </summary>
			internal bool isSourceCell;
			/// <summary>
			/// Stays set across requests once the cell's neighbors are connected.
			/// </summary>
			internal bool isExpanded;
			/// <summary>
			/// Holds the allowed-direction flags from GetAllowedPortSides for target cells while
			/// Prepare runs, null otherwise.
			/// </summary>
			internal bool[] blockedSides;

			internal RoutingCell(PartitionCell partitionCell, PreRouter.RoutingGraph graph)
			{
				this.cell = partitionCell;
				this.sides = new PreRouter.RoutingNode[8];
				for (int index = 0; index < this.sides.Length; ++index)
					this.sides[index] = graph.CreateRoutingNode();
			}

			internal virtual bool HasCrossedNodes()
			{
				return this.crossedNodes.Count > 0;
			}

			/// <summary>
			/// The set is built once from the cell's data on first use and reused afterwards.
			/// </summary>
			internal virtual HashSet GetNodeToEdgeNodes()
			{
				if (this.nodeToEdgeNodes == null)
					this.nodeToEdgeNodes = new HashSet((IList<object>) this.cell.GetData(PartitionCellKeys.NodesInNodeToEdgeDistanceKey));
				return this.nodeToEdgeNodes;
			}

			/// <summary>
			/// Wires edges from each entering node (even index) to leaving nodes (odd index). Eight
			/// turns cost one bend penalty, and four U-turns leaving through the side they entered
			/// cost two. Four straight passes cost the crossed height or width over maximumDistance
			/// times the length penalty: height 50, maximumDistance 500 and penalty 2 give 0.2.
			/// </summary>
			internal virtual void CreateEdges(PreRouter.RoutingGraph graph, PenaltySettings penaltySettings, double maximumDistance)
			{
				double bendPenalty = penaltySettings.BendPenalty;
				double edgeLengthPenalty = penaltySettings.EdgeLengthPenalty;
				double verticalLengthCost = this.cell.Height / maximumDistance * edgeLengthPenalty;
				double horizontalLengthCost = this.cell.Width / maximumDistance * edgeLengthPenalty;
				PreRouter.RoutingEdge turn1 = graph.CreateRoutingEdge(this.sides[0], this.sides[7]);
				turn1.edgeKind = 1;
				turn1.baseCost = bendPenalty;
				PreRouter.RoutingEdge turn2 = graph.CreateRoutingEdge(this.sides[0], this.sides[3]);
				turn2.edgeKind = 1;
				turn2.baseCost = bendPenalty;
				PreRouter.RoutingEdge turn3 = graph.CreateRoutingEdge(this.sides[4], this.sides[7]);
				turn3.edgeKind = 1;
				turn3.baseCost = bendPenalty;
				PreRouter.RoutingEdge turn4 = graph.CreateRoutingEdge(this.sides[4], this.sides[3]);
				turn4.edgeKind = 1;
				turn4.baseCost = bendPenalty;
				PreRouter.RoutingEdge turn5 = graph.CreateRoutingEdge(this.sides[6], this.sides[5]);
				turn5.edgeKind = 1;
				turn5.baseCost = bendPenalty;
				PreRouter.RoutingEdge turn6 = graph.CreateRoutingEdge(this.sides[6], this.sides[1]);
				turn6.edgeKind = 1;
				turn6.baseCost = bendPenalty;
				PreRouter.RoutingEdge turn7 = graph.CreateRoutingEdge(this.sides[2], this.sides[5]);
				turn7.edgeKind = 1;
				turn7.baseCost = bendPenalty;
				PreRouter.RoutingEdge turn8 = graph.CreateRoutingEdge(this.sides[2], this.sides[1]);
				turn8.edgeKind = 1;
				turn8.baseCost = bendPenalty;
				PreRouter.RoutingEdge uTurn1 = graph.CreateRoutingEdge(this.sides[0], this.sides[1]);
				uTurn1.edgeKind = 2;
				uTurn1.baseCost = 2.0 * bendPenalty;
				PreRouter.RoutingEdge uTurn2 = graph.CreateRoutingEdge(this.sides[4], this.sides[5]);
				uTurn2.edgeKind = 2;
				uTurn2.baseCost = 2.0 * bendPenalty;
				PreRouter.RoutingEdge uTurn3 = graph.CreateRoutingEdge(this.sides[6], this.sides[7]);
				uTurn3.edgeKind = 2;
				uTurn3.baseCost = 2.0 * bendPenalty;
				PreRouter.RoutingEdge uTurn4 = graph.CreateRoutingEdge(this.sides[2], this.sides[3]);
				uTurn4.edgeKind = 2;
				uTurn4.baseCost = 2.0 * bendPenalty;
				PreRouter.RoutingEdge straight1 = graph.CreateRoutingEdge(this.sides[4], this.sides[1]);
				straight1.isFixed = true;
				straight1.lengthCost = verticalLengthCost;
				PreRouter.RoutingEdge straight2 = graph.CreateRoutingEdge(this.sides[6], this.sides[3]);
				straight2.isFixed = true;
				straight2.lengthCost = horizontalLengthCost;
				PreRouter.RoutingEdge straight3 = graph.CreateRoutingEdge(this.sides[2], this.sides[7]);
				straight3.isFixed = true;
				straight3.lengthCost = horizontalLengthCost;
				PreRouter.RoutingEdge straight4 = graph.CreateRoutingEdge(this.sides[0], this.sides[5]);
				straight4.isFixed = true;
				straight4.lengthCost = verticalLengthCost;
			}

			/// <summary>
			/// Looks up one of the internal edges made by CreateEdges, such as the straight pass
			/// from 6 to 3.
			/// </summary>
			internal virtual PreRouter.RoutingEdge GetSideEdge(int fromIndex, int toIndex)
			{
				return (PreRouter.RoutingEdge)this.sides[fromIndex].GetEdgeTo(this.sides[toIndex]);
			}
		}

		/// <summary>
		/// Graph whose factory methods produce the typed nodes and edges the search casts to.
		/// </summary>
		internal class RoutingGraph : zaldaNia.Algorithms.Graph
		{
			internal virtual PreRouter.RoutingNode CreateRoutingNode()
			{
				return new PreRouter.RoutingNode(this);
			}

			internal virtual PreRouter.RoutingEdge CreateRoutingEdge(Node source, Node target)
			{
				return new PreRouter.RoutingEdge(this, source, null, target, null, GraphElementInsertion.After, GraphElementInsertion.After);
			}
		}

		/// <summary>
		/// A side node: distance is MaxValue until reached, isQueued marks nodes reached in the
		/// current search, and isInQueue marks nodes still waiting in the queue.
		/// </summary>
		internal class RoutingNode : Node
		{
			internal double distance;
			internal bool isQueued;
			internal bool isInQueue;
			internal PreRouter.RoutingCell cell;

			protected internal RoutingNode(zaldaNia.Algorithms.Graph graph)
				: base(graph)
			{
				this.distance = double.MaxValue;
			}
		}

		/// <summary>
		/// Keeps each cost component separate, so one changed penalty can be rescaled without
		/// touching the others.
		/// </summary>
		internal class RoutingEdge : Edge
		{
			internal double baseCost;
			internal int edgeKind;
			internal double lengthCost;
			internal bool isFixed;
			internal double distanceCost;
			internal bool hasDistancePenalty;
			internal double crossingCost;
			internal int crossingCount;
			internal double density;
			internal bool hasDensity;
			/// <summary>
			/// Port violation penalty charged for the current request only, 0 otherwise.
			/// </summary>
			internal double marker;
			/// <summary>
			/// Crossing cost in effect; originalCost keeps the value a waiver sets back when
			/// Prepare restores it.
			/// </summary>
			internal double currentCost;
			internal double originalCost;

			internal virtual double GetTotalCost()
			{
				// Sums all seven components; for example, a turn with bend 5 and crossing cost 3
				// costs 8 when the rest are 0.
				return this.baseCost + this.lengthCost + this.distanceCost + this.crossingCost + this.marker + this.density + this.currentCost;
			}

			protected internal RoutingEdge(zaldaNia.Algorithms.Graph graph, Node source, Edge sourceReference, Node target, Edge targetReference, GraphElementInsertion sourceInsertion, GraphElementInsertion targetInsertion)
				: base(graph, source, sourceReference, target, targetReference, sourceInsertion, targetInsertion)
			{
			}
		}
	}
