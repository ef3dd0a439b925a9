/*
 * Adds a fixed node-crossing cost when a path segment enters or leaves node bounds in a way that
 * is not allowed. RE checks a candidate step from the path's current point to a target, and LE
 * checks the segment ending at the path's own point. Node membership of a point is read from the
 * node set stored under EW.S, which BRC's QE fills from the registered node bounds. SE supplies
 * the excluded nodes, NE sets the cost, the active flag and the target area, and ME clears the
 * per-run state.
 */
namespace A
{
    /// <summary>
    /// Penalizes paths that cross nodes.
    /// </summary>
    internal class OTC : RO
    {
        /// <summary>
        /// Lets an area that touches a node border exactly still count as contained.
        /// </summary>
        private const double BoundsTolerance = 1e-06;
        private double nodeCrossingCost;
        private AY targetArea;
        private OIC excludedNodes;
        private bool active;

        public OTC()
        {
        }

        protected internal override void ME()
        {
            base.ME();
            targetArea = null;
            excludedNodes = null;
        }

        protected internal override void SE(AW context)
        {
            base.SE(context);
            excludedNodes = context.F;
        }

        protected internal override void NE(IW context)
        {
            base.NE(context);
            nodeCrossingCost = context.EE.U.OE;
            active = nodeCrossingCost > 0;
            if (active)
                targetArea = context.VE.G;
        }

        protected internal override double LE(KO path)
        {
            if (!active)
                return 0;

            double costs = 0;
            KO previous = path.G;
            // A path with no predecessor has no segment to check.
            if (previous == null)
                return costs;

            // The segment runs from the predecessor's point to this path's point, so the
            // predecessor's node set is passed as the start set.
            PW oldTarget = path.O;
            PW newTarget = previous.O;

            DBE newEnds = GetNodes(newTarget);
            DBE oldEnds = GetNodes(oldTarget);

            // The predecessor is passed so that its PE result decides whether entering or leaving
            // is allowed.
            if (IsPenalizedCrossing(previous, newEnds, oldEnds))
                costs += nodeCrossingCost;
            return costs;
        }

        internal override void RE(KO path, PW target, CW[] steps, SG[] segments, double[] penalties, double[] weights)
        {
            if (!active)
            {
                // Zero is still reported so the cost trace has an entry for this criterion.
                JE("punish node crossing", 0, false);
                return;
            }

            double costs = 0;

            //check for overlap
            if (CrossesNode(path, target))
                costs = nodeCrossingCost;

            if (costs > 0)
                JVC.P(penalties, costs);
            JE("punish node crossing", costs, false);
        }

        private bool CrossesNode(KO path, PW target)
        {
            PW current = path.O;
            DBE startNodes = GetNodes(current);
            DBE endNodes = GetNodes(target);
            return IsPenalizedCrossing(path, startNodes, endNodes);
        }

        /// <summary>
        /// Entering a node is penalized unless PE holds and the node contains the target area or a
        /// port candidate; an allowed entry goes on to the leave check. Leaving is penalized only
        /// when the left node meets the same allowance and HasMixedSegments holds, so leaving any
        /// other node costs nothing.
        /// </summary>
        private bool IsPenalizedCrossing(KO path, DBE startNodes, DBE endNodes)
        {
            KSE crossedNode = FindCrossedNode(startNodes, endNodes);
            if (crossedNode != null)
            {
                if (!path.PE())
                    return true;
                if (!ContainsTargetArea(crossedNode) && !ContainsPortBounds(crossedNode))
                    return true;
            }
            KSE leftNode = FindLeftNode(startNodes, endNodes);
            if (leftNode == null)
                return false;
            bool allowed = path.PE() && (ContainsTargetArea(leftNode) || ContainsPortBounds(leftNode));
            if (!allowed)
                return false;
            return HasMixedSegments(path);
        }

        /// <summary>
        /// Determines whether the points of the given path neither all satisfy the first
        /// nor all satisfy the second point criterion.
        /// </summary>
        private bool HasMixedSegments(KO path)
        {
            // The loop stops early once both flags are false. Example: two points with first
            // results true, false and second results true, true give false, because every point
            // meets the second criterion.
            bool allFirst = true;
            bool allSecond = true;
            for (KO current = path; current != null && (allFirst || allSecond); current = current.G)
            {
                allFirst &= EE.PE(current.O);
                allSecond &= EE.FE(current.O);
            }
            if (allFirst)
                return false;
            return !allSecond;
        }

        /// <summary>
        /// Determines whether the enlarged bounds of the given node contain the target area.
        /// </summary>
        private bool ContainsTargetArea(KSE node)
        {
            return ContainsArea(targetArea, node);
        }

        /// <summary>
        /// Determines whether the bounds of the given node contain the bounds of one of the port candidates.
        /// </summary>
        private bool ContainsPortBounds(KSE node)
        {
            var ports = BE.Q(EE.BE);
            // Node bounds are tested only when candidates.G is false.
            var candidates = ports.P(false);
            if (!candidates.G)
            {
                AY bounds = BE.K.PN(node);
                for (HG it = candidates.HE(); it.I;)
                {
                    var port = (EHE)it.Z();
                    RY portBounds = ports.S(port, false);
                    if (bounds.TE(portBounds))
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Determines whether the slightly enlarged bounds of the given node contain the given area.
        /// </summary>
        private bool ContainsArea(AY area, KSE node)
        {
            AY bounds = BE.K.PN(node);
            // Example: bounds (0, 0, 10, 10) become (-1e-6, -1e-6, 10 + 2e-6, 10 + 2e-6).
            AY enlarged = new AY(bounds.KS - BoundsTolerance, bounds.FS - BoundsTolerance, bounds.HE + 2 * BoundsTolerance, bounds.UE + 2 * BoundsTolerance);
            return enlarged.TE(area);
        }

        /// <summary>
        /// Returns a node at the segment end that is crossed by the segment.
        /// </summary>
        private KSE FindCrossedNode(DBE startNodes, DBE endNodes)
        {
            for (HG it = endNodes.HE(); it.I;)
            {
                KSE node = (KSE)it.Z();
                if (excludedNodes.D(node))
                    continue;
                // A node in the end set but not in the start set is being entered.
                if (!startNodes.Contains(node))
                    return node;
                // A node in both sets still counts as crossed when the start set also contains
                // EE.BE.O.
                if (!startNodes.Contains(EE.BE.O))
                    continue;
                return node;
            }
            return null;
        }

        /// <summary>
        /// Returns a node at the segment start that the segment leaves.
        /// </summary>
        private KSE FindLeftNode(DBE startNodes, DBE endNodes)
        {
            HG it = startNodes.HE();
            while (it.I)
            {
                KSE node = (KSE)it.Z();
                // Excluded nodes never count as left, and a node still present at the end is not
                // left.
                if (excludedNodes.D(node))
                    continue;
                if (endNodes.Contains(node))
                    continue;
                return node;
            }
            return null;
        }

        private DBE GetNodes(PW point)
        {
            return (DBE)point.I(EW.S);
        }
    }
}
