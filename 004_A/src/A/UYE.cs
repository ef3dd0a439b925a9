/*
 * Gives each registered interval an integer track and turns tracks into coordinates between the
 * two bounds passed to J. J resets all state; H registers one interval per key and U adds keyed
 * intervals to a group, both storing Start.S no greater than End.S. BE must follow all
 * registration: it merges each group into one interval, sorts every interval with IntervalComparer
 * and sweeps them in that order through a line of Boundary entries to set their tracks. CE, NE and
 * EE read the tracks afterwards.
 */
namespace A {
    using System;

    using MAC = yCLk.ZAC;

    using QY = yCuk.QY;

    using TLE = yCyk.TLE;

    public class UYE {
        /// <summary>
        /// A line entry built from a coordinate and a track; Side tells whether the interval end it
        /// stands for lies below center, and the sentinels and the final entries written by
        /// AssignTrack keep the default true.
        /// </summary>
        private class Boundary : QY.ZY {
            internal bool Side;

            public Boundary(double coordinate, double track)
                : this(coordinate, track, true) {
            }

            internal Boundary(double coordinate, double track, bool side)
                : base(coordinate, track) {
                this.Side = side;
            }
        }

        /// <summary>
        /// Orders intervals for the track sweep: first by their Classify codes against the owner's
        /// center, compared with TLE.I, then by rules that depend on that shared class; cases those
        /// rules do not settle fall back to Start.S and then End.S.
        /// </summary>
        private class IntervalComparer : System.Collections.IComparer, TLE.GPE {
            private readonly UYE owner;

            internal IntervalComparer(UYE owner) {
                this.owner = owner;
            }

            public virtual int Compare(Object x, Object y) {
                Interval first = (Interval) x;
                Interval second = (Interval) y;
                sbyte firstSide = first.Classify(owner.center);
                sbyte secondSide = second.Classify(owner.center);
                if (firstSide != secondSide) {
                    return TLE.I((int) firstSide, (int) secondSide);
                }

                switch (firstSide) {
                    // Wholly at or above center: an interval strictly spanning the other in S
                    // comes first, then one lying fully left of it; overlaps fall through. For
                    // [0,10] and [2,5], [0,10] comes first.
                    case Interval.BothHigh : {
                            if (first.Start.S < second.Start.S && first.End.S > second.End.S) {
                                return -1;
                            }

                            if (second.Start.S < first.Start.S && second.End.S > first.End.S) {
                                return 1;
                            }

                            if (first.End.S < second.Start.S) {
                                return -1;
                            }

                            if (second.End.S < first.Start.S) {
                                return 1;
                            }

                            break;
                        }

                    // Wholly below center: one shifted right at both ends comes first; with equal
                    // starts the longer leads; else the smaller-or-equal start leads unless ends
                    // match, when the larger start does. This case never falls through.
                    case Interval.BothLow : {
                            if (first.Start.S > second.Start.S && first.End.S > second.End.S) {
                                return -1;
                            }

                            if (second.Start.S > first.Start.S && second.End.S > first.End.S) {
                                return 1;
                            }

                            if (first.Start.S == second.Start.S) {
                                return first.End.S > second.End.S ? -1 : 1;
                            }

                            if (first.End.S != second.End.S) {
                                return first.Start.S <= second.Start.S ? -1 : 1;
                            }

                            return first.Start.S > second.Start.S ? -1 : 1;
                        }

                    // From above to below center: one shifted left at both ends comes first; with
                    // equal starts the shorter leads; with differing ends the larger-or-equal
                    // start, with equal ends the smaller start. It never falls through.
                    case Interval.HighLow : {
                            if (first.Start.S < second.Start.S && first.End.S < second.End.S) {
                                return -1;
                            }

                            if (second.Start.S < first.Start.S && second.End.S < first.End.S) {
                                return 1;
                            }

                            if (first.Start.S == second.Start.S) {
                                return first.End.S < second.End.S ? -1 : 1;
                            }

                            if (first.End.S != second.End.S) {
                                return first.Start.S >= second.Start.S ? -1 : 1;
                            }

                            return first.Start.S < second.Start.S ? -1 : 1;
                        }

                    // From below to above center: one strictly inside the other in S comes first,
                    // then one fully left; overlaps fall through.
                    case Interval.LowHigh : {
                            if (first.Start.S > second.Start.S && first.End.S < second.End.S) {
                                return -1;
                            }

                            if (second.Start.S > first.Start.S && second.End.S < first.End.S) {
                                return 1;
                            }

                            if (first.End.S < second.Start.S) {
                                return -1;
                            }

                            if (second.End.S < first.Start.S) {
                                return 1;
                            }

                            break;
                        }
                }

                int result = TLE.I(first.Start.S, second.Start.S);
                if (result != 0) {
                    return result;
                }

                result = TLE.I(first.End.S, second.End.S);
                if (result != 0) {
                    return result;
                }

                return 0;
            }
        }

        /// <summary>
        /// When this code is 0, H and U pass both points through RY.Q before use.
        /// </summary>
        private sbyte orientation;

        private IVC intervals;

        /// <summary>
        /// Every interval BE sorts: those from H in registration order, followed by the merged
        /// group intervals.
        /// </summary>
        private DBE intervalList;

        /// <summary>
        /// lower and upper are the sorted bounds; Classify compares P coordinates against center,
        /// their midpoint.
        /// </summary>
        private double lower;

        private double center;

        private double upper;

        /// <summary>
        /// Highest track given so far, -1 after J until AssignTrack runs; SE adds one to it.
        /// </summary>
        private int maxTrack;

        private IVC groups;

        private DBE groupList;

        /// <summary>
        /// Member key to its group MBE, so CE reaches a member's track through the merged interval.
        /// </summary>
        private IVC groupOfKey;

        /// <summary>
        /// Keys reported by O and G: H adds them at once, group members only when MergeGroups runs.
        /// </summary>
        private QVC keys;

        /// <summary>
        /// With this on, intervals whose S span is under maxOverhang get track 0 without entering
        /// the line.
        /// </summary>
        private bool allowOverhangs = true;

        private double maxOverhang = 0.5D;

        /// <summary>
        ///  Constructs a new node map and initializes it for node bounds lying between <tt>  v1 </tt>  and 
        ///  <tt>  v2 </tt> .
        /// </summary>
        public UYE(double v1, double v2, COE orientation) {
            groups = new VAC();
            groupList = new IES();
            groupOfKey = new VAC();
            keys = new IAC();
            this.intervals = new VAC(11);
            this.intervalList = new IES(62);
            J(v1, v2, orientation);
        }

        /// <summary>
        ///  Constructs a new node map and initializes it for node bounds lying between <tt>  v1 </tt>  and 
        ///  <tt>  v2 </tt> .
        /// </summary>
        public UYE(double v1, double v2) : this(v1, v2, (COE)(sbyte) 1)
                                      {
        }

        /// <summary>
        ///  Reinitializes this map so that it can be reused for the specified node bounds.
        /// </summary>
        public virtual void J(double v1, double v2, COE orientation) {
            keys.Clear();
            groupOfKey.U();
            groupList.Clear();
            groups.U();
            // v1 and v2 may come in either order: for 10 and 0, lower is 0, upper 10 and center 5.
            lower = System.Math.Min(v1, v2);
            upper = System.Math.Max(v1, v2);
            center = (v1 + v2) / 2D;
            this.orientation = (sbyte) orientation;
            this.intervals.U();
            this.intervalList.Clear();
            maxTrack = -1;
        }

        public virtual void H(Object key, RY p1, RY p2) {
            if (orientation == 0) {
                p1 = RY.Q(p1);
                p2 = RY.Q(p2);
            }

            Interval interval;
            if (p1.S > p2.S) {
                interval = new Interval(key, p2, p1);
            } else {
                interval = new Interval(key, p1, p2);
            }

            this.intervals.D(key, interval);
            this.intervalList.M(interval);
            keys.M(key);
        }

        public virtual void U(Object key, Object groupKey, RY p1, RY p2) {
            MBE group;
            if (orientation == 0) {
                p1 = RY.Q(p1);
                p2 = RY.Q(p2);
            }

            // A group is created on its first member and added to groupList; member intervals stay
            // in the group, out of intervalList, until MergeGroups replaces them by one interval.
            group = (MBE) groups.M(groupKey);
            if (group == null) {
                group = new MBE();
                groups.D(groupKey, group);
                groupList.M(group);
            }

            if (p1.S > p2.S) {
                group.M(new Interval(key, p2, p1));
            } else {
                group.M(new Interval(key, p1, p2));
            }

            groupOfKey.D(key, group);
        }

        /// <summary>
        ///  Returns an enumeration containing all nodes (or their underlying keys) that have been registered
        ///  with this map.
        /// </summary>
        public virtual HG O() {
            return keys.HE();
        }

        /// <summary>
        ///  Checks whether a specific key has already been registered with this map.
        /// </summary>
        public virtual bool G(Object key) {
            return keys.Contains(key);
        }

        /// <summary>
        /// True only when groupKey names a group and intervals answers Q for that group object, the
        /// key under which MergeGroups stores the merged interval.
        /// </summary>
        public virtual bool W(Object groupKey) {
            Object group = groups.M(groupKey);
            return group != null && intervals.Q(group);
        }

        /// <summary>
        ///  Constructs the mapping. This method should only be called after all nodes have been registered with
        ///  this map.
        /// </summary>
        public virtual void BE() {
            if (groups.V() > 0) {
                MergeGroups();
            }

            // The smallest Start.S and largest End.S found while copying place the two sentinel
            // entries.
            Interval[] sorted = new Interval[intervalList.Count];
            double min = double.MaxValue;
            double max = double.MinValue;
            int i = intervalList.Count - 1;
            while (i >= 0) {
                sorted[i] = (Interval) intervalList.NS(i);
                max = System.Math.Max(max, sorted[i].End.S);
                min = System.Math.Min(min, sorted[i].Start.S);
                i--;
            }

            TLE.Z(sorted, new IntervalComparer(this));
            MBE line = new MBE();
            // Both sentinels carry track -1, so an interval meeting only these gets track 0.
            line.V(new Boundary(min, -1D));
            line.I(new Boundary(max, -1D));
            int j = 0;
            while (j < sorted.Length) {
                AssignTrack(line, sorted[j]);
                j++;
            }
        }

        /// <summary>
        /// Each group becomes one interval from its smallest Start.S to its largest End.S; its P at
        /// each end is the group's lowest P when the member giving that extreme has that end below
        /// center, else the highest. Members (0,2)-(4,8) and (3,8)-(9,1) with center 5 give
        /// (0,1)-(9,1): the first is LowHigh, the second HighLow, low 1 and high 8.
        /// </summary>
        private void MergeGroups() {
            for (int i = groupList.Count - 1; i >= 0; i--) {
                double start = double.MaxValue;
                double end = double.MinValue;
                double low = start;
                double high = end;
                bool lowAtStart = true;
                bool lowAtEnd = true;
                MBE group = (MBE) groupList.NS(i);
                for (QEE cell = group.LE; cell != null; cell = cell.T()) {
                    Interval member = (Interval) cell.K;
                    if (member.Start.P < low) {
                        low = member.Start.P;
                    }

                    if (member.End.P < low) {
                        low = member.End.P;
                    }

                    if (member.Start.P > high) {
                        high = member.Start.P;
                    }

                    if (member.End.P > high) {
                        high = member.End.P;
                    }

                    if (member.Start.S < start) {
                        start = member.Start.S;
                        sbyte startSide = member.Classify(center);
                        lowAtStart = startSide == Interval.BothLow || startSide == Interval.LowHigh;
                    }

                    if (member.End.S > end) {
                        end = member.End.S;
                        sbyte endSide = member.Classify(center);
                        lowAtEnd = endSide == Interval.HighLow || endSide == Interval.BothLow;
                    }

                    keys.M(member.Key);
                }

                RY first = new RY(start, lowAtStart ? low : high);
                RY last = new RY(end, lowAtEnd ? low : high);
                Interval merged = new Interval(group, first, last);
                intervals.D(group, merged);
                intervalList.M(merged);
            }
        }

        /// <summary>
        /// Spreads tracks evenly: with bounds 0 and 10 and maxTrack 4, track 1 maps to 2.5; when
        /// maxTrack is 0, the midpoint is returned.
        /// </summary>
        public virtual double EE(Object key) {
            if (maxTrack == 0) {
                return (lower + upper) * 0.5D;
            } else {
                return lower + (double) CE(key) / maxTrack * (upper - lower);
            }
        }

        /// <summary>
        ///  Returns the number of different tracks that exist.
        /// </summary>
        public virtual int SE {
            get {
                return maxTrack + 1;
            }
        }

        /// <summary>
        /// Track stays 0 until BE has run AssignTrack on the interval.
        /// </summary>
        public virtual int CE(Object key) {
            return GetInterval(key).Track;
        }

        /// <summary>
        /// The group MBE is its own key in intervals, so CE finds the merged interval directly.
        /// </summary>
        public virtual int NE(Object groupKey) {
            return CE(groups.M(groupKey));
        }

        /// <summary>
        /// Fits one interval into the line of Boundary entries and gives it one more than the
        /// highest V it overlaps or crowds.
        /// </summary>
        private void AssignTrack(MBE line, Interval interval) {
            // Short spans get track 0 and leave the line unchanged.
            if (allowOverhangs && System.Math.Abs(interval.Start.S - interval.End.S) < maxOverhang) {
                interval.Track = 0;
                return;
            }

            sbyte side = interval.Classify(center);
            // Start's Side is true when the interval starts below center (LowHigh or BothLow),
            // end's Side when it ends below center (HighLow or BothLow).
            Boundary startBoundary = new Boundary(interval.Start.T, interval.Start.R, side == Interval.LowHigh || side == Interval.BothLow);
            Boundary endBoundary = new Boundary(interval.End.T, interval.End.R, side == Interval.HighLow || side == Interval.BothLow);
            QEE cell = line.LE;
            Boundary current = (Boundary) cell.K;
            double track = current.V;
            // Walks to the first entry whose F is not below the start's, keeping in track the V of
            // the last entry passed, or of the first entry if none.
            while (startBoundary.F > current.F) {
                track = current.V;
                cell = cell.T();
                current = (Boundary) cell.K;
            }

            // The start entry is placed at that cell through line.J and rewritten at the end once
            // the track is known.
            QEE inserted = line.J(startBoundary, cell);
            double endTrack = track;
            // Each entry with F up to the end's F is handed to line.ME, raising track to the
            // highest V among them; endTrack keeps the last one's V for the end entry.
            while (endBoundary.F >= current.F) {
                endTrack = current.V;
                track = System.Math.Max(endTrack, track);
                line.ME(cell);
                cell = cell.T();
                if (cell == null) {
                    break;
                }

                current = (Boundary) cell.K;
            }

            // An entry less than 5 before the start with the other Side raises track to at least
            // the V of the entry before it.
            if (inserted.R() != null) {
                Boundary previous = (Boundary) inserted.R().K;
                if (previous.F + 5D > startBoundary.F && previous.Side != startBoundary.Side && inserted.R().R() != null) {
                    previous = (Boundary) inserted.R().R().K;
                    track = System.Math.Max(track, previous.V);
                }
            }

            // Likewise, an entry now following the start entry, less than 5 beyond the end with
            // the other Side, raises track to its V.
            if (inserted.T() != null) {
                Boundary next = (Boundary) inserted.T().K;
                if (next.F - 5D < endBoundary.F && next.Side != endBoundary.Side) {
                    track = System.Math.Max(track, next.V);
                }
            }

            // The start entry gets track + 1 and an end entry carrying endTrack is added by line.O
            // next to it.
            inserted.K = new Boundary(interval.Start.T, track + 1D);
            line.O(new Boundary(interval.End.T, endTrack), inserted);
            // A highest seen V of 2 gives track 3, and maxTrack grows to at least that.
            interval.Track = (int) MAC.T(track + 1D);
            maxTrack = System.Math.Max(maxTrack, interval.Track);
        }

        /// <summary>
        /// A direct key wins; otherwise the key's group MBE fetches the merged interval, and a key
        /// known neither way throws ArgumentException.
        /// </summary>
        private Interval GetInterval(Object key) {
            Interval interval = (Interval) intervals.M(key);
            if (interval != null) {
                return interval;
            }

            Object group = groupOfKey.M(key);
            if (group == null) {
                throw new System.ArgumentException("No such key registered!");
            }

            return (Interval) intervals.M(group);
        }

        /// <summary>
        ///  Returns whether or not overhangs are allowed while horizontal tracks are assigned during interval
        ///  construction.
        /// </summary>
        public virtual bool PE {
            get {
                return allowOverhangs;
            }

            set {
                allowOverhangs = value;
            }
        }

        /// <summary>
        ///  Gets or sets a value telling the maximum size of overhangs to be allowed while horizontal tracks are
        ///  assigned during interval construction.
        /// </summary>
        /// <returns>
        ///  A value greater or equal to 0.0. Default is 0.5.
        /// </returns>
        public virtual double LE {
            get {
                return maxOverhang;
            }

            // Compared strictly: with 0.5, a span of 0.3 gets track 0 but a span of 0.5 does not.
            set {
                maxOverhang = value;
            }
        }

        /// <summary>
        /// One span keyed by a caller key or a group MBE, with Start.S ≤ End.S and the Track set by
        /// AssignTrack.
        /// </summary>
        internal class Interval {
            internal const sbyte LowHigh = 0;

            internal const sbyte BothLow = 1;

            internal const sbyte HighLow = 2;

            internal const sbyte BothHigh = 3;

            internal Object Key;

            internal RY Start;

            internal RY End;

            internal int Track;

            internal Interval(Object key, RY start, RY end) {
                Key = key;
                Start = start;
                End = end;
            }

            /// <summary>
            /// A P equal to center counts as high: Start.P 5 and End.P 3 with center 5 give
            /// HighLow.
            /// </summary>
            internal virtual sbyte Classify(double center) {
                if (Start.P < center) {
                    if (End.P < center) {
                        return Interval.BothLow;
                    } else {
                        return Interval.LowHigh;
                    }
                }

                if (End.P < center) {
                    return Interval.HighLow;
                }

                return Interval.BothHigh;
            }
        }
    }
}
