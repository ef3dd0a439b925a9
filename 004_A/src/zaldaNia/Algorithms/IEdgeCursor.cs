namespace zaldaNia.Algorithms
{
	/// <summary>
	/// A cursor over a sequence of edges.
	/// </summary>
	public interface IEdgeCursor : ICursor
	{
		/// <summary>The edge the cursor points to.</summary>
		Edge Edge { get; }

		/// <summary>Moves to the next edge, or from the last edge to the first.</summary>
		void CyclicNext();

		/// <summary>Moves to the previous edge, or from the first edge to the last.</summary>
		void CyclicPrev();
	}
}
