namespace zaldaNia.Algorithms
{
	/// <summary>
	/// Where a new element goes relative to a reference element of a list, for example an edge
	/// relative to another edge at the same node.
	/// </summary>
	public enum GraphElementInsertion
	{
		/// <summary>Insert after the reference element.</summary>
		After = 0,

		/// <summary>Insert before the reference element.</summary>
		Before = 1
	}
}
