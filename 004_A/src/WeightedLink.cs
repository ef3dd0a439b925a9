/// <summary>
/// Carries a settable integer weight on a MergedEdge between two vertices and always reports itself
/// as virtual, never as original.
/// </summary>
internal class WeightedLink : MergedEdge {
    internal int weight;
    public WeightedLink(Vertex source, Vertex target, int initialWeight) : base(source, target) {
        weight = initialWeight;
    }
    internal override int GetWeight() {
        return weight;
    }
    internal virtual void SetWeight(int value) {
        weight = value;
    }
    internal override bool IsVirtual() {
        return true;
    }
    internal override bool IsOriginal() {
        return false;
    }
}
