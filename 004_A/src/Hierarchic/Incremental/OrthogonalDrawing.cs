/*
 * Turns a port position into coordinates for one of four orientations, 0 to 3. forPos is the
 * position across a node side and alongPos the distance out from that side. getXPositionAt and
 * getYPositionAt give offsets from the center of the node layout, and getPortAt adds that center
 * to make absolute coordinates. In every orientation the strict flag mirrors the edge that forPos
 * is measured from, while alongPos keeps its sign.
 */
using System;

namespace Hierarchic.Incremental
{
	/// <summary>
	/// Drawing settings for the orthogonal style.
	/// </summary>
    internal sealed class OrthogonalDrawing : CustomDrawing
    {
		protected int orientation;
		
		protected bool strict;
		
		protected NodeLayout layout;
		
		public OrthogonalDrawing(NodeLayout layout, int orientation, bool isStrict):base(){
			this.layout = layout;
			this.orientation = orientation;
			this.strict = isStrict;
		}

		public override double getXPositionAt(double forPos, double alongPos)
		{
			if (!strict)
			{
				switch (orientation)
				{
					case 0:
						// Orientation 0 non-strict with width 40 and forPos 5 gives -20 + 5 = -15
						// from the center, so forPos counts from the left edge; the strict branch
						// gives 20 - 5 = 15 and counts from the right.
						return layout.Width * -0.5 + forPos;
					case 1:
						return layout.Width * 0.5 + alongPos;
					case 2:
						return layout.Width * 0.5 - forPos;
					case 3:
						return layout.Width * -0.5 - alongPos;
				}
				// Any orientation outside 0 to 3 raises an exception instead of falling back to a
				// default.
				throw new Exception("Cannot be!");
			}
			switch (orientation)
			{
				case 0:
					return layout.Width * 0.5 - forPos;
				case 1:
					return layout.Width * 0.5 + alongPos;
				case 2:
					return layout.Width * -0.5 + forPos;
				case 3:
					return layout.Width * -0.5 - alongPos;
			}
			throw new Exception("Cannot be!");
		}

		public override double getYPositionAt(double forPos, double alongPos)
		{
			if (!strict)
			{
				switch (orientation)
				{
					case 0:
						// alongPos is subtracted here, so a positive value moves the port further
						// toward smaller y, beyond the side at -Height / 2.
						return layout.Height * -0.5 - alongPos;
					case 1:
						return layout.Height * -0.5 + forPos;
					case 2:
						return layout.Height * 0.5 + alongPos;
					case 3:
						return layout.Height * 0.5 - forPos;
				}
				throw new Exception("Cannot be!");
			}
			switch (orientation)
			{
				case 0:
					return layout.Height * -0.5 - alongPos;
				case 1:
					return layout.Height * 0.5 - forPos;
				case 2:
					return layout.Height * 0.5 + alongPos;
				case 3:
					return layout.Height * -0.5 + forPos;
			}
			throw new Exception("Cannot be!");
		}

		public override YPoint getPortAt(double forPos, double alongPos)
		{
			// Adds the layout center (X + Width / 2, Y + Height / 2) to the relative offsets.
			return new YPoint(layout.X + layout.Width * 0.5 + getXPositionAt(forPos, alongPos), layout.Y + layout.Height * 0.5 + getYPositionAt(forPos, alongPos));
		}
    }
}
