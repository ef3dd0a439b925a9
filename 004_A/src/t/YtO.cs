/*
 * Keeps an ordered list of routing bounds and moves a shared path object U to their edges. Iy adds
 * a bound only if it has a first point, and V reads bounds back by index. Each move fetches a
 * bound, optionally widened by a margin of 20, and changes one coordinate of U's current point
 * while keeping the other. bVb derives its extents from one or two points plus a margin. bVC seeds
 * the list from an edge's target point, and bVL seeds it from two Yts objects.
 */
using System;

namespace T
{
    internal abstract class YtO
    {
        protected YtO(Yts path)
        {
            t = new vv();
            U = path;
        }

        /// <summary>
        /// Bounds without a first point are rejected because every extent method of bVb reads
        /// point0. Bounds are kept in insertion order, so the indexes passed to V follow the order
        /// of Iy calls.
        /// </summary>
        internal virtual void Iy(bVb bound)
        {
            if (!bound.r())
            {
                throw new ArgumentException(Di.b<object, object>("RoutingBound is not complete ", bound));
            }

            t.Add(bound);
        }

        internal virtual bVb V(int index)
        {
            return (bVb)t.H(index);
        }

        /// <summary>
        /// When enlarged is set, a copy with margin 20 is used and the stored bound keeps its own
        /// margin. For a single point at h = 100, the copy gives t() = 120 and P() = 80.
        /// </summary>
        private bVb GetBound(int index, bool enlarged)
        {
            bVb bound = V(index);
            if (enlarged)
            {
                bound = bound.Io(20d);
            }

            return bound;
        }

        internal virtual int P()
        {
            return t.X;
        }

        public virtual YG II(int index)
        {
            return CreateAtMinY(V(index));
        }

        /// <summary>
        /// The YG's first two arguments run from the bound's s() to the path's current f().
        /// CreateAtMaxY runs from f() to the bound's Q(), and both pass g() last.
        /// </summary>
        private YG CreateAtMinY(bVb bound)
        {
            return new YG(bound.s(), f(), g());
        }

        public virtual YG Iy(int index)
        {
            return CreateAtMaxY(V(index));
        }

        private YG CreateAtMaxY(bVb bound)
        {
            return new YG(f(), bound.Q(), g());
        }

        /// <summary>
        /// The same names mean different actions here: IC and Q move to the bound's t(), Iq(int)
        /// and n move to P(), If(int) and i move to s(), and j and B move to Q(). II(int) and
        /// Iy(int) return a YG instead of moving.
        /// </summary>
        internal virtual void IC(int index)
        {
            IC(GetBound(index, false));
        }

        internal virtual void Q(int index, bool enlarged)
        {
            IC(GetBound(index, enlarged));
        }

        internal virtual void IC(bVb bound)
        {
            MoveToX(bound.t());
        }


        internal virtual void Iq(int index)
        {
            II(GetBound(index, false));
        }

        internal virtual void n(int index, bool enlarged)
        {
            II(GetBound(index, enlarged));
        }

        internal virtual void II(bVb bound)
        {
            MoveToX(bound.P());
        }


        internal virtual void If(int index)
        {
            Iq(GetBound(index, false));
        }

        internal virtual void i(int index, bool enlarged)
        {
            Iq(GetBound(index, enlarged));
        }

        internal virtual void Iq(bVb bound)
        {
            MoveToY(bound.s());
        }


        internal virtual void j(int index)
        {
            If(GetBound(index, false));
        }

        internal virtual void B(int index, bool enlarged)
        {
            If(GetBound(index, enlarged));
        }

        internal virtual void If(bVb bound)
        {
            MoveToY(bound.Q());
        }

        /// <summary>
        /// Both moves call U.F(x, y) with one new value and take the other from the current point.
        /// g() supplies the first coordinate and f() the second.
        /// </summary>
        private void MoveToY(double value)
        {
            U.F(g(), value);
        }

        private void MoveToX(double value)
        {
            U.F(value, f());
        }

        protected virtual double g()
        {
            return  U.E();
        }

        protected virtual double f()
        {
            return  U.F();
        }

        internal sealed class bVC : YtO
        {
            private Yp target;
            private pR points;
            private bool appended;

            /// <summary>
            /// Takes the edge's points from the graph, calls xb on them, and computes the target
            /// from the anchor and graph.WK(edge). A single-point bound at that target becomes
            /// index 0.
            /// </summary>
            internal bVC(global::T.Yth.bVY anchor, vt graph, YZ edge, Yts path) : base(path)
            {
                points = graph.mN(edge);
                points.xb();
                target = global::T.Yth.t(anchor, graph.WK(edge));
                bVb bound = new bVb();
                bound.Io(new Yp(target.h, target.A));
                Iy(bound);
            }

            internal Yp M()
            {
                return target;
            }

            /// <summary>
            /// The appended flag lets the edge's points be added to U at most once. A second call,
            /// including one made through E, throws.
            /// </summary>
            internal void V()
            {
                if (appended)
                {
                    throw new InvalidOperationException("TargetPoints already have beend appended");
                }

                U.X();
                U.h().Q(points);
                appended = true;
            }

            public void P()
            {
                U.F(target.h, target.A);
            }

            /// <summary>
            /// Moves U to the target before appending the edge's points, so E throws if V has
            /// already run.
            /// </summary>
            public void E()
            {
                P();
                V();
                U.r();
                U.X();
            }
        }


        internal sealed class bVb
        {
            private Yp point0;
            private Yp point1;
            private double margin;

            internal bVb()
            {
            }

            /// <summary>
            /// Shares the other bound's point references and sets a new margin. Equals and
            /// GetHashCode ignore the margin, so an enlarged copy equals its source.
            /// </summary>
            internal bVb(bVb other, double offset)
            {
                margin = offset;
                point0 = other.point0;
                point1 = other.point1;
            }

            internal bVb(Yp point)
            {
                point0 = point;
            }

            /// <summary>
            /// The first point fills point0, a point equal to point0 is ignored, and the next
            /// distinct point fills point1. Any later point not equal to point0 throws, even one
            /// equal to point1.
            /// </summary>
            internal void Io(Yp point)
            {
                if (point0 == null)
                {
                    point0 = point;
                    return;
                }

                if (OJ.Q<object, object>(point0, point))
                {
                    return;
                }

                if (point1 != null)
                {
                    throw new InvalidOperationException("RoutingBound still has two points assigned");
                }

                point1 = point;
            }

            internal bVb Io(double offset)
            {
                return new bVb(this, offset);
            }

            internal bool r()
            {
                return point0 != null;
            }

            internal double B()
            {
                return margin;
            }

            internal double l()
            {
                return t() - P();
            }

            /// <summary>
            /// With one point, the result is that point's h plus margin. With two points, the two
            /// shifted h values are combined through YYY.bYn.c. l() subtracts P() from this and is
            /// shown as width.
            /// </summary>
            internal double t()
            {
                if (point1 == null)
                {
                    return point0.h + margin;
                }

                return YYY.bYn.c(point0.h + margin, point1.h + margin);
            }

            internal double P()
            {
                if (point1 == null)
                {
                    return point0.h - margin;
                }

                return global::T.Yts.J(point0.h - margin, point1.h - margin);
            }

            internal double k()
            {
                return Q() - s();
            }

            internal double Q()
            {
                if (point1 == null)
                {
                    return point0.A + margin;
                }

                return YYY.bYn.c(point0.A + margin, point1.A + margin);
            }

            internal double s()
            {
                if (point1 == null)
                {
                    return point0.A - margin;
                }

                return global::T.Yts.J(point0.A - margin, point1.A - margin);
            }

            internal Yp V()
            {
                return point1;
            }

            internal Yp Y()
            {
                return point0;
            }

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

                bVb other = (bVb)obj;
                if (point0 != null ? !OJ.Q<object, object>(point0, other.point0) : other.point0 != null)
                {
                    return false;
                }

                return point1 != null ? OJ.Q<object, object>(point1, other.point1) : other.point1 == null;
            }

            public override int GetHashCode()
            {
                int hash = point0 != null ? point0.GetHashCode() : 0;
                hash = 29 * hash + (point1 != null ? point1.GetHashCode() : 0);
                return hash;
            }

            public override string ToString()
            {
                return OJ.m(new object[] { "RoutingBound{point0=", point0, ", point1=", point1, " | width=", l(), ", height=", k(), "}" });
            }
        }


        internal sealed class bVL : YtO
        {
            internal bVL() : base(null)
            {
            }

            /// <summary>
            /// Each Yts gives one two-point bound built from its (Y, d) and (V, P) values. first
            /// goes to index 0 and second to index 1, and moves act on second.
            /// </summary>
            internal bVL(Yts first, Yts second) : base(second)
            {
                bVb bound = new bVb();
                bound.Io(new Yp(first.Y(), first.d()));
                bound.Io(new Yp(first.V(), first.P()));
                Iy(bound);
                bound = new bVb();
                bound.Io(new Yp(second.Y(), second.d()));
                bound.Io(new Yp(second.V(), second.P()));
                Iy(bound);
            }
        }

        protected vk t;
        protected Yts U;
    }
}
