/*
 * Keeps a face structure consistent while edges are split into chains of segments through new
 * nodes, faces are split by added edges, and faces are split or merged by removed edges. It can
 * later restore each original edge as one edge carrying the bends of its segments. Per-edge FeF
 * data records whether an edge is original, and per-node FeR markers hold 0, 1 or 2; nodes created
 * by splitting get 2. segmentsMap gives an original edge and each of its segments one shared
 * segment list, originalEdgeMap maps segments back to their original, and L lists originals that
 * currently have segments. Face changes are reported to the registered YOn listeners with the
 * deleted and new faces, and t() undoes the splits and then removes every node marked 1 or 2.
 */
using System;
using zaldaNia.jalsaTro.Algorithms;
using zaldaNia.jalsaTro.Algorithms.Util;

namespace b
{
	internal partial class YOq:YRM
	{
		/// <summary>
		/// An original edge and all of its segments map to the same RU list, so an update to that
		/// list in bE is seen through every one of these keys.
		/// </summary>
		private Yz segmentsMap;
		/// <summary>
		/// Maps a segment to its original edge; jx falls back to the edge itself when there is no
		/// entry.
		/// </summary>
		private Yz originalEdgeMap;
		/// <summary>
		/// Filled lazily by kM, with one FeR per node.
		/// </summary>
		private Rb markerMap;
		/// <summary>
		/// YOn listeners, called in registration order by the notify methods below.
		/// </summary>
		private Rt listeners;

		public YOq(zaldaNia.jalsaTro.Algorithms.Graph graph):base(graph)
		{
			// init maps etc.
			markerMap = graph.fY();
			segmentsMap = graph.fx();
			originalEdgeMap = graph.fx();
			listeners = new Rt();
			// L holds original edges that are currently split into segments; WC, S and a(RU) test
			// membership with L.tu.
			L = new RU();
			// every edge of the initial graph is an original edge
			Rq ec = graph.fp();
			while (ec.h)
			{
				// Marks each edge present at construction as original, so HideEdge hides it with
				// yR and UnhideEdge can later bring it back.
				d(ec.S).b(true);
				ec.G();
			}
		}

		public override void Rf()
		{
			base.Rf();
			bqm.kX(segmentsMap);
			bqm.kX(originalEdgeMap);
			bqm.kv(markerMap);
			L.Clear();
		}

		virtual public void  sa(RL f, int i)
		{
			// kM creates the node's FeR on first access, so a marker can be set on a node never
			// seen before.
			kM(f).Y(i);
		}

		virtual public int d(RL f)
		{
			FeR fe;
			// A node that was never marked reads 0, because a fresh FeR starts with marker 0.
			fe = kM(f);
			return fe.H();
		}

		virtual public bool Wa(RL e)
		{
			return d(e) == 1;
		}

		virtual public void  Wn(RL e)
		{
			sa(e, 1);
		}

		virtual public void  WC(RL e)
		{
			sa(e, 2);
		}

		virtual public bool Wv(RL e)
		{
			return d(e) == 2;
		}

		virtual public bool WI(RL e)
		{
			return d(e) == 0;
		}

		virtual public void  WZ(RL e)
		{
			sa(e, 0);
		}

		virtual public int Y()
		{
			// Counts only nodes with marker 1; nodes marked 2 by the edge splits are not counted.
			int result = 0;
			RR edges = bqm.fu();
			for (RR ec = edges; ec.h; ec.G())
			{
				if (Wa(ec.d))
				{
					result++;
				}
			}
			return result;
		}

		virtual public YfR[] sa(YfR e, Yh x)
		{
			// Passing null for left and right makes S search the face for both edges.
			YfR[] lNewFaces = S(e, x, null, null);
			return lNewFaces;
		}

		virtual public YfR[] S(YfR f, Yh yPos, Yh left, Yh right)
		{
			// A given left or right edge must already belong to face f; otherwise the method
			// throws before anything is changed.
			if (left != null && Y(left) != f)
			{
				throw new System.Exception("Fatal Error in edge to face assignment!");
			}
			if (right != null && Y(right) != f)
			{
				throw new System.Exception("Fatal Error in edge to face assignment!");
			}

			// An endpoint of yPos that carries marker 2 is changed to 1; t() still removes nodes
			// with either marker.
			if (Wv(yPos.R))
			{
				Wn(yPos.R);
			}
			if (Wv(yPos.e))
			{
				Wn(yPos.e);
			}

			//detach face
			U.Remove(f);
			Rq sIter = f.Q();
			//find left edge
			if (left == null)
			{
				// left is the face edge whose e endpoint is yPos.R; the search for right continues
				// from that position, so right is looked for after left in the face order.
				while (sIter.h && sIter.S.e != yPos.R)
				{
					sIter.yU();
				}
				left = sIter.S;
			}
			//find right edge
			if (right == null)
			{
				while (sIter.h && sIter.S.e != yPos.e)
				{
					sIter.yU();
				}
				right = sIter.S;
			}

			Yh opp = H(yPos);
			YfR[] splittedFace = new YfR[2];
			YfR face1 = new YfR(), face2 = new YfR();
			Yh face1Edge, face2Edge;
			if (left.e != yPos.e)
			{
				face1Edge = opp;
				face2Edge = yPos;
			}
			else
			{
				face1Edge = yPos;
				face2Edge = opp;
			}

			d(face1Edge).a(face1);
			d(face2Edge).a(face2);
			// Restarts the walk, moves to left, and steps one past it, so the boundary is
			// collected starting just after left.
			sIter.C();
			while (sIter.h && sIter.S != left)
			{
				sIter.yU();
			}
			sIter.yU();

			// edges between left and right go to the first face
			while (sIter.h && sIter.S != right)
			{
				d(sIter.S).a(face1);
				face1.WL(sIter.S);
				sIter.yU();
			}
			d(right).a(face1);
			face1.WL(right);
			face1.WL(face1Edge);
			U.Add(face1);
			splittedFace[0] = face1;
			sIter.yU();

			// edges between right and left go to the second face
			while (sIter.h && sIter.S != left)
			{
				d(sIter.S).a(face2);
				face2.WL(sIter.S);
				sIter.yU();
			}
			d(left).a(face2);
			face2.WL(left);
			face2.WL(face2Edge);
			U.Add(face2);
			splittedFace[1] = face2;

			// in the case of a change at the outer face
			if (s() == f)
			{
				d(LargerFace(face1, face2));
			}

			bqm.E(face1Edge, u(right), null, Ri.f, Ri.G);
			bqm.E(face2Edge, u(left), null, Ri.f, Ri.G);

			YfR[] deletedFaces = new YfR[1];
			deletedFaces[0] = f;
			YfR[] newFaces = new YfR[2];
			newFaces[0] = face1;
			newFaces[1] = face2;

			// If the splitting edge yPos is original and listed in L, it is dropped from L.
			if (d(yPos).A())
			{
				// edge is an original edge
				Yi v2 = L.tu(yPos);
				if (!(v2 == null))
				{
					L.tt(v2);
				}
			}

			// Listeners receive f as the deleted face and face1, face2 as the new faces, in that
			// order.
			bE(yPos, deletedFaces, newFaces);
			return splittedFace;
		}

		private static YfR LargerFace(YfR f, YfR g)
		{
			// Compares edge counts Q().l. Example: 4 against 6 returns g, and 5 against 5 also
			// returns g.
			return (f.Q().l <= g.Q().l)?g:f;
		}

		virtual public void  PD(Yh lUpper, Yh lLower)
		{
			// With no upper edge and more than two edges at lLower.R, one edge is chosen and the
			// method recurses once with it; at two or fewer it falls through, and lLower gets a
			// new face of its own.
			if (lUpper == null && lLower.R.I > 2)
			{
				// choose an upper edge, preferring one whose face has a single edge
				Yh upper = null;
				for (Rq iter = lLower.R.yI(); iter.h; iter.G())
				{
					Yh candidate = iter.S;
					if (candidate != lLower)
					{
						if (upper == null)
						{
							upper = candidate;
						}
						// A later candidate whose face has exactly one edge overrides the first
						// candidate, so the last such candidate wins.
						if (Y(candidate).Q().l == 1)
						{
							upper = candidate;
						}
					}
				}
				PD(upper, lLower);
				return ;
			}

			YfR newInnerFace = new YfR();
			// The H partner of lLower alone forms the new inner face.
			Yh oppVertex = H(lLower);
			newInnerFace.WL(oppVertex);
			U.Add(newInnerFace);
			d(oppVertex).a(newInnerFace);

			if (lUpper != null)
			{
				YfR lOuterFace = Y(lUpper);
				// V adds lLower into lUpper's face, which is changed in place; that is why the
				// same face object is reported as both deleted and new.
				lOuterFace.V(lUpper, lLower, lUpper);
				d(lLower).a(lOuterFace);
				YfR[] deletedFaces = new YfR[1];
				deletedFaces[0] = lOuterFace;
				YfR[] newFaces = new YfR[2];
				newFaces[0] = newInnerFace;
				newFaces[1] = lOuterFace;
				bE(lLower, deletedFaces, newFaces);
				return ;
			}

			// With no upper edge, lLower alone forms a second new face, and no face is reported as
			// deleted.
			YfR newOuterFace_s = new YfR();
			U.Add(newOuterFace_s);
			d((lLower)).a(newOuterFace_s);
			newOuterFace_s.WL((lLower));

			YfR[] deletedFaces_s = new YfR[0];
			YfR[] newFaces_s = new YfR[2];
			newFaces_s[0] = newInnerFace;
			newFaces_s[1] = newOuterFace_s;
			bE(lLower, deletedFaces_s, newFaces_s);
		}

		virtual public YfR Wv(Yh e)
		{
			// Calls the bE overload that takes two Yh arguments, passing null for both.
			YfR face = bE(e, (Yh) null, (Yh) null);
			return face;
		}

		/// <summary>
		/// Removes e together with its partner u(e), then reports the face change to the listeners
		/// through u(e, deleted, new).
		/// </summary>
		virtual public void  WZ(Yh e)
		{
			Yh opp = u(e);
			YfR[] deletedFaces;
			YfR[] newFaces;

			// When both sides lie in one face, removing the pair cuts that face's boundary into
			// the part between e and opp and the part between opp and e.
			if (Y(e) == Y(opp))
			{
				YfR face1 = Y(e);
				YfR face1opp = new YfR(), face2opp = new YfR();

				deletedFaces = new YfR[1];
				newFaces = new YfR[2];
				newFaces[0] = face1opp;
				newFaces[1] = face2opp;
				deletedFaces[0] = face1;

				U.Remove(face1);
				Rq it = face1.Q();
				// These loops check no end of the iterator, so e and opp must both occur in face1,
				// and yU must wrap past the end for the last loop to reach e again.
				while (it.S != e)
				{
					it.yU();
				}
				it.yU();

				while (it.S != opp)
				{
					face1opp.WL(it.S);
					d(it.S).a(face1opp);
					it.yU();
				}
				it.yU();

				while (it.S != e)
				{
					face2opp.WL(it.S);
					d(it.S).a(face2opp);
					it.yU();
				}

				// An empty part is dropped. If face1 was outer, a non-empty part becomes outer,
				// and the second part wins when both are non-empty.
				if (face1opp.Q().l > 0)
				{
					if (face1 == s())
					{
						d(face1opp);
					}
					U.Add(face1opp);
				}
				if (face2opp.Q().l > 0)
				{
					if (face1 == s())
					{
						d(face2opp);
					}
					U.Add(face2opp);
				}
				// If both parts are empty, the outer face becomes the face given by Q().hd().
				if (face1opp.Q().l == 0 && face2opp.Q().l == 0)
				{
					d(Q().hd());
				}

				HideEdge(e);
				HideEdge(opp);
			}
			else
			{
				// When e and opp lie in different faces, the two faces are merged into one new
				// face.
				YfR toMergeSource, toMergeDest;
				YfR newFace = new YfR();
				toMergeSource = Y(e);
				toMergeDest = Y(opp);
				deletedFaces = new YfR[2];
				newFaces = new YfR[1];
				deletedFaces[0] = toMergeSource;
				deletedFaces[1] = toMergeDest;
				newFaces[0] = newFace;

				Rq itSource = toMergeSource.Q();
				Rq itDest = toMergeDest.Q();
				U.Remove(toMergeSource);
				U.Remove(toMergeDest);

				while (itSource.h)
				{
					Yh current = itSource.S;
					if (current == e)
					{
						// insert the edges of the other face instead of e
						while (itDest.S != opp)
						{
							itDest.yU();
						}
						// Edges of the destination face are taken from just after opp around to
						// just before opp, so neither e nor opp remains in the merged boundary.
						itDest.yU();
						while (itDest.S != opp)
						{
							newFace.WL(itDest.S);
							d(itDest.S).a(newFace);
							itDest.yU();
						}
					}
					else
					{
						newFace.WL(current);
						d(current).a(newFace);
					}
					itSource.G();
				}

				HideEdge(e);
				HideEdge(opp);
				U.Add(newFace);
				// If either merged face was the outer face, the merged face becomes outer.
				if (toMergeSource == s() || toMergeDest == s())
				{
					d(newFace);
				}
			}
			u(e, deletedFaces, newFaces);
		}

		virtual public void  bE(Yh e, RL x, YfR centralvert)
		{
			// Inserts e and its H partner into centralvert in an order chosen by the UW.YS.l test
			// on e.e and x, then assigns both edges to that face.
			Yh opp = H(e);
			if (UW.YS.l<object, object>(e.e, x, 680, '˒'))
				centralvert.Px(e, opp);
			else
				centralvert.Px(opp, e);

			d(e).a(centralvert);
			d(opp).a(centralvert);
		}

		/// <summary>
		/// Splits w and its partner m through one new node marked 2 and returns that node; this is
		/// the one-part case of sa(Yh, int), without the fD direction check.
		/// </summary>
		virtual public RL Wa(Yh w)
		{
			Yh m = u(w);
			RL edge = w.R;
			RL opp = w.e;

			RL newEdge = bqm.p();
			WC(newEdge);

			// Four new edges link the node to both endpoints: e1 and e2 replace w in f1, e3 and e4
			// replace m in f2; p sets false on e1 and e2 and true on e3 and e4.
			Yh e1 = bqm.s(edge, w, newEdge, null, Ri.G, Ri.f);
			d(e1).p(false);
			Yh e2 = bqm.s(newEdge, null, opp, w, Ri.f, Ri.G);
			d(e2).p(false);
			Yh e3 = bqm.s(opp, m, newEdge, null, Ri.G, Ri.f);
			d(e3).p(true);
			Yh e4 = bqm.s(newEdge, null, edge, m, Ri.f, Ri.G);
			d(e4).p(true);

			RU fst = new RU();
			fst.Add(e1);
			fst.Add(e2);

			// Records [e1,e2] as the segments of w before w is hidden; flag 0 selects the split
			// case of bE.
			bE(w, fst, (YCj) 0);

			YfR f1 = Y(w);
			YfR f2 = Y(m);

			d(e1).a(f1);
			d(e2).a(f1);
			d(e3).a(f2);
			d(e4).a(f2);

			f1.V(w, e1, e2);
			f2.V(m, e3, e4);

			// Pairs e1 with e4 and e2 with e3 through u; each pair joins the same two nodes.
			u(e1, e4);
			u(e2, e3);

			// Listeners receive w and the segment array before w and m are hidden.
			sa(w, fst.BC());

			HideEdge(w);
			HideEdge(m);

			return newEdge;
		}

		/// <summary>
		/// Generalizes Wa to a chain of parts new nodes, each marked 2, and returns the segments on
		/// w's side; parts must be at least 1, because newEdges[0] is read.
		/// </summary>
		virtual public RU sa(Yh w, int parts)
		{
			Yh m = u(w);
			RL edge = w.R;
			RL opp = w.e;
			YfR f1 = Y(w), f2 = Y(m);
			RL[] newEdges = new RL[parts];
			// edgeRing lists the nodes along the split edge. Example: parts 2 gives [w.R, n0, n1,
			// w.e], so w's side becomes w.R-n0, n0-n1, n1-w.e.
			RL[] edgeRing = new RL[parts + 2];

			// fD(w) decides whether the segments are recorded for m with e2Rule or for w with
			// e1Rule; it also sets the p flags, rev on w's side and !rev on m's side.
			bool rev = fD(w);

			edgeRing[0] = edge;
			edgeRing[parts + 1] = opp;

			for (int i = 0; i < parts; i++)
			{
				newEdges[i] = bqm.p();
				edgeRing[i + 1] = newEdges[i];
				WC(newEdges[i]);
			}

			RU e1Rule = new RU();
			RU e2Rule = new RU();

			Yh first = bqm.s(edge, w, newEdges[0], null, Ri.G, Ri.f);
			e1Rule.Y((object) first);
			Yh last = bqm.s(newEdges[0], null, edge, m, Ri.f, Ri.G);
			e2Rule.u((object) last);
			// Each segment is paired through u with the segment on the other side that joins the
			// same two nodes.
			u(first, last);

			//handle inner ones
			for (int i = 1; i < parts; i++)
			{
				// Inner segments join two new nodes, so bqm.o creates them without the positioning
				// arguments used for the end segments.
				Yh newFirst = bqm.o(edgeRing[i], edgeRing[i + 1]);
				Yh newFirstOpp = bqm.o(edgeRing[i + 1], edgeRing[i]);
				e1Rule.Y((object) newFirst);
				e2Rule.u((object) newFirstOpp);
				u(newFirst, newFirstOpp);
			}

			Yh last2 = bqm.s(newEdges[parts - 1], null, opp, w, Ri.f, Ri.G);
			e1Rule.Y((object) last2);
			Yh first2 = bqm.s(opp, m, newEdges[parts - 1], null, Ri.G, Ri.f);
			e2Rule.u((object) first2);
			u(last2, first2);

			if (rev)
			{
				bE(m, e2Rule, (YCj) 0);
			}
			else
			{
				bE(w, e1Rule, (YCj) 0);
			}

			// Listeners receive e1Rule whichever way rev points.
			sa(w, e1Rule.BC());

			HideEdge(w);
			HideEdge(m);

			for (Rq it = e1Rule.A(); it.h; it.G())
			{
				Yh temp = it.S;
				d(temp).a((f1));
				d(temp).p(rev);
			}

			for (Rq it = e2Rule.A(); it.h; it.G())
			{
				Yh temp = it.S;
				d(temp).a((f2));
				d(temp).p(!rev);
			}

			// Px replaces w in f1 with e1Rule, and m in f2 with e2Rule.
			f1.Px(w, e1Rule);
			f2.Px(m, e2Rule);

			return e1Rule;
		}

		virtual public void  b(YOn lnr)
		{
			listeners.Add(lnr);
		}

		virtual public void  a(YOn lnr)
		{
			// Only a registered listener is removed; an unknown listener is ignored.
			int i = listeners.IndexOf(lnr);

			if (i >= 0)
				listeners.Remove(i);
		}

		virtual protected internal void  sa(Yh x, Yh[] path1)
		{
			// The count is read on every pass, so a listener added during a callback is also
			// called.
			for (int i = 0; i < listeners.get_Count();)
			{
				YOn l = (YOn) (listeners.f(i));
				l.sR(x, path1);
				++i;
			}
		}

		virtual protected void  sa(Yh[] path1, Yh x)
		{
			for (int i = 0; i < listeners.get_Count();)
			{
				YOn l = (YOn) (listeners.f(i));
				l.sP(path1, x);
				++i;
			}
		}

		virtual protected void  bE(Yh x, YfR[] deletedFaces, YfR[] newFaces)
		{
			for (int i = 0; i < listeners.get_Count();)
			{
				YOn l = (YOn) (listeners.f(i));
				l.bR(x, deletedFaces, newFaces);
				++i;
			}
		}

		virtual protected void  u(Yh lUpper, YfR[] deletedFaces, YfR[] newFaces)
		{
			for (int i = 0; i < listeners.get_Count();)
			{
				YOn l = (YOn) (listeners.f(i));
				l.bP(lUpper, deletedFaces, newFaces);
				++i;
			}
		}

		/// <summary> Returns the segments into which the original edge was divided.
		/// </summary>
		virtual public Rq WC(Yh e)
		{
			// check whether e is an original edge
			Yi er = L.tu(e);

			RU l;

			// An edge not in L is its own single segment; for an edge in L, the shared list from
			// segmentsMap is returned.
			if (er == null)
			{
				l = new RU();
				l.Add(e);
				return l.A();
			}

			l = (RU) (segmentsMap.j((object) e));

			return l.A();
		}

		virtual public Yh jx(Yh e)
		{
			// A segment maps to its original; any other edge maps to itself.
			Yh c = (Yh) (originalEdgeMap.j((object) e));

			if (c == null)
			{
				c = e;
			}

			return c;
		}

		virtual public void  bE(Yh v, RU listOfEdges, YCj flag)
		{
			// Flag 0 records a split of v into listOfEdges. Example: splitting w into [e1,e2] maps
			// w, e1 and e2 to that list and e1, e2 to w; splitting e1 later into [a,b] changes the
			// list to [a,b,e2], with a and b mapped to w.
			if ((int) flag == 0)
			{
				if (d(v).A())
				{
					// original edge: its segments are the given edges
					if (L.tu(v) == null)
					{
						L.Add(v);
					}
					segmentsMap.j((object) v, (object) listOfEdges);
					for (Rq it = listOfEdges.A(); it.h; it.G())
					{
						Yh e = it.S;
						originalEdgeMap.j((object) e, (object) v);
						segmentsMap.j((object) e, (object) listOfEdges);
					}
				}
				else
				{
					// a segment is split again: replace it by the new segments
					RU segments = (RU) segmentsMap.j((object) v);
					Yi cell = segments.tu(v);
					Yh original = (Yh) originalEdgeMap.j(cell.C);
					Yi insertAfter = cell;
					for (Rq it = listOfEdges.A(); it.h; it.G())
					{
						Yh e = it.S;
						originalEdgeMap.j((object) e, (object) original);
						// Each new edge is inserted after the previous one, so the new edges keep
						// listOfEdges order in v's place, and v's cell is removed afterwards.
						segments.X(e, insertAfter);
						insertAfter = segments.Q(insertAfter);
					}
					segments.tt(cell);
					// Every member of the list is pointed at the same list object, so all segments
					// keep sharing it.
					for (Rq it = segments.A(); it.h; it.G())
					{
						segmentsMap.j((object) it.S, (object) segments);
					}
				}
			}
			else if ((int) flag == 1)
			{
				// segments are joined into v
				Rq it = listOfEdges.A();
				// v takes over the segment list and the original of the first segment being
				// joined.
				segmentsMap.j((object) v, segmentsMap.j((object) it.S));
				originalEdgeMap.j((object) v, originalEdgeMap.j((object) it.S));
				RU segments = (RU) segmentsMap.j((object) v);
				Yi cell = segments.tu(it.S);
				segments.O((object) v, cell);
				// The joined edges must be consecutive in the list, starting at the first one; any
				// mismatch throws.
				for (; it.h; it.G())
				{
					if ((object) it.S != segments.tH(cell))
					{
						throw new System.Exception("WRONG SEGMENTS IN EDGE RECOVERY");
					}
					Yi next = segments.Q(cell);
					segments.tt(cell);
					cell = next;
				}
				// When v is the only segment left, the original is whole again, so it leaves L and
				// is marked original.
				if (segments.C == 1)
				{
					L.Remove((object) v);
					Wn(v);
				}
			}
			else
			{
				throw new System.Exception("UNSPECIFIED EDGE RECOVERY");
			}
		}

		virtual public void  t()
		{
			// bqm is cast to RW to read and set point data on edges.
			RW sbs = (RW) (object) bqm;
			Yf polyLine = new Yf();
			Rq it = L.A();

			// recreate the original edges with the bends of their segments
			while (it.h)
			{
				polyLine.Clear();
				Yh e = it.S;
				UnhideEdge(e);
				Rq segIt = ((RU) segmentsMap.j((object) e)).A();
				// The polyline is built from each segment's points in list order, and the point of
				// the segment's e node is added whenever that node is marked 2.
				if (segIt != null && segIt.h)
				{
					while (segIt.h)
					{
						Yf points = sbs.lP(segIt.S);
						polyLine.tF(points);
						if (Wv(segIt.S.e))
						{
							polyLine.Add(sbs.Y(segIt.S.e));
						}
						segIt.G();
					}
					// C() and v() reposition the segment iterator so that lV reads one end segment
					// and lX the other; both values are set on e.
					sbs.G(e, polyLine);
					segIt.C();
					sbs.p(e, sbs.lV(segIt.S));
					segIt.v();
					sbs.H(e, sbs.lX(segIt.S));
				}
				// Only the entry for e is cleared; the segments keep their own entries.
				segmentsMap.j((object) it.S, (object) null);
				it.G();
			}

			L.Clear();

			// After all originals are restored, nodes marked 1 or 2 are removed along with their
			// edges.
			for (RR nc = bqm.fu(); nc.h; nc.G())
			{
				if (Wa(nc.d) || Wv(nc.d))
				{
					RemoveNode(nc.d);
				}
			}
		}

		virtual public void  a(RU angIter)
		{
			for (Rq cu = angIter.A(); cu.h; cu.G())
			{
				// An edge not in L is removed directly with WZ; an original edge in L is removed
				// segment by segment.
				Yi found = L.tu(cu.S);
				if (found == null)
				{
					WZ(cu.S);
				}
				else
				{
					RY touchedNodes = new RY();
					RU segments = (RU) segmentsMap.j((object) cu.S);
					L.tt(found);
					for (Rq segIt = segments.A(); segIt.h; segIt.G())
					{
						Yh segment = segIt.S;
						WZ(segment);
						// Segment end nodes other than the original's e endpoint are collected and
						// then passed to jx.
						if (segment.e != cu.S.e)
						{
							touchedNodes.Add(segIt.S.e);
						}
					}
					for (RR nc = touchedNodes.H(); nc.h; nc.G())
					{
						jx(nc.d);
					}
				}
			}
		}

		virtual public void  Wn(Yh e)
		{
			d(e).b(true);
		}

		virtual protected YOq.FeR kM(RL c)
		{
			// Creates and stores a FeR through hp on first access, so later calls for the same
			// node return the same object.
			YOq.FeR lr = (YOq.FeR) markerMap.j((object) c);
			if (lr == null)
			{
				lr = hp();
				markerMap.j((object) c, (object) lr);
			}

			return lr;
		}

		virtual protected YOq.FeR hp()
		{
			return new YOq.FeR();
		}

		virtual protected YOq.FeF d(Yh c)
		{
			YOq.FeF lr = (YOq.FeF) fi(c);
			return lr;
		}

		virtual protected YOq.FeF hW()
		{
			return new YOq.FeF();
		}

		protected override YRM.FSe RT()
		{
			// Makes the base class create FeF objects, so the cast in d(Yh) holds for edge data
			// created through RT.
			return hW();
		}

		private void  HideEdge(Yh poly_e)
		{
			// Original edges are hidden with yR and other edges with e; UnhideEdge accepts only
			// original edges.
			if (d(poly_e).A())
				bqm.yR(poly_e);
			else
				bqm.e(poly_e);
		}

		private void  UnhideEdge(Yh poly_e)
		{
			if (d(poly_e).A())
				bqm.yP(poly_e);
			else
				throw new System.Exception("Tried to reinsert non-original edge !");
		}

		private void  RemoveNode(RL wd)
		{
			// Every edge returned by ye() is hidden before bqm.t removes the node.
			for (Rq ld_ed_it = wd.ye(); ld_ed_it.h; ld_ed_it.G())
			{
				HideEdge(ld_ed_it.S);
			}

			bqm.t(wd);
		}

		virtual public void  a(bool sbpp)
		{
			Rq cur_rsp_it = L.A();
			// With sbpp true, each segment is logged with its original; with false, each original
			// is logged with its segment list.
			global::b.Rf.h(0, "Edge recovery info:");

			if (sbpp)
			{
				while (cur_rsp_it.h)
				{
					Yh e = cur_rsp_it.S;
					Rq it = ((RU) segmentsMap.j((object) e)).A();

					while (it.h)
					{
						global::b.Rf.h(0, EY.t(new object[] { "    segment: ", it.S, " org. Edge: ", (Yh) originalEdgeMap.j((object) it.S) }, 917, 938));
						it.G();
					}
					cur_rsp_it.G();
				}
			}
			else
			{
				while (cur_rsp_it.h)
				{
					Yh e = cur_rsp_it.S;
					RU segments = (RU) segmentsMap.j((object) e);
					global::b.Rf.h(0, EY.t(new object[] { "edge: ", e, " segments: ", segments }, 92, 99));
					cur_rsp_it.G();
				}
			}
		}

		public class FeF:YRM.FSe
		{
			/// <summary>
			/// Set to true by the constructor for the initial edges, by Wn(Yh), and by the flag-1
			/// join in bE when a single segment remains.
			/// </summary>
			private bool isOriginal;

			internal virtual bool A()
			{
				return isOriginal;
			}

			internal virtual void  b(bool original)
			{
				isOriginal = original;
			}
		}

		public sealed class FeR
		{
			/// <summary>
			/// Starts at 0; the methods of YOq use the values 0, 1 and 2.
			/// </summary>
			private int marker;

			internal void  Y(int val)
			{
				marker = val;
			}

			internal int H()
			{
				return marker;
			}
		}
	}
}
