/*
 * Helper types for BKC's layout search. ORC holds one entry's placed position and the cumulative
 * flag bits it reached, and turns those bits into a score. YRC collects an ORC per position
 * together with the summed score, a stage number and XRC move suggestions, and ranks itself
 * against another YRC. GRC maps positions to entry numbers and lists the graph neighbours before
 * or after a position; WRC answers the same questions as if one entry had been moved. URC orders
 * boxed indices by a shared key array.
 */
using System;
using System.Collections;
namespace A
{
    partial class BKC
    {
        /// <summary>
        /// Move suggestion for the entry at position bzx: P is a position to move it to, and L and
        /// T say that the entry at L may move to T. P and T are -1 when no such move was found.
        /// </summary>
        internal class XRC
        {
            internal int bzx, P, L, T;
            internal XRC(int index, int swapIndex, int first, int end)
            {
                bzx = index;
                P = swapIndex;
                L = first;
                T = end;
            }
            /// <summary>
            /// True when either move is available; BKC.T skips suggestions for which this is false.
            /// </summary>
            internal virtual bool S()
            {
                return P != -1 || T != -1;
            }
        }

        /// <summary>
        /// Mapping in which the entry at position first moves to position second and the entries
        /// between shift one step back toward first. Example with first 2 and second 5: nodeAt is
        /// 0,1,3,4,5,2 and positionOf is 0,1,5,2,3,4, its inverse. With first 5 and second 2,
        /// nodeAt is 0,1,5,2,3,4.
        /// </summary>
        internal class WRC : BKC.GRC
        {
            private readonly int[] nodeAt, positionOf;
            private readonly BKC owner;
            internal WRC(BKC owner, int first, int second) : base(owner)
            {
                this.owner = owner;
                bool descending = first > second;
                this.nodeAt = new int[this.owner.helper.Q()];
                this.positionOf = new int[this.owner.helper.Q()];
                for (int i = 0; i < this.owner.helper.Q(); i++)
                {
                    if (i < first && i < second || i > first && i > second)
                    {
                        this.nodeAt[i] = i;
                        this.positionOf[i] = i;
                    }
                    else if (i != first && i != second)
                    {
                        this.nodeAt[i] = descending ? i - 1 : i + 1;
                        this.positionOf[i] = descending ? i + 1 : i - 1;
                    }
                }
                this.nodeAt[first] = descending ? first - 1 : first + 1;
                this.positionOf[first] = second;
                this.nodeAt[second] = first;
                this.positionOf[second] = descending ? second + 1 : second - 1;
            }
            public override int T(int index)
            {
                return this.nodeAt[index];
            }
            public override int R(int node)
            {
                return positionOf[node];
            }
        }

        /// <summary>
        /// One entry's placement result: its position, the flag bits from BKC.alignment, whether it
        /// sits at its block start, and a score derived from the flags.
        /// </summary>
        internal class ORC
        {
            internal const sbyte bzn = 32;
            internal const sbyte bzo = 1;
            internal const sbyte bzp = 2;
            internal const sbyte bzq = 4;
            internal const sbyte bzr = 8;
            internal const sbyte bzs = 16;
            private readonly double position;
            private readonly sbyte flags;
            private readonly int weight;
            private readonly bool startsAtBlock;
            internal ORC(double position, sbyte flags, bool startsAtBlock)
            {
                this.position = position;
                this.flags = flags;
                // The score follows the highest-ranked bit present: 32 gives -1000, else 16 gives
                // 16, 8 gives 15, 4 gives 10, otherwise 0. Bits are set cumulatively, so flags 14
                // (2|4|8) score 15 and flags 33 score -1000.
                weight = F() ? -1000 : P() ? 16 : K() ? 15 : T() ? 10 : 0;
                this.startsAtBlock = startsAtBlock;
            }
            public virtual bool F()
            {
                return (flags & 32) != 0;
            }
            public virtual bool L()
            {
                return (flags & 1) != 0;
            }
            public virtual bool S()
            {
                return (flags & 2) != 0;
            }
            public virtual bool T()
            {
                return (flags & 4) != 0;
            }
            public virtual bool K()
            {
                return (flags & 8) != 0;
            }
            public virtual bool P()
            {
                return (flags & 16) != 0;
            }
            [System.Runtime.CompilerServices.SpecialName]
            public virtual int I()
            {
                return weight;
            }
            [System.Runtime.CompilerServices.SpecialName]
            public virtual bool R()
            {
                return startsAtBlock;
            }
            [System.Runtime.CompilerServices.SpecialName]
            public virtual double V()
            {
                return position;
            }
        }

        /// <summary>
        /// Result of one stage pass: R holds an ORC per position, bzm the summed scores, L the
        /// stage from 0 to 3, bzl whether any entry failed with bit 32, and T the XRC suggestions.
        /// </summary>
        internal class YRC
        {
            internal bool bzl;
            internal int bzm, L;
            internal readonly IES T;
            internal readonly BKC.ORC[] R;
            internal YRC(BKC.ORC[] layouts, int stage, int width, bool failed, IES conflicts)
            {
                this.R = layouts;
                bzm = width;
                bzl = failed;
                this.T = conflicts;
                this.L = stage;
            }
            /// <summary>
            /// Ranks a higher stage first, then a higher summed score, then fewer suggestions; a
            /// full tie returns false. Example: stage 2 scoring 40 beats stage 1 scoring 90.
            /// </summary>
            public virtual bool S(BKC.YRC other)
            {
                if (L > other.L)
                {
                    return true;
                }
                if (L < other.L)
                {
                    return false;
                }
                if (bzm > other.bzm)
                {
                    return true;
                }
                if (bzm < other.bzm)
                {
                    return false;
                }
                return T.get_Count() < other.T.get_Count();
            }
            public virtual bool P()
            {
                for (int i = 0; i < T.get_Count(); i++)
                {
                    BKC.XRC conflict = (BKC.XRC)T.NS(i);
                    if (conflict.S())
                    {
                        return true;
                    }
                }
                return false;
            }
            [System.Runtime.CompilerServices.SpecialName]
            public virtual bool S()
            {
                return bzl;
            }
        }
        
        /// <summary>
        /// Identity mapping between positions and entry numbers, plus neighbour lookup on BKC's
        /// graph; WRC overrides T and R to model a moved entry, while Neighbours stays shared.
        /// </summary>
        internal class GRC
        {
            private readonly BKC owner;
            internal GRC(BKC owner)
            {
                this.owner = owner;
            }
            public virtual int T(int index)
            {
                return index;
            }
            public virtual int R(int node)
            {
                return node;
            }
            public virtual DBE P(int index)
            {
                return this.Neighbours(index, true);
            }
            public virtual DBE S(int index)
            {
                return this.Neighbours(index, false);
            }
            /// <summary>
            /// Takes the entry at index through T. For each edge from node.ME() it takes the end
            /// that is not this node, maps that entry's number to a position through R, and keeps
            /// it when it lies on the requested side of index. The list holds entry numbers, so
            /// callers map them through R before reading position arrays; with no match PAC.cdw is
            /// returned.
            /// </summary>
            private DBE Neighbours(int index, bool before)
            {
                DBE result = null;
                int nodeNumber = T(index);
                KSE node = owner.nodes[nodeNumber];
                YBE edges = node.ME();
                while (edges.O)
                {
                    ABE edge = (ABE)edges.SE;
                    KSE other = (object)edge.O != (object)node ? edge.O : edge.G;
                    int otherNumber = owner.nodeIndex.J(other);
                    int otherPosition = R(otherNumber);
                    if (before ? otherPosition < index : otherPosition > index)
                    {
                        if (result == null)
                        {
                            result = new IES(5);
                        }
                        result.M((object)otherNumber);
                    }
                    edges.G();
                }
                if (result != null)
                {
                    return PAC.S(result);
                }
                else
                {
                    return PAC.cdw;
                }
            }
        }

        /// <summary>
        /// Compares boxed indices by S[index] ascending, returning 0 on ties. S is the caller's
        /// array itself, so later writes to it change later comparisons.
        /// </summary>
        private sealed class URC : System.Collections.IComparer
        {
            private readonly double[] S;
            public URC(double[] keys)
            {
                S = keys;
            }
            public int Compare(object o1, object o2)
            {
                int first = MAC.P((IConvertible)o1);
                int second = MAC.P((IConvertible)o2);
                double firstKey = S[first];
                double secondKey = S[second];
                if (firstKey < secondKey)
                {
                    return -1;
                }
                if (firstKey > secondKey)
                {
                    return 1;
                }
                return 0;
            }
        }
    }
}
