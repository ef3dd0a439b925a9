/*
 * Copies cluster data onto the orthogonal representation in two passes over bmb's edges. The first
 * pass scales each edge's insets by L and stores them on the edge and on N.sk(edge). The second
 * pass groups edges by the node recorded in the border-info map and adds two Haa entries per node.
 * base.oc runs last.
 */
using System;
using zaldaNia.Algorithms;

namespace zaldaNia.Layout.Orthogonal
{

	/**
	* Transfers the insets and the border information of split cluster nodes to the orthogonal representation.
	*/
	internal sealed class HaH : Fa {

		public override void oc() {
			HF insetsMap = bmb.gJ(Hao.p);

			if (insetsMap != null) {
				for (SH it = bmb.RC(); it.m; it.J()) {
					HZ edge = it.s;
					if (N.Q(edge)) {
						continue;
					}
					Sl insets = SC.ET(insetsMap.q(edge));
					HaS direction = N.lG(edge);
					if (insets == null) {
						continue;
					}

					// Only one direction test can match: north takes insets.L and east insets.j as
					// the first value, south takes insets.t and west insets.X as the second value,
					// and the other value stays 0.
					double firstInset = 0;
					double secondInset = 0;
					if (direction.Je(HaS.x)) {
						firstInset = insets.L;
					}
					if (direction.Je(HaS.bwe)) {
						firstInset = insets.j;
					}
					if (direction.Je(HaS.L)) {
						secondInset = insets.t;
					}
					if (direction.Je(HaS.k)) {
						secondInset = insets.X;
					}

					secondInset = FN.K(secondInset / L, 249, 185);
					firstInset = FN.K(firstInset / L, 497, 433);
					N.O(edge, SC.Eb(secondInset));
					N.O(N.sk(edge), SC.Eb(secondInset));
					N.G(edge, SC.Eb(firstInset));
					N.G(N.sk(edge), SC.Eb(firstInset));
				}
			}

			HF nodeInfoMap = bmb.gJ(NH.e);
			HF borderInfoMap = bmb.gJ(Hao.K);
			if (nodeInfoMap != null && borderInfoMap != null) {
				SS clusterNodes = new SS();
				Sa edgesByNode = bmb.RY();
				for (SH it = bmb.RC(); it.m; it.J()) {
					HZ edge = it.s;
					SN node = (SN) borderInfoMap.q(edge);
					if (N.Q(edge) || node == null) {
						continue;
					}
					// The first edge seen for a node creates its list and records the node in
					// clusterNodes, so each node is handled once.
					SW nodeEdges = (SW) edgesByNode.q(node);
					if (nodeEdges == null) {
						nodeEdges = new SW(edge);
						edgesByNode.q(node, nodeEdges);
						clusterNodes.Add(node);
					}
					else {
						nodeEdges.Add(edge);
					}
				}

				for (So it = clusterNodes.D(); it.m; it.J()) {
					SN node = it.w;
					SW nodeEdges = (SW) edgesByNode.q(node);
					He info = (He) nodeInfoMap.q(node);
					if (info == null) {
						continue;
					}
					int horizontalOffset = SC.Eb(FN.K(info.B / L, 976, 912));
					int verticalOffset = SC.Eb(FN.K(info.H / L, 844, 780));
					HaH.pOB sides = Q(nodeEdges);
					// Only sides h and O are used, once with the horizontal offset on EAST and
					// once with the vertical offset on SOUTH.
					N.a(new Haa(sides.h, sides.O, horizontalOffset, 1, HaS.bwe));
					N.a(new Haa(sides.h, sides.O, verticalOffset, 1, HaS.L));
				}
				bmb.oc(edgesByNode);
			}

			base.oc();
		}

		/// <summary>
		/// Builds a pattern from the direction symbols of the edges of each node edge.j, checks it
		/// against two-symbol pairs in either order (east and south gives h, west and south s, east
		/// and north I, west and north O), and lets later matches overwrite earlier ones.
		/// </summary>
		private HaH.pOB Q(SW edges) {
			HaH.pOB sides = new HaH.pOB();

			SH it = edges.u();
			while (it.m) {
				HZ edge = it.s;
				SN node = edge.j;
				String pattern = string.Empty;
				for (SH nodeEdges = node.pu(); nodeEdges.m; nodeEdges.J()) {
					pattern = WZ.M<object, object>(pattern, N.lG(nodeEdges.s), 61, 21);
				}

				if (dT.Y<string, string>(pattern, ">_", '\u0365', 801) || dT.Y<string, string>(pattern, "_>", '\u000C', 72)) {
					sides.h = node;
				}
				else if (pattern.Equals("<_") || dT.Y<string, string>(pattern, "_<", '\u031A', 862)) {
					sides.s = node;
				}
				else if (dT.Y<string, string>(pattern, ">^", '\u0364', 800) || pattern.Equals("^>")) {
					sides.I = node;
				}
				else if (dT.Y<string, string>(pattern, "<^", '\u010C', 328) || dT.Y<string, string>(pattern, "^<", '\u00EC', 168)) {
					sides.O = node;
				}
				it.J();
			}

			return sides;
		}

		internal sealed class pOB {
			internal SN h;
			internal SN s;
			internal SN O;
			internal SN I;
		}
	}
}
