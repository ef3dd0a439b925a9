/*
 * Builds a graph whose nodes stand for segments and picks the coordinates where edges meet those
 * segments. P() builds the graph from the builder returned by D(). It gives each segment that
 * qualifies a node, mapped both ways through QS and MS, links primary segments to neighbours, and
 * allocates maps sized from AE. When NE is set, the S overloads place a point inside a segment on
 * the lattice PE + n*KE or on lines from I(segment); otherwise they keep it VE inside the segment
 * ends, and the flags OP, WP, GP, YP and PT steer the choice. Other helpers connect a node to
 * candidate segments, turn a path back into segments and split items into two groups.
 */
namespace A
{
    using System;

    public partial class MYE : JG
    {
        /// <summary>
        /// Widens the [F, V] range of the first or last segment in segments so it covers the edge's
        /// end point and the point next to it, on one axis. edge.O is tested first: if YSE accepts
        /// it, segments.W and the first two points are used; otherwise edge.G is tested, with
        /// segments.CE and the last two points. The point list must hold at least two entries. Both
        /// values are cast to float before they are stored.
        /// </summary>
        internal virtual void RSE(ABE edge, MBE segments)
        {
            JKC segment = null;
            RY endPoint = null;
            RY nextPoint = null;

            if (YSE(edge.O))
            {
                segment = (JKC)segments.W;
                MBE points = SE.IN(edge);
                endPoint = ((RY)points.NS(0));
                nextPoint = ((RY)points.NS(1));
            }
            else
            {
                if (YSE(edge.G))
                {
                    segment = (JKC)segments.CE;
                    MBE points = SE.IN(edge);
                    endPoint = ((RY)points.NS(points.Count - 1));
                    nextPoint = ((RY)points.NS(points.Count - 2));
                }
                else
                {
                    // Neither end passes YSE, so no segment is changed.
                    return;
                }
            }

            // Only segments with K set are widened. Example: F = 10, V = 20, end point 25 and next
            // point 22 give F = 10 and V = 25.
            if (segment.K)
            {
                double value;
                // When CE() holds the P coordinate is read, otherwise S; both points use the same
                // axis.
                if (segment.CE())
                {
                    value = endPoint.P;
                }
                else
                {
                    value = endPoint.S;
                }
                segment.V = System.Math.Max(segment.V, (float)value);
                segment.F = System.Math.Min(segment.F, (float)value);

                if (segment.CE())
                {
                    value = nextPoint.P;
                }
                else
                {
                    value = nextPoint.S;
                }
                segment.V = System.Math.Max(segment.V, (float)value);
                segment.F = System.Math.Min(segment.F, (float)value);
            }
        }

        /// <summary>
        /// Half of KE when NE is set, otherwise VE; KE = 10 gives 5.0.
        /// </summary>
        private double T()
        {
            if (NE)
            {
                return KE / 2.0;
            }
            
            return VE;
        }
        
        /// <summary>
        /// Computes the source-side point first. The target-side point is also computed only when
        /// OP is set and at least one of GP, WP or YP holds. Then, on the in-segment axis (S when
        /// CE() holds, otherwise P), whichever value lies closer to SE.YC or SE.OC of its own node
        /// is kept. Example: a source offset of 4 and a target offset of 1 give the target's S with
        /// the source's P. The test is strict, so ties go to the target.
        /// </summary>
        private RY S(KSE source, KSE target, JKC segment, RY reference)
        {
            RY result = S(source, segment, reference);
            if (!(GP || WP || YP) || !OP)
            {
                return result;
            }

            RY other = S(target, segment, reference);
            if (segment.CE())
            {
                if (System.Math.Abs(result.S - SE.YC(source)) < System.Math.Abs(other.S - SE.YC(target)))
                {
                    return result;
                }
                
                return new RY(other.S, result.P);
            }
            
            if (System.Math.Abs(result.P - SE.OC(source)) < System.Math.Abs(other.P - SE.OC(target)))
            {
                return result;
            }
            
            return new RY(result.S, other.P);
        }
        
        /// <summary>
        /// Returns, for each axis, the mean of entries 1 and 2 of the array after JVC.S has been
        /// applied to it. Each array holds SE.XC (or SE.BN) of source and target, plus that value
        /// increased by SE.SN (or SE.CN).
        /// </summary>
        private RY S(ABE edge)
        {
            KSE source, target;
            double[] horizontal = new double[4];
            double[] vertical = new double[4];
            source = edge.O;
            target = edge.G;
            double sourceLeft = SE.XC(source);
            double sourceRight = sourceLeft + SE.SN(source);
            double sourceTop = SE.BN(source);
            double sourceBottom = sourceTop + SE.CN(source);
            double targetLeft = SE.XC(target);
            double targetRight = targetLeft + SE.SN(target);
            double targetTop = SE.BN(target);
            double targetBottom = targetTop + SE.CN(target);
            horizontal[0] = sourceLeft;
            horizontal[1] = sourceRight;
            horizontal[2] = targetLeft;
            horizontal[3] = targetRight;
            vertical[0] = sourceTop;
            vertical[1] = sourceBottom;
            vertical[2] = targetTop;
            vertical[3] = targetBottom;
            JVC.S(horizontal);
            JVC.S(vertical);
            return new RY((horizontal[1] + horizontal[2]) / 2, (vertical[1] + vertical[2]) / 2);
        }
        
        /// <summary>
        /// Snaps one end of segment onto the lattice PE + n*KE. firstAxis selects the S coordinate,
        /// otherwise P is used. With fromStart the value comes from segment.car and moves to the
        /// first lattice value not below it. Without it the value comes from segment.P and moves to
        /// the last lattice value strictly below it.
        /// </summary>
        private double S(JKC segment, bool firstAxis, bool fromStart)
        {
            double position;
            int index;
            if (!firstAxis)
            {
                if (!fromStart)
                {
                    // Example, when MAC.S keeps the floored value: PE.P = 0, KE = 10 and an end at
                    // 30 give 30, which is not below 30, so 20 results; an end at 35 gives 30.
                    index = MAC.S(System.Math.Floor(((segment.P.P - PE.P) / KE)));
                    position = index * KE + PE.P;
                    if (position >= segment.P.P)
                    {
                        position -= KE;
                    }
                }
                else
                {
                    // Example: a start of 12 floors to 10, which is below 12, so the result is 20;
                    // a start of exactly 20 stays 20.
                    index = MAC.S(System.Math.Floor(((segment.car.P - PE.P) / KE)));
                    position = index * KE + PE.P;
                    if (position < segment.car.P)
                    {
                        position += KE;
                    }
                }
            }
            else
            {
                if (!fromStart)
                {
                    index = MAC.S(System.Math.Floor(((segment.P.S - PE.S) / KE)));
                    position = index * KE + PE.S;
                    if (position >= segment.P.S)
                    {
                        position -= KE;
                    }
                }
                else
                {
                    index = MAC.S(System.Math.Floor(((segment.car.S - PE.S) / KE)));
                    position = index * KE + PE.S;
                    if (position < segment.car.S)
                    {
                        position += KE;
                    }
                }
            }

            // When UKC.Z() holds, the S(double, JKC, bool) overload may move the value one step
            // past an entry already there. The cast throws InvalidCastException if segment is not
            // a UKC.
            if (((UKC)segment).Z())
            {
                position = S(position, segment, fromStart);
            }
            return position;
        }
        
        /// <summary>
        /// Takes O() or G() as the target, chosen by CE(), and returns the candidate from P(JKC,
        /// double) nearest to it.
        /// </summary>
        private double R(JKC segment)
        {
            double preferred;
            if (segment.CE())
            {
                preferred = segment.O();
            }
            else
            {
                preferred = segment.G();
            }
            return P(segment, preferred);
        }
        
        /// <summary>
        /// Candidates run from start + VE up to end inclusive, in steps of 2 * VE, along S when
        /// CE() holds and along P otherwise. Example: start 0, VE 5 and end 30 give 5, 15 and 25; a
        /// preferred value of 18 picks 15.
        /// </summary>
        private double P(JKC segment, double preferred)
        {
            MBE candidates = new MBE();
            double start, end;
            if (segment.CE())
            {
                start = segment.car.S;
            }
            else
            {
                start = segment.car.P;
            }
            start += VE;
            // The first candidate is the default, so when start + VE already exceeds end the loop
            // adds nothing and start + VE is returned.
            double result = start;
            if (segment.CE())
            {
                end = segment.P.S;
            }
            else
            {
                end = segment.P.P;
            }
            
            for (double position = start; position <= end; position += 2.0 * VE)
            {
                candidates.M(position);
            }

            double bestDistance = System.Math.Abs(preferred - result);
            
            JU cursor = candidates.JE();
            while (cursor.O)
            {
                double candidate = MAC.V((double)(cursor.SE));
                // The comparison is strict, so on equal distance the earlier candidate stays.
                if (System.Math.Abs(preferred - candidate) < bestDistance)
                {
                    bestDistance = System.Math.Abs(preferred - candidate);
                    result = candidate;
                }
                cursor.G();
            }

            return result;
        }
        
        /// <summary>
        /// Same target choice as R, but the value is snapped to a line from I(segment) through
        /// S(JKC, double).
        /// </summary>
        private double T(JKC segment)
        {
            double preferred;
            if (segment.CE())
            {
                preferred = segment.O();
            }
            else
            {
                preferred = segment.G();
            }
            return S(segment, preferred);
        }
        
        private double S(JKC segment, double preferred)
        {
            UKC gridSegment = (UKC)segment;
            MBE gridLines = I(segment);
            if (gridLines == null)
            {
                throw new System.InvalidOperationException("No grid lines available.");
            }
            double result = preferred;
            if (gridSegment.Z())
            {
                MBE entries = gridSegment.Q();
                JU entryCursor = entries.JE();
                bool found = false;
                MBE ownEntries = new MBE();
                while (entryCursor.O)
                {
                    UKC.HKC entry = (UKC.HKC)entryCursor.SE;
                    if (entry.S == ME)
                    {
                        ownEntries.M(entry);
                    }
                    entryCursor.G();
                }

                // With exactly one owned entry, its T is not checked.
                if (ownEntries.Count == 1)
                {
                    UKC.HKC single = (UKC.HKC)ownEntries.W;
                    if (single.S == ME)
                    {
                        found = true;
                        result = single.P;
                    }
                }
                else
                {
                    JU ownCursor = ownEntries.JE();
                    while (ownCursor.O && !found)
                    {
                        UKC.HKC entry = (UKC.HKC)ownCursor.SE;
                        if (entry.S == ME && entry.T == FS)
                        {
                            found = true;
                            result = entry.P;
                        }
                        ownCursor.G();
                    }
                }

                if (found)
                {
                    return result;
                }

                // The cursor restarts over all entries, not only owned ones. Example: entries at
                // 20 and 40 drop lines at 20.3 and 39.6 but keep 41.
                entryCursor.BE();
                // The scan stops once gridLines.G is set, the same condition that makes the next
                // check throw.
                while (entryCursor.O && !gridLines.G)
                {
                    double occupied = ((UKC.HKC)entryCursor.SE).P;
                    JU lineCursor = gridLines.JE();
                    while (lineCursor.O)
                    {
                        double line = MAC.V((double)(lineCursor.SE));
                        if (System.Math.Abs(occupied - line) <= 0.5)
                        {
                            gridLines.DE(lineCursor);
                        }
                        lineCursor.G();
                    }
                    entryCursor.G();
                }
            }

            if (gridLines.G)
            {
                throw new System.InvalidOperationException("All grid lines removed.");
            }

            // The comparison is strict, so a tie keeps the earlier line.
            double bestDistance = double.PositiveInfinity;
            result = preferred;
            JU cursor = gridLines.JE();
            while (cursor.O)
            {
                double line = MAC.V((double)(cursor.SE));
                if (System.Math.Abs(line - preferred) < bestDistance)
                {
                    bestDistance = System.Math.Abs(line - preferred);
                    result = line;
                }
                cursor.G();
            }

            return result;
        }
        
        /// <summary>
        /// Keeps position when an entry owned by ME, with T equal to FS, sits exactly there.
        /// Otherwise the first entry at that position, whatever its owner, moves it one KE step,
        /// forward or back by the flag. The move is undone if the result leaves [W(), BE()). Only
        /// one step is taken and the new value is not checked again. Matching uses exact double
        /// equality.
        /// </summary>
        private double S(double position, JKC segment, bool forward)
        {
            double lower = segment.W();
            double upper = segment.BE();
            UKC gridSegment = (UKC)segment;
            MBE entries = gridSegment.Q();
            bool found = false;
            JU cursor = entries.JE();
            while (cursor.O && !found)
            {
                UKC.HKC entry = (UKC.HKC)cursor.SE;
                if (entry.S == ME && entry.P == position && entry.T == FS)
                {
                    found = true;
                }
                cursor.G();
            }

            if (found)
            {
                return position;
            }

            double original = position;
            cursor.BE();
            while (cursor.O && !found)
            {
                UKC.HKC entry = (UKC.HKC)cursor.SE;
                if (entry.P == position)
                {
                    int step;
                    if (forward)
                    {
                        step = KE;
                    }
                    else
                    {
                        step = -KE;
                    }
                    position = position + step;
                    // Example: position 20, KE 10, moving forward with upper 30 gives 30, which is
                    // not below 30, so 20 is kept.
                    if (position < lower || position >= upper)
                    {
                        position = original;
                    }
                    found = true;
                }
                cursor.G();
            }

            return position;
        }
        
        /// <summary>
        /// Computes the point where segment meets node. When CE() holds, the first coordinate is
        /// chosen inside the segment along S and the second comes from node; otherwise the roles
        /// swap and the second is chosen along P. With WP set and OP clear, the segment end closer
        /// to reference is favoured, and ties go to car.
        /// </summary>
        private RY S(KSE node, JKC segment, RY reference)
        {
            double first = 0.0;
            double second = 0.0;

            if (segment.CE())
            {
                // Lattice branch. With OP set, SE.YC(node) is snapped to the nearest line. WP
                // alone snaps from the end nearer reference. GP or YP alone snaps segment.O(). Any
                // other case takes the first lattice value from car.
                if (NE)
                {
                    if (WP)
                    {
                        if (OP)
                        {
                            first = S(segment, SE.YC(node));
                        }
                        else
                        {
                            if (System.Math.Abs(segment.car.S - reference.S) <= System.Math.Abs(segment.P.S - reference.S))
                            {
                                first = S(segment, true, true);
                            }
                            else
                            {
                                first = S(segment, true, false);
                            }
                        }
                    }
                    else
                    {
                        if (GP || YP)
                        {
                            if (OP)
                            {
                                first = S(segment, SE.YC(node));
                            }
                            else
                            {
                                first = T(segment);
                            }
                        }
                        else
                        {
                            first = S(segment, true, true);
                        }
                    }
                }
                else
                {
                    if (WP)
                    {
                        if (OP)
                        {
                            // The window of the centre ± VE must fit between car.S and P.S;
                            // otherwise the value is pushed VE inside the end it overruns.
                            // Example: car.S 0, P.S 50, VE 5: a centre of 48 gives 45 and a centre
                            // of 2 gives 5.
                            double center = SE.YC(node);
                            double low = center - VE;
                            double high = center + VE;
                            if (low >= segment.car.S && high <= segment.P.S)
                            {
                                first = center;
                            }
                            else
                            {
                                if (low >= segment.car.S)
                                {
                                    first = segment.P.S - VE;
                                }
                                else
                                {
                                    first = segment.car.S + VE;
                                }
                            }

                            // A segment shorter than 2 * VE can still leave the value outside its
                            // ends; segment.O() is then used instead.
                            if (first < segment.car.S || first > segment.P.S)
                            {
                                first = segment.O();
                            }
                        }
                        else
                        {
                            if (System.Math.Abs(segment.car.S - reference.S) <= System.Math.Abs(segment.P.S - reference.S))
                            {
                                first = segment.car.S + VE;
                            }
                            else
                            {
                                first = segment.P.S - VE;
                            }
                        }
                    }
                    else
                    {
                        if (GP || YP)
                        {
                            // Same clamping as above, centred on the node when OP is set and on
                            // segment.O() otherwise.
                            double center;
                            if (OP)
                            {
                                center = SE.YC(node);
                            }
                            else
                            {
                                center = segment.O();
                            }
                            double low = center - VE;
                            double high = center + VE;
                            if (low >= segment.car.S && high <= segment.P.S)
                            {
                                first = center;
                            }
                            else
                            {
                                if (low >= segment.car.S)
                                {
                                    first = segment.P.S - VE;
                                }
                                else
                                {
                                    first = segment.car.S + VE;
                                }
                            }

                            if (first < segment.car.S || first > segment.P.S)
                            {
                                first = segment.O();
                            }
                        }
                        else
                        {
                            first = segment.car.S + VE;
                        }
                    }
                }

                // Node-side coordinate: SE.OC(node) when PT is set. Otherwise it is SE.BN(node) if
                // car.P lies below it, else SE.BN(node) + SE.CN(node).
                if (PT)
                {
                    second = SE.OC(node);
                }
                else
                {
                    if (segment.car.P < SE.BN(node))
                    {
                        second = SE.BN(node);
                    }
                    else
                    {
                        second = SE.BN(node) + SE.CN(node);
                    }
                }
            }
            else
            {
                // Mirror of the branch above on the P axis, using SE.OC, G() and the P coordinates
                // of car and P.
                if (NE)
                {
                    if (WP)
                    {
                        if (OP)
                        {
                            second = S(segment, SE.OC(node));
                        }
                        else
                        {
                            if (System.Math.Abs(segment.car.P - reference.P) <= System.Math.Abs(segment.P.P - reference.P))
                            {
                                second = S(segment, false, true);
                            }
                            else
                            {
                                second = S(segment, false, false);
                            }
                        }
                    }
                    else
                    {
                        if (GP || YP)
                        {
                            if (OP)
                            {
                                second = S(segment, SE.OC(node));
                            }
                            else
                            {
                                second = T(segment);
                            }
                        }
                        else
                        {
                            second = S(segment, false, true);
                        }
                    }
                }
                else
                {
                    if (WP)
                    {
                        if (OP)
                        {
                            double center = SE.OC(node);
                            double low = center - VE;
                            double high = center + VE;
                            if (low >= segment.car.P && high <= segment.P.P)
                            {
                                second = center;
                            }
                            else
                            {
                                if (low >= segment.car.P)
                                {
                                    second = segment.P.P - VE;
                                }
                                else
                                {
                                    second = segment.car.P + VE;
                                }
                            }

                            if (second < segment.car.P || second > segment.P.P)
                            {
                                second = segment.G();
                            }
                        }
                        else
                        {
                            if (System.Math.Abs(segment.car.P - reference.P) <= System.Math.Abs(segment.P.P - reference.P))
                            {
                                second = segment.car.P + VE;
                            }
                            else
                            {
                                second = segment.P.P - VE;
                            }
                        }
                    }
                    else
                    {
                        if (GP || YP)
                        {
                            double center;
                            if (OP)
                            {
                                center = SE.OC(node);
                            }
                            else
                            {
                                center = segment.G();
                            }
                            double low = center - VE;
                            double high = center + VE;
                            if (low >= segment.car.P && high <= segment.P.P)
                            {
                                second = center;
                            }
                            else
                            {
                                if (low >= segment.car.P)
                                {
                                    second = segment.P.P - VE;
                                }
                                else
                                {
                                    second = segment.car.P + VE;
                                }
                            }

                            if (second < segment.car.P || second > segment.P.P)
                            {
                                second = segment.G();
                            }
                        }
                        else
                        {
                            second = segment.car.P + VE;
                        }
                    }
                }

                // Node-side coordinate on S, chosen the same way from SE.YC, SE.XC and SE.SN.
                if (PT)
                {
                    first = SE.YC(node);
                }
                else
                {
                    if (segment.car.S < SE.XC(node))
                    {
                        first = SE.XC(node);
                    }
                    else
                    {
                        first = SE.XC(node) + SE.SN(node);
                    }
                }
            }

            return new RY(first, second);
        }
        
        /// <summary>
        /// Calls AE.ME on every edge in edges. When node.KE is positive, it then does the same for
        /// each edge from node.ME().
        /// </summary>
        private void S(KSE node, UBE edges)
        {
            YBE cursor = edges.DS();
            while (cursor.O)
            {
                ABE edge = cursor.PE;
                _ = (JKC)MS.Q(edge.W(node));
                AE.ME(edge);
                cursor.G();
            }

            if (node.KE > 0)
            {
                YBE nodeEdges = node.ME();
                while (nodeEdges.O)
                {
                    ABE edge = nodeEdges.PE;
                    _ = (JKC)MS.Q(edge.W(node));
                    AE.ME(edge);
                    nodeEdges.G();
                }
            }
        }
        
        /// <summary>
        /// Connects node to the segments in the four lists of the TPC that IS holds for original,
        /// with no marker. Edges are appended in the order bsk, bsm, bso, bsq.
        /// </summary>
        private void S(KSE original, KSE node, UBE edges)
        {
            TPC sides = (TPC)IS.Q(original);
            S(sides.bsk, node, edges, null);
            S(sides.bsm, node, edges, null);
            S(sides.bso, node, edges, null);
            S(sides.bsq, node, edges, null);
        }
        
        /// <summary>
        /// Adds an AE.ZE edge from node to the node of each usable segment and appends it to edges;
        /// when marker is given, the edge and marker are also passed to BL.D. Null entries are
        /// skipped. Under NE a segment is usable when S(W(), BE()) is positive.
        /// </summary>
        private void S(MBE segments, KSE node, UBE edges, EHE marker)
        {
            if (segments.Count == 0)
            {
                return;
            }

            if (NE)
            {
                JU cursor = segments.JE();
                while (cursor.O)
                {
                    JKC segment = (JKC)cursor.SE;
                    if (segment == null)
                    {
                        cursor.G();
                        continue;
                    }

                    int lineCount = S(segment.W(), segment.BE());
                    if (lineCount <= 0)
                    {
                        cursor.G();
                        continue;
                    }

                    KSE segmentNode = (KSE)QS.Q(segment);
                    ABE edge = AE.ZE(node, segmentNode);
                    edges.M(edge);
                    if (marker != null)
                    {
                        BL.D(edge, marker);
                    }

                    cursor.G();
                }
                return;
            }

            // Without NE a segment qualifies when H() reaches VE + 1 or K is set. Example: with VE
            // 5, an H() of 6 or more is enough on its own.
            double minimumLength = VE + 1;
            JU segmentCursor = segments.JE();
            while (segmentCursor.O)
            {
                JKC segment = (JKC)segmentCursor.SE;
                if (segment == null)
                {
                    segmentCursor.G();
                    continue;
                }

                bool usable;
                if (segment.H() >= minimumLength)
                {
                    usable = true;
                }
                else
                {
                    usable = segment.K;
                }

                if (usable)
                {
                    KSE segmentNode = (KSE)QS.Q(segment);
                    ABE edge = AE.ZE(node, segmentNode);
                    edges.M(edge);
                    if (marker != null)
                    {
                        BL.D(edge, marker);
                    }
                }

                segmentCursor.G();
            }
        }
        
        /// <summary>
        /// Walks path from start, turning each edge into the next node through W(current) and
        /// collecting that node's JKC from MS. The walk stops at the first node with no JKC. The
        /// list keeps path order, holds at most one segment per edge, and excludes start's own
        /// segment.
        /// </summary>
        private MBE S(UBE path, KSE start)
        {
            MBE segments = new MBE();
            KSE current = start;
            YBE cursor = path.DS();
            while (cursor.O)
            {
                ABE edge = cursor.PE;
                KSE next = edge.W(current);
                JKC segment = (JKC)MS.Q(next);
                if (segment == null)
                {
                    break;
                }

                segments.M(segment);
                current = next;
                cursor.G();
            }
            return segments;
        }
        
        /// <summary>
        /// Splits the items from SE.ZS() by the flags PSE writes into a map built on one bool per
        /// SE.ES. Index 0 holds the marked items and index 1 the rest, each in enumeration order.
        /// </summary>
        private UBE[] L()
        {
            XBE marks = TJC.P(new bool[SE.ES]);
            PSE(marks);
            UBE[] groups = {new UBE(), new UBE()};
            YBE cursor = SE.ZS();
            while (cursor.O)
            {
                if (marks.M(cursor.PE))
                {
                    groups[0].M(cursor.PE);
                }
                else
                {
                    groups[1].M(cursor.PE);
                }
                cursor.G();
            }

            return groups;
        }
        
        /// <summary>
        /// Rebuilds the graph from the builder. Segments where CE is non-zero and L returns false
        /// go to S(segment). Any other segment whose W() differs from BE() gets a node. Secondary
        /// segments are handled first, then primary ones, which are also linked to neighbours.
        /// </summary>
        private void P()
        {
            WPC builder = this.D();
            CP = new PNS();
            // CP is created before builder.KE() and CP.T() is called right after it, so the two
            // calls bracket that step.
            builder.KE();
            CP.T();
            MBE primarySegments = builder.TE();
            MBE secondarySegments = builder.LE();
            OBE neighbours = builder.RE();
            AS = builder.FE();
            IS = builder.VE();
            // With YS set, builder.AE() is written to standard output.
            if (YS)
            {
                System.Console.Out.Write(builder.AE());
            }
            XN = new PNS();
            // The old AE and MS are passed to AE.EC before AE is reassigned; moving this below the
            // new assignment would hand the new graph the old map.
            if (MS != null && AE != null)
            {
                AE.EC(MS);
            }

            AE = new zaldaNia.jalsaTro.Algorithms.Graph();
            MS = AE.XS();
            QS = new WKC();
            XN.T();
            BP = new PNS();
            JU secondaryCursor = secondarySegments.JE();
            while (secondaryCursor.O)
            {
                JKC segment = (JKC)secondaryCursor.SE;
                if (CE != 0 && !L(segment))
                {
                    S(segment);
                }
                else if (segment.W() != segment.BE())
                {
                    KSE node = AE.IE();
                    QS.R(segment, node);
                    MS.H(node, segment);
                }

                secondaryCursor.G();
            }

            JU primaryCursor = primarySegments.JE();
            while (primaryCursor.O)
            {
                JKC segment = (JKC)primaryCursor.SE;
                if (CE != 0 && !L(segment))
                {
                    S(segment);
                }
                else if (segment.W() != segment.BE())
                {
                    KSE node = AE.IE();
                    QS.R(segment, node);
                    MS.H(node, segment);
                    // The bounds start at car and span P minus car on each axis.
                    JY.DY bounds = new JY.DY(segment.car.S, segment.car.P, segment.P.S - segment.car.S, segment.P.P - segment.car.P);
                    JU neighbourCursor = ((MBE)neighbours.Q(segment)).JE();
                    while (neighbourCursor.O)
                    {
                        JKC neighbour = (JKC)neighbourCursor.SE;
                        if (neighbour.W() != neighbour.BE())
                        {
                            JY.DY neighbourBounds = new JY.DY(neighbour.car.S, neighbour.car.P, neighbour.P.S - neighbour.car.S, neighbour.P.P - neighbour.car.P);
                            // A neighbour whose QS lookup gives null is skipped. All secondary
                            // segments, and primary ones handled earlier in this loop, already
                            // have nodes, so loop order decides which links can form.
                            KSE neighbourNode = (KSE)QS.Q(neighbour);
                            // An edge is added only when bounds.H accepts the neighbour's bounds;
                            // the returned edge is not kept here.
                            if (neighbourNode != null && bounds.H(neighbourBounds))
                            {
                                AE.ZE(node, neighbourNode);
                            }
                        }

                        neighbourCursor.G();
                    }
                }

                primaryCursor.G();
            }

            BP.T();
            UN = AE.BS;
            YN = AE.SS;
            // These maps are created after every node and edge has been added, each from AE.XS()
            // or AE.BC() with the defaults shown.
            XL = new TJC.NJC(AE.XS(), 0);
            WL = AE.XS();
            GL = AE.XS();
            ET = new TJC.SJC(AE.XS(), 0.0);
            BT = new TJC.SJC(AE.XS(), 0.0);
            ST = new TJC.SJC(AE.BC(), 0.0);
            ZS = new TJC.SJC(AE.BC(), 0.0);
            // OL and YL are set up only when XEE() holds.
            if (XEE())
            {
                OL = AE.XS();
                YL = new RPC(AE);
            }
        }
        
        /// <summary>
        /// Writes value for every item from graph.ZS() through map.O and returns the same map, so
        /// calls can be chained.
        /// </summary>
        internal virtual XBE KSE(zaldaNia.jalsaTro.Algorithms.Graph graph, XBE map, double value)
        {
            YBE cursor = graph.ZS();

            while (cursor.O)
            {
                map.O(cursor.PE, value);
                cursor.G();
            }

            return map;
        }
        
        /// <summary>
        /// Double overload: stores value through map.O for every item from graph.IS().
        /// </summary>
        internal virtual IEE FSE(zaldaNia.jalsaTro.Algorithms.Graph graph, IEE map, double value)
        {
            REE cursor = graph.IS();
            while (cursor.O)
            {
                map.O(cursor.RE, value);
                cursor.G();
            }

            return map;
        }

        /// <summary>
        /// Int overload: writes through map.G rather than map.O. C# overload resolution picks it
        /// for an int argument, so passing 0 and 0.0 reach different members.
        /// </summary>
        internal virtual IEE FSE(zaldaNia.jalsaTro.Algorithms.Graph graph, IEE map, int value)
        {
            REE cursor = graph.IS();
            
            while (cursor.O)
            {
                map.G(cursor.RE, value);
                cursor.G();
            }

            return map;
        }
        
        /// <summary>
        /// True unless segment.NE() holds, in which case P(segment) gives the answer.
        /// </summary>
        private bool L(JKC segment)
        {
            bool result = true;
            if (segment.NE())
            {
                result = P(segment);
            }

            return result;
        }
    }
}
