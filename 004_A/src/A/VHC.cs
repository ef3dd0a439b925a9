using System;
using System.Collections;
using zaldaNia.jalsaTro.Algorithms;

namespace A
{
	/// <summary>
	/// Placer that splits the children of a node into four groups
	/// and arranges them in lines around a connector below the node.
	/// </summary>
	public class VHC : NHC
	{
		public VHC() : base(SHC.S)
		{
		}

		/// <summary>
		/// Creates an instance.
		/// </summary>
		/// <param name="S">
		/// Specifies the direction
		/// where the children of the group are placed.</param>
		public VHC(SHC S) : base(S)
		{
		}

		protected override KUC NE(KSE S)
		{
			throw new InvalidOperationException("Should not reach");
		}

		public override void KE(KSE S, WBE P)
		{
			// Half is rounded down, so with 5 children indices 0 and 1 get DE(KUC.L) and indices 2
			// to 4 get DE(KUC.S).
			int half = S.VE / 2;

			// L holds the graph only for the DE calls and is cleared in finally even if one of
			// them throws.
			L = (FZE) S.H;
			try
			{
				int index = 0;
				ABE aE = S.AE;
				while (aE != null)
				{
					KSE child = aE.G;
					if (index < half)
					{
						P.G(child, DE(KUC.L));
					}
					else
					{
						P.G(child, DE(KUC.S));
					}
					index++;
					aE = aE.SE;
				}
			}
			finally
			{
				L = null;
			}
		}

		protected override FYC PE(KSE S, KUC P)
		{
			FYC fYC = ZE(S);
			// A node without children still gets its connectors aligned before the shape is
			// returned.
			if (S.VE == 0)
			{
				AlignConnectors(S, P, fYC);
				return fYC;
			}
			QU topLine = new QU(fYC.Q());
			// The bottom line lies 2·chl below the top and the center point lies halfway between
			// them, so all four groups connect through the same point.
			QU bottomLine = new QU(fYC.Q() + chl + chl);
			QU secondLine = new QU(fYC.J());
			QU firstLine = new QU(fYC.H());
			// The third and fourth lines sit chl/2 on either side of I(), leaving a chl-wide gap
			// around the connector for the lower groups.
			QU fourthLine = new QU(fYC.I() - chl / 2.0);
			QU thirdLine = new QU(fYC.I() + chl / 2.0);
			RHE settings = ME(S);
			// Settings O or U shift secondLine by chl, and G shifts firstLine by -chl.
			if (settings.O || settings.U)
			{
				secondLine.Q(chl);
			}
			if (settings.G)
			{
				firstLine.Q(-chl);
			}
			HFC.MFC center = new HFC.MFC(new RY(fYC.I(), fYC.Q() + chl));
			// With 7 children: upperCount is 3, lowerCount 4, firstCount 1 and thirdCount 2, so
			// index 0 goes to the first group, 1–2 to the second, 3–4 to the third and 5–6 to the
			// fourth.
			int upperCount = S.VE / 2;
			int lowerCount = S.VE - upperCount;
			int firstCount = upperCount / 2;
			int thirdCount = lowerCount / 2;
			UBE firstGroup = new UBE();
			UBE secondGroup = new UBE();
			UBE thirdGroup = new UBE();
			UBE fourthGroup = new UBE();
			int index = 0;
			for (YBE yBE = S.JE(); yBE.O; yBE.G())
			{
				ABE pE = yBE.PE;
				if (index < firstCount)
				{
					firstGroup.M(pE);
				}
				else if (index < upperCount)
				{
					secondGroup.M(pE);
				}
				else if (index < upperCount + thirdCount)
				{
					thirdGroup.M(pE);
				}
				else
				{
					fourthGroup.M(pE);
				}
				index++;
			}

			// Each child shape is pushed onto the top line, moved to its edge's connector and
			// stacked against secondLine, then finished with W and merged into fYC by BE;
			// lastSecond keeps the final child for the gap check.
			FYC lastSecond = null;
			for (YBE yBE = secondGroup.DS(); yBE.O; yBE.G())
			{
				ABE pE = yBE.PE;
				FYC child = QE(pE.G);
				HFC.DFC dFC = AE(pE, child);
				dFC.L(center);
				child.FE(topLine);
				QU connector = dFC.L(1);
				child.XE(connector);
				child.AE(secondLine, chl);
				child.QE(secondLine);
				dFC.P(1);
				dFC.R(0);
				dFC.P();
				lastSecond = child;
				child.W();
				fYC.BE(child);
			}

			// The first group mirrors the second, using VE and DE against firstLine, and is placed
			// after the second group is already in fYC.
			FYC lastFirst = null;
			for (YBE yBE = firstGroup.DS(); yBE.O; yBE.G())
			{
				ABE pE = yBE.PE;
				FYC child = QE(pE.G);
				HFC.DFC dFC = AE(pE, child);
				dFC.L(center);
				child.FE(topLine);
				QU connector = dFC.L(1);
				child.XE(connector);
				child.VE(firstLine, chl);
				child.DE(firstLine);
				dFC.P(1);
				dFC.R(0);
				dFC.P();
				lastFirst = child;
				child.W();
				fYC.BE(child);
			}

			// When lastFirst.J() is below lastSecond.H(), a segment chl under the top line spans
			// that gap in the merged shape.
			if (lastSecond != null && lastFirst != null && lastFirst != lastSecond)
			{
				double left = lastFirst.J();
				double right = lastSecond.H();
				if (left < right)
				{
					fYC.UE(new QU(left, right, topLine.U + chl));
				}
			}

			FYC lastFourth = null;
			// The lower groups use the bottom line, the K(1) connector and T(1) where the upper
			// groups use the top line, L(1) and P(1).
			for (YBE yBE = fourthGroup.DS(); yBE.O; yBE.G())
			{
				ABE pE = yBE.PE;
				FYC child = QE(pE.G);
				HFC.DFC dFC = AE(pE, child);
				dFC.L(center);
				child.IE(bottomLine);
				QU connector = dFC.K(1);
				child.XE(connector);
				child.AE(fourthLine, chl);
				child.QE(fourthLine);
				dFC.T(1);
				dFC.R(0);
				dFC.P();
				lastFourth = child;
				child.W();
				fYC.BE(child);
			}

			FYC lastThird = null;
			for (YBE yBE = thirdGroup.DS(); yBE.O; yBE.G())
			{
				ABE pE = yBE.PE;
				FYC child = QE(pE.G);
				HFC.DFC dFC = AE(pE, child);
				dFC.L(center);
				child.IE(bottomLine);
				QU connector = dFC.K(1);
				child.XE(connector);
				child.VE(thirdLine, chl);
				child.DE(thirdLine);
				dFC.T(1);
				dFC.R(0);
				dFC.P();
				lastThird = child;
				child.W();
				fYC.BE(child);
			}

			// The same gap filler is added for the lower pair, again at the top line's height plus
			// chl.
			if (lastFourth != null && lastThird != null && lastThird != lastFourth)
			{
				double left = lastThird.J();
				double right = lastFourth.H();
				if (left < right)
				{
					fYC.UE(new QU(left, right, topLine.U + chl));
				}
			}

			AlignConnectors(S, P, fYC);
			return fYC;
		}

		private void AlignConnectors(KSE S, KUC P, FYC L)
		{
			// The shape is finished with W before the node's IE is checked; when IE is null,
			// nothing is aligned.
			HFC.JFC alignment = IE(S, L);
			L.W();
			if (S.IE == null)
			{
				return;
			}
			RHE settings = ME(S);
			// Each P value first handles index 0 according to settings.J (2, 4 or 8) and then
			// index 1; only KUC.L has a default case, so for any other J value the other branches
			// leave index 0 untouched.
			switch (P)
			{
				case KUC.S:
					switch (settings.J)
					{
						case 2:
							alignment.P(0, true);
							alignment.R(0, true);
							break;
						case 4:
							alignment.R(0, true);
							break;
						case 8:
							alignment.T(0, true);
							break;
					}
					alignment.T(1);
					break;
				case KUC.P:
					switch (settings.J)
					{
						case 2:
							alignment.P(0, true);
							alignment.R(0, true);
							break;
						case 4:
							alignment.R(0, true);
							break;
						case 8:
							alignment.T(0, true);
							break;
					}
					alignment.L(1, true);
					alignment.F(1);
					break;
				case KUC.L:
					switch (settings.J)
					{
						case 2:
							alignment.P(0, true);
							alignment.R(0, true);
							alignment.L(1, true);
							alignment.R(1, true);
							break;
						case 4:
							alignment.R(0, true);
							alignment.L(1, true);
							alignment.R(1, true);
							break;
						case 8:
							alignment.T(0, true);
							alignment.L(1, true);
							alignment.T(1, true);
							break;
						default:
							alignment.L(1, true);
							alignment.T(1, true);
							break;
					}
					alignment.P(1);
					break;
				case KUC.T:
					switch (settings.J)
					{
						case 2:
							alignment.P(0, true);
							alignment.R(0, true);
							break;
						case 4:
							alignment.R(0, true);
							break;
						case 8:
							alignment.T(0, true);
							break;
					}
					alignment.L(1, true);
					alignment.R(1);
					break;
			}
			// W runs again so the shape reflects the alignment changes.
			L.W();
		}

		public override IComparer UE()
		{
			// No comparer is supplied, so KE and PE work on the edge order they are given.
			return null;
		}
	}
}
