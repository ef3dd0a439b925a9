/// <summary>
/// Fills in the preferred length of edges whose length is still 0 or 50. It uses a positive
/// per-edge value from the PreferredEdgeLengthKey provider when there is one, and otherwise the
/// layouter's NodeDistance.
/// </summary>
internal class EdgeWeightAssigner : ILayerAssigner
{
    private OrganicLayouter layouter;

    internal EdgeWeightAssigner(OrganicLayouter organicLayouter)
    {
        layouter = organicLayouter;
    }

    public virtual void AssignLayer(OrganicLayoutContext context, OrganicLayoutState state)
    {
        var lengthProvider = state.GetLayoutGraph().GetDataProvider(OrganicLayouter.PreferredEdgeLengthKey);
        var edgeCursor = state.GetLayoutGraph().GetEdgeCursor();
        while (edgeCursor.Ok)
        {
            var edge = edgeCursor.Edge;
            var edgeData = (OrganicLayoutState.EdgeData)state.GetEdgeView(edge);
            // Both 0 and 50 count as unset, so an edge explicitly set to 50 is also replaced; any
            // other length is kept.
            if (edgeData.GetPreferredLength() == 0d || edgeData.GetPreferredLength() == 50d)
            {
                var value = layouter.NodeDistance;
                if (lengthProvider != null)
                {
                    var preferred = lengthProvider.GetDouble(edge);
                    // Zero or negative provider values are ignored; for example, a provider value
                    // of 0 leaves NodeDistance in place.
                    if (preferred > 0d)
                    {
                        value = preferred;
                    }
                }
                edgeData.SetPreferredLength(value);
            }
            edgeCursor.Next();
        }
    }
}
