namespace i {
	/// <summary>
	/// Force model that calculates the repulsion that the other elements of the layout exert on a node.
	/// The strength of the repulsion depends on the configured exponent.
	/// </summary>
	internal sealed class LON : LNU {
		private int exponent = 2;

		[System.Runtime.CompilerServices.SpecialName] public int a() { return exponent; }

		[System.Runtime.CompilerServices.SpecialName] public void a(int value) { exponent = value; }

		/// <summary>
		/// Calculates the force caused by the other elements on the given node.
		/// </summary>
		/// <param name="n">The considered node.</param>
		/// <param name="data">The layout data struct.</param>
		/// <param name="vec">The mutable force vector to be returned.</param>
		/// <returns>A force vector which describes the force on the node from the other elements.</returns>
		public LNB kk(LNO n, LNg data, LNM vec) {
			NF nV = n.h8();
			LNB nPos = n.h0();
			LBI layout = data.d();
			double nr = n.ia();
			NM nodeCursor = layout.@do().xm();

			for (; nodeCursor.D; nodeCursor.Ph()) {
				NF eV = nodeCursor.O;
				// Skip the node itself; the self-distance of zero would contribute nothing anyway.
				if ((object)eV == (object)nV) {
					continue;
				}
				LNO other = layout.Ya(eV);
				// Nodes for which hx() is true exert no repulsion on n.
				if (other.hx()) {
					continue;
				}
				LNB bPos = other.h0();
				double dx = nPos.ex() - bPos.ex();
				double dy = nPos.ez() - bPos.ez();
				double dz = nPos.e1() - bPos.e1();
				
				double dist = eT.i(dx*dx + dy*dy + dz*dz, 'Ǒ', 396);
				// Two nodes on the same spot give no direction, and dividing by dist would fail,
				// so they are skipped.
				if (dist == 0.0) {
					continue;
				}

				double br = other.ia();
				// The gap between the two outlines, not between the centers, drives the force, so
				// larger nodes repel from further away.
				double distR = cP.M(dist - (nr + br), 0.001, 604, 'Ȅ');

				double k = data.b();
				double stretch;
				// Multiplying (dx, dy, dz) by stretch cancels dist, leaving a push of size (k /
				// distR)^exponent away from the other node. For example, k = 10, distR = 5 and
				// exponent 2 give a magnitude of 4.
				switch (exponent) {
					case 1:
						stretch = k / (distR * dist);
						break;
					
					case 2:
						stretch = (k * k) / (distR * distR * dist);
						break;
					
					default:
						stretch = LBT.r(k / distR, exponent) / dist;
						break;
				}
				
				// (dx, dy, dz) points from the other node towards n, so the added force pushes n
				// away.
				vec.kF(dx*stretch, dy*stretch, dz*stretch);
			}
			return vec;
		}
	}
}
