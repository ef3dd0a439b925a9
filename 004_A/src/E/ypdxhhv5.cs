/*
 * Three cooperating types: Ahj sums integer counters field by field and prints them as an indented
 * report; Ahh builds a copied graph (graphCopy) in which each original node becomes either four
 * nodes or one, then adds AhG entries to the subgraph object that tie edge port nodes to those
 * parts; AhF runs a fixed sequence of grid passes over a model and writes each node's grid x and y
 * into a result map. In Ahh, nodeMap must be filled (CreateSplitNodes) before anything reads it
 * (GetEdgeNode, InitBends, Transform, AddPortBridges). edgeNodeMap must be filled
 * (AssignEdgeNodes) before port bridges or pseudo-node chains are added. The maps nodeMap,
 * edgeNodeMap, oppositeNodeMap and edgeOffsetMap are the state these methods share.
 */
using System;
using System.Text;
using zaldaNia.jalsaTro.Algorithms;

namespace E
{
	/// <summary>
	/// Counter record with no logic beyond summing and printing; every field is a plain int that
	/// starts at zero.
	/// </summary>
	internal sealed class Ahj
	{
		public int Total;
		public int Embedder;
		public int Subgraph;
		public int Route;
		public int RouteEmbeddedGraph;
		public int Layout;
		public int Compaction;
		public int CompactionInit;
		public int CompactionHeuristic;
		public int CompactionShift;
		public int CompactionPostProcessing;
		public int CompactionPreProcessing;
		public int CompactionMain;
		public int CompactionMethod;
		public int Crossings;
		public int Bends;
		public int Width;
		public int Height;
		public int NonSubgraphDirectedEdges;
		public int NonSubgraphUndirectedEdges;
		public int TotalEdgeLength;

		/// <summary>
		/// Adds every one of the 21 fields of t into this instance, including non-time counts, so
		/// after summing several runs Width and Height are totals rather than maxima. Addition is
		/// unchecked int arithmetic and wraps on overflow; a null t throws NullReferenceException.
		/// </summary>
		public void AddTimings(Ahj t)
		{
			Total += t.Total;
			Embedder += t.Embedder;
			Subgraph += t.Subgraph;
			Route += t.Route;
			RouteEmbeddedGraph += t.RouteEmbeddedGraph;
			Layout += t.Layout;
			Compaction += t.Compaction;
			CompactionPreProcessing += t.CompactionPreProcessing;
			CompactionMain += t.CompactionMain;
			CompactionInit += t.CompactionInit;
			CompactionPostProcessing += t.CompactionPostProcessing;
			CompactionHeuristic += t.CompactionHeuristic;
			CompactionShift += t.CompactionShift;
			CompactionMethod += t.CompactionMethod;
			Crossings += t.Crossings;
			Bends += t.Bends;
			TotalEdgeLength += t.TotalEdgeLength;
			Width += t.Width;
			Height += t.Height;
			NonSubgraphDirectedEdges += t.NonSubgraphDirectedEdges;
			NonSubgraphUndirectedEdges += t.NonSubgraphUndirectedEdges;
		}

		/// <summary>
		/// Indentation mirrors nesting of the phases. The second "main" line prints
		/// CompactionMethod and "post" prints CompactionShift, so match labels to fields by the
		/// Append calls, not by name. Every line ends with "\n" whatever the platform.
		/// </summary>
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("Total time: " + Total + "\n");
			sb.Append("  Embedder time: " + Embedder + "\n");
			sb.Append("    Subgraph time: " + Subgraph + "\n");
			sb.Append("    Routing time: " + Route + "\n");
			sb.Append("    Rerouting time: " + RouteEmbeddedGraph + "\n");
			sb.Append("  Layout time: " + Layout + "\n");
			sb.Append("  Compaction time: " + Compaction + "\n");
			sb.Append("    preprocessing: " + CompactionPreProcessing + "\n");
			sb.Append("    main: " + CompactionMain + "\n");
			sb.Append("      init: " + CompactionInit + "\n");
			sb.Append("      heur: " + CompactionHeuristic + "\n");
			sb.Append("      main: " + CompactionMethod + "\n");
			sb.Append("      post: " + CompactionShift + "\n");
			sb.Append("    postprocessing: " + CompactionPostProcessing + "\n");
			sb.Append("Crossings: " + Crossings + "\n");
			sb.Append("Bends: " + Bends + "\n");
			sb.Append("Total Edge Length: " + TotalEdgeLength + "\n");
			sb.Append("Width: " + Width + "\n");
			sb.Append("Height: " + Height + "\n");
			sb.Append("NonSubgraphDirectedEdges: " + NonSubgraphDirectedEdges + "\n");
			sb.Append("NonSubgraphUndirectedEdges: " + NonSubgraphUndirectedEdges + "\n");
			return sb.ToString();
		}
	}
	internal sealed partial class Ahh
	{
		/// <summary>
		/// Static, so one value is shared by every Ahh instance; changed only through the Debug
		/// setter.
		/// </summary>
		private static int debugLevel;
		private static bool debugEnabled;
		protected Graph graph;
		protected AhY nodeModel;
		protected AoM gridStuff;
		protected Graph graphCopy;
		protected Ru copyModel;
		protected Aho subgraph;
		protected int gridDistance;
		private bool addBends;
		/// <summary>
		/// Overwritten in the constructor with gridStuff.a9(), so the default only matters before
		/// construction finishes.
		/// </summary>
		protected bool integerFactor = true;
		/// <summary>
		/// Maps each original node to its ISplitNode; filled by CreateSplitNodes.
		/// </summary>
		protected Yv nodeMap;
		/// <summary>
		/// Maps each original edge to the port node in graphCopy where it attaches.
		/// </summary>
		protected Yj edgeNodeMap;
		/// <summary>
		/// Maps each edge to the port node of its reverse edge, so both ends of an edge pair can be
		/// reached from either direction.
		/// </summary>
		protected Yj oppositeNodeMap;
		/// <summary>
		/// Holds a double offset per edge; InsertPseudoNodes and AddBendSubgraph write the same
		/// value to an edge and its reverse.
		/// </summary>
		protected Yj edgeOffsetMap;
		protected int nodeSize;
		/// <summary>
		/// -1 is the value NodeDistanceY reports until this field is assigned; origSpace below
		/// plays the same role for NodeDistanceX.
		/// </summary>
		protected int bendCount = -1;
		protected int origSpace = -1;

		/// <summary>
		/// gridDistance is stored before MakeGridStuff runs because strategies 0, 1 and 2 read it.
		/// A distance below 1 throws; an unknown strategy code (for example 5) makes MakeGridStuff
		/// return null and throws "Invalid node model !".
		/// </summary>
		public Ahh(AhY nm, short gridStuffMethod, int gridDistance)
		{
			graph = nm.p();
			nodeModel = nm;
			this.gridDistance = gridDistance;
			if (this.gridDistance < 1)
				throw new ArgumentException("Invalid grid distance !");
			gridStuff = MakeGridStuff(gridStuffMethod);
			if (gridStuff == null)
				throw new ArgumentException("Invalid node model !");
			integerFactor = gridStuff.a9();
		}

		/// <summary>
		/// Codes 0, 1 and 2 build strategies that take gridDistance, codes 3 and 4 build ones that
		/// do not, and any other code yields null for the constructor to reject.
		/// </summary>
		protected AoM MakeGridStuff(short method)
		{
			AoM result; switch (method)
			{
				case 1:
					result = new AoQ(gridDistance);
					break;
				case 2:
					result = new Aou(gridDistance);
					break;
				case 0:
					result = new AoW(gridDistance);
					break;
				case 4:
					result = new AoG();
					break;
				case 3:
					result = new Aod();
					break;
				default:
					result = null;
					break;
			}

			return result;
		}

		/// <summary>
		/// Write-only: true sets level 1 and enables debugging, false resets both.
		/// </summary>
		public static bool Debug
		{
			set
			{
				if (value)
				{
					debugLevel = 1;
					debugEnabled = true;
				}
				else
				{
					debugLevel = 0;
					debugEnabled = false;
				}
			}
		}

		/// <summary>
		/// Backed by the addBends field; only stores the flag.
		/// </summary>
		public bool IsMarking
		{
			get
			{
				return addBends;
			}

			set
			{
				addBends = value;
			}
		}

		public Aho SubgraphComputer
		{
			get
			{
				return subgraph;
			}
		}

		public AI AuxData
		{
			get
			{
				return cdy;
			}
		}

		/// <summary>
		/// Enumerates the entries of origModel, casts each to AhG (a different element type throws
		/// InvalidCastException) and adds its remapped copy to copyModel. nodeMap must already hold
		/// every endpoint.
		/// </summary>
		private void CopyBox(AhY origModel, AhY copyModel)
		{
			Av en = origModel.i();
			while (en.r)
			{
				AhG bridge = (AhG)en.P;
				copyModel.a(Transform(bridge));
				en.v();
			}
		}

		/// <summary>
		/// Rebuilds a constraint between split parts of its endpoints: V uses before.Second to
		/// after.First, E uses First to Second, x uses Fourth to First, and any other direction
		/// First to Fourth. Weights b.d() and b.a() and the direction are kept. For SingleSplitNode
		/// endpoints all parts are the same node, so direction does not change the result.
		/// </summary>
		private AhG Transform(AhG b)
		{
			YG bef = b.e();
			YG aft = b.b();
			ISplitNode bef2 = (ISplitNode)nodeMap.E(bef);
			ISplitNode aft2 = (ISplitNode)nodeMap.E(aft);
			AhQ dir = b.c();
			AhG result;
			if (dir == AhQ.V)
				result = new AhG(bef2.Second(), aft2.First(), b.d(), b.a(), dir);
			else
				if (dir == AhQ.E)
				result = new AhG(bef2.First(), aft2.Second(), b.d(), b.a(), dir);
			else
				if (dir == AhQ.x)
				result = new AhG(bef2.Fourth(), aft2.First(), b.d(), b.a(), dir);
			else
				result = new AhG(bef2.First(), aft2.Fourth(), b.d(), b.a(), dir);

			return result;
		}

		/// <summary>
		/// The accurate path eU is chosen when gridStuff.fJ() is true; otherwise edges are chained
		/// in order without centring.
		/// </summary>
		protected void InsertPseudoNodesOfOriginal()
		{
			if (gridStuff.fJ())
				eU();
			else
				InsertPseudoNodesOfOriginalWithNonAccuratePorts();
		}

		/// <summary>
		/// Each original node gets exactly one nodeMap entry. Nodes accepted by gridStuff.Og get
		/// four copy nodes, created in the order first, fourth, third, second, each registered with
		/// subgraph.qY. Others get one copy node, registered via qk when qp or qS holds and via qf
		/// when qq holds; qk can run twice for the same node.
		/// </summary>
		private void CreateSplitNodes()
		{
			Yu nc = graph.SK();
			while (nc.r)
			{
				YG n = nc.y;
				if (gridStuff.Og(n))
				{
					QuadSplitNode m = new QuadSplitNode();
					YG first = graphCopy.t();
					subgraph.qY(first);
					m.SetFirst(first);
					YG fourth = graphCopy.t();
					subgraph.qY(fourth);
					m.SetFourth(fourth);
					YG third = graphCopy.t();
					subgraph.qY(third);
					m.SetThird(third);
					YG second = graphCopy.t();
					subgraph.qY(second);
					m.SetSecond(second);
					nodeMap.v(n, m);
				}
				else
				{
					YG newN = graphCopy.t();
					if (nodeModel.qp(n))
						subgraph.qk(newN);
					if (nodeModel.qq(n))
						subgraph.qf(newN);
					if (nodeModel.qS(n))
						subgraph.qk(newN);
					nodeMap.v(n, new SingleSplitNode(newN));
				}

				nc.v();
			}
		}

		/// <summary>
		/// Returns null for a node where n.E is 0. Each out-edge's direction D must be 0..3, or
		/// usedDirs indexing throws. With several directions in use, the first loop stops on the
		/// first edge not in minDir and the second on the next minDir edge. Example: directions
		/// [0,2,0,3] give minDir 0, the first loop stops at index 1 and the result is index 2. With
		/// a single direction, the edge where qk returns 4 is returned instead.
		/// </summary>
		protected Az FindStartEdge(YG n)
		{
			if (n.E == 0)
				return null;

			short[] usedDirs = new short[4];
			int minDir = 4;
			Az edge = null;
			Yo outs = n.OO();
			while (outs.r)
			{
				edge = outs.l;
				int dir = nodeModel.D(edge);
				usedDirs[dir] = 1;
				if (dir < minDir)
					minDir = dir;
				outs.v();
			}

			bool searching;
			if (usedDirs[0] + usedDirs[1] + usedDirs[2] + usedDirs[3] != 1)
			{
				Yo cursor = n.OO();
				searching = true;
				while (searching)
				{
					edge = cursor.l;
					if (nodeModel.D(edge) != minDir)
						searching = false;
					cursor.Mk();
				}

				searching = true;
				while (searching)
				{
					edge = cursor.l;
					if (nodeModel.D(edge) == minDir)
						searching = false;
					cursor.Mk();
				}
			}
			else
			{
				searching = true;
				Yo cursor = n.OO();
				while (searching)
				{
					edge = cursor.l;
					if (nodeModel.qk(edge) == 4)
						searching = false;
					cursor.Mk();
				}
			}

			return edge;
		}

		/// <summary>
		/// Returns null when the AFp.SnC.B check holds, before anything is added. Otherwise it adds
		/// postV→n and then n→postV, tagging both with a direction from AhQ.U(orient), fromNextX
		/// and width, and finally links the first edge to the second through subgraph.gE(h,
		/// result). When n has out-edges, the return edge is inserted relative to the out-edge
		/// reached after one post.v() step.
		/// </summary>
		private Az PrepareMiddleTube(YG preV, YG postV, YG n, int orient, double fromNextX, int width)
		{
			if (AFp.SnC.B<object, object>(postV, n, 175, 176))
				return null;
			AhQ bef, aft;
			bef = AhQ.U(orient).c();
			aft = AhQ.U(orient).h();
			Az h = graphCopy.c(postV, n);
			subgraph.gE(h, AnQ.M<object>(bef, 138, 164));
			subgraph.gE(h, fromNextX);
			subgraph.gE(h, width);
			Az result;
			Yo post = n.OO();
			if (post.r)
			{
				post.v();
				Az back = post.l;
				result = graphCopy.v(n, back, postV, null, Yk.Q, Yk.T);
			}
			else
				result = graphCopy.c(n, postV);
			subgraph.gE(result, AnQ.M<object>(aft, 640, 686));
			subgraph.gE(result, fromNextX);
			subgraph.gE(result, width);
			subgraph.gE(h, result);
			return result;
		}

		/// <summary>
		/// For each node, starts at FindStartEdge and assigns port nodes to
		/// dirDegree[0]+…+dirDegree[3] edges, following nodeModel.o().pb. The per-direction counts
		/// must therefore match the edge order pb produces. A node whose counts are all zero never
		/// touches the null start edge. The second pass needs the first to be complete; it writes
		/// each reverse pair from both sides with the same values.
		/// </summary>
		private void AssignEdgeNodes()
		{
			Yu nc = graph.SK();
			while (nc.r)
			{
				YG n = nc.y;
				int[] dirDegree = nodeModel.qi(n);
				Az edge = FindStartEdge(n);
				for (int dir = 0; dir < 4; dir++)
				{
					for (int k = 0; k < dirDegree[dir]; k++)
					{
						YG edgeNode = GetEdgeNode(edge);
						edgeNodeMap.v(edge, edgeNode);
						edge = nodeModel.o().pb(edge);
					}
				}

				nc.v();
			}

			Yo ec = graph.SS();
			while (ec.r)
			{
				Az e = ec.l;
				Az reverse = nodeModel.qf(e);
				oppositeNodeMap.v(e, edgeNodeMap.E(reverse));
				oppositeNodeMap.v(reverse, edgeNodeMap.E(e));
				ec.v();
			}
		}

		/// <summary>
		/// Split source nodes get a fresh port node per edge, registered via qv. For unsplit nodes
		/// every edge shares the node's single copy node.
		/// </summary>
		private YG GetEdgeNode(Az edge)
		{
			YG result;
			if (gridStuff.Og(edge.m))
			{
				result = graphCopy.t();
				subgraph.qv(result);
			}
			else
			{
				ISplitNode split = (ISplitNode)nodeMap.E(edge.m);
				result = split.First();
			}

			return result;
		}

		/// <summary>
		/// For each split node adds two AhG entries from First to Third, one in direction x
		/// weighted by OS(n) and one in direction V weighted by Oa(n). Their fourth argument is 0
		/// when Of(n) holds and 1 otherwise.
		/// </summary>
		private void InitBends()
		{
			Yu nc = graph.SK();
			while (nc.r)
			{
				YG n = nc.y;
				if (gridStuff.Og(n))
				{
					ISplitNode nodeSplitInformation = (ISplitNode)nodeMap.E(n);
					YG nS = nodeSplitInformation.First();
					YG nN = nodeSplitInformation.Third();
					int en;
					if (gridStuff.Of(n))
						en = 0;
					else
						en = 1;
					AhG right = new AhG(nS, nN, gridStuff.OS(n), en, AhQ.x);
					subgraph.a(right);
					AhG left = new AhG(nS, nN, gridStuff.Oa(n), en, AhQ.V);
					subgraph.a(left);
				}

				nc.v();
			}
		}

		/// <summary>
		/// For each layer, starts at the second edge (stop) and walks the cycle with Mk until it
		/// returns to stop, so every edge is set once. The value for each edge is built from its
		/// own subgraph.D value minus the W of its predecessor's direction. The first edge is
		/// previous for the stop edge.
		/// </summary>
		private void FillInEmbedding()
		{
			Aht up;
			up = subgraph.K();
			while (up.r)
			{
				Ahs nextLayer = up.hd();
				Yo xOs = nextLayer.F();
				Az previous = xOs.l;
				xOs.v();
				Az stop = xOs.l;
				do
				{
					Az current = xOs.l;
					AhQ d1 = subgraph.B(previous).d();
					int deg = d1.W();
					int s1 = subgraph.D(current);
					subgraph.gC(current, AhQ.U(s1 - deg).W());
					previous = current;
					xOs.Mk();
				}
				while (xOs.l != stop);

				up.v();
			}
		}

		/// <summary>
		/// Only split nodes are handled. For each of the four directions with edges, builds the
		/// order left list, middle edge, right list, and chains consecutive port nodes with
		/// weight-1 AhG entries. Example: ports A, B, C give A→B and B→C. The direction is '&gt;'
		/// when dir.g() holds and '_' otherwise.
		/// </summary>
		private void InsertPseudoNodesOfOriginalWithNonAccuratePorts()
		{
			Yt.C(this, 1, "Do not center edges !");
			Yu nc = graph.SK();
			while (nc.r)
			{
				YG n = nc.y;
				if (gridStuff.Og(n))
				{
					int[][] dirDegree = nodeModel.qO(n);
					for (int ia = 0; ia < 4; ia++)
					{
						AhQ dir = AhQ.U(ia);
						int[] dd = dirDegree[ia];
						int ddSum = dd[0] + dd[1] + dd[2];
						if (ddSum != 0)
						{
							YW plist1 = new YW();
							YW plist2 = new YW();
							Az lastBridge = DistributeEdges(n, dir, plist1, plist2, dd);
							YW plist = new YW();
							plist.w((Av)plist1.s());
							plist.Add(lastBridge);
							plist.w((Av)plist2.s());
							bool good = dir.g();
							char nodesDir = good ? '>' : '_';
							Az current = null;
							Yo ib = plist.s();
							while (ib.r)
							{
								Az previous = current;
								current = ib.l;
								if (previous != null)
								{
									YG from = (YG)edgeNodeMap.E(previous);
									YG to = (YG)edgeNodeMap.E(current);
									AhG f = new AhG(from, to, 1, 1, AhQ.D(nodesDir));
									subgraph.a(f);
								}

								ib.v();
							}
						}
					}
				}

				nc.v();
			}
		}

		/// <summary>
		/// Spreads the edges in leftPlist over minValue+1 slots and gives each edge port bridges
		/// plus an offset. With minValue 0 all edges go into slot 0, spaced by (toCut*deg -
		/// s1)/(2*count), or 0 when toCut is 0. Otherwise inner slots get baseCount, end slots a
		/// value derived from half of it, and the first remain slots lose one each.
		/// </summary>
		private void InsertPseudoNodes(YW leftPlist, ISplitNode nSI, int toCut, int minValue, int deg, int s1, int nMin, bool good)
		{
			int pListCount = leftPlist.m;
			if (pListCount == 0)
				return;
			int sign = good ? 1 : -1;
			int[] temp = new int[minValue + 1];
			double toAdd;

			if (minValue <= 0)
			{
				temp[0] = pListCount;
				if (toCut != 0)
					toAdd = (toCut * deg - s1) / (pListCount * 2d);
				else
					toAdd = 0d;
			}
			else
			{
				int baseCount = jA.sU(Acj.J((double)pListCount / (double)minValue, '\u0301', 843));
				int remain = baseCount * minValue - pListCount;
				temp[0] = jA.sU(Acj.J(baseCount * 0.5, 'S', 25));
				temp[minValue] = jA.sU(AoQ.J(baseCount * 0.5, 679, 642));
				for (int ac1 = 1; ac1 < minValue; ac1++)
					temp[ac1] = baseCount;
				for (int ac1 = 0; ac1 < remain; ac1++)
					temp[ac1]--;
				toAdd = (double)deg / (double)baseCount;
			}

			Yo lplIt = leftPlist.s();
			// The before weight runs from slot 0 to slot minValue. Example: nMin 2, minValue 3 and
			// good true give start 5, so slot 0 gets before 2 and slot 3 gets 5. With good false
			// slot 0 gets 8. after is always toCut - before.
			int start = nMin + minValue;
			for (int slot = 0; slot < temp.Length; slot++)
			{
				double fromNextX = 0d;
				if (slot > 0)
					fromNextX = -jA.sU(Acj.J((temp[slot] - 1) / 2d, 'ȴ', 638)) * toAdd;
				if (slot == temp.Length - 1)
					fromNextX = -temp[slot] * toAdd;
				for (int k = 0; k < temp[slot]; k++)
				{
					Az lla = lplIt.l;
					int before = start - sign * (minValue - slot);
					AddPortBridges(lla, nSI, before, toCut - before);
					lplIt.v();
					// The offset is written to the edge and its reverse with the same sign, then
					// grows by toAdd for the next edge in the slot.
					edgeOffsetMap.x(lla, sign * fromNextX);
					edgeOffsetMap.x(nodeModel.qf(lla), sign * fromNextX);
					fromNextX += toAdd;
				}
			}
		}

		/// <summary>
		/// Picks split parts by direction: w uses First and Second, x uses Fourth and Third (both
		/// in direction V), E uses First and Fourth, V uses Second and Third (both in direction x).
		/// The checks are independent, so when several match the last one wins.
		/// </summary>
		private void AddPortBridges(Az edge, ISplitNode split, int before, int after)
		{
			AhG first = null;
			AhG second = null;
			YG portNode = (YG)edgeNodeMap.E(edge);
			AhQ dir = nodeModel.B(edge);
			if (dir.qH(AhQ.w))
			{
				first = new AhG(split.First(), portNode, before, 1, AhQ.V);
				second = new AhG(portNode, split.Second(), after, 1, AhQ.V);
			}

			if (dir.qH(AhQ.x))
			{
				first = new AhG(split.Fourth(), portNode, before, 1, AhQ.V);
				second = new AhG(portNode, split.Third(), after, 1, AhQ.V);
			}

			if (dir.qH(AhQ.E))
			{
				first = new AhG(split.First(), portNode, before, 1, AhQ.x);
				second = new AhG(portNode, split.Fourth(), after, 1, AhQ.x);
			}

			if (dir.qH(AhQ.V))
			{
				first = new AhG(split.Second(), portNode, before, 1, AhQ.x);
				second = new AhG(portNode, split.Third(), after, 1, AhQ.x);
			}

			subgraph.a(first);
			subgraph.a(second);
		}

		/// <summary>
		/// Walks around n from FindStartEdge, counting only edges whose direction matches dir until
		/// dd[0]+dd[1]+dd[2] are seen. Indices below dd[2] go to beforeList, index dd[2] becomes
		/// the middle edge when dd[1] is 1, and the rest go to afterList. Example: dd {1,1,2} puts
		/// q0 and q1 before, q2 in the middle and q3 after.
		/// </summary>
		protected Az DistributeEdges(YG n, AhQ dir, YW leftPlist, YW rightPlist, int[] dd)
		{
			leftPlist.Clear();
			rightPlist.Clear();
			Az result = null;
			Yo bns = n.X(FindStartEdge(n));
			int q = 0;
			int ddUsedSum = dd[0] + dd[1] + dd[2];
			if (ddUsedSum == 0)
				return null;
			YW beforeList = new YW();
			YW afterList = new YW();
			while (q < ddUsedSum)
			{
				Az bFB = bns.l;
				if (nodeModel.B(bFB).qH(dir))
				{
					if (q < dd[2])
						beforeList.Add(bFB);
					else
						if (q != dd[2])
						afterList.Add(bFB);
					else
						if (dd[1] != 1)
						afterList.Add(bFB);
					else
						result = bFB;
					q++;
				}

				bns.Mk();
			}

			// For w and V the lists are reversed and swapped, so left and right follow the same
			// visual order as for the other directions.
			if (dir.qH(AhQ.w) || dir.qH(AhQ.V))
			{
				beforeList.L();
				afterList.L();
				leftPlist.w((Av)afterList.s());
				rightPlist.w((Av)beforeList.s());
			}
			else
			{
				leftPlist.w((Av)beforeList.s());
				rightPlist.w((Av)afterList.s());
			}

			// Without a middle edge, the last edge of the longer left list or the first of the
			// right list is taken; ties go right. The edge is removed so it appears only once.
			if (result == null)
			{
				if (leftPlist.m > rightPlist.m)
				{
					result = leftPlist.l();
					leftPlist.o(leftPlist.A);
				}
				else
				{
					result = rightPlist.U();
					rightPlist.o(rightPlist.S);
				}
			}

			return result;
		}

		/// <summary>
		/// Collects edges not flagged by am.z whose ends share a masterCopy cell and both satisfy
		/// xN. An edge is skipped when either end has no neighbouring edge or both ends have the
		/// same xY mark. The marked side's edge serves as template for offsets, qO values and port
		/// nodes of the created edge. edgeNodeMap and oppositeNodeMap are crossed for the reverse
		/// edge. The cast of nodeModel.o() to AFp throws if it is another type.
		/// </summary>
		private void AddBendSubgraph(hY masterCopy)
		{
			YW toHelpCheck = new YW();
			AFp am = (AFp)(object)nodeModel.o();
			for (Yo cs = graph.SS(); cs.r; cs.v())
			{
				Az bn = cs.l;
				if (!am.z(bn) && IsInSameCell(bn, masterCopy) && am.xN(bn.m) && am.xN(bn.N))
					toHelpCheck.Add(bn);
			}

			for (Yo dor = toHelpCheck.s(); dor.r; dor.v())
			{
				Az edge = dor.l;
				Yo around = edge.m.OW();
				if (around.l == null)
					continue;
				if (am.z(around.l))
					around.Mk();
				Az first = around.l;
				Az firstReverse = am.A(first);
				around = edge.N.OO();
				if (around.l == null)
					continue;
				if (am.z(around.l))
					around.Mk();
				Az last = around.l;
				Az lastReverse = am.A(last);
				bool sourceMarked = am.xY(first.m);
				bool targetMarked = am.xY(last.N);
				if (sourceMarked == targetMarked)
					continue;
				if (!sourceMarked)
				{
					first = last;
					firstReverse = lastReverse;
				}

				am.xH(edge.m);
				Az created = am.xH(edge.N);
				am.xi(created);
				Az createdReverse = am.A(created);
				edgeOffsetMap.x(created, edgeOffsetMap.L(first));
				edgeOffsetMap.x(createdReverse, edgeOffsetMap.L(first));
				nodeModel.gE(created, nodeModel.qO(first));
				nodeModel.gE(createdReverse, nodeModel.qO(firstReverse));
				edgeNodeMap.v(created, edgeNodeMap.E(first));
				oppositeNodeMap.v(created, oppositeNodeMap.E(first));
				oppositeNodeMap.v(createdReverse, edgeNodeMap.E(first));
				edgeNodeMap.v(createdReverse, oppositeNodeMap.E(first));

				// Follows the chain from the created edge's source while xO holds. At each node it
				// rotates until it finds the edge whose reverse has the same xH anchor, and copies
				// the template offset to both directions.
				Az current = created;
				while (am.xO(current.m))
				{
					Az anchor = am.xH(current);
					Yo hT = current.m.X(current);
					hT.Mk();
					Az candidate = hT.l;
					while (am.xH(am.A(candidate)) != anchor)
					{
						hT.Mk();
						candidate = hT.l;
					}

					Az candidateReverse = am.A(candidate);
					edgeOffsetMap.x(candidateReverse, edgeOffsetMap.L(first));
					edgeOffsetMap.x(candidate, edgeOffsetMap.L(first));
					current = candidateReverse;
				}

				// Same walk toward the target end, matching candidates on xH of the edge itself
				// and continuing along the candidate rather than its reverse.
				current = created;
				while (am.xO(current.N))
				{
					Az anchor = am.xH(current);
					Yo hT = current.N.X(current);
					hT.Mk();
					Az candidate = hT.l;
					while (am.xH(candidate) != anchor)
					{
						hT.Mk();
						candidate = hT.l;
					}

					Az candidateReverse = am.A(candidate);
					edgeOffsetMap.x(candidate, edgeOffsetMap.L(first));
					edgeOffsetMap.x(candidateReverse, edgeOffsetMap.L(first));
					current = candidate;
				}
			}
		}

		/// <summary>
		/// Both endpoints must agree on n and on W of masterCopy.
		/// </summary>
		private bool IsInSameCell(Az edge, hY masterCopy)
		{
			return masterCopy.n(edge.m) == masterCopy.n(edge.N) && masterCopy.W(edge.m) == masterCopy.W(edge.N);
		}

		public int NodeDistanceX
		{
			get
			{
				return origSpace;
			}
		}

		public int NodeDistanceY
		{
			get
			{
				return bendCount;
			}
		}

		public int NodeSize
		{
			get
			{
				return nodeSize;
			}
		}

		/// <summary>
		/// Holds four copy nodes for one original node; CreateSplitNodes sets them in the order
		/// first, fourth, third, second.
		/// </summary>
		internal sealed class QuadSplitNode : ISplitNode
		{
			internal YG first;
			internal YG second;
			internal YG third;
			internal YG fourth;

			internal void SetFirst(YG value)
			{
				first = value;
			}

			internal void SetSecond(YG value)
			{
				second = value;
			}

			internal void SetThird(YG value)
			{
				third = value;
			}

			internal void SetFourth(YG value)
			{
				fourth = value;
			}

			public YG First()
			{
				return first;
			}

			public YG Second()
			{
				return second;
			}

			public YG Third()
			{
				return third;
			}

			public YG Fourth()
			{
				return fourth;
			}
		}

		/// <summary>
		/// Returns the same node for all four parts, so callers can use the four-part API without
		/// checking the node kind.
		/// </summary>
		internal sealed class SingleSplitNode : ISplitNode
		{
			internal YG node;

			internal SingleSplitNode(YG node)
			{
				this.node = node;
			}

			public YG First()
			{
				return node;
			}

			public YG Second()
			{
				return node;
			}

			public YG Third()
			{
				return node;
			}

			public YG Fourth()
			{
				return node;
			}
		}

		internal interface ISplitNode
		{
			YG First();
			YG Second();
			YG Third();
			YG Fourth();
		}
	}
	/// <summary>
	/// Configured through setters and then run by DoIt. OrigModel and GridStuff must be set first
	/// or DoIt throws NullReferenceException; TreeCutter is optional.
	/// </summary>
	internal sealed class AhF
	{
		private AhY origModel;
		private xL treeCutter;
		private Ahn gridStuff;
		private bool restrictToTree;
		/// <summary>
		/// The default 3 skips the restriction pass in DoIt.
		/// </summary>
		private int gridMode = 3;

		/// <summary>
		/// Each time is written only when its step runs, so a skipped step keeps 0 or the value
		/// from an earlier DoIt call.
		/// </summary>
		private int timeFillingOriginalNodes, timeCreatingNSSGrid, timeCreatingSymmetricGrid, timeRestrictionSatisfaction;

		public int GridMode
		{
			set
			{
				gridMode = value;
			}

			get
			{
				return gridMode;
			}
		}

		public bool RestrictToTree
		{
			set
			{
				restrictToTree = value;
			}

			get
			{
				return restrictToTree;
			}
		}

		public AhY OrigModel
		{
			set
			{
				origModel = value;
			}
		}

		public Ahn GridStuff
		{
			set
			{
				gridStuff = value;
			}
		}

		public xL TreeCutter
		{
			set
			{
				treeCutter = value;
			}
		}

		/// <summary>
		/// Order: build both grids, optional tree cut, symmetric grid pass, optional restriction
		/// pass when gridMode is not 3, then copy coordinates. Stopwatch readings are taken in that
		/// order, with watch.m() between steps; none follows the restriction pass, the last one
		/// timed.
		/// </summary>
		public void DoIt(Yv resultCons)
		{
			Ap watch = new Ap();
			Anp gridX = new Anp(0, origModel);
			Anp gridY = new Anp(1, origModel);
			timeFillingOriginalNodes = (int)watch.c();
			watch.m();
			if (treeCutter != null)
			{
				treeCutter.ba(origModel, gridX, gridY);
				timeCreatingNSSGrid = (int)watch.c();
				watch.m();
			}

			gridStuff.bH(origModel, gridX, gridY);
			timeCreatingSymmetricGrid = (int)watch.c();
			watch.m();
			if (gridMode != 3)
			{
				Ant nssGenerator = new Ant();
				nssGenerator.a(gridMode);
				nssGenerator.bH(origModel, gridX, gridY);
				timeRestrictionSatisfaction = (int)watch.c();
			}

			Yu lPAH = origModel.p().SK();
			while (lPAH.r)
			{
				YG nd;
				nd = lPAH.y;
				// Coordinates must be read before gridY.y() and gridX.y() at the end; y is read
				// first but stored as the second component of Ah.
				int y = gridY.OM(nd).k();
				int x = gridX.OM(nd).k();
				resultCons.v(nd, new Ah((double)x, (double)y));
				lPAH.v();
			}

			gridY.y();
			gridX.y();
		}

		public int TimeFillingOriginalNodes
		{
			get
			{
				return timeFillingOriginalNodes;
			}
		}

		public int TimeCreatingNSSGrid
		{
			get
			{
				return timeCreatingNSSGrid;
			}
		}

		public int TimeCreatingSymmetricGrid
		{
			get
			{
				return timeCreatingSymmetricGrid;
			}
		}

		public int TimeRestrictionSatisfaction
		{
			get
			{
				return timeRestrictionSatisfaction;
			}
		}
	}
}
