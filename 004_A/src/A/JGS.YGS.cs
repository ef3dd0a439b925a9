/*
 * Queue entry for the shortest-path search in JGS, holding node P and index L.
 */
namespace A
{
    internal class YGS
    {
        internal int S;
        internal KSE P;
        internal int L;
        internal int T;

        internal YGS(KSE node, int index)
        {
            this.P = node;
            L = index;
        }
    }
}
