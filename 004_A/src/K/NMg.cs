/*
 * Node ordering that iterates a precomputed array s when built from an NWU source, and falls back
 * to the base graph walk when s is null. The constructor ranks the nodes, buckets them by rank and
 * fills s from its end, so nodes are visited in descending rank.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace K
{
    internal sealed class NMg: NLz
    {
        internal AW[] s;

        public NMg()
        {
            s = null;
        }

        public NMg(NWU source): base(source.k())
        {
            s = null;
            // ranks is indexed by edge.I.M and later read by the same index as s = V.ws(), so
            // ranks[i] is taken as the rank of s[i]. Nodes touched by no group member stay at 0.
            int[] ranks = new int[V.D];
            for (NHH groups = source.h(); groups.U; groups.u()) 
            {
                NHW group = groups.hd();
                int rank = group.t().g;
                for (AN members = group.t(); members.U; members.u()) 
                {
                    Nz edge = members.H;
                    ranks[edge.I.M] = NII.u(ranks[edge.I.M], rank, '\u0312', 785);
                }
            }
            s = V.ws();
            // Every rank must lie between 0 and 2 * V.P - 1, or indexing buckets throws.
            NL[] buckets = new NL[V.P * 2];
            for (int i = 0; i < ranks.Length; i++) 
            {
                if (buckets[ranks[i]] == null) 
                {
                    buckets[ranks[i]] = new NL();
                }
                buckets[ranks[i]].Add(s[i]);
            }
            // Filling from the last slot down puts bucket 0 at the end. Example: ranks a=0, b=2,
            // c=1 give s = [b, c, a]. Within one bucket, the bucket's own order is reversed.
            int position = s.Length - 1;
            for (int bucket = 0; bucket < buckets.Length; bucket++) 
            {
                if (buckets[bucket] != null) 
                {
                    for (AP iterator = buckets[bucket].I(); iterator.X; position--) 
                    {
                        s[position] = (AW)iterator.x();
                    }
                }
            }
        }

        protected override void pQ()
        {
        }

        internal override AP pV()
        {
            if (s == null) 
            {
                return base.pV();
            }
            return new ArrayIterator(this);
        }

        private sealed class ArrayIterator : AP
        {
            internal int position;
            private readonly NMg ordering;

            public ArrayIterator(NMg owner) 
            {
                ordering = owner;
                position = 0;
            }

            public bool HasNext
            {
                get {
                    return position < ordering.s.Length;
                }
            }

            public bool X
            {
                get {
                    return HasNext;
                }
            }

            public object x()
            {
                return ordering.s[position++];
            }

            /// <summary>
            /// Removal does nothing here.
            /// </summary>
            public void y()
            {
            }
        }
    }
}
