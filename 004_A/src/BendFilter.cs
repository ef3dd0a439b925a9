/*
 * Converts a node sequence into Cartesian bend points, returning an empty list when there are
 * fewer than three items or fewer than three polar candidates. It converts Count - 2 candidates to
 * Cartesian and then removes turns below the minimal bend angle.
 */
using System.Collections.Generic;
using zaldaNia.Algorithms;
using PolarCoordinate = zaldaNia.Layout.Radial.RadialLayout.PolarCoordinate;

internal class BendFilter : BendAngleLayoutBase
{
	public override IList<object> FilterItems(IList<object> items, LayerSlot[] slots)
	{
		if (items.Count < 3)
		{
			return ListUtilities.EmptyList;
		}
		YList candidates = base.BuildBendCandidates(items, slots);
		if (candidates.Count < 3)
		{
			return ListUtilities.EmptyList;
		}
		YList result = new YList();
		IToggleable iterator = candidates.GetForwardIterator();
		iterator.GetValue();
		for (int i = 0; i < candidates.Count - 2; i++)
		{
			PolarCoordinate point = (PolarCoordinate)iterator.GetValue();
			result.Add(PolarCoordinate.ToCartesian(point.Radius, point.Angle));
		}
		this.RemoveCollinearPoints(result);
		return result;
	}
}
