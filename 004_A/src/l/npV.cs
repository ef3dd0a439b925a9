/*
 * Pulls non-fixed nodes into an axis-aligned ellipse by one uniform scale about its centre. sp
 * hands nodes whose h9() is 1 to hider.Dn, runs FitNodes, then calls hider.E(). FitNodes combines,
 * through nUj.N, the factors m reports for the four corners of each node, and if the result is
 * below 1 it moves every node toward the centre by it.
 */
namespace l
{
	internal sealed class npV : nnH
	{
		private double centerX;

		private double centerY;

		private double radiusX;

		private double radiusY;

		public npV(double centerX, double centerY, double radiusX, double radiusY)
		{
			this.centerX = centerX;
			this.centerY = centerY;
			this.radiusX = radiusX;
			this.radiusY = radiusY;
		}

		public void sp(nne context, nnU layout)
		{
			pn graph = layout.@do();
			pX hider = new pX(graph);
			DO fixedNodes = new DO();
			DM nodes = graph.Eu();
			while (nodes.r)
			{
				DH node = nodes.c;
				if (layout.eV(node).h9() == 1)
				{
					fixedNodes.Add(node);
				}
				nodes.e();
			}
			hider.Dn(fixedNodes);
			this.FitNodes(context, layout);
			hider.E();
		}

		private void FitNodes(nne context, nnU layout)
		{
			// A scale of 1 means no move; the scan stops once scale reaches 0.
			double scale = 1;
			pn graph = layout.@do();
			DM nodes = graph.Eu();
			while (nodes.r)
			{
				nna node = layout.eB(nodes.c);
				double halfWidth = node.h5() * 0.5;
				double x = node.h1();
				double halfHeight = node.h4() * 0.5;
				double y = node.h2();
				scale = nUj.N(scale, npV.m(this.centerX, this.centerY, this.radiusX, this.radiusY, x, y, halfWidth, halfHeight), 'ϓ', 'ζ');
				scale = nUj.N(scale, npV.m(this.centerX, this.centerY, this.radiusX, this.radiusY, x, y, -halfWidth, halfHeight), 'ʔ', '˱');
				scale = nUj.N(scale, npV.m(this.centerX, this.centerY, this.radiusX, this.radiusY, x, y, halfWidth, -halfHeight), 'ʫ', 'ˎ');
				scale = nUj.N(scale, npV.m(this.centerX, this.centerY, this.radiusX, this.radiusY, x, y, -halfWidth, -halfHeight), 'ȕ', 'ɰ');
				if (scale == 0)
				{
					break;
				}
				nodes.e();
			}
			if (scale < 1)
			{
				DM cursor = graph.Eu();
				while (cursor.r)
				{
					nnU.AYY nodeData = layout.eV(cursor.c);
					double oldX = nodeData.h1();
					double oldY = nodeData.h2();
					// Example: centre 0, old coordinate 200 and scale 0.5 give 100; a node at the
					// centre stays put.
					double newX = this.centerX + (oldX - this.centerX) * scale;
					double newY = this.centerY + (oldY - this.centerY) * scale;
					nodeData.g(newX);
					nodeData.f(newY);
					cursor.e();
				}
			}
		}

		/// <summary>
		/// Works in coordinates divided by the radii, where the ellipse becomes the unit circle. A
		/// corner inside it returns 1; for example, radius 100 and a corner 60 from the centre give
		/// 0.36.
		/// </summary>
		internal static double m(double centerX, double centerY, double radiusX, double radiusY, double x, double y, double offsetX, double offsetY)
		{
			double cornerX = x + offsetX;
			double cornerY = y + offsetY;
			double normalCornerX = (cornerX - centerX) / radiusX;
			double normalCornerY = (cornerY - centerY) / radiusY;
			double cornerDistance = normalCornerX * normalCornerX + normalCornerY * normalCornerY;
			if (cornerDistance <= 1)
			{
				return 1;
			}
			double normalNodeX = (x - centerX) / radiusX;
			double normalNodeY = (y - centerY) / radiusY;
			double nodeDistance = DH.NT.I(normalNodeX * normalNodeX + normalNodeY * normalNodeY, 308, 'Đ');
			double deltaX = normalCornerX - normalNodeX;
			double deltaY = normalCornerY - normalNodeY;
			// baseX and baseY reduce algebraically to the node's normalized position, and endX and
			// endY to the corner's.
			double baseX = normalCornerX - deltaX;
			double baseY = normalCornerY - deltaY;
			double endX = deltaX + baseX;
			double endY = deltaY + baseY;
			double radius = 1;
			double baseLengthSquared = baseX * baseX + baseY * baseY;
			double cross = deltaX * endY - endX * deltaY;
			double discriminant = radius * radius * baseLengthSquared - cross * cross;
			if (discriminant >= 0)
			{
				double root = DH.NT.I(discriminant, 610, 'Ɇ');
				double hitX = (cross * baseY + baseX * root) / baseLengthSquared;
				double hitY = (-cross * baseX + baseY * root) / baseLengthSquared;
				double differenceX = hitX - normalCornerX;
				double differenceY = -1 + radius + hitY - normalCornerY;
				double hitDistance = DH.NT.I(differenceX * differenceX + differenceY * differenceY, 402, 'ƶ');
				// The factor is the share of nodeDistance left after taking off hitDistance, e.g.
				// 2 and 0.5 give 0.75. A negative discriminant, or a hitDistance not below
				// nodeDistance, returns 0.
				if (hitDistance < nodeDistance)
				{
					return (nodeDistance - hitDistance) / nodeDistance;
				}
			}
			return 0;
		}
	}
}
