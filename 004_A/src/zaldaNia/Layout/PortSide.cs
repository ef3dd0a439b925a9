namespace zaldaNia.Layout
{
	/// <summary>
	/// The side of a node at which an edge end should connect. The four sides have the same
	/// values as the matching <see cref="PortDirections"/>.
	/// </summary>
	public enum PortSide
	{
		/// <summary>Any side.</summary>
		Any = 0,

		/// <summary>The top side.</summary>
		North = 1,

		/// <summary>The bottom side.</summary>
		South = 2,

		/// <summary>The right side.</summary>
		East = 4,

		/// <summary>The left side.</summary>
		West = 8,
	}
}
