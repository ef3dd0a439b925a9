/*
 * Moves a path's current position to the horizontal or vertical edges of stored rectangular
 * bounds, and builds spans from the current Y to a bound's Y edge. A router keeps a list of
 * bounds. Each bound is spanned by one or two points and can be widened by an offset. Callers add
 * complete bounds and then refer to them by index. Each move changes one coordinate and reads the
 * other back from the path, so successive moves trace axis-aligned steps. Two nested routers seed
 * the list: one with a single bound at a computed target point plus a Finish step, the other with
 * bounds built from a source path and a target path.
 */
using System;

namespace H
{
    internal abstract class RoutingBoundRouter
    {
        /// <summary>
        /// Bounds in the order they were added; the index-based methods below look them up here
        /// through F.
        /// </summary>
        protected Yq bounds;
        /// <summary>
        /// Path that every move writes its new position to, and that GetCurrentX and GetCurrentY
        /// read from.
        /// </summary>
        protected CKK path;

        protected RoutingBoundRouter(CKK path)
        {
            bounds = new YE();
            this.path = path;
        }

        /// <summary>
        /// Only bounds that have at least point0 are accepted, because every min/max getter
        /// dereferences point0.
        /// </summary>
        internal virtual void AddBound(RoutingBound bound)
        {
            if (!bound.IsComplete())
            {
                throw new ArgumentException("RoutingBound is not complete " + bound);
            }
            bounds.Add(bound);
        }

        internal virtual RoutingBound GetBound(int index)
        {
            return (RoutingBound)bounds.F(index);
        }

        /// <summary>
        /// When withSpacing is true, the stored bound is left unchanged and a copy with offset 20
        /// is used. The copy's offset replaces the stored one rather than adding to it.
        /// </summary>
        private RoutingBound GetBound(int index, bool withSpacing)
        {
            var routingBound = GetBound(index);
            if (withSpacing)
            {
                routingBound = routingBound.WithOffset(20d);
            }
            return routingBound;
        }

        internal virtual int GetBoundCount()
        {
            return bounds.o;
        }

        public virtual CP GetSpanFromMinY(int obpIndex)
        {
            return CreateSpanFromMinY(GetBound(obpIndex));
        }

        /// <summary>
        /// Passes the bound's min Y and the current Y as the first two arguments, with the current
        /// X third; GetSpanToMaxY puts the current Y first and the bound's max Y second.
        /// </summary>
        private CP CreateSpanFromMinY(RoutingBound bound)
        {
            return new CP(bound.GetMinY(), GetCurrentY(), GetCurrentX());
        }

        public virtual CP GetSpanToMaxY(int obpIndex)
        {
            return CreateSpanToMaxY(GetBound(obpIndex));
        }

        private CP CreateSpanToMaxY(RoutingBound bound)
        {
            return new CP(GetCurrentY(), bound.GetMaxY(), GetCurrentX());
        }

        internal virtual void MoveToMaxX(int index)
        {
            MoveToMaxX(GetBound(index, false));
        }

        internal virtual void MoveToMaxX(int index, bool appendObpSpacing)
        {
            MoveToMaxX(GetBound(index, appendObpSpacing));
        }

        /// <summary>
        /// Changes only X; the path keeps its current Y, so this is a horizontal step.
        /// </summary>
        internal virtual void MoveToMaxX(RoutingBound bound)
        {
            MoveToX(bound.GetMaxX());
        }

        internal virtual void MoveToMinX(int index)
        {
            MoveToMinX(GetBound(index, false));
        }

        internal virtual void MoveToMinX(int index, bool appendObpSpacing)
        {
            MoveToMinX(GetBound(index, appendObpSpacing));
        }

        internal virtual void MoveToMinX(RoutingBound bound)
        {
            MoveToX(bound.GetMinX());
        }

        internal virtual void MoveToMinY(int index)
        {
            MoveToMinY(GetBound(index, false));
        }

        internal virtual void MoveToMinY(int index, bool appendObpSpacing)
        {
            MoveToMinY(GetBound(index, appendObpSpacing));
        }

        /// <summary>
        /// Changes only Y; the path keeps its current X, so this is a vertical step.
        /// </summary>
        internal virtual void MoveToMinY(RoutingBound bound)
        {
            MoveToY(bound.GetMinY());
        }

        internal virtual void MoveToMaxY(int index)
        {
            MoveToMaxY(GetBound(index, false));
        }

        internal virtual void MoveToMaxY(int index, bool appendObpSpacing)
        {
            MoveToMaxY(GetBound(index, appendObpSpacing));
        }

        internal virtual void MoveToMaxY(RoutingBound bound)
        {
            MoveToY(bound.GetMaxY());
        }

        /// <summary>
        /// Both single-axis moves end in path.o, with the unchanged coordinate taken from the path
        /// itself.
        /// </summary>
        private void MoveToY(double y)
        {
            path.o(GetCurrentX(), y);
        }

        private void MoveToX(double x)
        {
            path.o(x, GetCurrentY());
        }

        protected virtual double GetCurrentX()
        {
            return path.q();
        }

        protected virtual double GetCurrentY()
        {
            return path.N();
        }

        /// <summary>
        /// Axis-aligned box spanned by one or two points. With a single point it has zero width and
        /// height before the offset is applied.
        /// </summary>
        internal sealed class RoutingBound
        {
            private CG point0;
            private CG point1;
            /// <summary>
            /// Pushes every min outward by this amount and every max outward by the same amount. It
            /// is zero unless the bound was built through WithOffset.
            /// </summary>
            private double offset;

            internal RoutingBound()
            {
            }

            internal RoutingBound(RoutingBound bound, double offset)
            {
                this.offset = offset;
                point0 = bound.point0;
                point1 = bound.point1;
            }

            internal RoutingBound(CG point)
            {
                point0 = point;
            }

            /// <summary>
            /// The first point fills point0, and a point equal to point0 is ignored. Any other
            /// point fills point1. A third distinct point throws, and so does a repeat of point1,
            /// because repeats are only checked against point0.
            /// </summary>
            internal void AddPoint(CG point)
            {
                if (point0 == null)
                {
                    point0 = point;
                }
                else if (point0.Equals(point))
                {
                }
                else if (point1 == null)
                {
                    point1 = point;
                }
                else
                {
                    throw new InvalidOperationException("RoutingBound still has two points assigned");
                }
            }

            internal RoutingBound WithOffset(double offset)
            {
                return new RoutingBound(this, offset);
            }

            internal bool IsComplete()
            {
                return point0 != null;
            }

            internal double GetOffset()
            {
                return offset;
            }

            internal double GetWidth()
            {
                // Example: points at X 10 and 30 with offset 20 give MinX -10 and MaxX 50, so the
                // width is 60.
                return GetMaxX() - GetMinX();
            }

            internal double GetMaxX()
            {
                return point1 == null ? point0.V + offset : Math.Max(point0.V + offset, point1.V + offset);
            }

            internal double GetMinX()
            {
                return point1 == null ? point0.V - offset : Math.Min(point0.V - offset, point1.V - offset);
            }

            internal double GetHeight()
            {
                return GetMaxY() - GetMinY();
            }

            internal double GetMaxY()
            {
                return point1 == null ? point0.h + offset : Math.Max(point0.h + offset, point1.h + offset);
            }

            internal double GetMinY()
            {
                return point1 == null ? point0.h - offset : Math.Min(point0.h - offset, point1.h - offset);
            }

            internal CG GetPoint1()
            {
                return point1;
            }

            internal CG GetPoint0()
            {
                return point0;
            }

            /// <summary>
            /// Compares only the two points and not the offset, so a bound and its WithOffset copy
            /// are equal.
            /// </summary>
            public override bool Equals(object obj)
            {
                if (this == obj)
                {
                    return true;
                }
                if (obj == null || GetType() != obj.GetType())
                {
                    return false;
                }
                var bound = (RoutingBound)obj;
                if (point0 != null ? !point0.Equals(bound.point0) : bound.point0 != null)
                {
                    return false;
                }
                return point1 != null ? point1.Equals(bound.point1) : bound.point1 == null;
            }

            public override int GetHashCode()
            {
                // Leaves out the offset so that it matches Equals.
                var result = point0 != null ? point0.GetHashCode() : 0;
                result = 29 * result + (point1 != null ? point1.GetHashCode() : 0);
                return result;
            }

            public override string ToString()
            {
                var obj = new object[9];
                obj[0] = "RoutingBound{point0=";
                obj[1] = point0;
                obj[2] = ", point1=";
                obj[3] = point1;
                obj[4] = " | width=";
                obj[5] = GetWidth();
                obj[6] = ", height=";
                obj[7] = GetHeight();
                obj[8] = "}";
                return string.Concat(obj);
            }
        }

        /// <summary>
        /// Router whose single bound, at index 0, is the target point computed in the constructor.
        /// </summary>
        internal sealed class TargetPointRouter : RoutingBoundRouter
        {
            private CG targetPoint;
            private Yd targetSegments;
            private bool targetPointsAppended;

            internal TargetPointRouter(CKV.KNM arcType, Ys obpPair, YC obpOrientation, CKK path)
                : base(path)
            {
                // The segments are fetched and PA is called on them once here; AppendTargetPoints
                // later adds them to the path.
                targetSegments = obpPair.Ph(obpOrientation);
                targetSegments.PA();
                targetPoint = CKV.B(arcType, obpPair.o(obpOrientation));
                var item = new RoutingBound();
                // Adds a copy of the target point, so the bound does not share the targetPoint
                // instance.
                item.AddPoint(new CG(targetPoint.V, targetPoint.h));
                AddBound(item);
            }

            internal CG GetTargetPoint()
            {
                return targetPoint;
            }

            /// <summary>
            /// May run only once per router; a second call throws, and this includes a call from
            /// Finish.
            /// </summary>
            internal void AppendTargetPoints()
            {
                if (targetPointsAppended)
                {
                    throw new InvalidOperationException("TargetPoints already have beend appended");
                }
                path.Vq();
                path.VV().T(targetSegments);
                targetPointsAppended = true;
            }

            public void MoveToTargetPoint()
            {
                path.o(targetPoint.V, targetPoint.h);
            }

            /// <summary>
            /// Moves to the target point first, so the appended segments follow from that position,
            /// and then calls VF and Vq on the path.
            /// </summary>
            public void Finish()
            {
                MoveToTargetPoint();
                AppendTargetPoints();
                path.VF();
                path.Vq();
            }
        }

        /// <summary>
        /// Router with bound 0 built from the source path and bound 1 from the target path. Moves
        /// are written to the target path.
        /// </summary>
        internal sealed class PathExtentRouter : RoutingBoundRouter
        {
            internal PathExtentRouter() : base(null)
            {
            }

            internal PathExtentRouter(CKK sourcePath, CKK targetPath) : base(targetPath)
            {
                var obp = new RoutingBound();
                // Each bound takes its two corners from T/i and w/M. If both corners are equal,
                // AddPoint ignores the second one and leaves a single-point bound.
                obp.AddPoint(new CG(sourcePath.T(), sourcePath.i()));
                obp.AddPoint(new CG(sourcePath.w(), sourcePath.M()));
                AddBound(obp);
                obp = new RoutingBound();
                obp.AddPoint(new CG(targetPath.T(), targetPath.i()));
                obp.AddPoint(new CG(targetPath.w(), targetPath.M()));
                AddBound(obp);
            }
        }
    }
}
