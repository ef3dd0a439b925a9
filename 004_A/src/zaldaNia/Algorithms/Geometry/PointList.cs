using System.Collections.Generic;

namespace zaldaNia.Algorithms.Geometry
{
	/// <summary>
	/// A list of <see cref="YPoint"/>s, used to collect the points of a path before a
	/// <see cref="YPointPath"/> is made from them.
	/// </summary>
	public class PointList : List<object>
	{
		public PointList()
		{
		}

		public PointList(int capacity) : base(capacity)
		{
		}
	}
}
