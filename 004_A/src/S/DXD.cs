/*
 * Routes one edge through the layout by building a separate routing graph, linking a new start
 * node and end node into it at levels taken from the edge's endpoints, and taking a shortest path
 * between them. The constructor and the setters a and b supply the state, and both maps must be
 * set before F because F hands them to every DXn helper it creates. F collects the layout edges
 * the path crosses and passes them to DXX together with the edges found next to the path's first
 * and last connectors. When the path leaves through a connector recorded for sourceNode or
 * targetNode, F writes a new edge for that node into edgeData, then releases the helper with eO
 * and returns the crossed edges.
 */
namespace S
{
internal sealed class DXD
{
    private DuC layout;
    private DnC edgeData;
    private eP sourceNode;
    private eP targetNode;
    /// <summary>
    /// Both maps stay null until a or b is called, and F passes whatever they hold to each routing
    /// helper it creates.
    /// </summary>
    private eL firstEdgeMap;
    private eL secondEdgeMap;

    public DXD( DuC graph, DnC data, eP source, eP target )
    {
        firstEdgeMap = null;
        secondEdgeMap = null;
        layout = graph;
        edgeData = data;
        sourceNode = source;
        targetNode = target;
    }
    public void a( eL map )
    {
        firstEdgeMap = map;
    }

    public void b( eL map )
    {
        secondEdgeMap = map;
    }

    protected internal eM F( Dz edge, eM route, eM other )
    {
        Dz sourceConnector = null;
        Dz targetConnector = null;
        eH.E( this, 0, "Create Routing graph: " );
        DXn routing = new DXn( layout, edgeData );
        routing.a( firstEdgeMap );
        routing.b( secondEdgeMap );
        routing.wu( edge, route );
        zaldaNia.jalsaTro.Algorithms.Graph routingGraph = routing.k();
        // The start node sits at the source's level and the end node one level below the target's
        // level: a target at level 5 gives endLevel 4.
        int startLevel = routing.a( edge.c );
        int endLevel = routing.a( edge.J ) - 1;
        eP start = routingGraph.W();
        routing.wu( start, XR.I<object, object>( "S", startLevel, 679, 741 ) );
        eP end = routingGraph.W();
        routing.wu( end, XR.I<object, object>( "E", endLevel, 667, 729 ) );
        // origins maps each connector added below back to the layout edge it came from, so the
        // path's first and last edges can be traced back later; it is handed back through
        // routingGraph.DQ once used.
        eL origins = routingGraph.pb();
        eH.E( this, 0, "Connect start and endnode: " );
        eD sourceEdges = edge.c.I();
        while ( sourceEdges.L )
        {
            DRG info = layout.v( sourceEdges.h );
            eI segments = routing.a( sourceEdges.h );
            // Only edges whose run of segments covers startLevel get a connector: with yj(info) =
            // 2 and 3 segments, levels 2 to 4 qualify, and startLevel 3 gives offset 1.
            if ( routing.yj( info ) <= startLevel && routing.yj( info ) + segments.c > startLevel )
            {
                int offset = startLevel - routing.yj( info );
                Dz connector = routingGraph.Q( start, ( eP )segments.A( offset ) );
                routing.wu( connector, 0d );
                origins.h( connector, sourceEdges.h );
                // For sourceNode, when routing.b accepts the segments, a second connector goes to
                // the same offset in the list routing.a returns, and the first connector is kept
                // so the end of F can tell the path began there.
                if ( ( object )edge.c == ( object )sourceNode && routing.b( segments ) )
                {
                    sourceConnector = connector;
                    Dz twin = routingGraph.Q( start, ( eP )routing.a( segments ).A( offset ) );
                    routing.wu( twin, 0d );
                    origins.h( twin, sourceEdges.h );
                }
            }
            ( ( Df )sourceEdges ).h();
        }
        eD targetEdges = edge.J.I();
        while ( targetEdges.L )
        {
            DRG info = layout.v( targetEdges.h );
            eI segments = routing.a( targetEdges.h );
            if ( routing.yj( info ) <= endLevel && routing.yj( info ) + segments.c > endLevel )
            {
                int offset = endLevel - routing.yj( info );
                // Target-side connectors point from the segment node into end, the reverse of the
                // start side, so a path from start can finish at end.
                Dz connector = routingGraph.Q( ( eP )segments.A( offset ), end );
                routing.wu( connector, 0d );
                origins.h( connector, targetEdges.h );
                if ( ( object )edge.J == ( object )targetNode && routing.b( segments ) )
                {
                    targetConnector = connector;
                    Dz twin = routingGraph.Q( ( eP )routing.a( segments ).A( offset ), end );
                    routing.wu( twin, 0d );
                    origins.h( twin, targetEdges.h );
                }
            }
            ( ( Df )targetEdges ).h();
        }
        eH.E( this, 0, "Calculate shortest path: " );
        // OK.n receives the map from routing.c(), and every connector was given 0d through
        // routing.wu above.
        eM path = OK.n( routingGraph, start, end, true, ( Db )routing.c() );
        eM crossings = new eM();
        eD pathEdges = path.c();
        while ( pathEdges.L )
        {
            // routing.b returns the crossed layout edge or null, so path edges that cross nothing
            // are skipped.
            Dz crossing = routing.b( pathEdges.h );
            if ( crossing != null )
            {
                crossings.Add( crossing );
                eH.E( this, 0, XR.I<object, object>( "Cross Edge: ", crossing, 369, 307 ) );
            }
            ( ( Df )pathEdges ).h();
        }
        DXX router = new DXX( layout );
        // The path's first edge is a connector, so origins yields its layout edge; the cursor
        // around the source is set at that edge, moved once with OA, and the DLq counterpart of
        // the edge found there becomes the first edge for DXX.
        Dz origin = ( Dz )origins.u( path.J() );
        eD around = edge.c.H( origin );
        around.OA();
        Dz first = ( ( DLq )layout ).H( around.h );
        origin = ( Dz )origins.u( path.H() );
        around = edge.J.H( origin );
        around.OA();
        Dz last = ( ( DLq )layout ).H( around.h );
        eM result = router.P( crossings, first, last, edge );
        routingGraph.DQ( origins );
        // If the path began at the recorded source connector, the first routed edge is stored for
        // sourceNode, or its DLq counterpart when that edge does not start at sourceNode.
        if ( ( object )path.J() == ( object )sourceConnector )
        {
            Dz head = result.J();
            if ( ( object )head.c != ( object )sourceNode )
            {
                edgeData.E( sourceNode, ( ( DLq )layout ).H( head ) );
            }
            else
            {
                edgeData.E( sourceNode, head );
            }
        }
        if ( ( object )path.H() == ( object )targetConnector )
        {
            Dz tail = result.H();
            if ( ( object )tail.c != ( object )targetNode )
            {
                edgeData.dT( targetNode, ( ( DLq )layout ).H( tail ) );
            }
            else
            {
                edgeData.dT( targetNode, tail );
            }
        }
        // layout.g and layout.d run on the updated edgeData before the helper is released; the
        // routed edges in result are not returned, only crossings.
        layout.g();
        layout.d( layout.v( edgeData.J( sourceNode ) ) );
        routing.eO();
        return crossings;
    }
}

}
