/*
 * Builds shape strings from '^', '_', '<', '>' and '+' for the edges of the graph held in
 * representation, weights the edges, and runs an exx worker whose result map is passed back
 * through representation. dz is the entry point. It registers an evD listener on the
 * representation's source so edge sets and weights follow edges that are split into parts or
 * merged back. It then runs AssignShapes and AssignWeights, runs the worker and picks a start
 * edge. Last, it removes the listener and hands its temporary maps back to the graph. evK is a
 * second listener that carries five edge sets in the same way.
 */
using System;
using System.Reflection;
using System.Text;
using zaldaNia.jalsaTro.Algorithms;

namespace m
{
	internal sealed class evT : Gs
	{
		/// <summary>
		/// Set only by b0, from the value passed there, so it always belongs to the current
		/// representation.
		/// </summary>
		protected TK graph;
		
		protected eDp representation;
		
		/// <summary>
		/// Edges in this set, or whose reverse is in it, get weight 5 in AssignWeights unless a
		/// higher rule applies first.
		/// </summary>
		protected WH markedEdges;
		
		protected bool option;
		
		/// <summary>
		/// Its a(edge) result sorts edges into kind 0, 1 or 2. Its p(node) and a(node) results give
		/// the edges where the two shape walks around a node begin.
		/// </summary>
		private eve classifier;
		
		private WO primaryEdges;
		
		private WO excludedEdges;
		
		private WO secondaryEdges;
		
		/// <summary>
		/// Nodes in this set get the short '&lt;'/'&gt;' shapes instead of the three-character ones
		/// in AssignShapes.
		/// </summary>
		private WR nodeFlags;
		
		private eDU mode;
		
		/// <summary>
		/// Copied from worker.b1() during dz. Reads before dz give the default 0.
		/// </summary>
		private int resultValue;
		
		internal WO cae;
		
		protected eDz component;


		/// <summary>
		/// mode starts at eDU.J and component at a new exL, so dz works without calling their
		/// setters.
		/// </summary>
		public evT()
		{
			mode = eDU.J;
			cae = null;
			component = new exL();
		}


		[System.Runtime.CompilerServices.SpecialName]
		public void a(eDU value)
		{
			mode = value;
		}


		/// <summary>
		/// Must be called before dz. Both representation and graph are read there without null
		/// checks.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public void b0(eDp value)
		{
			representation = value;
			graph = (TK)(object)value.p();
		}


		[System.Runtime.CompilerServices.SpecialName]
		public void a(eve value)
		{
			classifier = value;
		}


		[System.Runtime.CompilerServices.SpecialName]
		public void d(WO value)
		{
			primaryEdges = value;
		}


		[System.Runtime.CompilerServices.SpecialName]
		public void a(WR value)
		{
			nodeFlags = value;
		}


		[System.Runtime.CompilerServices.SpecialName]
		public int b1()
		{
			return resultValue;
		}


		[System.Runtime.CompilerServices.SpecialName]
		public void a(WH value)
		{
			markedEdges = value;
		}


		[System.Runtime.CompilerServices.SpecialName]
		public void e(WO value)
		{
			excludedEdges = value;
		}


		[System.Runtime.CompilerServices.SpecialName]
		public void c(WO value)
		{
			secondaryEdges = value;
		}


		[System.Runtime.CompilerServices.SpecialName]
		public void a(bool value)
		{
			option = value;
		}


		[System.Runtime.CompilerServices.SpecialName]
		public eDz a()
		{
			return component;
		}


		[System.Runtime.CompilerServices.SpecialName]
		public void a(eDz value)
		{
			component = value;
		}


		/// <summary>
		/// The setters for representation, classifier, primaryEdges, excludedEdges, secondaryEdges,
		/// nodeFlags and markedEdges must all have run first. AssignShapes writes flaggedEdges, and
		/// the worker then reads both maps, so these calls must keep this order.
		/// </summary>
		public void dz()
		{
			WO flaggedEdges = graph.Vn();
			WO edgeWeights = graph.Vn();
			eKe source = (eKe)(object)representation.o();
			// The listener shares the primary and excluded sets and both new maps, so it can copy
			// their entries onto new edges while the worker runs.
			eKp listener = new evD(source, primaryEdges, excludedEdges, flaggedEdges, edgeWeights);
			source.b(listener);
			AssignShapes(flaggedEdges);
			AssignWeights(edgeWeights);
			evf configurator = new evf();
			configurator.a(representation);
			configurator.a(classifier);
			WR nodeMap = graph.VP();
			configurator.a(nodeMap);
			exx worker = new exx();
			worker.b0(representation);
			// edgeWeights was created as a WO but is passed here as a WH.
			worker.a((WH)edgeWeights);
			worker.a(nodeMap);
			worker.b(flaggedEdges);
			worker.a(option);
			((GU)worker).a(component);
			WO resultMap = graph.Vn();
			worker.a(resultMap);
			worker.dz();
			// graph.Q is the fallback start edge. It is used when the loop finds no relevant edge
			// whose shape passes the RB.u check against "^".
			Wv startEdge = graph.Q;
			Wm cursor = graph.VA();
			while (cursor.Q)
			{
				Wv edge = cursor.M;
				string shape = representation.IS(edge);
				// The first edge in graph.VA() order that passes all three tests wins, and the
				// search stops there.
				if (IsRelevant(edge) && shape != null && RB.u<string, string>(shape, "^", 263, 301))
				{
					startEdge = edge;
					break;
				}
				cursor.L();
			}

			representation.T(resultMap, startEdge, mode);
			representation.vc();
			// Read after representation.vc and before vM, matching the order these calls run in.
			resultValue = worker.b1();
			representation.vM();

			// The listener is removed before the maps it writes to are handed back, so later edge
			// changes don't reach released maps.
			source.a(listener);
			graph.rD(resultMap);
			graph.rD(edgeWeights);
			graph.rD(flaggedEdges);
			graph.ra(nodeMap);
		}


		private bool IsRelevant(Wv edge)
		{
			// An edge counts only if it is not excluded and its kind is nonzero.
			return !excludedEdges.O((object)edge) && classifier.a(edge) != 0;
		}


		private bool IsFirstKind(Wv edge)
		{
			return classifier.a(edge) == 1;
		}


		private bool IsSecondKind(Wv edge)
		{
			return classifier.a(edge) == 2;
		}


		private bool IsFirstOrSecondKind(Wv edge)
		{
			return classifier.a(edge) == 1 || classifier.a(edge) == 2;
		}


		/// <summary>
		/// An edge counts as primary when either direction of it is in primaryEdges, so callers
		/// need not know which direction was stored.
		/// </summary>
		private bool IsPrimary(Wv edge)
		{
			Wv reverse = representation.IM(edge);
			return primaryEdges.O((object)edge) || primaryEdges.O((object)reverse);
		}


		private bool IsSecondary(Wv edge)
		{
			Wv reverse = representation.IM(edge);
			return secondaryEdges.O((object)edge) || secondaryEdges.O((object)reverse);
		}


		/// <summary>
		/// The first rule that matches wins: primary 700, kind 1 or 2 gives 500, marked in either
		/// direction gives 5, anything else gives 1. For example, a primary edge that is also
		/// marked gets 700, not 5.
		/// </summary>
		private void AssignWeights(WO weights)
		{
			Wm cursor = graph.VA();
			while (cursor.Q)
			{
				Wv edge = cursor.M;
				if (IsPrimary(edge))
				{
					weights.L((object)edge, 700);
				}
				else if (IsFirstOrSecondKind(edge))
				{
					weights.L((object)edge, 500);
				}
				else if (markedEdges.O(edge) || markedEdges.O(representation.IM(edge)))
				{
					weights.L((object)edge, 5);
				}
				else
				{
					weights.L((object)edge, 1);
				}
				cursor.L();
			}
		}


		private void AssignShapes(WO flaggedEdges)
		{
			// Both arrays are indexed by edge.t. shapes holds each edge's own shape, and
			// reverseShapes holds the eDp.Z form of the shape given to its reverse edge.
			string[] shapes = new string[((Graph)graph).q];
			string[] reverseShapes = new string[((Graph)graph).q];

			for (WB nodes = graph.VD(); nodes.Q; nodes.L())
			{
				WC node = nodes.f;
				// Nodes for which representation.Iu is true are skipped here. The later crossing
				// pass gives their edges shapes.
				if (representation.Iu(node))
				{
					continue;
				}

				Wv firstEdge = classifier.p(node);
				if (firstEdge != null)
				{
					int middle = -1;
					Wz secondaryIndices = new Wz();
					int count = 0;
					// The walk starts at firstEdge and visits around.K edges. count ends up as the
					// index of the last kind-1 edge, so only edges up to that one get shapes.
					Wm around = node.A(firstEdge);
					for (int index = 0; index < around.K; index++)
					{
						Wv edge = around.M;
						if (IsFirstKind(edge))
						{
							count = index;
							if (IsPrimary(edge))
							{
								middle = index;
							}
							if (IsSecondary(edge))
							{
								secondaryIndices.Add((object)index);
							}
						}
						around.Pn();
					}

					// After this step count is the number of edges from firstEdge up to the last
					// kind-1 edge. If none is kind 1, count is 1.
					count++;
					// If there is no primary kind-1 edge, middle is set from the secondary edges
					// instead. It takes the lower median of their indices, and with none it takes
					// count / 2. Example: secondary indices 1, 3, 4 give s = 1 and middle 3; no
					// secondaries with count 5 give middle 2.
					if (middle < 0)
					{
						if (secondaryIndices.get_Count() <= 0)
						{
							middle = count / 2;
						}
						else
						{
							int s = (secondaryIndices.get_Count() - 1) / 2;
							middle = Wi.s((System.IConvertible)(object)(System.Nullable<int>)secondaryIndices.I(s));
						}
					}

					around = node.A(firstEdge);
					for (int index = 0; index < count; index++)
					{
						Wv edge = around.M;
						string shape;
						// Edges before middle get '<' shapes and edges after it get '>' shapes,
						// and both kinds are flagged. Edges in the range that are not kind 1 get
						// the '+' form.
						if (index < middle)
						{
							if (nodeFlags.O((object)node))
							{
								shape = "<^";
							}
							else
							{
								shape = IsFirstKind(edge) ? "^<^" : "^<+";
							}
							flaggedEdges.O((object)edge, true);
						}
						else if (index == middle)
						{
							// On a flagged node with an even count there is no exact centre, so
							// the middle edge is also bent and flagged.
							if (nodeFlags.O((object)node) && count % 2 != 1)
							{
								shape = "<^";
								flaggedEdges.O((object)edge, true);
							}
							else
							{
								shape = IsFirstKind(edge) ? "^" : "^+";
								flaggedEdges.O((object)edge, false);
							}
						}
						else
						{
							if (nodeFlags.O((object)node))
							{
								shape = ">^";
							}
							else
							{
								shape = IsFirstKind(edge) ? "^>^" : "^>+";
							}
							flaggedEdges.O((object)edge, true);
						}

						shapes[edge.t] = shape;
						// The reverse edge's slot gets eDp.Z of the shape, so each direction holds
						// its own form.
						reverseShapes[representation.IM(edge).t] = eDp.Z(shape);
						around.Pn();
					}
				}

				// This is a mirror of the walk above for kind-2 edges, using '_' in place of '^'.
				// Here middle defaults to (count - 1) / 2, not count / 2. With count 4 that gives
				// 1 here but 2 above.
				Wv lastEdge = classifier.a(node);
				if (lastEdge != null)
				{
					int middle = -1;
					Wz secondaryIndices = new Wz();
					int count = 0;
					bool multiple = false;
					Wm around = node.A(lastEdge);
					for (int index = 0; index < around.K; index++)
					{
						Wv edge = around.M;
						if (IsSecondKind(edge))
						{
							count = index;
							if (IsPrimary(edge))
							{
								if (middle != -1)
								{
									multiple = true;
								}
								middle = index;
							}
							if (IsSecondary(edge))
							{
								secondaryIndices.Add((object)index);
							}
						}
						around.Pn();
					}

					count++;
					// If more than one kind-2 edge is primary, the primary index is ignored and
					// the centre (count - 1) / 2 is used. Above, the last primary index wins.
					if (middle >= 0)
					{
						if (multiple)
						{
							middle = (count - 1) / 2;
						}
					}
					else
					{
						middle = (count - 1) / 2;
						if (secondaryIndices.get_Count() > 0)
						{
							int s = (secondaryIndices.get_Count() - 1) / 2;
							middle = Wi.s((System.IConvertible)(object)(System.Nullable<int>)secondaryIndices.I(s));
						}
					}

					around = node.A(lastEdge);
					for (int index = 0; index < count; index++)
					{
						Wv edge = around.M;
						string shape;
						if (index < middle)
						{
							if (nodeFlags.O((object)node))
							{
								shape = ">_";
							}
							else
							{
								shape = IsSecondKind(edge) ? "_>_" : "_>+";
							}
							flaggedEdges.O((object)edge, true);
						}
						else if (index == middle)
						{
							if (nodeFlags.O((object)node) && count % 2 != 1)
							{
								shape = ">_";
								flaggedEdges.O((object)edge, true);
							}
							else
							{
								shape = IsSecondKind(edge) ? "_" : "_+";
								flaggedEdges.O((object)edge, false);
							}
						}
						else
						{
							if (nodeFlags.O((object)node))
							{
								shape = "<_";
							}
							else
							{
								shape = IsSecondKind(edge) ? "_<_" : "_<+";
							}
							flaggedEdges.O((object)edge, true);
						}

						shapes[edge.t] = shape;
						reverseShapes[representation.IM(edge).t] = eDp.Z(shape);
						around.Pn();
					}
				}
			}

			for (WB nodes = graph.VD(); nodes.Q; nodes.L())
			{
				WC node = nodes.f;
				Wv firstEdge = classifier.p(node);
				// Only nodes for which representation.Iu is true are handled here, and each must
				// have exactly four edges around it.
				if (!representation.Iu(node) || firstEdge == null)
				{
					continue;
				}

				Wm around = node.A(firstEdge);
				if (around.K != 4)
				{
					throw new Exception(eLf.RcF.D<object, object, object>("Node ", node, " is not a crossing!!", 114, 90));
				}

				Wv first = around.M;
				// All four edges of the node lose their flag before shapes are set.
				flaggedEdges.O((object)first, false);
				around.Pn();
				Wv second = around.M;
				flaggedEdges.O((object)second, false);
				around.Pn();
				Wv third = around.M;
				flaggedEdges.O((object)third, false);
				around.Pn();
				Wv fourth = around.M;
				flaggedEdges.O((object)fourth, false);

				// If the second edge is not kind 1, only the first and third edges are given
				// shapes ('^' and '_'). The second and fourth keep whatever earlier passes wrote.
				if (!IsFirstKind(second))
				{
					shapes[first.t] = "^";
					shapes[third.t] = "_";
					reverseShapes[representation.IM(first).t] = eDp.Z(shapes[first.t]);
					reverseShapes[representation.IM(third).t] = eDp.Z(shapes[third.t]);
					continue;
				}

				// Whether the second edge is primary chooses which pair of opposite edges stays
				// straight and which pair gets the '<' or '>' bend.
				if (!IsPrimary(second))
				{
					shapes[first.t] = "^";
					shapes[second.t] = ">^";
					shapes[third.t] = "_";
					shapes[fourth.t] = "<_";
				}
				else
				{
					shapes[first.t] = "<^";
					shapes[second.t] = "^";
					shapes[third.t] = ">_";
					shapes[fourth.t] = "_";
				}

				reverseShapes[representation.IM(first).t] = eDp.Z(shapes[first.t]);
				reverseShapes[representation.IM(second).t] = eDp.Z(shapes[second.t]);
				reverseShapes[representation.IM(third).t] = eDp.Z(shapes[third.t]);
				reverseShapes[representation.IM(fourth).t] = eDp.Z(shapes[fourth.t]);
			}

			for (Wm edges = graph.VA(); edges.Q; edges.L())
			{
				Wv edge = edges.M;
				int index = edge.t;
				// When both directions wrote into the same slot, the two strings are joined by
				// eHW.RlI.E. Edges with neither slot set keep their current shape.
				if (shapes[index] != null && reverseShapes[index] != null)
				{
					representation.RK(edge, eHW.RlI.E<string, string>(shapes[index], reverseShapes[index], 'ò', 135));
				}
				else if (shapes[index] != null)
				{
					representation.RK(edge, shapes[index]);
				}
				else if (reverseShapes[index] != null)
				{
					representation.RK(edge, reverseShapes[index]);
				}
			}

			// Every edge with a shape must have a reverse shape, and the pair must pass the RB.u
			// check against eDp.Z of the reverse shape. Otherwise this pass throws.
			for (Wm edges = graph.VA(); edges.Q; edges.L())
			{
				Wv edge = edges.M;
				if (representation.IS(edge) == null)
				{
					continue;
				}

				if (representation.IS(representation.IM(edge)) == null)
				{
					throw new Exception(eLf.RcF.D<object, object, object>("Reverse shape of ", edge, " is null !", 892, 852));
				}

				if (!RB.u<string, string>(representation.IS(edge), eDp.Z(representation.IS(representation.IM(edge))), 679, 653))
				{
					object[] parts = new object[6];
					parts[0] = "Reverse shape of ";
					parts[1] = edge;
					parts[2] = " shape: ";
					parts[3] = representation.IS(edge);
					parts[4] = " = ";
					parts[5] = representation.IS(representation.IM(edge));
					throw new Exception(Jy.E(parts, 'è', '\u0082'));
				}
			}

			// This runs after the consistency check, so compression can't trigger that check's
			// exceptions.
			for (Wm edges = graph.VA(); edges.Q; edges.L())
			{
				Wv edge = edges.M;
				string shape = representation.IS(edge);
				if (shape != null)
				{
					shape = CompressShape(shape);
					representation.RK(edge, shape);
					representation.IK(edge);
				}
			}

			// For a node where all four shapes match the same kind, each shape is replaced by
			// Wi.m(shape, 1) and its flag is cleared.
			for (WB nodes = graph.VD(); nodes.Q; nodes.L())
			{
				WC node = nodes.f;
				if (!representation.Iu(node))
				{
					continue;
				}

				// The four edges come from node.Yg(), which is not the classifier-based start used
				// in the crossing pass above.
				Wm around = node.Yg();
				Wv first = around.M;
				string firstShape = representation.IS(first);
				around.Pn();
				Wv second = around.M;
				string secondShape = representation.IS(second);
				around.Pn();
				Wv third = around.M;
				string thirdShape = representation.IS(third);
				around.Pn();
				Wv fourth = around.M;
				string fourthShape = representation.IS(fourth);

				if (MatchesAll(1, firstShape, secondShape, thirdShape, fourthShape) || MatchesAll(0, firstShape, secondShape, thirdShape, fourthShape))
				{
					representation.RK(first, Wi.m(firstShape, 1));
					representation.IK(first);
					flaggedEdges.O((object)first, false);
					representation.RK(second, Wi.m(secondShape, 1));
					representation.IK(second);
					flaggedEdges.O((object)second, false);
					representation.RK(third, Wi.m(thirdShape, 1));
					representation.IK(third);
					flaggedEdges.O((object)third, false);
					representation.RK(fourth, Wi.m(fourthShape, 1));
					representation.IK(fourth);
					flaggedEdges.O((object)fourth, false);
				}
			}

			// Where an end of the edge (edge.c or edge.M) passes representation.Iu, the pattern
			// checked drops the '_' on that side. Example: with only edge.c passing, "<_<_"
			// becomes "<_".
			for (Wm edges = graph.VA(); edges.Q; edges.L())
			{
				Wv edge = edges.M;
				string shape = representation.IS(edge);
				if (shape == null)
				{
					continue;
				}

				if (representation.Iu(edge.c) && representation.Iu(edge.M))
				{
					// Both calls are given the same original shape, so the first replacement does
					// not change what the second one tests.
					ReplaceShape(edge, shape, "<_<", "<");
					ReplaceShape(edge, shape, ">_>", ">");
				}
				else if (representation.Iu(edge.c))
				{
					ReplaceShape(edge, shape, "<_<_", "<_");
					ReplaceShape(edge, shape, ">_>_", ">_");
				}
				else if (representation.Iu(edge.M))
				{
					ReplaceShape(edge, shape, "_<_<", "_<");
					ReplaceShape(edge, shape, "_>_>", "_>");
				}
				else
				{
					ReplaceShape(edge, shape, "_<_<_", "_<_");
					ReplaceShape(edge, shape, "_>_>_", "_>_");
				}
			}
		}

		/// <summary>
		/// It writes and calls IK only when the RB.u check of shape against expected passes.
		/// Otherwise the edge is left unchanged.
		/// </summary>
		protected void ReplaceShape(Wv edge, string shape, string expected, string replacement)
		{
			if (RB.u<string, string>(shape, expected, 189, 151))
			{
				representation.RK(edge, replacement);
				representation.IK(edge);
			}
		}


		/// <summary>
		/// It returns true only when all four shapes match the given kind. It stops at the first
		/// shape that fails.
		/// </summary>
		private bool MatchesAll(int kind, string first, string second, string third, string fourth)
		{
			if (Matches(kind, first))
			{
				if (Matches(kind, second))
				{
					if (Matches(kind, third))
					{
						return Matches(kind, fourth);
					}
				}
			}

			return false;
		}


		/// <summary>
		/// Null shapes, and those whose iz.Wz.M value is below 2, never match. Kind 1 needs the two
		/// lookup positions 1 apart. Any other kind needs them 3 apart.
		/// </summary>
		private bool Matches(int kind, string shape)
		{
			if (shape != null)
			{
				if (iz.Wz.M<string>(shape, '͌', '͉') >= 2)
				{
					char first = Gf.Y<string>(shape, 0, '^', 87);
					char second = Gf.Y<string>(shape, 1, 'Z', 83);
					// The four symbols are written twice, so a lookup that starts at firstIndex
					// can still reach a symbol that comes earlier in the cycle.
					string sequence = "^>_<^>_<";
					int firstIndex = eKa.g<string>(sequence, first, 'W', 54);
					int secondIndex = ees.y<string>(sequence, second, firstIndex, 764, 729);
					if (kind == 1)
					{
						return secondIndex - firstIndex == 1;
					}

					return secondIndex - firstIndex == 3;
				}
			}

			return false;
		}


		/// <summary>
		/// A character is dropped when it equals the one before it, unless it is '&lt;' or '&gt;'.
		/// Those are always kept.
		/// </summary>
		private string CompressShape(string shape)
		{
			StringBuilder result = new StringBuilder();
			// Starting from a space means the first character is always kept unless it is a space.
			char previous = ' ';
			int index = 0;
			while (index < iz.Wz.M<string>(shape, '1', '4'))
			{
				char current = Gf.Y<string>(shape, index, 'ȣ', 554);
				if (current == '>' || current == '<' || current != previous)
				{
					result.Append(current);
				}
				previous = current;
				index++;
			}

			return result.ToString();
		}
	}

	/// <summary>
	/// Listener that keeps the primary, excluded, flagged and weight maps in step as the source
	/// splits one edge into parts or merges parts back into one.
	/// </summary>
	internal sealed class evD : eKp
	{
		private WO primaryEdges;
		
		private WO flaggedEdges;
		
		private WO excludedEdges;
		
		private WO edgeWeights;
		
		private eKe source;


		public evD(eKe source, WO primaryEdges, WO excludedEdges, WO flaggedEdges, WO edgeWeights)
		{
			this.primaryEdges = primaryEdges;
			this.excludedEdges = excludedEdges;
			this.flaggedEdges = flaggedEdges;
			this.edgeWeights = edgeWeights;
			this.source = source;
		}


		/// <summary>
		/// Each part and its reverse take the primary, excluded and weight values of the split edge
		/// and its reverse. The weight of the edge itself goes to both directions.
		/// </summary>
		public void dR(Wv edge, Wv[] parts)
		{
			bool primary = primaryEdges.O((object)edge);
			bool excluded = excludedEdges.O((object)edge);
			bool flagged = flaggedEdges.O((object)edge);
			int weight = edgeWeights.L((object)edge);
			Wv reverse = source.MM(edge);
			bool reversePrimary = reverse != null && primaryEdges.O((object)reverse);
			bool reverseExcluded = reverse != null && excludedEdges.O((object)reverse);
			// A flag is not copied to every part. Only parts[0] gets the edge's flag, and only the
			// reverse of the last part gets the reverse flag.
			bool reverseFlagged = reverse != null && flaggedEdges.O((object)source.MM(edge));

			Wv partReverse = null;
			for (int index = 0; index < parts.Length; index++)
			{
				Wv part = parts[index];
				partReverse = source.MM(part);
				primaryEdges.O((object)part, primary);
				primaryEdges.O((object)partReverse, reversePrimary);
				excludedEdges.O((object)part, excluded);
				excludedEdges.O((object)partReverse, reverseExcluded);
				edgeWeights.L((object)part, weight);
				edgeWeights.L((object)partReverse, weight);
			}

			if (reverseFlagged)
			{
				flaggedEdges.O((object)partReverse, true);
			}

			if (flagged)
			{
				flaggedEdges.O((object)parts[0], true);
			}
		}


		/// <summary>
		/// Flags are combined with OR over all parts. Primary, excluded and weight come from
		/// parts[0] and its reverse alone.
		/// </summary>
		public void dF(Wv[] parts, Wv edge)
		{
			bool anyFlagged = false;
			bool anyReverseFlagged = false;
			for (int index = 0; index < parts.Length; index++)
			{
				Wv part = parts[index];
				Wv partReverse = source.MM(part);
				if (flaggedEdges.O((object)part))
				{
					anyFlagged = true;
				}
				if (flaggedEdges.O((object)partReverse))
				{
					anyReverseFlagged = true;
				}
			}

			if (anyFlagged)
			{
				flaggedEdges.O((object)edge, true);
			}

			if (anyReverseFlagged)
			{
				flaggedEdges.O((object)source.MM(edge), true);
			}

			bool primary = primaryEdges.O((object)parts[0]);
			bool excluded = excludedEdges.O((object)parts[0]);
			int weight = edgeWeights.L((object)parts[0]);
			Wv firstReverse = source.MM(parts[0]);
			bool reversePrimary = primaryEdges.O((object)firstReverse);
			bool reverseExcluded = excludedEdges.O((object)firstReverse);
			Wv reverse = source.MM(edge);
			primaryEdges.O((object)edge, primary);
			primaryEdges.O((object)reverse, reversePrimary);
			excludedEdges.O((object)edge, excluded);
			excludedEdges.O((object)reverse, reverseExcluded);
			edgeWeights.L((object)edge, weight);
			edgeWeights.L((object)reverse, weight);
		}


		public void gR(Wv edge, exT[] first, exT[] second)
		{
		}


		public void gF(Wv edge, exT[] first, exT[] second)
		{
		}


		internal static Type u<T0>(T0 type, int first, int second)
		where T0 : Type
		{
			IReflect result = null;
			int seed = 0;
			byte[] firstTable = eHD.RE;
			byte[] secondTable = eOa.yU;
			int[] thirdTable = epC.yz;
			byte[] fourthTable = WC.Nj.I;
			int counter = 0;
			int state = firstTable[202] - 109;
			while (true)
			{
				switch (state)
				{
					case 0:
						counter = 0;
						state = firstTable[202] - 109;
						break;

					case 1:
						state = ((first ^ second) - 48 ^ counter) == 0 ? 7 : 3;
						break;

					case 2:
						return (Type)result;

					case 3:
						result = typeof(eKm);
						state = secondTable[66];
						break;

					case 4:
					case 5:
						state = 1;
						break;

					case 6:
						counter++;
						seed = 2037;
						state = (seed * seed + seed) % 2 == 0 ? 2 : 4;
						break;

					case 7:
						result = type.GetGenericTypeDefinition();
						state = thirdTable[8] - 22302;
						break;

					case 9:
						state = fourthTable[180] - 203;
						break;

					case 10:
					case 11:
						state = (seed * seed + seed) % 2 == 0 ? 2 : 4;
						break;

					default:
						state = 0;
						break;
				}
			}
		}
	}

	/// <summary>
	/// Listener like evD that carries five edge sets across splits and merges, with no weights or
	/// flags.
	/// </summary>
	internal sealed class evK : eKp
	{
		private WO firstEdges;
		
		private WO secondEdges;
		
		private WO thirdEdges;
		
		private WO fourthEdges;
		
		private WO fifthEdges;
		
		private eKe source;


		public evK(eKe source, WO firstEdges, WO secondEdges, WO thirdEdges, WO fourthEdges, WO fifthEdges)
		{
			this.firstEdges = firstEdges;
			this.secondEdges = secondEdges;
			this.thirdEdges = thirdEdges;
			this.fourthEdges = fourthEdges;
			this.fifthEdges = fifthEdges;
			this.source = source;
		}


		public void dR(Wv edge, Wv[] parts)
		{
			bool first = firstEdges.O((object)edge);
			bool second = secondEdges.O((object)edge);
			bool third = thirdEdges.O((object)edge);
			bool fourth = fourthEdges.O((object)edge);
			bool fifth = fifthEdges.O((object)edge);
			Wv reverse = source.MM(edge);
			bool reverseFirst = reverse != null && firstEdges.O((object)reverse);
			bool reverseSecond = reverse != null && secondEdges.O((object)reverse);
			bool reverseFourth = reverse != null && fourthEdges.O((object)reverse);
			bool reverseFifth = reverse != null && fifthEdges.O((object)reverse);

			for (int index = 0; index < parts.Length; index++)
			{
				Wv part = parts[index];
				Wv partReverse = source.MM(part);
				firstEdges.O((object)part, first);
				firstEdges.O((object)partReverse, reverseFirst);
				fourthEdges.O((object)part, fourth);
				fourthEdges.O((object)partReverse, reverseFourth);
				secondEdges.O((object)part, second);
				secondEdges.O((object)partReverse, reverseSecond);
				fifthEdges.O((object)part, fifth);
				fifthEdges.O((object)partReverse, reverseFifth);
				// thirdEdges gives a part and its reverse the edge's own value, so this set never
				// looks at the reverse edge.
				thirdEdges.O((object)part, third);
				thirdEdges.O((object)partReverse, third);
			}
		}


		public void dF(Wv[] parts, Wv edge)
		{
			// A merged edge takes all five values from parts[0] and its reverse, so values on the
			// other parts are ignored.
			bool first = firstEdges.O((object)parts[0]);
			bool third = thirdEdges.O((object)parts[0]);
			bool fourth = fourthEdges.O((object)parts[0]);
			bool second = secondEdges.O((object)parts[0]);
			bool fifth = fifthEdges.O((object)parts[0]);
			Wv firstReverse = source.MM(parts[0]);
			bool reverseFirst = firstEdges.O((object)firstReverse);
			bool reverseFourth = fourthEdges.O((object)firstReverse);
			bool reverseSecond = secondEdges.O((object)firstReverse);
			bool reverseFifth = fifthEdges.O((object)firstReverse);
			Wv reverse = source.MM(edge);
			firstEdges.O((object)edge, first);
			firstEdges.O((object)reverse, reverseFirst);
			secondEdges.O((object)edge, second);
			secondEdges.O((object)reverse, reverseSecond);
			fourthEdges.O((object)edge, fourth);
			fourthEdges.O((object)reverse, reverseFourth);
			thirdEdges.O((object)edge, third);
			thirdEdges.O((object)reverse, third);
			fifthEdges.O((object)edge, fifth);
			fifthEdges.O((object)reverse, reverseFifth);
		}


		public void gR(Wv edge, exT[] first, exT[] second)
		{
		}


		public void gF(Wv edge, exT[] first, exT[] second)
		{
		}
	}
}
