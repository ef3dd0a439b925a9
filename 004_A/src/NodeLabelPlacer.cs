using System;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Layout;
using Algorithms = zaldaNia.Algorithms;
using Geometry = zaldaNia.Algorithms.Geometry;
using Layout = zaldaNia.Layout;

/// <summary>
/// Places the labels of an edge as one block beside a node, between the two given end points of the edge segment.
/// </summary>
internal class NodeLabelPlacer 
{
	private const sbyte SourceSide = 1;
	private const sbyte TargetSide = 2;
	private const sbyte BothSides = 3;
	private const sbyte NoSide = 4;

	private readonly ObjectArrayList labels;
	private bool feasible;
	private readonly Layout.LayoutGraph layoutGraph;
	private readonly Algorithms.Node node;
	private readonly HashMap relativeLocations;
	private readonly LabelExtent extent;
	private readonly double startX;
	private readonly double endX;
	private double xoffset;
	private double ypoffset;
	/// <summary> The size of the gap between two consecutively placed labels.</summary>
	private readonly double labelSpacing;
	/// <summary> The free space kept on both sides of the label block.</summary>
	private readonly double margin;


	/// <summary>
	/// Creates a placer for the labels of the given edge at the given node.
	/// </summary>
	/// <param name="candNode">the node at which the labels are placed</param>
	/// <param name="provider">the context provider</param>
	/// <param name="firstPoint">the first end point of the edge segment</param>
	/// <param name="lastPoint">the last end point of the edge segment</param>
	/// <param name="atSource">whether the first point is the start of the available space</param>
	/// <param name="placer">the placer that provides the labels and spacing</param>
	/// <param name="edge">the edge to be handled</param>
	internal NodeLabelPlacer(Algorithms.Node candNode, Layout.Hierarchic.ILayoutDataProvider provider, YPoint firstPoint, YPoint lastPoint, bool atSource, EdgeLabelPlacer placer, Algorithms.Edge edge) 
	{
		layoutGraph = (Layout.LayoutGraph) candNode.Graph;
		// A null placer falls back to 10 for margin and spacing, but the next statement still
		// dereferences placer.
		margin = (placer == null ? 10.0 : placer.GetNodeMargin());
		labelSpacing = (placer == null ? 10.0 : placer.GetLabelSpacing());
		node = candNode;
		relativeLocations = new HashMap();

		Algorithms.IDataProvider labelMap = placer.GetLabelNodeMap();
		labels = labelMap == null ? null : (ObjectArrayList) labelMap.Get(candNode);
		bool reversed = HasReversedAssociatedEdge(candNode, provider);
		// leftToRight tells CreateExtent whether the segment runs towards larger x. Combined with
		// the reversal flag, it picks the label direction.
		extent = CreateExtent(reversed, (firstPoint.X < lastPoint.X), edge, provider);
		// For a reversed associated edge the meaning of atSource is flipped, so the end that is
		// checked against PlaceAlongEdge flips too.
		sbyte sides = (reversed == atSource) ? TargetSide : SourceSide;
		double requiredWidth = extent.Width + 2.0 * margin;
		// The block needs its width plus a margin on each side strictly inside the segment. An
		// empty or zero-sized block, or any label whose angle is relative to the edge flow, makes
		// the placement infeasible.
		feasible = System.Math.Abs(firstPoint.X - lastPoint.X) > requiredWidth && IsPlacementAllowed(sides) && !HasAngleRelativeToEdgeFlow() && extent.Height > 0.0 && extent.Width > 0.0;

		startX = atSource ? firstPoint.X : lastPoint.X;
		endX = atSource ? lastPoint.X : firstPoint.X;
	}

	internal virtual void ClearFeasibility()
	{
		feasible = false;
	}

	public virtual bool IsFeasible
	{
		get { return feasible; }
	}

	public virtual Algorithms.Node Node
	{
		get { return node; }
	}

	/// <summary>
	/// Searches the first gap between the given sorted positions that is wide enough for the label block,
	/// going from the start towards the end of the edge segment.
	/// </summary>
	/// <param name="positions">the sorted positions that bound the gaps</param>
	/// <returns>whether a gap has been found</returns>
	public virtual bool TryPlaceInGaps(double[] positions)
	{
		double requiredWidth = extent.Width + 2.0 * margin;
		// BinarySearchDoubles returns -(insertion point) - 1 when startX is missing. The next line
		// turns this into the first index at or after startX.
		int index = ArrayUtilities.BinarySearchDoubles(positions, startX);
		int first = index < 0 ? -index - 1 : index;
		double last = startX;
		if (startX < endX)
		{
			for (int i = first; i < positions.Length; i++)
			{
				if (positions[i] >= endX)
				{
					break;
				}
				double position = positions[i];
				// Written as a negated less-than, so a gap exactly equal to the required width is
				// accepted.
				if (!(position - last < requiredWidth))
				{
					// The block starts one margin after the left bound of the gap.
					xoffset = last + margin;
					return true;
				}
				last = position;
			}
			if (endX - last >= requiredWidth)
			{
				xoffset = last + margin;
				return true;
			}
		}
		else if (startX > endX)
		{
			// Walking backwards from the last index at or before startX.
			for (int i = first < positions.Length && positions[first] <= startX ? first : first - 1; i >= 0; i--)
			{
				if (positions[i] <= endX)
				{
					break;
				}
				double position = positions[i];
				if (!(last - position < requiredWidth))
				{
					// Going right to left, the block ends one margin before the right bound, so
					// its left x is that bound minus width and margin.
					xoffset = last - extent.Width - margin;
					return true;
				}
				last = position;
			}
			if (last - endX >= requiredWidth)
			{
				xoffset = last - extent.Width - margin;
				return true;
			}
		}
		return false;
	}

	private static bool HasReversedAssociatedEdge(Algorithms.Node candNode, Layout.Hierarchic.ILayoutDataProvider provider)
	{
		Algorithms.Edge associatedEdge = provider.GetNodeData(candNode).AssociatedEdge;
		return associatedEdge != null && provider.GetEdgeData(associatedEdge).Reversed;
	}

	private bool IsPlacementAllowed(sbyte sides)
	{
		return (GetPlacementSides() & sides) != 0;
	}

	public virtual double Width
	{
		get { return extent.Width; }
	}

	public virtual double Above
	{
		get { return extent.Above; }
	}

	public virtual double Below
	{
		get { return extent.Below; }
	}

	/// <summary>
	/// Places the labels relative to the given y-coordinate of the edge segment.
	/// </summary>
	/// <param name="y">the y-coordinate of the edge segment</param>
	public virtual void SetPosition(double y)
	{
		// The segment's y lies at extent.Above inside the block, so the block's top sits that far
		// above y.
		ypoffset = y - extent.Above;
		UpdateNodeLabelLocation();
	}

	/// <summary>
	/// Moves every label to its location relative to the current offsets.
	/// </summary>
	private void UpdateNodeLabelLocation()
	{
		EdgeLabelOrientationSupport peer = EdgeLabelPlacer.GetOrientationSupport(layoutGraph);

		IToggleable cursor = labels.GetCursor();
		// The loop never advances the cursor itself; progress depends on what IsEnabled and
		// GetValue do.
		while (cursor.IsEnabled())
		{
			LabelLayoutData labelLayoutData = (LabelLayoutData) cursor.GetValue();
			YPoint point = (YPoint) relativeLocations[labelLayoutData];
			// relativeLocations must hold every label, which CreateExtent ensures. xoffset stays 0
			// until TryPlaceInGaps succeeds.
			labelLayoutData.SetLocation(xoffset + point.X, ypoffset + point.Y);
			if (peer != null)
			{
				peer.PostProcessLabel(layoutGraph, labelLayoutData);
			}
		}
	}


	/// <summary>
	/// Computes the relative location of every label and the extent of the whole label block.
	/// </summary>
	private LabelExtent CreateExtent(bool reversed, bool leftToRight, Algorithms.Edge edge, Layout.Hierarchic.ILayoutDataProvider provider)
	{
		// The direction flips when the edge is reversed, so left and right of the edge map to
		// above and below consistently.
		Direction dir = (reversed == leftToRight) ? Direction.Left : Direction.Right;
		EdgeLabelOrientationSupport peer = EdgeLabelPlacer.GetOrientationSupport(layoutGraph);

		double above = 0.0;
		double below = 0.0;
		IToggleable cursor = labels.GetCursor();
		while (cursor.IsEnabled())
		{
			LabelLayoutData labelLayoutData = (LabelLayoutData) cursor.GetValue();
			if (peer != null)
			{
				peer.PreProcessLabel(layoutGraph, labelLayoutData, dir);
				// Pre-processing can change the descriptor, so it is read again below after this
				// step.
				EdgeLabelPlacer.AddEdgeThicknessOffset(labelLayoutData.PreferredPlacementDescriptor, edge, provider);
			}
			PreferredPlacementDescriptor preferredPlacementDescriptor = labelLayoutData.PreferredPlacementDescriptor;
			if (preferredPlacementDescriptor.IsOnEdge)
			{
				double halfHeight = labelLayoutData.Height / 2.0;
				above = System.Math.Max(above, halfHeight);
				below = System.Math.Max(below, halfHeight);
			}
			else if (preferredPlacementDescriptor.IsLeftOfEdge ^ Direction.Left.Equals(dir))
			{
				// Labels on one side of the edge stack above the segment, and the others below.
				// above and below take the tallest label plus its distance.
				above = System.Math.Max(above, labelLayoutData.Height + GetDistance(labelLayoutData));
			}
			else
			{
				below = System.Math.Max(below, labelLayoutData.Height + GetDistance(labelLayoutData));
			}
		}
		ObjectArrayList onEdgeLabels = new ObjectArrayList(labels.Count);
		double upperX = 0.0;
		double lowerX = 0.0;
		IToggleable labelCursor = labels.GetCursor();
		while (labelCursor.IsEnabled())
		{
			LabelLayoutData labelLayoutData = (LabelLayoutData) labelCursor.GetValue();
			PreferredPlacementDescriptor preferredPlacementDescriptor = labelLayoutData.PreferredPlacementDescriptor;
			if (preferredPlacementDescriptor.IsOnEdge)
			{
				onEdgeLabels.Add(labelLayoutData);
			}
			else if (preferredPlacementDescriptor.IsLeftOfEdge ^ Direction.Left.Equals(dir))
			{
				// Spacing is only added between labels. A zero-width first label adds none after
				// it either.
				if (upperX > 0.0)
				{
					upperX += labelSpacing;
				}
				// Upper labels sit on top of the line at y = above minus their distance, so their
				// bottom edge keeps DistanceToEdge to the segment.
				relativeLocations[labelLayoutData] = new YPoint(upperX, above - labelLayoutData.Height - GetDistance(labelLayoutData));
				upperX += labelLayoutData.Width;
			}
			else
			{
				if (lowerX > 0.0)
				{
					lowerX += labelSpacing;
				}
				relativeLocations[labelLayoutData] = new YPoint(lowerX, above + GetDistance(labelLayoutData));
				lowerX += labelLayoutData.Width;
			}
		}
		// On-edge labels are laid out after both side rows, to the right of the wider row, centred
		// on the segment line.
		double width = System.Math.Max(upperX, lowerX);
		for (int i = 0; i < onEdgeLabels.Count; i++)
		{
			if (width > 0.0)
			{
				width += labelSpacing;
			}
			LabelLayoutData labelLayoutData = (LabelLayoutData) onEdgeLabels[i];
			relativeLocations[labelLayoutData] = new YPoint(width, above - labelLayoutData.Height / 2.0);
			width += labelLayoutData.Width;
		}
		// The constructor order is (width, below, above).
		return new LabelExtent(width, below, above);
	}

	private static double GetDistance(LabelLayoutData labelLayoutData)
	{
		PreferredPlacementDescriptor preferredPlacementDescriptor = labelLayoutData.PreferredPlacementDescriptor;
		if (!preferredPlacementDescriptor.IsLeftOfEdge && !preferredPlacementDescriptor.IsRightOfEdge)
		{
			return 0.0;
		}
		// Negative distances are clamped to 0. Labels that are neither left nor right of the edge
		// get no distance.
		return System.Math.Max(0.0, preferredPlacementDescriptor.DistanceToEdge);
	}

	private bool HasAngleRelativeToEdgeFlow()
	{
		IToggleable cursor = labels.GetCursor();
		while (cursor.IsEnabled())
		{
			if (((LabelLayoutData) cursor.GetValue()).PreferredPlacementDescriptor.IsAngleRelativeToEdgeFlow)
			{
				return true;
			}
		}
		return false;
	}

	private sbyte GetPlacementSides()
	{
		bool flag = true;
		bool flag2 = true;
		IToggleable cursor = labels.GetCursor();
		// The loop stops early once both flags clear, since the result can no longer change. An
		// empty list yields BothSides.
		while (cursor.IsEnabled() && (flag || flag2))
		{
			LabelLayoutData labelLayoutData = (LabelLayoutData) cursor.GetValue();
			LabelPlacements placeAlongEdge = labelLayoutData.PreferredPlacementDescriptor.PlaceAlongEdge;
			if ((placeAlongEdge & LabelPlacements.AtSource) == 0)
			{
				flag = false;
			}
			if ((placeAlongEdge & LabelPlacements.AtTarget) == 0)
			{
				flag2 = false;
			}
		}
		if (flag && flag2)
		{
			return BothSides;
		}
		if (flag)
		{
			return SourceSide;
		}
		if (flag2)
		{
			return TargetSide;
		}
		// NoSide (4) shares no bit with SourceSide (1) or TargetSide (2), so IsPlacementAllowed
		// rejects it.
		return NoSide;
	}

	/// <summary>
	/// The size of a label block: its width and the parts above and below the edge segment.
	/// </summary>
	private class LabelExtent 
	{
		private readonly double width;
		private readonly double height;
		private readonly double above;
		private readonly double below;

		internal LabelExtent(double width, double below, double above)
		{
			this.width = width;
			this.below = below;
			this.above = above;
			height = above + below;
		}

		public virtual double Above
		{
			get { return above; }
		}

		public virtual double Below
		{
			get { return below; }
		}

		public virtual double Height
		{
			get { return height; }
		}

		public virtual double Width
		{
			get { return width; }
		}
	}

}
