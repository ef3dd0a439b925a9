/*
 * Temporarily rewrites edge label placement descriptors so labels can be placed in the coordinate
 * frame of an oriented, possibly mirrored, layout, and then restores them.
 * ReplaceAmbiguousLabelDescriptors stores each edge label's descriptor in originalDescriptors and
 * installs a single-valued copy, and ResetAmbiguousLabelDescriptors puts the stored descriptors
 * back. For each label, PreProcessLabel records the descriptor and layout direction in
 * pendingLabels, installs a descriptor with side and angle expressed relative to edge flow, and
 * sets the label's up vector. PostProcessLabel undoes that and maps the label center through the
 * orientation transform. MarkPortLabelForFallbackPlacement reads originalDescriptors, so it needs
 * a prior ReplaceAmbiguousLabelDescriptors call.
 */
using System;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;

namespace zaldaNia.Layout
{
    
  public class EdgeLabelOrientationSupport
  {
    /// <summary>
    /// Graph-level key whose provider supplies the OrientationLayout that gives the orientation and
    /// mirroring applied here.
    /// </summary>
    private static readonly GraphDpKey<OrientationLayout> OrientationLayoutDpKey = OrientationLayout.partitionOrientationKey;
    /// <summary>
    /// Key of an alternative graph-level provider that is consulted ahead of the regular key, but
    /// only while processingLabel is true.
    /// </summary>
    private static readonly GraphDpKey<OrientationLayout> PreferredPlacementOrientationDpKey = new GraphDpKey<OrientationLayout>(typeof (EdgeLabelOrientationSupport), "PreferredPlacementOrientationDpKey");
    /// <summary>
    /// Holds a PendingLabelState per label from PreProcessLabel until PostProcessLabel removes it;
    /// while an entry exists, a repeated PreProcessLabel call for that label does nothing.
    /// </summary>
    private readonly IDictionary<object, object> pendingLabels;
    /// <summary>
    /// Filled by ReplaceAmbiguousLabelDescriptors and read by ResetAmbiguousLabelDescriptors and
    /// MarkPortLabelForFallbackPlacement; the shown code never removes entries.
    /// </summary>
    private readonly ReferenceDictionary originalDescriptors;
    /// <summary>
    /// True only inside PreProcessLabel, switching GetOrientationLayout to the preferred-placement
    /// provider.
    /// </summary>
    private bool processingLabel;
    
    public EdgeLabelOrientationSupport()
    {
      pendingLabels = new ReferenceDictionary();
      originalDescriptors = new ReferenceDictionary();
    }
    
    /// <summary>
    /// Returns 0 when no layout is found, which TransformPoint and GetLayoutDirection handle as the
    /// unchanged, identity case.
    /// </summary>
    private sbyte GetOrientation(Graph graph)
    {
      OrientationLayout layout = GetOrientationLayout(graph);
      if (layout == null)
      {
        return 0;
      }
      return (sbyte) layout.Orientation;
    }
    
    private bool IsMirrored(Graph graph)
    {
      OrientationLayout layout = GetOrientationLayout(graph);
      // Without a layout this is false, so no side, angle or point is mirrored.
      return layout != null && layout.IsOrientationMirrored(layout.Orientation);
    }
    
    private OrientationLayout GetOrientationLayout(Graph graph)
    {
      if (processingLabel)
      {
        // When the preferred provider is registered, its result is returned as is, even null,
        // without falling back to the regular key.
        IDataProvider preferredProvider = graph.GetDataProvider(PreferredPlacementOrientationDpKey);
        if (preferredProvider != null)
        {
          return (OrientationLayout) preferredProvider.Get(graph);
        }
      }
      IDataProvider provider = graph.GetDataProvider(OrientationLayoutDpKey);
      if (provider != null)
      {
        return (OrientationLayout) provider.Get(graph);
      }
      return null;
    }
    
    /// <summary>
    /// For every edge with a label array, stores whatever descriptor each label holds now and
    /// replaces it with a single-valued copy.
    /// </summary>
    public virtual void ReplaceAmbiguousLabelDescriptors(Graph graph)
    {
      IDataProvider provider = graph.GetDataProvider(LabelLayoutKeys.EdgeLabelLayoutDpKey);
      if (provider != null)
      {
        IEdgeCursor cursor = graph.GetEdgeCursor();
        while (cursor.Ok)
        {
          Edge edge = cursor.Edge;
          LabelLayoutData[] labels = (LabelLayoutData[]) provider.Get(edge);
          if (labels != null)
          {
            for (int i = 0; i < labels.Length; i++)
            {
              LabelLayoutData label = labels[i];
              PreferredPlacementDescriptor original = label.PreferredPlacementDescriptor;
              PreferredPlacementDescriptor nonAmbiguous = CreateNonAmbiguous(original);
              originalDescriptors[label] = original;
              label.PreferredPlacementDescriptor = nonAmbiguous;
            }
          }
          cursor.Next();
        }
      }
    }
    
    /// <summary>
    /// Assigns back the descriptors stored by ReplaceAmbiguousLabelDescriptors, so it must run
    /// after that method on the same labels.
    /// </summary>
    public virtual void ResetAmbiguousLabelDescriptors(Graph graph)
    {
      IDataProvider provider = graph.GetDataProvider(LabelLayoutKeys.EdgeLabelLayoutDpKey);
      if (provider != null)
      {
        IEdgeCursor cursor = graph.GetEdgeCursor();
        while (cursor.Ok)
        {
          Edge edge = cursor.Edge;
          LabelLayoutData[] labels = (LabelLayoutData[]) provider.Get(edge);
          if (labels != null)
          {
            for (int i = 0; i < labels.Length; i++)
            {
              LabelLayoutData label = labels[i];
              PreferredPlacementDescriptor original = (PreferredPlacementDescriptor) originalDescriptors[label];
              label.PreferredPlacementDescriptor = original;
            }
          }
          cursor.Next();
        }
      }
    }
    
    public virtual void PreProcessLabel(Graph graph, LabelLayoutData label, Direction segmentDirection)
    {
      if (pendingLabels.ContainsKey(label))
      {
        return;
      }
      // Set before GetLayoutDirection and CreateOrientedDescriptor so that their orientation
      // lookups see the preferred-placement provider.
      processingLabel = true;
      PreferredPlacementDescriptor original = label.PreferredPlacementDescriptor;
      Direction layoutDirection = GetLayoutDirection(graph, segmentDirection);
      // The state keeps the caller's descriptor object itself, which PostProcessLabel reinstalls
      // and MarkPortLabelForFallbackPlacement may edit.
      var state = new PendingLabelState(original, layoutDirection);
      pendingLabels[label] = state;
      // The descriptor is made single-valued first because CreateOrientedDescriptor tests flags
      // such as IsRightOfEdge and needs one answer for each.
      PreferredPlacementDescriptor nonAmbiguous = CreateNonAmbiguous(original);
      PreferredPlacementDescriptor oriented = CreateOrientedDescriptor(graph, nonAmbiguous, layoutDirection);
      label.PreferredPlacementDescriptor = oriented;
      // The up vector is computed from the oriented descriptor but with the original segment
      // direction.
      UpdateLabelOrientation(label, segmentDirection);
      processingLabel = false;
    }
    
    /// <summary>
    /// Copies the descriptor and resolves each multi-valued setting to one value by fixed priority.
    /// For example, a descriptor that is both at source and at target, but not at the center or a
    /// port, becomes AtSource. When no earlier test matches, the fallbacks are AtTarget,
    /// RightOfEdge, AbsoluteWithRightInNorth, Absolute angle, counter-clockwise rotation and the
    /// Semi offset.
    /// </summary>
    protected virtual PreferredPlacementDescriptor CreateNonAmbiguous(PreferredPlacementDescriptor ambiguous)
    {
      PreferredPlacementDescriptor result = new PreferredPlacementDescriptor(ambiguous);
      if (ambiguous.IsAtCenter)
      {
        result.PlaceAlongEdge = LabelPlacements.AtCenter;
      }
      else if (ambiguous.IsAtSourcePort)
      {
        result.PlaceAlongEdge = LabelPlacements.AtSourcePort;
      }
      else if (ambiguous.IsAtTargetPort)
      {
        result.PlaceAlongEdge = LabelPlacements.AtTargetPort;
      }
      else if (ambiguous.IsAtSource)
      {
        result.PlaceAlongEdge = LabelPlacements.AtSource;
      }
      else
      {
        result.PlaceAlongEdge = LabelPlacements.AtTarget;
      }
      if (ambiguous.IsOnEdge)
      {
        result.SideOfEdge = LabelPlacements.OnEdge;
      }
      else if (ambiguous.IsLeftOfEdge)
      {
        result.SideOfEdge = LabelPlacements.LeftOfEdge;
      }
      else
      {
        result.SideOfEdge = LabelPlacements.RightOfEdge;
      }
      if (ambiguous.IsSideRelativeToEdgeFlow)
      {
        result.SideReference = LabelSideReferences.RelativeToEdgeFlow;
      }
      else if (ambiguous.IsSideAbsoluteWithLeftInNorth)
      {
        result.SideReference = LabelSideReferences.AbsoluteWithLeftInNorth;
      }
      else
      {
        result.SideReference = LabelSideReferences.AbsoluteWithRightInNorth;
      }
      if (ambiguous.IsAngleRelativeToEdgeFlow)
      {
        result.AngleReference = LabelAngleReferences.RelativeToEdgeFlow;
      }
      else
      {
        result.AngleReference = LabelAngleReferences.Absolute;
      }
      if (ambiguous.IsAngleOnRightSideCoRotating)
      {
        result.AngleRotationOnRightSide = LabelAngleOnRightSideRotations.Clockwise;
      }
      else
      {
        result.AngleRotationOnRightSide = LabelAngleOnRightSideRotations.CounterClockwise;
      }
      if (ambiguous.IsAngleOffsetOnRightSideZero)
      {
        result.AngleOffsetOnRightSide = LabelAngleOnRightSideOffsets.None;
      }
      else
      {
        result.AngleOffsetOnRightSide = LabelAngleOnRightSideOffsets.Semi;
      }
      return result;
    }
    
    /// <summary>
    /// Runs with processingLabel false, so TransformPoint uses the regular orientation key. A label
    /// without pending state still has its center transformed.
    /// </summary>
    public virtual void PostProcessLabel(Graph graph, LabelLayoutData label)
    {
      // The center is read and transformed before the up vector is changed back.
      YPoint center = label.Bounds.Center;
      YPoint orientedCenter = TransformPoint(graph, center);
      PendingLabelState state = (PendingLabelState) pendingLabels[label];
      if (state != null)
      {
        // UpdateLabelOrientation reads the label's current descriptor, so the single-valued copy
        // of the original must be in place while it runs; after that the original object is
        // reinstalled.
        label.PreferredPlacementDescriptor = CreateNonAmbiguous(state.originalDescriptor);
        UpdateLabelOrientation(label, state.layoutDirection);
        label.PreferredPlacementDescriptor = state.originalDescriptor;
        pendingLabels.Remove(label);
      }
      label.Bounds.Center = orientedCenter;
    }
    
    /// <summary>
    /// Returns a copy whose side and angle are both relative to edge flow. For right-side labels,
    /// counter-rotation and the 180 degree offset are folded into the angle, and the result is then
    /// marked clockwise with no offset so they are not applied twice. Example: a right-side label
    /// with angle 0.5 that counter-rotates with the 180 offset gets -0.5 + π ≈ 2.64.
    /// </summary>
    private PreferredPlacementDescriptor CreateOrientedDescriptor(Graph graph, PreferredPlacementDescriptor descriptor, Direction direction)
    {
      PreferredPlacementDescriptor result = new PreferredPlacementDescriptor(descriptor);
      sbyte side = GetOrientedSide(graph, descriptor, direction);
      result.SideOfEdge = (LabelPlacements) side;
      result.SideReference = LabelSideReferences.RelativeToEdgeFlow;
      double angle = GetOrientedAngle(graph, descriptor, direction);
      if (descriptor.IsRightOfEdge)
      {
        if (result.IsAngleOnRightSideCounterRotating)
        {
          angle = -angle;
        }
        if (result.IsAngleOffsetOnRightSide180)
        {
          angle += System.Math.PI;
        }
      }
      result.Angle = angle;
      result.AngleReference = LabelAngleReferences.RelativeToEdgeFlow;
      result.AngleRotationOnRightSide = LabelAngleOnRightSideRotations.Clockwise;
      result.AngleOffsetOnRightSide = LabelAngleOnRightSideOffsets.None;
      return result;
    }
    
    private sbyte GetOrientedSide(Graph graph, PreferredPlacementDescriptor descriptor, Direction direction)
    {
      sbyte side = (sbyte) descriptor.SideOfEdge;
      // Absolute sides are flipped for directions in which the absolute side falls on the other
      // side relative to flow: LeftInNorth for Down or Left, RightInNorth for Down or Right. A
      // mirrored layout flips the side once more, so two flips cancel.
      if ((descriptor.IsSideAbsoluteWithLeftInNorth && (direction == Direction.Down || direction == Direction.Left)) || (descriptor.IsSideAbsoluteWithRightInNorth && (direction == Direction.Down || direction == Direction.Right)))
      {
        side = FlipSide(side);
      }
      if (IsMirrored(graph))
      {
        side = FlipSide(side);
      }
      return side;
    }
    
    private double GetOrientedAngle(Graph graph, PreferredPlacementDescriptor descriptor, Direction direction)
    {
      // Angles already relative to edge flow are kept, while absolute angles get an offset by
      // direction: Right 0, Up π/2, Left π, Down 3π/2. Mirroring then reflects the angle to π
      // minus it. Example: absolute 0, direction Left, mirrored gives π, then π − π = 0.
      double angle = descriptor.Angle;
      if (descriptor.IsAngleRelativeToEdgeFlow)
      {
        angle += 0;
      }
      else if (direction == Direction.Right)
      {
        angle += 0;
      }
      else if (direction == Direction.Up)
      {
        angle += System.Math.PI / 2;
      }
      else if (direction == Direction.Left)
      {
        angle += System.Math.PI;
      }
      else if (direction == Direction.Down)
      {
        angle += 3 * System.Math.PI / 2;
      }
      if (IsMirrored(graph))
      {
        angle = System.Math.PI - angle;
      }
      return angle;
    }
    
    /// <summary>
    /// Maps a point by orientation 0 to 3, with a separate table for mirrored layouts. Example:
    /// orientation 1, not mirrored, maps (3, 5) to (5, -3). Any other orientation value leaves the
    /// point unchanged.
    /// </summary>
    private YPoint TransformPoint(Graph graph, YPoint point)
    {
      sbyte orientation = GetOrientation(graph);
      if (IsMirrored(graph))
      {
        switch (orientation)
        {
          case 0:
            return new YPoint(- point.X, point.Y);
          
          case 1:
            return new YPoint(point.Y, point.X);
          
          case 2:
            return new YPoint(point.X, - point.Y);
          
          case 3:
            return new YPoint(- point.Y, - point.X);
        }
      }
      else
      {
        switch (orientation)
        {
          case 0:
            return point;
          
          case 1:
            return new YPoint(point.Y, - point.X);
          
          case 2:
            return new YPoint(- point.X, - point.Y);
          
          case 3:
            return new YPoint(- point.Y, point.X);
        }
      }
      return point;
    }
    
    private Direction GetLayoutDirection(Graph graph, Direction direction)
    {
      // Horizontal directions are mirrored first when the layout is mirrored, and then rotated by
      // orientation. Example: mirrored orientation 0 turns Left into Right. An orientation outside
      // 0 to 3 yields null.
      Direction mirrored = (!IsMirrored(graph) || !direction.Horizontal) ? direction : direction.Mirror;
      switch (GetOrientation(graph))
      {
        
        case 0: 
          return mirrored;
        
        case 1: 
          return mirrored.TurnCCW;
        
        case 2: 
          return mirrored.Mirror;
        
        case 3: 
          return mirrored.TurnCW;
      }
      return null;
    }
    
    /// <summary>
    /// Static counterpart of GetLayoutDirection that takes the orientation and mirror mask
    /// explicitly instead of reading them from the graph.
    /// </summary>
    public static Direction GetOrientedDirection(Direction direction, LayoutOrientation orientation, MirrorModes mirrorMask)
    {
      Direction mirrored = (!IsOrientationMirrored(orientation, mirrorMask) || !direction.Horizontal) ? direction : direction.Mirror;
      switch (orientation)
      {
        
        case LayoutOrientation.TopToBottom: 
          return mirrored;
        
        case LayoutOrientation.LeftToRight: 
          return mirrored.TurnCCW;
        
        case LayoutOrientation.BottomToTop: 
          return mirrored.Mirror;
        
        case LayoutOrientation.RightToLeft: 
          return mirrored.TurnCW;
      }
      return null;
    }
    
    /// <summary>
    /// Tests only the mask bit that matches the given orientation, and returns false for any other
    /// orientation value.
    /// </summary>
    public static bool IsOrientationMirrored(LayoutOrientation orientation, MirrorModes mirrorMask)
    {
      switch (orientation)
      {
        
        case LayoutOrientation.TopToBottom: 
          return ((MirrorModes.TopToBottom & mirrorMask) != 0);
        
        case LayoutOrientation.LeftToRight: 
          return ((MirrorModes.LeftToRight & mirrorMask) != 0);
        
        case LayoutOrientation.BottomToTop: 
          return ((MirrorModes.BottomToTop & mirrorMask) != 0);
        
        case LayoutOrientation.RightToLeft: 
          return ((MirrorModes.RightToLeft & mirrorMask) != 0);
      }
      return false;
    }
    
    /// <summary>
    /// Swaps -128 and 64; every other value becomes 32.
    /// </summary>
    private sbyte FlipSide(sbyte side)
    {
      if (side != - 128)
      {
        if (side == 64)
        {
          return - 128;
        }
        return 32;
      }
      return 64;
    }
    
    public static void UpdateLabelOrientation(LabelLayoutData label, Direction segmentDirection)
    {
      YVector upVector = GetEdgeLabelUpVector(label.PreferredPlacementDescriptor, segmentDirection);
      // The bounds are read, changed and then assigned back through the Bounds property so the new
      // up vector reaches the label.
      var bounds = label.Bounds;
      bounds.SetUpVector(upVector.X, upVector.Y);
      label.Bounds = bounds;
    }
    /// <summary>
    /// The base angle comes from the segment direction (Right 0, Down π/2, Left π, Up 3π/2, any
    /// other 0) unless the angle is absolute, in which case it is 0. The descriptor angle is then
    /// added, adjusted for right-side labels. Example: Down, angle 0, left of edge gives π/2 and
    /// the up vector (1, 0).
    /// </summary>
    public static YVector GetEdgeLabelUpVector(PreferredPlacementDescriptor descriptor, Direction segmentDirection) 
    {
      double labelEdgeAlignmentAngle = 0;
      if (descriptor.IsAngleAbsolute)
      {
        labelEdgeAlignmentAngle = 0;
      }
      else if (Direction.Right.Equals(segmentDirection))
      {
        // do nothing
        labelEdgeAlignmentAngle = 0;
      }
      else if (Direction.Down.Equals(segmentDirection))
      {
        labelEdgeAlignmentAngle = System.Math.PI/2;
      }
      else if (Direction.Left.Equals(segmentDirection))
      {
        labelEdgeAlignmentAngle = System.Math.PI;
      }
      else if (Direction.Up.Equals(segmentDirection))
      {
        labelEdgeAlignmentAngle = 3*System.Math.PI/2;
      }
      var labelRelativeAngle = descriptor.Angle;
      if (descriptor.IsRightOfEdge) 
      {
        if (descriptor.IsAngleOnRightSideCounterRotating) 
        {
          labelRelativeAngle = -labelRelativeAngle;
        }
        if (descriptor.IsAngleOffsetOnRightSide180) 
        {
          // Subtracting π here and adding π in CreateOrientedDescriptor give the same direction,
          // because the two results differ by 2π.
          labelRelativeAngle = labelRelativeAngle - System.Math.PI;
        }
      }
      return GetLabelUpVector(labelEdgeAlignmentAngle + labelRelativeAngle);
    }
    
    /// <summary>
    /// Angle 0 gives (0, -1), meaning up is the negative y direction.
    /// </summary>
    public static YVector GetLabelUpVector(double rightVectorAngle) 
    {
      return new YVector(System.Math.Sin(rightVectorAngle), - System.Math.Cos(rightVectorAngle));
    }
    
    /// <summary>
    /// Moves a port-anchored label to a plain source or target placement, preferring the end that
    /// the stored original named exclusively. Example: a label at the source port whose original is
    /// at target only becomes AtTarget; otherwise it becomes AtSource. Throws when
    /// ReplaceAmbiguousLabelDescriptors stored nothing for the label.
    /// </summary>
    public virtual void MarkPortLabelForFallbackPlacement(LabelLayoutData portLabel)
    {
      PreferredPlacementDescriptor original = (PreferredPlacementDescriptor) originalDescriptors[portLabel];
      if (original == null)
      {
        throw new System.InvalidOperationException("No original descriptor found.");
      }
      PreferredPlacementDescriptor current = portLabel.PreferredPlacementDescriptor;
      if (current.IsAtSourcePort)
      {
        if (original.IsAtTarget && !original.IsAtSource)
        {
          current.PlaceAlongEdge = LabelPlacements.AtTarget;
        }
        else
        {
          current.PlaceAlongEdge = LabelPlacements.AtSource;
        }
      }
      else if (current.IsAtTargetPort)
      {
        if (original.IsAtSource && !original.IsAtTarget)
        {
          current.PlaceAlongEdge = LabelPlacements.AtSource;
        }
        else
        {
          current.PlaceAlongEdge = LabelPlacements.AtTarget;
        }
      }
      PendingLabelState state = (PendingLabelState) pendingLabels[portLabel];
      if (state != null)
      {
        // The pending original is edited as well so that PostProcessLabel reinstalls the new
        // placement rather than the port placement.
        state.originalDescriptor.PlaceAlongEdge = current.PlaceAlongEdge;
      }
    }
    /// <summary>
    /// Holds what PostProcessLabel needs to undo PreProcessLabel: the caller's descriptor and the
    /// direction computed from layout orientation.
    /// </summary>
    private class PendingLabelState
    {
      internal readonly PreferredPlacementDescriptor originalDescriptor;
      internal readonly Direction layoutDirection;
      
      internal PendingLabelState(PreferredPlacementDescriptor descriptor, Direction direction)
      {
        originalDescriptor = descriptor;
        layoutDirection = direction;
      }
    }
  }
}
