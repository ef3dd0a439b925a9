namespace zaldaNia.Layout
{
	/// <summary>
	/// Determines whether a slightly different port location may be accepted.
	/// </summary>
	public enum PortAdjustmentPolicy
	{
		/// <summary>
		/// Port adjustment is disabled, implying that only the original port locations are considered during layout calculation.
		/// </summary>
		Never,
		/// <summary>
		/// Layout calculation may result in lengthening edges by changing port locations.
		/// </summary>
		/// <remarks>Lengthen means that ports are adjusted in a way such that short edge segments are at least as long
		/// as the given minimum length of the respective edge.</remarks>
		Lengthen,
		/// <summary>
		/// Layout calculation may result in shortening edges by changing port locations.
		/// </summary>
		/// <remarks>Shorten means that any unnecessary bend on an edge is removed, if it
		/// can be accommodated for by adjusting the port locations.</remarks>
		Shorten,
		/// <summary>
		/// Layout calculation may result in any slight modification of port locations 
		/// if that helps to improve the overall layout.
		/// </summary>
		/// <remarks>
		/// Modifications are limited to small changes.
		/// </remarks>
		Always
	}

	/// <summary>
	/// Determines how port labels are treated.
	/// </summary>
	public enum PortLabelPolicy
	{
		/// <summary>
		/// No port label handling.
		/// </summary>
		None,
		/// <summary>
		/// Port labels are treated like node labels.
		/// </summary>
		NodeLabel,
		/// <summary>
		/// Port labels are treated like edge labels.
		/// </summary>
		EdgeLabel,
		/// <summary>
		/// The treatment of port labels is chosen automatically.
		/// </summary>
		Auto
	}
}
