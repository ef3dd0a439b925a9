/*
 * Extends FcW's context setup by turning off context.M and registering a Tbc pass. That pass
 * builds a Jg over the graph and walks each node. It sets a(true) on nodes that pass hierarchy.i
 * and have a non-empty X, and it gives every node whose s is not hierarchy.x the DL data of that
 * s.
 */
namespace l
{
    internal sealed class Fch : FcW
    {
        override public void SS(FYi context)
        {
            base.SS(context);
            context.M = false;
            context.b((FYu) new Fch.Tbc());
        }

        internal sealed class Tbc : FYu
        {
            public void eA(FYY layout, FYc graphData)
            {
                uM graph = graphData.@do();
                if (Jg.R(graph)) {
                    return;
                }
                Jg hierarchy = new Jg(graph);
                try {
                    uY nodes = graph.OF();
                    for (; nodes.l; nodes.D()) {
                        uA node = nodes.t;
                        FYc.TVd data = graphData.DF(node);
                        if (hierarchy.i(node) && hierarchy.X(node).l > 0) {
                            data.a(true);
                        }
                        if ((object) hierarchy.s(node) == (object) hierarchy.x) {
                            continue;
                        }
                        data.a(graphData.DL(hierarchy.s(node)));
                    }
                }
                finally {
                    // Because this is in a finally block, hierarchy.b runs on every exit once the
                    // Jg has been built, including when the loop throws.
                    hierarchy.b();
                }
            }
        }
    }
}
