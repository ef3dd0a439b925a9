using System;
using System.Linq;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout;
using zaldaNia.Layout.Grouping;

namespace zaldaNia.Layout.Orthogonal
{
    /// <summary>
    /// This orthogonal graph layout style draws the graph orthogonal to a node-grid. 
    ///<para>
    /// To exploit the orthogonal look, all edges will be polygonal paths with horizontal and vertical segments.
    /// </para>
    /// </summary>
    public class OrthogonalLayout : MultiStageLayout
    {
        private static readonly EdgeDpKey<object> incrementalEdgesKey = new EdgeDpKey<object>(typeof(OrthogonalLayout), "IncrementalEdgeDpKey");
        private static readonly NodeDpKey<object> incrementalNodesKey = new NodeDpKey<object>(typeof(OrthogonalLayout), "IncrementalNodesDpKey");

        /// <summary>
        /// Key that is used to register an <see cref="EdgeLayoutDescriptor"/> as an edge data provider associated edge-wise.
        /// </summary>
        /// <remarks>
        /// If this key is registered as an edge data provider while this layout stage is executed,
        /// the algorithm considers edge-individual spacing-, offset- and direction- restrictions as specified by
        /// the registered <see cref="EdgeLayoutDescriptor"/> instances.
        /// </remarks>
        public static readonly EdgeDpKey<EdgeLayoutDescriptor> EdgeLayoutDescriptorDpKey = new EdgeDpKey<EdgeLayoutDescriptor>(typeof(OrthogonalLayout), "EdgeLayoutDescriptorDpKey");

        /// <summary>
        /// Key that is used to register an boolean as edge data provider.
        /// </summary>
        /// <remarks>
        /// If this key is registered as an edge data provider while this layout stage is executed,
        /// the algorithm considers an individual direction restriction for each connecting edge.
        /// </remarks>
        public static readonly EdgeDpKey<bool> DirectedEdgeDpKey = new EdgeDpKey<bool>(typeof(OrthogonalLayout), "DirectedEdgeDpKey");

        /// <summary>
        /// Key that is used to register an directedness-value for each directed edge as edge data provider.
        /// </summary>
        /// <remarks>
        /// If this key is registered as an edge data provider while this layout stage is executed, the values of this provider are
        /// used for specifying an individual directedness for each edge.
        /// </remarks>
        public static readonly EdgeDpKey<double> EdgeDirectednessDpKey = new EdgeDpKey<double>(typeof(OrthogonalLayout), "EdgeDirectednessDpKey");

        /// <summary>
        /// Key that is used to register a crossing cost for each edge path as edge data provider.
        /// </summary>
        /// <remarks>
        /// If this key is registered as an edge data provider while this layout stage is executed, the values of this provider are
        /// used for calculations of a specified crossing cost for each edge.
        /// </remarks>
        public static readonly EdgeDpKey<double> EdgeCrossingCostDpKey = new EdgeDpKey<double>(typeof(OrthogonalLayout), "EdgeCrossingCostDpKey");

        /// <summary>
        /// Key that is used to register bend cost for each edge path as edge data provider.
        /// </summary>
        /// <remarks>
        /// If this key is registered as an edge data provider while this layout stage is executed, the values of this provider are
        /// used for calculations of a specified bend cost for each edge.
        /// </remarks>
        public static readonly EdgeDpKey<double> EdgeBendCostDpKey = new EdgeDpKey<double>(typeof(OrthogonalLayout), "EdgeBendCostDpKey");

        private int layoutStyle;

        private long maximumDuration = long.MaxValue;

        /// <summary>
        /// With this option you are allowed to set a maximum duration (in milliseconds) for the layout.
        /// </summary>
        /// <remarks>
        /// If the maximum duration is zero, or small for large graphs, the optional optimization steps are skipped.
        /// </remarks>
        public virtual long MaximumDuration
        {
            get
            {
                return maximumDuration;
            }
            set
            {
                if (value < 0)
                {
                    throw new ArgumentException("Negative maximum duration");
                }
                maximumDuration = value;
            }
        }

        private int gridSpacing = 25;

        /// <summary>
        /// Specifies the initial distance between the grid lines.
        /// </summary>
        /// <remarks>
        /// This option specifies the initial grid spacing between all horizontal and all vertical grid
        /// lines.
        /// </remarks>
        public virtual int GridSpacing
        {
            get
            {
                return gridSpacing;
            }
            set
            {
                if (value < 1)
                {
                    throw new System.ArgumentException("Illegal value for grid size: " + value);
                }
                gridSpacing = value;
            }
        }

        private bool layoutStyleModified;

        /// <summary>
        /// Specifies whether the router should use a uniform or a box-shaped bend layout.
        /// </summary>
        /// <remarks>
        /// The edgeRouter uses a uniform grid layout by default, i.e. the route of all segments are restricted to integer multiple grid spacings.
        /// If set to <see cref="zaldaNia.Layout.Orthogonal.LayoutStyle.Mixed"/>, the route of the first segment and the last segment of each edge is shortened (i.e. not restricted to a multiple of 
        /// grid spacings). 
        /// </remarks>
        /// <seealso cref="LayoutStyle"/>
        public virtual LayoutStyle LayoutStyle
        {
            get
            {
                return (LayoutStyle)(sbyte)layoutStyle;
            }
            set
            {
                // The modified flag is reset on every assignment, even when the value is then
                // rejected.
                layoutStyleModified = false;
                if (value != default(LayoutStyle) && value != LayoutStyle.Uniform && value != LayoutStyle.Box && value != LayoutStyle.Mixed && value != LayoutStyle.FixedMixed && value != LayoutStyle.FixedBox)
                {
                    throw new System.ArgumentException("Illegal value for layout style: " + (sbyte)value);
                }
                layoutStyle = (sbyte)value;
            }
        }

        private bool edgeLengthReduction = true;

        /// <summary>
        /// Specifies whether edge length shall be reduced by moving complete edge segments within the specified grid system.
        /// </summary>
        /// <remarks>
        /// To reduce the running time you should switch this option off, if your focus does not lay on short edge lengths.
        /// </remarks>
        public virtual bool EdgeLengthReduction
        {
            get
            {
                return edgeLengthReduction;
            }
            set
            {
                edgeLengthReduction = value;
            }
        }

        private bool crossingReduction = true;

        /// <summary>
        /// Specifies whether the edgeRouter use the node sequence information in the initial drawing as input.
        /// </summary>
        public virtual bool FromSketchMode
        {
            get
            {
                return fromSketchMode;
            }
            set
            {
                fromSketchMode = value;
            }
        }

        private bool randomization = true;

        public virtual bool Randomization
        {
            get
            {
                return randomization;
            }
            set
            {
                randomization = value;
            }
        }

        private bool alignDegreeOneNodes;

        /// <summary>
        /// Specifies whether all nodes of degree 1 should be place relative to their adjacent node.
        /// </summary>
        public virtual bool AlignDegreeOneNodes
        {
            get
            {
                return alignDegreeOneNodes;
            }
            set
            {
                alignDegreeOneNodes = value;
            }
        }

        private bool fromSketchMode;
        private bool faceMaximization;

        /// <summary>
        /// Specifies whether large faces of the orthogonal layout shall be maximized in size or if short edge paths are of higher
        /// weight.
        /// </summary>
        /// <seealso cref="LayoutStyle"/>
        public virtual bool FaceMaximization
        {
            get
            {
                return faceMaximization;
            }
            set
            {
                faceMaximization = value;
            }
        }

        /// <summary>
        /// The edge router tries to prevent as many edge crossings as necessary.
        /// </summary>
        public virtual bool CrossingReduction
        {
            get
            {
                return crossingReduction;
            }
            set
            {
                crossingReduction = value;
            }
        }

        private bool uniformPortAssignment;

        /// <summary>
        /// Specifies whether the port assignment should place all edges on the same side of a node in equidistant way.
        /// </summary>
        public virtual bool UniformPortAssignment
        {
            get
            {
                return uniformPortAssignment;
            }
            set
            {
                uniformPortAssignment = value;
            }
        }

        private bool preferParallelRoutes = true;

        /// <summary>
        /// Optimizes the length of parallel edge paths.
        /// </summary>
        /// <remarks>
        /// Edges that have identical sources and targets are called parallel edges. This kind of edge shall have similar routes.
        /// </remarks>
        public virtual bool PreferParallelRoutes
        {
            get
            {
                return preferParallelRoutes;
            }
            set
            {
                preferParallelRoutes = value;
            }
        }

        // TREE OPTIONS

        private bool useEdgeRotation;

        private sbyte treeStyle;
        private int treeSize = 3;

        /// <summary>
        /// Which specialized tree layout algorithm to use.
        /// </summary>
        public virtual TreeLayoutStyle TreeStyle
        {
            get
            {
                return (TreeLayoutStyle)treeStyle;
            }
            set
            {
                if (value != TreeLayoutStyle.None && value != TreeLayoutStyle.Default && value != TreeLayoutStyle.Integrated && value != TreeLayoutStyle.Compact && value != TreeLayoutStyle.AspectRatio)
                {
                    throw new System.ArgumentException("Unknown tree style specified");
                }
                treeStyle = (sbyte)value;
            }
        }

        /// <summary>
        /// Determines the minimum tree structure to be handled by the tree layout algorithm.
        /// </summary>
        public virtual int TreeSize
        {
            get
            {
                return treeSize;
            }
            set
            {
                if (value < 3)
                {
                    throw new ArgumentException("Minimum subtree size must be at least 3");
                }
                treeSize = value;

            }
        }

        private sbyte treeOrientation = (sbyte)SubstructureOrientation.AutoDetect;
        /// <summary>
        /// Overrides the tree layout node flow direction.
        /// </summary>
        public virtual SubstructureOrientation TreeOrientation
        {
            get
            {
                return (SubstructureOrientation)treeOrientation;
            }
            set
            {
                switch (value)
                {
                    case SubstructureOrientation.TopToBottom:
                    case SubstructureOrientation.BottomToTop:
                    case SubstructureOrientation.LeftToRight:
                    case SubstructureOrientation.RightToLeft:
                    case SubstructureOrientation.AutoDetect:
                        break;
                    default:
                        throw new ArgumentException("Illegal tree layout orientation.");
                }
                treeOrientation = (sbyte)value;
            }
        }

        // CHAIN OPTIONS

        private sbyte chainStyle;

        private int chainSize = 4;

        /// <summary>
        /// Determines how to treat chain substructures.
        /// </summary>
        public virtual ChainLayoutStyle ChainStyle
        {
            get
            {
                return (ChainLayoutStyle)chainStyle;
            }
            set
            {
                if (value != ChainLayoutStyle.Straight && value != ChainLayoutStyle.WrappedWithNodesAtTurns && value != ChainLayoutStyle.WrappedWithBendsAtTurns && value != ChainLayoutStyle.None)
                {
                    throw new ArgumentException("Unknown chain style");
                }
                chainStyle = (sbyte)value;
            }
        }

        /// <summary>
        /// Determines the number of nodes from where to start to handle chains as a whole.
        /// </summary>
        public virtual int ChainSize
        {
            get
            {
                return chainSize;
            }
            set
            {
                if (value < 2)
                {
                    throw new ArgumentException("Chain size (number of nodes) must at least be 2");
                }
                chainSize = value;
            }
        }

        // CYCLE OPTIONS

        private sbyte cycleStyle;

        private int cycleSize = 4;

        /// <summary>
        /// Whether to handle simple cycles in the graph specially.
        /// </summary>
        public virtual CycleLayoutStyle CycleStyle
        {
            get
            {
                return (CycleLayoutStyle)cycleStyle;
            }
            set
            {
                if (value != CycleLayoutStyle.CircularWithBendsAtCorners && value != CycleLayoutStyle.CircularWithNodesAtCorners && value != CycleLayoutStyle.None)
                {
                    throw new ArgumentException("Unknown cycle style specified");
                }
                cycleStyle = (sbyte)value;
            }
        }

        /// <summary>
        /// Determines the minimum number of nodes to handle cycles specially if so requested.
        /// </summary>
        public virtual int CycleSize
        {
            get
            {
                return cycleSize;
            }
            set
            {
                if (value < 4)
                {
                    throw new ArgumentException("Minimum cycle size must be at least 4");
                }
                cycleSize = value;
            }
        }

        private bool optimizePerceivedBends = true;

        /// <summary>
        /// Specifies whether the algorithm should try to optimize the number of bends.
        /// </summary>
        public virtual bool OptimizePerceivedBends
        {
            get
            {
                return optimizePerceivedBends;
            }
            set
            {
                optimizePerceivedBends = value;
            }
        }

        protected virtual EdgeLayoutDescriptor CreateEdgeLayoutDescriptor()
        {
            return new EdgeLayoutDescriptor();
        }

        private EdgeLayoutDescriptor edgeLayoutDescriptor;

        /// <summary>
        /// Specifies individual edge spacings, edge offsets and directional edge restrictions.
        /// </summary>
        public virtual EdgeLayoutDescriptor EdgeLayoutDescriptor
        {
            get
            {
                if (edgeLayoutDescriptor == null)
                {
                    edgeLayoutDescriptor = CreateEdgeLayoutDescriptor();
                }
                return edgeLayoutDescriptor;
            }
            set
            {
                if (value == null) throw new System.ArgumentException();
                edgeLayoutDescriptor = value;
            }
        }

        /// <summary>
        /// Specifies whether the edgeRouter should consider node labels during edge and label layout.
        /// </summary>
        /// <exception cref="InvalidOperationException">if there is no LabelLayoutTranslator
        /// registered and this option is <code>true</code>.</exception>
        public virtual bool ConsiderNodeLabels
        {
            get
            {
                if (!LabelingEnabled)
                {
                    return false;
                }
                var label = Labeling;
                if (label is LabelLayoutTranslator)
                {
                    return ((LabelLayoutTranslator)label).TranslateNodeLabels;
                }
                if (considerNodeLabels) throw new InvalidOperationException("No LabelLayoutTranslator registered");
                return false;
            }
            set
            {
                // Reapplying the edge labeling setting rebuilds the translator and labeling state
                // from both flags, so this setter depends on that one.
                considerNodeLabels = value;
                IntegratedEdgeLabeling = integratedEdgeLabeling;
            }
        }

        /// <summary>
        /// Specifies whether the edgeRouter should consider edge labels during edge and label layout.
        /// </summary>
        /// <exception cref="InvalidOperationException">if there is no LabelLayoutTranslator
        /// registered and this option is <code>true</code>.</exception>
        public virtual bool IntegratedEdgeLabeling
        {
            get
            {
                if (!LabelingEnabled)
                {
                    return false;
                }
                var label = Labeling;
                if (label is LabelLayoutTranslator)
                {
                    return ((LabelLayoutTranslator)label).TranslateEdgeLabels && ((LabelLayoutTranslator)label).WriteBackEdgeLabels;
                }
                if (integratedEdgeLabeling) throw new InvalidOperationException("No LabelLayoutTranslator registered");
                return false;
            }
            set
            {
                integratedEdgeLabeling = value;
                // When both label flags are false, labeling is turned off and the translator is
                // left untouched. Otherwise the stored translator is installed and all of its
                // flags are overwritten.
                if (!integratedEdgeLabeling && !considerNodeLabels)
                {
                    LabelingEnabled = false;
                    return;
                }
                Labeling = labelLayoutTranslator;
                var label = Labeling;
                if (!(label is LabelLayoutTranslator))
                    throw new InvalidOperationException("No LabelLayoutTranslator registered");
                ((LabelLayoutTranslator)label).TranslateEdgeLabels = integratedEdgeLabeling;
                ((LabelLayoutTranslator)label).WriteBackEdgeLabels = integratedEdgeLabeling;
                ((LabelLayoutTranslator)label).TranslateNodeLabels = considerNodeLabels;
                LabelingEnabled = true;
            }
        }

        private bool integratedEdgeLabeling;
        private bool considerNodeLabels;

        private ILayoutStage labelLayoutTranslator = new LabelLayoutTranslator();

        /// <summary>
        /// Initializes a new instance of the OrthogonalLayout class.
        /// </summary>
        public OrthogonalLayout()
        {
            HideGroupsStageEnabled = false;
            ParallelEdgeRouterEnabled = false;
            SelfLoopRouterEnabled = false;
            var s = HideGroupsStage;
            if (s is zaldaNia.Layout.Grouping.HideGroupsStage)
                ((zaldaNia.Layout.Grouping.HideGroupsStage)s).HidingEmptyGroupNodes = false;
            OrientationLayout = new OrientationLayout { ConsiderEdgeLabels = false };
        }

        ///<inheritdoc/>
        public override bool ComponentLayoutEnabled
        {
            set
            {
                base.ComponentLayoutEnabled = value;
            }
        }

        ///<inheritdoc/>
        public override bool HideGroupsStageEnabled
        {
            set
            {
                base.HideGroupsStageEnabled = value;
            }
        }

        ///<inheritdoc/>
        public override bool OrientationLayoutEnabled
        {
            set
            {
                base.OrientationLayoutEnabled = value;
            }
        }

        ///<inheritdoc/>
        public override void ApplyLayoutCore(LayoutGraph graph)
        {
            // Any edge flagged directed by the composite key sends the whole graph to the
            // composite fallback at the end of this method, even when only one edge is directed.
            var dp = graph.GetDataProvider(CompositeOrthogonalLayout.DirectedEdgeKey);
            bool hasDirectedEdges = dp != null && graph.Edges.Any(edge => dp.GetBool(edge));

            IDataProvider groupDp = graph.GetDataProvider(GroupingKeys.GroupDpKey);
            // Grouped graphs take a separate pipeline and return early; a graph with a single node
            // skips it even when that node is a group. Crossing reduction is passed on only as a
            // quality value, 1 when enabled and 0.4 otherwise.
            if (groupDp != null && graph.Nodes.Any(node => groupDp.GetBool(node)) && graph.NodeCount > 1)
            {
                OrthogonalLayoutPipeline layouter = new OrthogonalLayoutPipeline();
                layouter.AlignDegreeOneNodes = AlignDegreeOneNodes;
                layouter.ConsiderNodeLabels = ConsiderNodeLabels;
                layouter.EdgeLengthReduction = EdgeLengthReduction;
                layouter.GridSpacing = GridSpacing;
                layouter.IntegratedEdgeLabeling = IntegratedEdgeLabeling;
                layouter.EdgeDescriptor = EdgeLayoutDescriptor;
                layouter.OptimizePerceivedBends = OptimizePerceivedBends;
                layouter.Quality = CrossingReduction ? 1d : 0.4;
                layouter.PreferParallelRoutes = PreferParallelRoutes;
                layouter.MaximumDuration = MaximumDuration;
                layouter.ApplyLayoutCore(graph);
                return;
            }
            // The staged path below runs only when no edge is directed and no edge carries a
            // source or target port group id; every other case ends in the composite layout at the
            // end of this method.
            if (!hasDirectedEdges && !HasSameSourceTarget(graph))
            {
                // The caller's descriptor provider is saved here so that it can be registered
                // again after the layout. Until then a temporary edge map stands in for it under
                // the same key.
                IDataProvider edgeLayoutDescriptorDp = graph.GetDataProvider(EdgeLayoutDescriptorDpKey);

                // This map is filled only when the caller registered descriptors; otherwise it
                // stays empty. It is disposed at the end of this branch, so no stage may keep it
                // after the layout returns.
                IEdgeMap dphardEdgeWidthMap = graph.CreateEdgeMap();
                graph.AddDataProvider(EdgeLayoutDescriptorDpKey, dphardEdgeWidthMap);
                if (edgeLayoutDescriptorDp != null)
                {
                    IEdgeCursor ec = graph.GetEdgeCursor();
                    while (ec.Ok)
                    {
                        dphardEdgeWidthMap.Set(ec.Edge, edgeLayoutDescriptorDp.Get(ec.Edge));
                        ec.Next();
                    }
                }

                // The raw stored style values 0 and 1 count as uniform, that is the default value
                // and whatever Uniform is stored as. Chains, trees, cycles, parallel routes,
                // labels and box assignment are all gated on this flag.
                bool doUniformLayout = layoutStyle == (int) LayoutStyle.Normal || layoutStyle == (int) LayoutStyle.Uniform;

                OrthogonalStageLayout coreLayouter = new OrthogonalStageLayout();
                coreLayouter.GridSpacing = gridSpacing;
                coreLayouter.TimeLimit = maximumDuration;
                coreLayouter.ParallelEdgeMerging = AlignDegreeOneNodes;
                coreLayouter.DefaultEdgeDescriptor = EdgeLayoutDescriptor;
                // Edge straightening needs a uniform style, uniform port assignment and no sketch
                // mode, all three at once.
                coreLayouter.EdgeStraighteningEnabled = doUniformLayout && uniformPortAssignment && !fromSketchMode;

                IEdgeMap edgeMap = null;
                INodeMap nodeMap = null;
                IResettable primaryRouter = null;
                IOwnedItem secondaryRouter = null;
                IPropertyHolder tertiaryRouter = null;
                IItemCollection preprocessor = null;
                // The optimization flags are copied to locals so that a tight time limit can
                // switch them off for this run only, without changing the configured properties.
                bool reduceEdgeLength = edgeLengthReduction;
                bool randomize = randomization;
                bool reduceCrossings = crossingReduction;
                bool optimizeBends = optimizePerceivedBends;
                if (maximumDuration < long.MaxValue)
                {
                    // too little time for the optional optimization steps
                    if (maximumDuration == 0L || (graph.EdgeCount > 1000 && maximumDuration < 10000L))
                    {
                        reduceEdgeLength = false;
                        randomize = false;
                        reduceCrossings = false;
                        optimizeBends = false;
                    }
                }

                // chains
                if (doUniformLayout && !fromSketchMode && ChainStyle != ChainLayoutStyle.None)
                {
                    // The chain stage reads the same cycle settings as the ring stage. It is also
                    // handed to the tree stage below, so it has to be created before that stage.
                    ChainContractor chainStage = new ChainContractor(ChainStyle, ChainSize);
                    chainStage.EdgeLayoutMap = dphardEdgeWidthMap;
                    chainStage.CycleLayoutStyle = CycleStyle;
                    chainStage.CycleMinLength = CycleSize;
                    coreLayouter.GroupLayouter = chainStage;
                }
                else
                {
                    coreLayouter.GroupLayouter = null;
                }

                // trees
                if (doUniformLayout && !fromSketchMode && TreeStyle != TreeLayoutStyle.None)
                {
                    // The tree stage receives the chain stage, or null, so this call depends on
                    // the chain block above having already run.
                    TreeLayoutBase treeStage = CreateIntegratedTreeStage(OrientationLayout, coreLayouter.GroupLayouter);
                    treeStage.EdgeWeights = dphardEdgeWidthMap;
                    coreLayouter.TreeLayouter = treeStage;
                }
                else
                {
                    coreLayouter.TreeLayouter = null;
                }

                // rings
                if (doUniformLayout && !fromSketchMode && CycleStyle != CycleLayoutStyle.None)
                {
                    coreLayouter.PortLayouter = new CycleLayoutStage(CycleStyle, CycleSize);
                }
                else
                {
                    coreLayouter.PortLayouter = null;
                }

                OrthogonalParallelEdgeRouter compactionStage = null;
                // The parallel edge router routes the graph right here, before the core layout
                // runs. Its results are later read by the label stage, the edge director and the
                // box stage, and are applied after the layout.
                if (doUniformLayout && !fromSketchMode && PreferParallelRoutes)
                {
                    compactionStage = new OrthogonalParallelEdgeRouter();
                    compactionStage.EdgeOrder = dphardEdgeWidthMap;
                    compactionStage.Route(graph);
                    coreLayouter.PathRefiner = compactionStage;
                }

                if (doUniformLayout)
                {
                    BendHandler labelStage = new BendHandler();
                    if (compactionStage != null)
                    {
                        // Label positions come from the parallel edge router only when that router
                        // exists; otherwise the label stage starts without them.
                        labelStage.SetLabelPositions(compactionStage.LabelPositions);
                    }
                    coreLayouter.LabelLayouter = labelStage;
                }

                // Sketch mode copies the incremental node and edge marks into temporary maps.
                // These maps are disposed after the layout, so they must be created before the
                // primary router uses them.
                if (fromSketchMode)
                {
                    edgeMap = graph.CreateEdgeMap();
                    nodeMap = graph.CreateNodeMap();
                    CopySelectedLayoutDescriptors(graph, nodeMap, edgeMap);

                    EdgeCostProvider ccheckStage = new EdgeCostProvider();
                    ccheckStage.SetIncrementalEdges(edgeMap);
                    ccheckStage.SetIncrementalNodes(nodeMap);
                    primaryRouter = ccheckStage;
                    if (doUniformLayout)
                    {
                        // The grid is kept only for uniform styles.
                        ccheckStage.SetKeepGrid(true);
                    }
                    else
                    {
                        ccheckStage.SetKeepGrid(false);
                    }
                }
                else
                {
                    PlanarSolver solver = new PlanarSolver();
                    // A budget of -1 is set together with the optimization switches. Fallback and
                    // postprocessing are exact opposites, both driven by face maximization.
                    solver.SetBudget(-1);
                    solver.SetUseFallback(!faceMaximization);
                    solver.SetUseHeuristic(randomize);
                    solver.SetUseInsertion(reduceCrossings);
                    solver.SetUsePostprocessing(faceMaximization);
                    primaryRouter = solver;
                }

                if (doUniformLayout)
                {
                    if (fromSketchMode)
                    {
                        PortAssignmentLayout incStage = new PortAssignmentLayout();
                        incStage.SetEdgeFilter(edgeMap);
                        secondaryRouter = incStage;
                    }
                    else
                    {
                        OrthogonalEdgeDirector director = new OrthogonalEdgeDirector();
                        director.EdgeWeighting(compactionStage);
                        // With no parallel edge router, the director receives null as its edge
                        // weighting.
                        director.SetAdjustDegreeOneNodes(uniformPortAssignment);
                        director.SetApplyPostProcessing(optimizeBends);
                        director.SetCompactionEnabled(reduceEdgeLength);
                        secondaryRouter = director;
                    }
                }
                else
                {
                    EdgeSequenceBuilder sequenceBuilder = new EdgeSequenceBuilder();
                    sequenceBuilder.SetUseEdgeLabels(optimizeBends);
                    secondaryRouter = sequenceBuilder;
                }

                if (doUniformLayout)
                {
                    BoxAssignmentStage boxStage = new BoxAssignmentStage();
                    boxStage.SetUniformPorts(uniformPortAssignment);
                    // A constant node spacing of 5 is registered for the box stage. It is removed
                    // again right after the core layout, so it must not be used after that point.
                    graph.AddDataProvider(BoxAssignmentStage.NodeSpacingDpKey, DataProviders.CreateConstantDataProvider((object)5));
                    // Only the raw styles 1 and 0 set a mode. Edge rotation then overrides the
                    // mode with 3 and adds a post pass.
                    switch (layoutStyle)
                    {
                        case (int) LayoutStyle.Uniform:
                            boxStage.SetMode(1);
                            break;
                        case (int) LayoutStyle.Normal:
                            boxStage.SetMode(0);
                            break;
                    }
                    if (useEdgeRotation)
                    {
                        boxStage.SetMode(3);
                        boxStage.SetPostPass(new EdgeRotationPass());
                    }
                    boxStage.SetParallelRouter(compactionStage);
                    boxStage.SetCompactionLevel(2);
                    boxStage.SetRandomization(randomize);
                    // Edge length reduction selects level 2 here and level 3 otherwise. The
                    // spacing and edge layout branches below follow the same 2/3 rule.
                    if (reduceEdgeLength)
                    {
                        boxStage.SetOptimizationLevel(2);
                    }
                    else
                    {
                        boxStage.SetOptimizationLevel(3);
                    }
                    tertiaryRouter = boxStage;
                }
                else if (LayoutStyle == LayoutStyle.Box || LayoutStyle == LayoutStyle.Mixed)
                {
                    NodeSpacingStage spacingStage = new NodeSpacingStage();
                    spacingStage.SetStyleMode(0);
                    if (reduceEdgeLength)
                    {
                        spacingStage.SetPassCount(2);
                    }
                    else
                    {
                        spacingStage.SetPassCount(3);
                    }
                    spacingStage.SetBalanceMode(0);
                    tertiaryRouter = spacingStage;
                }
                else if (LayoutStyle == LayoutStyle.FixedBox || LayoutStyle == LayoutStyle.FixedMixed)
                {
                    OrthogonalEdgeLayout edgeLayout = new OrthogonalEdgeLayout();
                    edgeLayout.Style = 0;
                    if (reduceEdgeLength)
                    {
                        edgeLayout.Depth = 2;
                    }
                    else
                    {
                        edgeLayout.Depth = 3;
                    }
                    tertiaryRouter = edgeLayout;
                }

                // The preprocessor is chosen only for the Box, Mixed, FixedBox and FixedMixed
                // styles; uniform styles leave it null.
                if (LayoutStyle == LayoutStyle.Box || LayoutStyle == LayoutStyle.Mixed)
                {
                    DegreeReducer reducer = new DegreeReducer();
                    if (LayoutStyle == LayoutStyle.Mixed)
                    {
                        reducer.SetMode(DegreeReducer.CenterMode);
                    }
                    else
                    {
                        reducer.SetMode(DegreeReducer.BoundingBoxMode);
                    }
                    preprocessor = reducer;
                }
                else if (LayoutStyle == LayoutStyle.FixedBox || LayoutStyle == LayoutStyle.FixedMixed)
                {
                    FixedSizeDegreeReducer reducer = new FixedSizeDegreeReducer();
                    if (LayoutStyle == LayoutStyle.FixedMixed)
                    {
                        reducer.SetMode(FixedSizeDegreeReducer.ModeNodeBoxes);
                    }
                    else
                    {
                        reducer.SetMode(FixedSizeDegreeReducer.ModeEdgePaths);
                    }
                    preprocessor = reducer;
                }

                // apply all stages

                coreLayouter.PrimaryRouter = primaryRouter;
                coreLayouter.SecondaryRouter = secondaryRouter;
                coreLayouter.TertiaryRouter = tertiaryRouter;
                coreLayouter.Preprocessor = preprocessor;

                if (!doUniformLayout)
                {
                    coreLayouter.IsSmoothing = false;
                }

                if (doUniformLayout)
                {
                    coreLayouter.LabelsEnabled = graph.GetDataProvider(LabelLayoutKeys.EdgeLabelLayoutDpKey) != null;
                }
                else
                {
                    coreLayouter.LabelsEnabled = false;
                }

                // Node label postprocessing runs only when node labels are registered and the
                // stored style is 0.
                coreLayouter.PostProcessingEnabled = graph.GetDataProvider(LabelLayoutKeys.NodeLabelLayoutDpKey) != null
                    && layoutStyle == (int) LayoutStyle.Normal;

                // call layouters and stages

                coreLayouter.DisableAllStages();
                coreLayouter.ApplyLayout(graph);

                if (fromSketchMode)
                {
                    graph.DisposeEdgeMap(edgeMap);
                    graph.DisposeNodeMap(nodeMap);
                }
                if (doUniformLayout)
                {
                    graph.RemoveDataProvider(BoxAssignmentStage.NodeSpacingDpKey);
                }
                // Collinear bends are removed after the core layout, and before the parallel
                // bundles and label overlaps are applied.
                RemoveCollinearBendsStage remover = new RemoveCollinearBendsStage();
                remover.ApplyLayout(graph);

                if (compactionStage != null)
                {
                    compactionStage.ApplyBundles(graph);
                    compactionStage.ResolveLabelOverlaps(graph);
                }
                // The caller's provider is restored before the temporary map is disposed, so the
                // key never points at a disposed map. If the caller had none, the key is removed.
                if (edgeLayoutDescriptorDp != null)
                {
                    graph.AddDataProvider(EdgeLayoutDescriptorDpKey, edgeLayoutDescriptorDp);
                }
                else
                {
                    graph.RemoveDataProvider(EdgeLayoutDescriptorDpKey);
                }
                graph.DisposeEdgeMap(dphardEdgeWidthMap);
                return;
            }

            // This is the fallback for directed edges and port groups. Several properties are
            // passed to settings with different names, for example alignment of degree-one nodes
            // goes to forced edge routing.
            CompositeOrthogonalLayout layouter2 = new CompositeOrthogonalLayout();
            layouter2.ForceEdgeRouting = AlignDegreeOneNodes;
            layouter2.NodeLabelingEnabled = ConsiderNodeLabels;
            layouter2.PreferFastRouting = EdgeLengthReduction;
            layouter2.GridSize = GridSpacing;
            layouter2.EdgeLabelingEnabled = IntegratedEdgeLabeling;
            layouter2.DisableAdvancedStages = FromSketchMode;
            layouter2.DefaultEdgeLayout = EdgeLayoutDescriptor;
            layouter2.PreserveLabelPositions = OptimizePerceivedBends;
            layouter2.TreeStyle = TreeStyle;
            layouter2.SubstructureLayoutOrientation = TreeOrientation;
            layouter2.MinimumSubtreeSize = TreeSize;
            layouter2.ChainStyle = ChainStyle;
            layouter2.ChainSize = ChainSize;
            layouter2.CycleStyle = CycleStyle;
            layouter2.MinimumCycleSize = CycleSize;
            layouter2.SimplifyBends = PreferParallelRoutes;
            layouter2.MaximumDuration = MaximumDuration;
            layouter2.ApplyLayoutCore(graph);
        }

        ///<inheritdoc/>
        public override void ApplyLayout(LayoutGraph graph)
        {
            // Graphs with groups temporarily replace the self-loop router and the component
            // layout. The replacements are restored after the base layout, but only the ones that
            // were saved.
            var groupDp = graph.GetDataProvider(GroupingKeys.GroupDpKey);
            var hasGroups = groupDp != null && graph.Nodes.Any(node => groupDp.GetBool(node));

            var selfLoopRouterEnabled = SelfLoopRouterEnabled;
            var selfLoopLayout = this.SelfLoopRouter;
            var componentLayout = this.ComponentLayout;
            if (hasGroups)
            {
                this.SelfLoopRouterEnabled = true;
                this.SelfLoopRouter = new SelfLoopGroupLayoutStage(this.IntegratedEdgeLabeling);

                this.ComponentLayout = new IsolatedGroupComponentLayout(null);
            }

            // Components are placed on the layout grid with no extra spacing between them.
            if (this.ComponentLayout is ComponentLayout)
            {
                var layout = (ComponentLayout)ComponentLayout;
                layout.GridSpacing = this.GridSpacing;
                layout.ComponentSpacing = 0.0d;
            }

            base.ApplyLayout(graph);

            if (hasGroups)
            {
                // restore original values
                this.ComponentLayout = componentLayout;
                this.SelfLoopRouterEnabled = selfLoopRouterEnabled;
                this.SelfLoopRouter = selfLoopLayout;
            }
        }

        private TreeLayoutBase CreateIntegratedTreeStage(ILayoutStage orientationStage, ChainContractor chainStage)
        {
            // setup node flow direction
            sbyte nodeFlowDirection = (sbyte)TreeOrientation;
            // The flow direction is rotated by the layout orientation only when it is not
            // auto-detect; auto-detect is passed through unchanged.
            if (TreeOrientation != SubstructureOrientation.AutoDetect)
            {
                nodeFlowDirection = DetectNodeFlowDirection((sbyte)LayoutOrientation, (sbyte)TreeOrientation);
            }

            TreeLayoutBase treeLayouter;
            if (TreeStyle == TreeLayoutStyle.Integrated)
            {
                // The integrated router cannot auto-detect a direction, so auto-detect falls back
                // to top to bottom. The chain stage is then pointed back at the router, so the two
                // refer to each other.
                TreeRouter treeRouter = new TreeRouter((nodeFlowDirection == (sbyte)SubstructureOrientation.AutoDetect)
                        ? (sbyte)SubstructureOrientation.TopToBottom
                        : nodeFlowDirection, chainStage);
                if (chainStage != null)
                {
                    chainStage.Settings = treeRouter;
                }
                treeLayouter = treeRouter;
            }
            else
            {
                bool mirroredOrientation = false;
                if (orientationStage is OrientationLayout)
                {
                    mirroredOrientation = ((OrientationLayout)orientationStage).IsOrientationMirrored(((OrientationLayout)orientationStage).Orientation);
                }
                treeLayouter = new OrientedTreeLayout(ConsiderNodeLabels, IntegratedEdgeLabeling, gridSpacing,
                        (sbyte)this.LayoutOrientation, mirroredOrientation, null, chainStage, true);
            }
            treeLayouter.TreeOrientation = nodeFlowDirection;
            treeLayouter.TreeStyle = TreeStyle;
            treeLayouter.MinimumGroupSize = TreeSize;
            treeLayouter.ChainStyle = ChainStyle;
            treeLayouter.MinimumNodeCount = ChainSize;
            if (Labeling is LabelLayoutTranslator)
            {
                var translator = (LabelLayoutTranslator)Labeling;
                treeLayouter.KeepEdgeDirections = translator.AutoFlipping;
            }
            treeLayouter.DefaultEdgeLayout = EdgeLayoutDescriptor;
            return treeLayouter;
        }

        /// <summary>
        /// Maps a requested flow direction through the layout orientation. Each orientation gives a
        /// permutation of the codes 0 to 3; for orientation 2, code 0 becomes 2, code 2 becomes 0,
        /// and codes 1 and 3 stay the same.
        /// </summary>
        private static sbyte DetectNodeFlowDirection(sbyte orientation, sbyte nodeFlowDirection)
        {
            if (orientation == 0)
            {
                return nodeFlowDirection == 0 ? (sbyte)0 :
                    (nodeFlowDirection == 2 ? (sbyte)2 :
                    (nodeFlowDirection == 1 ? (sbyte)1 : (sbyte)3));
            }
            if (orientation == 2)
            {
                return nodeFlowDirection == 0 ? (sbyte)2 :
                    (nodeFlowDirection == 2 ? (sbyte)0 :
                    (nodeFlowDirection == 1 ? (sbyte)1 : (sbyte)3));
            }
            if (orientation == 1)
            {
                return nodeFlowDirection == 0 ? (sbyte)3 :
                    (nodeFlowDirection == 2 ? (sbyte)1 :
                    (nodeFlowDirection == 1 ? (sbyte)0 : (sbyte)2));
            }
            return nodeFlowDirection == 0 ? (sbyte)1 :
                (nodeFlowDirection == 2 ? (sbyte)3 :
                (nodeFlowDirection == 1 ? (sbyte)2 : (sbyte)0));
        }

        /// <summary>
        /// Copies the incremental marks into the given maps. A key with no registered provider
        /// leaves its map unset, and the edge and node keys are checked independently.
        /// </summary>
        private void CopySelectedLayoutDescriptors(LayoutGraph layoutGraph, INodeMap nodeMap, IEdgeMap edgeMap)
        {
            IDataProvider edgeDataProvider = layoutGraph.GetDataProvider(incrementalEdgesKey);

            if (edgeDataProvider != null)
            {
                IEdgeCursor edgeCursor = layoutGraph.GetEdgeCursor();
                while (edgeCursor.Ok)
                {
                    Edge edge = edgeCursor.Edge;
                    edgeMap.SetBool(edge, edgeDataProvider.GetBool(edge));
                    edgeCursor.Next();
                }
            }

            IDataProvider dataProvider = layoutGraph.GetDataProvider(incrementalNodesKey);
            if (dataProvider != null)
            {
                INodeCursor nodeCursor = layoutGraph.GetNodeCursor();
                while (nodeCursor.Ok)
                {
                    Node node = nodeCursor.Node;
                    nodeMap.SetBool(node, dataProvider.GetBool(node));
                    nodeCursor.Next();
                }
            }
        }

        /// <summary>
        /// Returns true when any edge has a non-null source group id, or failing that a non-null
        /// target group id. Missing providers count as no groups.
        /// </summary>
        private bool HasSameSourceTarget(LayoutGraph layoutGraph)
        {
            IDataProvider sourceGroupDataProvider = layoutGraph.GetDataProvider(PortConstraintKeys.SourceGroupIdDpKey);
            // The first non-null value ends the check early.
            if (sourceGroupDataProvider != null && layoutGraph.Edges.Any(edge => sourceGroupDataProvider.Get(edge) != null))
            {
                return true;
            }
            IDataProvider targetGroupDataProvider = layoutGraph.GetDataProvider(PortConstraintKeys.TargetGroupIdDpKey);
            return targetGroupDataProvider != null && layoutGraph.Edges.Any(edge => targetGroupDataProvider.Get(edge) != null);
        }
    }
}
