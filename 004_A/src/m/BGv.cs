/*
 * Before base.FD runs, converts two kinds of graph data into values for n. Insets under BGO.D give
 * each edge a length or side offset picked by its BGU direction; the offset is applied to the edge
 * and to its n.kJ partner. Border sizes under Sv.r, combined with the BGO.B map that tags ring
 * edges with their replaced node, give two BGL records per group between corner nodes found by x.
 */
namespace M {
	using System;
	using zaldaNia.jalsaTro.Algorithms;

	internal sealed class BGv : HU {
		public override void FD() {
			Bx insetsProvider = p.gJ((object)BGO.D);
			if (insetsProvider != null) {
				rB edgeCursor = p.Me();
				while (edgeCursor.I) {
					Bz edge = edgeCursor.x;
					// Edges where n.Y holds are skipped. For the rest, directions D and B set
					// lengthOffset, X and cci set sideOffset, and the other offset stays 0.
					if (!n.Y(edge)) {
						rd insets = re.Jr(insetsProvider.I(edge));
						BGU direction = n.C(edge);
						if (insets != null) {
							double lengthOffset = 0d;
							double sideOffset = 0d;
							if (direction.kl(BGU.D)) {
								lengthOffset = insets.U;
							}
							if (direction.kl(BGU.B)) {
								lengthOffset = insets.K;
							}
							if (direction.kl(BGU.X)) {
								sideOffset = insets.du;
							}
							if (direction.kl(BGU.cci)) {
								sideOffset = insets.p;
							}
							sideOffset = CU.JH.F(sideOffset / bqe, 289, 383);
							lengthOffset = CU.JH.F(lengthOffset / bqe, 911, 977);
							n.Q(edge, re.JF(sideOffset));
							n.Q(n.kJ(edge), re.JF(sideOffset));
							n.V(edge, re.JF(lengthOffset));
							n.V(n.kJ(edge), re.JF(lengthOffset));
						}
					}
					edgeCursor.X();
				}
			}
			Bx borderProvider = p.gJ(Sv.r);
			Bx groupProvider = p.gJ((object)BGO.B);
			if (borderProvider != null && groupProvider != null) {
				rr groupNodes = new rr();
				// Collects edges per group node, and groupNodes keeps the order in which groups
				// are first seen. The map from p.Mr goes back through p.NC when done.
				rS edgesByGroup = p.Mr();
				rB cursor = p.Me();
				while (cursor.I) {
					Bz edge = cursor.x;
					rF group = (rF)groupProvider.I(edge);
					if (!n.Y(edge) && group != null) {
						rK groupEdges = (rK)edgesByGroup.I(group);
						if (groupEdges == null) {
							groupEdges = new rK(edge);
							edgesByGroup.E(group, groupEdges);
							groupNodes.Add(group);
						} else {
							groupEdges.Add(edge);
						}
					}
					cursor.X();
				}
				rG groupCursor = groupNodes.R();
				while (groupCursor.I) {
					rF group = groupCursor.a;
					rK groupEdges = (rK)edgesByGroup.I(group);
					Bp size = (Bp)borderProvider.I(group);
					if (size != null) {
						int height = re.JF(CU.JH.F(size.Y / bqe, 995, 957));
						int width = re.JF(CU.JH.F(size.J / bqe, 749, 691));
						BGv.WqB corners = x(groupEdges);
						// A corner that x did not assign stays null and is passed into the record
						// as null.
						n.a(new BGL(corners.D, corners.X, height, 1, BGU.B));
						n.a(new BGL(corners.D, corners.X, width, 1, BGU.X));
					}
					groupCursor.X();
				}
				p.NC(edgesByGroup);
			}
			base.FD();
		}

		private BGv.WqB x(rK edges) {
			BGv.WqB corners = new BGv.WqB();
			rB edgeCursor = edges.m();
			while (edgeCursor.I) {
				Bz edge = edgeCursor.x;
				// Classifies each group edge's R node by the directions of its node.m() edges.
				// Each two-direction signature, in either order, selects one corner field; any
				// other signature leaves the node unassigned.
				rF node = edge.R;
				string signature = string.Empty;
				rB adjacentCursor = node.m();
				while (adjacentCursor.I) {
					Bz adjacent = adjacentCursor.x;
					BGU direction = n.C(adjacent);
					signature = zx.R<object, object>(signature, direction, '$', 'U');
					adjacentCursor.X();
				}
				if (BGq.WfL.G<string, string>(signature, ">_", 286, 322) || BGq.WfL.G<string, string>(signature, "_>", 251, 167)) {
					corners.D = node;
				} else if (signature.Equals("<_") || BGq.WfL.G<string, string>(signature, "_<", 383, 291)) {
					corners.B = node;
				} else if (BGq.WfL.G<string, string>(signature, ">^", 90, 6) || signature.Equals("^>")) {
					corners.G = node;
				} else if (BGq.WfL.G<string, string>(signature, "<^", 630, 554) || BGq.WfL.G<string, string>(signature, "^<", 262, 346)) {
					corners.X = node;
				}
				edgeCursor.X();
			}
			return corners;
		}

		internal sealed class WqB {
			internal rF D;

			internal rF B;

			internal rF X;

			internal rF G;
		}
	}
}
