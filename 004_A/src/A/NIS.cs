using System;
namespace A
{
	/// <summary>
	/// <p>
	/// A stage that computes forces which move nodes
	/// away from the edges of other nodes.
	/// </p>
	/// <p>
	/// Optionally, only edges whose line crosses the region around
	/// the node are considered.</p>
	/// </summary>
	internal class NIS : GNS
	{
		public NIS()
		{
		}

		private double distance = 50;

		private bool checkEdges;

		/// <summary>
		/// Gets whether only edges crossing the region around the node are considered.
		/// </summary>
		/// <returns> true if the edges are checked. </returns>
		public virtual bool P()
		{
			return checkEdges;
		}

		/// <summary>
		/// Sets whether only edges crossing the region around the node are considered.
		/// </summary>
		/// <param name="evil"> true if the edges should be checked and false if not. </param>
		public virtual void S(bool evil)
		{
			checkEdges = evil;
		}

		/// <summary>
		/// Gets the minimum distance between nodes that will be maintained.
		/// </summary>
		/// <returns> the minimum distance between nodes that will be maintained. </returns>
		public virtual double S()
		{
			return distance;
		}

		/// <summary>
		/// Sets the minimum distance between nodes that will be maintained.
		/// </summary>
		/// <param name="d"> The minimum distance between nodes that will be maintained. </param>
		public virtual void S(double d)
		{
			distance = d;
		}

		/// <summary>
		/// Computes the force acting on the given node.
		/// </summary>
		/// <param name="node">  The node for which to compute the force. </param>
		/// <param name="vas">   Input. </param>
		/// <param name="map">   Receives the force. </param>
		/// <returns> The given map holding the force.
		/// </returns>
		public virtual OZS NE(UIS node, VAS vas, GZS map)
		{
			KSE n;
			QIS rg;
			double cx, cy, cz; //node coordinates
			n = node.IE();
			rg = vas.D();

			OZS curNodeCenter = node.PE();

			cx = curNodeCenter.Z();
			cy = curNodeCenter.Q();
			cz = curNodeCenter.M();

			// calculate a surrounding region of the node
			double k = this.distance * 5; // boundary distance

			double x1 = cx - k;
			double y1 = cy - k;
			double xwidth = k * 2;
			double yheight = k * 2;

			// create a Rectangle with four coordinates of the region
			JY.DY rrect = new JY.DY(x1, y1, xwidth, yheight);

			double costx = 0.0d;
			double costy = 0.0d;
			double costz = 0.0d;

			for (REE n2 = vas.D().KE().IS(); n2.O;n2.G())
			{
				KSE n1;
				n1 = n2.RE;
				if (n1 == n)
				{
					continue;
				}
				// Nodes without incoming edges contribute nothing, so they are skipped before any
				// positions are read.
				if (n1.AE == null)
				{
					continue;
				}

				// the coords of the node v
				OZS oPC = rg.U(n1).PE();
				double ox = oPC.Z();
				double oy = oPC.Q();
				double oz = oPC.M();
				double v_minusx = cx - ox;
				double v_minusy = cy - oy;
				double v_minusz = cz - oz;

				// convenience variable to avoid to often method calls
				double temp1 = System.Math.Max(System.Math.Sqrt(v_minusx * v_minusx + v_minusy * v_minusy + v_minusz * v_minusz), 0.001);

				double temp2 = 1 / temp1;

				// works on the predecessors of the node v
				for (ABE prel = n1.AE; prel != null;prel = prel.SE)
				{
					// skip edges coming from the node itself
					if (n == prel.G)
					{
						continue;
					}

					double edgeValue = rg.O(prel).F();
					// the radius for the opposite node
					double opradius = distance + node.QE();

					double oppradius = System.Math.Sqrt((opradius*opradius) + (edgeValue * edgeValue));

					//the coordinates of the opposite node
					OZS opoint = rg.U(prel.G).PE();


					//check if the edge crosses the region
					if (checkEdges)
					{
						// Only the x and y coordinates are tested against the region, so z is
						// ignored by this filter.
						if (!rrect.D(ox, oy, opoint.Z(), opoint.Q()))
						{
							continue;
						}
					}

					// the edge vector
					double v_pluscx = opoint.Z() - ox;
					double v_pluscy = opoint.Q() - oy;
					double v_pluscz = opoint.M() - oz;

					// convenience variable
					double temp3 = System.Math.Sqrt(v_pluscx * v_pluscx + v_pluscy * v_pluscy + v_pluscz * v_pluscz);

					// skip edges that are too short
					if (temp3 < 0.001)
					{
						continue;
					}

					double temp5 = 1 / temp3;
					// projection is the length of the node offset projected onto the edge
					// direction. p is the perpendicular offset from the edge line to the node.
					double projection = (v_minusx * v_pluscx + v_minusy * v_pluscy + v_minusz * v_pluscz) * temp5;
					double scale = -projection * temp5;
					double px = v_minusx + scale * v_pluscx;
					double py = v_minusy + scale * v_pluscy;
					double pz = v_minusz + scale * v_pluscz;
					double dist2 = px * px + py * py + pz * pz;
					// The squared distance is floored at 0.001 so that a node lying on the edge
					// line does not cause a division by zero.
					if (dist2 < 0.001)
					{
						dist2 = 0.001;
					}
					double along = -projection;
					double rest = along + temp3;
					double invRest = 1 / System.Math.Sqrt(rest * rest + dist2);
					double temp6 = (invRest - temp2) * temp5 * oppradius;
					double temp7 = (rest * invRest - along * temp2) * oppradius / dist2;
					costx += v_pluscx * temp6 + px * temp7;
					costy += v_pluscy * temp6 + py * temp7;
					costz += v_pluscz * temp6 + pz * temp7;
				}
			}
			// The given map is overwritten with the summed force and returned; its previous
			// content is discarded.
			map.CE(costx, costy, costz);
			return map;
		}
	}
}
