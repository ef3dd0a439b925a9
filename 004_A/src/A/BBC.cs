/*
 * Runs a staged embedding over the AGS graph set through BE, using the setters' flags, iteration
 * bounds and XBE maps. EE first splits the core graph's edges by their direction in planarInfo. It
 * then planarizes a subgraph with NBC, inserts the remaining typed edges one at a time with QBC,
 * repairs each node's first-in and first-out edges, reroutes with CNC and puts back the edges the
 * planarizer removed. hiddenEdges, created in EE, is shared by the insertion handler, the fix-up
 * step and the cost map, and is freed at the end. BE and CE must both be called before EE, and the
 * timing and count getters are meaningful only after it.
 */
using System;

namespace A
{
	internal class BBC : YXS
	{
		private AGS graph;
		private ABC planarInfo;
		private XBE dataMap1;
		private XBE dataMap2;
		private XBE dataMap3;
		private XBE dataMap4;
		private IEE dataMapping;
		private XBE dataMap5;
		private bool randomization;
		private bool rerouting;
		private PNS timer;
		private int planarizationTime;
		private int insertionTime;
		private int reroutingTime;
		private int insertedEdgeCount;
		private int rerouteEdgeCount;
		private bool checksEnabled;
		/// <summary>
		/// -1 means no bound; LogSettings prints "no reroute iterations bound" for exactly this
		/// value.
		/// </summary>
		private int rerouteIterations = -1;
		/// <summary>
		/// Passed to the subgraph planarizer through its MUS interface at the start of each EE run.
		/// </summary>
		private int planarizationIterations = 50;

		public BBC()
		{
			timer = new PNS();
		}

		public virtual void BE(AGS value)
		{
			graph = value;
		}

		public virtual void S(bool value)
		{
			rerouting = value;
		}

		public virtual int D()
		{
			return rerouteIterations;
		}

		public virtual void P(int value)
		{
			rerouteIterations = value;
		}

		public virtual bool I()
		{
			return randomization;
		}

		public virtual void P(bool value)
		{
			randomization = value;
		}

		public virtual int Q()
		{
			return planarizationIterations;
		}

		public virtual void S(int value)
		{
			planarizationIterations = value;
		}

		public virtual void CE(ABC value)
		{
			planarInfo = value;
		}

		public virtual void P(XBE value)
		{
			dataMap2 = value;
		}

		public virtual void S(IEE value)
		{
			dataMapping = value;
		}

		public virtual void R(XBE value)
		{
			dataMap1 = value;
		}

		public virtual void L(XBE value)
		{
			dataMap4 = value;
		}

		public virtual void T(XBE value)
		{
			dataMap3 = value;
		}

		public virtual void S(XBE value)
		{
			dataMap5 = value;
		}

		public virtual int R()
		{
			return planarizationTime;
		}

		public virtual int K()
		{
			return insertionTime;
		}

		public virtual int M()
		{
			return reroutingTime;
		}

		public virtual int T()
		{
			return insertedEdgeCount;
		}

		public virtual int F()
		{
			return rerouteEdgeCount;
		}

		public virtual void EE()
		{
			LogSettings();
			if (graph == null)
			{
				throw new System.Exception("Forgot to set PlanarInformation!");
			}
			planarInfo.S(graph);
			// Marks the planarizer's removed edges and their graph.U counterparts; it is read by
			// the dummy handler, the first-in/first-out fix-up and the rerouting costs, and is
			// freed only at the end of EE.
			XBE hiddenEdges = graph.Q().BC();
			OBE edgeTypes = planarInfo.R();
			XCC normalizer = new XCC(graph);
			normalizer.S();
			UBE undirected = new UBE();
			// Edges with direction 0 are remembered before any phase changes directions, because
			// the rerouter receives this set later.
			for (YBE edges = graph.Q().ZS(); edges.O; edges.G())
			{
				ABE edge = edges.PE;
				if (planarInfo.S(edge) == 0)
					undirected.M((object) edge);
			}
			// When graph.Q().SS is zero, EE returns right after normalizer.P and graph.T, so the
			// times and edge counts keep whatever values an earlier run left.
			if (graph.Q().SS == 0)
			{
				normalizer.P();
				graph.T(graph.J().FE());
				return;
			}
			PBC preparer = new PBC(graph.Q(), edgeTypes, dataMap2);
			preparer.P();
			// Each phase is bracketed by timer.V and a later timer.L, whose value is cast to int
			// and stored as that phase's time.
			timer.V();
			NBC subgraphPlanarizer = new NBC();
			subgraphPlanarizer.L(randomization);
			((MUS) subgraphPlanarizer).S(planarizationIterations);
			// HE, UE and KE are called in this order, so the planarizer already holds planarInfo
			// and dataMap2 when KE runs on the graph.
			OXS planarizer = subgraphPlanarizer;
			planarizer.HE(planarInfo);
			planarizer.UE(dataMap2);
			planarizer.KE(graph);
			planarizationTime = (int) timer.L();
			S(true, true);
			UBE rerouteEdges = new UBE();
			UBE insertEdges = new UBE();
			// Each kept edge with a nonzero edgeTypes.J value is queued for insertion; the rest (J
			// equal to 0) are queued for rerouting.
			for (YBE edges = planarizer.Q().DS(); edges.O; edges.G())
			{
				ABE edge = edges.PE;
				if (edgeTypes.J(edge) != 0)
					insertEdges.M((object) edge);
				else
					rerouteEdges.M((object) edge);
			}
			preparer.S(graph, rerouteEdges, insertEdges);
			preparer.S();
			UXS segments = new UXS(dataMapping, planarInfo, dataMap1);
			segments.S(graph);
			UBE removedEdges = planarizer.DE();
			for (YBE edges = removedEdges.DS(); edges.O; edges.G())
			{
				hiddenEdges.U(edges.PE, true);
				hiddenEdges.U(graph.U(edges.PE), true);
			}
			// The handler installed here with graph.P is removed with graph.S at the very end of
			// EE, so it is active for insertion and rerouting only.
			EUS dummyHandler = new JXS(graph, dataMap2, dataMap4, hiddenEdges, dataMap1, dataMap5);
			graph.P(dummyHandler);
			KSE target = planarizer.VE();
			KSE source = planarizer.FE();
			timer.V();
			QBC inserter = new QBC(graph, planarInfo, source, target);
			inserter.S(dataMap2);
			inserter.P(dataMap3);
			// Taken before the loop below pops every edge from insertEdges.
			insertedEdgeCount = insertEdges.Count;
			QX checker = QX.EE(graph.Q());
			// Edges are popped one at a time, and each call to the inserter also receives the
			// still-pending list and the removed edges. S(true, true) after each insertion
			// verifies the graph only when checksEnabled is true.
			while (!insertEdges.G)
			{
				checker.O();
				ABE edge = (ABE) insertEdges.BE();
				inserter.S(edge, insertEdges, removedEdges);
				S(true, true);
			}
			// Must run after all insertions and before ClearDirections, which expects first-in and
			// first-out to point at directed edges.
			S(planarInfo, hiddenEdges, source, target);
			normalizer.P();
			ClearDirections(planarizer.JE());
			segments.P(graph);
			CNC rerouter = new CNC(graph);
			// Rerouting costs are 1 for hidden edges and 10 for all other items.
			XBE edgeCosts = new BBC.XXS(hiddenEdges);
			rerouter.S(edgeCosts);
			rerouter.P(rerouteEdges);
			S(false, false);
			rerouteEdgeCount = rerouteEdges.Count;
			insertionTime = (int) timer.L();
			timer.V();
			// Rerouting runs only when checker.O() returns false and rerouting was enabled.
			// rerouteEdgeCount is recorded either way.
			if (!checker.O() && rerouting)
			{
				rerouter.S(rerouteIterations, undirected);
			}
			reroutingTime = (int) timer.L();
			// Order matters: graph.O is called before the removed edges are restored and their
			// marks cleared, and hiddenEdges is freed only after that.
			graph.O();
			RestoreEdges(removedEdges, hiddenEdges);
			graph.Q().SC(hiddenEdges);
			graph.S(dummyHandler);
		}

		public virtual void S(ABC info, XBE hidden, KSE source, KSE target)
		{
			// For every node other than source and target, the first loop picks the first directed
			// edge's direction d. It then sets first-in or first-out from the first edge of the
			// opposite direction, and the other one from the next edge of direction d. For
			// example, with directions 0,1,1,2,2 around a node, 0 is skipped and d=1. The first 2
			// becomes first-in through info.S, and the next 1 after it becomes first-out through
			// info.P.
			zaldaNia.jalsaTro.Algorithms.Graph coreGraph = graph.Q();
			int direction, otherDirection;
			for (REE nodes = coreGraph.IS(); nodes.O; nodes.G())
			{
				KSE node = nodes.RE;
				if (!source.Equals((object) node) && !target.Equals((object) node))
				{
					YBE edges = node.JE();
					while (edges.O && info.S(edges.PE) == 0)
					{
						edges.LE();
					}
					direction = info.S(edges.PE);
					otherDirection = direction != 2 ? 2 : 1;
					while (edges.O && info.S(edges.PE) != otherDirection)
					{
						edges.LE();
					}
					if (info.S(edges.PE) != 2)
						info.P(nodes.RE, edges.PE);
					else
						info.S(nodes.RE, edges.PE);
					while (edges.O && info.S(edges.PE) != direction)
					{
						edges.LE();
					}
					if (info.S(edges.PE) != 2)
						info.P(nodes.RE, edges.PE);
					else
						info.S(nodes.RE, edges.PE);
				}
				// A hidden first-out is replaced by the next non-hidden edge in a consecutive run
				// of direction-1 edges. If the run ends or wraps around first, first-out stays
				// null.
				ABE firstOut = planarInfo.P(node);
				if (firstOut != null)
				{
					planarInfo.P(node, (ABE) null);
					YBE cursor = node.JE(firstOut);
					do
					{
						ABE edge = cursor.PE;
						if (planarInfo.S(edge) != 1)
							break;
						if (!hidden.M(edge))
						{
							planarInfo.P(node, edge);
							break;
						}
						cursor.LE();
					}
					while ((object) cursor.PE != (object) firstOut);
				}
				// Same repair for first-in, scanning direction-2 edges.
				ABE firstIn = planarInfo.S(node);
				if (firstIn == null)
					continue;
				planarInfo.S(node, (ABE) null);
				YBE inCursor = node.JE(firstIn);
				do
				{
					ABE edge = inCursor.PE;
					if (planarInfo.S(edge) != 2)
						break;
					if (!hidden.M(edge))
					{
						planarInfo.S(node, edge);
						break;
					}
					inCursor.LE();
				}
				while ((object) inCursor.PE != (object) firstIn);
			}
			// Hidden edges lose their direction only after both repairs, because the scans above
			// need their direction values.
			for (YBE edges = coreGraph.ZS(); edges.O; edges.G())
			{
				ABE edge = edges.PE;
				if (hidden.M(edge))
					planarInfo.S(edge, 0);
			}
		}

		private void RestoreEdges(UBE edges, XBE marks)
		{
			// With nothing to restore, the marks and the graph are left untouched.
			if (!edges.G)
			{
				graph.S(edges);
				for (YBE cursor = graph.Q().ZS(); cursor.O; cursor.G())
				{
					marks.U(cursor.PE, false);
				}
				graph.O();
			}
		}

		private void ClearDirections(YBE segments)
		{
			// Each segment edge, its graph.Z parts and each part's graph.U counterpart get
			// direction 0.
			for (; segments.O; segments.G())
			{
				ABE edge = segments.PE;
				planarInfo.S(edge, 0);
				for (YBE parts = graph.Z(edge); parts.O; parts.G())
				{
					planarInfo.S(parts.PE, 0);
					planarInfo.S(graph.U(parts.PE), 0);
				}
			}
			for (REE nodes = graph.Q().IS(); nodes.O; nodes.G())
			{
				KSE node = nodes.RE;
				// After the clearing, first-in moves to the first edge from the old first-in, in
				// circular order, that still has direction 2. If no such edge exists, it becomes
				// null. First-out gets the same treatment with direction 1.
				ABE firstIn = planarInfo.S(node);
				ABE newFirstIn = null;
				if (firstIn != null)
				{
					YBE cursor = node.JE(firstIn);
					do
					{
						ABE edge = cursor.PE;
						if (planarInfo.S(edge) == 2)
							newFirstIn = edge;
						cursor.LE();
					}
					while ((object) cursor.PE != (object) firstIn && newFirstIn == null);
				}
				planarInfo.S(node, newFirstIn);
				ABE firstOut = planarInfo.P(node);
				ABE newFirstOut = null;
				if (firstOut != null)
				{
					YBE cursor = node.JE(firstOut);
					do
					{
						ABE edge = cursor.PE;
						if (planarInfo.S(edge) == 1)
							newFirstOut = edge;
						cursor.LE();
					}
					while ((object) cursor.PE != (object) firstOut && newFirstOut == null);
				}
				planarInfo.P(node, newFirstOut);
			}
		}

		public virtual void SE()
		{
			graph.V();
			graph.LE();
		}

		protected virtual void S(bool checkDirections, bool checkStGraph)
		{
			// Every check is skipped while checksEnabled is false.
			if (!checksEnabled)
				return;
			/// check whether graph is planar
			if (!graph.U())
			{
				throw new System.Exception("Not Planar!");
			}
			if (!graph.Z())
			{
				throw new System.Exception("Outer Face not set !");
			}
			if (checkDirections)
				Z();
			/// check whether graph is an st graph
			if (checkStGraph && !planarInfo.P())
			{
				throw new System.Exception("Not an st graph !");
			}
		}

		/// <summary>check whether all edges have a direction </summary>
		protected virtual void Z()
		{
			// Throws on the first edge whose direction is still 0.
			for (YBE edges = graph.Q().ZS(); edges.O; edges.G())
			{
				ABE edge = edges.PE;
				if (planarInfo.S(edge) != 0)
					continue;
				throw new System.Exception("Edge has no direction (" + edge + ") !");
			}
		}

		private void LogSettings()
		{
			// Level-0 banner lines, followed by level-3 lines for the rerouting flag, the reroute
			// bound and the randomization flag.
			HDC.T((object) this, 0, (object) "***************************************");
			HDC.T((object) this, 0, (object) "********   PLANAR EMBEDDING    ********");
			HDC.T((object) this, 0, (object) "***************************************");
			
			HDC.T((object) this, 3, (object) "\nSETTINGS:");
			HDC.T((object) this, 3, (object) ("  edge rerouting enabled    : " + rerouting));
			if (rerouteIterations == -1)
			{
				HDC.T((object) this, 3, (object) "  no reroute iterations bound");
			}
			else
			{
				HDC.T((object) this, 3, (object) ("  reroute iterations        : " + rerouteIterations));
			}
			HDC.T((object) this, 3, (object) ("  allow randomization       : " + randomization + "\n"));
		}

		private void LogEdgeDirections()
		{
			HDC.T(0, "*** SHOWING EDGE DIRECTIONS ***");
			for (YBE edges = graph.Q().ZS(); edges.O; edges.G())
			{
				HDC.T(0, " Edge: " + edges.PE + " direction: " + planarInfo.S(edges.PE));
			}
		}

		protected virtual void V()
		{
			// Dumps the faces, the outer face, each node's outgoing edges with its first-in and
			// first-out, and then every edge direction.
			HDC.T(0, "\n******************* DEBUG INFORMATION *******************");
			HDC.T(0, "SHOWING FACES");
			QSC faces = graph.J();
			for (; faces.O; faces.G())
			{
				HDC.T(0, "  Face: " + faces.FE());
			}
			HDC.T(0, "  outer face: " + graph.W());
			REE nodes = graph.Q().IS();
			HDC.T(0, "\nSHOWING CIRCULAR EDGE ORDER / FIRST IN AND FIRST OUT");
			for (; nodes.O; nodes.G())
			{
				KSE node = nodes.RE;
				HDC.T(0, "  currentNode: " + node);
				for (YBE edges = node.JE(); edges.O; edges.G())
				{
					HDC.T(0, "    outedge: " + edges.PE);
				}
				HDC.T(0, "  first in : " + planarInfo.S(node));
				HDC.T(0, "  first out: " + planarInfo.P(node));
			}
			HDC.T(0, "EDGE DIRECTIONS");
			LogEdgeDirections();
			HDC.T(0, "**********************************************************");
		}

		/// <summary>
		/// Cost map for CNC: J returns 1 for items marked in hiddenEdges and 10 for all others.
		/// </summary>
		internal class XXS : USE
		{
			private XBE hiddenEdges;

			public XXS(XBE hiddenEdges)
			{
				this.hiddenEdges = hiddenEdges;
			}

			public override int J(object item)
			{
				if (hiddenEdges.M(item))
					return 1;
				return 10;
			}
		}
	}
}
