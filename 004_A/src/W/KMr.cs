/*
 * Builds candidate alignment lines for moving a set of nodes near placed ones. For every moved and
 * placed node pair it takes their offset on each axis and, the first time an offset is seen, draws
 * a horizontal or vertical line through the moved bounds shifted by that offset, kept only when it
 * falls within the area and weighted from the placed node's distance to location. When snapping
 * yields no horizontal line, one through the area's anchor is added.
 */
namespace W {
    sealed class KMr {
        public KMl L(sv graph, ss placedNodes, ss movedNodes, KMB.Obb area, Ki location, bool snapToArea) {
            KMl lines = new KcY(KMM.ObJ.t);
            KM movedBounds = HM.WW(graph, movedNodes.F());
            KM placedBounds = HM.WW(graph, placedNodes.F());
            cX seenYOffsets = new cX();
            cX seenXOffsets = new cX();
            // Lines extend past the placed bounds by the graph's J times the moved bounds' Q
            // horizontally and p vertically.
            double left = placedBounds.s - ((zaldaNia.jalsaTro.Algorithms.Graph) graph).J * movedBounds.Q;
            double right = placedBounds.I + ((zaldaNia.jalsaTro.Algorithms.Graph) graph).J * movedBounds.Q;
            double top = placedBounds.i - ((zaldaNia.jalsaTro.Algorithms.Graph) graph).J * movedBounds.p;
            double bottom = placedBounds.q + ((zaldaNia.jalsaTro.Algorithms.Graph) graph).J * movedBounds.p;
            bool found = false;
            sc moved = movedNodes.F();
            while (moved.W) {
                sH movedNode = moved.I;
                sc placed = placedNodes.F();
                while (placed.W) {
                    sH placedNode = placed.I;
                    double yOffset = graph.B(placedNode) - graph.B(movedNode);
                    // A repeated offset is skipped because it would give the same line.
                    if (seenYOffsets.Add(yOffset)) {
                        double lineY = movedBounds.F + yOffset;
                        if (lineY >= area.R && lineY <= area.R + ((KQ) area).R) {
                            int horizontalWeight;
                            // Snapping weighs by the difference between graph.B of the placed node
                            // and location.u alone; otherwise by Ki.f of the placed node and
                            // location.
                            if (!snapToArea) {
                                horizontalWeight = sf.Ce(Ki.f(graph.L(placedNode), location));
                            } else {
                                horizontalWeight = sf.Ce(KlY.W(graph.B(placedNode) - location.u, 399, 481));
                            }
                            found = true;
                            lines.Add(new KMM.ObJ(new Ki(left, lineY), new Ki(right, lineY), horizontalWeight));
                        }
                    }
                    double xOffset = graph.t(placedNode) - graph.t(movedNode);
                    if (seenXOffsets.Add(xOffset)) {
                        double lineX = movedBounds.k + xOffset;
                        if (lineX >= area.J && lineX <= area.J + ((KQ) area).J) {
                            int verticalWeight = sf.Ce(Ki.f(graph.L(placedNode), location));
                            lines.Add(new KMM.ObJ(new Ki(lineX, top), new Ki(lineX, bottom), verticalWeight));
                        }
                    }
                    placed.V();
                }
                moved.V();
            }
            // found tracks only horizontal lines, so vertical lines alone still trigger the anchor
            // fallback.
            if (!found && snapToArea) {
                double anchorY = area.a().u;
                int anchorWeight = sf.Ce(KlY.W(anchorY - location.u, 650, 740));
                lines.Add(new KMM.ObJ(new Ki(left, anchorY), new Ki(right, anchorY), anchorWeight));
            }
            return lines;
        }
    }
}
