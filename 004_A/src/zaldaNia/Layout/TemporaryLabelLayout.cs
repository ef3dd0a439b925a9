namespace zaldaNia.Layout
{
	/// <summary>
	/// A label layout that stands for a label only by its box, e.g. to compute the candidates of a
	/// label model for a given box. It has no label model and the default preferred placement.
	/// </summary>
	internal class TemporaryLabelLayout : LabelLayoutBase, IEdgeLabelLayout, INodeLabelLayout
	{
		private static readonly PreferredPlacementDescriptor DefaultDescriptor = PreferredPlacementDescriptor.NewSharedInstance(LabelPlacements.Anywhere);

		IEdgeLabelLayoutModel IEdgeLabelLayout.LabelModel
		{
			get { return null; }
		}

		INodeLabelLayoutModel INodeLabelLayout.LabelModel
		{
			get { return null; }
		}

		public virtual PreferredPlacementDescriptor PreferredPlacementDescriptor
		{
			get { return TemporaryLabelLayout.DefaultDescriptor; }
		}
	}
}
