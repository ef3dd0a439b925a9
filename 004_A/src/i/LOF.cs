namespace i {
	/// <summary>
	/// Force model that keeps the nodes inside an ellipse by scaling the layout towards the center of the ellipse.
	/// </summary>
	internal sealed class LOF : LLz {
		private double xOrigin;
		private double yOrigin;
		private double width;
		private double height;

		public LOF(double xOrigin, double yOrigin, double width, double height) {
			this.xOrigin = xOrigin;
			this.yOrigin = yOrigin;
			this.width = width;
			this.height = height;
		}

		public void MP(LNg data, LNL context) {
			BI layout = context.@do();
			ON ns = new ON(layout);
			NB oz = new NB();
			NM nodeIt1 = layout.xm();
			while(nodeIt1.D) {
				NF n = nodeIt1.O;
				// Nodes with h9() equal to 1 are collected and passed to ns before fitting, and
				// ns.p() is called afterwards, so the fitting runs between the two calls.
				if (context.YF(n).h9() == 1.0) {
					oz.Add(n);
				}
				nodeIt1.Ph();
			}
			ns.kD(oz);
			
			FitIntoBounds(data, context);
			ns.p();
		}

		private void FitIntoBounds(LNg data, LNL context) {
			double scale = 1;
			BI layout = context.@do();
			NM nodeIt = layout.xm();
			
			while(nodeIt.D) {
				LNO lgo = context.Ya(nodeIt.O);
				double w5 = lgo.h5()*0.5;
				double xOr = lgo.h1();
				double hH = lgo.h4()*0.5;
				double yOr = lgo.h2();

				// All four corners of each node's box are tested, and the running scale is
				// combined with each result.
				scale = OL.wi.P(scale, Y(xOrigin, yOrigin, width, height, xOr, yOr, w5, hH), 310, 358);
				scale = OL.wi.P(scale, Y(xOrigin, yOrigin, width, height, xOr, yOr, -w5, hH), 24, 72);
				scale = OL.wi.P(scale, Y(xOrigin, yOrigin, width, height, xOr, yOr, w5, -hH), 361, 313);
				scale = OL.wi.P(scale, Y(xOrigin, yOrigin, width, height, xOr, yOr, -w5, -hH), 469, 389);
				
				// Once the scale reaches 0 no further node can change it, so the scan stops early.
				if(scale == 0) {
					break;
				}
				nodeIt.Ph();
			}

			// Positions are only pulled towards the ellipse center, never pushed outward.
			if(scale < 1) {
				NM scaleIt = layout.xm();
				while(scaleIt.D) {
					LNL.Ykr bqn = context.YF(scaleIt.O);
					double bqw = bqn.h1();
					double bqm = bqn.h2();
					// For example, xOrigin = 0, x = 200 and scale = 0.5 move the node to x = 100.
					double distX = xOrigin + (bqw - xOrigin) * scale;
					double distY = yOrigin + (bqm - yOrigin) * scale;
					bqn.g(distX);
					bqn.f(distY);
					scaleIt.Ph();
				}
			}
		}

		/// <summary>
		/// General boundary calculation for ellipses and a vector.
		/// The vector ends at the offsets (nHRadius, nVRadius) from the node origin.
		/// Returns 1 if the offset point lies inside the ellipse, otherwise the factor by which the
		/// position has to be scaled towards the center of the ellipse, or 0.
		/// </summary>
		internal static double Y(double borderX, double borderY, double a, double b, double xorigin, double yorigin, double nHRadius, double nVRadius) {
			double sumHRadius = xorigin + nHRadius;
			double sumVRadius = yorigin + nVRadius;
			
			double quotX = (sumHRadius - borderX) / a;
			double quotY = (sumVRadius - borderY) / b;
			
			double inEllipse = quotX * quotX + quotY * quotY;
			// A corner inside or on the ellipse needs no scaling, so 1 is returned.
			if (inEllipse <= 1.0) {
				return 1.0;
			}
			double h = (xorigin - borderX) / a;
			double j = (yorigin - borderY) / b;
			double k = eT.i(h * h + j * j, 'Ƀ', 542);
			double relH = quotX - h;
			double relJ = quotY - j;
			double m = quotX - relH;
			double o = quotY - relJ;
			double p = relH + m;
			double q = relJ + o;
			double r = 1.0;
			double s = m * m + o * o;
			double t = relH * q - p * relJ;
			double u = r * r * s - t * t;
			// A negative or NaN discriminant means no intersection was found, and 0 is returned.
			if (!(u >= 0d)) {
				return 0.0;
			}
			double v = eT.i(u, 'Ì', 145);
			double aa = (t * o + m * v) / s;
			double ab = (-t * m + o * v) / s;
			
			double ac = aa - quotX;
			double ad = -1.0 + r + ab - quotY;
			double ae = eT.i(ac * ac + ad * ad, '|', 33);
			// The factor lies in (0, 1]; a result at or beyond k gives 0.
			if(ae < k) {
				return (k - ae) / k;
			}
			return 0.0;
		}
	}
}
