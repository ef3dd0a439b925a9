/*
 * Produces candidate segments where a group of source nodes could be placed so that one of its
 * nodes lines up with a node of the target group. For each source–target pair, the vertical offset
 * yields a horizontal segment and the horizontal offset a vertical one, kept only if they fall
 * inside the given pKF box. Each segment carries an integer cost derived from the target's
 * distance to origin.
 */
namespace E
{
    internal sealed class HqW
    {
        
        public Hqa M(Sk graph, SS targets, SS sources, HqN.pKF box, Ha origin, bool useVerticalDistance)
        {
            Hqa segments = new ZZ(HqS.pUm.Q);
            Hl sourceBounds = aG.ll(graph, sources.D());
            Hl targetBounds = aG.ll(graph, targets.D());
            oa verticalOffsets = new oa();
            oa horizontalOffsets = new oa();
            // Segments reach beyond the target bounds by graph.T times the source group's width,
            // or its height for vertical segments.
            double left = (targetBounds.d - (graph.T * sourceBounds.R));
            double right = (targetBounds.j + (graph.T * sourceBounds.R));
            double top = (targetBounds.t - (graph.T * sourceBounds.S));
            double bottom = (targetBounds.w + (graph.T * sourceBounds.S));
            bool found = false;
            for (So sourceCursor = sources.D(); sourceCursor.m; sourceCursor.J())
            {
                SN source = sourceCursor.w;
                for (So targetCursor = targets.D(); targetCursor.m; targetCursor.J())
                {
                    SN target = targetCursor.w;
                    double dy = (graph.D(target) - graph.D(source));
                    if (verticalOffsets.Add(dy))
                    {
                        // Shifting the sources by dy lines this source up with this target; y is
                        // where the source bounds' h coordinate would then be, and it must lie
                        // within the box's vertical range, edges included.
                        double y = (sourceBounds.h + dy);
                        if ((y >= box.b_) 
                                    && (y <= (box.b_ + box.H)))
                        {
                            int horizontalCost;
                            if (useVerticalDistance)
                            {
                                horizontalCost = SC.Eb(HNu.pRD.J((graph.D(target) - origin.t), 'ŭ', 271));
                            }
                            else
                            {
                                horizontalCost = SC.Eb(Ha.E(graph.i(target), origin));
                            }
                            found = true;
                            segments.Add(new HqS.pUm(new Ha(left, y), new Ha(right, y), horizontalCost));
                        }
                    }
                    double dx = (graph.w(target) - graph.w(source));
                    if (horizontalOffsets.Add(dx))
                    {
                        double x = (sourceBounds.B + dx);
                        if ((x >= box.M) 
                                    && (x <= (box.M + ((He)box).B)))
                        {
                            int verticalCost = SC.Eb(Ha.E(graph.i(target), origin));
                            segments.Add(new HqS.pUm(new Ha(x, top), new Ha(x, bottom), verticalCost));
                        }
                    }
                }
            }
            // found is set only by horizontal segments; when none fell inside the box, a line at
            // the anchor's y ensures a vertical-distance caller still gets one horizontal
            // candidate.
            if (!found && useVerticalDistance)
            {
                double anchorY = box.a().t;
                int anchorCost = SC.Eb(HNu.pRD.J((anchorY - origin.t), 'ˊ', 680));
                segments.Add(new HqS.pUm(new Ha(left, anchorY), new Ha(right, anchorY), anchorCost));
            }
            return segments;
        }
        
        public HqW()
        {
        }
    }
}
