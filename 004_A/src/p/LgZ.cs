namespace p { 
/// <summary>
/// This finishing touch fits the nodes into an ellipse. The nodes that are
/// marked in the layout model are hidden, and the positions of the other nodes
/// are scaled towards the center of the ellipse until all their corners lie
/// within it.
/// </summary>
internal sealed class LgZ : LLx {
	
	private double centerX;
	private double centerY;
	private double aRadius;
	private double bRadius;
	
	/// <summary>
	/// Creates this finishing touch for the ellipse with the given center and radii.
	/// </summary>
	public LgZ(double centerX , double centerY , double aRadius , double bRadius) {
		this.centerX = centerX;
		this.centerY = centerY;
		this.aRadius = aRadius;
		this.bRadius = bRadius;
	}
	
	/// <summary>
	/// Hides the marked nodes, scales the remaining nodes into the ellipse and
	/// shows the hidden nodes again.
	/// </summary>
	public void cB(LLM context , LLF gm) {
		// Nodes whose value from jn is exactly 1 are hidden before fitting, so they neither limit
		// the multiplier nor get moved.
		aq g = gm.@do();
		gW gw = new gW(g);
		
		nn markedNodes = new nn();
		ng np = g.gp();
		for (; ((LU)np).u; np.s()) {
			nD v = np.u;
			if (gm.jn(v).h9() == 1d) {
				markedNodes.Add(v);
			}
		}
		
		// The hidden nodes must be shown again by gw.N(), so nothing may return between hiding and
		// unhiding.
		gw.rf(markedNodes);
		
		FitIntoEllipse(context , gm);
		
		gw.N();
	}
	
	private void FitIntoEllipse(LLM context , LLF gm) {
		// The multiplier starts at 1 and can only shrink, because each corner result is combined
		// with it through vE.oU.n.
		double multiplier = 1d;
		aq g = gm.@do();
		for (ng np1 = g.gp(); ((LU)np1).u; np1.s()) {
			nD v0 = np1.u;
			LLB nlr0Info = gm.jB(v0);
			// The node box is tested through its four corners at center plus or minus half the
			// width and half the height.
			double v0ew = nlr0Info.h5() * 0.5;
			double v0x = nlr0Info.h1();
			double v0eh = nlr0Info.h4() * 0.5;
			double v0y = nlr0Info.h2();
			multiplier = vE.oU.n(multiplier , X(centerX , centerY , aRadius , bRadius , v0x , v0y , v0ew , v0eh) , 'Ǉ' , 386);
			multiplier = vE.oU.n(multiplier , X(centerX , centerY , aRadius , bRadius , v0x , v0y , -v0ew , v0eh) , '˟' , 666);
			multiplier = vE.oU.n(multiplier , X(centerX , centerY , aRadius , bRadius , v0x , v0y , v0ew , -v0eh) , 'ˈ' , 653);
			multiplier = vE.oU.n(multiplier , X(centerX , centerY , aRadius , bRadius , v0x , v0y , -v0ew , -v0eh) , '\u0005' , 64);
			// Once one corner yields 0 no smaller multiplier is possible, so the remaining nodes
			// are skipped.
			if (multiplier == 0d) {
				break;
			}
		}
		// With a multiplier of 1 all corners already lie inside and no node moves.
		if (multiplier < 1d) {
			for (ng np1 = g.gp(); ((LU)np1).u; np1.s()) {
				nD v1 = np1.u;
				LLF.TKv t0 = gm.jn(v1);
				double px0 = t0.h1();
				double py0 = t0.h2();
				// Positions are scaled towards the ellipse center, so a node at center plus 100
				// with multiplier 0.5 ends at center plus 50.
				double px1 = centerX + (px0 - centerX) * multiplier;
				double py1 = centerY + (py0 - centerY) * multiplier;
				t0.g(px1);
				t0.f(py1);
			}
		}
	}
	
	internal static double X(double centerX , double centerY , double aRadius , double bRadius , double x0 , double y0 , double w0 , double h0) {
		double cornerX = x0 + w0;
		double cornerY = y0 + h0;
		// Coordinates are normalized by the radii so the ellipse becomes the unit circle and a
		// squared distance of at most 1 means inside.
		double px = (cornerX - centerX) / aRadius;
		double py = (cornerY - centerY) / bRadius;
		double cornerDistSq = px * px + py * py;
		if (cornerDistSq <= 1d) {
			//corner lies within the ellipse
			return 1d;
		}
		double cx = (x0 - centerX) / aRadius;
		double cy = (y0 - centerY) / bRadius;
		double centerDist = jU.u(cx * cx + cy * cy , 'Ƥ' , 'ƣ');
		double dx = px - cx;
		double dy = py - cy;
		double ox = px - dx;
		double oy = py - dy;
		double sx = dx + ox;
		double sy = dy + oy;
		double one = 1d;
		double lenSq = ox * ox + oy * oy;
		double cross = dx * sy - sx * dy;
		double disc = one * one * lenSq - cross * cross;
		// A negative discriminant means the line through the node and corner misses the unit
		// circle, which forces a multiplier of 0.
		if (disc < 0d) {
			//there is no intersection
			return 0d;
		}
		double root = jU.u(disc , '˘' , '˟');
		double ix = (cross * oy + ox * root) / lenSq;
		double iy = (-cross * ox + oy * root) / lenSq;
		double ddx = ix - px;
		double ddy = -1d + one + iy - py;
		double dist = jU.u(ddx * ddx + ddy * ddy , '˝' , '˚');
		// The returned factor is the share of the center distance left after moving back by the
		// overshoot, so it stays between 0 and 1.
		if (dist < centerDist) {
			return (centerDist - dist) / centerDist;
		}
		return 0d;
	}
}
}
