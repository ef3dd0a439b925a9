/*
 * Passes node and edge objects straight to the layout graph's jw, casting them to YM or YE, so any
 * other type throws InvalidCastException.
 */
namespace K
{
    internal sealed class owB : oEi
    {
        public override okf.alp bK(okf layoutGraph, object node)
        {
            return layoutGraph.jw((YM) node);
        }

        public override okf.alx bD(okf layoutGraph, object edge)
        {
            return layoutGraph.jw((YE) edge);
        }

        public owB()
        {
        }
    }
}
