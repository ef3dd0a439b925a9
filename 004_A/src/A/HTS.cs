/*
 * Decides whether a node's group of elements can sit as one block in a free stretch along a line
 * between a source and a target coordinate, and places it there. The constructor measures the
 * group, records each element's offset inside the block and sets an active flag. S(double[]) then
 * looks for a gap among occupied positions and fixes the major coordinate. S(double) fixes the
 * minor coordinate and moves every element. So S(double[]) must succeed before S(double) is
 * called, or the elements are placed with a major coordinate of zero.
 */
using System;

namespace A
{
	internal class HTS
	{
		/// <summary>
		/// Gap kept between neighbouring elements inside the block and on each side of it; a gap
		/// therefore needs width + 2 * Spacing.
		/// </summary>
		private const double Spacing = 10d;
		private readonly IES elements;
		private bool active;
		private readonly FZE graph;
		private readonly KSE node;
		private readonly VAC offsets;
		private readonly Extents extents;
		private readonly double startCoord;
		private readonly double endCoord;
		private double majorCoord;
		private double minorCoord;

		internal HTS(KSE node, GVE patterns, RY source, RY target, bool reversed)
		{
			graph = (FZE) node.H;
			this.node = node;
			offsets = new VAC();
			elements = WTS.S(node);
			bool corner = HTS.IsCorner(node, patterns);
			extents = this.CalculateExtents(corner, source.S < target.S);
			// Picks which state bit every element must share: 2 when the corner flag equals the
			// reversed flag, otherwise 1.
			sbyte requiredFlag = corner == reversed ? (sbyte) 2 : (sbyte) 1;
			double minDistance = extents.Width + 2 * Spacing;
			// The block is usable only if the stretch is strictly wider than the block plus both
			// margins, every element shares the required state bit, no element has VE set and both
			// extents are positive.
			active = Math.Abs(source.S - target.S) > minDistance && this.IsCompatible(requiredFlag) && !this.HasFlaggedElement() && extents.Height > 0 && extents.Width > 0;
			// The scan in S(double[]) always runs from startCoord towards endCoord, so reversed
			// decides which end the block is packed against.
			startCoord = reversed ? source.S : target.S;
			endCoord = reversed ? target.S : source.S;
		}

		/// <summary>
		/// Once deactivated, V returns false until a new instance is built.
		/// </summary>
		internal virtual void T()
		{
			active = false;
		}

		public virtual bool V()
		{
			return active;
		}

		public virtual KSE R()
		{
			return node;
		}

		public virtual bool S(double[] positions)
		{
			double minDistance = extents.Width + 2 * Spacing;
			// A negative search result is taken as -(insertion point) - 1, so it is turned back
			// into the first index past startCoord.
			int index = JVC.S(positions, startCoord);
			if (index < 0)
			{
				index = -index - 1;
			}
			double current = startCoord;
			if (startCoord < endCoord)
			{
				for (int i = index; i < positions.Length && positions[i] < endCoord; i++)
				{
					double next = positions[i];
					if (next - current >= minDistance)
					{
						// For example, width 30 gives minDistance 50; from start 0 with positions
						// [20, 100], the gap 0 to 20 fails, 20 to 100 passes, so majorCoord
						// becomes 30.
						majorCoord = current + Spacing;
						return true;
					}
					current = next;
				}
				if (endCoord - current >= minDistance)
				{
					majorCoord = current + Spacing;
					return true;
				}
				return false;
			}
			if (startCoord > endCoord)
			{
				// Steps back one index unless the found position lies at or below startCoord, so
				// the downward scan begins at the last position not above startCoord.
				for (int i = index < positions.Length && positions[index] <= startCoord ? index : index - 1; i >= 0 && positions[i] > endCoord; i--)
				{
					double next = positions[i];
					if (current - next >= minDistance)
					{
						// When scanning downward the block's far edge sits Spacing below current,
						// so its start is current minus width minus Spacing.
						majorCoord = current - extents.Width - Spacing;
						return true;
					}
					current = next;
				}
				if (current - endCoord >= minDistance)
				{
					majorCoord = current - extents.Width - Spacing;
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// True only when the node's pattern has an edge Z and that edge's pattern has EE set.
		/// </summary>
		private static bool IsCorner(KSE node, GVE patterns)
		{
			ABE edge = patterns.T(node).Z;
			return edge != null && patterns.L(edge).EE;
		}

		/// <param name="flag">flag to decide which comparisons will be checked
		/// </param>
		/// <returns>true if flag shares a bit with the common states of the elements
		/// </returns>
		private bool IsCompatible(sbyte flag)
		{
			sbyte states = this.GetCommonStates();
			return (states & flag) != 0;
		}

		public virtual double F()
		{
			return extents.Width;
		}

		public virtual double K()
		{
			return extents.Above;
		}

		public virtual double I()
		{
			return extents.Below;
		}

		/// <summary>
		/// The given coordinate is the line itself; subtracting the above extent turns it into the
		/// top of the block.
		/// </summary>
		public virtual void S(double coord)
		{
			minorCoord = coord - extents.Above;
			this.ApplyCoordinates();
		}

		/// <summary>
		/// Each element ends up at the block origin plus the offset stored by CalculateExtents, and
		/// the listener, if any, is told of every move.
		/// </summary>
		private void ApplyCoordinates()
		{
			GQE listener = WTS.P(graph);
			HG it = elements.HE();
			while (it.I)
			{
				ZDE element = (ZDE) it.Z();
				RY offset = (RY) offsets.M(element);
				element.F(majorCoord + offset.T, minorCoord + offset.R);
				if (listener != null)
				{
					listener.F(graph, element);
				}
			}
		}

		/// <summary>
		/// Makes two passes: the first finds the tallest part above and below the line, the second
		/// lays the elements side by side and stores their offsets.
		/// </summary>
		private Extents CalculateExtents(bool corner, bool ascending)
		{
			AQE side;
			if (corner == ascending)
			{
				side = AQE.T;
			}
			else
			{
				side = AQE.P;
			}
			GQE listener = WTS.P(graph);
			double above = 0d;
			double below = 0d;
			HG it = elements.HE();
			while (it.I)
			{
				ZDE element = (ZDE) it.Z();
				if (listener != null)
				{
					listener.K(graph, element, side);
				}
				AHE info = element.Q;
				// Centered elements straddle the line, so half of K counts towards both extents.
				if (info.RE)
				{
					double half = element.K / 2d;
					above = Math.Max(above, half);
					below = Math.Max(below, half);
				}
				else if (info.TE ^ AQE.T.Equals(side))
				{
					above = Math.Max(above, element.K + HTS.GetLabelExtent(element));
				}
				else
				{
					below = Math.Max(below, element.K + HTS.GetLabelExtent(element));
				}
			}
			// elements centered on the line are placed after the others
			IES centered = new IES(elements.Count);
			double aboveOffset = 0d;
			double belowOffset = 0d;
			it = elements.HE();
			while (it.I)
			{
				ZDE element = (ZDE) it.Z();
				AHE info = element.Q;
				if (info.RE)
				{
					centered.M(element);
				}
				else if (info.TE ^ AQE.T.Equals(side))
				{
					if (aboveOffset > 0d)
					{
						aboveOffset += Spacing;
					}
					// Elements above are bottom-aligned on the line, including their label extent.
					offsets.D(element, new RY(aboveOffset, above - element.K - HTS.GetLabelExtent(element)));
					aboveOffset += element.R;
				}
				else
				{
					if (belowOffset > 0d)
					{
						belowOffset += Spacing;
					}
					// Minor offsets are measured from the block top, so elements below start at
					// the line (above) plus their label extent.
					offsets.D(element, new RY(belowOffset, above + HTS.GetLabelExtent(element)));
					belowOffset += element.R;
				}
			}
			// Centered elements start after the longer of the two rows, so they never share major
			// space with either.
			double centerOffset = Math.Max(aboveOffset, belowOffset);
			for (int i = 0; i < centered.Count; i++)
			{
				if (centerOffset > 0d)
				{
					centerOffset += Spacing;
				}
				ZDE element = (ZDE) centered.NS(i);
				offsets.D(element, new RY(centerOffset, above - element.K / 2d));
				centerOffset += element.R;
			}
			// Width is the final running offset; note the constructor takes below before above.
			return new Extents(centerOffset, below, above);
		}

		/// <summary>
		/// Label extent counts only when TE or KE is set, and negative CE values are clamped to
		/// zero.
		/// </summary>
		private static double GetLabelExtent(ZDE element)
		{
			AHE info = element.Q;
			if (!info.TE && !info.KE)
			{
				return 0d;
			}
			return Math.Max(0d, info.CE);
		}

		private bool HasFlaggedElement()
		{
			HG it = elements.HE();
			while (it.I)
			{
				ZDE element = (ZDE) it.Z();
				if (element.Q.VE)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Returns a bit mask of the state bits that every element has: 3 for both, 1 or 2 for one.
		/// It returns 4 when none is shared, which makes IsCompatible false for both flags. An
		/// empty group yields 3.
		/// </summary>
		private sbyte GetCommonStates()
		{
			bool first = true;
			bool second = true;
			HG it = elements.HE();
			while (it.I && (first || second))
			{
				ZDE element = (ZDE) it.Z();
				sbyte states = (sbyte) element.Q.U;
				if ((states & 1) == 0)
				{
					first = false;
				}
				if ((states & 2) == 0)
				{
					second = false;
				}
			}
			if (first && second)
			{
				return 3;
			}
			if (first)
			{
				return 1;
			}
			if (second)
			{
				return 2;
			}
			return 4;
		}

		/// <summary>
		/// Holds the dimension values of the element group
		/// </summary>
		private class Extents
		{
			private readonly double width;
			private readonly double height;
			private readonly double above;
			private readonly double below;

			internal Extents(double width, double below, double above)
			{
				this.width = width;
				this.below = below;
				this.above = above;
				height = above + below;
			}

			public virtual double Above
			{
				get
				{
					return above;
				}
			}

			public virtual double Below
			{
				get
				{
					return below;
				}
			}

			/// returns the sum of above plus below
			public virtual double Height
			{
				get
				{
					return height;
				}
			}

			public virtual double Width
			{
				get
				{
					return width;
				}
			}
		}
	}
}
