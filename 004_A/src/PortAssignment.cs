/*
 * Collects the port candidates for the source and target ends of one route and prepares them for a
 * polyline router, starting either from a layout-graph edge with its routing context or from a
 * path request. Both constructors run Initialize. It stores each side's raw list, merged with that
 * end node's layout keys, then builds working copies with blocked candidates removed and splits
 * off the fixed ones. It then normalizes target costs and computes absolute points for fixed
 * candidates. The router later asks which candidates suit a pair of partition cells or an
 * interval, and reports its choices back through ApplyCandidates and ApplyPath. In every
 * two-element array, index 0 is the source side and index 1 the target side.
 */
using System;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout;
using zaldaNia.Layout.Router.Polyline;

internal class PortAssignment
{
	internal PortAssignment(Edge edge, PolylineRoutingContext context)
	{
		this.InitializeFromEdge(edge, context);
	}

	internal PortAssignment(PathRequest request)
	{
		this.InitializeFromRequest(request);
	}

	public virtual void InitializeFromEdge(Edge edge, PolylineRoutingContext context)
	{
		// Node bounds are read from the edge's graph, so the edge must belong to a LayoutGraph or
		// the cast fails.
		LayoutGraph layoutGraph = (LayoutGraph)edge.Graph;
		this.sourceBounds = layoutGraph.GetBoundingBox(edge.Source);
		this.targetBounds = layoutGraph.GetBoundingBox(edge.Target);
		// The first call gathers source-end candidates and the second target-end candidates;
		// either result may be null when the context offers neither candidates nor a constraint.
		IList<object> list = this.GetEdgeCandidates(edge, context, true);
		IList<object> list2 = this.GetEdgeCandidates(edge, context, false);
		LayoutDataKeys sourceKeys = LayoutDataKeys.ForNode(edge.Source);
		LayoutDataKeys targetKeys = LayoutDataKeys.ForNode(edge.Target);
		this.Initialize(list, list2, sourceKeys, targetKeys);
	}

	public virtual void InitializeFromRequest(PathRequest request)
	{
		this.sourceBounds = request.Source.Bounds;
		this.targetBounds = request.Target.Bounds;
		ICollection<object> sourcePortCandidates = request.SourcePortCandidates;
		ICollection<object> targetPortCandidates = request.TargetPortCandidates;
		IList<object> sourceList = (sourcePortCandidates != null) ? new ObjectArrayList(sourcePortCandidates) : null;
		IList<object> targetList = (targetPortCandidates != null) ? new ObjectArrayList(targetPortCandidates) : null;
		LayoutDataKeys sourceKeys;
		// Layout keys exist only for a request end that is a node; otherwise the side stays null,
		// which later skips blocked-candidate filtering and makes ApplyCandidates and ApplyPath do
		// nothing for that end.
		if (!request.IsAtSourceNode())
		{
			sourceKeys = null;
		}
		else
		{
			sourceKeys = LayoutDataKeys.ForNode((Node)request.Source.Data);
		}
		LayoutDataKeys targetKeys;
		if (!request.IsAtTargetNode())
		{
			targetKeys = null;
		}
		else
		{
			targetKeys = LayoutDataKeys.ForNode((Node)request.Target.Data);
		}
		this.Initialize(sourceList, targetList, sourceKeys, targetKeys);
	}

	private void Initialize(IList<object> sourceCandidates, IList<object> targetCandidates, LayoutDataKeys sourceKeys, LayoutDataKeys targetKeys)
	{
		// The order matters: SetupSide fills originalCandidates and layoutKeys, ComputeCandidates
		// derives candidates and fixedCandidates from them, and ComputePortPoints reads
		// fixedCandidates, so swapping the last two calls would leave port points uncomputed.
		this.candidates = new IList<object>[2];
		this.originalCandidates = new IList<object>[2];
		this.fixedCandidates = new IList<object>[2];
		this.layoutKeys = new LayoutDataKeys[2];
		this.SetupSide(sourceCandidates, sourceKeys, true);
		this.SetupSide(targetCandidates, targetKeys, false);
		this.ComputeCandidates();
		this.ComputePortPoints();
	}

	private IList<object> GetEdgeCandidates(Edge edge, PolylineRoutingContext context, bool atSource)
	{
		ICollection<object> collection = context.GetPortCandidates(edge, atSource);
		IList<object> result = (collection != null) ? new ObjectArrayList(collection) : null;
		// A port constraint becomes one extra candidate appended after any explicit candidates,
		// and a list is created for it when there were none.
		PortConstraint portConstraint = context.GetPortConstraint(edge, atSource);
		if (portConstraint != null)
		{
			PortCandidate value = this.CreateCandidate(portConstraint, edge, atSource);
			if (result == null)
			{
				result = new ObjectArrayList(1);
			}
			result.Add(value);
		}
		return result;
	}

	private void SetupSide(IList<object> sideCandidates, LayoutDataKeys keys, bool atSource)
	{
		int index = atSource ? 0 : 1;
		this.layoutKeys[index] = keys;
		// There are four cases. With no candidates and no keys the side stays null, and with no
		// candidates but keys present the node's own candidates are used. With candidates but no
		// keys they are used as given. With both, the node's blocked candidates are removed from
		// the given list in place.
		bool flag = sideCandidates == null || CollectionExtensions.IsEmptyCollection(sideCandidates);
		IList<object> result;
		if (flag && keys == null)
		{
			result = null;
		}
		else if (flag)
		{
			result = keys.GetCandidates();
		}
		else if (keys == null)
		{
			result = sideCandidates;
		}
		else
		{
			IList<object> blocked = keys.GetBlockedCandidates();
			CollectionExtensions.RemoveRange(sideCandidates, blocked);
			result = sideCandidates;
		}
		this.originalCandidates[index] = result;
	}

	private PortCandidate CreateCandidate(PortConstraint portConstraint, Edge edge, bool atSource)
	{
		int num;
		// A constraint open to any side uses 255 as its direction value; otherwise the
		// constraint's side value is converted through sbyte.
		if (!portConstraint.AtAnySide)
		{
			num = (int)((sbyte)portConstraint.Side);
		}
		else
		{
			num = 255;
		}
		int direction = num;
		// A strong constraint yields a candidate at the edge's current relative port point with
		// cost 0, while a weak one carries only the direction.
		if (portConstraint.Strong)
		{
			LayoutGraph layoutGraph = (LayoutGraph)edge.Graph;
			YPoint yPoint = atSource ? layoutGraph.GetSourcePointRel(edge) : layoutGraph.GetTargetPointRel(edge);
			return PortCandidate.CreateCandidate(yPoint.X, yPoint.Y, (PortDirections)direction, 0.0);
		}
		return PortCandidate.CreateCandidate((PortDirections)direction);
	}

	/// <summary>
	/// The working lists are rebuilt from originalCandidates and blocked candidates are removed
	/// again, so calling this later reflects the keys' current blocked set. Costs are computed only
	/// for the target side.
	/// </summary>
	public virtual void ComputeCandidates()
	{
		if (this.originalCandidates[0] != null)
		{
			this.candidates[0] = new ObjectArrayList(this.originalCandidates[0]);
			if (this.layoutKeys[0] != null)
			{
				CollectionExtensions.RemoveRange(this.candidates[0], this.layoutKeys[0].GetBlockedCandidates());
			}
			this.fixedCandidates[0] = this.FilterFixed(this.candidates[0]);
		}
		else
		{
			this.candidates[0] = ListUtilities.EmptyList;
			this.fixedCandidates[0] = ListUtilities.EmptyList;
		}
		if (this.originalCandidates[1] != null)
		{
			this.candidates[1] = new ObjectArrayList(this.originalCandidates[1]);
			if (this.layoutKeys[1] != null)
			{
				CollectionExtensions.RemoveRange(this.candidates[1], this.layoutKeys[1].GetBlockedCandidates());
			}
			this.fixedCandidates[1] = this.FilterFixed(this.candidates[1]);
			this.ComputeCosts(this.candidates[1]);
			return;
		}
		this.candidates[1] = ListUtilities.EmptyList;
		this.fixedCandidates[1] = ListUtilities.EmptyList;
	}

	private void ComputeCosts(IList<object> list)
	{
		// Two passes are made: the first finds the lowest cost, and the second stores each cost
		// minus that minimum. For example, costs 3, 5 and 8 are stored as 0, 2 and 5.
		this.costMap = Maps.CreateHashedDataMap();
		double num = double.MaxValue;
		IToggleable iterator = CollectionExtensions.AsIterator(list);
		while (iterator.IsEnabled())
		{
			PortCandidate portCandidate = (PortCandidate)iterator.GetValue();
			if (portCandidate.Cost < num)
			{
				num = portCandidate.Cost;
			}
		}
		IToggleable iterator2 = CollectionExtensions.AsIterator(list);
		while (iterator2.IsEnabled())
		{
			PortCandidate portCandidate2 = (PortCandidate)iterator2.GetValue();
			this.costMap.SetDouble(portCandidate2, portCandidate2.Cost - num);
		}
	}

	public virtual double GetCost(PortCandidate portCandidate)
	{
		// Returns the cost relative to the cheapest target candidate, as stored by ComputeCosts.
		return this.costMap.GetDouble(portCandidate);
	}

	/// <summary>
	/// Keeps only fixed candidates, in their original order, and turns a null list into the shared
	/// empty list.
	/// </summary>
	public virtual IList<object> FilterFixed(IList<object> list)
	{
		if (list == null)
		{
			return ListUtilities.EmptyList;
		}
		IList<object> result = new ObjectArrayList(list.Count);
		IToggleable iterator = CollectionExtensions.AsIterator(list);
		while (iterator.IsEnabled())
		{
			PortCandidate portCandidate = (PortCandidate)iterator.GetValue();
			if (portCandidate.Fixed)
			{
				result.Add(portCandidate);
			}
		}
		return result;
	}

	/// <summary>
	/// Keeps candidates whose direction matches the side where the next cell touches the node's
	/// cell. For the target end the arguments are swapped, so secondCell is taken as the node cell.
	/// An empty shared list is returned rather than null.
	/// </summary>
	public virtual IList<object> SelectCellCandidates(IList<object> list, PartitionCell firstCell, PartitionCell secondCell, bool atSource)
	{
		if (list != null && !CollectionExtensions.IsEmptyCollection(list))
		{
			IList<object> result = null;
			IToggleable iterator = CollectionExtensions.AsIterator(list);
			while (iterator.IsEnabled())
			{
				PortCandidate portCandidate = (PortCandidate)iterator.GetValue();
				if (PortAssignment.IsAdjacentInDirection(atSource ? firstCell : secondCell, atSource ? secondCell : firstCell, portCandidate))
				{
					if (result == null)
					{
						result = new ObjectArrayList(5);
					}
					result.Add(portCandidate);
				}
			}
			if (result != null)
			{
				return result;
			}
		}
		return ListUtilities.EmptyList;
	}

	public virtual IList<object> GetPathCandidates(Path path, bool atSource)
	{
		int num = path.Length();
		// The source end uses entrances 0 and 1, and the target end uses the last two; for a path
		// of length 5 these are entrances 3 and 4. In both cases the interval comes from the
		// second entrance.
		CellEntrance entrance = path.GetEntrance(atSource ? 0 : (num - 2));
		CellEntrance entrance2 = path.GetEntrance(atSource ? 1 : (num - 1));
		return this.GetCellCandidates(entrance.Cell, entrance2.Cell, entrance2.EnterInterval, atSource);
	}

	/// <summary>
	/// A free candidate passes once its direction fits the cells. A fixed candidate passes only
	/// when the interval has collapsed to a single value equal to its port coordinate. A fixed
	/// candidate lying outside the node bounds must also lie inside the node's cell.
	/// </summary>
	public virtual IList<object> GetCellCandidates(PartitionCell firstCell, PartitionCell secondCell, OrthogonalInterval interval, bool atSource)
	{
		int index = atSource ? 0 : 1;
		if (this.candidates[index] == null)
		{
			return ListUtilities.EmptyList;
		}
		if (CollectionExtensions.IsEmptyCollection(this.candidates[index]))
		{
			return this.candidates[index];
		}
		IList<object> list = this.SelectCellCandidates(this.candidates[index], firstCell, secondCell, atSource);
		if (CollectionExtensions.IsEmptyCollection(list))
		{
			return ListUtilities.EmptyList;
		}
		IList<object> list2 = new ObjectArrayList(list.Count);
		Interval range = interval.Range;
		IToggleable iterator = CollectionExtensions.AsIterator(list);
		while (iterator.IsEnabled())
		{
			PortCandidate portCandidate = (PortCandidate)iterator.GetValue();
			if (!portCandidate.Fixed)
			{
				list2.Add(portCandidate);
			}
			else
			{
				YPoint yPoint = this.GetPortPoint(portCandidate, atSource);
				// A vertical interval is compared on Y and a horizontal one on X; for example, a
				// vertical interval with Min 20 and Size 0 keeps a fixed port at y = 20.
				double value = interval.Vertical ? yPoint.Y : yPoint.X;
				YRectangle yrectangle = atSource ? this.sourceBounds : this.targetBounds;
				if (this.IsOutside(portCandidate.XOffset, portCandidate.YOffset, yrectangle))
				{
					if ((atSource ? firstCell : secondCell).Bounds.Contains(yPoint.X, yPoint.Y) && range.Size == 0.0 && range.Min == value)
					{
						list2.Add(portCandidate);
					}
				}
				else if (range.Size == 0.0 && range.Min == value)
				{
					list2.Add(portCandidate);
				}
			}
		}
		// The result is returned read-only, so callers cannot change it.
		return ListUtilities.AsUnmodifiableList(list2);
	}

	/// <summary>
	/// A side without candidates places no restriction and returns true. Otherwise the interval's
	/// position relative to the node picks one direction. For example, a node at X = 100 faced by a
	/// vertical interval at location 90 gives West. An interval that cuts through the node's extent
	/// gives no direction and returns false.
	/// </summary>
	internal virtual bool HasCandidateFor(OrthogonalInterval interval, bool atSource)
	{
		int index = atSource ? 0 : 1;
		if (this.candidates[index] == null)
		{
			return true;
		}
		if (CollectionExtensions.IsEmptyCollection(this.candidates[index]))
		{
			return true;
		}
		YRectangle yrectangle = atSource ? this.sourceBounds : this.targetBounds;
		Interval nodeRange;
		PortDirections? direction = null;
		if (interval.Vertical)
		{
			nodeRange = new Interval(yrectangle.Y, yrectangle.Y + yrectangle.Height);
			if (yrectangle.X >= interval.Location - Epsilon)
			{
				direction = PortDirections.West;
			}
			else if (yrectangle.X + yrectangle.Width <= interval.Location + Epsilon)
			{
				direction = PortDirections.East;
			}
		}
		else
		{
			nodeRange = new Interval(yrectangle.X, yrectangle.X + yrectangle.Width);
			if (yrectangle.Y >= interval.Location - Epsilon)
			{
				direction = PortDirections.North;
			}
			else if (yrectangle.Y + yrectangle.Height <= interval.Location + Epsilon)
			{
				direction = PortDirections.South;
			}
		}
		if (direction != null)
		{
			IToggleable iterator = CollectionExtensions.AsIterator(this.candidates[index]);
			while (iterator.IsEnabled())
			{
				PortCandidate portCandidate = (PortCandidate)iterator.GetValue();
				if (portCandidate.IsInDirection(direction.Value))
				{
					// A fixed candidate needs its port coordinate inside the interval's range,
					// while a free one needs the range to intersect the node's extent along the
					// interval.
					if (portCandidate.Fixed)
					{
						YPoint yPoint = this.GetPortPoint(portCandidate, atSource);
						if (!interval.Range.Contains(interval.Vertical ? yPoint.Y : yPoint.X))
						{
							continue;
						}
						return true;
					}
					else
					{
						if (interval.Range.Intersects(nodeRange, 1.0))
						{
							return true;
						}
						continue;
					}
				}
			}
			return false;
		}
		return false;
	}

	/// <summary>
	/// Offsets are measured from the node's center, so with a width of 40 an xOffset of 25 exceeds
	/// 20 and counts as outside.
	/// </summary>
	private bool IsOutside(double xOffset, double yOffset, YRectangle bounds)
	{
		double num = bounds.Width * 0.5;
		double num2 = bounds.Height * 0.5;
		return Math.Abs(xOffset) > num + Epsilon || Math.Abs(yOffset) > num2 + Epsilon;
	}

	/// <summary>
	/// Points are stored only for fixed candidates, keyed by the candidate object.
	/// </summary>
	private void ComputePortPoints()
	{
		IList<object> list = this.fixedCandidates[0];
		IList<object> list2 = this.fixedCandidates[1];
		if (list != null)
		{
			this.sourcePortPoints = new HashMap(list.Count);
			IToggleable iterator = CollectionExtensions.AsIterator(list);
			while (iterator.IsEnabled())
			{
				PortCandidate portCandidate = (PortCandidate)iterator.GetValue();
				YPoint yPoint = PortAssignment.ComputePortPoint(portCandidate, this.sourceBounds);
				this.sourcePortPoints[portCandidate] = yPoint;
			}
		}
		if (list2 != null)
		{
			this.targetPortPoints = new HashMap(list2.Count);
			IToggleable iterator2 = CollectionExtensions.AsIterator(list2);
			while (iterator2.IsEnabled())
			{
				PortCandidate portCandidate2 = (PortCandidate)iterator2.GetValue();
				YPoint yPoint2 = PortAssignment.ComputePortPoint(portCandidate2, this.targetBounds);
				this.targetPortPoints[portCandidate2] = yPoint2;
			}
		}
	}

	public virtual IList<object> GetCandidates(bool atSource)
	{
		return this.candidates[atSource ? 0 : 1];
	}

	public virtual IList<object> GetFixedCandidates(bool atSource)
	{
		return this.fixedCandidates[atSource ? 0 : 1];
	}

	/// <summary>
	/// Returns null when no point map was built for the requested side.
	/// </summary>
	public virtual YPoint GetPortPoint(PortCandidate portCandidate, bool atSource)
	{
		if (atSource && this.sourcePortPoints != null)
		{
			return (YPoint)this.sourcePortPoints[portCandidate];
		}
		if (!atSource && this.targetPortPoints != null)
		{
			return (YPoint)this.targetPortPoints[portCandidate];
		}
		return null;
	}

	/// <summary>
	/// Marks each given candidate as assigned in the side's layout keys; when the end is not a node
	/// there are no keys and nothing happens.
	/// </summary>
	public virtual void ApplyCandidates(IList<object> list, bool atSource)
	{
		int index = atSource ? 0 : 1;
		LayoutDataKeys keys = this.layoutKeys[index];
		if (keys != null)
		{
			IToggleable iterator = CollectionExtensions.AsIterator(list);
			while (iterator.IsEnabled())
			{
				PortCandidate portCandidate = (PortCandidate)iterator.GetValue();
				keys.AssignCandidate(portCandidate);
			}
		}
	}

	/// <summary>
	/// Marks as occupied the candidates that can serve the path's first or last cell step.
	/// </summary>
	public virtual void ApplyPath(Path path, bool atSource)
	{
		LayoutDataKeys keys = this.layoutKeys[atSource ? 0 : 1];
		if (keys != null)
		{
			IToggleable iterator = CollectionExtensions.AsIterator(this.GetPathCandidates(path, atSource));
			while (iterator.IsEnabled())
			{
				PortCandidate portCandidate = (PortCandidate)iterator.GetValue();
				keys.OccupyCandidate(portCandidate);
			}
		}
	}

	/// <summary>
	/// North needs the node cell's top to meet the next cell's bottom, and the other three sides
	/// follow the same pattern. A direction outside these four always counts as adjacent.
	/// </summary>
	private static bool IsAdjacentInDirection(PartitionCell nodeCell, PartitionCell nextCell, PortCandidate portCandidate)
	{
		if (portCandidate.Direction == PortDirections.North)
		{
			return Math.Abs(nodeCell.MinY - nextCell.MaxY) < Epsilon;
		}
		if (portCandidate.Direction == PortDirections.South)
		{
			return Math.Abs(nodeCell.MaxY - nextCell.MinY) < Epsilon;
		}
		if (portCandidate.Direction == PortDirections.East)
		{
			return Math.Abs(nodeCell.MaxX - nextCell.MinX) < Epsilon;
		}
		return portCandidate.Direction != PortDirections.West || Math.Abs(nodeCell.MinX - nextCell.MaxX) < Epsilon;
	}

	/// <summary>
	/// Offsets are applied to the bounds' center; for example, X = 10, Width = 40 and XOffset = -20
	/// give x = 10.
	/// </summary>
	private static YPoint ComputePortPoint(PortCandidate portCandidate, YRectangle bounds)
	{
		double x = bounds.X + bounds.Width / 2.0 + portCandidate.XOffset;
		double y = bounds.Y + bounds.Height / 2.0 + portCandidate.YOffset;
		return new YPoint(x, y);
	}

	/// <summary>
	/// Tolerance for coordinate comparisons between cells, intervals and node bounds.
	/// </summary>
	private const double Epsilon = 1E-06;

	private YRectangle sourceBounds;

	private YRectangle targetBounds;

	/// <summary>
	/// Per-side lists produced by SetupSide, which may be null; these are the input to
	/// ComputeCandidates.
	/// </summary>
	private IList<object>[] originalCandidates;

	/// <summary>
	/// Per-side working lists that are never null after ComputeCandidates, since a missing side
	/// becomes the shared empty list.
	/// </summary>
	private IList<object>[] candidates;

	private IList<object>[] fixedCandidates;

	private LayoutDataKeys[] layoutKeys;

	private HashMap sourcePortPoints;

	private HashMap targetPortPoints;

	/// <summary>
	/// Maps each target candidate to its cost above the cheapest target candidate; it is filled
	/// only when the target side has candidates.
	/// </summary>
	private IDataMap costMap;
}
