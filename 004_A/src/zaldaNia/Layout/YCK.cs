namespace zaldaNia.Layout {
    using System;
    using System.Text;
    
    /// <summary>
    /// Subclasses supply LS, which builds the shape for a node in a given direction, and yk, which
    /// picks a direction for a child node; cfc is fixed by the constructor and never reassigned.
    /// </summary>
    public abstract class YCK : YwN {
        /// <summary> Orientation transformation matrix. Instances are restricted to
        /// the eight axis-aligned rotations and mirrors, so that each of them can be reversed.
        /// </summary>
        public class qTJ {
            /// <summary> Transformation matrix describing identity transformation.
            /// 
            /// <pre>
            /// | 1 0 |
            /// | 0 1 |
            /// </pre>
            /// 
            /// </summary>
            public readonly static qTJ B = new qTJ(1, 0, 0, 1);
            
            /// <summary> Transformation matrix describing 90 degree clockwise rotation.
            /// 
            /// <pre>
            /// | 0 -1 |
            /// | 1 0 |
            /// </pre>
            /// 
            /// </summary>
            public readonly static qTJ x = new qTJ(0, - 1, 1, 0);
            
            /// <summary> Transformation matrix describing 180 degree clockwise
            /// rotation.
            /// <pre>
            /// | -1 0 |
            /// | 0 -1 |
            /// </pre>
            /// 
            /// </summary>
            public readonly static qTJ L = new qTJ(- 1, 0, 0, - 1);
            
            /// <summary> Transformation matrix describing 270 degree clockwise rotation.
            /// <pre>
            /// | 0 1 |
            /// | -1 0 |
            /// </pre>
            /// 
            /// </summary>
            public readonly static qTJ D = new qTJ(0, 1, - 1, 0);
            
            /// <summary> Transformation matrix describing top-down mirror.
            /// <pre>
            /// | 1 0 |
            /// | 0 -1 |
            /// </pre>
            /// 
            /// </summary>
            public readonly static qTJ cfg = new qTJ(1, 0, 0, - 1);
            
            /// <summary> Transformation matrix describing right-left mirror.
            /// <pre>
            /// | -1 0 |
            /// | 0 1 |
            /// </pre>
            /// 
            /// </summary>
            public readonly static qTJ n = new qTJ(- 1, 0, 0, 1);
            
            /// <summary> Transformation matrix describing right-left mirror after 90 degree clockwise rotation.
            /// <pre>
            /// | 0 -1 |
            /// | -1 0 |
            /// </pre>
            /// 
            /// </summary>
            public readonly static qTJ w = new qTJ(0, - 1, - 1, 0);
            
            /// <summary> Transformation matrix describing right-left mirror after 270 degree clockwise
            /// rotation.
            /// <pre>
            /// | 0 1 |
            /// | 1 0 |
            /// </pre>
            /// 
            /// </summary>
            public readonly static qTJ F = new qTJ(0, 1, 1, 0);
            
            /// <summary> utility method that returns the matrix with the given values. 
            /// 
            /// </summary>
            /// <exception cref="System.ArgumentException">when no such matrix can be found.</exception>
            private static qTJ FindMatrix(double m00, double m01, double m10, double m11) {
                // Searches the shared collection C by exact double equality; every entry is 0, 1
                // or -1, so the sums and products built in q compare exactly. The eight instances
                // are all the 2x2 matrices with a single ±1 in each row and column, so the product
                // of two of them is again one of the eight.
                for (int index = 0; index < C.y; ++index) {
                    qTJ matrix = (qTJ)(C.A(index));
                    if (!(matrix.t(0, 0) == m00 && matrix.t(0, 1) == m01 && matrix.t(1, 0) == m10 && matrix.t(1, 1) == m11)) {
                        continue;
                    }
                    return matrix;
                }
                // Reached when none of the eight stored matrices has these four values.
                throw new System.ArgumentException("No matrix found for the values " + m00 + " " + m01 + " " + m10 + " " + m11);
            }
            
            /// <summary> Collection with all available matrix instances.
            /// 
            /// </summary>
            public readonly static tV C;
            /// <summary>
            /// Indexed as values[row][column]; the rows and columns fields hold the same numbers as
            /// vectors, built once so that q and qTT.yO(qTJ) only need dot products.
            /// </summary>
            private readonly double[][] values;
            /// <summary>
            /// Inverse of this matrix, returned by t(); the static constructor assigns it for all
            /// eight shared instances.
            /// </summary>
            internal qTJ u;
            private qTT[] columns;
            private qTT[] rows;
            
            /// <summary>
            /// Static field initializers for B through F run before this body, so the list receives
            /// all eight instances, and the inverse links can only be set once every instance
            /// exists. Only x and D are inverses of each other; the other six are their own
            /// inverse, e.g. w times w gives the identity.
            /// </summary>
            static qTJ() {
                tV matrices = new tB(10);
                matrices.Add(B);
                matrices.Add(x);
                matrices.Add(L);
                matrices.Add(D);
                matrices.Add(cfg);
                matrices.Add(n);
                matrices.Add(w);
                matrices.Add(F);
                C = global::zaldaNia.Layout.EP.r(matrices);
                
                B.u = B;
                x.u = D;
                D.u = x;
                L.u = L;
                cfg.u = cfg;
                n.u = n;
                w.u = w;
                F.u = F;
            }
            
            
            internal qTJ (double m00, double m01, double m10, double m11) {
                values = new double[][]{new double[2], new double[2]};
                values[0][0] = m00;
                values[0][1] = m01;
                values[1][0] = m10;
                values[1][1] = m11;
                // Columns are read across the two row arrays, e.g. for x = |0 -1; 1 0| column 0 is
                // (0,1) and column 1 is (-1,0). Both columns and rows go through qTT.qR, so a unit
                // vector such as (1,0) comes back as the shared compass constant.
                columns = new qTT[]{qTT.qR(new double[]{values[0][0], values[1][0] }), qTT.qR(new double[]{values[0][1], values[1][1] })};
                rows = new qTT[]{qTT.qR(values[0]), qTT.qR(values[1])};
            }
            
            
            
            internal virtual double t(int row, int column) {
                return values[row][column];
            }
            
            internal virtual YCK.qTT r(int index) {
                return this.rows[index];
            }
            
            /// <summary>
            /// Column accessor used by q and by qTT.yO(qTJ); r above returns the matching row.
            /// </summary>
            internal virtual YCK.qTT j(int index) {
                return this.columns[index];
            }
            
            
            /// <summary> returns the combined transformation of this matrix followed by
            /// the given transformation other
            /// </summary>
            public virtual qTJ q(qTJ other) {
                // Row-by-column product of this times other. Example: x.q(D) gives row 0 (0,-1)
                // dot D's column 0 (0,-1) = 1 and dot column 1 (1,0) = 0, and row 1 (1,0) gives 0
                // and 1, so the result is the identity B.
                double m00 = this.r(0).yO(other.j(0));
                double m01 = this.r(0).yO(other.j(1));
                double m10 = this.r(1).yO(other.j(0));
                double m11 = this.r(1).yO(other.j(1));
                // The result is looked up rather than built, so it is one of the shared instances:
                // it can be compared by reference and it has its inverse u.
                return qTJ.FindMatrix(m00, m01, m10, m11);
            }
            
            /// <summary> returns a string representation of this matrix
            /// 
            /// </summary>
            public override string ToString() {
                // Writes one line per row with each value followed by a space, e.g. the identity
                // yields "Matrix:", "0: 1 0 " and "1: 0 1 ".
                StringBuilder text = new StringBuilder("Matrix:\n");
                for (int row = 0; row < this.values.Length; ++row) {
                    double[] rowValues = this.values[row];
                    text.Append(row + ": ");
                    for (int column = 0; column < rowValues.Length; column++) {
                        double value = rowValues[column];
                        text.Append(value);
                        text.Append(' ');
                    }
                    text.Append('\n');
                }
                return text.ToString();
            }
            /// <summary>
            /// Returns the inverse held in u; callers use it to undo cfc.
            /// </summary>
            internal virtual qTJ t() {
                return u;
            }
            public virtual bool z(qTJ other) {
                // The (object) casts pick the equality overload of yO instead of the dot product,
                // so two distinct matrices with equal entries count as equal.
                return this.rows[0].yO((object) other.rows[0]) && this.rows[1].yO((object) other.rows[1]);
            }
        }
        
        
        /// <summary> Immutable helper class. Used to represent compass directions.
        /// 
        /// Contains the direction constants north, east, south and west and
        /// the zero vector.
        /// 
        /// </summary>
        internal sealed class qTT {
            /// <summary> utility method that converts the integer codes 0 to 3 to the
            /// respective direction object
            /// 
            /// </summary>
            /// <exception cref="System.ArgumentException">if the code is not between 0 and 3</exception>
            /// <seealso cref="YCK.qTT.B"> 
            /// </seealso>
            /// <seealso cref="YCK.qTT.x"> 
            /// </seealso>
            /// <seealso cref="YCK.qTT.L"> 
            /// </seealso>
            /// <seealso cref="YCK.qTT.cfi"> 
            /// </seealso>
            internal static qTT z(int direction) {
                // Codes run north 0, east 1, south 2, west 3; w() reverses this mapping and Et and
                // Ei use the same order.
                switch (direction) {
                case 0:
                    return B;
                
                case 1:
                    return x;
                
                case 2:
                    return L;
                
                case 3:
                    return cfi;
                
                default:
                    throw new System.ArgumentException("Invalid direction " + direction);
                
                }
            }
            
            /// <summary> utility helper method
            /// 
            /// </summary>
            internal static qTT qR(double[] values) {
                // Two-element arrays go through D so that known directions come back as the shared
                // constants; arrays of any other length are wrapped directly.
                if (values.Length == 2) {
                    return YCK.qTT.D(values[0], values[1]);
                }
                return new qTT(values);
            }
            
            /// <summary>
            /// The array constructor stores the given array, not a copy, so a caller must not
            /// change an array after passing it in.
            /// </summary>
            private readonly double[] components;
            /// <summary>
            /// Cache for r(), where NaN means the sum has not been computed yet. If a component is
            /// NaN the total stays NaN and is recomputed on every call.
            /// </summary>
            private double sum = System.Double.NaN;

            /// <summary> Private constructor. Initializes this
            ///  vector with the given coordinates.
            ///  
            /// </summary>
            private qTT(double[] values) {
                components = values; 
            }
            
            /// <summary> Private constructor. Initializes this
            ///  vector with the given coordinates.
            /// </summary>
            /// <param name="xValue">x-coordinate
            /// </param>
            /// <param name="yValue">y-coordinate
            /// </param>
            private qTT(double xValue, double yValue) : this(new double[] {xValue, yValue}) {
            }
            
            
            /// <summary> Utility method that calculates the dot product of this and the
            /// given vector.
            /// </summary>
            internal double yO(qTT other) {
                // Loops over this vector's length, so other needs at least that many components;
                // e.g. east (1,0) dot south (0,1) is 0.
                double product = 0.0;
                for (int index = 0; index < components.Length; index++) {
                    double own = components[index];
                    double their = other.q(index);
                    product += own * their;
                }
                return product;
            }
            
            internal double q(int index) {
                return components[index];
            }
            
            /// <summary>
            /// Multiplies this as a row vector by the matrix, giving (v·column0, v·column1).
            /// Example: north (0,-1) with x, whose columns are (0,1) and (-1,0), gives (-1,0),
            /// which D returns as the shared cfi.
            /// </summary>
            internal qTT yO(qTJ matrix) {
                double first = yO(matrix.j(0));
                double second = yO(matrix.j(1));
                return D(first, second);
            }
            
            
            /// <summary> Returns whether the given object is a vector of the same type
            ///  with the same coordinates.
            /// 
            /// </summary>
            public bool yO(object obj) {
                // Checks the reference first, then an exact runtime type match, and only then
                // compares the components through EC.s.
                if (this == obj) {
                    return true;
                }
                if (obj == null || this.GetType() != obj.GetType()) {
                    return false;
                }
                qTT other = (qTT)obj;
                return EC.s(components, other.components);
            }
            
            /// <summary> Overrides Object.ToString to return String representation </summary>
            public override string ToString() {
                StringBuilder text = new StringBuilder("Vector:\n");
                for (int index = 0; index < components.Length; index++) {
                    text.Append(components[index]).Append(' ');
                }
                // Labels are added only for the shared constants, since the check is by reference.
                if (this == B) {
                    text.Append("\n NORTH");
                } else if (this == x) {
                    text.Append("\n EAST");
                } else if (this == L) {
                    text.Append("\n SOUTH");
                } else if (this == cfi) {
                    text.Append("\n WEST");
                }
                return text.ToString();
            }
            
            /// <summary>
            /// Scales every component; the result goes through qR, so x scaled by 1 is x itself and
            /// any 2D vector scaled by 0 is cfj, because -0.0 equals 0.0.
            /// </summary>
            internal YCK.qTT yO(double factor) {
                double[] scaled = new double[components.Length];
                for (int index = 0; index < components.Length; index++) {
                    double component = components[index];
                    scaled[index] = component * factor;
                }
                return qR(scaled);
            }
            
            internal double r() {
                // Callers use the sum as a sign test: north (0,-1) and west (-1,0) give -1, east
                // and south give 1, and cfj gives 0.
                if (double.IsNaN(sum)) {
                    sum = 0.0;
                    for (int index = 0; index < components.Length; index++) {
                        sum += components[index];
                    }
                }
                return sum;
            }
            
            /// <summary>
            /// Compares by reference, so only the four shared directions map to a code; cfj or any
            /// separately built vector throws.
            /// </summary>
            internal int w() {
                // O(1) 
                if (this == YCK.qTT.B) {
                    return 0;
                }
                if (this == YCK.qTT.x) {
                    return 1;
                }
                if (this == YCK.qTT.L) {
                    return 2;
                }
                if (this == YCK.qTT.cfi) {
                    return 3;
                }
                throw new System.ArgumentException("not a direction " + this);
            }
            
            /// <summary> utility method that returns a vector object for the two doubles
            /// 
            /// </summary>
            /// <seealso cref="YCK.qTT.B"> 
            /// </seealso>
            /// <seealso cref="YCK.qTT.x"> 
            /// </seealso>
            /// <seealso cref="YCK.qTT.L"> 
            /// </seealso>
            /// <seealso cref="YCK.qTT.cfi"> 
            /// </seealso>
            /// <seealso cref="YCK.qTT.cfj"> 
            /// </seealso>
            internal static qTT D(double xValue, double yValue) {
                // cfj is checked first. Because the match is exact, e.g. (0.0001, 0) yields a new
                // vector rather than a constant.
                if (cfj.components[0] == xValue && cfj.components[1] == yValue) {
                    return cfj;
                }
                if (B.components[0] == xValue && B.components[1] == yValue) {
                    return B;
                }
                if (x.components[0] == xValue && x.components[1] == yValue) {
                    return x;
                }
                if (L.components[0] == xValue && L.components[1] == yValue) {
                    return L;
                }
                if (cfi.components[0] == xValue && cfi.components[1] == yValue) {
                    return cfi;
                }
                return new YCK.qTT(xValue, yValue);
            }
            
            /// <summary> utility method that returns a vector object for the given point
            /// p with x=p.X and y=p.Y
            /// 
            /// </summary>
            internal static qTT qq(YN point) {
                // point.V becomes the x component and point.S the y component.
                return D(point.V, point.S);
            }

            /// <summary>
            /// North points toward negative y and south toward positive y.
            /// </summary>
            internal static readonly qTT B = new qTT(0, - 1);

            internal static readonly qTT x = new qTT(1, 0);

            internal static readonly qTT L = new qTT(0, 1);

            internal static readonly qTT cfi = new qTT(- 1, 0);

            /// <summary>
            /// Zero vector; Offset in YCd returns it when a negative move is suppressed.
            /// </summary>
            internal static readonly qTT cfj = new qTT(0, 0);
        }


        /// <summary> Strategies that place a parent shape relative to the bounds of its children.
        /// </summary>
        public abstract class qTI {
            public static readonly YCK.qTI Y = new CenterAlignment();

            private sealed class CenterAlignment : YCK.qTI {
                public CenterAlignment() {
                }

                /// <summary>
                /// Shifts by bounds.d minus the parent's current j(), so afterwards j() equals
                /// bounds.d; children and spacing are not used.
                /// </summary>
                protected override void QA(YCd parent, tV children, YC bounds, double spacing) {
                    parent.tn(- parent.j() + bounds.d);
                }
            }

            public static readonly YCK.qTI j = new MedianAlignment();

            private sealed class MedianAlignment : YCK.qTI {
                public MedianAlignment() {
                }

                /// <summary>
                /// Reads the graph from the node of the parent's original shape. The median uses
                /// list position, not sorted order: with five children it takes index 2's r(), and
                /// with four it averages the r() of indexes 1 and 2.
                /// </summary>
                protected override void QA(YCd parent, tV children, YC bounds, double spacing) {
                    tK node = parent.tr().LA();
                    Nf graph = (Nf) node.B;
                    double median;
                    if (children.y % 2 != 0) {
                        YCd middle = (YCd) children.A(children.y / 2);
                        median = middle.r();
                    } else {
                        YCd upper = (YCd) children.A(children.y / 2);
                        YCd lower = (YCd) children.A(children.y / 2 - 1);
                        median = (upper.r() + lower.r()) / 2;
                    }
                    // The box is built from the graph's QS data for the node under the parent's
                    // matrix, and the parent then moves by the median minus box.e().
                    YCi box = new YCi(parent.tw().t(), graph.QS(node));
                    parent.tn(- box.e() + median);
                }
            }

            public static readonly YCK.qTI U = new BeforeAlignment();

            private sealed class BeforeAlignment : YCK.qTI {
                public BeforeAlignment() {
                }

                protected override void QA(YCd parent, tV children, YC bounds, double spacing) {
                    // After the shift tv() equals bounds.C - tD() - spacing, so z() ends spacing
                    // before bounds.C; e.g. C 100, width 30 and spacing 20 place the parent at
                    // 50..80.
                    parent.tn(- parent.tv() + bounds.C - parent.tD() - spacing);
                }
            }

            public static readonly YCK.qTI t = new AfterAlignment();

            private sealed class AfterAlignment : YCK.qTI {
                public AfterAlignment() {
                }

                protected override void QA(YCd parent, tV children, YC bounds, double spacing) {
                    // After the shift tv() equals bounds.W + spacing; e.g. W 200 with spacing 20
                    // puts tv() at 220.
                    parent.tn(- parent.tv() + (bounds.W + spacing));
                }
            }

            public static readonly YCK.qTI E = new StartAlignment();

            private sealed class StartAlignment : YCK.qTI {
                public StartAlignment() {
                }

                protected override void QA(YCd parent, tV children, YC bounds, double spacing) {
                    // After the shift tv() equals bounds.C.
                    parent.tn(- parent.tv() + bounds.C);
                }
            }

            public static readonly YCK.qTI Q = new EndAlignment();

            private sealed class EndAlignment : YCK.qTI {
                public EndAlignment() {
                }

                protected override void QA(YCd parent, tV children, YC bounds, double spacing) {
                    // After the shift tv() equals bounds.W - tD(), so z() lands on bounds.W.
                    parent.tn(- parent.tv() + bounds.W - parent.tD());
                }
            }

            public static readonly YCK.qTI v = new EdgeCenterAlignment();

            private sealed class EdgeCenterAlignment : YCK.qTI {
                public EdgeCenterAlignment() {
                }

                /// <summary>
                /// Spans every outgoing edge of the parent's node, measures each target's box under
                /// the inverse of the parent's matrix (matrix.u), and centers the parent on the
                /// midpoint of the smallest i() and the largest i()+k(); children and bounds are
                /// not used.
                /// </summary>
                protected override void QA(YCd parent, tV children, YC bounds, double spacing) {
                    YCK.qTJ matrix = parent.tw();
                    tK node = parent.tr().LA();
                    Nf graph = (Nf) node.B;
                    // With no outgoing edges min and max keep these start values. double.MinValue
                    // is -double.MaxValue, so the midpoint is 0 and the parent is centered on x =
                    // 0.
                    double min = double.MaxValue;
                    double max = double.MinValue;

                    Yz edge = node.W;
                    while (edge != null) {
                        tK target = edge.S;
                        YCi box = new YCi(matrix.u, graph.QS(target));
                        double start = box.i();
                        double size = box.k();
                        if (start < min) {
                            min = start;
                        }
                        if (start + size > max) {
                            max = start + size;
                        }
                        edge = edge.t;
                    }

                    double width = parent.tD();
                    // Example: min 10, max 90 and width 20 give tv() = 40, centering the parent at
                    // 50.
                    double position = (min + max) / 2 - width / 2;

                    parent.tn(- parent.tv() + position);
                }
            }

            /// <summary>
            /// Holds six of the seven strategies; the median strategy j is not in it.
            /// </summary>
            public static readonly YCK.qTI[] V;

            protected abstract void QA(YCd parent, tV children, YC bounds, double spacing);
            protected qTI () {
            }
            /// <summary>
            /// Runs after the static field initializers, so every strategy placed in the array
            /// already exists.
            /// </summary>
            static qTI() {
                
                V = new YCK.qTI[]{Y, v, U, E, Q, t};
            }

            internal void e(YCd parent, tV children, double spacing) {
                // The children's bounds are computed before the strategy moves the parent.
                QA(parent, children, r(children), spacing);
            }
            
            protected static YC r(tV children) {
                // double.MaxValue in cn and T marks that no child has been seen yet; with no
                // children the bounds are returned as constructed.
                YC.Gc bounds = new YC.Gc(double.MaxValue, double.MaxValue, 0, 0);
                tG cursor = ((tf) children).O();
                while (cursor.C) {
                    YCd child = (YCd) cursor.d();
                    double minX = child.tv();
                    if (minX < bounds.cn) {
                        // When a child reaches further toward smaller x, the width grows by the
                        // old cn minus the new one, so the earlier far edge is kept; the first
                        // child starts the width at 0. E.g. a first child at 10..30 gives cn 10
                        // and width 20, and a second at 0..15 gives width 20+10 = 30 with cn 0, so
                        // the far edge stays at 30.
                        bounds.cq = bounds.cn == double.MaxValue ? 0 : bounds.cq + bounds.cn - minX;
                        bounds.cn = minX;
                    }
                    double minY = child.tt();
                    if (minY < bounds.T) {
                        // Same bookkeeping in y, with T and w.
                        bounds.w = bounds.T == double.MaxValue ? 0 : bounds.w + bounds.T - minY;
                        bounds.T = minY;
                    }
                    double maxX = child.z();
                    // The width is recomputed from the current left edge; a smaller left edge
                    // above has already widened it to keep the earlier right edge.
                    if (maxX > bounds.cn + bounds.cq) {
                        bounds.cq = maxX - bounds.cn;
                    }
                    double maxY = child.l();
                    if (maxY > bounds.T + bounds.w) {
                        bounds.w = maxY - bounds.T;
                    }
                }
                return bounds;
            }
        }

        protected tx cfb;
        /// <summary>
        /// Orientation of this layout; many hooks apply its inverse cfc.t().
        /// </summary>
        protected readonly qTJ cfc;
        protected Yo cfd;
        protected Yo cfe;
        protected tV cff;

        /// <summary>
        /// Backing value for property C, which starts at 20.
        /// </summary>
        internal double cfa = 20.0;

        protected YCK(qTJ transformation) {
            this.cfc = transformation;
        }


        public virtual qw QA(qP layout, tx graph, tK root) {
            return null;
        }

        #region HOOKS

        protected virtual YN l(Yz edge) {
            return YCK.t(cfc, cfb.Cu(edge));
        }

        internal virtual YCN.qTs D(Yz edge, YCd parent) {
            return new YCN.qTs(cfc, cfb, edge, parent);
        }

        internal virtual YCN.qTM i(tK node, YCd parent) {
            return new YCN.qTM(r(node), parent);
        }

        protected virtual YCd r(tK node) {
            // Wraps the node's shape from cfe; unlike j(node), the wrapper is not added to cff.
            return new YCd(cfc, (qP.xI) cfe.g(node));
        }

        protected virtual YCd j(tK node) {
            // Wraps the node's shape from cfd and records the wrapper in cff.
            YCd shape = new YCd(cfc, (qP.xI) cfd.g(node));
            cff.Add(shape);
            return shape;
        }

        protected abstract YCd LS(tK node, qi direction);

        public virtual void TA(tK node, tz directions) {
            // For each outgoing edge, yk picks the child's direction, Et converts it through cfc,
            // and the code is stored for that child in directions. The finally block clears cfb
            // even when yk or the map throws, so later hooks do not see this graph.
            cfb = (tx) node.B;
            try {
                for (Yz edge = node.W; edge != null; edge = edge.t) {
                    tK child = edge.S;
                    qi direction = yk(child);
                    sbyte transformed = Et(direction);
                    ((EY) directions).K(child, transformed);
                }
            } finally {
                cfb = null;
            }
        }

        protected virtual Nj q(tK node) {
            Yz edge = node.o;
            // Uses the incoming edge node.o; without one, or when Nj.t returns null for the edge,
            // the constraint is Any.
            Nj constraint = edge != null ? Nj.t(cfb, edge) : Nj.t(Na.Any);
            if (constraint == null) {
                constraint = Nj.t(Na.Any);
            }
            return TransformConstraint(constraint);
        }

        private Nj TransformConstraint(Nj constraint) {
            YCK.qTT side;
            // Only one-sided constraints are turned: R, j, m and O map to north, east, south and
            // west, and anything else, such as Any, is returned unchanged.
            if (constraint.R) {
                side = YCK.qTT.B;
            } else if (constraint.j) {
                side = YCK.qTT.x;
            } else if (constraint.m) {
                side = YCK.qTT.L;
            } else if (constraint.O) {
                side = YCK.qTT.cfi;
            } else {
                return constraint;
            }
            // Turned with the inverse of cfc; yO(qTJ) returns the shared constants, so the ==
            // tests below work. For cfc = D the inverse is x, and north becomes west.
            YCK.qTT transformed = side.yO(cfc.t());
            if (transformed == YCK.qTT.B) {
                return Nj.t(Na.North);
            } else if (transformed == YCK.qTT.x) {
                return Nj.t(Na.East);
            } else if (transformed == YCK.qTT.L) {
                return Nj.t(Na.South);
            } else if (transformed == YCK.qTT.cfi) {
                return Nj.t(Na.West);
            }
            throw new Exception("Should not reach... " + constraint);
        }

        protected abstract qi yk(tK node);

        protected virtual sbyte Et(qi direction) {
            // Codes -2 and -1 pass through unchanged, 0 to 3 stand for north, east, south and
            // west, and any other code throws ArgumentException. The vector is multiplied by cfc
            // itself; e.g. with cfc = x, north (0,-1) becomes (-1,0) and the method returns 3.
            sbyte code = (sbyte) direction;
            YCK.qTT vector;
            switch (code) {
            case -2:
            case -1:
                return code;
            case 0:
                vector = YCK.qTT.B;
                break;
            case 1:
                vector = YCK.qTT.x;
                break;
            case 2:
                vector = YCK.qTT.L;
                break;
            case 3:
                vector = YCK.qTT.cfi;
                break;
            default:
                throw new ArgumentException("Not implemented for " + code);
            }
            YCK.qTT transformed = vector.yO(cfc);
            if (transformed == YCK.qTT.B) {
                return 0;
            } else if (transformed == YCK.qTT.x) {
                return 1;
            } else if (transformed == YCK.qTT.L) {
                return 2;
            } else if (transformed == YCK.qTT.cfi) {
                return 3;
            }
            throw new Exception("Should not reach... " + code);
        }

        protected virtual sbyte Ei(qi direction) {
            // Same mapping as Et but through the inverse cfc.t(), so it undoes Et: with cfc = x,
            // west (-1,0) times D gives (0,-1) and the method returns 0.
            sbyte code = (sbyte) direction;
            YCK.qTT vector;
            switch (code) {
            case -2:
            case -1:
                return code;
            case 0:
                vector = YCK.qTT.B;
                break;
            case 1:
                vector = YCK.qTT.x;
                break;
            case 2:
                vector = YCK.qTT.L;
                break;
            case 3:
                vector = YCK.qTT.cfi;
                break;
            default:
                throw new ArgumentException("Not implemented for " + code);
            }
            YCK.qTT transformed = vector.yO(cfc.t());
            if (transformed == YCK.qTT.B) {
                return 0;
            } else if (transformed == YCK.qTT.x) {
                return 1;
            } else if (transformed == YCK.qTT.L) {
                return 2;
            } else if (transformed == YCK.qTT.cfi) {
                return 3;
            }
            throw new Exception("Should not reach... " + code);
        }


        public virtual qP.xI I(Yo nodeShapes, Yo extraShapes, tx graph, tK root, qi direction) {
            // Must run before the hooks that read cfb, cfd, cfe and cff. It starts a new cff on
            // each call and, unlike TA, leaves cfb set afterwards.
            cfd = extraShapes;
            cfe = nodeShapes;
            cfb = graph;
            cff = new tB();
            // The requested direction is converted with Ei before LS builds the root shape. tg
            // then rebuilds the root's working shape from its original shape and matrix, and the
            // original shape is returned.
            YCd rootShape = LS(root, (qi) Ei(direction));
            rootShape.tg();
            return rootShape.tr();
        }

        public virtual qTJ B {
            get { return cfc; }
        }

        #endregion

        public virtual System.Collections.IComparer LZ() {
            // cfc.t(0,0) is 0 for x, D, w and F, which swap the axes, and these get qDV(true); the
            // others get qDV(false). a(-1) is applied when the checked column sums below zero:
            // column 1 of x and w is (-1,0), and column 0 of L and n is (-1,0).
            if (cfc.t(0, 0) == 0.0) {
                YwK.qDV comparer = new YwK.qDV(true);
                if (cfc.j(1).r() < 0.0) {
                    comparer.a(- 1);
                }
                return comparer;
            } else {
                YwK.qDV comparer = new YwK.qDV(false);
                if (cfc.j(0).r() < 0.0) {
                    comparer.a(- 1);
                }
                return comparer;
            }
        }

        /// <summary> utility method that transforms a given point according to the inverse
        /// of the given transformation.
        /// 
        /// </summary>
        public static YN t(qTJ matrix, YN point) {
            // Null points pass through as null. Example: (3,5) with matrix x uses its inverse D,
            // whose columns are (0,-1) and (1,0), giving (-5,3).
            if (point == null) {
                return null;
            }
            YCK.qTT vector = YCK.qTT.D(point.V, point.S);
            YCK.qTT transformed = vector.yO(matrix.t());
            return new YN(transformed.q(0), transformed.q(1));
        }

        public virtual double C {
            set { cfa = value; }
            get { return cfa; }
        }


        public virtual System.Collections.IComparer EP() {
            // Builds a new comparer on each call through LZ.
            return LZ();
        }
    }
}
