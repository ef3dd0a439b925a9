using System;
using Y;
namespace A
{
    /// <summary>
    /// Collects candidate lines at which two groups of edges can be aligned.
    /// </summary>
    internal class BSC
    {
        public BSC()
        {
        }

        /// <summary>
        /// Computes the candidate lines for aligning the edges of <paramref name="second"/>
        /// with the edges of <paramref name="first"/>.
        /// </summary>
        /// <param name="graph">the graph these edges belong to</param>
        /// <param name="first">the first group of edges</param>
        /// <param name="second">the second group of edges</param>
        /// <param name="range">the range in which candidates are accepted</param>
        /// <param name="origin">the reference point used for weighting the candidates</param>
        /// <param name="absoluteDistance">whether the weight is the plain distance to the reference point</param>
        /// <param name="spacing">the space to leave around the edges</param>
        /// <returns>the collected candidates</returns>
        public static QAC S(FZE graph, VSE first, VSE second, DEC.MEC range, RY origin, bool absoluteDistance, double spacing)
        {
            // Candidates are kept in a container built with a fixed ordering on the candidate
            // type, so callers receive them in that order.
            QAC C = new XAC(ZEC.KEC.bmv);
            JY secondBox = EJE.PE(graph, second.OS());
            JY firstBox = EJE.PE(graph, first.OS());
            IAC xOffsets = new IAC();
            IAC yOffsets = new IAC();
            // The candidate lines span the first box widened by the second box's extent scaled by
            // BS, plus the spacing on each side, so a line is long enough to hold the second group
            // shifted anywhere along the first.
            double currLeft = firstBox.SE - graph.BS * secondBox.W - spacing;
            double currRight = firstBox.NE + graph.BS * secondBox.W + spacing;
            double currBottom = firstBox.CE - graph.BS * secondBox.BE - spacing;
            double currTop = firstBox.PE + graph.BS * secondBox.BE + spacing;
            bool found = false;
            // Every pair of one second edge and one first edge yields one offset in x and one in
            // y, so the work grows with the product of the two group sizes.
            for (REE outer = second.OS(); outer.O; outer.G())
            {
                KSE secondEdge = outer.RE;
                for (REE inner = first.OS(); inner.O; inner.G())
                {
                    KSE firstEdge = inner.RE;
                    double xOffset = graph.OC(firstEdge) - graph.OC(secondEdge);
                    // An offset already seen is skipped, so duplicate offsets from several edge
                    // pairs add only one candidate.
                    if (xOffsets.M(xOffset))
                    {
                        double x = secondBox.TE + xOffset;
                        // Only candidates inside the closed range are kept; both bounds are
                        // inclusive.
                        if (x >= range.FS && x <= range.FS + range.UE)
                        {
                            int sw;
                            // With absolute distance the weight uses only the x gap to the origin,
                            // for example OC of 12 against an origin x of 5 gives MAC.S(7).
                            if (absoluteDistance)
                                sw = MAC.S(Math.Abs(graph.OC(firstEdge) - origin.R));
                            else
                                sw = MAC.S(RY.F(graph.WC(firstEdge), origin));
                            // Only x candidates set this flag, so y candidates never suppress the
                            // fallback below.
                            found = true;
                            C.M(new ZEC.KEC(new RY(currLeft, x), new RY(currRight, x), sw));
                        }
                    }
                    double yOffset = graph.YC(firstEdge) - graph.YC(secondEdge);
                    if (yOffsets.M(yOffset))
                    {
                        double y = secondBox.LE + yOffset;
                        if (y >= range.KS && y <= range.KS + range.HE)
                        {
                            // The y candidates always weigh by the point distance, whatever
                            // absoluteDistance says.
                            int sw = MAC.S(RY.F(graph.WC(firstEdge), origin));
                            C.M(new ZEC.KEC(new RY(y, currBottom), new RY(y, currTop), sw));
                        }
                    }
                }
            }
            // When no x candidate fell inside the range, one line at the range's S point is still
            // added so the result is not empty in absolute mode.
            if (!found && absoluteDistance)
            {
                double fallback = range.S().R;
                int sw = MAC.S(Math.Abs(fallback - origin.R));
                C.M(new ZEC.KEC(new RY(currLeft, fallback), new RY(currRight, fallback), sw));
            }
            return C;
        }
    }
}
