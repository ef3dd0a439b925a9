/*
 * Records where labels around each node lie by widening the node's four border lines, which
 * NormalNodeData builds in node-local coordinates. While it works, each node is moved to the
 * origin, and its location is restored afterwards. Node labels and port label groups are added
 * first. Edge labels at ports are then sorted by anchor x and stacked above or below the node.
 * Each stacked label is placed just beyond the border built so far and merged back into it, and
 * each port's anchor point is pinned to the label extent at that port.
 */
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout;
using zaldaNia.Layout.Hierarchic;
using System;
using System.Collections;
using System.Collections.Generic;

internal class PortLabelPlacer
{
	/// <summary>
	/// Sorts positioners by anchor x, so the labels of one port are adjacent and a change of anchor
	/// marks a new port.
	/// </summary>
	private class LabelOrderComparer : IComparer<object>
	{
		public virtual int Compare(object edge1, object edge2)
		{
			LabelPositioner obj = (LabelPositioner)edge1;
			LabelPositioner obj2 = (LabelPositioner)edge2;
			return Comparers.Compare(obj.Anchor.Position, obj2.Anchor.Position);
		}
	}

	private const double DefaultScale = 1.0;

	private readonly EdgeLabelPlacer labelPlacer;

	private double scale = 1.0;

	public PortLabelPlacer(EdgeLabelPlacer labelPlacer)
	{
		this.labelPlacer = labelPlacer;
	}

	public virtual double Scale
	{
		get
		{
			return scale;
		}
		set
		{
			scale = value;
		}
	}

	/// <summary>
	/// A node is handled if it has a non-empty port label group, if its descriptor's label mode
	/// equals labelMode, or if it has no descriptor and placeWithoutDescriptor is set.
	/// </summary>
	public virtual void PlaceLabels(LayoutGraph graph, ILayoutDataProvider dataProvider, sbyte labelMode, bool placeWithoutDescriptor)
	{
		INodeCursor nodeCursor = graph.GetNodeCursor();
		while (nodeCursor.Ok)
		{
			Node node = nodeCursor.Node;
			NodeLayoutDescriptor nodeLayoutDescriptor = dataProvider.GetNodeData(node).NodeLayoutDescriptor;
			ObjectArrayList labelGroup = labelPlacer.GetNodeLabelGroup(node);
			if ((labelGroup != null && !labelGroup.IsEmpty()) || (nodeLayoutDescriptor != null && (sbyte)nodeLayoutDescriptor.NodeLabelMode == labelMode) || (nodeLayoutDescriptor == null && placeWithoutDescriptor))
			{
				PlaceNodeLabels(graph, node, dataProvider);
			}
			nodeCursor.Next();
		}
	}

	public virtual void PlaceNodeLabels(LayoutGraph graph, zaldaNia.Algorithms.Node node, ILayoutDataProvider dataProvider)
	{
		INodeData nodeData = dataProvider.GetNodeData(node);
		// NodeDataBase.CreateBorderLine throws, and NormalNodeData is the type reporting Normal
		// that builds border lines.
		if (nodeData.Type != NodeDataType.Normal)
		{
			return;
		}
		INodeLayout nodeLayout = graph.GetNodeLayout(node);
		double x = nodeLayout.X;
		double y = nodeLayout.Y;
		double height = nodeLayout.Height;
		double halfHeight = height * 0.5;
		double halfWidth = nodeLayout.Width * 0.5;
		// Label coordinates are offsets from the node center, so adding the half sizes maps them
		// into the node-local frame. For a 40 by 20 node, a label at X -10 starts at local x 10.
		nodeLayout.SetLocation(0.0, 0.0);
		LabelLayoutData[] array = GetNodeLabelLayouts(graph, node);
		if (array != null)
		{
			for (int i = 0; i < array.Length; i++)
			{
				LabelLayoutData labelLayoutData = array[i];
				ApplyLabelBorders(nodeData, nodeLayout, labelLayoutData.X + halfWidth, labelLayoutData.Y + halfHeight, labelLayoutData.Width, labelLayoutData.Height, true);
			}
		}
		ObjectArrayList labelGroup = labelPlacer.GetNodeLabelGroup(node);
		if (labelGroup != null)
		{
			ApplyPortLabelGroupBorders(nodeData, nodeLayout, labelGroup);
		}
		ObjectArrayList labelItems = EdgeLabelPlacer.GetLabelItemsForNode(node, graph);
		if (labelItems == null || labelItems.IsEmpty())
		{
			nodeLayout.SetLocation(x, y);
			return;
		}
		ListUtilities.SortWithComparer(labelItems, new LabelOrderComparer());
		LabelPositioner previous = null;
		IToggleable cursor = labelItems.GetCursor();
		while (cursor.IsEnabled())
		{
			LabelPositioner positioner = (LabelPositioner)cursor.GetValue();
			LabelPositioner.PortAnchor anchor = positioner.Anchor;
			// When the anchor changes, the previous port's anchor point is pinned on the top or
			// bottom border at its last label's center height, so the border also reaches out to
			// that port.
			if (previous != null && previous.Anchor.Position != anchor.Position)
			{
				BorderLine borderLine = (previous.Anchor.IsNorth ? nodeData.CreateBorderLine(0, nodeLayout) : nodeData.CreateBorderLine(2, nodeLayout));
				double offsetY = previous.VerticalOffset + halfHeight;
				double anchorX = previous.Anchor.Position + halfWidth;
				if (previous.Anchor.IsNorth)
				{
					borderLine.SetMinValue(anchorX, anchorX, offsetY);
				}
				else
				{
					borderLine.SetMaxValue(anchorX, anchorX, offsetY);
				}
			}
			double labelWidth = positioner.LabelData().Width;
			// With RightExtent 4, anchor local x 20 and width 10, the label spans 16 to 26.
			// Otherwise it spans anchor + LeftExtent - width up to anchor + LeftExtent.
			double labelStart = ((positioner.RightExtent > 0.0) ? (anchor.Position + halfWidth - positioner.RightExtent) : (anchor.Position + halfWidth + positioner.LeftExtent - labelWidth));
			double labelEnd = labelStart + labelWidth;
			// Labels with zero or negative width produce no span, so they are skipped and do not
			// become the previous positioner.
			if (!(labelStart >= labelEnd))
			{
				YOrientedRectangle yOrientedRectangle = positioner.LabelData().Bounds;
				double centerX = labelStart + labelWidth / 2.0;
				yOrientedRectangle.SetCenter(centerX, 0.0);
				bool isNorth = anchor.IsNorth;
				NodeHalo nodeHalo = ((INodeDataWriter)nodeData).Halo();
				// Below the node, a height of 20, a halo bottom of 5 and a label height of 8 give
				// a preferred center of 29.
				double preferredY = (isNorth ? (0.0 - nodeHalo.Top - positioner.Height * 0.5) : (height + nodeHalo.bottom + positioner.Height * 0.5));
				BorderLine topBorder = nodeData.CreateBorderLine(0, nodeLayout);
				BorderLine bottomBorder = nodeData.CreateBorderLine(2, nodeLayout);
				double distance = Math.Max(scale, positioner.Offset);
				double centerY = ComputeLabelCenterY(yOrientedRectangle, isNorth ? topBorder : bottomBorder, distance, preferredY, isNorth);
				yOrientedRectangle.SetCenter(centerX, centerY);
				// Stored relative to the center, matching how it is read back when the anchor is
				// pinned.
				positioner.VerticalOffset = centerY - halfHeight;
				// Merging the rectangle into all four borders makes later labels at the same side
				// stack beyond this one.
				topBorder.MergeWithMin(BorderLines.CreateTopBorder(yOrientedRectangle));
				bottomBorder.MergeWithMax(BorderLines.CreateBottomBorder(yOrientedRectangle));
				nodeData.CreateBorderLine(3, nodeLayout).MergeWithMin(BorderLines.CreateLeftBorder(yOrientedRectangle));
				nodeData.CreateBorderLine(1, nodeLayout).MergeWithMax(BorderLines.CreateRightBorder(yOrientedRectangle));
				previous = positioner;
			}
		}
		if (previous != null)
		{
			LabelPositioner.PortAnchor lastAnchor = previous.Anchor;
			double anchorX = lastAnchor.Position + halfWidth;
			BorderLine lastBorder = (lastAnchor.IsNorth ? nodeData.CreateBorderLine(0, nodeLayout) : nodeData.CreateBorderLine(2, nodeLayout));
			double offsetY = previous.VerticalOffset + halfHeight;
			if (lastAnchor.IsNorth)
			{
				lastBorder.SetMinValue(anchorX - 1.0, anchorX + 1.0, offsetY);
			}
			else
			{
				lastBorder.SetMaxValue(anchorX - 1.0, anchorX + 1.0, offsetY);
			}
		}
		nodeLayout.SetLocation(x, y);
	}

	/// <summary>
	/// Each label of a group is added to the borders, and the group's bounding box is gathered. The
	/// group's offset point is then pinned to the box's outer edge on the side given by the
	/// placement mode, and an unknown mode throws.
	/// </summary>
	private void ApplyPortLabelGroupBorders(INodeData nodeData, INodeLayout nodeLayout, ObjectArrayList labelGroup)
	{
		double halfHeight = nodeLayout.Height * 0.5;
		double halfWidth = nodeLayout.Width * 0.5;
		IToggleable groupCursor = labelGroup.GetCursor();
		while (groupCursor.IsEnabled())
		{
			EdgeLabelPlacement placement = (EdgeLabelPlacement)groupCursor.GetValue();
			double minY = double.MaxValue;
			double maxY = double.Epsilon;
			double minX = double.MaxValue;
			double maxX = double.Epsilon;
			IToggleable labelCursor = placement.LabelCursor();
			while (labelCursor.IsEnabled())
			{
				LabelLayoutData labelLayoutData = (LabelLayoutData)labelCursor.GetValue();
				ApplyLabelBorders(nodeData, nodeLayout, labelLayoutData.X + halfWidth, labelLayoutData.Y + halfHeight, labelLayoutData.Width, labelLayoutData.Height, true);
				minY = Math.Min(minY, labelLayoutData.Y);
				maxY = Math.Max(maxY, labelLayoutData.Y + labelLayoutData.Height);
				minX = Math.Min(minX, labelLayoutData.X);
				maxX = Math.Max(maxX, labelLayoutData.X + labelLayoutData.Width);
			}
			minY += halfHeight;
			maxY += halfHeight;
			minX += halfWidth;
			maxX += halfWidth;
			YPoint yPoint = placement.LabelOffset();
			double x = yPoint.X + halfWidth;
			double y = yPoint.Y + halfHeight;
			switch (placement.PlacementMode())
			{
			case 0:
				nodeData.CreateBorderLine(0, nodeLayout).SetMinValue(x - 1.0, x + 1.0, minY);
				break;
			case 1:
				nodeData.CreateBorderLine(1, nodeLayout).SetMaxValue(y - 1.0, y + 1.0, maxX);
				break;
			case 2:
				nodeData.CreateBorderLine(2, nodeLayout).SetMaxValue(x - 1.0, x + 1.0, maxY);
				break;
			case 3:
				nodeData.CreateBorderLine(3, nodeLayout).SetMinValue(y - 1.0, y + 1.0, minX);
				break;
			default:
				throw new InvalidOperationException("Port label at unknown side!");
			}
		}
	}

	/// <summary>
	/// Above the node, the result is the smaller of preferredY and the center moved by the measured
	/// gap minus distance; below it, the larger. With a preferredY of -14, a center of 0, a gap of
	/// 3 and a distance of 1, it returns min(-14, 2) = -14.
	/// </summary>
	private static double ComputeLabelCenterY(YOrientedRectangle rectangle, BorderLine borderLine, double distance, double preferredY, bool above)
	{
		YPoint center = rectangle.Center;
		double distanceTo;
		if (above)
		{
			distanceTo = BorderLines.CreateBottomBorder(rectangle).GetDistanceTo(borderLine) - distance;
			return Math.Min(preferredY, center.Y + distanceTo);
		}
		BorderLine b = BorderLines.CreateTopBorder(rectangle);
		double distanceBelow = borderLine.GetDistanceTo(b) - distance;
		return Math.Max(preferredY, center.Y - distanceBelow);
	}

	/// <summary>
	/// Returns null when the graph has no provider for node label layouts, and the caller then
	/// skips node labels.
	/// </summary>
	protected virtual LabelLayoutData[] GetNodeLabelLayouts(LayoutGraph graph, zaldaNia.Algorithms.Node node)
	{
		IDataProvider dataProvider = graph.GetDataProvider(LabelLayoutKeys.NodeLabelLayoutDpKey);
		if (dataProvider != null)
		{
			return (LabelLayoutData[])dataProvider.Get(node);
		}
		return null;
	}

	/// <summary>
	/// With create false, only border lines that already exist are updated. Each side takes the
	/// label's span along that side and its outer coordinate, for example the top takes x to x +
	/// width at y.
	/// </summary>
	public virtual void ApplyLabelBorders(INodeData nodeData, INodeLayout nodeLayout, double x, double y, double width, double height, bool create)
	{
		BorderLine topLine = (create ? nodeData.CreateBorderLine(0, nodeLayout) : nodeData.GetNormalizedBorderLine(0));
		if (topLine != null)
		{
			topLine.SetMinValue(x, x + width, y);
		}
		BorderLine rightLine = (create ? nodeData.CreateBorderLine(1, nodeLayout) : nodeData.GetNormalizedBorderLine(1));
		if (rightLine != null)
		{
			rightLine.SetMaxValue(y, y + height, x + width);
		}
		BorderLine bottomLine = (create ? nodeData.CreateBorderLine(2, nodeLayout) : nodeData.GetNormalizedBorderLine(2));
		if (bottomLine != null)
		{
			bottomLine.SetMaxValue(x, x + width, y + height);
		}
		BorderLine leftLine = (create ? nodeData.CreateBorderLine(3, nodeLayout) : nodeData.GetNormalizedBorderLine(3));
		if (leftLine != null)
		{
			leftLine.SetMinValue(y, y + height, x);
		}
	}
}
