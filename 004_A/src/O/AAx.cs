/*
 * Keeps nodes inside an axis-aligned rectangle and recentres the graph on it. W treats the
 * rectangle, shrunk by radius on each side, as a core where no force acts. A node past one core
 * edge is pushed back by its overshoot divided by radius. A node past two core edges is handled by
 * Normalize, which gets positive overshoots and has its signs flipped back to suit the corner. TQ
 * moves all nodes so the graph's ip()/iq() point lands on the rectangle centre. Every setter of a
 * minimum or a size recomputes the matching centre.
 */
namespace O {
	using hI = ic.YS;

	internal sealed class AAx : oy,ox {
		/// <summary>
		/// 
		///        Factor by which the radius is enlarged into the direction
		///        of the pressing forces.
		/// </summary>
		private double enlargement = 0.5d;

		private double width = 0d;

		private double height = 0d;

		private double minX = 0d;

		private double minY = 0d;

		private double centerX;

		private double centerY;

		private double radius = 50d;

		public void Y(double minimumx, double minimumy, double sx, double sy) {
			minX = minimumx;
			minY = minimumy;
			width = sx;
			height = sy;
			centerX = minX + width / 2d;
			centerY = minY + height / 2d;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public double f() {
			return radius;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void e(double value) {
			radius = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public double d() {
			return enlargement;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void d(double value) {
			enlargement = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public double b() {
			return height;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void b(double value) {
			height = value;
			centerY = minY + value / 2d;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public double c() {
			return width;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void f(double value) {
			width = value;
			centerX = minX + value / 2d;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public double a() {
			return minX;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void a(double value) {
			minX = value;
			centerX = value + width / 2d;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public double e() {
			return minY;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void c(double value) {
			minY = value;
			centerY = value + height / 2d;
		}

		/// <summary>
		/// All fields start at zero, so W gives no force until a positive width and height are set.
		/// </summary>
		public AAx() {
			centerX = minX + width / 2d;
			centerY = minY + height / 2d;
		}

		/// <summary>
		/// 
		///      This constructor creates an AABB with minimum, size
		///      and a radius used to calculate pressing and repulsion forces.
		///      
		///       the min x-coordinate
		///       the min y-coordinate
		///       the width
		///       the height
		///       the radius to use
		/// </summary>
		public AAx(double minimumx, double minimumy, double sx, double sy, double r)
			: this() {
			// Y sets the bounds and centre, then the radius is stored.
			Y(minimumx, minimumy, sx, sy);
			radius = r;
		}

		public AxA W(hM edge, oc context, AxD res) {
			// An empty or negative size gives no force, and res is returned as passed in.
			if(width <= 0 || height <= 0) {
				return res;
			}
			AxA edgeSource = edge.gp();
			// Half-extents of the core. Example: width 200 and radius 50 give x = 50, so nodes
			// within 50 of centerX feel no x force.
			double x = (width - 2 * radius) / 2;
			double y = (height - 2 * radius) / 2;
			double v = centerX - edgeSource.gh();
			double w = centerY - edgeSource.gi();
			// Beyond the core on both axes, on the larger x and larger y side. The other three
			// corners mirror the overshoots to positive and negate the matching components
			// afterwards.
			if(-v > x && -w > y) {
				Normalize(edgeSource.gh() - (centerX + x), edgeSource.gi() - (centerY + y), res);
				return res;
			}
			if(v > x && -w > y) {
				Normalize(-edgeSource.gh() + (centerX - x), edgeSource.gi() - (centerY + y), res);
				res.hv(-res.gh());
				return res;
			}
			if(v > x && w > y) {
				Normalize(-edgeSource.gh() + (centerX - x), -edgeSource.gi() + (centerY - y), res);
				res.hv(-res.gh());
				res.hw(-res.gi());
				return res;
			}
			if(-v > x && w > y) {
				Normalize(edgeSource.gh() - (centerX + x), -edgeSource.gi() + (centerY - y), res);
				res.hw(-res.gi());
				return res;
			}
			// in the middle
			if(v > 0) {
				if(v > x) {
					res.hv((v - x) / radius);
					return res;
				}
				res.hv(0.0);
			} else {
				if(-v > x) {
					res.hv((v + x) / radius);
					return res;
				}
				res.hv(0.0);
			}
			if(w > 0) {
				if(w > y) {
					res.hw((w - y) / radius);
					return res;
				}
				res.hw(0.0);
			} else {
				if(-w > y) {
					res.hw((w + y) / radius);
					return res;
				}
				res.hw(0.0);
			}
			return res;
		}

		/// <summary>
		/// 
		///       the magnitude in x-direction
		///       the magnitude in y-direction
		///       the normalized forces
		/// </summary>
		private void Normalize(double xMagnitude, double yMagnitude, AxD res) {
			double xForce = 0;
			double yForce = 0;
			double extended = radius * enlargement;
			// extended is radius·enlargement. Example: radius 50 and enlargement 0.5 give 25. For
			// overshoot (40, 10), 40 − 25 ≥ 10, so only x acts with −40/50 = −0.8.
			if(xMagnitude - extended >= yMagnitude) {
				xForce = -xMagnitude / radius;
			} else if(yMagnitude - extended >= xMagnitude) {
				yForce = -yMagnitude / radius;
			} else if(xMagnitude < extended && yMagnitude < extended && Ru.c(xMagnitude * xMagnitude + yMagnitude * yMagnitude, 349, 284) <= extended) {
				xForce = -xMagnitude / radius;
				yForce = -yMagnitude / radius;
			} else {
				// In the remaining case each overshoot is measured against outerPos, the mean
				// moved down the diagonal by le, and then scaled by (outerPos +
				// extended)/(radius·extended).
				double le = Ru.c(extended * extended - ((xMagnitude - yMagnitude) * (xMagnitude - yMagnitude)) / 2,533,596);
				//use the mean as the center
				double mean = (xMagnitude + yMagnitude) / 2;
				//mean is shifted towards -m,-M by sin 45°
				double outerPos = mean - le * 0.7071067811865476;
				double factor = (outerPos + extended) / (radius * extended);
				xForce = (outerPos - xMagnitude) * factor;
				yForce = (outerPos - yMagnitude) * factor;
			}
			res.hv(xForce);
			res.hw(yForce);
		}

		/// <summary>
		/// The same offset, from the graph's ip()/iq() to the rectangle centre, is added to every
		/// node's gq()/gr().
		/// </summary>
		public void TQ(oc context, oQ graph) {
			double w = centerX - graph.ip();
			double h = centerY - graph.iq();
			Do nodes = graph.it().po();
			while(nodes.S) {
				oQ.VH info = graph.MI(nodes.C);
				info.g(info.gq() + w);
				info.f(info.gr() + h);
				nodes.R();
			}
		}
	}
}
