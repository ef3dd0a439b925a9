/*
 * Places a parent's children on two sides, and optionally one child below the parent. pV picks a
 * direction for each child: sides alternate from the first child, and the LeftRightDpKey provider
 * can override the side. Oj builds the subtree shape, stacking each side's children against that
 * side's own line. Children on a side are kept verticalDistance apart and horizontalDistance from
 * the children's x range. With PlaceLastOnBottom, the last child goes between both stacks.
 * SideComparer orders edges by where their children sit relative to each other, and
 * RightSideProvider answers side queries from node positions.
 */
using System;

namespace l
{
	/// <summary>
	/// Places the children of a node alternately left and right of it. Nodes can be assigned
	/// to a side with the data provider registered with <see cref="LeftRightDpKey"/>.
	/// </summary>
	public class LeftRightPlacer : neM
	{
		public LeftRightPlacer() : this(neM.AEX.I)
		{
		}

		/// <summary>
		/// Both distances default to 20, and the m setter overwrites both with one value.
		/// </summary>
		private bool placeLastOnBottom = true;
		private double horizontalDistance = 20;
		private double verticalDistance = 20;

		public LeftRightPlacer(neM.AEX mode) : base(mode)
		{
		}

		/// <summary>
		/// Gets or sets the horizontal distance between the children and the parent.
		/// </summary>
		public virtual double HorizontalDistance
		{
			get { return horizontalDistance; }
			set { horizontalDistance = value; }
		}

		/// <summary>
		/// Gets or sets the vertical distance between the children.
		/// </summary>
		public virtual double VerticalDistance
		{
			get { return verticalDistance; }
			set { verticalDistance = value; }
		}

		public override double m
		{
			set
			{
				base.m = value;
				HorizontalDistance = value;
				VerticalDistance = value;
			}
		}

		public override void pV(DH a, pp layout)
		{
			// ciy holds the layout graph only during this call, and the finally block clears it
			// even if placement throws.
			ciy = (pn) a.d;
			try
			{
				int lastidx = a.H - 1;
				int count_all_edges = 0;
				bool alternate = true;

				DD isLeftRight = ciy.nO(LeftRightDpKey);
				// Example with no provider and three children: the directions are 1, 3, 0, or 1,
				// 3, 1 with PlaceLastOnBottom off. A provider resets alternate from each child
				// before the choice, so the flip only matters without one.
				for (Dp edge = a.b; edge != null; edge = edge.Q)
				{
					DH child = edge.A;
					if (isLeftRight != null)
						alternate = isLeftRight.K(child);

					sbyte direction;
					if (placeLastOnBottom && count_all_edges == lastidx)
						direction = 0;
					else if (alternate)
						direction = 1;
					else
						direction = 3;

					alternate = !alternate;
					layout.g(child, x((VC) direction));
					count_all_edges++;
				}
			}
			finally
			{
				ciy = null;
			}
		}

		protected override VC gR(DH pParent)
		{
			throw new System.InvalidOperationException("Should not be called");
		}

		protected override neC Oj(DH pParent, VC pVC)
		{
			neC outer = Y(pParent);
			neC inner = Y(pParent);

			// With H zero, the parent's shape is returned with its connector configured. With no
			// first edge, the shape is returned without that step.
			if (pParent.H == 0)
			{
				ConfigureConnector(pParent, (sbyte) pVC, outer);
				return outer;
			}

			Dp firstChild = pParent.b;
			if (firstChild == null)
			{
				return outer;
			}
			DD isLeftRight = ciy.nO(LeftRightDpKey);

			double maxy = System.Double.NegativeInfinity;
			double miny = System.Double.PositiveInfinity;
			double minx = System.Double.PositiveInfinity;
			double maxx = System.Double.NegativeInfinity;

			// Gathers the smallest b_ and the smallest and largest a_ over the children's E
			// points. maxy is gathered later, from the placed shapes.
			for (Dp firstNeighbor = firstChild; firstNeighbor != null; firstNeighbor = firstNeighbor.Q)
			{
				ni fNeighborPos = E(firstNeighbor);
				if (miny > fNeighborPos.b_)
				{
					miny = fNeighborPos.b_;
				}
				if (minx > fNeighborPos.a_)
				{
					minx = fNeighborPos.a_;
				}
				if (maxx < fNeighborPos.a_)
				{
					maxx = fNeighborPos.a_;
				}
			}

			// leftLine and rightLine start at inner.I() and are updated after each child on their
			// side, so later children stack after earlier ones. The x lines sit at minx and maxx.
			nM leftLine = new nM(System.Double.MinValue, System.Double.MaxValue, inner.I());
			nM rightLine = new nM(System.Double.MinValue, System.Double.MaxValue, inner.I());
			nM minXLine = new nM(System.Double.MinValue, System.Double.MaxValue, minx);
			nM maxXLine = new nM(System.Double.MinValue, System.Double.MaxValue, maxx);

			bool alternate = true;
			int lastidx = pParent.H - 1;
			int count_all_edges = 0;

			for (Di edgeIt = pParent.WM(); edgeIt.r; edgeIt.e())
			{
				Dp edge = edgeIt.T;
				DH child = edge.A;
				// The side is chosen as in pV, except that alternate flips only after a side
				// placement; the last child does not flip it.
				if (isLeftRight != null)
					alternate = isLeftRight.K(child);

				neC childShape = L(child);
				if (placeLastOnBottom && count_all_edges == lastidx)
				{
					// the last child goes below the parent, between both sides
					double axis = E(edge).a_ - childShape.P();
					childShape.BW(axis);
					double dat1 = childShape.OK(0, leftLine);
					double dat2 = childShape.OK(0, rightLine);
					double moveAwayFromNode = nUj.N(dat1, dat2, 'ɚ', 'ȿ') - verticalDistance;
					childShape.r(moveAwayFromNode);
					neO.AEj connector = m(edge, childShape);
					childShape.W();
					connector.h();
				}
				else if (alternate)
				{
					// Left-hand case: the child keeps horizontalDistance from minXLine and its
					// connector gets gV(0). It is stacked against leftLine at verticalDistance,
					// and leftLine is then updated from it.
					childShape.F(minXLine, horizontalDistance);
					neO.AEj connector = m(edge, childShape);
					connector.gV(0);
					childShape.W();
					childShape.W(leftLine, verticalDistance);
					connector.h();
					childShape.Bn(leftLine);
					alternate = !alternate;
				}
				else
				{
					// Mirrors the left case, using maxXLine, gy(0) and rightLine.
					childShape.u(maxXLine, horizontalDistance);
					neO.AEj connector = m(edge, childShape);
					connector.gy(0);
					childShape.W();
					childShape.W(rightLine, verticalDistance);
					connector.h();
					childShape.Bn(rightLine);
					alternate = !alternate;
				}

				maxy = nfM.l(maxy, childShape.h(), '¦', 144);
				outer.wf(childShape);
				count_all_edges++;
			}

			// The bounds span the children's x range, from miny down to the maxy gathered in the
			// loop.
			outer.Y(minx, miny, maxx - minx, maxy - miny);
			ConfigureConnector(pParent, (sbyte) pVC, outer);
			return outer;
		}

		private void ConfigureConnector(DH a, sbyte pType, neC pRet)
		{
			// Without a.a, nothing is configured and pRet.W() is not called.
			if (a.a == null)
				return;

			sj nsize = m(a);
			neO.AEf ret = q(a, pRet);

			// pType is the connector direction as an sbyte, and nsize.P picks the inner case.
			// Combinations that are not listed leave ret untouched before pRet.W().
			switch (pType)
			{
				case 0:
					switch ((sbyte) nsize.P)
					{
						case 2:
							ret.G(0, true);
							ret.k(0, true);
							break;

						case 4:
							ret.k(0, true);
							break;

						case 8:
							ret.o(0, true);
							break;
					}
					break;

				case 1:
					switch ((sbyte) nsize.P)
					{
						case 1:
							ret.N(0, true);
							break;

						case 2:
							ret.G(0, true);
							break;

						case 8:
							ret.o(0, true);
							ret.N(1, true);
							break;
					}
					break;

				case 2:
					switch ((sbyte) nsize.P)
					{
						case 1:
							ret.N(0, true);
							ret.o(1, true);
							break;

						case 2:
							ret.G(0, true);
							ret.k(1, true);
							break;

						case 8:
							ret.o(1, true);
							break;

						default:
							ret.k(1, true);
							break;
					}
					break;

				case 3:
					switch ((sbyte) nsize.P)
					{
						case 1:
							ret.N(0, true);
							break;

						case 2:
							ret.G(0, true);
							break;

						case 4:
							ret.k(0, true);
							ret.N(0, true);
							break;
					}
					break;
			}
			pRet.W();
		}

		/// <summary>
		/// Gets or sets whether the last child is placed below the parent instead of on one of
		/// its sides.
		/// </summary>
		public virtual bool PlaceLastOnBottom
		{
			get { return placeLastOnBottom; }
			set { this.placeLastOnBottom = value; }
		}

		public override System.Collections.IComparer OV()
		{
			return new SideComparer(this);
		}

		/// <summary>
		/// Key of the data provider that determines on which side a child is placed.
		/// </summary>
		public static readonly System.Object LeftRightDpKey = "y.layout.tree.LeftRightPlacer.LEFT_RIGHT_DPKEY";

		private sealed class SideComparer : System.Collections.IComparer
		{
			private readonly LeftRightPlacer placer;

			public SideComparer(LeftRightPlacer placer)
			{
				this.placer = placer;
			}

			public int Compare(System.Object a, System.Object b)
			{
				DH c = ((Dp) a).A;
				DH d = ((Dp) b).A;
				pn layout = (pn) c.d;
				// e is the difference in k and r values from c to d, transformed with ciz. A
				// positive b_ puts a first: b_ = 10 gives -1, and a b_ of 0 gives 0.
				ni e = new ni(layout.k(d) - layout.k(c), layout.r(d) - layout.r(c));
				e = neM.v(placer.ciz, e);

				if (e.b_ == 0)
					return 0;
				if (e.b_ > 0)
					return -1;
				else
					return 1;
			}
		}

		public sealed class RightSideProvider : pO
		{
			private DD provider;

			public RightSideProvider(DD provider)
			{
				this.provider = provider;
			}

			public override bool K(System.Object pObject)
			{
				// k is f.a.d. The result is true only when the offset from f to k, transformed by
				// the S of k's provider entry, has a positive a_. An entry that is not an neM
				// gives false.
				DH f = (DH) pObject;
				DH k = f.a.d;
				pn flayout = (pn) f.d;
				pj posf = flayout.nU(f);
				pj posk = flayout.nU(k);

				ni diff = new ni(posk.E - posf.E, posk.w - posf.w);
				System.Object o = provider.l(k);
				if (o is neM)
				{
					neM pO = (neM) o;
					diff = neM.v(pO.S, diff);
					return diff.a_ > 0;
				}
				return false;
			}
		}
	}
}
