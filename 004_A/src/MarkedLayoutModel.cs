/*
 * Adds marking to an OrthogonalShapeGraph. CreateEdgeData is overridden so that edge data carries
 * a boolean flag, and a node counts as marked when its node state is 3. Marks are only ever set
 * here, never cleared.
 */
using zaldaNia.Algorithms;
using zaldaNia.Layout;

internal class MarkedLayoutModel : OrthogonalShapeGraph
{
    public class MarkedEdgeData : EdgeData
    {
        private bool marked;

        [System.Runtime.CompilerServices.SpecialName]
        public virtual bool IsMarked()
        {
            return this.marked;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public virtual void SetMarked(bool value)
        {
            this.marked = value;
        }

        internal MarkedEdgeData(MarkedLayoutModel owner) : base(owner)
        {
            this.owner = owner;
        }

        private readonly MarkedLayoutModel owner;
    }

    private const int MarkedNodeState = 3;

    public MarkedLayoutModel(Graph graph) : base(graph)
    {
    }

    public virtual bool IsEdgeMarked(Edge edge)
    {
        // The cast holds only for edge data created through CreateEdgeData; any other edge data
        // would throw InvalidCastException.
        return ((MarkedLayoutModel.MarkedEdgeData)this.GetEdgeData(edge)).IsMarked();
    }

    public virtual void MarkEdge(Edge edge)
    {
        ((MarkedLayoutModel.MarkedEdgeData)this.GetEdgeData(edge)).SetMarked(true);
    }

    protected override OrthogonalShapeGraph.EdgeData CreateEdgeData()
    {
        return new MarkedLayoutModel.MarkedEdgeData(this);
    }

    public virtual bool IsNodeMarked(Node node)
    {
        // Marking shares the node state slot, so a later SetNodeState with any other value also
        // unmarks the node.
        return this.GetNodeState(node) == 3;
    }

    public virtual void MarkNode(Node node)
    {
        this.SetNodeState(node, 3);
    }
}
