/*
 * Computes the gap between two neighbouring nodes in a layer by combining four distance
 * calculators with overrides and extra terms. D copies the current BE, G, W and O values into the
 * base calculator and gives the aligned one the larger of BE and W, then runs D on all four. This
 * means settings changed after D reach the calculators only on the next D call. J queries the
 * calculators for each node pair, and H passes its arguments to all four calculators in the same
 * order as D. The U, O and EE switches select which rules J applies.
 */
using System;

namespace A
{
    public class PRE : XTE
    {

        private const double DefaultSpacing = 10.0;
        private bool oFlag;
        /// <summary>
        /// Supplies the default gap in J whenever the aligned result is not used. D copies BE, G, W
        /// and O into it.
        /// </summary>
        private DIE baseDistances;
        /// <summary>
        /// Consulted only for pairs that are not separated, and only while U is true.
        /// </summary>
        private HKS alignedDistances;
        /// <summary>
        /// J adds its result only when it is positive, because it takes the larger of the running
        /// value and the running value plus this result.
        /// </summary>
        private QLS additionalDistances;
        /// <summary>
        /// A positive result from this calculator raises J's result to at least that value.
        /// </summary>
        private ZLS minimumDistances;
        private bool eeFlag;
        private double gDistance = 30.0;
        private double wDistance = 15.0;
        private double beDistance = 20.0;
        /// <summary>
        /// Starts as true, so J tries the aligned distance by default.
        /// </summary>
        private bool uFlag = true;
        public PRE()
            : base()
        {
            baseDistances = new DIE();
            alignedDistances = new HKS();
            additionalDistances = new QLS();
            minimumDistances = new ZLS();
        }
        /// <summary>
        /// Divisor that turns a descriptor width W into its extra term. For example, W = 10 gives
        /// about 7.07.
        /// </summary>
        private static readonly double SquareRootOfTwo = System.Math.Sqrt(2.0);

        /// <summary>
        /// BE, G, W and O must be set before this call, because they are copied here rather than
        /// read later.
        /// </summary>
        public virtual void D(FZE S, WVE P, GVE L)
        {
            baseDistances.BE = BE;
            baseDistances.G = G;
            baseDistances.W = W;
            baseDistances.O = O;
            baseDistances.D(S, P, L);
            // If BE = 20 and W = 15, the aligned calculator receives 20.
            alignedDistances.S(System.Math.Max(BE, W));
            alignedDistances.D(S, P, L);
            additionalDistances.D(S, P, L);
            minimumDistances.D(S, P, L);
        }

        public virtual void H(FZE S, WVE P, GVE L)
        {
            baseDistances.H(S, P, L);
            alignedDistances.H(S, P, L);
            additionalDistances.H(S, P, L);
            minimumDistances.H(S, P, L);
        }

        /// <summary>
        /// When false, J skips the aligned calculator and always adds the base distance.
        /// </summary>
        public virtual bool U
        {
            get
            {
                return uFlag;
            }
            set
            {
                uFlag = value;
            }
        }

        /// <summary>
        /// Passed to S as its R argument, so nodes for which IsSpecialNode holds also count as
        /// eligible for separation.
        /// </summary>
        public virtual bool O
        {
            get
            {
                return oFlag;
            }
            set
            {
                oFlag = value;
            }
        }

        /// <summary>
        /// Adds a term for each node whose type is 8, 9, 3 or 2 and whose descriptor's matching
        /// candidate field equals XRE.P. The first node counts only if its YC is below its owner's,
        /// and the second only if its YC is above its owner's. Types 8 and 9 add twice W over √2,
        /// so W = 10 adds about 14.14, while types 3 and 2 add it once, about 7.07. Either node may
        /// be null and then adds nothing.
        /// </summary>
        private double ComputeExtraDistance(FZE graph, GVE layoutData, KSE first, KSE second)
        {
            double result = 0.0;
            if (first != null)
            {
                HVE firstData = layoutData.T(first);
                sbyte firstType = (sbyte)firstData.SE;
                bool firstIsPrimary = (firstType == 8) || (firstType == 9);
                if (firstIsPrimary || (firstType == 3) || (firstType == 2))
                {
                    KSE firstOwner = firstData.Q;
                    ABE firstKey = firstData.Z;
                    JRE firstDescriptor = layoutData.L(firstKey).Z;
                    if (firstDescriptor != null)
                    {
                        if (graph.YC(first) < graph.YC(firstOwner))
                        {
                            JAE firstCandidates = firstDescriptor.G;
                            bool firstMatches = (firstIsPrimary && (firstCandidates.K == XRE.P))
                                || ((firstType == 3) && (firstCandidates.I == XRE.P))
                                || ((firstType == 2) && (firstCandidates.V == XRE.P));
                            if (firstMatches)
                            {
                                // Clamping at zero keeps a negative width from shrinking the
                                // distance.
                                double firstExtra = System.Math.Max(0.0, firstDescriptor.W / SquareRootOfTwo);
                                if (firstIsPrimary)
                                {
                                    result = result + 2.0 * firstExtra;
                                }
                                else
                                {
                                    result = result + firstExtra;
                                }
                            }
                        }
                    }
                }
            }
            if (second != null)
            {
                HVE secondData = layoutData.T(second);
                sbyte secondType = (sbyte)secondData.SE;
                bool secondIsPrimary = (secondType == 8) || (secondType == 9);
                if (secondIsPrimary || (secondType == 3) || (secondType == 2))
                {
                    KSE secondOwner = secondData.Q;
                    ABE secondKey = secondData.Z;
                    JRE secondDescriptor = layoutData.L(secondKey).Z;
                    if (secondDescriptor != null)
                    {
                        // Mirror of the first node's test, using the opposite YC comparison.
                        if (graph.YC(second) > graph.YC(secondOwner))
                        {
                            JAE secondCandidates = secondDescriptor.G;
                            bool secondMatches = (secondIsPrimary && (secondCandidates.K == XRE.P))
                                || ((secondType == 3) && (secondCandidates.I == XRE.P))
                                || ((secondType == 2) && (secondCandidates.V == XRE.P));
                            if (secondMatches)
                            {
                                double secondExtra = System.Math.Max(secondDescriptor.W / SquareRootOfTwo, 0.0);
                                if (secondIsPrimary)
                                {
                                    result = result + 2.0 * secondExtra;
                                }
                                else
                                {
                                    result = result + secondExtra;
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// A null HVE from T yields false instead of throwing.
        /// </summary>
        private static bool IsSpecialNode(KSE node, GVE layoutData)
        {
            HVE data = layoutData.T(node);
            return ((data != null) && (data.SE == GRE.S));
        }

        private static double GetSpacing(RAE spacingData)
        {
            if (spacingData != null)
            {
                return spacingData.M;
            }
            return PRE.DefaultSpacing;
        }

        /// <summary>
        /// If exactly one node has type 0, that node's spacing is used. If both do, the larger of
        /// the two is used, so spacings of 10 and 12 give 12.
        /// </summary>
        private static double GetNodeSpacing(KSE first, KSE second, GVE layoutData)
        {
            HVE firstData = layoutData.T(first);
            HVE secondData = layoutData.T(second);
            if (((sbyte)firstData.SE == 0))
            {
                if (((sbyte)secondData.SE == 0))
                {
                    return System.Math.Max(PRE.GetSpacing(firstData.I), PRE.GetSpacing(secondData.I));
                }
                else
                {
                    return PRE.GetSpacing(firstData.I);
                }
            }
            else if (((sbyte)secondData.SE == 0))
            {
                return PRE.GetSpacing(secondData.I);
            }
            // When neither node has type 0, TIE.P supplies the spacing.
            return TIE.P(first, second, layoutData);
        }

        /// <summary>
        /// Returns true only when both nodes are non-null, both are eligible, and their padded
        /// extents do not overlap.
        /// </summary>
        internal static bool S(FZE S, GVE P, KSE L, KSE T, bool R)
        {
            if ((L != null) && (T != null))
            {
                // WTS.P makes a node eligible on its own. Otherwise the node needs both R and a
                // type of GRE.S.
                bool firstEligible = WTS.P(L) ? (true) : (R ? (PRE.IsSpecialNode(L, P)) : (false));
                bool secondEligible = WTS.P(T) ? (true) : (R ? (PRE.IsSpecialNode(T, P)) : (false));
                if ((firstEligible && secondEligible))
                {
                    return !PRE.Overlaps(S, P, L, T);
                }
            }
            return false;
        }

        /// <summary>
        /// The first node's extent is widened by its borders plus the pair spacing on both sides,
        /// while the second is widened only by its borders. For example, with BN = 0, CN = 10, no
        /// borders and spacing 10, the first extent is [-10, 20]. A second node starting at 25 does
        /// not overlap it, and one starting at 15 does.
        /// </summary>
        private static bool Overlaps(FZE graph, GVE layoutData, KSE first, KSE second)
        {
            if ((first != null) && (second != null))
            {
                double spacing = PRE.GetNodeSpacing(first, second, layoutData);
                CJE firstBorders = CJE.Z(graph, first);
                CJE secondBorders = CJE.Z(graph, second);
                double firstStart = graph.BN(first) - firstBorders.L - spacing;
                double secondStart = graph.BN(second) - secondBorders.L;
                double firstEnd = graph.BN(first) + graph.CN(first) + firstBorders.R + spacing;
                double secondEnd = graph.BN(second) + graph.CN(second) + secondBorders.R;
                if (firstStart <= secondStart)
                {
                    if (secondStart < firstEnd)
                    {
                        return true;
                    }
                }
                // Covers a second extent that begins at or before the first. Equal starts also
                // reach here, and count as overlapping whenever the second extent has positive
                // length.
                if (secondStart <= firstStart)
                {
                    return firstStart < secondEnd;
                }
            }
            return false;
        }

        /// <summary>
        /// When WTS.S returns null for the graph, there is no extra helper distance and this
        /// returns 0.
        /// </summary>
        private static double GetAdditionalDistance(FZE graph, GVE layoutData, KSE first, KSE second)
        {
            WTS helper = WTS.S(graph);
            if (helper != null)
            {
                return helper.S(graph, layoutData, first, second);
            }
            return 0.0;
        }

        /// <summary>
        /// Either node may be null at a row end. A single node of type GRE.U then gets exactly BE,
        /// skipping every other rule.
        /// </summary>
        public virtual double J(FZE S, XVE P, GVE L, KSE T, KSE R)
        {
            HVE firstData = (T != null) ? L.T(T) : null;
            HVE secondData = (R != null) ? L.T(R) : null;
            if ((T == null) || (R == null))
            {
                if ((T != null) && (firstData.SE == GRE.U))
                {
                    return BE;
                }
                if ((R != null) && (secondData.SE == GRE.U))
                {
                    return BE;
                }
            }
            // With EE set, two nodes whose groups have different RE values get no gap at all. This
            // happens only when both groups are non-null.
            if (eeFlag && (T != null) && (R != null))
            {
                KIE firstGroup = firstData.V;
                KIE secondGroup = secondData.V;
                if ((firstGroup != null) && (secondGroup != null) && (firstGroup.RE != secondGroup.RE))
                {
                    return 0.0;
                }
            }
            bool separated = PRE.S(S, L, T, R, oFlag);
            double shift = 0.0;
            if (separated)
            {
                // Separated nodes start from a negative shift of half their combined SN values, so
                // the base distance later adds to it.
                shift = -(S.SN(T) + S.SN(R)) / 2.0;
            }
            double distance = shift;
            double alignedDistance = (!separated && uFlag) ? (alignedDistances.J(S, P, L, T, R)) : (0.0);
            // The aligned distance is used only when it is positive and below BE. Otherwise the
            // base distance is added to the running value, including any shift.
            if ((alignedDistance > 0.0) && (alignedDistance < BE))
            {
                distance += alignedDistance;
            }
            else
            {
                distance += baseDistances.J(S, P, L, T, R);
            }
            // Taking the larger of the two lets the additional result only widen the gap, never
            // narrow it.
            distance = System.Math.Max(distance, distance + additionalDistances.J(S, P, L, T, R));
            double minimumDistance = minimumDistances.J(S, P, L, T, R);
            if (minimumDistance > 0.0)
            {
                distance = System.Math.Max(distance, minimumDistance);
            }
            // Like the minimum distance, the helper result acts as a floor and is ignored when it
            // is not positive.
            double helperDistance = PRE.GetAdditionalDistance(S, L, T, R);
            if (helperDistance > 0.0)
            {
                distance = System.Math.Max(distance, helperDistance);
            }
            // Added after every floor, so the extra term is never absorbed by a larger minimum.
            distance += this.ComputeExtraDistance(S, L, T, R);
            return distance;
        }

        public virtual double G
        {
            get
            {
                return gDistance;
            }
            set
            {
                gDistance = value;
            }
        }

        public virtual double W
        {
            get
            {
                return wDistance;
            }
            set
            {
                wDistance = value;
            }
        }

        /// <summary>
        /// Returned directly for single GRE.U nodes, serves as the upper bound that an aligned
        /// distance must stay below, and feeds the aligned calculator through D.
        /// </summary>
        public virtual double BE
        {
            get
            {
                return beDistance;
            }
            set
            {
                beDistance = value;
            }
        }

        /// <summary>
        /// Turns on the rule in J that returns 0 between nodes of different groups.
        /// </summary>
        public virtual bool EE
        {
            get
            {
                return eeFlag;
            }
            set
            {
                eeFlag = value;
            }
        }
    }
}
