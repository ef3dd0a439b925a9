namespace zaldaNia.Layout
{
	/// <summary>
	/// The layout of an edge label.
	/// </summary>
	public interface IEdgeLabelLayout : ILabelLayout
	{
		/// <summary>The model that gives the positions the label may take.</summary>
		IEdgeLabelLayoutModel LabelModel { get; }

		/// <summary>Where the label should preferably be placed along and beside its edge.</summary>
		PreferredPlacementDescriptor PreferredPlacementDescriptor { get; }
	}
}
