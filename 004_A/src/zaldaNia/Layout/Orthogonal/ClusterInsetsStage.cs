/*
 * Converts cluster insets and cluster sizes into grid units, then lets the base stage run. Insets
 * come from the provider under NodeSplitter.InsetsKey, and border nodes come from
 * NodeSplitter.BorderInfoKey, so both depend on NodeSplitter having registered those maps on v.
 * The first pass writes a side and a head value onto each edge and onto its Y.CA(edge)
 * counterpart. The second pass groups edges by border node and adds two DistanceConstraints per
 * node that has a size. base.OZ() runs last, whether or not either provider exists.
 */
using r;

namespace zaldaNia.Layout.Orthogonal {

	internal sealed partial class ClusterInsetsStage : zj {

		public override void OZ() {
			Yo insetsProvider = v.QA(NodeSplitter.InsetsKey);
			if (insetsProvider != null) {
				for (tY cursor = v.xP(); cursor.I; cursor.X()) {
					Yz edge = cursor.C;
					if (Y.jj(edge)) continue;
					tC insets = tP.MN(insetsProvider.g(edge));
					Direction direction = Y.jE(edge);
					if (insets == null) continue;

					double headInset = 0d;
					double sideInset = 0d;
					// Matches compares values and rejects Undefined, so at most one of these four
					// branches applies. For example, an Up edge gets headInset = insets.F and
					// sideInset stays 0, and an Undefined edge keeps both at 0.
					if (direction.Matches(Direction.Up)) headInset = insets.F;
					if (direction.Matches(Direction.Right)) headInset = insets.I;
					if (direction.Matches(Direction.Down)) sideInset = insets.B;
					if (direction.Matches(Direction.Left)) sideInset = insets.W;

					// Both insets are divided by t before conversion, so they are in the same unit
					// as the width and height below.
					sideInset = EL.u(sideInset / t, 'ġ', 284);
					headInset = EL.u(headInset / t, 'ʔ', 681);
					Y.G(edge, tP.MR(sideInset));
					// The same side and head values go to the edge and to Y.CA(edge), so the pair
					// never disagrees.
					Y.G(Y.CA(edge), tP.MR(sideInset));
					Y.Ca(edge, tP.MR(headInset));
					Y.Ca(Y.CA(edge), tP.MR(headInset));
				}
			}

			Yo sizeProvider = v.QA(NB.I);
			Yo borderInfoProvider = v.QA(NodeSplitter.BorderInfoKey);
			if (sizeProvider != null && borderInfoProvider != null) {
				// borderNodes keeps each border node once, in first-seen order, while edgesByNode
				// holds all of that node's edges; the second loop follows that order.
				tt borderNodes = new tt();
				tN edgesByNode = v.xm();
				for (tY cursor = v.xP(); cursor.I; cursor.X()) {
					Yz edge = cursor.C;
					tK node = (tK)borderInfoProvider.g(edge);
					if (Y.jj(edge) || node == null) continue;
					td edges = (td)edgesByNode.g(node);
					if (edges == null) {
						edges = new td(edge);
						edgesByNode.g(node, edges);
						borderNodes.Add(node);
					} else {
						edges.Add(edge);
					}
				}

				for (tE cursor = borderNodes.j(); cursor.I; cursor.X()) {
					tK node = cursor.J;
					td edges = (td)edgesByNode.g(node);
					Ya size = (Ya)sizeProvider.g(node);
					if (size == null) continue;
					int width = tP.MR(EL.u(size.k / t, 'Ǭ', 465));
					int height = tP.MR(EL.u(size.B / t, '+', 22));
					// Only corners.first and corners.third are used: width constrains them to the
					// Right and height constrains them Down, both with weight 1.
					NodeQuadruple corners = r(edges);
					Y.a(new DistanceConstraint(corners.first, corners.third, width, 1, Direction.Right));
					Y.a(new DistanceConstraint(corners.first, corners.third, height, 1, Direction.Down));
				}
				v.Pr(edgesByNode);
			}

			base.OZ();
		}

		internal sealed class NodeQuadruple {
			internal tK first;
			internal tK second;
			internal tK third;
			internal tK fourth;
		}
	}
}
