/*
 * Builds orthogonal route pieces on an EdgePath by moving its current end point to an edge of a
 * rectangle spanned by one or two points. RouteBounds keeps an indexed list of RoutingBound
 * rectangles; each MoveTo call adds a path point that changes one coordinate, taking the new X or
 * Y from the chosen bound's extent and keeping the other from the path's current end. TargetBounds
 * seeds the list with a bound at the edge's target location and closes the path with Finish.
 * PathBounds seeds it with bounds spanning two paths and extends the second.
 */
namespace y.layout.router.polyline {
    using System;
    using System.Collections;
    using System.Text;
    using y.layout;
    
    
    internal abstract class RouteBounds {
        
        /// <summary>
        /// Bounds in insertion order; the int overloads index into this list, so index 0 is the
        /// first bound added.
        /// </summary>
        protected IList bounds;
        
        protected EdgePath path;
        
        protected RouteBounds(EdgePath b) {
            this.bounds = new ArrayList();
            this.path = b;
        }
        
        /// <summary>
        /// Only bounds with at least a first point are accepted, since every extent method reads
        /// that point.
        /// </summary>
        internal virtual void AddBound(RoutingBound b) {
            if ((b.IsComplete() == false)) {
                throw new ArgumentException(new StringBuilder(35 /*0x23*/).Append("RoutingBound is not complete ").Append(b).ToString());
            }
            this.bounds.Add(b);
        }
        
        internal virtual RoutingBound GetBound(int b) {
            return ((RoutingBound)(this.bounds[b]));
        }
        
        /// <summary>
        /// With c set, the result is a copy with margin 20, which replaces rather than adds to any
        /// margin the stored bound had.
        /// </summary>
        private RoutingBound GetBound(int b, bool c) {
            RoutingBound d = this.GetBound(b);
            if (c) {
                d = d.WithMargin(20);
            }
            return d;
        }
        
        internal virtual int BoundCount() {
            return this.bounds.Count;
        }
        
        /// <summary>
        /// Vertical segment at the current X from the bound's min Y up to the current Y; the upper
        /// variant runs from the current Y to the bound's max Y.
        /// </summary>
        public virtual AxisSegment GetLowerSegment(int b) {
            return this.CreateLowerSegment(this.GetBound(b));
        }
        
        private AxisSegment CreateLowerSegment(RoutingBound b) {
            return new AxisSegment(b.MinY(), this.CurrentY(), this.CurrentX());
        }
        
        public virtual AxisSegment GetUpperSegment(int b) {
            return this.CreateUpperSegment(this.GetBound(b));
        }
        
        private AxisSegment CreateUpperSegment(RoutingBound b) {
            return new AxisSegment(this.CurrentY(), b.MaxY(), this.CurrentX());
        }
        
        /// <summary>
        /// The overloads without the flag never add a margin.
        /// </summary>
        internal virtual void MoveToMaxX(int b) {
            this.MoveToMaxX(this.GetBound(b, false));
        }
        
        internal virtual void MoveToMaxX(int b, bool c) {
            this.MoveToMaxX(this.GetBound(b, c));
        }
        
        /// <summary>
        /// Keeps the current Y and sets X to the bound's right edge; for points (0,0) and (100,50)
        /// with margin 20 the new X is 120, while MoveToMinX would give -20.
        /// </summary>
        internal virtual void MoveToMaxX(RoutingBound b) {
            this.MoveHorizontallyTo(b.MaxX());
        }
        
        internal virtual void MoveToMinX(int b) {
            this.MoveToMinX(this.GetBound(b, false));
        }
        
        internal virtual void MoveToMinX(int b, bool c) {
            this.MoveToMinX(this.GetBound(b, c));
        }
        
        internal virtual void MoveToMinX(RoutingBound b) {
            this.MoveHorizontallyTo(b.MinX());
        }
        
        internal virtual void MoveToMinY(int b) {
            this.MoveToMinY(this.GetBound(b, false));
        }
        
        internal virtual void MoveToMinY(int b, bool c) {
            this.MoveToMinY(this.GetBound(b, c));
        }
        
        internal virtual void MoveToMinY(RoutingBound b) {
            this.MoveVerticallyTo(b.MinY());
        }
        
        internal virtual void MoveToMaxY(int b) {
            this.MoveToMaxY(this.GetBound(b, false));
        }
        
        internal virtual void MoveToMaxY(int b, bool c) {
            this.MoveToMaxY(this.GetBound(b, c));
        }
        
        internal virtual void MoveToMaxY(RoutingBound b) {
            this.MoveVerticallyTo(b.MaxY());
        }
        
        /// <summary>
        /// Vertical move: X stays at the path's current end, so the new leg is axis-parallel.
        /// </summary>
        private void MoveVerticallyTo(double b) {
            this.path.AddPoint(this.CurrentX(), b);
        }
        
        private void MoveHorizontallyTo(double b) {
            this.path.AddPoint(b, this.CurrentY());
        }
        
        /// <summary>
        /// Read from the path on each call, so it reflects the last point added by any earlier
        /// move.
        /// </summary>
        protected virtual double CurrentX() {
            return this.path.CurrentX();
        }
        
        protected virtual double CurrentY() {
            return this.path.CurrentY();
        }
        
        /// <summary>
        /// Rectangle spanned by one or two points and grown by the margin on every side; with one
        /// point it is a square of side twice the margin centred on that point.
        /// </summary>
        internal sealed class RoutingBound {
            
            private RoutingPoint first;
            
            private RoutingPoint second;
            
            private double margin;
            
            internal RoutingBound() {
            }
            
            /// <summary>
            /// Copies the points but takes the new margin c instead of the source's margin.
            /// </summary>
            internal RoutingBound(RoutingBound b, double c) {
                this.margin = c;
                this.first = b.first;
                this.second = b.second;
            }

            internal RoutingBound(RoutingPoint b) {
                this.first = b;
            }
            
            /// <summary>
            /// The first call sets the first point and a point equal to the first is ignored. The
            /// next different point becomes the second, and any further point that differs from the
            /// first throws.
            /// </summary>
            internal void AddPoint(RoutingPoint b) {
                if ((this.first == null)) {
                    this.first = b;
                    return;
                }
                if ((this.first.Equals(b) == false)) {
                    if ((this.second == null)) {
                        this.second = b;
                        return;
                    }
                    throw new InvalidOperationException(new StringBuilder(46 /*0x2E*/).Append("RoutingBound still has two points assigned").ToString());
                }
            }
            
            internal RoutingBound WithMargin(double b) {
                return new RoutingBound(this, b);
            }
            
            internal bool IsComplete() {
                return (this.first != null);
            }
            
            internal double Margin() {
                return this.margin;
            }
            
            internal double Width() {
                return (this.MaxX() - this.MinX());
            }
            
            internal double MaxX() {
                if ((this.second == null)) {
                    return (this.first.X + this.margin);
                }
                return Math.Max((this.first.X + this.margin), (this.second.X + this.margin));
            }
            
            internal double MinX() {
                if ((this.second == null)) {
                    return (this.first.X - this.margin);
                }
                return Math.Min((this.first.X - this.margin), (this.second.X - this.margin));
            }
            
            internal double Height() {
                return (this.MaxY() - this.MinY());
            }
            
            internal double MaxY() {
                if ((this.second == null)) {
                    return (this.first.Y + this.margin);
                }
                return Math.Max((this.first.Y + this.margin), (this.second.Y + this.margin));
            }
            
            internal double MinY() {
                if ((this.second == null)) {
                    return (this.first.Y - this.margin);
                }
                return Math.Min((this.first.Y - this.margin), (this.second.Y - this.margin));
            }
            
            internal RoutingPoint SecondPoint() {
                return this.second;
            }
            
            internal RoutingPoint FirstPoint() {
                return this.first;
            }
            
            /// <summary>
            /// Compares only the two points and ignores the margin, so a WithMargin copy equals its
            /// source and has the same hash code.
            /// </summary>
            public override bool Equals(object b) {
                if ((this == b)) {
                    return true;
                }
                if (((b == null) || (this.GetType() != b.GetType()))) {
                    return false;
                }
                RoutingBound c = ((RoutingBound)(b));
                if ((this.first != null)) {
                    if ((this.first.Equals(c.first) == false)) {
                        return false;
                    }
                }
                else if ((c.first != null)) {
                    return false;
                }
                if ((this.second != null)) {
                    return this.second.Equals(c.second);
                }
                return (c.second == null);
            }
            
            /// <summary>
            /// Combines the hashes as 29 * first + second, using 0 for a missing point.
            /// </summary>
            public override int GetHashCode() {
                int b = ((this.first != null) ? this.first.GetHashCode() : 0);
                b = ((29 * b) 
                            + ((this.second != null) ? this.second.GetHashCode() : 0));
                return b;
            }
            
            public override string ToString() {
                object[] c = new object[9];
                c[0] = "RoutingBound{point0=";
                c[1] = this.first;
                c[2] = ", point1=";
                c[3] = this.second;
                c[4] = " | width=";
                c[5] = this.Width();
                c[6] = ", height=";
                c[7] = this.Height();
                c[8] = "}";
                return string.Concat(c);
            }
        }
        
        internal sealed class TargetBounds : RouteBounds {
            
            private RoutingPoint target;
            
            private PointList targetPoints;

            private bool targetPointsAppended;

            /// <summary>
            /// Target points come from the routing graph and are normalized here; bound 0 holds
            /// only the target location converted to a routing point.
            /// </summary>
            internal TargetBounds(PathRouter.Context b, RoutingGraph c, Edge d, EdgePath e) : base(e) {
                this.targetPoints = c.GetTargetPoints(d);
                this.targetPoints.Normalize();
                this.target = PathRouter.ToRoutingPoint(b, c.GetTargetLocation(d));
                RouteBounds.RoutingBound bound = new RouteBounds.RoutingBound();
                bound.AddPoint(new RoutingPoint(this.target.X, this.target.Y));
                this.AddBound(bound);
            }
            
            internal RoutingPoint TargetPoint() {
                return this.target;
            }
            
            /// <summary>
            /// The path is flushed before the target points are appended straight to its point
            /// list; a second call throws.
            /// </summary>
            internal void AppendTargetPoints() {
                if ((this.targetPointsAppended != false)) {
                    throw new InvalidOperationException("TargetPoints already have beend appended");
                }
                this.path.Flush();
                this.path.GetPoints().AppendAll(this.targetPoints);
                this.targetPointsAppended = true;
            }
            
            public void AddTargetPoint() {
                this.path.AddPoint(this.target.X, this.target.Y);
            }
            
            /// <summary>
            /// Order matters: a point at the target, then the stored target points, then Complete
            /// and a final flush; calling Finish again throws from AppendTargetPoints.
            /// </summary>
            public void Finish() {
                this.AddTargetPoint();
                this.AppendTargetPoints();
                this.path.Complete();
                this.path.Flush();
            }
        }
        
        internal sealed class PathBounds : RouteBounds {
            
            internal PathBounds() : 
                    base(null) {
            }
            
            /// <summary>
            /// Bound 0 spans the start and end of path b and bound 1 those of path c, which is also
            /// the path that the moves extend.
            /// </summary>
            internal PathBounds(EdgePath b, EdgePath c) : 
                    base(c) {
                RouteBounds.RoutingBound bound = new RouteBounds.RoutingBound();
                bound.AddPoint(new RoutingPoint(b.StartX(), b.StartY()));
                bound.AddPoint(new RoutingPoint(b.EndX(), b.EndY()));
                this.AddBound(bound);
                bound = new RouteBounds.RoutingBound();
                bound.AddPoint(new RoutingPoint(c.StartX(), c.StartY()));
                bound.AddPoint(new RoutingPoint(c.EndX(), c.EndY()));
                this.AddBound(bound);
            }
        }
    }
}
