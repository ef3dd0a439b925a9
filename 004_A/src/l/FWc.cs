/*
 * Runs up to three placement stages on the graph of x, times each one, and stores a coordinate
 * pair for every node in the given map. x and u must be set before a(uc) is called; v is optional,
 * and the last stage runs only when Q is not 3.
 */
namespace l
{
    internal sealed class FWc
    {
        private FWF x;
        private FgK v;
        private FWA u;
        private bool J;
        private int M;
        private int G;
        private int U;
        private int cgp;
        private int Q = 3;

        public void a(FWF g)
        {
            x = g;
        }

        public void a(FWA g)
        {
            u = g;
        }

        public void a(FgK g)
        {
            v = g;
        }

        public int d()
        {
            return Q;
        }

        public void a(int g)
        {
            Q = g;
        }

        public bool b()
        {
            return J;
        }

        public void a(bool g)
        {
            J = g;
        }

        /// <summary>
        /// Both Ftb objects are shared by every stage. M takes the timer reading after they are
        /// built, and G, U and cgp take the readings after their stages, with h.s() called before
        /// the next stage; a skipped stage leaves its earlier value. Each node's Fc takes the k()
        /// values from i and j.
        /// </summary>
        public void a(uc g)
        {
            Fl h = new Fl();
            Ftb i = new Ftb(0, x);
            Ftb j = new Ftb(1, x);
            M = (int)h.c();
            h.s();
            if (v != null)
            {
                v.YC(x, i, j);
                G = (int)h.c();
                h.s();
            }
            u.YL(x, i, j);
            U = (int)h.c();
            h.s();
            if (Q != 3)
            {
                Ftl k = new Ftl();
                k.a(Q);
                k.YL(x, i, j);
                cgp = (int)h.c();
            }
            uY m = x.p().OF();
            while (m.l)
            {
                uA n = m.t;
                g.S(n, new Fc((double)i.Gx(n).k(), (double)j.Gx(n).k()));
                m.D();
            }
            j.E();
            i.E();
        }

        public int c()
        {
            return M;
        }

        public int e()
        {
            return G;
        }

        public int f()
        {
            return U;
        }

        public int a()
        {
            return cgp;
        }
    }
}
