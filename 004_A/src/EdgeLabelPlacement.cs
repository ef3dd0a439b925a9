/*
 * Computes where the labels at one end of an edge sit around the node at that end, stacking them
 * as a single box. The labels are sorted into on-edge, first-side and second-side lists by
 * LabelSideLists, using each label's preferred placement, its mirrored flag, the end's direction
 * and any flip request. PlacementSelector picks a column or row StackLayout from the placement
 * mode and arranges it lazily, so box sizes and label positions come from the same cached
 * arrangement until a label, side or direction change calls Reset. PlaceLabels then writes each
 * label's location from the chosen layout, relative to the node center.
 */
using System;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout;
using zaldaNia.Layout.Hierarchic;

internal class EdgeLabelPlacement
{
	/// <summary>
	/// SelectLayout maps Auto and Centered to the column layout, Right to the first row layout, and
	/// Left or any other value to the second row layout.
	/// </summary>
	internal const sbyte PlacementAuto = 0;
	internal const sbyte PlacementLeft = 1;
	internal const sbyte PlacementCentered = 2;
	internal const sbyte PlacementRight = 3;
	/// <summary>
	/// Spacing that the stack arrangements leave between neighbouring labels; each arrangement
	/// takes one gap back off its total length so no trailing gap remains.
	/// </summary>
	private const double LabelGap = 3.0;

	private static readonly Insets padding = new Insets(0.0, 0.0, 0.0, 0.0);

	private double offsetX;

	private double offsetY;

	private LabelSideLists sideLists;

	private readonly LayoutGraph graph;

	private readonly Node node;

	private readonly Edge edge;

	/// <summary>
	/// Offset of the last location passed to LabelOffset(YPoint), measured from the owner node's
	/// center.
	/// </summary>
	private YPoint labelOffset;

	/// <summary>
	/// Defaults to 0, which is PlacementAuto, so a new group uses the column layout.
	/// </summary>
	private sbyte placementMode;

	private Direction direction;

	private readonly EdgeLabelOrientationSupport orientationSupport;

	private PlacementSelector selector;

	private bool registered;

	/// <summary>
	/// Once set, LabelSideLists.AddLabel sorts side labels by left or right alone whenever the
	/// direction isn't vertical, ignoring isUpward.
	/// </summary>
	private bool flipRequested;

	private readonly bool isSource;

	/// <summary>
	/// Per-label mirrored flag, read again when labels are re-sorted or re-preprocessed after a
	/// direction change.
	/// </summary>
	private readonly IDataMap mirroredLabels;

	private bool placementPending = true;

	internal EdgeLabelPlacement(LabelLayoutData firstLabel, Node ownerNode, Edge ownerEdge, LayoutGraph layoutGraph, ILayoutDataProvider dataProvider, bool source)
	{
		graph = layoutGraph;
		edge = ownerEdge;
		node = ownerNode;
		isSource = source;
		orientationSupport = EdgeLabelPlacer.GetOrientationSupport(layoutGraph);
		IEdgeData edgeData = dataProvider.GetEdgeData(ownerEdge);
		direction = GetInitialDirection(ownerEdge, edgeData, source);
		// The side lists are upward exactly when the initial direction is Up, which decides how
		// left and right labels map to the first and second sides.
		sideLists = new LabelSideLists(this, direction == Direction.Up);
		selector = new PlacementSelector(this, edgeData);
		mirroredLabels = Maps.CreateHashedDataMap();
		if (firstLabel != null)
		{
			AddLabel(firstLabel);
		}
	}

	/// <summary>
	/// Self-loop ends point Up only when their port constraint demands it: north for the source end
	/// and south for the target end. Any other edge end points Up only if the edge is reversed.
	/// </summary>
	private static Direction GetInitialDirection(Edge ownerEdge, IEdgeData edgeData, bool source)
	{
		if (ownerEdge.SelfLoop)
		{
			if (source)
			{
				if (edgeData.SourcePortConstraint != null && edgeData.SourcePortConstraint.AtNorth)
				{
					return Direction.Up;
				}
				return Direction.Down;
			}
			if (edgeData.TargetPortConstraint != null && edgeData.TargetPortConstraint.AtSouth)
			{
				return Direction.Up;
			}
			return Direction.Down;
		}
		if (!edgeData.Reversed)
		{
			return Direction.Down;
		}
		return Direction.Up;
	}

	public virtual bool IsUpward()
	{
		return sideLists.isUpward;
	}

	public virtual bool IsSource()
	{
		return isSource;
	}

	public virtual Edge OwnerEdge()
	{
		return edge;
	}

	public virtual Node OwnerNode()
	{
		return node;
	}

	/// <summary>
	/// Each box query goes through SelectLayout, so the first query after a Reset re-arranges the
	/// labels for the current placement mode.
	/// </summary>
	public virtual double BoxWidth()
	{
		return selector.SelectLayout().GetBounds().Width;
	}

	public virtual double BoxExtentStart()
	{
		return selector.SelectLayout().ExtentStart();
	}

	public virtual double BoxExtentEnd()
	{
		return selector.SelectLayout().ExtentEnd();
	}

	public virtual double BoxHeight()
	{
		return selector.SelectLayout().GetBounds().Height;
	}

	public virtual sbyte PlacementMode()
	{
		return placementMode;
	}

	public virtual void PlacementMode(sbyte mode)
	{
		placementMode = mode;
	}

	public virtual double OffsetX()
	{
		return offsetX;
	}

	public virtual double OffsetY()
	{
		return offsetY;
	}

	public virtual int LabelCount()
	{
		return sideLists.LabelCount();
	}

	public virtual IToggleable LabelCursor()
	{
		return sideLists.CreateCursor();
	}

	public virtual void AddLabel(LabelLayoutData label)
	{
		AddLabel(label, false);
	}

	/// <summary>
	/// The mirrored flag is stored first because both the preprocessing direction and the side
	/// sorting in LabelSideLists.AddLabel depend on it. Reset drops any cached arrangement that
	/// lacks the new label.
	/// </summary>
	public virtual void AddLabel(LabelLayoutData label, bool mirrored)
	{
		mirroredLabels.SetBool(label, mirrored);
		orientationSupport.PreProcessLabel(graph, label, mirrored ? direction.Mirror : direction);
		selector.Reset();
		sideLists.AddLabel(label);
	}

	/// <summary>
	/// Rebuilds the side lists with the opposite upward flag and re-adds the labels in their
	/// original order, so labels switch sides but keep their stacking order.
	/// </summary>
	private void FlipSides()
	{
		YList labels = sideLists.allLabels;
		sideLists = new LabelSideLists(this, !sideLists.isUpward);
		for (ListCell cell = labels.FirstCell; cell != null; cell = cell.Succ())
		{
			LabelLayoutData label = (LabelLayoutData)cell.Info;
			sideLists.AddLabel(label);
		}
		selector.Reset();
	}

	/// <summary>
	/// Layout positions are relative to the box's top-left corner. Example: x=100, y=50, position
	/// (0,5) and node center (80,40) give the location (20,15).
	/// </summary>
	public virtual void PlaceLabels(double x, double y)
	{
		offsetX = x;
		offsetY = y;
		StackLayout layout = selector.SelectLayout();
		YPoint center = graph.GetCenter(node);
		IToggleable cursor = sideLists.CreateCursor();
		while (cursor.IsEnabled())
		{
			LabelLayoutData label = (LabelLayoutData)cursor.GetValue();
			YPoint position = layout.GetPosition(label);
			label.SetLocation(x + position.X - center.X, y + position.Y - center.Y);
		}
	}

	public virtual YPoint LabelOffset()
	{
		return labelOffset;
	}

	public virtual void LabelOffset(YPoint location)
	{
		YPoint center = graph.GetCenter(node);
		labelOffset = new YPoint(location.X - center.X, location.Y - center.Y);
	}

	/// <summary>
	/// Only labels placed left or right of the edge keep a gap to it. A negative DistanceToEdge is
	/// clamped to 0, and on-edge labels get 0.
	/// </summary>
	internal static double GetDistanceToEdge(LabelLayoutData label)
	{
		PreferredPlacementDescriptor preferredPlacementDescriptor = label.PreferredPlacementDescriptor;
		if (!preferredPlacementDescriptor.IsLeftOfEdge && !preferredPlacementDescriptor.IsRightOfEdge)
		{
			return 0.0;
		}
		return Math.Max(0.0, preferredPlacementDescriptor.DistanceToEdge);
	}

	public virtual void RegisterWith(EdgeLabelPlacer placer)
	{
		placer.RegisterNodeLabelGroup(OwnerNode(), this);
		registered = true;
	}

	/// <summary>
	/// Reports only whether RegisterWith has run, not whether PlaceLabels has set any locations.
	/// </summary>
	public virtual bool IsPlaced()
	{
		return registered;
	}

	/// <summary>
	/// Labels are post-processed while the old direction is still stored, then preprocessed for the
	/// new one. The side lists are then rebuilt with the same upward flag, because sorting reads
	/// the new direction when a flip has been requested.
	/// </summary>
	public virtual void ChangeDirection(Direction newDirection)
	{
		PostProcessLabels();
		direction = newDirection;
		IToggleable cursor = sideLists.CreateCursor();
		while (cursor.IsEnabled())
		{
			LabelLayoutData label = (LabelLayoutData)cursor.GetValue();
			bool mirrored = mirroredLabels.GetBool(label);
			orientationSupport.PreProcessLabel(graph, label, mirrored ? newDirection.Mirror : newDirection);
		}
		YList labels = sideLists.allLabels;
		sideLists = new LabelSideLists(this, sideLists.isUpward);
		for (ListCell cell = labels.FirstCell; cell != null; cell = cell.Succ())
		{
			LabelLayoutData label2 = (LabelLayoutData)cell.Info;
			sideLists.AddLabel(label2);
		}
		selector.Reset();
	}

	public virtual void PostProcessLabels()
	{
		IToggleable cursor = sideLists.CreateCursor();
		while (cursor.IsEnabled())
		{
			orientationSupport.PostProcessLabel(graph, (LabelLayoutData)cursor.GetValue());
		}
	}

	/// <summary>
	/// The flag always affects labels added later. Passing true also re-sorts the existing labels
	/// at once through FlipSides.
	/// </summary>
	public virtual void RequestFlip(bool flipNow)
	{
		flipRequested = true;
		if (flipNow)
		{
			FlipSides();
		}
	}

	/// <summary>
	/// Clears the pending flag after every label in the group has been handed over for fallback
	/// placement.
	/// </summary>
	public virtual void MarkPortLabelsForFallback()
	{
		IToggleable cursor = sideLists.CreateCursor();
		while (cursor.IsEnabled())
		{
			LabelLayoutData label = (LabelLayoutData)cursor.GetValue();
			orientationSupport.MarkPortLabelForFallbackPlacement(label);
		}
		placementPending = false;
	}

	public virtual bool IsPlacementPending()
	{
		return placementPending;
	}

	/// <summary>
	/// Caches the three arrangements and re-arranges one only when it is first requested after
	/// construction or Reset.
	/// </summary>
	private class PlacementSelector
	{
		private StackLayout columnLayout;

		private StackLayout firstRowLayout;

		private StackLayout secondRowLayout;

		private bool columnArranged;

		private bool firstRowArranged;

		private bool secondRowArranged;

		private readonly EdgeLabelPlacement owner;

		public PlacementSelector(EdgeLabelPlacement placement, IEdgeData edgeData)
		{
			owner = placement;
			double thickness = edgeData.Thickness;
			columnLayout = new ColumnStackLayout(thickness);
			// Both row layouts receive the end's source flag; the first/second flag then decides
			// whether they swap which side goes above.
			firstRowLayout = new RowStackLayout(thickness, true, owner.IsSource());
			secondRowLayout = new RowStackLayout(thickness, false, owner.isSource);
		}

		public virtual StackLayout SelectLayout()
		{
			if (owner.placementMode != 0 && owner.placementMode != 2)
			{
				if (owner.placementMode == 3)
				{
					if (!firstRowArranged)
					{
						firstRowLayout.Arrange(owner.sideLists);
						firstRowArranged = true;
					}
					return firstRowLayout;
				}
				if (!secondRowArranged)
				{
					secondRowLayout.Arrange(owner.sideLists);
					secondRowArranged = true;
				}
				return secondRowLayout;
			}
			if (!columnArranged)
			{
				columnLayout.Arrange(owner.sideLists);
				columnArranged = true;
			}
			return columnLayout;
		}

		public virtual void Reset()
		{
			columnArranged = false;
			firstRowArranged = false;
			secondRowArranged = false;
		}
	}

	/// <summary>
	/// The arrangements work in a frame whose origin is the edge's center line, then shift every
	/// position so the bounds start at (0,0). extentStart and extentEnd record how far the box
	/// reaches before and after that center line.
	/// </summary>
	private abstract class StackLayout
	{
		protected YRectangle bounds;

		protected IDataMap positions;

		protected double extentStart;

		protected double extentEnd;

		protected double thickness;

		internal abstract void Arrange(LabelSideLists lists);

		public StackLayout(double edgeThickness)
		{
			positions = Maps.CreateHashedDataMap();
			thickness = edgeThickness;
		}

		public virtual YDimension GetBounds()
		{
			return bounds;
		}

		public virtual YPoint GetPosition(LabelLayoutData label)
		{
			return (YPoint)positions.Get(label);
		}

		public virtual double ExtentStart()
		{
			return extentStart;
		}

		public virtual double ExtentEnd()
		{
			return extentEnd;
		}
	}

	private class RowStackLayout : StackLayout
	{
		private readonly bool isFirst;

		private readonly bool isSource;

		public RowStackLayout(double edgeThickness, bool first, bool source)
			: base(edgeThickness)
		{
			isFirst = first;
			isSource = source;
		}

		/// <summary>
		/// The row is swapped exactly when its first/second flag differs from the source flag, so
		/// the first row of a source end isn't swapped but the first row of a target end is.
		/// </summary>
		private bool IsSwapped()
		{
			return !(isFirst == isSource);
		}

		/// <summary>
		/// On-edge labels are centered on the line and laid left to right. Below labels continue
		/// after them, while above labels start at the same x, so the two sides overlap in x.
		/// Example: thickness 2, on-edge 10x4, below 5x6, above 5x4 with distance 2 give below
		/// (13,1), above (13,-7), width 18, bounds y -7, height 14.
		/// </summary>
		internal override void Arrange(LabelSideLists lists)
		{
			double halfThickness = thickness * 0.5;
			double minY = 0.0 - halfThickness;
			double maxY = halfThickness;
			double x = 0.0;
			double center = 0.0;
			ICursor cursor = lists.OnEdgeLabels().Cursor();
			while (cursor.Ok)
			{
				LabelLayoutData label = (LabelLayoutData)cursor.Current;
				double y = center - label.Height * 0.5;
				YPoint position = new YPoint(x, y);
				minY = Math.Min(minY, y);
				maxY = Math.Max(maxY, y + label.Height);
				positions.Set(label, position);
				x += label.Width + 3.0;
				cursor.Next();
			}
			YList aboveLabels = ((!IsSwapped()) ? lists.SecondSideLabels() : lists.FirstSideLabels());
			YList belowLabels = ((!IsSwapped()) ? lists.FirstSideLabels() : lists.SecondSideLabels());
			double aboveX = x;
			ICursor belowCursor = belowLabels.Cursor();
			while (belowCursor.Ok)
			{
				LabelLayoutData belowLabel = (LabelLayoutData)belowCursor.Current;
				// Below labels start under half the edge thickness plus their own distance to the
				// edge.
				double belowY = center + EdgeLabelPlacement.GetDistanceToEdge(belowLabel) + halfThickness;
				YPoint belowPosition = new YPoint(x, belowY);
				maxY = Math.Max(maxY, belowY + belowLabel.Height);
				positions.Set(belowLabel, belowPosition);
				x += belowLabel.Width + 3.0;
				belowCursor.Next();
			}
			ICursor aboveCursor = aboveLabels.Cursor();
			while (aboveCursor.Ok)
			{
				LabelLayoutData aboveLabel = (LabelLayoutData)aboveCursor.Current;
				double aboveY = center - aboveLabel.Height - EdgeLabelPlacement.GetDistanceToEdge(aboveLabel) - halfThickness;
				YPoint abovePosition = new YPoint(aboveX, aboveY);
				minY = Math.Min(minY, aboveY);
				positions.Set(aboveLabel, abovePosition);
				aboveX += aboveLabel.Width + 3.0;
				aboveCursor.Next();
			}
			// The larger of the two side run lengths sets the width, minus the trailing gap.
			double width = Math.Max(x, aboveX) - 3.0 + EdgeLabelPlacement.padding.right;
			bounds = new YRectangle(0.0 - EdgeLabelPlacement.padding.left, minY - EdgeLabelPlacement.padding.Top, width, maxY - minY + EdgeLabelPlacement.padding.Top + EdgeLabelPlacement.padding.bottom);
			// In the row example, bounds y -7 and height 14 give extentStart 7 and extentEnd 7.
			extentStart = Math.Abs(bounds.Y);
			extentEnd = bounds.Y + bounds.Height;
			double originX = bounds.X;
			double originY = bounds.Y;
			// Shifting by the bounds origin moves, for example, the on-edge label from (0,-2) to
			// (0,5).
			IToggleable allCursor = lists.CreateCursor();
			while (allCursor.IsEnabled())
			{
				LabelLayoutData anyLabel = (LabelLayoutData)allCursor.GetValue();
				YPoint oldPosition = (YPoint)positions.Get(anyLabel);
				YPoint newPosition = new YPoint(oldPosition.X - originX, oldPosition.Y - originY);
				positions.Set(anyLabel, newPosition);
			}
		}
	}

	private class ColumnStackLayout : StackLayout
	{
		public ColumnStackLayout(double edgeThickness)
			: base(edgeThickness)
		{
		}

		/// <summary>
		/// This mirrors the row arrangement with the axes swapped. On-edge labels are centered on
		/// the line and stacked downward; second-side labels continue below them to the left, while
		/// first-side labels start at the same y on the right.
		/// </summary>
		internal override void Arrange(LabelSideLists lists)
		{
			double halfThickness = thickness * 0.5;
			double minX = 0.0 - halfThickness;
			double maxX = halfThickness;
			double y = 0.0;
			double center = 0.0;
			ICursor cursor = lists.OnEdgeLabels().Cursor();
			while (cursor.Ok)
			{
				LabelLayoutData label = (LabelLayoutData)cursor.Current;
				double x = center - label.Width * 0.5;
				YPoint position = new YPoint(x, y);
				minX = Math.Min(minX, x);
				maxX = Math.Max(maxX, x + label.Width);
				positions.Set(label, position);
				y += label.Height + 3.0;
				cursor.Next();
			}
			// Right labels start where the on-edge stack ends, so they run alongside the left
			// labels rather than below them.
			double rightY = y;
			ICursor leftCursor = lists.SecondSideLabels().Cursor();
			while (leftCursor.Ok)
			{
				LabelLayoutData leftLabel = (LabelLayoutData)leftCursor.Current;
				double leftX = center - leftLabel.Width - EdgeLabelPlacement.GetDistanceToEdge(leftLabel) - halfThickness;
				YPoint leftPosition = new YPoint(leftX, y);
				minX = Math.Min(minX, leftX);
				positions.Set(leftLabel, leftPosition);
				y += leftLabel.Height + 3.0;
				leftCursor.Next();
			}
			ICursor rightCursor = lists.FirstSideLabels().Cursor();
			while (rightCursor.Ok)
			{
				LabelLayoutData rightLabel = (LabelLayoutData)rightCursor.Current;
				double rightX = center + EdgeLabelPlacement.GetDistanceToEdge(rightLabel) + halfThickness;
				YPoint rightPosition = new YPoint(rightX, rightY);
				maxX = Math.Max(maxX, rightX + rightLabel.Width);
				positions.Set(rightLabel, rightPosition);
				rightY += rightLabel.Height + 3.0;
				rightCursor.Next();
			}
			// The taller of the two side stacks sets the height, minus the trailing gap.
			double height = Math.Max(y, rightY) - 3.0 + EdgeLabelPlacement.padding.bottom;
			bounds = new YRectangle(minX - EdgeLabelPlacement.padding.left, 0.0 - EdgeLabelPlacement.padding.Top, maxX - minX + EdgeLabelPlacement.padding.left + EdgeLabelPlacement.padding.right, height);
			extentStart = Math.Abs(bounds.X);
			extentEnd = bounds.X + bounds.Width;
			double originX = bounds.X;
			double originY = bounds.Y;
			IToggleable allCursor = lists.CreateCursor();
			while (allCursor.IsEnabled())
			{
				LabelLayoutData anyLabel = (LabelLayoutData)allCursor.GetValue();
				YPoint oldPosition = (YPoint)positions.Get(anyLabel);
				YPoint newPosition = new YPoint(oldPosition.X - originX, oldPosition.Y - originY);
				positions.Set(anyLabel, newPosition);
			}
		}
	}

	/// <summary>
	/// Keeps every label in allLabels in insertion order and also in exactly one of the on-edge,
	/// first-side or second-side lists. Because this is rebuilt wholesale on flips and direction
	/// changes, its upward flag is fixed.
	/// </summary>
	private class LabelSideLists
	{
		internal readonly bool isUpward;

		private readonly YList onEdgeLabels;

		private readonly YList firstSideLabels;

		private readonly YList secondSideLabels;

		internal readonly YList allLabels;

		private readonly EdgeLabelPlacement owner;

		internal LabelSideLists(EdgeLabelPlacement placement, bool upward)
		{
			owner = placement;
			isUpward = upward;
			onEdgeLabels = new YList();
			firstSideLabels = new YList();
			secondSideLabels = new YList();
			allLabels = new YList();
		}

		public virtual YList OnEdgeLabels()
		{
			return onEdgeLabels;
		}

		public virtual YList FirstSideLabels()
		{
			return firstSideLabels;
		}

		public virtual YList SecondSideLabels()
		{
			return secondSideLabels;
		}

		public virtual IToggleable CreateCursor()
		{
			return allLabels.GetForwardIterator();
		}

		public virtual void AddLabel(LabelLayoutData label)
		{
			// Added before sorting, so LabelCount and the all-label cursors include on-edge labels
			// too.
			allLabels.Add(label);
			PreferredPlacementDescriptor preferredPlacementDescriptor = label.PreferredPlacementDescriptor;
			if (preferredPlacementDescriptor.IsOnEdge)
			{
				onEdgeLabels.Add(label);
				return;
			}
			bool mirrored = owner.mirroredLabels.GetBool(label);
			// With a flip requested on a non-vertical direction, left labels go to the first side.
			// Otherwise left XOR upward decides: a left label on a downward end, or a right label
			// on an upward end, goes to the first side. A mirrored label takes the other side in
			// every case.
			if (owner.flipRequested && !owner.direction.Vertical)
			{
				if (preferredPlacementDescriptor.IsLeftOfEdge)
				{
					(mirrored ? secondSideLabels : firstSideLabels).Add(label);
				}
				else
				{
					(mirrored ? firstSideLabels : secondSideLabels).Add(label);
				}
			}
			else if (preferredPlacementDescriptor.IsLeftOfEdge ^ isUpward)
			{
				(mirrored ? secondSideLabels : firstSideLabels).Add(label);
			}
			else
			{
				(mirrored ? firstSideLabels : secondSideLabels).Add(label);
			}
		}

		public virtual int LabelCount()
		{
			return allLabels.Count;
		}
	}
}
