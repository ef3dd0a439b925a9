/*
 * Runs one orthogonal layout over a LayoutGraph through a configurable pipeline. ApplyLayout first
 * puts this instance's orientation layout in place of the graph's orientation provider and runs
 * the optional preprocessor, compactor and node-placer hooks. It then gives every node an inset,
 * groups parallel edges and builds an OrthogonalStageLayout. The stage's first two routers depend
 * on useEdgeGroups, and its third is a BoxAssignmentStage. Afterwards it may restore the grouped
 * edges, disposes the maps it created, removes the inset provider and reinstates the saved
 * orientation. The settings are plain fields that ApplyLayout reads when it runs. The nested
 * merger copies edge layout descriptors onto split edges.
 */
using System;
using zaldaNia.Algorithms;
using OrientationLayout=zaldaNia.Layout.OrientationLayout;
#pragma warning disable 809


	internal class OrientationLayoutAlgorithm : zaldaNia.Layout.ILayoutAlgorithm
	{
		
		/// <summary>
		/// Overwritten on each ApplyLayout call with the graph's SourceGroupDpKey provider and
		/// handed to edge grouping; it still holds the last graph's provider afterwards.
		/// </summary>
		private IDataProvider sourceGroupProvider = null;
		
		private IDataProvider targetGroupProvider = null;
		
		private bool useEdgeGroups = false;

		/// <summary>
		/// ApplyLayout uses this value only as the box assignment stage's mode.
		/// </summary>
		protected short leftPadding;

		/// <summary>
		/// ApplyLayout uses this value only as the box assignment stage's compaction level.
		/// </summary>
		protected short rightPadding;

		/// <summary>
		/// Graph-level key whose provider ApplyLayout replaces with this instance's orientation
		/// layout for the length of the run.
		/// </summary>
		private static readonly GraphDpKey<OrientationLayout> orientationKey = OrientationLayout.partitionOrientationKey;

      /// <summary>
      /// Starts as a ChainConflictMinCostFlowSolver. It reaches the layout only through the edge
      /// shape assigner, so it has no effect while useEdgeGroups is true.
      /// </summary>
      protected IEdgeLayoutAlgorithm costModel;
		
		private bool checkConsistency = false;
		
		/// <summary>
		/// Used twice: as the stage's grid spacing and as the box assignment stage's count.
		/// </summary>
		private int gridSpacing = 25;
		
		private bool allowBends = true;
		
		private int maxPasses = 50;
		
		protected short horizontalSpacing = 1;
		
		protected short verticalSpacing = 1;
		
		/// <summary>
		/// Forwarded as the box assignment stage's optimization level.
		/// </summary>
		private short groupMode = 2;
		
		/// <summary>
		/// When false, ApplyLayout skips RestoreGraph but still disposes the group node map and the
		/// grouping's maps.
		/// </summary>
		private bool postProcess = true;
		
		private bool forceOrthogonal = false;
		
		private bool compactEdges = false;
		
		private bool routeAllEdges = false;
		
	    /// <summary>
	    /// Optional. When set, it refines the stage's paths and routes parallel edges in the box
	    /// assignment stage. It also supplies label positions and applies its bundles after the
	    /// layout.
	    /// </summary>
	    private OrthogonalParallelEdgeRouter portConstraints;
		
		/// <summary>
		/// Defaults to long.MaxValue and is passed unchanged to the stage.
		/// </summary>
		private long timeLimit = 9223372036854775807L;
		
		private zaldaNia.Layout.Orthogonal.EdgeLayoutDescriptor edgeDescriptor = null;


		private OrientationLayout orientationLayout;
		
		private bool adjustPorts = false;
		
		private bool preserveLabels = false;
		
		private TreeLayoutBase preprocessor = null;
		
		private ChainContractor compactor = null;
		
		private CycleLayoutStage nodePlacer = null;

		/// <summary>
		/// Installs the default cost model; the given orientation layout is what each ApplyLayout
		/// call presents to the graph during the run.
		/// </summary>
		public OrientationLayoutAlgorithm(OrientationLayout orientationLayout)
		{
			costModel = new ChainConflictMinCostFlowSolver();
			this.orientationLayout = orientationLayout;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual long GetTimeLimit()
		{
			return timeLimit;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void SetTimeLimit(long value)
		{
			timeLimit = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual zaldaNia.Layout.Orthogonal.EdgeLayoutDescriptor GetEdgeDescriptor()
		{
			return edgeDescriptor;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void SetEdgeDescriptor(zaldaNia.Layout.Orthogonal.EdgeLayoutDescriptor value)
		{
			edgeDescriptor = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual bool GetRouteAllEdges()
		{
			return routeAllEdges;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void SetRouteAllEdges(bool value)
		{
			routeAllEdges = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual bool GetCompactEdges()
		{
			return compactEdges;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void SetCompactEdges(bool value)
		{
			compactEdges = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual bool GetPreserveLabels()
		{
			return preserveLabels;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void SetPreserveLabels(bool value)
		{
			preserveLabels = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual bool GetAdjustPorts()
		{
			return adjustPorts;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void SetAdjustPorts(bool value)
		{
			adjustPorts = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual int GetGridSpacing()
		{
			return gridSpacing;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void SetGridSpacing(int value)
		{
			gridSpacing = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual bool GetUseEdgeGroups()
		{
			return useEdgeGroups;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void SetUseEdgeGroups(bool value)
		{
			useEdgeGroups = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual short GetHorizontalSpacing()
		{
			return horizontalSpacing;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void SetHorizontalSpacing(short value)
		{
			horizontalSpacing = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual short GetLeftPadding()
		{
			return leftPadding;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void SetLeftPadding(short value)
		{
			leftPadding = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual short GetVerticalSpacing()
		{
			return verticalSpacing;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void SetVerticalSpacing(short value)
		{
			verticalSpacing = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual short GetRightPadding()
		{
			return rightPadding;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void SetRightPadding(short value)
		{
			rightPadding = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual short GetGroupMode()
		{
			return groupMode;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void SetGroupMode(short value)
		{
			groupMode = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual bool GetAllowBends()
		{
			return allowBends;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void SetAllowBends(bool value)
		{
			allowBends = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual int GetMaxPasses()
		{
			return maxPasses;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void SetMaxPasses(int value)
		{
			maxPasses = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual IEdgeLayoutAlgorithm GetCostModel()
		{
			return costModel;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void SetCostModel(IEdgeLayoutAlgorithm value)
		{
			costModel = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void SetCheckConsistency(bool value)
		{
			checkConsistency = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void SetPostProcess(bool value)
		{
			postProcess = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void SetForceOrthogonal(bool value)
		{
			forceOrthogonal = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual TreeLayoutBase GetPreprocessor()
		{
			return preprocessor;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void SetPreprocessor(TreeLayoutBase value)
		{
			preprocessor = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual ChainContractor GetCompactor()
		{
			return compactor;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void SetCompactor(ChainContractor value)
		{
			compactor = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual CycleLayoutStage GetNodePlacer()
		{
			return nodePlacer;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void SetNodePlacer(CycleLayoutStage value)
		{
			nodePlacer = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual OrthogonalParallelEdgeRouter GetPortConstraints()
		{
			return portConstraints;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void SetPortConstraints(OrthogonalParallelEdgeRouter value)
		{
			portConstraints = value;
		}


		/// <summary>
		/// Layout the given graph according to the specifications of this class.
		///		</summary>
		public virtual void ApplyLayout(zaldaNia.Layout.LayoutGraph graph)
		{
			// Saves the orientation currently provided for the graph so it can be reinstated at
			// the end. A provider must already be registered under this key, since Get is called
			// on it directly.
			var previousOrientation = (OrientationLayout)graph.GetDataProvider(orientationKey).Get(graph);
			// From here on, every query of this key answers with this instance's orientation
			// layout.
			graph.AddDataProvider(orientationKey, zaldaNia.Algorithms.Util.DataProviders.CreateConstantDataProvider(orientationLayout));
			// The optional hooks run in a fixed order, preprocessor, compactor and then node
			// placer, before any map is created.
			if (preprocessor != null)
			{
				preprocessor.PrepareLayout(graph);
			}
			if (compactor != null)
			{
				compactor.RestoreChainNodes();
			}
			if (nodePlacer != null)
			{
				nodePlacer.HideOtherCycleNodes();
			}
			// Every node gets the inset value 5 in a map published under
			// BoxAssignmentStage.NodeInsetKey. Both the provider and the map are removed after the
			// stage finishes.
			INodeMap nodeMap = graph.CreateNodeMap();
			graph.AddDataProvider(BoxAssignmentStage.NodeInsetKey, nodeMap);
			INodeCursor nodeCursor = graph.GetNodeCursor();
			while (nodeCursor.Ok)
			{
				nodeMap.SetInt(nodeCursor.Node, 5);
				nodeCursor.Next();
			}
			var grouping = new EdgeGroupingLayout();
			// The descriptor provider is cast to IEdgeMap because the merger reads and writes
			// descriptors through it.
			var edgeMap = (IEdgeMap)graph.GetDataProvider(CompositeOrthogonalLayout.EdgeLayoutDescriptorKey);

			// When grouping splits an edge into pieces, the merger carries the edge's layout
			// descriptor over to them.
			grouping.AddListener(new EdgeDescriptorMerger(this, graph, edgeMap));
			grouping.SetRerouteEdges(useEdgeGroups);
			sourceGroupProvider = graph.GetDataProvider(EdgeGroupInfo.SourceGroupDpKey);
			targetGroupProvider = graph.GetDataProvider(EdgeGroupInfo.TargetGroupDpKey);

			// Filled by GroupParallelEdges. It is later shared as the node rank and node flag map
			// of the non-grouped routers and passed to RestoreGraph.
			var groupNodeMap = graph.CreateNodeMap();
			grouping.GroupParallelEdges(graph, groupNodeMap, sourceGroupProvider, targetGroupProvider, nodeMap);
			var stage = new OrthogonalStageLayout();

			stage.GridSpacing = gridSpacing;
			stage.ParallelEdgeMerging = GetPreserveLabels();
			stage.DefaultEdgeDescriptor = edgeDescriptor;
			stage.PathRefiner = portConstraints;
			stage.TreeLayouter = preprocessor;
			stage.GroupLayouter = compactor;
			stage.PortLayouter = nodePlacer;
			stage.TimeLimit = timeLimit;
			// These start as null so the cleanup can tell which branch created which map; the
			// edge-group branch creates only incrementalHintsAttribute.
			IEdgeMap edgeMap2 = null;
			IEdgeMap incrementalHintsAttribute = null;
			EmbeddingTracker tracker = null;
			IEdgeMap oldCoord2Attribute = null;
			IEdgeMap oldCoord1Attribute = null;
			IResettable orderer;
			IOwnedItem shaper;
			// Chooses the first two routers. With edge groups, these are a cost provider and a
			// port assignment layout that share one edge map. Otherwise they are an edge layouter
			// and a shape assigner that share the tracker, the group node map and three edge maps.
			if (useEdgeGroups)
			{
				incrementalHintsAttribute = graph.CreateEdgeMap();
				var costProvider = new EdgeCostProvider();
				costProvider.SetKeepGrid(true);
				costProvider.SetIncrementalEdges(incrementalHintsAttribute);
				orderer = costProvider;
				var portAssignment = new PortAssignmentLayout();
				portAssignment.SetEdgeFilter(incrementalHintsAttribute);
				// Spacings of 100 and 20 are fixed here and do not follow gridSpacing.
				portAssignment.SetDefaultSpacing(100);
				portAssignment.SetPrimarySpacing(20);
				shaper = portAssignment;
			}
			else
			{
				tracker = new EmbeddingTracker(graph);
				edgeMap2 = graph.CreateEdgeMap();
				oldCoord2Attribute = graph.CreateEdgeMap();
				oldCoord1Attribute = graph.CreateEdgeMap();
				// Receives the tracker, the group node map and both marker maps before the same
				// objects are handed to the layouter and the shape assigner.
				grouping.MarkSpanningEdges(graph, tracker, oldCoord2Attribute, groupNodeMap, oldCoord1Attribute);
				var edgeLayouter = new OrthogonalEdgeLayouter();
				edgeLayouter.SetStartPoint(tracker);
				edgeLayouter.SetEdgeKindMap(oldCoord2Attribute);
				edgeLayouter.SetEnforceBudget(true);
				edgeLayouter.SetNodeRankMap(groupNodeMap);
				edgeLayouter.SetFlowEdgeMap(edgeMap2);
				edgeLayouter.SetEdgeMarkMap(oldCoord1Attribute);
				edgeLayouter.SetUseFallbackSwap(allowBends);
				// Both routers in this branch get the same dummy edge flags from the grouping.
				edgeLayouter.SetEdgeLinkMap(grouping.GetDummyEdgeFlags());
				edgeLayouter.SetIterationLimit(maxPasses);
				orderer = edgeLayouter;
				var shapeAssigner = new EdgeShapeAssigner();
				shapeAssigner.SetKeepOrientation(forceOrthogonal);
				shapeAssigner.SetEdgeClassifier(tracker);
				shapeAssigner.SetGroupEdgeMap(oldCoord2Attribute);
				shapeAssigner.SetCompact(adjustPorts);
				shapeAssigner.SetDataProvider(edgeMap2);
				shapeAssigner.SetNodeFlagMap(groupNodeMap);
				shapeAssigner.SetExcludedEdgeMap(oldCoord1Attribute);
				shapeAssigner.SetMarkedEdgeMap(grouping.GetDummyEdgeFlags());
				shapeAssigner.SetSettings(costModel);
				shaper = shapeAssigner;
			}

			var router = new BoxAssignmentStage();

			// Grid spacing becomes the count here, and the two padding fields and the group mode
			// become mode, compaction level and optimization level.
			router.SetCount(GetGridSpacing());
			router.SetMode(leftPadding);
			router.SetCompactionLevel(rightPadding);
			router.SetOptimizationLevel(groupMode);
			router.SetRandomization(true);
			router.SetParallelRouter(portConstraints);
			stage.PrimaryRouter = orderer;
			stage.SecondaryRouter = shaper;
			stage.TertiaryRouter = router;
			var labelStage = new BendHandler();
			stage.LabelLayouter = labelStage;
			// Without port constraints the label layouter gets no label points.
			if (portConstraints != null)
			{
			    labelStage.SetLabelPoints(portConstraints.LabelPositions);
			}
			// Labels are laid out only when the graph carries an edge label layout provider.
			stage.LabelsEnabled = graph.GetDataProvider(zaldaNia.Layout.LabelLayoutKeys.EdgeLabelLayoutDpKey) != null;
			stage.PostProcessingEnabled = compactEdges;
			stage.DisableAllStages();
			stage.ApplyLayout(graph);
			// RestoreGraph reads groupNodeMap, so it has to run before that map is disposed.
			if (postProcess)
			{
				grouping.RestoreGraph(graph, groupNodeMap);
			}
			// Cleanup mirrors the branch above: each map created there is disposed here, and the
			// tracker releases its own maps first.
			if (useEdgeGroups)
			{
				graph.DisposeEdgeMap(incrementalHintsAttribute);
			}
			else
			{
				if (tracker != null)
				{
					tracker.ReleaseMaps();
				}
				graph.DisposeEdgeMap(edgeMap2);
				graph.DisposeEdgeMap(oldCoord2Attribute);
				graph.DisposeEdgeMap(oldCoord1Attribute);
			}
			graph.DisposeNodeMap(groupNodeMap);
			grouping.DisposeMaps(graph);
			graph.RemoveDataProvider(BoxAssignmentStage.NodeInsetKey);
			graph.DisposeNodeMap(nodeMap);
			// Reinstates the saved orientation through a new constant provider, not the provider
			// object that was registered before the run.
			graph.AddDataProvider(orientationKey, zaldaNia.Algorithms.Util.DataProviders.CreateConstantDataProvider(previousOrientation));
			// Bundles are applied last, after the orientation has been restored.
			if (portConstraints != null)
			{
				portConstraints.ApplyBundles(graph);
			}
		}

		
		/// <summary>
		/// Grouping listener whose only active callback is RouteToEdges; the other three callbacks
		/// do nothing.
		/// </summary>
		private class EdgeDescriptorMerger : IEdgeRouter
		{
			private readonly zaldaNia.Layout.LayoutGraph graph;

			private readonly IEdgeMap descriptorMap;

			private readonly OrientationLayoutAlgorithm owner;

			internal EdgeDescriptorMerger(OrientationLayoutAlgorithm owner, zaldaNia.Layout.LayoutGraph graph, IEdgeMap descriptorMap)
			{
				this.owner = owner;
				this.graph = graph;
				this.descriptorMap = descriptorMap;
			}
			
			public virtual void ApplyBends(Edge edge, Face[] sourceFaces, Face[] targetFaces)
			{
			}	
			
			/// <summary>
			/// Merges an edge's descriptor into the edges it is split into. Each piece keeps the
			/// larger minimum segment length. The first piece also takes the larger first-segment
			/// minimum and the last piece the larger last-segment minimum. Example: with an
			/// original minimum of 10, a piece at 15 stays at 15 and a piece at 5 becomes 10.
			/// </summary>
			public virtual void RouteToEdges(Edge edge, Edge[] edges)
			{
				var edgeLayoutDescriptor = (zaldaNia.Layout.Orthogonal.EdgeLayoutDescriptor) descriptorMap.Get(edge);
				// An edge without a descriptor leaves its pieces untouched.
				if (edgeLayoutDescriptor != null)
				{
					for (int i = 0; i < edges.Length; i++)
					{
						Edge part = edges[i];
						var edgeLayoutDescriptor2 = (zaldaNia.Layout.Orthogonal.EdgeLayoutDescriptor) descriptorMap.Get(part);
						if (edgeLayoutDescriptor2 != null)
						{
							double minimumSegmentLength = Math.Max(edgeLayoutDescriptor2.MinimumSegmentLength, edgeLayoutDescriptor.MinimumSegmentLength);
							edgeLayoutDescriptor2.MinimumSegmentLength = minimumSegmentLength;
							// With a single piece, both the first and the last rule apply to it.
							if (i == 0)
							{
								double minimumFirstSegmentLength = Math.Max(edgeLayoutDescriptor2.MinimumFirstSegmentLength, edgeLayoutDescriptor.MinimumFirstSegmentLength);
								edgeLayoutDescriptor2.MinimumFirstSegmentLength = minimumFirstSegmentLength;
							}
							if (i == edges.Length - 1)
							{
								double minimumLastSegmentLength = Math.Max(edgeLayoutDescriptor2.MinimumLastSegmentLength, edgeLayoutDescriptor.MinimumLastSegmentLength);
								edgeLayoutDescriptor2.MinimumLastSegmentLength = minimumLastSegmentLength;
							}
						}
						else
						{
							// A piece without its own descriptor is given the result of CreateCopy
							// on the original's.
							descriptorMap.Set(part, edgeLayoutDescriptor.CreateCopy());
						}
					}
				}
			}
			
			public virtual void RouteFromEdges(Edge[] edges, Edge edge)
			{
			}
			
			public virtual void ApplyPorts(Edge edge, Face[] sourceFaces, Face[] targetFaces)
			{
			}
		}
	}
