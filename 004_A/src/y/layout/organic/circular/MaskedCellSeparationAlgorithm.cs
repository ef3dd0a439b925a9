namespace y.layout.organic.circular
{
	/// <summary>
	/// Separation algorithm based on a masked cell grid.
	/// </summary>
	internal class MaskedCellSeparationAlgorithm : SeparationAlgorithm
	{
		private WeightDirector weightDirector;

		//---------------------------------------------------------------------------
		public MaskedCellSeparationAlgorithm(double cellWidth, double cellHeight, WeightDirector weightDirector)
			: base(cellWidth, cellHeight)
		{
			this.weightDirector = weightDirector;
		}
		//---------------------------------------------------------------------------
		public interface WeightDirector
		{
			double getWidth(Node n);
		}
		//---------------------------------------------------------------------------
		public override void placed(Node node, ILayout layout)
		{
			// Nodes are placed by their centre point.
			double x = (layout.X + layout.Width / 2);
			double y = (layout.Y + layout.Height / 2);
			placed(node, x, y);
		}
		//---------------------------------------------------------------------------
		public override void uplaced(Node node, ILayout layout)
		{
			// Must use the same centre as placing did, or the node would be removed from another
			// cell.
			double x = (layout.X + layout.Width / 2);
			double y = (layout.Y + layout.Height / 2);
			uplaced(node, x, y);
		}
		/// <summary>
		/// Map the given node to its corresponding cell in the cell grid, adapting
		/// the grid if necessary.
		/// </summary>
		public virtual void placed(Node node, double x, double y)
		{
			// The weight comes from the director each time, so it should return the same value on
			// place and unplace for the cell's sums to match.
			double w = weightDirector.getWidth(node);
			placed(node, x, y, w);
		}
		/// <summary>
		/// Map the given node with the given weight to its corresponding cell.
		/// </summary>
		public virtual void placed(Node node, double x, double y, double weight)
		{
			dropMasked(x, y).register(node, x, y, weight);
		}
		/// <summary>
		/// Unmap the given node.
		/// </summary>
		public virtual void uplaced(Node node, double x, double y)
		{
			double w = weightDirector.getWidth(node);
			uplaced(node, x, y, w);
		}
		/// <summary>
		/// Unmap the given node with the given weight.
		/// </summary>
		public virtual void uplaced(Node node, double x, double y, double weight)
		{
			dropMasked(x, y).unregister(node, x, y, weight);
		}
		/// <summary>
		/// Return the masked cell containing the given coordinate values.
		/// </summary>
		public virtual MaskedCell dropMasked(double x, double y)
		{
			// The cast holds because create() is overridden to make only MaskedCell instances.
			return (MaskedCell) drop(x, y);
		}
		/// <summary>
		/// Instantiate a new cell.
		/// </summary>
		protected override RasteredCell create(double x, double y)
		{
			// Every cell in this grid is a MaskedCell, which dropMasked() relies on.
			return new MaskedCell(x, y, cellWidth, cellHeight);
		}
	}
}
