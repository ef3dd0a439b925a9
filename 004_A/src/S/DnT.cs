/*
 * Finds, at flagged nodes, pairs of neighbouring nodes to join with a new edge, then creates or
 * marks those edges. P visits every node that is set in nodeFlags and has a value in the DnH.N
 * map, and splits its edges into those layout.K flags and the rest. When one side has exactly one
 * edge, P walks around the node from that edge and records, for the edges on the other side, a
 * triple of the node and two consecutive neighbours. K must run after P: it works through those
 * triples from newest to oldest, marking an edge that already joins the two neighbours, or else
 * creating one when each neighbour has exactly one edge with the wanted edgeData value and both
 * share the same layout info.
 */
namespace S
{
internal sealed class DnT
{
    private eX nodeFlags;
    /// <summary>
    /// Filled by P and read by K, but never cleared, so calling P again appends to the same list.
    /// </summary>
    private KD pending;
    private DnC edgeData;
    private eL markedEdges;

    public DnT( eX flags, DnC data, eL marked )
    {
        nodeFlags = flags;
        edgeData = data;
        markedEdges = marked;
        pending = new KD();
    }

    public void P( DuC layout )
    {
        Db provider = layout.k().Od( DnH.N );
        eR nodes = layout.k().pL();
        while ( nodes.L )
        {
            eP node = nodes.A;
            if ( nodeFlags.q( node ) )
            {
                eD edges = node.I();
                if ( provider.u( node ) != null )
                {
                    int[] counts = CountEdges( node, layout );
                    // counts[0] holds the edges layout.K flags and counts[1] the others.
                    bool singleFlagged = counts[ 0 ] == 1;
                    bool singleUnflagged = counts[ 1 ] == 1;
                    Dz start = null;
                    // A single unflagged edge is checked first, so when each side has one edge the
                    // start comes from edgeData.a.
                    if ( singleUnflagged )
                    {
                        start = edgeData.a( node );
                    }
                    else if ( singleFlagged )
                    {
                        start = edgeData.J( node );
                    }
                    if ( start != null )
                    {
                        // Moves the cursor to start; the loop below stops only when the cursor
                        // comes back to start and has no end-of-list check.
                        while ( edges.L && ( object )edges.h != ( object )start )
                        {
                            edges.Ob();
                        }
                        eP last = start.J;
                        edges.Ob();
                        while ( ( object )edges.h != ( object )start )
                        {
                            Dz edge = edges.h;
                            eP previous = last;
                            bool flagged = layout.K( edge );
                            // Only edges on the side opposite the single edge add triples, each
                            // joining the previous such neighbour to this one: with start leading
                            // to A and opposite edges to B then C, it records (node, A, B) and
                            // (node, B, C).
                            if ( ( flagged && singleUnflagged ) || ( !flagged && singleFlagged ) )
                            {
                                last = edge.J;
                                pending.Add( new DnT.Ntz( node, previous, last ) );
                            }
                            edges.Ob();
                        }
                    }
                }
            }
            nodes.h();
        }
    }

    private int[] CountEdges( eP node, DuC layout )
    {
        int[] counts = new int[ 2 ];
        eD edges = node.I();
        while ( edges.L )
        {
            if ( !layout.K( edges.h ) )
            {
                counts[ 1 ]++;
            }
            else
            {
                counts[ 0 ]++;
            }
            ( ( Df )edges ).h();
        }
        return counts;
    }

    public void K( DuC layout )
    {
        zaldaNia.jalsaTro.Algorithms.Graph graph = layout.k();
        // Triples are processed newest first, by index, down to 0.
        int index = pending.Count - 1;
        while ( index >= 0 )
        {
            DnT.Ntz triple = ( DnT.Ntz )pending.A( index );
            eP from = triple.c();
            eP to = triple.b();
            // An edge that already runs from previous to next is only marked.
            Dz existing = from.t( to );
            if ( existing != null )
            {
                markedEdges.C( existing, true );
            }
            else
            {
                Dz fromEdge = null;
                Dz fromPartner = null;
                int matches = 0;
                eP center = triple.a();
                bool singleFlagged = CountEdges( center, layout )[ 0 ] == 1;
                // The edgeData value to look for depends on the center: 2 when it has exactly one
                // flagged edge, otherwise 1.
                int wanted = singleFlagged ? 2 : 1;
                eD fromEdges = from.I();
                while ( fromEdges.L )
                {
                    Dz edge = fromEdges.h;
                    if ( edgeData.a( edge ) == wanted )
                    {
                        fromEdge = edge;
                        // fromPartner is the DLq counterpart of the edge one OA step away from the
                        // match; Ob puts the cursor back so the scan continues after the match.
                        fromEdges.OA();
                        fromPartner = ( ( DLq )layout ).H( fromEdges.h );
                        fromEdges.Ob();
                        matches++;
                    }
                    ( ( Df )fromEdges ).h();
                }
                Dz toEdge = null;
                eD toEdges = to.I();
                while ( toEdges.L )
                {
                    Dz edge = toEdges.h;
                    if ( edgeData.a( edge ) == wanted )
                    {
                        toEdge = edge;
                        matches++;
                    }
                    ( ( Df )toEdges ).h();
                }
                if ( toEdge != null && fromEdge != null )
                {
                    DRG toInfo = layout.v( ( ( DLq )layout ).H( toEdge ) );
                    DRG fromInfo = layout.v( fromEdge );
                    // Requires exactly one matching edge at each end, with both tied to the same
                    // layout info, compared by reference through toEdge's counterpart.
                    if ( matches == 2 && ( object )fromInfo == ( object )toInfo )
                    {
                        // The new edge is marked, given edgeData value 0 and registered with
                        // layout.yV before layout.Q links it with fromPartner and partner under
                        // fromInfo.
                        Dz created = graph.Q( from, to );
                        markedEdges.C( created, true );
                        edgeData.dT( created, 0 );
                        layout.yV( created );
                        Dz partner = ( ( DLq )layout ).H( toEdge );
                        layout.Q( fromInfo, created, fromPartner, partner );
                    }
                }
            }
            index--;
        }
    }

    /// <summary>
    /// Holds a triple recorded by P: a() returns the center node, c() the previous neighbour and
    /// b() the next.
    /// </summary>
    internal sealed class Ntz
    {
        private eP center;
        private eP previous;
        private eP next;
        internal static char[] H;

        internal Ntz( eP centerNode, eP previousNode, eP nextNode )
        {
            center = centerNode;
            previous = previousNode;
            next = nextNode;
        }

        public eP a ( )
        {
            return center ;
        }

        public eP c ( )
        { 
            return previous ;
        }

        public eP b ( )
        {
            return next ;
        }
    }
}

}
