/*
 * Computes one scale factor by folding, with xb.A, the result of b for the four box corners of
 * every node. If the factor ends strictly between 0 and 1, every node's center is moved towards
 * (x, y) by it. Before this, nodes whose h9() equals 1 are collected and passed to JI of a UR, and
 * OO is called afterwards.
 */
namespace B{
	/// <summary>
	/// Moves the nodes towards the center of an ellipse so that all of them fit into it.
	/// </summary>
	internal sealed class Dwx : zz{
		private double x;
		private double y;
		/// <summary>
		/// b receives x and y as the center and w and h as the radii rx and ry.
		/// </summary>
		private double w;
		private double h;
		
		public Dwx(double x, double y, double w, double h){
			this.x = x;
			this.y = y;
			this.w = w;
			this.h = h;
		}
		
		public void WW(DMM core, DMD graph){
			wa baseGraph = graph.@do();
			UR hider = new UR(baseGraph);
			ww nodeSet = new ww();
			wU it = baseGraph.OT();

			// collect the nodes that are excluded from scaling
			while(it.C){
				wG node = it.f;
				if(graph.IJ(node).h9() == 1d){
					nodeSet.Add(node);
				}
				it.T();
			}
			
			hider.JI(nodeSet);
			ShrinkTowardsCenter(core, graph);
			// show the hidden nodes again
			hider.OO();
		}
		
		private void ShrinkTowardsCenter(DMM core, DMD graph) {
			double scaleFactor = 1.0d;
			wa baseGraph = graph.@do();
			wU it = baseGraph.OT();
			
			while(it.C){
				DMV box = graph.IW(it.f);
				// width and height are half of h5 and h4 around the h1, h2 center. Sign changes in
				// the four calls below give the four corners.
				double width = box.h5() * 0.5d;
				double x = box.h1();
				double height = box.h4() * 0.5d;
				double y = box.h2();
				scaleFactor = xb.A(scaleFactor, b(this.x, this.y, this.w, this.h, x, y, width, height), 37, 65);
				scaleFactor = xb.A(scaleFactor, b(this.x, this.y, this.w, this.h, x, y, -width, height), 484, 384);
				scaleFactor = xb.A(scaleFactor, b(this.x, this.y, this.w, this.h, x, y, width, -height), 365, 265);
				scaleFactor = xb.A(scaleFactor, b(this.x, this.y, this.w, this.h, x, y, -width, -height), 207, 171);
				// Once the factor is 0, the scan stops and the check below moves no node.
				if(scaleFactor == 0d){
					break;
				}
				it.T();
			}
			
			// Example: factor 0.8 and this.x = 0 move a node with cx1 = 100 to 80.
			if(scaleFactor > 0d && scaleFactor < 1d){
				wU it2 = baseGraph.OT();
				while(it2.C){
					DMD.VGG nodeLayout = graph.IJ(it2.f);
					double cx1 = nodeLayout.h1();
					double cy1 = nodeLayout.h2();
					double cx2 = this.x + (cx1 - this.x)*scaleFactor;
					double cy2 = this.y + (cy1 - this.y)*scaleFactor;
					nodeLayout.g(cx2);
					nodeLayout.f(cy2);
					it2.T();
				}
			}
		}

		// Scale factor that moves the given corner point onto the ellipse
		internal static double b(double xc, double yc, double rx, double ry, double xp, double yp, double dx, double dy){
			// e1 is the corner in coordinates where the ellipse becomes the unit circle. For
			// example, rx = 100, ry = 50 and an offset of (60, 40) give e1 = (0.6, 0.8), whose
			// squared length 1 counts as inside.
			double px = xp + dx;
			double py = yp + dy;

			double e1x = (px-xc)/rx;
			double e1y = (py-yc)/ry;
			double lenE1Sq = e1x*e1x+e1y*e1y;
		        	
			// point inside ellipse?
			if(lenE1Sq <= 1d){
				return 1d;
			}

			// e0 is the node center normalized the same way.
			double e0x = (xp-xc)/rx;
			double e0y = (yp-yc)/ry;
			double lenE0 = jK.L(e0x*e0x+e0y*e0y, 856, '͊');
			
			double dx0 = e1x-e0x;
			double dy0 = e1y-e0y;
			
			// d2 always equals e0 and dd equals e1. So c2 is e1x*e0y - e0x*e1y, and removeSqrt is
			// e0's squared length minus c2 squared.
			double d2x = e1x-dx0;
			double d2y = e1y-dy0;
		 	
			double ddx = dx0+d2x;
			double ddy = dy0+d2y;
			
			double a2 = 1d;
			double lenDSq = d2x*d2x+d2y*d2y;
			double c2 = dx0*ddy-ddx*dy0;
			double removeSqrt = a2*a2*lenDSq - c2*c2;
		
			if(removeSqrt < 0d){
				return 0d;
			}

			double f = jK.L(removeSqrt, 749, '˿');
			double cx1 = (c2*d2y + d2x*f)/lenDSq;
			double cy1 = (-c2*d2x + d2y*f)/lenDSq;
			double ex = cx1 - e1x;
			// With a2 = 1 the -1 + a2 terms cancel, so (ex, ey) runs from e1 to (cx1, cy1).
			double ey = -1d + a2 + cy1 - e1y;
			double dLen = jK.L(ex*ex+ey*ey, 133, '\u0097');
		
			// 0 is returned unless dLen is below lenE0; otherwise, for example, lenE0 = 2 and dLen
			// = 0.5 give 0.75.
			if(!(dLen < lenE0)){
				return 0d;
			}

			return (lenE0-dLen)/lenE0;
		}
	}
}
