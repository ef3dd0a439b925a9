using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout.Organic;
using System;
using System.Collections;
using System.Collections.Generic;
namespace zaldaNia.Layout.Circular
{
	
	/// <summary>This layout creates a layout in which the nodes form a single
	/// cycle.
	/// </summary>
	/// <remarks>
	/// <p>
	/// This layout style arranges the nodes on a circle.
	/// </p>
	/// <p>
	/// The order of the nodes on the cycle is defined by the specified <code>INodeSequencer</code>.
	/// </p>
	/// <p>
	/// Additionally this layout algorithm supports edge bundling. If enabled edges are not drawn as direct lines into the circle but instead
	/// are bundled with edges having a similar angle.
	/// </p>
	/// </remarks>
	public class SingleCycleLayout : MultiStageLayout
	{
		private LayoutGraph layoutGraph;


		private INodeSequencer customNodeSequencer;
		private double fixedRadius = 200;
		private int minimumNodeDistance = 30;
		private bool automaticRadius = true;
		private double lastAppliedRadius;
		private double minimumRadius = 5;
		private double maxExtent;
		private double[] extents;
		private double sumExtents;
		private bool fromSketchMode;
		private double rootAngle;
		private bool customSequencerSet;
		private INodeSequencer defaultNodeSequencer;
		private double initialAngle;
		private bool bundledEdgesEnabled;
		internal virtual LayoutGraph Graph => layoutGraph;
		/// <summary>Gets the extent of the biggest node. This is the computed length of the diagonal of this node.</summary>
		internal virtual double MaxExtent => maxExtent;
		/// <summary>Gets the sum of the extents of the nodes, each including the minimum node distance.</summary>
		internal virtual double SumExtents => sumExtents;
		/// <summary>The initial angle.</summary>
		public virtual double InitialAngle {
			get => initialAngle;
			set => initialAngle = value;
		}

		internal virtual double GetRootAngle()
		{
			return rootAngle;
		}
		internal virtual void SetRootAngle(double rootAngle)
		{
			this.rootAngle = rootAngle;
		}
		/// <summary>This method can be used to construct a useful node sequence and initial angle if the graph will be derived
		/// from a drawing.
		/// </summary>
		/// <remarks>
		/// <p>
		/// If <code>FromSketchMode</code> is enabled then <code>InitialAngle</code> is ignored and instead each node of the
		/// graph will be placed at its initial location as seen from the circle center. This is achieved by
		/// setting the default node sequencer to sort the nodes by their incoming angle to the circle center.
		/// </p>
		/// <p>
		/// When <code>FromSketchMode</code> is enabled, any custom node sequencer set will be ignored.
		/// </p>
		/// </remarks>
		public virtual bool FromSketchMode
		{
			get
			{
				return fromSketchMode;
			}
			set
			{
				fromSketchMode = value;
				// Clearing the cached default makes the getter pick the matching sequencer type
				// again on the next read.
				defaultNodeSequencer = null;
			}
		}
		internal virtual bool IsBundledEdgesEnabled()
		{
			return bundledEdgesEnabled;
		}
		internal virtual void SetBundledEdgesEnabled(bool bundledEdgesEnabled)
		{
			this.bundledEdgesEnabled = bundledEdgesEnabled;
			defaultNodeSequencer = null;
		}
		/// <summary>Creates a new instance using default values.
		/// </summary>
		public SingleCycleLayout()
		{
		}

		/// <summary>The minimum distance between two nodes.</summary>
		/// <exception cref="ArgumentException">If the specified value is negative.</exception>
		public virtual int MinimumNodeDistance {
			get => this.minimumNodeDistance;
			set {
				if (value < 0) {
					throw new System.ArgumentException("Negative minimum node distance: " + value);
				}
				this.minimumNodeDistance = value;
			}
		}

		/// <summary>The radius of the core circle.</summary>
		/// <remarks> This only applies if <see cref="AutomaticRadius"/> is set to false.
		/// </remarks>
		/// <exception cref="ArgumentException">If the specified value is negative.</exception>
		public virtual double FixedRadius {
			get => this.fixedRadius;
			set {
				if (value < 0) {
					throw new System.ArgumentException("Negative fixed radius: " + value);
				}
				this.fixedRadius = value;
			}
		}

		/// <summary>The minimum radius to assume if <see cref="AutomaticRadius"/> is set to true.</summary>
		public virtual double MinimumRadius {
			get => this.minimumRadius;
			set {
				if (value < 0) {
					throw new System.ArgumentException("Negative minimum radius: " + value);
				}
				this.minimumRadius = value;
			}
		}

		/// <summary>If true, the radius of the core circle will be computed automatically such that all nodes fit on it.
		/// Otherwise, the fixed radius is used.
		/// </summary>
		public virtual bool AutomaticRadius {
			get => this.automaticRadius;
			set => this.automaticRadius = value;
		}

		/// <summary>The node sequencer to use.</summary>
		/// <remarks>
		/// <b>Note:</b> this property is ignored if <see cref="FromSketchMode"/> is enabled.
		/// </remarks>
		public virtual INodeSequencer NodeSequencer 
		{
			get
			{
				if (customSequencerSet)
				{
					return customNodeSequencer;
				}
				// The default sequencer is cached until FromSketchMode, bundling, a null
				// assignment or a bundled layout run clears it. Bundling wins over from-sketch mode, which wins over the
				// biconnected default.
				if (defaultNodeSequencer == null)
				{
					if (bundledEdgesEnabled)
					{


						// This binds to the graph stored in layoutGraph at creation time. The
						// getter must run after ApplyLayoutCore has stored the graph, or the
						// sequencer holds null.
						defaultNodeSequencer = new ClusteredNodeSequencer(layoutGraph, 1);
					}
					else if (fromSketchMode)
					{
						defaultNodeSequencer = new RadialNodeSequencer(this);
					}
					else
					{


						defaultNodeSequencer = new BiconnectedNodeSequencer();
					}
				}
				return defaultNodeSequencer;
			}
			set
			{
				// Assigning null drops the custom sequencer and forces the default to be rebuilt
				// on the next read.
				if (value == null)
				{
					customSequencerSet = false;
					defaultNodeSequencer = null;
				}
				else
				{
					customNodeSequencer = value;
					customSequencerSet = true;
				}
			}
		}

		/// <summary>Returns the radius used by the last application of this layout.</summary>
		/// <returns>The radius used for the last layout.</returns>
		public virtual double LastAppliedRadius => lastAppliedRadius;
		/// <summary>Specifies whether or not to enable a subalgorithm for determining the orientation of each node.</summary>
		public override bool OrientationLayoutEnabled {
			set => base.OrientationLayoutEnabled = value;
		}

		/// <summary>Specifies whether or not to enable a self-loop router subalgorithm.</summary>
		public override bool SelfLoopRouterEnabled {
			set => base.SelfLoopRouterEnabled = value;
		}

		public override void ApplyLayoutCore(LayoutGraph graph)
		{
			layoutGraph = graph;
			LayoutGraphUtilities.ResetPaths(graph, true);
			if (bundledEdgesEnabled)
			{
				defaultNodeSequencer = null;
			}

			INodeSequencer sequencer =  NodeSequencer;
			
			// The cast is valid only under these conditions, since then the getter built a
			// RadialNodeSequencer. Any custom sequencer, or bundling, takes precedence.
			if (!customSequencerSet && fromSketchMode && !bundledEdgesEnabled)
			{
				// From-sketch mode measures each node's angle from the center of the current
				// bounding box. This must happen before sequencer.Nodes, which reads that center.
				var rect = LayoutGraphUtilities.GetBoundingBox(graph, graph.GetNodeCursor());
				((RadialNodeSequencer) sequencer).SetCenter(new zaldaNia.Algorithms.Geometry.YPoint(rect.CenterX, rect.CenterY));
			}
			
			
			INodeCursor nodes = sequencer.Nodes(graph);
			if (AutomaticRadius)
			{
				CalculateExtents(nodes);
				// The larger of the biggest node diagonal and MinimumRadius becomes the lower
				// bound for the automatic radius. Small graphs of big nodes therefore never shrink
				// below one node's diagonal.
				if (maxExtent < minimumRadius)
				{
					maxExtent = minimumRadius;
				}
				lastAppliedRadius = DoLayoutRadiusAutomatic(nodes, maxExtent);
			}
			else
			{
				lastAppliedRadius = fixedRadius;
				DoLayoutRadiusFixed(nodes, 0.0);
			}
		}
		internal virtual void DrawBundledEdges(INodeSequencer nodeSequencer, double radius)
		{
			if (nodeSequencer == null)
			{
				nodeSequencer = NodeSequencer;
			}

			CircularEdgeBundleLayouter circularEdgeLayouter;
			if (nodeSequencer is ClusteredNodeSequencer)
			{
				ClusteredNodeSequencer kmeansNodeSequencer = (ClusteredNodeSequencer) nodeSequencer;
				circularEdgeLayouter = new CircularEdgeBundleLayouter(radius, kmeansNodeSequencer.Nodes(layoutGraph), kmeansNodeSequencer.nodeClusterMap);
			}
			else
			{
				// Without clustering, every node gets cluster 0, so all edges are treated as one
				// bundle group.
				circularEdgeLayouter = new CircularEdgeBundleLayouter(radius, nodeSequencer.Nodes(layoutGraph), DataProviders.CreateConstantDataProvider((object) 0));
			}
			circularEdgeLayouter.ApplyLayout(layoutGraph);
		}



		internal virtual double DoLayoutRadiusAutomatic(INodeCursor nodes, double minRadius)
		{
			int count = nodes.Size;
			// With zero nodes this divides by zero and yields infinity. The loop below does not
			// run, and averageExtent is NaN but never used.
			double angleStep = Geom.ToRadians(360.0 / (double) count);
			
			// Recomputes the extents for this cursor, so extents[i] lines up with the i-th node
			// from ToFirst. Callers that have already run CalculateExtents only lose time.
			CalculateExtents(nodes);
			
			double averageExtent = sumExtents / (double)count;
			// Auto radius makes the circumference equal the sum of padded extents, so each node
			// gets an arc as long as its extent plus the minimum distance. Example: 4 nodes with
			// extent 70 and distance 30 sum to 400, giving radius 400 / 2π ≈ 63.7.
			double radius =sumExtents /6.283185307179586;
			if (radius < minRadius)
			{
				radius = minRadius;
			}
			
			nodes.ToFirst();
			double currentAngle = initialAngle;
			if (this.extents.Length > 0)
			{
				// Steps back by half of the first node's arc so that the first node's center, not
				// its leading edge, lands on the initial angle.
				currentAngle -= angleStep / (double)averageExtent * (extents[0]) / 2.0;
			}
			for (int i = 0; i < count; i++)
			{
				// Each node's arc is the even step scaled by its extent relative to the average,
				// so the arcs still total a full turn. Example: with angleStep π/2, average 100
				// and extent 150, the node gets 3π/4.
				double nodeAngle = angleStep / (double)averageExtent * (extents[i]);
				// The center sits at the middle of the node's arc, and the second half-step on 293
				// moves to the start of the next arc.
				currentAngle += nodeAngle / 2.0;
				double x =  (Math.Cos(currentAngle) * radius);
				double y =  (Math.Sin(currentAngle) * radius);
				currentAngle += nodeAngle / 2.0;
				layoutGraph.SetCenter(nodes.Node, x, y);
				nodes.Next();
			}
			return radius;
		}
		internal virtual void DoLayoutRadiusFixed(INodeCursor nodes, double angle)
		{
			int size = nodes.Size;
			double angleStep = Geom.ToRadians(360.0 / (double) size);
			

			double currentAngle = initialAngle;

			nodes.ToFirst();
			
			while (nodes.Ok)
			{
				double x =  (Math.Cos(currentAngle) * fixedRadius);
				double y =  (Math.Sin(currentAngle) * fixedRadius);
				
				// Falls back to the node's own graph when the layout is called directly, before
				// ApplyLayoutCore has stored a graph.
				if (layoutGraph == null)
				{
					layoutGraph = (LayoutGraph) nodes.Node.Graph;
				}
				
				layoutGraph.SetCenter(nodes.Node, x, y);
				
				currentAngle += angleStep;
				nodes.Next();
					
			}
		}

		internal virtual double GetExtent(Node node)
		{
			double width = layoutGraph.GetWidth(node);
			double height = layoutGraph.GetHeight(node);
			return Math.Sqrt(width * width + height * height);
		}
		internal virtual void CalculateExtents(INodeCursor nodes)
		{
			sumExtents = 0.0;
			extents = new double[nodes.Size];
			maxExtent = 0.0;

			nodes.ToFirst();
			for (int i = 0; i < extents.Length; i++)
			{
				double extent = GetExtent(nodes.Node);
				// Each stored extent includes the minimum node distance, while maxExtent tracks
				// only the bare diagonal.
				extents[i] = extent + (double)minimumNodeDistance;
				maxExtent = Math.Max(maxExtent, extent);
				sumExtents += (extents[i]);
				nodes.Next();
			}
		}

		internal class RadialNodeSequencer : INodeSequencer
		{
			private YPoint center;
			private readonly SingleCycleLayout layout;
			public virtual YPoint GetCenter() 
			{
				return this.center;
			}
			public virtual void SetCenter(YPoint center) 
			{
				this.center = center;
			}

			public virtual INodeCursor Nodes(Graph graph)
			{
				if (!(graph is LayoutGraph))
				{
					throw new System.ArgumentException("This sequencer only works for LayoutGraphs");
				}
				LayoutGraph layoutGraph = (LayoutGraph)graph;
				
				NodeList nodeList = new NodeList(layoutGraph.GetNodeCursor());
				
				INodeMap nodeMap = layoutGraph.CreateNodeMap();
				
				double x = this.center.X;
				double y = this.center.Y;
				
				INodeCursor nodeCursor = layoutGraph.GetNodeCursor();
				
				while (nodeCursor.Ok)
				{
					Node node = nodeCursor.Node;
					// The node's angle is taken relative to the root angle and normalized, so
					// sorting by it starts the cycle at the root direction and follows increasing
					// angle.
					double num = System.Math.Atan2(layoutGraph.GetCenterY(node) - y, layoutGraph.GetCenterX(node) - x) - this.layout.rootAngle;
					num = CircularLayout.NormalizeAngle(num);
					nodeMap.SetDouble(node, num);
					
					nodeCursor.Next();
				}
				// Sorting happens on a copy of the node list, so the graph's own node order is
				// never changed.
				nodeList.Sort(Comparers.CreateDoubleDataComparer(nodeMap));
				layoutGraph.DisposeNodeMap(nodeMap);
				
				return nodeList.Nodes();
			}
			public RadialNodeSequencer(SingleCycleLayout layout)
			{
				this.layout = layout;
				this.center = new YPoint();
			}
		}
		internal class ClusteredNodeSequencer : INodeSequencer
		{
			private sbyte distanceMetric;
			internal INodeMap nodeClusterMap;
			private NodeList nodeList;
			private System.Collections.Generic.IDictionary<object, object> clusters;
			private LayoutGraph graph;
			private double clusteringQuality = 0.5;
			internal ClusteredNodeSequencer(LayoutGraph graph, sbyte distanceMetric)
			{
				this.distanceMetric = distanceMetric;
				this.nodeClusterMap = Maps.CreateHashedNodeMap();
				this.graph = graph;
			}
			
			internal ClusteredNodeSequencer(LayoutGraph graph, sbyte distanceMetric, double clusteringQuality)
			:this(graph, distanceMetric)
			{
				this.clusteringQuality = clusteringQuality;
			}
			
			public virtual INodeCursor Nodes(Graph graph)
			{
				// The node order is computed once and reused on later calls. The graph argument is
				// ignored, and the graph given at construction is always used.
				if (this.nodeList == null)
				{
					this.nodeList = this.CreateNodeList();
				}
				return this.nodeList.Nodes();
				
			}
			internal virtual INodeMap GetNodeMap()
			{
				return this.nodeClusterMap;
			}
			private NodeList CreateNodeList()
			{
				this.clusters = this.ComputeClusters();
				NodeList nodeList = new NodeList();
				IToggleable iterator = CollectionExtensions.AsIterator<object>(this.clusters.Keys);
				while (iterator.IsEnabled())
				{
					ObjectArrayList arrayList = (ObjectArrayList)this.clusters[iterator.GetValue()];
					// Within a cluster, nodes are sorted by ascending in-degree, with ties broken
					// by descending out-degree.
					ListUtilities.SortWithComparer(arrayList, new DegreeComparer());
					nodeList.AddAll(arrayList);
				}
				return nodeList;
			}
			private System.Collections.Generic.IDictionary<object, object> ComputeClusters()
			{
				
				INodeMap centerMap= Maps.CreateHashedNodeMap();
				
				// The organic layout runs on a copy, so only its node positions feed the
				// clustering and the real graph's coordinates stay untouched.
				CopiedLayoutGraph copiedLayoutGraph = new CopiedLayoutGraph(this.graph);
				
				OrganicLayout organicLayout = new OrganicLayout
				              {
				              	Deterministic = true, ClusterNodes = true, ClusteringQuality = this.clusteringQuality
				              };
				
				organicLayout.ApplyLayout(copiedLayoutGraph);
				INodeCursor nodeCursor = this.graph.GetNodeCursor();
				while (nodeCursor.Ok)
				{
					centerMap.Set(nodeCursor.Node, copiedLayoutGraph.GetCenter(copiedLayoutGraph.GetCopiedNode(nodeCursor.Node)));
					nodeCursor.Next();
				}
				
				// A lower clustering quality of 0.2 or less uses fewer k-means iterations, trading
				// cluster quality for speed.
				int kmeansIterations = (this.clusteringQuality <= 0.2) ? 20 : 100;

				// This asks for 10 clusters, seeded from the organic layout centers. The resulting
				// cluster id of each node is written into nodeClusterMap.
				Groups.KMeansClustering(graph, nodeClusterMap, centerMap, (DistanceMetric) distanceMetric, 10, kmeansIterations, new YPoint[10]);

				// The sorted map iterates clusters by ascending id, so cluster blocks follow that
				// order along the cycle.
				this.clusters = new RedBlackTreeMap();

				INodeCursor nodeCursor2 = this.graph.GetNodeCursor();
				while (nodeCursor2.Ok)
				{
					Node node = nodeCursor2.Node;
					int? clusterId = new int?(this.nodeClusterMap.GetInt(node));
					if (this.clusters[clusterId] == null)
					{
						this.clusters[clusterId] = new ObjectArrayList();
					}
					((ObjectArrayList) this.clusters[clusterId]).Add(node);
					nodeCursor2.Next();
				}
				
				return this.clusters;
			}
			private sealed class DegreeComparer : System.Collections.Generic.IComparer<object>
			{
				public DegreeComparer()
				{
				}

				public int Compare(object edge1, object edge2)
				{
					Node node1 = (Node)edge1;
					Node node2 = (Node)edge2;
					if (node1.InDegree < node2.InDegree)
					{
						return -1;
					}
					if (node1.InDegree > node2.InDegree)
					{
						return 1;
					}
					if (node1.OutDegree < node2.OutDegree)
					{
						return 1;
					} 
					if (node1.OutDegree > node2.OutDegree)
					{
						return -1;
					}
					return 0;
				}
			}
		}
	}
}
