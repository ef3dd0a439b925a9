/*
 * Squeezes and shifts node centers into a rectangle cage. gn takes nodes whose info h9() equals
 * 1.0 out of the graph, runs S on the rest and then restores them. S stops without changes when
 * the graph's H is 0 or any node is wider or taller than the cage. Otherwise it scales the centers
 * about the middle of their bounds through U, then moves them all together when cage.nv does not
 * hold for the new bounds.
 */
using System;
using System.Runtime.CompilerServices;
using System.Resources;
using System.Xml.Serialization;
using y;

namespace k
{
	/// <summary>
	/// Keeps node centers inside a rectangle by shrinking about the bounds middle, then shifting
	/// when needed.
	/// </summary>
	internal sealed class cPj : cNV
	{
		private MM.Ai cage;

		public cPj(MM.Ai cage)
		{
			this.cage = cage;
		}

		public void gn(cND context, cNk layout)
		{
			Ty graph = layout.@do();
			PD hider = new PD(graph);
			My hiddenNodes = new My();
			Mr nodes = graph.Rs();
			while (nodes.o)
			{
				Mi node = nodes.A;
				if (layout.Wv(node).h9() == 1.0)
				{
					hiddenNodes.Add(node);
				}
				nodes.s();
			}
			hider.vW(hiddenNodes);
			S(context, layout);
			hider.G();
		}

		internal void S(cND context, cNk layout)
		{
			Ty graph = layout.@do();
			if (((zaldaNia.jalsaTro.Algorithms.Graph)graph).H == 0)
			{
				return;
			}
			Mr nodes = graph.Rs();
			while (nodes.o)
			{
				cNk.LQi info = layout.Wv(nodes.A);
				if (info.h5() > cage.V)
				{
					return;
				}
				if (info.h4() > cage.H)
				{
					return;
				}
				nodes.s();
			}
			MM bounds = i(context, layout);
			double halfWidth = cage.V / 2.0;
			double halfHeight = cage.H / 2.0;
			// i measures centers only, so this box ignores node sizes; its middle is the point
			// that stays fixed during scaling.
			double centerX = bounds.a + ((MM.Ai) bounds).V / 2.0;
			double centerY = bounds.t + ((MM.Ai) bounds).H / 2.0;
			double scaleX = 1.0;
			double scaleY = 1.0;
			Mr scaleNodes = graph.Rs();
			while (scaleNodes.o)
			{
				cNk.LQi info = layout.Wv(scaleNodes.A);
				double distanceX = cjA.C(centerX - info.h1(), 832, 878);
				double distanceY = cjA.C(centerY - info.h2(), 47, 1);
				// This is the room a center has on each side: half the cage less half the node.
				double spaceX = halfWidth - info.h5() / 2.0;
				double spaceY = halfHeight - info.h4() / 2.0;
				// Keeps the smallest ratio of free half-space to the node's distance from the
				// middle, never above 1.0; e.g. space 40 at distance 80 gives 0.5.
				scaleX = cjA.V(scaleX, spaceX / distanceX, 785, 831);
				scaleY = cjA.V(scaleY, spaceY / distanceY, 246, 216);
				scaleNodes.s();
			}
			// When both factors are 1.0, no scaling is done.
			if (scaleX < 1.0 || scaleY < 1.0)
			{
				U(context, layout, centerX, centerY, scaleX, scaleY);
			}
			MM newBounds = i(context, layout);
			// dx and dy move the bounds middle onto the cage middle. For example, cage
			// (0,0,200,100) and new bounds (150,60,40,20) give (100,50) minus (170,70), which is
			// -70 and -20.
			double dx = cage.a + halfWidth - (newBounds.a + ((MM.Ai) newBounds).V / 2.0);
			double dy = cage.t + halfHeight - (newBounds.t + ((MM.Ai) newBounds).H / 2.0);
			if (cage.nv(newBounds))
			{
				return;
			}
			Mr moveNodes = graph.Rs();
			while (moveNodes.o)
			{
				cNk.LQi info = layout.Wv(moveNodes.A);
				info.g(info.h1() + dx);
				info.f(info.h2() + dy);
				moveNodes.s();
			}
		}

		internal MM i(cND context, cNk layout)
		{
			// The minimums start at Double.MaxValue and the maximums at Double.MinValue, so the
			// first center sets all four.
			double minX = Double.MaxValue;
			double minY = Double.MaxValue;
			double maxX = Double.MinValue;
			double maxY = Double.MinValue;
			Mr nodes = layout.@do().Rs();
			while (nodes.o)
			{
				cNk.LQi info = layout.Wv(nodes.A);
				minX = cjA.V(minX, info.h1(), 332, 354);
				minY = cjA.V(minY, info.h2(), 432, 414);
				maxX = cHV.F(maxX, info.h1(), 'İ', 357);
				maxY = cHV.F(maxY, info.h2(), 'ψ', 925);
				nodes.s();
			}
			// For example, centers at x 10 and x 50 give a width of 40.
			double width = maxX - minX;
			double height = maxY - minY;
			return new MM.Ai(minX, minY, width, height);
		}

		internal void U(cND context, cNk layout, double originX, double originY, double scaleX, double scaleY)
		{
			Ty graph = layout.@do();
			MT transform = new MT();
			TO point = new TO.rr();
			// Moves the given point to the origin, scales, and moves back, so that point stays fixed.
			transform.y(originX, originY);
			transform.D(scaleX, scaleY);
			transform.y(0.0 - originX, 0.0 - originY);
			Mr nodes = graph.Rs();
			while (nodes.o)
			{
				Mi node = nodes.A;
				cNk.LQi info = layout.Wv(node);
				point.K(info.h1(), info.h2());
				// Each center is transformed in place. For example, origin x 100 with scale 0.5
				// moves x 140 to 120.
				transform.I(point, point);
				info.g(point.A);
				info.f(point.R);
				nodes.s();
			}
		}
	}
}
