/*
 * Splits a rectangular area into a binary tree of rectangular cells, cutting lazily along obstacle
 * borders so that a leaf cell holds either no obstacles or only obstacles that each cover it
 * completely. Each cell's state sits in a CellData entry in statusMap, and the tree lives in a
 * Graph whose two node maps translate between nodes and cells. Init must run first to create the
 * root. Queries such as GetNeighbors, GetCells and GetAllCells(true) then call DecomposeCell,
 * which picks the cheaper of an x cut and a y cut by sweeping the obstacles in order of their
 * minimum coordinate, and builds two children through Decompose. InsertObstacle adds obstacles
 * later: it grows the root with EnlargeRoot when needed and turns leaves that the obstacle only
 * partly covers back into cells that still need cutting, while registered listeners hear of
 * created, subdivided, finalized and unlocked cells.
 */
using System;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;

namespace zaldaNia.Layout.Router.Polyline
{
    /// <summary> Implementation of <see cref="IObstaclePartition"/> that divides a rectangular
    /// area into rectangular partition cells by recursive orthogonal cuts along the borders of
    /// rectangular obstacles. <para>Cells are subdivided lazily, i.e. only when they are
    /// queried.</para></summary>
    public class DynamicObstacleDecomposition : IObstaclePartition, IPartition, IDynamicDecomposition
    {
        /// <summary>
        /// Default weights: with these values a cut that crosses one of two obstacles adds 8*1/2 =
        /// 4 for the crossing, while the obstacle imbalance term adds at most 2 and the shape term
        /// at most 2, so crossing obstacles weighs most in the choice.
        /// </summary>
        private double cutObstacleCost = 8d;
        private double unbalancedObstaclesCost = 2d;
        private double unbalancedRatioCost = 2d;
        /// <summary>
        /// Tolerance for all coordinate comparisons, so that borders lying within 1e-6 of each
        /// other count as touching or equal.
        /// </summary>
        private const double EPSILON = 1.0e-6;
        /// <summary>
        /// Root of the cell tree; EnlargeRoot replaces it with a larger cell that has the old root
        /// as a child, and Clear resets it to null.
        /// </summary>
        private PartitionCell partitionCell;
        /// <summary>
        /// Edges run from a parent cell's node to its two children, or, after enlarging, from a new
        /// root to the old root and a new strip, so successor cursors list a cell's children.
        /// </summary>
        private Graph cellTree;
        /// <summary>
        /// graphNodeMap and cellNodeMap translate in both directions between tree nodes and cells;
        /// both must be filled for every new cell, as Decompose and CreateCell do.
        /// </summary>
        private INodeMap graphNodeMap;
        private IDictionary<object, object> cellNodeMap;
        /// <summary>
        /// Maps each cell to its CellData, which holds its obstacle lists, neighbor lists and leaf
        /// and subdivided flags; every cell created here gets an entry.
        /// </summary>
        private IDictionary<object, object> statusMap;
        /// <summary>
        /// For each obstacle, the cells that still list it but are neither leaves nor subdivided;
        /// GetCells(Obstacle) cuts these until the list is empty.
        /// </summary>
        private IDictionary<object, object> dependentCells;
        /// <summary>
        /// For each obstacle, the leaf cells it covers completely; GetCells(Obstacle) returns this
        /// list once the obstacle has no pending cells left.
        /// </summary>
        private IDictionary<object, object> blockedCells;
        /// <summary>
        /// Listeners are stored as objects and cast to IDecompositionListener when an event fires,
        /// in the order they were added.
        /// </summary>
        private IList<object> partitionCellListener;
        /// <summary>
        /// Both projections hold no state, so one shared instance of each serves every call.
        /// </summary>
        private static readonly XAxisProjection xIntervalProvider = new XAxisProjection();
        private static readonly YAxisProjection yIntervalProvider = new YAxisProjection();
        /// <summary>
        /// Side codes that EnlargeRoot passes to CreateCell to pick which strip around the old root
        /// to build.
        /// </summary>
        private const int Left = 0;
        private const int Top = 1;
        private const int Right = 2;
        private const int Bottom = 3;

        /// <summary> The costs for cutting obstacles in two halves. </summary>
        /// <remarks> <para>Let m be the number of obstacles out of n in total that a certain
        /// rectilinear cut crosses. The costs for cutting obstacles in two halves are
        /// c*m/n, where c is given by this property.</para>
        /// 
        /// <para>See also <see cref="UnbalancedObstaclesCost"/> and
        /// <see cref="UnbalancedRatioCost"/>.</para></remarks>
        public virtual double CutObstacleCost
        {
            get
            {
                return cutObstacleCost;
            }

            set
            {
                // Zero is accepted and drops this term from the cut cost; only negative weights
                // are rejected.
                if (value < 0)
                {
                    throw new System.ArgumentException("Cost should be non-negative: " + value);
                }

                cutObstacleCost = value;
            }
        }

        /// <summary> The costs for unbalanced obstacles at a cut.</summary>
        /// <remarks>Let p and q be the numbers of obstacles in the two halves of a certain
        /// rectilinear cut and n the total number of obstacles. The costs are u*|p - q|/n,
        /// where u is given by this property.
        /// 
        /// <para>See also <see cref="CutObstacleCost"/> and <see cref="UnbalancedRatioCost"/>.
        /// </para></remarks>
        public virtual double UnbalancedObstaclesCost
        {
            get
            {
                return unbalancedObstaclesCost;
            }

            // Same rule as for CutObstacleCost: any non-negative weight is accepted and takes
            // effect in the next cut that DecomposeCell computes.
            set
            {
                if (value < 0)
                {
                    throw new System.ArgumentException("Cost should be non-negative: " + value);
                }

                unbalancedObstaclesCost = value;
            }
        }

        /// <summary> The costs for unbalanced cuts in x and y direction.</summary>
        /// <remarks>For each of the two halves created by a cut, the ratio between its extent in
        /// cut direction and the orthogonal extent of the cell is taken (the smaller value
        /// divided by the larger one). Let r be the smaller of both ratios. Then the costs are
        /// w*(1 - r), where w is given by this property.
        /// 
        /// <para>See also <see cref="CutObstacleCost"/> and
        /// <see cref="UnbalancedObstaclesCost"/>.</para></remarks>
        public virtual double UnbalancedRatioCost
        {
            get
            {
                return unbalancedRatioCost;
            }

            set
            {
                if (value < 0)
                {
                    throw new System.ArgumentException("Cost should be non-negative: " + value);
                }

                unbalancedRatioCost = value;
            }
        }

        public DynamicObstacleDecomposition()
        {
            // Only the listener list exists after construction; the tree and maps are built by the
            // first Init call.
            partitionCellListener = new ObjectArrayList();
        }

        public virtual void AddDynamicDecompositionListener(IDecompositionListener listener)
        {
            partitionCellListener.Add(listener);
        }

        public virtual void RemoveDynamicDecompositionListener(IDecompositionListener listener)
        {
            partitionCellListener.Remove(listener);
        }

        /// <summary>
        /// DecomposeCell calls this after the parent's lists are released, passing the child on the
        /// lower-coordinate side of the cut first.
        /// </summary>
        protected virtual void FireSubdividedEvent(PartitionCell cell, IList<object> subCells)
        {
            foreach (var item in partitionCellListener)
                ((IDecompositionListener)item).OnCellSubdivided(cell, subCells);
        }

        /// <summary>
        /// Fired for children that are already leaves when DecomposeCell creates them, and for each
        /// strip added by AddEarliestNode; these cells need no further cutting.
        /// </summary>
        protected virtual void FireFinalizeCellEvent(PartitionCell finalizedCell)
        {
            foreach (var item in partitionCellListener)
                ((IDecompositionListener)item).OnCellFinalized(finalizedCell);
        }

        /// <summary>
        /// Fired by InsertObstacle when a leaf that a new obstacle only partly covers has to be cut
        /// again.
        /// </summary>
        protected virtual void FireUnlockCellEvent(PartitionCell unlockedCell)
        {
            foreach (var item in partitionCellListener)
                ((IDecompositionListener)item).OnCellUnlocked(unlockedCell);
        }

        /// <summary>
        /// Fired for the root in Init, for each child in Decompose, and in AddEarliestNode for each
        /// new strip and each new root.
        /// </summary>
        protected virtual void FireCreateCellEvent(PartitionCell createdCell)
        {
            foreach (var item in partitionCellListener)
                ((IDecompositionListener)item).OnCellCreated(createdCell);
        }

        //--------------------------------------------------------------------------------
        //Interface implementation

        public virtual void Init(IList<object> obstacles, YRectangle partitionBounds)
        {
            // The tree and the maps are created only on the first call; graphNodeMap is created
            // anew on every call.
            if (cellTree == null)
            {
                cellTree = new Graph();
                cellNodeMap = new HashMap();
                statusMap = new HashMap();
                blockedCells = new HashMap();
                dependentCells = new HashMap();
            }

            graphNodeMap = Maps.CreateHashedNodeMap();

            Node n = cellTree.CreateNode();
            partitionCell = new PartitionCell(partitionBounds, this);
            graphNodeMap.Set(n, partitionCell);
            cellNodeMap[partitionCell] = n;

            // Two copies of the obstacles, sorted by left edge and by top edge; GetOptimalCut
            // sweeps in this order, and because PartitionObstacles keeps the order, children
            // inherit sorted lists without sorting again.
            var halfHorizontalSorted = new ObjectArrayList(obstacles);
            ListUtilities.SortWithComparer(halfHorizontalSorted, new ObstacleXComparer());

            var halfVerticalSorted = new ObjectArrayList(obstacles);
            ListUtilities.SortWithComparer(halfVerticalSorted, new ObstacleYComparer());

            // The root is marked non-leaf even with no obstacles, so the first query always cuts
            // it once; with an empty list both cut costs are MaxValue and it is split at the
            // middle of its y range.
            statusMap[partitionCell] = new CellData(partitionCell, false, halfHorizontalSorted, halfVerticalSorted);

            //Initialize the dependent cells lists
            foreach (Obstacle obs in obstacles)
            {
                IList<object> lst = new ObjectArrayList();
                lst.Add(partitionCell);
                dependentCells[obs] = lst;
            }

            FireCreateCellEvent(partitionCell);
        }

        /// <summary>
        /// True when at least one obstacle in the list does not cover the whole cell; an empty list
        /// yields false, so a cell without obstacles becomes a leaf.
        /// </summary>
        private bool HasPartialObstacle(PartitionCell partitionCell, ObjectArrayList obstacles)
        {
            for (int i = 0; i < obstacles.Count; i++)
            {
                Obstacle o = (Obstacle)obstacles[i];
                if (!Includes(o, partitionCell))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True when the cell lies inside the obstacle's bounds, with each cell edge allowed to
        /// stick out by less than EPSILON; a cell from x 2 to 4 is covered by an obstacle from 2 to
        /// 4 but not by one from 2.5 to 4.
        /// </summary>
        private bool Includes(Obstacle obstacle, PartitionCell partitionCell)
        {
            YRectangle r = obstacle.Bounds;
            YRectangle cellBounds = partitionCell.Bounds;
            return cellBounds.X > r.X - EPSILON && cellBounds.X + cellBounds.Width < r.X + r.Width + EPSILON && cellBounds.Y > r.Y - EPSILON && cellBounds.Y + cellBounds.Height < r.Y + r.Height + EPSILON;
        }

        /// <summary> Releases all resources.</summary>
        public virtual void Clear()
        {
            // ClearData is called on the leaves and pending cells reached without cutting
            // anything; internal cells are only dropped together with the maps.
            if (partitionCell != null)
            {
                foreach (PartitionCell cell in GetAllCells(false))
                {
                    cell.ClearData();
                }
                partitionCell = null;
                cellTree.Clear();
                cellNodeMap.Clear();
                statusMap.Clear();
                blockedCells.Clear();
                dependentCells.Clear();
                graphNodeMap = null;
            }
        }

        /// <summary>
        /// Splits one pending cell into two children along the cheaper of the best x cut and the
        /// best y cut, wires up neighbor lists and obstacle bookkeeping, then frees the parent's
        /// lists. A cell that is already subdivided is left unchanged, so callers may call this
        /// repeatedly.
        /// </summary>
        private void DecomposeCell(PartitionCell partitionCell)
        {
            CellData status = (CellData)statusMap[partitionCell];
            if (status.IsSubdivided)
            {
                return;
            }
            ObjectArrayList list1 = status.ObstaclesByX;
            ObjectArrayList list2 = status.ObstaclesByY;

            YRectangle cellBounds = partitionCell.Bounds;

            // horizontalCut holds a cut at an x position, a vertical line giving left and right
            // halves; verticalCut holds one at a y position, giving top and bottom halves.
            CutResult horizontalCut = GetOptimalCut(list1, cellBounds, xIntervalProvider);
            CutResult verticalCut = GetOptimalCut(list2, cellBounds, yIntervalProvider);

            PartitionCell cell1;
            PartitionCell cell2;
            CellData status1;
            CellData status2;

            // On equal costs, including when both are MaxValue, the y cut wins.
            if (verticalCut.Cost <= horizontalCut.Cost)
            {
                double y = verticalCut.Position;

                // Both sorted lists are split at the same position, so each child again gets an
                // x-sorted and a y-sorted list of the same obstacles; an obstacle crossing the cut
                // lands in both children.
                ObjectArrayList list1a = new ObjectArrayList(list1.Count);
                ObjectArrayList list2a = new ObjectArrayList(list1.Count);
                PartitionObstacles(list1, yIntervalProvider, y, list1a, list2a);

                ObjectArrayList list1b = new ObjectArrayList(list2.Count);
                ObjectArrayList list2b = new ObjectArrayList(list2.Count);
                PartitionObstacles(list2, yIntervalProvider, y, list1b, list2b);

                // cell1 spans from the cell's minimum y up to the cut and cell2 from the cut to
                // its maximum y, so together they tile the parent exactly.
                YRectangle yr = new YRectangle(partitionCell.MinX, partitionCell.MinY, partitionCell.Width, y - partitionCell.MinY);
                cell1 = Decompose(partitionCell, list1a, list1b, yr);

                YRectangle yr2 = new YRectangle(partitionCell.MinX, y, partitionCell.Width, partitionCell.MaxY - y);
                cell2 = Decompose(partitionCell, list2a, list2b, yr2);
            }
            else
            {
                double x = horizontalCut.Position;

                ObjectArrayList list1a = new ObjectArrayList(list1.Count);
                ObjectArrayList list2a = new ObjectArrayList(list1.Count);
                PartitionObstacles(list1, xIntervalProvider, x, list1a, list2a);

                ObjectArrayList list1b = new ObjectArrayList(list2.Count);
                ObjectArrayList list2b = new ObjectArrayList(list2.Count);
                PartitionObstacles(list2, xIntervalProvider, x, list1b, list2b);

                YRectangle yr = new YRectangle(partitionCell.MinX, partitionCell.MinY, x - partitionCell.MinX, partitionCell.Height);
                cell1 = Decompose(partitionCell, list1a, list1b, yr);

                YRectangle yr2 = new YRectangle(x, partitionCell.MinY, partitionCell.MaxX - x, partitionCell.Height);
                cell2 = Decompose(partitionCell, list2a, list2b, yr2);
            }

            status1 = (CellData)statusMap[cell1];
            status2 = (CellData)statusMap[cell2];

            // The two halves share the cut line, so they are always adjacent; they are linked here
            // because neither appears in the parent's neighbor lists that Decompose scans.
            if (status1.IsLeaf)
            {
                status2.Neighbors.Add(cell1);
            }
            else
            {
                status2.UnresolvedNeighbors.Add(cell1);
            }

            if (status2.IsLeaf)
            {
                status1.Neighbors.Add(cell2);
            }
            else
            {
                status1.UnresolvedNeighbors.Add(cell2);
            }

            // The cells in the parent's neighbor lists drop it from their unresolved lists,
            // because Decompose has already linked the children to those of them that the children
            // touch.
            for (int i = 0; i < status.Neighbors.Count; i++)
            {
                var adjacentCell = (PartitionCell)status.Neighbors[i];
                ((CellData)statusMap[adjacentCell]).UnresolvedNeighbors.Remove(partitionCell);
            }
            for (int i = 0; i < status.UnresolvedNeighbors.Count; i++)
            {
                var adjacentCell = (PartitionCell)status.UnresolvedNeighbors[i];
                ((CellData)statusMap[adjacentCell]).UnresolvedNeighbors.Remove(partitionCell);
            }
            // The parent no longer waits on any of its obstacles; children that still need cutting
            // were added to the pending lists by Decompose.
            for (int i = 0; i < list1.Count; i++)
            {
                var ob = (Obstacle)list1[i];
                ((IList<object>)dependentCells[ob]).Remove(partitionCell);
            }

            // Clean up info that is no longer needed to reduce memory size for large charts
            status.ReleaseLists();

            // Set only after the children exist; the early return at the top relies on it when
            // GetNeighbors or GetCells reach the same cell again.
            status.IsSubdivided = true;

            IList<object> list = new ObjectArrayList(2);
            list.Add(cell1);
            list.Add(cell2);

            // Subdivision is announced before the children's finalize events.
            FireSubdividedEvent(partitionCell, list);

            if (status1.IsLeaf)
            {
                FireFinalizeCellEvent(cell1);
            }
            if (status2.IsLeaf)
            {
                FireFinalizeCellEvent(cell2);
            }
        }

        /// <summary>
        /// Splits a sorted obstacle list at a cut, keeping the input order in both outputs. An
        /// obstacle that reaches past the cut by more than EPSILON on a side goes to that side, so
        /// one crossing the cut goes to both and one ending exactly at the cut goes only to the
        /// side it lies on. With a cut at 5, an obstacle from 1 to 5 goes to less only, and one
        /// from 3 to 7 goes to both.
        /// </summary>
        private void PartitionObstacles(ObjectArrayList sortedObsList, IAxisProjection intervalProvider, double cut, ObjectArrayList less, ObjectArrayList greater)
        {
            for (int i = 0; i < sortedObsList.Count; i++)
            {
                Obstacle o = (Obstacle)sortedObsList[i];
                YRectangle r = o.Bounds;

                //Assign the obstacle to each side of the cut it reaches into
                if (intervalProvider.GetMainMin(r) < cut - EPSILON)
                {
                    less.Add(o);
                }
                if (intervalProvider.GetMainMax(r) > cut + EPSILON)
                {
                    greater.Add(o);
                }
            }
        }
        
        /// <summary>
        /// Computes the optimal orthogonal cut in the direction given by the projection
        /// </summary>
        /// <param name="obs"> sorted list of obstacles </param>
        /// <param name="cellBounds">the bounds of the decomposed cell </param>
        /// <param name="provider">the projection that defines the cut direction</param>
        /// <returns>the cut position together with its costs</returns>
        private CutResult GetOptimalCut(ObjectArrayList obs, YRectangle cellBounds, IAxisProjection provider)
        {
            // min and max bound the cell along the cut axis, and the orthogonal pair gives its
            // other extent, which feeds the shape term.
            double min = provider.GetMainMin(cellBounds);
            double max = provider.GetMainMax(cellBounds);
            double minOrthogon = provider.GetOrthogonalMin(cellBounds);
            double maxOrthogon = provider.GetOrthogonalMax(cellBounds);

            double currentOptimalCutValue = 0.0;

            double minCost = double.MaxValue;
            // Sweep counters: npLeft counts obstacles ending before the candidate, npOnCut those
            // already started but not yet ended, npRight those not yet started; all obstacles
            // begin on the right.
            int npBegin = obs.Count;
            int npLeft = 0;
            int npOnCut = 0;
            int npRight = npBegin;

            // activeSet holds, in ascending order, the end coordinates of obstacles already
            // started; each end becomes a cut candidate when the sweep passes it.
            var activeSet = new YList();

            //Find optimal orthogonal split
            for (int i = 0; i < obs.Count; i++)
            {
                Obstacle obstacle = (Obstacle)obs[i];

                double x = provider.GetMainMin(obstacle.Bounds);

                //Calculate costs for cuts at the ends of obstacles that end before this one starts
                while (activeSet.Count > 0)
                {
                    if (Convert.ToDouble(activeSet[0]) > x + EPSILON)
                    {
                        break;
                    }
                    double pos = Convert.ToDouble(activeSet.RemoveAt(0));
                    npLeft++;
                    npOnCut--;
                    double currentCost = GetObstacleCutCosts(npLeft, npRight, npOnCut) + GetGeometricCutCosts(pos, min, max, minOrthogon, maxOrthogon);
                    if (currentCost < minCost)
                    {
                        minCost = currentCost;
                        currentOptimalCutValue = pos;
                    }
                }

                // A cut at the obstacle's start still counts the obstacle on the right; a start at
                // the cell's minimum is skipped because it would give an empty half.
                if (x > min + EPSILON)
                {
                    //Cost for cutting at the start of the obstacle
                    double currentCost = GetObstacleCutCosts(npLeft, npRight, npOnCut) + GetGeometricCutCosts(x, min, max, minOrthogon, maxOrthogon);
                    if (currentCost < minCost)
                    {
                        minCost = currentCost;
                        currentOptimalCutValue = x;
                    }
                }
                //Object has intersection with cut -> increase side counter
                npOnCut++;
                npRight--;

                //Remember the end of the obstacle as cut candidate
                double maxValue = provider.GetMainMax(obstacle.Bounds);
                // Ends at or beyond the cell's maximum are not candidates because they would give
                // an empty second half; such obstacles stay counted on the cut for every later
                // candidate.
                if (maxValue + EPSILON < max)
                {
                    //Sorted insert
                    ListCell cell = activeSet.FirstCell;
                    for (; cell != null; cell = cell.Succ())
                    {
                        if (Convert.ToDouble(cell.Info) >= maxValue)
                        {
                            break;
                        }
                    }
                    activeSet.InsertBefore(maxValue, cell);
                }
            }
            // Calculate costs if we cut after the last object bound
            while (activeSet.Count > 0)
            {
                double pos = Convert.ToDouble(activeSet.RemoveAt(0));
                npLeft++;
                npOnCut--;
                double currentCost = GetObstacleCutCosts(npLeft, npRight, npOnCut) + GetGeometricCutCosts(pos, min, max, minOrthogon, maxOrthogon);
                if (currentCost < minCost)
                {
                    minCost = currentCost;
                    currentOptimalCutValue = pos;
                }
            }
            // minCost stays at MaxValue only when no candidate was found, as with an empty list or
            // with obstacles that all reach both ends of the cell on this axis; the fallback is
            // the cell's midpoint at maximal cost, so any finite cut on the other axis wins.
            if (minCost < double.MaxValue)
            {
                return new CutResult(currentOptimalCutValue, minCost);
            }
            //Default return value
            return new CutResult((max + min) / 2, double.MaxValue);
        }

        /// <summary>
        /// Calculates the total obstacle cut costs of a given cut.  By overriding this
        /// method it is possible to customize the computation of partitions.
        /// </summary>
        /// <param name="numObstaclesInFirstHalf">the number of obstacles in the first half</param>
        /// <param name="numObstaclesInSecondHalf">the number of obstacles in the second half</param>
        /// <param name="numObstaclesOnCut">the number of obstacles crossed by the cut</param>
        /// <returns> the obstacle cut costs </returns>
        protected virtual double GetObstacleCutCosts(int numObstaclesInFirstHalf, int numObstaclesInSecondHalf, int numObstaclesOnCut)
        {
            // sumNumObstacles is the cell's obstacle count n, which is not zero here because
            // GetOptimalCut prices candidates only when obstacles exist. With default weights, 1
            // left, 3 right and 1 on the cut give 8*1/5 + 2*2/5 = 2.4.
            int sumNumObstacles = numObstaclesInFirstHalf + numObstaclesInSecondHalf + numObstaclesOnCut;
            return cutObstacleCost * ((double)numObstaclesOnCut / sumNumObstacles) + unbalancedObstaclesCost * Math.Abs(numObstaclesInFirstHalf - numObstaclesInSecondHalf) / sumNumObstacles;
        }

        /// <summary>
        /// Returns the geometric costs for cutting at the specified position
        /// </summary>
        /// <param name="position">the cut position</param>
        /// <param name="min">the minimum of the cell in cut direction</param>
        /// <param name="max">the maximum of the cell in cut direction</param>
        /// <param name="orthogonalMin">the minimum of the cell in orthogonal direction</param>
        /// <param name="orthogonalMax">the maximum of the cell in orthogonal direction</param>
        /// <returns> the geometric cut costs </returns>
        protected virtual double GetGeometricCutCosts(double position, double min, double max, double orthogonalMin, double orthogonalMax)
        {
            // Each half's extent along the cut axis is compared with the cell's orthogonal extent,
            // the smaller over the larger, giving a ratio from 0 to 1 where 1 means a square half.
            // A 10 by 10 cell cut at 3 gives ratios 0.3 and 0.7, so (1 - 0.3) * 2 = 1.4 with the
            // default weight; a cut at the cell's edge gives ratio 0 and the full weight.
            double dist1 = position - min;
            double dist2 = max - position;
            double orthogonalDistance = orthogonalMax - orthogonalMin;
            double rPref = dist1 > orthogonalDistance ? orthogonalDistance / dist1 : dist1 / orthogonalDistance;
            double rBackup = dist2 > orthogonalDistance ? orthogonalDistance / dist2 : dist2 / orthogonalDistance;
            double minRatio = Math.Min(rPref, rBackup);
            return (1 - minRatio) * unbalancedRatioCost;
        }

        /// <summary>
        /// Creates a new <see cref="PartitionCell"/> as child of an already
        /// created cell.
        /// </summary>
        /// <returns> the new cell </returns>
        private PartitionCell Decompose(PartitionCell parent, ObjectArrayList lessSortedHorizontally, ObjectArrayList lessSortedVertically, YRectangle newBounds)
        {
            // Both lists come from partitioning the same obstacles at the same cut, so their sizes
            // agree; different sizes mean they no longer hold the same set.
            if (lessSortedHorizontally.Count != lessSortedVertically.Count)
            {
                throw new System.ArgumentException("Number of obstacles in horizontal and vertical list have to be identical");
            }

            Node parentNode = (Node)cellNodeMap[parent];
            Node node = cellTree.CreateNode();
            cellTree.CreateEdge(parentNode, node);

            PartitionCell cell = new PartitionCell(newBounds, this);

            graphNodeMap.Set(node, cell);
            cellNodeMap[cell] = node;

            CellData status;
            // Only the x-sorted list is checked, as it holds the same obstacles as the y-sorted
            // one.
            if (HasPartialObstacle(cell, lessSortedHorizontally))
            {
                // new cell has to be decomposed further
                status = new CellData(cell, false, lessSortedHorizontally, lessSortedVertically);

                // add dependent cells
                for (int i = 0; i < lessSortedHorizontally.Count; i++)
                {
                    Obstacle obstacle = (Obstacle)lessSortedHorizontally[i];
                    var cellList = (IList<object>)dependentCells[obstacle];
                    cellList.Add(cell);
                }
            }
            else
            {
                // new cell is covered by all of its obstacles
                status = new CellData(cell, true, lessSortedHorizontally, lessSortedVertically);

                // add blocked cells
                for (int i = 0; i < lessSortedHorizontally.Count; i++)
                {
                    Obstacle obstacle = (Obstacle)lessSortedHorizontally[i];
                    var overlappingCellsInfo = GetOverlappedCells(obstacle);
                    overlappingCellsInfo.Add(cell);
                }
            }

            statusMap[cell] = status;

            // update neighbours
            CellData parentStatus = (CellData)statusMap[parent];
            for (int i = 0; i < parentStatus.Neighbors.Count; i++)
            {
                FindAndSetNeighbours(cell, (PartitionCell)parentStatus.Neighbors[i], status);
            }
            for (int i = 0; i < parentStatus.UnresolvedNeighbors.Count; i++)
            {
                FindAndSetNeighbours(cell, (PartitionCell)parentStatus.UnresolvedNeighbors[i], status);
            }
            FireCreateCellEvent(cell);
            return cell;
        }

        /// <summary>
        /// Returns the obstacle's blocked-cell list, creating and storing an empty one when none is
        /// stored yet, so callers can add to it directly.
        /// </summary>
        private IList<object> GetOverlappedCells(Obstacle obstacle)
        {
            var cells = (IList<object>)blockedCells[obstacle];
            if (cells == null)
            {
                cells = new ObjectArrayList(5);
                blockedCells[obstacle] = cells;
            }
            return cells;
        }

        /// <summary>
        /// Same get-or-create as GetOverlappedCells, for the obstacle's pending-cell list.
        /// </summary>
        private IList<object> GetDependentCells(Obstacle obstacle)
        {
            var cells = (IList<object>)dependentCells[obstacle];
            if (cells == null)
            {
                cells = new ObjectArrayList(5);
                dependentCells[obstacle] = cells;
            }
            return cells;
        }

        /// <summary>
        /// Links two cells when they share a border segment: each is filed in the other's Neighbors
        /// if it is a leaf and in UnresolvedNeighbors otherwise; cells that do not touch are left
        /// alone.
        /// </summary>
        private void FindAndSetNeighbours(PartitionCell newCell, PartitionCell oldCell, CellData newCellStatus)
        {
            if (CellsNeighbours(oldCell, newCell))
            {
                CellData oldCellStatus = (CellData)statusMap[oldCell];

                // leaf cells are direct neighbours, other cells still have to be resolved
                if (newCellStatus.IsLeaf)
                {
                    oldCellStatus.Neighbors.Add(newCell);
                }
                else
                {
                    oldCellStatus.UnresolvedNeighbors.Add(newCell);
                }

                if (oldCellStatus.IsLeaf)
                {
                    newCellStatus.Neighbors.Add(oldCell);
                }
                else
                {
                    newCellStatus.UnresolvedNeighbors.Add(oldCell);
                }
            }
        }

        /// <summary>
        /// Cuts unresolved neighbors until none remains and returns the resolved list, which then
        /// holds the adjacent leaves. Each DecomposeCell removes the cut cell from this list and
        /// adds those of its children that touch this cell; the inner loop can skip entries while
        /// the list shrinks, and the outer loop picks them up. The live list is returned, not a
        /// copy.
        /// </summary>
        public virtual IList<object> GetNeighbors(PartitionCell cell)
        {
            var cellStatus = (CellData)statusMap[cell];

            // decompose all neighbours that are not yet resolved
            while (cellStatus.UnresolvedNeighbors.Count > 0)
            {
                for (int i = 0; i < cellStatus.UnresolvedNeighbors.Count; i++)
                {
                    var bound = (PartitionCell)cellStatus.UnresolvedNeighbors[i];
                    DecomposeCell(bound);
                }
            }

            return cellStatus.Neighbors;
        }

        /// <summary>
        /// Gives a read-only view of the cell's x-sorted obstacles; cells whose lists were released
        /// after subdivision, and new roots from EnlargeRoot, give an empty list.
        /// </summary>
        public virtual IList<object> GetObstacles(PartitionCell cell)
        {
            CellData status = (CellData)statusMap[cell];
            if (status.ObstaclesByX == null)
            {
                return ListUtilities.EmptyList;
            }
            return ListUtilities.AsUnmodifiableList(status.ObstaclesByX);
        }
        
        /// <summary>
        /// Cuts every pending cell of the obstacle until none remains, so each cell it touches is a
        /// leaf or has been split, then returns the leaf cells it fully covers. The pending list is
        /// copied first because DecomposeCell removes entries from it and Decompose may add
        /// children to it during the loop.
        /// </summary>
        public virtual IList<object> GetCells(Obstacle obstacle)
        {
            var cellsWithOverlappingCells = GetDependentCells(obstacle);

            while (!CollectionExtensions.IsEmptyCollection(cellsWithOverlappingCells))
            {
                object[] cellsCopy = CollectionExtensions.ToArray(cellsWithOverlappingCells);
                for (int i = 0; i < cellsCopy.Length; i++)
                {
                    var cell = (PartitionCell)cellsCopy[i];
                    DecomposeCell(cell);
                }
            }

            var blockedCellList = (IList<object>)blockedCells[obstacle];
            if (blockedCellList == null) return ListUtilities.EmptyList;
            return ListUtilities.AsUnmodifiableList(blockedCellList);
        }
        
        /// <summary>
        /// Returns the leaf cells that intersect rect, cutting any pending cell found on the way.
        /// </summary>
        public virtual IList<object> GetCells(YRectangle rect)
        {
            return CollectPartitionCells(rect, true);
        }

        /// <summary>
        /// Breadth-first walk from the root that descends only into cells intersecting rect. Leaves
        /// go into the result; a pending cell is either cut, and its new children are then queued
        /// by the successor walk below, or, when doResolveCells is false, returned as it is with no
        /// children to queue.
        /// </summary>
        private IList<object> CollectPartitionCells(YRectangle rect, bool doResolveCells)
        {
            IList<object> result = new ObjectArrayList();
            IList<object> list = new YList();
            list.Add(partitionCell);

            while (!CollectionExtensions.IsEmptyCollection(list))
            {
                PartitionCell cell = (PartitionCell)CollectionExtensions.TakeAt(list, 0);
                var status = (CellData)statusMap[cell];

                if (YRectangle.Intersects(cell.Bounds, rect))
                {
                    if (status.IsLeaf)
                    {
                        result.Add(cell);
                    }
                    else
                    {
                        if (!status.IsSubdivided)
                        {
                            if (doResolveCells)
                            {
                                DecomposeCell(cell);
                            }
                            else
                            {
                                result.Add(cell);
                            }
                        }
                        var node = (Node)cellNodeMap[cell];
                        INodeCursor nodeCursor = node.GetSuccessorCursor();
                        while (nodeCursor.Ok)
                        {
                            Node n = nodeCursor.Node;
                            var c = (PartitionCell)graphNodeMap.Get(n);
                            list.Add(c);
                            nodeCursor.Next();
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Adds an obstacle after Init, growing the root if needed and updating each existing cell
        /// the obstacle reaches. Covered leaves only record it, leaves it covers partly become
        /// pending again, pending cells record it, and subdivided cells pass it on to their
        /// children. Nothing is cut here; the obstacle only shapes later DecomposeCell calls.
        /// </summary>
        internal virtual void InsertObstacle(Obstacle obstacle, double padding)
        {
            // The padding used to grow the root is at least 1.
            double padding0 = System.Math.Max(1d, padding);
            YRectangle rect = obstacle.Bounds;

            // No sensible partition for columns and rows
            if (rect.Width < 2 * EPSILON || rect.Height < 2 * EPSILON)
            {
                return;
            }

            // The root is grown only when it does not hold the obstacle plus padding minus
            // EPSILON, and then the new area includes the full padding; with padding 1, an
            // obstacle from 0 to 10 in a root starting at 0 makes the root start at -1.
            if (!partitionCell.Bounds.Contains(Inset(rect, padding0 - EPSILON)))
            {
                EnlargeRoot(Inset(rect, padding0));
            }

            // These are the new obstacle's own lists; the local dependentCells hides the field of
            // the same name.
            IList<object> overlappingCells = GetOverlappedCells(obstacle);
            IList<object> dependentCells = GetDependentCells(obstacle);

            // Shrinking the obstacle by EPSILON keeps cells that only touch its outline out of the
            // walk.
            YRectangle obstacleRect = Inset(rect, -EPSILON);

            // the cells form a tree, so no cell is visited twice
            IList<object> list = new YList();
            list.Add(partitionCell);	// add top interval

            while (!CollectionExtensions.IsEmptyCollection(list))
            {
                PartitionCell cell = (PartitionCell)CollectionExtensions.TakeAt(list, 0);
                if (YRectangle.Intersects(cell.Bounds, obstacleRect))
                {
                    CellData status = (CellData)statusMap[cell];
                    if (status.IsLeaf)
                    {
                        // A leaf lying inside the obstacle stays a leaf; it only records the
                        // obstacle and joins its blocked cells.
                        if (Includes(obstacle, cell))
                        {
                            // can not be decomposed further - add overlapping
                            status.AddObstacleSorted(obstacle);
                            overlappingCells.Add(cell);
                        }
                        else
                        {
                            // do the conversion
                            for (int j = 0; j < status.ObstaclesByX.Count; j++)
                            {
                                var obs = (Obstacle)status.ObstaclesByX[j];

                                // move the cell from the blocked to the dependent cells
                                var blockedCellsList = GetOverlappedCells(obs);
                                blockedCellsList.Remove(cell);

                                var dependentCellsList = GetDependentCells(obs);
                                dependentCellsList.Add(cell);
                            }
                            status.AddObstacleSorted(obstacle);
                            dependentCells.Add(cell);
                            // Neighbors must now see this cell as unresolved so that GetNeighbors
                            // on them cuts it; the cell keeps its own neighbor lists for its later
                            // decomposition.
                            for (int j = 0; j < status.Neighbors.Count; j++)
                            {
                                var adjacent = (PartitionCell)status.Neighbors[j];
                                CellData adjacentStatus = (CellData)statusMap[adjacent];
                                adjacentStatus.Neighbors.Remove(cell);	// these cells no longer adjacent, since this cell is locked
                                adjacentStatus.UnresolvedNeighbors.Add(cell);
                            }
                            for (int j = 0; j < status.UnresolvedNeighbors.Count; j++)
                            {
                                var adjacent = (PartitionCell)status.UnresolvedNeighbors[j];
                                CellData adjacentStatus = (CellData)statusMap[adjacent];
                                adjacentStatus.Neighbors.Remove(cell);	// these cells no longer adjacent, since this cell is locked
                                adjacentStatus.UnresolvedNeighbors.Add(cell);
                            }

                            // the cell is no longer a leaf
                            status.IsLeaf = false;

                            // fire unlocked cell event
                            FireUnlockCellEvent(cell);
                        }
                    }
                    else
                    {
                        // A subdivided cell passes the obstacle on to its children; a pending cell
                        // just records it so that its later cut accounts for it.
                        if (status.IsSubdivided)
                        {
                            var node = (Node)cellNodeMap[cell];

                            INodeCursor nodeCursor = node.GetSuccessorCursor();
                            while (nodeCursor.Ok)
                            {
                                Node n = nodeCursor.Node;
                                var c = (PartitionCell)graphNodeMap.Get(n);
                                list.Add(c);
                                nodeCursor.Next();
                            }
                        }
                        else
                        {
                            // we need only to update status in its missing cells
                            status.AddObstacleSorted(obstacle);
                            dependentCells.Add(cell);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Grows the area to the bounding box of the root and yr by adding up to four leaf strips
        /// around the old root: left spans the full new height, top runs from the old left edge to
        /// the new right edge, right runs from the old top edge to the new bottom edge, and bottom
        /// spans the old width. Together they tile the new area outside the old root without
        /// overlap.
        /// </summary>
        private void EnlargeRoot(YRectangle yr)
        {
            YRectangle bounds = partitionCell.Bounds;
            YRectangle newSum = Sum(yr, bounds);
            // calculation of missing rectangles of newSum except bounds

            PartitionCell left = CreateCell(bounds, newSum, Left);
            PartitionCell top = CreateCell(bounds, newSum, Top);
            PartitionCell right = CreateCell(bounds, newSum, Right);
            PartitionCell bottom = CreateCell(bounds, newSum, Bottom);
            CellData leftStatus = left != null ? (CellData)statusMap[left] : null;
            CellData topStatus = top != null ? (CellData)statusMap[top] : null;
            CellData rightStatus = right != null ? (CellData)statusMap[right] : null;
            CellData bottomStatus = bottom != null ? (CellData)statusMap[bottom] : null;

            // update adjacency
            if (leftStatus != null && topStatus != null)
            {
                leftStatus.Neighbors.Add(top);
                topStatus.Neighbors.Add(left);
            }
            if (topStatus != null && rightStatus != null)
            {
                topStatus.Neighbors.Add(right);
                rightStatus.Neighbors.Add(top);
            }
            if (rightStatus != null && bottomStatus != null)
            {
                rightStatus.Neighbors.Add(bottom);
                bottomStatus.Neighbors.Add(right);
            }
            if (bottomStatus != null && leftStatus != null)
            {
                bottomStatus.Neighbors.Add(left);
                leftStatus.Neighbors.Add(bottom);
            }

            // Each AddEarliestNode joins the current root and one strip under a new root, and this
            // order keeps every union a rectangle. For an old root 0..10 square and a new area
            // -5..20 on both axes, the roots become 0..10 by 0..20, then 0..20 by 0..20, then
            // 0..20 by -5..20, then -5..20 by -5..20.
            if (bottom != null)
            {
                AddEarliestNode(bottom);
            }
            if (right != null)
            {
                AddEarliestNode(right);
            }
            if (top != null)
            {
                AddEarliestNode(top);
            }
            if (left != null)
            {
                AddEarliestNode(left);
            }
        }

        /// <summary>
        /// Creates the strip on one side of the old root, or returns null when the new area does
        /// not reach past that side, and links it with existing cells along the shared border. The
        /// border is a rectangle one unit thick just inside the old root along that side; cells
        /// found there are kept only if their own edge lies on the old root's border within
        /// EPSILON.
        /// </summary>
        private PartitionCell CreateCell(YRectangle bounds, YRectangle newSum, int currentLocation)
        {
            YRectangle r;
            YRectangle border;

            switch (currentLocation)
            {
                // create left rectangle
                case Left:
                    if (bounds.X <= newSum.X)
                    {
                        return null;
                    }
                    r = new YRectangle(newSum.X, newSum.Y, bounds.X - newSum.X, newSum.Height);
                    border = new YRectangle(bounds.X, bounds.Y, 1, bounds.Height);
                    break;

                // create top rectangle (without the left one)
                case Top:
                    if (bounds.Y <= newSum.Y)
                    {
                        return null;
                    }
                    r = new YRectangle(bounds.X, newSum.Y, newSum.X + newSum.Width - bounds.X, bounds.Y - newSum.Y);
                    border = new YRectangle(bounds.X, bounds.Y, bounds.Width, 1);
                    break;

                // create right rectangle (without the left and top ones)
                case Right:
                    double xEnd = newSum.X + newSum.Width;
                    double boundsXEnd = bounds.X + bounds.Width;
                    if (boundsXEnd >= xEnd)
                    {
                        return null;
                    }
                    r = new YRectangle(boundsXEnd, bounds.Y, xEnd - boundsXEnd, newSum.Y + newSum.Height - bounds.Y);
                    border = new YRectangle(boundsXEnd - 1, bounds.Y, 1, bounds.Height);
                    break;

                // create bottom rectangle (without the left, top and right ones)
                case Bottom:
                    double yEnd = newSum.Y + newSum.Height;
                    double boundsYEnd = bounds.Y + bounds.Height;
                    if (boundsYEnd >= yEnd)
                    {
                        return null;
                    }
                    r = new YRectangle(bounds.X, boundsYEnd, bounds.Width, yEnd - boundsYEnd);
                    border = new YRectangle(bounds.X, boundsYEnd - 1, bounds.Width, 1);
                    break;

                default:
                    return null;
            }

            // The strip holds no obstacles yet, so it is created as a leaf with empty lists.
            PartitionCell cell = CreateCell(r, true);
            CellData status = (CellData)statusMap[cell];

            // connect the new cell with the existing cells at the old border
            IList<object> borderCells = CollectPartitionCells(border, false);
            for (int i = 0; i < borderCells.Count; i++)
            {
                PartitionCell borderCell = (PartitionCell)borderCells[i];
                bool touchesBorder = false;
                switch (currentLocation)
                {
                    case Left:
                        touchesBorder = borderCell.MinX < bounds.X + EPSILON;
                        break;
                    case Top:
                        touchesBorder = borderCell.MinY < bounds.Y + EPSILON;
                        break;
                    case Right:
                        touchesBorder = borderCell.MaxX > bounds.X + bounds.Width - EPSILON;
                        break;
                    case Bottom:
                        touchesBorder = borderCell.MaxY > bounds.Y + bounds.Height - EPSILON;
                        break;
                }
                if (touchesBorder)
                {
                    CellData borderStatus = (CellData)statusMap[borderCell];
                    // The strip is a leaf, so each border cell files it under resolved neighbors;
                    // the strip files each border cell according to that cell's own leaf state.
                    borderStatus.Neighbors.Add(cell);
                    if (borderStatus.IsLeaf)
                    {
                        status.Neighbors.Add(borderCell);
                    }
                    else
                    {
                        status.UnresolvedNeighbors.Add(borderCell);
                    }
                }
            }
            return cell;
        }

        /// <summary>
        /// Places a new non-leaf root above the current root and newNode, covering the bounding box
        /// of both. The new root is marked subdivided with released lists, so traversals go
        /// straight to its two children and DecomposeCell leaves it untouched.
        /// </summary>
        private void AddEarliestNode(PartitionCell newNode)
        {
            PartitionCell root = partitionCell;

            if (newNode == null)
            {
                return;
            }

            PartitionCell oldRoot = CreateCell(Sum(root.Bounds, newNode.Bounds), false);
            CellData oldRootStatus = (CellData)statusMap[oldRoot];
            oldRootStatus.IsSubdivided = true;
            oldRootStatus.ReleaseLists();

            // correct internalization
            Node oldRootNode = (Node)cellNodeMap[oldRoot];
            Node rootNode = (Node)cellNodeMap[root];
            Node newNodeNode = (Node)cellNodeMap[newNode];

            cellTree.CreateEdge(oldRootNode, rootNode);
            cellTree.CreateEdge(oldRootNode, newNodeNode);

            partitionCell = oldRoot;

            //fire changes
            FireCreateCellEvent(newNode);
            FireCreateCellEvent(oldRoot);
            FireFinalizeCellEvent(newNode);
        }

        /// <summary>
        /// Registers a cell with a tree node, both node maps and a CellData, but makes no edge, so
        /// the caller must attach it. A leaf gets empty obstacle lists and a non-leaf gets none,
        /// which AddObstacleSorted and GetObstacles treat as empty.
        /// </summary>
        private PartitionCell CreateCell(YRectangle yr, bool isFullyDecomposed)
        {
            Node n = cellTree.CreateNode();
            PartitionCell cell = new PartitionCell(yr, this);
            graphNodeMap.Set(n, cell);
            cellNodeMap[cell] = n;
            statusMap[cell] = new CellData(cell, isFullyDecomposed, isFullyDecomposed ? new ObjectArrayList() : null, isFullyDecomposed ? new ObjectArrayList() : null);
            return cell;
        }

        /// <summary> Returns the already existing leaf cells in the specified rectangle.</summary>
        internal virtual IList<object> GetExistingCells(YRectangle rect)
        {
            IList<object> result = new ObjectArrayList();
            IList<object> list = new YList();
            list.Add(partitionCell);
            while (!CollectionExtensions.IsEmptyCollection(list))
            {
                PartitionCell cell = (PartitionCell)CollectionExtensions.TakeAt(list, 0);
                var status = (CellData)statusMap[cell];
                if (YRectangle.Intersects(cell.Bounds, rect))
                {
                    if (status.IsLeaf)
                    {
                        result.Add(cell);
                    }
                    else if (status.IsSubdivided)
                    {
                        var node = (Node)cellNodeMap[cell];
                        INodeCursor nodeCursor = node.GetSuccessorCursor();
                        while (nodeCursor.Ok)
                        {
                            Node n = nodeCursor.Node;
                            var c = (PartitionCell)graphNodeMap.Get(n);
                            list.Add(c);
                            nodeCursor.Next();
                        }
                    }
                }
            }
            return result;
        }

        public virtual YRectangle Bounds
        {
            get
            {
                // Null before Init and after Clear.
                if (partitionCell == null)
                {
                    return null;
                }
                return partitionCell.Bounds;
            }
        }

        /// <summary>
        /// Collects cells depth first from the root; with doResolveCells each pending cell is cut
        /// first so only leaves come back, otherwise pending cells are returned as they are.
        /// </summary>
        internal virtual IList<object> GetAllCells(bool doResolveCells)
        {
            IList<object> result = new ObjectArrayList();
            AddCells(partitionCell, result, doResolveCells);
            return result;
        }

        /// <summary>
        /// Recursion depth equals the depth of the cell tree below the given cell.
        /// </summary>
        private void AddCells(PartitionCell cell, IList<object> collector, bool doResolveCells)
        {
            CellData status = (CellData)statusMap[cell];
            if (status.IsLeaf)
            {
                collector.Add(cell);
            }
            else if (status.IsSubdivided || doResolveCells)
            {
                if (!status.IsSubdivided)
                {
                    DecomposeCell(cell);
                }

                var node = (Node)cellNodeMap[cell];
                INodeCursor nodeCursor = node.GetSuccessorCursor();
                while (nodeCursor.Ok)
                {
                    Node n = nodeCursor.Node;
                    var c = (PartitionCell)graphNodeMap.Get(n);
                    AddCells(c, collector, doResolveCells);
                    nodeCursor.Next();
                }
            }
            else
            {
                collector.Add(cell);
            }
        }

        /// <summary>
        /// Two cells are adjacent when their ranges on one axis meet end to start within EPSILON
        /// and their ranges on the other axis overlap. Each axis is classed as EQUAL for touching,
        /// LESS for overlapping or GREATER for apart, with touching tested first. Cells 0..5 by
        /// 0..5 and 5..10 by 2..8 touch in x and overlap in y, so they are adjacent; cells meeting
        /// only at a corner touch on both axes and are not.
        /// </summary>
        private static bool CellsNeighbours(PartitionCell cell1, PartitionCell cell2)
        {
            double x11 = cell1.MinX;
            double x12 = cell1.MaxX;
            double x21 = cell2.MinX;
            double x22 = cell2.MaxX;

            const sbyte EQUAL = 0;
            const sbyte LESS = 1;
            const int GREATER = 2;

            sbyte xResult = GREATER;
            if ((Math.Abs(x12 - x21) < EPSILON) || (Math.Abs(x11 - x22) < EPSILON))
            {
                xResult = EQUAL;
            }
            else if ((x21 <= x12 && x11 <= x21) || (x11 <= x22 && x21 <= x11))
            {
                xResult = LESS;
            }

            double y11 = cell1.MinY;
            double y12 = cell1.MaxY;
            double y21 = cell2.MinY;
            double y22 = cell2.MaxY;

            sbyte yResult = GREATER;
            if ((Math.Abs(y12 - y21) < EPSILON) || (Math.Abs(y11 - y22) < EPSILON))
            {
                yResult = EQUAL;
            }
            else if ((y21 <= y12 && y11 <= y21) || (y11 <= y22 && y21 <= y11))
            {
                yResult = LESS;
            }

            return (xResult == LESS && yResult == EQUAL) || (xResult == EQUAL && yResult == LESS);
        }

        /// <summary> Checks whether the boundaries of all cells match together.
        /// It is a test method for development.</summary>
        internal virtual bool Check()
        {
            YRectangle parentRect = partitionCell.Bounds;
            YRectangle parentRectInsets = Inset(parentRect, EPSILON);

            IList<object> cells = GetAllCells(false);
            bool allCorrect = true;
            bool allHasCorrectAdjacentCells = true;

            YList lst = new YList();

            double totalArea = 0;
            IEnumerator<object> it1 = cells.GetEnumerator();
            while (it1.MoveNext())
            {
                PartitionCell actualCell = (PartitionCell)it1.Current;
                totalArea += actualCell.Height * actualCell.Width;
                lst.Add(new CellPlaneObject(actualCell));
                if (!parentRectInsets.Contains(actualCell.Bounds))
                {
                    Console.Out.WriteLine("Cell " + actualCell.Id + " leaves the border!");
                    allCorrect = false;
                }

                // test if all adjacent cells have also the actual cell as an adjacent cell
                CellData myStatus = (CellData)statusMap[actualCell];
                if (myStatus.UnresolvedNeighbors.Count != 0)
                {
                    allHasCorrectAdjacentCells = false;
                }

                ObjectArrayList adjacentCells1 = new ObjectArrayList(myStatus.Neighbors.Count + myStatus.UnresolvedNeighbors.Count);
                CollectionExtensions.TryAddRange(adjacentCells1, myStatus.Neighbors);
                CollectionExtensions.TryAddRange(adjacentCells1, myStatus.UnresolvedNeighbors);
                IEnumerator<object> it2 = adjacentCells1.GetEnumerator();
                while (it2.MoveNext())
                {
                    PartitionCell adjacentCell = (PartitionCell)it2.Current;
                    CellData otherStatus = (CellData)statusMap[adjacentCell];
                    // A leaf must appear in the other cell's Neighbors, a non-leaf in its
                    // UnresolvedNeighbors.
                    if ((myStatus.IsLeaf && !otherStatus.Neighbors.Contains(actualCell)) || (!myStatus.IsLeaf && !otherStatus.UnresolvedNeighbors.Contains(actualCell)))
                    {
                        allHasCorrectAdjacentCells = false;
                    }
                }
            }

            var checker = new IntersectionChecker(this);

            IntersectionAlgorithm.Intersect(lst, checker);

            double exactArea = parentRect.Width * parentRect.Height;

            bool recTest = true;
            if (Math.Abs(exactArea - totalArea) > EPSILON)
            {
                recTest = false;
            }

            return recTest && allCorrect && !checker.HasIntersection() && allHasCorrectAdjacentCells;
        }

        /// <summary>
        /// Grows the rectangle by padding on every side; a negative padding shrinks it, as
        /// InsertObstacle does with -EPSILON.
        /// </summary>
        private static YRectangle Inset(YRectangle yr, double padding)
        {
            return new YRectangle(yr.X - padding, yr.Y - padding, yr.Width + 2 * padding, yr.Height + 2 * padding);
        }

        /// <summary> the minimal rectangle containing the given rectangles</summary>
        private static YRectangle Sum(YRectangle yr1, YRectangle yr2)
        {
            double minX = Math.Min(yr2.X, yr1.X);
            double minY = Math.Min(yr2.Y, yr1.Y);
            double maxX = Math.Max(yr2.X + yr2.Width, yr1.X + yr1.Width);
            double maxY = Math.Max(yr2.Y + yr2.Height, yr1.Y + yr1.Height);
            return new YRectangle(minX, minY, maxX - minX, maxY - minY);
        }

        /// <summary>
        /// Shrinks the first box by EPSILON on each side before testing, so cells that merely share
        /// an edge do not count as overlapping.
        /// </summary>
        internal static bool BoxesOverlap(CellPlaneObject cell1, CellPlaneObject cell2)
        {
            var bb = cell1.BoundingBox;
            return YRectangle.Intersects(new YRectangle(bb.X + EPSILON, bb.Y + EPSILON, bb.Width - 2 * EPSILON, bb.Height - 2 * EPSILON), cell2.BoundingBox);
        }

        /// <summary>
        /// Orders obstacles by left edge, the main minimum of XAxisProjection, which is the order
        /// the sweep in GetOptimalCut needs.
        /// </summary>
        private sealed class ObstacleXComparer : IComparer<object>
        {
            public int Compare(object edge1, object edge2)
            {
                return Comparers.Compare(((Obstacle)edge1).Bounds.X, ((Obstacle)edge2).Bounds.X);
            }
        }

        /// <summary>
        /// Orders obstacles by top edge, the main minimum of YAxisProjection.
        /// </summary>
        private sealed class ObstacleYComparer : IComparer<object>
        {
            public int Compare(object edge1, object edge2)
            {
                return Comparers.Compare(((Obstacle)edge1).Bounds.Y, ((Obstacle)edge2).Bounds.Y);
            }
        }

        /// <summary>
        /// Lets the same cut code work on either axis: main is the axis being cut, orthogonal is
        /// the other one.
        /// </summary>
        internal interface IAxisProjection
        {
            double GetMainMin(YRectangle yrect);
            double GetMainMax(YRectangle yrect);
            double GetOrthogonalMin(YRectangle yrect);
            double GetOrthogonalMax(YRectangle yrect);
        }

        /// <summary>
        /// Main axis x: a cut sits at an x position and gives left and right halves.
        /// </summary>
        internal class XAxisProjection : IAxisProjection
        {
            public virtual double GetMainMin(YRectangle yrect)
            {
                return yrect.X;
            }

            public virtual double GetMainMax(YRectangle yrect)
            {
                return yrect.X + yrect.Width;
            }

            public virtual double GetOrthogonalMin(YRectangle yrect)
            {
                return yrect.Y;
            }

            public virtual double GetOrthogonalMax(YRectangle yrect)
            {
                return yrect.Y + yrect.Height;
            }
        }

        /// <summary>
        /// Main axis y, with x as the orthogonal axis: a cut gives top and bottom halves.
        /// </summary>
        internal class YAxisProjection : IAxisProjection
        {
            public virtual double GetOrthogonalMin(YRectangle yrect)
            {
                return yrect.X;
            }

            public virtual double GetOrthogonalMax(YRectangle yrect)
            {
                return yrect.X + yrect.Width;
            }

            public virtual double GetMainMin(YRectangle yrect)
            {
                return yrect.Y;
            }

            public virtual double GetMainMax(YRectangle yrect)
            {
                return yrect.Y + yrect.Height;
            }
        }

        /// <summary>
        /// Position of the chosen cut along the main axis and its total cost; a cost of MaxValue
        /// marks the midpoint fallback.
        /// </summary>
        internal class CutResult
        {
            internal readonly double Position;
            internal readonly double Cost;

            internal CutResult(double position, double cost)
            {
                Position = position;
                Cost = cost;
            }
        }

        /// <summary>
        /// State of one cell. IsLeaf marks a cell that needs no cut because all its obstacles cover
        /// it; IsSubdivided marks a cell that has children and has released its lists. Neighbors
        /// holds adjacent leaves and UnresolvedNeighbors adjacent cells that still await cutting.
        /// </summary>
        internal class CellData
        {
            internal PartitionCell Cell;
            internal bool IsLeaf;
            internal bool IsSubdivided;
            internal ObjectArrayList ObstaclesByX;
            internal ObjectArrayList ObstaclesByY;
            internal ObjectArrayList Neighbors;
            internal ObjectArrayList UnresolvedNeighbors;

            internal CellData(PartitionCell cell, bool isLeaf, ObjectArrayList obstaclesByX, ObjectArrayList obstaclesByY)
            {
                this.ObstaclesByX = obstaclesByX;
                this.ObstaclesByY = obstaclesByY;
                this.Cell = cell;
                this.Neighbors = new ObjectArrayList();
                this.UnresolvedNeighbors = new ObjectArrayList();
                this.IsLeaf = isLeaf;
                this.IsSubdivided = false;
            }

            /// <summary>
            /// Called once a cell is subdivided or a new root is made; afterwards the lists are
            /// null and must not be read.
            /// </summary>
            internal virtual void ReleaseLists()
            {
                ObstaclesByX = null;
                ObstaclesByY = null;
                Neighbors = null;
                UnresolvedNeighbors = null;
            }

            /// <summary>
            /// Inserts after any obstacles with the same coordinate, keeping both lists sorted and
            /// ties in insertion order, and does nothing when the lists were released. With left
            /// edges 1, 3, 3, 7, a new obstacle at 3 becomes the fourth entry.
            /// </summary>
            internal virtual void AddObstacleSorted(Obstacle bound)
            {
                if (ObstaclesByX != null && ObstaclesByY != null)
                {
                    var bounds = bound.Bounds;
                    double min = bounds.X;
                    int i = 0;
                    for (; i < ObstaclesByX.Count; i++)
                    {
                        if (((Obstacle)ObstaclesByX[i]).Bounds.X > min)
                            break;
                    }
                    ObstaclesByX.Insert(i, bound);

                    min = bounds.Y;
                    i = 0;
                    for (; i < ObstaclesByY.Count; i++)
                    {
                        if (((Obstacle)ObstaclesByY[i]).Bounds.Y > min)
                            break;
                    }
                    ObstaclesByY.Insert(i, bound);
                }
            }
        }

        /// <summary>
        /// Receives candidate pairs from IntersectionAlgorithm and remembers whether any pair
        /// overlaps by more than EPSILON, printing each such pair.
        /// </summary>
        internal class IntersectionChecker : IntersectionAlgorithm.IIntersectionHandler
        {
            private bool intersectionFound;
            private readonly DynamicObstacleDecomposition dynamicObstacleDecomposition;

            internal IntersectionChecker(DynamicObstacleDecomposition dynamicObstacleDecomposition)
            {
                this.dynamicObstacleDecomposition = dynamicObstacleDecomposition;
            }

            public virtual bool HasIntersection()
            {
                return intersectionFound;
            }

            public virtual void CheckIntersection(object object0, object object1)
            {
                var o1 = (CellPlaneObject)object0;
                var o2 = (CellPlaneObject)object1;

                if (BoxesOverlap(o1, o2))
                {
                    Console.Out.WriteLine("Found intersection partition cells (cell " + o1 + " and " + o2 + ")");
                    intersectionFound = true;
                }
            }
        }

        /// <summary>
        /// Exposes a cell's bounds as the bounding box that IntersectionAlgorithm uses; ToString
        /// gives the cell id and bounds for the messages printed by Check.
        /// </summary>
        internal class CellPlaneObject : IPlaneObject
        {
            private readonly PartitionCell cell;

            internal CellPlaneObject(PartitionCell cell)
            {
                this.cell = cell;
            }

            public virtual YRectangle BoundingBox
            {
                get
                {
                    return cell.Bounds;
                }
            }

            public override string ToString()
            {
                return cell.Id + " (" + cell.Bounds + ")";
            }
        }
    }
}
