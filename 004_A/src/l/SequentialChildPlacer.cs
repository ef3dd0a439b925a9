/*
 * Lays out a parent's children in sequence and aligns the parent to them with RootAlignment. Each
 * child is kept cix below a shared top line and pushed past the previous child's right side by
 * cix. Every child's connector gets the same offset from the top line. The shape is bounded from
 * the first child to the last, and ConfigureConnector then adjusts the parent's connector by
 * direction and nsize.P.
 */
using System;

namespace l
{
	/// <summary>
	/// Places the children of a node one after another and aligns the node with them.
	/// </summary>
	public class SequentialChildPlacer : neM
	{
		private neM.Amg alignment;
		private bool offsetRoot;

		public SequentialChildPlacer() : this(neM.AEX.I)
		{
		}

		/// <summary>
		/// The default alignment is neM.Amg.k.
		/// </summary>
		public SequentialChildPlacer(neM.AEX mode) : this(mode, neM.Amg.k)
		{
		}

		public SequentialChildPlacer(neM.AEX mode, neM.Amg pCon) : base(mode)
		{
			alignment = pCon;
		}

		/// <summary>
		/// Gets or sets the alignment of the parent relative to its children.
		/// </summary>
		public virtual neM.Amg RootAlignment
		{
			get
			{
				return alignment;
			}

			set
			{
				alignment = value;
			}
		}

		protected override VC gR(DH pFather)
		{
			return VC.v;
		}

		/// <summary>
		/// Gets or sets whether the parent is moved away from its children by an additional
		/// spacing.
		/// </summary>
		public virtual bool OffsetRoot
		{
			get
			{
				return offsetRoot;
			}

			set
			{
				offsetRoot = value;
			}
		}

		protected override neC Oj(DH pFather, VC pVC)
		{
			neC shape = Y(pFather);
			if (pFather.H == 0)
			{
				ConfigureConnector(pFather, (sbyte) pVC, shape);
				return shape;
			}

			// With OffsetRoot, the parent shape moves an extra cix, and the connector offset below
			// leaves out the half-Ps term.
			if (offsetRoot)
				shape.u(-shape.I() - cix);
			else
				shape.u(-shape.I());

			nM borderLine = new nM(System.Double.MinValue, System.Double.MaxValue, 0.0);
			nM topLine = new nM(System.Double.MinValue, System.Double.MaxValue, 0.0);
			neC firstShape = null;
			neC lastShape = null;
			for (Di edgeIt = pFather.WM(); edgeIt.r; edgeIt.e())
			{
				Dp edge = edgeIt.T;
				DH child = edge.A;
				neC childShape = L(child);
				if (firstShape == null)
					firstShape = childShape;
				lastShape = childShape;

				// bottom and right are read after the child is placed, so borderLine carries this
				// child's right end down to its bottom and the next child is pushed past it by
				// cix.
				childShape.W(topLine, cix);
				double bottom = childShape.h();
				childShape.gz(3).x(0.0, bottom, childShape.P());
				childShape.u(borderLine, cix);
				double right = childShape.P();
				borderLine.N(0.0, bottom, right);
				childShape.Be(borderLine);
				childShape.PP();
			}

			// Alignment runs after the loop, so it sees every child already placed.
			alignment.P(shape, cjc, cix);
			shape.PP();

			neO.AEi connectorOffset;
			if (offsetRoot)
				connectorOffset = new neO.AEi(new ni(0.0, topLine.U));
			else
				connectorOffset = new neO.AEi(new ni(0.0, topLine.U - shape.Ps() / 2.0));

			// A second pass, so each connector uses the final topLine.U. Every child gets the same
			// offset along with gB(1) and gy(0).
			for (Di edgeIt = pFather.WM(); edgeIt.r; edgeIt.e())
			{
				Dp edge = edgeIt.T;
				neC childShape = L(edge.A);
				neO.AEj connector = m(edge, childShape);
				connector.gw(connectorOffset);
				connector.gB(1);
				connector.gy(0);
				connector.A();
			}

			shape.wf(cjc);
			if (firstShape != null)
			{
				// Built only when there is a child. Its ends combine shape.d() with the first
				// child's P() and shape.q() with the last child's P(), taken at the first child's
				// h().
				nM bounds = new nM(nUj.N(shape.d(), firstShape.P(), '\u009D', 'ø'), nfM.l(shape.q(), lastShape.P(), 'Ł', 375), firstShape.h());
				shape.Bm(bounds);
			}
			ConfigureConnector(pFather, (sbyte) pVC, shape);
			return shape;
		}

		private void ConfigureConnector(DH a, sbyte pType, neC pRet)
		{
			if (a.a == null)
				return;

			sj nsize = m(a);
			neO.AEf ret = q(a, pRet);

			// Unlike the LeftRightPlacer version, each direction case ends with one more call on
			// ret (gB, gV, W or gy with 1), whatever nsize.P is.
			switch (pType)
			{
				case 0:
					switch ((sbyte) nsize.P)
					{
						case 2:
							ret.G(0, true);
							ret.o(0, true);
							break;

						case 4:
							ret.k(0, true);
							break;

						case 8:
							ret.o(0, true);
							break;
					}
					ret.gB(1);
					break;

				case 1:
					switch ((sbyte) nsize.P)
					{
						case 2:
							ret.G(0, true);
							ret.o(0, true);
							ret.N(1, true);
							break;

						case 4:
							ret.k(0, true);
							ret.N(1, true);
							break;

						case 8:
							ret.o(0, true);
							ret.N(1, true);
							break;

						default:
							ret.N(1, true);
							break;
					}
					ret.gV(1);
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
							ret.o(1, true);
							break;

						case 4:
							ret.k(0, true);
							ret.N(0, true);
							ret.o(1, true);
							break;

						default:
							ret.o(1, true);
							break;
					}
					ret.W(1);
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
							ret.N(1, true);
							break;
					}
					ret.gy(1);
					break;
			}
			pRet.W();
		}
	}
}
