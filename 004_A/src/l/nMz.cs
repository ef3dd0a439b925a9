/*
 * Builds a directed planar embedding on a niK object and a nMK embedding, which callers must
 * supply through the setters before calling sU. sU runs fixed phases in order: direction setup,
 * planarization by nCU, sorting of removed edges, embedding handling, and reinsertion of directed
 * removed edges by nCH. Then come first-edge repair by q and ResetDirections, routing of
 * undirected removed edges by nCe, optional optimization, and cleanup. Marked edges are those nCU
 * added, together with their G counterparts. They steer q and get the low cost in AKU. When
 * validate is set, Validate checks the state between phases.
 */
using zaldaNia.jalsaTro.Algorithms;
namespace l
{
	internal sealed class nMz : nCi
	{
		public void e4(niK value)
		{
			planarInformation = value;
		}

		public void a(bool value)
		{
			rerouteEdges = value;
			return;
		}

		public int m()
		{
			return maxRerouteIterations;
		}

		public void b(int value)
		{
			maxRerouteIterations = value;
			return;
		}

		public bool i()
		{
			return randomize;
		}

		public void b(bool value)
		{
			randomize = value;
			return;
		}

		public int k()
		{
			return iterationBound;
		}

		public void a(int value)
		{
			iterationBound = value;
			return;
		}

		public void hb(nMK value)
		{
			embedding = value;
		}

		public void b(Ds value)
		{
			edgeMap = value;
		}

		public void a(DC value)
		{
			nodeMap = value;
		}

		public void e(Ds value)
		{
			secondEdgeMap = value;
		}

		public void c(Ds value)
		{
			thirdEdgeMap = value;
		}

		public void d(Ds value)
		{
			fourthEdgeMap = value;
		}

		public void a(Ds value)
		{
			fifthEdgeMap = value;
		}

		public int e()
		{
			return planarizationTime;
		}

		public int f()
		{
			return reroutingTime;
		}

		public int l()
		{
			return optimizationTime;
		}

		public int d()
		{
			return insertedEdgeCount;
		}

		public int g()
		{
			return reroutedEdgeCount;
		}

		public void sU()
		{
			LogSettings();
			// Without planarInformation this throws before anything is changed.
			if (planarInformation == null)
			{
				throw new System.Exception("Forgot to set PlanarInformation!");
			}
			else
			{
				// Links the embedding first, so it is attached to planarInformation for every
				// later phase.
				embedding.a(planarInformation);
				Ds markedEdges;
				markedEdges = planarInformation.k().EM();

				DD directions;
				directions = embedding.e();

				nCM initializer;
				initializer = new nCM(planarInformation);
				initializer.P();

				De undirectedEdges;
				undirectedEdges = new De();

				// Edges with code 0 at this point are kept for the optional optimization at the
				// end.
				Di allEdges;
				allEdges = planarInformation.k().EC();
				while (allEdges.r)
				{
					Dp edge;
					edge = allEdges.T;
					if (embedding.a(edge) == 0)
					{
						undirectedEdges.Add(edge);
					}
					allEdges.e();
				}
				// When k() reports C as zero, only the initializer's t and planarInformation.d run
				// before returning.
				if (planarInformation.k().C == 0)
				{
					initializer.t();
					planarInformation.d(planarInformation.t().hd());
					return;
				}

				nCC directionFixer;
				directionFixer = new nCC(planarInformation.k(), directions, edgeMap);
				directionFixer.t();
				// planarizationTime covers only the nCU run between F here and c below.
				timer.F();

				nCO stPlanarizer;
				stPlanarizer = new nCU();
				((nCU)stPlanarizer).c(randomize);
				((nOQ)(nCU)stPlanarizer).a(iterationBound);
				stPlanarizer.d6(embedding);
				stPlanarizer.d7(edgeMap);
				stPlanarizer.Tj(planarInformation);
				planarizationTime = (int)timer.c();
				Validate(true, true);

				De undirectedRemovedEdges;
				undirectedRemovedEdges = new De();

				De directedRemovedEdges;
				directedRemovedEdges = new De();

				// Removed edges are split by code: undirected ones are later routed by nCe and
				// directed ones reinserted by nCH.
				Di removedEdges;
				removedEdges = stPlanarizer.g().u();
				while (removedEdges.r)
				{
					Dp removedEdge;
					removedEdge = removedEdges.T;
					if (directions.R(removedEdge) == 0)
					{
						undirectedRemovedEdges.Add(removedEdge);
					}
					else
					{
						directedRemovedEdges.Add(removedEdge);
					}
					removedEdges.e();
				}
				directionFixer.E(planarInformation, undirectedRemovedEdges, directedRemovedEdges);
				directionFixer.P();

				nCs embeddingHandler;
				embeddingHandler = new nCs(nodeMap, embedding, secondEdgeMap);
				embeddingHandler.F(planarInformation);

				De addedEdges;
				addedEdges = stPlanarizer.d2();

				Di addedCursor;
				addedCursor = addedEdges.u();
				// Each added edge and its G counterpart are both marked, so q and AKU treat the
				// two sides alike.
				while (addedCursor.r)
				{
					markedEdges.Q(addedCursor.T, true);
					markedEdges.Q(planarInformation.G(addedCursor.T), true);
					addedCursor.e();
				}

				nOC restoreHandler;
				restoreHandler = new nCp(planarInformation, edgeMap, thirdEdgeMap, markedEdges, secondEdgeMap, fifthEdgeMap);
				// The handler stays registered through all later phases and is passed to
				// planarInformation.a at the end.
				planarInformation.b(restoreHandler);

				DH endNode;
				endNode = stPlanarizer.d4();

				DH startNode;
				startNode = stPlanarizer.d3();
				// The timer restarts here, so reroutingTime covers insertion, q, ResetDirections,
				// the embedding handler's S and router.I.
				timer.F();

				nCH edgeInserter;
				edgeInserter = new nCH(planarInformation, embedding, startNode, endNode);
				edgeInserter.a(edgeMap);
				edgeInserter.b(fourthEdgeMap);
				// Taken before the loop, whose exit depends on the list's S.
				insertedEdgeCount = directedRemovedEdges.i;
				while (!directedRemovedEdges.S)
				{
					Dp nextEdge;
					nextEdge = (Dp)((nH)directedRemovedEdges).u();
					edgeInserter.c(nextEdge, directedRemovedEdges, addedEdges);
					// When validation is on, the full check runs after every single insertion.
					Validate(true, true);
				}

				q(embedding, markedEdges, startNode, endNode);
				initializer.t();
				// q runs before this, while the d5 edges still carry their codes.
				ResetDirections(stPlanarizer.d5());
				embeddingHandler.S(planarInformation);

				nCe router;
				router = new nCe(planarInformation);
				Ds edgeCosts;
				// Routing costs: 1 for a marked edge, 10 for any other.
				edgeCosts = new nMz.AKU(markedEdges);
				router.a(edgeCosts);
				router.I(undirectedRemovedEdges);
				// At this point only planarity and the outer face are checked, not directions or
				// the st property.
				Validate(false, false);
				reroutedEdgeCount = undirectedRemovedEdges.i;
				reroutingTime = (int)timer.c();
				timer.F();
				// Works on the edges that were undirected at the start, and only when rerouting is
				// enabled.
				if (rerouteEdges)
				{
					router.o(maxRerouteIterations, undirectedEdges);
				}
				optimizationTime = (int)timer.c();
				((nfV)planarInformation).F();
				// Cleanup order: F, removal of added edges, the marking map back to the graph
				// through nr, then the restore handler to planarInformation.a.
				ResetAddedEdges(addedEdges, markedEdges);
				planarInformation.k().nr(markedEdges);
				planarInformation.a(restoreHandler);
			}
		}

		/// <summary>
		/// Rebuilds first in and first out of every node, then clears the codes of marked edges.
		/// The first walk is the same as nMK's Ow(DH, DH), run on edgeOrder only where both Qi.b
		/// calls return false. The later passes use the embedding field, which sU also passes as
		/// edgeOrder.
		/// </summary>
		public void q(nMK edgeOrder, Ds markedEdges, DH startNode, DH endNode)
		{
			Graph embeddedGraph;
			embeddedGraph = planarInformation.k();

			int firstDirection;

			int otherDirection;

			DM nodes;
			nodes = embeddedGraph.Eu();
			while (nodes.r)
			{
				DH node;
				node = nodes.c;
				if (!Qi.b<object, object>(startNode, node, 491, 421) && !Qi.b<object, object>(endNode, node, 378, 308))
				{
					Di edges;
					edges = node.WM();
					while (edges.r && edgeOrder.a(edges.T) == 0)
					{
						edges.nH();
					}
					firstDirection = edgeOrder.a(edges.T);
					if (firstDirection != 2)
					{
						otherDirection = 2;
					}
					else
					{
						otherDirection = 1;
					}
					while (edges.r && edgeOrder.a(edges.T) != otherDirection)
					{
						edges.nH();
					}
					if (edgeOrder.a(edges.T) == 2)
					{
						edgeOrder.Ow(nodes.c, edges.T);
					}
					else
					{
						edgeOrder.P(nodes.c, edges.T);
					}
					while (edges.r && edgeOrder.a(edges.T) != firstDirection)
					{
						edges.nH();
					}
					if (edgeOrder.a(edges.T) == 2)
					{
						edgeOrder.Ow(nodes.c, edges.T);
					}
					else
					{
						edgeOrder.P(nodes.c, edges.T);
					}
				}

				// Clears first out, then walks the cyclic order from the old first out while codes
				// stay 1 and takes the first unmarked edge. A code change or a full turn ends the
				// walk with first out left null. Example: codes 1 (marked), 1, 2 pick the second
				// edge.
				Dp firstOut;
				firstOut = embedding.u(node);
				if (firstOut != null)
				{
					embedding.P(node, null);
					Di outCursor;
					outCursor = node.N(firstOut);
					while (true)
					{
						Dp outEdge;
						outEdge = outCursor.T;
						if (embedding.a(outEdge) != 1)
						{
							break;
						}
						if (!markedEdges.K(outEdge))
						{
							embedding.P(node, outEdge);
							break;
						}
						outCursor.nH();
						if (outCursor.T == firstOut)
						{
							break;
						}
					}
				}

				Dp firstIn;
				firstIn = embedding.a(node);
				if (firstIn != null)
				{
					// The cast selects the (DH, Dp) overload; a bare null would also match Ow(DH,
					// DH).
					embedding.Ow(node, (Dp)null);
					Di inCursor;
					inCursor = node.N(firstIn);
					while (true)
					{
						Dp inEdge;
						inEdge = inCursor.T;
						if (embedding.a(inEdge) != 2)
						{
							break;
						}
						if (!markedEdges.K(inEdge))
						{
							embedding.Ow(node, inEdge);
							break;
						}
						inCursor.nH();
						if (inCursor.T == firstIn)
						{
							break;
						}
					}
				}
				nodes.e();
			}

			// Marked edges lose their codes only after the node passes, which need those codes to
			// step over them.
			Di allEdges;
			allEdges = embeddedGraph.EC();
			while (allEdges.r)
			{
				Dp edge;
				edge = allEdges.T;
				if (markedEdges.K(edge))
				{
					embedding.Ow(edge, 0);
				}
				allEdges.e();
			}
		}

		private void ResetAddedEdges(De addedEdges, Ds markedEdges)
		{
			// Does nothing when addedEdges reports S. Otherwise it removes them through
			// planarInformation.a, unmarks every remaining edge and calls F.
			if (!addedEdges.S)
			{
				planarInformation.a(addedEdges);
				Di edges;
				edges = planarInformation.k().EC();
				while (edges.r)
				{
					markedEdges.Q(edges.T, false);
					edges.e();
				}
				((nfV)planarInformation).F();
			}
		}

		/// <summary>
		/// Sets code 0 on each d5 edge, on each edge Tw returns for it and on that edge's
		/// counterpart. It then recomputes the first edges of every node.
		/// </summary>
		private void ResetDirections(Di edges)
		{
			while (edges.r)
			{
				Dp edge;
				edge = edges.T;
				embedding.Ow(edge, 0);
				Di parts;
				parts = planarInformation.Tw(edge);
				while (parts.r)
				{
					embedding.Ow(parts.T, 0);
					embedding.Ow(planarInformation.G(parts.T), 0);
					parts.e();
				}
				edges.e();
			}

			DM nodes;
			nodes = planarInformation.k().Eu();
			while (nodes.r)
			{
				DH node;
				node = nodes.c;

				Dp firstIn;
				firstIn = embedding.a(node);
				Dp newFirstIn;
				newFirstIn = null;
				if (firstIn != null)
				{
					Di inCursor;
					inCursor = node.N(firstIn);
					// Unlike q, this walk does not stop at an edge of another code. It goes once
					// round the cycle and takes the first code-2 edge, or null. Example: codes 1,
					// 0, 2 from the old first in pick the third edge.
					do
					{
						Dp inEdge;
						inEdge = inCursor.T;
						if (embedding.a(inEdge) == 2)
						{
							newFirstIn = inEdge;
						}
						inCursor.nH();
					}
					while (inCursor.T != firstIn && newFirstIn == null);
				}
				embedding.Ow(node, newFirstIn);

				Dp firstOut;
				firstOut = embedding.u(node);
				Dp newFirstOut;
				newFirstOut = null;
				if (firstOut != null)
				{
					Di outCursor;
					outCursor = node.N(firstOut);
					do
					{
						Dp outEdge;
						outEdge = outCursor.T;
						if (embedding.a(outEdge) == 1)
						{
							newFirstOut = outEdge;
						}
						outCursor.nH();
					}
					while (outCursor.T != firstOut && newFirstOut == null);
				}
				embedding.P(node, newFirstOut);
				nodes.e();
			}
		}

		public void sQ()
		{
			planarInformation.G();
			planarInformation.iD();
		}

		private void Validate(bool checkDirections, bool checkStGraph)
		{
			// Does nothing unless validate is true. Otherwise it checks p, then j, then directions
			// if asked, then nMK.N if asked, and the first failure throws.
			if (validate)
			{
				if (planarInformation.p())
				{
					if (planarInformation.j())
					{
						if (checkDirections)
						{
							CheckDirections();
						}
					}
					else
					{
						throw new System.Exception("Outer Face not set !");
					}
				}
				else
				{
					throw new System.Exception("Not Planar!");
				}
				if (checkStGraph)
				{
					if (embedding.N() == false)
					{
						throw new System.Exception("Not an st graph !");
					}
				}
			}
		}

		/// <summary>
		/// Throws on the first edge of k() whose code is 0, naming that edge.
		/// </summary>
		private void CheckDirections()
		{
			Di edges;
			edges = planarInformation.k().EC();
			while (edges.r)
			{
				Dp edge;
				edge = edges.T;
				if (embedding.a(edge) == 0)
				{
					throw new System.Exception(nUj.A<object, object, object>("Edge has no direction (", edge, ") !", 'ʸ', '˝'));
				}
				edges.e();
			}
		}

		private void LogSettings()
		{
			DQ.j(this, 0, "***************************************");
			DQ.j(this, 0, "********   PLANAR EMBEDDING    ********");
			DQ.j(this, 0, "***************************************");
			DQ.j(this, 3, "\nSETTINGS:");
			DQ.j(this, 3, nMK.R<object, object>("  edge rerouting enabled    : ", (object)rerouteEdges, 975, 985));
			// -1, the constructor's default, is logged as no bound.
			if (maxRerouteIterations != -1)
			{
				DQ.j(this, 3, nMK.R<object, object>("  reroute iterations        : ", (object)maxRerouteIterations, 476, 458));
			}
			else
			{
				DQ.j(this, 3, "  no reroute iterations bound");
			}
			DQ.j(this, 3, "  allow randomization       : " + randomize + "\n");
		}

		private void LogEdgeDirections()
		{
			DQ.b(0, "*** SHOWING EDGE DIRECTIONS ***");
			Di edges;
			edges = planarInformation.k().EC();
			while (edges.r)
			{
				object[] parts;
				parts = new object[]
				{
					" Edge: ", edges.T, " direction: ", embedding.a(edges.T)
				};
				DQ.b(0, nfM.b(parts, '̖', 800));
				edges.e();
			}
		}

		/// <summary>
		/// Dumps the faces, the outer face s(), each node's WM edges with its first in and first
		/// out, and then every edge code.
		/// </summary>
		private void LogDebugInformation()
		{
			DQ.b(0, "\n******************* DEBUG INFORMATION *******************");
			DQ.b(0, "SHOWING FACES");
			nsz faces;
			faces = planarInformation.t();
			while (faces.r)
			{
				DQ.b(0, nMK.R<object, object>("  Face: ", faces.hd(), 1001, 1023));
				faces.e();
			}
			DQ.b(0, nMK.R<object, object>("  outer face: ", planarInformation.s(), 476, 458));

			DM nodes;
			nodes = planarInformation.k().Eu();
			DQ.b(0, "\nSHOWING CIRCULAR EDGE ORDER / FIRST IN AND FIRST OUT");
			while (nodes.r)
			{
				DH node;
				node = nodes.c;
				DQ.b(0, nMK.R<object, object>("  currentNode: ", node, 1021, 1003));
				Di edges;
				edges = node.WM();
				while (edges.r)
				{
					DQ.b(0, nMK.R<object, object>("    outedge: ", edges.T, 893, 875));
					edges.e();
				}
				DQ.b(0, nMK.R<object, object>("  first in : ", embedding.a(node), 339, 325));
				DQ.b(0, nMK.R<object, object>("  first out: ", embedding.u(node), 879, 889));
				nodes.e();
			}
			DQ.b(0, "EDGE DIRECTIONS");
			LogEdgeDirections();
			DQ.b(0, "**********************************************************");
		}

		private int maxRerouteIterations;

		/// <summary>
		/// Passed to the planarizer's a; defaults to 50.
		/// </summary>
		private int iterationBound;

		private niK planarInformation;

		private nMK embedding;

		private Ds secondEdgeMap;

		private Ds edgeMap;

		private Ds fourthEdgeMap;

		private Ds thirdEdgeMap;

		private DC nodeMap;

		private Ds fifthEdgeMap;

		private bool randomize;

		private bool rerouteEdges;

		/// <summary>
		/// Restarted by F before each timed phase and read by c after it.
		/// </summary>
		private nl timer;

		private int planarizationTime;

		private int reroutingTime;

		private int optimizationTime;

		private int insertedEdgeCount;

		private int reroutedEdgeCount;

		private bool validate;

		public nMz() : base()
		{
			this.maxRerouteIterations = -1;
			this.iterationBound = 50;
			this.embedding = null;
			this.secondEdgeMap = null;
			this.edgeMap = null;
			this.fourthEdgeMap = null;
			this.thirdEdgeMap = null;
			this.nodeMap = null;
			this.fifthEdgeMap = null;
			this.timer = new nl();
		}

		/// <summary>
		/// Edge cost read live from the marking map given to the constructor.
		/// </summary>
		internal sealed class AKU : Te
		{
			public override int R(object edge)
			{
				if (this.markedEdges.K(edge))
				{
					return 1;
				}
				return 10;
			}

			/// <summary>
			/// Parses value, cast to string, as an int; key and salt do not affect the result.
			/// </summary>
			internal static int I<T0>(T0 value, short key, int salt) where T0 : class
			{
				return int.Parse((string)(object)value);
			}

			internal static System.Type L<T0>(T0 type, char key, int salt) where T0 : System.Type
			{
				return type.GetGenericTypeDefinition();
			}

			private Ds markedEdges;

			public AKU(Ds edges) : base()
			{
				this.markedEdges = edges;
			}
		}
	}
}
