/*
 * Builds snap lines that align moved nodes with reference nodes. For every moved and reference
 * pair it proposes at most one horizontal and one vertical line, skipping repeated offsets, and
 * keeps only lines whose position falls inside the given area. When measuring vertically and no
 * horizontal line survives, it adds one line at the area's anchor.
 */
namespace K
{
    internal sealed class QuadTreeBuilder{

    public QuadTreeBuilder() {
    }

    /// <summary>
    /// Each line carries an integer cost derived from the reference node, or from the anchor,
    /// relative to location.
    /// </summary>
    public NLg CalculateAlignmentLines(Ao graph, AA referenceNodes, AA movedNodes,
        InteractiveOrganicLayouter.AnchoredRect area, NH location, bool measureVertically) {
        NLg lines = new zJ(NQt.ODv.q);
        ar movedBounds = HQ.Hd(graph, movedNodes.U());
        ar referenceBounds = HQ.Hd(graph, referenceNodes.U());
        UH verticalOffsets = new UH();
        UH horizontalOffsets = new UH();
        // Lines run across the reference bounds, extended on each side by graph.D times the moved
        // bounds' size on that axis.
        double left = referenceBounds.o - ((zaldaNia.jalsaTro.Algorithms.Graph)graph).D * movedBounds.O;
        double right = referenceBounds.D + ((zaldaNia.jalsaTro.Algorithms.Graph)graph).D * movedBounds.O;
        double top = referenceBounds.K - ((zaldaNia.jalsaTro.Algorithms.Graph)graph).D * movedBounds.M;
        double bottom = referenceBounds.v + ((zaldaNia.jalsaTro.Algorithms.Graph)graph).D * movedBounds.M;
        bool horizontalLineAdded = false;

        AU movedCursor = movedNodes.U();
        while (movedCursor.U) {
            AW movedNode = movedCursor.I;
            AU referenceCursor = referenceNodes.U();
            while (referenceCursor.U) {
                AW referenceNode = referenceCursor.I;

                // horizontal line aligned with the reference node
                double dy = graph.P(referenceNode) - graph.P(movedNode);
                // An offset already seen makes Add return false, so duplicate offsets from other
                // pairs add no second line.
                if (verticalOffsets.Add(dy)) {
                    double y = movedBounds.N + dy;
                    // The range check is inclusive at both area edges.
                    if (y >= area.f && y <= area.f + ((Nk)area).f) {
                        int cost;
                        // Vertical measuring uses the y difference between the reference node and
                        // location; otherwise NH.d of the reference node and location is used.
                        if (measureVertically) {
                            cost = AM.DO(NUJ.H(graph.P(referenceNode) - location.r, '&', '\u0001'));
                        }
                        else {
                            cost = AM.DO(NH.d(graph.r(referenceNode), location));
                        }
                        horizontalLineAdded = true;
                        lines.Add(new NQt.ODv(new NH(left, y), new NH(right, y), cost));
                    }
                }

                // vertical line aligned with the reference node
                double dx = graph.v(referenceNode) - graph.v(movedNode);
                if (horizontalOffsets.Add(dx)) {
                    double x = movedBounds.y + dx;
                    if (x >= area.H && x <= area.H + ((Nk)area).H) {
                        int cost = AM.DO(NH.d(graph.r(referenceNode), location));
                        lines.Add(new NQt.ODv(new NH(x, top), new NH(x, bottom), cost));
                    }
                }

                referenceCursor.u();
            }
            movedCursor.u();
        }

        // This fallback keeps at least one horizontal line available when measuring vertically.
        if (!horizontalLineAdded && measureVertically) {
            double anchorY = area.Anchor.r;
            int cost = AM.DO(NUJ.H(anchorY - location.r, 'ƌ', 'ƫ'));
            lines.Add(new NQt.ODv(new NH(left, anchorY), new NH(right, anchorY), cost));
        }
        return lines;
    }
}
}
