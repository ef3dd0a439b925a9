/*
 * Pads nodes so a layout reserves room around them, then takes the padding away again afterwards.
 * CreateBox rounds each side's distance up to whole grid steps, stores the resulting Box in boxMap
 * and enlarges the node to its padded size. Because boxMap is registered under MinDistKey, other
 * code can read each node's Box through the graph. ApplyResults must run once, after the layout.
 * It records every edge's end directions and absolute end points. Then each Box restores its
 * node's size, moves the node inward and pulls its edge ends back to the real border. Finally it
 * disposes the maps.
 */
using zaldaNia.Layout.Grouping;

using Algo = zaldaNia.Algorithms;
using Geo  = zaldaNia.Algorithms.Geometry;
using Lay  = zaldaNia.Layout;

internal class BoxLayout {
    // Static readonly fields

    public static readonly Algo.NodeDpKey<Box> MinDistKey =
        new Algo.NodeDpKey<Box>(typeof(BoxLayout), "MinDistDpKey");

    // Nested types

    public class Box {
        // Static fields

        private const sbyte TopIndex = 0;
        private const sbyte BottomIndex = 1;
        private const sbyte LeftIndex = 2;
        private const sbyte RightIndex = 3;

        // Fields

        private Algo.Node node;
        
        /// <summary>
        /// Margins for each side, indexed by the side constants; after construction each entry is
        /// zero or a positive multiple of grid.
        /// </summary>
        private int[] values;

        /// <summary>
        /// Node size read before CreateBox enlarges the node; ApplyPadding sets the node back to
        /// this size.
        /// </summary>
        private Geo.YDimension originalSize;
        
        // Outer class reference

        private readonly BoxLayout owner;

        // Constructors

        public Box(BoxLayout boxLayout, Algo.Node boxNode, double topDist, 
            double bottomDist, double leftDist, double rightDist) {
            owner = boxLayout;
            node = boxNode;
            values = new int[4];
            // Distances are rounded up to whole units, and negative values become 0; for example
            // 2.3 becomes 3 and -4 becomes 0.
            int top = System.Math.Max(0, LangSupport.TruncateToInt(System.Math.Ceiling(topDist)));
            int bottom = System.Math.Max(0, LangSupport.TruncateToInt(System.Math.Ceiling(bottomDist)));
            int left = System.Math.Max(0, LangSupport.TruncateToInt(System.Math.Ceiling(leftDist)));
            int right = System.Math.Max(0, LangSupport.TruncateToInt(System.Math.Ceiling(rightDist)));
            // Extra needed to reach the next grid multiple; with grid 10 a top of 13 gets 7 extra
            // (giving 20), while a top of 20 gets none. grid is used as a divisor here, so it must
            // not be zero.
            int topExtra = top % owner.grid == 0 ? 0 : owner.grid - top % owner.grid;
            int bottomExtra = bottom % owner.grid == 0 ? 0 : owner.grid - bottom % owner.grid;
            // When top and bottom together cover an odd number of grid steps, one more step is
            // added so the total is even. The step goes to the side with the smaller extra, or to
            // top on a tie. Example with grid 10: top 13 gives 20 (extra 7) and bottom 5 gives 10
            // (extra 5), 3 steps in all; since 7 > 5, bottom grows to 20 and the total becomes 40.
            if ((top + topExtra + bottom + bottomExtra) / owner.grid % 2 == 1) {
                if (topExtra > bottomExtra) {
                    bottomExtra += owner.grid;
                } else {
                    topExtra += owner.grid;
                }
            }
            // Same rounding and even-step rule as above, applied to left and right.
            int leftExtra = left % owner.grid == 0 ? 0 : owner.grid - left % owner.grid;
            int rightExtra = right % owner.grid == 0 ? 0 : owner.grid - right % owner.grid;
            if ((left + leftExtra + right + rightExtra) / owner.grid % 2 == 1) {
                if (leftExtra > rightExtra) {
                    rightExtra += owner.grid;
                } else {
                    leftExtra += owner.grid;
                }
            }
            values[TopIndex] = top + topExtra;
            values[BottomIndex] = bottom + bottomExtra;
            values[LeftIndex] = left + leftExtra;
            values[RightIndex] = right + rightExtra;
            // Read from the owner's graph while the node still has its unpadded size.
            originalSize = owner.graph.GetSize(boxNode);
        }

        // Methods
    
        public virtual int TopMargin() {
            return values[TopIndex];
        }

        public virtual int BottomMargin() {
            return values[BottomIndex];
        }

        public virtual int LeftMargin() {
            return values[LeftIndex];
        }

        public virtual int RightMargin() {
            return values[RightIndex];
        }
    
        /// <summary>
        /// Adds the vertical margins to the node's current height and the horizontal margins to its
        /// width. CreateBox calls this before resizing the node, so the result is original size
        /// plus margins. Example: a 30x20 node with margins T20 B20 L10 R10 gives 50x60.
        /// </summary>
        public virtual Geo.YDimension GetPaddedSize() {
            Lay.LayoutGraph layoutGraph = (Lay.LayoutGraph)node.Graph;
            double finalWidth = layoutGraph.GetWidth(node);
            double finalHeight = layoutGraph.GetHeight(node);
            for (int i = 0; i < values.Length; i++) {
                if (i == TopIndex || i == BottomIndex) {
                    finalHeight += (double)values[i];
                } else {
                    finalWidth += (double)values[i];
                }
            }
            return new Geo.YDimension(finalWidth, finalHeight);
        }

        // Other methods
        
        public virtual void ApplyPadding() {
            // With all margins zero the padded size equals the original size, so there is nothing
            // to undo.
            if (!HasMargin()) {
                return;
            }
            Geo.YPoint location = owner.graph.GetLocation(node);
            // The padded node's corner moves right by the left margin and down by the top margin,
            // which puts the original-size node back where it sat inside the padded area.
            Geo.YPoint yPoint2 = new Geo.YPoint(location.X + (double)LeftMargin(), location.Y + (double)TopMargin());
            owner.graph.SetSize(node, this.originalSize);
            owner.graph.SetLocation(node, yPoint2);
            // Source ends use positions and directions recorded by ApplyResults before any node
            // was moved. An edge that leaves upward starts on the padded top border, so it moves
            // down by TopMargin. Down, Left and Right move up, right and left by their own
            // margins, each pulling the end onto the real border.
            Algo.IEdgeCursor edgeCursor = node.GetOutEdgeCursor(null);
            while (edgeCursor.Ok) {
                Algo.Edge edge = edgeCursor.Edge;
                Geo.YPoint sourceP = (Geo.YPoint)owner.sourcePoints.Get(edge);
                OrthogonalDirection direction = (OrthogonalDirection)owner.sourceDirections.Get(edge);
                if (direction.IsSameDirection(OrthogonalDirection.Up)) {
                    owner.graph.SetSourcePointAbs(edge, new Geo.YPoint(
                        sourceP.X, sourceP.Y + this.TopMargin()));
                } else {
                    if (direction.IsSameDirection(OrthogonalDirection.Down)) {
                        owner.graph.SetSourcePointAbs(edge, new Geo.YPoint(
                            sourceP.X, sourceP.Y - this.BottomMargin()));
                    } else {
                        if (direction.IsSameDirection(OrthogonalDirection.Left)) {
                            owner.graph.SetSourcePointAbs(edge, new Geo.YPoint(
                                sourceP.X + this.LeftMargin(), sourceP.Y));
                        } else {
                            if (direction.IsSameDirection(OrthogonalDirection.Right)) {
                                owner.graph.SetSourcePointAbs(edge, new Geo.YPoint(
                                    sourceP.X - this.RightMargin(), sourceP.Y));
                            }
                        }
                    }
                }
                edgeCursor.Next();
            }
            // Target ends get the same correction, using the direction recorded for the target end
            // of the path; a self-loop is corrected at both ends.
            Algo.IEdgeCursor inEdgeCursor = node.GetInEdgeCursor(null);
            while (inEdgeCursor.Ok) {
                Algo.Edge edge = inEdgeCursor.Edge;
                Geo.YPoint point = (Geo.YPoint)this.owner.targetPoints.Get(edge);
                OrthogonalDirection direction2 = (OrthogonalDirection)this.owner.targetDirections.Get(edge);
                if (direction2.IsSameDirection(OrthogonalDirection.Up)) {
                    this.owner.graph.SetTargetPointAbs(edge, new Geo.YPoint(
                        point.X, point.Y + this.TopMargin()));
                } else {
                    if (direction2.IsSameDirection(OrthogonalDirection.Down)) {
                        this.owner.graph.SetTargetPointAbs(edge, new Geo.YPoint(
                            point.X, point.Y - this.BottomMargin()));
                    } else {
                        if (direction2.IsSameDirection(OrthogonalDirection.Left)) {
                            this.owner.graph.SetTargetPointAbs(edge, new Geo.YPoint(
                                point.X + this.LeftMargin(), point.Y));
                        } else {
                            if (direction2.IsSameDirection(OrthogonalDirection.Right)) {
                                this.owner.graph.SetTargetPointAbs(edge, new Geo.YPoint(
                                    point.X - this.RightMargin(), point.Y));
                            }
                        }
                    }
                }
                inEdgeCursor.Next();
            }
        }
        
        // Other methods

        public virtual Geo.YDimension OriginalSize() {
            return originalSize;
        }
        
        /// <summary>
        /// True when at least one side has a positive margin.
        /// </summary>
        public virtual bool HasMargin() {
            for(int i = 0; i < values.Length; i++) {
                if (values[i] > 0) {
                    return true;
                }
            }
            return false;
        }
    }

    // Fields

    private Lay.LayoutGraph graph;
    /// <summary>
    /// Grid step; every margin is rounded to a multiple of it.
    /// </summary>
    private int grid;
    /// <summary>
    /// Node-to-Box map; it is also published as a data provider under MinDistKey.
    /// </summary>
    private Algo.INodeMap boxMap;
    /// <summary>
    /// Filled for every edge by ApplyResults and read by ApplyPadding; these four maps hold
    /// directions and absolute end points taken before any padding is removed.
    /// </summary>
    private Algo.IEdgeMap sourceDirections;
    private Algo.IEdgeMap targetDirections;
    private Algo.IEdgeMap sourcePoints;
    private Algo.IEdgeMap targetPoints;

    /// <summary>
    /// Tolerance for treating a first path segment as vertical.
    /// </summary>
    private const double Epsilon = 1E-06;


    // Constructors

    public BoxLayout(Lay.LayoutGraph layoutGraph, int gridSize) {
        graph = layoutGraph;
        grid = gridSize;
        sourceDirections = layoutGraph.CreateEdgeMap();
        targetDirections = layoutGraph.CreateEdgeMap();
        sourcePoints = layoutGraph.CreateEdgeMap();
        targetPoints = layoutGraph.CreateEdgeMap();
        boxMap = layoutGraph.CreateNodeMap();
        // Exposes boxMap to other readers of the graph under MinDistKey until DisposeMaps removes
        // it.
        layoutGraph.AddDataProvider(MinDistKey, boxMap);
    }
    
    // Methods

    public virtual Box CreateBox(Algo.Node node, double topDist,
        double bottomDist, double leftDist, double rightDist) {
        if (boxMap == null) {
            return null;
        }
        Box box = new Box(this, node, topDist, bottomDist, leftDist, rightDist);
        // The Box is stored first, then the node is enlarged, so the layout sees the padded size
        // while the Box keeps the original.
        boxMap.Set(node, box);
        graph.SetSize(node, box.GetPaddedSize());
        return box;
    }
    
    /// <summary>
    /// Releases all maps and the data provider; after this the BoxLayout cannot be used again, so
    /// it must be the last step.
    /// </summary>
    private void DisposeMaps() {
        graph.DisposeEdgeMap(sourceDirections);
        graph.DisposeEdgeMap(targetDirections);
        graph.DisposeEdgeMap(sourcePoints);
        graph.DisposeEdgeMap(targetPoints);
        graph.RemoveDataProvider(MinDistKey);
        graph.DisposeNodeMap(boxMap);
    }
    
    /// <summary>
    /// Takes the first two path points, after reversing the path for the target end, so the result
    /// is the direction the edge travels away from that end. Example: source (0,0) and next point
    /// (0,10) give Down. Any segment that is not vertical within Epsilon counts as horizontal.
    /// </summary>
    private OrthogonalDirection GetEndDirection(Algo.Edge edge, bool atSource) {
        Algo.YList pathList = graph.GetPathList(edge);
        if (!atSource) {
            pathList.Reverse();
        }
        Geo.YPoint yPoint = (Geo.YPoint)pathList.Pop();
        Geo.YPoint yPoint2 = (Geo.YPoint)pathList.Pop();
        if (System.Math.Abs(yPoint.X - yPoint2.X) < Epsilon) {
            if (yPoint.Y < yPoint2.Y) {
                return OrthogonalDirection.Down;
            }
            return OrthogonalDirection.Up;
        }
        else {
            if (yPoint.X < yPoint2.X) {
                return OrthogonalDirection.Right;
            }
            return OrthogonalDirection.Left;
        }
    }

    public virtual void ApplyResults() {
        if (boxMap == null) {
            return;
        }
        // All edges are recorded before any Box moves its node, so every correction in
        // ApplyPadding starts from the layout's own positions.
        Algo.IEdgeCursor edgeCursor = graph.GetEdgeCursor();
        while (edgeCursor.Ok) {
            Algo.Edge edge = edgeCursor.Edge;
            sourceDirections.Set(edge, GetEndDirection(edge, true));
            targetDirections.Set(edge, GetEndDirection(edge, false));
            sourcePoints.Set(edge, graph.GetSourcePointAbs(edge));
            targetPoints.Set(edge, graph.GetTargetPointAbs(edge));
            edgeCursor.Next();
        }
        Algo.INodeCursor nodeCursor = graph.GetNodeCursor();
        while (nodeCursor.Ok) {
            Algo.Node node = nodeCursor.Node;
            // Nodes without a Box were never padded and are skipped.
            Box box = (Box)boxMap.Get(node);
            if (box != null) {
                box.ApplyPadding();
            }
            nodeCursor.Next();
        }
        DisposeMaps();
    }
}
