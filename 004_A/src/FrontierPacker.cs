/*
 * Arranges interval labels in layers between a lower and an upper boundary. Callers register items
 * (directly or as groups), optional pairwise constraints and border lines. LayoutRows then sweeps
 * the padded intervals into components of overlapping items, ranks each component with
 * RankAssignments.Simplex on a graph of ordering edges, and rebuilds two frontiers from the
 * borders. The placement methods drop each row's items onto the bottom frontier or, with bounds
 * and spacings mirrored, onto the top frontier, which keeps its levels negated so one algorithm
 * serves both sides. Placing an item writes its footprint into that frontier and raises extent
 * when the item passes its maxBound. Registration must come before LayoutRows, placement needs the
 * rows and frontiers LayoutRows builds, and results are read afterwards through GetPosition and
 * the bound queries.
 */
using System;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;

internal class FrontierPacker
{
	/// <summary>
	/// Divisor that turns a rotated label's Size into its rise, the run of its slanted part along
	/// both axes; Size 20 gives about 14.14 before the grid snapper rounds it.
	/// </summary>
	private static readonly double Sqrt2 = Math.Sqrt(2.0);

	/// <summary>
	/// Level of the bottom frontier wherever no bottom border value applies; the default
	/// double.MinValue means no lower limit.
	/// </summary>
	private double lowerBound = double.MinValue;
	/// <summary>
	/// Used negated as the top frontier's level where no top border applies, because the top
	/// frontier stores its levels negated so downward placement can reuse the upward algorithm.
	/// </summary>
	private double upperLimit = double.MaxValue;
	/// <summary>
	/// Spacing given to items added through AddLabel, AddLabelRotated and AddGroupItem; the other
	/// Add methods take their spacing from the caller.
	/// </summary>
	private double defaultHorizontalSpacing = 10;
	private bool hideSmallLabels = true;
	/// <summary>
	/// Horizontal slack used at the end of PlaceStraight: a neighbouring segment that starts within
	/// this distance of an item's end and has the other side flag still pushes the item up.
	/// </summary>
	private double neighborTolerance = 1;
	/// <summary>
	/// Minimum span an item needs to be placed while hideSmallLabels is set; PlaceLabel shows how
	/// free and fixed items add their size to the span.
	/// </summary>
	private double smallLabelThreshold = 0.1;
	/// <summary>
	/// Components with more items than this get no conflict graph, so LayoutRows skips the
	/// independent-set offsets for them.
	/// </summary>
	private int maxComponentSize = 20;
	/// <summary>
	/// Iteration budget handed to RankAssignments.Simplex for each component.
	/// </summary>
	private long rankIterationLimit = 100;
	/// <summary>
	/// Once a component's conflict graph holds more edges than this, LayoutRows drops it.
	/// </summary>
	private int maxEdgeCount = 100;
	/// <summary>
	/// Cap on ordering edges per component; constraint edges count toward it, and pair comparisons
	/// stop adding edges once it is reached.
	/// </summary>
	private int maxCandidateEdges = 500;
	/// <summary>
	/// Map from an item's key to its LabelItem; group items are keyed by their member YList.
	/// itemList holds the same items in insertion order and is what LayoutRows sweeps.
	/// </summary>
	private IDictionary<object, object> items;
	private IList<object> itemList;
	/// <summary>
	/// Largest position produced by a placement; Reset sets it to -1 so HasPositiveExtent reports
	/// false until something lands above zero.
	/// </summary>
	private double maxPosition;

	private double defaultVerticalSpacing;

	/// <summary>
	/// Group key to the YList of its member LabelItems. groupLists keeps those lists in creation
	/// order for CreateGroupItems, and groupOfItem maps each member key back to its list so lookups
	/// can fall through to the merged group item.
	/// </summary>
	private IDictionary<object, object> groups;

	private IList<object> groupLists;

	private IDictionary<object, object> groupOfItem;

	/// <summary>
	/// Keys of items added directly and, once CreateGroupItems has run, of the group members;
	/// IsPlaced reads it.
	/// </summary>
	private IObjectSet placedKeys;

	/// <summary>
	/// Optional border lines that BuildFrontiers turns into the top and bottom frontiers; without
	/// one the matching frontier is flat at upperLimit or lowerBound.
	/// </summary>
	private BorderLine topBorder;

	private BorderLine bottomBorder;

	/// <summary>
	/// Returned by GetPosition for an item whose Position is NaN, as with hidden small items or
	/// items never placed.
	/// </summary>
	private double fallbackValue;

	/// <summary>
	/// Largest amount by which a placed item's position passed its maxBound, also raised by the
	/// frontier gap checks in PlaceScaled and CompactSymmetrically; SolveOptimalScale resets it
	/// before each retry.
	/// </summary>
	private double extent;

	/// <summary>
	/// Gap put on each frontier segment built from the borders, so placed items keep at least this
	/// distance from a border.
	/// </summary>
	private double padding;

	/// <summary>
	/// Each entry is object[]{first key, second key, weight}; LayoutRows turns entries with
	/// positive weight into top-priority ordering edges.
	/// </summary>
	private ObjectArrayList constraints;

	/// <summary>
	/// One LabelItem[] per component found by LayoutRows, sorted by Position; null after Reset
	/// until LayoutRows runs again.
	/// </summary>
	private IList<object> rows;

	/// <summary>
	/// Skyline of what hangs from the top border, in negated coordinates: a level L here is the
	/// real height -L. Items placed here have their bounds and spacings mirrored for the call.
	/// </summary>
	private YList topFrontier;

	/// <summary>
	/// Skyline of what rests on the bottom border, in real coordinates; upward placements raise it.
	/// </summary>
	private YList bottomFrontier;

	/// <summary>
	/// Span of all item intervals, computed by LayoutRows and used by BuildFrontiers to extend the
	/// frontiers past borders that begin late or end early.
	/// </summary>
	private double minStart;

	private double maxEnd;
	/// <summary>
	/// Tolerance for the improvement test in SolveOptimalScale and for the reach tests of the
	/// rotated placements.
	/// </summary>
	private const double Epsilon = 0.001;

	/// <summary>
	/// Orders items by the Position that LayoutRows derived from ranks; the same reference compares
	/// equal without reading positions.
	/// </summary>
	private sealed class PositionComparer : IComparer<object>
	{
		public int Compare(object edge1, object edge2)
		{
			if (edge1 == edge2)
			{
				return 0;
			}
			LabelItem first = (LabelItem)edge1;
			LabelItem second = (LabelItem)edge2;
			return Comparers.Compare(first.Position, second.Position);
		}
	}
	/// <summary>
	/// Orders sweep events by position alone, so a start and an end at the same coordinate keep
	/// whatever order the sort leaves them in, and that order decides whether two touching
	/// intervals share a component.
	/// </summary>
	private sealed class EventComparer : IComparer<object>
	{
		public int Compare(object edge1, object edge2)
		{
			return Comparers.Compare(((SweepEvent)edge1).Position, ((SweepEvent)edge2).Position);
		}
	}
	/// <summary>
	/// One end of an item's padded interval in the LayoutRows sweep: the start moves left and the
	/// end right by MaxSpacing plus halfSize.
	/// </summary>
	private sealed class SweepEvent
	{
		internal LabelItem Label;

		internal double Position;

		internal bool IsStart;

		internal int Rank;
	}

	/// <summary>
	/// Opening or closing of a flattened segment's influence in Normalize; KindStart adds the
	/// segment to the active set and KindEnd removes it, and comparison uses position only.
	/// </summary>
	private class FrontierEvent : IComparable
	{
		internal const sbyte KindStart = 0;

		internal const sbyte KindEnd = 1;

		internal double Position;

		private sbyte kind;

		internal FrontierSegment Segment;

		internal FrontierEvent(double position, sbyte kind, FrontierSegment segment)
		{
			Position = position;
			this.kind = kind;
			Segment = segment;
		}

		internal virtual bool IsStart()
		{
			return kind == 0;
		}

		public virtual int CompareTo(object target)
		{
			FrontierEvent other = (FrontierEvent)target;
			if (Position < other.Position)
			{
				return -1;
			}
			if (Position > other.Position)
			{
				return +1;
			}
			return 0;
		}
	}

	/// <summary>
	/// Segments whose influence covers the current sweep position in Normalize.
	/// </summary>
	private class SegmentSet
	{
		private ObjectArrayList segments;

		internal SegmentSet()
		{
			segments = new ObjectArrayList();
		}

		internal virtual void AddSegment(FrontierSegment segment)
		{
			segments.Add(segment);
		}

		internal virtual void RemoveSegment(FrontierSegment segment)
		{
			segments.Remove(segment);
		}

		/// <summary>
		/// Builds the segment Normalize emits at a sweep position: the active segment with the
		/// highest top edge (level plus width, the first one on ties), with its gap widened so its
		/// top plus gap reaches the farthest top plus gap of any active segment. Example: A with
		/// level 10, width 2, gap 3 reaches 15, B with level 11, width 0, gap 6 reaches 17; A
		/// dominates and the result gets gap 17 - 12 = 5. An empty set yields null.
		/// </summary>
		internal virtual FrontierSegment GetDominantSegment(double position)
		{
			double maxExtent = double.MinValue;
			FrontierSegment dominant = null;
			double maxTop = double.MinValue;
			IToggleable iterator = segments.AsObjectCollection();
			while (iterator.IsEnabled())
			{
				FrontierSegment segment = (FrontierSegment)iterator.GetValue();
				double top = segment.level + segment.width;
				if (dominant == null || top > maxTop)
				{
					dominant = segment;
					maxTop = top;
				}
				maxExtent = Math.Max(maxExtent, top + segment.gap);
			}
			if (dominant == null)
			{
				return null;
			}
			double gap = maxExtent - maxTop;
			return new FrontierSegment(position, dominant.level, dominant.slope, dominant.width, gap, dominant.trailing, dominant.IsUpper);
		}
	}

	/// <summary>
	/// A sloped frontier segment met during a rotated placement, paired with the position where the
	/// next segment begins; ComputeRangeShift uses it to lift the new shape off that slope.
	/// </summary>
	private class RangeEntry
	{
		private readonly FrontierSegment segment;

		private readonly double endPosition;

		internal RangeEntry(FrontierSegment segment, double endPosition)
		{
			this.segment = segment;
			this.endPosition = endPosition;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual FrontierSegment Segment()
		{
			return segment;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual double EndPosition()
		{
			return endPosition;
		}

		/// <summary>
		/// Inclusive on both ends, so a key position equal to the segment start or the recorded end
		/// counts as covered.
		/// </summary>
		public virtual bool Covers(double position)
		{
			return segment.start <= position && endPosition >= position;
		}
	}

	/// <summary>
	/// One step of a frontier, valid from start up to the next segment's start: level is the base
	/// height (negated in the top frontier), slope its rise per unit of x, width the half-height
	/// clearance of the item that made it, gap the spacing others must keep, trailing an extra
	/// margin on top, and IsUpper the side flag that placement compares between neighbours. Only
	/// level is mutable, for ShiftPositions.
	/// </summary>
	private sealed class FrontierSegment
	{
		internal readonly bool IsUpper;
		internal readonly double start;
		internal double level;
		internal readonly double width;
		internal readonly double gap;
		internal readonly double trailing;
		internal readonly double slope;

		internal FrontierSegment(double start, double level) : this(start, level, 0, 0, true) {}

		internal FrontierSegment(double start, double level, double width, double gap) : this(start, level, width, gap, true) {}

		internal FrontierSegment(double start, double level, bool isUpper) : this(start, level, 0, 0, isUpper) {}

		internal FrontierSegment(double start, double level, double width, double gap, bool isUpper) : this(start, level, 0, width, gap, isUpper) {}

		internal FrontierSegment(double start, double level, double slope, double width, double gap, bool isUpper) : this(start, level, slope, width, gap, 0, isUpper) {}

		internal FrontierSegment(double start, double level, double slope, double width, double gap, double trailing, bool isUpper)
		{
			this.gap = gap;
			this.start = start;
			this.width = width;
			this.level = level;
			IsUpper = isUpper;
			this.slope = slope;
			this.trailing = trailing;
		}
	}

	/// <summary>
	/// Orders a row's items first by kind, free first and fixed last, then within a kind: a free
	/// item nested strictly inside another comes first, a fixed item containing another comes
	/// first, kind 1 puts the interval lying further left first and kind 2 the one further right.
	/// Remaining cases fall back to Start, then End.
	/// </summary>
	private class LabelComparer : IComparer<object>, Comparers.IOrderedComparer
	{
		public virtual int Compare(object edge1, object edge2)
		{
			LabelItem first = (LabelItem)edge1;
			LabelItem second = (LabelItem)edge2;
			sbyte firstKind = first.Kind();
			sbyte secondKind = second.Kind();
			if (firstKind != secondKind)
			{
				return Comparers.CompareInts(firstKind, secondKind);
			}
			switch (firstKind)
			{
				case 0:
					if (first.Start > second.Start && first.End < second.End)
					{
						return -1;
					}
					if (first.Start <= second.Start && first.End >= second.End)
					{
						return +1;
					}
					if (first.End < second.Start)
					{
						return -1;
					}
					if (first.End >= second.Start)
					{
						return +1;
					}
					break;
				case 1:
					if (first.Start < second.Start && first.End < second.End)
					{
						return -1;
					}
					if (first.Start >= second.Start && first.End >= second.End)
					{
						return +1;
					}
					if (first.Start == second.Start)
					{
						return first.End < second.End ? -1 : +1;
					}
					if (first.End == second.End)
					{
						return first.Start < second.Start ? -1 : +1;
					}
					if (first.Start < second.Start)
					{
						return +1;
					}
					else
					{
						return -1;
					}
				case 2:
					if (first.Start > second.Start && first.End > second.End)
					{
						return -1;
					}
					if (first.Start <= second.Start && first.End <= second.End)
					{
						return +1;
					}
					if (first.Start == second.Start)
					{
						return first.End > second.End ? -1 : +1;
					}
					if (first.End == second.End)
					{
						return first.Start > second.Start ? -1 : +1;
					}
					if (first.Start > second.Start)
					{
						return +1;
					}
					else
					{
						return -1;
					}
				case 3:
					if (first.Start < second.Start && first.End > second.End)
					{
						return -1;
					}
					if (first.Start > second.Start && first.End < second.End)
					{
						return +1;
					}
					if (first.End < second.Start)
					{
						return +1;
					}
					if (second.End < first.Start)
					{
						return -1;
					}
					break;
			}
			int result = Comparers.Compare(first.Start, second.Start);
			if (result == 0)
			{
				result = Comparers.Compare(first.End, second.End);
				if (result == 0)
				{
					result = Comparers.Compare(first.Start, second.Start);
					return -result;
				}
				return result;
			}
			return result;
		}
	}
	/// <summary>
	/// One item's interval with its spacings, bounds and computed position. The factory methods
	/// guarantee Start is at most End, kind records which ends were open, and Position stays NaN
	/// until LayoutRows ranks the item or a placement sets it.
	/// </summary>
	internal class LabelItem
	{
		public const sbyte KindFree = 0;

		public const sbyte KindAboveOnly = 2;

		public const sbyte KindBelowOnly = 1;

		public const sbyte KindFixed = 3;

		/// <summary>
		/// Limits that PlaceScaled compares bounds against; their values equal double.MinValue and
		/// double.MaxValue.
		/// </summary>
		internal double minLimit = -1.7976931348623157E+308;

		internal double maxLimit = 1.7976931348623157E+308;

		/// <summary>
		/// Rotated size; the constructor overwrites the 20 with its labelSize argument, while
		/// halfSize comes from the separate size argument.
		/// </summary>
		public double Size = 20;

		/// <summary>
		/// Position of this item within the component LayoutRows is building. It is left over from
		/// earlier components, so LayoutRows checks component[Index] == label before trusting it.
		/// </summary>
		internal int Index = -1;

		public readonly object Key;

		public readonly double Start;

		public readonly double End;

		public double Position;

		internal readonly double halfSize;

		/// <summary>
		/// True when the key is a group's member list with more than one member; CompareLabels
		/// weighs it against IsNodeOwned.
		/// </summary>
		internal readonly bool IsMultiGroup;

		internal readonly bool IsNodeOwned;

		internal double leftSpacing;

		internal double rightSpacing;

		internal double lowerSpacing;

		internal double upperSpacing;

		/// <summary>
		/// Larger of the two horizontal spacings, fixed at construction; PlaceScaled's temporary
		/// spacing changes do not update it, so sweeps and comparisons see the registered spacing.
		/// </summary>
		internal double MaxSpacing;

		public double minBound;

		public double maxBound;

		public sbyte kind;

		internal NodeLabelPlacer model;

		public readonly bool IsRotated;

		/// <summary>
		/// For rotated placements, the x where the item's plateau begins and ends; the factories
		/// start them at the ordered interval ends.
		/// </summary>
		public double LeftPosition;

		public double RightPosition;

		/// <summary>
		/// Stores the arguments as given; halfSize is half of size, MaxSpacing is computed once,
		/// and Position starts as NaN so an unplaced item reads as missing.
		/// </summary>
		internal LabelItem(object key, double size, double start, double end, sbyte kind, double minBound, double maxBound, double leftSpacing, double rightSpacing, double lowerSpacing, double upperSpacing, bool rotated, double labelSize, double leftPosition, double rightPosition)
		{
			IsMultiGroup = key is YList && ((YList)key).Count > 1;
			IsNodeOwned = key is GroupNodeInfo;
			MaxSpacing = Math.Max(leftSpacing, rightSpacing);
			this.leftSpacing = leftSpacing;
			this.rightSpacing = rightSpacing;
			this.lowerSpacing = lowerSpacing;
			this.upperSpacing = upperSpacing;
			this.minBound = minBound;
			this.maxBound = maxBound;
			halfSize = size * 0.5;
			Key = key;
			Position = double.NaN;
			this.kind = kind;
			Start = start;
			End = end;
			IsRotated = rotated;
			Size = labelSize;
			LeftPosition = leftPosition;
			RightPosition = rightPosition;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual sbyte Kind()
		{
			return kind;
		}

		internal static LabelItem CreateSimple(object key, double size, double start, bool startOpen, double end, bool endOpen, double leftSpacing, double rightSpacing)
		{
			return CreateWithBounds(key, size, start, startOpen, end, endOpen, double.MinValue, double.MaxValue, leftSpacing, rightSpacing);
		}

		internal static LabelItem CreateWithBounds(object key, double size, double start, bool startOpen, double end, bool endOpen, double minBound, double maxBound, double leftSpacing, double rightSpacing)
		{
			return CreateWithLimits(key, size, start, startOpen, end, endOpen, minBound, maxBound, leftSpacing, rightSpacing, false, 0.0);
		}

		internal static LabelItem CreateGrouped(object key, double size, double start, bool startOpen, double end, bool endOpen, double leftSpacing, double rightSpacing, bool rotated, double labelSize)
		{
			return CreateWithLimits(key, size, start, startOpen, end, endOpen, double.MinValue, double.MaxValue, leftSpacing, rightSpacing, rotated, labelSize);
		}

		internal static LabelItem CreateWithLimits(object key, double size, double start, bool startOpen, double end, bool endOpen, double minBound, double maxBound, double leftSpacing, double rightSpacing, bool rotated, double labelSize)
		{
			return CreateFull(key, size, start, startOpen, end, endOpen, minBound, maxBound, leftSpacing, rightSpacing, 0.0, 0.0, rotated, labelSize);
		}

		/// <summary>
		/// Orders the interval so Start is at most End, swapping the open flags along with the
		/// ends, and maps the flags to a kind: both open gives KindFree (0), only the start open
		/// KindAboveOnly (2), only the end open KindBelowOnly (1), neither KindFixed (3). Example:
		/// start 30 open and end 10 closed become Start 10 closed and End 30 open, so kind 1.
		/// </summary>
		internal static LabelItem CreateFull(object key, double size, double start, bool startOpen, double end, bool endOpen, double minBound, double maxBound, double leftSpacing, double rightSpacing, double lowerSpacing, double upperSpacing, bool rotated, double labelSize)
		{
			if (start > end)
			{
				return new LabelItem(key, size, end, start, endOpen ? (startOpen ? KindFree : KindAboveOnly) : (startOpen ? KindBelowOnly : KindFixed), minBound, maxBound, leftSpacing, rightSpacing, lowerSpacing, upperSpacing, rotated, labelSize, end, start);
			}
			return new LabelItem(key, size, start, end, startOpen ? (endOpen ? KindFree : KindAboveOnly) : (endOpen ? KindBelowOnly : KindFixed), minBound, maxBound, leftSpacing, rightSpacing, lowerSpacing, upperSpacing, rotated, labelSize, start, end);
		}
	}

	private readonly GridSnapper gridSnapper;

	private readonly IComparer<object> labelComparer;

	/// <summary>
	/// Creates empty registries; the grid snapper rounds positions, clearances and shifts
	/// throughout placement.
	/// </summary>
	public FrontierPacker(GridSnapper gridSnapper)
	{
		groups = new HashMap();
		groupLists = new ObjectArrayList();
		groupOfItem = new HashMap();
		placedKeys = new HashSet();
		constraints = new ObjectArrayList();
		labelComparer = new LabelComparer();
		this.gridSnapper = gridSnapper;
		items = new HashMap(11);
		itemList = new ObjectArrayList(62);
	}

	/// <summary>
	/// lowerBound is read by BuildFrontiers, so a change takes effect on the next LayoutRows.
	/// </summary>
	[System.Runtime.CompilerServices.SpecialName]
	public virtual double GetBottomLevel()
	{
		return lowerBound;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual void SetBottomLevel(double value)
	{
		lowerBound = value;
	}

	/// <summary>
	/// Clears registrations, constraints and rows and zeroes extent and padding, but keeps the
	/// borders, settings, fallbackValue and the frontiers of the last LayoutRows; maxPosition goes
	/// to -1 so HasPositiveExtent turns false. Padding has to be set again after a Reset.
	/// </summary>
	public virtual void Reset()
	{
		extent = 0;
		placedKeys.Clear();
		groupOfItem.Clear();
		groupLists.Clear();
		groups.Clear();
		items.Clear();
		constraints.Clear();
		itemList.Clear();
		padding = 0;
		maxPosition = -1;
		rows = null;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual double FallbackValue()
	{
		return fallbackValue;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual void FallbackValue(double value)
	{
		fallbackValue = value;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual double Padding()
	{
		return padding;
	}

	/// <summary>
	/// Read only when BuildFrontiers runs inside LayoutRows, and zeroed by Reset.
	/// </summary>
	[System.Runtime.CompilerServices.SpecialName]
	public virtual void Padding(double value)
	{
		padding = value;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual BorderLine TopBorderLine()
	{
		return topBorder;
	}

	/// <summary>
	/// ShiftPositions moves this border, and ResolveUnbounded reads its MinValue when a row has no
	/// finite item.
	/// </summary>
	[System.Runtime.CompilerServices.SpecialName]
	public virtual void TopBorderLine(BorderLine borderLine)
	{
		topBorder = borderLine;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual BorderLine BottomBorderLine()
	{
		return bottomBorder;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual void BottomBorderLine(BorderLine borderLine)
	{
		bottomBorder = borderLine;
	}

	/// <summary>
	/// Adds a zero-size item with the default horizontal spacing on both sides; the vertical
	/// spacings come from defaultVerticalSpacing.
	/// </summary>
	public virtual void AddLabel(object key, double start, bool startOpen, double end, bool endOpen)
	{
		AddItem(key, 0, defaultHorizontalSpacing, start, startOpen, end, endOpen);
	}

	public virtual void AddLabelRotated(object key, double start, bool startOpen, double end, bool endOpen, bool rotated, double labelSize)
	{
		AddItemWithFlags(key, 0, defaultHorizontalSpacing, start, startOpen, end, endOpen, rotated, labelSize);
	}

	public virtual LabelItem GetItem(object key)
	{
		return (LabelItem)items[key];
	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual IToggleable GetItems()
	{
		return CollectionExtensions.AsIterator<object>(items.Values);
	}

	public virtual LabelItem AddItem(object key, double size, double spacing, double start, bool startOpen, double end, bool endOpen)
	{
		return AddItemFixed(key, size, spacing, spacing, start, startOpen, end, endOpen);
	}

	public virtual LabelItem AddItemFixed(object key, double size, double leftSpacing, double rightSpacing, double start, bool startOpen, double end, bool endOpen)
	{
		return AddItemRanged(key, size, leftSpacing, rightSpacing, start, startOpen, end, endOpen, false, 0);
	}

	public virtual LabelItem AddItemWithFlags(object key, double size, double spacing, double start, bool startOpen, double end, bool endOpen, bool rotated, double labelSize)
	{
		return AddItemRanged(key, size, spacing, spacing, start, startOpen, end, endOpen, rotated, labelSize);
	}

	public virtual LabelItem AddItemRanged(object key, double size, double leftSpacing, double rightSpacing, double start, bool startOpen, double end, bool endOpen, bool rotated, double labelSize)
	{
		return AddItemCore(key, size, leftSpacing, rightSpacing, defaultVerticalSpacing, defaultVerticalSpacing, start, startOpen, end, endOpen, rotated, labelSize);
	}

	/// <summary>
	/// Creates the item with start and end ordered (the open flags follow their ends), registers it
	/// in items and itemList and marks the key placed. Adding the same key twice replaces the map
	/// entry, while itemList keeps both items and both take part in LayoutRows.
	/// </summary>
	public virtual LabelItem AddItemCore(object key, double size, double leftSpacing, double rightSpacing, double lowerSpacing, double upperSpacing, double start, bool startOpen, double end, bool endOpen, bool rotated, double labelSize)
	{
		LabelItem value;
		if (start > end)
		{
			value = LabelItem.CreateFull(key, size, end, endOpen, start, startOpen, double.MinValue, double.MaxValue, leftSpacing, rightSpacing, lowerSpacing, upperSpacing, rotated, labelSize);
		}
		else
		{
			value = LabelItem.CreateFull(key, size, start, startOpen, end, endOpen, double.MinValue, double.MaxValue, leftSpacing, rightSpacing, lowerSpacing, upperSpacing, rotated, labelSize);
		}
		items[key] = value;
		itemList.Add(value);
		placedKeys.TryAdd(key);
		return value;
	}

	public virtual LabelItem AddGroupItem(object key, object group, double start, bool startOpen, double end, bool endOpen)
	{
		return AddGroupItemFixed(key, group, 0, defaultHorizontalSpacing, start, startOpen, end, endOpen);
	}

	public virtual LabelItem AddGroupItemFixed(object key, object group, double size, double spacing, double start, bool startOpen, double end, bool endOpen)
	{
		return AddToGroup(key, group, size, spacing, start, startOpen, end, endOpen, false, 0d);
	}

	/// <summary>
	/// Adds a member to the group's list, creating the list on first use. Members go into neither
	/// items nor itemList; CreateGroupItems later merges each list into one item keyed by the list,
	/// and only that item is laid out.
	/// </summary>
	public virtual LabelItem AddToGroup(object key, object group, double size, double spacing, double start, bool startOpen, double end, bool endOpen, bool rotated, double labelSize)
	{
		YList members = (YList)groups[group];
		if (members == null)
		{
			members = new YList();
			groups[group] = members;
			groupLists.Add(members);
		}
		LabelItem value = LabelItem.CreateGrouped(key, size, start, startOpen, end, endOpen, spacing, spacing, rotated, labelSize);
		members.Add(value);
		groupOfItem[key] = members;
		return value;
	}

	/// <summary>
	/// Records an ordering request between two keys. It only takes effect when both keys resolve
	/// through GetItem to items of the same component and weight is positive; beyond that test the
	/// weight is not read, and each resulting edge gets priority 3.
	/// </summary>
	public virtual void RecordConstraint(object first, object second, int weight)
	{
		constraints.Add(new object[]
		{
			first,
			second,
			weight
		});
	}

	/// <summary>
	/// Replaces whichever endpoint names a group with that group's member list, which is the key of
	/// its merged item. When both are groups only the first is replaced, and when neither is
	/// nothing is recorded.
	/// </summary>
	public virtual void RecordGroupConstraint(object first, object second, int weight)
	{
		object firstGroup = groups[first];
		if (firstGroup != null)
		{
			constraints.Add(new object[]
			{
				firstGroup,
				second,
				weight
			});
			return;
		}
		object secondGroup = groups[second];
		if (secondGroup != null)
		{
			constraints.Add(new object[]
			{
				first,
				secondGroup,
				weight
			});
		}
	}

	public virtual bool IsPlaced(object key)
	{
		return placedKeys.Contains(key);
	}

	/// <summary>
	/// True once CreateGroupItems, run inside LayoutRows, has stored a merged item for the group's
	/// member list.
	/// </summary>
	public virtual bool IsGroupPlaced(object group)
	{
		object key = groups[group];
		return key != null && items.ContainsKey(key);
	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual long GetRankIterationLimit()
	{
		return rankIterationLimit;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual void SetRankIterationLimit(long value)
	{
		rankIterationLimit = value;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual int GetMaxEdgeCount()
	{
		return maxEdgeCount;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual void SetMaxEdgeCount(int value)
	{
		maxEdgeCount = value;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual int GetMaxComponentSize()
	{
		return maxComponentSize;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual void SetMaxComponentSize(int value)
	{
		maxComponentSize = value;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual int GetMaxCandidateEdges()
	{
		return maxCandidateEdges;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual void SetMaxCandidateEdges(int value)
	{
		maxCandidateEdges = value;
	}

	/// <summary>
	/// Builds rows and frontiers from the registered items. It sweeps the padded intervals into
	/// components of transitively overlapping items; for each component of two or more it builds
	/// ordering edges, cuts the weakest edge of each cycle, ranks nodes with
	/// RankAssignments.Simplex and turns ranks into positions. Each component becomes one row, and
	/// the frontiers are rebuilt from the borders at the end, so earlier placements are discarded.
	/// </summary>
	public virtual void LayoutRows()
	{
		// Group items are merged first so they enter the sweep like any other item.
		if (groups.Count > 0)
		{
			CreateGroupItems();
		}
		IComparer<object> positionComparer = new PositionComparer();
		rows = new ObjectArrayList();
		LabelItem[] labels = new LabelItem[itemList.Count];
		minStart = double.MaxValue;
		maxEnd = double.MinValue;
		// Collects the overall span that BuildFrontiers needs.
		for (int i = itemList.Count - 1; i >= 0; i--)
		{
			LabelItem label = (LabelItem)itemList[i];
			maxEnd = Math.Max(maxEnd, label.End);
			minStart = Math.Min(minStart, label.Start);
			labels[i] = label;
		}
		LabelItem[] sorted = new LabelItem[labels.Length];
		Array.Copy(labels, 0, sorted, 0, labels.Length);
		SweepEvent[] events = new SweepEvent[sorted.Length * 2];
		for (int j = 0; j < sorted.Length; j++)
		{
			LabelItem label = sorted[j];
			SweepEvent startEvent = new SweepEvent();
			// Example: Start 10, End 30, MaxSpacing 5 and halfSize 2 give events at 3 and 37; an
			// item whose padded interval starts before 37 joins the same component, and one
			// starting exactly at 37 depends on the tie order.
			startEvent.Position = label.Start - label.MaxSpacing - label.halfSize;
			startEvent.IsStart = true;
			startEvent.Label = label;
			events[j * 2] = startEvent;
			SweepEvent endEvent = new SweepEvent();
			endEvent.Position = label.End + label.MaxSpacing + label.halfSize;
			endEvent.IsStart = false;
			endEvent.Label = label;
			events[j * 2 + 1] = endEvent;
		}
		ArrayUtilities.SortArrayWithComparer(events, new EventComparer());
		int open = 0;
		ObjectArrayList component = new ObjectArrayList(sorted.Length);
		// open counts padded intervals covering the sweep position; when it falls to zero the
		// collected items form a closed component. Example: padded intervals [3,37], [30,50] and
		// [60,70] give components {first, second} and {third}.
		for (int k = 0; k < events.Length; k++)
		{
			SweepEvent sweepEvent = events[k];
			if (sweepEvent.IsStart)
			{
				open++;
				sweepEvent.Label.Index = component.Count;
				component.Add(sweepEvent.Label);
			}
			else
			{
				open--;
				if (open == 0)
				{
					int count = component.Count;
					// A lone item skips ranking and keeps its previous Position, which is NaN for
					// a fresh item.
					if (count > 1)
					{
						Node[] nodes = new Node[count];
						Graph graph = new Graph();
						Graph conflictGraph = new Graph();
						INodeMap conflictLabels;
						Node[] conflictNodes;
						// Large components get no conflict graph, which also turns off the
						// candidate-pair loop below once constraint edges reach maxCandidateEdges.
						if (count > maxComponentSize)
						{
							conflictGraph = null;
							conflictLabels = null;
							conflictNodes = null;
						}
						else
						{
							conflictLabels = conflictGraph.CreateNodeMap();
							conflictNodes = new Node[component.Count];
						}
						IEdgeMap priorities = graph.CreateEdgeMap();
						IEdgeMap minLengths = graph.CreateEdgeMap();
						INodeMap nodeLabels = Maps.CreateHashedNodeMap();
						for (int l = 0; l < count; l++)
						{
							nodes[l] = graph.CreateNode();
							nodeLabels.Set(nodes[l], component[l]);
							if (conflictGraph != null)
							{
								conflictLabels.Set(conflictNodes[l] = conflictGraph.CreateNode(), component[l]);
							}
						}
						// Constraint edges get priority 3, which comparison edges reach only
						// between kinds, so cycle breaking cuts them last; removedCounts and
						// factors are sized by this value.
						int maxWeight = 3;
						int edgeCount = 0;
						IToggleable iterator = constraints.AsObjectCollection();
						while (iterator.IsEnabled())
						{
							object[] constraint = (object[])iterator.GetValue();
							LabelItem constrainedFirst = GetItem(constraint[0]);
							LabelItem constrainedSecond = GetItem(constraint[1]);
							// Both ends must be items of this component; Index alone could be
							// stale from an earlier component, hence the identity check. Only
							// positive weights become edges.
							if (constrainedFirst != null && constrainedSecond != null && constrainedFirst.Index >= 0 && constrainedFirst.Index < count && component[constrainedFirst.Index] == constrainedFirst && constrainedSecond.Index >= 0 && constrainedSecond.Index < count && component[constrainedSecond.Index] == constrainedSecond && LangSupport.ConvertToInt32((IConvertible)(int?)constraint[2]) > 0)
							{
								Edge edge = graph.CreateEdge(nodes[constrainedFirst.Index], nodes[constrainedSecond.Index]);
								edgeCount++;
								priorities.SetInt(edge, maxWeight);
								minLengths.SetInt(edge, 1);
								// The conflict graph gets at most one edge per pair, in either
								// direction.
								if (conflictGraph != null && !conflictGraph.ContainsEdge(conflictNodes[constrainedFirst.Index], conflictNodes[constrainedSecond.Index]) && !conflictGraph.ContainsEdge(conflictNodes[constrainedSecond.Index], conflictNodes[constrainedFirst.Index]))
								{
									conflictGraph.CreateEdge(conflictNodes[constrainedFirst.Index], conflictNodes[constrainedSecond.Index]);
								}
							}
						}
						if (conflictGraph != null || edgeCount < maxCandidateEdges)
						{
							for (int m = 0; m < count; m++)
							{
								LabelItem first = (LabelItem)component[m];
								for (int n = m + 1; n < count; n++)
								{
									LabelItem second = (LabelItem)component[n];
									// Two items conflict when their padded intervals overlap,
									// unless their bare intervals (with halfSize but without
									// spacing) lie apart and the facing ends agree: the left
									// item's end and the right item's start are both open or both
									// closed.
									if (conflictGraph != null && first.End + first.MaxSpacing + first.halfSize > second.Start - second.MaxSpacing - second.halfSize && first.Start - first.MaxSpacing - first.halfSize < second.End + second.MaxSpacing + second.halfSize)
									{
										bool conflicting = true;
										if (first.Start - first.halfSize > second.End + second.halfSize)
										{
											if (first.kind == 0 || first.kind == 2)
											{
												if (second.kind == 1 || second.kind == 0)
												{
													conflicting = false;
												}
											}
											else if (second.kind == 3 || second.kind == 2)
											{
												conflicting = false;
											}
										}
										else if (second.Start - second.halfSize > first.End + first.halfSize)
										{
											if (first.kind == 0 || first.kind == 1)
											{
												if (second.kind == 2 || second.kind == 0)
												{
													conflicting = false;
												}
											}
											else if (second.kind == 3 || second.kind == 1)
											{
												conflicting = false;
											}
										}
										if (conflicting && conflictNodes[m].GetEdge(conflictNodes[n]) == null)
										{
											conflictGraph.CreateEdge(conflictNodes[m], conflictNodes[n]);
											// Too many conflicts: the graph is dropped and later
											// pairs add no conflict edges.
											if (conflictGraph.E > maxEdgeCount)
											{
												conflictGraph = null;
											}
										}
									}
									if (edgeCount < maxCandidateEdges)
									{
										// A positive result r adds edge m to n with priority r, so
										// m ranks before n; a negative result adds the reverse
										// edge with priority -r; zero adds nothing.
										int order = CompareLabels(first, second);
										if (order != 0)
										{
											edgeCount++;
											if (order > 0)
											{
												Edge forward = graph.CreateEdge(nodes[m], nodes[n]);
												priorities.SetInt(forward, order);
												minLengths.SetInt(forward, 1);
											}
											else
											{
												Edge backward = graph.CreateEdge(nodes[n], nodes[m]);
												priorities.SetInt(backward, -order);
												minLengths.SetInt(backward, 1);
											}
										}
									}
								}
							}
						}
						// Terminal nodes order the kinds: free items point into top, top points to
						// bottom, fixed items hang off bottom, and kinds 1 and 2 sit between top
						// and bottom. These edges have priority 0, so they are the first
						// candidates when a cycle must be cut.
						Node top = graph.CreateNode();
						Node bottom = graph.CreateNode();
						Edge terminalEdge = graph.CreateEdge(top, bottom);
						priorities.SetInt(terminalEdge, 0);
						for (INodeCursor nodeCursor = graph.GetNodeCursor(); nodeCursor.Ok; nodeCursor.Next())
						{
							Node node = nodeCursor.Node;
							if (node != top && node != bottom)
							{
								LabelItem label = (LabelItem)nodeLabels.Get(node);
								if (label != null)
								{
									if (label.Kind() == 0)
									{
										Edge toTop = graph.CreateEdge(node, top);
										priorities.SetInt(toTop, 0);
									}
									else if (label.Kind() == 3)
									{
										Edge fromBottom = graph.CreateEdge(bottom, node);
										priorities.SetInt(fromBottom, 0);
									}
									else
									{
										Edge fromTop = graph.CreateEdge(top, node);
										priorities.SetInt(fromTop, 0);
										Edge toBottom = graph.CreateEdge(node, bottom);
										priorities.SetInt(toBottom, 0);
									}
								}
							}
						}
						int[] removedCounts = new int[maxWeight + 1];
						EdgeList cycle = null;
						// Each cycle found loses its lowest-priority edge, the first one on ties:
						// the edge is redirected into a new dummy node, and its old target gets an
						// edge to the same dummy marked with the negated priority, so the ranking
						// is no longer forced but is charged for it. Example: cutting a priority 2
						// edge u to v adds v to dummy with priority -2 and counts one removal at
						// level 2.
						while (!(cycle = Cycles.FindCycle(graph, true)).IsEmpty())
						{
							Edge weakest = cycle.FirstEdge();
							int minPriority = priorities.GetInt(weakest);
							for (IEdgeCursor cycleCursor = cycle.Edges(); cycleCursor.Ok; cycleCursor.Next())
							{
								Edge edge = cycleCursor.Edge;
								int priority = priorities.GetInt(edge);
								if (priority < minPriority)
								{
									minPriority = priority;
									weakest = edge;
								}
							}
							Node dummy = graph.CreateNode();
							Edge dummyEdge = graph.CreateEdge(weakest.Target, dummy);
							priorities.SetInt(dummyEdge, -minPriority);
							removedCounts[minPriority]++;
							graph.ChangeEdge(weakest, weakest.Source, dummy);
						}
						// Scales the weights of cut edges so that one cut of a higher priority
						// outweighs all cuts of lower priority together. Example: removed[1]=2
						// gives factors[2]=2*1+1=3; removed[2]=1 then gives factors[3]=1*3+3=6.
						int[] factors = new int[maxWeight + 1];
						factors[0] = 1;
						for (int w = 1; w <= maxWeight; w++)
						{
							factors[w] = removedCounts[w - 1] * factors[w - 1] + factors[w - 1];
						}
						// Only the dummy edges carry weight, factors[p] for a cut of priority p;
						// the other edges weigh 0, so Simplex trades off only the cut orders while
						// keeping the minimum lengths.
						INodeMap ranks = Maps.CreateIndexNodeMap(new int[graph.NodeCount]);
						IEdgeMap edgeWeights = Maps.CreateIndexEdgeMap(new int[graph.EdgeCount]);
						for (IEdgeCursor edgeCursor = graph.GetEdgeCursor(); edgeCursor.Ok; edgeCursor.Next())
						{
							Edge edge = edgeCursor.Edge;
							int priority = priorities.GetInt(edge);
							if (priority < 0)
							{
								edgeWeights.SetInt(edge, factors[-priority]);
							}
						}
						RankAssignments.Simplex(graph, ranks, edgeWeights, minLengths, rankIterationLimit);
						for (int r = 0; r < nodes.Length; r++)
						{
							Node node = nodes[r];
							LabelItem label = (LabelItem)component[r];
							label.Position = ranks.GetInt(node);
							// Free items move down and fixed items up by a quarter, so they sort
							// apart from kinds 1 and 2 sharing a rank.
							if (label.kind == 0)
							{
								label.Position -= 0.25;
							}
							else if (label.kind == 3)
							{
								label.Position += 0.25;
							}
						}
						// Spreads conflicting items inside their rank band: with k independent
						// sets, set s adds s times 0.2/k. Example: k = 4 gives 0, 0.05, 0.10 and
						// 0.15, so an item of rank r stays between r - 0.25 and r + 0.45 and never
						// reaches the band of rank r + 1, which starts at r + 0.75.
						if (conflictGraph != null && conflictGraph.E < maxEdgeCount)
						{
							NodeList[] independentSets = IndependentSets.GetIndependentSets(conflictGraph);
							double step = 0.2 / independentSets.Length;
							for (int s = 0; s < independentSets.Length; s++)
							{
								for (INodeCursor setCursor = independentSets[s].Nodes(); setCursor.Ok; setCursor.Next())
								{
									Node key = setCursor.Node;
									((LabelItem)conflictLabels.Get(key)).Position += step * s;
								}
							}
						}
					}
					// The component's items become one row, sorted by labelComparer and then by
					// Position; the placement methods walk rows in this order.
					LabelItem[] row = (LabelItem[])(object)component.ToArray(new LabelItem[component.Count]);
					component.Clear();
					ArrayUtilities.SortArrayWithComparer(row, labelComparer);
					ArrayUtilities.SortArrayWithComparer(row, positionComparer);
					rows.Add(row);
				}
			}
		}
		// Frontiers are rebuilt from the borders using the span just computed.
		BuildFrontiers();
	}

	/// <summary>
	/// Returns the ordering edge for a pair: positive means first should rank before second,
	/// negative the reverse, and the magnitude 1 to 3 is the edge priority. Pairs whose spaced
	/// intervals do not touch give 0. Across kinds a free item goes first and a fixed item last
	/// with priority 3, and between kinds 1 and 2 the closeness of starts and ends decides.
	/// </summary>
	private int CompareLabels(LabelItem first, LabelItem second)
	{
		if (first.End + first.MaxSpacing < second.Start - second.MaxSpacing)
		{
			return 0;
		}
		if (first.Start - first.MaxSpacing > second.End + second.MaxSpacing)
		{
			return 0;
		}
		if (second.Kind() == first.Kind())
		{
			switch (second.Kind())
			{
				case 0:
					// Among free items a node-owned item goes before a multi-member group item
					// with priority 2; among fixed items below the order is reversed.
					if (first.IsNodeOwned && second.IsMultiGroup)
					{
						return 2;
					}
					if (first.IsMultiGroup && second.IsNodeOwned)
					{
						return -2;
					}
					if (first.Start == second.Start)
					{
						if (first.End < second.End)
						{
							return 1;
						}
						if (first.End == second.End)
						{
							return 0;
						}
						return -1;
					}
					if (first.End == second.End)
					{
						if (first.Start > second.End)
						{
							return 1;
						}
						return -1;
					}
					if (first.Start < second.Start)
					{
						if (first.End > second.End)
						{
							return -2;
						}
						return 0;
					}
					if (first.End < second.End)
					{
						return 2;
					}
					return 0;
				case 1:
					if (first.Start == second.Start)
					{
						if (first.End > second.End)
						{
							return -1;
						}
						if (first.End < second.End)
						{
							return 1;
						}
						return 0;
					}
					if (first.End == second.End)
					{
						if (first.Start > second.Start)
						{
							return -1;
						}
						if (first.Start < second.Start)
						{
							return 1;
						}
						return 0;
					}
					// For a nested pair the nearly coinciding ends decide: close starts alone put
					// the outer item first, close ends alone the inner one, with priority 1.
					if (first.Start < second.Start && first.End > second.End)
					{
						bool startsClose = IsClose(first.Start, first.MaxSpacing, second.Start, second.MaxSpacing);
						bool endsClose = IsClose(first.End, first.MaxSpacing, second.End, second.MaxSpacing);
						if (startsClose && !endsClose)
						{
							return 1;
						}
						if (endsClose && !startsClose)
						{
							return -1;
						}
						return 0;
					}
					if (second.Start < first.Start && second.End > first.End)
					{
						bool startsClose = IsClose(first.Start, first.MaxSpacing, second.Start, second.MaxSpacing);
						bool endsClose = IsClose(first.End, first.MaxSpacing, second.End, second.MaxSpacing);
						if (startsClose && !endsClose)
						{
							return -1;
						}
						if (endsClose && !startsClose)
						{
							return 1;
						}
						return 0;
					}
					// Overlapping kind 1 items that are not nested: the one further left goes
					// first with priority 2.
					if (first.Start < second.Start && first.End < second.End)
					{
						return 2;
					}
					if (second.Start < first.Start && second.End < first.End)
					{
						return -2;
					}
					break;
				case 2:
					if (first.Start == second.Start)
					{
						if (first.End > second.End)
						{
							return 1;
						}
						if (first.End < second.End)
						{
							return -1;
						}
						return 0;
					}
					if (first.End == second.End)
					{
						if (first.Start > second.Start)
						{
							return 1;
						}
						if (first.Start < second.Start)
						{
							return -1;
						}
						return 0;
					}
					// Mirror of the kind 1 rule: close starts alone put the inner item first,
					// close ends alone the outer one.
					if (first.Start < second.Start && first.End > second.End)
					{
						bool startsClose = IsClose(first.Start, first.MaxSpacing, second.Start, second.MaxSpacing);
						bool endsClose = IsClose(first.End, first.MaxSpacing, second.End, second.MaxSpacing);
						if (startsClose && !endsClose)
						{
							return -1;
						}
						if (endsClose && !startsClose)
						{
							return 1;
						}
						return 0;
					}
					if (second.Start < first.Start && second.End > first.End)
					{
						bool startsClose = IsClose(first.Start, first.MaxSpacing, second.Start, second.MaxSpacing);
						bool endsClose = IsClose(first.End, first.MaxSpacing, second.End, second.MaxSpacing);
						if (startsClose && !endsClose)
						{
							return 1;
						}
						if (endsClose && !startsClose)
						{
							return -1;
						}
						return 0;
					}
					// Overlapping kind 2 items that are not nested: the one further right goes
					// first with priority 2.
					if (first.Start < second.Start && first.End < second.End)
					{
						return -2;
					}
					if (second.Start < first.Start && second.End < first.End)
					{
						return 2;
					}
					break;
				case 3:
					if (first.IsNodeOwned && second.IsMultiGroup)
					{
						return -2;
					}
					if (first.IsMultiGroup && second.IsNodeOwned)
					{
						return 2;
					}
					if (first.Start == second.Start)
					{
						if (first.End < second.End)
						{
							return -1;
						}
						if (first.End == second.End)
						{
							return 0;
						}
						return 1;
					}
					if (first.End == second.End)
					{
						if (first.Start > second.End)
						{
							return -1;
						}
						return 1;
					}
					if (first.Start < second.Start)
					{
						if (first.End > second.End)
						{
							return 2;
						}
						return 0;
					}
					if (first.End < second.End)
					{
						return -2;
					}
					return 0;
			}
		}
		else
		{
			if (second.Kind() == 0)
			{
				return -3;
			}
			if (first.Kind() == 0)
			{
				return +3;
			}
			if (second.Kind() == 3)
			{
				return +3;
			}
			if (first.Kind() == 3)
			{
				return -3;
			}
			// Only kinds 1 and 2 remain. Close starts alone put the kind 2 item first and close
			// ends alone the kind 1 item, with priority 2; when both are close the nearer pair of
			// ends decides the same way with priority 1, and equal distances or nothing close give
			// 0.
			bool startsClose = IsClose(first.Start, first.MaxSpacing, second.Start, second.MaxSpacing);
			bool endsClose = IsClose(first.End, first.MaxSpacing, second.End, second.MaxSpacing);
			if (first.Kind() == 2)
			{
				if (startsClose)
				{
					if (!endsClose)
					{
						return 2;
					}
					double startDistance = Math.Abs(first.Start - second.Start);
					double endDistance = Math.Abs(first.End - second.End);
					if (startDistance == endDistance)
					{
						return 0;
					}
					if (startDistance > endDistance)
					{
						return -1;
					}
					return 1;
				}
				else if (endsClose)
				{
					return -2;
				}
			}
			else if (startsClose)
			{
				if (!endsClose)
				{
					return -2;
				}
				double startDistance = Math.Abs(first.Start - second.Start);
				double endDistance = Math.Abs(first.End - second.End);
				if (startDistance == endDistance)
				{
					return 0;
				}
				if (startDistance > endDistance)
				{
					return 1;
				}
				return -1;
			}
			else if (endsClose)
			{
				return 2;
			}
		}
		return 0;
	}

	/// <summary>
	/// Values count as close when they differ by less than the smaller spacing; 10 and 13 with
	/// spacings 5 and 4 are close because 3 &lt; 4.
	/// </summary>
	private bool IsClose(double first, double firstSpacing, double second, double secondSpacing)
	{
		return Math.Abs(first - second) < Math.Min(firstSpacing, secondSpacing);
	}

	/// <summary>
	/// Builds both frontiers from the borders. Top border values are negated and their slopes
	/// flipped, with double.MaxValue mapped to -upperLimit; bottom border values are copied, with
	/// double.MinValue mapped to lowerBound. Flat segments fill in where a border begins after
	/// minStart or its last segment starts before maxEnd, and without a border each frontier is two
	/// flat segments at minStart and maxEnd. Each segment gets padding as its gap.
	/// </summary>
	private void BuildFrontiers()
	{
		topFrontier = new YList();
		if (topBorder != null)
		{
			BorderLine.Segment first;
			BorderLine.Segment segment = first = topBorder.FirstSegment();
			if (topBorder.GetMin(first) > minStart)
			{
				topFrontier.AddFirst(new FrontierSegment(minStart, -upperLimit, 0, padding, false));
			}
			while (segment != null)
			{
				double min = topBorder.GetMin(segment);
				double slope = -topBorder.GetSlope(segment);
				double value = topBorder.GetValue(segment);
				double level = (value == double.MaxValue) ? (-upperLimit) : (-value);
				topFrontier.AddLast(new FrontierSegment(min, level, slope, 0, padding, false));
				segment = topBorder.Next(segment);
			}
			BorderLine.Segment last;
			if (topBorder.GetMin(last = topBorder.LastSegment()) < maxEnd)
			{
				topFrontier.AddLast(new FrontierSegment(maxEnd, -upperLimit, 0, padding, false));
			}
			else if (topBorder.GetMax(last) < double.MaxValue)
			{
				topFrontier.AddLast(new FrontierSegment(topBorder.GetMax(last), -maxPosition, 0, padding, false));
			}
		}
		else
		{
			topFrontier.AddFirst(new FrontierSegment(minStart, -upperLimit, 0, padding, false));
			topFrontier.AddLast(new FrontierSegment(maxEnd, -upperLimit, 0, padding, false));
		}
		bottomFrontier = new YList();
		if (bottomBorder != null)
		{
			BorderLine.Segment first;
			BorderLine.Segment segment = first = bottomBorder.FirstSegment();
			if (bottomBorder.GetMin(first) > minStart)
			{
				bottomFrontier.AddFirst(new FrontierSegment(minStart, lowerBound, 0, padding, true));
			}
			while (segment != null)
			{
				double min = bottomBorder.GetMin(segment);
				double slope = bottomBorder.GetSlope(segment);
				double value = bottomBorder.GetValue(segment);
				double level = (value == double.MinValue) ? lowerBound : value;
				bottomFrontier.AddLast(new FrontierSegment(min, level, slope, 0, padding, true));
				segment = bottomBorder.Next(segment);
			}
			BorderLine.Segment last;
			if (bottomBorder.GetMin(last = bottomBorder.LastSegment()) < maxEnd)
			{
				bottomFrontier.AddLast(new FrontierSegment(maxEnd, lowerBound, 0, 0, padding, true));
				return;
			}
			bottomFrontier.AddLast(new FrontierSegment(bottomBorder.GetMax(last), lowerBound, 0, 0, padding, true));
			return;
		}
		bottomFrontier.AddFirst(new FrontierSegment(minStart, lowerBound, 0, 0, padding, true));
		bottomFrontier.AddLast(new FrontierSegment(maxEnd, lowerBound, 0, 0, padding, true));
	}

	/// <summary>
	/// Turns a frontier into flat steps that already include each segment's clearance. Each segment
	/// is flattened and its influence widened by width plus gap toward a lower neighbour; a sweep
	/// over these influences emits the dominant segment wherever it changes. Example: A at 0 (level
	/// 0, gap 2) then B at 10 (level 5, width 1, gap 2) give influences from -2 and from 7, so the
	/// result is A from -2 and B from 7. The last segment stays active to the end, and an empty or
	/// null frontier comes back unchanged.
	/// </summary>
	private static YList Normalize(YList frontier, bool upper)
	{
		if (frontier != null && !frontier.IsEmpty())
		{
			ObjectArrayList events = new ObjectArrayList();
			FrontierSegment previous = null;
			for (ListCell cell = frontier.FirstCell; cell != null; cell = cell.Succ())
			{
				FrontierSegment segment = Flatten((FrontierSegment)cell.Info, cell.Succ());
				if (previous == null)
				{
					FrontierEvent startEvent = new FrontierEvent((segment.start == double.MinValue) ? segment.start : (segment.start - (segment.width + segment.gap)), 0, segment);
					events.Add(startEvent);
				}
				else
				{
					bool lower = segment.level < previous.level;
					FrontierEvent endEvent = new FrontierEvent(segment.start + (lower ? (previous.width + previous.gap) : 0), 1, previous);
					events.Add(endEvent);
					FrontierEvent startEvent = new FrontierEvent(segment.start - (lower ? 0 : (segment.width + segment.gap)), 0, segment);
					events.Add(startEvent);
				}
				previous = segment;
			}
			ListUtilities.Sort(events);
			YList result = new YList();
			SegmentSet active = new SegmentSet();
			FrontierSegment lastSegment = null;
			double lastPosition = ((FrontierEvent)events[0]).Position;
			IToggleable iterator = events.AsObjectCollection();
			while (iterator.IsEnabled())
			{
				FrontierEvent frontierEvent = (FrontierEvent)iterator.GetValue();
				// The dominant segment is emitted for the stretch that just ended, before this
				// event's change applies; equal consecutive results are merged.
				if (lastPosition != frontierEvent.Position)
				{
					FrontierSegment dominant = active.GetDominantSegment(lastPosition);
					if (dominant != null && (lastSegment == null || lastSegment.level != dominant.level || lastSegment.gap != dominant.gap || lastSegment.width != dominant.width || lastSegment.IsUpper != dominant.IsUpper || lastSegment.trailing != dominant.trailing))
					{
						result.Add(dominant);
						lastSegment = dominant;
					}
					lastPosition = frontierEvent.Position;
				}
				if (frontierEvent.IsStart())
				{
					active.AddSegment(frontierEvent.Segment);
				}
				else
				{
					active.RemoveSegment(frontierEvent.Segment);
				}
			}
			FrontierSegment remaining = active.GetDominantSegment(lastPosition);
			if (remaining != null && (lastSegment == null || lastSegment.level != remaining.level || lastSegment.gap != remaining.gap || lastSegment.width != remaining.width || lastSegment.IsUpper != remaining.IsUpper || lastSegment.trailing != remaining.trailing))
			{
				result.Add(remaining);
			}
			return result;
		}
		return frontier;
	}

	/// <summary>
	/// Replaces a rising segment by a flat one at the height it reaches at the next segment's
	/// start, keeping its own start; falling and flat segments keep their level. Example: start 0,
	/// level 10, slope 0.5 and next start 8 give level 14. A next start of double.MaxValue keeps
	/// the level.
	/// </summary>
	private static FrontierSegment Flatten(FrontierSegment segment, ListCell nextCell)
	{
		double level;
		if (segment.slope > 0 && nextCell != null)
		{
			FrontierSegment next = (FrontierSegment)nextCell.Info;
			if (next.start == double.MaxValue)
			{
				level = segment.level;
			}
			else if (segment.slope == 1)
			{
				level = segment.level + next.start - segment.start;
			}
			else
			{
				level = segment.level + (next.start - segment.start) * segment.slope;
			}
		}
		else
		{
			level = segment.level;
		}
		return new FrontierSegment(segment.start, level, 0, segment.width, segment.gap, segment.trailing, segment.IsUpper);
	}

	/// <summary>
	/// Walks the two normalized frontiers together, advancing whichever's next segment starts first
	/// (the top one on ties), and at each step measures the real distance from the bottom skyline's
	/// top to the top skyline's underside. Returns the largest scale times (larger gap minus
	/// distance), the worst shortfall, or 0 when nothing was compared. Example: bottom level 8,
	/// width 2 and top level -30, width 2 give distance 28 - 10 = 18; with gaps of 4 that step
	/// contributes -14 at scale 1.
	/// </summary>
	private double ComputeScaledOverlap(double scale)
	{
		ListCell bottomCell = Normalize(bottomFrontier, true).FirstCell;
		ListCell topCell = Normalize(topFrontier, false).FirstCell;
		double result = double.MinValue;
		while (bottomCell != null)
		{
			if (topCell == null)
			{
				break;
			}
			FrontierSegment bottom = (FrontierSegment)bottomCell.Info;
			FrontierSegment top = (FrontierSegment)topCell.Info;
			double distance;
			if (bottom.start < top.start)
			{
				double bottomLevel = bottom.level + (top.start - bottom.start) * bottom.slope;
				FrontierSegment previousTop = (FrontierSegment)(topCell.Pred() ?? topCell).Info;
				distance = -(Math.Min(top.level, previousTop.level + (top.start - previousTop.start) * previousTop.slope) + top.width) - (bottomLevel + bottom.width);
			}
			else
			{
				double topLevel = top.level + (bottom.start - top.start) * top.slope;
				FrontierSegment previousBottom = (FrontierSegment)(bottomCell.Pred() ?? bottomCell).Info;
				double bottomLevel = Math.Max(bottom.level, previousBottom.level + (bottom.start - previousBottom.start) * previousBottom.slope);
				distance = -(topLevel + top.width) - (bottomLevel + bottom.width);
			}
			result = Math.Max(result, scale * (Math.Max(bottom.gap, top.gap) - distance));
			if (bottomCell.Succ() != null && topCell.Succ() != null)
			{
				if (((FrontierSegment)bottomCell.Succ().Info).start < ((FrontierSegment)topCell.Succ().Info).start)
				{
					bottomCell = bottomCell.Succ();
				}
				else
				{
					topCell = topCell.Succ();
				}
			}
			else if (topCell.Succ() != null)
			{
				topCell = topCell.Succ();
			}
			else
			{
				if (bottomCell.Succ() == null)
				{
					break;
				}
				bottomCell = bottomCell.Succ();
			}
		}
		if (result == double.MinValue)
		{
			return 0;
		}
		return result;
	}

	/// <summary>
	/// Same walk as ComputeScaledOverlap, but the distance includes trailing and is snapped down,
	/// and the required clearance is at least minDistance. Returns the negated worst shortfall,
	/// which is double.MaxValue when nothing was compared.
	/// </summary>
	private double ComputeMinDistance(double minDistance)
	{
		ListCell bottomCell = Normalize(bottomFrontier, true).FirstCell;
		ListCell topCell = Normalize(topFrontier, false).FirstCell;
		double result = double.MinValue;
		while (bottomCell != null)
		{
			if (topCell == null)
			{
				break;
			}
			FrontierSegment bottom = (FrontierSegment)bottomCell.Info;
			FrontierSegment top = (FrontierSegment)topCell.Info;
			double distance = -(top.level + top.width + top.trailing) - (bottom.level + bottom.width + bottom.trailing);
			distance = gridSnapper.SnapDown(distance);
			result = Math.Max(result, Math.Max(minDistance, Math.Max(bottom.gap, top.gap)) - distance);
			if (bottomCell.Succ() != null && topCell.Succ() != null)
			{
				if (((FrontierSegment)bottomCell.Succ().Info).start < ((FrontierSegment)topCell.Succ().Info).start)
				{
					bottomCell = bottomCell.Succ();
				}
				else
				{
					topCell = topCell.Succ();
				}
			}
			else if (topCell.Succ() != null)
			{
				topCell = topCell.Succ();
			}
			else
			{
				if (bottomCell.Succ() == null)
				{
					break;
				}
				bottomCell = bottomCell.Succ();
			}
		}
		return -result;
	}

	internal virtual double GetExtent()
	{
		return extent;
	}

	/// <summary>
	/// Negates ComputeMinDistance back into the worst shortfall and never returns less than extent.
	/// Example: distance 18 with minDistance 20 and gaps 4 lacks 2, so the result is at least 2.
	/// </summary>
	public virtual double GetRequiredExtent(double minDistance)
	{
		double result = Math.Max(extent, -ComputeMinDistance(minDistance));
		if (result == double.MinValue)
		{
			result = 0;
		}
		return result;
	}

	/// <summary>
	/// Places the leading run of free items of each row, left to right, on the bottom frontier; the
	/// run stops at the first item of another kind. Rows must come from LayoutRows.
	/// </summary>
	public virtual void PushLabelsUp()
	{
		IToggleable iterator = CollectionExtensions.AsIterator<object>(rows);
		while (iterator.IsEnabled())
		{
			LabelItem[] row = (LabelItem[])iterator.GetValue();
			for (int i = 0; i < row.Length; i++)
			{
				if (row[i].kind != 0)
				{
					break;
				}
				LabelItem label = row[i];
				PlaceLabel(bottomFrontier, label);
			}
		}
	}

	/// <summary>
	/// Places the trailing run of fixed items of each row, right to left, on the top frontier.
	/// Because that frontier is negated, maxBound becomes -minBound and minBound -maxBound,
	/// left/right and lower/upper spacings swap, and the result is negated back; all six fields are
	/// restored afterwards.
	/// </summary>
	public virtual void PushLabelsDown()
	{
		IToggleable iterator = CollectionExtensions.AsIterator<object>(rows);
		while (iterator.IsEnabled())
		{
			LabelItem[] row = (LabelItem[])iterator.GetValue();
			for (int i = row.Length - 1; i >= 0; i--)
			{
				if (row[i].kind != 3)
				{
					break;
				}
				LabelItem label = row[i];
				double minBound = label.minBound;
				double maxBound = label.maxBound;
				double leftSpacing = label.leftSpacing;
				double rightSpacing = label.rightSpacing;
				double lowerSpacing = label.lowerSpacing;
				double upperSpacing = label.upperSpacing;
				label.maxBound = -minBound;
				label.minBound = -maxBound;
				label.rightSpacing = leftSpacing;
				label.leftSpacing = rightSpacing;
				label.upperSpacing = lowerSpacing;
				label.lowerSpacing = upperSpacing;
				PlaceLabel(topFrontier, label);
				label.Position = -label.Position;
				label.minBound = minBound;
				label.maxBound = maxBound;
				label.rightSpacing = rightSpacing;
				label.leftSpacing = leftSpacing;
				label.upperSpacing = upperSpacing;
				label.lowerSpacing = lowerSpacing;
			}
		}
	}

	/// <summary>
	/// Places the items between the runs that PushLabelsUp and PushLabelsDown handle: up to the
	/// split index, after skipping leading free items, on the bottom frontier, and past the split,
	/// after skipping trailing fixed items, mirrored onto the top frontier from right to left.
	/// </summary>
	public virtual void CompactRows()
	{
		IToggleable iterator = CollectionExtensions.AsIterator<object>(rows);
		while (iterator.IsEnabled())
		{
			LabelItem[] row = (LabelItem[])iterator.GetValue();
			int split = FindSplitIndex(row);
			int i;
			for (i = 0; i <= split; i++)
			{
				if (row[i].kind != 0)
				{
					break;
				}
			}
			while (i <= split)
			{
				LabelItem label = row[i];
				PlaceLabel(bottomFrontier, label);
				i++;
			}
			for (i = row.Length - 1; i > split; i--)
			{
				if (row[i].kind != 3)
				{
					break;
				}
			}
			while (i > split)
			{
				LabelItem label = row[i];
				double minBound = label.minBound;
				double maxBound = label.maxBound;
				double leftSpacing = label.leftSpacing;
				double rightSpacing = label.rightSpacing;
				double lowerSpacing = label.lowerSpacing;
				double upperSpacing = label.upperSpacing;
				label.maxBound = -minBound;
				label.minBound = -maxBound;
				label.leftSpacing = rightSpacing;
				label.rightSpacing = leftSpacing;
				label.lowerSpacing = upperSpacing;
				label.upperSpacing = lowerSpacing;
				PlaceLabel(topFrontier, label);
				label.Position = -label.Position;
				label.minBound = minBound;
				label.maxBound = maxBound;
				label.leftSpacing = leftSpacing;
				label.rightSpacing = rightSpacing;
				label.lowerSpacing = lowerSpacing;
				label.upperSpacing = upperSpacing;
				i--;
			}
		}
	}

	/// <summary>
	/// Index of the last item placed upward; items after it go downward. With no fixed item all go
	/// up, with no free item everything before the first fixed item goes up, otherwise the split
	/// lies halfway from the last free to the first fixed item by integer division. Example: kinds
	/// [0, 1, 2, 3] give 0 + 3/2 = 1, two up and two down; kinds [3, 0] give 1 + (0 - 1)/2 = 1,
	/// both up. An empty row gives -1.
	/// </summary>
	private int FindSplitIndex(LabelItem[] row)
	{
		int lastFree = -1;
		int firstFixed = row.Length;
		for (int i = 0; i < row.Length; i++)
		{
			LabelItem label = row[i];
			if (label.kind == 0)
			{
				lastFree = i;
			}
			else if (label.kind == 3 && firstFixed == row.Length)
			{
				firstFixed = i;
			}
		}
		if (firstFixed == row.Length)
		{
			return firstFixed - 1;
		}
		if (lastFree < 0)
		{
			return firstFixed - 1;
		}
		return Math.Min(row.Length - 1, lastFree + (firstFixed - lastFree) / 2);
	}

	/// <summary>
	/// Searches for placement settings that remove bound overruns. After a pass at full scale, each
	/// step of limits keeps halving the spacing and bound scales and re-placing everything until
	/// extent reaches 0 or improves by no more than Epsilon, then moves on with the scales it
	/// reached; the scales are never reset between steps. Example: extents 8, 5, 4.9995 end a step
	/// because 5 is not above 4.9995 + 0.001.
	/// </summary>
	internal virtual void SolveOptimalScale()
	{
		double initialExtent = extent;
		// Each row gives PlaceScaled its minSpacing, minBoundOffset and maxBoundOffset for one
		// step; the last row is all zeros.
		double[][] limits = new double[][]
		{
			new double[]
			{
				3,
				10,
				15
			},
			new double[]
			{
				3,
				2,
				5
			},
			new double[]
			{
				2,
				1,
				3
			},
			new double[]
			{
				0,
				1,
				1
			},
			new double[3]
		};
		double spacingScale = 1;
		double minScale = 1;
		double maxScale = 1;
		extent = PlaceScaled(spacingScale, minScale, maxScale, 0, 0, 0);
		int step = 0;
		// The negated test keeps looping when extent is NaN, since NaN <= 0 is false.
		while (!(extent <= 0) && step < limits.Length)
		{
			double previousExtent = double.MaxValue;
			while (!(extent <= 0) && previousExtent > extent + Epsilon)
			{
				maxScale /= 2;
				minScale /= 2;
				spacingScale /= 2;
				previousExtent = extent;
				// extent is reset before each trial so an earlier trial does not carry into
				// PlaceScaled's final Math.Max.
				extent = initialExtent;
				extent = PlaceScaled(spacingScale, minScale, maxScale, limits[step][0], limits[step][1], limits[step][2]);
			}
			step++;
		}
	}

	/// <summary>
	/// Runs LayoutRows again, which rebuilds the frontiers, then places each row with temporarily
	/// scaled spacings and bounds, restoring the registered values right after each item. Items up
	/// to the split go up, the rest are mirrored onto the top frontier, and ResolveUnbounded
	/// finishes the row. Returns the larger of extent and the scaled frontier shortfall.
	/// </summary>
	private double PlaceScaled(double spacingScale, double minBoundScale, double maxBoundScale, double minSpacing, double minBoundOffset, double maxBoundOffset)
	{
		LayoutRows();
		IToggleable iterator = CollectionExtensions.AsIterator<object>(rows);
		while (iterator.IsEnabled())
		{
			LabelItem[] row = (LabelItem[])iterator.GetValue();
			int split = FindSplitIndex(row);
			for (int i = 0; i <= split; i++)
			{
				LabelItem label = row[i];
				double leftSpacing = label.leftSpacing;
				double rightSpacing = label.rightSpacing;
				// A spacing above minSpacing shrinks by the scale but not below minSpacing, and
				// smaller spacings stay; spacing 10 with minSpacing 3 gives 5 at scale 0.5 and 3
				// at scale 0.25.
				if (spacingScale != 1)
				{
					if (leftSpacing > minSpacing)
					{
						label.leftSpacing = Math.Max(minSpacing, leftSpacing * spacingScale);
					}
					if (rightSpacing > minSpacing)
					{
						label.rightSpacing = Math.Max(minSpacing, rightSpacing * spacingScale);
					}
				}
				double maxBound = label.maxBound;
				double minBound = label.minBound;
				if (maxBoundScale != 1 && maxBound < label.maxLimit)
				{
					label.maxBound = Math.Max(label.maxLimit + maxBoundOffset, maxBound * maxBoundScale);
				}
				if (spacingScale != 1 && minBound > label.minLimit)
				{
					label.minBound = Math.Max(label.minLimit + minBoundOffset, minBound * minBoundScale);
				}
				PlaceLabel(bottomFrontier, label);
				label.leftSpacing = leftSpacing;
				label.rightSpacing = rightSpacing;
				label.maxBound = maxBound;
				label.minBound = minBound;
			}
			// Downward items: bounds and spacings are mirrored for the negated frontier while
			// being scaled, and the position is negated back.
			for (int j = row.Length - 1; j > split; j--)
			{
				LabelItem label = row[j];
				double minBound = label.minBound;
				double maxBound = label.maxBound;
				if (minBoundScale != 1 && minBound > label.minLimit)
				{
					label.maxBound = -Math.Max(label.minLimit + minBoundOffset, minBound * minBoundScale);
				}
				else
				{
					label.maxBound = -minBound;
				}
				if (minBoundScale != 1 && maxBound < label.maxLimit)
				{
					label.minBound = -Math.Max(label.maxLimit + maxBoundOffset, maxBound * maxBoundScale);
				}
				else
				{
					label.minBound = -maxBound;
				}
				double leftSpacing = label.leftSpacing;
				double rightSpacing = label.rightSpacing;
				if (spacingScale != 1 && leftSpacing > minSpacing)
				{
					label.leftSpacing = rightSpacing * spacingScale;
				}
				else
				{
					label.leftSpacing = rightSpacing;
				}
				if (spacingScale != 1 && rightSpacing > minSpacing)
				{
					label.rightSpacing = leftSpacing * spacingScale;
				}
				else
				{
					label.rightSpacing = leftSpacing;
				}
				PlaceLabel(topFrontier, label);
				label.Position = -label.Position;
				label.leftSpacing = leftSpacing;
				label.rightSpacing = rightSpacing;
				label.minBound = minBound;
				label.maxBound = maxBound;
			}
			// Runs after both halves so unbounded items can be stacked against the finite items of
			// the same row.
			ResolveUnbounded(row);
		}
		return Math.Max(extent, ComputeScaledOverlap(spacingScale));
	}

	/// <summary>
	/// Re-runs LayoutRows and splits each row: up to the split on the bottom frontier, the rest
	/// mirrored onto the top frontier. Besides mirroring bounds and spacings it swaps kinds 1 and 2
	/// for the mirrored call, since PlaceStraight and PlaceRotated read the kind, and restores
	/// everything afterwards. extent finally includes the gap shortfall from GetRequiredExtent(0).
	/// </summary>
	public virtual void CompactSymmetrically()
	{
		LayoutRows();
		IToggleable iterator = CollectionExtensions.AsIterator<object>(rows);
		while (iterator.IsEnabled())
		{
			LabelItem[] row = (LabelItem[])iterator.GetValue();
			int split = FindSplitIndex(row);
			for (int i = 0; i <= split; i++)
			{
				LabelItem label = row[i];
				PlaceLabel(bottomFrontier, label);
			}
			for (int j = row.Length - 1; j > split; j--)
			{
				LabelItem label = row[j];
				double minBound = label.minBound;
				double maxBound = label.maxBound;
				double leftSpacing = label.leftSpacing;
				double rightSpacing = label.rightSpacing;
				double lowerSpacing = label.lowerSpacing;
				double upperSpacing = label.upperSpacing;
				label.leftSpacing = rightSpacing;
				label.rightSpacing = leftSpacing;
				label.lowerSpacing = upperSpacing;
				label.upperSpacing = lowerSpacing;
				label.maxBound = -minBound;
				label.minBound = -maxBound;
				sbyte kind = label.kind;
				if (kind == 1)
				{
					label.kind = 2;
				}
				else if (kind == 2)
				{
					label.kind = 1;
				}
				PlaceLabel(topFrontier, label);
				label.Position = -label.Position;
				label.leftSpacing = leftSpacing;
				label.rightSpacing = rightSpacing;
				label.lowerSpacing = lowerSpacing;
				label.upperSpacing = upperSpacing;
				label.minBound = minBound;
				label.maxBound = maxBound;
				label.kind = kind;
			}
			ResolveUnbounded(row);
		}
		extent = Math.Max(extent, GetRequiredExtent(0));
	}

	/// <summary>
	/// Gives a real position to items whose placement ended at exactly double.MaxValue or
	/// double.MinValue. MaxValue items are stacked, left to right, above the row's highest finite
	/// item, and MinValue items, right to left, below its lowest. With no finite item the stack
	/// starts from the bottom border's MaxValue or the top border's MinValue, so that border must
	/// exist. NaN positions are ignored.
	/// </summary>
	private void ResolveUnbounded(LabelItem[] row)
	{
		LabelItem lowest = null;
		LabelItem highest = null;
		bool unbounded = false;
		for (int i = 0; i < row.Length; i++)
		{
			LabelItem label = row[i];
			double position = label.Position;
			if (!double.IsNaN(position))
			{
				if (position < double.MaxValue && label.Position > double.MinValue)
				{
					if (lowest == null)
					{
						lowest = label;
					}
					else if (lowest.Position > label.Position)
					{
						lowest = label;
					}
					if (highest == null)
					{
						highest = label;
					}
					else if (highest.Position < label.Position)
					{
						highest = label;
					}
				}
				else
				{
					unbounded = true;
				}
			}
		}
		if (unbounded)
		{
			if (highest == null)
			{
				highest = new LabelItem(null, 0, 0, 0, 3, double.MinValue, double.MaxValue, 0, 0, 0, 0, false, 0, 0, 0);
				highest.Position = bottomBorder.MaxValue;
			}
			for (int j = 0; j < row.Length; j++)
			{
				LabelItem label = row[j];
				if (label.Position == double.MaxValue)
				{
					// Example: highest at 100 with rightSpacing 5, halfSize 2 and upperSpacing 0,
					// an item with leftSpacing 10, halfSize 3, lowerSpacing 4 and unbounded
					// minBound gets 100 + 10 + 2 + 3 + 4 = 119 and becomes the base for the next
					// one.
					label.Position = Math.Max(label.minBound, highest.Position + Math.Max(highest.rightSpacing, label.leftSpacing) + highest.halfSize + label.halfSize) + Math.Max(highest.upperSpacing, label.lowerSpacing);
					highest = label;
				}
			}
			if (lowest == null)
			{
				lowest = new LabelItem(null, 0, 0, 0, 3, double.MinValue, double.MaxValue, 0, 0, 0, 0, false, 0, 0, 0);
				lowest.Position = topBorder.MinValue;
			}
			for (int k = row.Length - 1; k >= 0; k--)
			{
				LabelItem label = row[k];
				if (label.Position == double.MinValue)
				{
					label.Position = Math.Min(label.maxBound, lowest.Position - Math.Max(lowest.leftSpacing, label.rightSpacing) - (lowest.halfSize + label.halfSize)) - Math.Max(lowest.lowerSpacing, label.upperSpacing);
					lowest = label;
				}
			}
		}
	}

	public virtual double GetUpperBound(double position)
	{
		return GetUpperBoundWithMargin(position, 0);
	}

	/// <summary>
	/// Height of the bottom frontier at position plus its gap or margin, whichever is larger.
	/// position must lie within the frontier's span, since FindSegment returns null outside it.
	/// </summary>
	public virtual double GetUpperBoundWithMargin(double position, double margin)
	{
		FrontierSegment segment = FindSegment(bottomFrontier, position);
		return segment.level + Math.Max(segment.gap, margin);
	}

	public virtual double GetLowerBound(double position)
	{
		return GetLowerBoundWithMargin(position, 0);
	}

	/// <summary>
	/// Same query on the top frontier, negated back into real coordinates.
	/// </summary>
	public virtual double GetLowerBoundWithMargin(double position, double margin)
	{
		FrontierSegment segment = FindSegment(topFrontier, position);
		return -(segment.level + Math.Max(segment.gap, margin));
	}

	public virtual double GetUpperShift(double from, double to, double margin)
	{
		return GetMaxLevel(bottomFrontier, from, to, margin);
	}

	public virtual double GetLowerShift(double from, double to, double margin)
	{
		return -GetMaxLevel(topFrontier, from, to, margin);
	}

	/// <summary>
	/// Highest level plus clearance and trailing over [from, to): starts at the segment containing
	/// from and raises the result by each later segment starting before to. Returns NaN when no
	/// segment starts after from, and snaps the result up only when the walk runs off the
	/// frontier's end.
	/// </summary>
	private double GetMaxLevel(YList frontier, double from, double to, double margin)
	{
		FrontierSegment segment = (FrontierSegment)frontier.First;
		ListCell cell = frontier.FirstCell.Succ();
		while (true)
		{
			if (cell == null)
			{
				return double.NaN;
			}
			FrontierSegment next = (FrontierSegment)cell.Info;
			if (!(next.start <= from))
			{
				break;
			}
			segment = next;
			cell = cell.Succ();
		}
		double level = segment.level + Math.Max(segment.gap, margin) + segment.trailing;
		for (; cell != null; cell = cell.Succ())
		{
			FrontierSegment next = (FrontierSegment)cell.Info;
			if (!(next.start < to))
			{
				return level;
			}
			level = Math.Max(level, next.level + Math.Max(next.gap, margin) + next.trailing);
		}
		return gridSnapper.SnapUp(level);
	}

	/// <summary>
	/// Returns the segment whose start is at most position and whose successor starts at or after
	/// it, so at a boundary the earlier segment wins. Positions before the first start or after the
	/// last segment's start give null.
	/// </summary>
	private FrontierSegment FindSegment(YList frontier, double position)
	{
		FrontierSegment segment = (FrontierSegment)frontier.First;
		for (ListCell cell = frontier.FirstCell.Succ(); cell != null; cell = cell.Succ())
		{
			FrontierSegment next = (FrontierSegment)cell.Info;
			if (segment.start <= position && next.start >= position)
			{
				return segment;
			}
			segment = next;
		}
		return null;
	}

	/// <summary>
	/// Moves everything placed downward by a grid-snapped offset: the top border, each positioned
	/// item past its row's split, and the top frontier, whose negated levels drop by the offset.
	/// Example: a snapped offset of 7 raises those items by 7 and turns a top frontier level of -50
	/// into -57, a real height of 57. Zero changes nothing.
	/// </summary>
	public virtual void ShiftPositions(double offset)
	{
		if (offset == 0.0)
		{
			return;
		}
		offset = gridSnapper.SnapUp(offset);
		if (topBorder != null)
		{
			topBorder.AddValueOffset(offset);
		}
		IToggleable iterator = CollectionExtensions.AsIterator<object>(rows);
		while (iterator.IsEnabled())
		{
			LabelItem[] row = (LabelItem[])iterator.GetValue();
			for (int i = FindSplitIndex(row) + 1; i < row.Length; i++)
			{
				LabelItem label = row[i];
				if (!double.IsNaN(label.Position))
				{
					label.Position += offset;
				}
			}
		}
		for (ListCell cell = topFrontier.FirstCell; cell != null; cell = cell.Succ())
		{
			FrontierSegment segment = (FrontierSegment)cell.Info;
			segment.level -= offset;
		}
	}

	/// <summary>
	/// Merges each group's members into one item keyed by the member list: the largest halfSize,
	/// the intersection of bounds, the largest spacings, and the smallest start and largest end
	/// with the open flags of the members that supplied them. Rotated members narrow the bounds by
	/// their rise and raise the vertical spacings to at least it. Each member key is marked placed.
	/// </summary>
	private void CreateGroupItems()
	{
		for (int i = groupLists.Count - 1; i >= 0; i--)
		{
			double start = double.MaxValue;
			double end = double.MinValue;
			double minBound = double.MinValue;
			double maxBound = double.MaxValue;
			bool startOpen = true;
			bool endOpen = true;
			YList group = (YList)groupLists[i];
			double leftSpacing = 0.0;
			double rightSpacing = 0.0;
			double lowerSpacing = 0.0;
			double upperSpacing = 0.0;
			double halfSize = 0.0;
			for (ListCell cell = group.FirstCell; cell != null; cell = cell.Succ())
			{
				LabelItem label = (LabelItem)cell.Info;
				halfSize = Math.Max(halfSize, label.halfSize);
				if (label.IsRotated)
				{
					// Example: Size 20 gives a rise of about 14.14 before snapping, so a member
					// minBound of 0 lifts the group's minBound to at least that rise.
					double rise = gridSnapper.SnapUp(label.Size / Sqrt2);
					if (label.minBound > double.MinValue)
					{
						minBound = Math.Max(minBound, label.minBound + rise);
					}
					if (label.maxBound < double.MaxValue)
					{
						maxBound = Math.Min(maxBound, label.maxBound - rise);
					}
					rightSpacing = Math.Max(rightSpacing, label.rightSpacing);
					leftSpacing = Math.Max(leftSpacing, label.leftSpacing);
					upperSpacing = Math.Max(upperSpacing, Math.Max(label.upperSpacing, rise));
					lowerSpacing = Math.Max(lowerSpacing, Math.Max(label.lowerSpacing, rise));
				}
				else
				{
					minBound = Math.Max(minBound, label.minBound);
					maxBound = Math.Min(maxBound, label.maxBound);
					rightSpacing = Math.Max(rightSpacing, label.rightSpacing);
					leftSpacing = Math.Max(leftSpacing, label.leftSpacing);
					upperSpacing = Math.Max(upperSpacing, label.upperSpacing);
					lowerSpacing = Math.Max(lowerSpacing, label.lowerSpacing);
				}
				if (label.Start < start)
				{
					start = label.Start;
					sbyte startKind = label.Kind();
					startOpen = (startKind == 2 || startKind == 0);
				}
				if (label.End > end)
				{
					end = label.End;
					sbyte endKind = label.Kind();
					endOpen = (endKind == 1 || endKind == 0);
				}
				placedKeys.TryAdd(label.Key);
			}
			// The merged item is twice the largest halfSize; its bounds are assigned after
			// creation because CreateFull receives unbounded ones here.
			LabelItem value = LabelItem.CreateFull(group, halfSize * 2, start, startOpen, end, endOpen, double.MinValue, double.MaxValue, leftSpacing, rightSpacing, lowerSpacing, upperSpacing, false, 0);
			value.minBound = minBound;
			value.maxBound = maxBound;
			// The item of an earlier pass is replaced; items yields null for a new group.
			itemList.Remove(items[group]);
			items[group] = value;
			itemList.Add(value);
		}
	}

	public virtual bool HasPositiveExtent()
	{
		return maxPosition > 0;
	}

	/// <summary>
	/// Resolves the key, falling back to the group item for a member key, and returns fallbackValue
	/// while the position is NaN.
	/// </summary>
	public virtual double GetPosition(object key)
	{
		double position = GetLabelItem(key).Position;
		if (double.IsNaN(position))
		{
			return fallbackValue;
		}
		return position;
	}

	public virtual double GetMinPosition(object key)
	{
		return GetLabelItem(key).Start;
	}

	public virtual double GetMaxPosition(object key)
	{
		return GetLabelItem(key).End;
	}

	public virtual double GetGroupPosition(object group)
	{
		return GetPosition(groups[group]);
	}

	/// <summary>
	/// Drops items too small to show, leaving their Position NaN, and dispatches to the straight or
	/// rotated placement. Free and fixed items count their full size, others only their span: with
	/// threshold 0.1 a kind 1 item spanning 0.05 is hidden, while a free item with halfSize 1 and
	/// the same span is kept.
	/// </summary>
	private void PlaceLabel(YList frontier, LabelItem label)
	{
		if (hideSmallLabels)
		{
			double extra = (label.kind == 3 || label.kind == 0) ? (label.halfSize * 2.0) : 0;
			if (Math.Abs(label.End - label.Start) + extra < smallLabelThreshold)
			{
				label.Position = double.NaN;
				return;
			}
		}
		if (label.IsRotated)
		{
			PlaceRotated(frontier, label);
			return;
		}
		PlaceStraight(frontier, label);
	}

	/// <summary>
	/// Rests a straight item on the frontier above everything within reach of its interval and
	/// replaces that stretch by the item's own segment. position starts at the height needed next
	/// to the first segment and is raised by each segment under the item, and by segments beside it
	/// whose side flag differs from the facing marker's. The result is the item's centre: the
	/// highest requirement plus halfSize and lowerSpacing, snapped up.
	/// </summary>
	private void PlaceStraight(YList frontier, LabelItem label)
	{
		sbyte kind = label.Kind();
		FrontierSegment startMarker = new FrontierSegment(label.Start, 0, 0, label.halfSize, label.rightSpacing, label.upperSpacing, kind == 0 || kind == 2);
		FrontierSegment endMarker = new FrontierSegment(label.End, 0, 0, label.halfSize, label.rightSpacing, label.upperSpacing, kind == 1 || kind == 0);
		ListCell cell = frontier.FirstCell;
		FrontierSegment current = (FrontierSegment)cell.Info;
		FrontierSegment previous = current;
		double spacing = Math.Max(label.leftSpacing, current.gap);
		// Example on a flat frontier at level 0 with no clearance: leftSpacing 3 gives 3 here, and
		// halfSize 5 with lowerSpacing 1 later give a centre of 9 before snapping and a top edge
		// at 14 for whatever comes next.
		double position = current.level + current.width + spacing + current.trailing;
		// Subtracting halfSize here makes the centre at least minBound once halfSize is added
		// back.
		position = Math.Max(position, label.minBound - label.halfSize);
		while (label.Start - label.halfSize - spacing > current.start + current.width)
		{
			previous = current;
			cell = cell.Succ();
			current = (FrontierSegment)cell.Info;
			spacing = Math.Max(label.leftSpacing, current.gap);
		}
		// Segments between the reach and Start only count when their side flag differs from the
		// start marker's; then both the segment and its predecessor raise the requirement.
		while (cell != null && label.Start > current.start)
		{
			if (startMarker.IsUpper != current.IsUpper)
			{
				if (cell.Pred() != null)
				{
					FrontierSegment predecessor = (FrontierSegment)cell.Pred().Info;
					position = Math.Max(position, predecessor.level + predecessor.width + predecessor.trailing + Math.Max(label.leftSpacing, predecessor.gap));
				}
				position = Math.Max(position, current.level + current.width + current.trailing + Math.Max(current.gap, label.leftSpacing));
			}
			previous = current;
			cell = cell.Succ();
			current = (FrontierSegment)cell.Info;
		}
		position = Math.Max(position, LevelAt(previous, label.Start, label));
		// A placeholder for the item's start goes before the first segment starting at or after
		// Start; the covered segments after it are removed next.
		ListCell insertedCell = frontier.InsertBefore(startMarker, cell);
		// Each segment starting inside [Start, End] is removed and raises the requirement,
		// including the slope of the segment in effect at each boundary through LevelAt.
		while (label.End >= current.start)
		{
			previous = current;
			position = Math.Max(position, current.level + current.width + current.trailing + Math.Max(current.gap, label.leftSpacing));
			frontier.RemoveCell(cell);
			cell = cell.Succ();
			if (cell == null)
			{
				position = Math.Max(position, LevelAt(previous, label.End, label));
				break;
			}
			current = (FrontierSegment)cell.Info;
			position = Math.Max(position, LevelAt(previous, Math.Min(label.End, current.start), label));
		}
		// Segments after End still within reach of the item's padded end raise it when their side
		// flag differs from the end marker's.
		spacing = Math.Max(label.leftSpacing, current.gap);
		while (cell != null)
		{
			if (label.End + label.halfSize + spacing <= current.start - current.width)
			{
				break;
			}
			if (endMarker.IsUpper != current.IsUpper)
			{
				position = Math.Max(current.level + current.width + spacing + current.trailing, position);
			}
			cell = cell.Succ();
			if (cell == null)
			{
				break;
			}
			current = (FrontierSegment)cell.Info;
			spacing = Math.Max(label.leftSpacing, current.gap);
		}
		// Within neighborTolerance of either end, a neighbour whose side flag differs from the
		// item's still raises it; on the left the check looks past that neighbour to the segment
		// before it.
		if (insertedCell.Pred() != null)
		{
			FrontierSegment before = (FrontierSegment)insertedCell.Pred().Info;
			if (before.start + neighborTolerance > label.Start && before.IsUpper != startMarker.IsUpper && insertedCell.Pred().Pred() != null)
			{
				before = (FrontierSegment)insertedCell.Pred().Pred().Info;
				position = Math.Max(position, before.level + before.width + before.trailing + Math.Max(before.gap, label.leftSpacing));
			}
		}
		if (insertedCell.Succ() != null)
		{
			FrontierSegment after = (FrontierSegment)insertedCell.Succ().Info;
			if (after.start - neighborTolerance < label.End && after.IsUpper != endMarker.IsUpper)
			{
				position = Math.Max(position, after.level + after.width + after.trailing + Math.Max(after.gap, label.leftSpacing));
			}
		}
		position += label.halfSize + label.lowerSpacing;
		position = gridSnapper.SnapUp(position);
		// The placeholder becomes the item's segment: level is its centre, width its halfSize, gap
		// its rightSpacing and trailing its upperSpacing, so later items keep that clearance. The
		// segment inserted at End restores the level in effect there, made flat.
		insertedCell.Info = new FrontierSegment(label.Start, position, 0, label.halfSize, label.rightSpacing, label.upperSpacing, label.kind == 2 || label.kind == 0);
		frontier.InsertAfter(new FrontierSegment(label.End, previous.level, 0, previous.width, previous.gap, previous.trailing, label.kind == 0 || label.kind == 1), insertedCell);
		label.Position = position;
		// extent keeps the worst overrun of maxBound; a centre of 9 with maxBound 6 makes it at
		// least 3.
		extent = Math.Max(extent, position - label.maxBound);
		maxPosition = Math.Max(maxPosition, position);
	}

	/// <summary>
	/// Height an item needs above segment at position: the segment's level along its slope, plus
	/// width, clearance and trailing, at least minBound. A position of double.MaxValue skips the
	/// slope term.
	/// </summary>
	private static double LevelAt(FrontierSegment segment, double position, LabelItem label)
	{
		double level = (position == double.MaxValue) ? segment.level : (segment.level + (position - segment.start) * segment.slope);
		return Math.Max(label.minBound, level + segment.width + Math.Max(segment.gap, label.leftSpacing) + segment.trailing);
	}

	/// <summary>
	/// Kind 1 gets the falling shape, kind 2 the rising one, and free and fixed items the symmetric
	/// trapezoid; each returns the height of its highest part plus halfSize, which feeds extent and
	/// maxPosition.
	/// </summary>
	private void PlaceRotated(YList frontier, LabelItem label)
	{
		sbyte kind = label.Kind();
		double position;
		if (kind != 1)
		{
			if (kind != 2)
			{
				position = PlaceRotatedFree(frontier, label);
			}
			else
			{
				position = PlaceRotatedAbove(frontier, label);
			}
		}
		else
		{
			position = PlaceRotatedBelow(frontier, label);
		}
		extent = Math.Max(extent, position - label.maxBound);
		maxPosition = Math.Max(maxPosition, position);
	}

	/// <summary>
	/// Centre height an item needs above segment at position, following the segment's slope: level
	/// plus width, clearance, the item's halfSize and trailing, at least minBound, plus
	/// lowerSpacing. FlatLevel below is the same without the slope term.
	/// </summary>
	private static double SlopedLevel(FrontierSegment segment, double position, LabelItem label)
	{
		return Math.Max(label.minBound, segment.level + segment.width + Math.Max(segment.gap, label.leftSpacing) + label.halfSize + (position - segment.start) * segment.slope + segment.trailing) + label.lowerSpacing;
	}

	private static double FlatLevel(FrontierSegment segment, LabelItem label)
	{
		return Math.Max(label.minBound, segment.level + segment.width + Math.Max(segment.gap, label.leftSpacing) + label.halfSize + segment.trailing) + label.lowerSpacing;
	}

	/// <summary>
	/// Fits a symmetric trapezoid over the item: a rise with slope 1 from Start, a plateau, and a
	/// fall with slope -1 to End, each slant rise long. Walking the segments in order, a
	/// requirement in the rise, plateau or fall region lifts the whole shape until its slanted or
	/// flat part clears it; the plateau height becomes Position and the shape is merged into the
	/// frontier with a terminator at End.
	/// </summary>
	private double PlaceRotatedFree(YList frontier, LabelItem label)
	{
		ListCell cell = frontier.FirstCell;
		FrontierSegment current = (FrontierSegment)cell.Info;
		FrontierSegment previous = current;
		while (label.Start - label.halfSize - Math.Max(label.leftSpacing, current.gap) > current.start + current.width)
		{
			previous = current;
			cell = cell.Succ();
			if (cell != null)
			{
				current = (FrontierSegment)cell.Info;
			}
		}
		double minLevel = label.minBound;
		while (cell != null && label.Start > current.start)
		{
			if (!current.IsUpper)
			{
				if (previous != null)
				{
					minLevel = Math.Max(minLevel, FlatLevel(previous, label));
				}
				minLevel = Math.Max(minLevel, FlatLevel(current, label));
			}
			previous = current;
			cell = cell.Succ();
			if (cell != null)
			{
				current = (FrontierSegment)cell.Info;
			}
		}
		double rise = (label.Size + Math.Tan(0.39269908169872414) * label.halfSize) / Sqrt2;
		rise = gridSnapper.SnapUp(rise);
		double length = label.End - label.Start;
		// Short items get a rise of 35% of their length, leaving 30% for the plateau: length 30
		// with rise 12 is short (30 is at most 36) and gets rise 10.5 and a 9-unit plateau.
		if (length <= rise * 3.0)
		{
			rise = length * 0.35;
		}
		double start = label.Start;
		double end = label.End;
		double riseEnd = start + rise;
		double fallStart = end - rise;
		double upSlope = 1;
		double downSlope = -1;
		double riseHeight = (riseEnd - start) * upSlope;
		double baseLevel = Math.Max(minLevel, SlopedLevel(previous, start, label));
		while (cell != null && current.start < riseEnd)
		{
			double x = current.start;
			double sloped = SlopedLevel(previous, x, label);
			double flat = FlatLevel(current, label);
			double required = Math.Max(sloped, flat);
			// The rising edge at x lies (x - start) above baseLevel; a requirement above it lifts
			// baseLevel by the difference.
			double available = baseLevel + (current.start - start) * upSlope;
			if (required > available)
			{
				baseLevel = required - (x - start) * upSlope;
			}
			previous = current;
			cell = cell.Succ();
			if (cell != null)
			{
				current = (FrontierSegment)cell.Info;
			}
		}
		// The plateau sits rise above the base, and a requirement at riseEnd above that lifts
		// both.
		double riseTop = baseLevel + riseHeight;
		double atRiseEnd = SlopedLevel(previous, riseEnd, label);
		if (atRiseEnd > riseTop)
		{
			baseLevel = atRiseEnd - riseHeight;
		}
		double topLevel = baseLevel + riseHeight;
		while (cell != null && current.start < fallStart)
		{
			double x = current.start;
			double sloped = SlopedLevel(previous, x, label);
			double flat = FlatLevel(current, label);
			double required = Math.Max(sloped, flat);
			if (required > topLevel)
			{
				topLevel = required;
				baseLevel = topLevel - riseHeight;
			}
			previous = current;
			cell = cell.Succ();
			if (cell != null)
			{
				current = (FrontierSegment)cell.Info;
			}
		}
		double atFallStart = SlopedLevel(previous, fallStart, label);
		if (atFallStart > topLevel)
		{
			topLevel = atFallStart;
			baseLevel = topLevel - riseHeight;
		}
		double endLevel = topLevel;
		while (cell != null && current.start < end)
		{
			double x = current.start;
			double sloped = SlopedLevel(previous, x, label);
			double flat = FlatLevel(current, label);
			double required = Math.Max(sloped, flat);
			// On the fall the edge drops one unit per unit of x after fallStart, so a requirement
			// above it raises the plateau and the base with it.
			double available = endLevel + (x - fallStart) * downSlope;
			if (required > available)
			{
				endLevel = required - (x - fallStart) * downSlope;
				topLevel = endLevel;
				baseLevel = topLevel - riseHeight;
			}
			previous = current;
			cell = cell.Succ();
			if (cell != null)
			{
				current = (FrontierSegment)cell.Info;
			}
		}
		double endAvailable = endLevel + (end - fallStart) * downSlope;
		double atEnd = SlopedLevel(previous, end, label);
		if (atEnd > endAvailable)
		{
			endLevel = atEnd - (end - fallStart) * downSlope;
			topLevel = endLevel;
			baseLevel = topLevel - riseHeight;
		}
		// Segments just beyond End but within reach of the item's clearance still lift the fall
		// when their side flag is not set.
		while (cell != null)
		{
			if (label.End + label.halfSize + Math.Max(label.leftSpacing, current.gap) <= current.start - current.width)
			{
				break;
			}
			double x = current.start;
			if (!current.IsUpper)
			{
				double flat = FlatLevel(current, label);
				double available = endLevel + (x - fallStart) * downSlope;
				if (flat > available)
				{
					endLevel = flat - (x - fallStart) * downSlope;
					topLevel = endLevel;
					baseLevel = topLevel - riseHeight;
				}
			}
			previous = current;
			cell = cell.Succ();
			if (cell != null)
			{
				current = (FrontierSegment)cell.Info;
			}
		}
		// Only the plateau is snapped, and the fall then starts from the snapped plateau height.
		topLevel = gridSnapper.SnapUp(topLevel);
		endLevel = topLevel;
		YList segments = new YList();
		// With the grid on, a zero-length item gets one flat segment ending one unit to its right;
		// otherwise the shape is rise, plateau, fall and a terminator at End whose double.MinValue
		// level MergeFrontier replaces when an old segment follows.
		if (gridSnapper.IsEnabled() && label.End - label.Start >= 3.0 * rise)
		{
			if (start != end)
			{
				segments.Add(new FrontierSegment(start, baseLevel, upSlope, label.halfSize, label.rightSpacing, label.upperSpacing, true));
				segments.Add(new FrontierSegment(riseEnd, topLevel, 0, label.halfSize, label.rightSpacing, label.upperSpacing, true));
				segments.Add(new FrontierSegment(fallStart, endLevel, downSlope, label.halfSize, label.rightSpacing, label.upperSpacing, true));
				segments.Add(new FrontierSegment(end, double.MinValue, 0, 0, 0, true));
			}
			else
			{
				segments.Add(new FrontierSegment(start, baseLevel, 0, label.halfSize, label.rightSpacing, label.upperSpacing, true));
				segments.Add(new FrontierSegment(end + 1.0, double.MinValue, 0, 0, 0, true));
			}
		}
		else
		{
			segments.Add(new FrontierSegment(start, baseLevel, upSlope, label.halfSize, label.rightSpacing, label.upperSpacing, true));
			segments.Add(new FrontierSegment(riseEnd, topLevel, 0, label.halfSize, label.rightSpacing, label.upperSpacing, true));
			segments.Add(new FrontierSegment(fallStart, endLevel, downSlope, label.halfSize, label.rightSpacing, label.upperSpacing, true));
			segments.Add(new FrontierSegment(end, double.MinValue, 0, 0, 0, true));
		}
		MergeFrontier(frontier, segments);
		ValidateFrontier(frontier);
		// LeftPosition and RightPosition mark where the plateau begins and ends.
		label.LeftPosition = riseEnd;
		label.RightPosition = fallStart;
		label.Position = topLevel;
		return topLevel + label.halfSize;
	}

	/// <summary>
	/// Fits a shape falling with slope -1 from a high point at Start, via a plateau, to its lowest
	/// level at End. It keeps a slope -1 line through (anchor, anchorLevel) and raises it to each
	/// requirement met while walking right; requirements before riseEnd also raise the level at
	/// Start, later ones the plateau floor riseFloor. Sloped segments passed are kept in ranges for
	/// ComputeRangeShift, and short items or ones whose plateau would be shorter than rise get a
	/// single falling segment.
	/// </summary>
	private double PlaceRotatedBelow(YList frontier, LabelItem label)
	{
		ListCell cell = frontier.FirstCell;
		FrontierSegment current = (FrontierSegment)cell.Info;
		FrontierSegment previous = current;
		while (label.Start - label.halfSize - Math.Max(label.leftSpacing, current.gap) > current.start + current.width)
		{
			previous = current;
			cell = cell.Succ();
			if (cell != null)
			{
				current = (FrontierSegment)cell.Info;
			}
		}
		double minLevel = label.minBound;
		while (cell != null && label.Start > current.start)
		{
			if (current.IsUpper)
			{
				if (previous.IsUpper && (object)previous != (object)current)
				{
					minLevel = Math.Max(minLevel, FlatLevel(previous, label));
				}
				minLevel = Math.Max(minLevel, FlatLevel(current, label));
			}
			previous = current;
			cell = cell.Succ();
			if (cell != null)
			{
				current = (FrontierSegment)cell.Info;
			}
		}
		double rise = label.Size / Sqrt2;
		rise = gridSnapper.SnapUp(rise);
		double start = label.Start;
		double startLevel = Math.Max(minLevel, SlopedLevel(previous, start, label));
		double riseEnd = start + rise;
		bool riseReached = false;
		double anchor = start;
		double anchorLevel = startLevel;
		double riseFloor = label.minBound;
		IList<object> ranges = new ObjectArrayList();
		while (cell != null && label.End >= current.start)
		{
			double x = current.start;
			double sloped = SlopedLevel(previous, x, label);
			double flat = FlatLevel(current, label);
			double required = Math.Max(sloped, flat);
			if (!riseReached && current.start >= riseEnd)
			{
				double atRiseEnd = SlopedLevel(previous, riseEnd, label);
				riseFloor = Math.Max(riseFloor, atRiseEnd);
				startLevel = Math.Max(startLevel, atRiseEnd + rise);
				riseReached = true;
			}
			// The line is anchorLevel at anchor and drops one unit per unit of x; with anchor 0 at
			// level 30 it allows 20 at x = 10, so a requirement of 25 there raises anchorLevel to
			// 35.
			double available = anchorLevel - (x - anchor);
			if (required > available)
			{
				anchorLevel = required + (x - anchor);
				if (!riseReached)
				{
					startLevel = anchorLevel;
				}
				else
				{
					riseFloor = Math.Max(riseFloor, required);
				}
			}
			previous = current;
			cell = cell.Succ();
			if (cell != null)
			{
				current = (FrontierSegment)cell.Info;
			}
			if (previous.slope < 0 && previous.slope >= -1)
			{
				// The range of a falling segment runs to the next segment's start, or to
				// double.MaxValue at the end of the frontier.
				double rangeEnd = (cell != null) ? current.start : double.MaxValue;
				ranges.Add(new RangeEntry(previous, rangeEnd));
			}
		}
		double endLevel = SlopedLevel(previous, label.End, label);
		while (cell != null && label.End + label.halfSize + Math.Max(label.leftSpacing, current.gap) > current.start - current.width + Epsilon)
		{
			double x = current.start;
			if (!riseReached && x >= riseEnd)
			{
				double atRiseEnd = SlopedLevel(previous, riseEnd, label);
				riseFloor = Math.Max(riseFloor, atRiseEnd);
				startLevel = Math.Max(startLevel, atRiseEnd + rise);
				riseReached = true;
			}
			if (!current.IsUpper)
			{
				double flat = FlatLevel(current, label);
				double available = anchorLevel - (x - anchor);
				if (flat > available)
				{
					anchorLevel = flat + (x - anchor);
					if (!riseReached)
					{
						startLevel = anchorLevel;
					}
					else
					{
						riseFloor = Math.Max(riseFloor, flat);
					}
				}
			}
			previous = current;
			cell = cell.Succ();
			if (cell != null)
			{
				current = (FrontierSegment)cell.Info;
			}
		}
		double length = label.End - label.Start;
		// baseLevel is the line's height at End, but not below what the segment at End needs.
		double baseLevel = gridSnapper.SnapUp(Math.Max(anchorLevel - length, endLevel));
		YList segments = new YList();
		bool isShort = length <= rise * 3.0;
		double halfLength = length * 0.5;
		// Example with the grid off: Start 0, End 20 and rise 10 make the item short; baseLevel 5
		// gives a segment from 25 at x = 0 falling to 5 at End, with Position 15 at x = 10.
		if (isShort)
		{
			baseLevel = (gridSnapper.IsEnabled() ? gridSnapper.SnapUp(baseLevel + halfLength) : baseLevel);
			segments.Add(new FrontierSegment(label.Start, baseLevel + length, -1, label.halfSize, label.rightSpacing, label.upperSpacing, false));
			label.Position = baseLevel + halfLength;
			label.LeftPosition = label.Start + halfLength;
			label.RightPosition = label.LeftPosition;
		}
		else
		{
			if (!riseReached)
			{
				double atRiseEnd = SlopedLevel(previous, riseEnd, label);
				riseFloor = Math.Max(baseLevel + rise, atRiseEnd);
			}
			anchorLevel = gridSnapper.SnapUp(Math.Max(baseLevel + rise, riseFloor));
			// anchor is where a slope -1 line up from baseLevel at End reaches the plateau height;
			// End 100, baseLevel 5 and plateau 30 give anchor 75.
			anchor = label.End - (anchorLevel - baseLevel);
			double plateauLevel = anchorLevel;
			double excess = startLevel - plateauLevel;
			double plateauStart;
			// The plateau begins where the fall from startLevel reaches it, but at least rise
			// after Start; a drop smaller than rise raises startLevel to plateau plus rise
			// instead.
			if (excess >= rise)
			{
				plateauStart = start + excess;
			}
			else
			{
				plateauStart = start + rise;
				startLevel = plateauLevel + rise;
			}
			if (anchor - plateauStart < rise)
			{
				baseLevel = (gridSnapper.IsEnabled() ? gridSnapper.SnapUp(baseLevel + halfLength) : baseLevel);
				segments.Add(new FrontierSegment(label.Start, baseLevel + length, -1, label.halfSize, label.rightSpacing, label.upperSpacing, false));
				label.Position = baseLevel + halfLength;
				label.LeftPosition = label.Start + halfLength;
				label.RightPosition = label.LeftPosition;
			}
			else
			{
				double[] positions = new double[]
				{
					start,
					plateauStart,
					anchor,
					label.End
				};
				double[] levels = new double[]
				{
					startLevel,
					plateauLevel,
					anchorLevel,
					baseLevel
				};
				// A sloped segment under one of the four key points can still poke through, so the
				// levels at Start, the plateau and anchor are lifted by the largest such overlap.
				double shift = ComputeRangeShift(ranges, positions, levels, label);
				if (shift > 0)
				{
					startLevel += shift;
					plateauLevel += shift;
					anchorLevel += shift;
				}
				if (gridSnapper.IsEnabled())
				{
					double snappedStart = gridSnapper.SnapUp(plateauStart);
					double offset = snappedStart - plateauStart;
					startLevel += offset;
					plateauStart = snappedStart;
					// anchor snaps up only when that leaves at least Size/√2 to End; otherwise it
					// snaps down and the plateau and start rise by one grid step.
					if (Math.Abs(gridSnapper.SnapUp(anchor) - label.End) >= label.Size / Sqrt2)
					{
						anchor = gridSnapper.SnapUp(anchor);
					}
					else
					{
						double gridSize = gridSnapper.GetGridSize();
						anchor = gridSnapper.SnapDown(anchor);
						plateauLevel += gridSize;
						startLevel += gridSize;
					}
				}
				segments.Add(new FrontierSegment(start, startLevel, -1, label.halfSize, label.rightSpacing, label.upperSpacing, false));
				segments.Add(new FrontierSegment(plateauStart, plateauLevel, 0, label.halfSize, label.rightSpacing, label.upperSpacing, true));
				segments.Add(new FrontierSegment(anchor, anchorLevel, -1, label.halfSize, label.rightSpacing, label.upperSpacing, true));
				label.Position = plateauLevel;
				label.LeftPosition = plateauStart;
				label.RightPosition = anchor;
			}
		}
		segments.Add(new FrontierSegment(label.End, double.MinValue, 0, 0, 0, true));
		MergeFrontier(frontier, segments);
		ValidateFrontier(frontier);
		// Position plus the run from Start to LeftPosition retraces the falling edge, so this is
		// the height at Start plus halfSize.
		return label.Position + label.LeftPosition - label.Start + label.halfSize;
	}

	/// <summary>
	/// Mirror of PlaceRotatedBelow in x: walks from the frontier's last segment leftwards and fits
	/// a shape rising with slope 1 from baseLevel at Start, via a plateau, to its highest point at
	/// End. Requirements between fallStart and End raise endLevel, those further left the plateau
	/// floor, and segments with slope between 0 and 1 are collected for ComputeRangeShift.
	/// </summary>
	private double PlaceRotatedAbove(YList frontier, LabelItem label)
	{
		ListCell cell = frontier.LastCell;
		FrontierSegment current = (FrontierSegment)cell.Info;
		FrontierSegment previous = current;
		while (label.End + label.halfSize + Math.Max(label.leftSpacing, current.gap) < current.start + current.width)
		{
			previous = current;
			cell = cell.Pred();
			if (cell != null)
			{
				current = (FrontierSegment)cell.Info;
			}
		}
		double minLevel = label.minBound;
		while (cell != null && label.End < current.start)
		{
			if (current.IsUpper)
			{
				if (previous.IsUpper && (object)previous != (object)current)
				{
					minLevel = Math.Max(minLevel, FlatLevel(previous, label));
				}
				minLevel = Math.Max(minLevel, FlatLevel(current, label));
			}
			previous = current;
			cell = cell.Pred();
			if (cell != null)
			{
				current = (FrontierSegment)cell.Info;
			}
		}
		double rise = label.Size / Sqrt2;
		rise = gridSnapper.SnapUp(rise);
		double end = label.End;
		double endLevel = Math.Max(minLevel, SlopedLevel(current, end, label));
		double fallStart = end - rise;
		bool fallReached = false;
		double start = label.Start;
		double anchor = end;
		double anchorLevel = endLevel;
		double fallFloor = label.minBound;
		ObjectArrayList ranges = new ObjectArrayList();
		while (cell != null && label.Start <= previous.start)
		{
			double x = previous.start;
			double flat = FlatLevel(previous, label);
			double sloped = SlopedLevel(current, x, label);
			double required = Math.Max(flat, sloped);
			if (current.slope > 0 && current.slope < 1)
			{
				ranges.Add(new RangeEntry(current, previous.start));
			}
			// Here the line rises to the right: it is anchorLevel at anchor, which stays at End,
			// and one unit lower per unit to the left.
			double available = anchorLevel - (anchor - x);
			if (required > available)
			{
				anchorLevel = required + (anchor - x);
				if (!fallReached)
				{
					endLevel = anchorLevel;
				}
				else
				{
					fallFloor = Math.Max(fallFloor, required);
				}
			}
			if (!fallReached && current.start < fallStart)
			{
				double atFallStart = SlopedLevel(current, fallStart, label);
				fallFloor = Math.Max(fallFloor, atFallStart);
				endLevel = Math.Max(endLevel, atFallStart + rise);
				fallReached = true;
			}
			previous = current;
			cell = cell.Pred();
			if (cell != null)
			{
				current = (FrontierSegment)cell.Info;
			}
		}
		double startSloped = SlopedLevel(previous, label.Start, label);
		while (cell != null && label.Start - label.halfSize - Math.Max(label.leftSpacing, current.gap) < previous.start + previous.width - Epsilon)
		{
			double x = previous.start;
			if (!current.IsUpper)
			{
				double flat = FlatLevel(previous, label);
				double available = anchorLevel - (anchor - x);
				if (flat > available)
				{
					anchorLevel = flat + (anchor - x);
					if (!fallReached)
					{
						endLevel = anchorLevel;
					}
					else
					{
						fallFloor = Math.Max(fallFloor, flat);
					}
				}
			}
			if (!fallReached && current.start < fallStart)
			{
				double atFallStart = SlopedLevel(current, fallStart, label);
				fallFloor = Math.Max(fallFloor, atFallStart);
				endLevel = Math.Max(endLevel, atFallStart + rise);
				fallReached = true;
			}
			previous = current;
			cell = cell.Pred();
			if (cell != null)
			{
				current = (FrontierSegment)cell.Info;
			}
		}
		double length = label.End - label.Start;
		double baseLevel = gridSnapper.SnapUp(Math.Max(anchorLevel - length, startSloped));
		YList segments = new YList();
		bool isShort = length <= rise * 3.0;
		double halfLength = length * 0.5;
		if (isShort)
		{
			baseLevel = (gridSnapper.IsEnabled() ? gridSnapper.SnapUp(baseLevel + halfLength) : baseLevel);
			segments.Add(new FrontierSegment(start, baseLevel, 1, label.halfSize, label.rightSpacing, label.upperSpacing, true));
			label.Position = baseLevel + halfLength;
			label.LeftPosition = start + halfLength;
			label.RightPosition = label.LeftPosition;
		}
		else
		{
			if (!fallReached)
			{
				double atFallStart = SlopedLevel(previous, fallStart, label);
				fallFloor = Math.Max(baseLevel + rise, atFallStart);
			}
			double plateauLevel = gridSnapper.SnapUp(Math.Max(baseLevel + rise, fallFloor));
			// The plateau starts where a slope 1 line from baseLevel at Start reaches the plateau
			// height.
			double plateauStart = label.Start + (plateauLevel - baseLevel);
			double fallLevel = plateauLevel;
			double excess = endLevel - fallLevel;
			double fallPosition;
			if (excess >= rise)
			{
				fallPosition = end - excess;
			}
			else
			{
				fallPosition = end - rise;
				endLevel = fallLevel + rise;
			}
			if (fallPosition - plateauStart < rise)
			{
				baseLevel = (gridSnapper.IsEnabled() ? gridSnapper.SnapUp(baseLevel + halfLength) : baseLevel);
				segments.Add(new FrontierSegment(start, baseLevel, 1, label.halfSize, label.rightSpacing, label.upperSpacing, true));
				label.Position = baseLevel + halfLength;
				label.LeftPosition = start + halfLength;
				label.RightPosition = label.LeftPosition;
			}
			else
			{
				double[] positions = new double[]
				{
					start,
					plateauStart,
					fallPosition,
					end
				};
				double[] levels = new double[]
				{
					baseLevel,
					plateauLevel,
					fallLevel,
					endLevel
				};
				double shift = ComputeRangeShift(ranges, positions, levels, label);
				if (shift > 0)
				{
					baseLevel += shift;
					plateauLevel += shift;
					fallLevel += shift;
				}
				if (gridSnapper.IsEnabled())
				{
					double gridSize = gridSnapper.GetGridSize();
					if (Math.Abs(start - gridSnapper.SnapDown(plateauStart)) >= label.Size / Sqrt2)
					{
						double snappedDown = gridSnapper.SnapDown(plateauStart);
						baseLevel = baseLevel + plateauStart - snappedDown;
						plateauStart = snappedDown;
					}
					else
					{
						double snappedUp = gridSnapper.SnapUp(plateauStart);
						baseLevel += snappedUp - plateauStart;
						plateauStart = snappedUp;
						plateauLevel += gridSize;
					}
					fallPosition = gridSnapper.SnapDown(fallPosition);
				}
				segments.Add(new FrontierSegment(start, baseLevel, 1, label.halfSize, label.rightSpacing, label.upperSpacing, true));
				segments.Add(new FrontierSegment(plateauStart, plateauLevel, 0, label.halfSize, label.rightSpacing, label.upperSpacing, true));
				segments.Add(new FrontierSegment(fallPosition, fallLevel, 1, label.halfSize, label.rightSpacing, label.upperSpacing, true));
				label.Position = plateauLevel;
				label.LeftPosition = plateauStart;
				label.RightPosition = fallPosition;
			}
		}
		segments.Add(new FrontierSegment(label.End, double.MinValue, 0, 0, 0, false));
		MergeFrontier(frontier, segments);
		ValidateFrontier(frontier);
		// Returns the height at End plus halfSize, the top of the rising shape.
		return label.Position + label.End - label.RightPosition + label.halfSize;
	}

	/// <summary>
	/// Largest amount by which a recorded sloped segment, evaluated with SlopedLevel at a key
	/// position it covers, rises above the shape's level there; snapped up, and 0 when no ranges
	/// were recorded. Example: a slope needing 32 at the plateau start where the plateau is 30
	/// gives a shift of 2 before snapping.
	/// </summary>
	private double ComputeRangeShift(IList<object> ranges, double[] positions, double[] levels, LabelItem label)
	{
		if (ranges != null && !CollectionExtensions.IsEmptyCollection<object>(ranges))
		{
			double shift = 0.0;
			IToggleable iterator = CollectionExtensions.AsIterator<object>(ranges);
			while (iterator.IsEnabled())
			{
				RangeEntry range = (RangeEntry)iterator.GetValue();
				for (int i = 0; i < positions.Length; i++)
				{
					double position = positions[i];
					if (range.Covers(position))
					{
						double level = SlopedLevel(range.Segment(), position, label);
						shift = Math.Max(shift, level - levels[i]);
					}
				}
			}
			return gridSnapper.SnapUp(shift);
		}
		return 0;
	}

	/// <summary>
	/// Inserts a placed shape, whose last segment is a terminator, into a frontier ordered by
	/// start. New segments go before the first old segment starting at or after the shape's start,
	/// old segments starting before the terminator are removed, and the terminator takes the
	/// covered segment's level and slope at its x, or is dropped when an old segment starts exactly
	/// there. Example: old segments at 0 (level 10, flat) and 50 with new ones at 10, 20, 30 and a
	/// terminator at 40 give 0, 10, 20, 30, 40 at level 10, then 50. A shape starting after all old
	/// starts, or an empty frontier, is appended unchanged.
	/// </summary>
	private static void MergeFrontier(YList frontier, YList segments)
	{
		if (frontier.IsEmpty())
		{
			frontier.Splice(segments);
			return;
		}
		if (!segments.IsEmpty())
		{
			ListCell cell = frontier.FirstCell;
			ListCell newCell = segments.FirstCell;
			FrontierSegment replaced = null;
			while (cell != null && GetStart(cell) < GetStart(newCell))
			{
				replaced = (FrontierSegment)cell.Info;
				cell = cell.Succ();
			}
			if (cell == null)
			{
				frontier.Splice(segments);
				return;
			}
			ListCell lastNewCell = segments.LastCell;
			while (newCell != null)
			{
				ListCell nextNewCell = newCell.Succ();
				frontier.InsertCellBefore(newCell, cell);
				newCell = nextNewCell;
			}
			FrontierSegment lastSegment = (FrontierSegment)lastNewCell.Info;
			while (cell != null && GetStart(cell) < lastSegment.start)
			{
				replaced = (FrontierSegment)frontier.RemoveCell(cell);
				cell = cell.Succ();
			}
			if (replaced != null && cell != null)
			{
				if (GetStart(cell) == lastSegment.start)
				{
					frontier.RemoveCell(lastNewCell);
					return;
				}
				// The terminator continues the covered segment from its own x: level plus (x -
				// start) times slope.
				double level = replaced.level + (lastSegment.start - replaced.start) * replaced.slope;
				FrontierSegment info = new FrontierSegment(lastSegment.start, level, replaced.slope, replaced.width, replaced.gap, replaced.trailing, lastSegment.IsUpper);
				lastNewCell.Info = info;
			}
		}
	}

	private static double GetStart(ListCell cell)
	{
		return ((FrontierSegment)cell.Info).start;
	}

	/// <summary>
	/// Throws InvalidOperationException when a cell holds no segment or starts decrease; equal
	/// starts are allowed.
	/// </summary>
	private void ValidateFrontier(YList frontier)
	{
		double previousStart = double.MinValue;
		for (ListCell cell = frontier.FirstCell; cell != null; cell = cell.Succ())
		{
			if (cell.Info == null)
			{
				throw new InvalidOperationException("Cell.getInfo = null: " + cell);
			}
			FrontierSegment segment = (FrontierSegment)cell.Info;
			if (segment.start < previousStart)
			{
				throw new InvalidOperationException("Wrong sorting of frontier!");
			}
			previousStart = segment.start;
		}
	}

	/// <summary>
	/// Looks the key up among items, then as a group member through its list; a member key returns
	/// the group's merged item, or null before CreateGroupItems has made it. Unknown keys throw
	/// ArgumentException.
	/// </summary>
	private LabelItem GetLabelItem(object key)
	{
		LabelItem label = (LabelItem)items[key];
		if (label == null)
		{
			object group = groupOfItem[key];
			if (group != null)
			{
				return (LabelItem)items[group];
			}
			throw new ArgumentException("No such key registered!");
		}
		return label;
	}

	/// <summary>
	/// While this is on, PlaceLabel leaves items below smallLabelThreshold unplaced with a NaN
	/// position.
	/// </summary>
	[System.Runtime.CompilerServices.SpecialName]
	public virtual bool GetHideSmallLabels()
	{
		return hideSmallLabels;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual void SetHideSmallLabels(bool value)
	{
		hideSmallLabels = value;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual double GetSmallLabelThreshold()
	{
		return smallLabelThreshold;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual void SetSmallLabelThreshold(double value)
	{
		smallLabelThreshold = value;
	}
}
