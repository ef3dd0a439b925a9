/*
 * For every edge that runs against its directedness in the layering, sets temporary port
 * constraints on the ends whose side is not fixed, forcing them to South or North. Layer indices
 * are recorded first. IsReversedEdge picks the edges, and HasFixedSide skips ends that already
 * have a side. CreatePortConstraint builds the constraint and, for a fixed Any-direction
 * candidate, also writes that candidate's offset as the edge's relative port point.
 */
using System;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout;
using zaldaNia.Layout.Hierarchic;

internal class TemporaryPortConstraintAssigner
{
  internal static void ApplyTemporaryPortConstraints(LayoutGraph graph, ILayers layers, ILayoutDataProvider layoutData, IItemFactory itemFactory, sbyte layoutOrientation, int mirrorMask)
  {
    INodeMap layerIndices = Maps.CreateHashedNodeMap();
    for (int index = 0; index < layers.Size(); ++index)
    {
      INodeCursor nodes = layers.GetLayer(index).List.Nodes();
      while (nodes.Ok)
      {
        layerIndices.SetInt(nodes.Node, index);
        nodes.Next();
      }
    }
    IDataProvider edgeDirectednessProvider = graph.GetDataProvider(HierarchicLayout.EdgeDirectednessDpKey);
    IEdgeCursor edgeCursor = graph.GetEdgeCursor();
    while (edgeCursor.Ok)
    {
      Edge edge = edgeCursor.Edge;
      if (TemporaryPortConstraintAssigner.IsReversedEdge(edge, layerIndices, layoutData, edgeDirectednessProvider))
      {
        IEdgeData edgeData = layoutData.GetEdgeData(edge);
        // Without a directedness provider every edge counts as directedness 1.0.
        double directedness = edgeDirectednessProvider == null ? 1.0 : edgeDirectednessProvider.GetDouble(edge);
        if (!TemporaryPortConstraintAssigner.HasFixedSide(edgeData, true))
          itemFactory.SetTemporaryPortConstraint(edge, true, TemporaryPortConstraintAssigner.CreatePortConstraint(edgeData, true, graph, edge, layoutOrientation, mirrorMask, directedness));
        if (!TemporaryPortConstraintAssigner.HasFixedSide(edgeData, false))
          itemFactory.SetTemporaryPortConstraint(edge, false, TemporaryPortConstraintAssigner.CreatePortConstraint(edgeData, false, graph, edge, layoutOrientation, mirrorMask, directedness));
      }
      edgeCursor.Next();
    }
  }

  private static PortConstraint CreatePortConstraint(IEdgeData edgeData, bool source, LayoutGraph graph, Edge edge, sbyte layoutOrientation, int mirrorMask, double directedness)
  {
    // Example: with positive directedness the source end gets South and the target end North.
    // Negative directedness swaps them, and 0 never reaches this point.
    PortSide side = source == directedness > 0.0 ? PortSide.South : PortSide.North;
    PortConstraint portConstraint = source ? edgeData.SourcePortConstraint : edgeData.TargetPortConstraint;
    // Without a constraint, the first candidate is used only if its direction is Any. A fixed
    // candidate's offset is adjusted for orientation and mirroring and set as the relative port
    // point, and the constraint is strong only when the candidate is Fixed.
    if (portConstraint == null)
    {
      PortCandidate portCandidate = TemporaryPortConstraintAssigner.GetAnyDirectionCandidate(edgeData, source);
      if (portCandidate != null)
      {
        if (portCandidate.Fixed)
        {
          double xOffsetForLayoutOrientation = portCandidate.GetXOffsetForLayoutOrientation((LayoutOrientation) layoutOrientation, (MirrorModes) mirrorMask);
          double yOffsetForLayoutOrientation = portCandidate.GetYOffsetForLayoutOrientation((LayoutOrientation) layoutOrientation, (MirrorModes) mirrorMask);
          if (source)
            graph.SetSourcePointRel(edge, new YPoint(xOffsetForLayoutOrientation, yOffsetForLayoutOrientation));
          else
            graph.SetTargetPointRel(edge, new YPoint(xOffsetForLayoutOrientation, yOffsetForLayoutOrientation));
        }
        return PortConstraint.Create(side, portCandidate.Fixed);
      }
      return PortConstraint.Create(side, false);
    }
    // An existing constraint keeps its strength but is moved to the new side.
    return PortConstraint.Create(side, portConstraint.Strong);
  }

  private static PortCandidate GetAnyDirectionCandidate(IEdgeData edgeData, bool source)
  {
    System.Collections.Generic.ICollection<object> objects = source ? edgeData.SourcePortCandidates : edgeData.TargetPortCandidates;
    // Only the first element of the candidate collection is checked.
    PortCandidate portCandidate = objects == null || CollectionExtensions.IsEmptyCollection<object>(objects) ? null : (PortCandidate) CollectionExtensions.AsIterator<object>(objects).GetValue();
    if (portCandidate != null && portCandidate.Direction == PortDirections.Any)
      return portCandidate;
    return null;
  }

  private static bool HasFixedSide(IEdgeData edgeData, bool source)
  {
    PortConstraint portConstraint = source ? edgeData.SourcePortConstraint : edgeData.TargetPortConstraint;
    if (portConstraint != null)
      return !portConstraint.AtAnySide;
    System.Collections.Generic.ICollection<object> objects = source ? edgeData.SourcePortCandidates : edgeData.TargetPortCandidates;
    if (objects == null || CollectionExtensions.IsEmptyCollection<object>(objects))
      return false;
    // A single Any-direction candidate leaves the side open, while two or more candidates count as
    // fixed whatever their directions.
    if (objects.Count == 1)
      return ((PortCandidate) CollectionExtensions.AsIterator<object>(objects).GetValue()).Direction != PortDirections.Any;
    return true;
  }

  private static bool IsReversedEdge(Edge edge, INodeMap layerIndices, ILayoutDataProvider layoutData, IDataProvider directednessProvider)
  {
    // Edges that touch a recursive-edge dummy are never treated as reversed.
    if (layoutData.GetNodeData(edge.Source).Type != NodeDataType.RecursiveEdgeDummy && layoutData.GetNodeData(edge.Target).Type != NodeDataType.RecursiveEdgeDummy)
    {
      double directedness = directednessProvider == null ? 1.0 : directednessProvider.GetDouble(edge);
      if (directedness == 0.0)
        return false;
      // Example: source in layer 3 and target in layer 1 give -2, so a positive directedness marks
      // the edge as reversed. With negative directedness it is reversed only when the delta is
      // above 0, and a delta of 0 is never reversed.
      int layerDelta = layerIndices.GetInt(edge.Target) - layerIndices.GetInt(edge.Source);
      if (directedness > 0.0 && layerDelta < 0)
        return true;
      if (directedness < 0.0)
        return layerDelta > 0;
      return false;
    }
    return false;
  }
}
