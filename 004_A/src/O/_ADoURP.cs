/*
 * Places label offsets around a node for four directions, optionally mirrored. Each offset starts
 * at plus or minus half of node.S or node.E and adds or subtracts the given offsets. GetLocation
 * adds the point built from l, J and half of S and E.
 */
using System;

namespace O
{
	internal sealed class NodeLabelBox : LabelBox
	{
		protected int direction;

		protected bool mirrored;

		protected yG node;

		public NodeLabelBox(yG node, int direction, bool mirrored)
		{
			this.node = node;
			this.direction = direction;
			this.mirrored = mirrored;
		}

		public override double GetOffsetX(double xOffset, double yOffset)
		{
			if (!mirrored)
			{
				switch (direction)
				{
				case 0:
					// Directions 1 and 3 swap roles, feeding yOffset into X and xOffset into Y;
					// mirroring flips the X sign for directions 0 and 2 and the Y sign for 1 and
					// 3.
					return node.S * -0.5 + xOffset;
				case 1:
					return node.S * 0.5 + yOffset;
				case 2:
					return node.S * 0.5 - xOffset;
				case 3:
					return node.S * -0.5 - yOffset;
				}
			}
			else
			{
				switch (direction)
				{
				case 0:
					return node.S * 0.5 - xOffset;
				case 1:
					return node.S * 0.5 + yOffset;
				case 2:
					return node.S * -0.5 + xOffset;
				case 3:
					return node.S * -0.5 - yOffset;
				}
			}
			// Any direction outside 0 to 3 reaches this throw.
			throw new Exception("Cannot be!");
		}

		public override double GetOffsetY(double xOffset, double yOffset)
		{
			if (!mirrored)
			{
				switch (direction)
				{
				case 0:
					return node.E * -0.5 - yOffset;
				case 1:
					return node.E * -0.5 + xOffset;
				case 2:
					return node.E * 0.5 + yOffset;
				case 3:
					return node.E * 0.5 - xOffset;
				}
			}
			else
			{
				switch (direction)
				{
				case 0:
					return node.E * -0.5 - yOffset;
				case 1:
					return node.E * 0.5 - xOffset;
				case 2:
					return node.E * 0.5 + yOffset;
				case 3:
					return node.E * -0.5 + xOffset;
				}
			}
			throw new Exception("Cannot be!");
		}

		public override AQ GetLocation(double xOffset, double yOffset)
		{
			// For direction 0 unmirrored, with l 0, S 40 and xOffset 5, X is 0 + 20 - 20 + 5 = 5.
			return new AQ(node.l + node.S * 0.5 + GetOffsetX(xOffset, yOffset), node.J + node.E * 0.5 + GetOffsetY(xOffset, yOffset));
		}
	}
}
