/*
 * Builds a vector for one item's node. For every other node that has a first edge in U, it walks
 * that node's J chain and adds a contribution from each edge whose target N is not the item's
 * node. Each contribution depends on the segment from the other node to the edge target, the
 * offset from the other node to the item, and a weight taken from spacing plus ia and from the
 * edge's al value. The summed vector overwrites result.
 */
using System.Runtime.CompilerServices;

namespace E {

	internal sealed class AAt : AAk {
		private double spacing = 50.0;
		
		private bool restrictToBounds;

		public AAt() {
		}
		
		public double a() {
			return this.spacing;
		}

		public void a(double value) {
			this.spacing = value;
		}
		
		public bool b() {
			return this.restrictToBounds;
		}
		
		public void a(bool value) {
			this.restrictToBounds = value;
		}

		public AAo bb(AAI item, AAh context, AAM result) {
			YG node = item.h8();
			AYW graph = context.d();
			AAo position = item.h0();
			double px = position.ex();
			double py = position.ez();
			double pz = position.e1();
			// With the default spacing of 50, the box starts 250 left of and below the item's x/y
			// position and is 500 wide and 500 high.
			double radius = this.spacing * 5.0;
			AE.SV bounds = new AE.SV(px - radius, py - radius, 2.0 * radius, 2.0 * radius);
			double fx = 0.0;
			double fy = 0.0;
			double fz = 0.0;
			Yu nodes = context.d().@do().SK();
			while (nodes.r) {
				YG other = nodes.y;
				if (other != node && other.U != null) {
					AAo otherPosition = graph.pH(other).h0();
					double ox = otherPosition.ex();
					double oy = otherPosition.ez();
					double oz = otherPosition.e1();
					double dx = px - ox;
					double dy = py - oy;
					double dz = pz - oz;
					double nodeDistance = AYj.o(Bz.V(dx * dx + dy * dy + dz * dz, 247, 184), 0.001, 823, 889);
					double inverseDistance = 1.0 / nodeDistance;
					for (Az edge = other.U; edge != null; edge = edge.J) {
						if (node == edge.N) {
							continue;
						}
						double edgeLength = graph.pE(edge).al();
						double height = this.spacing + item.ia();
						double weight = Bz.V(height * height + edgeLength * edgeLength, 358, 297);
						AAo targetPosition = graph.pH(edge.N).h0();
						if (this.restrictToBounds) {
							if (!bounds.o(ox, oy, targetPosition.ex(), targetPosition.ez())) {
								continue;
							}
						}
						double segX = targetPosition.ex() - ox;
						double segY = targetPosition.ez() - oy;
						double segZ = targetPosition.e1() - oz;
						double segLength = Bz.V(segX * segX + segY * segY + segZ * segZ, 723, 668);
						// Edges with a segment value under 0.001 are skipped, because that value
						// is used as a divisor below.
						if (segLength < 0.001) {
							continue;
						}
						double inverseSegLength = 1.0 / segLength;
						// For offset (3,4,0), segment (10,0,0) and segLength 10, projection is 3
						// and perp is (0,4,0): perp is the offset with its part along the segment
						// removed.
						double projection = (dx * segX + dy * segY + dz * segZ) * inverseSegLength;
						double scale = -projection * inverseSegLength;
						double perpX = dx + scale * segX;
						double perpY = dy + scale * segY;
						double perpZ = dz + scale * segZ;
						double perpSquared = perpX * perpX + perpY * perpY + perpZ * perpZ;
						// perpSquared is floored at 0.001 so that the across term's division stays
						// finite when the item lies on the segment's line.
						if (perpSquared < 0.001) {
							perpSquared = 0.001;
						}
						double startOffset = -projection;
						double endOffset = startOffset + segLength;
						double inverseEnd = 1.0 / Bz.V(endOffset * endOffset + perpSquared, 707, 652);
						// along and across combine the inverse terms at the segment's two ends,
						// startOffset with inverseDistance and endOffset with inverseEnd, and both
						// are scaled by weight.
						double along = (inverseEnd - inverseDistance) * inverseSegLength * weight;
						double across = (endOffset * inverseEnd - startOffset * inverseDistance) * weight / perpSquared;
						fx += segX * along + perpX * across;
						fy += segY * along + perpY * across;
						fz += segZ * along + perpZ * across;
					}
				}
				nodes.v();
			}
			result.bN(fx, fy, fz);
			return result;
		}
	}
}
