namespace zaldaNia.Layout
{
	/// <summary>
	/// A layout algorithm that wraps another one, its core layout: it prepares the graph, runs the
	/// core layout and finishes its result.
	/// </summary>
	public interface ILayoutStage : ILayoutAlgorithm
	{
		/// <summary>The layout algorithm this stage wraps; may be <c>null</c>.</summary>
		ILayoutAlgorithm CoreLayout { get; set; }
	}
}
