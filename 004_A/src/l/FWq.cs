/*
 * Wraps an int value W and a list of edges, keeping P as an array copy of that list that is
 * rebuilt after each edge is added. Q is a second int with its own getter and setter, c and
 * b(int). a(Fz) treats the first two entries of P as a pair.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace l
{
    sealed partial class FWq
    {
        public Fz[] P;
        public int W;
        public int Q;
        public int o;
        /// <summary>
        /// Leaves P null, so a() returns null and a(Fz) fails until b(Fz) adds an edge.
        /// </summary>
        public FWq(int value)
        {
            this.R = new uW();
            this.W = value;
        }
        public FWq(Fz edge, int value)
        {
            this.R = new uW();
            this.W = value;
            this.R.Add(edge);
            this.P = (Fz[])this.R.M((System.Array)new Fz[1]);
        }
        public int b()
        {
            return this.W;
        }
        public void a(int value)
        {
            this.W = value;
        }
        public void b(Fz edge)
        {
            this.R.Add(edge);
            // P is rebuilt from R with an array sized to the current count, so it reflects every
            // edge added so far.
            this.P = (Fz[])this.R.M((System.Array)new Fz[this.R.l]);
        }
        public uF d()
        {
            return this.R.Q();
        }
        public Fz[] a()
        {
            return this.P;
        }
        public int c()
        {
            return this.Q;
        }
        public void b(int value)
        {
            this.Q = value;
        }
        /// <summary>
        /// Returns the other edge of the first two: with P = [e1, e2], a(e1) gives e2 and a(e2)
        /// gives e1, while an edge not in the pair gives e1. P needs two entries when edge is P[0].
        /// </summary>
        public Fz a(Fz edge)
        {
            if (this.P[0] != edge)
            {
                return this.P[0];
            }
            return this.P[1];
        }
    }
}
