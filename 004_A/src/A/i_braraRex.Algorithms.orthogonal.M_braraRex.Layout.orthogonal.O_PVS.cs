/*
 * Runs another layout step, AV, with port constraints filled in for edges that have exactly one
 * port candidate. PF builds fresh source and target constraint maps under VHE.S and VHE.P and then
 * runs AV.PF. Afterwards it puts the earlier maps back, or removes the keys if there were none,
 * and hands each temporary map to S.SC. The restore comes after AV.PF, so AV.PF runs with the
 * temporary maps installed.
 */
namespace A
{
    internal class PVS : JG
    {
        /// <summary>
        /// Read from AV when AV is an NO and cast to VME for every candidate lookup. Otherwise it
        /// keeps its previous value, which starts at 0.
        /// </summary>
        private sbyte orientation;

        public PVS()
        {
        }

        public override bool RF(FZE S)
        {
            return true;
        }

        public override void PF(FZE S)
        {
            if (AV is NO)
            {
                orientation = (sbyte) ((NO) (object) AV).WK;
            }
            OBE sourceCandidates = S.RE(EHE.V);
            OBE targetCandidates = S.RE(EHE.I);
            // With neither candidate map, AV runs on the graph unchanged.
            if (sourceCandidates == null && targetCandidates == null)
            {
                AV.PF(S);
                return;
            }
            // The old maps are fetched before the new ones replace them, so DetermineConstraint
            // still sees the constraints the caller had set.
            OBE oldSourceConstraints = S.RE(VHE.S);
            OBE oldTargetConstraints = S.RE(VHE.P);
            XBE sourceConstraints = S.BC();
            S.LC(VHE.S, sourceConstraints);
            XBE targetConstraints = S.BC();
            S.LC(VHE.P, targetConstraints);
            YBE yBE = S.ZS();
            while (yBE.O)
            {
                ABE edge = yBE.PE;
                sourceConstraints.H(edge, DetermineConstraint(edge, true, oldSourceConstraints, oldTargetConstraints, sourceCandidates, targetCandidates, S));
                targetConstraints.H(edge, DetermineConstraint(edge, false, oldSourceConstraints, oldTargetConstraints, sourceCandidates, targetCandidates, S));
                yBE.G();
            }
            AV.PF(S);
            if (oldSourceConstraints == null)
            {
                S.TC(VHE.S);
            }
            else
            {
                S.LC(VHE.S, oldSourceConstraints);
            }
            S.SC(sourceConstraints);
            if (oldTargetConstraints == null)
            {
                S.TC(VHE.P);
            }
            else
            {
                S.LC(VHE.P, oldTargetConstraints);
            }
            S.SC(targetConstraints);
        }

        /// <summary>
        /// An existing constraint for the edge end always wins. Otherwise the edge needs exactly
        /// one candidate, and with none or several the result is null. A candidate with H set also
        /// fixes the edge's end point through HN or UN, using the candidate's coordinates for the
        /// current orientation.
        /// </summary>
        private RHE DetermineConstraint(ABE edge, bool source, OBE sourceConstraints, OBE targetConstraints, OBE sourceCandidates, OBE targetCandidates, FZE graph)
        {
            RHE constraint = null;
            if (source)
            {
                if (sourceConstraints != null)
                {
                    constraint = (RHE) sourceConstraints.Q(edge);
                }
            }
            else if (targetConstraints != null)
            {
                constraint = (RHE) targetConstraints.Q(edge);
            }
            if (constraint != null)
            {
                return constraint;
            }
            OBE candidates = source ? sourceCandidates : targetCandidates;
            if (candidates == null)
            {
                return null;
            }
            DES dES = PAC.S(candidates.Q(edge));
            if (dES == null || dES.Count != 1)
            {
                return null;
            }
            EHE candidate = (EHE) dES.HE().Z();
            if (candidate.H)
            {
                double x = candidate.SE((VME) orientation);
                double y = candidate.CE((VME) orientation);
                if (source)
                {
                    graph.HN(edge, new RY(x, y));
                }
                else
                {
                    graph.UN(edge, new RY(x, y));
                }
            }
            return candidate.W((VME) orientation);
        }
    }
}
