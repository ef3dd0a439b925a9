/*
 * Places the content of fixed group nodes inside their bounds after the next layout stage has run.
 * rm maps each other node to its nearest fixed ancestor and builds groupHider from that map. For
 * each fixed group it tells groupHider the current group, computes the inner area from insets and
 * calls Bj.W with it. Nodes not accepted by the Lyy.cam provider are hidden around each Bj.W call.
 */
using System;

namespace p { 

/// <summary>
/// This layout stage places the content of each group node with fixed bounds
/// into the inner area of that group node.
/// </summary>
internal sealed class Lyn : gB {
	
	public Lyn() {
	}
	public override bool rG(aq g) {
		return true;
	}
	/// <summary>
	/// Runs the following stage first, so this stage acts on its result. Unlike LyL, nothing is
	/// done without a fixed-group provider.
	/// </summary>
	public override void rm(aq g) {
		if (this.L != null) {
			this.L.rm(g);
		}
		Lc insetsDpKey = g.nh(yZ.x);
		Lc fixedGroupDpKey = g.nh(LyT.R);
		bool hasGroups = !kU.sM(g);
		if (!hasGroups || fixedGroupDpKey == null) {
			return;
		}
		nj defaultInsets = new nj(5d , 5d , 5d , 5d);
		kU hierarchy = new kU(g);
		ny ownerMap = g.gn();
		gS fixedGroupSet = new gS();
		nn fixedGroups = new nn();
		for (ng np1 = g.gp(); ((LU)np1).u; np1.s()) {
			nD v0 = np1.u;
			if (hierarchy.F(v0) && fixedGroupDpKey.L(v0)) {
				// The set filters duplicates while the list keeps the order in which groups are
				// processed below.
				if (fixedGroupSet.Add(v0)) {
					fixedGroups.Add(v0);
				}
				continue;
			}
			//find the nearest enclosing group with fixed bounds
			nD owner = hierarchy.l(v0);
			while ((object)owner != (object)hierarchy.b && !fixedGroupDpKey.L(owner)) {
				owner = hierarchy.l(owner);
			}
			// Nodes without a fixed ancestor are mapped to the root hierarchy.b.
			ownerMap.n(v0 , owner);
		}
		iF groupHider = new iF(g , ownerMap);
		for (ng np1 = fixedGroups.p(); ((LU)np1).u; np1.s()) {
			nD v0 = np1.u;
			groupHider.T(v0);
			nj insets = defaultInsets;
			if (insetsDpKey != null) {
				nj groupInsets = nS.EK(insetsDpKey.n(v0));
				if (groupInsets != null) {
					insets = groupInsets;
				}
			}

			// Same inset arithmetic as LyL; x and y hold the inner width and height.
			double x0 = g.o(v0) + insets.fx;
			double y0 = g.l(v0) + insets.W;
			double x = g.e(v0) - insets.fx - insets.G;
			double y = g.aM(v0) - insets.W - insets.L;

			gW layouter = new gW(g);

			// The provider is read again for each group, and its hidden nodes are shown before the
			// next group.
			Lc provider = g.nh(Lyy.cam);
			if (provider != null) {
				for (ng np2 = g.gp(); ((LU)np2).u; np2.s()) {
					nD v2 = np2.u;
					if (!provider.L(v2)) {
						layouter.rf(v2);
					}
				}
			}
			Bj.W(g , x0 , y0 , x , y);
			if (provider != null) {
				layouter.N();
			}
		}
		// Y ends the per-group work of groupHider before the owner map is freed.
		groupHider.Y();
		g.RS(ownerMap);
		hierarchy.l();
	}
	internal static double p(double val , short ch1 , short ch2) {
		int[] p_arr = Wj.TpG.Oi;
		char[] p_chr = Qv.AO;
		byte[] p_bel = Lyj.TjD.Ax;
		char[] p_chr2 = Uy.Y;
		byte[] p_bel2 = LLy.D;
		double rv = default;
		int pj = 0;
		int i0 = p_chr[112] - 28877;
		for (; ; ) {
			switch (i0) {
			case 0:
			case 5:
				rv = System.Math.Acos(val);
				i0 = p_arr[40] - 42059;
				break;
			case 1:
				rv = 0.6024300713476753;
				i0 = 4;
				break;
			case 2:
			case 7:
				return rv;
			case 3: {
				int lm;
				switch ((ch1 ^ ch2) - 13 ^ pj) {
				case 0:
					lm = p_bel[87] * 3;
					break;
				default:
					lm = 1;
					break;
				}
				i0 = lm;
				break;
			}
			case 4:
			case 6: {
				pj++;
				int p2 = 2416;
				int p3 = 446;
				i0 = 604 < p2 / 4 - p3 ? p_chr2[365] - 61124 : 2;
				break;
			}
			case 9:
				i0 = p_bel2[137] - 42;
				break;
			case 10:
				pj = 0;
				i0 = p_chr[112] - 28877;
				break;
			default:
				i0 = p_arr[106] - 42683;
				break;
			}
		}
	}
}
}
