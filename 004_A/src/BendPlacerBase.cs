/*
 * Turns the polar candidates into Cartesian bend points, leaving out the first and last candidate
 * themselves. Between each pair of consecutive candidates a subclass adds intermediate points,
 * told whether the radial direction changes at the segment start and at its end. Turns below the
 * minimal bend angle are removed afterwards.
 */
using System.Collections.Generic;
using zaldaNia.Algorithms;
using PolarCoordinate = zaldaNia.Layout.Radial.RadialLayout.PolarCoordinate;

internal abstract class BendPlacerBase : BendAngleLayoutBase
{
	public override IList<object> FilterItems(IList<object> items, LayerSlot[] slots)
	{
		YList candidates = this.BuildBendCandidates(items, slots);
		YList result = new YList();
		PolarCoordinate beforePrevious = null;
		PolarCoordinate previous = null;
		for (ListCell cell = candidates.FirstCell; cell != null; cell = cell.Succ())
		{
			PolarCoordinate current = (PolarCoordinate)cell.Info;
			if (previous != null)
			{
				// The first segment has no earlier one, so it is treated as following a rising
				// segment.
				bool wasRising = true;
				if (beforePrevious != null)
				{
					wasRising = (beforePrevious.Radius < previous.Radius);
				}
				bool rising = previous.Radius < current.Radius;
				// turnsNext is true when the following segment reverses this segment's radial
				// direction; the last segment has none, so it stays false.
				bool turnsNext = false;
				if (cell.Succ() != null)
				{
					PolarCoordinate next = (PolarCoordinate)cell.Succ().Info;
					bool nextRising = current.Radius < next.Radius;
					turnsNext = (rising != nextRising);
				}
				// With restrictToInnerBends, segments touching the centre (radius 0) get no points
				// at all.
				if (!base.restrictToInnerBends || (previous.Radius != 0.0 && current.Radius != 0.0))
				{
					// The starting candidate is skipped, and the final candidate is never added
					// because it is only ever current, never previous.
					if (beforePrevious != null)
					{
						result.Add(PolarCoordinate.ToCartesian(previous.Radius, previous.Angle));
					}
					this.AddIntermediatePoints(result, previous, current, wasRising != rising, turnsNext);
				}
			}
			beforePrevious = previous;
			previous = current;
		}
		this.RemoveCollinearPoints(result);
		return result;
	}

	protected abstract void AddIntermediatePoints(YList points, PolarCoordinate from, PolarCoordinate to, bool turnsHere, bool turnsNext);
}
