/*
 * Abstract graph node whose incident MergedEdges sit in an ElementList, with most work done at the
 * list's two ends. Lookups and removals check the first and last edge. RemoveShortcut also takes
 * the removed virtual edge off an end of the opposite vertex's list, and RemoveEdge falls back to
 * scanning the list for edges in the middle.
 */
using System;
using zaldaNia.Algorithms;

/// <summary>
/// Base class for nodes whose incident edges are kept in an element list.
/// </summary>
internal abstract class Vertex {
    internal ElementList edges;

    internal Vertex() {
        this.edges = new ElementList();
    }

    /// <summary>
    /// Returns a description of the edges of this node.
    /// </summary>
    internal virtual string DescribeEdges() {
        return this.edges.ToString();
    }

    internal virtual ElementList GetEdges() {
        return this.edges;
    }

    internal virtual MergedEdge GetOppositeEdge(MergedEdge edge) {
        return this.edges.GetOppositeEnd(edge);
    }

    internal virtual MergedEdge GetFirstEdge() {
        return this.edges.GetFirstListEdge();
    }

    internal virtual MergedEdge GetLastEdge() {
        return this.edges.GetLastListEdge();
    }

    internal virtual MergedEdge GetEdgeAt(int end) {
        if (end == 0) {
            return this.edges.GetFirstListEdge();
        }
        return this.edges.GetLastListEdge();
    }

    /// <summary>
    /// Returns 0 or 1 for the end that holds edge. When the list is empty or both ends hold the
    /// same edge, the caller's defaultIndex is returned, and an edge at neither end throws.
    /// </summary>
    internal virtual int GetEndpointIndex(MergedEdge edge, int defaultIndex) {
        if (!this.edges.HasDistinctEnds()) {
            return defaultIndex;
        }
        if (this.edges.GetFirstListEdge() == edge) {
            return 0;
        }
        if (this.edges.GetLastListEdge() != edge) {
            throw new Exception("Edge " + edge.ToString() + " not adjacent to the node" + this.ToString() + "!");
        }
        return 1;
    }

    /// <summary>
    /// Detaches and returns an original, unmarked edge from the first end, or else from the last
    /// end; returns null when neither end qualifies.
    /// </summary>
    internal virtual MergedEdge GetAdjacentEdge() {
        if (this.edges.GetFirstListEdge().IsOriginal()) {
            return this.edges.GetHeadElement().Unlink().GetEdge();
        }
        if (this.edges.GetLastListEdge().IsOriginal()) {
            return this.edges.GetTailElement().Unlink().GetEdge();
        }
        return null;
    }

    internal virtual bool HasEdges() {
        return this.edges.HasDistinctEnds();
    }

    internal virtual ListElement GetElement(MergedEdge edge) {
        return this.edges.AddLast(edge);
    }

    internal virtual ListElement GetElementAtStart(MergedEdge edge) {
        return this.edges.AddFirst(edge);
    }

    /// <summary>
    /// Only a virtual edge at the requested end (0 for first, 1 for last) qualifies; anything else
    /// throws. The opposite vertex is read before unlinking, then the same edge is detached from
    /// whichever end of that vertex's list holds it, and left in place if it is at neither end.
    /// </summary>
    internal virtual void RemoveShortcut(int end) {
        Vertex opposite;
        MergedEdge edge = null;
        if ((end == 0) && this.edges.GetFirstListEdge().IsVirtual()) {
            opposite = this.edges.GetFirstListEdge().GetOtherEnd(this);
            edge = this.edges.GetHeadElement().Unlink().GetEdge();
        }
        else {
            if ((end != 1) || !this.edges.GetLastListEdge().IsVirtual()) {
                throw new Exception("Couldn't find any Shortcut-Edge!");
            }
            opposite = this.edges.GetLastListEdge().GetOtherEnd(this);
            edge = this.edges.GetTailElement().Unlink().GetEdge();
        }
        if (opposite.GetFirstEdge() == edge) {
            opposite.GetEdges().GetHeadElement().Unlink();
        }
        else if (opposite.GetLastEdge() == edge) {
            opposite.GetEdges().GetTailElement().Unlink();
        }
    }

    /// <summary>
    /// Adds newEdge at the end where oldEdge sits but does not remove oldEdge. When oldEdge is
    /// first and the ends are not distinct, end chooses the side: 0 puts it at the start, anything
    /// else at the end.
    /// </summary>
    internal virtual void ReplaceEdge(MergedEdge newEdge, MergedEdge oldEdge, int end) {
        if (this.edges.GetFirstListEdge() == oldEdge) {
            if (!this.HasEdges()) {
                if (end == 0) {
                    this.GetElementAtStart(newEdge);
                    return;
                }
                this.GetElement(newEdge);
                return;
            }

            this.GetElementAtStart(newEdge);
            return;
        }
        else if (this.edges.GetLastListEdge() != oldEdge) {
            throw new Exception("Edge was not found!");
        }
        this.GetElement(newEdge);
    }

    /// <summary>
    /// Both ends are checked directly; an edge anywhere else is found and removed by
    /// RemoveEdgeFromList.
    /// </summary>
    internal virtual void RemoveEdge(MergedEdge edge) {
        if (this.edges.GetFirstListEdge() == edge) {
            this.edges.GetHeadElement().Unlink();
            return;
        }
        if (this.edges.GetLastListEdge() == edge) {
            this.edges.GetTailElement().Unlink();
            return;
        }
        this.edges.RemoveEdgeFromList(edge);
    }

    /// <summary>
    /// False in this base class; MergedEdge's GetSource and GetOtherEnd swap in GetContractedVertex
    /// only when this returns true.
    /// </summary>
    internal virtual bool IsContracted() {
        return false;
    }

    internal abstract string GetLabel();
    internal abstract int GetDegree();
    internal abstract SearchNode GetContractedVertex();
}
