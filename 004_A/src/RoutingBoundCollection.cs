/// <summary>
/// Holds rectangular routing bounds for a rotated subtree shape and turns their sides into target
/// points or border lines relative to the shape's connector. Each bound is built from one or two
/// points, with an optional margin, and the list accepts only bounds that have at least a first
/// point. The X target helpers add points at the connector's y, and the Y helpers add points at the
/// connector's x. The edge subclass seeds the list from an edge's translated source point and
/// appends the collected targets to the edge once. The subtree subclass seeds it with the child's
/// and the subtree's boxes.
/// </summary>
internal abstract class RoutingBoundCollection {
    internal const double BoundMargin = 20d;
    internal const int FirstIndex = 0;
    internal const int SecondIndex = 1;
    internal const int ThirdIndex = 2;
    internal const int MapMode = 3;
    protected System.Collections.Generic.IList<object> Bounds;
    protected zaldaNia.Layout.Tree.RotatedSubtreeShape SubtreeShape;
    protected RoutingBoundCollection(zaldaNia.Layout.Tree.RotatedSubtreeShape subtreeShape) {
        Bounds = new ObjectArrayList();
        SubtreeShape = subtreeShape;
    }
    internal virtual void AddBound(RoutingBoundCollection.RoutingBound bound) {
        // Rejects bounds without a first point, so every stored bound can answer its min and max
        // queries.
        if (!bound.IsComplete()) {
            throw new System.ArgumentException("RoutingBound is not complete " + bound);
        }
        Bounds.Add(bound);
    }
    internal virtual RoutingBoundCollection.RoutingBound GetBound(int index) {
        return (RoutingBoundCollection.RoutingBound)Bounds[index];
    }
    /// <summary>
    /// With expand true, the stored bound is not changed; a new bound carrying the fixed 20 margin
    /// is returned instead.
    /// </summary>
    private RoutingBoundCollection.RoutingBound GetBoundWithMargin(int index, bool expand) {
        RoutingBoundCollection.RoutingBound bound = GetBound(index);
        if (expand) {
            bound = bound.WithMargin(BoundMargin);
        }
        return bound;
    }
    internal virtual int GetBoundCount() {
        return Bounds.Count;
    }
    public virtual zaldaNia.Algorithms.Geometry.BorderLine GetLeftBorderLine(int index) {
        return CreateLeftBorderLine(GetBound(index));
    }
    private zaldaNia.Algorithms.Geometry.BorderLine CreateLeftBorderLine(RoutingBoundCollection.RoutingBound bound) {
        // The left line spans from the bound's lower y to the connector's y, at the connector's x.
        // The right line below spans from the connector's y to the bound's upper y.
        return new zaldaNia.Algorithms.Geometry.BorderLine(bound.MinY(), ConnectorY, ConnectorX);
    }
    public virtual zaldaNia.Algorithms.Geometry.BorderLine GetRightBorderLine(int index) {
        return CreateRightBorderLine(GetBound(index));
    }
    private zaldaNia.Algorithms.Geometry.BorderLine CreateRightBorderLine(RoutingBoundCollection.RoutingBound bound) {
        return new zaldaNia.Algorithms.Geometry.BorderLine(ConnectorY, bound.MaxY(), ConnectorX);
    }
    internal virtual void AddMaxXTarget(int index) {
        AddBoundMaxXTarget(GetBoundWithMargin(index, false));
    }
    internal virtual void AddMaxXTargetExpanded(int index, bool expand) {
        AddBoundMaxXTarget(GetBoundWithMargin(index, expand));
    }
    internal virtual void AddBoundMaxXTarget(RoutingBoundCollection.RoutingBound bound) {
        AddTargetAtX(bound.MaxX());
    }
    internal virtual void AddMinXTarget(int index) {
        AddBoundMinXTarget(GetBoundWithMargin(index, false));
    }
    internal virtual void AddMinXTargetExpanded(int index, bool expand) {
        AddBoundMinXTarget(GetBoundWithMargin(index, expand));
    }
    internal virtual void AddBoundMinXTarget(RoutingBoundCollection.RoutingBound bound) {
        AddTargetAtX(bound.MinX());
    }
    internal virtual void AddMinYTarget(int index) {
        AddBoundMinYTarget(GetBoundWithMargin(index, false));
    }
    internal virtual void AddMinYTargetExpanded(int index, bool expand) {
        AddBoundMinYTarget(GetBoundWithMargin(index, expand));
    }
    internal virtual void AddBoundMinYTarget(RoutingBoundCollection.RoutingBound bound) {
        AddTargetAtY(bound.MinY());
    }
    internal virtual void AddMaxYTarget(int index) {
        AddBoundMaxYTarget(GetBoundWithMargin(index, false));
    }
    internal virtual void AddMaxYTargetExpanded(int index, bool expand) {
        AddBoundMaxYTarget(GetBoundWithMargin(index, expand));
    }
    internal virtual void AddBoundMaxYTarget(RoutingBoundCollection.RoutingBound bound) {
        AddTargetAtY(bound.MaxY());
    }
    /// <summary>
    /// Y targets keep the connector's x and X targets keep the connector's y, so every target lies
    /// on a line through the connector.
    /// </summary>
    private void AddTargetAtY(double y) {
        SubtreeShape.AddTargetPoint(ConnectorX, y);
    }
    private void AddTargetAtX(double x) {
        SubtreeShape.AddTargetPoint(x, ConnectorY);
    }
    protected virtual double ConnectorX {
        get {
            return SubtreeShape.GetConnectorX();
        }
    }
    protected virtual double ConnectorY {
        get {
            return SubtreeShape.GetConnectorY();
        }
    }
    /// <summary>
    /// A box around one or two points, padded on every side by the margin; a single point gives a
    /// square of side twice the margin.
    /// </summary>
    internal class RoutingBound {
        private zaldaNia.Algorithms.Geometry.YPoint firstPoint;
        private zaldaNia.Algorithms.Geometry.YPoint secondPoint;
        private double margin;
        internal RoutingBound() {
        }
        /// <summary>
        /// Reuses the source's points but takes the new margin in place of the source's margin. So
        /// a bound with margin 5 widened by 20 has margin 20, not 25.
        /// </summary>
        internal RoutingBound(RoutingBoundCollection.RoutingBound source, double boundMargin) {
            margin = boundMargin;
            firstPoint = source.firstPoint;
            secondPoint = source.secondPoint;
        }
        internal RoutingBound(zaldaNia.Algorithms.Geometry.YPoint first, zaldaNia.Algorithms.Geometry.YPoint second) {
            firstPoint = first;
            secondPoint = second;
        }
        internal RoutingBound(zaldaNia.Algorithms.Geometry.YPoint first) {
            firstPoint = first;
        }
        /// <summary>
        /// The first point fills the empty slot. A repeat of the first point is ignored, so
        /// duplicates never occupy the second slot. A third distinct point throws.
        /// </summary>
        internal virtual void AddPoint(zaldaNia.Algorithms.Geometry.YPoint point) {
            if (firstPoint == null) {
                firstPoint = point;
                return;
            }
            if (firstPoint.Equals(point)) {
                return;
            }
            if (secondPoint != null) {
                throw new System.InvalidOperationException("RoutingBound still has two points assigned");
            }
            secondPoint = point;
        }
        internal virtual RoutingBoundCollection.RoutingBound WithMargin(double boundMargin) {
            return new RoutingBoundCollection.RoutingBound(this, boundMargin);
        }
        internal virtual bool IsComplete() {
            return firstPoint != null;
        }
        internal virtual double GetMargin() {
            return margin;
        }
        internal virtual double Width() {
            return MaxX() - MinX();
        }
        /// <summary>
        /// With points x=10 and x=40 and margin 20, MaxX is 60 and MinX is -10, so Width is 70.
        /// </summary>
        internal virtual double MaxX() {
            if (secondPoint == null) {
                return firstPoint.X + margin;
            }
            return System.Math.Max(firstPoint.X + margin, secondPoint.X + margin);
        }
        internal virtual double MinX() {
            if (secondPoint == null) {
                return firstPoint.X - margin;
            }
            return System.Math.Min(firstPoint.X - margin, secondPoint.X - margin);
        }
        internal virtual double Height() {
            return MaxY() - MinY();
        }
        internal virtual double MaxY() {
            if (secondPoint == null) {
                return firstPoint.Y + margin;
            }
            return System.Math.Max(firstPoint.Y + margin, secondPoint.Y + margin);
        }
        internal virtual double MinY() {
            if (secondPoint == null) {
                return firstPoint.Y - margin;
            }
            return System.Math.Min(firstPoint.Y - margin, secondPoint.Y - margin);
        }
        internal virtual zaldaNia.Algorithms.Geometry.YPoint GetSecondPoint() {
            return secondPoint;
        }
        internal virtual zaldaNia.Algorithms.Geometry.YPoint GetFirstPoint() {
            return firstPoint;
        }
        /// <summary>
        /// Margin is ignored, so bounds differing only by margin are equal, and the hash ignores it
        /// too. Instances of different runtime types never match.
        /// </summary>
        public override bool Equals(object other) {
            if (ReferenceEquals(this, other)) {
                return true;
            }
            if (other != null && GetType() == other.GetType()) {
                RoutingBoundCollection.RoutingBound bound = (RoutingBoundCollection.RoutingBound)other;
                if (firstPoint != null ? !firstPoint.Equals(bound.firstPoint) : bound.firstPoint != null) {
                    return false;
                }
                if (secondPoint != null ? !secondPoint.Equals(bound.secondPoint) : bound.secondPoint != null) {
                    return false;
                }
                return true;
            }
            return false;
        }
        public override int GetHashCode() {
            int hash = firstPoint != null ? firstPoint.GetHashCode() : 0;
            hash = 29 * hash + (secondPoint != null ? secondPoint.GetHashCode() : 0);
            return hash;
        }
        public override string ToString() {
            return "RoutingBound{point0=" + firstPoint?.ToString() + ", point1=" + secondPoint?.ToString() + " | width=" + Width().ToString() + ", height=" + Height().ToString() + "}";
        }
    }
    internal class EdgeRoutingBounds : RoutingBoundCollection {
        private zaldaNia.Algorithms.Geometry.YPoint anchorPoint;
        private zaldaNia.Layout.IEdgeLayout edgeLayout;
        private bool targetPointsAppended;
        /// <summary>
        /// Clears the edge's existing points before routing. It then translates the absolute source
        /// point through the matrix to get the anchor, which becomes the first bound.
        /// </summary>
        internal EdgeRoutingBounds(zaldaNia.Layout.Tree.RotatableNodePlacerBase.Matrix matrix, zaldaNia.Layout.LayoutGraph graph, zaldaNia.Algorithms.Edge edge, zaldaNia.Layout.Tree.RotatedSubtreeShape subtreeShape) : base(subtreeShape) {
            edgeLayout = graph.GetEdgeLayout(edge);
            edgeLayout.ClearPoints();
            anchorPoint = zaldaNia.Layout.Tree.RotatableNodePlacerBase.TranslatePoint(matrix, graph.GetSourcePointAbs(edge));
            RoutingBoundCollection.RoutingBound bound = new RoutingBoundCollection.RoutingBound();
            bound.AddPoint(new zaldaNia.Algorithms.Geometry.YPoint(anchorPoint.X, anchorPoint.Y));
            AddBound(bound);
        }
        internal virtual zaldaNia.Algorithms.Geometry.YPoint GetAnchorPoint() {
            return anchorPoint;
        }
        /// <summary>
        /// Allowed once per instance; a second call throws. The original shape is refreshed before
        /// its target points are appended to the edge.
        /// </summary>
        internal virtual void AppendTargetPointsToEdge() {
            if (targetPointsAppended) {
                throw new System.InvalidOperationException("TargetPoints already have beend appended");
            }
            SubtreeShape.UpdateOriginalShape();
            SubtreeShape.GetOriginalShape().AppendTargetPoints(edgeLayout);
            targetPointsAppended = true;
        }
        public virtual void AddAnchorTarget() {
            SubtreeShape.AddTargetPoint(anchorPoint.X, anchorPoint.Y);
        }
        /// <summary>
        /// The anchor target is added before appending, so the edge's target points include the
        /// anchor. Both shapes are refreshed afterwards.
        /// </summary>
        public virtual void FinishEdgeRouting() {
            AddAnchorTarget();
            AppendTargetPointsToEdge();
            SubtreeShape.UpdateConnectorShape();
            SubtreeShape.UpdateOriginalShape();
        }
    }
    internal class SubtreeRoutingBounds : RoutingBoundCollection {
        /// <summary>
        /// Has no subtree shape, so only storing and reading bounds apply; the target and connector
        /// members would dereference null.
        /// </summary>
        internal SubtreeRoutingBounds() : base(null) {
        }
        internal SubtreeRoutingBounds(zaldaNia.Layout.Tree.RotatedSubtreeShape childShape, zaldaNia.Layout.Tree.RotatedSubtreeShape subtreeShape) : base(subtreeShape) {
            // Stores the child's box as bound 0 and the whole subtree's box as bound 1. A
            // zero-size box collapses to one point, because the repeated corner is ignored.
            RoutingBoundCollection.RoutingBound bound = new RoutingBoundCollection.RoutingBound();
            bound.AddPoint(new zaldaNia.Algorithms.Geometry.YPoint(childShape.GetMinX(), childShape.GetMinY()));
            bound.AddPoint(new zaldaNia.Algorithms.Geometry.YPoint(childShape.GetMaxX(), childShape.GetMaxY()));
            AddBound(bound);
            bound = new RoutingBoundCollection.RoutingBound();
            bound.AddPoint(new zaldaNia.Algorithms.Geometry.YPoint(subtreeShape.GetMinX(), subtreeShape.GetMinY()));
            bound.AddPoint(new zaldaNia.Algorithms.Geometry.YPoint(subtreeShape.GetMaxX(), subtreeShape.GetMaxY()));
            AddBound(bound);
        }
    }
}
