/*
 * Arranges a local root's children in four groups around two bus lines below it.
 * DetermineChildConnectors marks children by their out-edge order: the first half (rounded down)
 * connects South and the rest connects North. PlaceSubtree splits the children in the same order
 * into four quarters. The first two quarters are placed against a bus line at the root's bottom,
 * to the west and east of the root's outline. The last two are placed against a second bus line
 * two spacings lower, near the root's connector x, and gap lines join each pair.
 * ConfigureTargetRouter then sets the route of the edge from the parent.
 */
using System;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;

namespace zaldaNia.Layout.Tree
{
  /// <summary>
  /// The <code>BusNodePlacer</code> places a node's children along a bus below its parent node.
  /// <para>
  /// The children are divided into two halves, one on each side of the bus. Each half is split again into a part
  /// left and a part right of the parent's connector.
  /// </para>
  /// </summary>
  public class BusNodePlacer:RotatableNodePlacerBase{

    /// <summary>
    /// Creates a new instance of BusNodePlacer.
    /// </summary>
    public BusNodePlacer() : base(Matrix.Default){
    }

    /// <summary>
    /// Creates a new instance of BusNodePlacer.
    /// <param name="modificationMatrix">a matrix transforming the node placement to different tree directions</param>
    /// </summary>
    public BusNodePlacer(Matrix modificationMatrix):base(modificationMatrix){
    }

    /// <summary>
    /// Not used
    /// </summary>
    protected override ParentConnectorDirection DetermineChildConnector(Node child){
      // Always throws, because a child's direction depends on its index among all of its siblings,
      // and DetermineChildConnectors assigns that for every child at once.
      throw new InvalidOperationException("Should not reach");
    }

    /// <summary>
    /// Assigns the connector direction of each child of the given <paramref name="localRoot"/> node:
    /// the first half of the children connects to the south, the other half to the north.
    /// </summary>
    public override void DetermineChildConnectors(Node localRoot, IDataMap connectorMap){
      // Integer division rounds down. With 5 children, half is 2, so children 0 and 1 get South
      // and children 2, 3 and 4 get North. A single child gets half 0 and therefore North.
      int half = localRoot.OutDegree / 2;
      // The shared graph field is set only for this loop and is cleared in the finally block, so
      // it is not left set even if translating a direction throws.
      graph = (LayoutGraph) localRoot.Graph;
      try {
        ParentConnectorDirection direction;
        int index = 0;
        for(Edge edge = localRoot.FirstOutEdge; edge != null; edge = edge.NextOutEdge) {
          Node child = edge.Target;
          if (index < half){
            direction = ParentConnectorDirection.South;
          } else {
            direction = ParentConnectorDirection.North;
          }
          // The direction is chosen in the placer's own frame and converted by
          // TranslateDirectionToReal before it is stored as an int.
          sbyte realDirection = TranslateDirectionToReal(direction);
          connectorMap.SetInt(child, realDirection);
          index++;
        }
      } finally {
        graph = null;
      }
    }

    protected override RotatedSubtreeShape PlaceSubtree(Node localRoot, ParentConnectorDirection parentConnectorDirection)
    {
      // The local root's own node shape is the starting outline, and every child subtree is merged
      // into it.
      RotatedSubtreeShape subtreeShape = GetNodeShape(localRoot);

      int childCount = localRoot.OutDegree;
      // A leaf needs no bus, only the route of its incoming edge.
      if (childCount == 0){
        ConfigureTargetRouter(localRoot, parentConnectorDirection, subtreeShape);
        return subtreeShape;
      } else {
        // The first bus lies at the root's bottom (max y) and the second lies two spacings lower.
        // With max y 40 and spacing 20, busLine2 is at 80, and parentPoint below sits at 60,
        // between the two buses.
        BorderLine busLine1 = new BorderLine(subtreeShape.GetMaxY()); // bus lies below max y of subtree shape
        BorderLine busLine2 = new BorderLine(subtreeShape.GetMaxY() + spacing + spacing); // bus lies below max y of subtree shape

        //create border lines for merging
        BorderLine borderMaxX1 = new BorderLine(subtreeShape.GetMaxX());
        BorderLine borderMinX1 = new BorderLine(subtreeShape.GetMinX());
        // Borders half a spacing either side of the connector. With connector x 100 and spacing 20
        // they are at 90 (X2) and 110 (X1); the lower two quarters are merged against them.
        BorderLine borderConnectorX2 = new BorderLine(subtreeShape.GetConnectorX() - spacing / 2); //border line at connector x - spacing/2
        BorderLine borderConnectorX1 = new BorderLine(subtreeShape.GetConnectorX() + spacing / 2); //border line at connector x + spacing/2

        //grow maximum to give space for the next subtrees
        PortConstraint pc = GetPortConstraint(localRoot);
        // An east or south port widens the east border by one spacing, and a west port widens the
        // west border, so children keep clear of the port's routing.
        if (pc.AtEast || pc.AtSouth) {
          borderMaxX1.AddValueOffset(spacing);
        }
        if (pc.AtWest) {
          borderMinX1.AddValueOffset(-spacing);
        }

        // The same bound at connector x, one spacing below the root, is added to every child's
        // router, so all child edges pass through it.
        RoutingBoundCollection.RoutingBound parentPoint = new RoutingBoundCollection.RoutingBound(new YPoint(subtreeShape.GetConnectorX(), subtreeShape.GetMaxY() + spacing));

        // split subtree in 4 quarters
        RotatedSubtreeShape lastRightShape = null;
        RotatedSubtreeShape lastLeftShape = null;

        int index = 0;

        // Example with 7 children: halfRounded 3, theOtherHalf 4, halfHalfRounded 1,
        // theOtherHalfHalf 2. Index 0 goes to the first quarter, 1 and 2 to the second, 3 and 4 to
        // the third (index < 5), and 5 and 6 to the fourth. The first two quarters are exactly the
        // children DetermineChildConnectors marked South.
        int halfRounded = localRoot.OutDegree / 2;
        int theOtherHalf = localRoot.OutDegree - halfRounded;

        int halfHalfRounded = halfRounded / 2;
        int theOtherHalfHalf = theOtherHalf / 2;
        EdgeList firstQuarter = new EdgeList();
        EdgeList secondQuarter = new EdgeList();
        
        EdgeList thirdQuarter = new EdgeList();
        EdgeList fourthQuarter = new EdgeList();
        
        IEdgeCursor childEdges = localRoot.GetOutEdgeCursor(null);
        while (childEdges.Ok) {
          Edge edge = childEdges.Edge;
          if (index < halfRounded) {
            if (index < halfHalfRounded) {
              firstQuarter.Add(edge);
            } else {
              secondQuarter.Add(edge);
            }
          } else {
            if (index < halfRounded + theOtherHalfHalf) {
              thirdQuarter.Add(edge);
            } else {
              fourthQuarter.Add(edge);
            }
          }
          index++;
          childEdges.Next();
        }

        IEdgeCursor secondQuarterCursor = secondQuarter.Edges();
        while (secondQuarterCursor.Ok) {
          Edge edge = secondQuarterCursor.Edge;
          RotatedSubtreeShape subtree = GetSubtreeShape(edge.Target);

          RoutingBoundCollection.EdgeRoutingBounds router = CreateChildEdgeRouter(edge, subtree);
          router.AddBound(parentPoint);
          //layout single subtree
          //merge connector only with bus at border line 1
          subtree.ApproachSouth(busLine1);
          BorderLine quad2Border = router.GetRightBorderLine(1);
          subtree.MergeWithVerticals(quad2Border);
          //merge with east
          BorderLine subtreeMinXBorder = borderMaxX1.CreateCopy(false, false);
          subtreeMinXBorder.Grow(spacing, spacing, true);
          subtree.ApproachWest(subtreeMinXBorder, spacing);
          subtree.MergeToEast(borderMaxX1);
          //route edges and configure
          router.AddMaxYTarget(1);
          router.AddMinXTarget(0);
          router.AppendTargetPointsToEdge();

          lastLeftShape = subtree;

          subtree.UpdateConnectorShape();
          subtreeShape.MergeWith(subtree);
          secondQuarterCursor.Next();
        }

        // The first quarter mirrors the second: each subtree is moved toward a copy of the root's
        // west border and merged to its west. firstQuarterShape keeps the last one placed.
        RotatedSubtreeShape firstQuarterShape = null;
        
        IEdgeCursor firstQuarterCursor = firstQuarter.Edges();
        while (firstQuarterCursor.Ok) {
        Edge edge = firstQuarterCursor.Edge;
          RotatedSubtreeShape subtree = GetSubtreeShape(edge.Target);
          
          RoutingBoundCollection.EdgeRoutingBounds router = CreateChildEdgeRouter(edge, subtree);
          router.AddBound(parentPoint);
          //layout single subtree
          //merge connector only with bus at border line 1
          subtree.ApproachSouth(busLine1);
          BorderLine quad3Border = router.GetRightBorderLine(1);
          subtree.MergeWithVerticals(quad3Border);
          //merge with west
          BorderLine subtreeMaxXBorder = borderMinX1.CreateCopy(false, false);
          subtreeMaxXBorder.Grow(spacing, spacing, false);
          subtree.ApproachEast(subtreeMaxXBorder, spacing);
          subtree.MergeToWest(borderMinX1);
          //route edges and configure
          router.AddMaxYTarget(1);
          router.AddMinXTarget(0);
          router.AppendTargetPointsToEdge();

          firstQuarterShape = subtree;

          subtree.UpdateConnectorShape();
          subtreeShape.MergeWith(subtree);
          firstQuarterCursor.Next();
        }
       

        if (firstQuarterShape != null && lastLeftShape != null) {
          if (lastLeftShape != firstQuarterShape) {
            //make connection to bus 1
            double maxX1 = firstQuarterShape.GetMaxX();
            double minX1 = lastLeftShape.GetMinX();
            if (maxX1 < minX1) {
              BorderLine line1 = new BorderLine(maxX1, minX1, busLine1.MaxValue + spacing);
              subtreeShape.MergeWithSouth(line1);
            }
          }
        }

        RotatedSubtreeShape fourthQuarterShape = null;
        
        IEdgeCursor fourthCursor = fourthQuarter.Edges();
        while (fourthCursor.Ok) {
          Edge edge = fourthCursor.Edge;
          RotatedSubtreeShape subtree = GetSubtreeShape(edge.Target);
          
          RoutingBoundCollection.EdgeRoutingBounds router = CreateChildEdgeRouter(edge, subtree);
          router.AddBound(parentPoint);
          //layout single subtree
          //merge connector only with bus at border line 2
          subtree.ApproachNorth(busLine2);
          BorderLine quad4Border = router.GetLeftBorderLine(1);
          subtree.MergeWithVerticals(quad4Border);
          //merge with east
          BorderLine subtreeMinXBorder = borderConnectorX2.CreateCopy(false, false);
          subtreeMinXBorder.Grow(spacing, spacing, true);
          subtree.ApproachWest(subtreeMinXBorder, spacing);
          subtree.MergeToEast(borderConnectorX2);
          //route edges and configure
          router.AddMinYTarget(1);
          router.AddMinXTarget(0);
          router.AppendTargetPointsToEdge();

          fourthQuarterShape = subtree;

          subtree.UpdateConnectorShape();
          subtreeShape.MergeWith(subtree);
          fourthCursor.Next();
        }

        RotatedSubtreeShape thirdQuarterShape = null;
        
        IEdgeCursor thirdCursor = thirdQuarter.Edges();
        while (thirdCursor.Ok) {
          Edge edge = thirdCursor.Edge;
          RotatedSubtreeShape subtree = GetSubtreeShape(edge.Target);
          
          RoutingBoundCollection.EdgeRoutingBounds router = CreateChildEdgeRouter(edge, subtree);
          router.AddBound(parentPoint);
          //layout single subtree
          //merge connector only with bus at border line 2
          
          subtree.ApproachNorth(busLine2);
          BorderLine quad1Border = router.GetLeftBorderLine(1);
          subtree.MergeWithVerticals(quad1Border);
          //merge with west
          BorderLine subtreeMaxXBorder = borderConnectorX1.CreateCopy(false, false);
          subtreeMaxXBorder.Grow(spacing, spacing, false);
          subtree.ApproachEast(subtreeMaxXBorder, spacing);
          subtree.MergeToWest(borderConnectorX1);
          //route edges and configure
          router.AddMinYTarget(1);
          router.AddMinXTarget(0);
          router.AppendTargetPointsToEdge();

          thirdQuarterShape = subtree;

          subtree.UpdateConnectorShape();
          subtreeShape.MergeWith(subtree);
          index--;
          thirdCursor.Next();
        }

        // This is the same gap filling for the lower pair, using the third quarter's east edge and
        // the fourth quarter's west edge.
        if (fourthQuarterShape != null && thirdQuarterShape != null) {
          if (thirdQuarterShape != fourthQuarterShape) {
            //make connection to bus 2
            double maxX2 = thirdQuarterShape.GetMaxX();
            double minX2 = fourthQuarterShape.GetMinX();
            if (maxX2 < minX2) {
              // This gap line is measured from the second bus.
              BorderLine line2 = new BorderLine(maxX2, minX2, busLine2.MaxValue + spacing);
              subtreeShape.MergeWithSouth(line2);
            }
          }
        }

        // Only after every child is merged does the outline hold its final extent, which the
        // incoming edge's route depends on.
        ConfigureTargetRouter(localRoot, parentConnectorDirection, subtreeShape);

        return subtreeShape;
      }
    }

    /// <summary>
    /// Builds the route bounds for the edge from the parent into the whole subtree. A node with no
    /// incoming edge only has its connector shape updated. Otherwise, targets at index 0 follow the
    /// port side and targets at index 1 follow the parent connector direction. For example, North
    /// with an East port adds a max-x target at 0 and then a min-y target at 1.
    /// </summary>
    private void ConfigureTargetRouter(Node localRoot, ParentConnectorDirection parentConnectorDirection, RotatedSubtreeShape subtreeShape)
    {
      RoutingBoundCollection.SubtreeRoutingBounds router = CreateTargetRouter(localRoot, subtreeShape);
      subtreeShape.UpdateConnectorShape();
      if (localRoot.FirstInEdge == null) {
        return;
      }
      PortConstraint pc = GetPortConstraint(localRoot);
      switch (parentConnectorDirection) {
        // North has no default branch, so a port on any other side adds only the closing min-y
        // target.
        case ParentConnectorDirection.North:
          switch (pc.Side) {
            case PortSide.West:
              router.AddMinXTargetExpanded(0, true);
              break;
            case PortSide.South:
              router.AddMaxYTargetExpanded(0, true);
              router.AddMaxXTargetExpanded(0, true);
              break;
            case PortSide.East:
              router.AddMaxXTargetExpanded(0, true);
              break;
          }
          // Each direction ends with one target on its own side: North uses min y, East max x,
          // South max y and West min x.
          router.AddMinYTarget(1);
          break;
        case ParentConnectorDirection.East:
          switch (pc.Side) {
            case PortSide.West:
              router.AddMinXTargetExpanded(0, true);
              router.AddMinYTargetExpanded(1, true);
              break;
            case PortSide.South:
              router.AddMaxYTargetExpanded(0, true);
              router.AddMaxXTargetExpanded(0, true);
              router.AddMinYTargetExpanded(1, true);
              break;
            case PortSide.East:
              router.AddMaxXTargetExpanded(0, true);
              router.AddMinYTargetExpanded(1, true);
              break;
            default:
              router.AddMinYTargetExpanded(1, true);
              break;
          }
          router.AddMaxXTarget(1);
          break;
        case ParentConnectorDirection.South:
          switch (pc.Side) {
            case PortSide.West:
              router.AddMinXTargetExpanded(0, true);
              router.AddMinYTargetExpanded(1, true);
              router.AddMinXTargetExpanded(1, true);
              break;
            case PortSide.South:
              router.AddMaxYTargetExpanded(0, true);
              router.AddMaxXTargetExpanded(0, true);
              router.AddMinYTargetExpanded(1, true);
              router.AddMaxXTargetExpanded(1, true);
              break;
            case PortSide.East:
              router.AddMaxXTargetExpanded(0, true);
              router.AddMinYTargetExpanded(1, true);
              router.AddMaxXTargetExpanded(1, true);
              break;
            default:
              router.AddMinYTargetExpanded(1, true);
              router.AddMinXTargetExpanded(1, true);
              break;
          }
          router.AddMaxYTarget(1);
          break;
        case ParentConnectorDirection.West:
          switch (pc.Side) {
            case PortSide.West:
              router.AddMinXTargetExpanded(0, true);
              router.AddMinYTargetExpanded(1, true);
              break;
            case PortSide.South:
              router.AddMaxYTargetExpanded(0, true);
              router.AddMaxXTargetExpanded(0, true);
              router.AddMinYTargetExpanded(1, true);
              break;
            case PortSide.East:
              router.AddMaxXTargetExpanded(0, true);
              router.AddMinYTargetExpanded(1, true);
              break;
            default:
              router.AddMinYTargetExpanded(1, true);
              break;
          }
          router.AddMinXTarget(1);
          break;
      }
      // The connector shape is updated again so that it includes the targets just added.
      subtreeShape.UpdateConnectorShape();
    }

    /// <inherit />
    public override System.Collections.Generic.IComparer<object> CreateComparer()
    {
      // No comparer is created for this placer's children.
      return null;
    }
  }
}
