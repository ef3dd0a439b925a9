/*
 * Holds an integer weight k and a growing set of edges, kept both in the list R and as the array
 * snapshot Y that b(Bz) rebuilds after each addition. a(Bz) reads Y as a pair and returns the
 * entry opposite the given edge.
 */
using M;
namespace M
{
    internal sealed partial class BGz
    {
        public Bz[] Y;
        public int k;
        public int P;
        public int W;
        public BGz(int weight)
        {
            R = new rK();
            k = weight;
        }

        public BGz(Bz edge, int weight)
        {
            R = new rK();
            k = weight;
            R.Add(edge);
            // Y starts as a one-element snapshot, so a(Bz) reaches Y[1] only after a second edge
            // has been added.
            Y = (Bz[])R.F(new Bz[1]);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public int b()
        {
            return k;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void a(int value)
        {
            k = value;
        }

        public void b(Bz edge)
        {
            R.Add(edge);
            // The snapshot is sized to R.l, so Y matches R after each addition.
            Y = (Bz[])R.F(new Bz[R.l]);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public rB d()
        {
            return R.m();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public Bz[] a()
        {
            return Y;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public int c()
        {
            return P;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void b(int value)
        {
            P = value;
        }

        /// <summary>
        /// With Y = [e1, e2], a(e1) gives e2 and a(e2) gives e1, while any other edge also gives
        /// e1; the weight-only constructor leaves Y null.
        /// </summary>
        public Bz a(Bz edge)
        {
            if (Y[0] != edge)
            {
                return Y[0];
            }
            return Y[1];
        }
    }
}
