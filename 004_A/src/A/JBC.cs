/*
 * Prepares a layout held by the `representation` object for a compaction step, runs a `TOS`
 * compactor on it, and scales the resulting node positions by `I`. `D` must be called before `M`,
 * because it sets both `representation` and `graph`, which is taken from `representation.Q()`. `H`
 * must also be called before `M`, because `M` writes timings and results into the `PGS` object.
 * When `graph.RE(OBC.F)` is non-null, `M` also edits the graph before compacting: it splits edges
 * on filtered faces, adds `CGS` constraints from face boxes, inserts shortcut edges, and surrounds
 * sized nodes with bends, stubs and connectors. The remaining methods are edge-walking helpers and
 * logging dumps of edges, faces and nodes.
 */
using System;
namespace A {
	internal class JBC : BHS {
		/// <summary>
		/// `compactorType` is compared against these three values in the switch in `M`.
		/// </summary>
		public const short blr = 0;
		public const short bls = 1;
		public const short blt = 2;
		private KGS representation;
		private FZE graph;
		/// <summary>
		/// Assigned only inside `M`, and `L` reads it, so `L` and the code that uses `L` work only
		/// after `M` has set it.
		/// </summary>
		internal AGS K;
		/// <summary>
		/// Set by `S(short)`. A plain int literal such as `S(1)` binds to `S(int)` instead and
		/// changes `passes`, so callers must pass a `short`.
		/// </summary>
		private short compactorType;
		/// <summary>
		/// Grid step: sizes are divided by `I` before compaction, and the compacted positions are
		/// multiplied by `I` afterwards.
		/// </summary>
		public int I;
		private bool option;
		private PGS statistics;
		/// <summary>
		/// Read by `P()`, set by `S(int)`, and handed to the compactor through
		/// `compactor.S(passes)`.
		/// </summary>
		private int passes = 3;
		public JBC() {
		}
		public virtual void D(KGS value) {
			representation = value;
			graph = (FZE) representation.Q();
		}
		public virtual void J(int value) {
			I = value;
		}
		public virtual void H(PGS value) {
			statistics = value;
		}
		public virtual void S(short value) {
			compactorType = value;
		}
		public virtual int P() {
			return passes;
		}
		public virtual void S(int value) {
			passes = value;
		}
		public virtual bool S() {
			return option;
		}
		public virtual void S(bool value) {
			option = value;
		}
		public virtual void M() {
			HDC.T(this, "------->>> Entering Compaction Phase");
			PNS timer = new PNS();
			ABE[] edges = graph.AS();
			int index = 0;
			// Edges for which `representation.Q(edge)` is true are skipped; every other edge is
			// passed to `representation.EE`.
			while (index < edges.Length) {
				ABE edge = edges[index];
				if (representation.Q(edge)) {
					index++;
					continue;
				}
				representation.EE(edge);
				index++;
			}
			OBE faceFilter = graph.RE(NGS.S);
			// `K` must be set here, before any call to `L`, because `L` forwards to `K.U`.
			K = (AGS) representation.M();
			YBE initialCursor = representation.Q().ZS();
			while (initialCursor.O) {
				representation.S(initialCursor.PE, 1);
				initialCursor.G();
			}
			// All of the graph editing below runs only when this lookup is non-null; otherwise `M`
			// goes straight to the final pass and the compactor.
			OBE sizeData = graph.RE(OBC.F);
			if (sizeData != null) {
				JU faceCursor = representation.J();
				while (faceCursor.O) {
					ZSC face = (ZSC) faceCursor.SE;
					if (faceFilter.M(face)) {
						YBE faceEdges = face.S();
						while (faceEdges.O) {
							ABE edge = faceEdges.PE;
							// Only edges with value 1 whose `edge.O` has `VE` above 2 are split.
							// If the direction of the edge and the direction of `P(edge)` disagree
							// under `F()`, the split is moved to `L(S(edge))` instead.
							if (representation.V(edge) == 1 && edge.O.VE > 2) {
								ABE previous = P(edge);
								SGS previousDirection = representation.SE(previous);
								ABE splitEdge = edge;
								if (representation.SE(edge).F() != previousDirection.F()) {
									splitEdge = L(S(edge));
								}
								K.V(splitEdge);
								KSE dummy = K.I(splitEdge);
								ABE first = dummy.GE(splitEdge.O);
								ABE second = dummy.OE(splitEdge.G);
								SGS direction = representation.SE(splitEdge);
								int angle = representation.V(splitEdge);
								int reverseAngle = representation.V(L(splitEdge));
								// The two branches differ in which piece keeps the original
								// direction and angle, and in whether `edge` or `previous` is
								// reset afterwards.
								if (splitEdge != edge) {
									representation.S(first, direction);
									representation.S(second, direction.V());
									representation.T(first);
									representation.T(second);
									representation.P(second, 1);
									representation.P(first, angle);
									representation.P(L(first), 3);
									representation.P(L(second), 1);
									representation.P(edge, 2);
								} else {
									representation.S(first, direction.L());
									representation.S(second, direction);
									representation.T(first);
									representation.T(second);
									representation.P(second, 1);
									representation.P(first, 2);
									representation.P(L(first), 3);
									representation.P(L(second), reverseAngle);
									representation.P(previous, 1);
								}
								representation.S(first, 1);
								representation.S(second, 1);
								representation.S(L(first), 1);
								representation.S(L(second), 1);
							}
							faceEdges.G();
						}
						// Each value-1 edge stores its `edge.O` at the index given by
						// `SE(cornerEdge).K()`, so that index must lie in 0 to 3. A slot that no
						// edge fills stays null and is passed to `CGS` as null.
						KSE[] corners = new KSE[4];
						YBE cornerCursor = face.S();
						while (cornerCursor.O) {
							ABE cornerEdge = cornerCursor.PE;
							if (representation.V(cornerEdge) == 1) {
								corners[representation.SE(cornerEdge).K()] = cornerEdge.O;
							}
							cornerCursor.G();
						}
						TAC box = (TAC) sizeData.Q(face);
						if (box != null) {
							// Example: with `box.ceh` = 45 and `I` = 10, `Math.Floor(4.5)` is 4.0,
							// and one is added to what `MAC.S` returns.
							int horizontalLength = MAC.S(Math.Floor((float) box.ceh / (float) I)) + 1;
							int verticalLength = MAC.S(Math.Floor((float) box.ceg / (float) I)) + 1;
							CGS horizontal = new CGS(corners[1], corners[0], horizontalLength, 1, SGS.bdb);
							representation.S(horizontal);
							CGS vertical = new CGS(corners[2], corners[1], verticalLength, 1, SGS.bdc);
							representation.S(vertical);
						}
					}
					faceCursor.G();
				}
				JU shortcutCursor = representation.J();
				while (shortcutCursor.O) {
					ZSC face = (ZSC) shortcutCursor.SE;
					if (faceFilter.M(face)) {
						YBE cursor = face.S();
						// The count is read before the cursor is advanced to the first value-1
						// edge. The for loop then steps exactly `count` times using `LE()`.
						int count = cursor.CE;
						while (cursor.O && representation.V(cursor.PE) != 1) {
							cursor.G();
						}
						ABE expectedPrevious = null;
						for (int k = 0; k < count; k++) {
							ABE current = cursor.PE;
							ABE reverse = K.U(current);
							ABE next = L(S(reverse));
							ABE previous = P(current);
							// When `next` and `previous` fail the direction test, the chain is
							// reset. Otherwise a shortcut needs `previous` to continue the last
							// shortcut, or, with no chain yet, `previous.G.KE` equal to 2.
							if (!representation.SE(next).T().P(representation.SE(previous))) {
								expectedPrevious = null;
							} else {
								ZSC nextFace = K.G(next);
								bool connected = expectedPrevious != null ? expectedPrevious == previous : previous.G.KE == 2;
								if (connected && next.O.KE == 2) {
									// Remembered so that the next iteration counts as connected
									// only if its `previous` is this edge.
									expectedPrevious = L(next);
									ABE shortcut = graph.ZE(previous.G, next.O);
									K.V(shortcut);
									K.S(nextFace, shortcut);
									representation.P(shortcut, 1);
									representation.P(L(shortcut), 3);
									representation.P(next, 1);
									representation.P(P(shortcut), representation.V(P(shortcut)) - 1);
									representation.S(shortcut, representation.SE(current));
									representation.S(L(shortcut), representation.SE(L(current)));
									representation.S(shortcut, 1);
									representation.S(L(shortcut), 1);
									// After every shortcut is inserted, these three calls are made
									// on `representation`.
									representation.P();
									representation.CE();
									representation.D();
								}
							}
							cursor.LE();
						}
					}
					shortcutCursor.G();
				}
				REE nodes = graph.IS();
				while (nodes.O) {
					KSE node = nodes.RE;
					sizeData = graph.RE(OBC.F);
					LY size = (LY) sizeData.Q(node);
					if (size != null) {
						// The loop walks a `UBE` built from `node.JE()`, while the loop body adds
						// new edges to the graph.
						UBE nodeEdges = new UBE(node.JE());
						YBE edgeCursor = nodeEdges.DS();
						while (edgeCursor.O) {
							ABE edge = edgeCursor.PE;
							SGS direction = representation.SE(edge);
							int angle = representation.V(edge);
							int reverseAngle = representation.V(L(edge));
							string shape = representation.L(edge);
							// If `K.W(edge)` holds, the bend is placed on `K.U(edge)` rather than
							// on `edge`.
							KSE bend = K.I(K.W(edge) ? K.U(edge) : edge);
							ABE first = bend.GE(edge.O);
							ABE second = bend.OE(edge.G);
							representation.S(first, direction.ToString());
							representation.T(first);
							representation.S(second, shape);
							representation.T(second);
							representation.P(K.U(second), reverseAngle);
							representation.P(first, angle);
							representation.P(second, 2);
							representation.P(K.U(first), 2);
							representation.S(first, 1d);
							representation.S(K.U(first), 1d);
							representation.S(second, 1d);
							representation.S(K.U(second), 1d);
							double distance;
							if (direction.S()) {
								// Example: `size.S` = 30 and `I` = 10 give 0.5 × 30 / 10 = 1.5,
								// which floors to 1, so the distance is 2.0. `size.P` is used when
								// `direction.S()` is false.
								distance = Math.Floor(0.5 * size.S / (float) I) + 1d;
							} else {
								distance = Math.Floor(0.5 * size.P / (float) I) + 1d;
							}
							representation.S(first, MAC.S(distance));
							representation.S(K.U(first), MAC.S(distance));
							representation.S(second, 1);
							representation.S(K.U(second), 1);
							edgeCursor.G();
						}
						// Only a node with `VE` equal to 1 gets a stub: a new node from
						// `graph.IE()`, joined by an edge whose length is half the height or half
						// the width of the node, depending on `direction.F()`.
						if (node.VE == 1) {
							ABE firstEdge = node.AE;
							ZSC face = K.G(firstEdge);
							SGS direction = representation.SE(firstEdge);
							KSE stub = graph.IE();
							ABE stubEdge = graph.ZE(node, stub);
							K.V(stubEdge);
							K.S(stubEdge, stub, face);
							representation.P(stubEdge, 2);
							representation.P(L(stubEdge), 4);
							representation.P(firstEdge, 2);
							representation.S(stubEdge, direction.T());
							representation.T(stubEdge);
							int halfWidth = MAC.S(Math.Floor(0.5 * size.S / (float) I)) + 1;
							int halfHeight = MAC.S(Math.Floor(0.5 * size.P / (float) I)) + 1;
							if (direction.F()) {
								representation.S(stubEdge, halfHeight);
								representation.S(L(stubEdge), halfHeight);
							} else {
								representation.S(stubEdge, halfWidth);
								representation.S(L(stubEdge), halfWidth);
							}
						}
						// `previousEdge` starts at `node.ZE`. Each pass joins `previousEdge.G` to
						// `current.G` with a connector, then splits it according to the angle of
						// `current`: 1 adds one bend, 2 adds three pieces, and 3 adds four. Any
						// other angle leaves the connector unsplit.
						ABE previousEdge = node.ZE;
						YBE cursor = new UBE(node.JE()).DS();
						while (cursor.O) {
							ABE current = cursor.PE;
							SGS direction = representation.SE(current);
							int angle = representation.V(current);
							KSE target = current.G;
							KSE previousTarget = previousEdge.G;
							ZSC face = K.G(current);
							ABE following = L(S(L(previousEdge)));
							ABE outer = P(L(current));
							int outerAngle = representation.V(outer);
							ABE previousReverse = L(previousEdge);
							int previousReverseAngle = representation.V(previousReverse);
							ABE connector = graph.ZE(previousTarget, target);
							K.V(connector);
							K.S(face, connector, following, current);
							if (angle == 1) {
								KSE bend = K.I(connector);
								ABE first = bend.GE(connector.O);
								ABE second = bend.OE(connector.G);
								representation.S(first, direction.ToString());
								representation.T(first);
								representation.S(second, direction.L().ToString());
								representation.T(second);
								representation.P(outer, 1);
								representation.P(first, 1);
								representation.P(L(first), 1);
								representation.P(second, 3);
								representation.P(L(second), 1);
								representation.P(L(previousEdge), 1);
								representation.S(first, representation.F(previousEdge));
								representation.S(K.U(first), representation.F(first));
								representation.S(second, representation.F(current));
								representation.S(K.U(second), representation.F(second));
							} else if (angle == 2) {
								UBE parts = K.S(connector, 2);
								ABE first = parts.US();
								ABE middle = parts.US();
								ABE last = parts.US();
								representation.S(first, direction.V().ToString());
								representation.T(first);
								representation.S(middle, direction.ToString());
								representation.T(middle);
								representation.S(last, direction.L().ToString());
								representation.T(last);
								representation.P(outer, outerAngle - 1);
								representation.P(first, previousReverseAngle - 1);
								representation.P(K.U(first), 1);
								representation.P(middle, 3);
								representation.P(K.U(middle), 1);
								representation.P(last, 3);
								representation.P(K.U(last), 1);
								representation.P(K.U(previousEdge), 1);
								// The two lengths are swapped when `direction.S()` holds. Example:
								// if `sideLength` is 5, the first and last pieces get 5 / 2 + 1 =
								// 3, using integer division.
								int sideLength = MAC.S(Math.Floor(size.S / (float) I)) + 1;
								int frontLength = MAC.S(Math.Floor(size.P / (float) I)) + 1;
								if (direction.S()) {
									int swap = sideLength;
									sideLength = frontLength;
									frontLength = swap;
								}
								representation.S(first, sideLength / 2 + 1);
								representation.S(K.U(first), representation.F(first));
								representation.S(middle, frontLength);
								representation.S(K.U(middle), representation.F(middle));
								representation.S(last, sideLength / 2 + 1);
								representation.S(K.U(last), representation.F(last));
							} else if (angle == 3) {
								UBE parts = K.S(connector, 3);
								ABE first = parts.US();
								ABE second = parts.US();
								ABE third = parts.US();
								ABE fourth = parts.US();
								representation.S(first, direction.T().ToString());
								representation.T(first);
								representation.S(second, direction.V().ToString());
								representation.T(second);
								representation.S(third, direction.ToString());
								representation.T(third);
								representation.S(fourth, direction.L());
								representation.T(fourth);
								representation.P(outer, 1);
								representation.P(first, 1);
								representation.P(K.U(first), 1);
								representation.P(second, 3);
								representation.P(K.U(second), 1);
								representation.P(third, 3);
								representation.P(K.U(third), 1);
								representation.P(fourth, 3);
								representation.P(K.U(fourth), 1);
								representation.P(K.U(previousEdge), 1);
								int widthLength = MAC.S(Math.Floor(size.S / (float) I)) + 1;
								int heightLength = MAC.S(Math.Floor(size.P / (float) I)) + 1;
								if (direction.S()) {
									int swap = widthLength;
									widthLength = heightLength;
									heightLength = swap;
								}
								// The end pieces take half the height plus one, the second piece
								// takes the full width plus one, and the third piece takes the
								// full height plus one.
								representation.S(first, heightLength / 2 + 1);
								representation.S(K.U(first), representation.F(first));
								representation.S(second, widthLength + 1);
								representation.S(K.U(second), representation.F(second));
								representation.S(third, heightLength + 1);
								representation.S(K.U(third), representation.F(third));
								representation.S(fourth, widthLength / 2 + 1);
								representation.S(K.U(fourth), representation.F(fourth));
							}
							previousEdge = current;
							cursor.G();
						}
					}
					nodes.G();
				}
			}
			YBE finalCursor = representation.Q().ZS();
			while (finalCursor.O) {
				// Every edge of `representation.Q()` is set to 1d here, after all the edits above.
				representation.S(finalCursor.PE, 1d);
				finalCursor.G();
			}
			// `statistics.V` records the time spent preparing the graph. `timer.V()` then starts
			// the next measurement, which `statistics.I` reads after the compactor has run.
			statistics.V = (int) timer.L();
			timer.V();
			TOS compactor = new TOS();
			compactor.S(passes);
			// The three known types each set a different first component, and all three add `GOS`.
			// Any other value only logs a message, and the compactor is still run.
			switch (compactorType) {
				case 0:
					compactor.S(new EGS());
					compactor.S(new GOS());
					break;
				case 2:
					compactor.S(new BGS());
					compactor.S(new GOS());
					break;
				case 1:
					compactor.S(new QOS());
					compactor.S(new GOS());
					break;
				default:
					HDC.T("Unknown Compactor !");
					break;
			}
			IEE coordinates = graph.XS();
			compactor.S(representation);
			compactor.S(option);
			compactor.S(coordinates);
			statistics.I = (int) timer.L();
			timer.V();
			int scaleX = I;
			int scaleY = I;
			REE nodeCursor = graph.IS();
			while (nodeCursor.O) {
				KSE node = nodeCursor.RE;
				RY position = (RY) coordinates.Q(node);
				// Every coordinate is multiplied by `I` on both axes. The result is written back
				// both to `coordinates` and to `graph.LN`.
				RY scaled = new RY(position.T * scaleX, position.R * scaleY);
				coordinates.H(node, scaled);
				graph.LN(node, scaled.T, scaled.R);
				nodeCursor.G();
			}
			graph.EC(coordinates);
			// The four `statistics` fields are copied from the compactor after it has run.
			statistics.Z = compactor.L();
			statistics.Q = compactor.R();
			statistics.M = compactor.K();
			statistics.D = compactor.S();
		}
		/// <summary>
		/// Returns `edge.SE`; when that is null, it falls back to `edge.O.AE`.
		/// </summary>
		internal virtual ABE P(ABE edge) {
			ABE previous = edge.SE;
			if (previous != null) {
				return previous;
			}
			return edge.O.AE;
		}
		/// <summary>
		/// Returns `edge.NE`; when that is null, it falls back to `edge.O.ZE`.
		/// </summary>
		internal virtual ABE S(ABE edge) {
			ABE next = edge.NE;
			if (next != null) {
				return next;
			}
			return edge.O.ZE;
		}
		internal virtual ABE L(ABE edge) {
			return K.U(edge);
		}
		internal virtual void S(ABE edge, string prefix) {
			HDC.R(string.Concat(prefix, ' '));
			T(edge);
		}
		/// <summary>
		/// Logs the edge together with three values from `representation`, labelled angle, shape
		/// and minDist.
		/// </summary>
		internal virtual void T(ABE edge) {
			object[] parts = new object[7 ];
			parts[0] = edge;
			parts[1] = " angle=";
			parts[2] = representation.V(edge);
			parts[3] = " shape=";
			parts[4] = representation.L(edge);
			parts[5] = " minDist=";
			parts[6] = representation.F(edge);
			HDC.T(string.Concat(parts));
		}
		/// <summary>
		/// Logs the size of the face, then one line per edge via `T`.
		/// </summary>
		internal virtual void S(ZSC face) {
			HDC.T(string.Concat(">>>face size=", face.S().CE));
			YBE cursor = face.S();
			while (true) {
				if (!cursor.O) {
					break;
				}
				T(cursor.PE);
				cursor.G();
			}
			HDC.T("<<<face");
		}
		internal virtual void S(KSE node, string prefix) {
			HDC.R(string.Concat(prefix, ' '));
			S(node);
		}
		/// <summary>
		/// Logs each edge from `node.JE()`, then the sum of their `representation.V` values as
		/// angleSum.
		/// </summary>
		internal virtual void S(KSE node) {
			HDC.T(string.Concat(">>>node ", node, " outDeg=", node.VE));
			int angleSum = 0;
			YBE cursor = node.JE();
			while (cursor.O) {
				T(cursor.PE);
				angleSum = angleSum + representation.V(cursor.PE);
				cursor.G();
			}
			HDC.T(string.Concat("<<<node ", node, " angleSum=", angleSum));
		}
	}
}
