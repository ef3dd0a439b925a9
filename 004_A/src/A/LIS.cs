using System;

namespace A
{
	/// <summary>
	/// Stage that pulls the nodes towards the center of an enclosing ellipse
	/// so that no node extends beyond that ellipse.
	/// </summary>
	internal class LIS : YNS
	{
		private double centerX;
		private double centerY;
		private double radiusX;
		private double radiusY;

		/// <summary>
		/// Creates a new stage for the given enclosing ellipse.
		/// </summary>
		/// <param name="centerX">x coordinate of the center of the enclosing ellipse
		/// </param>
		/// <param name="centerY">y coordinate of the center of the enclosing ellipse
		/// </param>
		/// <param name="radiusX">Horizontal extension of the enclosing ellipse
		/// </param>
		/// <param name="radiusY">Vertical extension of the enclosing ellipse
		/// </param>
		public LIS(double centerX, double centerY, double radiusX, double radiusY)
		{
			this.centerX = centerX;
			this.centerY = centerY;
			this.radiusX = radiusX;
			this.radiusY = radiusY;
		}

		/// <summary>
		/// Temporarily hides the nodes whose value is 1, moves the remaining nodes
		/// into the ellipse and shows the hidden nodes again.
		/// </summary>
		public virtual void CE(VAS state, JIS organicGraph)
		{
			FZE rootGraph = organicGraph.KE();
			KDC hider = new KDC(rootGraph);
			VSE hiddenNodes = new VSE();
			REE nodes = rootGraph.IS();
			while (nodes.O)
			{
				KSE node = nodes.RE;
				// Nodes whose value is exactly 1.0 are hidden so they neither limit the scale
				// factor nor get moved; the nodes AIS marks with value 1 are skipped this way.
				if (organicGraph.P(node).ZE() == 1.0)
				{
					hiddenNodes.M(node);
				}
				nodes.G();
			}
			// The hidden nodes must be shown again by Q() after the move, otherwise they would
			// stay removed from the graph.
			hider.J(hiddenNodes);
			MoveIntoEllipse(state, organicGraph);
			hider.Q();
		}

		/// <seealso cref="CE"/>
		private void MoveIntoEllipse(VAS state, JIS organicGraph)
		{
			// The factor starts at 1 and only ever decreases, so nodes that already fit never make
			// the layout grow.
			double factor = 1.0;
			FZE rootGraph = organicGraph.KE();
			REE nodes = rootGraph.IS();
			while (nodes.O)
			{
				UIS node = organicGraph.U(nodes.RE);
				double halfWidth = node.FE() * 0.5;
				double x = node.LE();
				double halfHeight = node.KE() * 0.5;
				double y = node.TE();
				// All four corners of the node's bounding box are tested, because any one of them
				// may be the first to leave the ellipse.
				factor = Math.Min(factor, S(centerX, centerY, radiusX, radiusY, x, y, halfWidth, halfHeight));
				factor = Math.Min(factor, S(centerX, centerY, radiusX, radiusY, x, y, - halfWidth, halfHeight));
				factor = Math.Min(factor, S(centerX, centerY, radiusX, radiusY, x, y, halfWidth, - halfHeight));
				factor = Math.Min(factor, S(centerX, centerY, radiusX, radiusY, x, y, - halfWidth, - halfHeight));

				// Zero is the smallest factor S can return, so once it is reached the remaining
				// nodes cannot change the result.
				if (factor == 0.0)
				{
					break;
				}
				nodes.G();
			}
			// A factor of 1 means every corner already lies inside, so nothing is moved.
			if (!(factor < 1.0))
			{
				return;
			}
			nodes = rootGraph.IS();
			while (nodes.O)
			{
				JIS.DIS data = organicGraph.P(nodes.RE);
				double oldX = data.LE();
				double oldY = data.TE();
				// Every node is scaled toward the centre by the same factor, so relative positions
				// are kept. For example, centre 0, x 200 and factor 0.5 gives x 100.
				double newX = centerX + (oldX - centerX) * factor;
				double newY = centerY + (oldY - centerY) * factor;
				data.F(newX);
				data.K(newY);
				nodes.G();
			}
		}

		/// <summary>
		/// Calculates the factor by which the distance of a node to the ellipse center
		/// has to be scaled so that the given corner of the node lies within the ellipse.
		/// </summary>
		/// <param name="centerX">
		///       x coordinate of ellipse center </param>

		/// <param name="centerY">
		///       y coordinate of ellipse center </param>

		/// <param name="radiusX">
		///       extension along x axis </param>

		/// <param name="radiusY">
		///       extension along y axis </param>

		/// <param name="nodeX">
		///       x coordinate of node center </param>

		/// <param name="nodeY">
		///       y coordinate of node center </param>

		/// <param name="offsetX">
		///       offset of the corner along x axis </param>

		/// <param name="offsetY">
		///       offset of the corner along y axis </param>

		/// <returns> the scale factor, 1 if the corner already lies within the ellipse </returns>
		internal static double S(double centerX, double centerY, double radiusX, double radiusY, double nodeX, double nodeY, double offsetX, double offsetY)
		{
			double n_xx = nodeX + offsetX;
			double n_yy = nodeY + offsetY;
			// The corner is normalised to a unit circle. D greater than 1 means the corner lies
			// outside the ellipse.
			double D1 = (n_xx - centerX)/radiusX;
			double D2 = (n_yy - centerY)/radiusY;
			double D = D1 * D1 + D2 * D2;

			if (D <= 1)
			{
				return 1;
			}

			// dx and dy are the normalised node centre, and d is its distance from the centre. The
			// result scales d so that the corner lands on the unit circle.
			double dx = (nodeX - centerX) / radiusX;
			double dy = (nodeY - centerY)/radiusY;
			double d = Math.Sqrt(dx * dx + dy * dy);
			double delta_x = D1 - dx;
			double delta_y = D2 - dy;
			double stepback_x = D1 - delta_x;
			double stepback_y = D2 - delta_y;
			//lines
			double A1 = delta_x + stepback_x;
			double B1 = delta_y + stepback_y;
			double C1 = 1;

			double A2 = stepback_x * stepback_x + stepback_y * stepback_y;
			double B2 = delta_x * B1 - A1 * delta_y;
			double r2 = C1 * C1 * A2 - B2 * B2;
			// A negative discriminant means the line does not meet the unit circle, so the factor
			// 0 is returned and every node would collapse onto the centre.
			if (!(r2 >= 0))
			{
				return 0;
			}
			double s = Math.Sqrt(r2);
			double x3 = (B2 * stepback_y + stepback_x * s) / A2;
			double y3 = (- B2 * stepback_x + stepback_y * s) / A2;
			double D0x = x3 - D1;
			double D0y = -1 + C1 + y3 - D2;
			double D0 = Math.Sqrt(D0x * D0x + D0y * D0y);
			// The result lies in [0, 1). It is 0 when the required step back is at least the whole
			// distance d.
			if (D0 < d)
			{
				return (d - D0)/d;
			}
			else
			{
				return 0;
			}
		}
	}
}
