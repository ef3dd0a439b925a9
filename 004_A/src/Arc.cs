/// <summary>
/// Links a source search node to a target search node as a vertex whose degree, label and
/// contracted vertex come from the source, while the target's lowest index drives EndsBefore and
/// EndsAt. Detach marks it contracted and unlinks any entry given by SetListEntry; Attach only
/// clears the flag and does not relink it.
/// </summary>
internal class Arc : Vertex {
    private SearchNode source;
    private SearchNode target;
    private ListEntry listEntry;
    private bool detached;
    internal Arc(SearchNode sourceNode, SearchNode targetNode) {
        source = sourceNode;
        target = targetNode;
    }
    public override string ToString() {
        if (edges != null) {
            return GetDegree().ToString() + "^" + target.GetDegree().ToString() + ": " + edges.ToString();
        }
        return GetDegree().ToString() + "^" + target.GetDegree().ToString();
    }
    internal override string GetLabel() {
        return GetDegree().ToString() + "^" + target.GetDegree().ToString();
    }
    internal override SearchNode GetContractedVertex() {
        return source;
    }
    internal virtual SearchNode GetTarget() {
        return target;
    }
    /// <summary>
    /// Swaps the arc's own edges, then reverses the target's parent link; a null target skips only
    /// the second step.
    /// </summary>
    internal virtual void ReleaseFromTarget() {
        edges.Swap();
        if (target != null) {
            target.GetParentLink().Reverse();
        }
    }
    internal virtual void Detach() {
        detached = true;
        if (listEntry != null) {
            listEntry.Unlink();
        }
        listEntry = null;
    }
    internal virtual void Attach() {
        detached = false;
    }
    internal virtual void SetListEntry(ListEntry entry) {
        listEntry = entry;
    }
    internal override int GetDegree() {
        return source.GetDegree();
    }
    internal virtual bool EndsBefore(int index) {
        return target.GetLowestIndex() < index;
    }
    internal virtual bool EndsAt(int index) {
        return target.GetLowestIndex() == index;
    }
    internal override bool IsContracted() {
        return detached;
    }
}
