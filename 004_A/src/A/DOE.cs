/*
 * Routes edges around nodes with a physical model. Each edge is a chain of points: springs pull
 * the chain straight and circular node obstacles push it away, and the chain is refined in stages
 * from coarse to fine spacing. PF drives one run. It checks node sizes, runs the optional core
 * router, merges nodes that share a position, and fills a bucket grid with one obstacle per node.
 * It then routes each selected edge with RouteEdge, restores merged nodes and runs a
 * post-processing pass. RouteEdge depends on per-run state set by InitializeGrid and SetDistance
 * (grid, bounds, margins, step limits, stamp counter) and on a point pool reused across edges.
 */
#region Using directives

using JY = zaldaNia.Geometry;
using System;

#endregion

namespace A{
  /// <summary>
  /// Provide a simple organic router that will avoid node overlaps.
  /// The edge routing is done with a simulated physical model in which
  /// edges tend to move from nodes.
  /// </summary>
  public class DOE:EZE
  {
    /// <summary>
    /// The average energy per path point must fall below this value times (stage+2) before a
    /// stage's extra rounds stop. At stage 0 that bar is 2.4.
    /// </summary>
    private const double ConvergenceFactor = 1.2;
    /// <summary>
    /// Added to the sum of two obstacle radii when ShrinkOverlappingObstacles decides whether their
    /// circles overlap.
    /// </summary>
    private const double OverlapPadding = 3;

    /// <summary>
    /// Optional router that PF runs on the whole graph before any organic routing, and whose RF
    /// result RF returns.
    /// </summary>
    private YCE coreRouter;

    /// <summary>
    /// Graph of the current run. It is set by InitializeGrid and cleared by ReleaseState, so it is
    /// only valid while PF routes edges.
    /// </summary>
    private FZE graph;
    /// <summary>
    /// Grid origin is (S, P). L is the horizontal extent and T the vertical extent when coordinates
    /// are mapped to cells.
    /// </summary>
    private JY.DY bounds;
    /// <summary>
    /// Sum of the squared step sizes of the inner path points, plus 2.4. ResetPoints sets it,
    /// UpdateStep keeps it current, and RouteEdge compares it per point against the convergence
    /// bar.
    /// </summary>
    private double energy;

    //obstacle buckets
    private IES[][] grid;

    /// <summary>
    /// Points of the edge being routed, in order. The first point is built from the target node and
    /// the last from the source node.
    /// </summary>
    private MBE path;
    /// <summary>
    /// Points released by earlier edges or by collinear removal; CreatePoint reuses them before
    /// allocating new ones.
    /// </summary>
    private MBE pointPool;

    private double squaredHalfDistance;
    private double squaredDoubleDistance;
    /// <summary>
    /// Cell size is the bounds divided by the grid resolution; it is used to turn coordinates into
    /// row and column indices.
    /// </summary>
    private double cellWidth;
    private double cellHeight;

    //grid resolution
    private int columnCount;
    private int rowCount;

    //stamp for edge/node collision check
    private int stamp;
    /// <summary>
    /// Source of the jitter added in ComputeForce. It is recreated with the argument 42 at every
    /// InitializeGrid.
    /// </summary>
    private JJC random;
    /// <summary>
    /// Used by ResetPoints as the initial step of each inner point: 1.5 plus 5% of the current
    /// distance.
    /// </summary>
    private double repulsion;
    /// <summary>
    /// Clamp range for a point's step in UpdateStep. maxStep scales with the current distance;
    /// minStep stays 0.1.
    /// </summary>
    private double maxStep;
    private double minStep;
    /// <summary>
    /// Slack of 2*distance+100 added around a segment's bounding box when choosing grid cells to
    /// scan, so obstacles lying outside the box whose circles still reach the segment are found.
    /// </summary>
    private double searchMargin;

    /// <summary>
    /// Node at start of edge
    /// </summary>
    private int sourceIndex;

    /// <summary>
    /// Node at the end of the current edge.
    /// </summary>
    private int targetIndex;
    /// <summary>
    /// Taken from the graph per run. Its O() is polled once per outer loop of
    /// ShrinkOverlappingObstacles and once per refinement stage of RouteEdge.
    /// </summary>
    private QX abortHandler;

    /// <summary>
    /// Minimal distance between edges and nodes.
    /// </summary>
    private double minimalDistance;
    /// <summary>
    /// When true, PF skips the EJE.G call before routing each edge. The call that follows a
    /// backtracking bend still runs.
    /// </summary>
    private bool skipPreparation;
    /// <summary>
    /// When true, every selected edge goes through the force simulation even if none of its
    /// straight segments is blocked.
    /// </summary>
    private bool alwaysRoute;
    /// <summary>
    /// One obstacle per node, in visiting order. The grid buckets reference these same objects, so
    /// a radius shrunk here is what later lookups test.
    /// </summary>
    private IES obstacles;
    public DOE()
      : this( 10 )
    {
    }

    /// <summary>
    /// Turns on three things: merging of same-position nodes, shrinking of overlapping obstacle
    /// circles, and dropping of bends closer than distance+20 in RouteEdge.
    /// </summary>
    private bool resolveOverlaps=true;

    /// <summary>
    /// Initializes this DOE.OrganicEdgeRouter instance with the specified minimal distance
    /// </summary>
    /// <param name="minimalDistance"></param>
    public DOE( double minimalDistance )
    {
      // Base distance. RouteEdge scales minimalDistance by powers of two while routing and sets it
      // back to this value afterward.
      this.minimalDistance = minimalDistance;
    }
    
    /// <summary>
    /// The optional dp key used to check
    /// if the sizes of the nodes were set.
    /// </summary>
    private static readonly string NodeSizeCheckedKey = "y.layout.router.ORGANIC_EDGE_ROUTER_NODE_SIZE_CHECKED_DPKEY";

    /// <summary>
    /// Decorate edges with this key to select the edges that are routed by this router.
    /// </summary>
    public static readonly object VT = "y.layout.router.OrganicEdgeRouter.ROUTE_EDGE_DPKEY";

    public virtual bool RF( FZE graph )
    {
      // When the graph already carries the checked marker, the size check is skipped. Otherwise an
      // ArgumentException from CheckNodeSizes makes the graph unsupported and the result false.
      if( graph.RE( NodeSizeCheckedKey )==null )
      {
        try
        {
          CheckNodeSizes( graph );
        }
        catch( System.ArgumentException )
        {
          return false;
        }
      }
      if( coreRouter!=null )
        return coreRouter.RF( graph );
      return true;
    }

    /// <summary>
    /// Specifies whether or not nodes at the same position are merged while routing
    /// and overlapping node areas are shrunk.
    /// The default is <code>true</code>
    /// Please note that zero width and height nodes are not recognized by this
    /// algorithm.
    /// </summary>
    public virtual bool RCE
    {
      get { return resolveOverlaps; }
      set { resolveOverlaps = value; }
    }

    /// <summary>
    /// Routes the edges of the given graph.
    /// </summary>
    /// <param name="graph">the graph</param>
    public virtual void PF( FZE graph )
    {
      // Records whether this call set the size marker, so that only this call removes it at the
      // end.
      bool markedHere = false;
      if( graph.RE( NodeSizeCheckedKey )==null )
      {
        CheckNodeSizes( graph );
        graph.LC( NodeSizeCheckedKey, TDC.L(true) );
        markedHere = true;
      }
      if( coreRouter!=null )
        coreRouter.PF( graph );
      abortHandler = QX.EE( graph );
      KDC hider = new KDC( graph );

      // edgeMap maps each replacement edge made while merging to the edge it replaced. It is
      // handed to graph.SC once restoration is done.
      XBE edgeMap = graph.BC();
      VSE mergedNodes = null;
      // Merging happens before obstacles and the grid are built, so obstacles come from the graph
      // as it stands after merging.
      if( resolveOverlaps )
        mergedNodes = MergeSamePositionNodes( graph, edgeMap, hider );
      obstacles = new IES( graph.BS );
      OBE routeEdges = null;
      if( InitializeGrid( graph ) )
      {
        // With a VT marking present, only edges it accepts through M are routed; without one,
        // every edge is routed.
        routeEdges = graph.RE( VT );
        for( YBE edges = graph.ZS(); edges.O; edges.G() )
        {
          ABE edge=edges.PE;
          if( routeEdges!=null && !routeEdges.M( edge ) )
            continue; //skip edge
          if( !skipPreparation )
            EJE.G( graph, edge );
          // RouteEdge rewrites the edge's bends. If the new path turns back by more than a right
          // angle, EJE.G is applied to the edge again.
          RouteEdge( edge );
          if( HasBacktrackingBend( graph.AN( edge ) ) )
            EJE.G( graph, edge );
        }
        // Drops the graph, grid, path and pool references after the edge loop; the obstacle list
        // is kept.
        ReleaseState();
      }
      if( resolveOverlaps )
      {
        RestoreMergedNodes( mergedNodes, graph, edgeMap, hider );
      }
      graph.SC( edgeMap );
      JHE postProcessor=new JHE();
      // When VT selected edges, that selection is put under JHE.PN for the post-processor and
      // removed once it returns.
      postProcessor.AQ=WME.P;
      if( routeEdges!=null )
        graph.LC( JHE.PN, TDC.K(routeEdges) );
      postProcessor.PF( graph );
      if( routeEdges!=null )
        graph.TC( JHE.PN );
      if( markedHere )
        graph.TC( NodeSizeCheckedKey );
    }

    /// <summary>
    /// Returns true if the path turns back by more than a right angle somewhere.
    /// </summary>
    /// <param name="route"></param>
    /// <returns></returns>
    private bool HasBacktrackingBend( VY route )
    {
      // Every consecutive triple is tested with the angle IY.J gives between its two segments,
      // converted to degrees. Any triple strictly between 90 and 270 degrees sets the result.
      // Paths of two or fewer points return false.
      bool result = false;
      RY[]points=route.I();
      if(points.Length>2)
      {
        for(int i=0;i<points.Length-2;i++)
        {
          RY r1 = points[i];
          RY r2 = points[i + 1];
          RY r3 = points[i + 2];

          IY first=new IY(r1,r2);
          IY second=new IY(r2,r3);

          double angle = IY.J( first, second );
          double degrees=angle*180/System.Math.PI;
          if(degrees>90&&degrees<270)
          {
            result=true;
          }
        }
      }
      return result;
    }

    private void CheckNodeSizes( FZE graph )
    {
      // The same graph object serves as both the OX view that lists nodes and the KZE layout that
      // gives their sizes.
      CheckNodeSizes((OX)graph,graph);
    }

    private void CheckNodeSizes( OX graph, KZE layout )
    {
      // Without a group marking, a constant false marking is used, so every node is checked with
      // FK.
      OBE groupNodes = graph.RE( GIC.L );
      if( groupNodes==null )
      {
        groupNodes=TDC.L(false);
      }
      HG nodes=graph.NE();
      while( nodes.I )
      {
        object node=nodes.Z();
        if( groupNodes.M( node ) )
          VK( layout, node );
        else
          FK( layout, node );
      }
    }

    protected virtual void FK( KZE layout, object node )
    {
      // Throws when a node has zero width (F) or zero height (V). RF turns this into false, while
      // PF lets it propagate.
      FQE nodeLayout = layout.IC( node );
      if( nodeLayout.F==0 || nodeLayout.V==0 )
      {
        throw new System.ArgumentException( "Graph contains nodes with zero width/height. " + "Please enlarge those nodes manually or by using LayoutStage y.layout.MinNodeSizeStage." );
      }
    }

    protected virtual void VK( KZE layout, object node )
    {
      // Same test as FK for nodes marked as groups, overridable separately from FK.
      FQE nodeLayout = layout.IC( node );
      if( nodeLayout.F==0 || nodeLayout.V==0 )
      {
        throw new System.ArgumentException( "Graph contains group nodes with zero width/height. " + "Please enlarge those nodes manually or by using LayoutStage y.layout.MinNodeSizeStage." );
      }
    }

    private void RestoreMergedNodes( VSE mergedNodes, FZE graph, XBE edgeMap, KDC hider )
    {
      // hider.Q() runs before the routed paths are copied back and before the merged nodes are
      // removed.
      if( mergedNodes!=null )
      {
        hider.Q();
        for(REE nodes=mergedNodes.OS();nodes.O;nodes.G())
        {
          KSE node=nodes.RE;
          YBE edges=node.ME();
          while(edges.O)
          {
            ABE edge=edges.PE;
            VY edgePath=graph.AN( edge );
            // edgeMap gives the edge this replacement was created for; that edge receives the
            // routed path.
            ABE original=(ABE)edgeMap.Q( edge );
            graph.ZN( original, edgePath );
            edges.G();
          }
          graph.QE( node );
        }
      }
    }

    private KSE MergeNodes( VSE group, FZE graph, XBE edgeMap, KDC hider )
    {
      // Returns null for groups smaller than two; MergeSamePositionNodes only calls with two or
      // more.
      if( group.Count<2 )
        return null;

      // The merged node takes the largest width and largest height in the group, so 30x40 and
      // 50x20 give 50x40. It is placed at the position all members share.
      KSE merged = graph.IE();
      double width=0;
      double height=0;

      for(REE nodes=group.OS();nodes.O;nodes.G())
      {
        KSE node = nodes.RE;
        width=System.Math.Max(width,graph.SN(node));
        height=System.Math.Max(height,graph.CN(node));
      }

      graph.TN( merged, width, height );
      graph.LN( merged, graph.WC( group.GS() ) );
      for(REE nodes=group.OS();nodes.O;nodes.G())
      {
        KSE node=nodes.RE;

        // Each edge at each member gets a replacement joining the merged node to the other
        // endpoint, in the same direction and with the same path. The replaced edge is hidden, and
        // so is the member node after its edges.
        YBE edges=node.ME();
        while(edges.O)
        {
          ABE edge=edges.PE;
          VY edgePath=graph.AN( edge );
          ABE replacement;
          if (edge.O == node)
          {
            replacement=graph.ZE(merged, edge.G);
          }
          else
          {
            replacement=graph.ZE(edge.O, merged);
          }
          graph.ZN(replacement, edgePath);
          edgeMap.H(replacement, edge);
          hider.J(edge);

          edges.G();
        }
        hider.J( node );
      }
      return merged;
    }

    private VSE MergeSamePositionNodes( FZE graph, XBE edgeMap, KDC hider )
    {
      // Graphs with fewer than two nodes return an empty list and nothing is merged.
      VSE merged = new VSE();
      if( graph.BS<2 )
        return merged;

      KSE[] nodes=graph.VS();
      // Sorting by position puts nodes with equal positions next to each other, so a single pass
      // finds every group.
      TLE.Z( nodes, new PositionComparer(graph) );
      RY position = graph.WC(nodes[0]);
      VSE group = new VSE(nodes[0]);
      for (int i = 1; i < nodes.Length; i++)
      {
        KSE node=nodes[i];
        RY nodePosition = graph.WC(node);
        // A change of position closes the current group. Groups of one node are discarded without
        // merging.
        if(!position.Equals(nodePosition))
        {
          if(group.Count>1)
          {
            KSE mergedNode = MergeNodes( group, graph, edgeMap, hider );
            merged.M( mergedNode );
          }
          position = nodePosition;
          // group is reused for the next run of equal positions once MergeNodes has finished with
          // it.
          group.Clear();
          group.M( node );
        }
        else
        {
          group.M( node );
        }
      }
      // The last group is not followed by a position change, so it is flushed here.
      if(group.Count>1)
      {
        merged.M( MergeNodes( group, graph, edgeMap, hider ) );
      }
      return merged;
    }

    private bool InitializeGrid( FZE graph )
    {
      this.graph = graph;

      path = new MBE();
      pointPool = new MBE();
      bounds = new JY.DY();
      HY box = graph.DC();
      bounds.V( box.S, box.P, box.T, box.L );
      random = new JJC(42);

      // Aims for about 1+XE cells shaped like the bounds. For XE=15 and a 400x200 box: sqrt(16)=4,
      // columns = ceil(4*400/200) = 8, rows = ceil(16/8) = 2, and cells are 50x100.
      int cellCount = 1+graph.XE;
      columnCount = System.Math.Max(1,MAC.S(System.Math.Ceiling(System.Math.Sqrt(cellCount) * bounds.L / bounds.T)));
      rowCount = System.Math.Max(1,MAC.S(System.Math.Ceiling((double)cellCount / columnCount)));
      cellWidth = bounds.L / columnCount;
      cellHeight = bounds.T / rowCount;

      grid = (IES[][]) MAC.S(typeof(IES),rowCount,columnCount);
      // Initial bucket capacity. Integer division makes it 5 for small graphs; with XE=15 and 16
      // cells, 15/64 is 0.
      int capacity=5+graph.XE/(4*rowCount*columnCount);
      for(int row=rowCount-1;row>=0;row--)
      {
        IES[] cells = grid[row];
        for(int column=columnCount-1;column>=0;column--)
        {
          cells[column]=new IES(capacity);
        }
      }

      for(REE nodes=graph.IS();nodes.O;nodes.G())
      {
        KSE node=nodes.RE;
        FQE nodeLayout = graph.IC(node);
        // Each node becomes a circle around its center whose radius includes minimalDistance.
        AddObstacle(node.U, nodeLayout.R, nodeLayout.K, nodeLayout.F, nodeLayout.V,  minimalDistance);
      }

      if(resolveOverlaps)
      {
        // Shrinking runs after all obstacles exist, because it compares every pair. Buckets keep
        // the cells covered by the unshrunk circles.
        ShrinkOverlappingObstacles();
      }
      // Sets the distance-derived values for the base distance; RouteEdge rescales them per edge.
      SetDistance(minimalDistance);
      // Obstacle stamps start at -1, so no obstacle counts as visited once the counter is
      // incremented from 0.
      stamp=0;
      return graph!=null;
    }

    private void ShrinkOverlappingObstacles()
    {
      // Each pair is tested once. The scaling uses OriginalRadius, so the result does not depend
      // on pair order, and Min keeps the smallest radius any pair demands. Example: radii 35 and
      // 35 with centers 50 apart need 73, ratio 0.685, so both become about 24.
      for (int i = 0; i < obstacles.get_Count(); i++)
      {
        abortHandler.O();
        DOE.Obstacle first = (DOE.Obstacle) obstacles.NS(i);
        for(int j=i+1;j<obstacles.get_Count();j++)
        {
          DOE.Obstacle second = (DOE.Obstacle) obstacles.NS(j);
          double distance = RY.F(first.X, first.Y, second.X, second.Y);
          double required = first.OriginalRadius + second.OriginalRadius + OverlapPadding;
          if(distance<required)
          {
            double ratio = distance/required;
            double firstRadius = first.OriginalRadius*ratio;
            double secondRadius = second.OriginalRadius*ratio;
            first.Radius=System.Math.Min(first.Radius,firstRadius);
            second.Radius=System.Math.Min(second.Radius,secondRadius);
          }
        }
      }
    }

    private void AddObstacle( int nodeIndex, double x, double y, double width, double height, double distance )
    {
      // Radius is half the node diagonal plus the clearance: a 30x40 node with distance 10 gives
      // 25+10 = 35, centered at (x+15, y+20), with strength 2.
      double radius=System.Math.Sqrt(width*width+height*height)*0.5+distance;
      DOE.Obstacle obstacle=new DOE.Obstacle(nodeIndex,x+width/2,y+height/2,radius,2);
      obstacles.M(obstacle);
      AddToGrid(obstacle);
    }

    private void AddToGrid( DOE.Obstacle obstacle )
    {
      // Registers the obstacle in every cell its bounding square touches, clamped to the grid
      // edges.
      int minColumn=System.Math.Max(0,MAC.S((obstacle.X-obstacle.Radius-bounds.S)/cellWidth));
      int minRow=System.Math.Max(0,MAC.S((obstacle.Y-obstacle.Radius-bounds.P)/cellHeight));
      int maxColumn=System.Math.Min(columnCount-1,MAC.S((obstacle.X+obstacle.Radius-bounds.S)/cellWidth));
      int maxRow=System.Math.Min(rowCount-1,MAC.S((obstacle.Y+obstacle.Radius-bounds.P)/cellHeight));
      for(int row=minRow;row<=maxRow;row++)
      {
        IES[] cells = grid[row];
        for(int column=minColumn;column<=maxColumn;column++)
        {
          cells[column].M(obstacle);
        }
      }
    }

    private bool IsBlocked( double x1, double y1, double x2, double y2, int node1, int node2 )
    {
      // Returns true when the segment passes through a circle of an obstacle that belongs to
      // neither endpoint node. It scans only the cells around the segment's box widened by
      // searchMargin, with exclusive upper indices.
      double dx=x2 - x1;
      double dy=y2 - y1;
      double length=System.Math.Sqrt( dx * dx + dy * dy );
      int minColumn=MAC.S(System.Math.Floor((System.Math.Min(x1, x2) - bounds.S - searchMargin) / cellWidth));
      int minRow=MAC.S(System.Math.Floor((System.Math.Min(y1, y2) - bounds.P - searchMargin) / cellHeight));
      int maxColumn=MAC.S(System.Math.Floor((System.Math.Max(x1, x2) - bounds.S + searchMargin) / cellWidth)) + 1;
      int maxRow=MAC.S(System.Math.Floor((System.Math.Max(y1, y2) - bounds.P + searchMargin) / cellHeight)) + 1;
      minColumn=System.Math.Max(0,minColumn);
      minRow=System.Math.Max(0,minRow);
      maxColumn=System.Math.Min(maxColumn,grid[0].Length);
      maxRow=System.Math.Min(maxRow,grid.Length);
      // Fresh stamp per query. An obstacle listed in several buckets is tested only once, and
      // obstacles excluded earlier in the same query stay skipped.
      stamp++;
      for(int row=minRow;row<maxRow;row++)
      {
        IES[] cells = grid[row];
        for(int column=minColumn;column<maxColumn;column++)
        {
          IES bucket=cells[column];
          for(int i=bucket.get_Count()-1;i>=0;i--)
          {
            DOE.Obstacle obstacle=(DOE.Obstacle)bucket.NS(i);
            // only proceed if this obstacle wasn't tested already for the same segment
            if(obstacle.Stamp==stamp)
            {
              continue;
            }
            else
            {
              obstacle.Stamp=stamp;
            }
            if(obstacle.NodeIndex==node1||obstacle.NodeIndex==node2)
            {
              continue;
            }
            // The projection of the center onto the segment direction gives the perpendicular
            // offset from the infinite line. If it exceeds the radius, the segment cannot touch
            // the circle.
            double fromX=obstacle.X-x1;
            double fromY=obstacle.Y-y1;
            double projection=(fromX*dx+fromY*dy)/length;
            double factor=-projection/length;
            double normalX=fromX+factor*dx;
            double normalY=fromY+factor*dy;
            double distance=System.Math.Sqrt(normalX*normalX+normalY*normalY);
            if(distance>obstacle.Radius)
            {
              continue;
            }
            // The segment is blocked if either endpoint lies inside the circle, or if the foot of
            // the perpendicular falls within the segment.
            double fromDistance=System.Math.Sqrt(fromX*fromX+fromY*fromY);
            if(fromDistance<obstacle.Radius)
            {
              return true;
            }
            double toX=obstacle.X-x2;
            double toY=obstacle.Y-y2;
            double toDistance=System.Math.Sqrt(toX*toX+toY*toY);
            if(toDistance<obstacle.Radius)
            {
              return true;
            }
            if(projection>=0&&projection<length&&distance<obstacle.Radius)
            {
              return true;
            }
          }
        }
      }
      return false;
    }

    private void SetDistance( double distance )
    {
      // For distance 10: repulsion 2, maxStep 6, searchMargin 120. At the routing start distance
      // of 640: repulsion 33.5, maxStep 384, searchMargin 1380.
      repulsion = 1.5 + distance * 0.05;
      minimalDistance = distance;
      maxStep = distance * 0.6;
      minStep = 0.1;
      squaredDoubleDistance = 2 * distance;
      squaredDoubleDistance *= squaredDoubleDistance;
      squaredHalfDistance = 0.5*distance;
      squaredHalfDistance *= squaredHalfDistance;
      searchMargin = (2 * distance + 100.0);
    }

    private void ReleaseState()
    {
      graph = null;
      path = null;
      grid = null;
      pointPool = null;
    }

    /// <summary>
    /// Builds a point chain for the edge and checks it for blocked segments. Only when blocked does
    /// it subdivide and relax the chain in stages of halving distance. The surviving inner points
    /// are then written back as the edge's bends.
    /// </summary>
    private void RouteEdge( ABE edge )
    {
      KSE source = edge.O;
      KSE target = edge.G;

      sourceIndex = source.U;
      targetIndex = target.U;

      NQE edgeLayout = graph.ZC( edge );

      path.Clear();

      RY offset=edgeLayout.Z;
      FQE nodeLayout = graph.IC(target);
      // Centers plus the layout offsets give the endpoints. The chain begins at the target side
      // and ends at the source side, so bends are visited from the last index down.
      RY start = new RY(nodeLayout.R+nodeLayout.F*0.5+offset.S,nodeLayout.K+nodeLayout.V*0.5+offset.P);
      offset=edgeLayout.I;
      nodeLayout = graph.IC(source);
      RY end=new RY(nodeLayout.R+nodeLayout.F*0.5+offset.S,nodeLayout.K+nodeLayout.V*0.5+offset.P);
      // Routing starts at 64 times the base distance and coarsens the search accordingly; for a
      // base of 10 that is 640.
      int level = 6;
      double distance=minimalDistance;
      minimalDistance = distance*(1<<level);
      SetDistance(minimalDistance);

      energy=0;
      DOE.PathPoint point = CreatePoint(start.S, start.P);
      point.Cell = path.I(point);

      if(edgeLayout.T()>0)
      {
        RY lastBend = new RY(start.S, start.P);
        for(int i=edgeLayout.T()-1;i>=0;i--)
        {
          RY bend=edgeLayout.R(i);
          // With resolveOverlaps, a bend closer than distance+20 to the last kept bend is dropped.
          // The first comparison is against the start point.
          if(!resolveOverlaps || RY.F(lastBend,bend)>=distance+20)
          {
            point=CreatePoint(bend.S,bend.P);
            point.Cell=path.V(point);
            lastBend=bend;
          }
        }
      }

      point=CreatePoint(end.S,end.P);
      point.Cell=path.V(point);

      bool blocked = false;
      if(alwaysRoute)
      {
        blocked = true;
      }
      else
      {
        // Tests each straight segment of the current chain and stops at the first blocked one.
        QEE lastCell = path.TE;
        for(QEE cell = path.LE; cell!=lastCell; cell = cell.T())
        {
          DOE.PathPoint from=(DOE.PathPoint) cell.K;
          DOE.PathPoint to=(DOE.PathPoint) cell.T().K;
          blocked = IsBlocked(from.X,from.Y,to.X,to.Y,sourceIndex,targetIndex);
          if(blocked)
          {
            break;
          }
        }
      }

      if(blocked)
      {
        // Halves the distance and subdivides until the chain has at least 8 points or the level
        // reaches 0. Example: a 2-point chain at level 5 is cut into pieces of at most 320.
        while(path.Count<8 && level>0)
        {
          level--;
          minimalDistance = distance*(1<<level);
          SetDistance(minimalDistance);
          Subdivide(minimalDistance);
        }

        DOE.Force force = new DOE.Force();
        ResetPoints(repulsion);
        // Each stage halves the distance and runs until the distance would drop to finestDistance.
        // With a base of 10 and level 3, stages run at 80, 40 and 20. The first stage keeps the
        // chain and distance already set by the loop above.
        int stage = System.Math.Max(level,1);
        bool firstStage = true;
        double finestDistance = System.Math.Max(10,distance*0.2);
        while(distance*(1<<stage)>finestDistance && stage>=0)
        {
          abortHandler.O();
          if(!firstStage)
          {
            minimalDistance = distance*(1<<stage);
            SetDistance(minimalDistance);
            Subdivide(minimalDistance);
            ResetPoints(repulsion);
          }
          firstStage = false;
          stage--;
          // Coarse stages get fewer extra rounds: 110 at stage 2 and 150 at stage 0. Every stage
          // runs at least 30 rounds.
          int extraRounds=150-stage*20;
          int fixedRounds=30;
          while(fixedRounds-->0 || (extraRounds-->0 && energy/path.Count>=ConvergenceFactor*(stage+2)))
          {
            if(path.Count>2)
            {
              QEE lastCell = path.TE;
              DOE.PathPoint head = (DOE.PathPoint) path.LE.K;
              // The head's repulsion is cleared because ComputeRepulsion on the second point adds
              // that segment's force to it.
              head.RepulsionX = head.RepulsionY = head.Extra = 0;
              // Repulsion is computed for every segment, including the last. Each point then holds
              // the force on the segment ending at it plus the force on the segment starting at
              // it.
              for(QEE cell = path.LE.T(); cell!=null; cell = cell.T())
              {
                ComputeRepulsion((DOE.PathPoint) cell.K);
              }
              // All forces are computed before any point moves, so a round uses one consistent set
              // of positions. The endpoints are never moved.
              for(QEE cell = path.LE.T(); cell!=lastCell; cell = cell.T())
              {
                DOE.PathPoint current = (DOE.PathPoint) cell.K;
                double length = ComputeForce(current, force);
                UpdateStep(current, force, length);
              }
              for(QEE cell = path.LE.T(); cell!=lastCell; cell = cell.T())
              {
                MovePoint((DOE.PathPoint) cell.K);
              }
            }
            // With no inner points nothing can move, so the extra rounds are cancelled.
            if(path.Count<3)
            {
              extraRounds=0;
            }
          }
        }
      }

      // Unblocked edges reach this too, so they keep only the bends that survived filtering and
      // collinear removal.
      edgeLayout.V();
      if(path.Count>2)
      {
        RemoveCollinearPoints();
        QEE lastCell = path.TE;
        for(QEE cell = path.LE.T(); cell!=lastCell; cell = cell.T())
        {
          DOE.PathPoint bend=(DOE.PathPoint)cell.K;
          edgeLayout.F(bend.X,bend.Y);
        }
      }
      RecyclePath();
      // Sets the base distance back; the derived values are set again by the next RouteEdge.
      minimalDistance = distance;
    }

    private void RemoveCollinearPoints()
    {
      // Drops a middle point when the following point is less than 0.5 from the line through the
      // anchor and middle, since the squared distance must be under 0.25. Example: (0,0), (10,0),
      // (20,0.3) has squared offset 0.09, so (10,0) is removed and the anchor stays.
      double tolerance = 0.25;
      if(path.Count>=3)
      {
        QEE cell = path.LE;
        DOE.PathPoint point = (DOE.PathPoint) cell.K;
        double anchorX = point.X;
        double anchorY = point.Y;
        cell = cell.T();
        point = (DOE.PathPoint) cell.K;
        double middleX = point.X;
        double middleY = point.Y;
        cell = cell.T();
        while(cell!=null)
        {
          point=(DOE.PathPoint) cell.K;
          double dx = middleX-anchorX;
          double dy = middleY-anchorY;
          double x = point.X;
          double y = point.Y;
          double offsetX = x-anchorX;
          double offsetY = y-anchorY;
          double factor = -(offsetX*dx+offsetY*dy)/(dx*dx+dy*dy);
          double normalX = offsetX+factor*dx;
          double normalY = offsetY+factor*dy;
          if(normalX*normalX+normalY*normalY<tolerance)
          {
            // The removed middle goes back to the pool; the anchor stays, so the next point is
            // tested against the same line.
            RecyclePoint((DOE.PathPoint) path.ME(cell.R()));
          }
          else
          {
            // If anchor and middle coincide, the division gives NaN and the comparison fails, so
            // the point is kept and the anchor moves on.
            anchorX = middleX;
            anchorY = middleY;
          }
          middleX = x;
          middleY = y;
          cell=cell.T();
        }
      }
    }

    private DOE.PathPoint CreatePoint( double x, double y )
    {
      // Pooled points are reset, which clears their motion state from earlier edges.
      if(pointPool.Count>0)
      {
        DOE.PathPoint point = (DOE.PathPoint) pointPool.BE();
        point.Reset();
        point.X=x;
        point.Y=y;
        return point;
      }
      else
      {
        return new DOE.PathPoint(x,y);
      }
    }

    private void RecyclePoint( DOE.PathPoint point )
    {
      pointPool.EE(point);
    }

    private void RecyclePath()
    {
      pointPool.BS(path);
    }

    private void ResetPoints( double step )
    {
      // Only inner points are reset. With 10 points and step 5.5, energy becomes 2.4 + 8*30.25 =
      // 244.4.
      QEE lastCell = path.TE;
      for( QEE cell = path.LE.T(); cell != lastCell; cell = cell.T() ) 
      { 
        DOE.PathPoint point = (DOE.PathPoint) cell.K; 
        point.Reset();
        point.Step = step;
      } 
      energy=2.4+(path.Count-2)*(step*step);
    }

    private void Subdivide( double distance )
    {
      // Each segment runs from a cell's predecessor to the cell. New points are inserted before
      // the current cell, and the walk then moves to the cell's successor, so new points are not
      // subdivided again in this pass.
      QEE cell = path.LE.T();
      while( cell!=null )
      {
        SubdivideSegment((DOE.PathPoint) cell.R().K, (DOE.PathPoint) cell.K, distance);
        cell=cell.T();
      }
    }

    private void SubdivideSegment( DOE.PathPoint from, DOE.PathPoint to, double distance )
    {
      double dx=to.X-from.X;
      double dy=to.Y-from.Y;
      double length=System.Math.Sqrt(dx*dx+dy*dy);
      if(length>distance)
      {
        // The number of inner points is at most 10, so a segment is split into at most 11 pieces.
        // Example: length 250 at distance 80 gives ceil(3.125)-1 = 3 points, making four pieces of
        // 62.5.
        int count=System.Math.Min(10,MAC.S(System.Math.Ceiling(length/distance))-1);
        double stepX=dx/(count+1);
        double stepY=dy/(count+1);
        double x=from.X+stepX;
        double y=from.Y+stepY;
        for(int i=0;i<count;i++)
        {
          DOE.PathPoint point=CreatePoint(x,y);
          point.Cell=path.J(point,to.Cell);
          x+=stepX;
          y+=stepY;
        }
      }
    }

    private void ComputeRepulsion( DOE.PathPoint point )
    {
      // Shares the stamp counter with IsBlocked, so each segment visits each obstacle at most
      // once.
      stamp++;
      DOE.PathPoint previous= (DOE.PathPoint) point.Cell.R().K;
      double forceX=0, forceY=0;
      double dx=point.X-previous.X;
      double dy=point.Y-previous.Y;
      double length=System.Math.Sqrt(dx*dx+dy*dy);
      // A near-zero segment gets no force. The point's repulsion is set to zero and nothing is
      // added to the previous point.
      if(length>1e-6)
      {
        double inverseLength=1/length;
        double directionX=dx*inverseLength;
        double directionY=dy*inverseLength;
        int minColumn = MAC.S(System.Math.Floor((System.Math.Min(point.X,previous.X)-bounds.S-searchMargin)/cellWidth));
        int minRow = MAC.S(System.Math.Floor((System.Math.Min(point.Y,previous.Y)-bounds.P-searchMargin)/cellHeight));
        int maxColumn = MAC.S(System.Math.Floor((System.Math.Max(point.X,previous.X)-bounds.S+searchMargin)/cellWidth))+1;
        int maxRow = MAC.S(System.Math.Floor((System.Math.Max(point.Y,previous.Y)-bounds.P+searchMargin)/cellHeight))+1;
        minColumn=System.Math.Max(0,minColumn);
        minRow=System.Math.Max(0,minRow);
        maxColumn=System.Math.Min(maxColumn,grid[0].Length);
        maxRow=System.Math.Min(maxRow,grid.Length);

        for(int row = minRow; row < maxRow; row++) 
        { 
          IES[] cells = grid[row]; 
          for(int column = minColumn; column < maxColumn; column++) 
          { 
            IES bucket = cells[column]; 
            for(int i = bucket.get_Count() - 1; i >= 0; i--) 
            { 
              DOE.Obstacle obstacle = (DOE.Obstacle) bucket.NS(i); 
              if (obstacle.Stamp==stamp)
              {
                continue;
              }
              obstacle.Stamp=stamp;
              if(obstacle.NodeIndex==sourceIndex||obstacle.NodeIndex==targetIndex)
              {
                continue;
              }
              double fromX = obstacle.X-previous.X;
              double fromY = obstacle.Y-previous.Y;
              double fromDistance = System.Math.Sqrt(fromX*fromX+fromY*fromY);
              double toX = obstacle.X-point.X;
              double toY = obstacle.Y-point.Y;
              double toDistance=System.Math.Sqrt(toX*toX+toY*toY);
              // For segments shorter than searchMargin, an obstacle is skipped when both endpoints
              // are farther than searchMargin plus its radius from it.
              if(length<searchMargin)
              {
                if(fromDistance>(searchMargin+obstacle.Radius))
                {
                  if(toDistance>(searchMargin+obstacle.Radius))
                  {
                    continue;
                  }
                }
              }
              double projection = (fromX*dx+fromY*dy)/length;
              double factor = -projection/length;
              double normalX = fromX+factor*dx;
              double normalY = fromY+factor*dy;
              double distance = System.Math.Sqrt(normalX*normalX+normalY*normalY);
              double sideX, sideY;
              // side points away from the obstacle. When the obstacle lies exactly on the line,
              // the segment's perpendicular is used instead.
              if(distance!=0)
              {
                double scale = -1 / distance; 
                sideX = normalX * scale; 
                sideY = normalY * scale; 
              }
              else
              {
                sideX=directionY;
                sideY=-directionX;
                distance=1E-05;
              }

              double damping = 0.999999;
              double offset;
              if(!(distance>0))
              {
                distance = 1E-07 * (distance+obstacle.Radius);
                offset = -projection;
              }
              else if(projection<0)
              {
                if(obstacle.Radius<fromDistance)
                {
                  offset = -projection+projection*obstacle.Radius/fromDistance;
                  distance *= 1-obstacle.Radius/fromDistance;
                }
                else
                {
                  offset = -projection+projection*damping;
                  distance *= 1-damping;
                }
              }
              else if(projection>length)
              {
                if(obstacle.Radius<toDistance)
                {
                  offset = -projection+(projection-length)*obstacle.Radius/toDistance;
                  distance *= 1-obstacle.Radius/toDistance;
                }
                else
                {
                  offset = -projection+(projection-length)*damping;
                  distance *= 1-damping;
                }
              }
              else
              {
                offset = -projection;
                if(obstacle.Radius<distance)
                {
                  distance -= obstacle.Radius;
                }
                else
                {
                  distance *= 1-damping;
                }
              }

              // offset and offsetEnd are the segment's ends relative to the foot of the
              // perpendicular. The two components are the closed form of an inverse-square force
              // summed along the segment, scaled by Strength.
              double offsetEnd = offset+length;
              double distanceSquared = distance * distance;
              double offsetSquared = offset * offset;
              double offsetEndSquared = offsetEnd * offsetEnd;
              double startDistance = System.Math.Sqrt(offsetSquared+distanceSquared);
              double endDistance = System.Math.Sqrt(offsetEndSquared+distanceSquared);
              double alongForce = obstacle.Strength * (1/startDistance - 1/endDistance);
              double acrossForce = obstacle.Strength * (distance * (offsetEnd/(distanceSquared*endDistance) - offset/(distanceSquared*startDistance)));
              forceX += directionX * alongForce + sideX * acrossForce;
              forceY += directionY * alongForce + sideY * acrossForce;
            } 
          } 
        } 
        // The segment's force is shared between both of its points.
        previous.RepulsionX += forceX;
        previous.RepulsionY += forceY;
      }
      point.RepulsionX=forceX;
      point.RepulsionY=forceY;
    }

    private double ComputeForce( DOE.PathPoint point, DOE.Force force )
    {
      double x,y;
      DOE.PathPoint previous = (DOE.PathPoint) point.Cell.R().K;
      double toPreviousX = previous.X - point.X;
      double toPreviousY = previous.Y - point.Y;
      // Springs of weight 3 pull toward both neighbors. Example: previous (0,0), point (10,5),
      // next (20,0) gives (-30,-15)+(30,-15) = (0,-30), pulling the point back onto the line
      // before repulsion and jitter are added.
      double previousWeight = 3;
      x=toPreviousX*previousWeight;
      y=toPreviousY*previousWeight;
      DOE.PathPoint next = (DOE.PathPoint) point.Cell.T().K;
      double toNextX = next.X - point.X;
      double toNextY = next.Y - point.Y;
      double nextWeight = 3;
      x+=toNextX*nextWeight;
      y+=toNextY*nextWeight;
      x += point.RepulsionX;
      y += point.RepulsionY;
      x += random.T(-0.5,0.5);
      y += random.T(-0.5,0.5);
      force.X=x;
      force.Y=y;
      return System.Math.Sqrt(x*x + y*y);
    }

    private void UpdateStep( DOE.PathPoint point, DOE.Force force, double length )
    {
      // Forces with length 1e-5 or less leave the step and energy unchanged.
      if(length>1e-5)
      {
        point.PreviousMoveLength = point.MoveLength;
        point.PreviousMoveX = point.MoveX;
        point.PreviousMoveY = point.MoveY;
        point.MoveX = force.X;
        point.MoveY = force.Y;
        point.MoveLength = length;
        // cosine compares this round's force direction with the previous one; the initial move
        // state from Reset keeps the divisor nonzero.
        double dot=point.MoveX*point.PreviousMoveX+point.MoveY*point.PreviousMoveY;
        double cosine=dot/(point.MoveLength*point.PreviousMoveLength);
        // Energy swaps the old squared step for the new one, so it stays equal to the sum of
        // squared steps without a full recount.
        energy-=point.Step*point.Step;

        // When the sign of cosine matches the last round's, the step changes by 0.45*cosine,
        // otherwise by 0.15*cosine. Example: step 2, last Cosine 0.1, new cosine 0.8 gives 2.36.
        if(point.Cosine*cosine>0)
        {
          point.Step+=cosine*0.45; 
        }
        else
        { 
          point.Step+=cosine*0.15; 
        }
        if(point.Step>maxStep)
        { 
          point.Step=maxStep; 
        } 
        else if(point.Step<minStep)
        { 
          point.Step=minStep; 
        } 
        energy+=point.Step*point.Step;
        point.Cosine=cosine;
      }
    }

    private void MovePoint( DOE.PathPoint point )
    {
      if(point.MoveLength>0)
      {
        // Moves the point by Step along the unit direction of its latest force.
        double factor=point.Step/point.MoveLength;
        if(factor>0)
        {
          point.X+=factor*point.MoveX; 
          point.Y+=factor*point.MoveY; 
        }
      }
    }

    public virtual YCE AV
    {
      get { 
            return coreRouter;
      }
      set {
            coreRouter=value;
      }
    }

    /// <summary>
    /// The minimal distance between edges and nodes.
    /// This distance determines the amount of space left around nodes.
    /// By default, this distance is 10.
    /// </summary>
    /// <returns></returns>
    public virtual double KCE
    {
      get { 
            return minimalDistance;
      }
      // Takes effect at the next PF, where InitializeGrid and RouteEdge read it.
      set {
             minimalDistance=value;
      }
    }

    public virtual bool FCE
    {
      get { 
            return skipPreparation;
      }
      set {
            skipPreparation=value;
      }
    }

    /// <summary>
    /// Whether edges are routed even if their path doesn't cross a node.
    /// The default is <code>false</code>
    /// </summary>
    public virtual bool VCE
    {
      get { 
            return alwaysRoute;
      }
      set {
            alwaysRoute=value;
      }
    }

    /// <summary>
    /// Returns a stage that runs its YCE on enlarged nodes and restores the node sizes afterwards.
    /// </summary>
    /// <returns>The stage</returns>
    public virtual EZE ACE()
    {
      // The returned stage's router starts unset, and its PF does nothing until AV is given a
      // router.
      return new DOE.EnlargedNodeStage(this);
    }

    #region Nested Types
    
    internal class PositionComparer : System.Collections.IComparer
    {
      private FZE graph;
      
      internal PositionComparer( FZE graph )
      {
        this.graph = graph;
      }

      public virtual int Compare( object o1, object o2 )
      {
        KSE first = (KSE) o1;
        KSE second = (KSE) o2;
        RY firstPosition = graph.WC( first );
        RY secondPosition=graph.WC( second );
        // Orders by T, then by R, and returns 0 only when both match.
        if(firstPosition.T<secondPosition.T)
        {
          return -1;
        }
        if(firstPosition.T>secondPosition.T)
        {
          return 1;
        }
        if(firstPosition.R<secondPosition.R)
        {
          return -1;
        }
        if(firstPosition.R>secondPosition.R)
        {
          return 1;
        }
        return 0;
      }
    }

    internal class RadiusComparer : System.Collections.IComparer
    {
      public RadiusComparer()
      {
      }

      /// <summary>
      /// Sorts larger radii first.
      /// </summary>
      /// <param name="o1"></param>
      /// <param name="o2"></param>
      /// <returns></returns>
      public virtual int Compare( object o1, object o2 )
      {
        DOE.Obstacle first = (DOE.Obstacle) o1;
        DOE.Obstacle second = (DOE.Obstacle) o2;
        // Equal radii compare as 0.
        if(first.Radius<second.Radius)
        {
          return 1;
        }
        else
        {
          if(first.Radius>second.Radius)
          {
            return -1;
          }
        }
        return 0;
      }
    }

    internal class Obstacle
    {
      public double X;
      public double Y;
      public double AuxiliaryX;
      public double AuxiliaryY;
      /// <summary>
      /// Matches the stamp of the current query once visited. The initial value -1 is never a query
      /// stamp.
      /// </summary>
      public int Stamp;
      public double Radius;
      /// <summary>
      /// Radius before shrinking. Pair tests read this value so that earlier shrinks don't affect
      /// later ones.
      /// </summary>
      public double OriginalRadius;
      public double Strength;
      public int NodeIndex;
      public Obstacle( int nodeIndex, double x, double y, double radius, double strength )
      {
        this.X=x;
        this.Y=y;
        this.NodeIndex=nodeIndex;
        this.Radius=radius;
        this.OriginalRadius=radius;
        this.Strength=strength;
        this.Stamp=-1;
      }
    }

    internal class PathPoint
    {
      /// <summary>
      /// Distance moved per round, adapted by UpdateStep and clamped between minStep and maxStep.
      /// </summary>
      public double Step;

      //x position of the point
      public double X;
      //y position of the point
      public double Y;

      /// <summary>
      /// Latest force vector and its length. The Previous* fields keep the round before, for the
      /// direction comparison.
      /// </summary>
      public double MoveX;
      public double MoveY;
      public double MoveLength;
      public double PreviousMoveLength;
      /// <summary>
      /// Last cosine between consecutive forces. Its sign against the next cosine picks the step
      /// growth rate.
      /// </summary>
      public double Cosine;
      /// <summary>
      /// List cell holding this point, giving access to neighbors through R() and T().
      /// </summary>
      public QEE Cell;
      public double PreviousMoveX;
      public double PreviousMoveY;
      //repulsion force vector
      public double RepulsionX;
      public double RepulsionY;
      public double Extra;
      public PathPoint( double x, double y )
      {
        this.Reset();
        this.X=x;
        this.Y=y;
      }

      public virtual void Reset()
      {
        // Tiny nonzero move lengths and Y components keep the first cosine in UpdateStep from
        // dividing by zero. Cosine 0.1 makes a first positive cosine grow the step at the faster
        // rate.
        PreviousMoveLength=1e-6;
        Cosine=0.1;
        MoveLength=1e-6;
        Extra=RepulsionY=RepulsionX=0;
        MoveX=MoveY=0;
        MoveY=1e-6;
        Step=0;
        PreviousMoveX=0;
        PreviousMoveY=1e-6;
      }
    }

    internal class Force
    {
      public double X;
      public double Y;
      public Force()
      {
      }
    }

    private sealed class EnlargedNodeStage : EZE
    {
      private readonly DOE owner;
      
      private YCE router;
      
      internal EnlargedNodeStage( DOE owner )
      {
        this.owner = owner;
      }

      public bool RF( FZE graph )
      {
        // With no router set, the stage reports it can handle any graph.
        return router == null || router.RF( graph );
      }

      public void PF( FZE graph )
      {
        // AV here is this stage's own router property, not the owner's core router.
        YCE core=AV;
        if(core!=null)
        {
          // Width and height of node U are saved at indices 2U and 2U+1, so every U must be below
          // XE.
          double[] sizes=new double[graph.XE*2];
          for(REE nodes=graph.IS();nodes.O;nodes.G())
          {
            int index = nodes.RE.U<<1;
            FQE nodeLayout=graph.IC(nodes.RE);
            sizes[index++]=nodeLayout.F;
            sizes[index]=nodeLayout.V;
            // Each node becomes a square, centered on the same point, whose side is the diagonal
            // plus 2.5 times the owner's distance. A 30x40 node with distance 10 becomes 75x75.
            double size=System.Math.Sqrt(nodeLayout.F*nodeLayout.F+nodeLayout.V*nodeLayout.V)+owner.minimalDistance*2.5;
            double centerX=nodeLayout.R+nodeLayout.F*0.5;
            double centerY=nodeLayout.K+nodeLayout.V*0.5;
            nodeLayout.Z(size,size);
            nodeLayout.I(centerX-size*0.5,centerY-size*0.5);
          }
          core.PF(graph);

          // Sizes are restored around each node's center as it stands after the router ran, so any
          // move the router made is kept.
          for(REE nodes=graph.IS();nodes.O;nodes.G())
          {
            int index=nodes.RE.U<<1;
            FQE nodeLayout=graph.IC(nodes.RE);
            double centerX=nodeLayout.R+nodeLayout.F*0.5;
            double centerY=nodeLayout.K+nodeLayout.V*0.5;
            nodeLayout.Z(sizes[index],sizes[index+1]);
            nodeLayout.I(centerX-sizes[index]*0.5,centerY-sizes[index+1]*0.5);
          }
        }
      }

      public YCE AV
      {
        get { 
              return router;
        }
        set {
              router=value;
        }
      }
    }
    #endregion
  }
}
