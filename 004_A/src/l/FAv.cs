using l;

namespace l
{
	/// <summary>
	/// Scaling postprocessing step. This step scales the layout towards the given center
	/// such that the nodes fit into the given bounds.
	/// </summary>
	internal sealed class FAv : FYu
	{
		/// <summary>
		/// Center x-coordinate of the layout for post processing.
		/// </summary>
		private double centerX;

		/// <summary>
		/// Center y-coordinate of the layout for post processing.
		/// </summary>
		private double centerY;

		/// <summary>
		/// Width of the layout for post processing.
		/// </summary>
		private double width;

		/// <summary>
		/// Height of the layout for post processing.
		/// </summary>
		private double height;

		/// <summary>
		/// Initializes a scaling postprocessing step using the specified center, width
		/// and height.
		/// </summary>
		/// <param name="x"> center x-coordinate of the layout for post processing </param>
		/// <param name="y"> center y-coordinate of the layout for post processing </param>
		/// <param name="w"> width of the layout for post processing </param>
		/// <param name="h"> height of the layout for post processing </param>
		public FAv(double x, double y, double w, double h)
		{
			centerX = x;
			centerY = y;
			width = w;
			height = h;
		}

		public void eA(FYY context, FYc layout)
		{
			uM graph = layout.@do();
			Yh hider = new Yh(graph);
			uu fixedNodes = new uu();
			uY nodes = graph.OF();
			while (nodes.l)
			{
				uA node = nodes.t;
				// Nodes with h9 exactly 1 are fixed and are hidden while scaling so they keep
				// their positions.
				if (layout.DF(node).h9() != 1.0)
				{
					nodes.D();
					continue;
				}
				fixedNodes.Add(node);
				nodes.D();
			}
			hider.Yx(fixedNodes);
			Scale(context, layout);
			// Hidden nodes are restored after scaling; this must run after Scale for the graph to
			// be complete again.
			hider.s();
		}

		private void Scale(FYY context, FYc layout)
		{
			// The factor only decreases from 1, so the layout is only ever shrunk toward the
			// center, never enlarged.
			double factor = 1;
			uM graph = layout.@do();
			uY nodes = graph.OF();
			while (nodes.l)
			{
				FYJ info = layout.DL(nodes.t);
				double halfWidth = info.h5() * 0.5;
				double x = info.h1();
				double halfHeight = info.h4() * 0.5;
				double y = info.h2();
				// All four corners of each node's box are tested, and the smallest allowed factor
				// wins.
				factor = Fec.O(factor, h(centerX, centerY, width, height, x, y, halfWidth, halfHeight), 'í', 245);
				factor = Fec.O(factor, h(centerX, centerY, width, height, x, y, -halfWidth, halfHeight), '΅', 925);
				factor = Fec.O(factor, h(centerX, centerY, width, height, x, y, halfWidth, -halfHeight), 'ȉ', 529);
				factor = Fec.O(factor, h(centerX, centerY, width, height, x, y, -halfWidth, -halfHeight), '͙', 833);
				// Once the factor reaches 0 no smaller value is possible, so the loop stops early.
				if (factor == 0)
				{
					break;
				}
				nodes.D();
			}
			// A factor of 1 means every corner already lies inside the ellipse and nothing moves;
			// 0 would collapse all nodes onto the center.
			if (factor > 0 && factor < 1)
			{
				uY cursor = graph.OF();
				while (cursor.l)
				{
					FYc.TVd nodeInfo = layout.DF(cursor.t);
					double oldX = nodeInfo.h1();
					double oldY = nodeInfo.h2();
					// Positions are scaled about the center; with center 0, factor 0.5, x 200
					// becomes 100.
					double newX = centerX + (oldX - centerX) * factor;
					double newY = centerY + (oldY - centerY) * factor;
					nodeInfo.g(newX);
					nodeInfo.f(newY);
					cursor.D();
				}
			}
		}

		/// <summary>
		/// Returns the scale factor that brings the given corner onto the ellipse with the given
		/// center and radii width and height: 1 if it is already inside, 0 if no positive factor
		/// fits.
		/// </summary>
		internal static double h(double centerX, double centerY, double width, double height, double x, double y, double dx, double dy)
		{
			double cornerX = x + dx;
			double cornerY = y + dy;
			// Coordinates are normalised so that the ellipse becomes the unit circle.
			double nx = (cornerX - centerX) / width;
			double ny = (cornerY - centerY) / height;
			double distanceSquared = nx * nx + ny * ny;
			// A corner on or inside the unit circle needs no shrinking.
			if (distanceSquared <= 1)
			{
				return 1;
			}
			double cx = (x - centerX) / width;
			double cy = (y - centerY) / height;
			double centerDistance = Feg.J(cx * cx + cy * cy, '\u0378', 795);
			double diffX = nx - cx;
			double diffY = ny - cy;
			double baseX = nx - diffX;
			double baseY = ny - diffY;
			double sumX = diffX + baseX;
			double sumY = diffY + baseY;
			double radius = 1;
			double baseSquared = baseX * baseX + baseY * baseY;
			double cross = diffX * sumY - sumX * diffY;
			double discriminant = radius * radius * baseSquared - cross * cross;
			// A negative discriminant means the line does not meet the circle, which is reported
			// as factor 0.
			if (discriminant < 0)
			{
				return 0;
			}
			double root = Feg.J(discriminant, 'ɧ', 516);
			double hitX = (cross * baseY + baseX * root) / baseSquared;
			double hitY = (-cross * baseX + baseY * root) / baseSquared;
			double offsetX = hitX - nx;
			double offsetY = -1 + radius + hitY - ny;
			double offset = Feg.J(offsetX * offsetX + offsetY * offsetY, 'ƕ', 502);
			// The factor is the share of the node center's distance left after removing the corner
			// overshoot; distance 2 and offset 0.5 give 0.75.
			if (offset < centerDistance)
			{
				return (centerDistance - offset) / centerDistance;
			}
			return 0;
		}

		internal static bool u(double value, int left, int right)
		{
			bool result = false;
			int first = 0;
			int second = 0;
			int round = 0;
			int[] table = rW.FN.WS;
			byte[] bytes = Fvl.WL;
			char[] chars = FOh.Q;
			byte[] data = vJ.EZ.EF.YW;
			byte[] jumps = FOn.We;
			int[] values = pg.WF.Wf;
			int state = 0;
			while (true)
			{
				switch (state)
				{
					case 0:
						round = 0;
						state = 7;
						break;
					case 1:
						state = jumps[350];
						break;
					case 2:
						state = 7;
						break;
					case 3:
					case 9:
						result = double.IsInfinity(value);
						state = data[264] - data[159];
						break;
					case 4:
						result = true;
						state = chars[10] - 59268;
						break;
					case 5:
						round++;
						first = 995;
						second = first * first;
						state = jumps[350];
						break;
					case 7:
						FOh.Q[126] = (char)((FOh.Q[126] | vJ.EZ.EF.YW[323]) & 212);
						state = (((right ^ left) - 85) ^ round) == 0 ? bytes[523] - 14 : 4;
						break;
					case 8:
						second = first + second;
						state = second % 2 != 0 ? values[58] - 55008 : jumps[130];
						break;
					case 10:
					case 11:
						return result;
					default:
						state = table[299] - 4402;
						break;
				}
			}
		}
	}
}
