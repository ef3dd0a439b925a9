/*
 * Wraps another IEdgeStore and forwards every interface call unchanged to it, with no checks or
 * added logic. Its only state of its own is a BorderLine array.
 */
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;

internal class ForwardingGraphWrapper : IEdgeStore {
    /// <summary>
    /// The wrapped store that receives every forwarded call; the constructor does not check it for
    /// null.
    /// </summary>
    private IEdgeStore border;
    private BorderLine[] borderLines;

    public ForwardingGraphWrapper(IEdgeStore border1) {
        border = border1;
    }

    public virtual BorderLine[] BorderLines {
        get {
            if (borderLines == null) {
                // Created on first read with four null slots. The same array is returned
                // afterwards, so slots a caller fills stay visible to later callers.
                borderLines = new BorderLine[4];
            }
            return borderLines;
        }
    }

    public virtual void StoreEdge(Edge pcell) {
        border.StoreEdge(pcell);
    }

    public virtual ListCell FirstCell() {
        return border.FirstCell();
    }

    public virtual IGraphNetwork GetLayerNetwork(int i) {
        return border.GetLayerNetwork(i);
    }

    public virtual double GetOffset(int i) {
        return border.GetOffset(i);
    }

    public virtual EdgeList Edges() {
        return border.Edges();
    }

    public virtual IGraphNetwork GetNetwork(int i) {
        return border.GetNetwork(i);
    }

    public virtual double GetWeight(int i) {
        return border.GetWeight(i);
    }

    public virtual IGraphNetwork GetTargetNetwork(int i) {
        return border.GetTargetNetwork(i);
    }

    public virtual double GetScale(int i) {
        return border.GetScale(i);
    }

    public virtual int GetIndex(int i) {
        return border.GetIndex(i);
    }
}
