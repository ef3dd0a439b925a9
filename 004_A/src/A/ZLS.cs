/*
 * Supplies a spacing value for two layer neighbours from per-node border and minimum-distance
 * values that the graph may provide under the four keys. D must run before J: it fetches the
 * providers and sets active if any of them exists. H clears the providers again.
 */
using System;

namespace A
{
	internal class ZLS : XTE
	{
		public static readonly object S = "y.layout.hierarchic.incremental.BorderBasedDDC.LEFT_BORDER_DPKEY";
		public static readonly object P = "y.layout.hierarchic.incremental.BorderBasedDDC.RIGHT_BORDER_DPKEY";
		public static readonly object L = "y.layout.hierarchic.incremental.BorderBasedDDC.LEFT_MIN_DISTANCE_DPKEY";
		public static readonly object T = "y.layout.hierarchic.incremental.BorderBasedDDC.RIGHT_MIN_DISTANCE_DPKEY";
		private OBE leftBorder;
		private OBE rightBorder;
		private OBE leftMinDistance;
		private OBE rightMinDistance;
		private bool active;
		public virtual void D(FZE graph, WVE layers, GVE layoutData)
		{
			leftBorder = graph.RE(S);
			rightBorder = graph.RE(P);
			leftMinDistance = graph.RE(L);
			rightMinDistance = graph.RE(T);
			active = leftMinDistance != null || rightMinDistance != null || leftBorder != null || rightBorder != null;
		}
		public virtual void H(FZE graph, WVE layers, GVE layoutData)
		{
			leftMinDistance = null;
			rightMinDistance = null;
			leftBorder = null;
			rightBorder = null;
			active = false;
		}
		public virtual double J(FZE graph, XVE layer, GVE layoutData, KSE leftNode, KSE rightNode)
		{
			if (!active) {
				return 0.0;
			}
			// The left border belongs to the right node and the right border to the left node, so
			// both face the gap between them.
			double num = (leftBorder != null && rightNode != null) ? leftBorder.D(rightNode) : 0.0;
			double num2 = (rightBorder != null && leftNode != null) ? rightBorder.D(leftNode) : 0.0;
			double a = System.Math.Max((leftMinDistance != null && rightNode != null) ? leftMinDistance.D(rightNode) : 0.0, (rightMinDistance != null && leftNode != null) ? rightMinDistance.D(leftNode) : 0.0);
			// Borders add up, but minimum distances only compete. Example: borders 4 and 3 give 7,
			// minimum distances 5 and 10 give 10, so the result is 10.
			return System.Math.Max(num + num2, a);
		}
	}
}
