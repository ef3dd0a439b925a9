namespace zaldaNia.Layout.SeriesParallel
{
	using Comparers = zaldaNia.Algorithms.Util.Comparers;

	/// <summary>
	/// A default comparer for ordering the out-edges of nodes.
	/// </summary>
	/// <remarks>
	/// This comparer compares two edges based on the <see cref="PortConstraint"/> (if any)
	/// assigned to its source port. Thereby, port constraints at the <see cref="PortSide.West" />
	/// port side guarantee that the corresponding out-edge is placed before other out-edges,
	/// while port constraints at the <see cref="PortSide.East" /> port side cause the corresponding
	/// out-edge to be placed after other out-edges. In case two out edges have port constraints
	/// that are positioned at the same port side or if the short comparison is unclear due to
	/// inconsistent port constraints, the current coordinates of the edges are used.
	/// </remarks>
	/// <seealso cref="PortConstraint"/>
	/// <seealso cref="PortSide"/>
	public class DefaultOutEdgeComparer : System.Collections.Generic.IComparer<object>
	{
		private const int Undecided = 0;

		private const int PlacedLeft = -1;

		private const int PlacedRight = 1;

		public virtual int Compare(object edge1, object edge2)
		{
			// Both arguments must be edges of a layout graph; any other object makes the cast
			// throw.
			zaldaNia.Algorithms.Edge edge = (zaldaNia.Algorithms.Edge) edge1;
			zaldaNia.Algorithms.Edge otherEdge = (zaldaNia.Algorithms.Edge) edge2;
			LayoutGraph graph = (LayoutGraph) edge.Graph;
			PortConstraint spc1 = PortConstraint.GetSPC(graph, edge);
			PortConstraint spc2 = PortConstraint.GetSPC(graph, otherEdge);
			// With no source port constraint on either edge the pair counts as equal, even if
			// their coordinates differ.
			if (spc1 == null && spc2 == null)
			{
				return 0;
			}
			int placement1 = GetPlacement(spc1);
			int placement2 = GetPlacement(spc2);
			// West sorts before unconstrained, and unconstrained before East, because the
			// placements are -1, 0 and 1.
			if (placement1 != placement2)
			{
				return Comparers.CompareInts(placement1, placement2);
			}
			zaldaNia.Algorithms.Geometry.YPoint sourcePointAbs = graph.GetSourcePointAbs(edge);
			zaldaNia.Algorithms.Geometry.YPoint otherSourcePointAbs = graph.GetSourcePointAbs(otherEdge);
			// Two edges constrained to the same west or east side that share an X coordinate are
			// told apart by Y instead.
			if (placement1 != Undecided && sourcePointAbs.X == otherSourcePointAbs.X)
			{
				if (placement1 == PlacedLeft)
				{
					return Comparers.Compare(sourcePointAbs.Y, otherSourcePointAbs.Y);
				}
				else
				{
					// On the east side a larger Y sorts first, so the order runs opposite to the
					// west side.
					return -Comparers.Compare(sourcePointAbs.Y, otherSourcePointAbs.Y);
				}
			}
			return Comparers.Compare(sourcePointAbs.X, otherSourcePointAbs.X);
		}

		/// <returns> whether this comparer places specified outedges on the left or on the right (or undecided). </returns>
		private int GetPlacement(PortConstraint portConstraint)
		{
			// North, south, any-side and missing constraints all give no left or right preference.
			if (portConstraint == null || portConstraint.AtAnySide)
			{
				return Undecided;
			}
			switch (portConstraint.Side)
			{
				case PortSide.North:
				case PortSide.South:
					return Undecided;

				case PortSide.West:
					return PlacedLeft;

				case PortSide.East:
					return PlacedRight;

				default:
					return Undecided;
			}
		}
	}
}
