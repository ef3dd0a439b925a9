/*
 * Arranges the children of a node in one row: each child is pushed away from the contour of the
 * children before it by the spacing, and the parent is then moved against the middle child or
 * children.
 */
using zaldaNia.jalsaTro.Algorithms;
namespace A
{
	internal class EVC:RTE
	{
		private readonly double spacing;

		public EVC(double spacing)
		{
			this.spacing = spacing;
		}
		
		protected override sbyte NE(KSE node)
		{
			return - 2;
		}
		
		protected override DUC.MUC PE(KSE node, KUC context)
		{
			DUC.MUC renderData;
			if (node.VE == 0)
			{
				renderData = this.RE(node);
			}
			else
			{
				DUC.MUC firstChild = null;
				renderData = this.RE(node);
				JY jY = renderData.J;
				QU contour = null;
				double offset = 0.0;
				int index = 0;
				
				for (ABE edge = node.AE; edge != null; edge = edge.SE)
				{
					DUC.MUC childData = this.TE(edge.G);
					childData.SE(childData.H, childData.U, childData.H, 0.0);
					
					if (contour != null)
					{
						// Shifts the child so that its KE(3) contour clears the merged KE(1)
						// contour of the earlier siblings by the spacing, then merges its own
						// KE(1) contour in.
						childData.FE(- contour.IE(childData.KE(3)) + this.spacing, 0.0);
						contour.BE(childData.KE(1));
					}
					else
					{
						contour = childData.KE(1);
					}
					
					if (firstChild != null)
					{
						firstChild.NE(childData);
					}
					else
					{
						firstChild = childData;
					}
					
					// With an odd count the middle child's H is used, e.g. index 1 of 3; with an
					// even count the two middle values are averaged, e.g. indices 1 and 2 of 4.
					if (node.VE % 2 == 1)
					{
						if (index == (node.VE - 1) / 2)
						{
							offset = childData.H;
						}
					}
					else
					{
						int middle = node.VE / 2 - 1;
						if (index == middle)
						{
							offset = childData.H;
						}
						else if (index == middle + 1)
						{
							offset += childData.H;
							offset *= 0.5;
						}
					}
					
					index++;
				}
				
				renderData.FE(offset - jY.LE, 0.0);
				renderData.NE(firstChild);
			}
			
			return renderData;
		}
	}
}
