using System;

/// <summary>
/// Base class for edges between vertices.
/// </summary>
internal class MergedEdge {
    private zaldaNia.Algorithms.YList originalEdges;
    private Vertex source;
    private Vertex target;
    private bool removed;
    private int direction = 1;

    internal MergedEdge(Vertex source, Vertex target, zaldaNia.Algorithms.Edge edge) {
        this.originalEdges = new zaldaNia.Algorithms.YList();
        this.originalEdges.Add(edge);
        this.source = source;
        this.target = target;
    }

    internal MergedEdge(Vertex source, Vertex target) {
        this.originalEdges = null;
        this.source = source;
        this.target = target;
    }

    public override string ToString() {
        String str = this.source.GetLabel() + "->" + this.target.GetLabel();
        if (this.direction < 0) {
            str = "-" + str;
        }
        if (this.IsVirtual()) {
            str = str + "*";
        }
        if (!this.IsRemoved()) {
            str = str + " (ne)";
        }
        return str;
    }

    /// <summary>
    /// Returns the edges from the input graph associated with this edge.
    /// </summary>
    /// <returns>
    /// The input edges.
    /// </returns>
    internal virtual zaldaNia.Algorithms.YList GetOriginalEdges() {
        return this.originalEdges;
    }

    /// <summary>
    /// Returns whether this edge is a shortcut edge.
    /// </summary>
    /// <returns>
    /// True iff this edge not associated with an input edge.
    /// </returns>
    internal virtual bool IsVirtual() {
        return (this.originalEdges == null);
    }

    /// <summary>
    /// Returns whether this edge is a real edge.
    /// </summary>
    /// <returns>
    /// True iff this edge has input edges and was not marked.
    /// </returns>
    internal virtual bool IsOriginal() {
        return ((this.originalEdges != null) && (!this.removed));
    }

    /// <summary>
    /// Returns the node on the opposite side of an edge end.
    /// </summary>
    /// <param name="vertex">One end of the edge.</param>
    /// <returns>
    /// The node opposite of the given node.
    /// </returns>
    internal virtual Vertex GetOtherEnd(Vertex vertex) {
        // A contracted source is replaced by its contracted vertex before the comparison, so the
        // stored source changes as a side effect.
        if (this.source.IsContracted()) {
            this.source = this.source.GetContractedVertex();
        }
        if (this.source == vertex) {
            return this.target;
        }
        if (this.target != vertex) {
            throw new Exception("The edge " + this.ToString() + " is not connected to the node " + vertex.ToString() + "!");
        }
        return this.source;
    }

    /// <summary>
    /// Sets a given node as the new source node of this edge.
    /// </summary>
    internal virtual void SetSource(Vertex vertex) {
        this.source = vertex;
    }

    /// <summary>
    /// Returns the source node of this edge.
    /// </summary>
    /// <returns>
    /// The source node.
    /// </returns>
    internal virtual Vertex GetSource() {
        if (this.source.IsContracted()) {
            this.source = this.source.GetContractedVertex();
        }
        return this.source;
    }

    /// <summary>
    /// Returns the target node of this edge.
    /// </summary>
    /// <returns>
    /// The target node.
    /// </returns>
    internal virtual Vertex GetTarget() {
        return this.target;
    }

    /// <summary>
    /// Reverts the direction of the edge.
    /// </summary>
    internal virtual void Reverse() {
        this.direction *= -1;
    }

    /// <summary>
    /// Returns the direction of this edge.
    /// </summary>
    /// <returns>
    /// -1 after an odd number of reversals, 1 otherwise.
    /// </returns>
    internal virtual int GetDirection() {
        return this.direction;
    }

    /// <summary>
    /// Adds an input edge to this edge.
    /// </summary>
    /// <param name="edge">The edge to add.</param>
    internal virtual void AddOriginalEdge(zaldaNia.Algorithms.Edge edge) {
        // Throws for shortcut edges, whose input list is null.
        this.originalEdges.Add(edge);
    }

    /// <summary>
    /// Returns the number of input edges in this edge.
    /// </summary>
    /// <returns>
    /// The number of input edges ( 0 for shortcut edges).
    /// </returns>
    internal virtual int GetOriginalEdgeCount() {
        if (this.originalEdges == null) {
            return 0;
        }
        return this.originalEdges.Count;
    }

    /// <summary>
    /// Returns the first input edge associated with this edge.
    /// </summary>
    /// <returns>
    /// The first input edge.
    /// </returns>
    internal virtual zaldaNia.Algorithms.Edge GetFirstOriginalEdge() {
        return (zaldaNia.Algorithms.Edge) this.originalEdges.First;
    }

    /// <summary>
    /// Marks this edge as non-essential edge.
    /// </summary>
    internal virtual void MarkRemoved() {
        this.removed = true;
    }

    /// <summary>
    /// Returns whether this edge was marked as non-essential edge.
    /// </summary>
    /// <returns>
    /// True iff the edge was marked.
    /// </returns>
    internal virtual bool IsRemoved() {
        return this.removed;
    }

    internal virtual int GetWeight() {
        return 1;
    }
}
