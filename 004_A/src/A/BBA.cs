using System;
using zaldaNia.jalsaTro.Algorithms;

namespace A
{
	/// <summary> 
	/// Layout Generation based on separation permutations. All possibilities are
	/// evaluated getting the best layout  
	/// </summary>
    
    internal class BBA
        : OBA
	{
        /// <summary>
        /// Sorts events by position; at the same position start events come before end events, and
        /// ties are broken by the segment position.
        /// </summary>
        public class YBA : System.Collections.IComparer
        {
            private readonly BBA owner;

            internal YBA(BBA R)
            {
                owner = R;
            }

            public virtual int Compare(System.Object o1, System.Object o2)
            {
                QBA p1 = (QBA)o1;
                QBA p2 = (QBA) o2;
                if (p1.R() < p2.R())
                    return - 1;
                if (p1.R() > p2.R())
                    return +1;
                // Putting the starts first means segments that only touch at one point are still
                // active together and can be separated.
                if (p1.L() == 0)
                {
                    if (p2.L() == 1)
                        return - 1;
                    return (p1.S().O() < p2.S().O())?- 1:((p1.S().O() > p2.S().O())?1:0);
                }
                if (p2.L() == 0)
                    return 1;
                if (p1.S().O() < p2.S().O())
                    return - 1;
                return (p1.S().O() > p2.S().O())?1:0;
            }
        }
        
        /// <summary> Inner Class for EventPoints
        /// 
        /// </summary>
        internal class QBA
        {
            private double position;
            private int type;
            private HBA segment;

            public QBA(double R, int L, HBA S)
            {
                segment = S;
                position = R;
                type = L;
            }

            /// <summary> Gets the Position of the Eventpoint on the crossing line.
            /// 
            /// </summary>
            /// <returns> the position on the crossing line.
            /// </returns>
            [System.Runtime.CompilerServices.SpecialName]
            public virtual double R()
            {
                return position;
            }

            /// <summary> Gets the bool if it is a Start- or Endpoint.
            /// 
            /// </summary>
            /// <returns> 0 if start, 1 if end.
            /// </returns>
            [System.Runtime.CompilerServices.SpecialName]
            public virtual int L()
            {
                return type;
            }

            /// <summary> Gets the segmentobject of the eventpoint.
            /// 
            /// </summary>
            /// <returns> the associated segmentobject.
            /// </returns>
            [System.Runtime.CompilerServices.SpecialName]
            public virtual HBA S()
            {
                return segment;
            }

            public override System.String ToString()
            {
                if (type == 0)
                    return "S: " + position + " " + segment;
                if (type == 1)
                    return "E: " + position + " " + segment;
                return null;
            }
        }

        internal class PBA
        {
            internal VBA decomposition;
            internal FXR activeSegments;
            
            internal PBA(VBA R)
            {
                activeSegments = new FXR();
                decomposition = R;
            }

            // Inserts segment s into the sweepline and returns before [0]
            //  and after [1] segments that are active on s in the sweepline.
            // If s has no before/after, then null
            //  is passed instead.
            
            public virtual HBA[] L(HBA R)
            {
                // Null in either slot means there is no neighbour on that side.
                HBA[] result = new HBA[2];
                result[0] = null; //left border
                result[1] = null; //right border
                
                GRR vector = activeSegments.WR;
                GRR before = null;
                 
                while (vector != null)
                {
                    // find segment just before seg.
                    HBA element = (HBA)activeSegments.OR(vector);
                    // The active list is kept sorted by position, so the scan stops at the first
                    // segment that is not smaller.
                    if (element.O() < R.O())
                    {
                        before = vector;                        
                        vector = activeSegments.IR(vector);
                    }
                    else
                        break;
                }
                // Inserting before the first segment that is not smaller keeps the list sorted.
                activeSegments.F(R, vector);
                if (before != null)
                    result[0] = (HBA) activeSegments.OR(before);
                if (vector != null)
                    result[1] = (HBA)activeSegments.OR(vector);
                return result;
            }

            public virtual void R(HBA R)
            {
                activeSegments.Remove(R);
            }
        }
        
        /// <summary> Event types of the sweepline
        /// </summary>
        internal static class ZBA
        {
            public const int R = 0;
            public const int L = 1;
        }

        // OPTIONS
        public const int bcc = 0;
        public const int L = 1;
        public const int S = 2; 
        /// <summary>
        /// 1 means flow compaction by default; 2 and 0 choose the other compaction classes below.
        /// </summary>
        private int layoutType = 1;

        public BBA()
        {
        }
        
        /// <summary> 
        /// Gets the final Layouttype
        /// </summary>
        /// <returns> the final Layouttype
        /// </returns>
        [System.Runtime.CompilerServices.SpecialName]
        public virtual int R()
        {
            return layoutType;
        }
        
        /// <summary> Sets the final Layouttype
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public virtual void R(int R)
        {
            layoutType = R;
        }

        /// <summary> 
        /// Separates the segments of the two decompositions alternately
        /// as long as the total edge length decreases.
        /// </summary>

        public virtual void W(VEA R, VBA L, VBA S)
        {            
            // Builds the dependency links of both decompositions before the first sweep.
            JBA ndDBak = new JBA(L, S);
            ndDBak.R(R);
            int minimalLength = Int32.MaxValue;
            int newEdgeType = 0;
            // Starting with 1 makes the first round compact S with edge type bdc.
            int lastEdgeType = 1;
            int edgelength = 0; //temporary variable;
            bool firstcondition = true;                       
            GN abortHandler = GN.RR(R.O());
            
            while (firstcondition)
            {
                abortHandler.Q();
                ZDL.U(this, "New Iteration: " + lastEdgeType);
                firstcondition = false;
                switch (lastEdgeType)
                {
                    case 1:
                        newEdgeType = 0;
                        this.R(R, S, AEA.bdc);
                        edgelength = JBA.R(R, L, S);
                        // Another round is run only when the total length got strictly shorter; an
                        // equal length ends the loop.
                        if (edgelength < minimalLength)
                            firstcondition = true;
                        // Stored even when it is not smaller, so the next round is compared with
                        // the latest length.
                        minimalLength = edgelength;
                        break;
                    case 0:
                        newEdgeType = 1;
                        this.R(R, L, AEA.bdb);
                        edgelength = JBA.R(R, L, S);
                        if (edgelength < minimalLength)
                            firstcondition = true;
                        minimalLength = edgelength;
                        break;
                }
                lastEdgeType = newEdgeType;
                ZDL.U(this, "Total Edge Length: " + edgelength);
            }
        }

		/// <summary> Creates the separation constraints of a decomposition with a
		/// sweepline and compacts it according to the layout type.
		/// 
		/// </summary>
		/// <param name="R">the Layout specifications 			
		/// </param>
		/// <param name="L">the Decomposition
		/// </param>
		public virtual void R(VEA R, VBA L, AEA S)
		{
            // Called before the events are made from the segments of L.
            L.L();
            FXR events = this.R(L.R());
            ZY cursor = events.QR();
            PBA sweepLine = new PBA(L);
            while (cursor.Q)
            {
                QBA e = (QBA) cursor.AR;
                int type = e.L();
                switch (type)
                {
                    case BBA.ZBA.R: 
                    {
                        HBA ex = e.S();
                        HBA[] segs = sweepLine.L(ex);
                        HBA before = segs[0];
                        HBA after = segs[1];
                        // Segments at the same position, or already joined by an edge, get no
                        // separation.
                        if (before != null && before.O() != ex.O() && !BBA.R(R, before, ex))
                        {
                            // Requires a distance of 1 between before and ex, in that order.
                            L.R(before, ex, 1);
                        }
                        if (after != null && ex.O() != after.O() && !BBA.R(R, ex, after))
                        {
                            L.R(ex, after, 1);
                        }
                        break;
                    }
                    
                    case BBA.ZBA.L: 
                    {
                        sweepLine.R(e.S());
                        break;
                    }
                }
                cursor.P();
            }

            switch (layoutType)
            {                
                case BBA.L:
                {
                    GBA oD = new GBA();
                    oD.R(L);
                    break;
                }                
                
                case BBA.S:
                {
                    XEA dC = new XEA();
                    dC.R(true);
                    dC.R(L);
                    break;
                }
                
                case BBA.bcc:
                {
                    REA D = new REA();
                    D.R(L);
                    break;
                }
            }
		}

        /// <summary> Generates all EventPoints of the given segments
        /// 
        /// </summary>
        /// <param name="R">the segments
        /// </param>
        /// <returns> FXR the generated EventPoints
        /// </returns>
        protected virtual FXR R(ZY R)
        {
            FXR events = new FXR();
            while (R.Q)
            {
                HBA segment = (HBA) R.AR;
                QBA start = new QBA(segment.J().O(), 0, segment);
                // Both events come from the positions of the segments J() and U() of the other
                // decomposition.
                QBA end = new QBA(segment.U().O(), 1, segment);
                events.K(start);
                events.K(end);
                R.P();
            }
            events.XA(new YBA(this));
            return events;
        }

        /// <summary> Checks whether two consecutive segments are connected
        /// by an edge.
        /// </summary>        
        protected static bool R(VEA R, HBA L, HBA S)
        {                    
            if (L.U() == S.J())
            {
                OXR edge = L.T().ER(S.W());
                return !(edge == null);
            }
            if (S.U() == L.J())
            {
                OXR edge = S.T().ER(L.W());
                return !(edge == null);
            }
            return false;
        }
	}
}
