/*
 * Holds the mutable structures of an incremental planar-embedding procedure. Vertices and virtual
 * roots each keep a boundary list of edges with two ends: side 0 is the first end and side 1 the
 * last. Edges record their endpoints, an orientation sign, and either a list of original graph
 * edges or, for shortcut edges, a length. MergeRoot joins a virtual root into its parent vertex:
 * it bridges the two outer neighbours with a shortcut, marks the root merged, reverses it when
 * needed and splices its boundary onto the vertex. A vertex's lowpoint, least-ancestor index and
 * root lists drive its pertinence and activity tests, and the tree-ordering classes supply node
 * and edge iteration order.
 */
namespace E {
    /// <summary>
    /// Shared base for vertices and virtual roots. Most operations here read or change only the two
    /// ends of the boundary list, so callers pass a side number (0 or 1) instead of a position.
    /// </summary>
    internal abstract class EmbeddingNode {
        /// <summary>
        /// Created empty by the constructor and never reassigned here, so subclasses can rely on it
        /// being non-null.
        /// </summary>
        internal EdgeList boundary;
        internal abstract string GetLabel();
        internal abstract int GetIndex();
        internal abstract EmbeddingVertex GetVertex();
        internal EmbeddingNode() {
            boundary = new EdgeList();
        }
        internal virtual string DescribeBoundary() {
            return AnQ.M<object>(boundary, 862, 880);
        }
        internal virtual EdgeList GetBoundary() {
            return boundary;
        }
        /// <summary>
        /// Given one end edge, returns the edge at the other end; for a one-edge boundary that is
        /// the same edge, and an edge not at either end throws inside EdgeList.GetOpposite.
        /// </summary>
        internal virtual EmbeddingEdge GetOppositeEdge(EmbeddingEdge edge) {
            return boundary.GetOpposite(edge);
        }
        internal virtual EmbeddingEdge GetFirstEdge() {
            return boundary.First();
        }
        internal virtual EmbeddingEdge GetLastEdge() {
            return boundary.Last();
        }
        /// <summary>
        /// Any non-zero side selects the last end, so side values other than 0 and 1 behave like 1.
        /// </summary>
        internal virtual EmbeddingEdge GetEdge(int side) {
            if (side != 0) {
                return boundary.Last();
            }
            return boundary.First();
        }
        /// <summary>
        /// Returns 0 or 1 for the end holding the edge. When the boundary is empty, or its first
        /// and last edge are the same (for example a single edge), the side cannot be told apart
        /// and the caller's defaultSide is returned. An edge found at neither end throws.
        /// </summary>
        internal virtual int GetSide(EmbeddingEdge edge, int defaultSide) {
            if (!boundary.HasDistinctEnds()) {
                return defaultSide;
            }
            if (boundary.First() == edge) {
                return 0;
            }
            if (boundary.Last() == edge) {
                return 1;
            }
            string[] parts = new string[5];
            parts[0] = "Edge ";
            parts[1] = AnQ.M<object>(edge, 351, 369);
            parts[2] = " not adjacent to the node";
            parts[3] = AnQ.M<object>(this, 1002, 964);
            parts[4] = "!";
            throw new System.Exception(string.Concat(parts));
        }
        /// <summary>
        /// Checks the first end before the last, so if both ends hold an unembedded edge only the
        /// first one is taken. Unlink detaches the cell and reconnects its neighbours, so the
        /// boundary stays closed. Returns null when neither end qualifies.
        /// </summary>
        internal virtual EmbeddingEdge RemoveUnembeddedEdge() {
            if (boundary.First().IsUnembedded()) {
                return boundary.FirstCell().Unlink().GetEdge();
            }
            if (boundary.Last().IsUnembedded()) {
                return boundary.LastCell().Unlink().GetEdge();
            }
            return null;
        }
        internal virtual bool HasDistinctEnds() {
            return boundary.HasDistinctEnds();
        }
        internal virtual EdgeListCell AddLast(EmbeddingEdge edge) {
            return boundary.AddLast(edge);
        }
        internal virtual EdgeListCell AddFirst(EmbeddingEdge edge) {
            return boundary.AddFirst(edge);
        }
        /// <summary>
        /// The other endpoint is read before the cell is unlinked, because afterwards the edge is
        /// no longer on this boundary. The same edge is then taken off whichever end of the other
        /// node's boundary holds it; if it is at neither end there, that boundary is left
        /// unchanged.
        /// </summary>
        internal virtual void RemoveShortcutEdge(int side) {
            EmbeddingNode other;
            EmbeddingEdge edge;
            if (side == 0 && boundary.First().IsShortcut()) {
                other = boundary.First().GetOpposite(this);
                edge = boundary.FirstCell().Unlink().GetEdge();
            } else if (side == 1 && boundary.Last().IsShortcut()) {
                other = boundary.Last().GetOpposite(this);
                edge = boundary.LastCell().Unlink().GetEdge();
            } else {
                throw new System.Exception("Couldn't find any Shortcut-Edge!");
            }
            if (other.GetFirstEdge() == edge) {
                other.GetBoundary().FirstCell().Unlink();
            } else if (other.GetLastEdge() == edge) {
                other.GetBoundary().LastCell().Unlink();
            }
        }
        /// <summary>
        /// Adds edge beside neighbor, which must sit at one end of the boundary. With a one-edge
        /// boundary both ends hold neighbor, so side decides the end. Example: boundary [e],
        /// neighbor e, side 1 gives [e, edge], while side 0 gives [edge, e]. With distinct ends,
        /// side is ignored and the end holding neighbor is used.
        /// </summary>
        internal virtual void InsertNextTo(EmbeddingEdge edge, EmbeddingEdge neighbor, int side) {
            if (boundary.First() == neighbor) {
                if (HasDistinctEnds() || side == 0) {
                    AddFirst(edge);
                } else {
                    AddLast(edge);
                }
                return;
            }
            if (boundary.Last() == neighbor) {
                AddLast(edge);
                return;
            }
            throw new System.Exception("Edge was not found!");
        }
        /// <summary>
        /// End cells are unlinked directly in constant time; any other position falls back to the
        /// linear search in EdgeList.Remove.
        /// </summary>
        internal virtual void RemoveEdge(EmbeddingEdge edge) {
            if (boundary.First() == edge) {
                boundary.FirstCell().Unlink();
            } else if (boundary.Last() == edge) {
                boundary.LastCell().Unlink();
            } else {
                boundary.Remove(edge);
            }
        }
        internal virtual bool IsMerged() {
            return false;
        }
    }
    /// <summary>
    /// Boundary list with two sentinel cells, head and tail, each having one null link and the
    /// other pointing into the list. Cells do not store a direction: a walk picks the next cell as
    /// the link other than the one it came from. This is what lets Reverse work by swapping the
    /// sentinels alone.
    /// </summary>
    internal sealed class EdgeList {
        private EdgeListCell head;
        private EdgeListCell tail;
        /// <summary>
        /// Links head and tail to each other; on each sentinel the unused link stays null, which
        /// GetOtherLink(null) relies on to find the neighbour inside the list.
        /// </summary>
        internal EdgeList() {
            head = new EdgeListCell(null, null, null);
            tail = new EdgeListCell(null, null, head);
            head.SetLink(0, tail);
        }
        /// <summary>
        /// The list is empty exactly when the cell reached from head is tail itself.
        /// </summary>
        internal bool IsEmpty() {
            return head.GetOtherLink(null) == tail;
        }
        /// <summary>
        /// Puts both sentinels back in the constructor's layout. SpliceOpposite calls this after
        /// moving the cells away, so the donor list ends up empty.
        /// </summary>
        internal void Clear() {
            head.SetLink(0, tail);
            head.SetLink(1, null);
            tail.SetLink(1, head);
            tail.SetLink(0, null);
        }
        /// <summary>
        /// Because cells have no fixed direction, swapping the two sentinels reverses the whole
        /// list in constant time; first becomes last and sides 0 and 1 trade places.
        /// </summary>
        internal void Reverse() {
            EdgeListCell oldHead = head;
            head = tail;
            tail = oldHead;
        }
        public jM t() {
            return new ListIterator(this);
        }
        internal EdgeListCell AddLast(EmbeddingEdge edge) {
            EdgeListCell cell = new EdgeListCell(edge, null, null);
            AddLast(cell);
            return cell;
        }
        internal void AddLast(EdgeListCell cell) {
            // The last cell is found from tail, and its other neighbour (beforeLast) tells
            // InsertOpposite on which side to insert. For an empty list the "last cell" is head,
            // whose link away from tail is null, so the new cell lands between head and tail.
            EdgeListCell beforeLast = tail.GetOtherLink(null).GetOtherLink(tail);
            tail.GetOtherLink(null).InsertOpposite(beforeLast, cell);
        }
        internal EdgeListCell AddFirst(EmbeddingEdge edge) {
            EdgeListCell cell = new EdgeListCell(edge, null, null);
            AddFirst(cell);
            return cell;
        }
        /// <summary>
        /// Passing null inserts on head's side away from its null link, i.e. between head and the
        /// current first cell.
        /// </summary>
        internal void AddFirst(EdgeListCell cell) {
            head.InsertOpposite(null, cell);
        }
        /// <summary>
        /// Moves all cells of other to the end of this list in constant time, using the same
        /// beforeLast trick as AddLast. other is left empty.
        /// </summary>
        internal void AppendList(EdgeList other) {
            EdgeListCell beforeLast = tail.GetOtherLink(null).GetOtherLink(tail);
            tail.GetOtherLink(null).SpliceOpposite(beforeLast, other);
        }
        internal void PrependList(EdgeList other) {
            head.SpliceOpposite(null, other);
        }
        /// <summary>
        /// Reverses other in place before appending, so other's last cell ends up next to this
        /// list's old last cell; other is emptied by the splice.
        /// </summary>
        internal void AppendReversed(EdgeList other) {
            other.Reverse();
            AppendList(other);
        }
        internal void PrependReversed(EdgeList other) {
            other.Reverse();
            PrependList(other);
        }
        /// <summary>
        /// Walks until the matching edge is returned and then removes that cell through the
        /// iterator.
        /// </summary>
        internal void Remove(EmbeddingEdge edge) {
            jM iterator = t();
            while (iterator.P) {
                if (iterator.g() == edge) {
                    break;
                }
            }
            iterator.R();
        }
        internal EdgeListCell FirstCell() {
            return head.GetOtherLink(null);
        }
        internal EdgeListCell LastCell() {
            return tail.GetOtherLink(null);
        }
        internal EdgeListCell HeadCell() {
            return head;
        }
        internal EdgeListCell TailCell() {
            return tail;
        }
        internal EmbeddingEdge First() {
            return head.GetOtherLink(null).GetEdge();
        }
        internal EmbeddingEdge Last() {
            return tail.GetOtherLink(null).GetEdge();
        }
        /// <summary>
        /// Reads the cell after the first by leaving the first cell on the side away from head.
        /// </summary>
        internal EmbeddingEdge Second() {
            EdgeListCell cell = head.GetOtherLink(null);
            if (cell != null) {
                cell = cell.GetOtherLink(head);
            }
            return cell.GetEdge();
        }
        internal EdgeListCell SecondCell() {
            EdgeListCell cell = head.GetOtherLink(null);
            if (cell != null) {
                cell = cell.GetOtherLink(head);
            }
            return cell;
        }
        /// <summary>
        /// The cell before the last is its neighbour away from tail; for a one-cell list that
        /// neighbour is head, whose edge is null.
        /// </summary>
        internal EmbeddingEdge SecondToLast() {
            EdgeListCell cell = tail.GetOtherLink(null).GetOtherLink(tail);
            if (cell != null) {
                return cell.GetEdge();
            }
            return null;
        }
        internal EdgeListCell SecondToLastCell() {
            EdgeListCell cell = tail.GetOtherLink(null).GetOtherLink(tail);
            if (cell != null) {
                return cell;
            }
            return null;
        }
        /// <summary>
        /// Rewires the last cell's tail link to cell. The sentinel is not updated, so this is only
        /// a step inside a splice.
        /// </summary>
        internal void LinkLastTo(EdgeListCell cell) {
            tail.GetOtherLink(null).ReplaceLink(tail, cell);
        }
        internal void LinkFirstTo(EdgeListCell cell) {
            head.GetOtherLink(null).ReplaceLink(head, cell);
        }
        /// <summary>
        /// Throws on an empty list, so callers must not use it before an edge exists.
        /// </summary>
        internal EmbeddingEdge GetOpposite(EmbeddingEdge edge) {
            if (IsEmpty()) {
                throw new System.Exception("Cannot search for the opposite element if list is empty!");
            }
            if (head.GetOtherLink(null).GetEdge() == edge) {
                return tail.GetOtherLink(null).GetEdge();
            }
            if (tail.GetOtherLink(null).GetEdge() == edge) {
                return head.GetOtherLink(null).GetEdge();
            }
            string[] parts = new string[5];
            parts[0] = "Element ";
            parts[1] = AnQ.M<object>(edge, 933, 907);
            parts[2] = " is not at one of the ends of the list ";
            parts[3] = AnQ.M<object>(this, 35, 13);
            parts[4] = "!";
            throw new System.Exception(AcE.Swk.J(parts, 'Ή', 998));
        }
        /// <summary>
        /// Empty, or the same edge at both ends (as with a single edge), both count as not
        /// distinct; GetSide and InsertNextTo use this to spot when an end is ambiguous.
        /// </summary>
        internal bool HasDistinctEnds() {
            return !IsEmpty() && head.GetOtherLink(null).GetEdge() != tail.GetOtherLink(null).GetEdge();
        }
        public override string ToString() {
            string text = "[";
            jM iterator = t();
            while (iterator.P) {
                if (Auo.K<string, string>(text, "[", 179, 140)) {
                    text = AuA.U<string, string>(text, ", ", 1019, 911);
                }
                text = tL.F<string, string, string, string>(text, "(", AnQ.M<object>(iterator.g(), 869, 843), ")", 31, '$');
            }
            return text + "]";
        }
        /// <summary>
        /// Walks the cells from head, keeping the previous cell so that GetOtherLink can choose the
        /// forward direction over orientation-free links.
        /// </summary>
        private sealed class ListIterator : jM {
            internal EdgeListCell previous;
            internal EdgeListCell current;
            private readonly EdgeList list;
            /// <summary>
            /// Starts on head with previous null, since null is head's unused link; the first g()
            /// then steps to the first real cell.
            /// </summary>
            public ListIterator(EdgeList owner) {
                list = owner;
                previous = null;
                current = list.head;
            }
            /// <summary>
            /// There is a next element while the forward neighbour of current is not the tail
            /// sentinel.
            /// </summary>
            public bool HasNext {
                get {
                    return current.GetOtherLink(previous) != list.tail;
                }
            }
            public object g() {
                EdgeListCell left = current;
                current = current.GetOtherLink(previous);
                previous = left;
                return current.GetEdge();
            }
            /// <summary>
            /// Removes the element returned by the last g(). Trace with cells p then c and the
            /// iterator on c: previous moves to p's other neighbour, current becomes p, and the
            /// cell after p going forward, which is c, is unlinked. A later g() then continues with
            /// the cell that followed c.
            /// </summary>
            public void R() {
                EdgeListCell stepBack = previous;
                previous = previous.GetOtherLink(current);
                current = stepBack;
                current.GetOtherLink(previous).Unlink();
            }
        }
    }
    internal partial class EmbeddingEdge {
        /// <summary>
        /// Edge between two boundary nodes. u holds the original graph edges it stands for; it is
        /// null when the edge was made by the two-argument constructor, and such an edge counts as
        /// a shortcut.
        /// </summary>
        private EmbeddingNode source;
        private EmbeddingNode target;
        private bool embedded;
        /// <summary>
        /// Orientation flag, starting at 1 and negated by Flip; ToString prefixes "-" when it is
        /// negative.
        /// </summary>
        private int sign;
        /// <summary>
        /// Creates the original-edge collection with the given graph edge, so this edge is not a
        /// shortcut.
        /// </summary>
        internal EmbeddingEdge(EmbeddingNode source, EmbeddingNode target, Az originalEdge) {
            sign = 1;
            u = null;
            u = new AI();
            u.Add(originalEdge);
            this.source = source;
            this.target = target;
        }
        /// <summary>
        /// Leaves u null, making IsShortcut true; ShortcutEdge builds its instances this way.
        /// </summary>
        internal EmbeddingEdge(EmbeddingNode source, EmbeddingNode target) {
            sign = 1;
            u = null;
            this.source = source;
            this.target = target;
        }
        public override string ToString() {
            string text = sW.N<string, string, string>(source.GetLabel(), "->", target.GetLabel(), 55, 54);
            if (sign < 0) {
                text = AuA.U<string, string>("-", text, 800, 852);
            }
            if (IsShortcut()) {
                text = AuA.U<string, string>(text, "*", 86, 34);
            }
            if (!IsEmbedded()) {
                text += " (ne)";
            }
            return text;
        }
        internal virtual AI GetOriginalEdges() {
            return u;
        }
        internal virtual bool IsShortcut() {
            return u == null;
        }
        /// <summary>
        /// True only for edges with original edges that MarkEmbedded has not been called on;
        /// shortcuts are never unembedded.
        /// </summary>
        internal virtual bool IsUnembedded() {
            return u != null && !embedded;
        }
        /// <summary>
        /// If the stored source has been merged, it is replaced here by its vertex and that
        /// replacement is kept. An edge that ended at a virtual root therefore reports the parent
        /// vertex from then on. Only source is resolved this way.
        /// </summary>
        internal virtual EmbeddingNode GetOpposite(EmbeddingNode node) {
            if (source.IsMerged()) {
                source = source.GetVertex();
            }
            if (source == node) {
                return target;
            }
            if (target == node) {
                return source;
            }
            string[] parts = new string[5];
            parts[0] = "The edge ";
            parts[1] = AnQ.M<object>(this, 563, 541);
            parts[2] = " is not connected to the node ";
            parts[3] = AnQ.M<object>(node, 416, 398);
            parts[4] = "!";
            throw new System.Exception(string.Concat(parts));
        }
        internal virtual void SetSource(EmbeddingNode node) {
            source = node;
        }
        /// <summary>
        /// Resolves and caches a merged source the same way as GetOpposite, so later calls return
        /// the vertex directly.
        /// </summary>
        internal virtual EmbeddingNode GetSource() {
            if (source.IsMerged()) {
                source = source.GetVertex();
            }
            return source;
        }
        internal virtual EmbeddingNode GetTarget() {
            return target;
        }
        internal virtual void Flip() {
            sign *= -1;
        }
        internal virtual int GetSign() {
            return sign;
        }
        internal virtual void AddOriginalEdge(Az edge) {
            u.Add(edge);
        }
        /// <summary>
        /// Edges without an original-edge list report 0 instead of reading u.
        /// </summary>
        internal virtual int GetOriginalEdgeCount() {
            if (u == null) {
                return 0;
            }
            return u.m;
        }
        internal virtual Az GetFirstOriginalEdge() {
            return (Az)u.N;
        }
        internal virtual void MarkEmbedded() {
            embedded = true;
        }
        internal virtual bool IsEmbedded() {
            return embedded;
        }
        /// <summary>
        /// Plain edges count as length 1. MergeRoot adds the lengths of the two edges it bypasses,
        /// so a shortcut records how many edges it stands for.
        /// </summary>
        internal virtual int GetLength() {
            return 1;
        }
    }
    /// <summary>
    /// Node of EdgeList. link0 and link1 have no fixed meaning of forward or backward; a walker
    /// arriving from one link leaves by the other.
    /// </summary>
    internal sealed class EdgeListCell {
        internal EdgeListCell link0;
        internal EdgeListCell link1;
        internal EmbeddingEdge edge;
        internal EdgeListCell(EmbeddingEdge edge, EdgeListCell link0, EdgeListCell link1) {
            this.edge = edge;
            this.link0 = link0;
            this.link1 = link1;
        }
        internal EmbeddingEdge GetEdge() {
            return edge;
        }
        /// <summary>
        /// Returns the link that is not from. If both links are equal (for example both null),
        /// link1 is returned. A cell not adjacent to from throws.
        /// </summary>
        internal EdgeListCell GetOtherLink(EdgeListCell from) {
            if (from == link0) {
                return link1;
            }
            if (from == link1) {
                return link0;
            }
            throw new System.Exception("Link not known!");
        }
        internal EdgeListCell GetLink(int index) {
            if (index != 0) {
                return link1;
            }
            return link0;
        }
        internal void SetLink(int index, EdgeListCell cell) {
            if (index == 0) {
                link0 = cell;
                return;
            }
            link1 = cell;
        }
        /// <summary>
        /// Redirects whichever link points at oldCell. Splices depend on this to repoint neighbours
        /// without knowing their orientation.
        /// </summary>
        internal void ReplaceLink(EdgeListCell oldCell, EdgeListCell newCell) {
            if (oldCell == link0) {
                link0 = newCell;
                return;
            }
            if (oldCell == link1) {
                link1 = newCell;
                return;
            }
            throw new System.Exception("Link not known!");
        }
        internal int GetLinkIndex(EdgeListCell neighbor) {
            if (neighbor == link0) {
                return 0;
            }
            if (neighbor == link1) {
                return 1;
            }
            throw new System.Exception("Element not adjacent to this element!");
        }
        /// <summary>
        /// Joins the two neighbours to each other, clears this cell's links and returns the cell so
        /// callers can chain GetEdge. A neighbour that is null is skipped.
        /// </summary>
        internal EdgeListCell Unlink() {
            if (link0 != null) {
                link0.ReplaceLink(this, link1);
            }
            if (link1 != null) {
                link1.ReplaceLink(this, link0);
            }
            link0 = null;
            link1 = null;
            return this;
        }
        /// <summary>
        /// Places cell on the side of this cell away from neighbor, so the order becomes neighbor,
        /// this, cell, old other neighbour. The link on that far side must be non-null, since its
        /// owner is redirected to cell.
        /// </summary>
        internal void InsertOpposite(EdgeListCell neighbor, EdgeListCell cell) {
            if (neighbor == link0) {
                link1.ReplaceLink(this, cell);
                cell.SetLink(1, link1);
                link1 = cell;
                cell.SetLink(0, this);
                return;
            }
            if (neighbor == link1) {
                link0.ReplaceLink(this, cell);
                cell.SetLink(0, link0);
                link0 = cell;
                cell.SetLink(1, this);
                return;
            }
            throw new System.Exception("Link not known!");
        }
        /// <summary>
        /// Splices every cell of list between this cell and its neighbour on the side away from
        /// neighbor: list's last cell faces that far neighbour and list's first cell faces this
        /// cell. FirstCell and LastCell are read through list's sentinels, so Clear has to run only
        /// after the rewiring. An empty list changes nothing.
        /// </summary>
        internal void SpliceOpposite(EdgeListCell neighbor, EdgeList list) {
            if (!list.IsEmpty()) {
                if (neighbor == link0) {
                    link1.ReplaceLink(this, list.LastCell());
                    list.LinkLastTo(link1);
                    link1 = list.FirstCell();
                    list.LinkFirstTo(this);
                } else if (neighbor == link1) {
                    link0.ReplaceLink(this, list.LastCell());
                    list.LinkLastTo(link0);
                    link0 = list.FirstCell();
                    list.LinkFirstTo(this);
                } else {
                    throw new System.Exception("Link not known!");
                }
                list.Clear();
            }
        }
        /// <summary>
        /// Puts cell between this cell and its link at side, with cell's same-numbered link
        /// pointing outward. Example: with side 1, cell.link1 becomes the old neighbour and
        /// cell.link0 this cell. The neighbour at side must exist.
        /// </summary>
        internal EdgeListCell InsertAt(int side, EdgeListCell cell) {
            EdgeListCell neighbor = GetLink(side);
            cell.SetLink(side, neighbor);
            cell.SetLink(side ^ 1, this);
            neighbor.ReplaceLink(this, cell);
            SetLink(side, cell);
            return cell;
        }
        internal EdgeListCell InsertAt(int side, EmbeddingEdge edge) {
            return InsertAt(side, new EdgeListCell(edge, null, null));
        }
    }
    internal sealed partial class EmbeddingVertex : EmbeddingNode {
        /// <summary>
        /// Vertex of the embedding. index, lowpoint and leastAncestor are integer positions; the
        /// constructor fills x, V and w, while E is created on first AddChildRoot.
        /// </summary>
        private YG node;
        private int index;
        private int leastAncestor;
        private int lowpoint;
        private RootList pertinentRoots;
        private EmbeddingEdge parentEdge;
        /// <summary>
        /// Defaults are set first and then overwritten, so lowpoint and leastAncestor both start
        /// equal to index.
        /// </summary>
        internal EmbeddingVertex(YG node, int index, EmbeddingEdge parentEdge) {
            this.index = -1;
            leastAncestor = int.MaxValue;
            lowpoint = int.MaxValue;
            this.node = null;
            pertinentRoots = new RootList();
            x = new AI();
            V = new AI();
            w = null;
            this.node = node;
            this.index = index;
            lowpoint = index;
            leastAncestor = index;
            this.parentEdge = parentEdge;
        }
        public override string ToString() {
            if (boundary != null) {
                return Bz.Q(GetIndex(), 21, 90) + ": " + AnQ.M<object>(boundary, 480, 462);
            }
            return System.Convert.ToString(GetIndex());
        }
        internal override string GetLabel() {
            return Bz.Q(GetIndex(), 203, 132);
        }
        internal override EmbeddingVertex GetVertex() {
            return this;
        }
        internal RootListCell AddPertinentRootLast(VirtualRoot root) {
            return pertinentRoots.AddLast(root);
        }
        internal RootListCell AddPertinentRootFirst(VirtualRoot root) {
            return pertinentRoots.AddFirst(root);
        }
        internal RootList GetPertinentRoots() {
            return pertinentRoots;
        }
        internal AI GetChildEdges() {
            return x;
        }
        /// <summary>
        /// Joins root into this vertex. The boundary edges at rootSide and vertexSide lead to
        /// rootNeighbor and vertexNeighbor, and AIL.F gets both neighbours, their sides and the
        /// summed length. Example: a root edge of length 1 and a vertex shortcut of length 3 give
        /// 4. The root is then marked merged and its boundary spliced onto the vertex's vertexSide
        /// end.
        /// </summary>
        internal EmbeddingEdge MergeRoot(VirtualRoot root, int rootSide, int vertexSide) {
            EmbeddingEdge rootEdge = root.GetEdge(rootSide);
            if (rootEdge == null) {
                tM.F<string, System.IO.TextWriter>(YG.JG.t('Þ', 171), "Error!", 442, 446);
            }
            EmbeddingNode rootNeighbor = rootEdge.GetOpposite(root);
            // When the neighbour's ends cannot be told apart, the side opposite the one used on
            // the root is assumed.
            int rootNeighborSide = rootNeighbor.GetSide(rootEdge, rootSide ^ 1);
            EmbeddingEdge vertexEdge = GetEdge(vertexSide);
            EmbeddingNode vertexNeighbor = vertexEdge.GetOpposite(this);
            // Any unembedded edge at an end of vertexNeighbor is taken off before its side is
            // computed, so GetSide sees the boundary edge at that end; it is put back on the same
            // side after the shortcut is made.
            EmbeddingEdge removedEdge = vertexNeighbor.RemoveUnembeddedEdge();
            int vertexNeighborSide = vertexNeighbor.GetSide(vertexEdge, vertexSide ^ 1);
            EmbeddingEdge shortcut = AIL.F(rootNeighbor, vertexNeighbor, rootNeighborSide, vertexNeighborSide, rootEdge.GetLength() + vertexEdge.GetLength());
            if (removedEdge != null) {
                if (vertexNeighborSide == 0) {
                    vertexNeighbor.AddFirst(removedEdge);
                } else if (vertexNeighborSide == 1) {
                    vertexNeighbor.AddLast(removedEdge);
                }
            }
            // Merge also takes the root out of its pertinent list, through the cell stored with
            // SetPertinentCell.
            root.Merge();
            // After the splice, the root's rootSide end lies against the vertex's vertexSide end.
            // Prepending puts the root's last end next to the vertex, and appending its first end.
            // When the two sides are equal the root is therefore reversed first; this also negates
            // its child's parent edge sign.
            if (rootSide == vertexSide) {
                root.Flip();
            }
            // The splice empties the root's boundary, because SpliceOpposite clears the donor
            // list.
            if (vertexSide == 0) {
                boundary.PrependList(root.GetBoundary());
            } else {
                boundary.AppendList(root.GetBoundary());
            }
            return shortcut;
        }
        /// <summary>
        /// The list is created only on first use, so GetChildRoots returns null for a vertex with
        /// no child roots.
        /// </summary>
        internal void AddChildRoot(VirtualRoot root) {
            if (this.E == null) {
                this.E = new AI();
            }
            this.E.Add(root);
        }
        /// <summary>
        /// Unlike MergeRoot, each root's boundary is appended as is, without flipping, and no
        /// shortcut is created.
        /// </summary>
        internal void MergeChildRoots() {
            if (this.E != null) {
                jM iterator = this.E.M();
                while (iterator.P) {
                    VirtualRoot root = (VirtualRoot)iterator.g();
                    boundary.AppendList(root.GetBoundary());
                    root.Merge();
                }
            }
        }
        internal AI GetChildRoots() {
            return this.E;
        }
        internal override int GetIndex() {
            return index;
        }
        /// <summary>
        /// Resets both lowpoint and leastAncestor to the new index, discarding values collected
        /// earlier.
        /// </summary>
        internal void Reset(int newIndex, EmbeddingEdge newParentEdge) {
            index = newIndex;
            leastAncestor = newIndex;
            lowpoint = newIndex;
            parentEdge = newParentEdge;
        }
        internal YG GetNode() {
            return node;
        }
        internal EmbeddingEdge GetParentEdge() {
            return parentEdge;
        }
        /// <summary>
        /// Returns -1 when there is no parent edge; otherwise it returns the index at the other end
        /// of that edge.
        /// </summary>
        internal int GetParentIndex() {
            if (parentEdge == null) {
                return -1;
            }
            return parentEdge.GetOpposite(this).GetIndex();
        }
        /// <summary>
        /// After leastAncestor is updated, lowpoint is lowered to it if needed, so lowpoint is
        /// never above leastAncestor after this call.
        /// </summary>
        internal void UpdateLeastAncestor(int value) {
            leastAncestor = Auj.A(leastAncestor, value, 'ɳ', 582);
            lowpoint = System.Math.Min(leastAncestor, lowpoint);
        }
        internal void UpdateLowpoint(int value) {
            lowpoint = Auj.A(lowpoint, value, 'ϙ', 1004);
        }
        internal int GetLowpoint() {
            return lowpoint;
        }
        internal void AddChildEdge(EmbeddingEdge edge) {
            x.m(edge);
        }
        internal AI GetBackEdges() {
            return V;
        }
        internal EmbeddingEdge GetFirstChildEdge() {
            return (EmbeddingEdge)x.F;
        }
        internal void AddBackEdge(EmbeddingEdge edge) {
            V.m(edge);
        }
        /// <summary>
        /// The sentinels differ: -1 here and int.MaxValue in GetLastBackEdgeSourceIndex when V.O
        /// holds.
        /// </summary>
        internal int GetFirstBackEdgeSourceIndex() {
            if (V.O) {
                return -1;
            }
            return ((EmbeddingEdge)V.F).GetSource().GetIndex();
        }
        internal int GetLastBackEdgeSourceIndex() {
            if (V.O) {
                return int.MaxValue;
            }
            return ((EmbeddingEdge)V.N).GetSource().GetIndex();
        }
        /// <summary>
        /// Returns null instead of throwing when V.O holds.
        /// </summary>
        internal EmbeddingEdge PopBackEdge() {
            if (V.O) {
                return null;
            }
            EmbeddingEdge edge = (EmbeddingEdge)V.D();
            return edge;
        }
        internal EmbeddingEdge GetFirstBackEdge() {
            if (V.O) {
                return null;
            }
            return (EmbeddingEdge)V.F;
        }
        /// <summary>
        /// Active with respect to vertexIndex if leastAncestor is below it, or if the first
        /// pertinent root's child has a lowpoint below it. Example: leastAncestor 3 and vertexIndex
        /// 5 gives true at once. An empty root list yields a null First(), which the check turns
        /// into false.
        /// </summary>
        internal bool IsExternallyActive(int vertexIndex) {
            if (leastAncestor < vertexIndex) {
                return true;
            }
            if (pertinentRoots.First() == null) {
                return false;
            }
            return pertinentRoots.First().HasLowpointBelow(vertexIndex);
        }
        internal bool IsFirstPertinentRoot(VirtualRoot root) {
            return pertinentRoots.First() == root;
        }
        internal bool LastRootHasLowpoint(int vertexIndex) {
            return pertinentRoots.Last() != null && pertinentRoots.Last().HasLowpoint(vertexIndex);
        }
        /// <summary>
        /// Pertinent when the last pertinent root's child has lowpoint equal to vertexIndex, or the
        /// first back edge comes from that vertex; the -1 sentinel for no back edge does not match
        /// any index from GetIndex that is 0 or more.
        /// </summary>
        internal bool IsPertinent(int vertexIndex) {
            return LastRootHasLowpoint(vertexIndex) || GetFirstBackEdgeSourceIndex() == vertexIndex;
        }
        internal bool IsInactive(int vertexIndex) {
            return !IsPertinent(vertexIndex) && !IsExternallyActive(vertexIndex);
        }
        internal void AddGraphEdge(Az edge) {
            if (w == null) {
                w = new AI();
            }
            w.Add(edge);
        }
        internal AI GetGraphEdges() {
            return w;
        }
        internal void SetGraphEdges(AI edges) {
            w = edges;
        }
    }
    /// <summary>
    /// Circular doubly linked list of virtual roots with one sentinel cell whose root is null.
    /// First() and Last() therefore return null on an empty list instead of throwing.
    /// </summary>
    internal sealed class RootList {
        internal RootListCell sentinel;
        internal RootList() {
            sentinel = new RootListCell(null, null, null);
            sentinel.SetNext(sentinel);
            sentinel.SetPrevious(sentinel);
        }
        internal bool IsEmpty() {
            return sentinel.GetNext() == sentinel;
        }
        public jM t() {
            return new RootIterator(this);
        }
        internal RootListCell AddLast(VirtualRoot root) {
            // The sentinel's previous cell is the last one, so inserting after it appends; on an
            // empty list that cell is the sentinel itself.
            return sentinel.previous.InsertAfter(root);
        }
        internal void AddLast(RootListCell cell) {
            sentinel.previous.InsertAfter(cell);
        }
        internal RootListCell AddFirst(VirtualRoot root) {
            return sentinel.InsertAfter(root);
        }
        internal void AddFirst(RootListCell cell) {
            sentinel.InsertAfter(cell);
        }
        /// <summary>
        /// Links other's cells in after the current last cell. other's sentinel is not reset here.
        /// </summary>
        internal void AppendAll(RootList other) {
            LastCell().InsertAllAfter(other);
        }
        internal void PrependAll(RootList other) {
            sentinel.InsertAllAfter(other);
        }
        internal void AppendReversed(RootList other) {
            other.Reverse();
            AppendAll(other);
        }
        internal void PrependReversed(RootList other) {
            other.Reverse();
            PrependAll(other);
        }
        internal RootListCell FirstCell() {
            return sentinel.next;
        }
        internal RootListCell LastCell() {
            return sentinel.previous;
        }
        /// <summary>
        /// Throws when the list is empty, unlike First(), which returns null.
        /// </summary>
        internal VirtualRoot RemoveFirst() {
            RootListCell cell = sentinel.next;
            if (cell != sentinel) {
                VirtualRoot root = cell.GetRoot();
                cell.Unlink();
                return root;
            }
            throw new System.Exception("List is empty! Cannot remove any elements!");
        }
        internal VirtualRoot RemoveLast() {
            RootListCell cell = sentinel.previous;
            if (cell != sentinel) {
                VirtualRoot root = cell.GetRoot();
                cell.Unlink();
                return root;
            }
            throw new System.Exception("List is empty! Cannot remove any elements!");
        }
        internal VirtualRoot First() {
            return sentinel.next.GetRoot();
        }
        internal VirtualRoot Last() {
            return sentinel.previous.GetRoot();
        }
        /// <summary>
        /// Swaps next and previous on every cell including the sentinel, taking linear time; after
        /// a swap GetPrevious gives the old next, so the loop keeps walking forward until it
        /// returns to the sentinel.
        /// </summary>
        internal void Reverse() {
            RootListCell next = null;
            RootListCell cell = sentinel;
            do {
                next = cell.GetNext();
                cell.SetNext(cell.GetPrevious());
                cell.SetPrevious(next);
                cell = cell.GetPrevious();
            } while (cell != sentinel);
        }
        public override string ToString() {
            string text = "[";
            jM iterator = t();
            while (iterator.P) {
                if (Auo.K<string, string>(text, "[", 52, 11)) {
                    text = AuA.U<string, string>(text, ", ", 9, 125);
                }
                text = tL.F<string, string, string, string>(text, "(", AnQ.M<object>(iterator.g(), 707, 749), ")", 992, 'ϛ');
            }
            return text + "]";
        }
        private sealed class RootIterator : jM {
            internal RootListCell current;
            private readonly RootList list;
            public RootIterator(RootList owner) {
                list = owner;
                current = list.sentinel;
            }
            /// <summary>
            /// More roots remain while the cell after current is not the sentinel.
            /// </summary>
            public bool HasNext {
                get {
                    return current.next != list.sentinel;
                }
            }
            public object g() {
                current = current.next;
                return current.GetRoot();
            }
            /// <summary>
            /// Unlinks the root last returned and steps back to its predecessor, so the next g()
            /// moves to what followed the removed cell.
            /// </summary>
            public void R() {
                RootListCell before = current.previous;
                current.Unlink();
                current = before;
            }
        }
    }
    internal sealed class RootListCell {
        internal VirtualRoot root;
        internal RootListCell next;
        internal RootListCell previous;
        internal RootListCell(VirtualRoot root, RootListCell next, RootListCell previous) {
            this.root = root;
            this.next = next;
            this.previous = previous;
        }
        internal VirtualRoot GetRoot() {
            return root;
        }
        internal void SetNext(RootListCell cell) {
            next = cell;
        }
        internal void SetPrevious(RootListCell cell) {
            previous = cell;
        }
        internal RootListCell GetNext() {
            return next;
        }
        internal RootListCell GetPrevious() {
            return previous;
        }
        /// <summary>
        /// Bypasses this cell in both directions but leaves its own links as they were.
        /// </summary>
        internal void Unlink() {
            next.SetPrevious(previous);
            previous.SetNext(next);
        }
        internal void InsertAfter(RootListCell cell) {
            cell.SetNext(next);
            cell.SetPrevious(this);
            next.SetPrevious(cell);
            SetNext(cell);
        }
        /// <summary>
        /// Splices the whole of list right after this cell, keeping its order; an empty list
        /// changes nothing.
        /// </summary>
        internal void InsertAllAfter(RootList list) {
            if (!list.IsEmpty()) {
                next.SetPrevious(list.LastCell());
                list.LastCell().SetNext(next);
                SetNext(list.FirstCell());
                list.FirstCell().SetPrevious(this);
            }
        }
        internal RootListCell InsertAfter(VirtualRoot newRoot) {
            RootListCell cell = new RootListCell(newRoot, next, this);
            next.SetPrevious(cell);
            SetNext(cell);
            return cell;
        }
    }
    /// <summary>
    /// Node standing for the parent vertex inside the boundary of a child's component. Its index,
    /// GetVertex and label come from the parent vertex, and merged marks that its boundary has been
    /// moved into that vertex.
    /// </summary>
    internal sealed class VirtualRoot : EmbeddingNode {
        private EmbeddingVertex parent;
        private EmbeddingVertex child;
        private RootListCell pertinentCell;
        private bool merged;
        internal VirtualRoot(EmbeddingVertex parent, EmbeddingVertex child) {
            this.parent = parent;
            this.child = child;
        }
        public override string ToString() {
            if (boundary != null) {
                object[] parts = new object[5];
                parts[0] = GetIndex();
                parts[1] = "^";
                parts[2] = child.GetIndex();
                parts[3] = ": ";
                parts[4] = AnQ.M<object>(boundary, 146, 188);
                return AnA.g(parts, 940, 986);
            }
            return string.Concat(GetIndex(), "^", child.GetIndex());
        }
        internal override string GetLabel() {
            return QI.b<object, object, object>(GetIndex(), "^", child.GetIndex(), 290, 351);
        }
        internal override EmbeddingVertex GetVertex() {
            return parent;
        }
        internal EmbeddingVertex GetChild() {
            return child;
        }
        /// <summary>
        /// Reverses the boundary in constant time and negates the sign of the child's parent edge,
        /// when there is a child.
        /// </summary>
        internal void Flip() {
            boundary.Reverse();
            if (child != null) {
                child.GetParentEdge().Flip();
            }
        }
        /// <summary>
        /// Removes the root from its pertinent list through the stored cell and forgets that cell,
        /// so a second Merge does not unlink it again.
        /// </summary>
        internal void Merge() {
            merged = true;
            if (pertinentCell != null) {
                pertinentCell.Unlink();
            }
            pertinentCell = null;
        }
        /// <summary>
        /// Only clears the flag; the root is not put back into any pertinent list.
        /// </summary>
        internal void Unmerge() {
            merged = false;
        }
        internal void SetPertinentCell(RootListCell cell) {
            pertinentCell = cell;
        }
        internal override int GetIndex() {
            return parent.GetIndex();
        }
        /// <summary>
        /// Both tests read the child's lowpoint, never the parent's.
        /// </summary>
        internal bool HasLowpointBelow(int vertexIndex) {
            return child.GetLowpoint() < vertexIndex;
        }
        internal bool HasLowpoint(int vertexIndex) {
            return child.GetLowpoint() == vertexIndex;
        }
        internal override bool IsMerged() {
            return merged;
        }
    }
    /// <summary>
    /// Edge inserted by a merge to bypass a merged root. It has no original edges, is never
    /// unembedded, and carries a length that can change.
    /// </summary>
    internal sealed class ShortcutEdge : EmbeddingEdge {
        internal int length;
        public ShortcutEdge(EmbeddingNode source, EmbeddingNode target, int length) : base(source, target) {
            this.length = length;
        }
        internal override int GetLength() {
            return length;
        }
        internal void SetLength(int newLength) {
            length = newLength;
        }
        internal override bool IsShortcut() {
            return true;
        }
        internal override bool IsUnembedded() {
            return false;
        }
    }
    /// <summary>
    /// Supplies iteration order for a graph: OC walks the edges of one node through node.z(), and
    /// fS walks all nodes through r.SK(). Both iterators reject removal.
    /// </summary>
    internal class TreeOrdering : AMj {
        internal TreeOrdering() {
        }
        internal TreeOrdering(zaldaNia.jalsaTro.Algorithms.Graph graph) : base(graph) {
        }
        protected override void ff() {
        }
        internal override jM OC(YG node) {
            return new EdgeIterator(node);
        }
        internal override jM fS() {
            return new NodeIterator(this);
        }
        private sealed class EdgeIterator : jM {
            internal Yo cursor;
            public EdgeIterator(YG node) {
                cursor = node.z();
            }
            public bool HasNext {
                get {
                    return cursor.r;
                }
            }
            public object g() {
                Az edge = cursor.l;
                cursor.v();
                return edge;
            }
            public void R() {
                throw new System.NotSupportedException("You cannot remove an element from a tree ordering!");
            }
        }
        private sealed class NodeIterator : jM {
            internal Yu cursor;
            private readonly TreeOrdering ordering;
            public NodeIterator(TreeOrdering owner) {
                ordering = owner;
                cursor = ordering.r.SK();
            }
            public bool HasNext {
                get {
                    return cursor.r;
                }
            }
            public object g() {
                YG node = cursor.y;
                cursor.v();
                return node;
            }
            public void R() {
                throw new System.NotSupportedException("You cannot remove an element from a tree ordering!");
            }
        }
    }
    /// <summary>
    /// When nodes is set, nodes are visited in array order; otherwise the base ordering is used.
    /// </summary>
    internal sealed class ArrayTreeOrdering : TreeOrdering {
        internal YG[] nodes;
        public ArrayTreeOrdering() {
            nodes = null;
        }
        protected override void ff() {
        }
        internal override jM fS() {
            if (nodes == null) {
                return base.fS();
            }
            return new ArrayIterator(this);
        }
        private sealed class ArrayIterator : jM {
            internal int position;
            private readonly ArrayTreeOrdering ordering;
            public ArrayIterator(ArrayTreeOrdering owner) {
                ordering = owner;
                position = 0;
            }
            /// <summary>
            /// Each g() returns the element at position and then moves past it, so iteration ends
            /// after nodes.Length calls.
            /// </summary>
            public bool HasNext {
                get {
                    return position < ordering.nodes.Length;
                }
            }
            public object g() {
                position++;
                return ordering.nodes[position - 1];
            }
            /// <summary>
            /// Does nothing here, so removal requests are ignored rather than rejected as in the
            /// base iterators.
            /// </summary>
            public void R() {
            }
        }
    }
}
