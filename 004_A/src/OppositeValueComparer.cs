/*
 * Orders edges that meet a fixed node by the Offset of the SegmentEntry held in the NodeState that
 * the data provider stores for each edge's other endpoint.
 */
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;

internal class OppositeValueComparer : System.Collections.Generic.IComparer<object>
{
    private Node node;
    private IDataProvider dataProvider;

    public OppositeValueComparer(Node node, IDataProvider dataProvider)
    {
        this.node = node;
        this.dataProvider = dataProvider;
    }

    public virtual int Compare(object edge1, object edge2)
    {
        Edge firstEdge = (Edge)edge1;
        Edge secondEdge = (Edge)edge2;
        Node firstNode = firstEdge.Opposite(this.node);
        Node secondNode = secondEdge.Opposite(this.node);
        // The provider must hold a NodeState for every opposite node, and its GetEdge must return
        // a SegmentEntry, or the casts throw.
        EdgeLaneRouter.NodeState firstState = (EdgeLaneRouter.NodeState)this.dataProvider.Get(firstNode);
        EdgeLaneRouter.NodeState secondState = (EdgeLaneRouter.NodeState)this.dataProvider.Get(secondNode);
        double firstOffset = ((EdgeLaneRouter.SegmentEntry)firstState.GetEdge()).Offset;
        double secondOffset = ((EdgeLaneRouter.SegmentEntry)secondState.GetEdge()).Offset;
        // If either offset is NaN both tests fail and 0 is returned, so such an edge compares
        // equal to every other.
        if (firstOffset < secondOffset)
        {
            return -1;
        }
        if (firstOffset > secondOffset)
        {
            return 1;
        }
        return 0;
    }
}
