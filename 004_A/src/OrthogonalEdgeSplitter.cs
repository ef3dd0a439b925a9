/*
 * A time-limited step that routes edges through an edge context and then maps the results back
 * onto the original edges. Before Start, EdgeLayout(context) must set the context together with
 * its graph and group tree, and SetTarget must supply the embedding. Start flags the embedding,
 * builds an edge group for the subgraph mode and may fall back from mode 1 to mode 0. It then
 * collects paths, orders the edges at each node and reroutes, and reduces the biconnected edges
 * only when time is left and rerouting is on. Afterwards it restores the originals, gives each
 * original edge's unprocessed segments copies of its layout descriptor, and passes bundles to the
 * parallel-edge router. Finish removes the flagged edges from the embedding.
 */
using System;
using zaldaNia.Algorithms;
using zaldaNia.Layout;
using zaldaNia.Layout.Orthogonal;

internal class OrthogonalEdgeSplitter : IResettable, ITimeLimitedStep {
	private zaldaNia.Algorithms.Graph graph;

	private GroupTree groupTree;

	private PlanarizedEmbedding embedding;

	private EdgeContext context;

	private zaldaNia.Algorithms.EdgeList originalEdges;

	private zaldaNia.Algorithms.EdgeList groupEdges;

	private int subgraphMode;

	/// <summary>
	/// Passed to the rerouter as ApplyChanges.
	/// </summary>
	private bool placeLabels = true;

	private bool rerouting;

	public const int ConnectedMode = 0;

	public const int BiconnectedMode = 1;

	private long startTime;

	/// <summary>
	/// long.MaxValue means no limit, and in that case HasTimeLeft never reads the clock.
	/// </summary>
	private long timeLimit = 9223372036854775807L;

	private AbortHandler abortHandler;

	private OrthogonalParallelEdgeRouter edgeCallback;

	public OrthogonalEdgeSplitter(EdgeContext context, zaldaNia.Algorithms.EdgeList originalEdges) {
		this.EdgeLayout(context);
		this.originalEdges = originalEdges;
	}

	public virtual void Finish() {
		this.embedding.RemoveFlaggedEdges();
	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual long TimeLimit() {
		return this.timeLimit;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual void SetTimeLimit(long value) {
		this.timeLimit = value;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual EdgeContext EdgeLayout() {
		return this.context;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual void EdgeLayout(EdgeContext context) {
		this.context = context;
		this.graph = this.context.GetGraph();
		this.groupTree = this.context.GetNodeGroups();
	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual void SetTarget(PlanarizedEmbedding embedding) {
		this.embedding = embedding;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual int SubgraphMode() {
		return this.subgraphMode;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual void SubgraphMode(int mode) {
		this.subgraphMode = mode;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual bool PlaceLabels() {
		return this.placeLabels;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual void PlaceLabels(bool value) {
		this.placeLabels = value;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual bool Rerouting() {
		return this.rerouting;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual void Rerouting(bool value) {
		this.rerouting = value;
	}

	/// <summary>
	/// Only biconnected components with more than one edge are kept; single-edge components are
	/// dropped.
	/// </summary>
	private zaldaNia.Algorithms.EdgeList GetBiconnectedEdges() {
		zaldaNia.Algorithms.EdgeList edgeList = new zaldaNia.Algorithms.EdgeList();
		foreach (zaldaNia.Algorithms.EdgeList component in GraphConnectivity.BiconnectedComponents(this.graph)) {
			if (component.Count > 1) {
				edgeList.Splice(component);
			}
		}
		return edgeList;
	}

	public virtual void Start() {
		this.startTime = LangSupport.GetFixedTimeMillis();
		this.abortHandler = AbortHandler.GetFromGraph(this.embedding.Graph());
		// This snapshot is taken before later steps add or remove edges, so only edges present now
		// get descriptors and bundle routing.
		Edge[] edgeArray = this.embedding.Graph().GetEdgeArray();
		this.context.SetFlags(this.embedding);
		this.abortHandler.Check();
		zaldaNia.Algorithms.EdgeList edgeList = this.GetBiconnectedEdges();
		this.abortHandler.Check();
		IEdgeGroup edgeGroup = this.CreateEdgeGroup();
		edgeGroup.AddEdge(this.context);
		this.groupEdges = edgeGroup.GetEdgeList();
		// Mode 1 may revert here to mode 0 when the graph is not connected within its groups.
		if (this.subgraphMode == 1) {
			this.FallBackToConnected(this.groupEdges);
		}
		this.abortHandler.Check();
		EdgePathBuilder.Collect(this.context);
		this.abortHandler.Check();
		NodeEdgeOrderer.Run(this.context);
		this.abortHandler.Check();
		this.context.ResetNodes();
		this.abortHandler.Check();
		EdgeRerouter rerouter = new EdgeRerouter(this.context);
		rerouter.ApplyChanges = this.placeLabels;
		rerouter.RouteEdges(this.groupEdges);
		rerouter.Finish();
		// The series-parallel reduction is optional and is skipped when time is up or rerouting is
		// off.
		if (this.HasTimeLeft(this.graph) && this.rerouting) {
			new SeriesParallelReducer(this.context).ReduceEdges(edgeList);
		}
		this.context.SortAllNodes();
		EdgeRedirector.RestoreOriginalEdges(this.context, this.originalEdges);
		for (int i = 0; i < edgeArray.Length; i++) {
			Edge edge = edgeArray[i];
			zaldaNia.Algorithms.EdgeList edgeList2 = this.context.GetEdgeList(edge);
			this.AssignEdgeDescriptors(edge, edgeList2);
			// Bundle routing runs only for edges that have a segment list and a positive bundle
			// size, and it receives only their unprocessed segments.
			if (this.edgeCallback != null && edgeList2 != null && this.edgeCallback.GetBundleSize(edge) > 0) {
				this.edgeCallback.RouteToEdges(edge, this.GetUnprocessedEdges(edgeList2).ToEdgeArray());
			}
		}
	}

	private bool HasTimeLeft(zaldaNia.Algorithms.Graph graph) {
		if (this.abortHandler.Check()) {
			return false;
		}
		// Graphs with fewer than 20 edges always report time left. Example: with a limit of 500
		// and 600 already elapsed since Start, the result is false.
		if (graph.EdgeCount >= 20) {
			if (this.timeLimit == 9223372036854775807L) {
				return true;
			}
			long timestamp = LangSupport.GetFixedTimeMillis();
			return this.timeLimit > timestamp - this.startTime;
		} else {
			return true;
		}
	}

	private zaldaNia.Algorithms.EdgeList GetUnprocessedEdges(zaldaNia.Algorithms.EdgeList edges) {
		if (edges == null) {
			return null;
		}
		zaldaNia.Algorithms.EdgeList edgeList = new zaldaNia.Algorithms.EdgeList();
		IEdgeCursor edgeCursor = edges.Edges();
		while (edgeCursor.Ok) {
			Edge edge = edgeCursor.Edge;
			if (!this.context.IsProcessed(edge)) {
				edgeList.Add(edge);
			}
			edgeCursor.Next();
		}
		return edgeList;
	}

	private void AssignEdgeDescriptors(Edge edge, zaldaNia.Algorithms.EdgeList edges) {
		IEdgeMap edgeMap = (IEdgeMap)this.graph.GetDataProvider(OrthogonalLayoutPipeline.EdgeDescriptorKey);
		EdgeLayoutDescriptor edgeLayoutDescriptor = (EdgeLayoutDescriptor)edgeMap.Get(edge);
		zaldaNia.Algorithms.EdgeList edgeList = this.GetUnprocessedEdges(edges);
		// Without a descriptor or a segment list, the map is left unchanged.
		if (edgeLayoutDescriptor != null && edgeList != null) {
			int num = 0;
			IEdgeCursor edgeCursor = edgeList.Edges();
			while (edgeCursor.Ok) {
				EdgeLayoutDescriptor edgeLayoutDescriptor2 = edgeLayoutDescriptor.CreateCopy();
				// Each segment gets its own copy. Only the first segment keeps the minimum
				// first-segment length and only the last keeps the minimum last-segment length.
				// With three segments the middle one gets zero for both, and a single segment
				// keeps both.
				if (num > 0) {
					edgeLayoutDescriptor2.MinimumFirstSegmentLength = 0.0;
				}
				if (num < edgeList.Count - 1) {
					edgeLayoutDescriptor2.MinimumLastSegmentLength = 0.0;
				}
				edgeMap.Set(edgeCursor.Edge, edgeLayoutDescriptor2);
				edgeCursor.Next();
				num++;
			}
		}
	}

	private IEdgeGroup CreateEdgeGroup() {
		// Mode 1 uses SelfLoopStage and mode 0 uses EdgeRestoreStage, matching BiconnectedMode and
		// ConnectedMode; any other value throws.
		switch (this.subgraphMode) {
		case 1:
			return new SelfLoopStage();
		case 0:
			return new EdgeRestoreStage();
		default:
			throw new Exception("Bad subgraph algorithm!");
		}
	}

	private void FallBackToConnected(zaldaNia.Algorithms.EdgeList edges) {
		this.context.ResetNodes();
		// If every component is connected, mode 1 is kept and only the node sort is redone after
		// the reset.
		if (ConnectivityEdgeFinder.IsGraphConnected(this.graph, this.groupTree)) {
			this.context.SortAllNodes();
			return;
		}
		// Otherwise mirrored edges are deleted and the group's edges are unhidden before the group
		// is rebuilt in mode 0.
		foreach (Edge edge in this.graph.GetEdgeArray()) {
			if (this.context.IsMirrored(edge)) {
				this.graph.RemoveEdge(edge);
			}
		}
		IEdgeCursor edgeCursor = this.groupEdges.Edges();
		while (edgeCursor.Ok) {
			this.graph.Unhide(edgeCursor.Edge);
			edgeCursor.Next();
		}
		this.groupEdges = null;
		this.SubgraphMode(0);
		IEdgeGroup edgeGroup = this.CreateEdgeGroup();
		edgeGroup.AddEdge(this.context);
		this.groupEdges = edgeGroup.GetEdgeList();
	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual OrthogonalParallelEdgeRouter EdgeCallback() {
		return this.edgeCallback;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual void EdgeCallback(OrthogonalParallelEdgeRouter callback) {
		this.edgeCallback = callback;
	}
}
