/*
 * Places edge slots along a node so that the gap between neighbouring slots includes half the
 * thickness of each edge, and enlarges the node's extents by the edge thicknesses. Recalculate
 * sets the start position and first edge, and each NextSlotY call then returns one slot and moves
 * on. When thickness is disabled, every thickness counts as zero.
 */
using zaldaNia.Layout;
using zaldaNia.Layout.Hierarchic;
using zaldaNia.Algorithms;

internal class ThicknessAwareNodeLayout : NodePortLocator
	{
	private double currentPosition;
	private ListCell currentCell;
	private bool thicknessEnabled = true;
	private readonly ILayoutDataProvider layoutDataProvider;

	public ThicknessAwareNodeLayout(INodeLayout nodeLayout, int slot, bool flag, ILayoutDataProvider layoutDataProvider) : base(nodeLayout, slot, flag)
		{
		this.layoutDataProvider = layoutDataProvider;
		}

	/// <summary>
	/// With spacing 5 and thicknesses 2 and 4, the second slot lies 5 + 1 + 2 = 8 past the first.
	/// </summary>
	public override double NextSlotY()
		{
		double result = this.currentPosition;
		if (this.currentCell != null)
			{
			this.currentPosition += this.Spacing + this.GetThickness((Edge) this.currentCell.Info, this.layoutDataProvider) * 0.5 + ((this.currentCell.Succ() != null) ? (this.GetThickness((Edge) this.currentCell.Succ().Info, this.layoutDataProvider) * 0.5) : 0.0);
			this.currentCell = this.currentCell.Succ();
			}
		return result;
		}

	[System.Runtime.CompilerServices.SpecialName]
	public override double ExtentY()
		{
		// Adds every edge thickness except the far half of the last edge.
		return base.ExtentY() + this.SumThickness(this.Edges(), this.layoutDataProvider) - this.GetThickness(this.Edges().LastEdge(), this.layoutDataProvider) * 0.5;
		}

	[System.Runtime.CompilerServices.SpecialName]
	public override double PaddedExtentY()
		{
		// The padded extent counts every edge's full thickness.
		return base.PaddedExtentY() + this.SumThickness(this.Edges(), this.layoutDataProvider);
		}

	private double SumThickness(EdgeList edges, ILayoutDataProvider dataProvider)
		{
		double num = 0.0;
		IEdgeCursor edgeCursor = edges.Edges();
		while (edgeCursor.Ok)
			{
			Edge info = edgeCursor.Edge;
			num += this.GetThickness(info, dataProvider);
			edgeCursor.Next();
			}
		return num;
		}

	private double GetThickness(Edge edge, ILayoutDataProvider dataProvider)
		{
		if (!this.IsThicknessEnabled())
			{
			return 0.0;
			}
		return dataProvider.GetEdgeData(edge).Thickness;
		}

	public override void Recalculate()
		{
		// The first slot lies half the first edge's thickness past OriginY + ItemHeight; with no
		// edges it starts right there.
		this.currentCell = ((this.Edges() != null) ? this.Edges().FirstCell : null);
		double val = (this.currentCell != null) ? (this.GetThickness((Edge) this.currentCell.Info, this.layoutDataProvider) * 0.5) : 0.0;
		this.currentPosition = this.OriginY + this.ItemHeight + val;
		}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual bool IsThicknessEnabled()
		{
		return this.thicknessEnabled;
		}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual void SetThicknessEnabled(bool enabled)
		{
		this.thicknessEnabled = enabled;
		}
	}
