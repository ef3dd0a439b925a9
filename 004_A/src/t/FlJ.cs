namespace t
{
	/// <summary>
	/// <p>Post processor that restricts a placement to a rectangular box.</p>
	/// </summary>
	sealed class FlJ : FFF
	{
		private Fa.sK box;

		/// <summary>
		/// <p> Creates a new cage using the specified dimensions.</p>
		/// </summary>
		/// <param name="a">the area this cage is to restrict to</param>
		public FlJ(Fa.sK a)
		{
			box = a;
		}

		/// <summary>
		/// <p> Post processes the placement, i.e. moves and scales it to stay
		/// inside the cage if neccessary.</p>
		/// </summary>
		/// <param name="dag">the graph that has been layouted </param>
		/// <param name="ploti">the result of the current layout phase</param>
		public void Ph(FFr dag, FFl ploti)
		{
			rt plsGraph = ploti.@do();
			lP ih = new lP(plsGraph);

			rr nodes = new rr();
			rl edges = plsGraph.aL();
			while (edges.V)
			{
				// Only nodes whose h9() equals 1 are passed to ih, before the cage is applied.
				if (ploti.ch(edges.D).h9() == 1)
				{
					nodes.Add(edges.D);
				}
				edges.l();
			}
			ih.yd(nodes);
			V(dag, ploti);
			// Runs after V, once the nodes have been moved.
			ih.q();
		}

		/// <summary>
		/// <p> Scales the placement if necessary and moves all nodes into the
		/// layout box if they are not inside.</p>
		/// </summary>
		/// <param name="dag">the graph that has been layouted</param>
		/// <param name="ploti">the result of the current layout phase</param>
		internal void V(FFr dag, FFl ploti)
		{
			double scaleX;
			double scaleY;
			double imageWidth;
			double imageHeight;

			rt layoutGraph = ploti.@do();

			// early exit: if graph is empty there is no work to do
			if (layoutGraph.I == 0)
				return;

			imageWidth = box.G;
			imageHeight = box.b;

			// nothing is changed if a single node does not fit into the box
			rl nodeIT = layoutGraph.aL();
			while (nodeIT.V)
			{
				FFl.Gjp nodeCP = ploti.ch(nodeIT.D);
				// If any single node is wider or taller than the box, the layout is left exactly
				// as it is.
				if (nodeCP.h5() > imageWidth)
					return;
				if (nodeCP.h4() > imageHeight)
					return;
				nodeIT.l();
			}

			Fa layoutBox = E(dag, ploti);

			// compute scale factor
			double startX = imageWidth / 2;
			double startY = imageHeight / 2;
			double centerX = layoutBox.t + ((Fa.sK)layoutBox).G / 2;
			double centerY = layoutBox.I + ((Fa.sK)layoutBox).b / 2;
			scaleX = 1.0;
			scaleY = 1.0;

			rl nodes = layoutGraph.aL();
			while (nodes.V)
			{
				FFl.Gjp np = ploti.ch(nodes.D);
				double dx = FQt.i(centerX - np.h1(), 967, 1000);
				double dy = FQt.i(centerY - np.h2(), 92, 115);
				double deltaX = startX - np.h5() / 2;
				double deltaY = startY - np.h4() / 2;
				// Takes the smallest ratio over all nodes and starts at 1.0, so the layout is only
				// ever shrunk, never enlarged.
				scaleX = MV.g(scaleX, deltaX / dx, 934, 918);
				scaleY = MV.g(scaleY, deltaY / dy, 865, 849);
				nodes.l();
			}

			if (scaleX < 1.0 || scaleY < 1.0)
			{
				// scale to fit into box
				v(dag, ploti, centerX, centerY, scaleX, scaleY);
			}

			// recompute actual layout bounds
			layoutBox = E(dag, ploti);

			double offsetX = ((Fa)box).t + startX - (layoutBox.t + ((Fa.sK)layoutBox).G / 2);
			double offsetY = box.I + startY - (layoutBox.I + ((Fa.sK)layoutBox).b / 2);

			// Only layouts that stick out are translated, moving their middle onto the box
			// middle.
			if (!box.tQ(layoutBox))
			{
				// bounds not inside layout box
				rl moveIT = layoutGraph.aL();
				while (moveIT.V)
				{
					FFl.Gjp moveCP = ploti.ch(moveIT.D);
					moveCP.g(moveCP.h1() + offsetX);
					moveCP.f(moveCP.h2() + offsetY);
					moveIT.l();
				}
			}
		}

		internal Fa E(FFr dag, FFl ploti)
		{
			// On an empty graph these extremes stay in place and produce a negative width.
			double minX = double.MaxValue;
			double minY = double.MaxValue;
			double maxX = double.MinValue;
			double maxY = double.MinValue;

			rl nodes = (ploti.@do()).aL();
			while (nodes.V)
			{
				FFl.Gjp np = ploti.ch(nodes.D);
				minX = MV.g(minX, np.h1(), 163, 147);
				minY = MV.g(minY, np.h2(), 126, 78);
				maxX = Vh.b(maxX, np.h1(), 150, 237);
				maxY = Vh.b(maxY, np.h2(), 841, 818);
				nodes.l();
			}
			return new Fa.sK(minX, minY, maxX - minX, maxY - minY);
		}

		/// <summary>
		/// <p> Scales the positions of all nodes by the given factors
		/// around the given origin.</p>
		/// </summary>
		/// <param name="dag">the graph that has been layouted</param>
		/// <param name="ploti">the result of the current layout phase</param>
		internal void v(FFr dag, FFl ploti, double originX, double originY, double scaleX, double scaleY)
		{
			rt layoutGraph = ploti.@do();

			Fd xf = new Fd();
			rO tmp = new rO.RR();

			// Translate, scale, then translate back, so the origin point stays where it is while
			// everything else scales around it.
			xf.b(originX, originY);
			xf.G(scaleX, scaleY);
			xf.b(-originX, -originY);

			rl nodes = layoutGraph.aL();
			while (nodes.V)
			{
				rB nd = nodes.D;
				FFl.Gjp cp = ploti.ch(nd);
				tmp.l(cp.h1(), cp.h2());

				xf.T(tmp, tmp);

				cp.g(tmp.b);
				cp.f(tmp.A);
				nodes.l();
			}
		}
	}
}
