/*
 * Assigns a cost to each edge and builds an orthogonal shape string for each edge of a network
 * whose edges come in pairs, with network.Cd giving an edge's reverse. b0 must be called first
 * because it sets both network and graph, which every pass reads. AssignCosts ranks edges by kind.
 * AssignShapes works in stages. It stages shapes around ordinary nodes and crossing nodes, mirrors
 * each shape onto the reverse edge with DRL.W, and writes the shapes through network.eu. It then
 * checks that each pair is consistent, and finally compresses and simplifies the strings.
 */
using System;
using System.Text;

namespace S
{
	internal sealed class DnG : IG
	{
		protected KX graph;

		protected DRL network;

		protected Db markedEdges;

		protected bool flag;

		private DnC merge;

		private eL reflexives;

		private eL blockedEdges;

		private eL outputOffsets;

		private eX pNodeRawCage;

		private DRs useBendNormalization;

		private int detectedDefaultDirection;

		internal eL v;

		protected DRf cost;

		public DnG()
		{
			useBendNormalization = DRs.A;
			v = null;
			cost = new DRH();
		}

		public void a(DRs use_normalization)
		{
			useBendNormalization = use_normalization;
		}

		public void b0(DRL vm)
		{
			network = vm;
			graph = (KX)vm.p();
		}

		public void a(DnC edgeTypes)
		{
			merge = edgeTypes;
		}

		public void d(eL edges)
		{
			reflexives = edges;
		}

		public void a(eX cages)
		{
			pNodeRawCage = cages;
		}

		public int b1()
		{
			return detectedDefaultDirection;
		}

		public void a(Db dc)
		{
			markedEdges = dc;
		}

		public void e(eL edges)
		{
			blockedEdges = edges;
		}

		public void c(eL edges)
		{
			outputOffsets = edges;
		}

		public void a(bool result)
		{
			flag = result;
		}

		public DRf a()
		{
			return cost;
		}

		public void a(DRf cost)
		{
			this.cost = cost;
		}

		/// <summary>
		/// True only for an edge that is not in blockedEdges and whose merge code is not zero, so
		/// codes other than 1 and 2 also count.
		/// </summary>
		private bool IsMergeable(Dz obj)
		{
			if (!blockedEdges.q(obj))
			{
				return merge.a(obj) != 0;
			}
			return false;
		}

		private bool IsUpper(Dz obj)
		{
			return merge.a(obj) == 1;
		}

		private bool IsLower(Dz obj)
		{
			return merge.a(obj) == 2;
		}

		private bool IsUpperOrLower(Dz obj)
		{
			if (merge.a(obj) != 1)
			{
				return merge.a(obj) == 2;
			}
			return true;
		}

		/// <summary>
		/// An edge counts if either it or its reverse is in the list, so both directions of a pair
		/// give the same answer; HasOutputOffset does the same against outputOffsets.
		/// </summary>
		private bool IsReflexive(Dz obj)
		{
			Dz reverse = network.Cd(obj);
			if (!reflexives.q(obj))
			{
				return reflexives.q(reverse);
			}
			return true;
		}

		private bool HasOutputOffset(Dz obj)
		{
			Dz reverse = network.Cd(obj);
			if (!outputOffsets.q(obj))
			{
				return outputOffsets.q(reverse);
			}
			return true;
		}

		/// <summary>
		/// The tests run in priority order: reflexive (700), then merge code 1 or 2 (500), then
		/// marked in either direction (5), else 1. An edge that is both reflexive and upper
		/// therefore gets 700.
		/// </summary>
		private void AssignCosts(eL costs)
		{
			eD eD3 = graph.pj();
			while (eD3.L)
			{
				Dz left = eD3.h;
				if (IsReflexive(left))
				{
					costs.G(left, 700);
				}
				else if (IsUpperOrLower(left))
				{
					costs.G(left, 500);
				}
				else if (markedEdges.q(left) || markedEdges.q(network.Cd(left)))
				{
					costs.G(left, 5);
				}
				else
				{
					costs.G(left, 1);
				}
				((Df)eD3).h();
			}
		}

		private void AssignShapes(eL flags)
		{
			// Shapes are staged by edge index (edge.h), so both arrays are sized by graph.T. array
			// holds an edge's own shape, and array2 holds the mirrored shape written while its
			// reverse edge was handled.
			string[] array = new string[((zaldaNia.jalsaTro.Algorithms.Graph)graph).T];
			string[] array2 = new string[((zaldaNia.jalsaTro.Algorithms.Graph)graph).T];
			eR eR = graph.pL();
			while (eR.L)
			{
				eP node = eR.A;
				if (!network.Cf(node))
				{
					Dz upperStart = merge.J(node);
					if (upperStart != null)
					{
						// In this scan from upperStart, count ends as the index of the last code-1
						// edge, split as the last such edge that is reflexive, and offsets
						// collects the code-1 edges that have an output offset.
						int split = -1;
						KD offsets = new KD();
						int count = 0;
						eD eD4 = node.H(upperStart);
						for (int i = 0; i < eD4.D; i++)
						{
							Dz edge = eD4.h;
							if (IsUpper(edge))
							{
								count = i;
								if (IsReflexive(edge))
								{
									split = i;
								}
								if (HasOutputOffset(edge))
								{
									offsets.Add(i);
								}
							}
							eD4.Ob();
						}
						// count now covers every edge up to the last upper one; with no upper edge
						// it goes from 0 to 1.
						count++;
						// With no reflexive upper edge, split takes the middle offset, else the
						// middle position: offsets [1,3,4] pick entry (3-1)/2 = 1, so split 3;
						// with no offsets, count 5 gives split 2.
						if (split < 0)
						{
							if (offsets.Count > 0)
							{
								split = eC.X((IConvertible)offsets.A((offsets.Count - 1) / 2));
							}
							else
							{
								split = count / 2;
							}
						}
						eD4 = node.H(upperStart);
						for (int i = 0; i < count; i++)
						{
							Dz edge = eD4.h;
							string shape;
							// Edges before split bend one way and get flag true, and the split
							// edge runs straight with flag false. Edges after split bend the other
							// way with flag true. Cage nodes use the short two-character forms.
							if (i < split)
							{
								if (pNodeRawCage.q(node))
								{
									shape = "<^";
								}
								else if (IsUpper(edge))
								{
									shape = "^<^";
								}
								else
								{
									shape = "^<+";
								}
								flags.C(edge, true);
							}
							else if (i == split)
							{
								// At a cage node with an even count, the split edge bends like the
								// edges before it.
								if (pNodeRawCage.q(node) && count % 2 != 1)
								{
									shape = "<^";
									flags.C(edge, true);
								}
								else
								{
									shape = IsUpper(edge) ? "^" : "^+";
									flags.C(edge, false);
								}
							}
							else
							{
								if (pNodeRawCage.q(node))
								{
									shape = ">^";
								}
								else if (IsUpper(edge))
								{
									shape = "^>^";
								}
								else
								{
									shape = "^>+";
								}
								flags.C(edge, true);
							}
							array[edge.h] = shape;
							array2[network.Cd(edge).h] = DRL.W(shape);
							eD4.Ob();
						}
					}
					Dz lowerStart = merge.a(node);
					if (lowerStart != null)
					{
						int split = -1;
						KD offsets = new KD();
						int count = 0;
						bool repeated = false;
						eD eD5 = node.H(lowerStart);
						for (int i = 0; i < eD5.D; i++)
						{
							Dz edge = eD5.h;
							if (IsLower(edge))
							{
								count = i;
								if (IsReflexive(edge))
								{
									if (split != -1)
									{
										repeated = true;
									}
									split = i;
								}
								if (HasOutputOffset(edge))
								{
									offsets.Add(i);
								}
							}
							eD5.Ob();
						}
						count++;
						// A single reflexive lower edge keeps its index, but several fall back to
						// (count-1)/2. The default middle also differs from the upper case, so
						// count 4 gives split 1 here but 2 above.
						if (split >= 0)
						{
							if (repeated)
							{
								split = (count - 1) / 2;
							}
						}
						else
						{
							split = (count - 1) / 2;
							if (offsets.Count > 0)
							{
								split = eC.X((IConvertible)offsets.A((offsets.Count - 1) / 2));
							}
						}
						eD5 = node.H(lowerStart);
						for (int i = 0; i < count; i++)
						{
							Dz edge = eD5.h;
							string shape;
							if (i < split)
							{
								if (pNodeRawCage.q(node))
								{
									shape = ">_";
								}
								else
								{
									shape = IsLower(edge) ? "_>_" : "_>+";
								}
								flags.C(edge, true);
							}
							else if (i == split)
							{
								if (pNodeRawCage.q(node) && count % 2 != 1)
								{
									shape = ">_";
									flags.C(edge, true);
								}
								else
								{
									shape = IsLower(edge) ? "_" : "_+";
									flags.C(edge, false);
								}
							}
							else
							{
								if (pNodeRawCage.q(node))
								{
									shape = "<_";
								}
								else
								{
									shape = IsLower(edge) ? "_<_" : "_<+";
								}
								flags.C(edge, true);
							}
							array[edge.h] = shape;
							array2[network.Cd(edge).h] = DRL.W(shape);
							eD5.Ob();
						}
					}
				}
				eR.h();
			}
			// Each crossing must have exactly four edges counted from start, or an exception is
			// thrown; all four get flag false.
			eR eR2 = graph.pL();
			while (eR2.L)
			{
				eP crossing = eR2.A;
				Dz start = merge.J(crossing);
				if (network.Cf(crossing) && start != null)
				{
					eD eD6 = crossing.H(start);
					if (eD6.D != 4)
					{
						throw new Exception(DLP.NXB.c<object, object, object>("Node ", crossing, " is not a crossing!!", 847, 832));
					}
					Dz first = eD6.h;
					flags.C(first, false);
					eD6.Ob();
					Dz second = eD6.h;
					flags.C(second, false);
					eD6.Ob();
					Dz third = eD6.h;
					flags.C(third, false);
					eD6.Ob();
					Dz fourth = eD6.h;
					flags.C(fourth, false);
					// If the second edge is not upper, only the first and third edges get straight
					// shapes. Otherwise all four are set, with the bends on the second and fourth
					// edges, or on the first and third when the second edge is reflexive.
					if (!IsUpper(second))
					{
						array[first.h] = "^";
						array[third.h] = "_";
						array2[network.Cd(first).h] = DRL.W(array[first.h]);
						array2[network.Cd(third).h] = DRL.W(array[third.h]);
					}
					else
					{
						if (!IsReflexive(second))
						{
							array[first.h] = "^";
							array[second.h] = ">^";
							array[third.h] = "_";
							array[fourth.h] = "<_";
						}
						else
						{
							array[first.h] = "<^";
							array[second.h] = "^";
							array[third.h] = ">_";
							array[fourth.h] = "_";
						}
						array2[network.Cd(first).h] = DRL.W(array[first.h]);
						array2[network.Cd(second).h] = DRL.W(array[second.h]);
						array2[network.Cd(third).h] = DRL.W(array[third.h]);
						array2[network.Cd(fourth).h] = DRL.W(array[fourth.h]);
					}
				}
				eR2.h();
			}
			// An edge gets its own shape, its reverse's mirrored shape, or both joined by Dus.N;
			// an edge with neither is not written here.
			eD eD7 = graph.pj();
			while (eD7.L)
			{
				Dz edge = eD7.h;
				int index = edge.h;
				if (array[index] != null && array2[index] != null)
				{
					network.eu(edge, Dus.N<string, string>(array[index], array2[index], 552, 'Ȇ'));
				}
				else if (array[index] != null)
				{
					network.eu(edge, array[index]);
				}
				else if (array2[index] != null)
				{
					network.eu(edge, array2[index]);
				}
				((Df)eD7).h();
			}
			// Any edge with a shape must have a reverse with a shape, and its shape must pass
			// DC.NM.J against DRL.W of that reverse shape; otherwise this throws.
			eD eD8 = graph.pj();
			while (eD8.L)
			{
				Dz edge = eD8.h;
				if (network.CG(edge) != null)
				{
					if (network.CG(network.Cd(edge)) == null)
					{
						throw new Exception(DLP.NXB.c<object, object, object>("Reverse shape of ", edge, " is null !", 295, 296));
					}
					if (!DC.NM.J<string, string>(network.CG(edge), DRL.W(network.CG(network.Cd(edge))), 855, '͢'))
					{
						object[] parts = new object[6];
						parts[0] = "Reverse shape of ";
						parts[1] = edge;
						parts[2] = " shape: ";
						parts[3] = network.CG(edge);
						parts[4] = " = ";
						parts[5] = network.CG(network.Cd(edge));
						throw new Exception(DLP.NXB.n(parts, 601, 598));
					}
				}
				((Df)eD8).h();
			}
			eD eD9 = graph.pj();
			while (eD9.L)
			{
				Dz edge = eD9.h;
				string shape = network.CG(edge);
				if (shape != null)
				{
					shape = Compress(shape);
					network.eu(edge, shape);
					network.CA(edge);
				}
				((Df)eD9).h();
			}
			// At a crossing whose four shapes, taken in crossing.I() order, all pass Matches in
			// mode 1 or all pass in mode 0, each shape becomes eC.D(shape, 1) and its flag is
			// cleared.
			eR eR3 = graph.pL();
			while (eR3.L)
			{
				eP crossing = eR3.A;
				if (network.Cf(crossing))
				{
					eD eD10 = crossing.I();
					Dz first = eD10.h;
					string firstShape = network.CG(first);
					eD10.Ob();
					Dz second = eD10.h;
					string secondShape = network.CG(second);
					eD10.Ob();
					Dz third = eD10.h;
					string thirdShape = network.CG(third);
					eD10.Ob();
					Dz fourth = eD10.h;
					string fourthShape = network.CG(fourth);
					if (AllMatch(1, firstShape, secondShape, thirdShape, fourthShape) || AllMatch(0, firstShape, secondShape, thirdShape, fourthShape))
					{
						network.eu(first, eC.D(firstShape, 1));
						network.CA(first);
						flags.C(first, false);
						network.eu(second, eC.D(secondShape, 1));
						network.CA(second);
						flags.C(second, false);
						network.eu(third, eC.D(thirdShape, 1));
						network.CA(third);
						flags.C(third, false);
						network.eu(fourth, eC.D(fourthShape, 1));
						network.CA(fourth);
						flags.C(fourth, false);
					}
				}
				eR3.h();
			}
			// Which patterns are applied depends on which of edge.c and edge.J pass network.Cf.
			// Both Replace calls compare against the shape read before either one ran.
			eD eD11 = graph.pj();
			while (eD11.L)
			{
				Dz edge = eD11.h;
				string shape = network.CG(edge);
				if (shape != null)
				{
					if (network.Cf(edge.c) && network.Cf(edge.J))
					{
						Replace(edge, shape, "<_<", "<");
						Replace(edge, shape, ">_>", ">");
					}
					else if (network.Cf(edge.c))
					{
						Replace(edge, shape, "<_<_", "<_");
						Replace(edge, shape, ">_>_", ">_");
					}
					else if (network.Cf(edge.J))
					{
						Replace(edge, shape, "_<_<", "_<");
						Replace(edge, shape, "_>_>", "_>");
					}
					else
					{
						Replace(edge, shape, "_<_<_", "_<_");
						Replace(edge, shape, "_>_>_", "_>_");
					}
				}
				((Df)eD11).h();
			}
		}

		protected void Replace(Dz adjNode, string curState, string trafo, string newTrafo)
		{
			if (DC.NM.J<string, string>(curState, trafo, 207, 'ú'))
			{
				network.eu(adjNode, newTrafo);
				network.CA(adjNode);
			}
		}

		private bool AllMatch(int mode, string lower, string left, string right, string down)
		{
			return Matches(mode, lower) && Matches(mode, left) && Matches(mode, right) && Matches(mode, down);
		}

		/// <summary>
		/// A shape that is null, or for which DqR.h gives less than 2, never matches. Otherwise the
		/// positions of its first two characters in s are compared: mode 1 needs a difference of
		/// exactly 1, and any other mode needs exactly 3.
		/// </summary>
		private bool Matches(int mode, string trafo)
		{
			if (trafo == null)
			{
				return false;
			}
			if (DqR.h<string>(trafo, '\u0088', 191) < 2)
			{
				return false;
			}
			char c = GR.jV.Q<string>(trafo, 0, 'Ø', 'æ');
			char c2 = GR.jV.Q<string>(trafo, 1, '¾', '\u0080');
			string s = "^>_<^>_<";
			int num = DXq.NVF.c<string>(s, c, 355, 'ď');
			int num2 = Iq.m<string>(s, c2, num, 'ã', 208);
			if (mode == 1)
			{
				return num2 - num == 1;
			}
			return num2 - num == 3;
		}

		/// <summary>
		/// Every '&gt;' and '&lt;' is kept, but any other character equal to the one before it is
		/// dropped, so "^^&gt;^" becomes "^&gt;^" while "&lt;&lt;" stays. c starts as a space, so
		/// the first character is kept unless it is a space.
		/// </summary>
		private string Compress(string symbol)
		{
			StringBuilder stringBuilder = new StringBuilder();
			char c = ' ';
			for (int i = 0; i < DqR.h<string>(symbol, 'ɳ', 580); i++)
			{
				char c2 = GR.jV.Q<string>(symbol, i, '£', '\u009D');
				if (c2 == '>' || c2 == '<')
				{
					stringBuilder.Append(c2);
				}
				else if (c2 != c)
				{
					stringBuilder.Append(c2);
				}
				c = c2;
			}
			return stringBuilder.ToString();
		}
	}
}
