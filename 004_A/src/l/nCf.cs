/*
 * Prepares a planarization for edge routing: it gives each edge a shape label and a cost, hands
 * both to a niD router, and then calls shapes.G from a chosen start edge. The setters store the
 * helper-edge kinds, the path, excluded, marked and fixed edge maps, and the turned nodes; sT
 * reads them, so they have to be in place before it runs. During sT an nCn listener is attached to
 * the planarization, so that splits and merges of edges carry crossing flags, costs, and path and
 * exclusion flags over to the new edges. The listener is detached again before the temporary maps
 * are released.
 */
using System;
using System.Text;
using l;
using zaldaNia.jalsaTro.Algorithms;

namespace l
{
	/// <summary>
	/// Assigns shape labels and costs to the edges of a planarization
	/// and lets a <see cref="niD"/> route the edges afterwards.
	/// </summary>
	internal sealed class nCf : KQ
	{
		// fields
		protected pn graph;

		/// <summary>
		/// Supplies the planarization, the partner edge through QO and the shape labels; b0 also
		/// derives graph from it.
		/// </summary>
		protected nsC shapes;

		/// <summary>
		/// An edge that is neither on a path nor a helper costs 5 instead of 1 when it or its QO
		/// partner is in this map.
		/// </summary>
		protected DD fixedEdges;

		/// <summary>
		/// Passed unchanged to the router.
		/// </summary>
		protected bool flag;

		/// <summary>
		/// a(edge) gives the helper kind (1 or 2, 0 for none); u(node) and a(node) give the edge
		/// each fan of the first and second kind starts from.
		/// </summary>
		private nMK helperTypes;

		/// <summary>
		/// Also handed to the nCn listener, which keeps it current when edges are split or merged.
		/// </summary>
		private Ds pathEdges;

		/// <summary>
		/// Edges in this map cannot serve as the start edge; the listener also keeps this map
		/// current.
		/// </summary>
		private Ds excludedEdges;

		/// <summary>
		/// When no edge of a fan lies on a path, the marked edges decide where the middle of the
		/// fan is.
		/// </summary>
		private Ds markedEdges;

		/// <summary>
		/// Fans around these nodes get the short labels "&lt;^", "&gt;^", "&gt;_" and "&lt;_".
		/// </summary>
		private DC turnedNodes;

		/// <summary>
		/// Passed to shapes.G after routing.
		/// </summary>
		private nsy mode;

		/// <summary>
		/// Copied from the router's b1 during sT.
		/// </summary>
		private int result;

		internal Ds L;

		/// <summary>
		/// Given to the router through its Ky view.
		/// </summary>
		protected nsR strategy;

		// constructors

		public nCf()
		{
			// These defaults stay unless the a(nsy) and a(nsR) setters replace them.
			mode = nsy.H;
			L = null;
			strategy = new nsj();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void a(nsy value)
		{
			mode = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void b0(nsC value)
		{
			shapes = value;
			// The graph of value must be a pn, or the cast throws.
			graph = (pn)value.p();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void a(nMK value)
		{
			helperTypes = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void d(Ds value)
		{
			pathEdges = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void a(DC value)
		{
			turnedNodes = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int b1()
		{
			// Zero until sT has run.
			return result;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void a(DD value)
		{
			fixedEdges = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void e(Ds value)
		{
			excludedEdges = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void c(Ds value)
		{
			markedEdges = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void a(bool value)
		{
			flag = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public nsR a()
		{
			return strategy;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void a(nsR value)
		{
			strategy = value;
		}

		public void sT()
		{
			// Both maps come from the graph and are returned to it with nr at the end of sT.
			Ds crossable = graph.EM();
			Ds costs = graph.EM();

			niK planarization = (niK)shapes.o();

			// keep the edge maps up to date while the planarization changes
			nOC listener = new nCn(planarization, pathEdges, excludedEdges, crossable, costs);
			// Registered before labeling and routing, because the router may split or merge edges
			// while these maps are in use.
			planarization.b(listener);

			// Labels are written first, then costs; the crossing flags from LabelEdges go to the
			// router below.
			LabelEdges(crossable);
			AssignCosts(costs);

			nCX labeling = new nCX();
			labeling.a(shapes);
			labeling.a(helperTypes);
			// nodeFlags is shared by the labeling object and the router and is handed back with nk
			// at the end.
			DC nodeFlags = graph.EX();
			labeling.a(nodeFlags);

			niD router = new niD();
			router.b0(shapes);
			router.a((DD)costs);
			router.a(nodeFlags);
			router.b(crossable);
			router.a(flag);
			((Ky)router).a(strategy);
			// Receives the router's output; it is passed to shapes.G and then released.
			Ds routed = graph.EM();
			router.a(routed);
			router.sT();

			// find the first free helper edge with shape "^"
			Dp start = graph.n;
			// start keeps graph.n if no edge passes the test; otherwise the first qualifying edge
			// in graph.EC order is used.
			Di edges = graph.EC();
			while (edges.r)
			{
				Dp edge = edges.T;
				string shape = shapes.Qa(edge);
				if (IsFreeHelper(edge)
					&& shape != null
					&& npB.AOS.q<string, string>(shape, "^", 780, '͂'))
				{
					start = edge;
					break;
				}
				edges.e();
			}

			shapes.G(routed, start, mode);

			// cleanup
			shapes.QA();
			// Read between QA and QX, after routing has finished.
			result = router.b1();
			shapes.QX();

			// The listener is removed before the maps are released, so later changes to the
			// planarization no longer write into them.
			planarization.a(listener);
			((zaldaNia.jalsaTro.Algorithms.Graph)graph).nr(routed);
			((zaldaNia.jalsaTro.Algorithms.Graph)graph).nr(costs);
			((zaldaNia.jalsaTro.Algorithms.Graph)graph).nr(crossable);
			((zaldaNia.jalsaTro.Algorithms.Graph)graph).nk(nodeFlags);
		}

		/// <summary>
		/// Is <code>edge</code> a helper edge that is not excluded?
		/// </summary>
		private bool IsFreeHelper(Dp edge)
		{
			// An edge qualifies only if it is absent from excludedEdges and its helper kind is
			// nonzero.
			return !excludedEdges.K(edge) && helperTypes.a(edge) != 0;
		}

		/// <summary>
		/// Is <code>edge</code> a helper edge of the first kind?
		/// </summary>
		private bool IsFirstKind(Dp edge)
		{
			return helperTypes.a(edge) == 1;
		}

		/// <summary>
		/// Is <code>edge</code> a helper edge of the second kind?
		/// </summary>
		private bool IsSecondKind(Dp edge)
		{
			return helperTypes.a(edge) == 2;
		}

		/// <summary>
		/// Is <code>edge</code> a helper edge of either kind?
		/// </summary>
		private bool IsHelper(Dp edge)
		{
			return helperTypes.a(edge) == 1 || helperTypes.a(edge) == 2;
		}

		/// <summary>
		/// Is <code>edge</code> or its reversed edge a path edge?
		/// </summary>
		private bool IsOnPath(Dp edge)
		{
			// Both directions count, so a path flag on either the edge or its QO partner is
			// enough.
			Dp reversedEdge = shapes.QO(edge);

			return pathEdges.K(edge) || pathEdges.K(reversedEdge);
		}

		/// <summary>
		/// Is <code>edge</code> or its reversed edge marked?
		/// </summary>
		private bool IsMarked(Dp edge)
		{
			Dp reversedEdge = shapes.QO(edge);

			return markedEdges.K(edge) || markedEdges.K(reversedEdge);
		}

		/// <summary>
		/// Assigns a cost to each edge of the graph.
		/// </summary>
		/// <param name="costs"> the map that receives the costs. (output)
		/// </param>
		private void AssignCosts(Ds costs)
		{
			Di edges = graph.EC();
			while (edges.r)
			{
				Dp currentEdge = edges.T;

				// The first matching case wins: path 700, then helper 500, then fixed 5, else 1. A
				// helper edge that is also on a path therefore costs 700.
				if (IsOnPath(currentEdge))
				{
					costs.g(currentEdge, 700);
				}
				else if (IsHelper(currentEdge))
				{
					costs.g(currentEdge, 500);
				}
				else if (fixedEdges.K(currentEdge) || fixedEdges.K(shapes.QO(currentEdge)))
				{
					costs.g(currentEdge, 5);
				}
				else
				{
					costs.g(currentEdge, 1);
				}

				edges.e();
			}
		}

		/// <summary>
		/// Assigns a shape label to each edge and marks the edges that may be crossed.
		/// </summary>
		/// <param name="crossable"> the map that receives the crossing flags. (output)
		/// </param>
		private void LabelEdges(Ds crossable)
		{
			// Both arrays are indexed by edge.E, so every E must be below graph.P. reverseShape
			// collects the label an edge receives as the QO partner of a labeled edge.
			string[] shape = new string[((zaldaNia.jalsaTro.Algorithms.Graph)graph).P];
			string[] reverseShape = new string[((zaldaNia.jalsaTro.Algorithms.Graph)graph).P];

			// label the helper edges around each original node
			DM nodes = graph.Eu();
			while (nodes.r)
			{
				DH node = nodes.c;
				// Only nodes for which QM is false are handled here; nodes with QM true are
				// handled in the crossing pass below.
				if (!shapes.QM(node))
				{
					Dp first = helperTypes.u(node);
					if (first != null)
					{
						int middle = -1;
						DB marked = new DB();
						int count = 0;
						// Walks all around.V edges starting at the first-kind edge. count holds
						// the last index where a first-kind edge was seen, and middle the last
						// such index that lies on a path.
						Di around = node.N(first);
						for (int index = 0; index < around.V; index++)
						{
							Dp edge = around.T;
							if (IsFirstKind(edge))
							{
								count = index;
								if (IsOnPath(edge))
								{
									middle = index;
								}
								if (IsMarked(edge))
								{
									marked.Add(index);
								}
							}
							around.nH();
						}
						// count becomes one past that last index: with first-kind edges at 0, 1
						// and 2 among five edges, count is 3. If none is seen, count is 1 and only
						// the starting edge is labeled.
						count++;

						// Without a path edge, the middle is the marked position at list index
						// (n-1)/2, so marked positions 1, 3, 4 give 3. With no marked edges
						// either, the middle is count/2, so a count of 3 gives 1.
						if (middle < 0)
						{
							if (marked.get_Count() > 0)
							{
								int markedMiddle = (marked.get_Count() - 1) / 2;
								middle = DT.k((IConvertible)marked.M(markedMiddle));
							}
							else
							{
								middle = count / 2;
							}
						}

						around = node.N(first);
						// Edges before the middle get a "<" label and edges after it a ">" label,
						// and both may be crossed. The middle edge keeps a straight label and may
						// not be crossed. Edges inside the fan that are not of the first kind get
						// the "+" variants.
						for (int index = 0; index < count; index++)
						{
							Dp edge = around.T;
							string label;
							if (index < middle)
							{
								if (turnedNodes.K(node))
								{
									label = "<^";
								}
								else if (IsFirstKind(edge))
								{
									label = "^<^";
								}
								else
								{
									label = "^<+";
								}
								crossable.Q(edge, true);
							}
							else if (index == middle)
							{
								// For a turned node with an even count, the middle edge is labeled
								// and flagged like the edges before it.
								if (turnedNodes.K(node) && count % 2 != 1)
								{
									label = "<^";
									crossable.Q(edge, true);
								}
								else
								{
									label = IsFirstKind(edge) ? "^" : "^+";
									crossable.Q(edge, false);
								}
							}
							else
							{
								if (turnedNodes.K(node))
								{
									label = ">^";
								}
								else if (IsFirstKind(edge))
								{
									label = "^>^";
								}
								else
								{
									label = "^>+";
								}
								crossable.Q(edge, true);
							}
							shape[edge.E] = label;
							// The partner's label, nsC.E of this label, is stored separately so
							// that both directions are written together later.
							reverseShape[shapes.QO(edge).E] = nsC.E(label);
							around.nH();
						}
					}

					Dp second = helperTypes.a(node);
					if (second != null)
					{
						int middle = -1;
						DB marked = new DB();
						int count = 0;
						bool several = false;
						Di around = node.N(second);
						for (int index = 0; index < around.V; index++)
						{
							Dp edge = around.T;
							if (IsSecondKind(edge))
							{
								count = index;
								if (IsOnPath(edge))
								{
									// several records that more than one second-kind edge lies on
									// a path.
									if (middle != -1)
									{
										several = true;
									}
									middle = index;
								}
								if (IsMarked(edge))
								{
									marked.Add(index);
								}
							}
							around.nH();
						}
						count++;

						// Unlike the first kind, several path edges or no path edge fall back to
						// (count-1)/2, so a count of 4 gives 1 where the first kind would pick 2.
						// Marked edges still take precedence when no edge is on a path.
						if (middle >= 0)
						{
							if (several)
							{
								middle = (count - 1) / 2;
							}
						}
						else
						{
							middle = (count - 1) / 2;
							if (marked.get_Count() > 0)
							{
								int markedMiddle = (marked.get_Count() - 1) / 2;
								middle = DT.k((IConvertible)marked.M(markedMiddle));
							}
						}

						around = node.N(second);
						// Mirrors the first-kind labeling with "_" labels and the directions
						// swapped: ">" before the middle and "<" after it.
						for (int index = 0; index < count; index++)
						{
							Dp edge = around.T;
							string label;
							if (index < middle)
							{
								if (turnedNodes.K(node))
								{
									label = ">_";
								}
								else if (IsSecondKind(edge))
								{
									label = "_>_";
								}
								else
								{
									label = "_>+";
								}
								crossable.Q(edge, true);
							}
							else if (index == middle)
							{
								if (turnedNodes.K(node) && count % 2 != 1)
								{
									label = ">_";
									crossable.Q(edge, true);
								}
								else
								{
									label = IsSecondKind(edge) ? "_" : "_+";
									crossable.Q(edge, false);
								}
							}
							else
							{
								if (turnedNodes.K(node))
								{
									label = "<_";
								}
								else if (IsSecondKind(edge))
								{
									label = "_<_";
								}
								else
								{
									label = "_<+";
								}
								crossable.Q(edge, true);
							}
							shape[edge.E] = label;
							reverseShape[shapes.QO(edge).E] = nsC.E(label);
							around.nH();
						}
					}
				}
				nodes.e();
			}

			// label the four edges at each crossing
			DM crossings = graph.Eu();
			while (crossings.r)
			{
				DH node = crossings.c;
				Dp first = helperTypes.u(node);
				if (shapes.QM(node) && first != null)
				{
					Di around = node.N(first);
					// A node with QM true and a first-kind edge must have exactly four edges
					// around it; any other count throws.
					if (around.V != 4)
					{
						throw new Exception(nUj.A<object, object, object>("Node ", node, " is not a crossing!!", '͜', '̹'));
					}

					Dp firstEdge = around.T;
					// None of the four edges at a crossing may be crossed.
					crossable.Q(firstEdge, false);
					around.nH();
					Dp secondEdge = around.T;
					crossable.Q(secondEdge, false);
					around.nH();
					Dp thirdEdge = around.T;
					crossable.Q(thirdEdge, false);
					around.nH();
					Dp fourthEdge = around.T;
					crossable.Q(fourthEdge, false);

					// If the second edge is not of the first kind, only the first and third edges
					// get "^" and "_". Otherwise the second edge's path flag decides which pair of
					// edges receives the turning labels.
					if (!IsFirstKind(secondEdge))
					{
						shape[firstEdge.E] = "^";
						shape[thirdEdge.E] = "_";
						reverseShape[shapes.QO(firstEdge).E] = nsC.E(shape[firstEdge.E]);
						reverseShape[shapes.QO(thirdEdge).E] = nsC.E(shape[thirdEdge.E]);
					}
					else
					{
						if (!IsOnPath(secondEdge))
						{
							shape[firstEdge.E] = "^";
							shape[secondEdge.E] = ">^";
							shape[thirdEdge.E] = "_";
							shape[fourthEdge.E] = "<_";
						}
						else
						{
							shape[firstEdge.E] = "<^";
							shape[secondEdge.E] = "^";
							shape[thirdEdge.E] = ">_";
							shape[fourthEdge.E] = "_";
						}
						reverseShape[shapes.QO(firstEdge).E] = nsC.E(shape[firstEdge.E]);
						reverseShape[shapes.QO(secondEdge).E] = nsC.E(shape[secondEdge.E]);
						reverseShape[shapes.QO(thirdEdge).E] = nsC.E(shape[thirdEdge.E]);
						reverseShape[shapes.QO(fourthEdge).E] = nsC.E(shape[fourthEdge.E]);
					}
				}
				crossings.e();
			}

			// write the collected shapes
			Di edges = graph.EC();
			while (edges.r)
			{
				Dp edge = edges.T;
				int index = edge.E;
				// When both a label and a partner label exist, they are joined with npH.m;
				// otherwise whichever exists is written. Edges with neither are left untouched.
				if (shape[index] != null && reverseShape[index] != null)
				{
					shapes.il(edge, npH.m<string, string>(shape[index], reverseShape[index], 871, 813));
				}
				else if (shape[index] != null)
				{
					shapes.il(edge, shape[index]);
				}
				else if (reverseShape[index] != null)
				{
					shapes.il(edge, reverseShape[index]);
				}
				edges.e();
			}

			// each shape must match the reversed shape of its reversed edge
			Di checkedEdges = graph.EC();
			while (checkedEdges.r)
			{
				Dp edge = checkedEdges.T;
				// Throws when a labeled edge's partner has no label, or when its label fails the q
				// test against nsC.E of the partner's label.
				if (shapes.Qa(edge) != null)
				{
					if (shapes.Qa(shapes.QO(edge)) == null)
					{
						throw new Exception(nUj.A<object, object, object>("Reverse shape of ", edge, " is null !", 'v', '\u0013'));
					}
					if (!npB.AOS.q<string, string>(shapes.Qa(edge), nsC.E(shapes.Qa(shapes.QO(edge))), 576, 'Ȏ'))
					{
						object[] parts = new object[6];
						parts[0] = "Reverse shape of ";
						parts[1] = edge;
						parts[2] = " shape: ";
						parts[3] = shapes.Qa(edge);
						parts[4] = " = ";
						parts[5] = shapes.Qa(shapes.QO(edge));
						throw new Exception(nfM.b(parts, 'Ϟ', 1000));
					}
				}
				checkedEdges.e();
			}

			// collapse repeated marks
			Di plainEdges = graph.EC();
			while (plainEdges.r)
			{
				Dp edge = plainEdges.T;
				string label = shapes.Qa(edge);
				if (label != null)
				{
					// Qe follows every il in this method.
					label = GetPlainEdgeLabel(label);
					shapes.il(edge, label);
					shapes.Qe(edge);
				}
				plainEdges.e();
			}

			// shorten the shapes around dummy nodes
			DM dummies = graph.Eu();
			while (dummies.r)
			{
				DH node = dummies.c;
				if (shapes.QM(node))
				{
					// Reads four consecutive edges. When all four labels show the same direction
					// under MatchesAll, each label is rewritten with DT.P(label, 1) and its
					// crossing flag is cleared.
					Di around = node.WM();
					Dp firstEdge = around.T;
					string firstLabel = shapes.Qa(firstEdge);
					around.nH();
					Dp secondEdge = around.T;
					string secondLabel = shapes.Qa(secondEdge);
					around.nH();
					Dp thirdEdge = around.T;
					string thirdLabel = shapes.Qa(thirdEdge);
					around.nH();
					Dp fourthEdge = around.T;
					string fourthLabel = shapes.Qa(fourthEdge);

					if (MatchesAll(1, firstLabel, secondLabel, thirdLabel, fourthLabel)
						|| MatchesAll(0, firstLabel, secondLabel, thirdLabel, fourthLabel))
					{
						shapes.il(firstEdge, DT.P(firstLabel, 1));
						shapes.Qe(firstEdge);
						crossable.Q(firstEdge, false);
						shapes.il(secondEdge, DT.P(secondLabel, 1));
						shapes.Qe(secondEdge);
						crossable.Q(secondEdge, false);
						shapes.il(thirdEdge, DT.P(thirdLabel, 1));
						shapes.Qe(thirdEdge);
						crossable.Q(thirdEdge, false);
						shapes.il(fourthEdge, DT.P(fourthLabel, 1));
						shapes.Qe(fourthEdge);
						crossable.Q(fourthEdge, false);
					}
				}
				dummies.e();
			}

			// simplify the shapes depending on the dummy end nodes
			Di remaining = graph.EC();
			while (remaining.r)
			{
				Dp edge = remaining.T;
				string label = shapes.Qa(edge);
				if (label != null)
				{
					// The pair of patterns depends on whether QM holds for edge.d, edge.A, both or
					// neither. Both WriteLabel calls test the same original label, so if both
					// match, the second output remains.
					if (shapes.QM(edge.d) && shapes.QM(edge.A))
					{
						WriteLabel(edge, label, "<_<", "<");
						WriteLabel(edge, label, ">_>", ">");
					}
					else if (shapes.QM(edge.d))
					{
						WriteLabel(edge, label, "<_<_", "<_");
						WriteLabel(edge, label, ">_>_", ">_");
					}
					else if (shapes.QM(edge.A))
					{
						WriteLabel(edge, label, "_<_<", "_<");
						WriteLabel(edge, label, "_>_>", "_>");
					}
					else
					{
						WriteLabel(edge, label, "_<_<_", "_<_");
						WriteLabel(edge, label, "_>_>_", "_>_");
					}
				}
				remaining.e();
			}
		}

		protected void WriteLabel(Dp edge, string s, string pattern, string outLabel)
		{
			// Only a passing q test changes the edge; otherwise its shape stays as it is.
			if (npB.AOS.q<string, string>(s, pattern, 641, 'ˏ'))
			{
				shapes.il(edge, outLabel);
				shapes.Qe(edge);
			}
		}

		private bool MatchesAll(int dirIndicator, string srcLabel, string middleLabel, string tgtLabel, string otherLabel)
		{
			// && stops at the first label that fails, and a null label always fails.
			return HasDirection(dirIndicator, srcLabel)
				&& HasDirection(dirIndicator, middleLabel)
				&& HasDirection(dirIndicator, tgtLabel)
				&& HasDirection(dirIndicator, otherLabel);
		}

		private bool HasDirection(int dirIndicator, string label)
		{
			if (label == null) return false;
			// A label with a neO.Y result below 2 cannot carry a direction.
			if (neO.Y<string>(label, 'ɉ', 594) < 2) return false;
			char firstChar = nCB.l<string>(label, 0, 'ˬ', '˾');
			char secondChar = nCB.l<string>(label, 1, 'ͥ', 'ͷ');
			// found in label
			string foundPattern = "^>_<^>_<";
			// begin and end are positions found in foundPattern for the first and second
			// characters, with the second search starting from begin.
			int begin = nOn.AhT.b<string>(foundPattern, firstChar, 987, 'ϯ');
			int end = aM.r<string>(foundPattern, secondChar, begin, 499, 458);
			// expected pattern
			if (dirIndicator == 1) return end - begin == 1;
			return end - begin == 3;
		}

		private string GetPlainEdgeLabel(string origLabel)
		{
			StringBuilder label;
			char c;
			char lastC = ' ';

			label = new StringBuilder ();

			for (int i = 0; i < neO.Y<string>(origLabel, '¸', 163); i++)
			{
				c = nCB.l<string>(origLabel, i, 'Ŧ', 'Ŵ');
				// '<' and '>' are always kept, even when repeated; any other character is kept
				// only when it differs from the previous one, which starts as a space.
				if (c == '>' || c == '<' || c != lastC)
				{
					label.Append (c);
				}
				lastC = c;
			}
			return label.ToString ();
		}
	}
}
