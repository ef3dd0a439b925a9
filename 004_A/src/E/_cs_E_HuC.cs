/*
 * Assigns a bend shape string to every edge of an orthogonal representation and then has an
 * orderer arrange the edges. oT creates temporary edge maps and registers a HuP listener that
 * keeps those maps in step when the layout graph swaps edges. It then fills the maps through
 * AssignShapes and AssignPriorities, runs an Hal orderer with them, hands the resulting order to
 * the representation, and finally unregisters the listener and frees the maps. Hul restores
 * per-node edge orders from recorded lists. HuG carries five edge-mark maps across the same
 * listener callbacks.
 */
using System;
using System.Collections;
using System.Text;

#pragma warning disable 109
namespace E {
	/// <summary>
	/// The setters must all be called before oT, because oT and its helpers dereference graph,
	/// representation, classifier, primaryEdges, excludedEdges, secondaryEdges, nodeFlags and
	/// preferredEdges without null checks.
	/// </summary>
	internal sealed class HuC: kX {
		protected Sk graph;

		protected Hoj representation;

		protected HF preferredEdges;

		protected bool optionEnabled;

		private Huu classifier;

		private SB primaryEdges;

		private SB excludedEdges;

		private SB secondaryEdges;

		private Sa nodeFlags;

		private HaS mode;

		private int result;

		internal SB C;

		protected HaN strategy;

		public HuC() {
			mode = HaS.x;
			C = null;
			strategy = new HaW();
		}

		
		public void a(HaS b) {
			mode = b;
		}

		
		/// <summary>
		/// The graph is taken from the representation, so the two always refer to the same
		/// structure.
		/// </summary>
		public void b0(Hoj b) {
			representation = b;
			graph = (Sk) b.p();
		}

		
		public void a(Huu b) {
			classifier = b;
		}

		
		public void d(SB b) {
			primaryEdges = b;
		}

		
		public void a(Sa b) {
			nodeFlags = b;
		}

		
		/// <summary>
		/// Returns the value copied from the orderer at the end of oT; it stays 0 until oT has run.
		/// </summary>
		public int b1() {
			return result;
		}

		
		public void a(HF b) {
			preferredEdges = b;
		}

		
		public void e(SB b) {
			excludedEdges = b;
		}

		
		public void c(SB b) {
			secondaryEdges = b;
		}

		
		public void a(bool b) {
			optionEnabled = b;
		}

		
		public HaN a() {
			return strategy;
		}

		
		public void a(HaN b) {
			strategy = b;
		}
		

		/// <summary>
		/// The listener stays registered from before AssignShapes until after representation.lc, so
		/// every change the layout graph reports in between updates the four edge maps. Release
		/// happens in the reverse order of creation: listener first, then orderMap, edgePriorities,
		/// bentEdges and nodeMap.
		/// </summary>
		public void oT() {
			SB bentEdges = graph.Rf();
			SB edgePriorities = graph.Rf();
			HNu layoutGraph = (HNu) representation.o();
			HNj listener = new HuP(layoutGraph, primaryEdges, excludedEdges, bentEdges, edgePriorities);
			// Registration must come before AssignShapes and the orderer so that their edge
			// changes carry over the primary, excluded, bent and priority flags.
			layoutGraph.b(listener);
			AssignShapes(bentEdges);
			AssignPriorities(edgePriorities);
			HqB preparer = new HqB();
			preparer.a(representation);
			preparer.a(classifier);
			Sa nodeMap = graph.RY();
			preparer.a(nodeMap);
			Hal orderer = new Hal();
			orderer.b0(representation);
			orderer.a((HF) edgePriorities);
			orderer.a(nodeMap);
			orderer.b(bentEdges);
			orderer.a(optionEnabled);
			((FS) orderer).a(strategy);
			SB orderMap = graph.Rf();
			orderer.a(orderMap);
			orderer.oT();
			// The graph's own M edge is the default reference. It is replaced only by the first
			// included edge whose shape passes the dT.Y test against "^".
			HZ referenceEdge = ((zaldaNia.jalsaTro.Algorithms.Graph) graph).M;
			for (SH edges = graph.RC(); edges.m; edges.J()) {
				HZ edge = edges.s;
				string shape = representation.sd(edge);
				if (IsIncluded(edge) && shape != null && dT.Y<string, string>(shape, "^", 'ʻ', 767)) {
					referenceEdge = edge;
					break;
				}
			}
			representation.O(orderMap, referenceEdge, mode);
			representation.lU();
			result = orderer.b1();
			representation.lc();
			layoutGraph.a(listener);
			graph.oX(orderMap);
			graph.oX(edgePriorities);
			graph.oX(bentEdges);
			graph.oc(nodeMap);
		}

		/// <summary>
		/// An edge counts only if it is not excluded and the classifier gives it a nonzero type.
		/// </summary>
		private bool IsIncluded(HZ b) {
			return !excludedEdges.V(b) && classifier.a(b) != 0;
		}

		private bool HasTypeOne(HZ b) {
			return classifier.a(b) == 1;
		}

		private bool HasTypeTwo(HZ b) {
			return classifier.a(b) == 2;
		}

		private bool HasAnyType(HZ b) {
			return classifier.a(b) == 1 || classifier.a(b) == 2;
		}

		/// <summary>
		/// Both directions are checked, so marking either half of an edge pair marks the whole
		/// pair.
		/// </summary>
		private bool IsPrimaryMarked(HZ b) {
			HZ reverse = representation.sk(b);
			return primaryEdges.V(b) || primaryEdges.V(reverse);
		}

		private bool IsSecondaryMarked(HZ b) {
			HZ reverse = representation.sk(b);
			return secondaryEdges.V(b) || secondaryEdges.V(reverse);
		}

		/// <summary>
		/// Priorities are ranked: primary-marked 700, type 1 or 2 500, preferred in either
		/// direction 5, anything else 1. For example, an edge that is both primary-marked and type
		/// 1 gets 700, because the first matching branch wins.
		/// </summary>
		private void AssignPriorities(SB b) {
			for (SH edges = graph.RC(); edges.m; edges.J()) {
				HZ edge = edges.s;
				if (IsPrimaryMarked(edge)) {
					b.y(edge, 700);
				} else if (HasAnyType(edge)) {
					b.y(edge, 500);
				} else if (preferredEdges.V(edge) || preferredEdges.V(representation.sk(edge))) {
					b.y(edge, 5);
				} else {
					b.y(edge, 1);
				}
			}
		}

		/// <summary>
		/// Works in stages. Shapes around ordinary nodes come first, then shapes at four-edge
		/// special nodes. The shapes and reverse shapes are then merged into the representation and
		/// checked for consistency. Finally, repeats are collapsed, matching turns at special nodes
		/// are simplified, and short end patterns are replaced. The flag map b records which edges
		/// are bent.
		/// </summary>
		private void AssignShapes(SB b) {
			// Both arrays are indexed by edge.D, so every edge id must be below graph.x.
			string[] shapes = new string[graph.x];
			string[] reverseShapes = new string[graph.x];
			for (So nodes = graph.Rt(); nodes.m; nodes.J()) {
				SN node = nodes.w;
				if (representation.sW(node)) {
					continue;
				}
				// The edges from firstEdge onward are scanned around the node. count ends as the
				// index of the last type 1 edge plus one, so any trailing non-type-1 edges get no
				// shape here.
				HZ firstEdge = classifier.i(node);
				if (firstEdge != null) {
					int turn = -1;
					Sy candidates = new Sy();
					int count = 0;
					SH aroundFirst = node.L(firstEdge);
					for (int index = 0; index < aroundFirst.M; index++) {
						HZ edge = aroundFirst.s;
						if (HasTypeOne(edge)) {
							count = index;
							if (IsPrimaryMarked(edge)) {
								turn = index;
							}
							if (IsSecondaryMarked(edge)) {
								candidates.Add(index);
							}
						}
						aroundFirst.gW();
					}
					count++;
					// Turn position: a primary-marked edge wins, otherwise the median secondary
					// candidate, otherwise count/2. For example, count 5 with no marks gives turn
					// 2: indexes 0 and 1 get "<" shapes, index 2 stays straight, and indexes 3 and
					// 4 get ">" shapes.
					if (turn < 0) {
						if (candidates.Count > 0) {
							int middle = (candidates.Count - 1) / 2;
							turn = SC.h((IConvertible) candidates.J(middle));
						} else {
							turn = count / 2;
						}
					}
					aroundFirst = node.L(firstEdge);
					for (int index = 0; index < count; index++) {
						HZ edge = aroundFirst.s;
						string shape;
						if (index < turn) {
							if (nodeFlags.V(node)) {
								shape = "<^";
							} else if (HasTypeOne(edge)) {
								shape = "^<^";
							} else {
								shape = "^<+";
							}
							b.V(edge, true);
						} else if (index == turn) {
							// A flagged node with an even count has no true middle, so the turn
							// edge is bent like the ones before it.
							if (nodeFlags.V(node) && count % 2 != 1) {
								shape = "<^";
								b.V(edge, true);
							} else {
								shape = HasTypeOne(edge) ? "^" : "^+";
								b.V(edge, false);
							}
						} else {
							if (nodeFlags.V(node)) {
								shape = ">^";
							} else if (HasTypeOne(edge)) {
								shape = "^>^";
							} else {
								shape = "^>+";
							}
							b.V(edge, true);
						}
						shapes[edge.D] = shape;
						// The reverse edge's slot receives Hoj.lO of the shape, so both directions
						// of the pair are filled at once.
						reverseShapes[representation.sk(edge).D] = Hoj.lO(shape);
						aroundFirst.gW();
					}
				}
				HZ lastEdge = classifier.a(node);
				if (lastEdge == null) {
					continue;
				}
				int lastTurn = -1;
				Sy lastCandidates = new Sy();
				int lastCount = 0;
				// Mirrors the first-edge pass for type 2 edges with "_" shapes. If more than one
				// edge is primary-marked, the turn falls back to the middle index.
				bool severalPrimary = false;
				SH aroundLast = node.L(lastEdge);
				for (int index = 0; index < aroundLast.M; index++) {
					HZ edge = aroundLast.s;
					if (HasTypeTwo(edge)) {
						lastCount = index;
						if (IsPrimaryMarked(edge)) {
							if (lastTurn != -1) {
								severalPrimary = true;
							}
							lastTurn = index;
						}
						if (IsSecondaryMarked(edge)) {
							lastCandidates.Add(index);
						}
					}
					aroundLast.gW();
				}
				lastCount++;
				if (lastTurn >= 0) {
					if (severalPrimary) {
						lastTurn = (lastCount - 1) / 2;
					}
				} else {
					// This default is (lastCount-1)/2, unlike count/2 in the first pass. For
					// example, lastCount 4 gives 1 here, whereas count 4 gives 2 above.
					lastTurn = (lastCount - 1) / 2;
					if (lastCandidates.Count > 0) {
						int middle = (lastCandidates.Count - 1) / 2;
						lastTurn = SC.h((IConvertible) lastCandidates.J(middle));
					}
				}
				aroundLast = node.L(lastEdge);
				for (int index = 0; index < lastCount; index++) {
					HZ edge = aroundLast.s;
					string shape;
					if (index < lastTurn) {
						if (nodeFlags.V(node)) {
							shape = ">_";
						} else if (HasTypeTwo(edge)) {
							shape = "_>_";
						} else {
							shape = "_>+";
						}
						b.V(edge, true);
					} else if (index == lastTurn) {
						if (nodeFlags.V(node) && lastCount % 2 != 1) {
							shape = ">_";
							b.V(edge, true);
						} else {
							shape = HasTypeTwo(edge) ? "_" : "_+";
							b.V(edge, false);
						}
					} else {
						if (nodeFlags.V(node)) {
							shape = "<_";
						} else if (HasTypeTwo(edge)) {
							shape = "_<_";
						} else {
							shape = "_<+";
						}
						b.V(edge, true);
					}
					shapes[edge.D] = shape;
					reverseShapes[representation.sk(edge).D] = Hoj.lO(shape);
					aroundLast.gW();
				}
			}
			for (So nodes = graph.Rt(); nodes.m; nodes.J()) {
				SN node = nodes.w;
				HZ firstEdge = classifier.i(node);
				if (!representation.sW(node) || firstEdge == null) {
					continue;
				}
				SH crossingEdges = node.L(firstEdge);
				// Special nodes that have a first edge must have exactly four edges around them;
				// any other number aborts with an exception.
				if (crossingEdges.M != 4) {
					throw new Exception(HHM.g<object, object, object>("Node ", node, " is not a crossing!!", 660, 741));
				}
				HZ first = crossingEdges.s;
				b.V(first, false);
				crossingEdges.gW();
				HZ second = crossingEdges.s;
				b.V(second, false);
				crossingEdges.gW();
				HZ third = crossingEdges.s;
				b.V(third, false);
				crossingEdges.gW();
				HZ fourth = crossingEdges.s;
				b.V(fourth, false);
				// If the second edge is not type 1, only the first and third edges get shapes, and
				// the second and fourth keep whatever the earlier loops wrote.
				if (!HasTypeOne(second)) {
					shapes[first.D] = "^";
					shapes[third.D] = "_";
					reverseShapes[representation.sk(first).D] = Hoj.lO(shapes[first.D]);
					reverseShapes[representation.sk(third).D] = Hoj.lO(shapes[third.D]);
					continue;
				}
				if (IsPrimaryMarked(second)) {
					shapes[first.D] = "<^";
					shapes[second.D] = "^";
					shapes[third.D] = ">_";
					shapes[fourth.D] = "_";
				} else {
					shapes[first.D] = "^";
					shapes[second.D] = ">^";
					shapes[third.D] = "_";
					shapes[fourth.D] = "<_";
				}
				reverseShapes[representation.sk(first).D] = Hoj.lO(shapes[first.D]);
				reverseShapes[representation.sk(second).D] = Hoj.lO(shapes[second.D]);
				reverseShapes[representation.sk(third).D] = Hoj.lO(shapes[third.D]);
				reverseShapes[representation.sk(fourth).D] = Hoj.lO(shapes[fourth.D]);
			}
			// Where both directions have a shape, the two are combined through vv.TF.a; otherwise
			// whichever one exists is stored.
			for (SH edges = graph.RC(); edges.m; edges.J()) {
				HZ edge = edges.s;
				int id = edge.D;
				if (shapes[id] != null && reverseShapes[id] != null) {
					representation.Fc(edge, vv.TF.a<string, string>(shapes[id], reverseShapes[id], 374, 314));
				} else if (shapes[id] != null) {
					representation.Fc(edge, shapes[id]);
				} else if (reverseShapes[id] != null) {
					representation.Fc(edge, reverseShapes[id]);
				}
			}
			// Consistency check: each shaped edge needs a shaped reverse that passes the dT.Y test
			// against Hoj.lO of that reverse. A failure throws rather than continuing with
			// mismatched shapes.
			for (SH edges = graph.RC(); edges.m; edges.J()) {
				HZ edge = edges.s;
				if (representation.sd(edge) == null) {
					continue;
				}
				if (representation.sd(representation.sk(edge)) == null) {
					throw new Exception(HHM.g<object, object, object>("Reverse shape of ", edge, " is null !", 126, 15));
				}
				if (!dT.Y<string, string>(representation.sd(edge), Hoj.lO(representation.sd(representation.sk(edge))), 'Ē', 342)) {
					object[] parts = new object[] { "Reverse shape of ", edge, " shape: ", representation.sd(edge), " = ", representation.sd(representation.sk(edge)) };
					throw new Exception(Iv.i(parts, 689, 669));
				}
			}
			for (SH edges = graph.RC(); edges.m; edges.J()) {
				HZ edge = edges.s;
				string shape = representation.sd(edge);
				if (shape != null) {
					shape = CollapseRepeats(shape);
					representation.Fc(edge, shape);
					representation.sX(edge);
				}
			}
			// At a special node, if all four shapes pass the same turn test, each shape is cut
			// through SC.j(shape, 1) and the edge is marked not bent.
			for (So nodes = graph.Rt(); nodes.m; nodes.J()) {
				SN node = nodes.w;
				if (!representation.sW(node)) {
					continue;
				}
				SH nodeEdges = node.pu();
				HZ edge1 = nodeEdges.s;
				string shape1 = representation.sd(edge1);
				nodeEdges.gW();
				HZ edge2 = nodeEdges.s;
				string shape2 = representation.sd(edge2);
				nodeEdges.gW();
				HZ edge3 = nodeEdges.s;
				string shape3 = representation.sd(edge3);
				nodeEdges.gW();
				HZ edge4 = nodeEdges.s;
				string shape4 = representation.sd(edge4);
				if (AllTurnsMatch(1, shape1, shape2, shape3, shape4) || AllTurnsMatch(0, shape1, shape2, shape3, shape4)) {
					representation.Fc(edge1, SC.j(shape1, 1));
					representation.sX(edge1);
					b.V(edge1, false);
					representation.Fc(edge2, SC.j(shape2, 1));
					representation.sX(edge2);
					b.V(edge2, false);
					representation.Fc(edge3, SC.j(shape3, 1));
					representation.sX(edge3);
					b.V(edge3, false);
					representation.Fc(edge4, SC.j(shape4, 1));
					representation.sX(edge4);
					b.V(edge4, false);
				}
			}
			// The replacement patterns depend on which end nodes are special. An end at a special
			// node drops its outer "_" from the pattern.
			for (SH edges = graph.RC(); edges.m; edges.J()) {
				HZ edge = edges.s;
				string shape = representation.sd(edge);
				if (shape == null) {
					continue;
				}
				bool sourceSpecial = representation.sW(edge.j);
				bool targetSpecial = representation.sW(edge.L);
				if (sourceSpecial && targetSpecial) {
					ReplaceShape(edge, shape, "<_<", "<");
					ReplaceShape(edge, shape, ">_>", ">");
				} else if (sourceSpecial) {
					ReplaceShape(edge, shape, "<_<_", "<_");
					ReplaceShape(edge, shape, ">_>_", ">_");
				} else if (targetSpecial) {
					ReplaceShape(edge, shape, "_<_<", "_<");
					ReplaceShape(edge, shape, "_>_>", "_>");
				} else {
					ReplaceShape(edge, shape, "_<_<_", "_<_");
					ReplaceShape(edge, shape, "_>_>_", "_>_");
				}
			}
		}

		/// <summary>
		/// The new shape is stored and sX is called only when the dT.Y test between the current
		/// shape and the pattern passes.
		/// </summary>
		protected void ReplaceShape(HZ b, string g, string h, string i) {
			if (dT.Y<string, string>(g, h, '»', 255)) {
				representation.Fc(b, i);
				representation.sX(b);
			}
		}

		private bool AllTurnsMatch(int b, string g, string h, string i, string j) {
			return TurnMatches(b, g) && TurnMatches(b, h) && TurnMatches(b, i) && TurnMatches(b, j);
		}

		/// <summary>
		/// Null shapes and shapes shorter than two characters never match. Otherwise the two
		/// leading characters are located in a four-symbol cycle written twice, so that a forward
		/// lookup from firstIndex can wrap around; a position difference of 1 selects mode 1 and 3
		/// selects mode 0.
		/// </summary>
		private bool TurnMatches(int b, string g) {
			if (g == null || HCW.j<string>(g, 202, 144) < 2) {
				return false;
			}
			char first = uF.RT.V<string>(g, 0, 'ȫ', 608);
			char second = uF.RT.V<string>(g, 1, '̞', 853);
			string directions = "^>_<^>_<";
			int firstIndex = HHd.J<string>(directions, first, 519, 'ȿ');
			int secondIndex = XW.r<string>(directions, second, firstIndex, 161, 207);
			return b == 1 ? secondIndex - firstIndex == 1 : secondIndex - firstIndex == 3;
		}

		/// <summary>
		/// '&gt;' and '&lt;' are always kept, while any other character is dropped when it equals
		/// the one before it. For example, "^^&gt;&gt;__" becomes "^&gt;&gt;_".
		/// </summary>
		private string CollapseRepeats(string b) {
			StringBuilder builder = new StringBuilder();
			char previous = ' ';
			for (int index = 0; index < HCW.j<string>(b, 207, 149); index++) {
				char current = uF.RT.V<string>(b, index, 'ϯ', 932);
				if (current == '>' || current == '<' || current != previous) {
					builder.Append(current);
				}
				previous = current;
			}
			return builder.ToString();
		}
	}
	
	/// <summary>
	/// Listener that copies the primary, excluded, bent and priority values of an edge onto related
	/// edges, keeping the maps that HuC.oT created consistent.
	/// </summary>
	internal sealed class HuP : HNj {
		private SB primaryEdges;

		private SB bentEdges;

		private SB excludedEdges;

		private SB edgePriorities;

		private HNu graph;

		
		public HuP(HNu a, SB b, SB c, SB d, SB e) {
			primaryEdges = b;
			excludedEdges = c;
			bentEdges = d;
			edgePriorities = e;
			graph = a;
		}

		
		/// <summary>
		/// Every edge in b, and its reverse, takes a's flags and a's priority. The bent flag goes
		/// only to b[0], and the reverse bent flag only to the reverse of the last element, since
		/// reversePart holds that edge once the loop ends.
		/// </summary>
		public void oI(HZ a, HZ[] b) {
			bool primary = primaryEdges.V(a);
			bool excluded = excludedEdges.V(a);
			bool bent = bentEdges.V(a);
			int priority = edgePriorities.y(a);
			HZ reverse = graph.HC(a);
			bool reversePrimary = reverse != null && primaryEdges.V(reverse);
			bool reverseExcluded = reverse != null && excludedEdges.V(reverse);
			bool reverseBent = reverse != null && bentEdges.V(graph.HC(a));
			HZ reversePart = null;
			for (int index = 0; index < b.Length; index++) {
				HZ part = b[index];
				reversePart = graph.HC(part);
				primaryEdges.V(part, primary);
				primaryEdges.V(reversePart, reversePrimary);
				excludedEdges.V(part, excluded);
				excludedEdges.V(reversePart, reverseExcluded);
				edgePriorities.y(part, priority);
				edgePriorities.y(reversePart, priority);
			}
			if (reverseBent) {
				bentEdges.V(reversePart, true);
			}
			if (bent) {
				bentEdges.V(b[0], true);
			}
		}

		/// <summary>
		/// b is bent if any edge in a is bent, and likewise for the reverses. All other values come
		/// from a[0] alone, so a must hold at least one edge.
		/// </summary>
		public void oM(HZ[] a, HZ b) {
			bool anyBent = false;
			bool anyReverseBent = false;
			for (int index = 0; index < a.Length; index++) {
				HZ part = a[index];
				HZ reversePart = graph.HC(part);
				if (bentEdges.V(part)) {
					anyBent = true;
				}
				if (bentEdges.V(reversePart)) {
					anyReverseBent = true;
				}
			}
			if (anyBent) {
				bentEdges.V(b, true);
			}
			if (anyReverseBent) {
				bentEdges.V(graph.HC(b), true);
			}
			bool primary = primaryEdges.V(a[0]);
			bool excluded = excludedEdges.V(a[0]);
			int priority = edgePriorities.y(a[0]);
			HZ reverseFirst = graph.HC(a[0]);
			bool reversePrimary = primaryEdges.V(reverseFirst);
			bool reverseExcluded = excludedEdges.V(reverseFirst);
			HZ reverseMerged = graph.HC(b);
			primaryEdges.V(b, primary);
			primaryEdges.V(reverseMerged, reversePrimary);
			excludedEdges.V(b, excluded);
			excludedEdges.V(reverseMerged, reverseExcluded);
			edgePriorities.y(b, priority);
			edgePriorities.y(reverseMerged, priority);
		}

		public void HF(HZ a, HaC[] b, HaC[] c) {
		}

		public void HI(HZ a, HaC[] b, HaC[] c) {
		}
	}
	
	/// <summary>
	/// Wraps another HNe and keeps state for a planarization: an edge list plus a flag that g
	/// checks before returning it.
	/// </summary>
	internal sealed class Hul : HNe {
		private HNe inner;

		private HNu graphCopy;

		private zaldaNia.jalsaTro.Algorithms.Graph graph;

		private bool planarized;

		private SW bzr;

		public Hul(HNe a) {
			inner = null;
			inner = a;
			bzr = new SW();
			planarized = false;
		}

		/// <summary>
		/// g throws unless planarized is true, so callers must run the planarization step first.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public SW g() {
			if (planarized) {
				return bzr;
			}
			throw new Exception("Invalid Execution Order: call \'createPlanarization\' first!");
		}

		/// <summary>
		/// Appends each node's incident edges, in their current order, to that node's list in a,
		/// creating the list if it is absent. A second call without clearing the lists appends
		/// duplicates.
		/// </summary>
		protected void CollectEdges(Sa a) {
			for (So nodes = graph.Rt(); nodes.m; nodes.J()) {
				SN node = nodes.w;
				SW edgeList = (SW) a.q(node);
				if (edgeList == null) {
					edgeList = new SW();
					a.q(node, edgeList);
				}
				for (SH edges = node.pu(); edges.m; edges.J()) {
					edgeList.Add(edges.s);
				}
			}
		}

		/// <summary>
		/// Re-sorts each node's edges by their position in the list CollectEdges recorded, so
		/// CollectEdges must fill a for every node first.
		/// </summary>
		private void RestoreEdgeOrder(Sa a) {
			So nodes = graph.Rt();
			while (nodes.m) {
				SN node = nodes.w;
				SW edgeList = (SW) a.q(node);
				node.GG(new IndexComparer(edgeList));
				nodes.J();
			}
		}

		/// <summary>
		/// Each edge is added to the returned list before gI removes it from the graph, so the
		/// caller keeps hold of every removed edge.
		/// </summary>
		private SW RemoveAllEdges(zaldaNia.jalsaTro.Algorithms.Graph a) {
			SW removed = new SW();
			SH edges = a.RC();
			while (edges.m) {
				HZ edge = edges.s;
				removed.Add(edge);
				a.gI(edge);
				edges.J();
			}
			return removed;
		}

		public void B() {
		}

		/// <summary>
		/// Orders edges by their index in a fixed list; the two positions are compared through
		/// HM.E.
		/// </summary>
		private sealed class IndexComparer : IComparer {
			private SW order;

			
			public IndexComparer(SW a) {
				order = a;
			}

			
			public int Compare(object a, object b) {
				HZ first = (HZ) a;
				HZ second = (HZ) b;
				return HM.E(order.IndexOf(first), order.IndexOf(second));
			}
		}
	}
	
	/// <summary>
	/// Listener like HuP, but it carries five mark maps. sharedMarks copies one value to both
	/// directions, while the other four maps keep separate values for each direction.
	/// </summary>
	internal sealed class HuG : HNj {
		private SB firstMarks;

		private SB secondMarks;

		private SB sharedMarks;

		private SB thirdMarks;

		private SB fourthMarks;

		private HNu graph;

		
		public HuG(HNu a, SB b, SB c, SB d, SB e, SB f) {
			firstMarks = b;
			secondMarks = c;
			sharedMarks = d;
			thirdMarks = e;
			fourthMarks = f;
			graph = a;
		}

		
		/// <summary>
		/// The reverse values are read only when a has a reverse; otherwise the reverse parts get
		/// false.
		/// </summary>
		public void oI(HZ a, HZ[] b) {
			bool first = firstMarks.V(a);
			bool second = secondMarks.V(a);
			bool shared = sharedMarks.V(a);
			bool third = thirdMarks.V(a);
			bool fourth = fourthMarks.V(a);
			HZ reverse = graph.HC(a);
			bool reverseFirst = reverse != null && firstMarks.V(reverse);
			bool reverseSecond = reverse != null && secondMarks.V(reverse);
			bool reverseThird = reverse != null && thirdMarks.V(reverse);
			bool reverseFourth = reverse != null && fourthMarks.V(reverse);
			for (int index = 0; index < b.Length; index++) {
				HZ part = b[index];
				HZ reversePart = graph.HC(part);
				firstMarks.V(part, first);
				firstMarks.V(reversePart, reverseFirst);
				thirdMarks.V(part, third);
				thirdMarks.V(reversePart, reverseThird);
				secondMarks.V(part, second);
				secondMarks.V(reversePart, reverseSecond);
				fourthMarks.V(part, fourth);
				fourthMarks.V(reversePart, reverseFourth);
				sharedMarks.V(part, shared);
				sharedMarks.V(reversePart, shared);
			}
		}

		/// <summary>
		/// Values come only from a[0], and unlike oI its reverse is used without a null check.
		/// </summary>
		public void oM(HZ[] a, HZ b) {
			bool first = firstMarks.V(a[0]);
			bool shared = sharedMarks.V(a[0]);
			bool third = thirdMarks.V(a[0]);
			bool second = secondMarks.V(a[0]);
			bool fourth = fourthMarks.V(a[0]);
			HZ reverse = graph.HC(a[0]);
			bool reverseFirst = firstMarks.V(reverse);
			bool reverseThird = thirdMarks.V(reverse);
			bool reverseSecond = secondMarks.V(reverse);
			bool reverseFourth = fourthMarks.V(reverse);
			HZ reverseMerged = graph.HC(b);
			firstMarks.V(b, first);
			firstMarks.V(reverseMerged, reverseFirst);
			secondMarks.V(b, second);
			secondMarks.V(reverseMerged, reverseSecond);
			thirdMarks.V(b, third);
			thirdMarks.V(reverseMerged, reverseThird);
			sharedMarks.V(b, shared);
			sharedMarks.V(reverseMerged, shared);
			fourthMarks.V(b, fourth);
			fourthMarks.V(reverseMerged, reverseFourth);
		}

		public void HF(HZ a, HaC[] b, HaC[] c) {
		}

		public void HI(HZ a, HaC[] b, HaC[] c) {
		}
	}
}
