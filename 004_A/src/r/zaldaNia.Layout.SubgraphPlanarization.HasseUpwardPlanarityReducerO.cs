/*
 * Builds a planar embedding of a partly directed graph in which directed edges keep their
 * direction. It planarizes a subgraph, inserts the remaining directed edges one at a time, then
 * routes the undirected edges and can optionally reroute them. Callers set the planar information,
 * orientation and edge/node maps through the setters before calling Ou, which throws if the planar
 * information is missing. The orientation holds a code per edge (0 none, 1 out, 2 in) plus each
 * node's first incoming and first outgoing edge, and x and ResetDirections rebuild those after
 * edges are marked or undirected. Ou also records timings and edge counts for the getters.
 */
namespace r
{
	internal sealed class YRx : YPE
	{
		private YdU planarInformation;
		private YRU edgeOrientation;
		private tL firstEdgeMap;
		private tL secondEdgeMap;
		private tL thirdEdgeMap;
		private tL fourthEdgeMap;
		private tN nodeMap;
		private tL fifthEdgeMap;
		private bool randomizationAllowed;
		private bool reroutingEnabled;
		private Yh timer;
		private int planarizationTime;
		private int insertionTime;
		private int reroutingTime;
		private int directedEdgeCount;
		private int undirectedEdgeCount;
		/// <summary>
		/// CheckConsistency does nothing while this is false.
		/// </summary>
		private bool checksEnabled;
		/// <summary>
		/// -1 means no bound on reroute iterations, as LogSettings reports; the value is passed
		/// unchanged to the router's H.
		/// </summary>
		private int rerouteIterations = -1;
		/// <summary>
		/// Handed to the planarizer through its Ysi.a call in Ou; 50 unless changed by a(int).
		/// </summary>
		private int iterationParameter = 50;

		public YRx()
		{
			edgeOrientation = null;
			firstEdgeMap = null;
			secondEdgeMap = null;
			thirdEdgeMap = null;
			fourthEdgeMap = null;
			nodeMap = null;
			fifthEdgeMap = null;
			timer = new Yh();
		}

		public void e4(YdU value)
		{
			planarInformation = value;
		}

		public void a(bool value)
		{
			reroutingEnabled = value;
		}

		public int m()
		{
			return rerouteIterations;
		}

		public void b(int value)
		{
			rerouteIterations = value;
		}

		public bool i()
		{
			return randomizationAllowed;
		}

		public void b(bool value)
		{
			randomizationAllowed = value;
		}

		public int k()
		{
			return iterationParameter;
		}

		public void a(int value)
		{
			iterationParameter = value;
		}

		public void hb(YRU value)
		{
			edgeOrientation = value;
		}

		public void b(tL value)
		{
			secondEdgeMap = value;
		}

		public void a(tN value)
		{
			nodeMap = value;
		}

		public void e(tL value)
		{
			firstEdgeMap = value;
		}

		public void c(tL value)
		{
			fourthEdgeMap = value;
		}

		public void d(tL value)
		{
			thirdEdgeMap = value;
		}

		public void a(tL value)
		{
			fifthEdgeMap = value;
		}

		public int e()
		{
			return planarizationTime;
		}

		public int f()
		{
			return insertionTime;
		}

		public int l()
		{
			return reroutingTime;
		}

		public int d()
		{
			return directedEdgeCount;
		}

		public int g()
		{
			return undirectedEdgeCount;
		}

		public void Ou()
		{
			// Settings are logged before the null check, so they appear even when the call then
			// throws.
			LogSettings();
			if (planarInformation == null)
			{
				throw new System.Exception("Forgot to set PlanarInformation!");
			}
			// Registers the orientation as a listener on the planar information, so later edge
			// events keep each reverse edge's direction in step (see YRU.kh).
			edgeOrientation.a(planarInformation);
			// A fresh edge map from the graph; it is released with PE as one of the last steps of
			// Ou.
			tL markedEdges = planarInformation.k().xY();
			Yo directions = edgeOrientation.e();
			YPK helper = new YPK(planarInformation);
			helper.t();

			// collect the edges without direction
			td undirectedInput = new td();
			for (tY f = planarInformation.k().xP(); f.I; f.X())
			{
				Yz edge = f.C;
				// Directions are read before planarizing; this list is used only by the optional
				// final rerouting.
				if (edgeOrientation.a(edge) == 0)
				{
					undirectedInput.Add(edge);
				}
			}
			// When k().x is zero, only the helper's K and the face assignment run, with no
			// planarizing, insertion or timing, so the time and count getters keep their earlier
			// values.
			if (planarInformation.k().x == 0)
			{
				helper.K();
				planarInformation.d(((YYB)planarInformation).w().hd());
				return;
			}

			YPd preprocessor = new YPd(planarInformation.k(), directions, secondEdgeMap);
			preprocessor.s();
			// Restarted here so planarizationTime covers only the planarizer's setup and its WL
			// call.
			timer.j();
			YPP planarizer = new YPP();
			planarizer.c(randomizationAllowed);
			((Ysi)planarizer).a(iterationParameter);
			planarizer.d6(edgeOrientation);
			planarizer.d7(secondEdgeMap);
			planarizer.WL(planarInformation);
			planarizationTime = (int)timer.c();
			// After planarizing, the graph must be planar, have an outer face, direct every edge
			// and be an st graph.
			CheckConsistency(true, true);

			td undirectedEdges = new td();
			td directedEdges = new td();
			// The edges from planarizer.g() are split by their input direction: undirected ones go
			// to the router later, directed ones to the inserter.
			for (tY f = planarizer.g().t(); f.I; f.X())
			{
				Yz edge = f.C;
				if (directions.K(edge) == 0)
				{
					undirectedEdges.Add(edge);
				}
				else
				{
					directedEdges.Add(edge);
				}
			}
			preprocessor.c(planarInformation, undirectedEdges, directedEdges);
			preprocessor.q();
			YPt nodeHandler = new YPt(nodeMap, edgeOrientation, firstEdgeMap);
			nodeHandler.r(planarInformation);

			// mark these edges and their reverse edges
			td markedEdgeList = planarizer.d2();
			for (tY f = markedEdgeList.t(); f.I; f.X())
			{
				// Both an edge and its reverse ur(edge) are flagged, so a lookup from either side
				// finds the mark.
				markedEdges.w(f.C, true);
				markedEdges.w(planarInformation.ur(f.C), true);
			}
			Ysd listener = new YPY(planarInformation, secondEdgeMap, fourthEdgeMap, markedEdges, firstEdgeMap, fifthEdgeMap);
			// Registered for the insertion and routing phases and removed again as the last step
			// of Ou.
			planarInformation.b(listener);
			tK target = planarizer.d4();
			tK source = planarizer.d3();
			timer.j();
			YPs inserter = new YPs(planarInformation, edgeOrientation, source, target);
			inserter.a(secondEdgeMap);
			inserter.b(thirdEdgeMap);
			// Counted before the loop, because the loop drains the list.
			directedEdgeCount = directedEdges.y;
			// Each pass takes one edge with C(); inserter.r also gets the remaining list and the
			// marked list, and the loop ends once the list is empty.
			while (!directedEdges.W)
			{
				Yz edge = (Yz)directedEdges.C();
				inserter.r(edge, directedEdges, markedEdgeList);
				CheckConsistency(true, true);
			}

			// After insertion, first in/out are rebuilt and marked edges lose their direction,
			// before the helper's K and the direction reset.
			x(edgeOrientation, markedEdges, source, target);
			helper.K();
			ResetDirections(planarizer.d5());
			nodeHandler.j(planarInformation);
			YPR router = new YPR(planarInformation);
			// Routing prefers marked edges, at cost 1 against 10: a path over nine marked edges
			// (9) is cheaper than one over a single unmarked edge (10).
			tL costs = new EdgeCostMap(markedEdges);
			router.a(costs);
			router.m(undirectedEdges);
			// From here on only planarity and the outer face are checked, since routed undirected
			// edges carry direction 0.
			CheckConsistency(false, false);
			undirectedEdgeCount = undirectedEdges.y;
			insertionTime = (int)timer.c();
			timer.j();
			// reroutingTime is set whether or not rerouting runs.
			if (reroutingEnabled)
			{
				router.H(rerouteIterations, undirectedInput);
			}
			reroutingTime = (int)timer.c();
			planarInformation.Ca();
			ClearMarks(markedEdgeList, markedEdges);
			planarInformation.k().PE(markedEdges);
			planarInformation.a(listener);
		}

		// recomputes the first incoming and first outgoing edges, skipping marked edges
		public void x(YRU orientation, tL markedEdges, tK source, tK target)
		{
			zaldaNia.jalsaTro.Algorithms.Graph graph = planarInformation.k();
			for (tE l = graph.xh(); l.I; l.X())
			{
				tK node = l.J;
				// The source and target keep their stored first edges here; only the marked-edge
				// skip below applies to them.
				if (node != source && node != target)
				{
					// Leading undirected edges are skipped to find dir1, the code of the first
					// directed edge in the node's order; dir2 is the opposite code.
					tY m = node.SI();
					while (m.I && orientation.a(m.C) == 0)
					{
						m.QS();
					}
					int dir1 = orientation.a(m.C);
					int dir2 = dir1 == 2 ? 1 : 2;
					// The first dir2 edge after that starts the dir2 run and becomes that
					// direction's first edge. Example: with in, out, out, in, in, dir1 is 2 and
					// the second edge becomes first out.
					while (m.I && orientation.a(m.C) != dir2)
					{
						m.QS();
					}
					if (orientation.a(m.C) == 2)
					{
						orientation.Lv(node, m.C);
					}
					else
					{
						orientation.s(node, m.C);
					}
					// The next dir1 edge starts the dir1 run again; in the example above the
					// fourth edge becomes first in.
					while (m.I && orientation.a(m.C) != dir1)
					{
						m.QS();
					}
					if (orientation.a(m.C) == 2)
					{
						orientation.Lv(node, m.C);
					}
					else
					{
						orientation.s(node, m.C);
					}
				}

				Yz firstOut = edgeOrientation.l(node);
				if (firstOut != null)
				{
					edgeOrientation.s(node, null);
					tY cursor = node.r(firstOut);
					do
					{
						Yz edge = cursor.C;
						if (edgeOrientation.a(edge) != 1)
						{
							break;
						}
						if (!markedEdges.w(edge))
						{
							edgeOrientation.s(node, edge);
							break;
						}
						cursor.QS();
					}
					while ((object)cursor.C != (object)firstOut);
				}

				Yz firstIn = edgeOrientation.a(node);
				if (firstIn != null)
				{
					edgeOrientation.Lv(node, (Yz)null);
					tY cursor = node.r(firstIn);
					do
					{
						Yz edge = cursor.C;
						if (edgeOrientation.a(edge) != 2)
						{
							break;
						}
						if (!markedEdges.w(edge))
						{
							edgeOrientation.Lv(node, edge);
							break;
						}
						cursor.QS();
					}
					while ((object)cursor.C != (object)firstIn);
				}
			}
			// Marked edges lose their direction only now, because the walks above need them still
			// directed so that they skip them instead of stopping at them.
			for (tY f = graph.xP(); f.I; f.X())
			{
				Yz edge = f.C;
				if (markedEdges.w(edge))
				{
					edgeOrientation.Lv(edge, 0);
				}
			}
		}

		private void ClearMarks(td edges, tL markedEdges)
		{
			// An empty list skips everything, including Ca().
			if (!edges.W)
			{
				planarInformation.a(edges);
				for (tY f = planarInformation.k().xP(); f.I; f.X())
				{
					markedEdges.w(f.C, false);
				}
				planarInformation.Ca();
			}
		}

		// removes the directions of the given edges and their paths and updates first in/first out
		private void ResetDirections(tY edges)
		{
			// Clears the direction of each given edge, of every edge on its path from vZ, and of
			// each path edge's reverse.
			for (; edges.I; edges.X())
			{
				Yz edge = edges.C;
				edgeOrientation.Lv(edge, 0);
				for (tY pathIter = planarInformation.vZ(edge); pathIter.I; pathIter.X())
				{
					edgeOrientation.Lv(pathIter.C, 0);
					edgeOrientation.Lv(planarInformation.ur(pathIter.C), 0);
				}
			}
			for (tE nodeIter = planarInformation.k().xh(); nodeIter.I; nodeIter.X())
			{
				tK node = nodeIter.J;
				Yz firstIn = edgeOrientation.a(node);
				Yz newFirstIn = null;
				// Steps round from the old first in edge until an edge still coded 2 is found; if
				// a full round finds none, the node's first in becomes null.
				if (firstIn != null)
				{
					tY cursor = node.r(firstIn);
					do
					{
						Yz edge = cursor.C;
						if (edgeOrientation.a(edge) == 2)
						{
							newFirstIn = edge;
						}
						cursor.QS();
					}
					while ((object)cursor.C != (object)firstIn && newFirstIn == null);
				}
				edgeOrientation.Lv(node, newFirstIn);

				Yz firstOut = edgeOrientation.l(node);
				Yz newFirstOut = null;
				// Same search for the first edge still coded 1.
				if (firstOut != null)
				{
					tY cursor = node.r(firstOut);
					do
					{
						Yz edge = cursor.C;
						if (edgeOrientation.a(edge) == 1)
						{
							newFirstOut = edge;
						}
						cursor.QS();
					}
					while ((object)cursor.C != (object)firstOut && newFirstOut == null);
				}
				edgeOrientation.s(node, newFirstOut);
			}
		}

		public void Og()
		{
			planarInformation.K();
			planarInformation.hC();
		}

		protected void CheckConsistency(bool checkDirections, bool checkStGraph)
		{
			// Checks run only when checksEnabled is true, and the first failing one throws, in the
			// order planarity, outer face, directions, st graph.
			if (!checksEnabled)
			{
				return;
			}
			if (!planarInformation.p())
			{
				throw new System.Exception("Not Planar!");
			}
			if (!planarInformation.j())
			{
				throw new System.Exception("Outer Face not set !");
			}
			if (checkDirections)
			{
				CheckDirections();
			}
			if (checkStGraph && !edgeOrientation.r())
			{
				throw new System.Exception("Not an st graph !");
			}
		}

		protected void CheckDirections()
		{
			for (tY f = planarInformation.k().xP(); f.I; f.X())
			{
				Yz edge = f.C;
				if (edgeOrientation.a(edge) == 0)
				{
					throw new System.Exception("Edge has no direction (" + edge + ") !");
				}
			}
		}

		private void LogSettings()
		{
			tR.I(this, 0, "***************************************");
			tR.I(this, 0, "********   PLANAR EMBEDDING    ********");
			tR.I(this, 0, "***************************************");
			tR.I(this, 3, "\nSETTINGS:");
			tR.I(this, 3, "  edge rerouting enabled    : " + reroutingEnabled);
			if (rerouteIterations == -1)
			{
				tR.I(this, 3, "  no reroute iterations bound");
			}
			else
			{
				tR.I(this, 3, "  reroute iterations        : " + rerouteIterations);
			}
			tR.I(this, 3, "  allow randomization       : " + randomizationAllowed + "\n");
		}

		private void LogEdgeDirections()
		{
			tR.v(0, "*** SHOWING EDGE DIRECTIONS ***");
			for (tY f = planarInformation.k().xP(); f.I; f.X())
			{
				tR.v(0, " Edge: " + f.C + " direction: " + edgeOrientation.a(f.C));
			}
		}

		protected void LogDebugInformation()
		{
			tR.v(0, "\n******************* DEBUG INFORMATION *******************");
			tR.v(0, "SHOWING FACES");
			for (YKx faces = ((YYB)planarInformation).w(); faces.I; faces.X())
			{
				tR.v(0, "  Face: " + faces.hd());
			}
			tR.v(0, "  outer face: " + planarInformation.s());
			tE nodeIter = planarInformation.k().xh();
			tR.v(0, "\nSHOWING CIRCULAR EDGE ORDER / FIRST IN AND FIRST OUT");
			for (; nodeIter.I; nodeIter.X())
			{
				tK node = nodeIter.J;
				tR.v(0, "  currentNode: " + node);
				for (tY edgeIter = node.SI(); edgeIter.I; edgeIter.X())
				{
					tR.v(0, "    outedge: " + edgeIter.C);
				}
				tR.v(0, "  first in : " + edgeOrientation.a(node));
				tR.v(0, "  first out: " + edgeOrientation.l(node));
			}
			tR.v(0, "EDGE DIRECTIONS");
			LogEdgeDirections();
			tR.v(0, "**********************************************************");
		}

		// marked edges are cheap, all others expensive
		internal sealed class EdgeCostMap : wx
		{
			private tL markedEdges;
			public EdgeCostMap(tL marked)
			{
				markedEdges = marked;
			}
			public override int K(object o)
			{
				if (markedEdges.w(o))
				{
					return 1;
				}
				return 10;
			}
		}
	}
}
