/*
 * Holds two planarization handlers, an adapter that reads an edge cursor two items at a time, a
 * front end over FwP, and the node, edge and list types that code works on. FwX hands each graph
 * edge to its embedding and collects, in N, the edges its base class reports with keep false. Fwt
 * runs the FuQ test first and calls a fallback handler only when that test fails. Each Fur node
 * keeps its FuY edges in a Ful list built from FuB links that store two neighbours with no fixed
 * direction. Fus adds numbering, a FuV ring of Fuu segments, and yZ, which splices a segment's
 * edge list into the node's own list.
 */
namespace t {
    using Graph = zaldaNia.jalsaTro.Algorithms.Graph;
    internal sealed class FwX : aX, Fsl {
        private Graph graph;
        /// <summary>
        /// Walks the edge cursor from U until V turns false and passes each edge to the embedding's
        /// W through an FQh cast, so the embedding must also be an FQh or the cast throws
        /// InvalidCastException. After vi, U is called again and the edge then at the cursor goes
        /// through qa into d.
        /// </summary>
        public void MO(FBM embedding) {
            this.graph = embedding.k();
            this.PB(this.graph);
            rw.V(0, "  Create reversed edges ...");
            rF edgeCursor = this.graph.aD();
            edgeCursor.U();
            while (true) {
                if (!edgeCursor.V) {
                    break;
                }
                ((FQh) embedding).W((FZ) edgeCursor.J);
                edgeCursor.X();
            }
            embedding.vi();
            edgeCursor.U();
            embedding.d(embedding.qa(edgeCursor.J));
        }
        [System.Runtime.CompilerServices.SpecialName()]
        public rs g() {
            return this.N;
        }
        /// <summary>
        /// Overrides a base hook. An edge arriving with keep false is added to N, which g returns,
        /// and is passed to tg on the node's b. A kept edge changes neither.
        /// </summary>
        protected override void I(FZ edge, rB node, bool keep) {
            if (!keep) {
                this.N.Add(edge);
                node.b.tg(edge);
            }
        }
        public FwX() {
            this.N = new rs();
            this.graph = null;
        }
    }
    /// <summary>
    /// state records which path MO took: 0 before any call, 1 when the FuQ test accepted the
    /// embedding, and 2 after the embedding was handed to G. g reads this value to choose where its
    /// result comes from.
    /// </summary>
    internal sealed class Fwt : Fsl {
        internal Fsl G;
        private int state;
        private FuQ planarityTest;
        public Fwt(Fsl nonPlanarHandler) {
            this.G = null;
            // A null handler is rejected here, so MO always has a fallback to call.
            if (nonPlanarHandler == null) {
                throw new System.ArgumentException("You must specify a handler for non-planar graphs!");
            }
            this.G = nonPlanarHandler;
            this.planarityTest = new FuQ();
        }
        public void MO(FBM embedding) {
            // G runs only when lI returns false. Each MO call overwrites state, so g reflects only
            // the most recent embedding.
            if (this.planarityTest.lI(embedding)) {
                this.state = 1;
                return;
            }
            this.G.MO(embedding);
            this.state = 2;
        }
        [System.Runtime.CompilerServices.SpecialName()]
        public rs g() {
            // Calling g before MO throws. After MO, the result comes from the test's a if the test
            // passed, and from G.g otherwise.
            if (this.state == 0) {
                throw new System.Exception("Invalid Execution Order: call 'createPlanarization' first!");
            }
            if (this.state == 1) {
                return this.planarityTest.a();
            }
            return this.G.g();
        }
    }
    /// <summary>
    /// Wraps an rF cursor so that each Current is a two-element FZ array. valid copies the cursor's
    /// V as it was after the last move made through this wrapper.
    /// </summary>
    internal sealed class FwJ : Fsd {
        private rF cursor;
        private bool valid;
        public FwJ(rF edgeCursor) {
            this.cursor = edgeCursor;
            // The passed cursor is moved by r during construction, before the first read.
            this.cursor.r();
            this.valid = this.cursor.V;
        }
        /// <summary>
        /// Fills pair[0] from the item at the cursor, calls tU, fills pair[1] from the item then
        /// current, and finally calls tB. The array needs at least two slots and Ok must be true,
        /// otherwise this throws. Any slots past index 1 are left untouched.
        /// </summary>
        public void Mf(FZ[] pair) {
            if (pair == null) {
                throw new System.ArgumentException("Parameter == null");
            }
            if (pair.Length < 2) {
                throw new System.ArgumentException("Parameter Array Size < 2");
            }
            if (!this.valid) {
                throw new System.Exception("Cursor is not valid");
            }
            pair[0] = (FZ) this.cursor.J;
            this.cursor.tU();
            pair[1] = (FZ) this.cursor.J;
            this.cursor.tB();
        }
        /// <summary>
        /// Mf does not refresh this value. It keeps what the constructor or the last l, X, r or U
        /// call stored.
        /// </summary>
        public bool Ok {
            get {
                return this.valid;
            }
        }
        public void l() {
            this.cursor.l();
            this.valid = this.cursor.V;
        }
        public void X() {
            this.cursor.X();
            this.valid = this.cursor.V;
        }
        /// <summary>
        /// r and U move the underlying cursor and refresh valid, like l and X.
        /// </summary>
        public void r() {
            this.cursor.r();
            this.valid = this.cursor.V;
        }
        public void U() {
            this.cursor.U();
            this.valid = this.cursor.V;
        }
        public object Current {
            get {
                // Each read allocates a new array, so a caller may keep the returned pair.
                FZ[] pair = new FZ[2];
                this.Mf(pair);
                return pair;
            }
        }
        public int Size {
            get {
                return this.cursor.i;
            }
        }
    }
    /// <summary>
    /// Every method forwards to one member of the single FwP held in U, so all calls share that one
    /// instance.
    /// </summary>
    internal sealed class FuQ {
        internal FwP U;
        public FuQ() {
            this.U = new FwP();
        }
        public bool lI(Graph graph) {
            return this.U.lg(graph);
        }
        public bool lI(FBM embedding) {
            return this.U.lA(embedding);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        public rs a() {
            return this.U.h();
        }
        public bool m(FBM embedding) {
            return this.U.Gn(embedding);
        }
    }
    /// <summary>
    /// Stores a graph in Q and then runs the subclass hook sl. G assigns Q before calling sl, so
    /// the hook can already read Q.
    /// </summary>
    internal abstract class FuF {
        internal Graph Q;
        protected abstract void sl();
        internal abstract rN ld(rB node);
        internal abstract rN sX();
        internal FuF() {
        }
        internal FuF(Graph graph) {
            // This calls the virtual G, so a subclass's sl runs during base construction, before
            // that subclass's own constructor body.
            this.G(graph);
        }
        internal virtual void G(Graph graph) {
            this.Q = graph;
            this.sl();
        }
    }
    /// <summary>
    /// Node whose edges sit in the Ful list M. Only the two ends of M are addressed by side: 0
    /// means the first element, and any other value means the last.
    /// </summary>
    internal abstract class Fur {
        internal Ful M;
        internal abstract string sr();
        internal abstract int sJ();
        internal abstract Fus sB();
        internal Fur() {
            this.M = new Ful();
        }
        internal virtual string b() {
            return FQF.O(this.M, 743, 650);
        }
        internal virtual Ful V() {
            return this.M;
        }
        internal virtual FuY lO(FuY edge) {
            return this.M.lX(edge);
        }
        internal virtual FuY m() {
            return this.M.Wh();
        }
        internal virtual FuY G() {
            return this.M.WV();
        }
        internal virtual FuY W(int side) {
            if (side != 0) {
                return this.M.WV();
            }
            return this.M.Wh();
        }
        /// <summary>
        /// Reports which end of M holds edge, 0 for first and 1 for last. If M is empty, or its
        /// first and last elements are the same edge (WI false), defaultSide is returned without
        /// looking at edge. An edge at neither end throws.
        /// </summary>
        internal virtual int sU(FuY edge, int defaultSide) {
            if (!this.M.WI()) {
                return defaultSide;
            }
            if (this.M.Wh() == edge) {
                return 0;
            }
            if (this.M.WV() == edge) {
                return 1;
            }
            string[] parts = new string[5];
            parts[0] = "Edge ";
            parts[1] = FQF.O(edge, 178, 223);
            parts[2] = " not adjacent to the node";
            parts[3] = FQF.O(this, 1013, 920);
            parts[4] = "!";
            throw new System.Exception(string.Concat(parts));
        }
        /// <summary>
        /// Checks the first element and then the last for sw, meaning the edge carries o and is not
        /// marked. The first match is unlinked from M and returned, even if the other end also
        /// qualifies. A null result means M was not changed.
        /// </summary>
        internal virtual FuY Dk() {
            if (this.M.Wh().sw()) {
                return this.M.WW().m().G();
            }
            if (this.M.WV().sw()) {
                return this.M.WT().m().G();
            }
            return null;
        }
        internal virtual bool DD() {
            return this.M.WI();
        }
        internal virtual FuB lc(FuY edge) {
            return this.M.lM(edge);
        }
        internal virtual FuB lf(FuY edge) {
            return this.M.ll(edge);
        }
        /// <summary>
        /// Removes an edge without o (sn) from the chosen end of this node, then from whichever end
        /// of the other endpoint's list holds it. The edge is unlinked here before the other
        /// endpoint is inspected. Only the requested side is tried; if that end does not qualify,
        /// this throws.
        /// </summary>
        internal virtual void m(int side) {
            Fur adjacentNode = null;
            FuY edge = null;
            if (side == 0 && this.M.Wh().sn()) {
                adjacentNode = this.M.Wh().lJ(this);
                edge = this.M.WW().m().G();
            } else if (side == 1 && this.M.WV().sn()) {
                adjacentNode = this.M.WV().lJ(this);
                edge = this.M.WT().m().G();
            } else {
                throw new System.Exception("Couldn\'t find any Shortcut-Edge!");
            }
            if (adjacentNode.m() == edge) {
                adjacentNode.V().WW().m();
                return;
            }
            if (adjacentNode.G() == edge) {
                adjacentNode.V().WT().m();
            }
        }
        /// <summary>
        /// Puts edge at the same end as reference. If reference is first and M has two distinct
        /// ends, edge is prepended. If first and last coincide, side picks the end: 0 prepends and
        /// any other value appends. A reference at the last end appends. Example: with M = [a],
        /// reference a and side 1, M becomes [a, edge].
        /// </summary>
        internal virtual void yZ(FuY edge, FuY reference, int side) {
            if (this.M.Wh() == reference) {
                if (this.DD()) {
                    this.lf(edge);
                    return;
                }
                if (side != 0) {
                    this.lc(edge);
                    return;
                }
                this.lf(edge);
                return;
            }
            if (this.M.WV() == reference) {
                this.lc(edge);
                return;
            }
            throw new System.Exception("Edge was not found!");
        }
        /// <summary>
        /// An edge at either end is unlinked directly with no search. Otherwise Ful.lr walks the
        /// list to find it.
        /// </summary>
        internal virtual void le(FuY edge) {
            if (this.M.Wh() == edge) {
                this.M.WW().m();
                return;
            }
            if (this.M.WV() == edge) {
                this.M.WT().m();
                return;
            }
            this.M.lr(edge);
        }
        /// <summary>
        /// Base answer for the hook read by FuY.lJ and FuY.sZ. A node returning true there is
        /// replaced by its sB result.
        /// </summary>
        internal virtual bool sU() {
            return false;
        }
    }
    /// <summary>
    /// Doubly linked list of FuY elements between the sentinel links head and tail. Each FuB link
    /// stores two neighbours with no direction attached, and every walk takes the neighbour it did
    /// not come from. Each sentinel has one null slot, which is why walks start with G(null). V
    /// therefore reverses the whole list in O(1) by swapping the two sentinels.
    /// </summary>
    internal sealed class Ful {
        private FuB head;
        private FuB tail;
        internal Ful() {
            // In the empty layout, head's slot 0 points to tail, tail's slot 1 points to head, and
            // the other slot of each sentinel is null.
            this.head = new FuB(null, null, null);
            this.tail = new FuB(null, null, this.head);
            this.head.sB(0, this.tail);
        }
        internal bool W() {
            return this.head.G(null) == this.tail;
        }
        /// <summary>
        /// Restores the empty sentinel layout without touching any element links. Splices call it
        /// once they have rewired those links into another list.
        /// </summary>
        internal void q() {
            this.head.sB(0, this.tail);
            this.head.sB(1, null);
            this.tail.sB(1, this.head);
            this.tail.sB(0, null);
        }
        internal void V() {
            FuB oldHead = this.head;
            this.head = this.tail;
            this.tail = oldHead;
        }
        public rN We() {
            return new Ful.ElementIterator(this);
        }
        internal FuB lM(FuY element) {
            FuB link = new FuB(element, null, null);
            this.lM(link);
            return link;
        }
        internal void lM(FuB link) {
            // Appends. previous is the last link's neighbour away from tail, and sB inserts link
            // on the far side of the last link, between it and tail. On an empty list the last
            // link is head and previous is null, so link lands between the two sentinels.
            FuB previous = this.tail.G(null).G(this.tail);
            this.tail.G(null).sB(previous, link);
        }
        internal FuB ll(FuY element) {
            FuB link = new FuB(element, null, null);
            this.lX(link);
            return link;
        }
        internal void lX(FuB link) {
            // Prepends. head's null slot is the from side, so link goes between head and the first
            // link.
            this.head.sB(null, link);
        }
        /// <summary>
        /// Moves every link of list to after the last link, keeping their order, and leaves list
        /// empty.
        /// </summary>
        internal void lM(Ful list) {
            FuB previous = this.tail.G(null).G(this.tail);
            this.tail.G(null).sn(previous, list);
        }
        /// <summary>
        /// Moves list's links in front of the first link, in their order, and leaves list empty.
        /// </summary>
        internal void ll(Ful list) {
            this.head.sn(null, list);
        }
        internal void lX(Ful list) {
            // Reverses list and then appends it, so appending [x, y] to [a] gives [a, y, x].
            list.V();
            this.lM(list);
        }
        internal void lr(Ful list) {
            // Reverses list and then prepends it, so [x, y] put in front of [a] gives [y, x, a].
            list.V();
            this.ll(list);
        }
        internal void lr(FuY element) {
            rN iterator = this.We();
            while (iterator.V) {
                if (iterator.I() == element) {
                    break;
                }
            }
            iterator.A();
        }
        internal FuB WW() {
            return this.head.G(null);
        }
        internal FuB WT() {
            return this.tail.G(null);
        }
        internal FuB Wq() {
            return this.head;
        }
        internal FuB WB() {
            return this.tail;
        }
        internal FuY Wh() {
            return this.head.G(null).G();
        }
        internal FuY WV() {
            return this.tail.G(null).G();
        }
        internal FuY Wn() {
            // Returns the second element by stepping once past the first link, away from head.
            FuB link = this.head.G(null);
            if (link != null) {
                link = link.G(this.head);
            }
            return link.G();
        }
        internal FuB WC() {
            FuB link = this.head.G(null);
            if (link != null) {
                link = link.G(this.head);
            }
            return link;
        }
        internal FuY Wm() {
            // Returns the second-to-last element. With one element the step lands on head, whose
            // element is null, and with no elements it lands on null, so both cases return null.
            FuB link = this.tail.G(null).G(this.tail);
            if (link != null) {
                return link.G();
            }
            return null;
        }
        internal FuB WX() {
            // Same walk as Wm, but it returns the link, which for a one-element list is the head
            // sentinel itself.
            FuB link = this.tail.G(null).G(this.tail);
            if (link != null) {
                return link;
            }
            return null;
        }
        internal void ll(FuB link) {
            // Only redirects the last link's pointer from tail to link. The caller must set link's
            // pointer back.
            this.tail.G(null).sn(this.tail, link);
        }
        internal void lr(FuB link) {
            // Only redirects the first link's pointer from head to link. The caller must set the
            // reverse pointer.
            this.head.G(null).sn(this.head, link);
        }
        /// <summary>
        /// Given the element at one end, returns the element at the other end, so a single-element
        /// list returns the element itself. An empty list, or an element at neither end, throws.
        /// </summary>
        internal FuY lX(FuY element) {
            if (this.W()) {
                throw new System.Exception("Cannot search for the opposite element if list is empty!");
            }
            if (this.head.G(null).G() == element) {
                return this.tail.G(null).G();
            }
            if (this.tail.G(null).G() == element) {
                return this.head.G(null).G();
            }
            string[] parts = new string[5];
            parts[0] = "Element ";
            parts[1] = FQF.O(element, 699, 726);
            parts[2] = " is not at one of the ends of the list ";
            parts[3] = FQF.O(this, 321, 300);
            parts[4] = "!";
            throw new System.Exception(dQ.i(parts, (char) 962, (char) 943));
        }
        /// <summary>
        /// True only when the list has at least two links whose end elements differ. A one-element
        /// list, or a list that starts and ends with the same FuY, gives false.
        /// </summary>
        internal bool WI() {
            return !this.W() && !(this.head.G(null).G() == this.tail.G(null).G());
        }
        public override string ToString() {
            string text = "[";
            rN iterator = this.We();
            while (iterator.V) {
                if (iC.Gbm.W(text, "[", 955, (char) 905)) {
                    text = FhF.K(text, ", ", (char) 281, 271);
                }
                text = lK.i(text, "(", FQF.O(iterator.I(), 525, 608), ")", 622, 567);
            }
            return text + "]";
        }
        /// <summary>
        /// Walks from head with previous and current, taking each step to the neighbour away from
        /// previous. It therefore follows the list correctly whichever way each link's slots point.
        /// </summary>
        private sealed class ElementIterator : rN {
            internal FuB previous;
            internal FuB current;
            private readonly Ful list;
            public ElementIterator(Ful owner) {
                this.list = owner;
                this.previous = null;
                this.current = this.list.head;
            }
            public bool V {
                get {
                    // A next element exists unless the next link is tail.
                    return !(this.current.G(this.previous) == this.list.tail);
                }
            }
            public object I() {
                FuB oldCurrent = this.current;
                this.current = this.current.G(this.previous);
                this.previous = oldCurrent;
                return this.current.G();
            }
            public void A() {
                FuB oldPrevious = this.previous;
                this.previous = this.previous.G(this.current);
                this.current = oldPrevious;
                this.current.G(this.previous).m();
            }
        }
    }
    internal partial class FuY {
        private Fur source;
        private Fur target;
        private bool marked;
        private int orientation;
        internal FuY(Fur sourceNode, Fur targetNode, FZ edge) {
            this.orientation = 1;
            this.o = null;
            this.o = new Fw();
            this.o.Add(edge);
            this.source = sourceNode;
            this.target = targetNode;
        }
        internal FuY(Fur sourceNode, Fur targetNode) {
            this.orientation = 1;
            this.o = null;
            this.source = sourceNode;
            this.target = targetNode;
        }
        public override string ToString() {
            string text = Fsr.t(this.source.sr(), "->", this.target.sr(), 912, 922);
            if (this.orientation < 0) {
                text = FhF.K("-", text, (char) 787, 773);
            }
            if (this.sn()) {
                text = FhF.K(text, "*", (char) 763, 749);
            }
            // " (ne)" is appended while the edge has not been marked by gs.
            if (!this.gI()) {
                text += " (ne)";
            }
            return text;
        }
        internal virtual Fw sK() {
            return this.o;
        }
        internal virtual bool sn() {
            return this.o == null;
        }
        /// <summary>
        /// True for an edge that carries o and is not yet marked by gs. Fur.Dk uses this to choose
        /// an end edge to detach.
        /// </summary>
        internal virtual bool sw() {
            return this.o != null && !this.marked;
        }
        /// <summary>
        /// Before comparing, a source whose sU returns true is replaced for good by its sB result,
        /// so later calls see the new source; target is never replaced. Returns the endpoint
        /// opposite node, and throws if node is neither endpoint.
        /// </summary>
        internal virtual Fur lJ(Fur node) {
            if (this.source.sU()) {
                this.source = this.source.sB();
            }
            if (this.source == node) {
                return this.target;
            }
            if (this.target == node) {
                return this.source;
            }
            string[] parts = new string[5];
            parts[0] = "The edge ";
            parts[1] = FQF.O(this, 335, 290);
            parts[2] = " is not connected to the node ";
            parts[3] = FQF.O(node, 379, 278);
            parts[4] = "!";
            throw new System.Exception(string.Concat(parts));
        }
        internal virtual void m(Fur node) {
            this.source = node;
        }
        internal virtual Fur sZ() {
            // Applies the same source replacement as lJ before returning the source.
            if (this.source.sU()) {
                this.source = this.source.sB();
            }
            return this.source;
        }
        internal virtual Fur gQ() {
            return this.target;
        }
        internal virtual void gt() {
            // orientation starts at 1 and each gt multiplies it by -1, so it is always 1 or -1.
            this.orientation *= -1;
        }
        internal virtual int gh() {
            return this.orientation;
        }
        internal virtual void lJ(FZ edge) {
            // Requires o to exist, which only the three-argument constructor guarantees.
            this.o.Add(edge);
        }
        internal virtual int gP() {
            // Returns 0 for an edge without o, otherwise o's I.
            if (this.o == null) {
                return 0;
            }
            return this.o.I;
        }
        internal virtual FZ gA() {
            return (FZ) this.o.b;
        }
        internal virtual void gs() {
            this.marked = true;
        }
        internal virtual bool gI() {
            return this.marked;
        }
        internal virtual int sv() {
            // Each edge counts as 1, so Fus.yZ passes 2 to FwP.v.
            return 1;
        }
    }
    /// <summary>
    /// List link holding element cfl and two neighbour slots, P as side 0 and w as side 1. The
    /// slots carry no direction, so most methods take the neighbour the caller came from and act on
    /// the other slot.
    /// </summary>
    internal sealed class FuB {
        internal FuB P;
        internal FuB w;
        internal FuY cfl;
        internal FuB(FuY element, FuB first, FuB second) {
            this.cfl = element;
            this.P = first;
            this.w = second;
        }
        internal FuY G() {
            return this.cfl;
        }
        internal FuB G(FuB from) {
            // Throws when from matches neither slot.
            if (from == this.P) {
                return this.w;
            }
            if (from == this.w) {
                return this.P;
            }
            throw new System.Exception("Link not known!");
        }
        internal FuB lU(int side) {
            if (side != 0) {
                return this.w;
            }
            return this.P;
        }
        internal void sB(int side, FuB link) {
            if (side == 0) {
                this.P = link;
                return;
            }
            this.w = link;
        }
        internal void sn(FuB oldLink, FuB newLink) {
            if (oldLink == this.P) {
                this.P = newLink;
                return;
            }
            if (oldLink == this.w) {
                this.w = newLink;
                return;
            }
            throw new System.Exception("Link not known!");
        }
        internal int lU(FuB link) {
            if (link == this.P) {
                return 0;
            }
            if (link == this.w) {
                return 1;
            }
            throw new System.Exception("Element not adjacent to this element!");
        }
        /// <summary>
        /// Each neighbour's pointer to this is redirected to the other neighbour, and then both
        /// slots are cleared. The returned link is detached and can be reinserted.
        /// </summary>
        internal FuB m() {
            if (this.P != null) {
                this.P.sn(this, this.w);
            }
            if (this.w != null) {
                this.w.sn(this, this.P);
            }
            this.P = null;
            this.w = null;
            return this;
        }
        /// <summary>
        /// Inserts link next to this on the side away from from and wires all four pointers. link's
        /// slot facing this is 0 when link is inserted into w, and 1 when it is inserted into P.
        /// </summary>
        internal void sB(FuB from, FuB link) {
            if (from == this.P) {
                this.w.sn(this, link);
                link.sB(1, this.w);
                this.w = link;
                link.sB(0, this);
                return;
            }
            if (from == this.w) {
                this.P.sn(this, link);
                link.sB(0, this.P);
                this.P = link;
                link.sB(1, this);
                return;
            }
            throw new System.Exception("Link not known!");
        }
        /// <summary>
        /// Splices every link of list on the side away from from. The outer neighbour is wired to
        /// list's last link, and list's first link is wired to this. list is then reset to empty;
        /// an empty list is a no-op.
        /// </summary>
        internal void sn(FuB from, Ful list) {
            if (list.W()) {
                return;
            }
            if (from == this.P) {
                this.w.sn(this, list.WT());
                list.ll(this.w);
                this.w = list.WW();
                list.lr(this);
            } else if (from == this.w) {
                this.P.sn(this, list.WT());
                list.ll(this.P);
                this.P = list.WW();
                list.lr(this);
            } else {
                throw new System.Exception("Link not known!");
            }
            list.q();
        }
        /// <summary>
        /// Inserts link between this and the neighbour in slot side, with the same orientation as
        /// this: link's slot side points outward and slot side^1 points back to this. The neighbour
        /// must exist.
        /// </summary>
        internal FuB sn(int side, FuB link) {
            FuB neighbor = this.lU(side);
            link.sB(side, neighbor);
            link.sB(side ^ 1, this);
            neighbor.sn(this, link);
            this.sB(side, link);
            return link;
        }
        internal FuB sn(int side, FuY element) {
            return this.sn(side, new FuB(element, null, null));
        }
    }
    internal sealed partial class Fus : Fur {
        private rB node;
        private int number;
        private int lowPoint;
        private int lowestPoint;
        private FuV segments;
        private FuY parentEdge;
        internal Fus(rB graphNode, int nodeNumber, FuY parent) {
            this.number = -1;
            this.lowPoint = int.MaxValue;
            this.lowestPoint = int.MaxValue;
            this.node = null;
            this.segments = new FuV();
            this.E = new Fw();
            this.cfp = new Fw();
            this.cfq = null;
            this.node = graphNode;
            this.number = nodeNumber;
            this.lowestPoint = nodeNumber;
            this.lowPoint = nodeNumber;
            this.parentEdge = parent;
        }
        public override string ToString() {
            if (this.M != null) {
                return FQJ.Gjc.h(this.sJ(), (char) 285, (char) 277) + ": " + FQF.O(this.M, 605, 560);
            }
            return System.Convert.ToString(this.sJ());
        }
        internal override string sr() {
            return FQJ.Gjc.h(this.sJ(), (char) 128, (char) 136);
        }
        internal override Fus sB() {
            return this;
        }
        internal Fuw lB(Fuu segment) {
            return this.segments.lw(segment);
        }
        internal Fuw lO(Fuu segment) {
            return this.segments.lv(segment);
        }
        internal FuV G() {
            return this.segments;
        }
        internal Fw V() {
            return this.E;
        }
        /// <summary>
        /// Merges segment's edge list into this node's M at end toSide. firstEdge is segment's
        /// fromSide end and secondEdge is this node's toSide end. For the far endpoint of each, sU
        /// finds the end holding that edge, defaulting to fromSide^1 or toSide^1, and FwP.v builds
        /// the result with weight 2. Example: fromSide 0 and toSide 1 take segment's first edge and
        /// this node's last edge.
        /// </summary>
        internal FuY yZ(Fuu segment, int fromSide, int toSide) {
            FuY firstEdge = segment.W(fromSide);
            if (firstEdge == null) {
                t.lO.UG.F<System.IO.TextWriter, string>(MV.B(89, 105), "Error!", (char) 222, 133);
            }
            Fur firstNode = firstEdge.lJ((Fur) segment);
            int firstSide = firstNode.sU(firstEdge, fromSide ^ 1);
            FuY secondEdge = this.W(toSide);
            Fur secondNode = secondEdge.lJ((Fur) this);
            // Dk runs before sU, so secondSide is computed after any detachable end edge has been
            // removed. That edge is put back after v, prepended for side 0 and appended for side
            // 1.
            FuY shortcut = secondNode.Dk();
            int secondSide = secondNode.sU(secondEdge, toSide ^ 1);
            FuY result = FwP.v(firstNode, secondNode, firstSide, secondSide, firstEdge.sv() + secondEdge.sv());
            if (shortcut != null) {
                if (secondSide == 0) {
                    secondNode.lf(shortcut);
                } else if (secondSide == 1) {
                    secondNode.lc(shortcut);
                }
            }
            segment.m();
            if (fromSide == toSide) {
                segment.V();
            }
            // Side 0 prepends segment's list in order, and any other side appends it. Either
            // splice leaves segment's own list empty.
            if (toSide == 0) {
                this.M.ll(((Fur) segment).V());
            } else {
                this.M.lM(((Fur) segment).V());
            }
            return result;
        }
        internal void ln(Fuu segment) {
            // cfn is created on first use.
            if (this.cfn == null) {
                this.cfn = new Fw();
            }
            this.cfn.Add(segment);
        }
        /// <summary>
        /// Appends each collected segment's edge list to M and calls m on that segment.
        /// </summary>
        internal void W() {
            if (this.cfn != null) {
                rN iterator = this.cfn.y();
                while (iterator.V) {
                    Fuu segment = (Fuu) iterator.I();
                    this.M.lM(((Fur) segment).V());
                    segment.m();
                }
            }
        }
        internal Fw N() {
            return this.cfn;
        }
        internal override int sJ() {
            return this.number;
        }
        internal void sU(int nodeNumber, FuY parent) {
            this.number = nodeNumber;
            this.lowPoint = nodeNumber;
            this.lowestPoint = nodeNumber;
            this.parentEdge = parent;
        }
        internal rB Gb() {
            return this.node;
        }
        internal FuY GG() {
            return this.parentEdge;
        }
        internal int Gs() {
            // Returns the number of the node at the other end of parentEdge, or -1 when there is
            // no parent edge.
            if (this.parentEdge == null) {
                return -1;
            }
            return this.parentEdge.lJ((Fur) this).sJ();
        }
        internal void le(int value) {
            this.lowPoint = Cd.ZF.o(this.lowPoint, value, 961, 910);
            // Clamps lowestPoint so that it never exceeds the updated lowPoint.
            this.lowestPoint = System.Math.Min(this.lowPoint, this.lowestPoint);
        }
        internal void lf(int value) {
            this.lowestPoint = Cd.ZF.o(this.lowestPoint, value, 353, 302);
        }
        internal int GT() {
            return this.lowestPoint;
        }
        internal void ln(FuY edge) {
            this.E.m((object) edge);
        }
        internal Fw Gc() {
            return this.cfp;
        }
        internal FuY GR() {
            return (FuY) this.E.G;
        }
        internal void lB(FuY edge) {
            this.cfp.m((object) edge);
        }
        internal int GY() {
            // Returns -1 when cfp.s holds, otherwise the number of the source, read through sZ, of
            // cfp's G edge. GU does the same for b and returns int.MaxValue in that case.
            if (this.cfp.s) {
                return -1;
            }
            return ((FuY) this.cfp.G).sZ().sJ();
        }
        internal int GU() {
            if (this.cfp.s) {
                return int.MaxValue;
            }
            return ((FuY) this.cfp.b).sZ().sJ();
        }
        internal FuY Gp() {
            if (this.cfp.s) {
                return null;
            }
            FuY edge = (FuY) this.cfp.q();
            return edge;
        }
        internal FuY Gj() {
            if (this.cfp.s) {
                return null;
            }
            return (FuY) this.cfp.G;
        }
        internal bool lO(int value) {
            // Returns true at once when lowPoint is below value. Otherwise the first segment
            // decides through lZ, and having no first segment gives false.
            if (this.lowPoint < value) {
                return true;
            }
            if (this.segments.QH() == null) {
                return false;
            }
            return this.segments.QH().lZ(value);
        }
        internal bool le(Fuu segment) {
            return this.segments.QH() == segment;
        }
        internal bool lc(int value) {
            return this.segments.QI() != null && this.segments.QI().V(value);
        }
        internal bool lB(int value) {
            // True when the last segment's V accepts value or GY equals it. ln below is true only
            // when both lB and lO are false.
            return this.lc(value) || this.GY() == value;
        }
        internal bool ln(int value) {
            return !this.lB(value) && !this.lO(value);
        }
        internal void ln(FZ edge) {
            // cfq is created on first use. The overload taking an Fw replaces the whole list
            // instead.
            if (this.cfq == null) {
                this.cfq = new Fw();
            }
            this.cfq.Add(edge);
        }
        internal Fw GF() {
            return this.cfq;
        }
        internal void ln(Fw edges) {
            this.cfq = edges;
        }
    }
    /// <summary>
    /// Ring of Fuw links around sentinel cfr, which starts linked to itself. Following cfs from cfr
    /// visits the items in order, and J goes the other way. The ring is empty when cfr's q returns
    /// cfr.
    /// </summary>
    internal sealed class FuV {
        internal Fuw cfr;
        internal FuV() {
            this.cfr = new Fuw(null, null, null);
            this.cfr.lK(this.cfr);
            this.cfr.q(this.cfr);
        }
        internal bool N() {
            return this.cfr.q() == this.cfr;
        }
        public rN j() {
            return new FuV.ElementIterator(this);
        }
        internal Fuw lw(Fuu segment) {
            // lw works through the last link cfr.J and lv through cfr itself. Fus.lB and Fus.lO
            // use them.
            return this.cfr.J.lK(segment);
        }
        internal void lw(Fuw link) {
            this.cfr.J.m(link);
        }
        internal Fuw lv(Fuu segment) {
            return this.cfr.lK(segment);
        }
        internal void lv(Fuw link) {
            this.cfr.m(link);
        }
        internal void q(FuV list) {
            this.QQ().lK(list);
        }
        internal void lw(FuV list) {
            this.cfr.lK(list);
        }
        internal void lv(FuV list) {
            // lv and m both apply Qa to list before splicing it, lv through the last link and m
            // through cfr.
            list.Qa();
            this.q(list);
        }
        internal void m(FuV list) {
            list.Qa();
            this.lw(list);
        }
        internal Fuw QN() {
            return this.cfr.cfs;
        }
        internal Fuw QQ() {
            return this.cfr.J;
        }
        internal Fuu QX() {
            // Unlinks and returns the segment at cfr.cfs, and throws on an empty ring. QL does the
            // same at cfr.J.
            Fuw first = this.cfr.cfs;
            if (first != this.cfr) {
                Fuu segment = first.j();
                first.m();
                return segment;
            }
            throw new System.Exception("List is empty! Cannot remove any elements!");
        }
        internal Fuu QL() {
            Fuw last = this.cfr.J;
            if (last != this.cfr) {
                Fuu segment = last.j();
                last.m();
                return segment;
            }
            throw new System.Exception("List is empty! Cannot remove any elements!");
        }
        internal Fuu QH() {
            // On an empty ring these call j on cfr itself, which was built with null arguments.
            return this.cfr.cfs.j();
        }
        internal Fuu QI() {
            return this.cfr.J.j();
        }
        internal void Qa() {
            // Visits every link once, from cfr back to cfr, rewriting its references with lK and q
            // before moving on through W.
            Fuw oldLink = null;
            Fuw current = this.cfr;
            do {
                oldLink = current.q();
                current.lK(current.W());
                current.q(oldLink);
                current = current.W();
            } while (current != this.cfr);
        }
        public override string ToString() {
            string text = "[";
            rN iterator = this.j();
            while (iterator.V) {
                if (iC.Gbm.W(text, "[", 346, (char) 360)) {
                    text = FhF.K(text, ", ", (char) 190, 168);
                }
                text = lK.i(text, "(", FQF.O(iterator.I(), 502, 411), ")", 38, 127);
            }
            return text + "]";
        }
        private sealed class ElementIterator : rN {
            internal Fuw current;
            private readonly FuV list;
            public ElementIterator(FuV owner) {
                this.list = owner;
                this.current = this.list.cfr;
            }
            public bool V {
                get {
                    return !(this.current.cfs == this.list.cfr);
                }
            }
            public object I() {
                this.current = this.current.cfs;
                return this.current.j();
            }
            public void A() {
                Fuw previous = this.current.J;
                this.current.m();
                this.current = previous;
            }
        }
    }
}
