/*
 * A tree-layout node placer that does not place subtrees itself but forwards each local root to
 * another placer chosen for that root. The chosen placer is reached through the TreeLayout stored
 * on the graph under a graph data key. That layout maps each root to a CompactNodePlacerProcessor,
 * which holds the chosen placer and forwards pre- and post-processing to that placer's own
 * processor. CreateProcessor must register the processor first, and the placer must be set before
 * InitializeProcessor, or forwarding does nothing. CreateNodePlacer builds the concrete placers
 * from an integer strategy value, using this placer's spacing and segment settings.
 */
using System;
using zaldaNia.Algorithms;
using zaldaNia.Layout;

namespace zaldaNia.Layout.Tree
{
	public class CompactNodePlacer : NodePlacerBase
	{
		/// <summary>
		/// Defaults go through the property setters, so they pass the same non-negative checks as
		/// later assignments.
		/// </summary>
		public CompactNodePlacer() : base()
		{
			PreferredAspectRatio = 1.0;
			
			VerticalDistance = 40;
			HorizontalDistance = 40;
			MinimumFirstSegmentLength = 10;
			MinimumLastSegmentLength = 10;
		}

		public virtual double HorizontalDistance
		{
			get
			{
				return horizontalDistance;
			}
			set
			{
				// Zero is accepted; only negative values throw.
				if (value < 0.0)
				{
					throw new ArgumentException("Negative horizontal distance (" + value + ")");
				}
				horizontalDistance = value;
			}
		}

		public virtual double VerticalDistance
		{
			get
			{
				return verticalDistance;
			}
			set
			{
				if (value < 0.0)
				{
					throw new ArgumentException("Negative vertical distance (" + value + ")");
				}
				verticalDistance = value;
			}
		}

		protected internal override ParentConnectorDirection DetermineChildConnector(Node child)
		{
			// The placer is looked up for the child's parent, the source of its first incoming
			// edge, because that placer arranges the parent's children. A null placer also fails
			// the `is` test, so North is returned then as well.
			INodePlacer computedNodePlacer = GetComputedNodePlacer(child.FirstInEdge.Source, graph);
			if (!(computedNodePlacer is NodePlacerBase))
			{
				return ParentConnectorDirection.North;
			}
			return ((NodePlacerBase)computedNodePlacer).DetermineChildConnector(child);
		}

		public override void DetermineChildConnectors(Node localRoot, IDataMap connectorMap)
		{
			// When no placer was chosen for this root, for example under strategy 4, nothing is
			// written into connectorMap.
			INodePlacer computedNodePlacer = GetComputedNodePlacer(localRoot, localRoot.Graph);
			if (computedNodePlacer != null)
			{
				computedNodePlacer.DetermineChildConnectors(localRoot, connectorMap);
			}
		}

		protected override TreeLayout.SubtreeShape PlaceSubtree(Node localRoot, ParentConnectorDirection parentConnectorDirection)
		{
			INodePlacer computedNodePlacer = GetComputedNodePlacer(localRoot, localRoot.Graph);
			if (computedNodePlacer != null)
			{
				// The chosen placer receives this placer's shape providers and graph, so the
				// subtree shape comes entirely from it. Without a chosen placer the caller gets
				// null.
				return computedNodePlacer.PlaceSubtree(nodeShapeProvider, subtreeShapeProvider, graph, localRoot, parentConnectorDirection);
			}
			return null;
		}

		private INodePlacer GetComputedNodePlacer(Node node, Graph graph)
		{
			if (node == null)
			{
				return null;
			}
			// A null node yields null before the layout lookup, but a missing layout instance on
			// the graph throws in GetLayouter.
			return GetLayouter(graph).GetCompactNodePlacerProcessor(node).GetNodePlacer();
		}

		internal static TreeLayout GetLayouter(Graph graph)
		{
			// A null graph is treated like a missing key and leads to the same exception.
			IDataProvider dataProvider = (graph != null) ? graph.GetDataProvider(CompactNodePlacer.layouterInstanceDpKey) : null;
			if (dataProvider == null)
			{
				throw new InvalidOperationException("CompactNodePlacer: layouter instance not found!");
			}
			return (TreeLayout)dataProvider.Get(graph);
		}

		public override IProcessor CreateProcessor(TreeLayout layouter, LayoutGraph graph, Node currentRoot)
		{
			CompactNodePlacerProcessor processor = new CompactNodePlacerProcessor(this, layouter, graph, currentRoot);
			// Registering the processor under currentRoot is what lets GetComputedNodePlacer find
			// the chosen placer for that root later.
			layouter.SetCompactNodePlacerProcessor(currentRoot, processor);
			return processor;
		}

		internal class CompactNodePlacerProcessor : IProcessor
		{
			private readonly TreeLayout treeLayout;

			private readonly Node node;

			private readonly CompactNodePlacer compactNodePlacer;

			private readonly LayoutGraph layoutGraph;

			/// <summary>
			/// Null until SetNodePlacer is called; processor stays null until InitializeProcessor
			/// runs with a placer set, and PreProcess and PostProcess do nothing while it is null.
			/// </summary>
			private INodePlacer nodePlacer;

			private IProcessor processor;

			internal CompactNodePlacerProcessor(CompactNodePlacer compactNodePlacer, TreeLayout treeLayout, LayoutGraph layoutGraph, Node node)
			{
				this.compactNodePlacer = compactNodePlacer;
				this.treeLayout = treeLayout;
				this.layoutGraph = layoutGraph;
				this.node = node;
			}

			internal virtual void InitializeProcessor()
			{
				if (this.nodePlacer != null)
				{
					this.processor = this.nodePlacer.CreateProcessor(this.treeLayout, this.layoutGraph, this.node);
				}
			}

			public virtual void PreProcess(IDataMap nodePlacerDataProvider, IDataMap portAssignmentDataProvider, IDataMap childComparatorProvider)
			{
				if (this.processor != null)
				{
					this.processor.PreProcess(nodePlacerDataProvider, portAssignmentDataProvider, childComparatorProvider);
				}
			}

			public virtual void PostProcess()
			{
				if (this.processor != null)
				{
					this.processor.PostProcess();
				}
			}

			internal virtual double GetPreferredAspectRatio()
			{
				return this.compactNodePlacer.PreferredAspectRatio;
			}

			internal virtual INodePlacer GetNodePlacer()
			{
				return this.nodePlacer;
			}

			internal virtual void SetNodePlacer(INodePlacer nodePlacer)
			{
				this.nodePlacer = nodePlacer;
			}

			internal virtual CompactNodePlacer GetCompactNodePlacer()
			{
				return this.compactNodePlacer;
			}
		}

		/// <summary>
		/// Immutable holder for one integer strategy value.
		/// </summary>
		internal class StrategyHolder
		{
			internal readonly int Value;

			internal StrategyHolder(int value)
			{
				this.Value = value;
			}
		}

		/// <summary>
		/// Maps strategy values 0 to 5 to placers; any other value throws. With
		/// simulateStackedStyle, strategies 0 and 1 become compact grid placers in modes 1 and 2.
		/// Otherwise 0 gives a downward default placer and 1 a left-right placer with all children
		/// on the right. Strategy 2 uses both sides, 3 a plain compact grid, and 4 returns null,
		/// which leaves the root without a delegate.
		/// </summary>
		internal virtual INodePlacer CreateNodePlacer(Node node, int strategyValue, bool simulateStackedStyle)
		{
			switch (strategyValue)
			{
			case 0:
				if (simulateStackedStyle)
				{
					GridNodePlacer gridNodePlacer = CreateGridNodePlacer();
					gridNodePlacer.SetMode(1);
					return gridNodePlacer;
				}
				return new DefaultNodePlacer(ChildPlacement.HorizontalDownward, RootAlignment.Median, RoutingStyle.ForkAtRoot, VerticalDistance, HorizontalDistance, MinimumFirstSegmentLength, MinimumLastSegmentLength, 0.0, 0.0);
			case 1:
				if (simulateStackedStyle)
				{
					GridNodePlacer gridNodePlacer2 = CreateGridNodePlacer();
					gridNodePlacer2.SetMode(2);
					return gridNodePlacer2;
				}
				LeftRightNodePlacer rightNodePlacer = new LeftRightNodePlacer
				{
					PlaceLastOnBottom = false,
					VerticalDistance = VerticalDistance,
					HorizontalDistance = HorizontalDistance
				};
				rightNodePlacer.SetMinFirstSegmentLength(MinimumFirstSegmentLength);
				rightNodePlacer.SetMinLastSegmentLength(MinimumLastSegmentLength);
				rightNodePlacer.SetPlaceAllToTheRight(true);
				return rightNodePlacer;
			case 2:
				LeftRightNodePlacer leftRightNodePlacer = new LeftRightNodePlacer
				{
					PlaceLastOnBottom = false,
					VerticalDistance = VerticalDistance,
					HorizontalDistance = HorizontalDistance
				};
				leftRightNodePlacer.SetMinFirstSegmentLength(MinimumFirstSegmentLength);
				leftRightNodePlacer.SetMinLastSegmentLength(MinimumLastSegmentLength);
				return leftRightNodePlacer;
			case 3:
				return CreateGridNodePlacer();
			case 4:
				return null;
			case 5:
				// A single first-segment minimum is the larger of the two settings, e.g. first 10
				// and last 25 give 25, and the last-segment minimum is 0.
				return new DefaultNodePlacer(ChildPlacement.HorizontalDownward, RootAlignment.Median, RoutingStyle.ForkAtRoot, VerticalDistance, HorizontalDistance, Math.Max(MinimumFirstSegmentLength, MinimumLastSegmentLength), 0.0, 0.0, 0.0);
			default:
				throw new InvalidOperationException("CompactNodePlacer: unknown strategy!");
			}
		}

		private GridNodePlacer CreateGridNodePlacer()
		{
			GridNodePlacer gridNodePlacer = new GridNodePlacer
			{
				RootAlignment = RotatableNodePlacerBase.RootAlignment.Leading
			};
			gridNodePlacer.SetMinimumFirstSegmentLength(MinimumFirstSegmentLength);
			gridNodePlacer.SetMinimumLastSegmentLength(MinimumLastSegmentLength);
			gridNodePlacer.SetCompactModeEnabled(true);
			// Grid spacing is half the vertical distance, so the default 40 gives 20.
			gridNodePlacer.Spacing = 0.5 * VerticalDistance;
			gridNodePlacer.SetHorizontalSpacing(HorizontalDistance);
			return gridNodePlacer;
		}

		public virtual double PreferredAspectRatio
		{
			get
			{
				return preferredAspectRatio;
			}
			set
			{
				if (value < 0.0)
				{
					throw new ArgumentException("The aspect ratio needs to be positive!");
				}
				preferredAspectRatio = value;
			}
		}

		public virtual double MinimumFirstSegmentLength
		{
			get
			{
				return minimumFirstSegmentLength;
			}
			set
			{
				if (value < 0.0)
				{
					throw new ArgumentException("Minimum first segment length must not be negative.");
				}
				minimumFirstSegmentLength = value;
			}
		}

		public virtual double MinimumLastSegmentLength
		{
			get
			{
				return minimumLastSegmentLength;
			}
			set
			{
				if (value < 0.0)
				{
					throw new ArgumentException("Minimum last segment length must not be negative.");
				}
				minimumLastSegmentLength = value;
			}
		}

		public static readonly NodeDpKey<object> StrategyMementoDpKey = new NodeDpKey<object>(typeof(CompactNodePlacer), "StrategyMementoDpKey");

		/// <summary>
		/// Holds the TreeLayout instance that GetLayouter reads back from the graph.
		/// </summary>
		internal static readonly GraphDpKey<TreeLayout> layouterInstanceDpKey = new GraphDpKey<TreeLayout>(typeof(CompactNodePlacer), "LayouterInstanceDpKey");

		/// <summary>
		/// Read by each processor through GetPreferredAspectRatio.
		/// </summary>
		private double preferredAspectRatio = 1.0;

		private double verticalDistance;

		private double horizontalDistance;

		private double minimumFirstSegmentLength;

		private double minimumLastSegmentLength;
	}
}
