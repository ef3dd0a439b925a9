namespace zaldaNia.Algorithms
{
	/// <summary>
	/// A cursor over a sequence of nodes.
	/// </summary>
	public interface INodeCursor : ICursor
	{
		/// <summary>The node the cursor points to.</summary>
		Node Node { get; }

		/// <summary>Moves to the next node, or from the last node to the first.</summary>
		void CyclicNext();

		/// <summary>Moves to the previous node, or from the first node to the last.</summary>
		void CyclicPrev();
	}
}
