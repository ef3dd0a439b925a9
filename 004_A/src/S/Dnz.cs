/*
 * Takes selected edges out of the layout graph and later puts them back. Q moves every edge whose
 * L is true into C and removes it with graph.z. n must run after Q: it re-adds each stored edge
 * with graph.Op, then registers it alone when its source node has no edges, or otherwise attaches
 * it to one of the source's edges.
 */
namespace S
{
internal sealed partial class Dnz
{
    private DuC layoutGraph;

    public Dnz( DuC layout )
    {
        C = new eM();
        layoutGraph = layout;
    }

    public void Q()
    {
        zaldaNia.jalsaTro.Algorithms.Graph graph = layoutGraph.k();
        eD edges = graph.pj();
        while ( edges.L )
        {
            if ( edges.h.L )
            {
                C.n( edges.h );
                graph.z( edges.h );
            }
            ( ( Df )edges ).h();
        }
    }

    public void n()
    {
        zaldaNia.jalsaTro.Algorithms.Graph graph = layoutGraph.k();
        eD hidden = C.c();
        while ( hidden.L )
        {
            Dz edge = ( Dz )hidden.h;
            // When the source has no edges, the edge is registered alone and the layout is updated
            // with layout.K().hd().
            if ( edge.c.L == 0 )
            {
                graph.Op( edge );
                layoutGraph.Q( edge );
                layoutGraph.M();
                layoutGraph.d( layoutGraph.K().hd() );
            }
            else
            {
                Dz chosen = null;
                eD adjacent = edge.c.I();
                while ( adjacent.L )
                {
                    // Defaults to the first adjacent edge, but any adjacent edge whose info gives
                    // D == 1 overrides it, so the last such edge wins.
                    if ( chosen == null )
                    {
                        chosen = adjacent.h;
                    }
                    if ( layoutGraph.v( adjacent.h ).Q().D == 1 )
                    {
                        chosen = adjacent.h;
                    }
                    ( ( Df )adjacent ).h();
                }
                graph.Op( edge );
                layoutGraph.P( chosen, edge );
                layoutGraph.g();
            }
            ( ( Df )hidden ).h();
        }
    }
}

}
