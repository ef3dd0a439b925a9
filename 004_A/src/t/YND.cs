/*
 * Places new edges around a node in a layout whose nodes have four sides. a must be called first:
 * it binds the layout, the representation obtained from layout.o() and that representation's
 * graph. getBestDirection scores the four sides of a node. insertEdges splices a chain of edges
 * into the node's cyclic edge order at a given side, and it sets each new edge's direction string
 * and rotation values through the layout. isPassedFirst and getRotation both read directions in
 * the cycle ^ > _ <.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace T
{
	internal sealed partial class YND
	{
		private static readonly int north;

		private static readonly int east;

		private static readonly int south;

		private static readonly int west;

		private static readonly string[] directionOrders;

		private YGi representation;

		private Yps layout;

		private Graph graph;

		/// <summary>
		/// Each entry is the four-symbol cycle rotated to begin at its own index, so
		/// directionOrders[east] is "&gt;_&lt;^" and directionOrders[south] is "_&lt;^&gt;".
		/// </summary>
		static YND()
		{
			north = Yxv.cgx.B();
			east = Yxv.Y.B();
			south = Yxv.v.B();
			west = Yxv.p.B();
			directionOrders = new string[4];
			directionOrders[north] = "^>_<";
			directionOrders[east] = ">_<^";
			directionOrders[south] = "_<^>";
			directionOrders[west] = "<^>_";
		}

		public YND()
		{
			H = new fB();
		}

		public void a(Yps sortedLayout)
		{
			layout = sortedLayout;
			representation = (YGi)(object)layout.o();
			graph = representation.k();
		}

		/// <summary>
		/// A side's score adds slot 0 of that side's values to slot 2 of the next side in north,
		/// east, south, west order, and the counts are summed the same way. The lowest score wins
		/// and a lower count breaks ties. On a full tie the earlier side in that order is kept, so
		/// north 4/2 against east 4/1 picks east.
		/// </summary>
		private Yxv getBestDirection(fU node)
		{
			int[][] sideValues = layout.Ny(node);
			int[] sideCounts = layout.NI(node);
			int northValue = sideValues[north][0] + sideValues[east][2];
			int northCount = sideCounts[north] + sideCounts[east];
			int eastValue = sideValues[east][0] + sideValues[south][2];
			int eastCount = sideCounts[east] + sideCounts[south];
			int southValue = sideValues[south][0] + sideValues[west][2];
			int southCount = sideCounts[south] + sideCounts[west];
			int westValue = sideValues[west][0] + sideValues[north][2];
			int westCount = sideCounts[west] + sideCounts[north];
			int bestValue = northValue;
			int bestCount = northCount;
			int best = north;
			if (eastValue < bestValue || (eastValue == bestValue && eastCount < bestCount))
			{
				bestValue = eastValue;
				bestCount = eastCount;
				best = east;
			}
			if (southValue < bestValue || (southValue == bestValue && southCount < bestCount))
			{
				bestValue = southValue;
				bestCount = southCount;
				best = south;
			}
			if (westValue < bestValue || (westValue == bestValue && westCount < bestCount))
			{
				bestValue = westValue;
				bestCount = westCount;
				best = west;
			}
			return Yxv.w(best);
		}

		/// <summary>
		/// A null or empty edge list does nothing. The anchor is the first edge at the node with a
		/// positive NW value. Walking the cycle from it, predecessor is the last edge before
		/// isPassedFirst reports the target direction as passed, and successor is the edge that
		/// follows predecessor.
		/// </summary>
		private void insertEdges(fU node, Yxv direction, fB edges)
		{
			if (edges == null || ((Yi)edges).X == 0)
			{
				return;
			}
			YZ startEdge = null;
			fp nodeEdges = node.V();
			while (nodeEdges.X)
			{
				if (layout.NW(nodeEdges.k) > 0)
				{
					startEdge = nodeEdges.k;
					break;
				}
				nodeEdges.v();
			}
			YZ predecessor = null;
			YZ successor = null;
			if (startEdge != null)
			{
				Yxv startDirection = layout.G(startEdge);
				fp cycle = node.B(startEdge);
				for (int step = 0; step < cycle.p; step++)
				{
					YZ current = cycle.k;
					if (isPassedFirst(startDirection, layout.G(current), direction))
					{
						break;
					}
					predecessor = current;
					cycle.mW();
				}
				cycle = node.B(predecessor);
				cycle.mW();
				successor = cycle.k;
			}
			YZ firstEdge = edges.h();
			graph.mp(firstEdge);
			YZ firstTwin;
			// With an anchor, the first edge is joined at successor, and its rotation and
			// successor's rotation are taken from their neighbours. Without one, the edge is
			// started on its own through P and gets rotation 3.
			if (startEdge != null)
			{
				representation.Q(successor, firstEdge);
				firstTwin = layout.Ng(firstEdge);
				layout.JS(firstEdge, directionOrders[direction.B()]);
				layout.Nv(firstEdge);
				layout.JT(firstEdge, getRotation(predecessor, firstEdge));
				layout.JT(firstTwin, 1);
				layout.JT(successor, getRotation(firstTwin, successor));
				representation.G();
			}
			else
			{
				firstTwin = representation.P(firstEdge);
				layout.JS(firstEdge, directionOrders[direction.B()]);
				layout.Nv(firstEdge);
				layout.JT(firstEdge, 3);
				layout.JT(firstTwin, 1);
				representation.B();
				representation.d(((YYf)representation).Q().hd());
			}
			// Each further edge is attached after the previous edge's twin. That edge and the old
			// twin get rotation 0, the new twin gets 1, and lastTwin carries the chain forward.
			YZ lastTwin = firstTwin;
			fp rest = edges.X();
			while (rest.X)
			{
				YZ edge = rest.k;
				graph.mp(edge);
				representation.Q(lastTwin, edge);
				YZ twin = layout.Ng(edge);
				layout.JS(edge, directionOrders[direction.B()]);
				layout.Nv(edge);
				layout.JT(edge, 0);
				layout.JT(twin, 1);
				layout.JT(lastTwin, 0);
				representation.G();
				lastTwin = twin;
				rest.v();
			}
		}

		/// <summary>
		/// The cycle is written twice, so an IndexOf started at startIndex finds target within the
		/// next four positions, counted onward from start. For example, from index 1 '^' is found
		/// at 4 rather than 0. The result is true when currentIndex lies beyond that position.
		/// </summary>
		private bool isPassedFirst(Yxv start, Yxv current, Yxv target)
		{
			string order = "^>_<^>_<";
			int startIndex = xs.xA.t<string, string>(order, Bm.D<object>(start, 190, 195), '\u0126', '\u010F');
			int currentIndex = Ul.t<string, string>(order, Bm.D<object>(current, 899, 1022), startIndex, '\u035A', 868);
			int targetIndex = order.IndexOf(target.ToString(), startIndex);
			return currentIndex > targetIndex;
		}

		/// <summary>
		/// The result counts steps along the cycle between the two edges' direction symbols. For
		/// example, with fromIndex 3 ('&lt;') and toDirection '&gt;', IndexOf from 3 finds 5,
		/// giving 2.
		/// </summary>
		private int getRotation(YZ from, YZ to)
		{
			string order = "^>_<^>_<";
			char fromDirection = Uw.a<string>(layout.Ny(from), 0, '\u0088', 222);
			char toDirection = Uw.a<string>(layout.Ny(to), 0, '\u036F', 825);
			int fromIndex = YGf.F<string>(order, fromDirection, 372, 336);
			int toIndex = order.IndexOf(toDirection, fromIndex);
			return toIndex - fromIndex;
		}
	}
}
