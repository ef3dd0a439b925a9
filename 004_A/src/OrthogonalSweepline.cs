/*
 * Cuts the free space inside a layout graph's bounding box into axis-parallel rectangular patches
 * by sweeping a line across it, with node boxes and halo-padded vertical edge segments as
 * obstacles. Sweep sorts open and close events by position, and at each new position
 * HandleCloseEvents and then HandleOpenEvents turn the free intervals they touch into patches and
 * replace them with new intervals. Two EventTree instances hold the current free intervals and the
 * active obstacles, both keyed by range start. AssignNeighbors records after each batch which
 * nodes border which free intervals, and AssignPatchInfos later turns those records into per-node
 * patch lists. The horizontal sweep reuses the same code on a transposed graph and box, and in
 * mode 8 both sweeps run and FindPatchIntersections links crossing vertical and horizontal
 * patches. Setters take effect only if called before RunSweep, and the getters are filled only by
 * it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout;

/// <summary>
/// Holds the run settings and the results; the per-sweep trees and event lists are dropped after
/// each Sweep, while patches and data providers stay for the getters.
/// </summary>
internal class OrthogonalSweepline {
    /// <summary>
    /// Equals the default mode set by Initialize, under which RunSweep runs only the vertical
    /// sweep.
    /// </summary>
    public const sbyte DirUp = 2;

    /// <summary>
    /// Equals the mode value under which RunSweep runs only the horizontal sweep.
    /// </summary>
    public const sbyte DirDown = 4;

    /// <summary>
    /// Equals the Kind given to open events (close events use -8) and also the mode value that runs
    /// both sweeps.
    /// </summary>
    public const sbyte EventOpen = 8;

    private LayoutGraph graph;

    /// <summary>
    /// Read only by RunSweep: 8 runs both sweeps plus the intersection search, 4 only the
    /// horizontal sweep, and any other value only the vertical sweep.
    /// </summary>
    private sbyte mode;

    /// <summary>
    /// Padding around vertical edge segments when they become obstacles; ten times this value is
    /// also the bounding-box margin when no fixed halo is set.
    /// </summary>
    private double halo;

    /// <summary>
    /// When true, patches are OrthogonalSegment instances and each new free interval carries the
    /// patches it grew from as forward items, so patches can later be spliced and linked.
    /// </summary>
    private bool trackBends;

    private bool useTurnPatches;

    private Rectangle2D boundingBox;

    /// <summary>
    /// Set by the BoundingBox setter; when true, ComputeBoundingBox keeps the given box and adds no
    /// margin.
    /// </summary>
    private bool boundingBoxSet;

    private double fixedHalo;

    /// <summary>
    /// When true, ComputeBoundingBox uses fixedHalo as the margin instead of ten times the halo.
    /// </summary>
    private bool fixedHaloSet;

    /// <summary>
    /// Source of SequenceId values, incremented before each new event, so every free interval gets
    /// its own id while a node's or edge segment's open and close events share one; OwnerMatcher
    /// relies on this to remove the right events from the trees.
    /// </summary>
    private long eventCounter;

    /// <summary>
    /// Free intervals still open at the sweep line, keyed by range start; each one's Position is
    /// the x where it began, which becomes the left edge of its patch.
    /// </summary>
    private EventTree freeTree;

    /// <summary>
    /// Open events of the obstacles the sweep line currently crosses, keyed by range start.
    /// </summary>
    private EventTree obstacleTree;

    /// <summary>
    /// Open and close events gathered at the current position; they are handled and cleared only
    /// when the position advances or the events run out.
    /// </summary>
    private YList openEvents;

    private YList closeEvents;

    private OwnerMatcher matcher;

    /// <summary>
    /// Every node and edge-segment event of the current sweep, sorted by EventComparer before the
    /// sweep starts.
    /// </summary>
    private YList events;

    private NodeList nodes;

    private EdgeList edges;

    /// <summary>
    /// Patches of the vertical sweep; it stays null until a vertical sweep runs, and
    /// horizontalPatches likewise until a horizontal one runs.
    /// </summary>
    private YList verticalPatches;

    private YList horizontalPatches;

    /// <summary>
    /// Filled only in mode 8: maps each patch to a list of the patches of the other orientation
    /// that it overlaps.
    /// </summary>
    private RouteSegmentDataProvider patchNeighbors;

    /// <summary>
    /// Maps each patch to the PortSideBuckets of the event returned by its GetFirstNeighbor.
    /// </summary>
    private RouteSegmentDataProvider patchNodes;

    /// <summary>
    /// Each selected node's PortSideBuckets; its side lists hold free events during the sweep and
    /// patches after AssignPatchInfos.
    /// </summary>
    private NodeDataProvider nodeInfos;

    /// <summary>
    /// PortSideBuckets per event, recording nodes that border a free interval; set for node open
    /// events in AddNodeEvents and for free intervals on first sight in AssignNeighbors.
    /// </summary>
    private SweepEventDataProvider eventInfos;

    /// <summary>
    /// Counts vertical edge segments turned into obstacles, summed over every sweep this instance
    /// runs, as nothing resets it; only Statistics reads it.
    /// </summary>
    private int edgeObstacleCount;

    /// <summary>
    /// Counts overlapping patch pairs found by OverlapHandler, also never reset.
    /// </summary>
    private int intersectionCount;

    /// <summary>
    /// Tolerance for treating two path points as sharing an x, and the overlap that width and
    /// height must exceed for two patches to count as intersecting.
    /// </summary>
    private const double Epsilon = 0.01;

    /// <summary>
    /// True during the vertical sweep; it picks the patch orientation in CreatePatch, the compass
    /// lists in the neighbor methods and the side mapping in IsBlockedByPort.
    /// </summary>
    private bool vertical;

    /// <summary>
    /// Uses every node of the graph and the graph's own edge list.
    /// </summary>
    public OrthogonalSweepline(LayoutGraph layoutGraph) {
        graph = layoutGraph;
        nodes = new NodeList(layoutGraph.GetNodeCursor());
        edges = layoutGraph.EdgeList;
        Initialize();
    }

    public OrthogonalSweepline(LayoutGraph layoutGraph, EdgeList edgeList) {
        graph = layoutGraph;
        nodes = new NodeList(layoutGraph.GetNodeCursor());
        edges = edgeList;
        Initialize();
    }

    /// <summary>
    /// Nodes and edges whose boolean in the provider under the given key is true form the
    /// selection, and a null key selects all of them. Only selected nodes become obstacles, and
    /// only selected edges add segments and count as included in IsBlockedByPort.
    /// </summary>
    public OrthogonalSweepline(LayoutGraph layoutGraph, object nodeSelectionKey, object edgeSelectionKey) {
        graph = layoutGraph;
        if (nodeSelectionKey != null) {
            IDataProvider nodeSelection = layoutGraph.GetDataProvider(nodeSelectionKey);
            nodes = new NodeList();
            INodeCursor nodeCursor = layoutGraph.GetNodeCursor();
            while (nodeCursor.Ok) {
                if (nodeSelection.GetBool(nodeCursor.Node)) {
                    nodes.Add(nodeCursor.Node);
                }
                nodeCursor.Next();
            }
        } else {
            nodes = new NodeList(layoutGraph.GetNodeCursor());
        }
        if (edgeSelectionKey != null) {
            IDataProvider edgeSelection = layoutGraph.GetDataProvider(edgeSelectionKey);
            edges = new EdgeList();
            IEdgeCursor edgeCursor = layoutGraph.GetEdgeCursor();
            while (edgeCursor.Ok) {
                if (edgeSelection.GetBool(edgeCursor.Edge)) {
                    edges.Add(edgeCursor.Edge);
                }
                edgeCursor.Next();
            }
        } else {
            edges = layoutGraph.EdgeList;
        }
        Initialize();
    }

    /// <summary>
    /// Sets the defaults: vertical-only mode, halo 3, no fixed box or halo, no bend tracking. The
    /// constructors call this last, so setters used afterwards override these values.
    /// </summary>
    private void Initialize() {
        eventCounter = 0L;
        mode = 2;
        halo = 3;
        boundingBoxSet = false;
        fixedHaloSet = false;
        trackBends = false;
        useTurnPatches = false;
    }

    /// <summary>
    /// Makes a patch from sweep coordinates and files it under the current orientation. In the
    /// horizontal sweep the graph is transposed, so x and y are swapped back here and the patch
    /// lies in graph coordinates: x=10, y=40, width=5, height=20 gives a patch from (40,10) to
    /// (60,15). The class is SegmentSweep with turn patches, OrthogonalSegment with bend tracking,
    /// otherwise RoutingPatch.
    /// </summary>
    private RoutingPatch CreatePatch(double x, double y, double width, double height) {
        RoutingPatch result;
        if (vertical) {
            if (useTurnPatches) {
                result = new SegmentSweep(x, y, x + width, y + height, true);
            } else if (trackBends) {
                result = new OrthogonalSegment(x, y, x + width, y + height, true);
            } else {
                result = new RoutingPatch(x, y, x + width, y + height, true);
            }
            verticalPatches.Add(result);
        } else {
            if (useTurnPatches) {
                result = new SegmentSweep(y, x, y + height, x + width, false);
            } else if (trackBends) {
                result = new OrthogonalSegment(y, x, y + height, x + width, false);
            } else {
                result = new RoutingPatch(y, x, y + height, x + width, false);
            }
            horizontalPatches.Add(result);
        }
        return result;
    }

    /// <summary>
    /// Pairs a node obstacle and a free interval that face each other across a gap. Side 2 means
    /// the obstacle lies at smaller range values than the interval and side 1 at larger ones; side
    /// 2 puts the interval in the node's south (or east) distant list and the node in the
    /// interval's north (or west) one, and side 1 the reverse. Any other side value records
    /// nothing.
    /// </summary>
    private void AddDistantNeighbor(EndpointEvent nodeEvent, EndpointEvent freeEvent, sbyte side) {
        Node node = (Node)nodeEvent.Payload;
        PortSideBuckets freeBuckets = (PortSideBuckets)eventInfos.Get(freeEvent);
        PortSideBuckets nodeBuckets = (PortSideBuckets)nodeInfos.Get(node);
        if (vertical) {
            switch (side) {
            case 2:
                nodeBuckets.AddSouthDistant(freeEvent);
                freeBuckets.AddNorthDistant(node);
                break;
            case 1:
                nodeBuckets.AddNorthDistant(freeEvent);
                freeBuckets.AddSouthDistant(node);
                break;
            }
        } else {
            switch (side) {
            case 2:
                nodeBuckets.AddEastDistant(freeEvent);
                freeBuckets.AddWestDistant(node);
                break;
            case 1:
                nodeBuckets.AddWestDistant(freeEvent);
                freeBuckets.AddEastDistant(node);
                break;
            }
        }
    }

    /// <summary>
    /// Same pairing as AddDistantNeighbor for an obstacle whose boundary touches the interval's
    /// exactly, but using the near lists. The pair is skipped when the node is already the last one
    /// on that side of the interval, because AssignNeighbors runs after every batch and meets the
    /// same still-open pair again.
    /// </summary>
    private void AddAdjacentNeighbor(EndpointEvent nodeEvent, EndpointEvent freeEvent, sbyte side) {
        Node node = (Node)nodeEvent.Payload;
        PortSideBuckets freeBuckets = (PortSideBuckets)eventInfos.Get(freeEvent);
        PortSideBuckets nodeBuckets = (PortSideBuckets)nodeInfos.Get(node);
        if (vertical) {
            switch (side) {
            case 2: {
                if (freeBuckets.LastNorth() != node) {
                    nodeBuckets.AddSouth(freeEvent);
                    freeBuckets.AddNorth(node);
                }
                break;
            }
            case 1: {
                if (freeBuckets.LastSouth() != node) {
                    nodeBuckets.AddNorth(freeEvent);
                    freeBuckets.AddSouth(node);
                }
                break;
            }
            }
        } else {
            switch (side) {
            case 2: {
                if (freeBuckets.LastWest() != node) {
                    nodeBuckets.AddEast(freeEvent);
                    freeBuckets.AddWest(node);
                }
                break;
            }
            case 1: {
                if (freeBuckets.LastEast() != node) {
                    nodeBuckets.AddWest(freeEvent);
                    freeBuckets.AddEast(node);
                }
                break;
            }
            }
        }
    }

    /// <summary>
    /// Swaps x and y of every node and edge in the whole graph, selected or not: relative port
    /// points, bends, node sizes and top-left corners. A node at (10,20) sized 30 by 40 becomes one
    /// at (20,10) sized 40 by 30, its mirror across the diagonal, so horizontal segments turn
    /// vertical and the vertical sweep code can handle them. Applying it twice restores the graph,
    /// which SweepHorizontal relies on.
    /// </summary>
    private void TransposeGraph() {
        IEdgeCursor edgeCursor = graph.GetEdgeCursor();
        while (edgeCursor.Ok) {
            Edge edge = edgeCursor.Edge;
            graph.SetSourcePointRel(edge, YPoint.Swap(graph.GetSourcePointRel(edge)));
            graph.SetTargetPointRel(edge, YPoint.Swap(graph.GetTargetPointRel(edge)));
            IEdgeLayout layout = graph.GetLayout(edge);
            for (int i = 0; i < layout.PointCount(); i++) {
                YPoint point = layout.GetPoint(i);
                layout.SetPoint(i, point.Y, point.X);
            }
            edgeCursor.Next();
        }
        INodeCursor nodeCursor = graph.GetNodeCursor();
        while (nodeCursor.Ok) {
            Node node = nodeCursor.Node;
            double x = graph.GetX(node);
            double y = graph.GetY(node);
            double width = graph.GetWidth(node);
            double height = graph.GetHeight(node);
            graph.SetSize(node, height, width);
            graph.SetLocation(node, y, x);
            nodeCursor.Next();
        }
    }

    /// <summary>
    /// Mirrors the box across the diagonal in the same way as TransposeGraph; a second call
    /// restores it.
    /// </summary>
    private void TransposeBoundingBox() {
        boundingBox.SetFrame(boundingBox.Y, boundingBox.X, boundingBox.Height, boundingBox.Width);
    }

    public virtual sbyte Mode {
        set {
            mode = value;
        }
    }

    /// <summary>
    /// Copies the values into a box this instance owns, so later changes to the caller's rectangle
    /// do not reach the sweep. A box set here is used as given, with no margin.
    /// </summary>
    public virtual Rectangle2D BoundingBox {
        set {
            if (boundingBox != null) {
                boundingBox.SetFrame(value.X, value.Y, value.Width, value.Height);
            } else {
                boundingBox = new Rectangle2D(value.X, value.Y, value.Width, value.Height);
            }
            boundingBoxSet = true;
        }
    }

    /// <summary>
    /// Replaces the margin of ten times the halo; ComputeBoundingBox passes it through
    /// LangSupport.TruncateToInt.
    /// </summary>
    public virtual double FixedHalo {
        set {
            fixedHalo = value;
            fixedHaloSet = true;
        }
    }

    /// <summary>
    /// Stores the absolute value, so -4 becomes 4; zero, or any value whose absolute value is not
    /// above zero such as NaN, becomes 0.5.
    /// </summary>
    public virtual double Halo {
        set {
            if (Math.Abs(value) > 0) {
                halo = Math.Abs(value);
            } else {
                halo = 0.5;
            }
        }
    }

    public virtual bool TrackBends {
        set {
            trackBends = value;
        }
    }

    /// <summary>
    /// Makes CreatePatch build SegmentSweep patches; RunSweep then also switches bend tracking on.
    /// </summary>
    public virtual bool UseTurnPatches {
        set {
            useTurnPatches = value;
        }
    }

    public virtual YList VerticalPatches {
        get {
            return verticalPatches;
        }
    }

    public virtual YList HorizontalPatches {
        get {
            return horizontalPatches;
        }
    }

    public virtual IDataProvider PatchNodes {
        get {
            return patchNodes;
        }
    }

    /// <summary>
    /// After RunSweep, the side lists of each node's PortSideBuckets hold patches rather than
    /// events.
    /// </summary>
    public virtual IDataProvider NodeInfos {
        get {
            return nodeInfos;
        }
    }

    public virtual IDataProvider PatchNeighbors {
        get {
            return patchNeighbors;
        }
    }

    /// <summary>
    /// Reads the Count of both patch lists, which are both non-null only after both sweeps have
    /// run, as in mode 8; the two counters in it are totals over every sweep of this instance.
    /// </summary>
    public virtual string Statistics {
        get {
            return "\n===Orthogonal Sweepline===\n" + "Number of obstacles (nodes) = " + graph.NodeCount + "\n" + "Number of additional obstacles (edge segments) = " + edgeObstacleCount + "\n" + "BoundingBox = " + boundingBox + "\n" + "Halo = " + halo + "\n" + "Number of vertical sight patches = " + verticalPatches.Count + "\n" + "Number of horizontal sight patches = " + horizontalPatches.Count + "\n" + "Number of sight patch intersections = " + intersectionCount + "\n" + "===Orthogonal Sweepline===\n";
        }
    }

    /// <summary>
    /// Without a box from the setter, the graph bounds are grown by a margin on every side:
    /// fixedHalo if set, else ten times the halo. With halo 3 the margin is 30, so bounds
    /// (0,0,200,100) become (-30,-30,260,160).
    /// </summary>
    private void ComputeBoundingBox() {
        if (!boundingBoxSet) {
            boundingBox = GetGraphBounds();
            int margin;
            if (fixedHaloSet) {
                margin = LangSupport.TruncateToInt(fixedHalo);
            } else {
                margin = LangSupport.TruncateToInt(10 * halo);
            }
            boundingBox.SetFrame(boundingBox.X - margin, boundingBox.Y - margin, boundingBox.Width + 2 * margin, boundingBox.Height + 2 * margin);
        }
    }

    /// <summary>
    /// An empty graph gives a zero box at the origin; otherwise the bounds cover the selected nodes
    /// and edges, with each component passed through LangSupport.TruncateToInt.
    /// </summary>
    private Rectangle2D GetGraphBounds() {
        if (graph.Empty) {
            return new Rectangle2D(0.0, 0.0, 0.0, 0.0);
        }
        Rectangle2D bounds = LayoutGraphUtilities.GetBoundingBox(graph, nodes.Nodes(), edges.Edges());
        return new Rectangle2D(LangSupport.TruncateToInt(bounds.X), LangSupport.TruncateToInt(bounds.Y), LangSupport.TruncateToInt(bounds.Width), LangSupport.TruncateToInt(bounds.Height));
    }

    /// <summary>
    /// Fresh trees and lists for each sweep; both trees share one OwnerMatcher, so removals match
    /// events by SequenceId.
    /// </summary>
    private void InitSweepStructures() {
        matcher = new OwnerMatcher();
        events = new YList();
        freeTree = new EventTree(this, matcher);
        obstacleTree = new EventTree(this, matcher);
        openEvents = new YList();
        closeEvents = new YList();
    }

    /// <summary>
    /// Runs once per RunSweep before any sweep, so in mode 8 both sweeps write into the same node
    /// buckets, patchNodes map and eventInfos.
    /// </summary>
    private void InitNodeInfos() {
        eventInfos = new SweepEventDataProvider();
        patchNodes = new RouteSegmentDataProvider();
        nodeInfos = new NodeDataProvider();
        for (INodeCursor nodeCursor = nodes.Nodes(); nodeCursor.Ok; nodeCursor.Next()) {
            nodeInfos.SetValue((Node)nodeCursor.Current, new PortSideBuckets());
        }
    }

    /// <summary>
    /// Gives every patch an empty list; it has to run after both sweeps and before
    /// FindPatchIntersections, whose handler appends to these lists.
    /// </summary>
    private void InitPatchNeighbors() {
        patchNeighbors = new RouteSegmentDataProvider();
        for (ICursor cursor = horizontalPatches.Cursor(); cursor.Ok; cursor.Next()) {
            patchNeighbors.SetValue((RoutingPatch)cursor.Current, new YList());
        }
        for (ICursor cursor = verticalPatches.Cursor(); cursor.Ok; cursor.Next()) {
            patchNeighbors.SetValue((RoutingPatch)cursor.Current, new YList());
        }
    }

    /// <summary>
    /// Runs after the last free intervals are closed, when all patches of this orientation exist.
    /// Each patch is mapped to the buckets of its first neighbor event, then each node's four lists
    /// for this orientation (north and south in the vertical sweep, west and east in the horizontal
    /// one) are replaced by the patches their events became.
    /// </summary>
    private void AssignPatchInfos() {
        YList patches;
        if (vertical) {
            patches = verticalPatches;
        } else {
            patches = horizontalPatches;
        }
        for (ICursor cursor = patches.Cursor(); cursor.Ok; cursor.Next()) {
            RoutingPatch patch = (RoutingPatch)cursor.Current;
            EndpointEvent neighbor = patch.GetFirstNeighbor();
            PortSideBuckets buckets = (PortSideBuckets)eventInfos.Get(neighbor);
            patchNodes.SetValue(patch, buckets);
        }
        if (vertical) {
            for (INodeCursor nodeCursor = nodes.Nodes(); nodeCursor.Ok; nodeCursor.Next()) {
                PortSideBuckets nodeBuckets = (PortSideBuckets)nodeInfos.Get((Node)nodeCursor.Current);
                nodeBuckets.north = CollectPatches(nodeBuckets.north);
                nodeBuckets.northDistant = CollectPatches(nodeBuckets.northDistant);
                nodeBuckets.south = CollectPatches(nodeBuckets.south);
                nodeBuckets.southDistant = CollectPatches(nodeBuckets.southDistant);
            }
        } else {
            for (INodeCursor nodeCursor = nodes.Nodes(); nodeCursor.Ok; nodeCursor.Next()) {
                PortSideBuckets nodeBuckets = (PortSideBuckets)nodeInfos.Get((Node)nodeCursor.Current);
                nodeBuckets.west = CollectPatches(nodeBuckets.west);
                nodeBuckets.westDistant = CollectPatches(nodeBuckets.westDistant);
                nodeBuckets.east = CollectPatches(nodeBuckets.east);
                nodeBuckets.eastDistant = CollectPatches(nodeBuckets.eastDistant);
            }
        }
    }

    /// <summary>
    /// Maps each event to its payload patch, skipping nulls and patches equal to the one just
    /// before. Payloads P1, P1, null, P2, P1 give P1, P2, P1: only runs of the same patch collapse,
    /// and a null still resets the comparison.
    /// </summary>
    private YList CollectPatches(YList sideEvents) {
        YList result = new YList();
        RoutingPatch previous = null;
        ICursor cursor = sideEvents.Cursor();
        while (cursor.Ok) {
            RoutingPatch patch = (RoutingPatch)((EndpointEvent)cursor.Current).Payload;
            if (!object.ReferenceEquals(patch, previous) && patch != null) {
                result.Add(patch);
            }
            previous = patch;
            cursor.Next();
        }
        return result;
    }

    /// <summary>
    /// For each patch of the current orientation, calls AddSegment(false, patch) on every segment
    /// in its startSegments list. Sweep calls this only when bend tracking is on, since it casts
    /// each patch to OrthogonalSegment.
    /// </summary>
    private void LinkSegments() {
        if (vertical) {
            for (ICursor cursor = verticalPatches.Cursor(); cursor.Ok; cursor.Next()) {
                RoutingPatch patch = (RoutingPatch)cursor.Current;
                for (ICursor segmentCursor = ((OrthogonalSegment)patch).startSegments.Cursor(); segmentCursor.Ok; segmentCursor.Next()) {
                    ((OrthogonalSegment)segmentCursor.Current).AddSegment(false, (OrthogonalSegment)patch);
                }
            }
        } else {
            for (ICursor cursor = horizontalPatches.Cursor(); cursor.Ok; cursor.Next()) {
                RoutingPatch patch = (RoutingPatch)cursor.Current;
                for (ICursor segmentCursor = ((OrthogonalSegment)patch).startSegments.Cursor(); segmentCursor.Ok; segmentCursor.Next()) {
                    ((OrthogonalSegment)segmentCursor.Current).AddSegment(false, (OrthogonalSegment)patch);
                }
            }
        }
    }

    /// <summary>
    /// Drops the per-sweep trees and event lists once patches and infos are built; the next Sweep
    /// call rebuilds them.
    /// </summary>
    private void ReleaseSweepStructures() {
        matcher = null;
        events = null;
        freeTree = null;
        obstacleTree = null;
        openEvents = null;
        closeEvents = null;
    }

    /// <summary>
    /// The box is computed before any transposition, and node infos exist before events refer to
    /// them. In mode 8 the neighbor lists are created only once both patch lists exist. Turn
    /// patches force bend tracking because the bend-tracking steps cast patches to
    /// OrthogonalSegment.
    /// </summary>
    public virtual void RunSweep() {
        ComputeBoundingBox();
        InitNodeInfos();
        if (useTurnPatches) {
            trackBends = true;
        }
        if (mode == 8) {
            SweepVertical();
            SweepHorizontal();
            InitPatchNeighbors();
            FindPatchIntersections();
        } else if (mode == 4) {
            SweepHorizontal();
        } else {
            SweepVertical();
        }
    }

    /// <summary>
    /// Wraps every patch of both orientations as a rectangle and lets IntersectionAlgorithm report
    /// candidate pairs to an OverlapHandler, which links the crossing ones.
    /// </summary>
    internal virtual void FindPatchIntersections() {
        YList boxes = new YList();
        for (ICursor cursor = horizontalPatches.Cursor(); cursor.Ok; cursor.Next()) {
            boxes.Add(new PatchBox((RoutingPatch)cursor.Current));
        }
        for (ICursor cursor = verticalPatches.Cursor(); cursor.Ok; cursor.Next()) {
            boxes.Add(new PatchBox((RoutingPatch)cursor.Current));
        }
        Rectangle2D first = new Rectangle2D();
        Rectangle2D second = new Rectangle2D();
        Rectangle2D intersection = new Rectangle2D();
        double threshold = Epsilon;
        IntersectionAlgorithm.Intersect(boxes, new OverlapHandler(this, first, second, intersection, threshold));
    }

    /// <summary>
    /// Resets only the vertical list, so horizontal patches from an earlier sweep are kept.
    /// </summary>
    private void SweepVertical() {
        vertical = true;
        verticalPatches = new YList();
        Sweep();
    }

    /// <summary>
    /// Transposes box and graph, runs the shared sweep, then transposes both back; patches come out
    /// in graph coordinates because CreatePatch swaps back while vertical is false.
    /// </summary>
    private void SweepHorizontal() {
        vertical = false;
        horizontalPatches = new YList();
        TransposeBoundingBox();
        TransposeGraph();
        Sweep();
        TransposeGraph();
        TransposeBoundingBox();
    }

    /// <summary>
    /// Seeds the free tree with one interval covering the box's full height, starting at the box's
    /// left edge.
    /// </summary>
    private void AddInitialFreeEvent() {
        eventCounter++;
        EndpointEvent freeEvent = new EndpointEvent(boundingBox.X, boundingBox.Y, boundingBox.Y + boundingBox.Height, 8, eventCounter);
        freeTree.Insert(boundingBox.Y, freeEvent);
    }

    /// <summary>
    /// Free intervals still open when the events run out are closed against the right edge of the
    /// bounding box.
    /// </summary>
    private void CloseRemainingPatches() {
        // Walks a snapshot from Items, so removing each interval during the walk is allowed. Each
        // patch reaches from the interval's start position to the box's right edge: an interval
        // begun at x=40 in a box spanning 0 to 100 gives width 60.
        for (ICursor cursor = freeTree.Items.Cursor(); cursor.Ok; cursor.Next()) {
            EndpointEvent freeEvent = (EndpointEvent)cursor.Current;
            double x = freeEvent.Position;
            double y = freeEvent.RangeStart;
            EndpointEvent removed = (EndpointEvent)freeTree.Remove(y, freeEvent);
            RoutingPatch patch = CreatePatch(x, y, boundingBox.X + boundingBox.Width - x, freeEvent.RangeEnd - y);
            removed.Payload = patch;
            freeEvent.Payload = patch;
            patch.SetNeighbors(removed, freeEvent);
            if (trackBends) {
                ((OrthogonalSegment)patch).SpliceSegments(true, removed.forwardItems);
            }
        }
    }

    /// <summary>
    /// Events at the same position are collected and handled together only once a larger position
    /// appears, closes before opens, so space left by an obstacle ending at x is free for one
    /// starting at the same x. The last batch is handled after the loop, then leftover intervals
    /// are closed at the right edge before patch infos and links are built. The initial free
    /// interval is added after sorting and is never in the events list.
    /// </summary>
    private void Sweep() {
        InitSweepStructures();
        AddNodeEvents();
        AddEdgeEvents();
        events.Sort(new EventComparer());
        YList sortedEvents = events;
        AddInitialFreeEvent();
        ICursor cursor = sortedEvents.Cursor();
        // With no events at all, the position starts at the left edge of the box.
        double position = cursor.Ok ? ((EndpointEvent)cursor.Current).Position : boundingBox.X;
        AbortHandler abortHandler = AbortHandler.GetFromGraph(graph);
        while (cursor.Ok) {
            abortHandler.Check();
            EndpointEvent sweepEvent = (EndpointEvent)cursor.Current;
            // Reaching a new position first flushes the batch collected at the old one.
            if (sweepEvent.Position > position) {
                position = sweepEvent.Position;
                HandleCloseEvents();
                HandleOpenEvents();
                openEvents.Clear();
                closeEvents.Clear();
            }
            // Kind 8 marks open events and -8 close events, as set by AddOpenEvent and
            // AddCloseEvent; any other kind is ignored.
            if (sweepEvent.Kind == 8) {
                openEvents.Add(sweepEvent);
            }
            if (sweepEvent.Kind == -8) {
                closeEvents.Add(sweepEvent);
            }
            cursor.Next();
        }
        HandleCloseEvents();
        HandleOpenEvents();
        openEvents.Clear();
        closeEvents.Clear();
        CloseRemainingPatches();
        AssignPatchInfos();
        if (trackBends) {
            LinkSegments();
        }
        ReleaseSweepStructures();
    }

    /// <summary>
    /// Closes the free intervals touching each ending obstacle and removes the obstacle, then
    /// rebuilds free intervals over the gaps the remaining obstacles leave in the box height. A
    /// touched interval becomes a patch only if it began left of the close position, so zero-width
    /// patches are never made.
    /// </summary>
    private void HandleCloseEvents() {
        if (closeEvents.IsEmpty()) {
            return;
        }
        EndpointEvent closeEvent = null;
        YList bendPatches = null;
        if (trackBends) {
            bendPatches = new YList();
        }
        ICursor cursor = closeEvents.Cursor();
        while (cursor.Ok) {
            closeEvent = (EndpointEvent)cursor.Current;
            double lowerBound = closeEvent.RangeStart;
            double upperBound = closeEvent.RangeEnd;
            ICursor freeCursor = freeTree.Items.Cursor();
            bool done = false;
            while (freeCursor.Ok && !done) {
                EndpointEvent freeEvent = (EndpointEvent)freeCursor.Current;
                double start = freeEvent.RangeStart;
                double end = freeEvent.RangeEnd;
                // Intervals wholly below the obstacle's range are passed; the first one starting
                // above it ends the scan, since Items is ordered by range start. Touching at an
                // endpoint counts as overlap.
                if (!(end < lowerBound)) {
                    if (start > upperBound) {
                        done = true;
                    } else {
                        EndpointEvent removed = (EndpointEvent)freeTree.Remove(start, freeEvent);
                        if (closeEvent.Position > freeEvent.Position) {
                            // An interval begun at x=0 over 0..30, closed by a node ending at
                            // x=60, gives a patch from x 0 to 60 over y 0 to 30.
                            RoutingPatch patch = CreatePatch(freeEvent.Position, start, closeEvent.Position - freeEvent.Position, end - start);
                            if (removed.Payload is Edge) {
                                patch.MarkFixed();
                            }
                            removed.Payload = patch;
                            freeEvent.Payload = patch;
                            patch.SetNeighbors(removed, freeEvent);
                            if (trackBends) {
                                bendPatches.Add(patch);
                                ((OrthogonalSegment)patch).SpliceSegments(true, removed.forwardItems);
                            }
                        }
                    }
                }
                freeCursor.Next();
            }
            obstacleTree.Remove(closeEvent.RangeStart, closeEvent);
            cursor.Next();
        }
        double gapStart = 0.0;
        double gapEnd = 0.0;
        // All closes in a batch share one position, so the last close event's position serves for
        // every new interval.
        double position = closeEvent.Position;
        double sweepY = boundingBox.Y;
        cursor = obstacleTree.Items.Cursor();
        ICursor freeItems = freeTree.Items.Cursor();
        // With no obstacles left, one interval covering the full height is opened, carrying every
        // patch closed in this batch as a forward item when bends are tracked.
        if (cursor.Size == 0) {
            eventCounter++;
            EndpointEvent fullEvent = new EndpointEvent(position, boundingBox.Y, boundingBox.Y + boundingBox.Height, 8, eventCounter);
            freeTree.Insert(boundingBox.Y, fullEvent);
            if (trackBends) {
                ICursor bendCursor = bendPatches.Cursor();
                while (bendCursor.Ok) {
                    fullEvent.AddItem(true, (RoutingPatch)bendCursor.Current);
                    bendCursor.Next();
                }
            }
            AssignNeighbors();
            return;
        }
        // With no free intervals left, new intervals are created in the gaps between the
        // obstacles, ordered by range start, plus one from the highest upper bound up to the top
        // edge.
        if (freeItems.Size == 0) {
            while (cursor.Ok) {
                closeEvent = (EndpointEvent)cursor.Current;
                double lowerBound = closeEvent.RangeStart;
                double upperBound = closeEvent.RangeEnd;
                // Obstacles come by range start and sweepY is the top of the covered run so far.
                // In a box from 0 to 100 with obstacles 10..20, 15..30 and 50..60, this gives gaps
                // 0..10 and 30..50, and 60..100 after the loop.
                if (lowerBound <= sweepY) {
                    if (upperBound > sweepY) {
                        sweepY = upperBound;
                    }
                } else {
                    eventCounter++;
                    EndpointEvent gapEvent = new EndpointEvent(position, sweepY, lowerBound, 8, eventCounter);
                    freeTree.Insert(sweepY, gapEvent);
                    if (trackBends) {
                        ICursor bendCursor = bendPatches.Cursor();
                        while (bendCursor.Ok) {
                            gapEvent.AddItem(true, (RoutingPatch)bendCursor.Current);
                            bendCursor.Next();
                        }
                    }
                    sweepY = upperBound;
                }
                cursor.Next();
            }
            eventCounter++;
            EndpointEvent lastEvent = new EndpointEvent(position, sweepY, boundingBox.Y + boundingBox.Height, 8, eventCounter);
            freeTree.Insert(sweepY, lastEvent);
            if (trackBends) {
                ICursor bendCursor = bendPatches.Cursor();
                while (bendCursor.Ok) {
                    lastEvent.AddItem(true, (RoutingPatch)bendCursor.Current);
                    bendCursor.Next();
                }
            }
            AssignNeighbors();
            return;
        }
        // Otherwise gaps are found one at a time in the same way and matched in order against the
        // surviving intervals. A surviving interval that starts at or below the gap's end is taken
        // to fill that gap and is stepped past; a gap lying before the next surviving interval, or
        // after the last one, gets a new interval.
        while (sweepY < boundingBox.Y + boundingBox.Height) {
            bool found = false;
            while (cursor.Ok && !found) {
                closeEvent = (EndpointEvent)cursor.Current;
                double lowerBound = closeEvent.RangeStart;
                double upperBound = closeEvent.RangeEnd;
                if (lowerBound <= sweepY) {
                    if (upperBound > sweepY) {
                        sweepY = upperBound;
                    }
                } else {
                    found = true;
                    gapStart = sweepY;
                    gapEnd = lowerBound;
                    sweepY = upperBound;
                }
                cursor.Next();
            }
            if (!found) {
                gapStart = sweepY;
                gapEnd = boundingBox.Y + boundingBox.Height;
                sweepY = gapEnd;
            }
            bool freeChecked = false;
            while (freeItems.Ok && !freeChecked) {
                EndpointEvent freeEvent = (EndpointEvent)freeItems.Current;
                double start = freeEvent.RangeStart;
                if (start > gapEnd) {
                    eventCounter++;
                    EndpointEvent gapEvent = new EndpointEvent(position, gapStart, gapEnd, 8, eventCounter);
                    freeTree.Insert(gapStart, gapEvent);
                    if (trackBends) {
                        ICursor bendCursor = bendPatches.Cursor();
                        while (bendCursor.Ok) {
                            gapEvent.AddItem(true, (RoutingPatch)bendCursor.Current);
                            bendCursor.Next();
                        }
                    }
                } else {
                    freeItems.Next();
                }
                freeChecked = true;
            }
            if (!freeChecked) {
                eventCounter++;
                EndpointEvent gapEvent = new EndpointEvent(position, gapStart, gapEnd, 8, eventCounter);
                freeTree.Insert(gapStart, gapEvent);
                if (trackBends) {
                    ICursor bendCursor = bendPatches.Cursor();
                    while (bendCursor.Ok) {
                        gapEvent.AddItem(true, (RoutingPatch)bendCursor.Current);
                        bendCursor.Next();
                    }
                }
            }
        }
        AssignNeighbors();
    }

    /// <summary>
    /// For each opening obstacle, every free interval touching its range is split: the parts below
    /// and above restart as new intervals at the open position, and the whole old interval becomes
    /// a patch if it has positive width.
    /// </summary>
    private void HandleOpenEvents() {
        if (openEvents.IsEmpty()) {
            return;
        }
        ICursor cursor = openEvents.Cursor();
        while (cursor.Ok) {
            EndpointEvent openEvent = (EndpointEvent)cursor.Current;
            double lowerBound = openEvent.RangeStart;
            double upperBound = openEvent.RangeEnd;
            ICursor freeCursor = freeTree.Items.Cursor();
            bool done = false;
            while (freeCursor.Ok && !done) {
                EndpointEvent freeEvent = (EndpointEvent)freeCursor.Current;
                double start = freeEvent.RangeStart;
                double end = freeEvent.RangeEnd;
                // Intervals wholly below are skipped and the first one starting above ends the
                // scan; touching at an endpoint counts as overlap.
                if (end < lowerBound) {
                    freeCursor.Next();
                    continue;
                }
                if (start > upperBound) {
                    done = true;
                    continue;
                }
                EndpointEvent removed = (EndpointEvent)freeTree.Remove(start, freeEvent);
                EndpointEvent below = null;
                if (start < lowerBound) {
                    eventCounter++;
                    below = new EndpointEvent(openEvent.Position, start, lowerBound, 8, eventCounter);
                    freeTree.Insert(start, below);
                }
                EndpointEvent above = null;
                if (end > upperBound) {
                    eventCounter++;
                    above = new EndpointEvent(openEvent.Position, upperBound, end, 8, eventCounter);
                    freeTree.Insert(upperBound, above);
                }
                // An interval begun at x=0 over 0..100 and a node opening at x=40 over 30..50 give
                // a patch from x 0 to 40 over y 0 to 100, plus new intervals 0..30 and 50..100
                // starting at x=40.
                if (openEvent.Position > freeEvent.Position) {
                    RoutingPatch patch = CreatePatch(freeEvent.Position, start, openEvent.Position - freeEvent.Position, end - start);
                    if (removed.Payload is Edge) {
                        patch.MarkFixed();
                    }
                    removed.Payload = patch;
                    freeEvent.Payload = patch;
                    patch.SetNeighbors(removed, freeEvent);
                    if (trackBends) {
                        if (below != null) {
                            below.AddItem(true, patch);
                        }
                        if (above != null) {
                            above.AddItem(true, patch);
                        }
                        ((OrthogonalSegment)patch).SpliceSegments(true, removed.forwardItems);
                    }
                } else if (trackBends) {
                    if (below != null) {
                        ICursor itemCursor = freeEvent.forwardItems.Cursor();
                        while (itemCursor.Ok) {
                            below.AddItem(true, (RoutingPatch)itemCursor.Current);
                            itemCursor.Next();
                        }
                    }
                    if (above != null) {
                        ICursor itemCursor = freeEvent.forwardItems.Cursor();
                        while (itemCursor.Ok) {
                            above.AddItem(true, (RoutingPatch)itemCursor.Current);
                            itemCursor.Next();
                        }
                    }
                }
                freeCursor.Next();
            }
            // The obstacle is added only after every interval it touches is split, so
            // AssignNeighbors sees it beside the new pieces.
            obstacleTree.Insert(openEvent.RangeStart, openEvent);
            cursor.Next();
        }
        AssignNeighbors();
    }

    /// <summary>
    /// Runs after every batch and does nothing while either tree is empty. It pairs node obstacles
    /// with the free intervals on either side of them in range order.
    /// </summary>
    private void AssignNeighbors() {
        ICursor obstacleCursor = obstacleTree.Items.Cursor();
        ICursor freeCursor = freeTree.Items.Cursor();
        if (obstacleCursor.Size == 0) {
            return;
        }
        if (freeCursor.Size == 0) {
            return;
        }
        // Edge-segment obstacles are gathered first; they never get neighbors themselves, but they
        // can block a distant pairing in AddUnblockedNeighbor.
        YList edgeEvents = new YList();
        obstacleCursor.ToFirst();
        while (obstacleCursor.Ok) {
            EndpointEvent edgeCandidate = (EndpointEvent)obstacleCursor.Current;
            if (edgeCandidate.Payload is Edge) {
                edgeEvents.Add(edgeCandidate);
            }
            obstacleCursor.Next();
        }
        obstacleCursor.ToFirst();
        // Free intervals are walked as consecutive pairs, previous and current, while one obstacle
        // cursor moves forward by range start. An obstacle ending at or before previous's start
        // lies before previous (side 2); one between previous's end and current's start is paired
        // with both. The first obstacle fitting neither case stops the inner loop and is tried
        // again with the next pair.
        EndpointEvent previousFree = (EndpointEvent)freeCursor.Current;
        double previousStart = previousFree.RangeStart;
        double previousEnd = previousFree.RangeEnd;
        if (eventInfos.Get(previousFree) == null) {
            eventInfos.Set(previousFree, new PortSideBuckets());
        }
        freeCursor.Next();
        while (freeCursor.Ok) {
            EndpointEvent currentFree = (EndpointEvent)freeCursor.Current;
            double currentStart = currentFree.RangeStart;
            double currentEnd = currentFree.RangeEnd;
            if (eventInfos.Get(currentFree) == null) {
                eventInfos.Set(currentFree, new PortSideBuckets());
            }
            bool done = false;
            while (obstacleCursor.Ok && !done) {
                EndpointEvent obstacle = (EndpointEvent)obstacleCursor.Current;
                double start = obstacle.RangeStart;
                double end = obstacle.RangeEnd;
                if (obstacle.Payload is Edge) {
                    obstacleCursor.Next();
                    continue;
                }
                // An exact touch uses the near lists and a gap the distant ones. With previous
                // spanning 40..60, an obstacle ending at 40 is adjacent, and one ending at 30 is
                // distant unless an edge segment ends between 30 and 40.
                if (end <= previousStart) {
                    if (end == previousStart) {
                        AddAdjacentNeighbor(obstacle, previousFree, 2);
                    } else {
                        AddUnblockedNeighbor(edgeEvents, obstacle, previousFree, 2);
                    }
                    obstacleCursor.Next();
                    continue;
                }
                if (start >= previousEnd && end <= currentStart) {
                    if (start == previousEnd) {
                        AddAdjacentNeighbor(obstacle, previousFree, 1);
                    }
                    if (start > previousEnd) {
                        AddUnblockedNeighbor(edgeEvents, obstacle, previousFree, 1);
                    }
                    if (end == currentStart) {
                        AddAdjacentNeighbor(obstacle, currentFree, 2);
                    }
                    if (end < currentStart) {
                        AddUnblockedNeighbor(edgeEvents, obstacle, currentFree, 2);
                    }
                    obstacleCursor.Next();
                    continue;
                }
                done = true;
            }
            previousFree = currentFree;
            previousStart = currentStart;
            previousEnd = currentEnd;
            freeCursor.Next();
        }
        // Obstacles still left are compared with the last free interval only, on either side.
        while (obstacleCursor.Ok) {
            EndpointEvent obstacle = (EndpointEvent)obstacleCursor.Current;
            double start = obstacle.RangeStart;
            double end = obstacle.RangeEnd;
            if (!(obstacle.Payload is Edge)) {
                if (start >= previousEnd) {
                    if (start == previousEnd) {
                        AddAdjacentNeighbor(obstacle, previousFree, 1);
                    } else {
                        AddUnblockedNeighbor(edgeEvents, obstacle, previousFree, 1);
                    }
                }
                if (end <= previousStart) {
                    if (end == previousStart) {
                        AddAdjacentNeighbor(obstacle, previousFree, 2);
                    } else {
                        AddUnblockedNeighbor(edgeEvents, obstacle, previousFree, 2);
                    }
                }
            }
            obstacleCursor.Next();
        }
    }

    /// <summary>
    /// An edge segment blocks the pair when its facing boundary lies in the closed gap between
    /// obstacle and interval. For side 2 that is a segment end from obstacleEnd to freeStart: an
    /// obstacle ending at 30, an interval starting at 40 and a segment ending at 35 give no
    /// pairing. For side 1 it is a segment start from freeEnd to obstacleStart.
    /// </summary>
    private void AddUnblockedNeighbor(YList edgeEvents, EndpointEvent obstacle, EndpointEvent freeEvent, sbyte side) {
        bool blocked = false;
        double obstacleStart = obstacle.RangeStart;
        double obstacleEnd = obstacle.RangeEnd;
        double freeStart = freeEvent.RangeStart;
        double freeEnd = freeEvent.RangeEnd;
        if (side == 2) {
            for (ICursor cursor = edgeEvents.Cursor(); cursor.Ok && !blocked; cursor.Next()) {
                EndpointEvent edgeEvent = (EndpointEvent)cursor.Current;
                double end = edgeEvent.RangeEnd;
                if (end >= obstacleEnd && end <= freeStart) {
                    blocked = true;
                }
            }
        } else {
            for (ICursor cursor = edgeEvents.Cursor(); cursor.Ok && !blocked; cursor.Next()) {
                EndpointEvent edgeEvent = (EndpointEvent)cursor.Current;
                double start = edgeEvent.RangeStart;
                if (start <= obstacleStart && start >= freeEnd) {
                    blocked = true;
                }
            }
        }
        if (!blocked) {
            AddDistantNeighbor(obstacle, freeEvent, side);
        }
    }

    /// <summary>
    /// Each selected node becomes an obstacle from its left to its right edge over its vertical
    /// extent; open and close share one id, and the open event gets buckets in eventInfos.
    /// </summary>
    private void AddNodeEvents() {
        IDataProvider borderNodes = graph.GetDataProvider(GroupCollapseStage.GroupBorderNodeKey);
        INodeCursor nodeCursor = nodes.Nodes();
        while (nodeCursor.Ok) {
            Node node = nodeCursor.Node;
            YRectangle bounds = graph.GetBoundingBox(node);
            // A group border node, as flagged by the GroupCollapseStage provider, is shrunk to a 1
            // by 1 box around its center.
            if (borderNodes != null && borderNodes.GetBool(node)) {
                bounds = new YRectangle(graph.GetCenterX(node) - 0.5, graph.GetCenterY(node) - 0.5, 1.0, 1.0);
            }
            double x = bounds.X;
            double maxX = x + bounds.Width;
            double y = bounds.Y;
            double maxY = y + bounds.Height;
            eventCounter++;
            EndpointEvent openEvent = AddOpenEvent(events, x, y, maxY, eventCounter, node);
            eventInfos.Set(openEvent, new PortSideBuckets());
            AddCloseEvent(events, maxX, y, maxY, eventCounter, node);
            nodeCursor.Next();
        }
    }

    /// <summary>
    /// Tells whether a segment leaving node from first toward second lies within 1.0 of a fixed
    /// port of another edge at that node on the side it leaves through. In the vertical sweep going
    /// to larger y means south and to larger x east; in the transposed sweep these map to east and
    /// south, so sides refer to the untransposed graph. A segment that is not axis-parallel or has
    /// zero length keeps PortSide.Any.
    /// </summary>
    internal virtual bool IsBlockedByPort(Node node, YPoint first, YPoint second, IDataProvider includedEdges) {
        PortSide side = PortSide.Any;
        if (vertical) {
            if (first.X == second.X && first.Y < second.Y) {
                side = PortSide.South;
            } else if (first.X == second.X && first.Y > second.Y) {
                side = PortSide.North;
            } else if (first.Y == second.Y && first.X < second.X) {
                side = PortSide.East;
            } else if (first.Y == second.Y && first.X > second.X) {
                side = PortSide.West;
            }
        } else if (first.X == second.X && first.Y < second.Y) {
            side = PortSide.East;
        } else if (first.X == second.X && first.Y > second.Y) {
            side = PortSide.West;
        } else if (first.Y == second.Y && first.X < second.X) {
            side = PortSide.South;
        } else if (first.Y == second.Y && first.X > second.X) {
            side = PortSide.North;
        }
        PortDirections direction = PortCandidate.CreateCandidate(PortConstraint.Create(side, false)).Direction;
        IEdgeCursor edgeCursor = node.GetEdgeCursor();
        while (edgeCursor.Ok) {
            Edge edge = edgeCursor.Edge;
            // Edges marked included are skipped, so only ports of edges outside the edge selection
            // can block.
            if (!includedEdges.GetBool(edge)) {
                if (edge.Source == node) {
                    PortConstraint sourceConstraint = PortConstraint.GetSPC(graph, edge);
                    // A strong port constraint on any side or on the leaving side blocks when its
                    // port lies within 1.0 of the segment's line: its x for a vertical segment,
                    // its y for a horizontal one.
                    if (sourceConstraint != null && sourceConstraint.Strong && (sourceConstraint.AtAnySide || sourceConstraint.Side == side)) {
                        YPoint sourcePointAbs = graph.GetSourcePointAbs(edge);
                        if (first.X == second.X && !(Math.Abs(first.X - sourcePointAbs.X) >= 1.0)) {
                            return true;
                        }

                        if (first.Y == second.Y && !(Math.Abs(first.Y - sourcePointAbs.Y) >= 1.0)) {
                            return true;
                        }
                    }
                }
                if (edge.Target == node) {
                    PortConstraint targetConstraint = PortConstraint.GetTPC(graph, edge);
                    if (targetConstraint != null && targetConstraint.Strong && (targetConstraint.AtAnySide || targetConstraint.Side == side)) {
                        YPoint targetPointAbs = graph.GetTargetPointAbs(edge);
                        if (first.X == second.X && !(Math.Abs(first.X - targetPointAbs.X) >= 1.0)) {
                            return true;
                        }

                        if (first.Y == second.Y && !(Math.Abs(first.Y - targetPointAbs.Y) >= 1.0)) {
                            return true;
                        }
                    }
                }
                if (HasFixedPortCandidate(edge, true, direction, node, first, second)) {
                    return true;
                }
                if (HasFixedPortCandidate(edge, false, direction, node, first, second)) {
                    return true;
                }
            }
            edgeCursor.Next();
        }
        return false;
    }

    /// <summary>
    /// Returns true when this edge end has a fixed port candidate in the given direction whose
    /// location, the node center plus the candidate's offsets, lies within 1.0 of the segment's
    /// line.
    /// </summary>
    private bool HasFixedPortCandidate(Edge edge, bool source, PortDirections direction, Node node, YPoint first, YPoint second) {
        IEnumerable candidates = PortCandidateHelper.GetPortCandidateCollection(graph, edge, source);
        if (candidates != null && !CollectionExtensions.IsEmptyEnumerable(candidates)) {
            IToggleable iterator = CollectionExtensions.AsObjectIterator(candidates);
            while (iterator.IsEnabled()) {
                PortCandidate portCandidate = (PortCandidate)iterator.GetValue();
                if (portCandidate.Fixed && portCandidate.IsInDirection(direction)) {
                    YPoint portLocation = YPoint.Add(graph.GetCenter(node), new YPoint(portCandidate.XOffset, portCandidate.YOffset));
                    if (first.X == second.X && !(Math.Abs(first.X - portLocation.X) >= 1.0)) {
                        return true;
                    }

                    if (first.Y == second.Y && !(Math.Abs(first.Y - portLocation.Y) >= 1.0)) {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Turns the vertical segments of every selected edge's path into padded obstacles, leaving out
    /// end segments that a blocking port covers.
    /// </summary>
    private void AddEdgeEvents() {
        // Marks the selected edges in a map sized to the graph's edge count, for the included test
        // in IsBlockedByPort.
        IEdgeMap included = Maps.CreateIndexEdgeMap(new bool[graph.E]);
        IEdgeCursor edgeCursor = edges.Edges();
        while (edgeCursor.Ok) {
            included.SetBool(edgeCursor.Edge, true);
            edgeCursor.Next();
        }
        IDataProvider borderNodes = graph.GetDataProvider(GroupCollapseStage.GroupBorderNodeKey);
        IEdgeCursor edgeCursor2 = edges.Edges();
        while (edgeCursor2.Ok) {
            Edge edge = edgeCursor2.Edge;
            double extension = halo;
            double offset = halo;
            // Edges leaving a group border node use a padding of 1 across and along the segment
            // instead of the halo.
            if (borderNodes != null && borderNodes.GetBool(edge.Source)) {
                double borderHalo = 1.0;
                offset = 1.0f;
                extension = borderHalo;
            }
            YList pathList = graph.GetPathList(edge);
            if (!pathList.IsEmpty()) {
                ListCell cell = pathList.FirstCell;
                YPoint previous = (YPoint)cell.Info;
                int index = 0;
                for (cell = cell.Succ(); cell != null; cell = cell.Succ(), index++) {
                    YPoint point = (YPoint)cell.Info;
                    // Only segments whose ends share x within Epsilon become obstacles; in the
                    // horizontal sweep these are the graph's horizontal segments, since the graph
                    // is transposed.
                    if (Math.Abs(previous.X - point.X) < Epsilon) {
                        // The first segment is dropped when the source node blocks it, and the
                        // last one when the target node blocks it, with the target end passed as
                        // the segment's start.
                        if (index == 0 && IsBlockedByPort(edge.Source, previous, point, included)) {
                            previous = point;
                            continue;
                        }
                        if (index == pathList.Count - 2 && IsBlockedByPort(edge.Target, point, previous, included)) {
                            previous = point;
                            continue;
                        }
                        double minY = Math.Min(previous.Y, point.Y);
                        double maxY = Math.Max(previous.Y, point.Y);
                        // For the segment before the last, a blocked last segment turns the
                        // extension into a shrink of at most half the segment length: with halo 3,
                        // a segment over 10..30 becomes 13..27 and one over 10..14 becomes 12..12.
                        if (index == pathList.Count - 3) {
                            YPoint next = (YPoint)cell.Succ().Info;
                            if (IsBlockedByPort(edge.Target, next, point, included)) {
                                extension = -extension;
                                extension = Math.Max(extension, 0.5 * (minY - maxY));
                            }
                        }
                        eventCounter++;
                        // The obstacle spans offset on each side of the segment's x and reaches
                        // extension beyond both ends: with halo 3, a segment at x=50 from y 10 to
                        // 30 opens at 47 and closes at 53 over 7..33.
                        AddOpenEvent(events, previous.X - offset, minY - extension, maxY + extension, eventCounter, edge);
                        AddCloseEvent(events, previous.X + offset, minY - extension, maxY + extension, eventCounter, edge);
                        edgeObstacleCount++;
                    }
                    previous = point;
                }
            }
            edgeCursor2.Next();
        }
    }

    /// <summary>
    /// Open events carry Kind 8 and the node or edge as payload; AddNodeEvents keeps the returned
    /// event to attach buckets to it.
    /// </summary>
    private EndpointEvent AddOpenEvent(YList eventList, double position, double start, double end, long id, object payload) {
        EndpointEvent sweepEvent = new EndpointEvent(position, start, end, 8, id);
        sweepEvent.Payload = payload;
        eventList.Add(sweepEvent);
        return sweepEvent;
    }

    private EndpointEvent AddCloseEvent(YList eventList, double position, double start, double end, long id, object payload) {
        EndpointEvent sweepEvent = new EndpointEvent(position, start, end, -8, id);
        sweepEvent.Payload = payload;
        eventList.Add(sweepEvent);
        return sweepEvent;
    }

    /// <summary>
    /// Wraps a patch as a rectangle from its start point to its end point for
    /// IntersectionAlgorithm, keeping the patch for the handler.
    /// </summary>
    internal class PatchBox : YRectangle {
        internal RoutingPatch patch;

        internal PatchBox(RoutingPatch segment)
            : base(segment.startPoint.X, segment.startPoint.Y, segment.endPoint.X - segment.startPoint.X, segment.endPoint.Y - segment.startPoint.Y) {
            patch = segment;
        }

        public override YRectangle BoundingBox => this;
    }

    /// <summary>
    /// Links pairs of patches with different orientations whose rectangles overlap by more than the
    /// threshold in both width and height, adding each to the other's neighbor list.
    /// Same-orientation pairs and pairs that only touch are ignored, and the three rectangles are
    /// reused for every pair.
    /// </summary>
    private sealed class OverlapHandler : IntersectionAlgorithm.IIntersectionHandler {
        private readonly Rectangle2D first;

        private readonly Rectangle2D second;

        private readonly Rectangle2D intersection;

        private readonly double threshold;

        private readonly OrthogonalSweepline owner;

        public OverlapHandler(OrthogonalSweepline sweepline, Rectangle2D firstBuffer, Rectangle2D secondBuffer, Rectangle2D intersectionBuffer, double minimumOverlap) {
            owner = sweepline;
            first = firstBuffer;
            second = secondBuffer;
            intersection = intersectionBuffer;
            threshold = minimumOverlap;
        }

        public void CheckIntersection(object object1, object object2) {
            PatchBox box1 = (PatchBox)object1;
            PatchBox box2 = (PatchBox)object2;
            if (box1.patch.IsVertical() != box2.patch.IsVertical()) {
                first.SetFrame(box1.OriginX, box1.OriginY, box1.WidthValue, box1.HeightValue);
                second.SetFrame(box2.OriginX, box2.OriginY, box2.WidthValue, box2.HeightValue);
                Rectangle2D.Intersect(first, second, intersection);
                if (intersection.width > threshold && intersection.height > threshold) {
                    ((YList)owner.patchNeighbors.Get(box1.patch)).Add(box2.patch);
                    ((YList)owner.patchNeighbors.Get(box2.patch)).Add(box1.patch);
                    owner.intersectionCount++;
                }
            }
        }
    }

    /// <summary>
    /// Unbalanced binary search tree keyed by range start. Equal keys go to the right subtree, so
    /// several values can share a key and an in-order walk returns them in insertion order. Removal
    /// needs both the key and the value, matched through the KeyMatcher.
    /// </summary>
    internal class EventTree {
        private TreeNode root;

        private int count;

        private KeyMatcher matcher;

        private readonly OrthogonalSweepline owner;

        public EventTree(OrthogonalSweepline sweepline, KeyMatcher keyMatcher) {
            owner = sweepline;
            matcher = keyMatcher;
            root = null;
            count = 0;
        }

        /// <summary>
        /// An insert while count is zero replaces the root; otherwise the new node hangs where the
        /// key search ends.
        /// </summary>
        public virtual bool Insert(double key, object value) {
            bool result = false;
            if (count == 0) {
                root = new TreeNode(owner, key, value);
                if (root != null) {
                    result = true;
                    count++;
                }
                return result;
            }
            TreeNode parent = root;
            TreeNode current = root;
            while (current != null) {
                parent = current;
                if (key < current.key) {
                    current = current.left;
                } else {
                    current = current.right;
                }
            }
            TreeNode inserted = new TreeNode(owner, key, value);
            if (inserted != null) {
                result = true;
                if (key < parent.key) {
                    parent.left = inserted;
                } else {
                    parent.right = inserted;
                }
            }
            count++;
            return result;
        }

        /// <summary>
        /// Returns the first node at or below start holding exactly the key, together with its
        /// parent; the parent is the node itself when start matches, and both are null when no node
        /// has the key.
        /// </summary>
        private TreeNode[] FindNode(TreeNode start, double key) {
            TreeNode[] result = new TreeNode[2];
            TreeNode parent = start;
            TreeNode current = start;
            bool found = false;
            while (current != null && !found) {
                if (key == current.key) {
                    found = true;
                    continue;
                }
                parent = current;
                if (key < current.key) {
                    current = current.left;
                } else {
                    current = current.right;
                }
            }
            if (!found) {
                result[0] = null;
                result[1] = null;
            } else {
                result[0] = parent;
                result[1] = current;
            }
            return result;
        }

        /// <summary>
        /// Finds a node with the key and, if its value does not match, goes on in that node's right
        /// subtree, where further equal keys live. The match is unlinked by standard deletion:
        /// replaced by its left child, by its right child, or by the leftmost node of its right
        /// subtree. Returns the stored value, or null when nothing matches.
        /// </summary>
        public virtual object Remove(double key, object value) {
            if (count == 0) {
                return null;
            }
            bool found = false;
            TreeNode[] match;
            TreeNode parent = root;
            TreeNode current = root;
            while (current != null && !found) {
                match = FindNode(current, key);
                if (match[0] == null && match[1] == null) {
                    break;
                }
                if (match[0] != match[1]) {
                    parent = match[0];
                }
                current = match[1];
                if (matcher.Matches(value, current.value)) {
                    found = true;
                } else {
                    parent = current;
                    current = current.right;
                }
            }
            if (found) {
                TreeNode successorParent;
                TreeNode removed = current;
                if (removed.right == null) {
                    current = current.left;
                } else if (removed.right.left == null) {
                    current = current.right;
                    current.left = removed.left;
                } else {
                    // Stops at the parent of the leftmost node of the right subtree; that node
                    // takes the removed node's place, and its own right child moves up to its
                    // parent's left link.
                    for (successorParent = current.right; successorParent.left.left != null; successorParent = successorParent.left) {
                    }
                    current = successorParent.left;
                    successorParent.left = current.right;
                    current.left = removed.left;
                    current.right = removed.right;
                }
                // parent still equals removed only when the match was the root; otherwise the key
                // comparison picks the link, and an equal key lies on the right.
                if (parent == removed) {
                    root = current;
                } else if (removed.key < parent.key) {
                    parent.left = current;
                } else {
                    parent.right = current;
                }
                count--;
                return removed.value;
            }
            return null;
        }

        /// <summary>
        /// In-order walk with an explicit stack sized to count, returning a new list of values by
        /// ascending key; callers walk this snapshot while removing from or inserting into the
        /// tree.
        /// </summary>
        public virtual YList Items {
            get {
                YList result = new YList();
                ObjectStack stack = new ObjectStack(count);
                TreeNode current = root;
                while (current != null || !stack.IsEmpty()) {
                    if (current != null) {
                        stack.Push(current);
                        current = current.left;
                        continue;
                    }
                    current = (TreeNode)stack.Pop();
                    result.Add(current.value);
                    current = current.right;
                }
                return result;
            }
        }
    }

    internal class TreeNode {
        internal TreeNode left;

        internal TreeNode right;

        internal double key;

        internal object value;

        private readonly OrthogonalSweepline owner;

        public TreeNode(OrthogonalSweepline sweepline, double nodeKey, object nodeValue) {
            owner = sweepline;
            left = null;
            right = null;
            key = nodeKey;
            value = nodeValue;
        }
    }

    internal abstract class KeyMatcher {
        public abstract bool Matches(object object1, object object2);
    }

    /// <summary>
    /// Equal SequenceIds match, so a close event removes the open event sharing its id from the
    /// obstacle tree and a free interval removes only itself.
    /// </summary>
    internal class OwnerMatcher : KeyMatcher {
        public override bool Matches(object object1, object object2) {
            return ((EndpointEvent)object1).SequenceId == ((EndpointEvent)object2).SequenceId;
        }
    }

    /// <summary>
    /// Orders by position, then range start, then range end; kind is not compared, which Sweep
    /// tolerates because it splits each position's batch into opens and closes.
    /// </summary>
    internal class EventComparer : IComparer<object> {
        public virtual int Compare(object edge1, object edge2) {
            int result = Comparers.Compare(((EndpointEvent)edge1).Position, ((EndpointEvent)edge2).Position);
            if (result != 0) {
                return result;
            }
            result = Comparers.Compare(((EndpointEvent)edge1).RangeStart, ((EndpointEvent)edge2).RangeStart);
            if (result != 0) {
                return result;
            }
            result = Comparers.Compare(((EndpointEvent)edge1).RangeEnd, ((EndpointEvent)edge2).RangeEnd);
            return result;
        }
    }
}
