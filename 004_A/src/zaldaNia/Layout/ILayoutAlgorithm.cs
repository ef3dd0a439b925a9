namespace zaldaNia.Layout
{
	/// <summary>
	/// A layout algorithm: it computes a new layout for a <see cref="LayoutGraph"/> and writes it
	/// into the graph.
	/// </summary>
	public interface ILayoutAlgorithm
	{
		/// <summary>Computes the layout of the given graph and applies it.</summary>
		void ApplyLayout(LayoutGraph graph);
	}
}
