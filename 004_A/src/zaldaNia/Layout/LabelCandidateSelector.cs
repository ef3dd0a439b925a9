using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;

namespace zaldaNia.Layout
{
	/// <summary>
	/// Chooses among label candidates.
	/// </summary>
	internal static class LabelCandidateSelector
	{
		/// <summary>
		/// The <see cref="LabelCandidate"/> of the list whose box center lies nearest to the given
		/// point; the first of several equally near ones; <c>null</c> for an empty list.
		/// </summary>
		internal static LabelCandidate FindNearestCandidate(YList candidates, YPoint point)
		{
			LabelCandidate best = null;
			double bestDistance = double.MaxValue;
			for (ICursor cursor = candidates.Cursor(); cursor.Ok; cursor.Next())
			{
				LabelCandidate candidate = (LabelCandidate)cursor.Current;
				double distance = YPoint.Distance(candidate.Box.Center, point);
				if (best == null || distance < bestDistance)
				{
					best = candidate;
					bestDistance = distance;
				}
			}
			return best;
		}
	}
}
