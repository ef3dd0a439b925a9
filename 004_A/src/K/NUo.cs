/*
 * Before base.Is runs, turns group insets and borders into values on N. Each non-X node gets a
 * primary value from its inset's o or w and a secondary value from K or D, chosen by its N.Z
 * direction; both are divided by K and set on the node and its N.yL partner. Nodes are then
 * grouped by their border info. For each group that has a border, M picks group items by the
 * direction pattern of their jh entries, and two NHg records are added between them.
 */
using System;

namespace K {
	sealed class NUo : tg {
		public override void Is() {
			Nt insets = bpc.NQ(NUz.Y);
			if (insets != null) {
				AN tmp = bpc.wT();
				while (tmp.U) {
					Nz node = tmp.H;
					if (!N.X(node)) {
						AR inset = AM.Db(insets.Q(node));
						NUt dir = N.Z(node);
						if (inset != null) {
							double primary = 0d;
							double secondary = 0d;
							// Directions compare by ordinal only, so the L direction matches none
							// of these tests and both values stay 0; at most one of F and R can
							// match.
							if (dir.yu(NUt.F)) {
								primary = inset.o;
							}
							if (dir.yu(NUt.R)) {
								primary = inset.w;
							}
							if (dir.yu(NUt.x)) {
								secondary = inset.K;
							}
							if (dir.yu(NUt.u)) {
								secondary = inset.D;
							}
							secondary = xe.o(secondary / K, 'Ũ', 306);
							primary = xe.o(primary / K, 'ƴ', 494);
							N.X(node, AM.DO(secondary));
							N.X(N.yL(node), AM.DO(secondary));
							N.D(node, AM.DO(primary));
							N.D(N.yL(node), AM.DO(primary));
						}
					}
					tmp.u();
				}
			}
			Nt borders = bpc.NQ(Hv.H);
			Nt borderInfo = bpc.NQ(NUz.v);
			if (borders != null && borderInfo != null) {
				AA groups = new AA();
				AH groupNodes = bpc.wl();
				AN tmp = bpc.wT();
				while (tmp.U) {
					Nz node = tmp.H;
					AW group = (AW) borderInfo.Q(node);
					if (!N.X(node) && group != null) {
						AI list = (AI) groupNodes.Q(group);
						if (list == null) {
							list = new AI(node);
							groupNodes.Q(group, list);
							// groups keeps first-seen order, so groups are handled in node
							// iteration order.
							groups.Add(group);
						} else {
							list.Add(node);
						}
					}
					tmp.u();
				}
				AU k = groups.U();
				while (k.U) {
					AW group = k.I;
					AI otherEnds = (AI) groupNodes.Q(group);
					Nk border = (Nk) borders.Q(group);
					if (border != null) {
						int opv1 = AM.DO(xe.o(border.H / K, '͚', 768));
						int opf1 = AM.DO(xe.o(border.f / K, '"', 120));
						Ovw z = M(otherEnds);
						N.a(new NHg(z.Y, z.v, opv1, 1, NUt.R));
						N.a(new NHg(z.Y, z.v, opf1, 1, NUt.x));
					}
					k.u();
				}
				bpc.uK(groupNodes);
			}
			base.Is();
		}
		private Ovw M(AI ovx) {
			Ovw T = new Ovw();
			AN b = ovx.U();
			while (b.U) {
				Nz node = b.H;
				AW item = node.I;
				string pattern = string.Empty;
				AN cursor = item.jh();
				while (cursor.U) {
					Nz other = cursor.H;
					NUt dir = N.Z(other);
					pattern = NgR.Oam.H<object, object>(pattern, dir, 'ř', 363);
					cursor.u();
				}
				// A later item matching the same pair overwrites an earlier one; an item matching
				// no pair leaves its field null.
				if (xb.Iv.Y<string, string>(pattern, ">_", 'Ő', 319) || xb.Iv.Y<string, string>(pattern, "_>", 'Ő', 319)) {
					T.Y = item;
				} else if (pattern.Equals("<_") || xb.Iv.Y<string, string>(pattern, "_<", 'ʲ', 733)) {
					T.D = item;
				} else if (xb.Iv.Y<string, string>(pattern, ">^", 'ɶ', 537) || pattern.Equals("^>")) {
					T.m = item;
				} else if (xb.Iv.Y<string, string>(pattern, "<^", 'Ͻ', 914) || xb.Iv.Y<string, string>(pattern, "^<", 'Ü', 179)) {
					T.v = item;
				}
				b.u();
			}
			return T;
		}
		internal sealed class Ovw {
			internal AW Y, D, v, m;
		}
	}
}
