/*
 * Keeps the state of an incremental graph embedding: each EmbeddingNode owns a SymmetricList of
 * EmbeddingEdges, and most node methods only read or change the two ends of that list.
 * SymmetricList cells carry no direction, so a whole list reverses in constant time by swapping
 * its sentinels, and splicing one list into another leaves the source empty. Each EmbeddingVertex
 * keeps its number, lowpoint and least ancestor, plus a RootList of VirtualRoots. MergeRoot
 * bridges the two joined end edges with a new edge, marks the root merged, unlinks it from its
 * RootList and splices its adjacency onto one end of the vertex. Edges whose source was merged
 * resolve it to the root's vertex the next time GetSource or Opposite is called. Tree orderings
 * for iterating nodes and edges, and two comparers, complete the file.
 */
using zaldaNia.jalsaTro.Algorithms;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

namespace T
{
    /// <summary>
    /// Common base of vertices and virtual roots. The embedding code treats the two ends of
    /// adjacency as ordered positions: side 0 is the first edge and side 1 is the last.
    /// </summary>
    abstract class EmbeddingNode
    {

        /// <summary>
        /// Created in the constructor and handed out by reference through GetAdjacency, so a caller
        /// that splices it, as MergeRoot does with a root's list, changes this node's state
        /// directly.
        /// </summary>
        internal SymmetricList adjacency;

        internal EmbeddingNode()
        {
            adjacency = new SymmetricList();
        }

        internal abstract string GetLabel();

        internal abstract int GetNumber();

        internal abstract EmbeddingVertex GetVertex();

        internal virtual string GetAdjacencyString()
        {
            return Bm.D<object>(adjacency, 13, 112);
        }

        internal virtual SymmetricList GetAdjacency()
        {
            return adjacency;
        }

        internal virtual EmbeddingEdge GetOppositeEnd(EmbeddingEdge edge)
        {
            return adjacency.Opposite(edge);
        }

        internal virtual EmbeddingEdge GetFirstEdge()
        {
            return this.adjacency.First();
        }

        internal virtual EmbeddingEdge GetLastEdge()
        {
            return adjacency.Last();
        }

        /// <summary>
        /// Side 0 selects the first edge and any other value selects the last; on a one-edge list
        /// both give that same edge.
        /// </summary>
        internal virtual EmbeddingEdge GetEndEdge(int side)
        {
            if (side == 0)
            {
                return adjacency.First();
            }
            else
            {
                return adjacency.Last();
            }
        }

        /// <summary>
        /// Reports which end holds edge only when the two ends differ. With one edge, with the same
        /// edge at both ends, or with an empty list, the ends can't be told apart and the caller's
        /// defaultSide is returned instead; MergeRoot passes the opposite of the side it came from.
        /// An edge at neither end throws.
        /// </summary>
        internal virtual int GetSide(EmbeddingEdge edge, int defaultSide)
        {
            if (adjacency.HasTwoEnds())
            {
                if (adjacency.First() == edge)
                {
                    return 0;
                }
                else if (adjacency.Last() == edge)
                {
                    return 1;
                }
                else
                {
                    throw new System.Exception("Edge " + Bm.D<object>(edge, 231, 154) + " not adjacent to the node" + Bm.D<object>(this, 257, 380) + "!");
                }
            }
            else
            {
                return defaultSide;
            }
        }

        /// <summary>
        /// Checks the first end before the last, so at most one edge is removed. The removed edge
        /// is returned so MergeRoot can put it back; null means neither end edge is unembedded. The
        /// list must hold at least one edge, since First() on an empty list yields null.
        /// </summary>
        internal virtual EmbeddingEdge RemoveUnembeddedEndEdge()
        {
            if (this.adjacency.First().IsUnembedded())
            {
                return adjacency.FirstCell().Unlink().GetEdge();
            }
            else if (adjacency.Last().IsUnembedded())
            {
                return adjacency.LastCell().Unlink().GetEdge();
            }
            return null;
        }

        internal virtual bool HasTwoEnds()
        {
            return adjacency.HasTwoEnds();
        }

        internal virtual SymmetricListCell AddLast(EmbeddingEdge edge)
        {
            return adjacency.AddLast(edge);
        }

        internal virtual SymmetricListCell AddFirst(EmbeddingEdge edge)
        {
            return adjacency.AddFirst(edge);
        }

        /// <summary>
        /// Removes the shortcut at the given end from this node and then from the node at its other
        /// end, so both adjacency lists drop it. The call throws when the edge at that end is not a
        /// shortcut or when side is neither 0 nor 1.
        /// </summary>
        internal virtual void RemoveShortcut(int side)
        {
            EmbeddingNode node = null;
            EmbeddingEdge shortcut = null;
            if (side == 0 && this.adjacency.First().IsShortcut())
            {
                // The far node is looked up before unlinking, while the edge is still read from
                // this list.
                node = this.adjacency.First().Opposite(this);
                shortcut = this.adjacency.FirstCell().Unlink().GetEdge();
            }
            else if (side == 1 && this.adjacency.Last().IsShortcut())
            {
                node = this.adjacency.Last().Opposite(this);
                shortcut = this.adjacency.LastCell().Unlink().GetEdge();
            }
            else
            {
                throw new System.Exception("Couldn't find any Shortcut-Edge!");
            }

            // On the far node the shortcut is unlinked only if it sits at one of that node's ends,
            // with the first end checked first.
            if (node.GetFirstEdge() == shortcut)
            {
                node.GetAdjacency().FirstCell().Unlink();
            }
            else if (node.GetLastEdge() == shortcut)
            {
                node.GetAdjacency().LastCell().Unlink();
            }
        }


        /// <summary>
        /// Adds edge next to endEdge, which must be one of this node's end edges. With two distinct
        /// ends, the matching end decides the position; with a single edge, first and last are the
        /// same, so side decides. Example: adjacency [e1], endEdge e1, side 1 gives [e1, edge], and
        /// side 0 gives [edge, e1].
        /// </summary>
        internal virtual void InsertAtEnd(EmbeddingEdge edge, EmbeddingEdge endEdge, int side)
        {
            // This test comes first, so the single-edge case, where e1 is both first and last, is
            // always handled here and never falls through to AddLast below.
            if (this.adjacency.First() == endEdge)
            {
                if (HasTwoEnds())
                {
                    AddFirst(edge);
                }
                else if (side == 0)
                {
                    AddFirst(edge);
                }
                else
                {
                    AddLast(edge);
                }
            }
            else if (this.adjacency.Last() == endEdge)
            {
                AddLast(edge);
            }
            else
            {
                throw new System.Exception("Edge was not found!");
            }
        }

        /// <summary>
        /// An end edge is unlinked in constant time; an inner edge falls back to
        /// SymmetricList.Remove, which walks the list and compares by reference.
        /// </summary>
        internal virtual void RemoveEdge(EmbeddingEdge edge)
        {
            if (this.adjacency.First() == edge)
            {
                this.adjacency.FirstCell().Unlink();
            }
            else if (adjacency.Last() == edge)
            {
                this.adjacency.LastCell().Unlink();
            }
            else
            {
                this.adjacency.Remove(edge);
            }
        }

        /// <summary>
        /// Plain nodes report false; VirtualRoot overrides this, and EmbeddingEdge checks it to
        /// redirect a merged source to the root's vertex.
        /// </summary>
        internal virtual bool IsMerged()
        {
            return false;
        }
    }
    /// <summary>
    /// Doubly linked list whose cells hold two neighbour links without a fixed direction, so a walk
    /// always needs the cell it came from to pick the next one. head and tail are sentinels whose
    /// null link marks their outer side: head.GetOther(null) is the first cell and
    /// tail.GetOther(null) the last, or the opposite sentinel when the list is empty.
    /// </summary>
    sealed class SymmetricList
    {
        SymmetricListCell head, tail;

        /// <summary>
        /// After these steps head.left is tail, head.right is null, tail.right is head and
        /// tail.left is null, so each sentinel's null link faces outward. Clear restores exactly
        /// this layout.
        /// </summary>
        internal SymmetricList()
        {
            head = new SymmetricListCell(null, null, null);
            this.tail = new SymmetricListCell(null, null, this.head);
            this.head.SetLink(0, this.tail);
        }

        /// <summary>
        /// The list is empty exactly when the cell after head is the tail sentinel.
        /// </summary>
        internal bool IsEmpty()
        {
            return head.GetOther(null) == tail;
        }

        /// <summary>
        /// Rewires only the two sentinels; cells that were in the list keep their own links. For
        /// that reason InsertListAwayFrom calls this only after those cells have been spliced into
        /// another list.
        /// </summary>
        internal void Clear()
        {
            this.head.SetLink(0, this.tail);
            this.head.SetLink(1, null);
            this.tail.SetLink(1, this.head);
            this.tail.SetLink(0, null);
        }

        /// <summary>
        /// Swapping the sentinels is enough because cells have no direction: the old last cell is
        /// now reached from head. Reversal therefore takes constant time, which AppendReversed,
        /// PrependReversed and VirtualRoot.Flip rely on.
        /// </summary>
        internal void Reverse()
        {
            SymmetricListCell cell = this.head;
            this.head = this.tail;
            this.tail = cell;
        }

        public vY GetIterator()
        {
            return new ElementIterator(this);
        }

        internal SymmetricListCell AddLast(EmbeddingEdge edge)
        {
            SymmetricListCell cell = new SymmetricListCell(edge, null, null);
            AddLastCell(cell);
            return cell;
        }

        /// <summary>
        /// Finds the last cell and its inner neighbour, then inserts on the side of the last cell
        /// that faces away from that neighbour, between it and tail. On an empty list the last cell
        /// is head and its inner neighbour is null, so the new cell lands between head and tail.
        /// </summary>
        internal void AddLastCell(SymmetricListCell cell)
        {
            SymmetricListCell beforeLast = tail.GetOther(null).GetOther(this.tail);
            this.tail.GetOther(null).InsertAwayFrom(beforeLast, cell);
        }

        internal SymmetricListCell AddFirst(EmbeddingEdge edge)
        {
            SymmetricListCell cell = new SymmetricListCell(edge, null, null);
            AddFirstCell(cell);
            return cell;
        }

        /// <summary>
        /// head's null link is its outer side, so inserting away from null places the cell between
        /// head and the old first cell.
        /// </summary>
        internal void AddFirstCell(SymmetricListCell cell)
        {
            this.head.InsertAwayFrom(null, cell);
        }

        /// <summary>
        /// Splices every cell of list after the last cell in constant time, using the same sentinel
        /// reasoning as AddLastCell; list is cleared by the splice.
        /// </summary>
        internal void AppendList(SymmetricList list)
        {
            SymmetricListCell beforeLast = this.tail.GetOther(null).GetOther(this.tail);
            this.tail.GetOther(null).InsertListAwayFrom(beforeLast, list);
        }

        internal void PrependList(SymmetricList list)
        {
            this.head.InsertListAwayFrom(null, list);
        }

        /// <summary>
        /// list is reversed in place before the splice, so the caller's list ends up reversed and
        /// then emptied.
        /// </summary>
        internal void AppendReversed(SymmetricList list)
        {
            list.Reverse();
            AppendList(list);
        }

        internal void PrependReversed(SymmetricList list)
        {
            list.Reverse();
            PrependList(list);
        }

        /// <summary>
        /// Advances the iterator until it returns edge, comparing by reference, then lets the
        /// iterator unlink the cell it returned last.
        /// </summary>
        internal void Remove(EmbeddingEdge edge)
        {
            vY iterator = GetIterator();
            while (iterator.T)
            {
                if (iterator.J() == (object) edge)
                    break;
            }
            iterator.L();
        }

        internal SymmetricListCell FirstCell()
        {
            return head.GetOther(null);
        }

        internal SymmetricListCell LastCell()
        {
            return this.tail.GetOther(null);
        }

        internal SymmetricListCell Head()
        {
            return head;
        }

        internal SymmetricListCell Tail()
        {
            return tail;
        }

        /// <summary>
        /// On an empty list this reaches the tail sentinel, whose edge is null, so First returns
        /// null there; Last does the same through head.
        /// </summary>
        internal EmbeddingEdge First()
        {
            return head.GetOther(null).GetEdge();
        }

        internal EmbeddingEdge Last()
        {
            return this.tail.GetOther(null).GetEdge();
        }

        /// <summary>
        /// Steps from the first cell away from head; on a one-element list the next cell is tail,
        /// whose edge is null.
        /// </summary>
        internal EmbeddingEdge Second()
        {
            SymmetricListCell cell = this.head.GetOther(null);
            if (cell != null) cell = cell.GetOther(this.head);
            return cell.GetEdge();
        }

        internal SymmetricListCell SecondCell()
        {
            SymmetricListCell cell = head.GetOther(null);
            if (cell != null) cell = cell.GetOther(this.head);
            return cell;
        }

        /// <summary>
        /// Takes the last cell's inner neighbour; on a one-element list that is head, whose edge is
        /// null.
        /// </summary>
        internal EmbeddingEdge SecondToLast()
        {
            SymmetricListCell cell = this.tail.GetOther(null).GetOther(tail);
            if (cell != null) return cell.GetEdge();
            return null;
        }

        internal SymmetricListCell SecondToLastCell()
        {
            SymmetricListCell cell = this.tail.GetOther(null).GetOther(this.tail);
            if (cell != null) return cell;
            return null;
        }

        /// <summary>
        /// Serves the splice in InsertListAwayFrom: it redirects the last cell's link from tail to
        /// cell and leaves tail untouched, and the list is cleared right afterwards.
        /// </summary>
        internal void LinkLastTo(SymmetricListCell cell)
        {
            this.tail.GetOther(null).ReplaceLink(tail, cell);
        }

        internal void LinkFirstTo(SymmetricListCell cell)
        {
            this.head.GetOther(null).ReplaceLink(this.head, cell);
        }

        /// <summary>
        /// Given one end edge, returns the edge at the other end. With a single element both ends
        /// hold that element, so it is returned itself. An inner edge or an empty list throws.
        /// </summary>
        internal EmbeddingEdge Opposite(EmbeddingEdge edge)
        {
            if (!IsEmpty())
            {
                if (this.head.GetOther(null).GetEdge() == edge)
                {
                    return tail.GetOther(null).GetEdge();
                }
                else if (this.tail.GetOther(null).GetEdge() == edge)
                {
                    return head.GetOther(null).GetEdge();
                }
                else
                {
                    throw new System.Exception(NG.D(new string[] { "Element ", Bm.D<object>(edge, 118, 11), " is not at one of the ends of the list ", Bm.D<object>(this, 732, 673), "!" }, 880, 871));
                }
            }
            throw new System.Exception("Cannot search for the opposite element if list is empty!");
        }

        /// <summary>
        /// False for an empty list and whenever the first and last edges are the same object, as in
        /// a one-edge list.
        /// </summary>
        internal bool HasTwoEnds()
        {
            return (!IsEmpty()) && (head.GetOther(null).GetEdge() != this.tail.GetOther(null).GetEdge());
        }

        public override string ToString()
        {
            string s = "[";
            vY iterator = this.GetIterator();
            while (iterator.T)
            {
                if (tN.s<string, string>(s, "[", 987, 953))
                    s = fU.CH.W<string, string>(s, ", ", 628, 526);
                s = YYf.bYz.p<string, string, string, string>(s, "(", Bm.D<object>(iterator.J(), 199, 186), ")", 20, ';');
            }
            return s + "]";
        }


        /// <summary>
        /// Walks from head toward tail and keeps both the previous and the current cell, because a
        /// cell alone can't tell its direction. current starts at head and previous at null, which
        /// matches head's outer link.
        /// </summary>
        sealed class ElementIterator : vY
        {
            internal SymmetricListCell previous, current;
            private readonly SymmetricList list;

            public ElementIterator(SymmetricList list)
            {
                this.list = list;
                previous = null;
                current = this.list.head;
            }

            /// <summary>
            /// True while the cell after current is not the tail sentinel.
            /// </summary>
            public bool T
            {
                get
                {
                    return current.GetOther(previous) != list.tail;
                }
            }

            /// <summary>
            /// Moves one cell forward and returns its edge; after the call, current is the cell
            /// just returned.
            /// </summary>
            public object J()
            {
                SymmetricListCell cell = current;
                current = current.GetOther(previous);
                previous = cell;
                return current.GetEdge();
            }

            /// <summary>
            /// Removes the cell last returned by J. It moves current back to that cell's
            /// predecessor, recomputes previous from there, and unlinks the cell beyond. Afterwards
            /// current.GetOther(previous) reaches the cell that followed the removed one, so the
            /// walk goes on normally.
            /// </summary>
            public void L()
            {
                SymmetricListCell cell = previous;
                previous = previous.GetOther(current);
                current = cell;
                current.GetOther(previous).Unlink();
            }
        }
    }
    partial class EmbeddingEdge
    {
        /// <summary>
        /// source is replaced by a merged root's vertex on its next access through GetSource or
        /// Opposite; target is never redirected.
        /// </summary>
        private EmbeddingNode source, target;
        private bool embedded;
        /// <summary>
        /// Starts at 1; Flip toggles it between 1 and -1, and VirtualRoot.Flip applies that to a
        /// child's parent edge.
        /// </summary>
        private int sign;

        /// <summary>
        /// Ordinary edge: k is set to a new collection holding edge, which makes IsShortcut false.
        /// </summary>
        internal EmbeddingEdge(EmbeddingNode source, EmbeddingNode target, YZ edge)
        {
            sign = 1;
            this.k = null;
            this.k = new Yi();
            this.k.Add(edge);
            this.source = source;
            this.target = target;
        }

        /// <summary>
        /// Leaves k null, so IsShortcut returns true; ShortcutEdge builds on this constructor.
        /// </summary>
        internal EmbeddingEdge(EmbeddingNode source, EmbeddingNode target)
        {
            sign = 1;
            this.k = null;
            this.source = source;
            this.target = target;
        }

        /// <summary>
        /// Starts from the two labels joined by an arrow, then alters the text for a negative sign
        /// and for a shortcut, and appends " (ne)" while the edge is not embedded.
        /// </summary>
        public override string ToString()
        {
            string s = YNc.bQY.i<string, string, string>(source.GetLabel(), "->", target.GetLabel(), 'Ϲ', 919);
            if (sign < 0)
            {
                s = fU.CH.W<string, string>("-", s, 64, 58);
            }
            if (IsShortcut())
            {
                s = fU.CH.W<string, string>(s, "*", 229, 159);
            }
            if (!IsEmbedded())
            {
                s += " (ne)";
            }
            return s;
        }

        internal virtual Yi GetEdges()
        {
            return k;
        }

        internal virtual bool IsShortcut()
        {
            return k == null;
        }

        /// <summary>
        /// Needs a non-null k, so edges built without one never count as unembedded, even before
        /// SetEmbedded.
        /// </summary>
        internal virtual bool IsUnembedded()
        {
            return k != null && (!embedded);
        }

        /// <summary>
        /// When the source is a merged VirtualRoot, it is first replaced by that root's vertex, so
        /// an edge created against a root still works after the root's adjacency has been spliced
        /// into its vertex. Matching is by reference; a node at neither end throws.
        /// </summary>
        internal virtual EmbeddingNode Opposite(EmbeddingNode node)
        {
            if (source.IsMerged())
            {
                source = source.GetVertex();
            }
            if (source == node)
            {
                return target;
            }
            if (target == node)
            {
                return source;
            }
            throw new System.Exception("The edge " + Bm.D<object>(this, 950, 971) + " is not connected to the node " + Bm.D<object>(node, 307, 334) + "!");
        }

        internal virtual void SetSource(EmbeddingNode node)
        {
            source = node;
        }

        /// <summary>
        /// Applies the same merged-root redirect as Opposite before returning the source.
        /// </summary>
        internal virtual EmbeddingNode GetSource()
        {
            if (source.IsMerged())
            {
                source = source.GetVertex();
            }
            return source;
        }

        internal virtual EmbeddingNode GetTarget()
        {
            return target;
        }

        internal virtual void Flip()
        {
            sign *= -1;
        }

        internal virtual int GetSign()
        {
            return sign;
        }

        internal virtual void AddEdge(YZ edge)
        {
            k.Add(edge);
        }

        /// <summary>
        /// Returns 0 for edges whose k is null.
        /// </summary>
        internal virtual int EdgeCount()
        {
            if (k == null) return 0;
            return k.X;
        }

        internal virtual YZ GetEdge()
        {
            return (YZ) k.a;
        }

        internal virtual void SetEmbedded()
        {
            embedded = true;
        }

        internal virtual bool IsEmbedded()
        {
            return embedded;
        }

        /// <summary>
        /// An ordinary edge counts as 1. ShortcutEdge returns its stored length instead, and
        /// MergeRoot adds two of these values to size a new bridging edge.
        /// </summary>
        internal virtual int GetLength()
        {
            return 1;
        }
    }
    /// <summary>
    /// left and right are just the two links; which one points toward the list head can differ from
    /// cell to cell after reversals and splices. Methods therefore take the neighbour they came
    /// from rather than a direction.
    /// </summary>
    sealed class SymmetricListCell
    {
        internal SymmetricListCell left, right;
        internal EmbeddingEdge edge;

        internal SymmetricListCell(EmbeddingEdge edge, SymmetricListCell left, SymmetricListCell right)
        {
            this.edge = edge;
            this.left = left;
            this.right = right;
        }

        internal EmbeddingEdge GetEdge()
        {
            return edge;
        }

        /// <summary>
        /// Returns the link that is not from. When from equals left, right is returned, so an
        /// unlinked cell asked from null returns its null right link. A from that is neither link
        /// throws.
        /// </summary>
        internal SymmetricListCell GetOther(SymmetricListCell from)
        {
            if (from == left || from == right)
            {
                if (from == left)
                {
                    return right;
                }
                if (from == right)
                {
                    return left;
                }
            }
            throw new System.Exception("Link not known!");
        }

        /// <summary>
        /// Side 0 maps to left and any other value to right; SetLink and InsertAt use the same
        /// mapping.
        /// </summary>
        internal SymmetricListCell GetLink(int side)
        {
            if (side == 0)
            {
                return left;
            }
            else
            {
                return right;
            }
        }

        internal void SetLink(int side, SymmetricListCell cell)
        {
            if (side == 0)
            {
                left = cell;
            }
            else
            {
                right = cell;
            }
        }

        /// <summary>
        /// Replaces whichever link equals oldLink; if both links equal it, only left changes. An
        /// unknown oldLink throws.
        /// </summary>
        internal void ReplaceLink(SymmetricListCell oldLink, SymmetricListCell newLink)
        {
            if (oldLink == left || oldLink == right)
            {
                if (oldLink == left)
                {
                    left = newLink;
                    return;
                }
                if (oldLink == right)
                {
                    right = newLink;
                    return;
                }
            }
            throw new System.Exception("Link not known!");
        }

        internal int GetSide(SymmetricListCell neighbor)
        {
            if (neighbor == left || neighbor == right)
            {
                if (neighbor == left)
                {
                    return 0;
                }
                if (neighbor == right)
                {
                    return 1;
                }
            }
            throw new System.Exception("Element not adjacent to this element!");
        }

        /// <summary>
        /// Joins the two neighbours to each other and clears this cell's links, skipping null
        /// neighbours, so calling it again on an unlinked cell changes nothing. Returning this cell
        /// lets callers chain GetEdge.
        /// </summary>
        internal SymmetricListCell Unlink()
        {
            if (left != null)
            {
                left.ReplaceLink(this, right);
            }
            if (right != null)
            {
                right.ReplaceLink(this, left);
            }
            left = null;
            right = null;
            return this;
        }

        /// <summary>
        /// Puts cell on the side of this cell opposite from: when from is left, cell goes between
        /// this and right, and otherwise between this and left. The neighbour on that side must be
        /// non-null, since ReplaceLink is called on it.
        /// </summary>
        internal void InsertAwayFrom(SymmetricListCell from, SymmetricListCell cell)
        {
            if (from == left || from == right)
            {
                if (from == left)
                {
                    right.ReplaceLink(this, cell);
                    cell.SetLink(1, right);
                    right = cell;
                    cell.SetLink(0, this);
                    return;
                }
                if (from == right)
                {
                    left.ReplaceLink(this, cell);
                    cell.SetLink(0, left);
                    left = cell;
                    cell.SetLink(1, this);
                    return;
                }
            }
            throw new System.Exception("Link not known!");
        }

        /// <summary>
        /// Splices all cells of list in constant time on the side away from from. The neighbour on
        /// that side is linked to the list's last cell, and this cell to its first. The list is
        /// then cleared so its sentinels no longer reach the moved cells; an empty list changes
        /// nothing.
        /// </summary>
        internal void InsertListAwayFrom(SymmetricListCell from, SymmetricList list)
        {
            if (!list.IsEmpty())
            {
                if (from == left)
                {
                    right.ReplaceLink(this, list.LastCell());
                    list.LinkLastTo(right);
                    this.right = list.FirstCell();
                    list.LinkFirstTo(this);
                }
                else if (from == right)
                {
                    left.ReplaceLink(this, list.LastCell());
                    list.LinkLastTo(left);
                    left = list.FirstCell();
                    list.LinkFirstTo(this);
                }
                else
                {
                    throw new System.Exception("Link not known!");
                }
                list.Clear();
            }
        }

        /// <summary>
        /// Places cell between this and its neighbour on side. The new cell keeps the same
        /// orientation: its side link points outward and its side ^ 1 link points back to this
        /// cell. The neighbour must exist.
        /// </summary>
        internal SymmetricListCell InsertAt(int side, SymmetricListCell cell)
        {
            SymmetricListCell neighbor = GetLink(side);
            cell.SetLink(side, neighbor);
            cell.SetLink(side ^ 1, this);
            neighbor.ReplaceLink(this, cell);
            SetLink(side, cell);
            return cell;
        }
        internal SymmetricListCell InsertAt(int side, EmbeddingEdge edge)
        {
            return this.InsertAt(side, new SymmetricListCell(edge, null, null));
        }
    }

    sealed partial class EmbeddingVertex : EmbeddingNode
    {
        private fU node;
        /// <summary>
        /// All three numbers start equal to number, both in the constructor and in Reset;
        /// UpdateLeastAncestor keeps lowpoint no larger than leastAncestor.
        /// </summary>
        private int number, leastAncestor, lowpoint;
        /// <summary>
        /// VirtualRoots that belong to this vertex. IsExternallyActive reads the first entry and
        /// HasPertinentChildRoot reads the last.
        /// </summary>
        private RootList childRoots;
        private EmbeddingEdge parentEdge;

        /// <summary>
        /// The early assignments to number, lowpoint, leastAncestor and node are overwritten at the
        /// end. The net state is that all three numbers equal number, w and s are new, and v is
        /// null.
        /// </summary>
        internal EmbeddingVertex(fU node, int number, EmbeddingEdge parentEdge)
        {
            this.number = -1;
            leastAncestor = int.MaxValue;
            this.lowpoint = int.MaxValue;
            this.node = null;
            childRoots = new RootList();
            this.w = new Yi();
            this.s = new Yi();
            this.v = null;
            this.node = node;
            this.number = number;
            this.lowpoint = number;
            leastAncestor = number;
            this.parentEdge = parentEdge;
        }

        public override string ToString()
        {
            if (this.adjacency != null)
            {
                return Ytl.t(GetNumber(), 762, 752) + ": " + Bm.D<object>(adjacency, 651, 758);
            }
            return Convert.ToString(GetNumber());
        }

        internal override string GetLabel()
        {
            return Ytl.t(GetNumber(), 857, 851);
        }

        internal override EmbeddingVertex GetVertex()
        {
            return this;
        }

        internal RootListCell AddChildRootLast(VirtualRoot root)
        {
            return childRoots.AddLast(root);
        }

        internal RootListCell AddChildRootFirst(VirtualRoot root)
        {
            return childRoots.AddFirst(root);
        }

        internal RootList GetChildRoots()
        {
            return childRoots;
        }

        internal Yi GetForwardEdges()
        {
            return this.w;
        }

        /// <summary>
        /// Joins root into this vertex on the given side. The end edge root uses on rootSide and
        /// the one this vertex uses on side are bridged by a new edge between their far nodes,
        /// which is returned. Example: side 0, rootSide 0, root [a..b], vertex [c..d]: the root
        /// flips to [b..a] and prepending gives [b..a, c..d], so a meets c. With rootSide 1 no flip
        /// is needed: [a..b, c..d].
        /// </summary>
        internal EmbeddingEdge MergeRoot(VirtualRoot root, int rootSide, int side)
        {
            EmbeddingEdge rootEdge = root.GetEndEdge(rootSide);
            if (rootEdge == null)
            {
                ss.Hu.ap.k<string, System.IO.TextWriter>(YGm.G(23, '/'), "Error!", 'Ǫ', 419);
            }
            EmbeddingNode rootNeighbor = rootEdge.Opposite(root);
            // When rootNeighbor's list has no distinct ends, the side opposite rootSide is
            // assumed.
            int rootNeighborSide = rootNeighbor.GetSide(rootEdge, rootSide ^ 1);
            EmbeddingEdge edge = GetEndEdge(side);
            EmbeddingNode neighbor = edge.Opposite(this);
            // An unembedded edge at one of neighbor's ends would hide which end holds edge. It is
            // taken off before GetSide and put back on that same side once the bridging edge
            // exists.
            EmbeddingEdge unembedded = neighbor.RemoveUnembeddedEndEdge();
            int neighborSide = neighbor.GetSide(edge, side ^ 1);
            // The length adds the two bridged lengths: two ordinary edges give 2, and an existing
            // shortcut of length 3 next to an ordinary edge gives 4.
            EmbeddingEdge shortcut = YcU.Y(rootNeighbor, neighbor, rootNeighborSide, neighborSide, rootEdge.GetLength() + edge.GetLength());
            if (unembedded != null)
            {
                if (neighborSide == 0)
                {
                    neighbor.AddFirst(unembedded);
                }
                else if (neighborSide == 1)
                {
                    neighbor.AddLast(unembedded);
                }
            }

            // Marks root merged and unlinks it from the RootList cell it stored; from now on,
            // edges whose source is root report this vertex.
            root.Merge();
            // Equal sides need a reversal so that the root's rootSide edge ends up next to this
            // vertex's side edge, not on the outer end. Flip also toggles the sign of the child's
            // parent edge.
            if (rootSide == side)
            {
                root.Flip();
            }

            // Splicing the root's list empties it, so the root keeps no adjacency of its own after
            // the merge.
            if (side == 0)
            {
                this.adjacency.PrependList(root.GetAdjacency());
            }
            else
            {
                this.adjacency.AppendList(root.GetAdjacency());
            }
            return shortcut;
        }

        /// <summary>
        /// The pending collection is created on first use, so GetPendingRoots returns null until a
        /// root is added.
        /// </summary>
        internal void AddPendingRoot(VirtualRoot root)
        {
            if (cod == null) cod = new Yi();
            cod.Add(root);
        }

        /// <summary>
        /// Appends each pending root's adjacency to the last end of this vertex in collection order
        /// and marks the root merged, without flips or bridging edges. The pending collection
        /// itself is left unchanged.
        /// </summary>
        internal void MergePendingRoots()
        {
            if (cod != null)
            {
                vY iterator = cod.m();
                while (iterator.T)
                {
                    VirtualRoot root = (VirtualRoot) iterator.J();
                    adjacency.AppendList(root.GetAdjacency());
                    root.Merge();
                }
            }
        }

        internal Yi GetPendingRoots()
        {
            return cod;
        }

        internal override int GetNumber()
        {
            return number;
        }

        /// <summary>
        /// Reuses this vertex with a new number and parent edge. leastAncestor and lowpoint go back
        /// to the new number, while the child roots and edge collections stay as they are.
        /// </summary>
        internal void Reset(int number, EmbeddingEdge parentEdge)
        {
            this.number = number;
            leastAncestor = number;
            this.lowpoint = number;
            this.parentEdge = parentEdge;
        }

        internal fU GetNode()
        {
            return node;
        }

        internal EmbeddingEdge GetParentEdge()
        {
            return parentEdge;
        }

        /// <summary>
        /// Gives -1 for a vertex without a parent edge; otherwise gives the number of the node at
        /// the edge's other end, with a merged source resolved by Opposite.
        /// </summary>
        internal int GetParentNumber()
        {
            if (parentEdge == null) return -1;
            return parentEdge.Opposite(this).GetNumber();
        }

        /// <summary>
        /// After value has been combined into leastAncestor, lowpoint is lowered to it when larger,
        /// which keeps lowpoint &lt;= leastAncestor.
        /// </summary>
        internal void UpdateLeastAncestor(int value)
        {
            leastAncestor = xw.xI.d(leastAncestor, value, 218, 219);
            this.lowpoint = System.Math.Min(leastAncestor, this.lowpoint);
        }

        internal void UpdateLowpoint(int value)
        {
            this.lowpoint = xw.xI.d(this.lowpoint, value, 140, 141);
        }

        internal int GetLowpoint()
        {
            return this.lowpoint;
        }

        internal void AddForwardEdge(EmbeddingEdge edge)
        {
            this.w.N(edge);
        }

        internal Yi GetBackEdges()
        {
            return this.s;
        }

        internal EmbeddingEdge GetFirstForwardEdge()
        {
            return (EmbeddingEdge) w.r;
        }

        internal void AddBackEdge(EmbeddingEdge edge)
        {
            this.s.N(edge);
        }

        /// <summary>
        /// Returns -1 when s.T holds; IsPertinent compares the result with the current number.
        /// </summary>
        internal int GetFirstBackEdgeSourceNumber()
        {
            if (this.s.T) return -1;
            return ((EmbeddingEdge) this.s.r).GetSource().GetNumber();
        }
        
        /// <summary>
        /// Returns int.MaxValue in the same case in which the method above returns -1.
        /// </summary>
        internal int GetLastBackEdgeSourceNumber()
        {
            if (this.s.T) return int.MaxValue;
            return ((EmbeddingEdge) this.s.a).GetSource().GetNumber();
        }

        internal EmbeddingEdge PopBackEdge()
        {
            if (this.s.T) return null;
            EmbeddingEdge edge = (EmbeddingEdge)this.s.y();
            return edge;
        }

        internal EmbeddingEdge GetFirstBackEdge()
        {
            if (this.s.T) return null;
            return (EmbeddingEdge) this.s.r;
        }

        /// <summary>
        /// True when this vertex's own leastAncestor is below number, or when the first child
        /// root's child has a lowpoint below number; only that first child root is consulted.
        /// Example: leastAncestor 2 with number 5 returns true at once; leastAncestor 5 with a
        /// first child lowpoint of 3 also returns true.
        /// </summary>
        internal bool IsExternallyActive(int number)
        {
            if (leastAncestor < number)
            {
                return true;
            }
            else if (childRoots.First() == null)
            {
                return false;
            }
            else
            {
                return childRoots.First().IsExternallyActive(number);
            }
        }

        internal bool IsFirstChildRoot(VirtualRoot root)
        {
            return childRoots.First() == root;
        }

        /// <summary>
        /// Only the last child root is checked, for a child lowpoint equal to number.
        /// </summary>
        internal bool HasPertinentChildRoot(int number)
        {
            return childRoots.Last() != null && childRoots.Last().HasLowpoint(number);
        }

        /// <summary>
        /// Pertinent when that child root matches, or when the first back edge comes from the
        /// vertex numbered number.
        /// </summary>
        internal bool IsPertinent(int number)
        {
            return HasPertinentChildRoot(number) || GetFirstBackEdgeSourceNumber() == number;
        }

        /// <summary>
        /// Inactive means neither pertinent nor externally active for the same number.
        /// </summary>
        internal bool IsInactive(int number)
        {
            return !IsPertinent(number) && !IsExternallyActive(number);
        }

        /// <summary>
        /// The collection is created on the first added edge, so GetGraphEdges returns null before
        /// that, and SetGraphEdges replaces it outright.
        /// </summary>
        internal void AddGraphEdge(YZ edge)
        {
            if (this.v == null) this.v = new Yi();
            this.v.Add(edge);
        }

        internal Yi GetGraphEdges()
        {
            return v;
        }

        internal void SetGraphEdges(Yi edges)
        {
            this.v = edges;
        }
    }
    /// <summary>
    /// Circular doubly linked list of VirtualRoots with one sentinel whose root is null. When the
    /// list is empty, the sentinel points to itself both ways, so First and Last then return null
    /// instead of throwing.
    /// </summary>
    sealed class RootList
    {
        internal RootListCell sentinel;

        internal RootList()
        {
            sentinel = new RootListCell(null, null, null);
            this.sentinel.SetNext(this.sentinel);
            this.sentinel.SetPrevious(this.sentinel);
        }

        internal bool IsEmpty()
        {
            return this.sentinel.GetNext() == this.sentinel;
        }

        public vY GetIterator()
        {
            return new RootIterator(this);
        }

        /// <summary>
        /// Inserting after the sentinel's predecessor puts the root at the end; on an empty list
        /// that predecessor is the sentinel itself. The new cell is returned so it can later be
        /// unlinked directly.
        /// </summary>
        internal RootListCell AddLast(VirtualRoot root)
        {
            return this.sentinel.previous.InsertAfter(root);
        }

        internal void AddLastCell(RootListCell cell)
        {
            this.sentinel.previous.InsertCellAfter(cell);
        }

        internal RootListCell AddFirst(VirtualRoot root)
        {
            return this.sentinel.InsertAfter(root);
        }

        internal void AddFirstCell(RootListCell cell)
        {
            this.sentinel.InsertCellAfter(cell);
        }

        /// <summary>
        /// Places list's chain of cells between the last cell and the sentinel in constant time.
        /// </summary>
        internal void AppendList(RootList list)
        {
            this.LastCell().InsertListAfter(list);
        }

        internal void PrependList(RootList list)
        {
            this.sentinel.InsertListAfter(list);
        }

        internal void AppendReversed(RootList list)
        {
            list.Reverse();
            this.AppendList(list);
        }

        internal void PrependReversed(RootList list)
        {
            list.Reverse();
            this.PrependList(list);
        }

        internal RootListCell FirstCell()
        {
            return this.sentinel.next;
        }

        internal RootListCell LastCell()
        {
            return this.sentinel.previous;
        }

        /// <summary>
        /// Throws when only the sentinel is left; otherwise it unlinks the first cell and returns
        /// its root.
        /// </summary>
        internal VirtualRoot RemoveFirst()
        {
            RootListCell cell = this.sentinel.next;
            if (cell != this.sentinel)
            {
                VirtualRoot root = cell.GetRoot();
                cell.Unlink();
                return root;
            }
            throw new System.Exception("List is empty! Cannot remove any elements!");
        }

        internal VirtualRoot RemoveLast()
        {
            RootListCell cell = this.sentinel.previous;
            if (cell != this.sentinel)
            {
                VirtualRoot root = cell.GetRoot();
                cell.Unlink();
                return root;
            }
            throw new System.Exception("List is empty! Cannot remove any elements!");
        }

        internal VirtualRoot First()
        {
            return this.sentinel.next.GetRoot();
        }

        internal VirtualRoot Last()
        {
            return this.sentinel.previous.GetRoot();
        }

        /// <summary>
        /// Walks the cycle once from the sentinel, swapping each cell's next and previous. After
        /// the swap, GetPrevious holds the old next, so the walk still moves forward. Trace S-A-B:
        /// S gets next B and previous A, then A gets next S and previous B, then B gets next A and
        /// previous S, giving S-B-A.
        /// </summary>
        internal void Reverse()
        {
            RootListCell next = null;
            RootListCell cell = this.sentinel;
            do
            {
                next = cell.GetNext();
                cell.SetNext(cell.GetPrevious());
                cell.SetPrevious(next);
                cell = cell.GetPrevious();
            } while (cell != this.sentinel);
        }

        public override string ToString()
        {
            string s = "[";
            vY iterator = this.GetIterator();
            while (iterator.T)
            {
                if (tN.s<string, string>(s, "[", 1012, 918))
                    s = fU.CH.W<string, string>(s, ", ", 629, 527);
                s = YYf.bYz.p<string, string, string, string>(s, "(", Bm.D<object>(iterator.J(), 521, 628), ")", 464, 'ǿ');
            }
            return s + "]";
        }

        internal static string[] Split<T0>(T0 value, char[] separators, char check, char seed) where T0 : class
        {
            object result = null;
            int counter = 0;
            byte[] table = YGG.JP;
            int state = table[267] - 240;
            while (true)
            {
                switch (state)
                {
                    case 0:
                    case 7:
                        counter++;
                        state = 5;
                        break;
                    case 1:
                        state = 9;
                        break;
                    case 3:
                        result = null;
                        state = 7;
                        break;
                    case 5:
                    case 6:
                        return result as string[];
                    case 8:
                        state = 5;
                        break;
                    case 9:
                        state = (((seed ^ check) - 81) ^ counter) == 0 ? 10 : 3;
                        break;
                    case 10:
                        result = ((string)(object)value).Split(separators);
                        state = 7;
                        break;
                    default:
                        counter = 0;
                        state = table[267] - 240;
                        break;
                }
            }
        }


        /// <summary>
        /// current starts at the sentinel, and T checks whether the cell after current is the
        /// sentinel again.
        /// </summary>
        sealed class RootIterator : vY
        {
            internal RootListCell current;
            private readonly RootList list;
            public RootIterator(RootList list)
            {
                this.list = list;
                this.current = list.sentinel;
            }
            public bool T
            {
                get
                {
                    return this.current.next != this.list.sentinel;
                }
            }

            public object J()
            {
                RootListCell cell = this.current.next;
                this.current = cell;
                return cell.GetRoot();
            }

            /// <summary>
            /// Unlink leaves the removed cell's own links unchanged, but current moves back to its
            /// predecessor, whose next is now the following cell, so the walk continues without
            /// skipping anything.
            /// </summary>
            public void L()
            {
                RootListCell cell = this.current.previous;
                this.current.Unlink();
                this.current = cell;
            }
        }
    }
    sealed class RootListCell
    {
        internal VirtualRoot root;
        internal RootListCell next, previous;

        internal RootListCell(VirtualRoot root, RootListCell next, RootListCell previous)
        {
            this.root = root;
            this.next = next;
            this.previous = previous;
        }

        internal VirtualRoot GetRoot()
        {
            return root;
        }

        internal void SetNext(RootListCell cell)
        {
            next = cell;
        }

        internal void SetPrevious(RootListCell cell)
        {
            previous = cell;
        }

        internal RootListCell GetNext()
        {
            return next;
        }

        internal RootListCell GetPrevious()
        {
            return previous;
        }

        /// <summary>
        /// Joins the neighbours but keeps this cell's own next and previous. VirtualRoot.Merge
        /// drops its reference to the cell after unlinking it.
        /// </summary>
        internal void Unlink()
        {
            next.SetPrevious(previous);
            previous.SetNext(next);
        }

        internal void InsertCellAfter(RootListCell cell)
        {
            cell.SetNext(this.next);
            cell.SetPrevious(this);
            this.next.SetPrevious(cell);
            SetNext(cell);
        }

        /// <summary>
        /// An empty list changes nothing; otherwise the list's first-to-last chain is placed
        /// between this cell and its old next.
        /// </summary>
        internal void InsertListAfter(RootList list)
        {
            if (!list.IsEmpty())
            {
                this.next.SetPrevious(list.LastCell());
                list.LastCell().SetNext(next);
                SetNext(list.FirstCell());
                list.FirstCell().SetPrevious(this);
            }
        }

        internal RootListCell InsertAfter(VirtualRoot root)
        {
            // The new cell is built already pointing at both neighbours, so only the two neighbour
            // links need updating.
            RootListCell cell = new RootListCell(root, this.next, this);
            this.next.SetPrevious(cell);
            SetNext(cell);
            return cell;
        }
    }
    /// <summary>
    /// Extra node attached to vertex for the part below child. It shares vertex's number, and once
    /// merged, edges that name it as source resolve to vertex.
    /// </summary>
    sealed class VirtualRoot : EmbeddingNode
    {
        /// <summary>
        /// vertex supplies the number and is the target of merges; child supplies the lowpoint for
        /// the activity tests and the parent edge that Flip toggles.
        /// </summary>
        private EmbeddingVertex vertex, child;
        /// <summary>
        /// The RootList cell holding this root, set through SetCell; Merge uses it to leave that
        /// list in constant time.
        /// </summary>
        private RootListCell cell;
        private bool merged;

        internal VirtualRoot(EmbeddingVertex vertex, EmbeddingVertex child)
        {
            this.vertex = vertex;
            this.child = child;
        }

        public override string ToString()
        {
            if (adjacency != null)
            {
                return OJ.m(new object[] { this.GetNumber(), "^", child.GetNumber(), ": ", Bm.D<object>(this.adjacency, 285, 352) }, 969, 1009);
            }
            return this.GetNumber() + "^" + child.GetNumber();
        }

        internal override string GetLabel()
        {
            return YfE.g<object, object, object>(this.GetNumber(), "^", child.GetNumber(), 947, 918);
        }

        internal override EmbeddingVertex GetVertex()
        {
            return vertex;
        }

        internal EmbeddingVertex GetChild()
        {
            return child;
        }

        /// <summary>
        /// Reverses the adjacency in constant time and toggles the sign of child's parent edge,
        /// when there is a child.
        /// </summary>
        internal void Flip()
        {
            this.adjacency.Reverse();
            if (child != null)
            {
                this.child.GetParentEdge().Flip();
            }
        }

        /// <summary>
        /// Sets merged, unlinks the stored cell if one was set, and drops that cell so a repeated
        /// Merge does nothing more.
        /// </summary>
        internal void Merge()
        {
            this.merged = true;
            if (this.cell != null)
            {
                this.cell.Unlink();
            }
            this.cell = null;
        }

        /// <summary>
        /// Clears only the flag; the cell stays null until SetCell is called again.
        /// </summary>
        internal void ResetMerged()
        {
            this.merged = false;
        }

        internal void SetCell(RootListCell cell)
        {
            this.cell = cell;
        }

        internal override int GetNumber()
        {
            return vertex.GetNumber();
        }

        /// <summary>
        /// A child lowpoint below number means external activity; HasLowpoint tests for equality,
        /// which HasPertinentChildRoot uses.
        /// </summary>
        internal bool IsExternallyActive(int number)
        {
            return child.GetLowpoint() < number;
        }

        internal bool HasLowpoint(int number)
        {
            return child.GetLowpoint() == number;
        }

        internal override bool IsMerged()
        {
            return this.merged;
        }
    }
    /// <summary>
    /// Bridging edge built through the constructor that leaves k null. Its length counts the
    /// ordinary edges it spans, and it never counts as unembedded, so RemoveUnembeddedEndEdge skips
    /// it.
    /// </summary>
    sealed class ShortcutEdge : EmbeddingEdge
    {
        internal int length;
        public ShortcutEdge(EmbeddingNode source, EmbeddingNode target, int length) : base(source, target)
        {
            this.length = length;
        }

        internal override int GetLength()
        {
            return this.length;
        }

        /// <summary>
        /// Lets the span be changed after construction; GetLength and later MergeRoot sums read the
        /// new value.
        /// </summary>
        internal void SetLength(int length)
        {
            this.length = length;
        }

        internal override bool IsShortcut()
        {
            return true;
        }

        internal override bool IsUnembedded()
        {
            return false;
        }
    }
    /// <summary>
    /// Supplies iterators over a node's edges and over all nodes; removal through either one throws
    /// NotSupportedException.
    /// </summary>
    class TreeOrdering : YcR
    {
        internal TreeOrdering()
        {
        }

        internal TreeOrdering(zaldaNia.jalsaTro.Algorithms.Graph graph) : base(graph)
        {
        }

        protected override void gH()
        {
        }

        internal override vY yD(fU node)
        {
            return new EdgeIterator(node);
        }

        internal override vY gK()
        {
            return new NodeIterator(this);
        }

        sealed class EdgeIterator : vY
        {
            internal fp cursor;
            private readonly fU node;

            public EdgeIterator(fU node)
            {
                this.node = node;
                cursor = node.t();
            }

            public bool T
            {
                get
                {
                    return cursor.X;
                }
            }

            /// <summary>
            /// Reads the cursor's current item before advancing, so each call yields the item the
            /// cursor was standing on.
            /// </summary>
            public object J()
            {
                YZ edge = cursor.k;
                this.cursor.v();
                return edge;
            }

            public void L()
            {
                throw new System.NotSupportedException("You cannot remove an element from a tree ordering!");
            }
        }
        sealed class NodeIterator : vY
        {
            internal fN cursor;
            private readonly TreeOrdering ordering;
            public NodeIterator(TreeOrdering ordering)
            {
                this.ordering = ordering;
                cursor = this.ordering.h.xG();
            }

            public bool T
            {
                get
                {
                    return cursor.X;
                }
            }

            /// <summary>
            /// Same read-then-advance order as the edge iterator, applied to nodes.
            /// </summary>
            public object J()
            {
                fU node = cursor.T;
                this.cursor.v();
                return node;
            }

            public void L()
            {
                throw new System.NotSupportedException("You cannot remove an element from a tree ordering!");
            }
        }
    }
    /// <summary>
    /// When nodes is set, nodes come from that array in index order; while it is null, the
    /// inherited node order is used.
    /// </summary>
    sealed class FixedTreeOrdering : TreeOrdering
    {
        internal fU[] nodes;

        public FixedTreeOrdering()
        {
            nodes = null;
        }

        protected override void gH()
        {
        }

        internal override vY gK()
        {
            if (nodes == null)
                return base.gK();
            else
                return new NodeArrayIterator(this);
        }

        sealed class NodeArrayIterator : vY
        {
            internal int index;
            private readonly FixedTreeOrdering ordering;

            public NodeArrayIterator(FixedTreeOrdering ordering)
            {
                this.ordering = ordering;
                index = 0;
            }

            public bool T
            {
                get
                {
                    return index < ordering.nodes.Length;
                }
            }

            /// <summary>
            /// index is incremented first, so index - 1 is the element returned: the first call
            /// yields nodes[0].
            /// </summary>
            public object J()
            {
                index++;
                return ordering.nodes[index - 1];
            }

            /// <summary>
            /// Removal does nothing here, unlike the base iterators, which throw.
            /// </summary>
            public void L()
            {
            }
        }
    }
    sealed partial class EdgePriorityComparer : IComparer
    {
        internal static int[] weights;
        internal pN provider;
        private vt graph;
        public EdgePriorityComparer(vt graph, pN provider)
        {
            this.graph = graph;
            this.provider = provider;
        }

        /// <summary>
        /// Both arguments are cast to YZ, so any other object type throws InvalidCastException. The
        /// order comes from comparing the values r gives for each edge.
        /// </summary>
        public int Compare(object x, object y)
        {
            YZ first = (YZ) x;
            YZ second = (YZ) y;
            return YJ.r(this.r(first), this.r(second));
        }

        /// <summary>
        /// Each candidate starts at -16 when its h is true and at -4 otherwise, gains 1 for each of
        /// the four px checks that hold, and is combined into score by xw.xI.d. Example: h false
        /// with two checks holding gives -2. Null candidates, or candidates whose T is true, leave
        /// the score at 0.
        /// </summary>
        private int GetPortScore(vf candidates)
        {
            int score = 0;
            if (candidates != null && !candidates.T)
            {
                vY iterator = candidates.m();
                while (iterator.T)
                {
                    pp candidate = (pp) iterator.J();
                    int value = candidate.h ? -16 : -4;
                    if (candidate.i(px.W))
                        value = 1 + value;
                    if (candidate.i(px.R))
                        value = 1 + value;
                    if (candidate.i(px.e))
                        value = 1 + value;
                    if (candidate.i(px.f))
                        value = 1 + value;
                    score = xw.xI.d(value, score, 86, 87);
                }
            }
            return score;
        }
    }
    sealed partial class PointComparer : IComparer
    {
        internal vt graph;
        internal fU node;

        public PointComparer(vt graph, fU node)
        {
            this.graph = graph;
            this.node = node;
        }

        /// <summary>
        /// alongK selects the K coordinate, measured against graph.X(node) through Yts.U; otherwise
        /// the result is the absolute difference between r and graph.h(node).
        /// </summary>
        private double GetDistance(Yp point, bool alongK)
        {
            if (alongK)
            {
                return Yts.U(point.K - graph.X(this.node), 892, '͓');
            }
            return System.Math.Abs(point.r - graph.h(this.node));
        }

        /// <summary>
        /// The r and K differences between first and second are compared. When the r difference is
        /// smaller, candidate is tested against second on r, otherwise on K.
        /// </summary>
        private bool IsWithin(Yp first, Yp second, Yp candidate)
        {
            if (Yts.U(first.r - second.r, 227, 'Ì') < Yts.U(first.K - second.K, 531, 'ȼ'))
            {
                return candidate.r <= second.r;
            }
            return candidate.K <= second.K;
        }

        /// <summary>
        /// Compares the r difference, passed through Yts.U, with the absolute K difference of the
        /// same two points.
        /// </summary>
        private bool DiffersLessInR(Yp first, Yp second)
        {
            return Yts.U(first.r - second.r, 181, '\u009A') < System.Math.Abs(first.K - second.K);
        }
    }
}
