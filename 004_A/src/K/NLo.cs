/*
 * Weighted edge with no originals: the base constructor leaves W null, pz always holds and Wg
 * never does. WN returns the settable weight A, which NLf.sz adds up when merging.
 */
namespace K
{
    internal sealed class NLo: NLY
    {
        internal int A;

        public NLo(NLC source, NLC target, int weight): base(source, target)
        {
            A = weight;
        }

        internal override int WN()
        {
            return A;
        }

        internal void @do(int weight)
        {
            A = weight;
        }

        internal override bool pz()
        {
            return true;
        }

        internal override bool Wg()
        {
            return false;
        }
    }
}
