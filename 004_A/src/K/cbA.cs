using zaldaNia.jalsaTro.Algorithms;

namespace k
{
	/// <summary>Tree layout algorithm that handles trees with several sources by laying out
	/// the subtree of each source separately and combining the results in one layout.
	/// </summary>
	public partial class cbA : Pw
	{
		public static readonly System.Object t = "y.layout.tree.TreeComponentLayouter.DUMMY_NODE_DPKEY";
		
		/// <summary>Creates a new instance that uses the given algorithm for the layout of the components.</summary>
		public cbA(PE a)
		{
			componentAlgorithm = a;
		}
		
		/// <summary> Checks the preconditions for this algorithm.</summary>
		public virtual bool vA(Ty a)
		{
			var i = this.singleTreeAlgorithm != null && this.componentAlgorithm != null;
			return i;
		}
		
		/// <summary> Lays out the specified graph.</summary>
		public virtual void vj(Ty a)
		{
			// check if there is only one source
			My[] originalSources = AP.m(a);

			// The layout runs directly only when there is exactly one source and it reaches every
			// node of the graph.
			if (originalSources.Length == 1 && originalSources[0].X == a.y)
			{
				if (AM.aI(a))
                {
					componentAlgorithm.vj(a);
                }
				else
				{
					// replace edge directions temporarily
					new xS(componentAlgorithm).vj(a);
				}
			}
			else
			{
				if (AM.an(a))
				{
					componentAlgorithm.vj(a);
				}
				else
				{
					// reverse all edges temporarily to find the sources of the reversed graph

                    for (Mw edges = a.Rl(); edges.o; edges.s())
                    {
						a.vC(edges.j);
                    }

					// The edges are reversed in place, so they must be reversed again before
					// anything else uses the graph.
					My[] sources = AP.m(a);

					for (Mw edges = a.Rl(); edges.o; edges.s())
					{
						a.vC(edges.j);
					}

					if (sources.Length == 1 && sources[0].X == a.y)
					{
						if (AM.aI(a))
							componentAlgorithm.vj(a);
						else
						{
							// replace edge directions temporarily
							new xS(componentAlgorithm).vj(a);
                        }
					}
					else
					{
						// now graph has multiple sources

						PD hiddenGraph = new PD(a);

						// create an empty list for new dummy nodes
						Pc dummyNodes = new Pq();

						Mz[] outEdges = AP.X(a, originalSources);

						TD treeList = new Tf();

						hiddenGraph.w();
						for (int i = 0; i < originalSources.Length; i++)
						{

							My s = originalSources[i];
							Mz eGroup = outEdges[i];
							s.R();

							// Only sources with more than two out-edges are collapsed into a
							// placeholder. Smaller sources stay in the combined tree as they are.
							if (s.X > 2)
							{

								// remove edge group
								PD.N(a, eGroup.O());

								// The current position is kept so that the placeholder starts
								// where the source node was.
								TU bB = a.nY();

								// layout single tree
								componentAlgorithm.vj(a);

								// The bounds start out empty. When nothing is collected, the size
								// comes out negative.
								double minx = double.MaxValue, miny = double.MaxValue;
								double maxx = double.MinValue, maxy = double.MinValue;

								// find out bounding box of former sub graph
								Mr it = s.D();
								it.s();
								while (it.o)
								{
									PO p = a.nI(it.A);
									minx = System.Math.Min(minx, p.Q);
									miny = System.Math.Min(miny, p.A);
									maxx = System.Math.Max(maxx, p.Q + p.n);
									maxy = System.Math.Max(maxy, p.A + p.v);
									it.s();
								}

								// find out bounding box of former edge group
								Mw it2 = eGroup.O();
								while (it2.o)
								{
									jH h = a.np(it2.j);
									for (int j = 0; j < h.vh(); j++)
									{
										NE p = h.vT(j);
										minx = System.Math.Min(minx, p.t);
										miny = System.Math.Min(miny, p.o);
										maxx = System.Math.Max(maxx, p.t);
										maxy = System.Math.Max(maxy, p.o);
									}
									it2.s();
								}

								// create new node
								Mi m = a.u();
								dummyNodes.Add(m);

								// configure new node
								PO pb = a.nI(m);
								// The placeholder takes the size of the subtree's bounding box, so
								// the combined layout leaves room for it.
								pb.p(maxx - minx, maxy - miny);
								pb.I(bB.t, bB.L);

								// create new edge in hidden tree
								MU e = a.t(s.R(), m);
								hiddenGraph.vW(s);
								hiddenGraph.w();

								Lib hi = new Lib();
								hi.dummyEdge = e;
								hi.dummyNode = m;
								hi.bounds = new MM.Ai(minx, miny, maxx - minx, maxy - miny);
								hi.bke = s;
								hi.A = outEdges[i];
								treeList.Add(hi);
							}
						}
						// Everything is unhidden before the subtree nodes are shown again, so the
						// combined layout sees the sources and their placeholders.
						hiddenGraph.G();

						// unhide the nodes of the subtrees
						for (int i = 0; i < treeList.X; i++)
						{
							Lib hl = ((Lib) treeList.s(i));
							Mr it = hl.bke.D();
							it.s();
							while (it.o)
							{
								hiddenGraph.vW(it.A);
								it.s();
							}
						}

						// layout tree with dummy nodes
						MO objectMetricKey = new DummyNodeProvider(dummyNodes);
						S(a, objectMetricKey);

						// The nodes are unhidden again so the subtrees can be placed back into the
						// full graph.
						hiddenGraph.G();

						int nDescOrder = 0, nAsceOrder = 0;
						for (int i = 0; i < treeList.X; i++)
						{

							Lib hl = (Lib) treeList.s(i);
							NE rEdgeMidPoints = a.np(hl.dummyEdge).M;
							jH h = a.np(hl.dummyEdge);

							bool bDescX;
							if (h.vh() > 0)
							{
								// use first edge for direction detection
								NE fc = a.NH(hl.dummyEdge);
								NE pEdge = h.vT(0);
								// The first segment of the placeholder edge decides whether the
								// tree grows mainly along x or along y.
								bDescX = System.Math.Abs(fc.t - pEdge.t) > System.Math.Abs(fc.o - pEdge.o);
							}
							else
							{
								// use size of subtree for direction detection
								NE pStart = a.NH(hl.dummyEdge);
								NE pEnd = a.NO(hl.dummyEdge);
								bDescX = System.Math.Abs(pStart.t - pEnd.t) > System.Math.Abs(pStart.o - pEnd.o);
							}

							PO pos = a.nI(hl.dummyNode);
							double minx = hl.bounds.a;
							double miny = hl.bounds.t;

							double roptx = pos.Q + pos.n / 2;
							double ropty = pos.A + pos.v / 2;

							Mr it = hl.bke.D();

							a.nI(it.A);

							// set new positions for subtree
							NE sp = a.NO(hl.dummyEdge);
							NE tp = a.NH(hl.dummyEdge);
							// The placeholder edge is removed only after both of its end points
							// have been read, because those points decide how the subtree is
							// flipped.
							a.vn(hl.dummyEdge);
													
							bool dx = sp.t < tp.t;
							bool dy = sp.o < tp.o;

							// Each subtree adds its node count with a minus sign when it was
							// flipped along that axis, so a negative total means more nodes sit in
							// flipped subtrees than in unflipped ones.
							nDescOrder += dx ? -hl.bke.X : hl.bke.X;
							nAsceOrder += dy ? -hl.bke.X : hl.bke.X;

							it.s();
							while (it.o)
							{
								PO po = a.nI(it.A);
								double xx = po.Q + po.n / 2, yy = po.A + po.v / 2;
								// The subtree is moved so the corner of its saved bounding box
								// lands on the centre of the placeholder, and mirrored about that
								// centre when the placeholder edge points towards lower
								// coordinates. Example: with minx 10, roptx 100 and a centre at
								// 40, the result is 130, or 70 when flipped.
								xx = dx ? roptx - (xx - minx) : roptx + (xx - minx);
								yy = dy ? ropty - (yy - miny) : ropty + (yy - miny);
								po.I(xx - po.n / 2, yy - po.v / 2);
								it.s();
							}


							// set bendpoints of edges for subtree
							TD cps = new Tf(6);
							Mw fromTree = hl.A.O();

							while (fromTree.o)
							{

								// copy bendpoint list
								cps.Clear();
								jH mp = a.np(fromTree.j);
								cps.Clear();
								for (int j = 0; j < mp.vh(); j++)
								{
									NE p = mp.vT(j);
									double xx = p.t, yy = p.o;

									xx = dx ? roptx - (xx - minx) : roptx + (xx - minx);
									yy = dy ? ropty - (yy - miny) : ropty + (yy - miny);
									cps.Add(new NE(xx, yy));
								}

								// clear bendpoint list
								mp.vK();
								{
									// copy back bendpoint list
									for (int j = 0; j < cps.X; j++)
									{
										NE pp = ((NE) cps.s(j));
										mp.Z(pp.t, pp.o);
									}
								}
								if (fromTree.j.b == hl.bke.R())
								{
									// correct path of edges leaving the root

									// correct start location point
									NE pf = mp.U;
									// Port offsets are relative to the node centre, so flipping
									// the subtree also means negating the offset on each flipped
									// axis.
									mp.U = new NE(dx ? -pf.t : pf.t, dy ? -pf.o : pf.o);

									// correct mid points
									mp.M = rEdgeMidPoints;

									// find out edge directions
									NE p1s = a.NH(fromTree.j);
									NE p1e = mp.vh() > 0 ? mp.vT(0) : a.NO(fromTree.j);

									// correct path layout
									Mc cp1 = a.Nl(fromTree.j);
									// A single bend gives the edge an orthogonal elbow. It is
									// placed so the first segment runs along the main direction of
									// the placeholder edge.
									if (bDescX)
										cp1.H(new NE(p1e.t, p1s.o));
									else
										cp1.H(new NE(p1s.t, p1e.o));
									a.E(fromTree.j, cp1);
								}
								else
								{
									// correct normal bendpoints of edge
									NE pf = mp.M;
									mp.M = new NE(dx ? -pf.t : pf.t, dy ? -pf.o : pf.o);
								}
								fromTree.s();
							}

							// delete node
							a.nZ(hl.dummyNode);
						}

						// The whole drawing is mirrored about the origin along each axis whose
						// weighted count is negative. This restores the direction in which most
						// nodes were originally drawn.
						if (A)
						{
							if (nDescOrder < 0 || nAsceOrder < 0)
							{
								// mirror nodes
								Mr nodes = a.Rs();
								while (nodes.o)
								{
									Mi n = nodes.A;
									PO pos = a.nI(n);

									if (nDescOrder < 0)
									{
										pos.I(-pos.Q - pos.n, pos.A);
									}
									if (nAsceOrder < 0)
									{
										pos.I(pos.Q, -pos.A - pos.v);
									}

									Mw edges = n.og();
									while (edges.o)
									{

										// mirror edge end points
										MU cedge = edges.j;
										jH cla = a.np(cedge);
										NE pw = cla.M;
										cla.M = new NE(nDescOrder < 0 ? -pw.t : pw.t, nAsceOrder < 0 ? -pw.o : pw.o);
										pw = cla.U;
										cla.U = new NE(nDescOrder < 0 ? -pw.t : pw.t, nAsceOrder < 0 ? -pw.o : pw.o);

										// mirror bendpoints
										Mc cl = a.Nl(cedge);
										Mb item = cl.k;
										while (item != null)
										{
											NE pp = (NE) item.Y;
											item.Y = new NE(nDescOrder < 0 ? -pp.t : pp.t, nAsceOrder < 0 ? -pp.o : pp.o);
											item = item.D();
										}

										a.E(cedge, cl);
										edges.s();
									}
									nodes.s();
								}
							}
						}
						treeList.Clear();
					}
				}
			}
		}
		
		/// <summary> Marks the dummy nodes and calls the tree layout algorithm.
		/// The marking is removed afterwards.
		/// </summary>
		protected virtual void S(Ty a, MO b)
		{
			PE af = this.Y;
			// The marking is attached to the graph under key t only for the length of this call,
			// and it is removed afterwards.
			a.B(t, b);
			af.vj(a);
			a.vE(t);
		}

		/// <summary>The tree layout algorithm used for the layout of the tree with the dummy nodes.</summary>
		virtual public PE Y
		{
			get { return singleTreeAlgorithm; }
			set { singleTreeAlgorithm = value; }
		}
		
		/// <summary>The layout algorithm used for the initial layout of a component.</summary>
		virtual public PE h
		{
			get { return componentAlgorithm; }
			set { componentAlgorithm = value; }
		}
		
		/// <summary>Whether the whole layout is mirrored when most subtrees had to be flipped.</summary>
		virtual public bool A
		{
			get { return mirrorWhenFlipped; }
			set { mirrorWhenFlipped = value; }
		}
		private bool mirrorWhenFlipped = false;

		/// <summary>Algorithm used for single-source tree layout</summary>
		private PE singleTreeAlgorithm;
		
		/// <summary>Algorithm used for initial layout of component</summary>
		private PE componentAlgorithm;
		
		internal sealed partial class Lib
		{
			public Mi dummyNode;
			public MU dummyEdge;
			public MM bounds;
				
			public Lib()
			{
			}
		}
		/// <summary>
		/// This lets the tree algorithm ask whether a node is a placeholder. Only that boolean
		/// query is supported, and the other lookups throw.
		/// </summary>
		internal sealed class DummyNodeProvider : MO
		{
			public System.Object k(System.Object nodeIt)
			{
				throw new System.NotSupportedException("Objects not supported!");
			}
			public bool l(System.Object nodeIt)
			{
				return dummyNodes.Contains(nodeIt);
			}
			public double A(System.Object node)
			{
				throw new System.NotSupportedException("doubles not supported!");
			}
			public int T(System.Object node)
			{
				throw new System.NotSupportedException("ints not supported!");
			}
			internal DummyNodeProvider(Pc dummyNodes)
			{
				this.dummyNodes = dummyNodes;
			}

			private Pc dummyNodes;
		}
	}
}
