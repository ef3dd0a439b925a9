/*
 * Fits a layout into a rectangular cage. Nodes are first scaled about the current bounds center
 * until each fits, and then the whole set is shifted so that its bounds center meets the cage
 * center. In ia, nodes whose h9() is 1 go to hider.Xl before the fit, and hider.y is called after
 * it.
 */
namespace p {
	sealed class Gfh : Guy {
		private Gb.jH cage;

		public Gfh(Gb.jH b) {
			this.cage = b;
		}

		public void ia(GuO layouter, Gut graph) {
			WO c = graph.@do();
			ui hider = new ui(c);

			WW hidden = new WW();
			Wu k = c.Ug();
			while (k.e)
			{
			if (graph.WK(k.h).h9() == 1)
			{
			hidden.Add(k.h);
			}
			k.V();
			}

			hider.Xl(hidden);

			this.t(layouter, graph);

			hider.y();
		}

		internal void t(GuO layouter, Gut graph) {
			WO c = graph.@do();

			if (((zaldaNia.jalsaTro.Algorithms.Graph)c).B == 0) {
				return;
			}

		Wu sizeCursor = c.Ug();
		while (sizeCursor.e)
		{
			Gut.jvC nodeLayout = graph.WK(sizeCursor.h);
			// A node larger than the cage in either direction cannot fit, so the fit is abandoned
			// without moving anything.
			if (nodeLayout.h5() > this.cage.J || nodeLayout.h4() > this.cage.u)
			{
				return;
			}
			sizeCursor.V();
		}

		Gb bounds = this.x(layouter, graph);
		double halfWidth = this.cage.J / 2.0;
		double halfHeight = this.cage.u / 2.0;
		double centerX = bounds.a + ((Gb.jH) bounds).J / 2.0;
		double centerY = bounds.b + ((Gb.jH) bounds).u / 2.0;

		double scaleX = 1.0;
		double scaleY = 1.0;

		Wu nc = c.Ug();
		while (nc.e)
		{
			Gut.jvC nodeLayout = graph.WK(nc.h);
			double distX = nh.N(centerX - nodeLayout.h1(), 210, 152);
			double distY = nh.N(centerY - nodeLayout.h2(), 20, 94);
			// Room is half the cage less half the node; with halfWidth 50, a node width of 20 and
			// an offset of 60, roomX / distX is 40 / 60.
			double roomX = halfWidth - nodeLayout.h5() / 2;
			double roomY = halfHeight - nodeLayout.h4() / 2;
			scaleX = GsV.l(scaleX, roomX / distX, 530, 637);
			scaleY = GsV.l(scaleY, roomY / distY, 889, 790);
			nc.V();
		}
		if (scaleX < 1 || scaleY < 1) {
			J(layouter, graph, centerX, centerY, scaleX, scaleY);
		}

		bounds = this.x(layouter, graph);
		// dx and dy move the bounds center onto the cage center; cage (0, 0, 100, 50) and bounds
		// center (120, 10) give dx = -70 and dy = 15. No shift is made when cage.O(bounds) holds.
		double dx = this.cage.a + halfWidth - (bounds.a + ((Gb.jH) bounds).J / 2.0);
		double dy = this.cage.b + halfHeight - (bounds.b + ((Gb.jH) bounds).u / 2.0);
		if (this.cage.O(bounds)) {
			return;
		}

		Wu mc = c.Ug();
		while (mc.e)
		{
			Gut.jvC nodeLayout = graph.WK(mc.h);
			nodeLayout.g(nodeLayout.h1() + dx);
			nodeLayout.f(nodeLayout.h2() + dy);
			mc.V();
		}
	}

	internal Gb x(GuO layouter, Gut graph) {
		double min_x = double.MaxValue;
		double min_y = double.MaxValue;
		double max_x = double.MinValue;
		double max_y = double.MinValue;

		Wu m = graph.@do().Ug();
		while (m.e)
		{
			Gut.jvC n = graph.WK(m.h);
			min_x = GsV.l(min_x, n.h1(), 50, 93);
			min_y = GsV.l(min_y, n.h2(), 892, 787);
			max_x = Gfs.jWK.w(max_x, n.h1(), 16, 16);
			max_y = Gfs.jWK.w(max_y, n.h2(), 910, 910);
			m.V();
		}

		return new Gb.jH(min_x, min_y, max_x - min_x, max_y - min_y);
	}

	internal void J(GuO layouter, Gut graph, double centerX, double centerY, double scaleX, double scaleY) {
		WO dc = graph.@do();

		Gs ts = new Gs();
		Wh po = new Wh.Pv();

		// ts gets t with the center, Y with the scales and t with the negated center, in that
		// order; each node position is then passed through ts.x and written back.
		ts.t(centerX, centerY);
		ts.Y(scaleX, scaleY);
		ts.t(-centerX, -centerY);

		Wu nc = dc.Ug();
		while (nc.e)
		{
			Wc d = nc.h;
			Gut.jvC jvCRef = graph.WK(d);
			po.e(jvCRef.h1(), jvCRef.h2());
			ts.x(po, po);

			jvCRef.g(po.n);
			jvCRef.f(po.t);
			nc.V();
		}
	}
	}
}
