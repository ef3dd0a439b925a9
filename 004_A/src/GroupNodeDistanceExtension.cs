/*
 * Adds a flat penalty to path-search steps that come too close to a group node, using per-cell
 * node lists stored with each partition cell. Initialize takes the grouping support once per
 * configuration. InitializeCurrentPathRequest reads the penalty for the current edge and caches
 * the endpoint data and the combined source and target cell bounds only when that penalty is
 * positive. CalculateStartEntranceCost and CalculateAllCosts then check those lists and the cached
 * bounds through DoPunishing and HaveSourceNodeTracks. CleanUp drops the cached references.
 */
using System;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Layout;
using zaldaNia.Layout.Grouping;
using zaldaNia.Layout.Router.Polyline;

internal class GroupNodeDistanceExtension : PathSearchExtension
    {
        #region initialized per query in InitializeCurrentPathRequest

        /// <summary>
        /// Flat cost added once per punished step; a value of zero or less turns every check off
        /// through cachedDoWork.
        /// </summary>
        private double penalty;

        #endregion

        #region initialized per query in InitializeCurrentPathRequest

        /// <summary>
        /// The endpoint objects are compared by reference to nodes in the cell lists. These fields
        /// are only refreshed when the penalty is positive, and every reader is reached only behind
        /// a cachedDoWork check.
        /// </summary>
        private object sourceNode;
        private object targetNode;
        private YRectangle sourceBounds;
        private YRectangle targetBounds;

        #endregion

        #region initialized in Initialize

        /// <summary>
        /// Set in Initialize and cleared in CleanUp, so the cost methods rely on Initialize having
        /// run first.
        /// </summary>
        private GroupingSupport grouping;

        #endregion

        #region initialized per query in InitializeCurrentPathRequest

        /// <summary>
        /// True exactly when penalty is positive; it gates both cost entry points so nothing else
        /// is computed when the check is off.
        /// </summary>
        private bool cachedDoWork;

        #endregion


        /// <summary>
        /// penalty and cachedDoWork are not reset here because InitializeCurrentPathRequest
        /// overwrites them before the next use.
        /// </summary>
        protected internal override void CleanUp()
        {
            base.CleanUp();
            sourceNode = null;
            targetNode = null;
            sourceBounds = null;
            targetBounds = null;
            grouping = null;
        }

        protected internal override void Initialize(PathSearchConfiguration configuration)
        {
            base.Initialize(configuration);
            grouping = configuration.Grouping;
        }

        protected internal override void InitializeCurrentPathRequest(PathSearchContext context)
        {
            base.InitializeCurrentPathRequest(context);

            penalty = context.CurrentEdgeLayoutDescriptor.PenaltySettings.MinimumGroupNodeToEdgeDistancePenalty;
            cachedDoWork = penalty > 0;
            if (cachedDoWork)
            {
                sourceNode = context.CurrentRequest.Source.Data;
                targetNode = context.CurrentRequest.Target.Data;
                sourceBounds = context.CombinedSourceCell.Bounds;
                targetBounds = context.CombinedTargetCell.Bounds;
            }
        }

        /// <summary>
        /// Only a start entrance with a predecessor counts, which is a step out of a source cell.
        /// Its cost is charged at most once. For example, with penalty 5 and a foreign group node
        /// near either of the two cells, the result is 5.
        /// </summary>
        protected internal override double CalculateStartEntranceCost(CellEntrance startEntrance)
        {
            if (!cachedDoWork)
            {
                return 0;
            }

            double result = 0;
            if (startEntrance.PreviousEntrance != null)
            {
                PartitionCell currentCell = startEntrance.Cell;
                PartitionCell previousCell = startEntrance.PreviousEntrance.Cell;

                // Both cells are examined, so leaving a group node's zone is charged just like
                // entering one.
                bool haveSNT = HaveSourceNodeTracks(currentCell);
                bool b = HaveSourceNodeTracks(previousCell) || haveSNT;
                if (b)
                {
                    result += penalty;
                }
            }

            return result;
        }

        /// <summary>
        /// DoPunishing ignores the individual intervals, so every candidate interval gets the same
        /// cost. costs is written only when that cost is positive, which leaves earlier entries
        /// alone when there is nothing to charge.
        /// </summary>
        internal override void CalculateAllCosts(CellEntrance currentEntrance, PartitionCell enteredCell,
            OrthogonalInterval[] enterIntervals, EdgeCellInfo[] edgeCellInfos, double[] costs, double[] maxAllowedCosts)
        {
            if (!cachedDoWork)
            {
                // The disabled case still records a zero entry so that the visualization shows
                // this criterion.
                AddCostToAllVisualizationData("punish minimal group node to edge distance", 0, false);
                return;
            }

            double vizCost = 0;
            if (DoPunishing(currentEntrance, enteredCell))
            {
                vizCost = penalty;
            }

            if (vizCost > 0)
            {
                ArrayUtilities.FillDoubles(costs, vizCost);
            }

            AddCostToAllVisualizationData("punish minimal group node to edge distance", vizCost, false);
        }

        /// <summary>
        /// Returns true at the first group node in the cell's distance list that is not the source
        /// node and whose bounding box does not contain the combined target bounds. A group node
        /// that encloses the target area is therefore never counted.
        /// </summary>
        private bool HaveSourceNodeTracks(PartitionCell partitionCell)
        {
            // Check whether any node causes the path to come closer to the GroupNode than it should be
            IEnumerator<object> it = GetNodesInNodeToEdgeDistance(partitionCell).GetEnumerator();
            while (it.MoveNext())
            {
                Node otherNode = (Node)it.Current;
                if (grouping.IsGroupNode(otherNode) &&
                    (object)otherNode != this.sourceNode &&
                    !Configuration.Graph.GetBoundingBox(otherNode).Contains(targetBounds))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Two cases are punished. In the first, the step enters the zone of a group node that was
        /// neither near nor inside the current cell, and the target area is not within that node's
        /// expanded bounds. In the second, the step leaves the zone of a group node whose expanded
        /// bounds hold the target area, and the exemption on the following lines does not apply.
        /// </summary>
        private bool DoPunishing(CellEntrance currentEntrance, PartitionCell enteredCell)
        {
            PartitionCell currentCell = currentEntrance.Cell;
            IList<object> currentCellNodes = GetAllNodes(currentCell);
            IList<object> currentCellNodesIntoNodeToEdgeDistance = GetNodesInNodeToEdgeDistance(currentCell);
            IList<object> enteringCellNodesIntoNodeToEdgeDistance = GetNodesInNodeToEdgeDistance(enteredCell);
            Node groupNodeToTrack =
                FindGroupNodeToTrack(currentCellNodesIntoNodeToEdgeDistance, enteringCellNodesIntoNodeToEdgeDistance,
                    currentCellNodes);
            if (groupNodeToTrack != null && !HaveTargetNodeTracks(groupNodeToTrack))
            {
                return true;
            }

            IList<object> enteringCellNodes = GetAllNodes(enteredCell);
            Node groupNodeToAvoid =
                FindGroupNodeToAvoid(currentCellNodesIntoNodeToEdgeDistance, enteringCellNodesIntoNodeToEdgeDistance,
                    enteringCellNodes);
            if (groupNodeToAvoid != null && HaveTargetNodeTracks(groupNodeToAvoid))
            {
                bool haveSourceNodeTracks = HaveSourceNodeTracks(groupNodeToAvoid);
                // Leaving is allowed only when the entrance chain is still attached to the source
                // or target zone, and the node left is the source node, or it is the target node
                // while also covering the source area.
                bool isAllowed = !HasTopmostSourceNodeTrackParent(currentEntrance) &&
                                 ((object)groupNodeToAvoid == sourceNode ||
                                  (haveSourceNodeTracks && (object)groupNodeToAvoid == targetNode));
                if (!isAllowed)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Walks back from the current entrance. sourceParents stays true while every visited cell
        /// is a source cell or lists the source node in its distance list, and targetParents does
        /// the same for the target. The method returns true only when both chains are broken. For
        /// example, a current cell that is neither a source nor a target cell and is near neither
        /// node yields true after one step. A null entrance yields false.
        /// </summary>
        private bool HasTopmostSourceNodeTrackParent(CellEntrance currentEntrance)
        {
            bool sourceParents = true;
            bool targetParents = true;

            PathSearchContext context = Context;
            CellEntrance cursorEntrance = currentEntrance;
            while (sourceParents || targetParents)
            {
                if (cursorEntrance == null)
                {
                    break;
                }

                PartitionCell cellToCheck = cursorEntrance.Cell;
                sourceParents &=
                    context.IsSourceCell(cellToCheck) ||
                    GetNodesInNodeToEdgeDistance(cellToCheck).Contains(sourceNode);
                targetParents &=
                    context.IsTargetCell(cellToCheck) ||
                    GetNodesInNodeToEdgeDistance(cellToCheck).Contains(targetNode);
                cursorEntrance = cursorEntrance.PreviousEntrance;
            }

            return !(sourceParents || targetParents);
        }

        /// <summary>
        /// Checks whether the combined source cell bounds lie within this node's halo-expanded box.
        /// </summary>
        private bool HaveSourceNodeTracks(Node node)
        {
            return IsNodeInNodeToEdgeDistance(sourceBounds, node);
        }

        private bool HaveTargetNodeTracks(Node node)
        {
            return IsNodeInNodeToEdgeDistance(targetBounds, node);
        }

        /// <summary>
        /// Grows the node's box by the router's minimum node-to-edge distance plus the node halo on
        /// each side. For example, a box at (0,0) with size 100x50, distance 10 and halo 5 on all
        /// sides becomes a box at (-15,-15) with size 130x80. The method then tests whether the
        /// given bounds lie inside that box.
        /// </summary>
        private bool IsNodeInNodeToEdgeDistance(YRectangle originalNodeBounds, Node node)
        {
            double minimumNodeToEdgeDistanceInPath = Configuration.EdgeRouter.MinimumNodeToEdgeDistance;
            YRectangle nodeBounds = Configuration.Graph.GetBoundingBox(node);
            NodeHalo nodeHalo = NodeHalo.GetHalo(Configuration.Graph, node);

            YRectangle expandedBounds =
                new YRectangle(
                    nodeBounds.X - minimumNodeToEdgeDistanceInPath - nodeHalo.left,
                    nodeBounds.Y - minimumNodeToEdgeDistanceInPath - nodeHalo.Top,
                    nodeBounds.Width + 2 * minimumNodeToEdgeDistanceInPath + nodeHalo.left + nodeHalo.right,
                    nodeBounds.Height + 2 * minimumNodeToEdgeDistanceInPath + nodeHalo.Top + nodeHalo.bottom);

            return expandedBounds.Contains(originalNodeBounds);
        }

        /// <summary>
        /// Picks the first group node, in list order, that is near the entered cell but neither
        /// near nor inside the current cell. That node is the group zone this step enters.
        /// </summary>
        private Node FindGroupNodeToTrack(IList<object> currentCellNodesIntoNodeToEdgeDistance, IList<object> enteringCellNodesIntoNodeToEdgeDistance, IList<object> currentCellNodes)
        {
            IEnumerator<object> it = enteringCellNodesIntoNodeToEdgeDistance.GetEnumerator();
            while (it.MoveNext())
            {
                Node node = (Node)it.Current;
                if (grouping.IsGroupNode(node) &&
                    !currentCellNodesIntoNodeToEdgeDistance.Contains(node) &&
                    !currentCellNodes.Contains(node))
                {
                    return node;
                }
            }

            return null;
        }

        /// <summary>
        /// The mirror of FindGroupNodeToTrack: picks a group node near the current cell that is
        /// neither near nor inside the entered cell, which is the zone this step leaves.
        /// </summary>
        private Node FindGroupNodeToAvoid(IList<object> currentCellNodesIntoNodeToEdgeDistance, IList<object> enteringCellNodesIntoNodeToEdgeDistance, IList<object> enteringCellNodes)
        {
            IEnumerator<object> it = currentCellNodesIntoNodeToEdgeDistance.GetEnumerator();
            while (it.MoveNext())
            {
                Node node = (Node)it.Current;
                if (grouping.IsGroupNode(node) &&
                    !enteringCellNodesIntoNodeToEdgeDistance.Contains(node) &&
                    !enteringCellNodes.Contains(node))
                {
                    return node;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the stored list as is, including group nodes. The cast assumes that the value
        /// stored under this key is an IList of nodes.
        /// </summary>
        private IList<object> GetNodesInNodeToEdgeDistance(PartitionCell partitionCell)
        {
            return (IList<object>)partitionCell.GetData(PartitionCellKeys.NodesInNodeToEdgeDistanceKey);
        }

        // Provides the set of nodes that lie inside the partition cell
        private IList<object> GetAllNodes(PartitionCell partitionCell)
        {
            return (IList<object>)partitionCell.GetData(PartitionCellKeys.NodesKey);
        }
    }
