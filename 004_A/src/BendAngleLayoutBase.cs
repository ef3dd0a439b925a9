/*
 * Builds bend points for an edge routed through a radial layout, where each LayerSlot gives a
 * ring's radius (Position) and half-width (Extent) and each RadialTreeNode gives its ring index
 * and angle. BuildBendCandidates walks the nodes in order and emits polar points, adding
 * ring-border points when bend rules are on and a midway point between rings when two consecutive
 * nodes share a ring. It then drops interior points whose angle matches both neighbours.
 * Subclasses turn these candidates into Cartesian points and pass them to RemoveCollinearPoints,
 * which thins turns sharper than the minimal bend angle.
 */
using System;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using PolarCoordinate = zaldaNia.Layout.Radial.RadialLayout.PolarCoordinate;

internal abstract class BendAngleLayoutBase : IItemFilter
{
	protected bool restrictToInnerBends = true;

	private bool applyBendRules;

	private double bendSpacing = 25.0;

	private double minimalBendAngle = 5.0;

	/// <summary>
	/// Cached cosine of MinimalBendAngle, kept in step by the constructor and setter so
	/// RemoveCollinearPoints compares cosines without calling Math.Cos per point.
	/// </summary>
	private double minimalBendAngleCosine;

	public BendAngleLayoutBase()
	{
		this.minimalBendAngleCosine = Math.Cos(this.minimalBendAngle * 3.1415926535897931 / 180.0);
	}

	public abstract IList<object> FilterItems(IList<object> items, LayerSlot[] slots);

	public virtual bool ApplyBendRules
	{
		get
		{
			return this.applyBendRules;
		}
		set
		{
			this.applyBendRules = value;
		}
	}

	public virtual double BendSpacing
	{
		get
		{
			return this.bendSpacing;
		}
		set
		{
			this.bendSpacing = value;
		}
	}

	public virtual double MinimalBendAngle
	{
		get
		{
			return this.minimalBendAngle;
		}
		set
		{
			// Accepts 0 to 90 degrees inclusive; 0 gives cosine 1, so almost no point is ever
			// removed, and 90 gives cosine 0, so any turn under a right angle is removed.
			if (value < 0.0)
			{
				throw new ArgumentException("Minimal Bend Angle must be positive");
			}
			if (value > 90.0)
			{
				throw new ArgumentException("Minimal Bend Angle must not be bigger the 90");
			}
			this.minimalBendAngle = value;
			this.minimalBendAngleCosine = Math.Cos(this.minimalBendAngle * 3.1415926535897931 / 180.0);
		}
	}

	/// <summary>
	/// Reads each item as a RadialTreeNode and indexes slots by its nodeIndex, so every node's ring
	/// must exist in slots.
	/// </summary>
	protected virtual YList BuildBendCandidates(IList<object> items, LayerSlot[] slots)
	{
		YList points = new YList();
		RadialTreeNode previous = null;
		IToggleable iterator = CollectionExtensions.AsIterator(items);
		while (iterator.IsEnabled())
		{
			RadialTreeNode current = (RadialTreeNode)iterator.GetValue();
			int layer = current.nodeIndex;
			double radius = slots[layer].Position;
			double angle = current.GetCenter();
			// Without bend rules the extent is treated as zero, so every point sits on the ring's
			// centre radius.
			double extent = (!this.ApplyBendRules) ? 0.0 : slots[layer].Extent;
			if (previous != null)
			{
				bool sameLayer;
				if (this.ApplyBendRules)
				{
					if (!this.restrictToInnerBends || previous.nodeIndex > 0)
					{
						if (Math.Abs(angle - previous.GetCenter()) > 0.0001)
						{
							double previousPosition = slots[previous.nodeIndex].Position;
							double previousExtent = slots[previous.nodeIndex].Extent;
							// Exit point on the previous ring's border facing the current ring:
							// its outer edge when moving outward or staying on the same ring, its
							// inner edge when moving inward.
							double previousRadius = (previous.nodeIndex <= layer) ? (previousPosition + previousExtent) : (previousPosition - previousExtent);
							points.Add(new PolarCoordinate(previousRadius, previous.GetCenter()));
						}
					}
				}
				// Two nodes on one ring are joined through a point between this ring and the next
				// one out, so the edge doesn't run along the ring itself.
				if (sameLayer = (previous.nodeIndex == layer))
				{
					double middleRadius;
					if (layer + 1 < slots.Length)
					{
						double nextExtent = (!this.ApplyBendRules) ? 0.0 : slots[layer + 1].Extent;
						double nextPosition = slots[layer + 1].Position;
						// E.g. radius 100, extent 10, next ring at 200 with extent 10: (100 + 10 +
						// 200 - 10) / 2 = 150.
						middleRadius = (radius + extent + nextPosition - nextExtent) / 2.0;
					}
					else
					{
						double lowerExtent = (!this.ApplyBendRules) ? 0.0 : slots[layer - 1].Extent;
						double lowerPosition = slots[layer - 1].Position;
						// On the outermost ring there is no next ring, so the gap to the inner
						// ring is mirrored outward; e.g. radius 200, extent 10, inner ring 100
						// with extent 10: 210 + (190 - 110) / 2 = 250.
						middleRadius = radius + extent + (radius - extent - (lowerPosition + lowerExtent)) / 2.0;
					}
					double previousAngle = previous.GetCenter();
					bool withinHalfTurn = PolarCoordinate.IsWithinHalfTurn(previousAngle, angle);
					double halfDelta = PolarCoordinate.NormalizeAngleDelta(previousAngle, angle, withinHalfTurn) / 2.0;
					// The midpoint angle is the previous angle plus half the normalized delta,
					// normalized again so it stays in range across the angle wrap.
					double middleAngle = PolarCoordinate.NormalizeAngle(previousAngle + halfDelta);
					points.Add(new PolarCoordinate(middleRadius, middleAngle));
				}
				if (this.ApplyBendRules && Math.Abs(angle - previous.GetCenter()) > 0.0001)
				{
					if (sameLayer)
					{
						points.Add(new PolarCoordinate(radius + extent, angle));
					}
					else if (!this.restrictToInnerBends || (previous.nodeIndex > 0 && layer > 0))
					{
						// Entry point on the current ring's border facing the previous ring,
						// mirroring the exit rule above.
						double bendRadius = (previous.nodeIndex >= layer) ? (radius + extent) : (radius - extent);
						points.Add(new PolarCoordinate(bendRadius, angle));
					}
				}
			}
			points.Add(new PolarCoordinate(radius, angle));
			previous = current;
		}
		if (points.Count > 2)
		{
			ListCell firstCell = points.FirstCell;
			double firstAngle = ((PolarCoordinate)firstCell.Info).Angle;
			double firstRadius = ((PolarCoordinate)firstCell.Info).Radius;
			ListCell middleCell = firstCell.Succ();
			double centerAngle = ((PolarCoordinate)middleCell.Info).Angle;
			// A first point at the centre has no meaningful angle, so it borrows the next point's
			// angle and cannot block a collapse.
			if (firstRadius == 0.0)
			{
				firstAngle = centerAngle;
			}
			for (ListCell lastCell = middleCell.Succ(); lastCell != null; lastCell = lastCell.Succ())
			{
				double lastAngle = ((PolarCoordinate)lastCell.Info).Angle;
				// A middle point whose angle equals both neighbours within 0.0001 lies on a
				// straight radial run and is removed; firstAngle is left as is because it already
				// equals the removed angle.
				if (Math.Abs(firstAngle - centerAngle) < 0.0001 && Math.Abs(centerAngle - lastAngle) < 0.0001)
				{
					points.RemoveCell(middleCell);
				}
				else
				{
					firstAngle = centerAngle;
				}
				middleCell = lastCell;
				centerAngle = lastAngle;
			}
		}
		return points;
	}

	protected virtual void RemoveCollinearPoints(YList points)
	{
		if (points.Count > 2)
		{
			ListCell firstCell = points.FirstCell;
			YPoint first = (YPoint)firstCell.Info;
			ListCell middleCell = firstCell.Succ();
			YPoint middle = (YPoint)middleCell.Info;
			double dx1 = first.X - middle.X;
			double dy1 = first.Y - middle.Y;
			for (ListCell lastCell = middleCell.Succ(); lastCell != null; lastCell = lastCell.Succ())
			{
				YPoint last = (YPoint)lastCell.Info;
				double dx2 = middle.X - last.X;
				double dy2 = middle.Y - last.Y;
				// dx1/dy1 and dx2/dy2 are the two consecutive segment directions; their normalized
				// dot product is the cosine of the turn, and a value above the cached cosine means
				// the turn is smaller than MinimalBendAngle. Coincident points give NaN, which
				// compares false and keeps the point.
				if ((dx2 * dx1 + dy2 * dy1) / (Math.Sqrt(dx2 * dx2 + dy2 * dy2) * Math.Sqrt(dx1 * dx1 + dy1 * dy1)) > this.minimalBendAngleCosine)
				{
					points.RemoveCell(middleCell);
					// After removal the kept first point is joined straight to last, so the next
					// turn is measured against that new segment.
					dx1 = first.X - last.X;
					dy1 = first.Y - last.Y;
				}
				else
				{
					first = middle;
					dx1 = dx2;
					dy1 = dy2;
				}
				middleCell = lastCell;
				middle = last;
			}
		}
	}
}
