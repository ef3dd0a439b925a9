/*
 * Penalises path steps through cells within the node-to-edge distance of ordinary nodes, that is,
 * nodes that are not group nodes and are neither end of the current edge. Initialize takes the
 * grouping support. InitializeCurrentPathRequest caches the penalty, the end nodes, the combined
 * target bounds, the port candidate info, and whether any candidate has a restricted direction.
 * CalculateStartEntranceCost, CalculateAllCosts and CalculateCosts all decide through DoPunishing.
 * DoPunishing combines the pre-routing cell state, per-cell node lists with group nodes filtered
 * out, halo-expanded node boxes and fixed port positions. The unfiltered lists are used only when
 * walking the entrance chain.
 */
using System;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Layout;
using zaldaNia.Layout.Grouping;
using zaldaNia.Layout.Router.Polyline;

internal class NodeDistanceExtension : PathSearchExtension
    {
        #region initialized per query in InitializeCurrentPathRequest

        /// <summary>
        /// Flat cost per punished condition; zero or less turns off all checks through
        /// cachedDoWork.
        /// </summary>
        private double penalty;

        #endregion

        #region initialized per query in InitializeCurrentPathRequest

        private object sourceNode;
        private object targetNode;
        /// <summary>
        /// The combined target cell bounds. HaveOtherNodeTracks tests whether these bounds lie
        /// inside a node's expanded box.
        /// </summary>
        private YRectangle targetBounds;

        #endregion

        #region initialized in Initialize

        private GroupingSupport grouping;

        #endregion

        #region initialized per query in InitializeCurrentPathRequest

        private bool cachedDoWork;
        /// <summary>
        /// Port candidate info of the current request, used for the fixed-port tests and the
        /// per-interval candidate lookups.
        /// </summary>
        private PortAssignment cachedCandInfo;
        /// <summary>
        /// When true, CalculateAllCosts hands each interval to CalculateCosts, so that the
        /// interval-dependent rule in DoPunishing can apply.
        /// </summary>
        private bool haveFixedTargetPorts;

        #endregion


        /// <summary>
        /// penalty and cachedDoWork are not reset here because the next request overwrites them.
        /// </summary>
        protected internal override void CleanUp()
        {
            base.CleanUp();
            sourceNode = null;
            targetNode = null;
            targetBounds = null;
            grouping = null;
            cachedCandInfo = null;
            haveFixedTargetPorts = false;
        }

        protected internal override void Initialize(PathSearchConfiguration configuration)
        {
            base.Initialize(configuration);
            grouping = configuration.Grouping;
        }

        protected internal override void InitializeCurrentPathRequest(PathSearchContext context)
        {
            base.InitializeCurrentPathRequest(context);

            penalty = context.CurrentEdgeLayoutDescriptor.PenaltySettings.MinimumNodeToEdgeDistancePenalty;
            cachedDoWork = penalty > 0;
            if (cachedDoWork)
            {
                PathRequest request = Context.CurrentRequest;
                sourceNode = request.Source.Data;
                targetNode = request.Target.Data;
                targetBounds = context.CombinedTargetCell.Bounds;
                cachedCandInfo = request.GetPortCandidateInfo();
                haveFixedTargetPorts = HaveFixedTargetPorts(cachedCandInfo);
            }
        }

        /// <summary>
        /// Returns true at the first non-null candidate, among those returned for false, whose
        /// Direction is not PortDirections.Any. Null entries are skipped.
        /// </summary>
        private static bool HaveFixedTargetPorts(PortAssignment cachedCandInfo)
        {
            System.Collections.Generic.IEnumerator<object> it = cachedCandInfo.GetCandidates(false).GetEnumerator();
            while (it.MoveNext())
            {
                PortCandidate pc = (PortCandidate)it.Current;
                if (pc != null && pc.Direction != PortDirections.Any)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The local penalty shadows the field, and this.penalty is the configured value. The two
        /// conditions add up independently. For example, with a field value of 3, a start cell near
        /// a foreign node that also meets DoPunishing costs 6.
        /// </summary>
        protected internal override double CalculateStartEntranceCost(CellEntrance startEntrance)
        {
            double penalty = 0;
            if (cachedDoWork && startEntrance.PreviousEntrance != null)
            {
                if (HaveOtherNodeTracks(startEntrance.Cell))
                {
                    penalty += this.penalty;
                }
                if (DoPunishing(startEntrance.PreviousEntrance, startEntrance.Cell, startEntrance.EnterInterval))
                {
                    penalty += this.penalty;
                }
            }

            return penalty;
        }

        /// <summary>
        /// Takes the first listed node that is neither a group node nor an end node. The cell is
        /// exempt when that node lies inside an enclosing end-node group. Otherwise the cell counts
        /// only if no fixed port lies inside the node and the node's expanded box does not hold the
        /// target area.
        /// </summary>
        private bool HaveOtherNodeTracks(PartitionCell cellEntered)
        {
            IList<object> nodesInDistance = GetNodesInNodeToEdgeDistance(cellEntered, false);

            // Stores which other node is already in node to edge distance
            Node nodeToAvoid = null;

            System.Collections.Generic.IEnumerator<object> enumerator = nodesInDistance.GetEnumerator();
            while (enumerator.MoveNext())
            {
                Node otherNode = (Node)enumerator.Current;
                if (!grouping.IsGroupNode(otherNode) && (object)otherNode != sourceNode && (object)otherNode != targetNode)
                {
                    nodeToAvoid = otherNode;
                    break;
                }
            }

            if (nodeToAvoid != null && IsEnclosedByEndNodeGroup(nodeToAvoid, cellEntered))
            {
                return false;
            }

            return nodeToAvoid != null && !DetermineEdgesAreExcluded(nodeToAvoid) && !HaveOtherNodeTracks(nodeToAvoid);
        }

        /// <summary>
        /// Without directed candidates, a single decision with a null interval is filled into all
        /// costs. This skips the interval-dependent rule in DoPunishing.
        /// </summary>
        internal override void CalculateAllCosts(CellEntrance currentEntrance, PartitionCell enteredCell,
            OrthogonalInterval[] enterIntervals, EdgeCellInfo[] edgeCellInfos, double[] costs, double[] maxAllowedCosts)
        {
            double vizCost = 0;

            if (haveFixedTargetPorts)
            {
                base.CalculateAllCosts(currentEntrance, enteredCell, enterIntervals, edgeCellInfos, costs, maxAllowedCosts);
            }
            else
            {
                if (cachedDoWork && DoPunishing(currentEntrance, enteredCell, null))
                {
                    vizCost = penalty;
                }

                if (vizCost > 0)
                {
                    ArrayUtilities.FillDoubles(costs, vizCost);
                }

                AddCostToAllVisualizationData("punish minimal node to edge distance", vizCost, false);
            }
        }

        /// <summary>
        /// Per-interval variant, reached through the base implementation when directed target
        /// candidates exist.
        /// </summary>
        protected override double CalculateCosts(CellEntrance currentEntrance, PartitionCell enteredCell,
            OrthogonalInterval enterInterval, EdgeCellInfo edgeCellInfo, double maxAllowedCosts)
        {
            double vizCost = 0;
            if (cachedDoWork && DoPunishing(currentEntrance, enteredCell, enterInterval))
            {
                vizCost = penalty;
            }

            AddCostToVisualizationData("punish minimal node to edge distance", vizCost, false);
            return vizCost;
        }

        /// <summary>
        /// Steps are checked in a fixed order. Reserved cells with positive rank and blocked cells
        /// are never charged. Next comes the case of entering a node's zone, and last the case of
        /// leaving one.
        /// </summary>
        private bool DoPunishing(CellEntrance currentEntrance, PartitionCell enteredCell, OrthogonalInterval enterInterval)
        {

            PartitionCellState preRouting = Context.GetPreRoutingResult();
            if (preRouting.HasPositiveRank(enteredCell) && preRouting.IsCellReserved(enteredCell))
            {
                return false;
            }
            if (preRouting.IsCellBlocked(enteredCell))
            {
                return false;
            }

            PartitionCell cellToEnter = currentEntrance.Cell;
            IList<object> currentCellNodes = GetAllNodes(cellToEnter);
            IList<object> currentCellNodesIntoNodeToEdgeDistance = GetNodesInNodeToEdgeDistance(cellToEnter, false);
            IList<object> enteringCellNodesIntoNodeToEdgeDistance = GetNodesInNodeToEdgeDistance(enteredCell, false);

            Node node = FindNodeToTrack(currentCellNodesIntoNodeToEdgeDistance, enteringCellNodesIntoNodeToEdgeDistance, currentCellNodes);
            if (node != null)
            {
                // A node included in the pre-routing result is not charged.
                if (preRouting.ContainsNode(node))
                {
                    return false;
                }

                if (IsEnclosedByEndNodeGroup(node, enteredCell))
                {
                    return false;
                }
                // An ordinary entry into a zone that does not cover the target area and holds no
                // fixed port is charged.
                if (!HaveOtherNodeTracks(node) && !DetermineEdgesAreExcluded(node))
                {
                    return true;
                }
                // A zone that covers the target area is still charged when this interval has no
                // port candidate. This needs a real interval, so the bulk path never hits this
                // rule.
                if (HaveOtherNodeTracks(node) && enterInterval != null && !cachedCandInfo.HasCandidateFor(enterInterval, false))
                {
                    return true;
                }
            }

            IList<object> enteringCellNodes = GetAllNodes(enteredCell);
            // Given the order in which the lists are passed, this finds a node near the current
            // cell that is neither near nor inside the entered cell, so the step leaves that
            // node's zone.
            Node nodeToAvoid = FindNodeToAvoid(enteringCellNodesIntoNodeToEdgeDistance, currentCellNodesIntoNodeToEdgeDistance, enteringCellNodes);
            if (nodeToAvoid != null)
            {
                // Leaving is charged only when the node covers the target area or holds a fixed
                // port, and the entrance chain no longer hangs from the source or target zone.
                if ((HaveOtherNodeTracks(nodeToAvoid) || DetermineEdgesAreExcluded(nodeToAvoid)) && HaveFollowingNodeTrack(currentEntrance))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Walks up the ancestors of the node. It returns true when an ancestor is an end node of
        /// the current edge, contains the node's box, and does not intersect the cell. The cell is
        /// shrunk by 1e-6 per side first, so merely touching the ancestor's border does not count
        /// as intersecting.
        /// </summary>
        private bool IsEnclosedByEndNodeGroup(Node node, PartitionCell partitionCell)
        {
            Node parent = grouping.GetParent(node);
            if (parent == null)
            {
                return false;
            }

            LayoutGraph graph = Configuration.Graph;
            YRectangle cellBounds = new YRectangle(partitionCell.MinX + 1e-6, partitionCell.MinY + 1e-6,
                partitionCell.Width - 2e-6, partitionCell.Height - 2e-6);
            while (parent != null)
            {
                if (IsEndNodeOfCurrentEdge(parent))
                {
                    YRectangle parentBounds = graph.GetBoundingBox(parent);
                    if (!YRectangle.Intersects(cellBounds, parentBounds) && parentBounds.Contains(graph.GetBoundingBox(node)))
                    {
                        return true;
                    }
                }
                parent = grouping.GetParent(parent);
            }
            return false;
        }

        /// <summary>
        /// Always false for a direct-content request; otherwise it compares the node by reference
        /// with both ends of the current edge.
        /// </summary>
        private bool IsEndNodeOfCurrentEdge(Node node)
        {
            Edge edge = Context.CurrentEdge;
            if (!Context.CurrentRequest.IsDirectContent())
            {
                if ((object)edge.Source == (object)node || (object)edge.Target == (object)node)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Walks back through the entrances, keeping one flag for the source and one for the
        /// target. A flag stays true while every visited cell is that end's cell or lists that end
        /// node, using unfiltered lists. The method is true only when both flags have turned false.
        /// A null entrance yields false.
        /// </summary>
        private bool HaveFollowingNodeTrack(CellEntrance cellEntrance)
        {
            bool candidatesForSourceNode = true;
            bool candidatesForTargetNode = true;
            CellEntrance cursorEntrance = cellEntrance;
            while (candidatesForSourceNode || candidatesForTargetNode)
            {
                if (cursorEntrance == null)
                {
                    break;
                }
                PartitionCell cellToCheck = cursorEntrance.Cell;
                candidatesForSourceNode = candidatesForSourceNode && (Context.IsSourceCell(cellToCheck) || (GetNodesInNodeToEdgeDistance(cellToCheck, true).Contains(sourceNode)));
                candidatesForTargetNode = candidatesForTargetNode && (Context.IsTargetCell(cellToCheck) || (GetNodesInNodeToEdgeDistance(cellToCheck, true).Contains(targetNode)));
                cursorEntrance = cursorEntrance.PreviousEntrance;
            }

            return !(candidatesForTargetNode || candidatesForSourceNode);
        }

        private bool HaveOtherNodeTracks(Node node)
        {
            return HaveNodeTracks(targetBounds, node);
        }

        /// <summary>
        /// True when any fixed candidate's port point lies within the node's bounding box. An empty
        /// candidate list gives false.
        /// </summary>
        private bool DetermineEdgesAreExcluded(Node nodeToAvoid)
        {
            IList<object> portCandidates = cachedCandInfo.GetFixedCandidates(false);
            if (!CollectionExtensions.IsEmptyCollection(portCandidates))
            {
                YRectangle nodeRect = Configuration.Graph.GetBoundingBox(nodeToAvoid);
                System.Collections.Generic.IEnumerator<object> it = portCandidates.GetEnumerator();
                while (it.MoveNext())
                {
                    PortCandidate portCandidate = (PortCandidate)it.Current;
                    YPoint portLocation = cachedCandInfo.GetPortPoint(portCandidate, false);
                    if (nodeRect.Contains(portLocation))
                    {
                        // There is at least one fixed port that is inside the nodeToAvoid.
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Grows the node's box by the minimum node-to-edge distance plus its halo on each side.
        /// For example, a box at (0,0) with size 100x50, distance 10 and halo 5 becomes a box at
        /// (-15,-15) with size 130x80. The method then tests whether the given bounds lie inside
        /// it.
        /// </summary>
        private bool HaveNodeTracks(YRectangle originalNodeBounds, Node node)
        {
            double minimumNodeToEdgeDistanceInPath = Configuration.EdgeRouter.MinimumNodeToEdgeDistance;
            YRectangle nodeBounds = Configuration.Graph.GetBoundingBox(node);
            NodeHalo nodeHalo = NodeHalo.GetHalo(Configuration.Graph, node);

            YRectangle expandedBounds = new YRectangle(
                nodeBounds.X - minimumNodeToEdgeDistanceInPath - nodeHalo.left,
                nodeBounds.Y - minimumNodeToEdgeDistanceInPath - nodeHalo.Top,
                nodeBounds.Width + 2 * minimumNodeToEdgeDistanceInPath + nodeHalo.left + nodeHalo.right,
                nodeBounds.Height + 2 * minimumNodeToEdgeDistanceInPath + nodeHalo.Top + nodeHalo.bottom);

            return expandedBounds.Contains(originalNodeBounds);
        }

        /// <summary>
        /// Finds a non-group node near the entered cell but not near the current one. A node inside
        /// the current cell still qualifies when that cell also holds the source node and more than
        /// one node lies near the entered cell.
        /// </summary>
        private Node FindNodeToTrack(IList<object> currentCellNodesIntoNodeToEdgeDistance, IList<object> enteringCellNodesIntoNodeToEdgeDistance, IList<object> currentCellNodes)
        {
            System.Collections.Generic.IEnumerator<object> enumerator = enteringCellNodesIntoNodeToEdgeDistance.GetEnumerator();
            while (enumerator.MoveNext())
            {
                Node node = (Node)enumerator.Current;
                if (!grouping.IsGroupNode(node) && !currentCellNodesIntoNodeToEdgeDistance.Contains(node))
                {
                    if (!currentCellNodes.Contains(node) ||
                        (currentCellNodes.Contains(sourceNode) && enteringCellNodesIntoNodeToEdgeDistance.Count > 1))
                    {
                        return node;
                    }
                }
            }

            return null;
        }

        private Node FindNodeToAvoid(IList<object> currentCellNodesIntoNodeToEdgeDistance, IList<object> enteringCellNodesIntoNodeToEdgeDistance, IList<object> enteringCellNodes)
        {
            System.Collections.Generic.IEnumerator<object> enumerator = enteringCellNodesIntoNodeToEdgeDistance.GetEnumerator();
            while (enumerator.MoveNext())
            {
                Node node = (Node)enumerator.Current;
                if (!grouping.IsGroupNode(node) && !currentCellNodesIntoNodeToEdgeDistance.Contains(node) && !enteringCellNodes.Contains(node))
                {
                    return node;
                }
            }

            return null;
        }

        /// <summary>
        /// With false, a fresh ObjectArrayList without group nodes is built on every call, so the
        /// stored list is never changed. With true, the stored list is returned as is.
        /// </summary>
        private IList<object> GetNodesInNodeToEdgeDistance(PartitionCell partitionCell, bool shouldConsiderGroupNodesAsParent)
        {
            IList<object> allNodes = (IList<object>)partitionCell.GetData(PartitionCellKeys.NodesInNodeToEdgeDistanceKey);
            if (!shouldConsiderGroupNodesAsParent)
            {
                ObjectArrayList nodesWithoutGroupNodes = new ObjectArrayList();
                System.Collections.Generic.IEnumerator<object> enumerator = allNodes.GetEnumerator();
                while (enumerator.MoveNext())
                {

                    Node node = (Node)enumerator.Current;
                    if (!grouping.IsGroupNode(node))
                    {
                        nodesWithoutGroupNodes.Add(node);
                    }
                }
                return nodesWithoutGroupNodes;
            }
            return allNodes;
        }

        // Returns the set of nodes that lie inside the partition cell
        private IList<object> GetAllNodes(PartitionCell partitionCell)
        {
            // The node list read here is not filtered for group nodes.
            return (IList<object>)partitionCell.GetData(PartitionCellKeys.NodesKey);
        }
    }
