/*
 * Computes per-node penalties, boundary forces and node moves for an iterative force-driven
 * layout. Ypk remembers the last two directions fed to each layout object and scales a penalty by
 * how the turn between them changes. Ypf shrinks every node toward an elliptical region's center.
 * Ypv registers Ypx and Ypp, and Ypx confines members of fixed groups to their group's inner
 * rectangle. YpG walks a cached node order, runs each registered force on each movable node and
 * reshuffles that order. Shared state lives in the YYJ data object, which every stage reads
 * through vf, vR, vS and @do().
 */
using System;
using System.Reflection;

namespace T
{
    /// <summary>
    /// Penalty source that keeps one direction history per layout object in the states map, so
    /// repeated calls for the same object build on earlier ones.
    /// </summary>
    internal sealed class Ypk : Yvv
    {
        /// <summary>
        /// Default weights, in the order oppositePositive, samePositive, oppositeNegative,
        /// sameNegative.
        /// </summary>
        internal Ypk()
          : this(0.009000000000000001, 0.039, 0.01, 0.04)
        {
        }

        /// <summary>
        /// The parameters are stored under single-letter fields, which k reads back by sign case.
        /// </summary>
        internal Ypk(double oppositePositive, double samePositive, double oppositeNegative, double sameNegative)
        {
            this.states = new vU();
            // y weights a negative value whose sign differs from the previous one.
            this.y = oppositeNegative;
            // A weights a positive value whose sign matches the previous one.
            this.A = samePositive;
            // W weights a positive value whose sign differs from the previous one.
            this.W = oppositePositive;
            // C weights a negative value whose sign matches the previous one.
            this.C = sameNegative;
        }

        internal double A;

        internal double W;

        internal double C;

        internal double y;

        /// <summary>
        /// Maps each YYl layout object to its boC history and fills lazily through Y.
        /// </summary>
        private vA states;

        /// <summary>
        /// Objects whose h9() equals exactly 1.0 score 0 and do not touch their history. For every
        /// other object, JC advances the history through k as a side effect.
        /// </summary>
        public double JC(YYl layout, YYD context)
        {
            if (layout.h9() == 1.0)
            {
                return 0.0;
            }
            // k must run before h6 is combined, because k pushes h7() into the stored history.
            double penalty = this.k(layout);
            double value = layout.h6() + penalty;
            // Whatever Yts.J returns, a negative result is clamped to 0.
            return Math.Max(0.0, Yts.J(value, 1.0, 729, '˶'));
        }

        /// <summary>
        /// Pushes the current h7() direction into the object's history, then picks one of four
        /// weights by the signs of the new and previous cosine values. With the defaults, cosine
        /// 0.5 and previous 0.2 give 0.039 × 0.5 = 0.0195, while cosine -0.5 and previous 0.3 give
        /// 0.01 × -0.5 = -0.005.
        /// </summary>
        internal double k(YYl layout)
        {
            Ypk.boC state = this.Y(layout);
            state.a(layout.h7());
            double cosine = state.e();
            double previousCosine = state.c();
            // A product of 0 counts as the same sign. If cosine itself is 0, the result is 0
            // whichever weight is chosen.
            if (previousCosine*cosine >= 0.0)
            {
                if (cosine > 0.0)
                {
                    return this.A*cosine;
                }
                return this.C*cosine;
            }
            if (cosine > 0.0)
            {
                return this.W*cosine;
            }
            return this.y*cosine;
        }

        /// <summary>
        /// Returns the stored history or creates and registers a fresh one, so the first call for
        /// an object starts from zeroed vectors.
        /// </summary>
        internal Ypk.boC Y(YYl layout)
        {
            Ypk.boC state = (Ypk.boC) this.states.mq(layout);
            if (state == null)
            {
                state = new Ypk.boC();
                this.states.R(layout, state);
            }
            return state;
        }

        /// <summary>
        /// Two-slot history of direction vectors, plus the cosine value computed after each push
        /// and the one before it.
        /// </summary>
        internal sealed class boC
        {
            [System.Runtime.CompilerServices.SpecialName]
            public double f()
            {
                return this.previousCosine;
            }

            [System.Runtime.CompilerServices.SpecialName]
            public YYw b()
            {
                return this.previous;
            }

            [System.Runtime.CompilerServices.SpecialName]
            public YYw d()
            {
                return this.current;
            }

            /// <summary>
            /// Shifts the current vector into previous and copies the argument's three components
            /// into current. The copy is taken component by component, so later changes to the
            /// argument do not reach the stored vectors.
            /// </summary>
            [System.Runtime.CompilerServices.SpecialName]
            public void a(YYw direction)
            {
                // Previous has to be overwritten before current, or the old current values would
                // be lost.
                this.previous.ey(this.current.ex());
                this.previous.e0(this.current.ez());
                this.previous.e2(this.current.e1());
                this.current.ey(direction.ex());
                this.current.e0(direction.ez());
                this.current.e2(direction.e1());
                // Recomputes the cosine value only after both slots hold their new values.
                this.Update();
            }

            /// <summary>
            /// Saves the old cosine value, then divides the component-wise dot product of current
            /// and previous by the product of their JH() values.
            /// </summary>
            private void Update()
            {
                this.previousCosine = this.cosine;
                double currentLength = this.current.JH();
                double previousLength = this.previous.JH();
                // After the first push, previous is still the zero vector from the constructor.
                // Its JH() is then compared against 0, and the cosine value falls back to 0
                // whenever either JH() is 0, which avoids dividing by zero.
                if (currentLength != 0.0 && previousLength != 0.0)
                {
                    this.cosine = ((this.current.ex()*this.previous.ex()) + (this.current.ez()*this.previous.ez()) + (this.current.e1()*this.previous.e1()))/
                                  (currentLength*previousLength);
                    return;
                }
                this.cosine = 0.0;
            }

            [System.Runtime.CompilerServices.SpecialName]
            public double e()
            {
                return this.cosine;
            }

            [System.Runtime.CompilerServices.SpecialName]
            public double c()
            {
                return this.previousCosine;
            }

            /// <summary>
            /// Both vectors start as fresh Yft instances, so the first Update compares against
            /// untouched values.
            /// </summary>
            public boC()
            {
                this.current = new Yft();
                this.previous = new Yft();
            }

            private double cosine;

            private YYZ current;

            private YYZ previous;

            private double previousCosine;

            internal static string K<T0>(T0 exception, char first, char second) where T0 : Exception
            {
                byte[] table = YAA.Jc;
                char[] keys = YtB.K;
                int[] offsets = Ypt.bon.Jt;
                char[] codes = YfB.Z;
                IComparable<string> result = null;
                int counter = 0;
                int limit;
                int step;
                int state = keys[504] - 2625;
                while (true)
                {
                    switch (state)
                    {
                        case 0:
                        case 1:
                            result = null;
                            state = 9;
                            break;

                        case 3:
                            counter = 0;
                            state = keys[504] - 2625;
                            break;

                        case 4:
                        case 9:
                            counter++;
                            limit = 1000;
                            step = 111;
                            state = 250 < (limit/4) - step ? 10 : codes[2] - 60093;
                            break;

                        case 5:
                        case 6:
                            result = exception.StackTrace;
                            state = 9;
                            break;

                        case 7:
                            state = 10;
                            break;

                        case 8:
                            return (string) result;

                        case 10:
                            state = (((first ^ second) - 18) ^ counter) == 0 ? offsets[13] - 49640 : keys[353] - 54088;
                            break;

                        default:
                            state = table[184] - 133;
                            break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Stage that fills in a value on edges whose al() is still 0 or 50.
    /// </summary>
    internal sealed class YpY : YYR
    {
        internal YpY(Yfk layout)
        {
            this.layout = layout;
        }

        /// <summary>
        /// Visits every edge of the graph. Only edges whose al() is exactly 0.0 or 50.0 are
        /// changed, and all others keep their value.
        /// </summary>
        public void Lb(YYD context, YYJ data)
        {
            // Optional per-edge integer provider stored under Yfk.K. It may be null, in which case
            // every matching edge gets layout.q().
            Yl priorities = data.@do().mg(Yfk.K);
            fp cursor = data.@do().xx();
            while (cursor.X)
            {
                YZ edge = cursor.k;
                YYJ.bsR info = (YYJ.bsR) data.vS(edge);
                if (info.al() == 0.0 || info.al() == 50.0)
                {
                    double value = this.layout.q();
                    if (priorities != null)
                    {
                        int priority = priorities.T(edge);
                        // Only a positive entry overrides the default. For example, a priority of
                        // 3 sets the value to 3, while 0 or a negative entry leaves layout.q().
                        if (priority > 0)
                        {
                            value = priority;
                        }
                    }
                    info.a(value);
                }
                // Advances the cursor. Without this call the loop would never end.
                cursor.v();
            }
        }

        private Yfk layout;
    }

    /// <summary>
    /// Stage that pulls all nodes toward the center of an axis-aligned ellipse, given by its center
    /// and its two radii, by one common factor.
    /// </summary>
    internal sealed class Ypf : YYR
    {
        public Ypf(double centerX, double centerY, double radiusX, double radiusY)
        {
            this.centerX = centerX;
            this.centerY = centerY;
            this.radiusX = radiusX;
            this.radiusY = radiusY;
        }

        /// <summary>
        /// Collects nodes whose h9() is exactly 1.0, the value JC and UT also treat specially, and
        /// passes them to subgraph.xm before scaling. Afterwards it calls subgraph.k(), so the set
        /// handed to xm must be complete before Scale runs.
        /// </summary>
        public void Lb(YYD context, YYJ data)
        {
            vt graph = data.@do();
            pk subgraph = new pk(graph);
            fG fixedNodes = new fG();
            fN nodes = graph.xG();
            while (nodes.X)
            {
                fU node = nodes.T;
                if (data.vf(node).h9() == 1.0)
                {
                    fixedNodes.Add(node);
                }
                nodes.v();
            }
            subgraph.xm(fixedNodes);
            this.Scale(context, data);
            subgraph.k();
        }

        /// <summary>
        /// First pass folds, through Yts.J, one value per node corner into a running scale that
        /// starts at 1.0. Second pass applies that scale to every node, only when the result is
        /// below 1.0.
        /// </summary>
        private void Scale(YYD context, YYJ data)
        {
            double scale = 1.0;
            vt graph = data.@do();
            for (fN nodes = graph.xG(); nodes.X; nodes.v())
            {
                YYl layout = data.vR(nodes.T);
                // Half extents let each of the four corners be reached as center plus or minus
                // half the size.
                double halfWidth = layout.h5()*0.5;
                double nodeX = layout.h1();
                double halfHeight = layout.h4()*0.5;
                double nodeY = layout.h2();
                scale = Yts.J(scale, h(this.centerX, this.centerY, this.radiusX, this.radiusY, nodeX, nodeY, halfWidth, halfHeight), 710, '˩');
                scale = Yts.J(scale, h(this.centerX, this.centerY, this.radiusX, this.radiusY, nodeX, nodeY, -halfWidth, halfHeight), 435, 'Ɯ');
                scale = Yts.J(scale, h(this.centerX, this.centerY, this.radiusX, this.radiusY, nodeX, nodeY, halfWidth, -halfHeight), 618, 'Ʌ');
                scale = Yts.J(scale, h(this.centerX, this.centerY, this.radiusX, this.radiusY, nodeX, nodeY, -halfWidth, -halfHeight), 97, 'N');
                // Once the scale reaches 0, later nodes cannot change the outcome here, so the
                // loop stops early.
                if (scale == 0.0)
                {
                    break;
                }
            }
            if (scale < 1.0)
            {
                for (fN nodes = graph.xG(); nodes.X; nodes.v())
                {
                    YYJ.bsn info = data.vf(nodes.T);
                    double nodeX = info.h1();
                    double nodeY = info.h2();
                    // Each coordinate is moved toward the ellipse center by the scale. With center
                    // (0, 0) and scale 0.5, a node at (200, 100) moves to (100, 50).
                    double scaledX = this.centerX + ((nodeX - this.centerX)*scale);
                    double scaledY = this.centerY + ((nodeY - this.centerY)*scale);
                    info.g(scaledX);
                    info.f(scaledY);
                }
            }
        }

        /// <summary>
        /// Maps a corner into unit-circle space, where the ellipse becomes the circle of radius 1.
        /// A corner on or inside the circle returns 1.0. With center (0, 0), radii 100 and 100,
        /// node center (50, 0) and offsets (10, 10), the corner maps to (0.6, 0.1), whose squared
        /// sum 0.37 is at most 1, so the result is 1.0.
        /// </summary>
        internal static double h(double x1, double y1, double rx, double ry, double cx1, double cy1, double dx, double dy)
        {
            double cornerX = cx1 + dx;
            double cornerY = cy1 + dy;
            double cornerU = (cornerX - x1)/rx;
            double cornerV = (cornerY - y1)/ry;
            double cornerDistance = (cornerU*cornerU) + (cornerV*cornerV);
            if (cornerDistance <= 1.0)
            {
                return 1.0;
            }
            // The node center goes through the same mapping, so both points share the unit-circle
            // space.
            double centerU = (cx1 - x1)/rx;
            double centerV = (cy1 - y1)/ry;
            double centerDistance = OJ.V((centerU*centerU) + (centerV*centerV), 482, 474);
            double deltaU = cornerU - centerU;
            double deltaV = cornerV - centerV;
            // By the algebra, base equals the mapped node center and sum equals the mapped corner.
            double baseU = cornerU - deltaU;
            double baseV = cornerV - deltaV;
            double sumU = deltaU + baseU;
            double sumV = deltaV + baseV;
            double radius = 1.0;
            double baseLengthSquared = (baseU*baseU) + (baseV*baseV);
            // cross works out to cornerU × centerV − centerU × cornerV.
            double cross = (deltaU*sumV) - (sumU*deltaV);
            double discriminant = ((radius*radius)*baseLengthSquared) - (cross*cross);
            // A negative discriminant yields 0, which drives the running scale in Scale toward 0.
            if (discriminant < 0.0)
            {
                return 0.0;
            }
            double root = OJ.V(discriminant, 324, 380);
            double hitU = ((cross*baseV) + (baseU*root))/baseLengthSquared;
            double hitV = ((-cross*baseU) + (baseV*root))/baseLengthSquared;
            double offsetU = hitU - cornerU;
            // The -1.0 and radius terms cancel because radius is 1.0, so this is hitV minus
            // cornerV.
            double offsetV = -1.0 + radius + hitV - cornerV;
            double distance = OJ.V((offsetU*offsetU) + (offsetV*offsetV), 254, 198);
            // The result is the share of centerDistance left after subtracting the corner-to-hit
            // distance. A distance at or beyond centerDistance gives 0.
            if (distance < centerDistance)
            {
                return (centerDistance - distance)/centerDistance;
            }
            return 0.0;
        }

        internal static Type m<T0>(T0 genericType, Type[] arguments, char first, char second) where T0 : Type
        {
            IReflect result = null;
            byte[] table = YAA.Jc;
            byte[] codes = fU.Ls.JA;
            int counter = 0;
            int limit;
            int step;
            int state = 9;
            while (true)
            {
                switch (state)
                {
                    case 0:
                        return (Type) result;

                    case 2:
                    case 9:
                    case 11:
                        state = (((first ^ second) - 10) ^ counter) == 0 ? 7 : table[122];
                        break;

                    case 3:
                    case 7:
                        result = genericType.MakeGenericType(arguments);
                        state = 4;
                        break;

                    case 4:
                        counter++;
                        step = 25;
                        limit = 341;
                        state = 3069 > limit - (step*9) ? 0 : codes[106] - 110;
                        break;

                    case 5:
                        result = typeof (Oq.RD);
                        state = 4;
                        break;

                    case 6:
                    case 8:
                        state = 9;
                        break;

                    case 10:
                        counter = 0;
                        state = 9;
                        break;

                    default:
                        state = 10;
                        break;
                }
            }
        }

        internal static string W<T0>(T0 exception, char first, char second) where T0 : Exception
        {
            IConvertible result = null;
            int hash = 0;
            int counter = 0;
            byte[] table = AA.H;
            int state = 8;
            while (true)
            {
                switch (state)
                {
                    case 0:
                    case 3:
                        state = hash%2 != 0 ? 8 : 4;
                        break;

                    case 2:
                        state = 8;
                        break;

                    case 4:
                    case 9:
                        return (string) result;

                    case 5:
                    case 7:
                        result = exception.Message;
                        state = 6;
                        break;

                    case 6:
                        counter++;
                        hash = second*second;
                        hash = second + hash;
                        state = 0;
                        break;

                    case 8:
                    {
                        int key = (first ^ second) - 74;
                        YAA.Jc[210] = (byte) ((YAA.Jc[210] ^ YAA.Jc[69]) & 46);
                        state = (key ^ counter) == 0 ? table[47] - 193 : 11;
                        break;
                    }

                    case 10:
                        counter = 0;
                        state = 8;
                        break;

                    case 11:
                        result = null;
                        state = 6;
                        break;

                    default:
                        state = 10;
                        break;
                }
            }
        }

        private double centerX;

        private double centerY;

        private double radiusX;

        private double radiusY;
    }

    /// <summary>
    /// Feature setup that wires the fixed-grouping stages into a Yfk layout.
    /// </summary>
    internal sealed class Ypv : Yfw
    {
        /// <summary>
        /// Runs the base setup first, then adds Ypx through k. The same Ypp instance goes in
        /// through b and is wrapped by a CleanupStage that goes in through j.
        /// </summary>
        public override void UU(Yfk layout)
        {
            base.UU(layout);
            base.X(layout, typeof (YvN));
            layout.k((pc) new Ypx());
            Ypp grouping = new Ypp(layout);
            layout.b((YYR) grouping);
            // The cleanup stage shares the grouping instance, so V sees the representatives and
            // stage held by that same object.
            layout.j((YYR) new CleanupStage(grouping));
        }

        /// <summary>
        /// Stage whose only job is to call V on the shared grouping.
        /// </summary>
        private sealed class CleanupStage : YYR
        {
            public CleanupStage(Ypp grouping)
            {
                this.grouping = grouping;
            }

            public void Lb(YYD context, YYJ data)
            {
                this.grouping.V(data);
            }

            private readonly Ypp grouping;
        }

        /// <summary>
        /// Key under which the graph's mg lookup finds which nodes are fixed groups. Ypx and Ypp
        /// both read it.
        /// </summary>
        public static readonly object k = "y.layout.organic.generic.FixedGroupingFeature.FIXED_GROUP_NODE_DP_KEY";
    }

    /// <summary>
    /// Holds the layout, a representative map and a stage object. V releases the map and stage
    /// after the layout finishes.
    /// </summary>
    internal sealed class Ypp : YYR
    {
        private readonly Yfk layout;

        /// <summary>
        /// Representative map. V hands it back to the graph through WX and then nulls it.
        /// </summary>
        private fA representatives;

        private Ypp.boY stage;

        internal Ypp(Yfk layout)
        {
            this.layout = layout;
        }

        /// <summary>
        /// Looks up the provider stored under Ypv.k. When there is none, it falls back to a
        /// provider built by vZ.n from true.
        /// </summary>
        private Yl GetFixedGroups(vt graph)
        {
            Yl fixedGroups = graph.mg(Ypv.k);
            if (fixedGroups == null)
            {
                fixedGroups = vZ.n((object) true);
            }
            return fixedGroups;
        }

        /// <summary>
        /// Each step runs only when its field is non-null and nulls the field afterwards, so a
        /// second call does nothing.
        /// </summary>
        internal void V(YYJ data)
        {
            if (this.representatives != null)
            {
                ((zaldaNia.jalsaTro.Algorithms.Graph) data.@do()).WX(this.representatives);
                this.representatives = null;
            }
            if (this.stage != null)
            {
                this.layout.b((YfN) this.stage);
                this.stage = null;
            }
        }

        /// <summary>
        /// Yvs subclass that returns the same provider for any graph passed to Nx.
        /// </summary>
        internal sealed class boY : Yvs
        {
            internal boY(Yl provider)
            {
                this.provider = provider;
            }

            protected override Yl Nx(vt graph)
            {
                return this.provider;
            }

            private Yl provider;
        }

        /// <summary>
        /// Rectangular region with a margin band inside its edges. The margin defaults to 50. xx
        /// fills a caller-supplied vector according to where a layout object's h0() position falls.
        /// </summary>
        internal sealed class bos : YfN
        {
            /// <summary>
            /// Sets all four bounds and recomputes the center from them.
            /// </summary>
            public void M(double left, double top, double width, double height)
            {
                this.left = left;
                this.top = top;
                this.width = width;
                this.height = height;
                this.centerX = this.left + (this.width/2.0);
                this.centerY = this.top + (this.height/2.0);
            }

            [System.Runtime.CompilerServices.SpecialName]
            public double e()
            {
                return this.margin;
            }

            [System.Runtime.CompilerServices.SpecialName]
            public void d(double value)
            {
                this.margin = value;
            }

            [System.Runtime.CompilerServices.SpecialName]
            public double b()
            {
                return this.height;
            }

            /// <summary>
            /// Every setter for width, height, left or top also refreshes the matching center
            /// coordinate, so the cached center stays in step with the bounds.
            /// </summary>
            [System.Runtime.CompilerServices.SpecialName]
            public void b(double value)
            {
                this.height = value;
                this.centerY = this.top + (value/2.0);
            }

            [System.Runtime.CompilerServices.SpecialName]
            public double c()
            {
                return this.width;
            }

            [System.Runtime.CompilerServices.SpecialName]
            public void e(double value)
            {
                this.width = value;
                this.centerX = this.left + (value/2.0);
            }

            [System.Runtime.CompilerServices.SpecialName]
            public double a()
            {
                return this.left;
            }

            [System.Runtime.CompilerServices.SpecialName]
            public void a(double value)
            {
                this.left = value;
                this.centerX = value + (this.width/2.0);
            }

            [System.Runtime.CompilerServices.SpecialName]
            public double d()
            {
                return this.top;
            }

            [System.Runtime.CompilerServices.SpecialName]
            public void c(double value)
            {
                this.top = value;
                this.centerY = value + (this.height/2.0);
            }

            /// <summary>
            /// The fields are still 0 here, so the center starts at (0, 0).
            /// </summary>
            public bos()
            {
                this.centerX = this.left + (this.width/2.0);
                this.centerY = this.top + (this.height/2.0);
            }

            /// <summary>
            /// The center lines run on zero fields and are then overwritten by M. The margin is set
            /// last.
            /// </summary>
            public bos(double left, double top, double width, double height, double margin)
            {
                this.centerX = this.left + (this.width/2.0);
                this.centerY = this.top + (this.height/2.0);
                this.M(left, top, width, height);
                this.margin = margin;
            }

            /// <summary>
            /// Writes into result and returns it. An empty region leaves result as received.
            /// </summary>
            public YYw xx(YYl layout, YYD context, YYZ result)
            {
                YYw position = layout.h0();
                if (this.width <= 0.0 || this.height <= 0.0)
                {
                    return result;
                }
                // Inner rectangle shrinks by the margin on each side. For example, width 200 with
                // margin 50 leaves an innerWidth of 100.
                double innerWidth = this.width - (2.0*this.margin);
                double innerHeight = this.height - (2.0*this.margin);
                // Offsets are measured from the region center.
                double dx = (position.ex() - this.centerX);
                double dy = (position.ez() - this.centerY);
                // Positions beyond the outer half-size get result.JK() and return at once.
                if (Yts.U(dx, 891, '͔') > (this.width/2.0) || Yts.U(dy, 657, 'ʾ') > (this.height/2.0))
                {
                    result.JK();
                    return result;
                }
                // Inside the inner rectangle, result gets the raw offsets and a JW() call.
                if (Yts.U(dx, 329, 'Ŧ') <= (innerWidth/2.0) && Yts.U(dy, 613, 'Ɋ') <= (innerHeight/2.0))
                {
                    result.xq(dx, dy, 0.0);
                    result.JW();
                    return result;
                }
                double offsetX = 0.0;
                double offsetY = 0.0;
                // In the right band, offsetX is the distance to the outer edge. With width 200 and
                // margin 50, dx 70 gives offsetX 30.
                if (dx > (innerWidth/2.0))
                {
                    offsetX = (this.width/2.0) - dx;
                    if (Yts.U(dy, 949, 'Κ') <= (innerHeight/2.0))
                    {
                        // Side band case: the edge distance is divided by the margin, so the
                        // example gives 0.6.
                        result.xq(offsetX/this.margin, 0.0, 0.0);
                        return result;
                    }
                }
                else if (dx < (-innerWidth/2.0))
                {
                    offsetX = (-this.width/2.0) - dx;
                    if (Yts.U(dy, 582, 'ɩ') <= (innerHeight/2.0))
                    {
                        result.xq(offsetX/this.margin, 0.0, 0.0);
                        return result;
                    }
                }
                // The vertical bands follow the same rule using heights. Horizontal offsets found
                // above are kept for the corner case.
                if (dy > (innerHeight/2.0))
                {
                    offsetY = (this.height/2.0) - dy;
                    if (Yts.U(dx, 123, 'T') <= (innerWidth/2.0))
                    {
                        result.xq(0.0, offsetY/this.margin, 0.0);
                        return result;
                    }
                }
                else if (dy < (-innerHeight/2.0))
                {
                    offsetY = (-this.height/2.0) - dy;
                    if (Yts.U(dx, 102, 'I') <= (innerWidth/2.0))
                    {
                        result.xq(0.0, offsetY/this.margin, 0.0);
                        return result;
                    }
                }
                // Corner case: both offsets are set, and this measures how far into the corner
                // square the position lies.
                double cornerX = this.margin - Yts.U(offsetX, 583, 'ɨ');
                double cornerY = this.margin - Yts.U(offsetY, 865, '͎');
                double distance = OJ.V((cornerX*cornerX) + (cornerY*cornerY), 89, 97);
                // Points outside the quarter circle of radius margin get JK() like outside points.
                if (distance > this.margin)
                {
                    result.JK();
                    return result;
                }
                // The factor falls from 1 toward 0 as distance approaches the margin, and it is
                // passed to Ux after the unscaled offsets.
                double factor = 1.0 - (distance/this.margin);
                result.xq(offsetX, offsetY, 0.0);
                result.JW();
                result.Ux(factor);
                return result;
            }

            private double width;

            private double height;

            private double left;

            private double top;

            private double centerX;

            private double centerY;

            private double margin = 50.0;
        }
    }

    /// <summary>
    /// Graph stage that, for each fixed group node, confines that group's content to its inner
    /// rectangle.
    /// </summary>
    internal sealed class Ypx : pY
    {
        public Ypx()
        {
        }

        /// <summary>
        /// Reports true for every graph.
        /// </summary>
        public override bool mT(vt a)
        {
            return true;
        }

        /// <summary>
        /// Runs any chained stage in q first. It then continues only when Gt.s reports false for
        /// the graph and a fixed-group provider exists.
        /// </summary>
        public override void mD(vt a)
        {
            if (this.q != null)
            {
                this.q.mD(a);
            }
            Yl insetsProvider = a.mg(xv.T);
            Yl fixedGroups = a.mg(Ypv.k);
            bool grouped = !Gt.s(a);
            if (!grouped)
            {
                return;
            }
            if (fixedGroups == null)
            {
                return;
            }
            // Used when no insets provider exists or it yields nothing for a group. Each side is
            // 5.
            fJ defaultInsets = new fJ(5.0, 5.0, 5.0, 5.0);
            Gt hierarchy = new Gt(a);
            fA representatives = a.xV();
            vh visited = new vh();
            fG fixedGroupNodes = new fG();
            // Builds the representative map: fixed group nodes are collected, and every other node
            // maps to its nearest fixed-group ancestor.
            for (fN nodes = a.xG(); nodes.X; nodes.v())
            {
                fU node = nodes.T;
                // visited stops the same group from being listed twice.
                if (hierarchy.i(node) && fixedGroups.A(node))
                {
                    if (visited.Add(node))
                    {
                        fixedGroupNodes.Add(node);
                    }
                    continue;
                }
                fU parent = hierarchy.Y(node);
                // Climbing stops at hierarchy.X, so nodes under no fixed group map to that root
                // value.
                while ((object) parent != (object) hierarchy.X && !fixedGroups.A(parent))
                {
                    parent = hierarchy.Y(parent);
                }
                representatives.U(node, parent);
            }
            // nf is built from the finished map and gets F for each group before that group is
            // processed.
            Nf nf = new Nf(a, representatives);
            for (fN groups = fixedGroupNodes.k(); groups.X; groups.v())
            {
                fU group = groups.T;
                nf.F(group);
                fJ groupInsets = defaultInsets;
                if (insetsProvider != null)
                {
                    fJ customInsets = fR.B(insetsProvider.S(group));
                    if (customInsets != null)
                    {
                        groupInsets = customInsets;
                    }
                }
                // For a group at (100, 200) sized 300 × 150 with default insets, the inner
                // rectangle has left 105, top 205, width 290 and height 140.
                double left = a.c(group) + groupInsets.n;
                double top = a.V(group) + groupInsets.Q;
                double width = (a.j(group) - groupInsets.n) - groupInsets.Y;
                double height = (a.r(group) - groupInsets.Q) - groupInsets.J;
                pk subgraph = new pk(a);
                // When a YpN.ceo provider exists, every node it excludes goes to subgraph.xm
                // before Dl.h runs.
                Yl included = a.mg(YpN.ceo);
                if (included != null)
                {
                    for (fN all = a.xG(); all.X; all.v())
                    {
                        fU candidate = all.T;
                        if (!included.A(candidate))
                        {
                            subgraph.xm(candidate);
                        }
                    }
                }
                Dl.h(a, left, top, width, height);
                // subgraph.k() runs only when the exclusions were applied, mirroring the check
                // above.
                if (included != null)
                {
                    subgraph.k();
                }
            }
            // Teardown follows setup: nf.t first, then the map goes back through WX, then
            // hierarchy.B.
            nf.t();
            ((zaldaNia.jalsaTro.Algorithms.Graph) a).WX(representatives);
            hierarchy.B();
        }
    }

    internal sealed partial class YpG : Yvp
    {
        /// <summary>
        /// Cached node order walked by UT. Jq clears it, and UT rebuilds it through X when the
        /// count stamp changes.
        /// </summary>
        private fU[] cem;

        /// <summary>
        /// Stamp compared with data.de(). Jq sets it to -1.
        /// </summary>
        private int cen;

        /// <summary>
        /// Chooses between the two reorder strategies. The constructor argument is named shuffle.
        /// </summary>
        private bool T;

        /// <summary>
        /// Window width used when picking swap partners in Reorder.
        /// </summary>
        private int M;

        /// <summary>
        /// Buffer reset by JK and passed to U.xo after the force loop.
        /// </summary>
        private YYZ h;

        /// <summary>
        /// Buffer reset before each force and passed to that force's xx.
        /// </summary>
        private YYZ q;

        /// <summary>
        /// Used in Reorder's threshold factor, 2 − p. The default 0.25 gives 1.75.
        /// </summary>
        private double p = 0.25;

        internal YpG()
          : this(false)
        {
        }

        internal YpG(bool shuffle)
        {
            this.h = new Yft();
            this.q = new Yft();
            this.T = shuffle;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public double b()
        {
            return this.p;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void a(double value)
        {
            this.p = value;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public bool a()
        {
            return this.T;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void a(bool value)
        {
            this.T = value;
        }

        /// <summary>
        /// Drops the cached order, so the next UT rebuilds it.
        /// </summary>
        public override void Jq()
        {
            this.cem = null;
            this.cen = -1;
        }

        /// <summary>
        /// Processes each node once per call, in the cached order. Movable nodes run every force
        /// and are then reordered. Nodes whose h9() is 1.0 skip the forces and only get G() and a
        /// fresh JC value.
        /// </summary>
        public override void UT(YYD context)
        {
            YYJ data = context.k();
            // Rebuilds when there is no cache or when data.de() differs from cen.
            if (this.cem == null || this.cen != data.de())
            {
                this.cem = this.X(data);
            }
            for (int i = 0; i < this.cem.Length; i++)
            {
                YYJ.bsn info = data.vf(this.cem[i]);
                if (info.h9() != 1.0)
                {
                    this.n(info, context);
                    // Reorder can swap entries at or after index, so later steps of this loop see
                    // the changed order.
                    this.Reorder(i, info, context);
                }
                else
                {
                    info.G();
                    info.e(this.I.JC(info, context));
                }
            }
        }

        /// <summary>
        /// Without shuffle, it swaps with the slot given by xo(index + 1). With shuffle, a long
        /// h6() sends the node M + 1 slots ahead, and a random draw may also swap two slots in the
        /// next window.
        /// </summary>
        private void Reorder(int index, YYl info, YYD context)
        {
            double threshold = context.d().dp();
            double length = info.h6();
            if (!this.T)
            {
                this.Swap(index, context.j().xo(index + 1));
                return;
            }
            // With p 0.25 and dp() 10, the limit is 17.5. With length 10, index 8 and M 3, the
            // target is 12 % 10 = 2.
            if (length > (threshold*(2.0 - this.p)))
            {
                this.Swap(index, (index + this.M + 1)%this.cem.Length);
            }
            // Needs more than two nodes and s(0, 2) returning 1.
            if (this.cem.Length > 2 && context.j().s(0, 2) == 1)
            {
                this.Swap(context.j().s(index + 1, index + this.M)%this.cem.Length, context.j().s(index + 1, index + this.M)%this.cem.Length);
            }
        }

        /// <summary>
        /// Runs each registered force into the shared q buffer, after a reset, and hands the result
        /// to info.d. It then stores the JC score and passes h to U.xo.
        /// </summary>
        protected void n(YYJ.bsn info, YYD context)
        {
            info.G();
            for (int i = 0; i < this.v.X; i++)
            {
                YfN force = (YfN) this.v.H(i);
                // Reset before each force, so no force sees another's output.
                this.q.JK();
                this.a(info);
                info.d(force.xx(info, context, this.q));
                this.a(force);
            }
            info.e(this.I.JC(info, context));
            this.h.JK();
            this.U.xo(info, context, this.h);
        }

        /// <summary>
        /// Hook called before each force. It does nothing here.
        /// </summary>
        protected void a(YYJ.bsn info)
        {
        }

        /// <summary>
        /// Hook called after each force. It does nothing here.
        /// </summary>
        protected void a(YfN force)
        {
        }

        /// <summary>
        /// Swaps two entries of the cached order. Equal indices are a no-op.
        /// </summary>
        private void Swap(int first, int second)
        {
            if (first == second)
            {
                return;
            }
            fU node = this.cem[second];
            this.cem[second] = this.cem[first];
            this.cem[first] = node;
        }
    }
}
