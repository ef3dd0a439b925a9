namespace zaldaNia.Layout
{
	/// <summary>
	/// The layout of a node label.
	/// </summary>
	public interface INodeLabelLayout : ILabelLayout
	{
		/// <summary>The model that gives the positions the label may take.</summary>
		INodeLabelLayoutModel LabelModel { get; }
	}
}
