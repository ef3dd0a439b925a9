using zaldaNia.Annotations;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Geometry;
using zaldaNia.Graph;

namespace zaldaNia.Layout
{
	/// <summary>
	/// Specialization for <see cref="PlaceNodesAtBarycenterStage"/> to customize the <see cref="AffectedNodes"/>
	/// and <see cref="AffectedNodesSizes"/> attributes of the <see cref="PlaceNodesAtBarycenterStage"/> class.
	/// </summary>
	public class PlaceNodesAtBarycenterStageData : LayoutData
	{
		/// <summary>
		/// Both fields stay null until their getters run, so Apply can pass an unset setting as
		/// null.
		/// </summary>
		private ItemCollection<INode> affectedNodes;
		private ItemMapping<INode, ISize> affectedNodesSizes;

		/// <summary>
		/// Gets or sets the nodes to which the algorithm applies.
		/// </summary>
		[NotNull]
		public ItemCollection<INode> AffectedNodes
		{
			get
			{
				// Reading the property creates an empty collection on first access.
				if (affectedNodes == null) affectedNodes = new ItemCollection<INode>();
				return affectedNodes;
			}
			set
			{
				affectedNodes = value;
			}
		}

		/// <summary>
		/// Gets or sets the affected nodes' sizes of this stage.
		/// </summary>
		[NotNull]
		public ItemMapping<INode, ISize> AffectedNodesSizes
		{
			get
			{
				if (affectedNodesSizes == null) affectedNodesSizes = new ItemMapping<INode, ISize>();
				return affectedNodesSizes;
			}
			set
			{
				affectedNodesSizes = value;
			}
		}

		/// <summary>
		/// Registers the configured items and sizes with the layout graph adapter.
		/// </summary>
		protected internal override void Apply(LayoutGraphAdapter adapter, ILayoutAlgorithm layout, CopiedLayoutGraph layoutGraph)
		{
			LayoutData.SetupItemMapping<INode>(adapter, layout, PlaceNodesAtBarycenterStage.AffectedNodesDpKey, affectedNodes);
			// Sizes are converted from ISize to YDimension as they are registered; a null size
			// stays null instead of being turned into a dimension.
			LayoutData.SetupMappedItemMapping<INode, ISize, YDimension>(adapter, layout, PlaceNodesAtBarycenterStage.AffectedNodesSizeDpKey, affectedNodesSizes, (ISize size) => (size != null) ? new YDimension(size.Width, size.Height) : null);
		}
	}
}
