/*
 * Adds a cost to path search steps that cross the border of a group node unrelated to the edge's
 * source and target. Initialize takes the grouping. Each path request reads the group node
 * crossing penalty and, only when it is positive, caches the source and target node data and the
 * bounds of the combined source and target cells. The start entrance cost and the per-step cost
 * look up the nodes stored on partition cells and compare them with these cached values.
 */
using System;
using System.Collections.Generic;
using zaldaNia.Layout.Router.Polyline;

internal class GroupNodeCrossingExtension : PathSearchExtension
{

  private const double Epsilon = 1e-06;
  /// <summary>
  /// Set per path request; active mirrors penalty &gt; 0 and gates both cost methods.
  /// </summary>
  private double penalty;
  /// <summary>
  /// Node data from the current request, compared by reference with graph nodes.
  /// </summary>
  private object sourceNode;
  private object targetNode;
  private zaldaNia.Algorithms.Geometry.YRectangle sourceCellBounds;
  private zaldaNia.Algorithms.Geometry.YRectangle targetCellBounds;
  private zaldaNia.Layout.Grouping.GroupingSupport grouping;
  private bool active;
  /// <inheritdoc/>
  protected internal override void CleanUp() {
    base.CleanUp();
    sourceNode = null;
    targetNode = null;
    sourceCellBounds = null;
    targetCellBounds = null;
    grouping = null;
  }

  /// <inheritdoc/>
  protected internal override void Initialize(PathSearchConfiguration configuration) {
    base.Initialize(configuration);
    grouping = configuration.Grouping;
  }

  /// <inheritdoc/>
  protected internal override void InitializeCurrentPathRequest(PathSearchContext context) {
    base.InitializeCurrentPathRequest(context);
    penalty = context.CurrentEdgeLayoutDescriptor.PenaltySettings.GroupNodeCrossingPenalty;
    active = penalty > 0;
    if (active) {
      PathRequest pathRequest = context.CurrentRequest;
      sourceNode = pathRequest.Source.Data;
      targetNode = pathRequest.Target.Data;
      sourceCellBounds = context.CombinedSourceCell.Bounds;
      targetCellBounds = context.CombinedTargetCell.Bounds;
    }
  }

  /// <inheritdoc/>
  protected internal override double CalculateStartEntranceCost(CellEntrance startEntrance) {
    // Marked edges, and start entrances with no previous entrance, get no start cost.
    if (active && !Configuration.GetLayoutDataProvider().IsMarked(Context.CurrentEdge)) {
      double num = 0;
      if (startEntrance.PreviousEntrance != null) {
        PartitionCell partitionCell = startEntrance.Cell;
        PartitionCell partitionCell2 = startEntrance.PreviousEntrance.Cell;
        bool flag = ContainsForeignGroupNode(partitionCell);
        // The penalty is added at most once, even when both the start cell and the cell before it
        // hold foreign group nodes.
        if (ContainsForeignGroupNode(partitionCell2) | flag) { // do not short circuit 
          num += penalty;
        }
      }
      return num;
    }
    return 0;
  }

  /// <summary>
  /// The penalty does not depend on the entered interval, so on a border crossing every entry of
  /// costs receives the same value; otherwise costs is left untouched. The value is recorded for
  /// visualization either way.
  /// </summary>
  internal override void CalculateAllCosts(CellEntrance currentEntrance, PartitionCell enteredCell, OrthogonalInterval[] enterIntervals, EdgeCellInfo[] edgeCellInfos, double[] costs, double[] maxAllowedCosts) {
    if (!active) {
      AddCostToAllVisualizationData("punish group node crossing", 0, false);
      return;
    }
    double num = 0;
    if (CrossesGroupNodeBorder(currentEntrance, enteredCell)) {
      num = penalty;
    }
    if (num > 0) {
      ArrayUtilities.FillDoubles(costs, num);
    }

    AddCostToAllVisualizationData("punish group node crossing", num, false);
  }

  /// <summary>
  /// A group node counts as foreign unless it is the source node or its bounds enclose the source
  /// cell.
  /// </summary>
  private bool ContainsForeignGroupNode(PartitionCell cell) {
       IToggleable enumerator = CollectionExtensions.AsIterator(GetNodes(cell));
       while (enumerator.IsEnabled()) {
               zaldaNia.Algorithms.Node node = (zaldaNia.Algorithms.Node) enumerator.GetValue();
               if (grouping.IsGroupNode(node) && node != sourceNode && !EnclosesSourceCell(node)) {
                   return true;
               }
           }
       return false;
  }

  /// <summary>
  /// Entering a group node is a crossing unless it encloses the target cell. Leaving a group node
  /// is a crossing only if it encloses the target cell, except when it is the source node, or when
  /// it is the target node and also encloses the source cell.
  /// </summary>
  private bool CrossesGroupNodeBorder(CellEntrance entrance, PartitionCell enteredCell) {
    PartitionCell partitionCell = entrance.Cell;

    IList<object> nodes1 = GetNodes(partitionCell);
    IList<object> nodes2 = GetNodes(enteredCell);

    IList<object> list = GetEnteredGroupNodes(nodes1, nodes2);
    if (list != null) {
      for (int i = 0; i < list.Count; i++) {
        zaldaNia.Algorithms.Node node1 = (zaldaNia.Algorithms.Node) list[i];
        if (!EnclosesTargetCell(node1)) {
          return true;
        }
      }
    }
    IList<object> list2 = GetLeftGroupNodes(nodes1, nodes2);
    if (list2 != null) {
      for (int i = 0; i < list2.Count; i++) {
        zaldaNia.Algorithms.Node node1 = (zaldaNia.Algorithms.Node) list2[i];
        bool flag = EnclosesSourceCell(node1);
        if (!EnclosesTargetCell(node1) || node1 == sourceNode || (flag && node1 == targetNode))
          continue;

        return true;
      }
    }
    return false;
  }

  private bool EnclosesTargetCell(zaldaNia.Algorithms.Node node) {
    return Encloses(targetCellBounds, node);
  }

  private bool EnclosesSourceCell(zaldaNia.Algorithms.Node node) {
    return Encloses(sourceCellBounds, node);
  }

  /// <summary>
  /// The node's box is grown by Epsilon on every side, so cell bounds lying on its border still
  /// count as inside.
  /// </summary>
  private bool Encloses(zaldaNia.Algorithms.Geometry.YRectangle bounds, zaldaNia.Algorithms.Node node) {
    zaldaNia.Algorithms.Geometry.YRectangle boundingBox = Configuration.Graph.GetBoundingBox(node);
    return new zaldaNia.Algorithms.Geometry.YRectangle(boundingBox.X - Epsilon, boundingBox.Y - Epsilon, boundingBox.Width + 2*1e-06, boundingBox.Height + 2*1e-06).Contains(bounds);
  }

  /// <summary>
  /// Group nodes in the entered cell that the previous cell lacks; the result is null rather than
  /// empty when there are none, which the caller checks.
  /// </summary>
  private IList<object> GetEnteredGroupNodes(IList<object> previousNodes, IList<object> enteredNodes) {
    IList<object> list = null;
    IToggleable nodeEnumerator = CollectionExtensions.AsIterator(enteredNodes);
    while (nodeEnumerator.IsEnabled()) {
      zaldaNia.Algorithms.Node node = (zaldaNia.Algorithms.Node) nodeEnumerator.GetValue();
      if (grouping.IsGroupNode(node) && !previousNodes.Contains(node)) {
        if (list == null) {
          list = new ObjectArrayList();
        }
        list.Add(node);
      }
    }
    return list;
  }

  /// <summary>
  /// Group nodes of the previous cell that the entered cell lacks; the result is null when there
  /// are none.
  /// </summary>
  private IList<object> GetLeftGroupNodes(IList<object> previousNodes, IList<object> enteredNodes) {
    IList<object> list = null;
    IToggleable nodeEnumerator = CollectionExtensions.AsIterator(previousNodes);
    while (nodeEnumerator.IsEnabled()) {
      zaldaNia.Algorithms.Node node = (zaldaNia.Algorithms.Node) nodeEnumerator.GetValue();
      if (grouping.IsGroupNode(node) && !enteredNodes.Contains(node)) {
        if (list == null) {
          list = new ObjectArrayList();
        }
        list.Add(node);
      }
    }
    return list;
  }

  /// <summary>
  /// Reads the node list that a partition cell stores under NodesKey.
  /// </summary>
  private IList<object> GetNodes(PartitionCell cell) {
    return (IList<object>) cell.GetData(PartitionCellKeys.NodesKey);
  }

}
