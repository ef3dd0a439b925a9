/*
 * Configures layout settings: after the base setup it sets the flag l to false and installs dec as
 * a post-step that marks nodes using an IL analysis of the graph.
 */
namespace n
{
    internal sealed class FBh : FFz
    {
        public override void xy(FFB settings)
        {
            base.xy(settings);
            settings.l = false;
            settings.b(new dec());
        }

        internal sealed class dec : FGP
        {
            public void tB(FGD context, FGx layout)
            {
                WW graph = layout.@do();
                // Graphs for which IL.yW holds are left untouched and no analysis is built.
                if (IL.yW(graph))
                {
                    return;
                }
                IL analysis = new IL(graph);
                try
                {
                    Bt cursor = graph.Ya();
                    while (cursor.g)
                    {
                        BI node = cursor.X;
                        FGx.dgJ nodeLayout = layout.xQ(node);
                        // Nodes for which yg holds and i returns a non-empty collection get
                        // a(true).
                        if (analysis.yg(node) && analysis.i(node).D > 0)
                        {
                            nodeLayout.a(true);
                        }
                        // When L gives something other than the analysis's O, the layout object xs
                        // returns for it is assigned to the node.
                        if (!ReferenceEquals(analysis.L(node), analysis.O))
                        {
                            nodeLayout.a(layout.xs(analysis.L(node)));
                        }
                        cursor.x();
                    }
                }
                finally
                {
                    // f is called on the analysis even when the loop throws.
                    analysis.f();
                }
            }
        }
    }
}
