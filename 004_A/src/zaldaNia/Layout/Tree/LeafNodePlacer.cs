using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;


// An automatic node placer that is used for nodes without outgoing edges.

namespace zaldaNia.Layout.Tree
{
  /// <summary> 
  /// Places a node without outgoing edges in the <see cref="TreeLayout"/>.
  /// The subtree shape that is returned is the shape of the node.
  /// </summary>
  public class LeafNodePlacer : INodePlacer
  {
    /// <summary> 
    /// Creates a new instance of <see cref="LeafNodePlacer"/>.
    /// </summary>
    public LeafNodePlacer() { }

    /// <inheritdoc/>
    public virtual IProcessor CreateProcessor(TreeLayout layouter, LayoutGraph graph, Node currentRoot)
    {
      // No preprocessing is needed, since only the node itself is placed.
      return null;
    }

    /// <inheritdoc/>
    public virtual void DetermineChildConnectors(Node localRoot, IDataMap connectorMap)
    {
    }

    /// <inheritdoc/>
    public virtual TreeLayout.SubtreeShape PlaceSubtree(IDataProvider nodeShapeProvider, IDataProvider subtreeShapeProvider,
        LayoutGraph graph, Node localRoot, ParentConnectorDirection parentConnectorDirection)
    {
      // The subtree shape is just the node's shape, as a leaf has no children to merge.
      TreeLayout.SubtreeShape current = (TreeLayout.SubtreeShape)nodeShapeProvider.Get(localRoot);

      RotatedSubtreeShape rsss = new RotatedSubtreeShape(RotatableNodePlacerBase.Matrix.Default, current);
      RoutingBoundCollection.SubtreeRoutingBounds targetRouter = new RoutingBoundCollection.SubtreeRoutingBounds(rsss, rsss);
      rsss.UpdateConnectorShape();

      /*
       * Set target connector side.
       */
      Edge parentEdge = localRoot.FirstInEdge;
      PortConstraint pc;
      // Without a parent edge or a stored constraint any side is allowed, which adds no target
      // bound.
      if (parentEdge != null)
      {
        pc = PortConstraint.GetTPC(graph, parentEdge);
        if (pc == null)
        {
          pc = PortConstraint.Create(PortSide.Any, false);
        }
      }
      else
      {
        pc = PortConstraint.Create(PortSide.Any, false);
      }

      // The side cases grow the shape toward the requested port side; the final bound after each
      // switch always sets the direction in which the edge leaves toward the parent.
      switch (parentConnectorDirection)
      {
        case ParentConnectorDirection.North:
          switch (pc.Side)
          {
            case PortSide.West:
              {
                targetRouter.AddMinXTargetExpanded(0, true);
                break;
              }
            case PortSide.South:
              {
                targetRouter.AddMaxYTargetExpanded(0, true);
                targetRouter.AddMaxXTargetExpanded(0, true);
                break;
              }
            case PortSide.East:
              {
                targetRouter.AddMaxXTargetExpanded(0, true);
                break;
              }
            case PortSide.North:
              {
                break;
              }
          }
          // Let source side be determined automatically, but this assignment defines source DIRECTION.
          targetRouter.AddMinYTarget(1);
          break;
        case ParentConnectorDirection.East:
          switch (pc.Side)
          {
            case PortSide.West:
              {
                targetRouter.AddMinXTargetExpanded(0, true);
                targetRouter.AddMinYTargetExpanded(0, true);
                break;
              }
            case PortSide.North:
              {
                targetRouter.AddMinYTargetExpanded(0, true);
                break;
              }
            case PortSide.South:
              {
                targetRouter.AddMaxYTargetExpanded(0, true);
                break;
              }
            case PortSide.East:
              break;
          }
          // let source side be determined automatically, but this assignment defines source DIRECTION
          targetRouter.AddMaxXTarget(1);
          break;
        case ParentConnectorDirection.South:
          switch (pc.Side)
          {
            case PortSide.West:
              {
                targetRouter.AddMinXTargetExpanded(0, true);
                break;
              }
            case PortSide.North:
              {
                targetRouter.AddMinYTargetExpanded(0, true);
                targetRouter.AddMinXTargetExpanded(1, true);
                break;
              }
            case PortSide.South:
              break;
            case PortSide.East:
              {
                targetRouter.AddMaxXTargetExpanded(0, true);
                break;
              }
          }
          // let source side be determined automatically, but this assignment defines source DIRECTION
          targetRouter.AddMaxYTarget(1);
          break;
        case ParentConnectorDirection.West:
          switch (pc.Side)
          {
            case PortSide.North:
              {
                targetRouter.AddMinYTargetExpanded(0, true);
                break;
              }
            case PortSide.South:
              {
                targetRouter.AddMaxYTargetExpanded(0, true);
                break;
              }
            case PortSide.East:
              {
                targetRouter.AddMaxXTargetExpanded(0, true);
                targetRouter.AddMinYTargetExpanded(0, true);
                break;
              }
          }
          // let source side be determined automatically, but this assignment defines source DIRECTION
          targetRouter.AddMinXTarget(1);
          break;
      }

      // The connector shape is refreshed after routing so the original shape returned includes the
      // added bounds.
      rsss.UpdateConnectorShape();
      rsss.UpdateOriginalShape();
      return rsss.GetOriginalShape();
    }
  }
}
