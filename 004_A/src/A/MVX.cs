using System;

namespace A
{
	public class MVX : BPL
	{
		private KR subordinateLayouter;
		private KR alternativeLayouter;
		private bool extremalBusLayout = false;

		/// <summary>
		/// Sets the layouter that will be used to layout the non-tree components.
		/// </summary>
		/// <param name="layouter">The layouter that will be used to layout the nontree parts of the graph.</param>
		public MVX(KR layouter)
		{
			alternativeLayouter = layouter;
		}

		/// <summary>
		/// Key used to store a <code>DataProvider</code> used to determine the
		/// dummy nodes.
		/// </summary>
		public static readonly System.Object QA = "y.layout.tree.TreeComponentLayouter.DUMMY_NODE_DPKEY";

		/// <summary>
		/// Checks whether this instance is able to handle the given graph, i.e.
		/// whether both layouters are set.
		/// </summary>
		/// <param name="graph">
		/// the graph to check
		/// </param>
		/// <returns>
		/// true: if this algorithm can handle the graph, false otherwise.
		/// </returns>
		public virtual bool XK(WAL graph)
		{
			return alternativeLayouter != null && subordinateLayouter != null;
		}


		/// <summary>
		/// Performs the actual layout.
		/// </summary>
		/// <param name="graph">the graph to be layouted.</param>
		public virtual void LK(WAL graph)
		{
			WU[] subtrees = GU.M(graph);
			// A single tree covering every node leaves nothing to collapse, so the whole graph
			// goes straight to the alternative layouter, wrapped in AIL unless BG.H accepts the
			// graph.
			if (subtrees.Length == 1 && subtrees[0].Count == graph.WM)
			{
				if (BG.H(graph))
				{
					alternativeLayouter.LK(graph);
				}
				else
				{
					(new AIL(alternativeLayouter)).LK(graph);
				}
				return;
			}

			// When BG.Q holds, the graph is laid out directly and no tree part is replaced.
			if (BG.Q(graph))
			{
				alternativeLayouter.LK(graph);
				return;
			}

			OG np1 = graph.HM();
			while (np1.F)
			{
				graph.GL(np1.JL);
				np1.U();
			}

			// The subtrees are computed again with every edge from HM removed, and the same
			// single-tree shortcut is then checked on that reduced graph.
			WU[] recomputedSubtrees = GU.M(graph);

			OG np2 = graph.HM();
			while (np2.F)
			{
				graph.GL(np2.JL);
				np2.U();
			}

			// Only the recomputed set is tested here; the loop below still works on the first set,
			// subtrees.
			if (recomputedSubtrees.Length == 1 && recomputedSubtrees[0].Count == graph.WM)
			{
				if (BG.H(graph))
				{
					alternativeLayouter.LK(graph);
				}
				else
				{
					(new AIL(alternativeLayouter)).LK(graph);
				}
				return;
			}

			//	hide all the subtree nodes
			WTX gUL = new WTX(graph);
			PJX subtreeHiddenNodes = new JZX();
			AG[] subtreeNodeSet = GU.L(graph, subtrees);


			//	collect the bounding boxes of the subtree parts
			JG subtreeInfo = new XFL();

			gUL.P();
			for (int p = 0; p < subtrees.Length; p++)
			{
				WU subtree = subtrees[p];
				AG nodeSet = subtreeNodeSet[p];

				// RM is also called below for the dummy edge's source, so that node stays in the
				// diagram as the attachment point.
				subtree.RM();

				// Parts of one or two nodes are never replaced and keep their positions from the
				// main layout.
				if (subtree.Count > 2)
				{
					//	hide cross-over edges
					WTX.LL(graph, nodeSet.BM());

					//	track original border
					EV original = graph.CX();
					//	layout
					alternativeLayouter.LK(graph);

					//	find bounding box of all subtree parts
					double minX = double.MaxValue;
					double minY = double.MaxValue;
					double maxX = double.MinValue;
					double maxY = double.MinValue;

					UG nit2 = subtree.UM();
					// The first node from UM is skipped, so the box covers the tree nodes after it
					// plus the bends of the part's edges.
					nit2.U();
					while (nit2.F)
					{
						WOL np = graph.QX(nit2.AL);
						minX = Math.Min(minX, np.Z);
						minY = Math.Min(minY, np.P);
						maxX = Math.Max(maxX, np.Z + np.O);
						maxY = Math.Max(maxY, np.P + np.K);
						nit2.U();
					}

					OG nit = nodeSet.BM();
					while (nit.F)
					{
						GAL mylist = graph.IX(nit.JL);
						for (int i = 0; i < mylist.J(); i++)
						{
							DH bend = mylist.Z(i);
							minX = Math.Min(minX, bend.W);
							minY = Math.Min(minY, bend.L);
							maxX = Math.Max(maxX, bend.W);
							maxY = Math.Max(maxY, bend.L);
						}
						nit.U();
					}

					nit2 = subtree.UM();
					nit2.U();
					YF nnn = graph.IL();
					subtreeHiddenNodes.H(nnn);
					WOL newinfo = graph.QX(nnn);
					// The placeholder takes the part's box size, so the main layout reserves
					// exactly that much room.
					newinfo.Q(maxX - minX, maxY - minY);
					newinfo.T(original.W, original.L);
					WG nectnn = graph.HL(subtree.RM(), nnn);
					gUL.S(subtree);
					// Hiding the subtree takes its nodes out of later passes; P marks a new level,
					// so the next part is laid out without this one.
					gUL.P();

					//	collect layout information
					SubtreeLayoutInfo si = new SubtreeLayoutInfo();
					si.DummyEdge = nectnn;
					si.DummyNode = nnn;
					si.Bounds = new XV.MV(minX, minY, maxX - minX, maxY - minY);
					si.Subtree = subtree;
					si.NodeSet = subtreeNodeSet[p];
					subtreeInfo.H(si);
				}
			}

			//	next step: reinsert edges to tree nodes
			gUL.I();

			for (int i = 0; i < subtreeInfo.Count; i++)
			{
				SubtreeLayoutInfo si = (SubtreeLayoutInfo)subtreeInfo.EM(i);
				UG nit2 = si.Subtree.UM();

				nit2.U();
				while (nit2.F)
				{
					gUL.S(nit2.AL);
					nit2.U();
				}
			}

			KG selectionProvider = new HiddenNodeSelection(subtreeHiddenNodes);
			// The hidden-node selection is published under QA while the tree layouter runs, so the
			// placeholders can be told apart.
			AKL(graph, selectionProvider);

			gUL.I();


			//	now that the nodes are placed, restore all bent or
			// spanning tree edges and move them into place.

			// remember shift needed for bus emulation, if any
			int xShiftCount = 0;
			int yShiftCount = 0;

			for (int i = 0; i < subtreeInfo.Count; i++)
			{
				SubtreeLayoutInfo si = (SubtreeLayoutInfo)subtreeInfo.EM(i);

				DH oldCenter = graph.IX(si.DummyEdge).T;

				bool changedxy;
				GAL mylist = graph.IX(si.DummyEdge);
				if (mylist.J() > 0)
				{
					DH n1 = graph.DE(si.DummyEdge);
					DH n2 = mylist.Z(0);
					// The dummy edge leaves mainly horizontally when its x span is larger than its
					// y span; this picks which bend coordinate the reattached edge takes.
					changedxy = (System.Math.Abs(n1.W - n2.W) > System.Math.Abs(n1.L - n2.L));
				}
				else
				{
					DH nmn = graph.DE(si.DummyEdge);
					DH mnm = graph.GE(si.DummyEdge);
					changedxy = (System.Math.Abs(nmn.W - mnm.W) > System.Math.Abs(nmn.L - mnm.L));
				}

				WOL cnp = graph.QX(si.DummyNode);
				double oldcenterx = si.Bounds.ZL;
				double oldcentery = si.Bounds.PL;
				double ccsCenterX = cnp.Z + cnp.O / 2;
				double ccsCenterY = cnp.P + cnp.K / 2;

				UG nTree = si.Subtree.UM();
				WOL po = graph.QX(nTree.AL);

				// A placeholder placed left of (or above) its attachment node means the part must
				// be mirrored on that axis.
				bool reverse = ((graph.GE(si.DummyEdge).W) < (graph.DE(si.DummyEdge).W));

				bool reverse2 = ((graph.GE(si.DummyEdge).L) < (graph.DE(si.DummyEdge).L));

				graph.CL(si.DummyEdge);

				// Each part adds its node count, signed by its mirroring, so mirrored parts
				// outweighing the others give a negative total.
				xShiftCount += (reverse ? (-si.Subtree.Count) : si.Subtree.Count);
				yShiftCount += (reverse2 ? (-si.Subtree.Count) : si.Subtree.Count);

				nTree.U();

				//	shift spanning tree nodes
				while (nTree.F)
				{
					po = graph.QX(nTree.AL);
					double x = po.Z + po.O / 2;
					double y = po.P + po.K / 2;
					if (reverse)
					{
						// Mirroring reflects the offset from the old box centre around the
						// placeholder centre; e.g. a node 10 right of the old centre ends 10 left
						// of the new one.
						x = ccsCenterX - (x - oldcenterx);
					}
					else
					{
						x = ccsCenterX + (x - oldcenterx);
					}
					if (reverse2)
					{
						y = ccsCenterY - (y - oldcentery);
					}
					else
					{
						y = ccsCenterY + (y - oldcentery);
					}
					po.T(x - po.O / 2, y - (po.K / 2));
					nTree.U();
				}

				JG mylist2 = new XFL(6);

				OG nTree2 = (si.NodeSet).BM();
				while (nTree2.F)
				{
					//	clear buffer
					mylist2.Clear();
					//	get non-tree edge list
					mylist = graph.IX(nTree2.JL);

					//	get rid of old list items
					mylist2.Clear();

					//	transform all list points
					for (int i2 = 0; i2 < mylist.J(); i2++)
					{
						DH p = (DH)mylist.Z(i2);
						double newx = p.W;
						double newy = p.L;
						if (reverse)
						{
							newx = ccsCenterX - (newx - oldcenterx);
						}
						else
						{
							newx = ccsCenterX + (newx - oldcenterx);
						}
						if (reverse2)
						{
							newy = ccsCenterY - (newy - oldcentery);
						}
						else
						{
							newy = ccsCenterY + (newy - oldcentery);
						}
						mylist2.H(new DH(newx, newy));
					}

					//	clear non-tree edge list
					mylist.K();

					//	write all points back
					for (int i2 = 0; i2 < mylist2.Count; i2++)
					{
						DH p = (DH)mylist2.EM(i2);
						mylist.O(p.W, p.L);
					}

					//	handle relocated edges
					if (nTree2.JL.F == si.Subtree.RM())
					{
						// first source port
						DH p = mylist.Q;

						// Port offsets are relative to the node, so mirroring just negates them on
						// each reversed axis.
						mylist.Q = new DH((reverse ? -p.W : p.W), (reverse2 ? -p.L : p.L));

						// then target port
						mylist.T = oldCenter;

						DH bor_source;
						DH bor_target;
						if (mylist.J() > 0)
						{
							bor_source = graph.DE(nTree2.JL);
							bor_target = (mylist.J() > 0 ? mylist.Z(0) : graph.GE(nTree2.JL));
						}
						else
						{
							bor_source = graph.DE(nTree2.JL);
							bor_target = graph.GE(nTree2.JL);
						}

						EG np = graph.OE(nTree2.JL);

						// One bend at the corner of the source point and the first bend or target
						// turns the reattached edge at a right angle.
						if (changedxy)
						{
							np.K(new DH(bor_target.W, bor_source.L));
						}
						else
						{
							np.K(new DH(bor_source.W, bor_target.L));
						}

						graph.IE(nTree2.JL, np);
					}
					else
					{
						DH sc = mylist.T;
						mylist.T = new DH((reverse ? -sc.W : sc.W), (reverse2 ? -sc.L : sc.L));
					}

					nTree2.U();
				}
				graph.VL(si.DummyNode);
			}

			// If mirrored parts dominate an axis, the whole diagram is flipped on that axis so the
			// bus runs in the positive direction.
			if (KKL)
			{
				if (xShiftCount < 0 || yShiftCount < 0)
				{
					UG iit = graph.IM();

					while (iit.F)
					{
						YF u = iit.AL;
						WOL uinfo = graph.QX(u);

						if (xShiftCount < 0)
						{
							// Flipping x maps a node's left edge to minus its right edge, so the
							// node keeps its width.
							uinfo.T(-uinfo.Z - uinfo.O, uinfo.P);
						}

						if (yShiftCount < 0)
						{
							uinfo.T(uinfo.Z, -uinfo.P - uinfo.K);
						}


						OG nit = u.SL();

						while (nit.F)
						{
							WG nectnn = nit.JL;
							GAL mylist = graph.IX(nectnn);

							DH p = mylist.T;
							mylist.T = new DH(xShiftCount < 0 ? -p.W : p.W,
								yShiftCount < 0 ? -p.L : p.L);

							p = mylist.Q;
							mylist.Q = new DH(xShiftCount < 0 ? -p.W : p.W,
								yShiftCount < 0 ? -p.L : p.L);

							EG mylist2 = graph.OE(nectnn);
							// Bend points are flipped too, and the list is written back with IE.
							for (EF mit = mylist2.ZL; mit != null; mit = mit.J())
							{
								DH np = (DH)mit.P;
								mit.P = new DH(xShiftCount < 0 ? -np.W : np.W, yShiftCount < 0 ? -np.L : np.L);
							}
							graph.IE(nectnn, mylist2);

							nit.U();
						}
						iit.U();
					}
				}
			}

			// The per-call records are dropped so the next call starts empty.
			subtreeInfo.Clear();
		}

		protected virtual void AKL(WAL graph, KG selectionProvider)
		{
			KR inner = AT;
			graph.JX(QA, selectionProvider);
			inner.LK(graph);
			graph.ZX(QA);
		}


		/// <summary>
		/// TreeLayouter used to layout the nodes within the tree parts of a graph.
		/// </summary>
		public virtual KR AT
		{
			set
			{
				subordinateLayouter = value;
			}

			get
			{
				return subordinateLayouter;
			}

		}


		/// <summary>
		/// Layouter used to layout non-tree-parts of a graph.
		/// </summary>
		public virtual KR OKL
		{
			set
			{
				alternativeLayouter = value;
			}

			get
			{
				return alternativeLayouter;
			}

		}

		/// <summary>
		/// Whether or not to apply the bus layout emulation algorithm for maximum /
		/// non-maximum tree sets.
		/// </summary>
		public virtual bool KKL
		{
			set
			{
				extremalBusLayout = value;
			}

			get
			{
				return extremalBusLayout;
			}
		}




		/// <summary>
		/// Used to store intermediate results from hiding/unhiding edges and
		/// relocating bends and nodes.
		/// </summary>
		internal sealed class SubtreeLayoutInfo
		{
			public YF DummyNode;
			public WG DummyEdge;
			public XV Bounds;
			public WU Subtree;
			public AG NodeSet;
		}

		/// <summary>
		/// Only membership queries are supported; the other lookups always throw.
		/// </summary>
		internal sealed class HiddenNodeSelection : KG
		{
			internal HiddenNodeSelection(PJX nodes) { hiddenNodes = nodes; }
			private PJX hiddenNodes;
			public object I(object item) { throw new System.NotSupportedException("Objects not supported!"); }
			public bool H(object item) { return hiddenNodes.Contains(item); }
			public double V(object item) { throw new System.NotSupportedException("doubles not supported!"); }
			public int S(object item) { throw new System.NotSupportedException("ints not supported!"); }
		}
	}
}
