/*
 * Before base.sa runs, turns two graph maps into layout data on m. Insets that nsB stored under G
 * become per-edge values. Border data under sB.g becomes two nsl constraints per owner that nsB
 * recorded under r. Edges where m.L holds are skipped in both passes.
 */
namespace l {
	internal sealed class nsV : Kl {
		public override void sa() {
			DD insets = this.l.nO(nsB.G);
			if (insets != null) {
				Di edges = this.l.EC();
				while (edges.r) {
					Dp edge = edges.T;
					if (!m.L(edge)) {
						Dg edgeInsets = DT.aT(insets.l(edge));
						nsy direction = m.I(edge);
						if (edgeInsets != null) {
							double primary = 0d, secondary = 0d;
							// The direction flags choose which insets side applies, and flags
							// checked later win, so a direction with both H and O takes F. The
							// values are set on edge and on m.QO(edge) alike.
							if (direction.QB(nsy.H)) {
								primary = edgeInsets.l;
							}
							if (direction.QB(nsy.O)) {
								primary = edgeInsets.F;
							}
							if (direction.QB(nsy.u)) {
								secondary = edgeInsets.j;
							}
							if (direction.QB(nsy.V)) {
								secondary = edgeInsets.G;
							}
							secondary = @new.q(secondary / p, 1017, 999);
							primary = @new.q(primary / p, 864, 894);
							m.I(edge, DT.aY(secondary));
							m.I(m.QO(edge), DT.aY(secondary));
							m.G(edge, DT.aY(primary));
							m.G(m.QO(edge), DT.aY(primary));
						}
					}
					edges.e();
				}
			}
			DD borderInfo = this.l.nO(sB.g);
			DD owners = this.l.nO(nsB.r);
			if (borderInfo != null && owners != null) {
				// Edges are grouped by owner, with ownerNodes keeping owners in first-seen order.
				// Owners without border info get no constraints.
				DO ownerNodes = new DO();
				DC edgesByOwner = this.l.EX();
				Di edges = this.l.EC();
				while (edges.r) {
					Dp edge = edges.T;
					DH owner = (DH) owners.l(edge);
					if (!m.L(edge) && owner != null) {
						De group = (De) edgesByOwner.l(owner);
						if (group == null) {
							group = new De(edge);
							edgesByOwner.U(owner, group);
							ownerNodes.Add(owner);
						} else {
							group.Add(edge);
						}
					}
					edges.e();
				}
				DM cursor = ownerNodes.P();
				while (cursor.r) {
					DH owner = cursor.c;
					De group = (De) edgesByOwner.l(owner);
					nK info = (nK) borderInfo.l(owner);
					if (info != null) {
						int first = DT.aY(@new.q(info.d / p, 390, 408));
						int second = DT.aY(@new.q(info.A / p, 228, 250));
						AvE sides = u(group);
						m.a(new nsl(sides.A, sides.X, first, 1, nsy.O));
						m.a(new nsl(sides.A, sides.X, second, 1, nsy.u));
					}
					cursor.e();
				}
				((zaldaNia.jalsaTro.Algorithms.Graph) this.l).nk(edgesByOwner);
			}
			base.sa();
		}
		/// <summary>
		/// For each edge's d end, a string is built with nMK.R from the directions of that node's
		/// edges. It is tested against four pairs of forms to fill A, Q, U or X. A node that
		/// matches none is ignored, a later match replaces an earlier one, and a field may stay
		/// null.
		/// </summary>
		private AvE u(De edges) {
			AvE sides = new AvE();
			Di cursor = edges.u();
			while (cursor.r) {
				Dp edge = cursor.T;
				DH node = edge.d;
				string pattern = string.Empty;
				Di adjacent = node.WM();
				while (adjacent.r) {
					Dp adjacentEdge = adjacent.T;
					nsy direction = m.I(adjacentEdge);
					pattern = nMK.R<object, object>(pattern, direction, 777, 799);
					adjacent.e();
				}
				if (npB.AOS.q<string, string>(pattern, ">_", 874, '̤') || npB.AOS.q<string, string>(pattern, "_>", 499, 'ƽ')) {
					sides.A = node;
				} else if (pattern.Equals("<_") || npB.AOS.q<string, string>(pattern, "_<", 188, 'ò')) {
					sides.Q = node;
				} else if (npB.AOS.q<string, string>(pattern, ">^", 939, 'ϥ') || pattern.Equals("^>")) {
					sides.U = node;
				} else if (npB.AOS.q<string, string>(pattern, "<^", 400, 'Ǟ') || npB.AOS.q<string, string>(pattern, "^<", 152, 'Ö')) {
					sides.X = node;
				}
				cursor.e();
			}
			return sides;
		}
		internal sealed class AvE {
			internal DH A, Q, X, U;
		}
	}
}
