/*
 * Keeps a planar embedding whose edges can be split at dummy nodes, and records for each split
 * edge the ordered path of segments that replaces it. NHj edge info flags which edges are
 * original, and NHc node info holds a type: 0 by default, 2 for a node made by a split, and 1 once
 * Q inserts an edge that ends there. The split methods yG and wu remove an edge pair, patch both
 * adjacent faces and record the path through SV mode 0. yl joins segments again through SV mode 1,
 * and E reinserts every original edge and then deletes the dummy nodes. Face-changing operations
 * are reported to registered DjL listeners.
 */
using System;
namespace S
{
	internal partial class DuC : DLq
	{
		/// <summary>
		/// Maps each split original edge, and each of its segments, to one shared eM path whose
		/// segments run in order from source to target, as P checks.
		/// </summary>
		private eL segmentPaths;

		/// <summary>
		/// Maps each segment to the original edge it belongs to. yl(Dz) falls back to the edge
		/// itself when there is no entry.
		/// </summary>
		private eL originalEdges;

		/// <summary>
		/// Per-node NHc entries, which AS creates on first use.
		/// </summary>
		private eX nodeTypes;

		private KD listeners;

		public DuC(zaldaNia.jalsaTro.Algorithms.Graph c)
			: base(c)
		{
			nodeTypes = c.pN();
			segmentPaths = c.pb();
			originalEdges = c.pb();
			listeners = new KD();
			// o lists the original edges that currently have a segment path. E, P and a(bool)
			// iterate it.
			o = new eM();
			eD edgeCursor = c.pj();
			// Every edge present at construction is flagged original. That flag later decides
			// whether RemoveEdge uses z or H and whether ReinsertEdge accepts the edge.
			while (edgeCursor.L)
			{
				d(edgeCursor.h).b(true);
				((Df)edgeCursor).h();
			}
		}

		public override void eO()
		{
			base.eO();
			cbp.DQ(segmentPaths);
			cbp.DQ(originalEdges);
			cbp.DX(nodeTypes);
			o.Clear();
		}

		public virtual void wu(eP c, int e)
		{
			AS(c).U(e);
		}

		public virtual int d(eP c)
		{
			return AS(c).I();
		}

		public virtual bool yG(eP c)
		{
			return d(c) == 1;
		}

		public virtual void yV(eP c)
		{
			this.wu(c, 1);
		}

		public virtual void yT(eP c)
		{
			this.wu(c, 2);
		}

		public virtual bool yx(eP c)
		{
			return d(c) == 2;
		}

		public virtual bool yj(eP c)
		{
			return d(c) == 0;
		}

		public virtual void yN(eP c)
		{
			this.wu(c, 0);
		}

		/// <summary>
		/// Counts the type-1 nodes, which are split nodes that an inserted edge has reached.
		/// </summary>
		public virtual int X()
		{
			int count = 0;
			eR nodeCursor = cbp.pL();
			while (nodeCursor.L)
			{
				if (this.yG(nodeCursor.A))
				{
					count++;
				}
				nodeCursor.h();
			}
			return count;
		}

		public virtual DRG[] wu(DRG c, Dz e)
		{
			DRG[] faces = Q(c, e, null, null);
			return faces;
		}

		/// <summary>
		/// Inserts e across face c and splits c into two faces, each bounded by one direction of e.
		/// f and i are boundary edges of c that end at e's source and at e's target; when null,
		/// they are found by scanning the boundary. Passing an edge from another face throws.
		/// </summary>
		public virtual DRG[] Q(DRG c, Dz e, Dz f, Dz i)
		{
			if (f != null && v(f) != c)
			{
				throw new Exception("Fatal Error in edge to face assignment!");
			}
			if (i != null && v(i) != c)
			{
				throw new Exception("Fatal Error in edge to face assignment!");
			}
			// A type-2 split node touched by the new edge becomes type 1.
			if (yx(e.c))
			{
				yV(e.c);
			}
			if (yx(e.J))
			{
				yV(e.J);
			}
			h.Remove(c);
			eD cursor = c.Q();
			if (f == null)
			{
				while (cursor.L && cursor.h.J != e.c)
				{
					cursor.Ob();
				}
				f = cursor.h;
			}
			if (i == null)
			{
				while (cursor.L && cursor.h.J != e.J)
				{
					cursor.Ob();
				}
				i = cursor.h;
			}
			Dz reverse = Q(e);
			DRG[] result = new DRG[2];
			DRG firstFace = new DRG();
			DRG secondFace = new DRG();
			Dz firstSide;
			Dz secondSide;
			// If f does not already end at e's target, the reverse edge closes the first face
			// (f→…→i) and e closes the second; otherwise the roles swap.
			if (f.J != e.J)
			{
				firstSide = reverse;
				secondSide = e;
			}
			else
			{
				firstSide = e;
				secondSide = reverse;
			}
			d(firstSide).a(firstFace);
			d(secondSide).a(secondFace);
			// Resets to the boundary start, finds f and begins collecting the first face just
			// after it, up to and including i.
			cursor.y();
			while (cursor.L && cursor.h != f)
			{
				cursor.Ob();
			}
			cursor.Ob();
			while (cursor.L && cursor.h != i)
			{
				d(cursor.h).a(firstFace);
				firstFace.Ck(cursor.h);
				cursor.Ob();
			}
			d(i).a(firstFace);
			firstFace.Ck(i);
			firstFace.Ck(firstSide);
			h.Add(firstFace);
			result[0] = firstFace;
			// The walk from after i back to f passes the end of the boundary list, so it needs Ob
			// to move cyclically.
			cursor.Ob();
			while (cursor.L && cursor.h != f)
			{
				d(cursor.h).a(secondFace);
				secondFace.Ck(cursor.h);
				cursor.Ob();
			}
			d(f).a(secondFace);
			secondFace.Ck(f);
			secondFace.Ck(secondSide);
			h.Add(secondFace);
			result[1] = secondFace;
			// When c was the face returned by s(), that role passes to whichever new face has more
			// boundary edges.
			if (s() == c)
			{
				d(LargerFace(firstFace, secondFace));
			}
			cbp.E(firstSide, ((DLq)this).H(i), null, S.eO.T, S.eO.X);
			cbp.E(secondSide, ((DLq)this).H(f), null, S.eO.T, S.eO.X);
			DRG[] oldFaces = new DRG[1] { c };
			DRG[] newFaces = new DRG[2] { firstFace, secondFace };
			// Inserting an original edge ends any recorded segment path for it, so the edge leaves
			// o.
			if (d(e).I())
			{
				Dn cell = o.G(e);
				if (cell != null)
				{
					o.C(cell);
				}
			}
			SV(e, oldFaces, newFaces);
			return result;
		}

		/// <summary>
		/// Compares boundary edge counts. On a tie the second face e wins.
		/// </summary>
		private static DRG LargerFace(DRG c, DRG e)
		{
			DRG face = ((c.Q().D <= e.Q().D) ? e : c);
			return face;
		}

		/// <summary>
		/// Adds e together with a new reverse edge. When c is null and e's source has degree above
		/// 2, it first picks an edge at that source as c, preferring one whose face has a single
		/// boundary edge and otherwise taking the first one other than e. With a c, e is placed
		/// into c's face. Without one, e and its reverse each get a new face, and listeners receive
		/// no old face.
		/// </summary>
		public virtual void P(Dz c, Dz e)
		{
			if (c == null && e.c.L > 2)
			{
				Dz candidate = null;
				eD edgeCursor = e.c.I();
				while (edgeCursor.L)
				{
					Dz current = edgeCursor.h;
					if (e != current)
					{
						if (candidate == null)
						{
							candidate = current;
						}
						if (v(current).Q().D == 1)
						{
							candidate = current;
						}
					}
					((Df)edgeCursor).h();
				}
				P(candidate, e);
				return;
			}
			DRG newFace = new DRG();
			Dz reverse = Q(e);
			newFace.Ck(reverse);
			h.Add(newFace);
			d(reverse).a(newFace);
			if (c != null)
			{
				DRG face = v(c);
				face.L(c, e, c);
				d(e).a(face);
				DRG[] oldFaces = new DRG[1] { face };
				DRG[] newFaces = new DRG[2] { newFace, face };
				SV(e, oldFaces, newFaces);
			}
			else
			{
				DRG otherFace = new DRG();
				h.Add(otherFace);
				d(e).a(otherFace);
				otherFace.Ck(e);
				DRG[] oldFaces = new DRG[0];
				DRG[] newFaces = new DRG[2] { newFace, otherFace };
				SV(e, oldFaces, newFaces);
			}
		}

		public virtual DRG yx(Dz c)
		{
			DRG face = SV(c, (Dz)null, (Dz)null);
			return face;
		}

		/// <summary>
		/// Removes c and its reverse. If both lie on the same face, that face splits into the
		/// boundary run from c to the reverse and the run from the reverse back to c. Only
		/// non-empty runs are kept, and when both are empty K().hd() receives the s() role.
		/// Otherwise the two faces merge, with c replaced by the other face's boundary taken from
		/// after the reverse around to it.
		/// </summary>
		public virtual void yN(Dz c)
		{
			Dz reverse = ((DLq)this).H(c);
			DRG[] oldFaces;
			DRG[] newFaces;
			if (v(c) == v(reverse))
			{
				DRG face = v(c);
				DRG firstFace = new DRG();
				DRG secondFace = new DRG();
				oldFaces = new DRG[1] { face };
				newFaces = new DRG[2] { firstFace, secondFace };
				h.Remove(face);
				eD cursor = face.Q();
				while (cursor.h != c)
				{
					cursor.Ob();
				}
				cursor.Ob();
				while (cursor.h != reverse)
				{
					firstFace.Ck(cursor.h);
					d(cursor.h).a(firstFace);
					cursor.Ob();
				}
				cursor.Ob();
				while (cursor.h != c)
				{
					secondFace.Ck(cursor.h);
					d(cursor.h).a(secondFace);
					cursor.Ob();
				}
				if (firstFace.Q().D > 0)
				{
					if (face == s())
					{
						d(firstFace);
					}
					h.Add(firstFace);
				}
				if (secondFace.Q().D > 0)
				{
					// If both new faces are non-empty, the second call runs last, so secondFace
					// ends up with the s() role.
					if (face == s())
					{
						d(secondFace);
					}
					h.Add(secondFace);
				}
				if (firstFace.Q().D == 0 && secondFace.Q().D == 0)
				{
					d(K().hd());
				}
				RemoveEdge(c);
				RemoveEdge(reverse);
			}
			else
			{
				DRG face = v(c);
				DRG otherFace = v(reverse);
				DRG mergedFace = new DRG();
				oldFaces = new DRG[2] { face, otherFace };
				newFaces = new DRG[1] { mergedFace };
				eD cursor = face.Q();
				eD otherCursor = otherFace.Q();
				h.Remove(face);
				h.Remove(otherFace);
				while (cursor.L)
				{
					Dz current = cursor.h;
					if (current == c)
					{
						while (otherCursor.h != reverse)
						{
							otherCursor.Ob();
						}
						otherCursor.Ob();
						while (otherCursor.h != reverse)
						{
							mergedFace.Ck(otherCursor.h);
							d(otherCursor.h).a(mergedFace);
							otherCursor.Ob();
						}
					}
					else
					{
						mergedFace.Ck(current);
						d(current).a(mergedFace);
					}
					((Df)cursor).h();
				}
				RemoveEdge(c);
				RemoveEdge(reverse);
				h.Add(mergedFace);
				if (face == s() || otherFace == s())
				{
					d(mergedFace);
				}
			}
			F(c, oldFaces, newFaces);
		}

		/// <summary>
		/// Adds c and its reverse to face f, with their order set by the Dnv.e test on c's target
		/// and e. Both directions then belong to f.
		/// </summary>
		public virtual void SV(Dz c, eP e, DRG f)
		{
			Dz reverse = Q(c);
			if (Dnv.e<object, object>(c.J, e, 140, '\u008a'))
			{
				f.dO(c, reverse);
			}
			else
			{
				f.dO(reverse, c);
			}
			d(c).a(f);
			d(reverse).a(f);
		}

		/// <summary>
		/// Splits c at one new type-2 node into source→dummy→target, with two reverse segments
		/// dummy←target and source←dummy. It patches both faces, records the path under c, tells
		/// listeners, removes the old pair and returns the dummy.
		/// </summary>
		public virtual eP yG(Dz c)
		{
			Dz reverse = ((DLq)this).H(c);
			eP source = c.c;
			eP target = c.J;
			eP dummy = cbp.W();
			this.yT(dummy);
			Dz firstSegment = cbp.E(source, c, dummy, null, S.eO.X, S.eO.T);
			d(firstSegment).I(false);
			Dz secondSegment = cbp.E(dummy, null, target, c, S.eO.T, S.eO.X);
			d(secondSegment).I(false);
			Dz firstReverse = cbp.E(target, reverse, dummy, null, S.eO.X, S.eO.T);
			d(firstReverse).I(true);
			Dz secondReverse = cbp.E(dummy, null, source, reverse, S.eO.T, S.eO.X);
			d(secondReverse).I(true);
			eM segments = new eM();
			segments.Add(firstSegment);
			segments.Add(secondSegment);
			SV(c, segments, (DnD)0);
			DRG face = v(c);
			DRG reverseFace = v(reverse);
			d(firstSegment).a(face);
			d(secondSegment).a(face);
			d(firstReverse).a(reverseFace);
			d(secondReverse).a(reverseFace);
			face.L(c, firstSegment, secondSegment);
			reverseFace.L(reverse, firstReverse, secondReverse);
			L(firstSegment, secondReverse);
			L(secondSegment, firstReverse);
			this.wu(c, segments.P());
			RemoveEdge(c);
			RemoveEdge(reverse);
			return dummy;
		}

		/// <summary>
		/// Splits c into e+1 segments through e new type-2 nodes, so e must be at least 1. For
		/// example, e=2 builds pathNodes [source, d0, d1, target] and the segments source→d0, d0→d1
		/// and d1→target, each paired with a reverse segment. The first and last segments are
		/// created with cbp.E relative to c or its reverse, and the middle ones with cbp.Q.
		/// </summary>
		public virtual eM wu(Dz c, int e)
		{
			Dz reverse = ((DLq)this).H(c);
			eP source = c.c;
			eP target = c.J;
			DRG face = v(c);
			DRG reverseFace = v(reverse);
			eP[] dummies = new eP[e];
			eP[] pathNodes = new eP[e + 2];
			bool forward = K(c);
			pathNodes[0] = source;
			pathNodes[e + 1] = target;
			for (int index = 0; index < e; index++)
			{
				dummies[index] = cbp.W();
				pathNodes[index + 1] = dummies[index];
				this.yT(dummies[index]);
			}
			eM segments = new eM();
			eM reverseSegments = new eM();
			Dz firstSegment = cbp.E(source, c, dummies[0], null, S.eO.X, S.eO.T);
			segments.K(firstSegment);
			Dz firstReverse = cbp.E(dummies[0], null, source, reverse, S.eO.T, S.eO.X);
			reverseSegments.e(firstReverse);
			L(firstSegment, firstReverse);
			for (int index = 1; index < e; index++)
			{
				Dz segment = cbp.Q(pathNodes[index], pathNodes[index + 1]);
				Dz reverseSegment = cbp.Q(pathNodes[index + 1], pathNodes[index]);
				segments.K(segment);
				reverseSegments.e(reverseSegment);
				L(segment, reverseSegment);
			}
			Dz lastSegment = cbp.E(dummies[e - 1], null, target, c, S.eO.T, S.eO.X);
			segments.K(lastSegment);
			Dz lastReverse = cbp.E(target, reverse, dummies[e - 1], null, S.eO.X, S.eO.T);
			reverseSegments.e(lastReverse);
			L(lastSegment, lastReverse);
			// The path is recorded under whichever edge of the pair is not K, which matches P,
			// where K edges need no covering path.
			if (forward)
			{
				SV(reverse, reverseSegments, (DnD)0);
			}
			else
			{
				SV(c, segments, (DnD)0);
			}
			this.wu(c, segments.P());
			RemoveEdge(c);
			RemoveEdge(reverse);
			eD segmentCursor = segments.c();
			while (segmentCursor.L)
			{
				Dz segment = segmentCursor.h;
				d(segment).a(face);
				d(segment).I(forward);
				((Df)segmentCursor).h();
			}
			eD reverseCursor = reverseSegments.c();
			while (reverseCursor.L)
			{
				Dz reverseSegment = reverseCursor.h;
				d(reverseSegment).a(reverseFace);
				d(reverseSegment).I(!forward);
				((Df)reverseCursor).h();
			}
			face.dO(c, segments);
			reverseFace.dO(reverse, reverseSegments);
			return segments;
		}

		/// <summary>
		/// Dissolves node c, which must have exactly two in-edges and two out-edges, by joining its
		/// incoming and outgoing segments into one edge pair. The original edge is reinserted when
		/// its endpoints match; otherwise a new edge is created. The segment path is then shortened
		/// through SV mode 1.
		/// </summary>
		public virtual Dz yl(eP c)
		{
			eM segments = new eM();
			if (c.D != 2 || c.e != 2)
			{
				throw new Exception("Node is not a crossing");
			}
			eD cursor = c.v();
			Dz firstIn = cursor.h;
			((Df)cursor).h();
			Dz secondIn = cursor.h;
			cursor = c.I();
			Dz firstOut = cursor.h;
			((Df)cursor).h();
			Dz secondOut = cursor.h;
			Dz inEdge;
			Dz otherIn;
			// inEdge is the incoming edge that is not K. outEdge is the outgoing edge that is not
			// inEdge's reverse.
			if (K(firstIn))
			{
				inEdge = secondIn;
				otherIn = firstIn;
			}
			else
			{
				inEdge = firstIn;
				otherIn = secondIn;
			}
			Dz outEdge;
			Dz otherOut;
			if (firstOut == ((DLq)this).H(inEdge))
			{
				outEdge = secondOut;
				otherOut = firstOut;
			}
			else
			{
				outEdge = firstOut;
				otherOut = secondOut;
			}
			Dz original = (Dz)originalEdges.u(inEdge);
			Dz restored;
			if (inEdge.c == original.c && outEdge.J == original.J)
			{
				ReinsertEdge(original);
				restored = original;
			}
			else
			{
				restored = cbp.Q(inEdge.c, outEdge.J);
			}
			Dz restoredReverse = Q(restored);
			// The other pair must line up with the reverse of the restored edge, or the node's
			// edges do not form two opposite paths.
			if (otherIn.c != restoredReverse.c || otherOut.J != restoredReverse.J)
			{
				throw new Exception("Reverse Edge Restauration failed!");
			}
			DRG inFace = v(inEdge);
			inFace.W(inEdge, outEdge, restored);
			d(restored).a(inFace);
			DRG otherFace = v(otherIn);
			otherFace.W(otherIn, otherOut, restoredReverse);
			d(restoredReverse).a(otherFace);
			RemoveNode(c);
			segments.e(outEdge);
			segments.e(inEdge);
			// The list is [inEdge, outEdge], so mode 1 replaces those two neighbouring path
			// entries with restored.
			SV(restored, segments, (DnD)1);
			this.wu(segments.P(), restored);
			return restored;
		}

		public virtual void b(DjL c)
		{
			listeners.Add(c);
		}

		public virtual void a(DjL c)
		{
			int index = listeners.IndexOf(c);
			if (index >= 0)
			{
				listeners.Remove(index);
			}
		}

		/// <summary>
		/// The four protected methods below fan out one event each to listeners in registration
		/// order.
		/// </summary>
		protected internal virtual void wu(Dz c, Dz[] e)
		{
			for (int index = 0; index < listeners.get_Count(); index++)
			{
				DjL listener = (DjL)listeners.A(index);
				listener.wd(c, e);
			}
		}

		protected virtual void wu(Dz[] c, Dz e)
		{
			for (int index = 0; index < listeners.get_Count(); index++)
			{
				DjL listener = (DjL)listeners.A(index);
				listener.wf(c, e);
			}
		}

		protected virtual void SV(Dz c, DRG[] e, DRG[] f)
		{
			for (int index = 0; index < listeners.get_Count(); index++)
			{
				DjL listener = (DjL)listeners.A(index);
				listener.Se(c, e, f);
			}
		}

		protected virtual void F(Dz c, DRG[] e, DRG[] f)
		{
			for (int index = 0; index < listeners.get_Count(); index++)
			{
				DjL listener = (DjL)listeners.A(index);
				listener.Sd(c, e, f);
			}
		}

		/// <summary>
		/// Gives a cursor over c's recorded path, or over a one-element list holding just c when c
		/// is not in o.
		/// </summary>
		public virtual eD yT(Dz c)
		{
			Dn cell = o.G(c);
			eM single;
			if (cell == null)
			{
				single = new eM();
				single.Add(c);
				return single.c();
			}
			eM path = (eM)segmentPaths.u(c);
			return path.c();
		}

		public virtual Dz yl(Dz c)
		{
			Dz original = (Dz)originalEdges.u(c);
			if (original == null)
			{
				original = c;
			}
			return original;
		}

		/// <summary>
		/// Mode 0 records that c was split into e. An original c starts its own path. A c that is
		/// already a segment has its entry in the shared path replaced by e's segments, which
		/// inherit c's original edge. Mode 1 merges the consecutive segments in e into c. Any other
		/// mode throws.
		/// </summary>
		public virtual void SV(Dz c, eM e, DnD f)
		{
			if (f == (DnD)0)
			{
				if (d(c).I())
				{
					Dn cell = o.G(c);
					if (cell == null)
					{
						o.Add(c);
					}
					segmentPaths.h(c, e);
					eD segmentCursor = e.c();
					while (segmentCursor.L)
					{
						Dz segment = segmentCursor.h;
						originalEdges.h(segment, c);
						segmentPaths.h(segment, e);
						((Df)segmentCursor).h();
					}
				}
				else
				{
					eM path = (eM)segmentPaths.u(c);
					Dn splitCell = path.G(c);
					Dz original = (Dz)originalEdges.u(splitCell.a);
					// Each new segment is added relative to insertCell, and insertCell then moves
					// with path.P, which keeps e's order. The old cell is removed afterwards, and
					// every segment is remapped to the updated path.
					Dn insertCell = splitCell;
					eD segmentCursor = e.c();
					while (segmentCursor.L)
					{
						Dz segment = segmentCursor.h;
						originalEdges.h(segment, original);
						path.K(segment, insertCell);
						insertCell = path.P(insertCell);
						((Df)segmentCursor).h();
					}
					path.C(splitCell);
					eD pathCursor = path.c();
					while (pathCursor.L)
					{
						segmentPaths.h(pathCursor.h, path);
						((Df)pathCursor).h();
					}
				}
				return;
			}
			if (f != (DnD)1)
			{
				throw new Exception("UNSPECIFIED EDGE RECOVERY");
			}
			// c takes the path and the original of e's first segment and is placed at that
			// segment's cell. Each listed segment must then be the next entry. For example, the
			// path [a, in, out, b] with e=[in, out] becomes [a, c, b].
			eD cursor = e.c();
			segmentPaths.h(c, segmentPaths.u(cursor.h));
			originalEdges.h(c, originalEdges.u(cursor.h));
			eM mergedPath = (eM)segmentPaths.u(c);
			Dn current = mergedPath.G(cursor.h);
			mergedPath.L(c, current);
			while (cursor.L)
			{
				if (cursor.h != mergedPath.H(current))
				{
					throw new Exception("WRONG SEGMENTS IN EDGE RECOVERY");
				}
				Dn next = mergedPath.P(current);
				mergedPath.C(current);
				current = next;
				((Df)cursor).h();
			}
			// A path left with one entry means c spans the whole original edge again, so c drops
			// out of o and is flagged original.
			if (((DX)mergedPath).c == 1)
			{
				o.Remove(c);
				yV(c);
			}
		}

		/// <summary>
		/// Reinserts every original edge in o and gives it the concatenated UU points of its
		/// segments as its own via j. It copies UC from the first segment and UH from the last,
		/// then deletes every type-1 and type-2 node along with its remaining edges.
		/// </summary>
		public virtual void E()
		{
			KX graph = (KX)(object)cbp;
			DX points = new DX();
			eD edgeCursor = o.c();
			while (edgeCursor.L)
			{
				points.Clear();
				Dz edge = edgeCursor.h;
				ReinsertEdge(edge);
				eD segmentCursor = ((eM)segmentPaths.u(edge)).c();
				if (segmentCursor != null && segmentCursor.L)
				{
					while (segmentCursor.L)
					{
						DX segmentPoints = graph.UU(segmentCursor.h);
						points.v(segmentPoints);
						// A type-2 node's own position is added as an extra point. Type-1 nodes
						// contribute none.
						if (yx(segmentCursor.h.J))
						{
							points.Add(graph.H(segmentCursor.h.J));
						}
						((Df)segmentCursor).h();
					}
					graph.j(edge, points);
					segmentCursor.y();
					graph.g(edge, graph.UC(segmentCursor.h));
					segmentCursor.G();
					graph.B(edge, graph.UH(segmentCursor.h));
				}
				segmentPaths.h(edgeCursor.h, null);
				((Df)edgeCursor).h();
			}
			o.Clear();
			eR nodeCursor = cbp.pL();
			while (nodeCursor.L)
			{
				if (this.yG(nodeCursor.A) || yx(nodeCursor.A))
				{
					RemoveNode(nodeCursor.A);
				}
				nodeCursor.h();
			}
		}

		/// <summary>
		/// Removes each edge in c. For a split edge, every segment is removed, and then each
		/// intermediate node on the path, excluding the final target, is passed to yl so the
		/// segments still there can be joined through it.
		/// </summary>
		public virtual void a(eM c)
		{
			eD edgeCursor = c.c();
			while (edgeCursor.L)
			{
				Dn cell = o.G(edgeCursor.h);
				if (cell != null)
				{
					eK dummyNodes = new eK();
					eM path = (eM)segmentPaths.u(edgeCursor.h);
					o.C(cell);
					eD segmentCursor = path.c();
					while (segmentCursor.L)
					{
						Dz segment = segmentCursor.h;
						yN(segment);
						if (segment.J != edgeCursor.h.J)
						{
							dummyNodes.Add(segmentCursor.h.J);
						}
						((Df)segmentCursor).h();
					}
					eR nodeCursor = dummyNodes.H();
					while (nodeCursor.L)
					{
						yl(nodeCursor.A);
						nodeCursor.h();
					}
				}
				else
				{
					yN(edgeCursor.h);
				}
				((Df)edgeCursor).h();
			}
		}

		public virtual void yV(Dz c)
		{
			d(c).b(true);
		}

		/// <summary>
		/// Nodes without an entry get a fresh NHc, with type 0, which is stored so that later
		/// writes persist.
		/// </summary>
		protected virtual NHc AS(eP c)
		{
			NHc info = (NHc)nodeTypes.u(c);
			if (info == null)
			{
				info = D();
				nodeTypes.h(c, info);
			}
			return info;
		}

		protected virtual NHc D()
		{
			return new NHc();
		}

		protected virtual NHj d(Dz c)
		{
			return (NHj)(object)Y(c);
		}

		protected virtual NHj H()
		{
			return new NHj();
		}

		protected override DLq.NXF eS()
		{
			return H();
		}

		/// <summary>
		/// Original edges go through z so that ReinsertEdge can later restore them with Op. All
		/// others go through H.
		/// </summary>
		private void RemoveEdge(Dz edge)
		{
			if (d(edge).I())
			{
				cbp.z(edge);
			}
			else
			{
				cbp.H(edge);
			}
		}

		private void ReinsertEdge(Dz edge)
		{
			if (d(edge).I())
			{
				cbp.Op(edge);
				return;
			}
			throw new Exception("Tried to reinsert non-original edge !");
		}

		private void RemoveNode(eP node)
		{
			eD edgeCursor = node.a();
			while (edgeCursor.L)
			{
				RemoveEdge(edgeCursor.h);
				((Df)edgeCursor).h();
			}
			cbp.X(node);
		}

		/// <summary>
		/// Checks consistency and throws on the first failure. Each path in o must start at its
		/// edge's source, end at its target, map every segment back to that edge and be contiguous.
		/// Every edge that is not K and not original must appear in some path.
		/// </summary>
		public virtual void P()
		{
			bool[] covered = new bool[cbp.M];
			eD edgeCursor = o.c();
			while (edgeCursor.L)
			{
				Dz edge = edgeCursor.h;
				eM path = (eM)segmentPaths.u(edge);
				if (path.J().c != edge.c)
				{
					throw new Exception("Path has wrong source !!");
				}
				if (path.H().J != edge.J)
				{
					throw new Exception("Path has wrong target !!");
				}
				Dz previous = null;
				eD segmentCursor = path.c();
				while (segmentCursor.L)
				{
					Dz segment = segmentCursor.h;
					if (originalEdges.u(segment) != edge)
					{
						throw new Exception(XR.I<object, object>("Wrong backlink in segmentsToEdge : ", edge, 777, 843));
					}
					if (previous != null && previous.J != segment.c)
					{
						throw new Exception(XR.I<object, object>("Recovery info is no path :", edge, 248, 186));
					}
					previous = segment;
					// covered is indexed by the edge index h and sized from cbp.M.
					covered[segment.h] = true;
					((Df)segmentCursor).h();
				}
				((Df)edgeCursor).h();
			}
			eD allEdges = cbp.pj();
			while (allEdges.L)
			{
				Dz edge = allEdges.h;
				if (!K(edge) && !d(edge).I() && !covered[edge.h])
				{
					throw new Exception(DLP.NXB.c<object, object, object>("Edge ", edge, " is contained in no path", 165, 170));
				}
				((Df)allEdges).h();
			}
		}

		/// <summary>
		/// Logs the recovery maps through eH: with c true, one line per segment and its original
		/// edge; otherwise, one line per edge and its path.
		/// </summary>
		public virtual void a(bool c)
		{
			eD edgeCursor = o.c();
			eH.a(0, "Edge recovery info:");
			if (c)
			{
				while (edgeCursor.L)
				{
					Dz edge = edgeCursor.h;
					eD segmentCursor = ((eM)segmentPaths.u(edge)).c();
					while (segmentCursor.L)
					{
						object[] parts = new object[4] { "    segment: ", segmentCursor.h, " org. Edge: ", (Dz)originalEdges.u(segmentCursor.h) };
						eH.a(0, DLP.NXB.n(parts, 955, 948));
						((Df)segmentCursor).h();
					}
					((Df)edgeCursor).h();
				}
			}
			else
			{
				while (edgeCursor.L)
				{
					Dz edge = edgeCursor.h;
					eM path = (eM)segmentPaths.u(edge);
					object[] parts = new object[4] { "edge: ", edge, " segments: ", path };
					eH.a(0, DLP.NXB.n(parts, 433, 446));
					((Df)edgeCursor).h();
				}
			}
		}

		/// <summary>
		/// Edge info that adds the original flag to the base NXF data. The eS override makes the
		/// base class create it for each edge.
		/// </summary>
		public class NHj : DLq.NXF
		{
			private bool original;

			internal static int[] NN;

			internal virtual bool I()
			{
				return original;
			}

			internal virtual void b(bool c)
			{
				original = c;
			}
		}

		/// <summary>
		/// Node type holder for the values 0, 1 and 2 described above.
		/// </summary>
		public sealed class NHc
		{
			private int type;

			internal int I()
			{
				return type;
			}

			internal void U(int c)
			{
				type = c;
			}
		}
	}
}
