/*
 * Configures and runs a layered graph layout by turning its settings into properties and strategy
 * objects on a HierarchicLayoutCore, which does the actual work. The constructor takes the core's
 * default labeling, sequencer and layerer, and adds partition grid, sub-component and port
 * candidate stages around the core. Each ApplyLayoutCore run assigns swimlane positions, calls
 * ConfigureCoreLayout, and temporarily replaces or hides several graph data providers. It then
 * runs the core, restores those providers in a finally block and calls DisposeCoreLayout.
 * ConfigureCoreLayout and DisposeCoreLayout share the saved group-id providers and the optimizer
 * ownership flag, so they must run as a pair around each core run.
 */
using System;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout;
using zaldaNia.Layout.Grid;

namespace zaldaNia.Layout.Hierarchic
{
	/// <summary>
	/// Most properties here do one of two things. Some store a value that ConfigureCoreLayout
	/// writes into the core on the next run. Others forward straight to the core or to its distance
	/// calculator. Setters reject out-of-range values with ArgumentException before changing any
	/// state.
	/// </summary>
	public class HierarchicLayout : MultiStageLayout
	{
		/// <summary>
		/// Holds the source group-id provider that was removed from the graph while automatic edge
		/// grouping runs; DisposeCoreLayout puts it back and resets this field to null.
		/// </summary>
		private IDataProvider savedSourceGroupIds;

		/// <summary>
		/// Holds the target group-id provider, saved and restored the same way as the source one.
		/// </summary>
		private IDataProvider savedTargetGroupIds;

		/// <summary>
		/// Labeling stage taken from the core in the constructor; IntegratedEdgeLabeling reinstalls
		/// it whenever edge or node label handling is turned on.
		/// </summary>
		private ILayoutStage defaultLabeling;

		/// <summary>
		/// True only when ConfigureCoreLayout created the port candidate optimizer in the current
		/// run, so DisposeCoreLayout removes that optimizer and leaves one supplied by a caller in
		/// place.
		/// </summary>
		private bool ownsPortConstraintOptimizer;

		private sbyte groupAlignmentPolicy = 66;

		public virtual GroupAlignmentPolicy GroupAlignmentPolicy
		{
			set
			{
				sbyte b = (sbyte)value;
				// Only Top, Bottom and Center get through these two checks; any other value throws
				// before the field changes.
				if (b != (sbyte) GroupAlignmentPolicy.Top && b != (sbyte) GroupAlignmentPolicy.Bottom)
				{
                    if (b != (sbyte) GroupAlignmentPolicy.Center)
                    {
                        throw new ArgumentException("Invalid Group alignment policy: " + ((sbyte)value).ToString());
                    }
                }
                groupAlignmentPolicy = (sbyte)value;
			}
			get
			{
				return (GroupAlignmentPolicy)groupAlignmentPolicy;
			}
		}

		/// <summary>
		/// Written to the core inverted, so true here becomes layerOverlapAllowed = false.
		/// </summary>
		private bool separateLayers = true;

		/// <summary>
		/// Specifies whether group compaction is enabled. 
		/// </summary>
		public virtual bool CompactGroups
		{
			set
			{
				compactGroups = value;
			}
			get
			{
				return compactGroups;
			}
		}

		bool compactGroups;

		/// <summary>
		/// Stored as a raw value; ConfigureCoreLayout and the FromScratchLayeringStrategy setter
		/// compare it with Compact to decide whether the aspect-ratio layerer is used.
		/// </summary>
		private sbyte componentArrangementPolicy = 1;

		public virtual ComponentArrangementPolicy ComponentArrangementPolicy
		{
			set
			{
				sbyte b = (sbyte)value;
				// The unsigned cast turns negative values into large numbers, so this single test
				// accepts only 0 and 1; for example -1 becomes 4294967295 and is rejected.
				if ((uint)b > 1u)
				{
					throw new ArgumentException("Invalid component arrangement policy: " + ((sbyte)value).ToString());
				}
				componentArrangementPolicy = (sbyte)value;
				// Reapplying the current strategy rebuilds the layerer wrapper so it matches the
				// new policy. A custom FromScratchLayerer whose strategy is Unknown is left as is.
				LayeringStrategy currentStrategy = FromScratchLayeringStrategy;
				if (currentStrategy != LayeringStrategy.Unknown)
				{
					FromScratchLayeringStrategy = currentStrategy;
				}
			}
			get
			{
				return (ComponentArrangementPolicy)componentArrangementPolicy;
			}
		}

		/// <summary>
		/// Default is effectively unlimited; the value is passed unchanged to the core's
		/// MaximumDuration on every run.
		/// </summary>
		private long maximumDuration = long.MaxValue;

		public virtual long MaximumDuration
		{
			set
			{
				// Zero is accepted; only negative durations throw.
				if (value < 0)
				{
					throw new ArgumentException("Negative maximum duration");
				}
				maximumDuration = value;
			}
			get
			{
				return maximumDuration;
			}
		}

		/// <summary>
		/// FromSketch and UserDefined layering strategies set this to false when they are selected.
		/// </summary>
		private bool recursiveGroupLayering = true;

		/// <summary>
		/// Specifies whether recursive group layering is enabled. 
		/// </summary>
		public virtual bool RecursiveGroupLayering
		{
			set
			{
				recursiveGroupLayering = value;
			}
			get
			{
				return recursiveGroupLayering;
			}
		}

		/// <summary>
		/// Specifies whether back-loop routing is enabled. 
		/// </summary>
		public virtual bool BackLoopRouting
		{
			set
			{
				backLoopRouting = value;
			}
			get
			{
				return backLoopRouting;
			}
		}

		/// <summary>
		/// Specifies whether back-loop routing is applied to self-loops as well. 
		/// </summary>
		public virtual bool BackLoopRoutingForSelfLoops
		{
			set
			{
				backLoopRoutingForSelfLoops = value;
			}
			get
			{
				return backLoopRoutingForSelfLoops;
			}
		}

		/// <summary>
		/// Raw flag kept even while labeling is disabled, so the ConsiderNodeLabels setter can
		/// re-run the IntegratedEdgeLabeling setter with the last requested value.
		/// </summary>
		private bool integratedEdgeLabeling;

		/// <summary>
		/// Raw flag used together with integratedEdgeLabeling to decide whether the labeling stage
		/// is enabled at all.
		/// </summary>
		private bool considerNodeLabels;

		/// <summary>
		/// When true, ConfigureCoreLayout hides the graph's source and target group-id providers
		/// for the duration of the run.
		/// </summary>
		private bool automaticEdgeGrouping;

		/// <summary>
		/// This property controls whether the automatic edge grouping step should be performed.
		/// </summary>
		public virtual bool AutomaticEdgeGrouping
		{
			set
			{
				automaticEdgeGrouping = value;
			}
			get
			{
				return automaticEdgeGrouping;
			}
		}

		/// <summary>
		/// Specifies whether edges are routed orthogonally instead of as polylines.
		/// </summary>
		public virtual bool OrthogonalRouting
		{
			set
			{
				// Replaces the descriptor's whole RoutingStyle object, so other settings on the
				// previous one are not carried over. The constructor argument is overwritten on
				// the next line whenever value is false.
				RoutingStyle routingStyle = new RoutingStyle(EdgeRoutingStyle.Orthogonal);
				routingStyle.DefaultEdgeRoutingStyle = ((!value) ? EdgeRoutingStyle.Polyline : EdgeRoutingStyle.Orthogonal);
				EdgeLayoutDescriptor.RoutingStyle = routingStyle;
			}
			get
			{
				// Reading EdgeLayoutDescriptor creates the descriptor through its virtual factory
				// if none exists yet.
				return EdgeLayoutDescriptor.RoutingStyle.DefaultEdgeRoutingStyle == EdgeRoutingStyle.Orthogonal;
			}
		}

		/// <summary>
		/// If this property is set to true, then the task is to determine node positions and edge routings that conform to
		/// the result of the edge label layout.
		/// </summary>
		public virtual bool IntegratedEdgeLabeling
		{
			set
			{
				integratedEdgeLabeling = value;
				// With both label options off, the labeling stage is just disabled and the
				// translator's flags are left as they were.
				if (!integratedEdgeLabeling && !considerNodeLabels)
				{
					LabelingEnabled = false;
					return;
				}
				// Reinstalls the stage captured in the constructor, which undoes any Labeling
				// stage a caller set in the meantime.
				Labeling = defaultLabeling;
				ILayoutStage obj = Labeling;
				// The edge and node flags can only be applied through a LabelLayoutTranslator, so
				// any other default stage makes this setter throw.
				if (!(obj is LabelLayoutTranslator))
				{
					throw new InvalidOperationException("No LabelLayoutTranslator registered");
				}
				((LabelLayoutTranslator)obj).TranslateEdgeLabels = integratedEdgeLabeling;
				((LabelLayoutTranslator)obj).WriteBackEdgeLabels = integratedEdgeLabeling;
				((LabelLayoutTranslator)obj).TranslateNodeLabels = considerNodeLabels;
				// Labeling is enabled only after all three translator flags match the stored
				// fields.
				LabelingEnabled = true;
			}
			get
			{
				if (!LabelingEnabled)
				{
					return false;
				}
				ILayoutStage obj = Labeling;
				if (obj is LabelLayoutTranslator)
				{
					// Returns true only if the installed translator both translates and writes
					// back edge labels.
					return ((LabelLayoutTranslator)obj).TranslateEdgeLabels && ((LabelLayoutTranslator)obj).WriteBackEdgeLabels;
				}
				// The stored flag is set but no translator is installed, so the state cannot be
				// honoured and the getter throws rather than returning false.
				if (integratedEdgeLabeling)
				{
					throw new InvalidOperationException("No LabelLayoutTranslator registered");
				}
				return false;
			}
		}

		/// <summary>
		/// If this property is set to true, then the task is to determine
		/// node positions and edge routings that conform to the result of the node
		/// label layout.
		/// </summary>
		public virtual bool ConsiderNodeLabels
		{
			set
			{
				considerNodeLabels = value;
				// Re-running the IntegratedEdgeLabeling setter with its stored value keeps one
				// place that enables labeling and sets the translator. Example: with
				// integratedEdgeLabeling false and value true, labeling is enabled with
				// TranslateNodeLabels true and both edge flags false.
				IntegratedEdgeLabeling = integratedEdgeLabeling;
			}
			get
			{
				if (!LabelingEnabled)
				{
					return false;
				}
				ILayoutStage obj = Labeling;
				if (obj is LabelLayoutTranslator)
				{
					return ((LabelLayoutTranslator)obj).TranslateNodeLabels;
				}
				// As with the edge getter, a set flag with no translator installed is reported as
				// an error.
				if (considerNodeLabels)
				{
					throw new InvalidOperationException("No LabelLayoutTranslator registered");
				}
				return false;
			}
		}

		/// <summary>
		/// Passed to the core as DefaultEdgeRouter.defaultMinLayerDistance on every run.
		/// </summary>
		private double minimumLayerDistance = 20.0;

		public virtual double MinimumLayerDistance
		{
			set
			{
				if (value < 0.0)
				{
					throw new ArgumentException("Negative minimum layer distance: " + value.ToString());
				}
				minimumLayerDistance = value;
			}
			get
			{
				return minimumLayerDistance;
			}
		}

		private bool backLoopRouting;

		private bool backLoopRoutingForSelfLoops;

		/// <summary>
		/// When true, ConfigureCoreLayout asks the core to stop after the layering phase.
		/// </summary>
		private bool stopAfterLayering;

		public virtual bool StopAfterLayering
		{
			set
			{
				stopAfterLayering = value;
			}
			get
			{
				return stopAfterLayering;
			}
		}

		/// <summary>
		/// When true, ConfigureCoreLayout asks the core to stop after the sequencing phase.
		/// </summary>
		private bool stopAfterSequencing;

		public virtual bool StopAfterSequencing
		{
			set
			{
				stopAfterSequencing = value;
			}
			get
			{
				return stopAfterSequencing;
			}
		}

		/// <summary>
		/// This property specifies the minimum distance between two nodes. 
		/// </summary>
		/// <seealso cref="P:zaldaNia.Layout.Hierarchic.HierarchicLayout.NodeToEdgeDistance"/>
		/// <seealso cref="P:zaldaNia.Layout.Hierarchic.HierarchicLayout.EdgeToEdgeDistance"/>
		public virtual double NodeToNodeDistance
		{
			set
			{
				if (value < 0.0)
				{
					throw new ArgumentException("Negative minimum node-to-node distance: " + value.ToString());
				}
				// The value is stored in the core's calculator rather than in a field here, so it
				// follows the core and is lost if the core's calculator is replaced.
				DefaultDrawingDistanceCalculator.NodeToNodeDistance = value;
			}
			get
			{
				return DefaultDrawingDistanceCalculator.NodeToNodeDistance;
			}
		}

		/// <summary>
		/// This property determines the minimum distance between a node and an edge.
		/// </summary>
		/// <seealso cref="P:zaldaNia.Layout.Hierarchic.HierarchicLayout.NodeToNodeDistance"/>
		/// <seealso cref="P:zaldaNia.Layout.Hierarchic.HierarchicLayout.EdgeToEdgeDistance"/>
		public virtual double NodeToEdgeDistance
		{
			set
			{
				if (value < 0.0)
				{
					throw new ArgumentException("Negative minimum node-to-edge distance: " + value.ToString());
				}
				// NodeToEdgeDistance is also read by ConfigureCoreLayout, so a core with any other
				// calculator type makes every layout run throw at that point.
				DefaultDrawingDistanceCalculator.NodeToEdgeDistance = value;
			}
			get
			{
				return DefaultDrawingDistanceCalculator.NodeToEdgeDistance;
			}
		}

		/// <summary>
		/// This property determines the minimum distance between two edges.
		/// </summary>
		/// <seealso cref="P:zaldaNia.Layout.Hierarchic.HierarchicLayout.NodeToEdgeDistance"/>
		/// <seealso cref="P:zaldaNia.Layout.Hierarchic.HierarchicLayout.NodeToNodeDistance"/>
		public virtual double EdgeToEdgeDistance
		{
			set
			{
				if (value < 0.0)
				{
					throw new ArgumentException("Negative minimum edge-to-edge distance: " + value.ToString());
				}
				// Edge-to-edge spacing lives in the calculator, while the router's minimum edge
				// distance comes from EdgeLayoutDescriptor instead.
				DefaultDrawingDistanceCalculator.EdgeToEdgeDistance = value;
			}
			get
			{
				return DefaultDrawingDistanceCalculator.EdgeToEdgeDistance;
			}
		}

		/// <summary>
		/// Specifies whether layers are kept separate, i.e. whether overlapping layers are not allowed.
		/// </summary>
		public virtual bool SeparateLayers
		{
			set
			{
				separateLayers = value;
			}
			get
			{
				return separateLayers;
			}
		}

		/// <summary>
		/// Specifies the drawing grid spacing.
		/// </summary>
		public virtual double GridSpacing
		{
			set
			{
				gridSpacing = value;
			}
			get
			{
				return gridSpacing;
			}
		}

		/// <summary>
		/// Copied to the core's GridSpacing at the end of ConfigureCoreLayout.
		/// </summary>
		double gridSpacing;

		public HierarchicLayout()
		{
			// The base class's generic parallel-edge, self-loop, component and hide-groups stages
			// are switched off.
			ParallelEdgeRouterEnabled = false;
			SelfLoopRouterEnabled = false;
			ComponentLayoutEnabled = false;
			HideGroupsStageEnabled = false;
			// Written straight to the field, bypassing the validation in the LayoutMode setter.
			layoutMode = 1;
			// Reading this property creates the core through the virtual
			// CreateHierarchicLayoutCore, so an override runs before a derived class's constructor
			// body.
			HierarchicLayoutCore core = HierarchicLayoutCore;
			// The core's own labeling, sequencer and layerer become this layout's defaults;
			// IntegratedEdgeLabeling later reinstalls the labeling stage from here.
			defaultLabeling = core.Labeling;
			fromScratchSequencer = core.Sequencer;
			fromScratchLayerer = core.Layerer;
			PartitionGridLayoutStage partitionGridLayoutStage = new PartitionGridLayoutStage();
			// The same partition grid stage instance is registered with the core as an algorithm
			// property and added to this layout's stage list.
			core.SetAlgorithmProperty("HierarchicLayouter.PartitionGridLayoutStage.Instance", partitionGridLayoutStage);
			AppendStage(partitionGridLayoutStage);
			// Kept in a field so ApplyLayout can pass this layout to the stage before every run.
			subComponentLayoutStage = new SubComponentLayoutStage();
			PrependStage(subComponentLayoutStage);
			PrependStage(new PortCandidateConstraintStage());
			OrientationLayout orientationLayout = new OrientationLayout();
			// The orientation stage is set not to handle edge labels.
			orientationLayout.ConsiderEdgeLabels = false;
			OrientationLayout = orientationLayout;
		}

		protected virtual DefaultDrawingDistanceCalculator DefaultDrawingDistanceCalculator
		{
			get
			{
				// The distance properties only work with the default calculator type; any other
				// calculator makes them throw InvalidOperationException.
				IDrawingDistanceCalculator drawingDistanceCalculator = HierarchicLayoutCore.DrawingDistanceCalculator;
				if (!(drawingDistanceCalculator is DefaultDrawingDistanceCalculator))
				{
					throw new InvalidOperationException("Only supports this property if an instance of DefaultDrawingDistanceCalculator is used in HierarchicLayouter.");
				}
				return (DefaultDrawingDistanceCalculator)drawingDistanceCalculator;
			}
		}

		/// <summary>
		/// Virtual factory, called at most once by the HierarchicLayoutCore getter.
		/// </summary>
		protected virtual HierarchicLayoutCore CreateHierarchicLayoutCore()
		{
			return new HierarchicLayoutCore();
		}

		HierarchicLayoutCore coreLayout;

		public virtual HierarchicLayoutCore HierarchicLayoutCore
		{
			get
			{
				// Created on first access and reused afterwards, so all settings that forward to
				// the core act on one instance.
				if (coreLayout == null)
				{
					coreLayout = CreateHierarchicLayoutCore();
				}
				return coreLayout;
			}
		}

		/// <summary>
		/// Tries to determine the <see cref="T:zaldaNia.Layout.Hierarchic.LayeringStrategy"/> in use.
		/// </summary>
		public virtual LayeringStrategy FromScratchLayeringStrategy
		{
			set
			{
				// The cases below build only the inner layerer; the component wrapper is chosen
				// after the switch.
				ILayerer layerer = null;
				switch (value)
				{
					case LayeringStrategy.HierarchicalTopmost:
						layerer = new TopologicalLayerer
						{
							RankingPolicy = RankingPolicy.NoReranking
						};
						break;
					case LayeringStrategy.HierarchicalOptimal:
						layerer = new WeightedLayerer(null);
						break;
					case LayeringStrategy.HierarchicalTightTree:
						layerer = new TopologicalLayerer
						{
							RankingPolicy = RankingPolicy.TightTree
						};
						break;
					case LayeringStrategy.HierarchicalDownshift:
						layerer = new TopologicalLayerer
						{
							RankingPolicy = RankingPolicy.DownShift
						};
						break;
					case LayeringStrategy.Bfs:
						layerer = new BFSLayerer();
						// Writes to the coreLayout field directly. ConfigureCoreLayout sets
						// considerGroupNodeEdges to true only when no bool is already stored, so
						// this false is kept on later runs.
						coreLayout.SetAlgorithmProperty("y.layout.hierarchic.incremental.HierarchicLayouter.considerGroupNodeEdges", false);
						break;
					// FromSketch and UserDefined install their layerer without a component
					// wrapper, turn off recursive group layering and return before the wrapping
					// step.
					case LayeringStrategy.FromSketch:
						FromScratchLayerer = new AsIsLayerer();
						RecursiveGroupLayering = false;
						return;
					case LayeringStrategy.UserDefined:
						FromScratchLayerer = new GivenLayersLayerer();
						RecursiveGroupLayering = false;
						return;
					default:
						throw new ArgumentException("Unknown strategy: " + ((sbyte)value).ToString());
				}
				// Under Compact the layerer is wrapped in the aspect-ratio component layerer;
				// otherwise it is wrapped in MultiComponentLayerer.
				if (componentArrangementPolicy == (sbyte) ComponentArrangementPolicy.Compact)
				{
					AspectRatioComponentLayerer aspectRatioComponentLayerer = new AspectRatioComponentLayerer(layerer);
					FromScratchLayerer = aspectRatioComponentLayerer;
					return;
				}
				FromScratchLayerer = new MultiComponentLayerer(layerer);
			}
			get
			{
				// Unwraps at most one MultiComponentLayerer, then one AspectRatioComponentLayerer,
				// then one DelegatingLayerer, in that order, and then maps the inner type to a
				// strategy.
				object obj = FromScratchLayerer;
				if (obj is MultiComponentLayerer)
				{
					obj = ((MultiComponentLayerer)obj).SingleComponentLayerer;
				}
				if (obj is AspectRatioComponentLayerer)
				{
					obj = ((AspectRatioComponentLayerer)obj).SingleComponentLayerer;
				}
				if (obj is DelegatingLayerer)
				{
					obj = ((DelegatingLayerer)obj).LayerAssigner;
				}
				if (obj is TopologicalLayerer)
				{
					switch (((TopologicalLayerer)obj).RankingPolicy)
					{
						case RankingPolicy.NoReranking:
							return LayeringStrategy.HierarchicalTopmost;
						case RankingPolicy.DownShift:
							return LayeringStrategy.HierarchicalDownshift;
						case RankingPolicy.TightTree:
							return LayeringStrategy.HierarchicalTightTree;
					}
				}
				else
				{
					if (obj is WeightedLayerer)
					{
						return LayeringStrategy.HierarchicalOptimal;
					}
					if (obj is AsIsLayerer)
					{
						return LayeringStrategy.FromSketch;
					}
					if (obj is GivenLayersLayerer)
					{
						return LayeringStrategy.UserDefined;
					}
					if (obj is BFSLayerer)
					{
						return LayeringStrategy.Bfs;
					}
				}
				// Reached for any unrecognised layerer and for a TopologicalLayerer with another
				// ranking policy; the ComponentArrangementPolicy setter uses Unknown to leave such
				// layerers alone.
				return LayeringStrategy.Unknown;
			}
		}

		/// <summary>
		/// Follows AssociatedEdge links until one is null or points back to the current edge.
		/// Example: e1 linked to e2 and e2 with no link returns e2; an edge with no link returns
		/// itself.
		/// </summary>
		public static Edge GetOriginalEdge(Edge edge, ILayoutDataProvider layoutDataProvider)
		{
			Edge edge2 = edge;
			Edge associatedEdge;
			for (associatedEdge = layoutDataProvider.GetEdgeData(edge2).AssociatedEdge; associatedEdge != null; associatedEdge = layoutDataProvider.GetEdgeData(edge2).AssociatedEdge)
			{
				// An edge linked to itself ends the walk there.
				if (edge2 == associatedEdge)
				{
					break;
				}
				edge2 = associatedEdge;
			}
			return edge2;
		}

		/// <summary>
		/// Gives each distinct swimlane descriptor one shared representative, orders movable lanes,
		/// and writes each lane's final position into its descriptor's ClientObject.
		/// </summary>
		private void AssignSwimlanePositions(LayoutGraph graph)
		{
			IDataProvider swimlaneDescriptorDpKey = graph.GetDataProvider(SwimlaneDescriptorDpKey);
			if (swimlaneDescriptorDpKey == null)
			{
				// Without swimlane descriptors the method does nothing and creates no node map.
				return;
			}
			INodeMap map = graph.CreateNodeMap();
			IDictionary<object, object> hashMap = new HashMap();
			YList yList = new YList();
			bool flag = false;
			INodeCursor nodeCursor = graph.GetNodeCursor();
			while (nodeCursor.Ok)
			{
				zaldaNia.Algorithms.Node node = nodeCursor.Node;
				SwimlaneDescriptor swimlaneDescriptor = (SwimlaneDescriptor)swimlaneDescriptorDpKey.Get(node);
				if (swimlaneDescriptor != null)
				{
					// The first node with a given descriptor creates its representative; later
					// nodes reuse it, so every node in a lane points to one object.
					if (!hashMap.ContainsKey(swimlaneDescriptor))
					{
						yList.Add(swimlaneDescriptor);
						// The second argument is true for lanes whose index is not fixed.
						Swimlanes.SwimlaneRepresentative representative = new Swimlanes.SwimlaneRepresentative(0, !swimlaneDescriptor.IndexFixed);
						map.Set(node, representative);
						hashMap[swimlaneDescriptor] = representative;
					}
					else
					{
						Swimlanes.SwimlaneRepresentative swimlaneRepresentative = (Swimlanes.SwimlaneRepresentative)hashMap[swimlaneDescriptor];
						map.Set(node, swimlaneRepresentative);
					}
					// Becomes true as soon as one lane is movable.
					flag = (flag || !swimlaneDescriptor.IndexFixed);
				}
				nodeCursor.Next();
			}
			// If every lane index is fixed, nothing is sorted, arranged or written back.
			if (flag)
			{
                // The comparer puts movable lanes before fixed ones and orders movable lanes by
                // their own CompareTo.
                yList.Sort(new SwimlaneDescriptorComparer());
				int num = 0;
				ICursor cursor = yList.Cursor();
				while (cursor.Ok)
				{
					((Swimlanes.SwimlaneRepresentative)hashMap[cursor.Current]).SwimlanePos = num++;
					cursor.Next();
				}
                // The loop below reads SwimlanePos after this call, so whatever position the
                // arrangement leaves in each representative ends up in ClientObject.
                Swimlanes.ArrangeSwimlanes(graph, map, 5, SwimlanesMode.MeasureLaneUsage);
				INodeCursor nodeCursor2 = graph.GetNodeCursor();
				while (nodeCursor2.Ok)
				{
					zaldaNia.Algorithms.Node node2 = nodeCursor2.Node;
					SwimlaneDescriptor swimlaneDescriptor2 = (SwimlaneDescriptor)swimlaneDescriptorDpKey.Get(node2);
					if (swimlaneDescriptor2 != null)
					{
						Swimlanes.SwimlaneRepresentative swimlaneRepresentative2 = (Swimlanes.SwimlaneRepresentative)map.Get(node2);
						// Every node of a lane writes the same value, because all of them share
						// one representative.
						swimlaneDescriptor2.ClientObject = swimlaneRepresentative2.SwimlanePos;
					}
					nodeCursor2.Next();
				}
			}
			// The node map is released on the path that created it.
			graph.DisposeNodeMap(map);
		}

		readonly SubComponentLayoutStage subComponentLayoutStage;

		public override void ApplyLayout(LayoutGraph graph)
		{
			// The sub-component stage gets a reference to this layout before the base class runs
			// the stage pipeline.
			subComponentLayoutStage.SetHierarchicLayout(this);
			base.ApplyLayout(graph);
		}

		public override void ApplyLayoutCore(LayoutGraph graph)
		{
			// A null graph is ignored without error.
			if (graph == null)
			{
				return;
			}
            // Swimlane positions are assigned before the core is configured and run.
            AssignSwimlanePositions(graph);
			HierarchicLayoutCore hierarchicLayoutCore = HierarchicLayoutCore;
			ConfigureCoreLayout(graph, hierarchicLayoutCore);
			IDataProvider dataProvider = graph.GetDataProvider(zaldaNia.Layout.Hierarchic.HierarchicLayoutCore.EdgeLayoutDescriptorDpKey);
			IDataProvider dataProvider2;
			if (dataProvider == null)
			{
				// With no per-element descriptors, every edge receives the layout-wide
				// EdgeLayoutDescriptor.
				dataProvider2 = DataProviders.CreateConstantDataProvider(EdgeLayoutDescriptor);
			}
			else
			{
				// The graph's provider is removed so the wrapper can take its key. The original
				// stays in dataProvider so it can be restored in the finally block.
				graph.RemoveDataProvider(zaldaNia.Layout.Hierarchic.HierarchicLayoutCore.EdgeLayoutDescriptorDpKey);
				dataProvider2 = new FallbackDataProvider(dataProvider, EdgeLayoutDescriptor);
			}
			graph.AddDataProvider(zaldaNia.Layout.Hierarchic.HierarchicLayoutCore.EdgeLayoutDescriptorDpKey, dataProvider2);
			IDataProvider dataProvider3 = graph.GetDataProvider(zaldaNia.Layout.Hierarchic.HierarchicLayoutCore.NodeLayoutDescriptorDpKey);
			if (dataProvider3 == null)
			{
				dataProvider2 = DataProviders.CreateConstantDataProvider(NodeLayoutDescriptor);
			}
			else
			{
				graph.RemoveDataProvider(zaldaNia.Layout.Hierarchic.HierarchicLayoutCore.NodeLayoutDescriptorDpKey);
				// The wrapper returns per-node descriptors where present and the layout-wide
				// NodeLayoutDescriptor where the inner provider yields null.
				dataProvider2 = new FallbackDataProvider(dataProvider3, NodeLayoutDescriptor);
			}
			graph.AddDataProvider(zaldaNia.Layout.Hierarchic.HierarchicLayoutCore.NodeLayoutDescriptorDpKey, dataProvider2);
			IDataProvider dataProvider4 = null;
			IDataProvider dataProvider5 = null;
			IDataProvider dataProvider6 = null;
			// Outside incremental mode, incremental hints, alternative group bounds and
			// alternative edge paths are hidden from the core and kept for restoring.
			if (LayoutMode != LayoutMode.Incremental)
			{
				dataProvider4 = graph.GetDataProvider(IncrementalHintsDpKey);
				graph.RemoveDataProvider(IncrementalHintsDpKey);
				dataProvider5 = graph.GetDataProvider(AlternativeGroupBoundsDpKey);
				graph.RemoveDataProvider(AlternativeGroupBoundsDpKey);
				dataProvider6 = graph.GetDataProvider(AlternativeEdgePathDpKey);
				graph.RemoveDataProvider(AlternativeEdgePathDpKey);
			}
			try
			{
				hierarchicLayoutCore.ApplyLayoutCore(graph);
			}
			finally
			{
				// Runs even if the core throws: the wrappers are removed and the original
				// providers are re-added, so keys that had no provider before the run end up with
				// none again.
				graph.RemoveDataProvider(zaldaNia.Layout.Hierarchic.HierarchicLayoutCore.EdgeLayoutDescriptorDpKey);
				if (dataProvider != null)
				{
					graph.AddDataProvider(zaldaNia.Layout.Hierarchic.HierarchicLayoutCore.EdgeLayoutDescriptorDpKey, dataProvider);
				}
				graph.RemoveDataProvider(zaldaNia.Layout.Hierarchic.HierarchicLayoutCore.NodeLayoutDescriptorDpKey);
				if (dataProvider3 != null)
				{
					graph.AddDataProvider(zaldaNia.Layout.Hierarchic.HierarchicLayoutCore.NodeLayoutDescriptorDpKey, dataProvider3);
				}
				if (dataProvider4 != null)
				{
					graph.AddDataProvider(IncrementalHintsDpKey, dataProvider4);
				}
				if (dataProvider5 != null)
				{
					graph.AddDataProvider(AlternativeGroupBoundsDpKey, dataProvider5);
				}
				if (dataProvider6 != null)
				{
					graph.AddDataProvider(AlternativeEdgePathDpKey, dataProvider6);
				}
				// Called last, after the graph's providers are back in place.
				DisposeCoreLayout(graph, hierarchicLayoutCore);
			}
		}

		/// <summary>
		/// Calculates the mirror mode of the current configuration.
		/// </summary>
		protected virtual MirrorModes GetMirrorMode()
		{
			// When no OrientationLayout stage is set, BottomToTop is returned as the mirror mode.
			ILayoutStage layoutStage = OrientationLayout;
			if (layoutStage is OrientationLayout)
			{
				return ((OrientationLayout)layoutStage).MirrorMode;
			}
			return MirrorModes.BottomToTop;
		}

		private bool HasPortLabelPreferences(LayoutGraph graph)
		{
			IDataProvider dataProvider = graph.GetDataProvider(LabelLayoutKeys.EdgeLabelLayoutDpKey);
			// Port label preferences are only checked when integrated edge labeling is on and the
			// graph has edge label data.
			if (dataProvider != null && integratedEdgeLabeling)
            {
                IEdgeCursor edgeCursor = graph.GetEdgeCursor();
                while (edgeCursor.Ok)
                {
                    zaldaNia.Algorithms.Edge edge = edgeCursor.Edge;
                    LabelLayoutData[] array = (LabelLayoutData[])dataProvider.Get(edge);
                    if (array != null)
                    {
                        for (int i = 0; i < array.Length; i++)
                        {
                            PreferredPlacementDescriptor preferredPlacementDescriptor = array[i].PreferredPlacementDescriptor;
                            // Returns on the first label whose preferred placement is at the
                            // source or target port.
                            if (preferredPlacementDescriptor.IsAtTargetPort || preferredPlacementDescriptor.IsAtSourcePort)
                            {
                                return true;
                            }
                        }
                    }
                    edgeCursor.Next();
                }
                return false;
            }
			return false;
		}

		/// <summary>
		/// Configures the core layout according to the current configuration.
		/// </summary>
		protected virtual void ConfigureCoreLayout(LayoutGraph graph, HierarchicLayoutCore coreLayouter)
		{
			// An optimizer is only created when the core has none. The ownership flag is set only
			// when this layout creates one, so DisposeCoreLayout clears only that optimizer.
			ownsPortConstraintOptimizer = false;
			// A port candidate optimizer is created only when the core has none.
			if (coreLayouter.PortConstraintOptimizer == null)
			{
				// Any node port candidate set, any source or target port candidate collection, or
				// any port label preference calls for an optimizer.
				if (graph.GetDataProvider(PortCandidateSet.NodePortCandidateSetDpKey) != null || graph.GetDataProvider(PortCandidate.SourcePortCandidateCollectionDpKey) != null || graph.GetDataProvider(PortCandidate.TargetPortCandidateCollectionDpKey) != null || HasPortLabelPreferences(graph))
				{
					PortCandidateOptimizer portCandidateOptimizer = new PortCandidateOptimizer();
					// Orientation and mirror mode are copied into the optimizer when it is
					// created.
					portCandidateOptimizer.LayoutOrientation = LayoutOrientation;
					portCandidateOptimizer.MirrorMode = GetMirrorMode();
					coreLayouter.PortConstraintOptimizer = portCandidateOptimizer;
					ownsPortConstraintOptimizer = true;
				}
			}
			coreLayouter.OrientationLayout = OrientationLayout;
			if (automaticEdgeGrouping)
			{
				// The group-id providers are hidden while the core groups edges automatically;
				// DisposeCoreLayout restores them.
				savedSourceGroupIds = graph.GetDataProvider(PortConstraintKeys.SourceGroupIdDpKey);
				graph.RemoveDataProvider(PortConstraintKeys.SourceGroupIdDpKey);
				savedTargetGroupIds = graph.GetDataProvider(PortConstraintKeys.TargetGroupIdDpKey);
				graph.RemoveDataProvider(PortConstraintKeys.TargetGroupIdDpKey);
			}
			coreLayouter.SetAlgorithmProperty("y.layout.hierarchic.incremental.HierarchicLayouter.layoutOrientation", (sbyte)LayoutOrientation);
			coreLayouter.SetAlgorithmProperty("y.layout.hierarchic.incremental.HierarchicLayouter.mirrorMask", (int)GetMirrorMode());
			coreLayouter.SetAlgorithmProperty("y.layout.hierarchic.incremental.HierarchicLayouter.automaticEdgeGroupingEnabled", AutomaticEdgeGrouping ? true : false);
			coreLayouter.SetAlgorithmProperty("y.layout.hierarchic.incremental.HierarchicLayouter.backloopRoutingEnabled", BackLoopRouting ? true : false);
			coreLayouter.SetAlgorithmProperty("y.layout.hierarchic.incremental.HierarchicLayouter.backloopRoutingForSelfloopsEnabled", BackLoopRoutingForSelfLoops ? true : false);
			coreLayouter.MaximumDuration = MaximumDuration;
			coreLayouter.SetAlgorithmProperty("DefaultEdgeRouter.defaultMinLayerDistance", minimumLayerDistance);
			coreLayouter.SetAlgorithmProperty("DefaultEdgeRouter.minimumNodeToEdgeDistance", NodeToEdgeDistance);
			// The minimum edge distance comes from the edge descriptor, not from
			// EdgeToEdgeDistance.
			coreLayouter.SetAlgorithmProperty("DefaultEdgeRouter.minimumEdgeDistance", EdgeLayoutDescriptor.MinimumDistance);
			coreLayouter.SetAlgorithmProperty("y.layout.hierarchic.incremental.HierarchicLayouter.RecursiveGroupLayerer.enabled", RecursiveGroupLayering ? true : false);
			// Set only when no bool is stored yet. Once one is present, including from an earlier
			// run, later changes to RecursiveGroupLayering no longer affect this property.
			if (!(coreLayouter.GetAlgorithmProperty("y.layout.hierarchic.incremental.HierarchicLayouter.RecursiveGroupLayerer.interEdgePromotionEnabled") is bool?))
			{
				coreLayouter.SetAlgorithmProperty("y.layout.hierarchic.incremental.HierarchicLayouter.RecursiveGroupLayerer.interEdgePromotionEnabled", RecursiveGroupLayering ? true : false);
			}
			// Defaults to true only when absent, so a false stored by the Bfs strategy or by a
			// caller is kept.
			if (!(coreLayouter.GetAlgorithmProperty("y.layout.hierarchic.incremental.HierarchicLayouter.considerGroupNodeEdges") is bool?))
			{
				coreLayouter.SetAlgorithmProperty("y.layout.hierarchic.incremental.HierarchicLayouter.considerGroupNodeEdges", true);
			}
			coreLayouter.SetAlgorithmProperty("y.layout.hierarchic.incremental.HierarchicLayouter.RecursiveGroupLayerer.alignment", (sbyte)GroupAlignmentPolicy);
			coreLayouter.SetAlgorithmProperty("y.layout.hierarchic.incremental.HierarchicLayouter.RecursiveGroupLayerer.compactionEnabled", CompactGroups ? true : false);
			HierarchicLayoutCore hierarchicLayoutCore = coreLayouter;
			string propertyName = "y.layout.hierarchic.incremental.HierarchicLayouter.useAspectRatioLayerer";
			int arg;
            // arg is 1 only under the Compact policy.
            if (componentArrangementPolicy != (sbyte) ComponentArrangementPolicy.Compact)
            {
                arg = 0;
            }
            else
            {
                arg = 1;
            }
            hierarchicLayoutCore.SetAlgorithmProperty(propertyName, arg != 0 ? true : false);
			// Overlap is allowed exactly when SeparateLayers is false.
			coreLayouter.SetAlgorithmProperty("y.layout.hierarchic.incremental.HierarchicLayouter.layerOverlapAllowed", SeparateLayers ? false : true);
			coreLayouter.SetAlgorithmProperty("HierarchicLayouter.stopAfterLayering", StopAfterLayering ? true : false);
			coreLayouter.SetAlgorithmProperty("HierarchicLayouter.stopAfterSequencing", StopAfterSequencing ? true : false);
			coreLayouter.SetAlgorithmProperty("HierarchicLayouter.isIncrementalMode", (sbyte)LayoutMode);
			switch (LayoutMode)
			{
				case LayoutMode.FromScratch:
				{
					// From scratch, the stored layerer is wrapped in a
					// ConstraintIncrementalLayerer when partition grid rows, layer constraints or
					// mixed edge directedness are present, unless it already is one.
					ILayerer layerer = FromScratchLayerer;
					if ((PartitionGrid.HasMultipleRows(graph) || graph.GetDataProvider(LayerConstraintsKeys.LayerConstraintsKey) != null || HasNonUniformEdgeDirectedness(graph)) && !(layerer is ConstraintIncrementalLayerer))
					{
						ConstraintIncrementalLayerer constraintIncrementalLayerer = new ConstraintIncrementalLayerer(layerer);
						// Edges within one layer are allowed only when edge directedness is mixed.
						constraintIncrementalLayerer.AllowSameLayerEdges = HasNonUniformEdgeDirectedness(graph);
						// The wrapper goes to the core only; FromScratchLayerer keeps the
						// unwrapped layerer, so the wrapper is not nested again on later runs.
						coreLayouter.Layerer = constraintIncrementalLayerer;
					}
					else
					{
						coreLayouter.Layerer = layerer;
					}
					coreLayouter.Sequencer = FromScratchSequencer;
					break;
				}
				case LayoutMode.Incremental:
					// Incremental mode uses the fixed-elements layerer and sequencer, which
					// default to the as-is implementations.
					coreLayouter.Layerer = FixedElementsLayerer;
					coreLayouter.Sequencer = FixedElementsSequencer;
					break;
			}
			coreLayouter.GridSpacing = GridSpacing;
		}

		private static bool HasNonUniformEdgeDirectedness(LayoutGraph graph)
		{
            // Returns true when any edge has directedness zero or below, or differs from the first
            // edge's value. Example: 1.0, 1.0 gives false; 1.0, 0.5 gives true; a first edge at
            // 0.0 gives true at once.
            IDataProvider dataProvider = graph.GetDataProvider(EdgeDirectednessDpKey);
            if (dataProvider != null && graph.EdgeCount != 0)
            {
                double firstDirectedness = dataProvider.GetDouble(graph.FirstEdge);
                IEdgeCursor edgeCursor = graph.GetEdgeCursor();
                while (edgeCursor.Ok)
                {
                    zaldaNia.Algorithms.Edge edge = edgeCursor.Edge;
                    double directedness = dataProvider.GetDouble(edge);
                    if (directedness <= 0.0 || directedness != firstDirectedness)
                    {
                        return true;
                    }
                    edgeCursor.Next();
                }
                return false;
            }
            return false;
		}

		/// <summary>
		/// Disposes the layouter. 
		/// </summary>
		protected virtual void DisposeCoreLayout(LayoutGraph graph, HierarchicLayoutCore coreLayouter)
		{
			// Clears only an optimizer created by ConfigureCoreLayout in this run.
			if (ownsPortConstraintOptimizer)
			{
				coreLayouter.PortConstraintOptimizer = null;
			}
			if (savedSourceGroupIds != null)
			{
				graph.AddDataProvider(PortConstraintKeys.SourceGroupIdDpKey, savedSourceGroupIds);
				// The field is reset so a later run without automatic grouping does not add a
				// stale provider back.
				savedSourceGroupIds = null;
			}
			if (savedTargetGroupIds != null)
			{
				graph.AddDataProvider(PortConstraintKeys.TargetGroupIdDpKey, savedTargetGroupIds);
				savedTargetGroupIds = null;
			}
		}

		/// <summary>
		/// Creates an <see cref="T:zaldaNia.Layout.Hierarchic.IIncrementalHintsFactory"/> that is configured for use with the currently specified <see cref="P:zaldaNia.Layout.Hierarchic.HierarchicLayout.LayoutMode" />.
		/// This factory may be used to specify additional hints that influence the layouter as for a given
		/// sketch.
		/// </summary>
		/// <returns>new factory appropriate for the current configuration</returns>
		/// <seealso cref="P:zaldaNia.Layout.Hierarchic.HierarchicLayout.LayoutMode"/>
		public virtual IIncrementalHintsFactory CreateIncrementalHintsFactory()
		{
			// Delegates to the core, so the factory matches the core instance this layout uses.
			return HierarchicLayoutCore.CreateIncrementalHintsFactory();
		}

		/// <summary>
		/// Creates an <see cref="T:zaldaNia.Layout.Hierarchic.ISequenceConstraintFactory"/> related to a given graph.
		/// </summary>
		/// <param name="graph">graph the factory refers to.</param>
		/// <returns>
		/// an <see cref="T:zaldaNia.Layout.Hierarchic.ISequenceConstraintFactory"/> for further configuration of
		/// sequence preferences between nodes.
		/// </returns>
		public virtual ISequenceConstraintFactory CreateSequenceConstraintFactory(LayoutGraph graph)
		{
			return HierarchicLayoutCore.CreateSequenceConstraintFactory(graph);
		}

		/// <summary>
		/// Creates an <see cref="T:zaldaNia.Layout.Hierarchic.ILayerConstraintFactory"/> related to a given graph.
		/// </summary>
		/// <param name="graph">graph the factory refers to.</param>
		/// <returns>
		/// an <see cref="T:zaldaNia.Layout.Hierarchic.ILayerConstraintFactory"/> for further configuration of
		/// layer preferences between nodes.
		/// </returns>
		public virtual ILayerConstraintFactory CreateLayerConstraintFactory(Algorithms.Graph graph)
		{
			return HierarchicLayoutCore.CreateLayerConstraintFactory(graph);
		}

		private ILayerer fixedElementsLayerer;

		private ISequencer fixedElementsSequencer;

		private ILayerer fromScratchLayerer;

		public virtual ILayerer FromScratchLayerer
		{
			set
			{
				// Null is rejected because ConfigureCoreLayout assigns this layerer to the core
				// without further checks.
				if (value == null)
				{
					throw new ArgumentException();
				}
				fromScratchLayerer = value;
			}
			get
			{
				return fromScratchLayerer;
			}
		}

		private ISequencer fromScratchSequencer;

		public virtual ISequencer FromScratchSequencer
		{
			set
			{
				if (value == null)
				{
					throw new ArgumentException();
				}
				fromScratchSequencer = value;
			}
			get
			{
				return fromScratchSequencer;
			}
		}

		public virtual INodePlacer NodePlacer
		{
			set
			{
				if (value == null)
				{
					throw new ArgumentException();
				}
				HierarchicLayoutCore.NodePlacer = value;
			}
			get
			{
				return HierarchicLayoutCore.NodePlacer;
			}
		}

		public virtual ILayerer FixedElementsLayerer
		{
			set
			{
				if (value == null)
				{
					throw new ArgumentException();
				}
				fixedElementsLayerer = value;
			}
			get
			{
				// The as-is layerer is created on first access when none was set.
				if (fixedElementsLayerer == null)
				{
					fixedElementsLayerer = new AsIsLayerer();
				}
				return fixedElementsLayerer;
			}
		}

		public virtual ISequencer FixedElementsSequencer
		{
			set
			{
				if (value == null)
				{
					throw new ArgumentException();
				}
				fixedElementsSequencer = value;
			}
			get
			{
				// The as-is sequencer is created on first access when none was set.
				if (fixedElementsSequencer == null)
				{
					fixedElementsSequencer = new AsIsSequencer();
				}
				return fixedElementsSequencer;
			}
		}

		private sbyte layoutMode;

		/// <summary>
		/// Specifies how the graph is laid out.
		/// </summary>
		/// <remarks>
		/// <para>
		/// The layout can be incremental or from scratch. 
		/// </para>
		/// Incremental layout takes the current graph layout as sketch for the next layout phase.
		/// </remarks>
		public virtual LayoutMode LayoutMode
		{
			set
			{
				// Only FromScratch and Incremental are accepted.
				if (value != LayoutMode.FromScratch && value != LayoutMode.Incremental)
				{
					throw new ArgumentException();
				}
				layoutMode = (sbyte)value;
			}
			get
			{
				return (LayoutMode)layoutMode;
			}
		}

		private EdgeLayoutDescriptor edgeLayoutDescriptor;

		/// <summary>
		/// Creates the default descriptor for the edges.
		/// </summary>
		protected virtual EdgeLayoutDescriptor CreateEdgeLayoutDescriptor()
		{
			return new EdgeLayoutDescriptor();
		}

		public virtual EdgeLayoutDescriptor EdgeLayoutDescriptor
		{
			set
			{
				if (value == null)
				{
					throw new ArgumentException();
				}
				edgeLayoutDescriptor = value;
			}
			get
			{
				// Created through the virtual factory on first access, so subclasses can provide
				// their own default descriptor.
				if (edgeLayoutDescriptor == null)
				{
					edgeLayoutDescriptor = CreateEdgeLayoutDescriptor();
				}
				return edgeLayoutDescriptor;
			}
		}

		private NodeLayoutDescriptor nodeLayoutDescriptor;

		/// <summary>
		/// Refines the default descriptor for the nodes.
		/// <para>
		/// Override this method to be able to use a fine-tuned layout descriptor object.
		/// </para>
		/// </summary>
		protected virtual NodeLayoutDescriptor CreateNodeLayoutDescriptor()
		{
			return new NodeLayoutDescriptor();
		}

		public virtual NodeLayoutDescriptor NodeLayoutDescriptor
		{
			set
			{
				if (value == null)
				{
					throw new ArgumentException();
				}
				nodeLayoutDescriptor = value;
			}
			get
			{
				if (nodeLayoutDescriptor == null)
				{
					// Created through the virtual factory on first access; ApplyLayoutCore serves
					// it for nodes without their own descriptor.
					nodeLayoutDescriptor = CreateNodeLayoutDescriptor();
				}
				return nodeLayoutDescriptor;
			}
		}

		public static readonly EdgeDpKey<double> EdgeDirectednessDpKey = new EdgeDpKey<double>(typeof(HierarchicLayout), "EdgeDirectednessDpKey");

		public static readonly EdgeDpKey<double> EdgeCrossingCostDpKey = new EdgeDpKey<double>(typeof(HierarchicLayout), "EdgeCrossingCostDpKey");

		public static readonly NodeDpKey<double> GroupBorderCrossingCostDpKey = new NodeDpKey<double>(typeof(HierarchicLayout), "GroupBorderCrossingCostDpKey");

		public static readonly EdgeDpKey<int> CriticalEdgePriorityDpKey = new EdgeDpKey<int>(typeof(HierarchicLayout), "CriticalEdgePriorityDpKey");

		public static readonly EdgeDpKey<double> EdgeThicknessDpKey = new EdgeDpKey<double>(typeof(HierarchicLayout), "EdgeThicknessDpKey");

		public static readonly EdgeDpKey<BusDescriptor> BusDescriptorDpKey = new EdgeDpKey<BusDescriptor>(typeof(HierarchicLayout), "BusDescriptorDpKey");

		/// <summary>
		/// These keys are the core's own key objects, so data registered under either name reaches
		/// the core.
		/// </summary>
		public static readonly GraphObjectDpKey<object> IncrementalHintsDpKey = zaldaNia.Layout.Hierarchic.HierarchicLayoutCore.IncrementalHintsDpKey;

		public static readonly NodeDpKey<int> LayerIndexDpKey = zaldaNia.Layout.Hierarchic.HierarchicLayoutCore.LayerIndexDpKey;

		public static readonly NodeDpKey<int> SequenceIndexDpKey = zaldaNia.Layout.Hierarchic.HierarchicLayoutCore.SequenceIndexDpKey;

		public static readonly NodeDpKey<SwimlaneDescriptor> SwimlaneDescriptorDpKey = zaldaNia.Layout.Hierarchic.HierarchicLayoutCore.SwimlaneDescriptorDpKey;

		/// <summary>
		/// ApplyLayoutCore hides this key and AlternativeEdgePathDpKey from the core unless the
		/// layout mode is incremental.
		/// </summary>
		public static readonly NodeDpKey<YRectangle> AlternativeGroupBoundsDpKey = new NodeDpKey<YRectangle>(typeof(HierarchicLayout), "AlternativeGroupBoundsDpKey");

		public static readonly EdgeDpKey<YPointPath> AlternativeEdgePathDpKey = new EdgeDpKey<YPointPath>(typeof(HierarchicLayout), "AlternativeEdgePathDpKey");

		public static readonly NodeDpKey<bool> FolderNodesDpKey = new NodeDpKey<bool>(typeof(HierarchicLayout), "FolderNodesDpKey");

		public static readonly NodeDpKey<object> SubComponentIdDpKey = new NodeDpKey<object>(typeof(HierarchicLayout), "SubComponentIdDpKey");

		public static readonly NodeDpKey<ILayoutAlgorithm> SubComponentLayoutAlgorithmDpKey = new NodeDpKey<ILayoutAlgorithm>(typeof(HierarchicLayout), "SubComponentLayoutAlgorithmDpKey");

		public static readonly NodeDpKey<bool> UniformPortAssignmentGroupsDpKey = new NodeDpKey<bool>(typeof(HierarchicLayout), "UniformPortAssignmentGroupsDpKey");

		public static readonly GraphDpKey<object> SequenceConstraintsMementoDpKey = new GraphDpKey<object>(typeof(HierarchicLayout), "SequenceConstraintsMementoDpKey");

        public static readonly GraphDpKey<object> LayerConstraintsMementoDpKey = new GraphDpKey<object>(typeof(HierarchicLayout), "LayerConstraintsMementoDpKey");

		/// <summary>
		/// Wraps a provider so that a null result is replaced by one fixed fallback object.
		/// </summary>
		private sealed class FallbackDataProvider : DataProviderAdapter
		{
			public override object Get(object dataHolder)
			{
				object obj = provider.Get(dataHolder);
				// Only null triggers the fallback; any other value, including a default-looking
				// one, is passed through.
				if (obj == null)
				{
					return fallback;
				}
				return obj;
			}

			public FallbackDataProvider(IDataProvider innerProvider, object fallbackValue)
			{
				provider = innerProvider;
				fallback = fallbackValue;
			}

			private readonly IDataProvider provider;

			private readonly object fallback;
		}

		/// <summary>
		/// Sorts swimlane descriptors so that movable lanes come first.
		/// </summary>
		private class SwimlaneDescriptorComparer : IComparer<object>, Comparers.IOrderedComparer
		{
			public virtual int Compare(object edge1, object edge2)
			{
				SwimlaneDescriptor swimlaneDescriptor = (SwimlaneDescriptor)edge1;
				SwimlaneDescriptor swimlaneDescriptor2 = (SwimlaneDescriptor)edge2;
				// Two fixed lanes compare equal, and a fixed lane sorts after a movable one.
				if (swimlaneDescriptor.IndexFixed)
				{
					if (swimlaneDescriptor2.IndexFixed)
					{
						return 0;
					}
					return 1;
				}
				if (swimlaneDescriptor2.IndexFixed)
				{
					return -1;
				}
                // Both lanes are movable here, so the order comes from the descriptors' own
                // CompareTo.
                return swimlaneDescriptor.CompareTo(edge2);
            }
			public SwimlaneDescriptorComparer() 
			{
				
			}
		}
	}
}
