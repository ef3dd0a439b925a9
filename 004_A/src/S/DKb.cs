/*
 * Fits the node centers of a layout into a fixed bounds rectangle. wR hides the nodes whose h9
 * value is exactly 1.0, runs Q on the rest and then restores them. Q stops if any node is wider or
 * taller than the bounds. Otherwise it may scale the spread of node centers, then shifts every
 * node by the offset between the bounds and the centers' box, unless the bounds' G test on that
 * box already succeeds.
 */
namespace S
{
	internal sealed class DKb:DDD
	{
		private Ds.Nt bounds;
		public DKb(Ds.Nt bounds)
		{
			this.bounds = bounds;
		}
		public void wR(DDe context, DDK layout)
		{
			KX graph = layout.@do();
			Kb hider = new Kb(graph);
			eK hidden = new eK();
			eR nodes = graph.pL();
			for (;nodes.L;nodes.h())
			{
				eP node = nodes.A;
				double value = layout.Aj(node).h9();
				if (value != 1.0D)
				{
					continue;
				}
				hidden.Add(node);
			}
			// hider.U runs only after Q, so Q never sees or moves the hidden nodes.
			hider.SO(hidden);
			Q(context, layout);
			hider.U();
		}
		internal void Q(DDe context, DDK layout)
		{
			KX graph = layout.@do();
			if (((zaldaNia.jalsaTro.Algorithms.Graph) graph).A == 0)
			{
				return;
			}
			eR nodes = graph.pL();
			for (;nodes.L;nodes.h())
			{
				DDK.NXz nodeLayout = layout.Aj(nodes.A);
				if (nodeLayout.h5() > ((Ds) bounds).u)
				{
					return;
				}
				if (nodeLayout.h4() > bounds.G)
				{
					return;
				}
			}
			// r spans node centers only, not node sizes, so a single node or a line of nodes gives
			// a box of zero width or height.
			Ds current = r(context, layout);
			double halfWidth = ((Ds) bounds).u / 2.0D;
			double halfHeight = bounds.G / 2.0D;
			double scaleX = 1.0D;
			double scaleY = 1.0D;
			eR scaleNodes = graph.pL();
			for (;scaleNodes.L;scaleNodes.h())
			{
				DDK.NXz nodeLayout = layout.Aj(scaleNodes.A);
				double distanceX = DLP.NXB.b(current.N - nodeLayout.h1(), 876, 867);
				double distanceY = DLP.NXB.b(current.E - nodeLayout.h2(), 530, 541);
				double roomX = halfWidth - nodeLayout.h5() / 2.0D;
				double roomY = halfHeight - nodeLayout.h4() / 2.0D;
				// Each factor starts at 1.0 and is combined per node with the room left for that
				// node divided by its distance from current.N or current.E; scaling runs only if
				// either factor ends below 1.0.
				scaleX = DXH.S(scaleX, roomX / distanceX, 'Ò', 215);
				scaleY = DXH.S(scaleY, roomY / distanceY, '\u0016', 19);
			}
			if (scaleX < 1.0D || scaleY < 1.0D)
			{
				A(context, layout, current.N, current.E, scaleX, scaleY);
			}
			current = r(context, layout);
			double shiftX = ((Ds) bounds).N - current.N;
			double shiftY = bounds.E - current.E;
			if (bounds.G(current))
			{
				return;
			}
			eR moveNodes = graph.pL();
			for (;moveNodes.L;moveNodes.h())
			{
				DDK.NXz nodeLayout = layout.Aj(moveNodes.A);
				nodeLayout.g(nodeLayout.h1() + shiftX);
				nodeLayout.f(nodeLayout.h2() + shiftY);
			}
		}
		internal Ds r(DDe context, DDK layout)
		{
			double minX = double.MaxValue;
			double minY = double.MaxValue;
			double maxX = double.MinValue;
			double maxY = double.MinValue;
			eR nodes = layout.@do().pL();
			for (;nodes.L;nodes.h())
			{
				DDK.NXz nodeLayout = layout.Aj(nodes.A);
				minX = DXH.S(minX, nodeLayout.h1(), 'Ɵ', 410);
				minY = DXH.S(minY, nodeLayout.h2(), 'X', 93);
				maxX = PR.x(maxX, nodeLayout.h1(), 229, 131);
				maxY = PR.x(maxY, nodeLayout.h2(), 264, 366);
			}
			return new Ds.Nt(minX, minY, maxX - minX, maxY - minY);
		}
		internal void A(DDe context, DDK layout, double centerX, double centerY, double scaleX, double scaleY)
		{
			KX graph = layout.@do();
			DM transform = new DM();
			KR point = new KR.WH();
			// Translating by the center, scaling, then translating back scales about (centerX,
			// centerY): with center (0, 0) and both factors 0.5, a node at (10, 4) goes to (5, 2).
			transform.Q(centerX, centerY);
			transform.N(scaleX, scaleY);
			transform.Q(-centerX, -centerY);
			eR nodes = graph.pL();
			for (;nodes.L;nodes.h())
			{
				eP node = nodes.A;
				DDK.NXz nodeLayout = layout.Aj(node);
				point.T(nodeLayout.h1(), nodeLayout.h2());
				transform.r(point, point);
				nodeLayout.g(point.N);
				nodeLayout.f(point.A);
			}
		}
	}
}
