namespace m{
	sealed class eWW : eWL{

		/// <summary> Returns whether only those segments are considered that reach
		/// into the box around the edge point.
		/// </summary>
		public bool b() {
			return restrictToBox;
		}
		public void a(bool c) {
			restrictToBox = c;
		}
		/// <summary> Returns the range of the force field that causes edges to bend
		/// away from the nodes.
		/// </summary>
		public double a() {
			return nodeDistance;
		}
		public void a(double c) {
			nodeDistance = c;
		}
		private bool restrictToBox;
		private double nodeDistance = 50d;
		public eWW() {}
	  
		/// <summary> Calculates the repulsive force the nodes apply to the given
		/// edge point.
		/// </summary>
		/// <param name="edge">the edge point
		/// </param>
		/// <param name="nodes">the node locations
		/// </param>
		/// <param name="f">the returned value
		/// </param>
		/// <returns> the repulsive force applied to the given edge point
		/// </returns>
		public eea gg(eeJ edge,eeR nodes,eei f) {
			WC n = edge.h8();
			eWz m = nodes.d();
			double x0;
			double y0;
			double z0;
			eea p0 = edge.h0();
			x0 = p0.ex();
			y0 = p0.ez();
			z0 = p0.e1();

			// half of the side length of the box around the edge point
			double d = this.nodeDistance * 5.0;
			eJ.pF box =
				new eJ.pF(x0 - d, y0 - d, 2.0 * d, 2.0 * d);
			double tmp_x = 0.0;
			double tmp_y = 0.0;
			double tmp_z = 0.0;
			WB nodesIter = nodes.d().@do().VD();
			// calculate impulses for each node
			while (nodesIter.Q) {
				WC im = nodesIter.f;
				// The edge point's own node exerts no force on itself.
				if (im == n) {
					nodesIter.L();
					continue;
				}
				// Nodes with no outgoing segment contribute nothing, since the force comes from
				// the lines leaving them.
				if (im.E == null) {
					nodesIter.L();
					continue;
				}
				// informations about position of node im
				eea pos = m.ag(im).h0();
				double x1;
				double y1;
				double z1;
				double vectorX;
				double vectorY;
				double vectorZ;
				vectorX = x0 - (x1 = pos.ex());
				vectorY = y0 - (y1 = pos.ez());
				vectorZ = z0 - (z1 = pos.e1());
				// get the inverse of the length of the vector with a small
				// modification to prevent zero length
				double vectorLength1 =
					eWG.L(vU.x(vectorX * vectorX + vectorY * vectorY + vectorZ * vectorZ, 'Ǌ', 469), 0.001, 47, 66);
				double inverseVectorLength1 = 1.0 / vectorLength1;
				Wv bend = im.E;
				while (bend != null) {
					// Segments that lead back to the edge point's node are skipped so the point is
					// not pushed by its own line.
					if (n == bend.M) {
						bend = bend.S;
						continue;
					}
					double hypOfbendOfLine =
						m.ah(bend).al();
					double bendDistance = this.nodeDistance + edge.ia();
					// length of the hypotenuse of the sub triangle
					double hypOfSubTriangle = vU.x(bendDistance * bendDistance + hypOfbendOfLine * hypOfbendOfLine, '\u0006', 25);
					eea linePosition = m.ag(bend.M).h0();
					// skip lines that don't reach into the box
					if (restrictToBox && false == box.e(x1, y1, linePosition.ex(), linePosition.ez())) {
						bend = bend.S;
						continue;
					}
					double lineVectorX;
					double lineVectorY;
					double lineVectorZ;
					double inverseLength2;
					lineVectorX = linePosition.ex() - x1;
					lineVectorY = linePosition.ez() - y1;
					lineVectorZ = linePosition.e1() - z1;
					double vectorLength2 = vU.x(lineVectorX * lineVectorX + lineVectorY * lineVectorY + lineVectorZ * lineVectorZ, 'ˡ', 766);
					// Segments shorter than 0.001 are skipped, which keeps the division by their
					// length finite.
					if (vectorLength2 < 0.001) {
						bend = bend.S;
						continue;
					}
					inverseLength2 = 1.0 / vectorLength2;
					double l = (vectorX * lineVectorX + vectorY * lineVectorY + vectorZ * lineVectorZ) * inverseLength2;
					double distance = -l * inverseLength2;
					double xtoo = vectorX + distance * lineVectorX;
					double ytoo = vectorY + distance * lineVectorY;
					double ztoo = vectorZ + distance * lineVectorZ;
					double zabs = xtoo * xtoo + ytoo * ytoo + ztoo * ztoo;
					// The squared perpendicular distance is clamped to 0.001 so a point lying on
					// the line still yields a finite force.
					if (zabs < 0.001) {
						zabs = 0.001;
					}
					double negL = -l;
					double along = negL + vectorLength2;
					double inverseEndDistance = 1.0 / vU.x(along * along + zabs, 'ϓ', 972);
					double insta = (inverseEndDistance - inverseVectorLength1) * inverseLength2 * hypOfSubTriangle;
					double instb = (along * inverseEndDistance - negL * inverseVectorLength1) * hypOfSubTriangle / zabs;
					tmp_x += lineVectorX * insta + xtoo * instb;
					tmp_y += lineVectorY * insta + ytoo * instb;
					tmp_z += lineVectorZ * insta + ztoo * instb;
					bend = bend.S;
				}
				nodesIter.L();
			}
			f.gu(tmp_x, tmp_y, tmp_z);
			return f;
		}
	}
}
