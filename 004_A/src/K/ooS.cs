/*
 * Lays out a graph in which only the nodes and edges marked under keys c and cav may move, while
 * the rest keep their places. wV hands the whole graph to the core stage cax when neither key is
 * registered. Otherwise it records an anchor node, runs an aFv stage whose wD calls back into XT,
 * and then shifts the graph so the anchor ends where it started. XT builds cbq and the node sets
 * in aj, routes the Q edges while the cay nodes are handed to an Eg, places the components in G
 * through x, and routes the cba edges unless F is set. R, av and aKa order components through a
 * constraint graph, and CreateRoutingArea, L and CalculatePosition choose where a component goes.
 */
using System;
using System.Collections;

namespace K
{
    /// <summary>
    /// A layouter for partial layouts, i.e. layouts that contain fixed as well as
    /// unfixed nodes and edges.
    /// <para>
    /// Nodes and edges that should be laid out are marked with the data provider keys
    /// <see cref="c"/> and <see cref="cav"/>. If neither key is registered, the whole graph
    /// is handed to the core layout algorithm.
    /// </para>
    /// </summary>
    public partial class ooS : EB
    {
        /// <summary>
        /// Data provider key for nodes that may move; wV, XH, aN and Ox read it with b.py, and a
        /// node passing the provider's X check counts as partial.
        /// </summary>
        public static readonly object c = "y.layout.partial.PartialLayouter.PARTIAL_NODES_DPKEY";
        /// <summary>
        /// Data provider key for edges that may move; together with c it decides in wV whether
        /// partial layout runs at all.
        /// </summary>
        public static readonly object cav = "y.layout.partial.PartialLayouter.PARTIAL_EDGES_DPKEY";
        /// <summary>
        /// Key under which OY temporarily registers the edge selection to route; Xq and Ox set each
        /// router's p to it so the router reads that same selection.
        /// </summary>
        public static readonly string U = "y.layout.partial.PartialLayouter.ROUTE_EDGE_DPKEY";
        public static readonly object caw = "y.layout.PartialLayouter.COMPONENT_ASSIGNMENT_DPKEY";
        /// <summary>
        /// Component id that av skips: edges leading to a component with this id never update
        /// neighbor lists or priorities.
        /// </summary>
        internal static readonly string cbg = "remain";
        internal static readonly string cbh = "component";
        /// <summary>
        /// All-zero insets that M returns when no insets provider is registered or it yields
        /// nothing for the node.
        /// </summary>
        private static readonly Yh ccg = new Yh(0d, 0d, 0d, 0d);

        /// <summary>
        /// Core stage; when it is null and no partial key is registered, wV leaves the graph
        /// unchanged.
        /// </summary>
        private EC cax;
        /// <summary>
        /// Per-group sizes written by UpdateGroupBox and read back for nested member groups.
        /// </summary>
        private YB cbb;
        /// <summary>
        /// Per-group child bounds written by UpdateGroupBox.
        /// </summary>
        private YB a;
        private bool cbc;
        private long E;
        private sbyte X;
        private sbyte cbe;
        private sbyte cbf;
        private YB cbi;
        private kB cbj;
        private kB O;
        private YB cbk;
        private kB cbl;
        private kB cbm;
        private kB cbn;
        private kB cbo;
        /// <summary>
        /// Nodes marked partial that pass cbq.u; ab resizes these through q, and many checks treat
        /// them differently from other nodes.
        /// </summary>
        private YB cbp;
        /// <summary>
        /// Rebuilt by aj on each run; most methods ask it for the nodes the code calls parent and
        /// children.
        /// </summary>
        private Jf cbq;
        private YM cbr;
        private oMR cbs;
        /// <summary>
        /// Turns on oMx routing in CalculatePosition and limits aI to trying only the x flip.
        /// </summary>
        private bool cbt;
        private bool cbu;
        private double cbv;
        private int cbw;
        /// <summary>
        /// Routing stage used by OY; Xq replaces it, the m setter sets it, and Ox swaps it for the
        /// length of one call.
        /// </summary>
        private EC cbx;
        /// <summary>
        /// True while cbx came from the m setter; OY and aC then use that stage as given.
        /// </summary>
        private bool cby;
        /// <summary>
        /// Last target position from CalculatePosition, or the b.d value of the first unmarked node
        /// found by aN.
        /// </summary>
        private of cbz;
        private bool cca;
        private bool ccb;
        private bool cce;
        private oMS ccf;
        /// <summary>
        /// Stored value of v; -1 makes XL skip creating ccf, and au and aS test it for 1, 2 and 3.
        /// </summary>
        private sbyte S = -1;
        /// <summary>
        /// Passed to cbs.a in Xv; the default equals int.MaxValue.
        /// </summary>
        private long ccc = 2147483647L;
        private bool ccd = true;

        /// <summary>
        /// Constructs a partial layouter without a core layout algorithm.
        /// </summary>
        public ooS()
        {
            // Defaults: cbf 2 selects the mode in x that places, resizes groups and may mirror;
            // cbw 15 gives cbv 20, the same value + 5 rule the V setter keeps.
            cbp = Ek.u();
            cax = null;
            cbf = 2;
            cbe = 0;
            S = -1;
            cbw = 15;
            cbv = cbw + 5;
            cbs = new oMR();
            cbt = false;
            ccb = false;
            cca = false;
            // Goes through the n setter, not the field, so Xq builds the matching cbx router and
            // cby is cleared.
            n = oot.f;
        }

        /// <summary>
        /// Constructs a partial layouter with a given layouter as the
        /// core layout algorithm.
        /// </summary>
        /// <param name="b"></param>
        public ooS(EC b) : this()
        {
            // Replaces only the core stage; all other defaults come from the parameterless
            // constructor, which runs first.
            cax = b;
        }

        /// <summary>
        /// Core stage; wV hands it the whole graph when neither partial key is registered, and ag
        /// wraps it in hQ.
        /// </summary>
        public override EC H
        {
            get
            {
                return cax;
            }
            set
            {
                cax = value;
            }
        }

        /// <summary>
        /// Limit handed to cbs.a when Xv configures the router.
        /// </summary>
        public virtual long P
        {
            get
            {
                return ccc;
            }
            set
            {
                ccc = value;
            }
        }

        /// <summary>
        /// When true, XT stops after placing components and does not route the cba edges through
        /// Or.
        /// </summary>
        public virtual bool F
        {
            get
            {
                return cce;
            }
            set
            {
                cce = value;
            }
        }

        /// <summary>
        /// Passed to cbs.e when Xv configures the router.
        /// </summary>
        public virtual bool s
        {
            get
            {
                return ccd;
            }
            set
            {
                ccd = value;
            }
        }

        /// <summary>
        /// Read by R and CreateRoutingArea: together with cbs.i() it adds constraints that tie
        /// non-cbp nodes to their ancestors and turns on obstacle collection in routing areas.
        /// </summary>
        public virtual bool W
        {
            get
            {
                return cbc;
            }
            set
            {
                cbc = value;
            }
        }

        /// <summary>
        /// Mode read by x: 2 places, resizes groups and may mirror; 3 places once with J's last
        /// argument set and makes Xv pass 200 instead of 500; any other value places nothing.
        /// </summary>
        public virtual oRf D
        {
            get
            {
                return (oRf) cbf;
            }
            set
            {
                cbf = (sbyte) value;
            }
        }

        /// <summary>
        /// The setter keeps cbv exactly 5 above the spacing, so 15 gives 20; cbw also widens
        /// obstacle boxes in CreateRoutingArea and sets the packing spacing 5 + cbw in
        /// UpdateGroupBox.
        /// </summary>
        public virtual int V
        {
            get
            {
                return cbw;
            }
            set
            {
                cbw = value;
                cbv = value + 5;
            }
        }

        /// <summary>
        /// Passed to cbs.f in Xv; in CalculatePosition, when cbt is false and this is true, a path
        /// is computed with oMA instead of oMx.
        /// </summary>
        public virtual bool C
        {
            get
            {
                return cbu;
            }
            set
            {
                cbu = value;
            }
        }

        /// <summary>
        /// Accepts any graph when there is no core stage; otherwise the core stage decides.
        /// </summary>
        public override bool wt(kJ b)
        {
            return cax == null || cax.wt(b);
        }

        /// <summary>
        /// Stored in cbe; XL creates ccf only while this is 0.
        /// </summary>
        public virtual ooC A
        {
            get
            {
                return (ooC) cbe;
            }
            set
            {
                cbe = (sbyte) value;
            }
        }

        public virtual bool y
        {
            get
            {
                return cca;
            }
            set
            {
                cca = value;
            }
        }

        /// <summary>
        /// Gets or sets the layout stage that post-processes the graph after the partial
        /// layout has been done.
        /// </summary>
        public virtual EC m
        {
            get
            {
                return cbx;
            }
            set
            {
                // Setting cby makes OY run this stage through am as given and makes aC leave it
                // unconfigured, until the n setter clears the flag again.
                cbx = value;
                cby = true;
            }
        }

        public virtual oot n
        {
            get
            {
                return (oot) X;
            }
            set
            {
                // Setting the mode discards any stage set through m: cby is cleared and Xq
                // replaces cbx according to the new value.
                X = (sbyte) value;
                cby = false;
                Xq(X);
            }
        }

        public virtual ood v
        {
            get
            {
                return (ood) S;
            }
            set
            {
                // cbt follows the value, on for anything but ood.B; wV sets it again when the
                // stored value is 5 or -1.
                S = (sbyte) value;
                cbt = !(value == ood.B);
            }
        }

        /// <summary>
        /// When true, x mirrors components through aI and then repeats placement and group
        /// resizing.
        /// </summary>
        public virtual bool I
        {
            get
            {
                return ccb;
            }
            set
            {
                ccb = value;
            }
        }

        public override void wV(kJ b)
        {
            // Nothing to do for a missing graph or one whose D is not positive.
            if (b == null || b.D <= 0)
                return;
            // Without either key there is no partial set, so the whole graph goes to the core
            // stage, or stays as it is when there is none.
            if (b.py(c) == null && b.py(cav) == null)
            {
                if (cax != null)
                    cax.wV(b);
                return;
            }
            E = YR.T();
            Jw layoutData = Jw.WW(b);
            if (layoutData != null)
            {
                // Copies e and t into F and V for each item in Q, and V and T into u and A for
                // each item in F; au and aS later read these copied fields.
                for (oh cursor = layoutData.Q.h(); cursor.D; cursor.h())
                {
                    Jt item = (Jt) cursor.F;
                    item.F = item.e;
                    item.V = item.t;
                }
                for (oh cursor = layoutData.F.h(); cursor.D; cursor.h())
                {
                    Jd item = (Jd) cursor.F;
                    item.u = item.V;
                    item.A = item.T;
                }
            }
            // Captured before anything moves so Oq can shift the result back to this node's
            // current position.
            of anchor = XH(b);
            sbyte orientation = (sbyte) v;
            // A stored value of 5 means the orientation comes from wY.F on the graph, filtered to
            // the partial nodes and edges; a result of -1 clears cbt.
            if (orientation == 5)
            {
                Yk partialNodes = b.py(c);
                Yk partialEdges = b.py(cav);
                Yk filter = new aFh(partialNodes, partialEdges);
                orientation = (sbyte) wY.F(b, filter);
                cbt = !(orientation == -1);
            }
            // A -1, stored or derived, is passed on as 0 with cbt off, so CalculatePosition skips
            // its oMx branch.
            if (orientation == -1)
            {
                orientation = 0;
                cbt = false;
            }
            // aFv is a Jv stage whose wD calls XT, so the partial layout runs inside the
            // orientation handling configured here.
            Jv stage = new aFv(this, this);
            stage.m = (JY) orientation;
            stage.F = JE.n;
            stage.wV(b);
            // Example: an anchor at (100, 50) before and (130, 40) after gives a shift of (-30,
            // 10) for every node.
            Oq(b, anchor);
        }

        private void Xq(sbyte b)
        {
            // Maps the mode to a routing stage: 0 and 4 get Bf and 1 gets aKG, both reading the
            // selection under U; 2 clears cbx because Ox picks a router on each call; 3 gets Ji;
            // any other value leaves cbx unchanged.
            if (b == 4 || b == 0)
            {
                cbx = new Bf
                          {
                              p = U
                          };
            }
            else if (b == 1)
            {
                cbx = new aKG
                          {
                              p = U
                          };
            }
            else if (b == 2)
            {
                cbx = null;
            }
            else if (b == 3)
            {
                cbx = new Ji();
            }
        }

        /// <summary>
        /// Configures the router regarding the settings.
        /// </summary>
        private void Xv(bool b)
        {
            // Pushes the current settings into cbs before placement; x passes true only in mode 3.
            cbs.a(cbw);
            cbs.f(cbu);
            cbs.c(true);
            cbs.e(ccd);
            cbs.b(true);
            cbs.c(int.MaxValue);
            cbs.a(ccc);
            // Mode 3 gets 200 and every other mode 500.
            if (b)
                cbs.d(200);
            else
                cbs.d(500);
        }

        private of XH(kJ b)
        {
            // Reset first so an anchor from an earlier run is never reused.
            cbr = null;
            Yk partialNodes = b.py(c);
            for (Yg nodes = b.wo(); nodes.D; nodes.h())
            {
                YM node = nodes.x;
                // With no key c every node qualifies and the first node wins; otherwise the first
                // node not marked partial wins.
                if (partialNodes == null || !partialNodes.X(node))
                {
                    cbr = node;
                    break;
                }
            }
            // If every node is partial, b.Y is the fallback; with neither, no anchor is kept and
            // Oq does nothing.
            if (cbr == null && b.Y != null)
                cbr = b.Y;
            return cbr != null
                       ? b.x(cbr)
                       : null;
        }

        public virtual void XT(kJ b)
        {
            // Order matters: aj builds cbq, the node sets and cba before any placement, and the Eg
            // built on b gets cay through wj before Op routes Q and has s called afterwards.
            aj(b);
            if (!Q.o)
            {
                Eg hider = new Eg(b);
                hider.wj(cay);
                Op(b, Q);
                hider.s();
            }
            ak(b);
            // Components in G are placed by x only after ak has run.
            x(b, G);
            if (!cce)
            {
                Or(b, cba);
            }
            cbq.k();
        }

        private void XL(kJ b)
        {
            // ccf is created only when v is set (not -1) and A is 0; otherwise the field keeps
            // whatever it already held.
            if (S != -1)
                if (cbe == 0)
                {
                    ccf = new oMS(cbw);
                    ccf.d(b, cbq);
                }
        }

        private void aj(kJ b)
        {
            // cbq must exist first, because aN and the later steps query it for every node.
            cbq = new Jf(b);
            aN(b);
            XL(b);
            aD(b);
            aP(b);
            aW(b);
            // For each cba edge wY.i runs, and its source or target point is reset to of.j when
            // wR.k or wR.H returns false for that edge.
            for (Yf edges = cba.k(); edges.D; edges.h())
            {
                YE edge = edges.p;
                wY.i(b, edge, false);
                if (!wR.k(b, edge))
                    b.E(edge, of.j);
                if (!wR.H(b, edge))
                    b.B(edge, of.j);
            }
        }

        private void aN(kJ b)
        {
            // Splits all nodes into cay, the ones key c marks, and caz, the rest; cbp starts empty
            // and gets the cay nodes that pass cbq.u.
            cay = new YJ();
            caz = new YJ();
            cbp = Ek.u();
            Yk partialNodes = b.py(c);
            for (Yg nodes = b.wo(); nodes.D; nodes.h())
            {
                YM node = nodes.x;
                if (partialNodes != null && partialNodes.X(node))
                {
                    cay.Add(node);
                    if (cbq.u(node))
                        cbp.X(node, true);
                }
                else
                {
                    caz.Add(node);
                    // cbz takes the first unmarked node's b.d only while it is null;
                    // CalculatePosition overwrites it after each placement.
                    if (cbz == null)
                        cbz = b.d(node);
                }
            }
        }

        protected virtual void ag(kJ b)
        {
            // Runs the core stage wrapped in hQ.
            new hQ(cax).wV(b);
        }

        private of Y(kJ b, YJ d)
        {
            // Average position of the nodes in d, e.g. (0, 0) and (10, 20) give (5, 10); for an
            // empty d the divisions are 0/0 and give NaN.
            double sumX = 0.0;
            double sumY = 0.0;
            for (Yg nodes = d.k(); nodes.D; nodes.h())
            {
                YM node = nodes.x;
                sumX += b.n(node);
                sumY += b.P(node);
            }
            return new of(sumX / d.j, sumY / d.j);
        }

        protected virtual void x(kJ b, YJ[] d)
        {
            // cbm collects the paths that CalculatePosition stores for each component.
            cbm = new kR();
            Xv(cbf == 3);
            if (cbf == 2)
            {
                J(b, d, false);
                ab(b);
                // Mirroring moves components, so J and ab run again to place and size groups for
                // the mirrored positions.
                if (ccb)
                {
                    aI(b);
                    J(b, d, false);
                    ab(b);
                }
            }
            else if (cbf == 3)
            {
                J(b, d, true);
            }
        }

        private oz CreateGroupSize(YM group, oC childBounds, double width, double height, kJ graph)
        {
            // Starts from 1.5 times the packed width and height, so 40 by 20 becomes 60 by 30,
            // combines each with the child bounds through YM.M, adds insets u and d to the width
            // and m and o to the height, then applies any minimum size under wi.f, using Math.Max
            // for the height.
            double newWidth = width * 1.5;
            double newHeight = height * 1.5;
            if (childBounds != null)
            {
                newWidth = YM.M(newWidth, ((oz) childBounds).J, '`', 75);
                newHeight = YM.M(newHeight, childBounds.du, '\u0356', 893);
            }
            Yh insets = M(group, (zaldaNia.jalsaTro.Algorithms.Graph) graph);
            newWidth += insets.u + insets.d;
            newHeight += insets.m + insets.o;
            Yk sizeProvider = graph.py(wi.f);
            if (sizeProvider != null)
            {
                oz minimumSize = (oz) sizeProvider.s(group);
                if (minimumSize != null)
                {
                    newWidth = YM.M(newWidth, minimumSize.J, '\u008A', 161);
                    newHeight = Math.Max(newHeight, minimumSize.du);
                }
            }
            return new oz(newWidth, newHeight);
        }

        private oC aO(oM b)
        {
            // Returns null for a missing or empty list; otherwise folds every box's left, right,
            // top and bottom edges into one rectangle.
            if (b == null || b.o)
                return null;
            double minX = double.MaxValue;
            double maxX = double.MinValue;
            double minY = double.MaxValue;
            double maxY = double.MinValue;
            for (oh boxes = b.h(); boxes.D; boxes.h())
            {
                oC box = (oC) boxes.F;
                minX = dC.X(minX, box.b_, 985, 978);
                maxX = YM.M(maxX, box.b_ + ((oz) box).n, '\u01FA', 465);
                minY = dC.X(minY, box.U, 530, 537);
                maxY = YM.M(maxY, box.U + ((oz) box).U, '\u022B', 512);
            }
            return new oC(minX, minY, maxX - minX, maxY - minY);
        }

        private static oC Intersect(oC first, oC second)
        {
            // A null side sets no limit, so the other rectangle is returned; two nulls give null.
            if (first == null)
                return second;
            if (second == null)
                return first;

            double left = YM.M(first.b_, second.b_, '\u00FC', 215);
            double top = YM.M(first.U, second.U, '\u02A4', 655);
            double right = dC.X(first.b_ + ((oz) first).n, second.b_ + ((oz) second).n, 118, 125);
            double bottom = dC.X(first.U + ((oz) first).U, second.U + ((oz) second).U, 812, 807);

            return new oC(left, top, right - left, bottom - top);
        }

        private void ab(kJ b)
        {
            // Visits nodes in the order cbq.o(cbq.A) returns after s(), and refits only the cbp
            // nodes through q.
            YJ ordered = cbq.o(cbq.A);
            ((oM) ordered).s();
            for (Yg nodes = ordered.k(); nodes.D; nodes.h())
            {
                YM node = nodes.x;
                if (cbp.X(node))
                {
                    q(node, b);
                }
            }
        }

        private void q(YM group, kJ graph)
        {
            // Fits a group to all of its children: their bounding box, grown by the group's
            // insets, then widened evenly on both sides up to the minimum size.
            double minX = double.MaxValue;
            double maxX = double.MinValue;
            double minY = double.MaxValue;
            double maxY = double.MinValue;
            YJ children = cbq.k(group);
            // A group without children keeps its current box.
            if (children.j <= 0)
                return;
            for (Yg cursor = children.k(); cursor.D; cursor.h())
            {
                oC box = graph.Ui(cursor.x);
                minX = dC.X(minX, box.b_, 669, 662);
                maxX = YM.M(maxX, box.b_ + ((oz) box).n, '\u0211', 570);
                minY = dC.X(minY, box.U, 923, 912);
                maxY = YM.M(maxY, box.U + ((oz) box).U, '\u0199', 434);
            }
            Yk insetsProvider = graph.py(wi.N);
            if (insetsProvider != null)
            {
                Yh insets = YR.tF(insetsProvider.s(group));
                if (insets != null)
                {
                    minX -= insets.u;
                    maxX += insets.d;
                    minY -= insets.m;
                    maxY += insets.o;
                }
            }
            Yk sizeProvider = graph.py(wi.f);
            if (sizeProvider != null)
            {
                oz minimumSize = (oz) sizeProvider.s(group);
                if (minimumSize != null)
                {
                    // Example: children spanning x 0 to 40 with a minimum width of 60 give
                    // extraWidth 20, so the box becomes -10 to 50; a zero or negative extra leaves
                    // that side as it is.
                    double extraWidth = minimumSize.J - maxX + minX;
                    double extraHeight = minimumSize.du - maxY + minY;
                    if (extraWidth > 0.0)
                    {
                        minX -= extraWidth * 0.5;
                        maxX += extraWidth * 0.5;
                    }
                    if (extraHeight > 0.0)
                    {
                        minY -= extraHeight * 0.5;
                        maxY += extraHeight * 0.5;
                    }
                }
            }
            // Size is set with graph.U before the location is set with graph.f.
            graph.U(group, maxX - minX, maxY - minY);
            graph.f(group, minX, minY);
        }

        private bool FitGroupBounds(YM group, kJ graph, YB included)
        {
            double minX = double.MaxValue;
            double maxX = double.MinValue;
            double minY = double.MaxValue;
            double maxY = double.MinValue;
            // Only children in included, or children that pass cbq.u and are not in cbp, count
            // toward the extent.
            for (Yg cursor = cbq.k(group).k(); cursor.D; cursor.h())
            {
                YM child = cursor.x;
                if (included.X(child) || (cbq.u(child) && !cbp.X(child)))
                {
                    oC box = graph.Ui(child);
                    minX = dC.X(minX, box.b_, 311, 316);
                    maxX = YM.M(maxX, box.b_ + ((oz) box).n, '\u00CA', 225);
                    minY = dC.X(minY, box.U, 182, 189);
                    maxY = YM.M(maxY, box.U + ((oz) box).U, '\u0144', 367);
                }
            }
            Yk insetsProvider = graph.py(wi.N);
            if (insetsProvider != null)
            {
                Yh insets = YR.tF(insetsProvider.s(group));
                if (insets != null)
                {
                    minX -= insets.u;
                    maxX += insets.d;
                    minY -= insets.m;
                    maxY += insets.o;
                }
            }
            // The old box is read before the write so the return value shows whether the group
            // actually changed.
            oC oldBox = graph.Ui(group);
            minX = dC.X(minX, oldBox.m, 948, 959);
            minY = dC.X(minY, oldBox.y, 200, 195);
            maxX = YM.M(maxX, oldBox.m + ((oz) oldBox).J, '\u0122', 265);
            maxY = YM.M(maxY, oldBox.y + oldBox.du, '\u010B', 288);
            graph.U(group, maxX - minX, maxY - minY);
            graph.f(group, minX, minY);
            return !graph.Ui(group).Equals(oldBox);
        }

        private Yh M(YM b, zaldaNia.jalsaTro.Algorithms.Graph d)
        {
            // Insets come from the wi.N provider, converted by YR.tF, when one is registered and
            // yields a value for b; otherwise the shared zero insets ccg are returned.
            Yk insetsProvider = d.py(wi.N);
            if (insetsProvider != null)
            {
                Yh insets = YR.tF(insetsProvider.s(b));
                if (insets != null)
                    return insets;
            }
            return ccg;
        }

        private oMQ CreateRoutingArea(YJ component, kJ graph, YB included, oC bounds)
        {
            // The area follows the component's first node: its parent's box, shrunk by the
            // parent's insets, becomes the bounding rectangle p. For example, a parent box (0, 0,
            // 200, 100) with insets of 10 on each side gives (10, 10, 180, 80).
            var result = new oMQ();
            var firstNode = component.v();
            var parent = cbq.n(firstNode);
            if (parent != null)
            {
                var parentBox = graph.Ui(parent);
                var parentInsets = M(parent, (zaldaNia.jalsaTro.Algorithms.Graph) graph);
                result.p = new oC(parentBox.m + parentInsets.u,
                                  parentBox.y + parentInsets.m,
                                  ((oz) parentBox).J - parentInsets.u - parentInsets.d,
                                  parentBox.du - parentInsets.m - parentInsets.o);
                // Obstacles from cbd are collected when the parent is outside cbp and W is set, or
                // whenever cbs.i() is true; without a parent, w keeps the value oMQ starts with.
                result.w = !cbp.X(parent) && cbc || cbs.i();
            }
            if (bounds != null)
                result.p = Intersect(result.p, bounds);

            if (result.w)
            {
                var firstBox = graph.Ui(firstNode);
                for (var nodeEnum = cbd.k(); nodeEnum.D; nodeEnum.h())
                {
                    var node = nodeEnum.x;
                    var nodeBox = graph.Ui(node);
                    // Skips the parent and any node whose box pX relates to the first node's box
                    // in either direction; each kept box grows by cbw on every side, so a 30 by 20
                    // box at (10, 10) with cbw 15 becomes 60 by 50 at (-5, -5).
                    if ((object) node != parent && !nodeBox.pX(firstBox) && !firstBox.pX(nodeBox))
                    {
                        var itemBox = new oC(nodeBox.m - cbw, nodeBox.y - cbw,
                                             ((oz) nodeBox).n + 2*cbw, ((oz) nodeBox).U + 2*cbw);
                        result.M.Add(itemBox);
                    }
                }
            }

            // Children of the parent that pass cbq.u and are either in included or outside cbp
            // become obstacles with the same cbw margin.
            for (var childEnum = cbq.k(parent).k(); childEnum.D; childEnum.h())
            {
                var node = childEnum.x;
                if (cbq.u(node) && (included.X(node) || !cbp.X(node)))
                {
                    var nodeBox = graph.Ui(node);
                    var itemBox = new oC(nodeBox.m - cbw,
                                         nodeBox.y - cbw,
                                         ((oz) nodeBox).n + 2*cbw,
                                         ((oz) nodeBox).U + 2*cbw);
                    result.M.Add(itemBox);
                }
            }

            // The u result for the first node, when there is one, narrows the area further.
            oC groupBounds = u(graph, firstNode);
            if (groupBounds != null)
                result.p = Intersect(result.p, groupBounds);
            // ccf is asked only when no rectangle exists yet; since result.p is null there,
            // Intersect returns bounds2 itself, and it is kept only if both its dimensions are
            // positive.
            if (ccf != null && result.p == null)
            {
                var bounds2 = ccf.M(firstNode, graph, included);
                if (bounds2 != null)
                {
                    var validBounds = Intersect(result.p, bounds2);
                    if (((oz) validBounds).J > 0 && validBounds.du > 0)
                        result.p = validBounds;
                }
            }
            return result;
        }

        private oz J(kJ b, YM d)
        {
            // Climbs past every ancestor marked in cbp and returns the box of the first unmarked
            // one; 0 by 0 when the climb runs out.
            YM ancestor = cbq.n(d);
            while (ancestor != null && cbp.X(ancestor))
                ancestor = cbq.n(ancestor);
            if (ancestor != null)
                return b.Ui(ancestor);
            return new oz(0.0, 0.0);
        }

        private double au(Jt b)
        {
            // For v values 2 and 3 returns F - V, the difference of the fields copied in wV;
            // otherwise F alone.
            if (S == 2 || S == 3)
                return b.F - b.V;
            return b.F;
        }

        private double aS(Jd b)
        {
            // For v values 1 and 2 returns u - A; otherwise u alone.
            return S == 2 || S == 1 ? b.u - b.A : b.u;
        }

        private bool UpdateGroupBox(kJ graph, YM group, bool initial, YB included)
        {
            // Gap between packed items; the default cbw of 15 gives 20.
            double spacing = 5 + cbw;
            oM boxes = new oM();
            // The limit combines the box from J with the u size for this group when u yields one.
            oz minimum = J(graph, group);
            oz groupSize = u(graph, group);
            oz limit;
            if (groupSize != null)
                limit = new oz(dC.X(minimum.J, groupSize.J, 200, 195),
                               dC.X(minimum.du, groupSize.du, 39, 44));
            else
                limit = minimum;
            double width = 0.0;
            double height = 0.0;
            for (Yg children = cbq.k(group).k(); children.D; children.h())
            {
                YM child = children.x;
                if (!included.X(child))
                    continue;
                boxes.Add(graph.Ui(child));
                // Greedy packing: an item is stacked, growing height, when the U room left after
                // it exceeds the n room left after it; otherwise it goes beside, growing width.
                // Example: limit U 100, n 50, empty start, item 20 by 20: 80 > 30, so it is
                // stacked and height becomes 20 + spacing.
                if (limit.U - (height + graph.UU(child)) > limit.n - (width + graph.Un(child)))
                {
                    height += graph.UU(child) + spacing;
                    width = YM.M(width, graph.Un(child), '\u02D0', 763);
                }
                else
                {
                    height = YM.M(height, graph.UU(child), '\u01B7', 412);
                    width += graph.Un(child) + spacing;
                }
            }
            // Members listed in cbk for this group are packed too: those whose first node passes
            // cbq.u use the size stored in cbb and add their box from a, grown by insets; the
            // others use their extent from OC.
            oM members = (oM) cbk.s(group);
            if (members != null)
            {
                for (oh cursor = members.h(); cursor.D; cursor.h())
                {
                    YJ member = (YJ) cursor.F;
                    YM first = member.v();
                    if (cbq.u(first))
                    {
                        // Relies on cbb already holding a size for this first node.
                        oz size = (oz) cbb.s(first);
                        if (limit.U - (height + size.U) > limit.n - (width + size.n))
                        {
                            height += size.U + spacing;
                            width = YM.M(width, size.n, '\u021A', 561);
                        }
                        else
                        {
                            height = YM.M(height, size.U, '`', 75);
                            width += size.n + spacing;
                        }
                        oC box = (oC) a.s(first);
                        if (box != null)
                        {
                            Yh insets = M(first, (zaldaNia.jalsaTro.Algorithms.Graph) graph);
                            boxes.Add(new oC(box.m - insets.u,
                                             box.y - insets.m,
                                             ((oz) box).J + insets.u + insets.d,
                                             box.du + insets.m + insets.o));
                        }
                    }
                    else
                    {
                        ol extent = OC(graph, member);
                        if (limit.U - (height + extent.d) > limit.n - (width + extent.l))
                        {
                            height += extent.d + spacing;
                            width = YM.M(width, extent.l, '?', 20);
                        }
                        else
                        {
                            height = YM.M(height, extent.d, 'a', 74);
                            width += extent.l + spacing;
                        }
                    }
                }
            }
            oC childBounds = aO(boxes);
            // The child bounds are stored in a, where an enclosing group's pass reads them.
            a.s(group, childBounds);
            // On the initial pass, or for a group without children, the group's current box is
            // recorded and reported as unchanged.
            if (initial || cbq.k(group).j <= 0)
            {
                cbb.s(group, graph.Ui(group));
                return false;
            }

            var existingBox = (oz) cbb.s(group);
            var newBox = CreateGroupSize(group, childBounds, width, height, graph);
            cbb.s(group, newBox);
            if (existingBox == null)
                return false;
            // True when AJ.a reports that the old and new sizes differ; the first size computed
            // after the maps are reset counts as unchanged.
            return !AJ.a<object, object>(existingBox, newBox, 222, 252);
        }

        private void UpdateGroupBoxes(kJ b, bool d, YB e)
        {
            // Both maps are rebuilt on each call, then every cbp node is updated in the order
            // cbq.o(cbq.A) returns after s(); the results of UpdateGroupBox are ignored here.
            cbb = Ek.u();
            a = Ek.u();
            YJ ordered = cbq.o(cbq.A);
            ((oM) ordered).s();
            for (Yg nodes = ordered.k(); nodes.D; nodes.h())
            {
                YM node = nodes.x;
                if (cbp.X(node))
                    UpdateGroupBox(b, node, d, e);
            }
        }

        private void aI(kJ b)
        {
            // Tries the mirror images of each component in G and keeps the cheapest according to
            // Oa. States: 0 original, 1 flipped in x, 2 flipped in both, 3 flipped in y only. With
            // cbt set, only state 1 is tried and then undone.
            for (int index = 0; index < G.Length; index++)
            {
                YJ component = G[index];
                double best = Oa(b, component);
                sbyte bestMirror = 0;
                Mirror(b, component, true);
                double cost = Oa(b, component);
                if (cost < best)
                {
                    best = cost;
                    bestMirror = 1;
                }
                if (cbt)
                {
                    // A second x flip restores the original.
                    Mirror(b, component, true);
                }
                else
                {
                    Mirror(b, component, false);
                    cost = Oa(b, component);
                    if (cost < best)
                    {
                        best = cost;
                        bestMirror = 2;
                    }
                    // Another x flip on top of both flips leaves only the y flip.
                    Mirror(b, component, true);
                    cost = Oa(b, component);
                    if (cost < best)
                    {
                        best = cost;
                        bestMirror = 3;
                    }
                    // Undoing the y flip returns the component to its original state before the
                    // best state is applied.
                    Mirror(b, component, false);
                }
                // Example: case 3 applies x, y, x, which nets a single y flip.
                switch (bestMirror)
                {
                    case 1:
                        Mirror(b, component, true);
                        break;
                    case 2:
                        Mirror(b, component, true);
                        Mirror(b, component, false);
                        break;
                    case 3:
                        Mirror(b, component, true);
                        Mirror(b, component, false);
                        Mirror(b, component, true);
                        break;
                }
            }
        }

        private void Mirror(kJ graph, YJ component, bool horizontally)
        {
            // Flips the nodes and every routed point of the component's edges from cbo, in x or in
            // y. wY.R gets the negated box.g and box.x before the flip and the plain values after,
            // so the flip happens about that point instead of the origin. Example: x 12 with box.g
            // 10 becomes 2, then -2, then 8.
            Yi edges = (Yi) cbo.wp(component);
            ol box = wY.z(graph, component.k());
            double dx = 0.0 - box.g;
            double dy = 0.0 - box.x;
            wY.R(graph, component.k(), dx, dy);
            if (horizontally)
            {
                for (Yg nodes = component.k(); nodes.D; nodes.h())
                {
                    YM node = nodes.x;
                    graph.n(node, -graph.n(node), graph.P(node));
                }
                for (Yf cursor = edges.k(); cursor.D; cursor.h())
                {
                    YE edge = cursor.p;
                    Yx path = graph.UQ(edge);
                    Yt points = new Yt();
                    for (Yo bends = path.k(); bends.D; bends.h())
                    {
                        of point = bends.w;
                        points.Add(new of(-point.F, point.a_));
                    }
                    // Bends are rebuilt into a new path, and the source and target points are
                    // negated the same way, so the whole edge flips together.
                    graph.I(edge, new Yx((YA) points));
                    of source = graph.Uj(edge);
                    graph.E(edge, new of(-source.F, source.a_));
                    of target = graph.UP(edge);
                    graph.B(edge, new of(-target.F, target.a_));
                }
            }
            else
            {
                for (Yg nodes = component.k(); nodes.D; nodes.h())
                {
                    YM node = nodes.x;
                    graph.n(node, graph.n(node), -graph.P(node));
                }
                for (Yf cursor = edges.k(); cursor.D; cursor.h())
                {
                    YE edge = cursor.p;
                    Yx path = graph.UQ(edge);
                    Yt points = new Yt();
                    for (Yo bends = path.k(); bends.D; bends.h())
                    {
                        of point = bends.w;
                        points.Add(new of(point.F, -point.a_));
                    }
                    graph.I(edge, new Yx((YA) points));
                    of source = graph.Uj(edge);
                    graph.E(edge, new of(source.F, -source.a_));
                    of target = graph.UP(edge);
                    graph.B(edge, new of(target.F, -target.a_));
                }
            }
            wY.R(graph, component.k(), box.g, box.x);
        }

        private void aq(YB b)
        {
            // Marks in b every group in the ordered list that has a child in caz or a child
            // already marked; because b grows during the pass, a group marked earlier can cause a
            // later group that contains it to be marked.
            YB fixedNodes = Ek.u();
            for (var nodeEnum = caz.k(); nodeEnum.D; nodeEnum.h())
            {
                fixedNodes.X(nodeEnum.x, true);
            }
            YJ ordered = cbq.o(cbq.A);
            ((oM) ordered).s();
            for (var outerNodeEnum = ordered.k(); outerNodeEnum.D; outerNodeEnum.h())
            {
                var group = outerNodeEnum.x;
                if (!cbq.u(group))
                {
                    continue;
                }
                for (var innerNodeEnum = cbq.k(group).k(); innerNodeEnum.D; innerNodeEnum.h())
                {
                    var node = innerNodeEnum.x;
                    if (fixedNodes.X(node) || b.X(node))
                    {
                        b.X(group, true);
                        break;
                    }
                }
            }
        }

        private zaldaNia.jalsaTro.Algorithms.Graph R(kJ b, YB d, YJ e)
        {
            // Builds the precedence graph for the component order: each node passing cbq.u gets a
            // start and an end node, plus one shared source and one shared sink, and d maps graph
            // nodes to their start nodes.
            zaldaNia.jalsaTro.Algorithms.Graph constraints = new zaldaNia.jalsaTro.Algorithms.Graph();
            YB groupEnds = Ek.u();
            cbd = new YJ();
            for (var nodeEnum = b.wo(); nodeEnum.D; nodeEnum.h())
            {
                var node = nodeEnum.x;
                if (!cbq.u(node))
                {
                    continue;
                }
                var start = constraints.Y();
                d.s(node, start);
                // Start nodes of cbp groups stay out of e and cbd; every end node goes into e.
                if (!cbp.X(node))
                {
                    e.Add(start);
                    cbd.Add(node);
                }
                var end = constraints.Y();
                e.Add(end);
                groupEnds.s(node, end);
            }
            YM source = constraints.Y();
            e.Add(source);
            YM sink = constraints.Y();
            e.Add(sink);
            // Each component's first node is ordered after its parent's start, or after the source
            // when there is no parent; a first node without its own start node gets a fresh one.
            for (int index = 0; index < G.Length; index++)
            {
                YM first = G[index].v();
                YM parent = cbq.n(first);
                YM from = parent != null ? (YM) d.s(parent) : source;
                YM to;
                if (cbq.u(first))
                {
                    to = (YM) d.s(first);
                }
                else
                {
                    to = constraints.Y();
                    d.s(first, to);
                }
                constraints.F(from, to);
            }
            // With W or cbs.i(), each cbd node must precede its nearest unmarked ancestor, and so
            // must the members in cbk; nested cbp groups are expanded by appending their member
            // lists to the worklist.
            if (cbc || cbs.i())
            {
                for (var nodeEnum = cbd.k(); nodeEnum.D; nodeEnum.h())
                {
                    YM node = nodeEnum.x;
                    YM nodeStart = (YM) d.s(node);
                    YM parent = cbq.n(node);
                    while (parent != null && cbp.X(parent))
                        parent = cbq.n(parent);
                    YM parentStart = parent != null ? (YM) d.s(parent) : source;
                    constraints.F(nodeStart, parentStart);
                    oM members = (oM) cbk.s(node);
                    if (members == null)
                        continue;
                    while (!members.o)
                    {
                        YJ member = (YJ) members.o();
                        YM memberFirst = member.v();
                        YM memberStart = (YM) d.s(memberFirst);
                        constraints.F(memberStart, parentStart);
                        if (cbp.X(memberFirst) && cbk.s(memberFirst) != null)
                            members.U((YC) (oM) cbk.s(memberFirst));
                    }
                }
            }
            YB marked = Ek.u();
            aq(marked);
            // Components that aq marked go before their parent's end, the rest after it;
            // components without a parent use the sink.
            for (int index = 0; index < G.Length; index++)
            {
                YM first = G[index].v();
                YM firstNode = (YM) d.s(first);
                YM parent = cbq.n(first);
                YM parentEnd = parent != null ? (YM) groupEnds.s(parent) : sink;
                if (marked.X(first))
                    constraints.F(firstNode, parentEnd);
                else
                    constraints.F(parentEnd, firstNode);
            }
            // If Rh.T reports true for the built graph, an exception is thrown; aKR, which aKa
            // uses to sort, makes the same check.
            if (Rh.T(constraints))
            {
                throw new Exception("constraint graph is cyclic!");
            }
            return constraints;
        }

        private void av(kJ b)
        {
            // Orders G by repeatedly taking the lowest-priority component from aKa; placing a
            // component lowers the priority of its unplaced neighbors.
            YB nodeMap = Ek.u();
            YJ constraintNodes = new YJ();
            zaldaNia.jalsaTro.Algorithms.Graph constraints = R(b, nodeMap, constraintNodes);
            aKa queue = new aKa(b, constraints, nodeMap, constraintNodes);
            int count = G.Length;
            for (int index = 0; index < count; index++)
            {
                YJ component = G[index];
                string id = (string) cbi.s(component.v());
                YJ neighbors = (YJ) cbj.wp(id);
                // The starting priority uses the neighbor list stored under the component's id in
                // cbj.
                int priority = Priority(component.v(), b, neighbors);
                queue.pf(component.v(), priority);
            }
            Yt placed = new Yt();
            YJ[] ordered = new YJ[count];
            int position = 0;
            while (!queue.Empty)
            {
                YM first = queue.wE();
                YJ component = (YJ) cbl.wp(first);
                ordered[position] = component;
                position++;
                string id = (string) cbi.s(first);
                placed.Add(id);
                for (Yg nodes = component.k(); nodes.D; nodes.h())
                {
                    YM node = nodes.x;
                    for (Yf edges = node.Wt(); edges.D; edges.h())
                    {
                        YE edge = edges.p;
                        YM opposite = edge.P(node);
                        string otherId = (string) cbi.s(opposite);
                        YJ other = (YJ) cbl.wp(opposite);
                        // Neighbors with the id cbg, ones already placed, and ones no longer
                        // queued are skipped.
                        if (pn.j<string, string>(otherId, cbg, 930, 951))
                            continue;
                        if (placed.Contains(otherId))
                            continue;
                        if (!queue.Ar(other.v()))
                            continue;
                        YJ otherNeighbors = (YJ) cbj.wp(otherId);
                        // The touching node and edge go into the neighbor's lists, so its priority
                        // drops by one for each connecting edge.
                        otherNeighbors.Add(node);
                        Yi otherEdges = (Yi) O.wp(otherId);
                        otherEdges.Add(edge);
                        int priority = Priority(other.v(), b, otherNeighbors);
                        queue.pj(other.v(), priority);
                    }
                }
            }
            // G now holds the components in the order they left the queue.
            G = ordered;
        }

        private int Priority(YM node, kJ graph, YJ neighbors)
        {
            // The factor is 1 without ccf and ccf.ac(node) + 2 with it. Example: factor 1, graph.g
            // 50 and 3 neighbors give 47; a fourth neighbor gives 46, which aKa.Min prefers.
            int factor = ccf != null ? ccf.ac(node) + 2 : 1;
            return factor * graph.g - neighbors.j;
        }

        private of L(double b, double d, ol e, oC f)
        {
            // Shrinks f by half the extent e on each side, then moves the point to the nearest
            // point of that rectangle when rectangle.n rejects it. Example: f (0, 0, 100, 100) and
            // extent 20 by 10 give (10, 5, 80, 90), and (-5, 50) becomes (10, 50).
            oC rectangle = new oC(f.b_ + e.l/2.0, f.U + e.d/2.0, ((oz) f).n - e.l, ((oz) f).U - e.d);
            double left = rectangle.b_;
            double top = rectangle.U;
            double width = ((oz) rectangle).n;
            double height = ((oz) rectangle).U;
            if (!rectangle.n(b, d))
            {
                if (b <= left)
                {
                    if (d <= top)
                    {
                        b = left;
                        d = top;
                    }
                    else if (d <= top + height)
                    {
                        b = left;
                    }
                    else
                    {
                        b = left;
                        d = top + height;
                    }
                }
                else if (b <= left + width)
                {
                    if (d <= top)
                    {
                        d = top;
                    }
                    else if (d > top + height)
                    {
                        d = top + height;
                    }
                }
                else if (d <= top)
                {
                    b = left + width;
                    d = top;
                }
                else if (d <= top + height)
                {
                    b = left + width;
                }
                else
                {
                    b = left + width;
                    d = top + height;
                }
            }
            return new of(b, d);
        }

        private static YJ o(kJ b, YJ d, YB e)
        {
            YJ result = new YJ();
            // Collects the nodes in e from the layers that lA.F returns for d, starting at index
            // 1.
            YJ[] layers = lA.F((zaldaNia.jalsaTro.Algorithms.Graph) b, d);
            for (int index = 1; index < layers.Length && result.o; index++)
            {
                for (Yg nodes = layers[index].k(); nodes.D; nodes.h())
                {
                    YM node = nodes.x;
                    if (e.X(node))
                    {
                        result.Add(node);
                    }
                }
            }
            return result;
        }

        private of CalculatePosition(kJ graph, YJ obstacles, YB included, YJ component, oMQ area, bool fromNeighbors, YB marked)
        {
            // Picks a target center for a component and, depending on cbt and C, routes it there
            // with oMx or oMA, storing the path in cbm.
            string componentId = (string) cbi.s(component.v());
            YJ neighbors = (YJ) cbj.wp(componentId);
            ol box = OC(graph, component);
            of center = new of(box.g, box.x);
            double posX = 0.0;
            double posY = 0.0;
            if (fromNeighbors)
            {
                // Placed neighbors decide the target: a cbp first node takes their average
                // position, e.g. (0, 0) and (10, 20) give (5, 10), while other components use M
                // with the edges stored under their id in O.
                if (neighbors.j > 0)
                {
                    if (cbp.X(component.v()))
                    {
                        for (Yg nodes = neighbors.k(); nodes.D; nodes.h())
                        {
                            YM node = nodes.x;
                            posX += graph.n(node);
                            posY += graph.P(node);
                        }
                        posX /= neighbors.j;
                        posY /= neighbors.j;
                    }
                    else
                    {
                        Yi edges = (Yi) O.wp(componentId);
                        of point = M(component, edges, center, graph);
                        posX = point.F;
                        posY = point.a_;
                    }
                }
                else
                {
                    // Without neighbors the average of the candidates from o is used, else the
                    // last position cbz, else (0, 0).
                    YJ candidates = o(graph, component, included);
                    if (!candidates.o)
                    {
                        for (Yg nodes = candidates.k(); nodes.D; nodes.h())
                        {
                            YM node = nodes.x;
                            posX += graph.n(node);
                            posY += graph.P(node);
                        }
                        posX /= candidates.j;
                        posY /= candidates.j;
                    }
                    else
                    {
                        posX = cbz != null ? cbz.A : 0.0;
                        posY = cbz != null ? cbz.t : 0.0;
                    }
                }
            }
            else
            {
                // Without fromNeighbors the target is the component's current center.
                posX = box.g;
                posY = box.x;
            }
            // The target is clamped with L into the area rectangle, shrunk by the component's
            // extent.
            if (area != null && area.p != null)
            {
                of clamped = L(posX, posY, box, area.p);
                posX = clamped.F;
                posY = clamped.a_;
            }
            if (cbt)
            {
                oMx router = new oMx();
                router.a(cbv);
                oMh path = router.n(graph, component, obstacles, included, cbn, new of(posX, posY), C, area, cbp, marked);
                cbm.N(component, path);
                if (path.j > 0)
                {
                    // The y of the last segment's end point replaces posY, kept between the area
                    // top plus box.d/2 and the area bottom minus box.d/2; an area at y 0 with
                    // height 100 and box.d 20 keeps posY within 10 to 90.
                    ox segment = (ox) ((YC) path).w().t();
                    if (segment != null)
                    {
                        posY = segment.d.a_;
                        if (area != null && area.p != null)
                        {
                            double minY = area.p.y + box.d / 2.0;
                            double maxY = area.p.y + area.p.du - box.d / 2.0;
                            if (minY > posY)
                            {
                                posY = minY;
                            }
                            else if (maxY < posY)
                            {
                                posY = maxY;
                            }
                        }
                    }
                }
            }
            else if (C)
            {
                oMA placer = new oMA();
                of endPoint = new of(posX, posY);
                oMx.axU region;
                if (area != null && area.p != null)
                    region = new oMx.axU(area.p.b_, area.p.U, ((oz) area.p).n, ((oz) area.p).U, endPoint);
                else
                    region = new oMx.axU(-10000.0, -10000.0, 30000.0, 30000.0, endPoint);
                oMh path = placer.Y(graph, obstacles, component, region, endPoint, false);
                cbm.N(component, path);
            }
            // Remembered as the fallback target for the next component that has no neighbors and
            // no candidates.
            cbz = new of(posX, posY);
            return cbz;
        }

        protected virtual void Or(kJ b, Yi d)
        {
            OY(b, d.k());
        }

        protected virtual void Op(kJ b, Yi d)
        {
            OY(b, d.k());
        }

        private void OY(kJ b, Yf d)
        {
            // Selects the given edges, registers the selection under key U for the router, and
            // afterwards restores whatever provider held U before.
            Yw selection = b.wu();
            for (; d.D; d.h())
            {
                selection.X(d.p, true);
            }
            object key = U;
            Yk previous = b.py(key);
            b.u(key, (Yk) selection);
            // A stage set through m runs as given; otherwise X picks the routing call, and any X
            // outside 0 to 4 routes nothing.
            if (cby)
                am(b);
            else if (X == 0 || X == 4)
                Oh(b, selection);
            else if (X == 1)
                aH(b);
            else if (X == 2)
                Ox(b, selection);
            else if (X == 3)
                Og(b, selection);
            b.cn(key);
            if (previous != null)
                b.u(key, previous);
            // The temporary selection is handed back to b once routing is done.
            b.ch(selection);
        }

        private static bool Ot(kJ b, Yk d)
        {
            // An edge counts as regular when, in each segment, the dC.w value of V or of D is at
            // most 0.001, or the dC.w of their difference is; a path whose Xj() is 2 counts as
            // straight.
            int edgeCount = 0;
            int regularCount = 0;
            int straightCount = 0;
            for (Yf edges = b.wF(); edges.D; edges.h())
            {
                YE edge = edges.p;
                if (d != null && !d.X(edge))
                {
                    continue;
                }
                edgeCount++;
                Yx path = b.Uy(edge);
                if (path.Xj() == 2)
                {
                    straightCount++;
                }
                bool regular = true;
                for (oQ segments = path.Xa(); segments.D; segments.h())
                {
                    ox segment = segments.Y;
                    double dx = dC.w(segment.V, 701, 694);
                    double dy = dC.w(segment.D, 86, 93);
                    if (dx > 0.001 && dy > 0.001 && dC.w(dx - dy, 275, 280) > 0.001)
                    {
                        regular = false;
                        break;
                    }
                }
                if (regular)
                {
                    regularCount++;
                }
            }
            // All edges regular gives true, also when no edge passes d; otherwise false when the
            // regular edges do not outnumber the straight ones, else true only above half.
            // Example: 10 edges, 6 regular, 3 straight gives true; 6 regular and 6 straight gives
            // false.
            if (regularCount == edgeCount)
            {
                return true;
            }
            if (regularCount <= straightCount)
            {
                return false;
            }
            return regularCount > 0.5*edgeCount;
        }

        private void Ox(kJ b, Yw d)
        {
            // Mode 2 picks a router for this call only: Bf when wY.n accepts the filtered graph or
            // Ot finds enough regular edges, with Bf.m set only in the Ot case, and aKG otherwise;
            // cbx returns to its previous value afterwards.
            EC previousRouter = cbx;
            Yk partialNodes = b.py(c);
            Yk partialEdges = b.py(cav);
            Yk filter = new aKM(partialNodes, partialEdges);
            bool flag = wY.n(b, filter);
            if (flag || Ot(b, filter))
            {
                Bf router = new Bf
                                {
                                    p = U,
                                    m = !flag
                                };
                cbx = router;
                Oh(b, d);
            }
            else
            {
                aKG router = new aKG
                                 {
                                     p = U
                                 };
                cbx = router;
                aH(b);
            }
            cbx = previousRouter;
        }

        private void am(kJ b)
        {
            // Runs cbx after aC; with cby set, aC leaves it untouched.
            aC(cbx);
            cbx.wV(b);
        }

        private void aH(kJ b)
        {
            // Same steps as am, reached in mode 1 and from Ox for aKG.
            aC(cbx);
            cbx.wV(b);
        }

        private void Og(kJ b, Yk d)
        {
            // Mode 3 also registers the selection under Ji.age while cbx runs, then restores the
            // previous provider.
            Yk previous = b.py(Ji.age);
            b.u(Ji.age, d);
            aC(cbx);
            cbx.wV(b);
            b.cn(Ji.age);

            if (previous != null)
                b.u(Ji.age, previous);
        }

        protected virtual void aC(EC b)
        {
            // Only stages that Xq or Ox created are tuned; a stage set through m is used
            // unchanged.
            if (cby)
                return;
            if (b is Bf)
            {
                Bf router = (Bf) b;
                router.t = 4.0;
                // Modes 0 and 4 differ only in this flag.
                router.m = X == 4;
                Bw settings = router.F;
                settings.F = 5.0;
                // The setting follows cbt.
                settings.A = cbt ? wC.U : wC.n;
            }
        }

        private ol OC(kJ b, YJ d)
        {
            // Extent of the component's nodes from wY.z; CalculatePosition reads its g and x as
            // the center.
            return wY.z(b, d.k());
        }

        private void Ov(kJ b, Eg d)
        {
            // For each node that passes cbq.u, hands to d every edge with a non-null j from
            // cbq.ff, cbq.fx and the node's own Wt edges.
            for (Yg nodes = b.wo(); nodes.D; nodes.h())
            {
                YM node = nodes.x;
                if (!cbq.u(node))
                {
                    continue;
                }
                for (Yf edges = cbq.ff(node).k(); edges.D; edges.h())
                {
                    YE edge = edges.p;
                    if (edge.j != null)
                        d.wj(edge);
                }
                for (Yf edges = cbq.fx(node).k(); edges.D; edges.h())
                {
                    YE edge = edges.p;
                    if (edge.j != null)
                        d.wj(edge);
                }
                for (Yf edges = node.Wt(); edges.D; edges.h())
                {
                    YE edge = edges.p;
                    if (edge.j != null)
                        d.wj(edge);
                }
            }
        }

        private void Oq(kJ b, of d)
        {
            // Moves all nodes by the anchor's drift so the anchor ends where XH found it; there is
            // no shift when there is no anchor or it did not move.
            if (cbr != null && d != null)
            {
                of current = b.x(cbr);
                if (current.F != d.F || current.a_ != d.a_)
                {
                    double dx = -(current.F - d.F);
                    double dy = -(current.a_ - d.a_);
                    wY.R(b, b.wo(), dx, dy);
                }
            }
        }

        private static YJ[] OD(zaldaNia.jalsaTro.Algorithms.Graph b, YJ d)
        {
            // Groups d by level: RC.j writes levels into a temporary map, the nodes are sorted by
            // them, the levels are renumbered consecutively, and each number becomes one group.
            // Example: levels 2, 2, 5, 7 become 0, 0, 1, 2, giving three groups. Null or empty
            // input gives an empty array.
            if (d == null || d.o)
            {
                return new YJ[0];
            }
            YB levels = b.wx();
            RC.j(b, levels, false, 1, b.D, null);
            YM[] sorted = d.s();
            Ef.F((Array) sorted, Yv.o(levels));
            int currentLevel = levels.A(sorted[0]);
            int groupIndex = 0;
            for (int index = 0; index < sorted.Length; index++)
            {
                YM node = sorted[index];
                int level = levels.A(node);
                if (level != currentLevel)
                {
                    currentLevel = level;
                    groupIndex++;
                }
                levels.A(node, groupIndex);
            }
            YJ[] groups = new YJ[groupIndex + 1];
            for (int index = 0; index < groups.Length; index++)
            {
                groups[index] = new YJ();
            }
            for (int index = 0; index < sorted.Length; index++)
            {
                YM node = sorted[index];
                groups[levels.A(node)].Add(node);
            }
            // The temporary map from b.wx is released with b.cR.
            b.cR(levels);
            return groups;
        }

        /// <summary>
        /// Filter holding the partial node and edge providers; wV passes it to wY.F.
        /// </summary>
        private sealed class aFh : kA
        {
            private readonly Yk F;

            private readonly Yk j;

            public aFh(Yk b, Yk d)
            {
                F = b;
                j = d;
            }
        }

        internal sealed partial class aKR : IComparer
        {
            internal int[] F;

            /// <summary>
            /// Rejects a cyclic constraint graph, then fills F with one int per node through JA.n;
            /// aKa sorts its constraint nodes with this comparer.
            /// </summary>
            internal aKR(zaldaNia.jalsaTro.Algorithms.Graph b)
            {
                if (Rh.T(b))
                {
                    throw new Exception("Found cycle in constraint graph!");
                }
                F = new int[b.K];
                JA.n(b, F);
            }
        }

        private sealed class aFv : Jv
        {
            private readonly ooS F;

            /// <summary>
            /// b receives the wD callback, and d goes to the Jv base.
            /// </summary>
            public aFv(ooS b, ooS d) : base(d)
            {
                F = b;
            }

            protected internal override void wD(kJ b)
            {
                // Runs the partial layout inside the base stage's handling.
                F.XT(b);
            }
        }

        private sealed class aFo
        {
            private readonly object F;

            private readonly object j;

            private readonly ooS i;

            internal aFo(ooS b, object d, object e)
            {
                i = b;
                F = d;
                j = e;
            }

            /// <summary>
            /// Compares both held objects by AJ.a, with null matching only null, after checking
            /// that the Rf.Np.V and okS.m results for the two sides are the same reference.
            /// </summary>
            public override bool Equals(object b)
            {
                if ((object) this == b)
                {
                    return true;
                }
                if (b == null)
                {
                    return false;
                }
                if ((object) Rf.Np.V<object>(this, 138, 190) != (object) okS.m<object>(b, 788, '\u0359'))
                {
                    return false;
                }
                var other = (aFo) b;
                if (j == null)
                {
                    if (other.j != null)
                    {
                        return false;
                    }
                }
                else if (!AJ.a<object, object>(j, other.j, 208, 242))
                {
                    return false;
                }
                if (F == null)
                {
                    if (other.F != null)
                    {
                        return false;
                    }
                }
                else if (!AJ.a<object, object>(F, other.F, 604, 638))
                {
                    return false;
                }
                return true;
            }

            public override int GetHashCode()
            {
                int hash = F != null ? okC.F<object>(F, '\u0189', '\u0181') : 0;
                // Example: hashes 7 and 3 give 31 * 7 + 3 = 220; a null object contributes 0.
                hash = 31 * hash + (j != null ? okC.F<object>(j, '\u0132', '\u013A') : 0);
                return hash;
            }
        }

        internal sealed class aFB : kA
        {
            private YB m;

            private Yk n;

            private readonly ooS K;

            internal aFB(ooS b, YM d, Yk e)
            {
                K = b;
                n = e;
                m = Ek.u();
                // Records the nodes from K.cbq.o(d) up front so X can reject them with one lookup.
                for (var nodes = K.cbq.o(d).k(); nodes.D; nodes.h())
                {
                    var node = nodes.x;
                    m.X(node, true);
                }
            }

            public override bool X(object b)
            {
                // Accepts what n accepts unless the object is in that recorded set.
                return n.X(b) && !m.X(b);
            }
        }

        private sealed class aFZ : kA
        {
            private readonly YB G;

            private readonly ooS n;

            public aFZ(ooS b, YB d)
            {
                n = b;
                G = d;
            }

            public override bool X(object b)
            {
                // Accepts objects marked in G that do not pass cbq.u; b must be a YM for the cast.
                return G.X(b) && !n.cbq.u((YM) b);
            }
        }

        internal sealed class aKa : Jx
        {
            private kJ G;

            private zaldaNia.jalsaTro.Algorithms.Graph n;

            private YB m;

            private YB y;

            /// <summary>
            /// Priority queue over component first nodes, gated by the constraint graph: J holds
            /// queued nodes, m their priorities, y maps them to constraint nodes, and U lists
            /// constraint nodes sorted by aKR.
            /// </summary>
            internal aKa(kJ b, zaldaNia.jalsaTro.Algorithms.Graph d, YB e, YJ f)
            {
                G = b;
                n = d;
                y = e;
                J = new YJ();
                m = Ek.u();
                U = f;
                // Sorting f with aKR throws at once if the constraint graph is cyclic.
                f.Uj(new aKR(d));
            }

            public bool Empty
            {
                get
                {
                    return J.o;
                }
            }

            public bool Ar(YM b)
            {
                return J.Contains(b);
            }

            public void pf(YM b, int d)
            {
                J.Add(b);
                m.A(b, d);
            }

            public YM Min
            {
                get
                {
                    if (Empty)
                    {
                        return null;
                    }
                    // Constraint nodes whose U is 0 are removed from the list and passed to n.u
                    // before the choice is made.
                    for (Yg cursor = U.k(); cursor.D; cursor.h())
                    {
                        YM node = cursor.x;
                        if (node.U == 0)
                        {
                            U.RemoveAt(cursor);
                            n.u(node);
                        }
                    }
                    YM best = null;
                    int bestPriority = int.MaxValue;
                    double bestArea = 0.0;
                    for (Yg cursor = J.k(); cursor.D; cursor.h())
                    {
                        YM node = cursor.x;
                        double area = G.Un(node) * G.UU(node);
                        int priority = Ab(node);
                        YM constraintNode = (YM) y.s(node);
                        // A queued node whose constraint node still has a nonzero U is not
                        // eligible yet.
                        if (constraintNode != null && constraintNode.U != 0)
                        {
                            continue;
                        }
                        // The lowest priority wins, and a tie goes to the larger area: two nodes
                        // at priority 3 with areas 100 and 200 give the one with 200.
                        if (bestPriority > priority || (bestPriority == priority && area > bestArea))
                        {
                            bestPriority = priority;
                            best = node;
                            bestArea = area;
                        }
                    }
                    if (best == null)
                    {
                        // Thrown when every queued node is held back by its constraint node.
                        throw new Exception("Found no valid element!");
                    }
                    return best;
                }
            }

            public YM wE()
            {
                // Removes the chosen node from J and passes its constraint node to n.u.
                YM min = Min;
                J.Remove(min);
                YM constraintNode = (YM) y.s(min);
                n.u(constraintNode);
                return min;
            }

            public void pj(YM b, int d)
            {
                // Only the priority changes; the node stays in J.
                m.A(b, d);
            }

            public void wZ()
            {
                J.Clear();
                // Empties the queue and starts a fresh priority map.
                m = Ek.u();
            }

            public int Ab(YM b)
            {
                return m.A(b);
            }

            public void AU()
            {
                wZ();
            }
        }

        private sealed class aKM : kA
        {
            private readonly Yk j;

            private readonly Yk cch;

            /// <summary>
            /// Filter holding the partial node and edge providers, used by Ox for wY.n and Ot.
            /// </summary>
            public aKM(Yk b, Yk d)
            {
                j = b;
                cch = d;
            }
        }

        public class aKG : EC
        {
            internal object J;

            public virtual object p
            {
                get
                {
                    return J;
                }
                set
                {
                    // A null key is rejected with ArgumentException.
                    if (value == null)
                    {
                        throw new ArgumentException("null");
                    }
                    J = value;
                }
            }

            public virtual bool wt(kJ b)
            {
                // Accepts any graph.
                return true;
            }

            public virtual void wV(kJ b)
            {
                // With no selection registered under p every edge goes to wY.T; otherwise only the
                // selected edges do.
                Yk selection = b.py(p);
                for (Yf edges = b.wF(); edges.D; edges.h())
                {
                    YE edge = edges.p;
                    if (selection != null && !selection.X(edge))
                    {
                        continue;
                    }
                    wY.T(b, edge);
                }
            }

            public aKG()
            {
                J = global::K.wt.n;
            }
        }
    }
}
