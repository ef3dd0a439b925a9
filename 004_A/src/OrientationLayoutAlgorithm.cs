using System;
using zaldaNia.Algorithms;
using OrientationLayout=zaldaNia.Layout.OrientationLayout;
#pragma warning disable 809


	/// <summary>
	/// Runs edge grouping, orthogonal routing and labeling under a fixed orientation, then restores
	/// the graph's previous orientation provider.
	/// </summary>
	internal class OrientationLayoutAlgorithm : zaldaNia.Layout.ILayoutAlgorithm
	{
		
		private IDataProvider sourceGroupProvider = null;
		
		private IDataProvider targetGroupProvider = null;
		
		private bool useEdgeGroups = false;

		protected short leftPadding;

		protected short rightPadding;

		private static readonly GraphDpKey<OrientationLayout> orientationKey = OrientationLayout.partitionOrientationKey;

      protected IEdgeLayoutAlgorithm costModel;
		
		private bool checkConsistency = false;
		
		private int gridSpacing = 25;
		
		private bool allowBends = true;
		
		private int maxPasses = 50;
		
		protected short horizontalSpacing = 1;
		
		protected short verticalSpacing = 1;
		
		private short groupMode = 2;
		
		private bool postProcess = true;
		
		private bool forceOrthogonal = false;
		
		private bool compactEdges = false;
		
		private bool routeAllEdges = false;
		
	    private OrthogonalParallelEdgeRouter portConstraints;
		
		/// <summary>
		/// long.MaxValue, meaning no practical time limit by default.
		/// </summary>
		private long timeLimit = 9223372036854775807L;
		
		private zaldaNia.Layout.Orthogonal.EdgeLayoutDescriptor edgeDescriptor = null;


		private OrientationLayout orientationLayout;
		
		private bool adjustPorts = false;
		
		private bool preserveLabels = false;
		
		private TreeLayoutBase preprocessor = null;
		
		private ChainContractor compactor = null;
		
		private CycleLayoutStage nodePlacer = null;

		public OrientationLayoutAlgorithm(OrientationLayout orientationLayout)
		{
			costModel = new ChainConflictMinCostFlowSolver();
			this.orientationLayout = orientationLayout;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual long get_TimeLimit()
		{
			return timeLimit;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void set_TimeLimit(long value)
		{
			timeLimit = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual zaldaNia.Layout.Orthogonal.EdgeLayoutDescriptor get_EdgeDescriptor()
		{
			return edgeDescriptor;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void set_EdgeDescriptor(zaldaNia.Layout.Orthogonal.EdgeLayoutDescriptor value)
		{
			edgeDescriptor = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual bool get_RouteAllEdges()
		{
			return routeAllEdges;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void set_RouteAllEdges(bool value)
		{
			routeAllEdges = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual bool get_CompactEdges()
		{
			return compactEdges;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void set_CompactEdges(bool value)
		{
			compactEdges = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual bool get_PreserveLabels()
		{
			return preserveLabels;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void set_PreserveLabels(bool value)
		{
			preserveLabels = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual bool get_AdjustPorts()
		{
			return adjustPorts;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void set_AdjustPorts(bool value)
		{
			adjustPorts = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual int get_GridSpacing()
		{
			return gridSpacing;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void set_GridSpacing(int value)
		{
			gridSpacing = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual bool get_UseEdgeGroups()
		{
			return useEdgeGroups;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void set_UseEdgeGroups(bool value)
		{
			useEdgeGroups = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual short get_HorizontalSpacing()
		{
			return horizontalSpacing;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void set_HorizontalSpacing(short value)
		{
			horizontalSpacing = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual short get_LeftPadding()
		{
			return leftPadding;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void set_LeftPadding(short value)
		{
			leftPadding = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual short get_VerticalSpacing()
		{
			return verticalSpacing;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void set_VerticalSpacing(short value)
		{
			verticalSpacing = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual short get_RightPadding()
		{
			return rightPadding;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void set_RightPadding(short value)
		{
			rightPadding = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual short get_GroupMode()
		{
			return groupMode;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void set_GroupMode(short value)
		{
			groupMode = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual bool get_AllowBends()
		{
			return allowBends;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void set_AllowBends(bool value)
		{
			allowBends = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual int get_MaxPasses()
		{
			return maxPasses;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void set_MaxPasses(int value)
		{
			maxPasses = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual IEdgeLayoutAlgorithm get_CostModel()
		{
			return costModel;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void set_CostModel(IEdgeLayoutAlgorithm value)
		{
			costModel = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void set_CheckConsistency(bool value)
		{
			checkConsistency = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void set_PostProcess(bool value)
		{
			postProcess = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void set_ForceOrthogonal(bool value)
		{
			forceOrthogonal = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual TreeLayoutBase get_Preprocessor()
		{
			return preprocessor;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void set_Preprocessor(TreeLayoutBase value)
		{
			preprocessor = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual ChainContractor get_Compactor()
		{
			return compactor;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void set_Compactor(ChainContractor value)
		{
			compactor = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual CycleLayoutStage get_NodePlacer()
		{
			return nodePlacer;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void set_NodePlacer(CycleLayoutStage value)
		{
			nodePlacer = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual OrthogonalParallelEdgeRouter get_PortConstraints()
		{
			return portConstraints;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void set_PortConstraints(OrthogonalParallelEdgeRouter value)
		{
			portConstraints = value;
		}


		/// <summary>
		/// Layout the given graph according to the specifications of this class.
		///		</summary>
		public virtual void ApplyLayout(zaldaNia.Layout.LayoutGraph graph)
		{
			// Saved so the caller's orientation can be put back at the end.
			var previousOrientation = (OrientationLayout)graph.GetDataProvider(orientationKey).Get(graph);
			graph.AddDataProvider(orientationKey, zaldaNia.Algorithms.Util.DataProviders.CreateConstantDataProvider(orientationLayout));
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
			INodeMap nodeMap = graph.CreateNodeMap();
			graph.AddDataProvider(BoxAssignmentStage.NodeInsetKey, nodeMap);
			INodeCursor nodeCursor = graph.GetNodeCursor();
			// Every node starts with the value 5 in the map that BoxAssignmentStage reads.
			while (nodeCursor.Ok)
			{
				nodeMap.SetInt(nodeCursor.Node, 5);
				nodeCursor.Next();
			}
			var grouping = new EdgeGroupingLayout();
			var edgeMap = (IEdgeMap)graph.GetDataProvider(CompositeOrthogonalLayout.EdgeLayoutDescriptorKey);

			// The listener copies or merges edge descriptors onto the edges that replace a grouped
			// edge.
			grouping.AddListener(new EdgeDescriptorMerger(this, graph, edgeMap));
			grouping.SetRerouteEdges(useEdgeGroups);
			sourceGroupProvider = graph.GetDataProvider(EdgeGroupInfo.SourceGroupDpKey);
			targetGroupProvider = graph.GetDataProvider(EdgeGroupInfo.TargetGroupDpKey);

			var groupNodeMap = graph.CreateNodeMap();
			grouping.GroupParallelEdges(graph, groupNodeMap, sourceGroupProvider, targetGroupProvider, nodeMap);
			var stage = new OrthogonalStageLayout();

			stage.GridSpacing = gridSpacing;
			stage.ParallelEdgeMerging = get_PreserveLabels();
			stage.DefaultEdgeDescriptor = edgeDescriptor;
			stage.PathRefiner = portConstraints;
			stage.TreeLayouter = preprocessor;
			stage.GroupLayouter = compactor;
			stage.PortLayouter = nodePlacer;
			stage.TimeLimit = timeLimit;
			IEdgeMap edgeMap2 = null;
			IEdgeMap incrementalHintsAttribute = null;
			EmbeddingTracker tracker = null;
			IEdgeMap oldCoord2Attribute = null;
			IEdgeMap oldCoord1Attribute = null;
			IResettable orderer;
			IOwnedItem shaper;
			// Edge groups use cost-based ordering and port assignment. Otherwise the tracker-based
			// edge layouter and shape assigner are used, sharing the marker maps.
			if (useEdgeGroups)
			{
				incrementalHintsAttribute = graph.CreateEdgeMap();
				var costProvider = new EdgeCostProvider();
				costProvider.SetKeepGrid(true);
				costProvider.SetIncrementalEdges(incrementalHintsAttribute);
				orderer = costProvider;
				var portAssignment = new PortAssignmentLayout();
				portAssignment.SetEdgeFilter(incrementalHintsAttribute);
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
				grouping.MarkSpanningEdges(graph, tracker, oldCoord2Attribute, groupNodeMap, oldCoord1Attribute);
				var edgeLayouter = new OrthogonalEdgeLayouter();
				edgeLayouter.SetStartPoint(tracker);
				edgeLayouter.SetEdgeKindMap(oldCoord2Attribute);
				edgeLayouter.SetEnforceBudget(true);
				edgeLayouter.SetNodeRankMap(groupNodeMap);
				edgeLayouter.SetFlowEdgeMap(edgeMap2);
				edgeLayouter.SetEdgeMarkMap(oldCoord1Attribute);
				edgeLayouter.SetUseFallbackSwap(allowBends);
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

			router.SetCount(get_GridSpacing());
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
			if (portConstraints != null)
			{
			    labelStage.SetLabelPoints(portConstraints.LabelPositions);
			}
			stage.LabelsEnabled = graph.GetDataProvider(zaldaNia.Layout.LabelLayoutKeys.EdgeLabelLayoutDpKey) != null;
			stage.PostProcessingEnabled = compactEdges;
			// Disables the stages before layout runs.
			stage.DisableAllStages();
			stage.ApplyLayout(graph);
			// When post-processing is off, grouped edges are not restored and stay in the graph.
			if (postProcess)
			{
				grouping.RestoreGraph(graph, groupNodeMap);
			}
			// Maps are disposed only after layout and restore, since those steps still read them.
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
			// The previous orientation is reinstated as a constant provider, not by removing the
			// temporary one.
			graph.AddDataProvider(orientationKey, zaldaNia.Algorithms.Util.DataProviders.CreateConstantDataProvider(previousOrientation));
			if (portConstraints != null)
			{
				portConstraints.ApplyBundles(graph);
			}
		}

		
		/// <summary>
		/// Propagates an edge's layout descriptor to the edges that replace it. The other callbacks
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
			
			public virtual void RouteToEdges(Edge edge, Edge[] edges)
			{
				var edgeLayoutDescriptor = (zaldaNia.Layout.Orthogonal.EdgeLayoutDescriptor) descriptorMap.Get(edge);
				if (edgeLayoutDescriptor != null)
				{
					for (int i = 0; i < edges.Length; i++)
					{
						Edge part = edges[i];
						var edgeLayoutDescriptor2 = (zaldaNia.Layout.Orthogonal.EdgeLayoutDescriptor) descriptorMap.Get(part);
						if (edgeLayoutDescriptor2 != null)
						{
							// Existing descriptors take the larger minimum. The first and last
							// parts also merge their end-segment minimums.
							double minimumSegmentLength = Math.Max(edgeLayoutDescriptor2.MinimumSegmentLength, edgeLayoutDescriptor.MinimumSegmentLength);
							edgeLayoutDescriptor2.MinimumSegmentLength = minimumSegmentLength;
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
							// Parts without a descriptor get their own copy, so later changes to
							// one part do not affect the others.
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
