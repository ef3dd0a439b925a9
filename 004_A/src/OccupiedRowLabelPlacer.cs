using System;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Layout;

internal class OccupiedRowLabelPlacer
{
    public OccupiedRowLabelPlacer() { }
    /// <summary>
    /// Returns the horizontal span of one grid row as {minX, maxX}, from the left edge of its
    /// leftmost occupied cell to the right edge of its rightmost one. With origin.X = 100 and only
    /// columns 2 and 5 occupied, minX = 100 + 2*30 = 160 and maxX = 100 + 6*30 = 280, so the free
    /// columns 3 and 4 between them fall inside the span.
    /// </summary>
    private static double[] GetOccupiedRowRange(bool[][] occupied, int row, YPoint origin)
    {
        double minX = double.MaxValue;
        double maxX = double.MinValue;
        for (int column = 0; column < occupied.Length; column++)
        {
            if (occupied[column][row])
            {
                // Columns are scanned left to right, so minX is set only once, at the first
                // occupied column.
                if (minX == double.MaxValue)
                {
                    minX = origin.X + column * 30;
                }
                // maxX is overwritten at every occupied column and ends at the right edge of the
                // last one.
                maxX = origin.X + (column + 1) * 30;
            }
        }
        // A row with no occupied cell keeps both sentinels, which the caller checks before placing
        // a label.
        return new double[] { minX, maxX };
    }

    /// <summary>
    /// Gathers every node, node label, edge segment and edge label of the graph as plane objects,
    /// so each can be tested against the grid cells.
    /// </summary>
    private YList CollectObstacles(LayoutGraph graph)
    {
        YList obstacles = new YList();
        INodeCursor nodeCursor = graph.GetNodeCursor();
        while (nodeCursor.Ok)
        {
            Node node = nodeCursor.Node;
            // A node is represented by its halo box rather than a bare node rectangle.
            obstacles.Add(new NodeObstacle(node, NodeHalo.GetHaloBox(graph, node)));
            foreach (INodeLabelLayout nodeLabelLayout in graph.GetLabelLayout(node))
            {
                YRectangle labelBox = nodeLabelLayout.BoundingBox;
                // Labels with zero or negative width or height are skipped and never mark a cell.
                if (labelBox.HeightValue > 0 && labelBox.WidthValue > 0)
                {
                    obstacles.Add(new LabelObstacle(labelBox, node));
                }
            }
            nodeCursor.Next();
        }
        IEdgeCursor edgeCursor = graph.GetEdgeCursor();
        while (edgeCursor.Ok)
        {
            Edge edge = edgeCursor.Edge;
            // Each straight segment of an edge path becomes its own obstacle, so a bent edge only
            // claims the cells its segments pass through.
            ILineSegmentCursor bendCursor = graph.GetPath(edge).LineSegments();
            while (bendCursor.Ok)
            {
                obstacles.Add(new EdgeSegmentObstacle(edge, bendCursor.LineSegment));
                bendCursor.Next();
            }
            foreach (IEdgeLabelLayout edgeLabelLayout in graph.GetLabelLayout(edge))
            {
                YRectangle labelBox = edgeLabelLayout.BoundingBox;
                if (labelBox.HeightValue > 0 && labelBox.WidthValue > 0)
                {
                    obstacles.Add(new LabelObstacle(labelBox, edge));
                }
            }
            edgeCursor.Next();
        }
        return obstacles;
    }

    /// <summary>
    /// Covers the area with 30 by 30 cells, marks each cell hit by a graph element, then creates
    /// one label per row that has at least one marked cell, spanning that row's marked range. Every
    /// label is both registered on the node and returned.
    /// </summary>
    public virtual INodeLabelLayout[] ComputeNodeLabelLayouts(LayoutGraph graph, Node node, Rectangle2D area)
    {
        var origin = new YPoint(area.X, area.Y);
        // Rounding up makes a partial strip at the border its own cell: a width of 100 gives
        // ceil(3.33) = 4 columns, covering 120 units.
        int columnCount = LangSupport.TruncateToInt(Math.Ceiling(area.Width / 30.0));
        int rowCount = LangSupport.TruncateToInt(Math.Ceiling(area.Height / 30.0));
        YList planeObjects = new YList();
        // Obstacles and cells share one list, so a single intersection pass reports obstacle–cell
        // pairs along with pairs the handler ignores.
        planeObjects.Splice(this.CollectObstacles(graph));
        for (int column = 0; column < columnCount; column++)
        {
            for (int row = 0; row < rowCount; row++)
            {
                GridCell cell = new GridCell(column, row, new YRectangle(origin.X + column * 30.0, origin.Y + row * 30.0, 30.0, 30.0));
                planeObjects.Add(cell);
            }
        }
        // Indexed [column][row], the same order GetOccupiedRowRange reads it in, and false
        // everywhere until the handler marks a cell.
        var occupied = (bool[][])LangSupport.NewJaggedArray(typeof(bool), columnCount, rowCount);
        IntersectionAlgorithm.Intersect(planeObjects, new CellOccupancyHandler(occupied));
        ILabelLayoutFactory labelFactory = LayoutGraphUtilities.GetLabelFactory(graph);
        // Starts at the bottom edge of row 0 (top plus one cell height) and advances 30 per row,
        // so it always holds the bottom edge of the current row.
        double num = origin.Y + 30;
        var labels = new ObjectArrayList();
        for (int row = 0; row < rowCount; row++)
        {
            double[] range = OccupiedRowLabelPlacer.GetOccupiedRowRange(occupied, row, origin);
            // Both bounds are set together, so this skips exactly the rows where no cell was
            // marked.
            if (range[0] != double.MaxValue && range[1] != double.MinValue)
            {
                YOrientedRectangle labelBounds = new YOrientedRectangle(range[0], num, range[1] - range[0], 30.0);
                INodeLabelLayout nodeLabelLayout = labelFactory.CreateLabelLayout(node, labelBounds);
                labels.Add(nodeLabelLayout);
                // The label is added to the node through the factory as well as collected for the
                // returned array.
                labelFactory.AddLabelLayout(node, nodeLabelLayout);
            }
            num += 30;
        }
        return (INodeLabelLayout[])labels.ToArray(new INodeLabelLayout[labels.Count]);
    }

    private const double CellWidth = 30;
    private const double CellHeight = 30;

    /// <summary>
    /// Writes into the occupancy array it is given, so the caller sees each marked cell after
    /// Intersect returns.
    /// </summary>
    private class CellOccupancyHandler : IntersectionAlgorithm.IIntersectionHandler
    {
        private readonly bool[][] occupied;
        public CellOccupancyHandler(bool[][] occupied)
        {
            this.occupied = occupied;
        }
        public virtual void CheckIntersection(object first, object second)
        {
            PlaneObject firstObject = (PlaneObject)first;
            PlaneObject secondObject = (PlaneObject)second;
            // Acts only when exactly one of the pair is a cell, so pairs of two cells or two
            // obstacles change nothing.
            if ((firstObject.GetKind() == PlaneObject.KindCell) != (secondObject.GetKind() == PlaneObject.KindCell))
            {
                GridCell cell = (GridCell)((firstObject.GetKind() == PlaneObject.KindCell) ? firstObject : secondObject);
                PlaneObject other = ((firstObject.GetKind() != PlaneObject.KindCell) ? firstObject : secondObject);
                if (other.GetKind() == PlaneObject.KindEdge)
                {
                    // A segment's bounding box can overlap a cell the segment itself never
                    // crosses, as with a diagonal, so the exact segment–rectangle test decides.
                    if (((EdgeSegmentObstacle)other).GetLineSegment().Intersects(cell.BoundingBox))
                    {
                        occupied[cell.Column][cell.Row] = true;
                    }
                }
                else
                {
                    // Node halos and labels mark the cell as soon as the pair is reported, with no
                    // further geometric test.
                    occupied[cell.Column][cell.Row] = true;
                }
            }
        }
    }

    /// <summary>
    /// Tags each object with a kind code, so the handler can tell cells, nodes, labels and edge
    /// segments apart before casting.
    /// </summary>
    private abstract class PlaneObject : IPlaneObject
    {
        internal const sbyte KindNode = 0;
        internal const sbyte KindLabel = 1;
        internal const sbyte KindEdge = 2;
        internal const sbyte KindCell = 3;
        private readonly sbyte kind;
        public abstract object GetOwner();
        public abstract YRectangle BoundingBox
        {
            get;
        }

        internal PlaneObject(sbyte kind)
        {
            this.kind = kind;
        }

        public virtual sbyte GetKind()
        {
            return kind;
        }
    }

    private class NodeObstacle : PlaneObject
    {
        private readonly Node node;
        private readonly YRectangle bounds;
        internal NodeObstacle(Node node, YRectangle bounds) : base(KindNode)
        {
            this.node = node;
            this.bounds = bounds;
        }
        public override object GetOwner()
        {
            return node;
        }
        public override YRectangle BoundingBox => bounds;
    }

    private class EdgeSegmentObstacle : PlaneObject
    {
        private readonly Edge edge;
        private readonly LineSegment lineSegment;
        private readonly YRectangle bounds;
        internal EdgeSegmentObstacle(Edge edge, LineSegment lineSegment) : base(KindEdge)
        {
            this.edge = edge;
            this.lineSegment = lineSegment;
            // The segment's bounding box is computed once here and returned unchanged afterwards.
            bounds = lineSegment.BoundingBox;
        }

        public virtual LineSegment GetLineSegment()
        {
            return lineSegment;
        }
        public override object GetOwner()
        {
            return edge;
        }
        public override YRectangle BoundingBox => bounds;
    }

    private class LabelObstacle : PlaneObject
    {
        private readonly object owner;
        private readonly YRectangle bounds;
        /// <summary>
        /// The owner is the node or edge the label belongs to, as passed in by CollectObstacles.
        /// </summary>
        internal LabelObstacle(YRectangle bounds, object owner) : base(KindLabel)
        {
            this.owner = owner;
            this.bounds = bounds;
        }

        public virtual bool IsNodeOwned()
        {
            return owner is Node;
        }
        public override object GetOwner()
        {
            return owner;
        }
        public override YRectangle BoundingBox => bounds;
    }

    private class GridCell : PlaneObject
    {
        internal readonly int Column;
        internal readonly int Row;
        private readonly YRectangle bounds;
        internal GridCell(int column, int row, YRectangle bounds) : base(KindCell)
        {
            Row = row;
            Column = column;
            this.bounds = bounds;
        }
        /// <summary>
        /// Cells belong to no graph element, so their owner is null.
        /// </summary>
        public override object GetOwner()
        {
            return null;
        }
        public override YRectangle BoundingBox => bounds;
    }
}
