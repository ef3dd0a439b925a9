using System;
using System.Collections;

namespace A
{
    /// <summary>
    /// A multiset of port candidates. Each entry carries a cardinality, and the total counts every
    /// entry with its cardinality.
    /// </summary>
    public class THE
    {
        private DBE entries;
        /// <summary>
        /// A long is used so that the total cannot overflow while entries are added; K clamps it
        /// when it is read.
        /// </summary>
        private long totalCount;
        /// <summary>
        /// Creates an empty set of port candidates.
        /// </summary>
        public THE()
        {
            entries = new IES();
        }
        
        public static readonly System.Object S = "y.layout.PortCandidateSet.DP_KEY";
        internal static readonly System.Collections.IComparer P = new THE.NHE();
        
        /// <summary>
        /// A convenience method. Its invocation is equivalent to adding 
        /// the given candidate one time.
        /// </summary>
        /// <param name="candidate">the candidate to add
        /// </param>
        public virtual void R(EHE candidate)
        {
            R(candidate, 1);
        }
        
        
        /// <summary> Adds a port candidate.
        /// <p>
        /// Candidates with a cardinality less than one are ignored.
        /// </p>
        /// </summary>
        /// <param name="candidate"> the candidate to add 
        /// </param>
        /// <param name="cardinality"> the number of edges requiring this candidate
        /// </param>
        public virtual void R(EHE candidate, int cardinality)
        {
            // A cardinality of zero or less leaves both the total and the entries unchanged.
            if (cardinality > 0)
            {
                totalCount += cardinality;
                // The same candidate added twice creates two entries, which are not merged.
                entries.M(new THE.LHE(candidate, cardinality));
            }
        }
        
        
        /// <value>  the overall number of candidates - including duplicates - held in this set.</value>
        
        public virtual int K
        {
            get
            {
                // Totals above Int32.MaxValue are reported as Int32.MaxValue.
                return (totalCount <= System.Int32.MaxValue)?(int) (totalCount):System.Int32.MaxValue;
            }
        }

        
        /// <summary> Removes a candidate with specified entry. </summary>
        public virtual void F(THE.PHE entry)
        {
            // Removal lowers totalCount by the removed entry's cardinality.
            int i = entries.IndexOf(entry);
            if (i < 0)
                return ;
            entries.CS(i);
            totalCount -= entry.R;
        }

        public virtual HG V
        {
            get
            {
                return entries.HE();
            }
        }

        /// <summary>
        /// Creates a new iterator over the port candidates held in this set.
        /// </summary>
        public virtual THE.SHE I()
        {
	        // Each iterator works on copies of the entries, so taking candidates never changes the
	        // set.
	        return new THE.CHE(this, entries);
        }
        
        
        protected internal virtual double Z(THE.PHE entry, ABE edge, bool source, double x, double y)
        {
            // Both branches return the candidate cost, so the point and the fixed flag do not
            // change the result.
            if (entry.T.H)
                return entry.T.BE;
            return entry.T.BE;
        }
        
        protected internal virtual double Q(THE.PHE entry, ABE edge, bool source)
        {
            // The cost is negated here because the caller keeps the largest value, which selects
            // the cheapest candidate.
            return - entry.T.BE;
        }

        #region Support classes / implementations
        internal sealed class CHE: THE.SHE
        {
            internal MBE S;
            private readonly THE owner;

            internal CHE(THE owner, DES entries)
            {
                this.owner = owner;
                this.S = new MBE();
                HG iter = entries.HE();
                while (iter.I)
                {
                    THE.LHE e = (THE.LHE) iter.Z();
                    // Each entry is copied with its remaining count, so iterators do not share
                    // counters.
                    this.S.M(new THE.LHE(e));
                }
                // sort ascending according to the cost of the respective candidate
                this.S.XE(THE.P);
                
            }
            
            /// <summary>
            /// This returns the cheapest remaining entry and uses up one of its connections. The
            /// entry leaves the list when its count reaches zero.
            /// </summary>
            public THE.PHE L()
            {
                if (S.G)
                    throw new System.InvalidOperationException("No candidates left");
                THE.LHE rtv = (THE.LHE) S.W;
                --rtv.L;
                if (rtv.L <= 0)
                    S.ME(S.LE);
                return rtv;
            }
            
            public THE.PHE L(ABE edge, bool source, int model)
            {
                if (S.G)
                    throw new System.InvalidOperationException("No candidates left");
                QEE best = null;
                // The search starts at MinValue because Q returns negated costs and the largest
                // value wins. Ties keep the earliest, cheapest-sorted entry.
                double minCost = System.Double.MinValue;
                // obtain head of candidates (list sorted ascending according to cost)
                for (QEE it = S.LE; it != null; it = it.T())
                {
                    THE.LHE e = (THE.LHE) it.K;
                    if (!e.S.D((MME) model))
                        continue;
                    //try to determine minimum cost
                    double cost = owner.Q(e, edge, source);
                    if (cost > minCost)
                    {
                        minCost = cost;
                        best = it;
                    }
                }
                // This throws when no entry matches the model, even if other entries remain.
                if (best == null)
                    throw new System.InvalidOperationException("No candidates left");
                THE.LHE result = (THE.LHE) best.K;
                --result.L;
                if (result.L <= 0)
                    S.ME(best);
                return result;
            }
            
            public THE.PHE L(ABE edge, bool source, double x, double y, int model)
            {
                if (S.G)
                    throw new System.InvalidOperationException("No candidates left");
                QEE best = null;
                double minCost = System.Double.MaxValue;
                // obtain head of candidates (list sorted ascending according to cost)
                for (QEE it = S.LE; it != null; it = it.T())
                {
                    THE.LHE e = (THE.LHE) it.K;
                    bool satisfied = e.S.D((MME) model);
                    if (!satisfied)
                        continue;
                    //try to determine minimum cost
                    double cost = owner.Z(e, edge, source, x, y);
                    // A cost of zero or less, or NaN, stops the search at once, and that entry is
                    // taken.
                    if (!(cost > 0))
                    {
                        best = it;
                        break;
                    }
                    if (cost < minCost)
                    {
                        minCost = cost;
                        best = it;
                    }
                }
                if (best == null)
                    throw new System.InvalidOperationException("No candidates left");
                THE.LHE result = (THE.LHE) best.K;
                --result.L;
                if (result.L <= 0)
                    S.ME(best);
                return result;
            }
        }

        /// <summary>
        /// This orders entries by ascending candidate cost.
        /// </summary>
        internal sealed class NHE: System.Collections.IComparer
        {
            public NHE()
            {
            }
            
            public int Compare(System.Object o1, System.Object o2)
            {
                THE.LHE e1 = (THE.LHE) o1;
                THE.LHE e2 = (THE.LHE) o2;
                // test for difference in the candidate's cost 
                return TLE.I(e1.T.BE, e2.T.BE);
            }
        }
  
        internal sealed class LHE: THE.PHE
        {
            internal EHE S;
            internal int P;
            internal int L;

            /// <summary>
            /// P keeps the original cardinality for the R property. L is the count that iterators
            /// decrement.
            /// </summary>
            internal LHE(EHE candidate, int connections)
            {
                this.S = candidate;
                this.L = connections;
                this.P = connections;
            }
            
            public LHE(THE.LHE other) : this(other.S, other.L)
            {
            }
            
            public int R
            {
                get
                {
                    return P;
                }
            }
            
            public EHE T
            {
                get
                {
                    return S;
                }
            }
            
            public override System.String ToString()
            {
                return "PortCandidateSet.Entry(candidate=" + S + 
                       ", connections=" + P + ')';
            }
        }
  
        /// <summary>
        /// A simple key for candidates providing two properties; one returns the candidate itself,
        /// and one returns the number of connections a certain edge might be routed through it.
        /// </summary>
        public interface PHE
        {
            EHE T {get;}
            int R {get;}
        }

        /// <summary>
        /// An iterator over port candidates.
        /// </summary>
        public interface SHE
        {
            THE.PHE L (ABE edge, bool source, double x, double y, int model);
            THE.PHE L (ABE edge, bool source, int model);
            THE.PHE L();
        }
		#endregion
    }
}
