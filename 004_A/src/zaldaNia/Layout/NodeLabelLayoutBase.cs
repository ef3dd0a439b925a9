namespace zaldaNia.Layout
{
	/// <summary>
	/// Base class of node label layouts whose label model comes from elsewhere, e.g. from an
	/// adapter of another graph model: box and model parameter are kept here, the model is given
	/// by the subclass.
	/// </summary>
	public abstract class NodeLabelLayoutBase : LabelLayoutBase, INodeLabelLayout
	{
		/// <summary>The model that gives the positions the label may take.</summary>
		public abstract INodeLabelLayoutModel LabelModel { get; }
	}
}
