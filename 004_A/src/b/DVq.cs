/*
 * Tracks a planarized graph on top of the embedding base zx. The constructor flags every input
 * edge as original. Splitting an edge through new nodes records two things in maps: the path of
 * segments for the edge, and the original edge behind each segment. The list byx holds the
 * original edges that are currently split. Edge insertion, bridging and removal rebuild the edge
 * sequences of DUK faces, and every split, merge and face change is reported to the registered DVS
 * listeners. S() undoes the planarization, and EE checks that the recorded paths agree.
 */
using System;

namespace B
{
	internal class DVq : zx
	{
		//Hashmap for saving references between edges and the segment lists they belong to
		private wM segmentLists;

		//Hashmap for saving the original edge associated with a segment
		private wM originalEdges;

		//Hashmap for storing the planarization markers at the nodes
		private wV nodeMarkers;

		//an IList storing the the classes observing this instance
		private wK listeners;

		/// <summary>
		/// Both maps come from graph.OE() and the node markers from graph.OQ(), so they are bound
		/// to this graph; vu() clears them through y.
		/// </summary>
		public DVq(zaldaNia.jalsaTro.Algorithms.Graph graph) : base(graph)
		{
			this.nodeMarkers = graph.OQ();
			segmentLists = graph.OE();
			originalEdges = graph.OE();
			listeners = new wK();

			//edges that have been split into segments
			byx = new wL();

			//every edge of the input graph is an original edge
			wD edges = graph.OI();
			while(edges.C)
			{
				// Each edge present at construction gets its VUk flag set, and the flag decides
				// later whether HideEdge, ReinsertEdge and the split registration treat an edge as
				// original.
				d(edges.b).b(true);
				edges.T();
			}
		}

		public override void vu()
		{
			// Runs the base reset first, then empties the segment and original-edge maps, the node
			// markers and the split-edge list, so no stale path survives a reset.
			base.vu();
			y.Tm(segmentLists);
			y.Tm(originalEdges);
			y.TG(nodeMarkers);
			byx.Clear();
		}

		//planarization marker treatment

		public virtual void WT(wG node, int marker)
		{
			// The marker object is created on first access by Hu, so setting or reading a marker
			// never fails for a node that has none yet.
			Hu(node).P(marker);
		}

		public virtual int d(wG node)
		{
			// Unmarked nodes read as 0, because a fresh VUF holds the int default.
			return Hu(node).U();
		}

		public virtual bool aJ(wG node)
		{
			return d(node) == 1;
		}

		public virtual void ay(wG node)
		{
			WT(node, 1);
		}

		public virtual void aW(wG node)
		{
			WT(node, 2);
		}

		public virtual bool av(wG node)
		{
			return d(node) == 2;
		}

		public virtual bool @as(wG node)
		{
			return d(node) == 0;
		}

		public virtual void aC(wG node)
		{
			WT(node, 0);
		}

		public virtual int E()
		{
			// Counts the nodes of y whose marker is 1; a graph with no such nodes gives 0.
			int count = 0;

			//for each node
			wU nodes = y.OT();
			while(nodes.C)
			{
				//if it is a crossing
				if(aJ(nodes.f))
				{
					//increment the counter
					count++;
				}
				nodes.T();
			}

			return count;
		}

		public virtual DUK[] WT(DUK face, Dz edge)
		{
			//call the overloaded method
			DUK[] result = X(face, edge, (Dz)null, (Dz)null);
			return result;
		}

		/// <summary>
		/// Splits face into two by inserting edge, where first and second are the face edges that
		/// end at edge's source and target. Each boundary edge that is given must map through Gx to
		/// face, or an exception is thrown before anything changes.
		/// </summary>
		public virtual DUK[] X(DUK face, Dz edge, Dz first, Dz second)
		{
			if(first != null && this.Gx(first) != face)
				throw new System.Exception("Fatal Error in edge to face assignment!");
			if(second != null && this.Gx(second) != face)
				throw new System.Exception("Fatal Error in edge to face assignment!");

			//dummy nodes at the ends of the new edge become crossings
			if(av(edge.M))
				ay(edge.M);
			if(av(edge.H))
				ay(edge.H);

			M.Remove(face);
			wD cursor = face.h();

			if(first == null)
			{
				// The search for second starts where the search for first stopped and does not
				// rewind, so second is found after first in the face's order.
				while(cursor.C && cursor.b.H != edge.M)
					cursor.Bo();
				first = cursor.b;
			}

			if(second == null)
			{
				while(cursor.C && cursor.b.H != edge.H)
					cursor.Bo();
				second = cursor.b;
			}

			Dz reverse = this.S(edge);

			DUK[] result = new DUK[2];
			DUK firstFace = new DUK();
			DUK secondFace = new DUK();

			Dz firstEdge;
			Dz secondEdge;
			// The direction that ends where first ends closes the first new face. For example, if
			// first.H equals edge.H, edge joins firstFace and its reverse joins secondFace.
			if(first.H == edge.H)
			{
				firstEdge = edge;
				secondEdge = reverse;
			}
			else
			{
				firstEdge = reverse;
				secondEdge = edge;
			}

			d(firstEdge).a(firstFace);
			d(secondEdge).a(secondFace);

			// Rewinds the cursor and steps just past first, so the walk to second collects the
			// boundary of the first new face.
			cursor.R();
			while(cursor.C && cursor.b != first)
				cursor.Bo();
			cursor.Bo();

			//edges from the first edge up to the second edge
			while(cursor.C && cursor.b != second)
			{
				d(cursor.b).a(firstFace);
				firstFace.xI(cursor.b);
				cursor.Bo();
			}

			d(second).a(firstFace);
			firstFace.xI(second);
			firstFace.xI(firstEdge);
			M.Add(firstFace);
			result[0] = firstFace;
			// Steps past second and walks on to first, which gives the rest of the old boundary
			// for the second new face.
			cursor.Bo();

			//edges from the second edge back to the first edge
			while(cursor.C && cursor.b != first)
			{
				d(cursor.b).a(secondFace);
				secondFace.xI(cursor.b);
				cursor.Bo();
			}

			d(first).a(secondFace);
			secondFace.xI(first);
			secondFace.xI(secondEdge);
			M.Add(secondFace);
			result[1] = secondFace;

			// Only when face equals s() is d called, and it gets whichever new face has the
			// greater h().u.
			if(s() == face)
				d(Larger(firstFace, secondFace));

			y.k(firstEdge, U(second), null, wj.f, wj.D);
			y.k(secondEdge, U(first), null, wj.f, wj.D);

			DUK[] oldFaces = new DUK[1];
			oldFaces[0] = face;

			DUK[] newFaces = new DUK[2];
			newFaces[0] = firstFace;
			newFaces[1] = secondFace;

			// Once an original edge is inserted whole into a face, it leaves the split-edge list
			// byx, so later lookups treat it as unsplit.
			if(d(edge).U())
			{
				Dj cell = byx.aU(edge);
				if(cell != null)
					byx.@as(cell);
			}

			// Listeners are told that one old face became the two new ones, and the old face comes
			// first.
			this.Jq(edge, oldFaces, newFaces);

			return result;
		}

		private static DUK Larger(DUK c, DUK e)
		{
			// On a tie the second argument wins.
			return c.h().u > e.h().u ? c : e;
		}

		public virtual void E(Dz neighbor, Dz edge)
		{
			// With no neighbor given and more than two at edge.M, a neighbor is picked from the
			// other edges in edge.M.rY(): the first one found, unless some edge's face has h().u
			// equal to 1, in which case the last such edge wins. The method then calls itself with
			// that edge.
			if(neighbor == null && edge.M.D > 2)
			{
				Dz candidate = null;
				wD edges = edge.M.rY();
				while(edges.C)
				{
					Dz current = edges.b;
					if(current != edge)
					{
						if(candidate == null)
							candidate = current;
						if(this.Gx(current).h().u == 1)
							candidate = current;
					}
					edges.T();
				}
				E(candidate, edge);
				return;
			}

			// The reverse direction always gets a face of its own here, and that face holds only
			// the reverse edge.
			DUK reverseFace = new DUK();
			Dz reverse = this.S(edge);
			reverseFace.xI(reverse);
			M.Add(reverseFace);
			d(reverse).a(reverseFace);

			if(neighbor != null)
			{
				DUK face = this.Gx(neighbor);
				// With a neighbor, edge joins the neighbor's existing face, so listeners get that
				// face as changed and the new reverse face as added.
				face.g(neighbor, edge, neighbor);
				d(edge).a(face);

				DUK[] changedFaces = new DUK[1];
				changedFaces[0] = face;
				DUK[] affectedFaces = new DUK[2];
				affectedFaces[0] = reverseFace;
				affectedFaces[1] = face;
				this.Jq(edge, changedFaces, affectedFaces);
				return;
			}

			// Without a neighbor, both directions get fresh single-edge faces, and listeners
			// receive an empty old-face array.
			DUK edgeFace = new DUK();
			M.Add(edgeFace);
			d(edge).a(edgeFace);
			edgeFace.xI(edge);

			DUK[] oldFaces = new DUK[0];
			DUK[] newFaces = new DUK[2];
			newFaces[0] = reverseFace;
			newFaces[1] = edgeFace;
			this.Jq(edge, oldFaces, newFaces);
		}

		/// <summary>
		/// Builds one new face that runs along reverse, edge and the boundaries on each side. A
		/// bridge that is given marks where that side's old face is cut open. A missing source
		/// bridge falls back to source.D == 2 or to the source's edge n. Each old face that is used
		/// is removed from M and reported as old.
		/// </summary>
		public virtual DUK Jq(Dz edge, Dz sourceBridge, Dz targetBridge)
		{
			DUK face = new DUK();  //new face

			DUK sourceFace = null;
			DUK targetFace = null;
			wD sourceCursor = null;
			wD targetCursor = null;

			wG source = edge.M;
			wG target = edge.H;

			Dz reverse = this.S(edge);

			if(sourceBridge != null)
			{
				face.xI(reverse);
				d(reverse).a(face);
				sourceFace = this.Gx(sourceBridge);
				M.Remove(sourceFace);
				sourceCursor = sourceFace.h();
				// The walk starts after sourceBridge and stops when it comes back to it, so the
				// whole old face except the bridge is copied, and the bridge is then appended
				// last.
				while(sourceCursor.C && sourceCursor.b != sourceBridge)
					sourceCursor.Bo();
				sourceCursor.Bo();
				while(sourceCursor.C && sourceCursor.b != sourceBridge)
				{
					Dz current = sourceCursor.b;
					face.xI(current);
					d(current).a(face);
					sourceCursor.Bo();
				}
				face.xI(sourceBridge);
				d(sourceBridge).a(face);
				face.xI(edge);
				d(edge).a(face);
				if(s() == sourceFace)
					d(face);
			}
			else if(source.D == 2)
			{
				face.xI(reverse);
				d(reverse).a(face);
				face.xI(edge);
				d(edge).a(face);
			}
			else
			{
				face.xI(reverse);
				d(reverse).a(face);
				Dz adjacent = source.n;
				// If the source's n edge is edge itself, no separate face can be found on that
				// side, so an exception is thrown.
				if(adjacent == edge)
					throw new System.Exception("Bridge Face failed !");
				sourceFace = this.Gx(adjacent);
				M.Remove(sourceFace);
				sourceCursor = sourceFace.h();
				while(sourceCursor.C && sourceCursor.b != adjacent)
					sourceCursor.Bo();
				Dz stop = sourceCursor.b;
				face.xI(stop);
				d(stop).a(face);
				sourceCursor.Bo();
				while(sourceCursor.C && sourceCursor.b != stop)
				{
					face.xI(sourceCursor.b);
					d(sourceCursor.b).a(face);
					sourceCursor.Bo();
				}
				face.xI(edge);
				d(edge).a(face);
				if(s() == sourceFace)
					d(face);
			}

			if(targetBridge != null)
			{
				targetFace = this.Gx(targetBridge);
				M.Remove(targetFace);
				targetCursor = targetFace.h();
				while(targetCursor.C && targetCursor.b != targetBridge)
					targetCursor.Bo();
				targetCursor.Bo();
				while(targetCursor.C && targetCursor.b != targetBridge)
				{
					Dz current = targetCursor.b;
					face.xI(current);
					d(current).a(face);
					targetCursor.Bo();
				}
				face.xI(targetBridge);
				d(targetBridge).a(face);
			}
			else if(target.D != 2)
			{
				Dz adjacent = target.n;
				// Mirror of the source case, with reverse as the edge that must not be the
				// target's n edge.
				if(adjacent == reverse)
					throw new System.Exception("Error in bridge Face !");
				targetFace = this.Gx(adjacent);
				M.Remove(targetFace);
				targetCursor = targetFace.h();
				while(targetCursor.C && targetCursor.b != adjacent)
					targetCursor.Bo();
				Dz stop = targetCursor.b;
				face.xI(stop);
				d(stop).a(face);
				targetCursor.Bo();
				while(targetCursor.C && targetCursor.b != stop)
				{
					face.xI(targetCursor.b);
					d(targetCursor.b).a(face);
					targetCursor.Bo();
				}
				if(s() == targetFace)
					d(face);
			}

			M.Add(face);
			// Because targetFace stays null when the target has degree 2 and no bridge, this check
			// can then match s() only if s() is null.
			if(s() == targetFace)
				d(face);

			if(sourceBridge != null)
				y.k(edge, U(sourceBridge), null, wj.f, wj.D);
			if(targetBridge != null)
				y.k(U(edge), U(targetBridge), null, wj.f, wj.D);

			DUK[] newFaces = new DUK[1];
			newFaces[0] = face;

			// At most two old faces are collected, because each side adds one only when that side
			// used an existing face.
			wK oldFaceList = new wK(2);
			if(sourceFace != null)
				oldFaceList.Add(sourceFace);
			if(targetFace != null)
				oldFaceList.Add(targetFace);

			DUK[] oldFaces = new DUK[oldFaceList.get_Count()];
			oldFaceList.C(oldFaces);

			if(d(edge).U())
			{
				Dj cell = byx.aU(edge);
				if(cell != null)
					byx.@as(cell);
			}

			this.Jq(edge, oldFaces, newFaces);
			return face;
		}

		public virtual DUK av(Dz edge)
		{
			DUK face = Jq(edge, (Dz)null, (Dz)null);
			return face;
		}

		public virtual void aC(Dz edge)
		{
			// Here the reverse comes from U rather than S, unlike in the insertion methods.
			Dz reverse = U(edge);

			DUK[] oldFaces;
			DUK[] newFaces;

			// When both directions lie on one face, removing them cuts that face into the part
			// between edge and reverse and the part after reverse. Otherwise the two faces are
			// joined into one.
			if(this.Gx(edge) == this.Gx(reverse))
			{
				//both directions lie on the same face: the face falls apart
				DUK face = this.Gx(edge);
				DUK firstFace = new DUK();
				DUK secondFace = new DUK();
				oldFaces = new DUK[1];
				newFaces = new DUK[2];
				newFaces[0] = firstFace;
				newFaces[1] = secondFace;
				oldFaces[0] = face;

				M.Remove(face);
				wD cursor = face.h();

				// These loops have no end-of-list check, so they rely on edge and reverse both
				// being in the face.
				while(cursor.b != edge)
					cursor.Bo();
				cursor.Bo();

				while(cursor.b != reverse)
				{
					firstFace.xI(cursor.b);
					d(cursor.b).a(firstFace);
					cursor.Bo();
				}
				cursor.Bo();

				while(cursor.b != edge)
				{
					secondFace.xI(cursor.b);
					d(cursor.b).a(secondFace);
					cursor.Bo();
				}

				// An empty part is dropped instead of being added to M; when both parts are empty,
				// d gets a value from the base zx.
				if(firstFace.h().u > 0)
				{
					if(face == s())
						d(firstFace);
					M.Add(firstFace);
				}

				if(secondFace.h().u > 0)
				{
					if(face == s())
						d(secondFace);
					M.Add(secondFace);
				}

				if(firstFace.h().u == 0 && secondFace.h().u == 0)
					d(((zx)this).Y().hd());

				HideEdge(edge);
				HideEdge(reverse);
			}
			else
			{
				//the two adjacent faces are merged
				DUK edgeFace = this.Gx(edge);
				DUK reverseFace = this.Gx(reverse);
				DUK merged = new DUK();
				oldFaces = new DUK[2];
				newFaces = new DUK[1];
				oldFaces[0] = edgeFace;
				oldFaces[1] = reverseFace;
				newFaces[0] = merged;

				wD edgeCursor = edgeFace.h();
				wD reverseCursor = reverseFace.h();

				M.Remove(edgeFace);
				M.Remove(reverseFace);

				while(edgeCursor.C)
				{
					Dz current = edgeCursor.b;
					if(current == edge)
					{
						// When the walk over edgeFace reaches edge, the boundary of reverseFace
						// after reverse is spliced in at that point, so the merged face keeps both
						// cycles in order.
						while(reverseCursor.b != reverse)
							reverseCursor.Bo();
						reverseCursor.Bo();
						while(reverseCursor.b != reverse)
						{
							merged.xI(reverseCursor.b);
							d(reverseCursor.b).a(merged);
							reverseCursor.Bo();
						}
					}
					else
					{
						merged.xI(current);
						d(current).a(merged);
					}
					edgeCursor.T();
				}

				HideEdge(edge);
				HideEdge(reverse);

				M.Add(merged);

				// If either removed face was s(), d is called with the merged face.
				if(edgeFace == s() || reverseFace == s())
					d(merged);
			}

			U(edge, oldFaces, newFaces);
		}

		public virtual void Jq(Dz edge, wG node, DUK face)
		{
			Dz reverse = this.S(edge);

			// Which of edge and reverse is passed to sJ first depends on the yq.N test between
			// edge.H and node.
			if(yq.N<object, object>(edge.H, node, 300, 297))
				face.sJ(edge, reverse);
			else
				face.sJ(reverse, edge);

			d(edge).a(face);
			d(reverse).a(face);
		}

		/// <summary>
		/// Splits edge at one new node marked 2. The pieces source→node→target are o and r, and the
		/// reverse pieces are u and v. They are registered as a split, written into the faces in
		/// place of edge, paired with A, and reported to the listeners, and then the old pair is
		/// hidden.
		/// </summary>
		public virtual wG aJ(Dz edge)
		{
			Dz reverse = U(edge);

			wG source = edge.M;
			wG target = edge.H;

			wG crossing = y.d();
			aW(crossing);

			Dz o = y.X(source, edge, crossing, (Dz)null, wj.D, wj.f);
			d(o).U(false);
			Dz r = y.X(crossing, (Dz)null, target, edge, wj.f, wj.D);
			d(r).U(false);

			Dz u = y.X(target, reverse, crossing, (Dz)null, wj.D, wj.f);
			d(u).U(true);
			Dz v = y.X(crossing, (Dz)null, source, reverse, wj.f, wj.D);
			d(v).U(true);

			wL segments = new wL();
			segments.Add(o);
			segments.Add(r);
			// Registration has to come before HideEdge, because HideEdge still reads edge's
			// original flag.
			Jq(edge, segments, DGz.Split);

			DUK edgeFace = this.Gx(edge);
			DUK reverseFace = this.Gx(reverse);

			d(o).a(edgeFace);
			d(r).a(edgeFace);
			d(u).a(reverseFace);
			d(v).a(reverseFace);

			edgeFace.g(edge, o, r);
			reverseFace.g(reverse, u, v);

			A(o, v);
			A(r, u);

			WT(edge, segments.d());
			HideEdge(edge);
			HideEdge(reverse);

			//return the new node
			return crossing;
		}

		/// <summary>
		/// Replaces edge by a chain through count new nodes marked 2. For count 3, path is [source,
		/// n0, n1, n2, target], which gives 4 forward segments and 4 reverse segments. count must
		/// be at least 1, since dummies[0] is read directly.
		/// </summary>
		public virtual wL WT(Dz edge, int count)
		{
			Dz reverse = U(edge);

			wG source = edge.M;
			wG target = edge.H;

			DUK edgeFace = this.Gx(edge);
			DUK reverseFace = this.Gx(reverse);

			wG[] dummies = new wG[count];
			wG[] path = new wG[count + 2];
			// If Gj holds for edge, the reverse chain is registered instead of the forward one,
			// and the flags set through U later are flipped to match.
			bool reversed = this.Gj(edge);
			path[0] = source;
			path[count + 1] = target;

			for(int i = 0; i < count; i++)
			{
				dummies[i] = y.d();
				path[i + 1] = dummies[i];
				aW(dummies[i]);
			}

			wL segments = new wL();
			wL reverseSegments = new wL();

			// Only the first and last segments are created with the old edge and its reverse as
			// reference edges; the inner segments come from plain y.u calls.
			Dz firstSegment = y.X(source, edge, dummies[0], (Dz)null, wj.D, wj.f);
			segments.X((object)firstSegment);

			Dz firstReverse = y.X(dummies[0], (Dz)null, source, reverse, wj.f, wj.D);
			reverseSegments.d((object)firstReverse);
			A(firstSegment, firstReverse);

			for(int i = 1; i < count; i++)
			{
				Dz segment = y.u(path[i], path[i + 1]);
				Dz reverseSegment = y.u(path[i + 1], path[i]);
				segments.X((object)segment);
				reverseSegments.d((object)reverseSegment);
				A(segment, reverseSegment);
			}

			Dz lastSegment = y.X(dummies[count - 1], (Dz)null, target, edge, wj.f, wj.D);
			segments.X((object)lastSegment);

			Dz lastReverse = y.X(target, reverse, dummies[count - 1], (Dz)null, wj.D, wj.f);
			reverseSegments.d((object)lastReverse);
			A(lastSegment, lastReverse);

			if(!reversed)
				Jq(edge, segments, DGz.Split);
			else
				Jq(reverse, reverseSegments, DGz.Split);

			// Listeners hear about the split before the old pair is hidden.
			WT(edge, segments.d());
			HideEdge(edge);
			HideEdge(reverse);

			wD cursor = segments.h();
			while(cursor.C)
			{
				Dz segment = cursor.b;
				d(segment).a(edgeFace);
				d(segment).U(reversed);
				cursor.T();
			}

			wD reverseCursor = reverseSegments.h();
			while(reverseCursor.C)
			{
				Dz segment = reverseCursor.b;
				d(segment).a(reverseFace);
				d(segment).U(!reversed);
				reverseCursor.T();
			}

			edgeFace.sJ(edge, segments);
			reverseFace.sJ(reverse, reverseSegments);

			return segments;
		}

		/// <summary>
		/// Undoes one split node: its two in-segments and two out-segments are joined back into one
		/// edge and its reverse. Both R and H of the node must equal 2.
		/// </summary>
		public virtual Dz aL(wG node)
		{
			wL segments = new wL();

			if(node.R != 2 || node.H != 2)
				throw new System.Exception("Node is not a crossing");

			wD edges = node.rO();
			Dz firstIn = edges.b;
			edges.T();
			Dz secondIn = edges.b;
			edges = node.rY();
			Dz firstOut = edges.b;
			edges.T();
			Dz secondOut = edges.b;

			Dz incoming;
			Dz reverseIncoming;
			// The incoming segment not selected by Gj is treated as the forward one, and the
			// outgoing segment that equals U(incoming) is taken as the reverse.
			if(this.Gj(firstIn))
			{
				incoming = secondIn;
				reverseIncoming = firstIn;
			}
			else
			{
				incoming = firstIn;
				reverseIncoming = secondIn;
			}

			Dz outgoing;
			Dz reverseOutgoing;
			if(firstOut == U(incoming))
			{
				outgoing = secondOut;
				reverseOutgoing = firstOut;
			}
			else
			{
				outgoing = firstOut;
				reverseOutgoing = secondOut;
			}

			Dz restored;
			Dz original = (Dz)originalEdges.m((object)incoming);
			// The original edge is reinserted only if it spans exactly incoming.M to outgoing.H.
			// Otherwise a fresh edge is created between those nodes, and it must still line up
			// with the reverse segments.
			if(incoming.M == original.M && outgoing.H == original.H)
			{
				ReinsertEdge(original);
				restored = original;
			}
			else
			{
				restored = y.u(incoming.M, outgoing.H);
			}

			Dz restoredReverse = this.S(restored);
			if(reverseIncoming.M != restoredReverse.M || reverseOutgoing.H != restoredReverse.H)
				throw new System.Exception("Reverse Edge Restauration failed!");

			DUK face = this.Gx(incoming);
			face.P(incoming, outgoing, restored);
			d(restored).a(face);

			DUK reverseFace = this.Gx(reverseIncoming);
			reverseFace.P(reverseIncoming, reverseOutgoing, restoredReverse);
			d(restoredReverse).a(reverseFace);

			// The node is removed only after both faces have replaced the segment pair with the
			// restored edge.
			RemoveNode(node);

			// Merge mode checks that these segments follow each other in the stored path, starting
			// from the first one in this list.
			segments.d((object)outgoing);
			segments.d((object)incoming);
			Jq(restored, segments, DGz.Merge);
			WT(segments.d(), restored);

			return restored;
		}

		public virtual void b(DVS listener)
		{
			listeners.Add(listener);
		}

		public virtual void a(DVS listener)
		{
			// Removes only the first match; a listener that was never added is ignored.
			int index = listeners.IndexOf(listener);
			if(index >= 0)
				listeners.Remove(index);
		}

		protected internal virtual void WT(Dz edge, Dz[] segments)
		{
			// Listeners are called in the order they were added, and the count is read again on
			// each pass.
			for(int i = 0; i < listeners.get_Count(); i++)
			{
				DVS listener = (DVS)listeners.k(i);
				listener.WC(edge, segments);
			}
		}

		protected virtual void WT(Dz[] segments, Dz edge)
		{
			for(int i = 0; i < listeners.get_Count(); i++)
			{
				DVS listener = (DVS)listeners.k(i);
				listener.WL(segments, edge);
			}
		}

		protected virtual void Jq(Dz edge, DUK[] oldFaces, DUK[] newFaces)
		{
			for(int i = 0; i < listeners.get_Count(); i++)
			{
				DVS listener = (DVS)listeners.k(i);
				listener.Jv(edge, oldFaces, newFaces);
			}
		}

		protected virtual void U(Dz edge, DUK[] oldFaces, DUK[] newFaces)
		{
			for(int i = 0; i < listeners.get_Count(); i++)
			{
				DVS listener = (DVS)listeners.k(i);
				listener.Js(edge, oldFaces, newFaces);
			}
		}

		public virtual wD aW(Dz edge)
		{
			// An edge not listed in byx yields a cursor over a one-element list holding the edge
			// itself.
			Dj cell = byx.aU(edge);
			if(cell == null)
			{
				wL single = new wL();
				single.Add(edge);
				return single.h();
			}

			wL segments = (wL)segmentLists.m((object)edge);
			return segments.h();
		}

		public virtual Dz aL(Dz segment)
		{
			Dz original = (Dz)originalEdges.m((object)segment);
			// Segments with no recorded original, including unsplit edges, map to themselves.
			if(original == null)
				original = segment;
			return original;
		}

		public virtual void Jq(Dz edge, wL segments, DGz mode)
		{
			if(mode == DGz.Split)
			{
				// Split mode works on two kinds of edge. For an original edge, its segment list is
				// stored and every segment is linked to both the list and the edge. For a segment,
				// that segment is replaced inside its owning path by the new pieces.
				if(d(edge).U())
				{
					//an original edge is split for the first time
					if(byx.aU(edge) == null)
						byx.Add(edge);

					segmentLists.m((object)edge, (object)segments);
					wD cursor = segments.h();
					while(cursor.C)
					{
						Dz segment = cursor.b;
						originalEdges.m((object)segment, (object)edge);
						segmentLists.m((object)segment, (object)segments);
						cursor.T();
					}
					return;
				}

				//a segment is split further: replace it in its path
				wL path = (wL)segmentLists.m((object)edge);
				Dj cell = path.aU(edge);
				// The new pieces inherit the original of the path's cell, so every link points
				// straight to an input edge, however often a segment is split again.
				Dz original = (Dz)originalEdges.m(cell.l);
				Dj position = cell;

				wD newSegments = segments.h();
				while(newSegments.C)
				{
					Dz segment = newSegments.b;
					originalEdges.m((object)segment, (object)original);
					path.d((object)segment, position);
					position = path.ar(position);
					newSegments.T();
				}

				// The old segment's cell is removed only after the new pieces are placed, and then
				// every member of the path is pointed at the same list.
				path.@as(cell);

				wD all = path.h();
				while(all.C)
				{
					segmentLists.m((object)all.b, (object)path);
					all.T();
				}
				return;
			}

			if(mode != DGz.Merge)
				throw new System.Exception("UNSPECIFIED EDGE RECOVERY");

			//the given segments are merged into the edge
			wD mergeCursor = segments.h();
			// The edge takes over the path and the original edge of the first merged segment and
			// is placed at that segment's cell. The segments are then removed one by one, in path
			// order, or the method throws.
			segmentLists.m((object)edge, segmentLists.m((object)mergeCursor.b));
			originalEdges.m((object)edge, originalEdges.m((object)mergeCursor.b));

			wL mergedPath = (wL)segmentLists.m((object)edge);
			Dj current = mergedPath.aU(mergeCursor.b);
			mergedPath.C((object)edge, current);

			while(mergeCursor.C)
			{
				if((object)mergeCursor.b != mergedPath.aw(current))
					throw new System.Exception("WRONG SEGMENTS IN EDGE RECOVERY");

				Dj next = mergedPath.ar(current);
				mergedPath.@as(current);
				current = next;
				mergeCursor.T();
			}

			// When the edge is the only entry left in its path, it is no longer split, so it
			// leaves byx and is marked original again.
			if(mergedPath.C == 1)
			{
				byx.Remove((object)edge);
				ay(edge);
			}
		}

		public virtual void S()
		{
			wa layout = (wa)(object)y;
			Dx points = new Dx();

			wD edges = byx.h();
			while(edges.C)
			{
				points.Clear();
				Dz edge = edges.b;
				// Each split edge is reinserted before its geometry is rebuilt from its segments.
				ReinsertEdge(edge);

				wD segments = ((wL)segmentLists.m((object)edge)).h();
				if(segments != null && segments.C)
				{
					//collect the bends of all segments and the positions of the dummy nodes
					while(segments.C)
					{
						Dx bends = layout.ov(segments.b);
						points.ak(bends);
						// The position of each segment target marked 2 is added after that
						// segment's bends, so the points follow the path in order.
						if(av(segments.b.H))
							points.Add(layout.d(segments.b.H));
						segments.T();
					}

					layout.D(edge, points);
					segments.R();
					// The end points come from the first segment (after R) and the last segment
					// (after z).
					layout.M(edge, layout.@or(segments.b));
					segments.z();
					layout.U(edge, layout.oW(segments.b));
				}

				// The map entry is cleared for each edge after use, and byx is emptied once the
				// loop ends.
				segmentLists.m((object)edges.b, (object)null);
				edges.T();
			}

			byx.Clear();

			//remove all crossings and dummy nodes
			wU nodes = y.OT();
			while(nodes.C)
			{
				// Nodes marked 1 or 2 are removed, which also hides their remaining edges.
				if(aJ(nodes.f) || av(nodes.f))
					RemoveNode(nodes.f);
				nodes.T();
			}
		}

		public virtual void a(wL edgesToRemove)
		{
			wD edges = edgesToRemove.h();
			while(edges.C)
			{
				// Unsplit edges are removed directly. Split edges first leave byx and have every
				// segment removed, and then each interior node whose target differs from the
				// original target is rejoined through aL.
				Dj cell = byx.aU(edges.b);
				if(cell == null)
				{
					this.aC(edges.b);
				}
				else
				{
					ww crossings = new ww();
					wL path = (wL)segmentLists.m((object)edges.b);
					byx.@as(cell);

					for(wD segments = path.h(); segments.C; segments.T())
					{
						Dz segment = segments.b;
						this.aC(segment);
						if(segment.H != edges.b.H)
							crossings.Add(segment.H);
					}

					for(wU nodes = crossings.l(); nodes.C; nodes.T())
						this.aL(nodes.f);
				}
				edges.T();
			}
		}

		public virtual void ay(Dz edge)
		{
			d(edge).b(true);
		}

		protected virtual DVq.VUF Hu(wG node)
		{
			// Creates and stores a marker through the overridable Y() the first time a node is
			// asked for, so each node keeps a single marker object.
			DVq.VUF marker = (DVq.VUF)nodeMarkers.m((object)node);
			if(marker == null)
			{
				marker = Y();
				nodeMarkers.m((object)node, (object)marker);
			}
			return marker;
		}

		protected virtual DVq.VUF Y()
		{
			return new DVq.VUF();
		}

		protected virtual DVq.VUk d(Dz edge)
		{
			// The cast assumes every edge info comes from EC(), which vx supplies to the base.
			return (DVq.VUk)this.GO(edge);
		}

		protected virtual DVq.VUk EC()
		{
			return new DVq.VUk();
		}

		protected override zx.VAm vx()
		{
			return this.EC();
		}

		private void HideEdge(Dz edge)
		{
			// Original edges go to y.Bm and all other edges to y.S, so the original flag must be
			// correct before hiding.
			if(d(edge).U() == true)
			{
				y.Bm(edge);
				return;
			}

			y.S(edge);
		}

		private void ReinsertEdge(Dz edge)
		{
			// Only original edges may be reinserted; any other edge causes an exception.
			if(d(edge).U() != true)
				throw new System.Exception("Tried to reinsert non-original edge !");
			else
				y.BH(edge);
		}

		private void RemoveNode(wG node)
		{
			// Every edge from rj is hidden before the node itself is passed to y.d.
			wD edges = node.rj();
			while(edges.C)
			{
				HideEdge(edges.b);
				edges.T();
			}

			y.d(node);
		}

		public virtual void EE()
		{
			// Marks by index G each segment found in a recorded path. Each path must run from its
			// edge's source to its target, be contiguous, and link back to its edge. After that,
			// every graph edge must be Gj, original or marked.
			bool[] covered = new bool[y.b];

			wD edges = byx.h();
			while(edges.C)
			{
				Dz edge = edges.b;
				wL path = (wL)this.segmentLists.m((object)edge);

				if(path.U().M != edge.M)
					throw new System.Exception("Path has wrong source !!");
				if(path.f().H != edge.H)
					throw new System.Exception("Path has wrong target !!");

				Dz previous = null;
				wD segments = path.h();
				while(segments.C)
				{
					Dz segment = segments.b;
					if(this.originalEdges.m((object)segment) != (object)edge)
						throw new System.Exception(DK.dO.O<object, object>("Wrong backlink in segmentsToEdge : ", edge, 545, 621));

					if(previous != null && previous.H != segment.M)
						throw new System.Exception(DK.dO.O<object, object>("Recovery info is no path :", edge, 349, 273));

					previous = segment;
					covered[segment.G] = true;
					segments.T();
				}
				edges.T();
			}

			for(wD all = y.OI(); all.C; all.T())
			{
				Dz current = all.b;

				if(this.Gj(current) || d(current).U() || covered[current.G])
					continue;

				throw new System.Exception(Ux.Ch.Ci.x<object, object, object>("Edge ", current, " is contained in no path", '\u0189', 475));
			}
		}

		public virtual void a(bool withSegments)
		{
			wD edges = byx.h();
			// With withSegments, each segment of every split edge is printed with its original;
			// without it, one line per split edge is printed with its segment list.
			wx.t(0, "Edge recovery info:");

			if(withSegments)
			{
				while(edges.C)
				{
					Dz edge = edges.b;
					wD segments = ((wL)this.segmentLists.m((object)edge)).h();
					while(segments.C)
					{
						wx.t(0, jK.p(
							new object[4]{
								"    segment: ",
								segments.b,
								" org. Edge: ",
								(Dz)this.originalEdges.m((object)segments.b)
							},
							152,
							'\u008A'));
						segments.T();
					}
					edges.T();
				}
				return;
			}

			while(edges.C)
			{
				Dz edge = edges.b;
				wL segmentList = (wL)this.segmentLists.m((object)edge);
				wx.t(0, jK.p(
					new object[4]{
						"edge: ",
						edge,
						" segments: ",
						segmentList
					},
					846,
					'\u035C'));
				edges.T();
			}
		}

		public class VUk : zx.VAm
		{
			/// <summary>
			/// Set for the edges found at construction and for edges that merging restores to a
			/// single-entry path; HideEdge and ReinsertEdge rely on it.
			/// </summary>
			private bool original;

			internal virtual bool U()
			{
				return this.original;
			}

			internal virtual void b(bool c)
			{
				this.original = c;
			}
		}

		public sealed class VUF
		{
			/// <summary>
			/// The values 1 and 2 are set and tested by the methods above, and 0 is the default for
			/// a new marker.
			/// </summary>
			private int marker;

			internal int U()
			{
				return this.marker;
			}

			internal void P(int c)
			{
				this.marker = c;
			}
		}
	}
}
