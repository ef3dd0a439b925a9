using System;

namespace zaldaNia.Layout.Tree
{
	/// <summary>
	/// The bounds of a node layout multiplied with a modification matrix, e.g. with the inverse of
	/// a node placer's matrix to see the node in the placer's model coordinates. The box is
	/// computed once; later changes of the node layout are not seen.
	/// </summary>
	internal class NodeLayoutBox
	{
		private readonly double x;
		private readonly double y;
		private readonly double width;
		private readonly double height;

		internal NodeLayoutBox(RotatableNodePlacerBase.Matrix matrix, INodeLayout nodeLayout)
		{
			// Both corners are turned; they can swap, so min and max are taken again afterwards.
			RotatableNodePlacerBase.ApproachResult p1 = RotatableNodePlacerBase.ApproachResult.Create(nodeLayout.X, nodeLayout.Y).MultiplyBy(matrix);
			RotatableNodePlacerBase.ApproachResult p2 = RotatableNodePlacerBase.ApproachResult.Create(nodeLayout.X + nodeLayout.Width, nodeLayout.Y + nodeLayout.Height).MultiplyBy(matrix);
			x = Math.Min(p1.GetComponent(0), p2.GetComponent(0));
			y = Math.Min(p1.GetComponent(1), p2.GetComponent(1));
			width = Math.Abs(p1.GetComponent(0) - p2.GetComponent(0));
			height = Math.Abs(p1.GetComponent(1) - p2.GetComponent(1));
		}

		internal virtual double GetX()
		{
			return x;
		}

		internal virtual double GetY()
		{
			return y;
		}

		internal virtual double GetWidth()
		{
			return width;
		}

		internal virtual double GetHeight()
		{
			return height;
		}

		internal virtual double GetCenterX()
		{
			return x + width * 0.5;
		}

		internal virtual double GetCenterY()
		{
			return y + height * 0.5;
		}
	}
}
