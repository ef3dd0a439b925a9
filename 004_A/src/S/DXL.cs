/*
 * Collapses parallel edges by keeping one edge per pair of nodes, moving the others into the list
 * Y, and removing them from the graph through graph.z. F does the merging, recording each kept
 * edge's group of removed edges in mergedEdges. After F, H reports how many original edges a kept
 * edge stands for, U sorts Y into primary and other lists, and E releases the group map. An edge
 * counts as primary when edgeKinds gives it 1, and preferredEdges decides between two edges of the
 * same rank.
 */
namespace S
{
internal sealed partial class DXL
{
    private Db edgeKinds;
    private Db preferredEdges;
    private eL mergedEdges;
    private zaldaNia.jalsaTro.Algorithms.Graph graph;

    public DXL( zaldaNia.jalsaTro.Algorithms.Graph g, Db kinds, Db preferred )
    {
        graph = g;
        edgeKinds = kinds;
        preferredEdges = preferred;
        Y = new eM();
        mergedEdges = graph.pb();
    }

    public void F()
    {
        // lastEdge maps each neighbour of the node being scanned to the edge kept for it; the
        // entries are reset after each node.
        eX lastEdge = graph.pN();
        eR nodes = graph.pL();
        while ( nodes.L )
        {
            eP node = nodes.A;
            eD edges = node.a();
            while ( edges.L )
            {
                Dz edge = edges.h;
                eP other = edge.L( node );
                Dz known = ( Dz )lastEdge.u( other );
                // Seeing the recorded edge itself again is skipped, so it is never merged with
                // itself.
                if ( ( object )known != ( object )edge )
                {
                    if ( known == null )
                    {
                        lastEdge.h( other, edge );
                    }
                    else
                    {
                        if ( mergedEdges.u( known ) == null )
                        {
                            mergedEdges.h( known, new eM() );
                        }
                        bool replace;
                        // A primary edge replaces a non-primary one; otherwise a preferred edge
                        // wins, as long as a non-primary edge never replaces a primary. Example:
                        // known is primary and not preferred, edge is non-primary and preferred,
                        // which gives false, so edge joins known's group.
                        if ( !IsPrimary( known ) && IsPrimary( edge ) )
                        {
                            replace = true;
                        }
                        else
                        {
                            replace = !preferredEdges.q( known ) && preferredEdges.q( edge )
                                && ( IsPrimary( edge ) || !IsPrimary( known ) );
                        }
                        if ( replace )
                        {
                            // The winner takes over the loser's group, the loser joins it, and the
                            // loser's own entry is cleared, so H counts every removed edge once.
                            eM group = ( eM )mergedEdges.u( known );
                            lastEdge.h( other, edge );
                            mergedEdges.h( edge, group );
                            mergedEdges.h( known, null );
                            group.Add( known );
                            Y.n( known );
                            graph.z( known );
                        }
                        else
                        {
                            eM group = ( eM )mergedEdges.u( known );
                            group.Add( edge );
                            Y.n( edge );
                            graph.z( edge );
                        }
                    }
                }
                ( ( Df )edges ).h();
            }

            // Clears the entries this node wrote, so the next node starts with no neighbours
            // recorded.
            eD remaining = node.a();
            while ( remaining.L )
            {
                Dz edge = remaining.h;
                eP other = edge.L( node );
                lastEdge.h( other, null );
                ( ( Df )remaining ).h();
            }
            nodes.h();
        }
        graph.DX( lastEdge );
    }

    public int H( Dz edge )
    {
        // One for the edge itself plus the size of its group: an edge with no group gives 1, and a
        // group of two removed edges gives 3.
        int count = 1;
        if ( mergedEdges.u( edge ) != null )
        {
            count += ( ( DX )( eM )mergedEdges.u( edge ) ).c;
        }
        return count;
    }

    public void E()
    {
        graph.DQ( mergedEdges );
    }

    public void U( DuC layout, eM others, eM primaries )
    {
        eD hidden = Y.c();
        while ( hidden.L )
        {
            Dz edge = hidden.h;
            if ( IsPrimary( edge ) )
            {
                primaries.Add( edge );
            }
            else
            {
                others.Add( edge );
            }
            ( ( Df )hidden ).h();
        }
    }

    private bool IsPrimary( Dz edge )
    {
        return edgeKinds.m( edge ) == 1;
    }
}

}
