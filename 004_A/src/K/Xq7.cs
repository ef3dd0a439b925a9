/*
 * Provides layout helpers in five groups. eeM derives extents along two axes from margins, a
 * spacing and the item count of a lazily created BD list, and hands out successive coordinates
 * from two running counters. eeD buffers per-node and per-edge values plus queued eeW actions
 * under one lock; bc later pushes the buffered values into the layouts that a subclass such as eBB
 * resolves, then clears the buffers. eeZ holds at most one active distortion (aspect, elliptic,
 * circular or rectangular), and each distortion computes a per-item shift in rr. eeX registers a
 * stage that updates node layouts through a QL helper.
 */
namespace K {
    #region Using Directives
    using System;
    using Yr;
    using NS;
    using NA;
    using ek;
    using TC;

    #endregion
    /// <summary>
    /// Base for layouts that place items at evenly spaced coordinates along two independent axes;
    /// subclasses supply the eQ-producing abstract members.
    /// </summary>
    internal abstract class eeM : vO {
        #region Fields

        /// <summary>
        /// Axis two uses bwg (start), L (lead), y (step) and bwh (tail). Axis one uses T (start), B
        /// (lead), X (step) and J (tail).
        /// </summary>
        protected double bwg;

        protected double T;

        protected double B;

        protected double J;

        protected double bwh;

        /// <summary>
        /// The initializers give y=10, L=20 and X=10. All other doubles start at 0, so on a fresh
        /// instance axis one begins at 0 and axis two at 20.
        /// </summary>
        protected double y = 10.0;

        protected double L = 20.0;

        protected double X = 10.0;

        /// <summary>
        /// Next value NA will return. H resets it to T+B, and each NA call advances it by X.
        /// secondCounter does the same for Nf, with bwg+L and y.
        /// </summary>
        private double firstCounter;

        private double secondCounter;

        #endregion

        #region Constructors

        /// <summary>
        /// Field initializers run before this body, so H sees the default values and seeds the
        /// counters with 0 and 20.
        /// </summary>
        public eeM() {
            H();
        }
        #endregion

        #region Properties

        /// <summary>
        /// Returns the coordinate of the last item on axis one. It matches the n-th value NA
        /// returns after H: with T=5, B=0, X=10 and three items, NA yields 5, 15, 25 and f0 gives
        /// 25. With no items, B is skipped and T is returned.
        /// </summary>
        public virtual double f0() {
            var count = NI();
            if (count < 1) {
                return T;
            }
            return T + B + (count - 1)*X;
        }

        /// <summary>
        /// Same as f0 for axis two. With bwg=0, L=20, y=10 and two items the result is 30. With no
        /// items only bwg is returned.
        /// </summary>
        public virtual double f1() {
            var count = NI();
            if (count < 1) {
                return bwg;
            }
            return bwg + L + (count - 1)*y;
        }

        /// <summary>
        /// Extends f0 by the tail J, giving the far end of axis one. The empty case still returns T
        /// alone, without B or J.
        /// </summary>
        public virtual double f2() {
            var count = NI();
            if (count < 1) {
                return T;
            }
            return T + B + (count - 1)*X + J;
        }

        /// <summary>
        /// Extends f1 by the tail bwh. With the f1 example and bwh=10 the result is 40; with no
        /// items it is bwg.
        /// </summary>
        public virtual double f3() {
            var count = NI();
            if (count < 1) {
                return bwg;
            }
            return bwg + L + (count - 1)*y + bwh;
        }

        /// <summary>
        /// Every setter below calls this, so any parameter change restarts both NA and Nf sequences
        /// from their first value. Values already handed out are not recomputed.
        /// </summary>
        public virtual void H() {
            firstCounter = T + B;
            secondCounter = bwg + L;
        }

        /// <summary>
        /// Post-increment: returns the current counter and then advances it, so the first call
        /// after H returns T+B itself.
        /// </summary>
        public virtual double NA() {
            var current = firstCounter;
            firstCounter += X;
            return current;
        }

        /// <summary>
        /// Axis-two twin of NA: returns the current value, then steps by y.
        /// </summary>
        public virtual double Nf() {
            var current = secondCounter;
            secondCounter += y;
            return current;
        }

        /// <summary>
        /// B only feeds the lead of axis one. Setting it shifts f0, f2 and the NA sequence, but not
        /// the empty-list case.
        /// </summary>
        public virtual void f6(double value) {
            B = value;
            H();
        }

        public virtual void f7(double value) {
            L = value;
            H();
        }

        public virtual void f8(double value) {
            T = value;
            H();
        }

        /// <summary>
        /// Sets step and tail to the same value. Call ga afterwards, not before, when the tail must
        /// differ, or this overwrite discards it.
        /// </summary>
        public virtual void f9(double value) {
            X = J = value;
            H();
        }

        public virtual void ga(double value) {
            J = value;
            H();
        }

        public virtual void gb(double value) {
            bwg = value;
            H();
        }

        /// <summary>
        /// Mirrors f9 for axis two: y and bwh both take the value, and gd can then change bwh
        /// alone.
        /// </summary>
        public virtual void gc(double value) {
            y = bwh = value;
            H();
        }

        public virtual void gd(double value) {
            bwh = value;
            H();
        }

        /// <summary>
        /// Forwards the edge to the BD list, creating the list on first use, so the item count read
        /// by NI can change.
        /// </summary>
        public virtual void Lh(BM edge) {
            gg().j(edge);
        }

        /// <summary>
        /// O comes from vO. While it is null the count is 0, which sends f0–f3 into their empty
        /// branch.
        /// </summary>
        public virtual int NI() {
            if (O == null) {
                return 0;
            }
            return O.w;
        }

        /// <summary>
        /// Lazily creates O. Lh and Lr both go through here, so neither needs the list to exist
        /// beforehand.
        /// </summary>
        public virtual BD gg() {
            if (O == null) {
                O = new BD();
            }
            return O;
        }

        /// <summary>
        /// Combines the two subclass-supplied values for the same pair of arguments into one eQ.
        /// </summary>
        public virtual eQ Yf(double first, double second) {
            return new eQ(YO(first, second), Yz(first, second));
        }

        public virtual void Lr(BM edge) {
            gg().A(edge);
        }

        /// <summary>
        /// Subclasses decide how a pair of coordinates maps to eQ and to each of its two
        /// components.
        /// </summary>
        public abstract eQ YA(double first, double second);
        public abstract double YO(double first, double second);
        public abstract double Yz(double first, double second);
        #endregion
    }

    /// <summary>
    /// Holds two string constants typed as object for use as lookup keys. The class carries no
    /// instance state.
    /// </summary>
    internal class eeU {
        internal eeU() {
        }

        internal static readonly object r = "y.layout.hierarchic.incremental.GraphBasedSequenceConstraintKeys.ID_2_NODE_DPKEY";
        internal static readonly object y = "y.layout.hierarchic.incremental.GraphBasedSequenceConstraintKeys.HEAD_TAIL_DPKEY";
    }

    /// <summary>
    /// Collects layout changes from callers and defers them. Values are stored per node or edge by
    /// the setters, and bc writes them into the live layout objects in one pass.
    /// </summary>
    internal abstract class eeD : eeR {
        #region Fields
        /// <summary>
        /// Holds queued eeW actions and also serves as the single monitor for every buffer in this
        /// class. All setters, the queries, bX and bc lock on it.
        /// </summary>
        private readonly BX pendingActions;
        /// <summary>
        /// Context assigned by subclasses (eBB sets it in its constructor) and used to reach the
        /// current layout.
        /// </summary>
        protected eID t;

        /// <summary>
        /// Each map below is keyed by an item and applied in bc. Edge doubles go through
        /// edgeLayout.a; node doubles go through e, d, g, f, b and a respectively.
        /// </summary>
        private Cg edgeValues;

        private Cg firstNodeValues;

        private Cg secondNodeValues;

        private Cg nodeXs;

        private Cg nodeYs;

        private Cg thirdNodeValues;

        private Cg fourthNodeValues;

        /// <summary>
        /// Nodes collected by bT; bc calls F on each node's layout, then empties the set.
        /// </summary>
        private BX flaggedNodes;

        /// <summary>
        /// eIp values per node, handed to nodeLayout.c in bc.
        /// </summary>
        private Cg nodePoints;

        /// <summary>
        /// Coordinate pairs from ru, split by bc into the same g and f setters used by nodeXs and
        /// nodeYs.
        /// </summary>
        private Cg nodePositions;
        #endregion

        #region Constructors

        public eeD() {
            pendingActions = new BZ();
            edgeValues = new CU();
            firstNodeValues = new CU();
            secondNodeValues = new CU();
            nodeXs = new CU();
            nodeYs = new CU();
            thirdNodeValues = new CU();
            fourthNodeValues = new CU();
            flaggedNodes = new BZ();
            nodePoints = new CU();
            nodePositions = new CU();
        }

        #endregion

        #region Methods
        /// <summary>
        /// Queues an action under the shared lock, so it can be called while another thread is
        /// inside bX or bc.
        /// </summary>
        public virtual void bM(eeW action) {
            lock (pendingActions) {
                pendingActions.Add(action);
            }
        }

        /// <summary>
        /// Runs queued actions inside the lock, then calls G on the context's layout outside it.
        /// </summary>
        public virtual void bX(eIU context) {
            lock (pendingActions) {
                // With nothing queued, the method returns before G, so the layout is not touched
                // at all.
                if (pendingActions.B) {
                    return;
                }
                // The cursor's c is called before each action runs. Any exception from fetching,
                // advancing or running an action is wrapped and rethrown, and the remaining
                // actions are not run.
                By actions = ((Bk)pendingActions).M();
                while (actions.T) {
                    try {
                        var action = (eeW)actions.g();
                        actions.c();
                        action.XY();
                    } catch (Exception exception) {
                        throw new Exception(tn.DZ.I<Exception>(exception, 934, 1015));
                    }
                }
            }
            // Runs only after the lock is released, so actions queued meanwhile wait for the next
            // bX.
            context.w().G();
        }

        /// <summary>
        /// Stores a per-edge double for bc. The null check sits inside the lock but throws before
        /// the map is touched.
        /// </summary>
        public virtual void MM(BM edge, double value) {
            lock (pendingActions) {
                if (edge == null) {
                    throw new ArgumentNullException("Edge must not be null");
                }
                edgeValues.P(edge, value);
            }
        }

        public virtual void MX(BW node, double value) {
            lock (pendingActions) {
                if (node == null) {
                    throw new ArgumentNullException("Node must not be null");
                }
                firstNodeValues.P(node, value);
            }
        }

        public virtual void Mc(BW node, double value) {
            lock (pendingActions) {
                if (node == null) {
                    throw new ArgumentNullException("Node must not be null");
                }
                secondNodeValues.P(node, value);
            }
        }

        public virtual void MT(BW node, double value) {
            lock (pendingActions) {
                if (node == null) {
                    throw new ArgumentNullException("Node must not be null");
                }
                nodeXs.P(node, value);
            }
        }

        public virtual void ML(BW node, double value) {
            lock (pendingActions) {
                if (node == null) {
                    throw new ArgumentNullException("Node must not be null");
                }
                nodeYs.P(node, value);
            }
        }

        public virtual void Mk(BW node, double value) {
            lock (pendingActions) {
                if (node == null) {
                    throw new ArgumentNullException("Node must not be null");
                }
                thirdNodeValues.P(node, value);
            }
        }

        public virtual void Mg(BW node, double value) {
            lock (pendingActions) {
                if (node == null) {
                    throw new ArgumentNullException("Node must not be null");
                }
                fourthNodeValues.P(node, value);
            }
        }

        public virtual void bT(BW node) {
            lock (pendingActions) {
                if (node == null) {
                    throw new ArgumentNullException("Node must not be null");
                }
                flaggedNodes.Add(node);
            }
        }

        public virtual void Mb(BW node, eIp point) {
            lock (pendingActions) {
                if (node == null) {
                    throw new ArgumentNullException("Node must not be null");
                }
                nodePoints.P(node, point);
            }
        }

        public virtual void ru(BW node, double x, double y) {
            lock (pendingActions) {
                if (node == null) {
                    throw new ArgumentNullException("Node must not be null");
                }
                nodePositions.P(node, new CB.FR(x, y));
            }
        }

        /// <summary>
        /// Reports whether any action is waiting for bX. Buffered values are covered separately by
        /// Xh.
        /// </summary>
        public virtual bool Xr() {
            bool result;
            lock (pendingActions) {
                result = pendingActions.w > 0;
            }
            return result;
        }

        /// <summary>
        /// True once any value buffer or the flagged set holds an entry. nodePositions is tested
        /// through the same g flag that bc uses to skip it; the others are tested through their
        /// counts.
        /// </summary>
        public virtual bool Xh() {
            bool result;
            lock (pendingActions) {
                if (!nodePositions.g || nodeXs.rh() > 0 || nodePoints.rh() > 0 || nodeYs.rh() > 0 || thirdNodeValues.rh() > 0 || flaggedNodes.w > 0 || fourthNodeValues.rh() > 0 ||
                    firstNodeValues.rh() > 0 || edgeValues.rh() > 0 || secondNodeValues.rh() > 0) {
                    // Returning from inside the lock still releases it; the false path falls
                    // through to result.
                    return true;
                }
                result = false;
            }
            return result;
        }

        public abstract eIa.egD Md(eIa layout, object item);
        public abstract eIa.egW MS(eIa layout, object item);

        /// <summary>
        /// Applies every buffer to the layout from context.w(). The order is fixed, and it matters
        /// when one node appears in several buffers.
        /// </summary>
        public virtual void bc(eIU context) {
            lock (pendingActions) {
                // Fetched once so every buffer in this pass targets the same layout object.
                eIa layout = context.w();
                if (!firstNodeValues.g) {
                    var entries = ((Bk)firstNodeValues.rX()).M();
                    while (entries.T) {
                        var entry = (OB)entries.g();
                        var node = (BW)entry.r;
                        var nodeLayout = MS(layout, node);
                        if (nodeLayout != null) {
                            // Entries whose layout lookup returns null are skipped. rY is then
                            // called on the map whether or not any entry was applied.
                            nodeLayout.e(Bv.p((double?)entry.y));
                        }
                    }
                    firstNodeValues.rY();
                }

                if (!secondNodeValues.g) {
                    var entries = ((Bk)secondNodeValues.rX()).M();
                    while (entries.T) {
                        var entry = (OB)entries.g();
                        var node = (BW)entry.r;
                        var nodeLayout = MS(layout, node);
                        if (nodeLayout != null) {
                            nodeLayout.d(Bv.p((double?)entry.y));
                        }
                    }
                    secondNodeValues.rY();
                }

                if (!nodeXs.g) {
                    var entries = ((Bk)nodeXs.rX()).M();
                    while (entries.T) {
                        var entry = (OB)entries.g();
                        var nodeLayout = MS(layout, (BW)entry.r);
                        if (nodeLayout != null) {
                            nodeLayout.g(Bv.p((double?)entry.y));
                        }
                    }
                    nodeXs.rY();
                }

                // Runs after nodeXs, so the x part of a stored position replaces an nodeXs value
                // for the same node. nodeYs runs after this block, so an nodeYs value replaces the
                // position's y part.
                if (!nodePositions.g) {
                    var entries = ((Bk)nodePositions.rX()).M();
                    while (entries.T) {
                        var entry = (OB)entries.g();
                        var node = (BW)entry.r;
                        var nodeLayout = MS(layout, node);
                        if (nodeLayout != null) {
                            CB.FR position = (CB.FR)entry.y;
                            nodeLayout.g(position.gi);
                            nodeLayout.f(position.W);
                        }
                    }
                    nodePositions.rY();
                }

                if (!nodeYs.g) {
                    var entries = ((Bk)nodeYs.rX()).M();
                    while (entries.T) {
                        var entry = (OB)entries.g();
                        var nodeLayout = MS(layout, (BW)entry.r);
                        if (nodeLayout != null) {
                            nodeLayout.f(Bv.p((double?)entry.y));
                        }
                    }
                    nodeYs.rY();
                }

                if (!thirdNodeValues.g) {
                    var entries = ((Bk)thirdNodeValues.rX()).M();
                    while (entries.T) {
                        var entry = (OB)entries.g();
                        var nodeLayout = MS(layout, (BW)entry.r);
                        if (nodeLayout != null) {
                            nodeLayout.b(Bv.p((double?)entry.y));
                        }
                    }
                    thirdNodeValues.rY();
                }

                if (!fourthNodeValues.g) {
                    var entries = ((Bk)fourthNodeValues.rX()).M();
                    while (entries.T) {
                        var entry = (OB)entries.g();
                        var nodeLayout = MS(layout, (BW)entry.r);
                        if (nodeLayout != null) {
                            nodeLayout.a(Bv.p((double?)entry.y));
                        }
                    }
                    fourthNodeValues.rY();
                }

                if (!nodePoints.g) {
                    var entries = ((Bk)nodePoints.rX()).M();
                    while (entries.T) {
                        var entry = (OB)entries.g();
                        var nodeLayout = MS(layout, (BW)entry.r);
                        if (nodeLayout != null) {
                            nodeLayout.c((eIp)entry.y);
                        }
                    }
                    nodePoints.rY();
                }

                // Edges are resolved through Md rather than MS. In eBB, an edge from another graph
                // is looked up by key.
                if (!edgeValues.g) {
                    var entries = ((Bk)edgeValues.rX()).M();
                    while (entries.T) {
                        var entry = (OB)entries.g();
                        var edge = (BM)entry.r;
                        var edgeLayout = Md(layout, edge);
                        if (edgeLayout != null) {
                            edgeLayout.a(Bv.p((double?)entry.y));
                        }
                    }
                    edgeValues.rY();
                }

                // Uses Clear directly because this is a plain set of nodes, not a map.
                if (!flaggedNodes.B) {
                    var nodes = ((Bk)flaggedNodes).M();
                    while (nodes.T) {
                        var node = (BW)nodes.g();
                        var nodeLayout = MS(layout, node);
                        if (nodeLayout != null) {
                            nodeLayout.F();
                        }
                    }

                    flaggedNodes.Clear();
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// Aspect-ratio distortion: it scales the x offset by a factor and divides the z offset by the
    /// same factor, where the factor comes from the desired ratio compared with the current
    /// width/height ratio.
    /// </summary>
    internal sealed class eeJ : eIX {
        /// <summary>
        /// The desired aspect ratio given as width/height.
        /// </summary>
        private double aspectRatio;

        /// <summary>
        /// The ratio is not validated here. Invalid factors are filtered later in rr.
        /// </summary>
        internal eeJ(double ratio) {
            aspectRatio = ratio;
        }

        /// <summary>
        /// Default ratio of 0.2. eeZ instead builds it with a ratio of 1.
        /// </summary>
        internal eeJ() : this(0.2) {
        }

        /// <summary>
        /// The current ratio is width over height from context.d(), and the desired ratio is
        /// divided by it before G. A zero height makes the current ratio infinite or NaN under
        /// double division, and rr's guard is there to catch the resulting factor.
        /// </summary>
        internal double a(eIU context) {
            var width = context.d().dg();
            var height = context.d().dh();
            var currentRatio = width/height;
            return eCR.eaO.G(a()/currentRatio, 'ŧ', 271);
        }

        /// <summary>
        /// The desired aspect ratio given as width/height.
        /// </summary>
        public double a() {
            return aspectRatio;
        }

        /// <summary>
        /// The desired aspect ratio given as width/height.
        /// </summary>
        public void a(double value) {
            aspectRatio = value;
        }

        /// <summary>
        /// Computes a shift for the item from the factor of a(context), starting from the item's
        /// center and the context's dj value.
        /// </summary>
        public eIp rr(eIR item, eIU context, eIW result) {
            var center = item.h0();
            var factor = this.a(context);
            // Returns result unchanged when the factor fails either check or is below 1e-7, so no
            // division by a near-zero factor happens in the rW call.
            if (ehZ.T(factor, 'ö', 241) || Uh.G(factor, 'ɯ', 523) || factor < 1.0E-07) return result;

            // Fills result from the item center and the context's dj value before the scaling step
            // reads it.
            center.MY(context.d().dj(), result);
            // Arguments are scaled minus unscaled coordinates. With factor 2 and coordinates (10,
            // 8), they are 10*2-10 = 10 and 8/2-8 = -4; the third argument is 0.
            result.rW(result.ex()*factor - result.ex(), result.ez()/factor - result.ez(), 0);
            return result;
        }
    }

    /// <summary>
    /// Layout stage that, after the base setup, clears the context's C flag and registers an eMX
    /// step.
    /// </summary>
    internal sealed class eeX : eep {
        public override void gO(eID context) {
            base.gO(context);
            context.C = false;
            context.b(new eMX());
        }

        /// <summary>
        /// Step that copies information from a QL helper built over the layout's graph into each
        /// node layout.
        /// </summary>
        internal sealed class eMX : eIM {
            public void Nr(eIU context, eIa layout) {
                CQ graph = layout.@do();
                QL helper;
                // A helper is built only when QL.mN accepts the graph. Otherwise the method
                // returns without touching any node.
                if (QL.mN(graph)) {
                    helper = new QL(graph);
                } else {
                    return;
                }
                try {
                    Bp nodes = graph.vS();
                    while (nodes.b) {
                        BW node = nodes.m;
                        eIa.egW nodeLayout = layout.gr(node);
                        if (helper.Z(node)) {
                            // Object casts force a reference comparison. A node whose w value is
                            // the helper's b entry is left as it is.
                            if ((object)helper.w(node) != (object)helper.b) {
                                nodeLayout.a(layout.gN(helper.w(node)));
                            }
                        } else if (helper.p(node).w > 0) {
                            // Reached only for nodes that Z rejects and whose p collection has at
                            // least one element.
                            nodeLayout.a(true);
                        }

                        nodes.Q();
                    }
                } finally {
                    // Releases the helper even when a node update throws.
                    helper.j();
                }
            }
        }
    }

    /// <summary>
    /// This layer class can be used to distort the real positions of the nodes.
    /// </summary>
    internal sealed class eeZ : eIX {
        #region Fields
        /// <summary>
        /// Active distortion, or null. While null, rr returns result unchanged. Each configuring
        /// method replaces it, and K clears it.
        /// </summary>
        private eIX distortion;

        /// <summary>
        /// One eeJ instance is reused; a(value) only changes its ratio before wrapping it again.
        /// </summary>
        private eeJ aspectDistortion;

        /// <summary>
        /// An elliptic magnifying glass.
        /// </summary>
        private eBI ellipticGlass;

        /// <summary>
        /// A rectangular magnifying glass.
        /// </summary>
        private eBe rectangularGlass;

        /// <summary>
        /// A circular magnifying glass.
        /// </summary>
        private eIt circularGlass;
        #endregion

        #region Constructors

        /// <summary>
        /// default constructor
        /// </summary>
        public eeZ() {
            // The elliptic glass starts with box (0, 0, 500, 500) and border 50 until V
            // reconfigures it.
            aspectDistortion = new eeJ(1);
            ellipticGlass = new eBI(0, 0, 500, 500, 50);
            rectangularGlass = new eBe();
            circularGlass = new eIt();
        }
        #endregion

        /// <summary>
        /// Switches to aspect distortion: each call builds a new eIS around the shared eeJ, with
        /// its own parameters and b(0.1).
        /// </summary>
        public void a(double value) {
            aspectDistortion.a(value);
            // The glass methods use eIS.W with 0 and 1 instead of these values.
            var layer = new eIS(aspectDistortion, eIS.Y, 0, 1000);
            layer.b(0.1);

            distortion = layer;
        }

        /// <summary>
        /// Both size checks run before anything changes, so a rejected call leaves the current
        /// distortion in place.
        /// </summary>
        public void V(double x, double y, double width, double height) {
            if (width <= 0d)
                throw new ArgumentException("Width and height must be > 0");
            if (height <= 0d)
                throw new ArgumentException("Width and height must be > 0");

            /* compute "walls height", depending on bounding box */
            var wallHeight = OO.o(10, eBh.s(50, eBh.s(width, height, 10, 'F')/3d, 124, '0'), 503, 441);

            /* set bounding box of magnifying glass so that its walls lie outside of the rectangle given to us by the user */
            ellipticGlass.t(x - wallHeight, y - wallHeight, width + 2d*wallHeight, height + 2d*wallHeight);
            // eBI.rr derives the inner half-width as (width - 2*border)/2. With x=100, width=200
            // and a wall of 20, the box becomes left 80 and width 240, and the inner half-width is
            // 100, exactly the given rectangle.
            ellipticGlass.e(wallHeight);

            // Replaces any previous distortion, including an aspect one set by a.
            var layer = new eIS(ellipticGlass, eIS.W, 0d, 1);
            layer.b(1);
            distortion = layer;
        }

        /// <summary>
        /// Circular variant: only a positive radius is accepted, and the wall is derived from
        /// radius/3.
        /// </summary>
        public void s(double centerX, double centerY, double radius) {
            if (radius <= 0d)
                throw new ArgumentException("Radius must be > 0");

            // Computed before any glass field changes, so a throwing check above leaves the glass
            // untouched.
            var wallHeight = OO.o(10, eBh.s(50, radius/3d, 508, 'ư'), 455, 393);

            circularGlass.a(new eIZ(centerX, centerY, 0));

            // The outer radius is the given radius plus the wall, so the wall lies outside the
            // circle the caller asked for.
            circularGlass.a(radius + wallHeight);
            circularGlass.b(wallHeight);

            var layer = new eIS(circularGlass, eIS.W, 0, 1);
            layer.b(1);
            distortion = layer;
        }

        /// <summary>
        /// Rectangular variant: the checks reject non-positive sizes before any state changes.
        /// </summary>
        public void o(double x, double y, double width, double height) {
            if (width <= 0)
                throw new ArgumentException("width and height must be > 0");
            if (height <= 0)
                throw new ArgumentException("width and height must be > 0");

            // The wall is a third of the smaller side, kept between 10 and 50, and grows the half
            // extents as for the circle.
            var wallHeight = OO.o(10, eBh.s(50, eBh.s(width/3d, height/3d, 849, '̝'), 665, '˕'), 390, 456);
            // eBe stores border, center and half extents independently, so these four setters can
            // run in any order.
            rectangularGlass.b(wallHeight);

            // Center of the given rectangle: x=0 and width=100 give 50. Half width 50 is then
            // grown by the wall.
            rectangularGlass.a(new eIZ(x + width*0.5, y + height*0.5, 0));
            rectangularGlass.c(width*0.5 + wallHeight);
            rectangularGlass.a(height*0.5 + wallHeight);

            var layer = new eIS(rectangularGlass, eIS.W, 0, 1);
            layer.b(1);
            distortion = layer;
        }

        /// <summary>
        /// Turns distortion off; the glasses keep their settings for later reuse.
        /// </summary>
        public void K() {
            distortion = null;
        }

        /// <summary>
        /// Calculates the shift offset using the current distortion.
        /// </summary>
        /// <param name="item">the node on whose behalf the calculation is performed</param>
        /// <param name="context">the graph that contains the given node</param>
        /// <param name="result">the point to shift according to the current distortion</param>
        /// <returns>the shift offset</returns>
        public eIp rr(eIR item, eIU context, eIW result) {
            // Delegates unchanged to the chosen distortion, which writes into and returns the same
            // result instance.
            if (distortion != null) {
                return distortion.rr(item, context, result);
            }

            return result;
        }
    }

    /// <summary>
    /// An ellipse for use as a magnifying glass.
    /// </summary>
    internal sealed class eBI : eIX, eIM {
        #region Fields

        /// <summary>
        /// Width of the ellipse
        /// </summary>
        private double width;

        /// <summary>
        /// Height of the ellipse
        /// </summary>
        private double height;

        /// <summary>
        /// x-coordinate of the top left corner
        /// </summary>
        private double left;

        /// <summary>
        /// y-coordinate of the top left corner
        /// </summary>
        private double top;

        /// <summary>
        /// x-coordinate of the center
        /// </summary>
        private double centerX;

        /// <summary>
        /// y-coordinate of the center
        /// </summary>
        private double centerY;

        /// <summary>
        /// The corner radius used by ApplyCornerShift is border*cornerFactor, which is 25 with
        /// these defaults.
        /// </summary>
        private double cornerFactor = 0.5;
        private double border = 50.0;

        #endregion
        #region Properties

        public double f() {
            return border;
        }

        public void e(double value) {
            border = value;
        }

        public double d() {
            return cornerFactor;
        }

        public void d(double value) {
            cornerFactor = value;
        }

        /// <summary>
        /// height
        /// </summary>
        public double b() {
            return height;
        }

        /// <summary>
        /// Each size or edge setter recomputes the matching center from the stored opposite value.
        /// With top=10, setting height 100 gives centerY=60.
        /// </summary>
        public void b(double value) {
            height = value;
            centerY = top + value/2;
        }

        /// <summary>
        /// width
        /// </summary>
        public double c() {
            return width;
        }

        public void f(double value) {
            width = value;
            centerX = left + value/2;
        }

        public double a() {
            return left;
        }

        /// <summary>
        /// Setting left keeps width and moves centerX, for example left 10 with width 100 gives 60.
        /// </summary>
        public void a(double value) {
            left = value;
            centerX = value + width/2;
        }

        /// <summary>
        /// top edge
        /// </summary>
        public double e() {
            return top;
        }

        public void c(double value) {
            top = value;
            centerY = value + height/2;
        }

        #endregion

        #region Constructors

        /// <summary>
        /// All fields are still zero here, so the center starts at (0, 0).
        /// </summary>
        public eBI() {
            centerX = left + width/2;
            centerY = top + height/2;
        }

        /// <summary>
        /// The first two lines see zero fields. t then sets the real box and center, and border is
        /// overwritten last.
        /// </summary>
        public eBI(double x, double y, double w, double h, double wallHeight) {
            centerX = left + width/2;
            centerY = top + height/2;
            t(x, y, w, h);
            border = wallHeight;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Sets the whole box at once and recomputes both centers, so no setter order matters.
        /// </summary>
        public void t(double x, double y, double w, double h) {
            left = x;
            top = y;
            width = w;
            height = h;
            centerX = left + width/2;
            centerY = top + height/2;
        }

        /// <summary>
        /// Produces a pull toward the center for items outside an inner rectangle shrunk by border
        /// on every side. Each component is the overshoot past the inner edge divided by border, or
        /// 0 inside it.
        /// </summary>
        public eIp rr(eIR item, eIU context, eIW result) {
            // An empty or negative box yields no shift instead of dividing distances by zero
            // extents.
            if (width <= 0 || height <= 0) {
                return result; /* prevents crash */
            }

            var nodeCenter = item.h0(); /* get node center coordinates */
            // With width 240 and border 20 this is 100; a border over half the width makes it
            // negative, and every node then counts as outside.
            var innerHalfWidth = (width - 2*border)/2; /* get inner ellipse width/2 */
            var innerHalfHeight = (height - 2*border)/2; /* get inner ellipse height/2 */
            // Positive dx means the node lies left of the center, and positive dz means it lies on
            // the low-z side.
            var dx = centerX - nodeCenter.ex(); /* magnifier center - node center x */
            var dz = centerY - nodeCenter.ez(); /* magnifier center - node center z */

            // Corner on the high-x, high-z side. The overshoots past that inner corner are both
            // positive, and ApplyCornerShift returns negative components that point back toward
            // the center.
            if (-dx > innerHalfWidth && -dz > innerHalfHeight) {
                ApplyCornerShift(nodeCenter.ex() - (centerX + innerHalfWidth), nodeCenter.ez() - (centerY + innerHalfHeight), result);

                return result;
            }

            // Low-x corner: the x overshoot is measured from the left inner edge, and the x shift
            // is negated so it still points toward the center.
            if (dx > innerHalfWidth && -dz > innerHalfHeight) {
                ApplyCornerShift(-nodeCenter.ex() + (centerX - innerHalfWidth), nodeCenter.ez() - (centerY + innerHalfHeight), result);
                result.ey(-result.ex());

                return result;
            }

            // Both axes are mirrored here, so both components are negated.
            if (dx > innerHalfWidth && dz > innerHalfHeight) {
                ApplyCornerShift(-nodeCenter.ex() + (centerX - innerHalfWidth), -nodeCenter.ez() + (centerY - innerHalfHeight), result);
                result.ey(-result.ex());
                result.e0(-result.ez());

                return result;
            }

            // High-x, low-z corner: only z is mirrored.
            if (-dx > innerHalfWidth && dz > innerHalfHeight) {
                ApplyCornerShift(nodeCenter.ex() - (centerX + innerHalfWidth), -nodeCenter.ez() + (centerY - innerHalfHeight), result);
                result.e0(-result.ez());

                return result;
            }

            // The corner cases are already handled, so at most one axis is outside here. With
            // border 50 and inner half-width 100, a node 130 left of center gets an x shift of
            // 30/50 = 0.6.
            if (dx > 0d) {
                if (dx > innerHalfWidth) {
                    // The method returns right after writing x, so z is not written on this path.
                    result.ey((dx - innerHalfWidth)/border);

                    return result;
                }

                result.ey(0);
            } else {
                if (-dx > innerHalfWidth) {
                    result.ey((dx + innerHalfWidth)/border);

                    return result;
                }

                result.ey(0);
            }

            // Same rule for z once x lies inside; the sign again points toward the center.
            if (dz > 0d) {
                if (dz > innerHalfHeight) {
                    result.e0((dz - innerHalfHeight)/border);

                    return result;
                }

                result.e0(0);

                return result;
            }

            if (-dz > innerHalfHeight) {
                result.e0((dz + innerHalfHeight)/border);

                return result;
            }

            result.e0(0);

            return result;
        }

        public void Nr(eIU context, eIa layout) {
            /* calculate offset */
            var offsetX = centerX - layout.dk();
            // Shifts every node by the glass center minus the layout's dk/dl point. With centerX
            // 250 and dk 100, each node moves +150 in x.
            var offsetY = centerY - layout.dl();

            /* move nodes */
            var nodes = layout.@do().vS();
            // Offsets are computed once before the loop, so moving nodes does not change later
            // offsets.
            while (nodes.b) {
                var nodeLayout = layout.gr(nodes.m);
                nodeLayout.g(nodeLayout.h1() + offsetX);
                nodeLayout.f(nodeLayout.h2() + offsetY);
                nodes.Q();
            }
        }

        /// <summary>
        /// Takes the overshoots a (x) and b (z) past an inner corner, both positive for the
        /// callers, and writes a shift for the high-x, high-z orientation. Callers mirror the signs
        /// for the other corners.
        /// </summary>
        private void ApplyCornerShift(double a, double b, eIW result) {
            double shiftX = 0;
            double shiftY = 0;
            // With the defaults this is 50*0.5 = 25, and it marks how far from the corner the
            // rounded treatment reaches.
            var cornerRadius = border*cornerFactor;

            // The x overshoot clearly dominates. With a=60, b=10 and a corner radius of 25, 60-25
            // >= 10, so only x shifts, by -60/50 = -1.2.
            if (a - cornerRadius >= b) {
                shiftX = -a/border;
            } else if (b - cornerRadius >= a) {
                shiftY = -b/border;
            } else if (a < cornerRadius && b < cornerRadius && eCR.eaO.G(a*a + b*b, 'ǳ', 411) <= cornerRadius) {
                shiftX = -a/border;
                shiftY = -b/border;
            } else {
                // Blended case, used when neither axis dominates and the near-corner test fails. h
                // combines the mean of a and b with g, and both components are scaled by the same
                // factor i.
                var g = eCR.eaO.G(cornerRadius*cornerRadius - (a - b)*(a - b)/2.0, '͎', 806);
                var h = (a + b)/2.0 - g*0.7071067811865476;
                // Shared scale for both components: it grows with h and shrinks with border times
                // the corner radius.
                var i = (h + cornerRadius)/(border*cornerRadius);
                shiftX = (h - a)*i;
                shiftY = (h - b)*i;
            }

            result.ey(shiftX);
            result.e0(shiftY);
        }
        #endregion
    }

    /// <summary>
    /// A 2D rectangular fish-eye distortion.
    /// </summary>
    internal sealed class eBe : eIX {
        #region Fields
        /// <summary>
        /// border width
        /// </summary>
        private double border;

        /// <summary>
        /// half width
        /// </summary>
        private double halfWidth;

        /// <summary>
        /// half height
        /// </summary>
        private double halfHeight;
        /// <summary>
        /// The center of the distortion
        /// </summary>
        private eIp center;
        #endregion

        #region Constructors
        /// <summary>
        /// Center starts as a fresh eIZ, while border and half extents start at 0. rr then returns
        /// unchanged results until they are set.
        /// </summary>
        public eBe() {
            center = new eIZ();
        }

        /// <summary>
        /// border width
        /// </summary>
        public double b() {
            return border;
        }

        public void b(double value) {
            border = value;
        }

        /// <summary>
        /// half width
        /// </summary>
        public double c() {
            return halfWidth;
        }

        public void c(double value) {
            halfWidth = value;
        }

        /// <summary>
        /// half height
        /// </summary>
        public double a() {
            return halfHeight;
        }

        public void a(double value) {
            halfHeight = value;
        }

        /// <summary>
        /// center
        /// </summary>
        public eIp d() {
            return center;
        }

        public void a(eIp value) {
            center = value;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Pulls items outside a central ellipse-like region toward the center. The vertical
        /// distance is rescaled so that one radius, halfWidth - border, works on both axes.
        /// </summary>
        public eIp rr(eIR item, eIU context, eIW result) {
            var nodeCenter = item.h0();
            // Computed before the guard below. If halfWidth is 0 the ratio is not finite, but the
            // guard then returns before it is used further.
            var ratio = halfHeight/halfWidth;

            /* calculate x/y-distance to node center */
            var dx = center.ex() - nodeCenter.ex();
            var dy = center.ez() - nodeCenter.ez();

            // Dividing by the ratio stretches vertical distance into width units: with half
            // extents 100 and 50, a z offset of 40 counts as 80.
            dy /= ratio;

            /* calculate euclidean distance to node center */
            var distance = eCR.eaO.G(dx*dx + dy*dy, '\u001A', 114);

            var radius = halfWidth - border;

            // Non-positive border or radius yields no shift, which also avoids the division by
            // border below.
            if (border <= 0 || radius <= 0) {
                return result;
            }

            // Points on or beyond the radius get a shift of their overshoot divided by border,
            // directed along (dx, dy) from the item toward the center.
            if (distance >= radius) {
                var shift = (distance - radius)/border;
                var shiftX = dx/distance*shift;
                var shiftY = dy/distance*shift;
                // Undoes the earlier stretch so the z shift is back in real height units.
                shiftY *= ratio;

                result.ey(shiftX);
                result.e0(shiftY);
                // The third component is zeroed explicitly, while the first two are written above.
                result.e2(0);

                return result;
            }

            /* inside frame, do not change */
            return result;
        }
        #endregion
    }

    /// <summary>
    /// Resolves items against the graph of the layout that the stored context returns from ac,
    /// either directly or by key lookup.
    /// </summary>
    internal sealed class eBB : eeD {
        public eBB(eID context) {
            t = context;
        }

        /// <summary>
        /// Returns null while the context has no layout; callers then treat every lookup as not
        /// found.
        /// </summary>
        public nC a() {
            eeS layout = t.ac();
            if (layout == null) {
                return null;
            }
            return (nC)(object)layout.@do();
        }

        /// <summary>
        /// A null key throws even when no graph exists; a missing graph returns null.
        /// </summary>
        public BW bk(object key) {
            if (key == null) {
                throw new ArgumentNullException("Node must not be null");
            }
            nC graph = a();
            if (graph == null) {
                return null;
            }
            return graph.qk(key);
        }

        /// <summary>
        /// Edge counterpart of bk(object): the same null rules apply, and the lookup goes through
        /// qq.
        /// </summary>
        public BM w(object key) {
            if (key == null) {
                throw new ArgumentNullException("Edge must not be null");
            }
            nC graph = a();
            if (graph == null) {
                return null;
            }
            return graph.qq(key);
        }

        /// <summary>
        /// The node is first resolved through the key lookup, and its layout is fetched only if the
        /// found node's S is set.
        /// </summary>
        public eIR bk(BW node) {
            BW found = bk((object)node);
            if (found != null && found.S != null) {
                eeS layout = t.ac();
                try {
                    // ac is called again here. A NullReferenceException, including one from a null
                    // layout, makes the result null instead of propagating.
                    return layout.gN(found);
                } catch (NullReferenceException) {
                    return null;
                }
            }
            return null;
        }

        public eey bk(BM edge) {
            BM found = w(edge);
            if (found != null && found.I != null) {
                eeS layout = t.ac();
                try {
                    return layout.gM(found);
                } catch (NullReferenceException) {
                    return null;
                }
            }
            return null;
        }

        /// <summary>
        /// Called by eeD.bc for buffered edges.
        /// </summary>
        public override eIa.egD Md(eIa layout, object item) {
            BM edge;
            // An edge already owned by the current graph, checked by reference, is used as it is.
            // Anything else, including an edge from another graph, is looked up by key. A null
            // item reaches w and throws.
            if (item is BM && (object)((BM)item).I == (object)a()) {
                edge = (BM)item;
            } else {
                edge = w(item);
            }
            if (edge == null) {
                return null;
            }
            return layout.gr(edge);
        }

        /// <summary>
        /// Node counterpart of Md, used by bc for every node buffer.
        /// </summary>
        public override eIa.egW MS(eIa layout, object item) {
            BW node;
            // Same rule as Md: the node is used directly when its S is the current graph by
            // reference, otherwise it is looked up by key, and a null item throws in bk.
            if (item is BW && (object)((BW)item).S == (object)a()) {
                node = (BW)item;
            } else {
                node = bk(item);
            }
            if (node == null) {
                return null;
            }
            return layout.gr(node);
        }
    }
}
