using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Layout.Grouping;

namespace zaldaNia.Layout.Labeling
{
    /// <summary>
    /// Base class for labelings based on the computation of a maximum independent set (MIS).
    /// <para>
    /// To compute a maximum independent set, a <i>conflict graph</i> is constructed that
    /// reflects the configuration space of the label candidates:
    /// Each label candidate (in the set of label candidates currently being considered)
    /// is represented by a vertex in the conflict graph.
    /// An edge connects two vertices if the corresponding label candidates intersect.
    /// As a consequence, each independent set in the conflict graph is a consistent
    /// label assignment,
    /// which means that there is a feasible placement of label candidates
    /// corresponding to the vertices in the independent set.
    /// </para>
    /// </summary>
    /// <seealso cref="zaldaNia.Layout.Labeling.LabelingBase"/>
    /// <seealso cref="zaldaNia.Layout.Labeling.IProfitModel"/>
    public abstract class MISLabelingBase : LabelingBase
    {
        /// <summary>
        /// The weights of the enhanced profit model for each predefined optimization strategy.
        /// </summary>
        private static readonly double[][] StrategyWeights = new double[][]
        {
            new double[]{5, 1, 1, 8, 3, 5, 2, 5, 3, 1},

            new double[]{5, 1, 1, 1, 1, 1, 1, 5, 3, 1},

            new double[] {1, 1, 1, 8, 3, 1, 1, 5, 1, 1},

            new double[] {1, 5, 1, 1, 1, 1, 0, 5, 1, 1},

            new double[] {1, 1, 1, 1, 1, 15, 1, 5, 1, 1}
        };

        internal zaldaNia.Algorithms.IEdgeMap overlapEdgeMap;

        private const sbyte DefaultStrategy = 0;
        private const sbyte CustomStrategy = 5;

        private const double SafetyDistance = 20;

        private sbyte strategy;
        private bool partition = true;
        private double customProfitModelRatio = 0.1;
        private GroupingSupport groupingSupport = null;
        private bool reduceAmbiguity;

        /// <summary>
        /// The graph this labeling instance performs its calculations on.
        /// </summary>
        protected internal LayoutGraph graph;

        /// <summary>
        /// The graph created for calculating the MIS.
        /// </summary>
        protected internal zaldaNia.Algorithms.Graph conflictGraph;

        /// <summary>
        /// Mapping from nodes of the <see cref="MISLabelingBase.conflictGraph"/> to label candidates.
        /// </summary>
        protected internal INodeMap nodesToBoxes;

        /// <summary>
        /// Mapping from label candidates to nodes of the <see cref="MISLabelingBase.conflictGraph"/>.
        /// </summary>
        protected internal System.Collections.Generic.IDictionary<object, object> boxesToNodes;

        /// <summary>
        /// Mapping from nodes of the <see cref="MISLabelingBase.conflictGraph"/> to IDs (Integers).
        /// This is used in order to make handling of conflicts and MIS node lists more performant.
        /// </summary>
        protected internal INodeMap nodesToID;

        /// <summary>
        /// Creates a new MISLabelingBase instance with the default optimization strategy.
        /// </summary>
        public MISLabelingBase()
        {
        }

        /// <summary>
        /// Gets or sets a value expressing how much the user-provided profit model should
        /// contribute to the overall profit of a label candidate.
        /// </summary>
        /// <value>A double between 0 and 1.</value>
        public virtual double CustomProfitModelRatio
        {
            get
            {
                return customProfitModelRatio;
            }
            set
            {
                if (value > 1)
                {
                    throw new ArgumentException("Custom profit ratio may not be greater than one: " + value);
                }
                if (value < 0)
                {
                    throw new ArgumentException("Negative custom profit ratio: " + value);
                }
                customProfitModelRatio = value;
            }
        }

        /// <summary>
        /// Gets or sets a value determining how and whether the maximum independent set
        /// computation is partitioned.
        /// </summary>
        /// <value>One of the constants in <see cref="OptimizationStrategy"/> (default:
        /// <see cref="OptimizationStrategy.Balanced"/>).</value>
        public virtual OptimizationStrategy OptimizationStrategy
        {
            get
            {
                return (OptimizationStrategy)strategy;
            }
            set
            {
                switch (value)
                {
                    case OptimizationStrategy.Balanced:
                    case OptimizationStrategy.Unbalanced:
                    case OptimizationStrategy.Quality:
                    case OptimizationStrategy.Penalty:
                    case OptimizationStrategy.Solidity:
                        strategy = (sbyte)value;
                        partition = true;
                        break;

                    case OptimizationStrategy.None:
                        strategy = (sbyte)value;
                        partition = false;
                        break;

                    default:
                        throw new ArgumentException("Unknown optimization strategy: " + (sbyte)value);
                }
            }
        }

        /// <summary>
        /// Gets or sets whether installed node overlaps should be removed.
        /// </summary>
        /// <value>The default is <c>false</c>.</value>
        /// <remarks>If the parameter is <c>false</c>, overlaps may occur. This may be
        /// considered for better runtime performance.</remarks>
        public override bool RemoveNodeOverlaps
        {
            get
            {
                return base.RemoveNodeOverlaps;
            }
            set
            {
                base.RemoveNodeOverlaps = value;
            }
        }

        /// <summary>
        /// Gets or sets if edges must not overlap with interior label candidates.
        /// The default is <c>false</c>.
        /// </summary>
        public override bool RemoveEdgeOverlaps
        {
            get
            {
                return base.RemoveEdgeOverlaps;
            }
            set
            {
                base.RemoveEdgeOverlaps = value;
            }
        }

        /// <summary>
        /// Gets or sets whether the ambiguity with respect to the association between
        /// labels and their owners is taken into account when determining sizes and positions of
        /// label candidates in a graph layout.
        /// </summary>
        /// <value>The default is <c>false</c></value>
        public virtual bool ReduceAmbiguity
        {
            get
            {
                return reduceAmbiguity;
            }
            set
            {
                reduceAmbiguity = value;
            }
        }

        /// <summary>
        /// Calculates a maximum independent set within the conflict graph this labeling
        /// instance builds, selects labels accordingly and writes them back into the graph.
        /// </summary>
        /// <see cref="CreateConflictGraph"/>.
        /// <see cref="PropagateSolution"/>
        internal override void Label(LayoutGraph graph, CandidateProviderBase[] labels)
        {
            // nothing to layout?
            if (labels.Length < 1)
            {
                return;
            }
            this.graph = graph;
            boxesToNodes = new ReferenceDictionary();
            groupingSupport = new GroupingSupport(graph);
            IProfitModel oldProfitModel = ProfitModel;
            bool oldSequenceMember = hasProfitModel;
            try
            {
                // Custom strategy keeps the caller's profit model; every other strategy swaps in a
                // CandidateProfitModel for this run only, and the finally block restores the
                // caller's model and its flag even if labeling throws.
                if (strategy != CustomStrategy)
                {
                    ProfitModel = CreateEnhancedProfitModel(labels);
                }
                // The conflict graph must exist before pruning, because pruning reads node
                // degrees, and before partitioning, which splits this same graph.
                CreateConflictGraph(labels);
                // Pruning drops candidates of labels that are not yet placed whose profit cannot
                // beat their best conflict-free candidate, so fewer nodes reach the MIS solver.
                PruneCandidates(labels);
                if (partition)
                {
                    // Each component is solved separately. Candidates in different components
                    // never conflict, so the union of the per-component sets is still an
                    // independent set.
                    ConflictComponent[] assemblies = PartitionConflictGraph(labels);
                    for (int i = 0; i < assemblies.Length; i++)
                    {
                        // Hiding must come before the solve so that SolveMIS sees only this
                        // component's nodes and edges.
                        assemblies[i].HideAllExceptComponent();
                        // This renumbers nodesToID to local indices 0..n-1 within the component,
                        // matching positions in the array from GetLabels, which PropagateSolution
                        // uses to index labels. The order of the two calls must match, because
                        // both walk the same label list.
                        assemblies[i].AssignLabelIndices();
                        CandidateProviderBase[] exchangeLabels = assemblies[i].GetLabels();
                        NodeList list = SolveMIS(exchangeLabels);
                        PropagateSolution(exchangeLabels, list);
                    }
                }
                else
                {
                    NodeList list = SolveMIS(labels);
                    PropagateSolution(labels, list);
                }
                // Clearing here releases candidate nodes and edges. If an exception is thrown
                // first, the graph is not cleared, though the profit model and grouping support
                // are still restored.
                conflictGraph.Clear();
                this.graph = null;
            }
            finally
            {
                ProfitModel = oldProfitModel;
                hasProfitModel = oldSequenceMember;
                groupingSupport.Dispose();
            }
        }

        /// <summary>
        /// Does some necessary postprocessing directly after the placing step has finished.
        /// The grid cell size used for the postprocessing depends on the size of the graph.
        /// </summary>
        internal override void PerformPostprocessing(LayoutGraph layoutGraph, IDataProvider selection, int labelCount)
        {
            LabelPlacer penaltyModel = new LabelPlacer();
            int graphSize = layoutGraph.NodeCount + layoutGraph.EdgeCount + labelCount;
            if (graphSize > 5000)
            {
                penaltyModel.GridCellSize = 20.0;
            }
            else if (graphSize > 1000)
            {
                penaltyModel.GridCellSize = 10.0;
            }
            else
            {
                penaltyModel.GridCellSize = 5.0;
            }
            penaltyModel.CandidateRadius = 35.0;
            penaltyModel.SearchDistance = 5.0;
            penaltyModel.PreferContested = true;
            penaltyModel.CommitPlacements = true;
            bool filterByAvailability = strategy == DefaultStrategy || strategy == CustomStrategy;
            penaltyModel.SkipOnEdgeLabels = filterByAvailability;
            penaltyModel.Place(layoutGraph, selection);
        }

        /// <summary>
        /// Creates the conflict graph for the given labels: a node for each label candidate
        /// and an edge for each conflict between candidates of different labels. Overlaps of
        /// candidates with nodes, edges and halos are reported to the profit model.
        /// </summary>
        /// <param name="labels">The labels to consider.</param>
        internal virtual void CreateConflictGraph(CandidateProviderBase[] labels)
        {
            conflictGraph = new Algorithms.Graph();
            overlapEdgeMap = conflictGraph.CreateEdgeMap();
            nodesToBoxes = conflictGraph.CreateNodeMap();
            nodesToID = conflictGraph.CreateNodeMap();
            CreateNodes(labels);
            CreateEdges();
        }

        /// <summary>
        /// Runs only for labels that are not enabled. Among candidates with no conflict edge, only
        /// the one with the highest profit is kept. Any conflicting candidate whose profit is at
        /// most that best free profit is removed too, since the free one can always be chosen in
        /// its place. With no free candidate, bestFreeProfit stays -1 and only conflicting
        /// candidates with profit &lt;= -1 are removed.
        /// </summary>
        private void PruneCandidates(CandidateProviderBase[] labels)
        {
            for (int i = 0; i < labels.Length; i++)
            {
                CandidateProviderBase label = labels[i];
                if (!label.IsEnabled())
                {
                    YList candidates = label.GetCandidateList();
                    ObjectArrayList removedCells = new ObjectArrayList();
                    // -1 serves as the starting value so that a first free candidate with profit 0
                    // or more always becomes the best. A free candidate with a profit below -1 is
                    // never selected and is removed.
                    double bestFreeProfit = -1;
                    Node bestFreeNode = null;
                    ListCell bestFreeCell = null;
                    YList conflictingCells = new YList();
                    for (ListCell cell = candidates.FirstCell; cell != null; cell = cell.Succ())
                    {
                        LabelCandidate candidate = (LabelCandidate)cell.Info;
                        Node node = (Node)boxesToNodes[candidate];
                        // no conflicts for this candidate
                        if (node.Degree == 0)
                        {
                            double profit = GetProfit(candidate);
                            if (profit > bestFreeProfit)
                            {
                                // The previous best free candidate is displaced, so its node and
                                // cell are discarded. A tie with the current best goes to the else
                                // branch and removes the newer candidate, so the earliest one
                                // wins.
                                if (bestFreeNode != null)
                                {
                                    conflictGraph.RemoveNode(bestFreeNode);
                                    removedCells.Add(bestFreeCell);
                                }
                                bestFreeNode = node;
                                bestFreeProfit = profit;
                                bestFreeCell = cell;
                            }
                            else
                            {
                                conflictGraph.RemoveNode(node);
                                removedCells.Add(cell);
                            }
                        }
                        else
                        {
                            // The cell itself is stored, not the candidate, so the second pass can
                            // remove the cell from the candidate list. This is why the second loop
                            // unwraps Info twice.
                            conflictingCells.Add(cell);
                        }
                    }
                    for (ListCell cell = conflictingCells.FirstCell; cell != null; cell = cell.Succ())
                    {
                        LabelCandidate candidate = (LabelCandidate)((ListCell)cell.Info).Info;
                        // The comparison is <=, so a conflicting candidate whose profit only
                        // equals the best free one is dropped as well.
                        if (GetProfit(candidate) <= bestFreeProfit)
                        {
                            removedCells.Add(cell.Info);
                            conflictGraph.RemoveNode((Node)boxesToNodes[candidate]);
                        }
                    }
                    // Cells are collected and removed after both passes, so the candidate list is
                    // never changed while it is being walked.
                    IToggleable removedCursor = removedCells.GetCursor();
                    while (removedCursor.IsEnabled())
                    {
                        candidates.RemoveCell((ListCell)removedCursor.GetValue());
                    }
                }
            }
        }

        /// <summary>
        /// A temporary node is added per label and linked to all of that label's candidates. This
        /// makes all candidates of one label land in the same connected component even when they
        /// have no conflict edge between them. These nodes are created after the candidate nodes
        /// and removed at the end.
        /// </summary>
        private ConflictComponent[] PartitionConflictGraph(CandidateProviderBase[] labels)
        {
            // create a conflict graph copy without the inner label edges
            INodeMap labelNodeMap = conflictGraph.CreateNodeMap();
            Node[] labelNodes = new Node[labels.Length];
            for (int i = 0; i < labels.Length; i++)
            {
                labelNodes[i] = conflictGraph.CreateNode();
                labelNodeMap.SetBool(labelNodes[i], true);
            }
            INodeCursor nodec = conflictGraph.GetNodeCursor();
            while (nodec.Ok)
            {
                Node node = nodec.Node;
                // The labelNodes just created are skipped. They have no nodesToID entry of their
                // own.
                if (!labelNodeMap.GetBool(node))
                {
                    // At this point nodesToID still holds the global label index that CreateNodes
                    // assigned, so it can index labels and labelNodes.
                    int labelId = nodesToID.GetInt(node);
                    conflictGraph.CreateEdge(labelNodes[labelId], node);
                }
                nodec.Next();
            }
            // partition the conflict graph
            INodeMap componentMap = zaldaNia.Algorithms.Util.Maps.CreateIndexNodeMap(new int[conflictGraph.NodeCount]);
            int numComponents = GraphConnectivity.ConnectedComponents(conflictGraph, componentMap);
            var components = new ConflictComponent[numComponents];
            for (int i = 0; i < numComponents; i++)
            {
                components[i] = new ConflictComponent(this);
            }
            // assign nodes and edges to partition sets
            int[] array = new int[labels.Length];
            INodeCursor nodeCursor = conflictGraph.GetNodeCursor();
            while (nodeCursor.Ok)
            {
                Node node = nodeCursor.Node;
                if (!labelNodeMap.GetBool(node))
                {
                    int componentNr = componentMap.GetInt(node);
                    array[nodesToID.GetInt(node)] = componentNr;
                    components[componentNr].AddNode(node);
                    // Only out-edges are visited, so each conflict edge is collected once, from
                    // its source. Edges to a temporary label node are left out, because the check
                    // below compares component numbers and a label node is in the same component,
                    // but the cursor yields its edges only from the candidate side. Edge selection
                    // relies on the temporary edges being removed together with their nodes.
                    IEdgeCursor edgeCursor = node.GetOutEdgeCursor(null);
                    while (edgeCursor.Ok)
                    {
                        Edge edge = edgeCursor.Edge;
                        if (componentMap.GetInt(edge.Target) == componentNr)
                        {
                            // found a label conflict
                            components[componentNr].AddEdge(edge);
                        }
                        edgeCursor.Next();
                    }
                }
                nodeCursor.Next();
            }
            // The label flag map is disposed before the label nodes are removed. The nodes are
            // still needed only for the array lookups above.
            conflictGraph.DisposeNodeMap(labelNodeMap);
            // assign labels to partition sets
            for (int i = 0; i < labels.Length; i++)
            {
                CandidateProviderBase label = labels[i];
                int componentIndex = array[i];
                components[componentIndex].AddLabel(label);
            }
            // remove temporary nodes
            for (int j = 0; j < labelNodes.Length; j++)
            {
                conflictGraph.RemoveNode(labelNodes[j]);
            }
            return components;
        }

        /// <summary>
        /// Applies the computed solution: each label candidate in the given independent set is
        /// propagated to its label and the label is marked as placed. Labels that have not been
        /// placed get their parameter reset.
        /// </summary>
        /// <param name="labels">The labels the solution was computed for.</param>
        /// <param name="solution">The nodes of the conflict graph forming the independent set.</param>
        internal virtual void PropagateSolution(CandidateProviderBase[] labels, NodeList solution)
        {
            INodeCursor nodec = solution.Nodes();
            while (nodec.Ok)
            {
                // nodesToID must hold the index into this labels array: local per component when
                // partitioned, global otherwise.
                CandidateProviderBase label = labels[nodesToID.GetInt(nodec.Node)];
                ((LabelCandidate)nodesToBoxes.Get(nodec.Node)).Propagate();
                label.SetEnabled(true);
                nodec.Next();
            }
            // set label invalid
            for (int i = 0; i < labels.Length; i++)
            {
                if (!labels[i].IsEnabled())
                {
                    labels[i].ResetParameter();
                }
            }
        }

        /// <summary>
        /// Creates a node for each label candidate. Each created node is stored in the hash table
        /// <see cref="MISLabelingBase.nodesToBoxes"/> for reading the box with a node and vice versa in
        /// <see cref="MISLabelingBase.boxesToNodes"/>. The mapping from a node to its ID
        /// is stored in the <see cref="MISLabelingBase.nodesToID"/>.
        /// </summary>
        /// <param name="labels">List of labels to be laid out.</param>
        /// <seealso cref="MISLabelingBase.CreateEdges"></seealso>
        internal virtual void CreateNodes(CandidateProviderBase[] labels)
        {
            // The index i becomes every candidate's ID. Because of this, labels must be given in
            // the same order later when IDs index the array. A label with a null candidate list
            // gets no nodes.
            for (int i = 0; i < labels.Length; i++)
            {
                YList candidates = labels[i].GetCandidateList();
                if (candidates != null)
                {
                    zaldaNia.Algorithms.ICursor cursor = candidates.Cursor();

                    while (cursor.Ok)
                    {
                        LabelCandidate box = (LabelCandidate)cursor.Current;
                        Node node = conflictGraph.CreateNode();
                        nodesToBoxes.Set(node, box);
                        boxesToNodes[box] = node;
                        nodesToID.SetInt(node, i);
                        cursor.Next();
                    }
                }
            }
        }

        /// <summary>
        /// Creates an edge for each detected candidate conflict.
        /// </summary>
        /// <remarks>
        /// <para>
        /// Two candidates of different labels conflict if they intersect each other.
        /// </para>
        /// <para>
        /// Overlaps of a candidate with other graph elements are reported to the profit model:
        /// <list type="bullet">
        /// <item><description> If the label candidate intersects one or more nodes.</description></item>
        /// <item><description> If an edge intersects the label candidate.</description></item>
        /// <item><description> If the label candidate intersects a halo of a node.</description></item>
        /// </list>
        /// </para>
        /// </remarks>
        protected virtual void CreateEdges()
        {
            DetectConflicts(graph);
        }

        /// <summary>
        /// Assigns a profit, i.e. how beneficial or important a label candidate is.
        /// The profit is calculated from the candidate's profit reduced by
        /// the candidate's overlap penalty.
        /// </summary>
        /// <remarks>
        /// The conflict graph must already contain the nodes for candidate boxes and their conflict edges.
        /// </remarks>
        /// <returns>An INodeMap that assigns the profit of the box corresponding to that node.</returns>
        protected internal virtual INodeMap AssignProfit()
        {
            INodeMap profitMap = conflictGraph.CreateNodeMap();

            // Iterate the conflict graph.
            INodeCursor nodeCursor = conflictGraph.GetNodeCursor();
            while (nodeCursor.Ok)
            {
                Node node = nodeCursor.Node;
                LabelCandidate candidate = (LabelCandidate)nodesToBoxes.Get(node);
                // Get profit without overlap penalty, and apply overlap penalty.
                profitMap.SetDouble(node, GetProfit(candidate) - candidate.OverlapPenalty);
                nodeCursor.Next();
            }
            return profitMap;
        }

        /// <summary>
        /// Nodes, node halos, edge segments and candidate boxes are all collected into one shape
        /// list for a single sweep. The handler sorts out which pairs matter.
        /// </summary>
        private void DetectConflicts(LayoutGraph layoutGraph)
        {
            YList shapes = new YList();
            INodeCursor nodec = layoutGraph.GetNodeCursor();
            while (nodec.Ok)
            {
                Node node = nodec.Node;
                YRectangle rectangle = layoutGraph.GetBoundingBox(node);
                shapes.Add(new OverlapShape(node, rectangle, OverlapShape.KindNode));
                NodeHalo halo = NodeHalo.GetHalo(layoutGraph, node);
                // Only non-zero halos add a shape. The halo rectangle grows the node box on each
                // side, for example a 10x10 node with a halo of 2 on every side becomes 14x14
                // shifted by (-2,-2).
                if (!NodeHalo.ZeroHalo.Equals(halo))
                {
                    YRectangle rectangle2 = new YRectangle(rectangle.X - halo.left,
                        rectangle.Y - halo.Top, rectangle.Width + halo.left + halo.right,
                        rectangle.Height + halo.Top + halo.bottom);
                    shapes.Add(new OverlapShape(node, rectangle2, OverlapShape.KindHalo));
                }
                nodec.Next();
            }
            IEdgeCursor edgec = layoutGraph.GetEdgeCursor();
            while (edgec.Ok)
            {
                Edge edge = edgec.Edge;

                // The first point is read before the loop, so each pair of consecutive path points
                // forms one segment. A path with n points gives n-1 segments.
                zaldaNia.Algorithms.ICursor pointCursor = layoutGraph.GetPath(edge).Cursor();
                YPoint point = (YPoint)pointCursor.Current;
                pointCursor.Next();
                while (pointCursor.Ok)
                {
                    YPoint point2 = (YPoint)pointCursor.Current;
                    shapes.Add(new OverlapShape(edge,
                        new LineSegment(point, point2), OverlapShape.KindEdge));
                    point = point2;
                    pointCursor.Next();
                }
                edgec.Next();
            }
            INodeCursor conflictNodec = conflictGraph.GetNodeCursor();
            while (conflictNodec.Ok)
            {
                LabelCandidate box = (LabelCandidate)nodesToBoxes.Get(conflictNodec.Node);
                ILabelLayout ownerLayout = box.Owner;
                // Create label candidate to IPlaneObject mapping.
                if (box.Width > 0 && box.Height > 0)
                {
                    if (ownerLayout is IEdgeLabelLayout)
                    {
                        Edge edge = layoutGraph.GetOwner((IEdgeLabelLayout)ownerLayout);
                        if (reduceAmbiguity)
                        {
                            // The enlarged box reaches as far as the owner edge plus
                            // SafetyDistance. Foreign elements inside that margin are reported as
                            // ambiguous, through the oriented overlap callbacks.
                            double distance = GetMinEdgeDistance(layoutGraph, box, edge);
                            // The label is installed on the edge so we use an enlarged version of it to incorporate ambiguity
                            YOrientedRectangle labelWithDistance =  Enlarge(box.Box, distance);
                            shapes.Add(new OverlapShape(edge, box, OverlapShape.KindLabel, labelWithDistance));
                        }
                        else
                        {
                            shapes.Add(new OverlapShape(edge, box, OverlapShape.KindLabel));
                        }
                    }
                    else if (ownerLayout is INodeLabelLayout)
                    {
                        Node node = layoutGraph.GetOwner((INodeLabelLayout)ownerLayout);
                        if (reduceAmbiguity)
                        {
                            YOrientedRectangle labelWithMissingGeometryDistance =
                            Enlarge(box.Box, OrientedRectangleDistances.OrientedRectangleDistance(graph.GetBoundingBox(node), box.Box));
                            shapes.Add(new OverlapShape(node, box, OverlapShape.KindLabel, labelWithMissingGeometryDistance));
                        }
                        else
                        {
                            shapes.Add(new OverlapShape(node, box, OverlapShape.KindLabel));
                        }
                    }
                    else
                    {
                        // A label with an owner that is neither a node nor an edge gets a null
                        // owner. The handler then skips node and halo overlaps for it.
                        shapes.Add(new OverlapShape(null, box, OverlapShape.KindLabel));
                    }
                }
                conflictNodec.Next();
            }
            // The sweep reports candidate pairs whose bounding boxes intersect. Conflict edges are
            // created inside the handler, so the conflict graph is complete only after this call.
            IntersectionAlgorithm.Intersect(shapes, new OverlapHandler(this));
        }

        /// <summary>
        /// Calculates an enlarged oriented rectangle by some safety distance.
        /// </summary>
        /// <param name="rectangle">the label</param>
        /// <param name="distance">the distance how to enlarge the rectangle</param>
        /// <returns>the enlarged oriented rectangle</returns>
        private static YOrientedRectangle Enlarge(YOrientedRectangle rectangle, double distance)
        {
            // increase each size by the distance (on all sides) and add the safety distance
            YOrientedRectangle result = new YOrientedRectangle(rectangle);

            // The distance is added on both sides, and the full SafetyDistance once per dimension.
            // For example, a 30x10 label with distance 4 becomes 30+8+20=58 by 10+8+20=38, still
            // around the same center.
            result.SetSize(rectangle.Width + 2 * distance + SafetyDistance, rectangle.Height + 2 * distance + SafetyDistance);
            result.Center = rectangle.Center;

            return result;
        }
        /// <summary>
        /// Calculates the minimum distance between a label candidate and the segments of its owner edge.
        /// </summary>
        /// <param name="layoutGraph">the graph containing the owner edge.</param>
        /// <param name="candidate">the label candidate, we might want to lay out.</param>
        /// <param name="edge">the edge owner of this candidate.</param>
        /// <returns>the min distance of the candidate to any segment of the owner edge.</returns>
        private static double GetMinEdgeDistance(LayoutGraph layoutGraph, LabelCandidate candidate, Edge edge)
        {
            YPointPath path = layoutGraph.GetPath(edge);
            // This starts at MaxValue so that any segment distance replaces it. An edge path with
            // no segments would return MaxValue.
            double val = double.MaxValue;
            ILineSegmentCursor segments = path.LineSegments();
            while (segments.Ok)
            {
                LineSegment segment = segments.LineSegment;
                val = Math.Min(OrientedRectangleDistances.OrientedRectangleSegmentDistance(candidate.Box, segment), val);
                segments.Next();
            }
            return val;
        }

        /// <summary>
        /// Returns the weight of the whole overlap penalty component in this labeling instance's profit model.
        /// </summary>
        /// <returns></returns>
        internal virtual double GetLabelOverlapWeight()
        {
            // Index 2 of the weight row is not passed to the enhanced profit model; this getter is
            // its only reader.
            return StrategyWeights[strategy][2];
        }

        /// <summary>
        /// Helps to create a proper profit model for the processed layout graph.
        /// </summary>
        /// <param name="labels">The labels to be placed.</param>
        /// <returns>A appropriate profit model.</returns>
        internal virtual IProfitModel CreateEnhancedProfitModel(CandidateProviderBase[] labels)
        {
            // The strategy value indexes StrategyWeights directly. This works only for strategies
            // 0 to 4, which is why Label skips this method for CustomStrategy, value 5, which has
            // no row.
            CandidateProfitModel enhancedPenaltyModel = new CandidateProfitModel(labels, graph, GetEdge2MaxAllowedDistances());
            enhancedPenaltyModel.SetPlacementWeight(StrategyWeights[strategy][0]);
            enhancedPenaltyModel.SetQualityWeight(StrategyWeights[strategy][1]);
            enhancedPenaltyModel.SetDistanceWeight(StrategyWeights[strategy][4]);
            enhancedPenaltyModel.SetPenaltyWeight(StrategyWeights[strategy][3]);
            enhancedPenaltyModel.SetSolidityWeight(StrategyWeights[strategy][5]);
            enhancedPenaltyModel.SetAmbiguityWeight(StrategyWeights[strategy][6]);
            enhancedPenaltyModel.SetOverlapWeight(StrategyWeights[strategy][7]);
            enhancedPenaltyModel.SetProximityWeight(StrategyWeights[strategy][8]);
            enhancedPenaltyModel.SetBalanceWeight(StrategyWeights[strategy][9]);
            // A user-provided profit model is chained in and weighted by CustomProfitModelRatio.
            // The ProfitModel read here is still the caller's, because Label assigns the result
            // only after this returns.
            if (hasProfitModel)
            {
                enhancedPenaltyModel.SetChainedProfitModel(ProfitModel);
                enhancedPenaltyModel.SetCustomProfitRatio(customProfitModelRatio);
            }
            return enhancedPenaltyModel;
        }

        internal void NotifyLabelOverlap(LabelCandidate candidate1, LabelCandidate candidate2, double overlap)
        {
            // In every strategy except custom, ProfitModel is the CandidateProfitModel created in
            // Label, so the cast holds. In the custom strategy that model is never created.
            if (strategy != CustomStrategy)
            {
                ((CandidateProfitModel)ProfitModel).PenalizeLabelPair(candidate1, candidate2, overlap);
            }
        }

        /// <summary>
        /// Informs this labeling instance that an overlap between two label candidates has
        /// been found.
        /// </summary>
        /// <param name="candidate1">The first conflicting LabelCandidate.</param>
        /// <param name="candidate2">The second conflicting LabelCandidate.</param>
        /// <param name="edge">The conflict edge.</param>
        protected internal virtual void FoundLabelOverlap(LabelCandidate candidate1, LabelCandidate candidate2, Edge edge)
        {
            // The overlap area is stored on the conflict edge, so the handler can read it back
            // right away for NotifyLabelOverlap.
            if (strategy != CustomStrategy)
            {
                double overlap = OverlapCalculator.ComputeOverlap(candidate1.Box, candidate2.Box);
                overlapEdgeMap.SetDouble(edge, overlap);
            }
        }

        /// <summary>
        /// Informs this labeling instance that an overlap between a node an a label candidate has
        /// been found.
        /// </summary>
        /// <param name="labelCandidate">The conflicting LabelCandidate.</param>
        /// <param name="node">The conflicting node.</param>
        /// <param name="nodeBox">The node's bounding box.</param>
        protected internal virtual void FoundNodeOverlap(LabelCandidate labelCandidate, Node node,
            YRectangle nodeBox)
        {
            if (strategy != CustomStrategy)
            {
                // Overlaps with group nodes are not penalized, since labels commonly lie inside
                // group nodes.
                if (groupingSupport == null || !groupingSupport.IsGroupNode(node))
                {
                    ((CandidateProfitModel)ProfitModel).AddNodeOverlap(labelCandidate, node, nodeBox);
                }
            }
        }

        internal void NotifyOrientedNodeOverlap(LabelCandidate labelCandidate, YOrientedRectangle orientedBox, Node node, YRectangle nodeBox)
        {
            if (strategy != CustomStrategy)
            {
                if (groupingSupport == null || !groupingSupport.IsGroupNode(node))
                {
                    ((CandidateProfitModel)ProfitModel).AddOrientedOverlap(labelCandidate, orientedBox, nodeBox);
                }
            }
        }

        /// <summary>
        /// Informs this labeling instance that an overlap between a label candidate and a
        /// edge has been found.
        /// </summary>
        /// <param name="labelCandidate">The conflicting LabelCandidate.</param>
        /// <param name="edge">The conflicting edge.</param>
        /// <param name="eSegment">The overlapping segment of the edge.</param>
        protected internal virtual void FoundEdgeOverlap(LabelCandidate labelCandidate, Edge edge,
            LineSegment eSegment)
        {
            if (strategy != CustomStrategy)
            {
                ((CandidateProfitModel)ProfitModel).AddEdgeDistance(labelCandidate, edge, eSegment);
            }
        }

        internal void NotifyOrientedEdgeOverlap(LabelCandidate labelCandidate, YOrientedRectangle orientedBox, LineSegment segment)
        {
            if (strategy != CustomStrategy)
            {
                ((CandidateProfitModel)ProfitModel).AddLabelSegmentOverlap(labelCandidate, orientedBox, segment);
            }
        }

        /// <summary>
        /// Informs this labeling instance that an overlap between a label candidate and a
        /// halo has been found.
        /// </summary>
        /// <param name="labelCandidate">The conflicting LabelCandidate.</param>
        /// <param name="node">The conflicting node.</param>
        /// <param name="haloRect">The halo surrounding the node.</param>
        protected internal virtual void FoundHaloOverlap(LabelCandidate labelCandidate, Node node,
            YRectangle haloRect)
        {
            if (strategy != CustomStrategy)
            {
                // Halo shapes are axis-aligned, but the candidate may be rotated, so a real
                // intersection test is done before the penalty is added. Epsilon comes from the
                // base class.
                if (YOrientedRectangle.Intersects(labelCandidate.Box, haloRect, Epsilon))
                {
                    var profitModel = (CandidateProfitModel)ProfitModel;
                    YRectangle bounds = graph.GetBoundingBox(node);
                    profitModel.AddNodeOverlapChange(labelCandidate, node, bounds, haloRect);
                }
            }
        }

        // Abstract methods for labeling implementations.

        /// <summary>
        /// Computes a maximum independent set in the conflict graph for the given labels.
        /// </summary>
        internal abstract NodeList SolveMIS(CandidateProviderBase[] labels);

        /// <summary>
        /// Holds one connected part of the conflict graph: its candidate nodes, the conflict edges
        /// inside it, and the labels whose candidates it contains.
        /// </summary>
        internal class ConflictComponent
        {
            private NodeList nodes;
            private EdgeList edges;
            private YList labels;

            private readonly MISLabelingBase labeling;

            public ConflictComponent(MISLabelingBase labeling)
            {
                this.labeling = labeling;
                nodes = new NodeList();
                edges = new EdgeList();
                labels = new YList();
            }

            public virtual void AddNode(Node node)
            {
                nodes.Add(node);
            }

            public virtual void AddEdge(Edge edge)
            {
                edges.Add(edge);
            }

            public virtual void AddLabel(CandidateProviderBase label)
            {
                labels.Add(label);
            }

            public override string ToString()
            {
                CandidateProviderBase[] lgvalues = GetLabels();
                StringBuilder stringBuilder = new StringBuilder();
                for (int i = 0; i < lgvalues.Length; i++)
                {
                    stringBuilder.Append(lgvalues[i].ToString() + "\n");
                }
                return stringBuilder.ToString();
            }

            public virtual CandidateProviderBase[] GetLabels()
            {
                CandidateProviderBase[] array = new CandidateProviderBase[labels.Count];
                int arrayIndex = 0;
                zaldaNia.Algorithms.ICursor cursor = labels.Cursor();
                while (cursor.Ok)
                {
                    array[arrayIndex++] = (CandidateProviderBase)cursor.Current;
                    cursor.Next();
                }
                return array;
            }

            /// <summary>
            /// Label order here must match GetLabels, because both walk the same list and the
            /// solution maps IDs back through that array.
            /// </summary>
            public virtual void AssignLabelIndices()
            {
                // Update candidate id node mappings.
                int candidateID = 0;
                zaldaNia.Algorithms.ICursor cursor = labels.Cursor();
                while (cursor.Ok)
                {
                    zaldaNia.Algorithms.ICursor cursor2 = ((CandidateProviderBase)cursor.Current).GetCandidateList().Cursor();
                    while (cursor2.Ok)
                    {
                        LabelCandidate candidate = (LabelCandidate)cursor2.Current;
                        Node node = (Node)labeling.boxesToNodes[candidate];
                        labeling.nodesToID.SetInt(node, candidateID);
                        cursor2.Next();
                    }
                    candidateID++;
                    cursor.Next();
                }
            }

            /// <summary>
            /// Hiding every node also hides all incident edges. Only this component's nodes and
            /// collected edges are then unhidden, so later solves see one component at a time.
            /// </summary>
            public virtual void HideAllExceptComponent()
            {
                INodeCursor nodeCursor = labeling.conflictGraph.GetNodeCursor();
                while (nodeCursor.Ok)
                {
                    labeling.conflictGraph.Hide(nodeCursor.Node);
                    nodeCursor.Next();
                }
                INodeCursor nodeCursor2 = nodes.Nodes();
                while (nodeCursor2.Ok)
                {
                    labeling.conflictGraph.Unhide(nodeCursor2.Node);
                    nodeCursor2.Next();
                }
                IEdgeCursor edgeCursor = edges.Edges();
                while (edgeCursor.Ok)
                {
                    labeling.conflictGraph.Unhide(edgeCursor.Edge);
                    edgeCursor.Next();
                }
            }
        }

        /// <summary>
        /// Wraps a node, a halo, an edge segment or a candidate for the intersection sweep. For
        /// candidates with an enlarged box, the sweep uses the enlarged box's bounds while the
        /// candidate's own Box is still used for exact tests.
        /// </summary>
        internal class OverlapShape : IPlaneObject
        {
            internal const sbyte KindNode = 0;
            internal const sbyte KindEdge = 1;
            internal const sbyte KindLabel = 2;
            internal const sbyte KindHalo = 3;

            private LabelCandidate candidate;
            private Object owner;
            private zaldaNia.Algorithms.Geometry.IPlaneObject shape;
            private sbyte kind;
            private YOrientedRectangle orientedBox;

            internal OverlapShape(Object owner, IPlaneObject shape,
                sbyte kind)
            {
                this.owner = owner;
                this.shape = shape;
                this.kind = kind;
                candidate = null;
            }

            internal OverlapShape(Object owner, LabelCandidate candidate,
                sbyte kind)
            {
                this.owner = owner;
                this.candidate = candidate;
                shape = candidate.BoundingBox;
                this.kind = kind;
            }

            public OverlapShape(Object owner, LabelCandidate candidate,
            sbyte kind, YOrientedRectangle orientedBox)
            : this(owner, candidate, kind)
            {
                this.orientedBox = orientedBox;
                // The sweep shape is replaced by the bounds of the enlarged box, so nearby
                // elements are reported even when they don't touch the candidate itself.
                shape = orientedBox.BoundingBox;
            }

            public virtual Object GetOwnerObject()
            {
                return owner;
            }

            public virtual zaldaNia.Algorithms.Geometry.IPlaneObject GetShape()
            {
                return shape;
            }

            public virtual sbyte GetKind()
            {
                return kind;
            }

            public virtual LabelCandidate GetCandidate()
            {
                return candidate;
            }

            public virtual YRectangle BoundingBox
            {
                get { return shape.BoundingBox; }
            }

            public virtual YOrientedRectangle GetOrientedBox()
            {
                return this.orientedBox;
            }
        }
        internal class OverlapHandler : IntersectionAlgorithm.IIntersectionHandler
        {
            private readonly AbortHandler abortHandler;

            private readonly MISLabelingBase labeling;

            public OverlapHandler(MISLabelingBase labeling)
            {
                this.labeling = labeling;
                abortHandler = AbortHandler.GetFromGraph(this.labeling.graph);
            }

            public virtual void CheckIntersection(Object first, Object second)
            {
                abortHandler.Check();
                OverlapShape firstShape = (OverlapShape)first;
                OverlapShape secondShape = (OverlapShape)second;

                OverlapShape labelShape = null;
                OverlapShape otherShape = null;
                // Pairs with no label shape, such as node-edge, are ignored. If both shapes are
                // labels, the first one is treated as the label.
                if (firstShape.GetKind() == OverlapShape.KindLabel)
                {
                    labelShape = firstShape;
                    otherShape = secondShape;
                }
                else if (secondShape.GetKind() == OverlapShape.KindLabel)
                {
                    labelShape = secondShape;
                    otherShape = firstShape;
                }
                if (labelShape != null)
                {
                    LabelCandidate candidate = labelShape.GetCandidate();
                    if (otherShape.GetKind() == OverlapShape.KindNode)
                    {
                        // A node label does not conflict with its own node. Labels with a null
                        // owner are skipped entirely.
                        if (labelShape.GetOwnerObject() != null && labelShape.GetOwnerObject() != otherShape.GetOwnerObject())
                        {
                            YRectangle nodeBox = otherShape.BoundingBox;
                            // The candidate may be rotated while the sweep used bounding boxes, so
                            // the exact test decides between a real overlap and a nearby ambiguity
                            // that only the enlarged box hit.
                            if (YOrientedRectangle.Intersects(candidate.Box, nodeBox, 0.001))
                            {
                                labeling.FoundNodeOverlap(candidate,
                                    (Node)otherShape.GetOwnerObject(), nodeBox);
                            }
                            else if (labeling.reduceAmbiguity && labelShape.GetOrientedBox() != null)
                            {
                                labeling.NotifyOrientedNodeOverlap(candidate, labelShape.GetOrientedBox(), (Node)otherShape.GetOwnerObject(), nodeBox);
                            }
                        }
                    }
                    else if (otherShape.GetKind() == OverlapShape.KindHalo)
                    {
                        if (labelShape.GetOwnerObject() != null && labelShape.GetOwnerObject() != otherShape.GetOwnerObject())
                        {
                            labeling.FoundHaloOverlap(candidate,
                                (Node)otherShape.GetOwnerObject(), otherShape.BoundingBox);
                        }
                    }
                    else if (otherShape.GetKind() == OverlapShape.KindLabel)
                    {
                        LabelCandidate otherCandidate = otherShape.GetCandidate();
                        Node node = (Node)labeling.boxesToNodes[candidate];
                        Node otherNode = (Node)labeling.boxesToNodes[otherCandidate];
                        int? id = (int?)labeling.nodesToID.Get(node);
                        int? otherId = (int?)labeling.nodesToID.Get(otherNode);
                        // Candidates of the same label are never connected: choosing one candidate
                        // per label is handled elsewhere, and an edge here would just duplicate
                        // that rule.
                        if (!id.Equals(otherId))
                        {
                            Edge edge = labeling.conflictGraph.CreateEdge(node, otherNode);
                            labeling.FoundLabelOverlap(candidate, otherCandidate, edge);
                            // Overlaps between labels that share an owner create a conflict edge
                            // but are not penalized in the profit model.
                            if (otherShape.GetOwnerObject() != labelShape.GetOwnerObject())
                            {
                                double overlap = labeling.overlapEdgeMap.GetDouble(edge);
                                labeling.NotifyLabelOverlap(candidate, otherCandidate, overlap);
                            }
                        }
                    }
                    else
                    {
                        // The only kind left is an edge segment. An edge label still conflicts
                        // with its own edge's segments when the box actually intersects them.
                        Edge edge = (Edge)otherShape.GetOwnerObject();
                        LineSegment segment = (LineSegment)otherShape.GetShape();
                        if (YOrientedRectangle.Intersects(candidate.Box, segment, 0.001))
                        {
                            labeling.FoundEdgeOverlap(candidate, edge, segment);
                        }
                        else if (labeling.reduceAmbiguity && otherShape.GetOwnerObject() != labelShape.GetOwnerObject() && labelShape.GetOrientedBox() != null)
                        {
                            labeling.NotifyOrientedEdgeOverlap(candidate, labelShape.GetOrientedBox(), segment);
                        }
                    }
                }
            }
        }
    }
}
