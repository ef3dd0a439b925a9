using System;

namespace zaldaNia.Layout
{
	/// <summary>
	/// Base class of edge label layouts whose label model comes from elsewhere, e.g. from an
	/// adapter of another graph model: box, model parameter and preferred placement are kept
	/// here, the model is given by the subclass.
	/// </summary>
	public abstract class EdgeLabelLayoutBase : LabelLayoutBase, IEdgeLabelLayout
	{
		private PreferredPlacementDescriptor preferredPlacementDescriptor = PreferredPlacementDescriptor.NewSharedInstance(LabelPlacements.Anywhere);

		/// <summary>The model that gives the positions the label may take.</summary>
		public abstract IEdgeLabelLayoutModel LabelModel { get; }

		/// <summary>Where the label should preferably be placed; by default anywhere.</summary>
		public virtual PreferredPlacementDescriptor PreferredPlacementDescriptor
		{
			get { return this.preferredPlacementDescriptor; }
		}

		/// <summary>Sets the preferred placement.</summary>
		/// <exception cref="ArgumentException">if the descriptor is <c>null</c></exception>
		public virtual void SetPreferredPlacementDescriptor(PreferredPlacementDescriptor descriptor)
		{
			if (descriptor == null)
			{
				throw new ArgumentException("null");
			}
			this.preferredPlacementDescriptor = descriptor;
		}
	}
}
