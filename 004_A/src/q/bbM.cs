/*
 * Keeps orthogonal-layout data on top of a graph embedding: per-edge angles, direction shape
 * strings, orientation, length, order and level, and an integer kind per node. All of it is
 * created lazily in maps taken from the graph. Face, edge and planarity queries are forwarded to
 * the Oa wrapper, and node kinds go to the bPD wrapper when the embedding is one. Shapes are
 * assigned by walking faces (P), copied to reverse edges (hp), split into extra nodes (tU, V) and
 * merged back (la, lX). li, lP, lD and lw check the result and throw on violations, and lq
 * releases the maps when the caller is finished.
 */
using System;
using System.Text;
using zaldaNia.jalsaTro.Algorithms;
using Algorithms = zaldaNia.jalsaTro.Algorithms;
namespace q
{
	internal partial class bbM
	{
		/// <summary>
		/// The embedding that every face, edge and planarity query is forwarded to.
		/// </summary>
		private Oa wrapper;
		/// <summary>
		/// The same object as wrapper when it is a bPD; when non-null, node kinds are delegated to
		/// it instead of being kept in nodeInfos.
		/// </summary>
		private bPD planarWrapper;
		/// <summary>
		/// Lazily filled map from edge to CQb, obtained from the graph in the constructor and
		/// released in lq.
		/// </summary>
		private Pv edgeInfos;
		/// <summary>
		/// Created only when wrapper is not a bPD and null otherwise, which is why XG is reached
		/// only when planarWrapper is null.
		/// </summary>
		private Pt nodeInfos;
		/// <summary>
		/// Set only by the constructor that builds its own Oa, so lq disposes only a wrapper this
		/// object created.
		/// </summary>
		private bool ownsWrapper;

		/// <summary> Gets the graph the decorator holds.</summary>
		/// <returns> The wrapped graph.
		/// </returns>
		virtual public Algorithms.Graph p()
		{
			return wrapper.k();
		}
		/// <summary> Gets the decorating wrapper which holds additional data of this graph.</summary>
		/// <returns> The wrapping object.
		/// </returns>
		virtual public Oa o()
		{
			return wrapper;
		}

		/// <summary>
		/// Returns the partner edge from wrapper.T; the rest of the class treats it as the reverse
		/// edge, e.g. P sets startDirection on hQ(hQ(startEdge)).
		/// </summary>
		virtual public PP hQ(PP edge)
		{
			return wrapper.T(edge);
		}
		virtual public void Ey(PP edge, PP other)
		{
			wrapper.Y(edge, other);
		}
		virtual public bkb M()
		{
			return wrapper.F();
		}
		virtual public bkk y()
		{
			return wrapper.s();
		}
		virtual public void a(bkk face)
		{
			wrapper.d(face);
		}
		virtual public int P()
		{
			return wrapper.w();
		}
		virtual public bkk O(PP edge)
		{
			return wrapper.O(edge);
		}
		virtual public void F()
		{
			wrapper.S();
		}
		virtual public void Y()
		{
			wrapper.O();
		}
		virtual public bkD O()
		{
			return wrapper.A();
		}
		virtual public void a(bkD faceMap)
		{
			wrapper.a(faceMap);
		}
		virtual public bool c()
		{
			return wrapper.p();
		}
		virtual public void hB(PP edge)
		{
			wrapper.A(edge);
		}
		/// <summary>
		/// tU treats a true result from wrapper.Y as an error for the edge.
		/// </summary>
		virtual public bool P(PP edge)
		{
			return wrapper.Y(edge);
		}
		/// <summary>
		/// Casting to Oa routes through the main constructor, which recognises the bPD and
		/// delegates node kinds to it.
		/// </summary>
		public bbM(bPD planar):this((Oa) planar)
		{
		}

		public bbM(Algorithms.Graph graph):this(new Oa(graph))
		{
			// Marks the self-made wrapper so that lq disposes it.
			ownsWrapper = true;
		}
		public bbM(Oa embedding)
		{
			wrapper = embedding;
			if (wrapper is bPD)
			{
				planarWrapper = (bPD) wrapper;
			}
			else
			{
				planarWrapper = null;
				// Node kinds must be stored locally here, so the map is created now and released
				// in lq.
				nodeInfos = p().ER();
			}
			// Q collects the items added by a(bbh) and is read through i().
			Q = new bO();
			edgeInfos = p().Ew();
		}
		/// <summary>
		/// Stores a node kind either in the planar wrapper or in the lazily created CQn; the kinds
		/// used in this class are 0 (hI), 1 (ht) and 2 (hQ).
		/// </summary>
		protected virtual void Ey(PN node, int kind)
		{
			if (planarWrapper == null)
			{
				XG(node).n(kind);
			}
			else
			{
				planarWrapper.ED(node, kind);
			}
		}
		protected virtual int hs(PN node)
		{
			if (planarWrapper == null)
			{
				return XG(node).T();
			}
			return planarWrapper.d(node);
		}
		/// <summary>
		/// Copies the planar wrapper's node flags into kinds and does nothing without a bPD. A node
		/// matching several predicates keeps the last one applied, so WG (kind 2) overrides XZ
		/// (kind 1), which overrides WD (kind 0).
		/// </summary>
		public virtual void lG()
		{
			if (wrapper is bPD)
			{
				bPD planar = (bPD) wrapper;
				Pr nodes = p().Ej();
				while (nodes.x)
				{
					PN node;
					node = nodes.T;
					if (planar.WD(node))
					{
						hI(node);
					}
					if (planar.XZ(node))
					{
						ht(node);
					}
					if (planar.WG(node))
					{
						hQ(node);
					}
					nodes.X();
				}
			}
		}
		public virtual bool hB(PN node)
		{
			return hs(node) == 1;
		}
		public virtual void ht(PN node)
		{
			Ey(node, 1);
		}
		public virtual bool hp(PN node)
		{
			return hs(node) == 0;
		}
		public virtual void hI(PN node)
		{
			Ey(node, 0);
		}
		/// <summary>
		/// Counts kind-1 nodes with a full pass over all nodes.
		/// </summary>
		public virtual int ll()
		{
			int count = 0;
			Pr nodes = p().Ej();
			while (nodes.x)
			{
				if (hB(nodes.T))
				{
					count++;
				}
				nodes.X();
			}
			return count;
		}
		public virtual void hQ(PN node)
		{
			Ey(node, 2);
		}
		public virtual bool hR(PN node)
		{
			return hs(node) == 2;
		}
		public virtual bool hZ(PN node)
		{
			return hR(node) || hB(node);
		}
		/// <summary>
		/// Sets the stored angle. Ey(PP, int) takes the same argument types but sets the
		/// orientation instead, so choose the overload carefully.
		/// </summary>
		public virtual void Em(PP edge, int angle)
		{
			hR(edge).b(angle);
		}
		/// <summary>
		/// The offset nudges the value upward before bbW.p, and the int cast then truncates toward
		/// zero.
		/// </summary>
		public virtual void Em(PP edge, double angle)
		{
			hR(edge).b((int) bbW.p(angle + RoundingOffset, 5, 4));
		}
		public virtual int ht(PP edge)
		{
			return hR(edge).d();
		}
		public virtual string XU(PP edge)
		{
			return hR(edge).b();
		}
		public virtual void Ey(PP edge, string shape)
		{
			hR(edge).a(shape);
		}
		public virtual void Ey(PP edge, char direction)
		{
			char[] text;
			char[] chars = new char[1];
			chars[0] = direction;
			text = chars;
			hR(edge).a(new string(text));
		}
		public virtual void Ey(PP edge, bba direction)
		{
			hR(edge).a(direction.ToString());
		}
		/// <summary>
		/// Sets the reverse edge's shape to the mirrored form of this edge's shape produced by C,
		/// or clears it when this shape is null, so both directions stay consistent.
		/// </summary>
		public virtual void hp(PP edge)
		{
			PP reverse = hQ(edge);
			string shape = XU(edge);
			if (shape == null)
			{
				Ey(reverse, (string) null);
			}
			else
			{
				Ey(reverse, bbM.C(shape));
			}
		}
		/// <summary>
		/// Reads the shape back to front and maps each character through bba.J and d(); a shape
		/// c0c1c2 yields d(c2)d(c1)d(c0), the same length as the input. Every character must be
		/// accepted by bba.J.
		/// </summary>
		public static string C(string shape)
		{
			StringBuilder result = new StringBuilder();
			for (int pos = shape.Length - 1; pos >= 0; --pos)
			{
				bba direction = bba.J(shape[pos]);
				direction = direction.d();
				result.Append(direction);
			}
			return result.ToString();
		}
		/// <summary>
		/// Builds shapes face by face. The start edge gets startDirection. Each face that has an
		/// entry edge is walked once around: every edge's first direction is derived from the
		/// previous edge's last direction, turned by the edge's angle, and then one segment is
		/// added per bendMarks character. Finishing an edge gives the face across it an entry edge,
		/// so shapes spread outward from the start face. The outer loop cycles through faces until
		/// P() of them are done.
		/// </summary>
		public virtual void P(Pv bendMarks, PP startEdge, bba startDirection)
		{
			bkk face;
			// Both arrays are indexed by the face numbers written into faceIndex below, so P()
			// must match the number of faces M() yields.
			bool[] done = new bool[P()];
			PP[] entryEdges = new PP[P()];
			bkD faceIndex = O();
			int index = 0;
			bkb faces = M();
			while (faces.x)
			{
				bkk current;
				current = faces.f5();
				faceIndex.Es(current, index);
				entryEdges[index] = null;
				done[index] = false;
				index++;
				faces.X();
			}
			bkb faceCursor;
			faceCursor = M();
			PP firstEdge;
			firstEdge = hQ(startEdge);
			bkk startFace;
			startFace = O(firstEdge);
			// Shaping the reverse of firstEdge gives the first face walk a known direction to
			// start from.
			this.Ey(hQ(firstEdge), startDirection.ToString());
			entryEdges[faceIndex.I(startFace)] = firstEdge;
			int processed;
			processed = 0;
			face = startFace;
			while (processed < P())
			{
				// Faces that are finished, or not yet reachable, are skipped by advancing a
				// separate face cursor that restarts at the end, so faces are revisited until an
				// entry appears.
				if (done[faceIndex.I(face)] || entryEdges[faceIndex.I(face)] == null)
				{
					faceCursor.X();
					if (!faceCursor.x)
					{
						faceCursor = M();
					}
					face = faceCursor.f5();
					continue;
				}
				PP edge = entryEdges[faceIndex.I(face)];
				// The entry's reverse was shaped when the neighbouring face was walked, and d() of
				// its first character is the starting direction here.
				bba direction = bba.J(XU(hQ(edge))[0]);
				direction = direction.d();
				Py edgeCursor;
				edgeCursor = face.H();
				// Moves the face cursor onto the entry edge, so the walk starts right after it and
				// ends back on it.
				while (edgeCursor.M != edge)
				{
					edgeCursor.X();
				}
				firstEdge = edge;
				do
				{
					edgeCursor.No();
					edge = edgeCursor.M;
					bba turn = direction.d();
					turn = turn.XK(ht(edge));
					string marks = (string) bendMarks.p(edge);
					string shape;
					// Without marks the shape is one character. Each mark adds one more: turned by
					// h() for '<', by c() for '>' and unchanged for any other character. For
					// example, marks "<>" give t, h(t), c(h(t)).
					if (marks.Length <= 0)
					{
						shape = turn.ToString();
					}
					else
					{
						StringBuilder builder = new StringBuilder(turn.ToString());
						for (int pos = 0; pos < marks.Length; pos++)
						{
							if (marks[pos] == '<')
							{
								turn = turn.h();
							}
							if (marks[pos] == '>')
							{
								turn = turn.c();
							}
							builder.Append(turn.ToString());
						}
						shape = builder.ToString();
					}
					this.Ey(edge, shape);
					// Gives the face across this edge its entry, the reverse edge, which the skip
					// test above then accepts.
					entryEdges[faceIndex.I(O(hQ(edge)))] = hQ(edge);
					// The next edge turns from this edge's last segment.
					direction = bba.J(shape[shape.Length - 1]);
				}
				while (edge != firstEdge);
				done[faceIndex.I(face)] = true;
				processed++;
			}
			// Returns the face map to the wrapper through a(bkD).
			a(faceIndex);
		}
		/// <summary>
		/// Counts the node's CB edges by the index A() of their first shape character. A() must lie
		/// in 0..3, and every edge needs a non-empty shape.
		/// </summary>
		public virtual int[] XN(PN node)
		{
			int[] counts;
			counts = new int[4];
			Py edges;
			edges = node.CB();
			while (edges.x)
			{
				PP edge;
				edge = edges.M;
				bba direction = bba.J(XU(edge)[0]);
				counts[direction.A()]++;
				edges.X();
			}
			return counts;
		}
		/// <summary>
		/// Like XN, but splits each direction into three columns. Column 1 counts edges ending at a
		/// kind-0 or kind-1 node, column 0 those whose reverse edge has angle 1, and column 2 those
		/// whose reverse has angle 3. Edges fitting none are reported through Px.H and left
		/// uncounted.
		/// </summary>
		public virtual int[][] XU(PN node)
		{
			int[][] counts;
			counts = new int[4][];
			for (int i = 0; i < 4; i++)
			{
				counts[i] = new int[3];
			}
			Py edges;
			edges = node.CB();
			while (edges.x)
			{
				PP edge;
				edge = edges.M;
				bba direction = bba.J(XU(edge)[0]);
				if (hp(edge.E) || hB(edge.E))
				{
					counts[direction.A()][1]++;
				}
				else if (ht(hQ(edge)) == 1)
				{
					counts[direction.A()][0]++;
				}
				else if (ht(hQ(edge)) == 3)
				{
					counts[direction.A()][2]++;
				}
				else
				{
					Px.H("Cannot classify edge : " + edge);
				}
				edges.X();
			}
			return counts;
		}
		public virtual int M(PP edge)
		{
			bba direction = bba.J(XU(edge)[0]);
			return direction.A();
		}
		public virtual bba F(PP edge)
		{
			return bba.J(XU(edge)[0]);
		}
		/// <summary>
		/// Returns int.MinValue, the CQb default, until an orientation is set; XN tests exactly
		/// that.
		/// </summary>
		public virtual int hZ(PP edge)
		{
			bbM.CQb info = hR(edge);
			return info.e();
		}
		public virtual bool XN(PP edge)
		{
			bbM.CQb info = hR(edge);
			return info.e() != int.MinValue;
		}
		public virtual void Ey(PP edge, int orientation)
		{
			bbM.CQb info = hR(edge);
			info.a(orientation);
		}
		public virtual double XG(PP edge)
		{
			bbM.CQb info = hR(edge);
			return info.c();
		}
		public virtual void Ey(PP edge, double length)
		{
			bbM.CQb info = hR(edge);
			info.a(length);
		}
		public virtual void P(PP edge, int value)
		{
			hR(edge).Order = value;
		}
		public virtual void O(PP edge, int value)
		{
			hR(edge).Level = value;
		}
		public virtual int Y(PP edge)
		{
			return hR(edge).Order;
		}
		public virtual int H(PP edge)
		{
			return hR(edge).Level;
		}
		public virtual void a(bbh item)
		{
			Q.Add(item);
		}
		virtual public kM i()
		{
			return Q.B();
		}
		/// <summary>
		/// Splits a one-segment edge with planar.ED. Every part gets the same direction, and its
		/// reverse gets the d() direction. Angles at the original source and target stay as they
		/// were, every other angle becomes 2, and each new interior node gets kind 0. A shape of
		/// more than one character throws.
		/// </summary>
		public virtual PM V(PP edge, int count)
		{
			bPD planar = (bPD) o();
			if (XU(edge).Length == 1)
			{
				bba direction = F(edge);
				bba reverseDirection = direction.d();
				int edgeAngle = ht(edge);
				int reverseAngle = ht(hQ(edge));
				PM parts = planar.ED(edge, count);
				Py cursor;
				cursor = parts.r();
				PP part;
				while (cursor.x)
				{
					part = cursor.M;
					this.Ey(part, direction);
					this.Ey(hQ(part), reverseDirection);
					if (part.E == edge.E)
					{
						Em(hQ(part), reverseAngle);
					}
					else
					{
						Em(hQ(part), 2);
					}
					if (part.i == edge.i)
					{
						Em(part, edgeAngle);
					}
					else
					{
						Em(part, 2);
					}
					if (part.E != edge.E)
					{
						hI(part.E);
					}
					cursor.X();
				}
				return parts;
			}
			else
			{
				throw new System.Exception("Shape not simple: " + XU(edge));
			}
		}
		/// <summary>
		/// Turns each segment of a multi-segment shape into its own edge. The shape and the reverse
		/// shape must have equal length, because part i pairs shape[i] with
		/// reverseShape[length-1-i]; with length 3, part 1 uses shape[1] and reverseShape[1].
		/// </summary>
		public virtual void tU(PP edge)
		{
			if (wrapper.Y(edge))
			{
				throw new System.ArgumentException("Edge: " + edge + " is inserted !");
			}
			string shape = XU(edge);
			if (shape.Length == 1)
			{
				return;
			}
			PP reverse = hQ(edge);
			string reverseShape = XU(reverse);
			bPD planar = (bPD) o();
			// One split per segment boundary, so a shape of length n is split n-1 times.
			PM parts = planar.ED(edge, shape.Length - 1);
			int index = 0;
			Py cursor = parts.r();
			while (cursor.x)
			{
				PP part = cursor.M;
				PP partReverse = hQ(part);
				PN target = part.E;
				if (index == 0)
				{
					Em(part, ht(edge));
				}
				else
				{
					// Inner angles come from the direction change between consecutive segments,
					// passed through bba.S and A().
					int previous = bba.J(shape[index - 1]).A();
					int next = bba.J(shape[index]).A();
					Em(part, bba.S(previous - next).A());
				}
				if (index != shape.Length - 1)
				{
					int previous = bba.J(reverseShape[reverseShape.Length - index - 2]).A();
					int next = bba.J(reverseShape[reverseShape.Length - index - 1]).A();
					Em(partReverse, bba.S(previous - next).A());
					// hQ with a node sets kind 2, unlike hQ with an edge, which returns the
					// reverse; the new split node is then handed to planar.WN.
					hQ(target);
					planar.WN(target);
				}
				else
				{
					Em(partReverse, ht(reverse));
				}
				// A '+' character leaves the part's current shape unchanged.
				if (shape[index] != '+')
				{
					this.Ey(part, shape[index]);
				}
				if (reverseShape[reverseShape.Length - index - 1] != '+')
				{
					this.Ey(partReverse, reverseShape[reverseShape.Length - index - 1]);
				}
				index++;
				cursor.X();
			}
		}
		/// <summary>
		/// Merges each kind-2 node back into one edge via planar.WE when the T test on d(F(first))
		/// and F(second) holds. The two shapes are joined with bM.f, the angles at both ends are
		/// restored, and the outer face is re-marked if either side was on it. For a PE graph, end
		/// points are copied and the bend points are reset to Pq.p.
		/// </summary>
		public virtual void la()
		{
			Algorithms.Graph graph = p();
			bPD planar = (bPD) o();
			Pr nodes = graph.Ej();
			while (nodes.x)
			{
				PN node;
				node = nodes.T;
				if (hR(node))
				{
					// Only the first two edges around the node are read, so the node is expected
					// to have exactly two.
					Py edges = node.CB();
					PP first = edges.M;
					edges.X();
					PP second = edges.M;
					if (F(first).d().T(F(second)))
					{
						PP firstReverse = planar.T(first);
						PP secondReverse = planar.T(second);
						string shape = XU(firstReverse);
						shape = shape + bM.f(XU(second), 1);
						double firstAngle = ht(firstReverse);
						double secondAngle = ht(secondReverse);
						// Outer-face membership is recorded before WE, which replaces the edges
						// and their faces.
						bool firstOnOuterFace = planar.O(first) == planar.s();
						bool firstReverseOnOuterFace = planar.O(firstReverse) == planar.s();
						PP merged = planar.WE(node);
						PP mergedReverse = planar.T(merged);
						// WE may orient the merged edge either way; each branch maps shape, angles
						// and outer face to the matching side, and any other result throws.
						if (merged.i == firstReverse.i && merged.E == second.E)
						{
							this.Ey(merged, shape);
							hp(merged);
							Em(merged, firstAngle);
							Em(mergedReverse, secondAngle);
							if (firstReverseOnOuterFace)
							{
								planar.d(planar.O(merged));
							}
							if (firstOnOuterFace)
							{
								planar.d(planar.O(mergedReverse));
							}
							if (graph is PE)
							{
								PE layoutGraph = (PE) graph;
								layoutGraph.l(merged, layoutGraph.Cj(firstReverse));
								layoutGraph.k(merged, layoutGraph.CG(second));
								layoutGraph.p(merged, Pq.p);
							}
						}
						else if (merged.i == secondReverse.i && merged.E == first.E)
						{
							this.Ey(mergedReverse, shape);
							hp(mergedReverse);
							Em(merged, secondAngle);
							Em(mergedReverse, firstAngle);
							if (firstOnOuterFace)
							{
								planar.d(planar.O(merged));
							}
							if (firstReverseOnOuterFace)
							{
								planar.d(planar.O(mergedReverse));
							}
							if (graph is PE)
							{
								PE layoutGraph = (PE) graph;
								layoutGraph.l(merged, layoutGraph.Cj(secondReverse));
								layoutGraph.k(merged, layoutGraph.CG(first));
								layoutGraph.p(merged, Pq.p);
							}
						}
						else
						{
							throw new System.Exception("Error in remove 180 degree bends");
						}
					}
				}
				nodes.X();
			}
			((Oa) planar).S();
		}
		/// <summary>
		/// Like la, but for a PE graph and without the direction test, so every kind-2 node is
		/// merged. The bend point lists of the two edges are joined with the node's own position
		/// between them. That list and the outer end points go to whichever direction of the merged
		/// edge runs from firstReverse's source to second's target, and rx.c is then called with
		/// the pair.
		/// </summary>
		public virtual void lX()
		{
			PE graph = (PE) p();
			bPD planar = (bPD) o();
			Pr nodes = graph.Ej();
			while (nodes.x)
			{
				PN node;
				node = nodes.T;
				if (hR(node))
				{
					Py edges;
					edges = node.CB();
					PP first;
					first = edges.M;
					edges.X();
					PP second;
					second = edges.M;
					PP firstReverse;
					firstReverse = planar.T(first);
					PP secondReverse;
					secondReverse = planar.T(second);
					bG sourcePoint;
					sourcePoint = graph.Cj(firstReverse);
					bG targetPoint;
					targetPoint = graph.CG(second);
					bG bendPoint;
					bendPoint = graph.H(node);
					bO points;
					points = graph.u(firstReverse);
					points.Add(bendPoint);
					points.s(graph.u(second));
					PP merged;
					merged = planar.WE(node);
					PP mergedReverse;
					mergedReverse = planar.T(merged);
					if (merged.i == firstReverse.i && merged.E == second.E)
					{
						graph.l(merged, sourcePoint);
						graph.k(merged, targetPoint);
						graph.p(merged, points);
						rx.c(graph, mergedReverse, merged);
					}
					else if (merged.i == secondReverse.i && merged.E == first.E)
					{
						graph.l(mergedReverse, sourcePoint);
						graph.k(mergedReverse, targetPoint);
						graph.p(mergedReverse, points);
						rx.c(graph, merged, mergedReverse);
					}
					else
					{
						throw new System.Exception("Error in remove bend");
					}
				}
				nodes.X();
			}
			((Oa) planar).S();
		}
		/// <summary>
		/// Prints through Px.H, for each node, the shapes of its edges in CB order; when the
		/// neighbour has kind 2, each shape is followed by the shape of the onward edge.
		/// </summary>
		public virtual void lc()
		{
			Pr nodes = p().Ej();
			while (nodes.x)
			{
				PN node;
				node = nodes.T;
				Px.H("node: " + node + " index: " + node.G);
				string text = string.Empty;
				Py edges = node.CB();
				for (int i = 0; i < edges.k; i++)
				{
					PP edge;
					edge = edges.M;
					text = text + XU(edge);
					PN neighbor;
					neighbor = edge.i(node);
					if (this.hR(neighbor))
					{
						Py around;
						around = neighbor.CB();
						// Skips the neighbour's edge that leads back, so its other edge is
						// printed.
						if (around.M == hQ(edge))
						{
							around.No();
						}
						text = text + XU(around.M);
					}
					text = text + " , ";
					edges.No();
				}
				Px.H("\t" + text);
				nodes.X();
			}
		}
		/// <summary>
		/// Throws unless every edge has a non-null one-character shape; the cursor advances only on
		/// success.
		/// </summary>
		public virtual void li()
		{
			Py edges = p().EN();
			while (edges.x)
			{
				PP edge;
				edge = edges.M;
				if (XU(edge) == null)
				{
					throw new System.Exception("Null shape !");
				}
				else if (XU(edge).Length == 1)
				{
					edges.X();
				}
				else
				{
					throw new System.Exception("non-simple shape !");
				}
			}
		}
		/// <summary>
		/// After li, checks that each face's angles sum to 2·edges − 4, or 2·edges + 4 for the
		/// outer face y(). An inner four-edge face with angles 1 sums to 4 = 2·4 − 4; the outer
		/// side of the same square, with angles 3, sums to 12 = 2·4 + 4.
		/// </summary>
		public virtual void lP()
		{
			li();
			bkb faces = M();
			while (faces.x)
			{
				bkk face;
				face = faces.f5();
				int angleSum = 0;
				int edgeCount = 0;
				Py edges;
				edges = face.H();
				while (edges.x)
				{
					angleSum += ht(edges.M);
					edgeCount++;
					edges.X();
				}
				if (y() == face)
				{
					if (angleSum != 2 * edgeCount + 4)
					{
						throw new System.Exception("Outer Face ( " + face + " ) has wrong angle sum (" + angleSum + " != " + (2 * edgeCount + 4) + " ) !");
					}
				}
				else if (angleSum != 2 * edgeCount - 4)
				{
					throw new System.Exception("Inner Face ( " + face + " ) has wrong angle sum (" + angleSum + " != " + (2 * edgeCount - 4) + " ) !");
				}
				faces.X();
			}
		}
		public virtual void lD()
		{
			if (!c())
			{
				throw new System.Exception("Graph is not planar !");
			}
		}
		/// <summary>
		/// Reads the angle of the edge that cy gives for the reverse of edge: 1 yields true, 3
		/// yields false and any other value throws.
		/// </summary>
		protected virtual bool hs(PP edge)
		{
			PP previous = wrapper.cy(wrapper.T(edge));
			int angle = ht(previous);
			if (angle == 1)
			{
				return true;
			}
			else if (angle == 3)
			{
				return false;
			}
			else
			{
				throw new System.Exception("Undefined Angle: " + angle);
			}
		}
		/// <summary>
		/// True only when the edge leaves a kind-0 node, both it and the next face edge end at
		/// kind-2 nodes, its angle is 0, hs(next) holds and hs(edge) does not.
		/// </summary>
		protected virtual bool hI(PP edge)
		{
			PP next = wrapper.x(edge);
			if (!this.hp(edge.i))
			{
				return false;
			}
			if (!hR(edge.E))
			{
				return false;
			}
			if (!hR(next.E))
			{
				return false;
			}
			if (ht(edge) != 0)
			{
				return false;
			}
			if (!hs(next))
			{
				return false;
			}
			return !hs(edge);
		}
		/// <summary>
		/// Returns one flag per edge index U, sized p().g. First it marks edges from kind-0 to
		/// kind-2 nodes whose zero angle on either side meets the conditions below. Then, on each
		/// face, it starts after the first edge that fails the skip test. For each edge hI accepts,
		/// it marks that edge when the edge opposite its next edge is already marked, and marks
		/// next otherwise.
		/// </summary>
		public virtual bool[] lt()
		{
			bool[] marked = new bool[p().g];
			Pr nodes;
			nodes = p().Ej();
			while (nodes.x)
			{
				PN node;
				node = nodes.T;
				if (this.hp(node))
				{
					Py edges;
					edges = node.CB();
					while (edges.x)
					{
						PP edge;
						edge = edges.M;
						if (hR(edge.E))
						{
							PP previous = wrapper.cy(edge);
							PP next = wrapper.x(edge);
							if (ht(previous) == 0)
							{
								if (!hR(previous.E))
								{
									marked[edge.U] = true;
								}
								else if (hs(previous) && hs(edge))
								{
									marked[edge.U] = true;
								}
							}
							if (ht(edge) == 0)
							{
								if (!hR(next.E))
								{
									marked[edge.U] = true;
								}
								else if (!hs(next) && !hs(edge))
								{
									marked[edge.U] = true;
								}
							}
						}
						edges.X();
					}
				}
				nodes.X();
			}
			bkb faces = wrapper.F();
			while (faces.x)
			{
				bkk face = faces.f5();
				PP start = null;
				Py cursor = face.H();
				while (cursor.x)
				{
					start = cursor.M;
					bool skip = hp(start.i) ? hI(start) : hp(start.E);
					if (!skip)
					{
						break;
					}
					cursor.X();
				}
				// If every face edge was skipped, j() is used; otherwise the walk starts one step
				// after start and stops on reaching it again.
				if (!cursor.x)
				{
					cursor.j();
				}
				else
				{
					cursor.No();
				}
				while (cursor.M != start)
				{
					PP edge = cursor.M;
					PP next = wrapper.x(edge);
					if (this.hI(edge))
					{
						PP opposite = wrapper.T(wrapper.cy(wrapper.T(next)));
						if (marked[opposite.U])
						{
							marked[edge.U] = true;
						}
						else
						{
							marked[next.U] = true;
						}
					}
					cursor.No();
				}
				faces.X();
			}
			return marked;
		}
		/// <summary>
		/// Validates the marks from lt. At each node with some positive angle, edges are grouped by
		/// F(edge).w() into four lists in cy order, and any direction holding two unmarked edges
		/// throws. Then any kind-2 node with more than one marked CC edge throws.
		/// </summary>
		public virtual void lw()
		{
			bool[] marked = lt();
			PG[] byDirection;
			byDirection = new PG[4];
			for (int i = 0; i < 4; i++)
			{
				byDirection[i] = new PG();
			}
			Pr nodes = p().Ej();
			while (nodes.x)
			{
				PN node = nodes.T;
				for (int i = 0; i < 4; i++)
				{
					byDirection[i].Clear();
				}
				Py edges = node.CB();
				PP start = null;
				while (edges.x)
				{
					if (ht(edges.M) > 0)
					{
						start = edges.M;
						break;
					}
					edges.X();
				}
				// Nodes whose edges all have angles of 0 or less are not checked.
				if (start == null)
				{
					nodes.X();
					continue;
				}
				PP edge = start;
				do
				{
					edge = wrapper.cy(edge);
					byDirection[F(edge).w()].Add(edge);
				}
				while (edge != start);
				for (int direction = 0; direction < 4; direction++)
				{
					int unmarked = 0;
					int index = 0;
					while (index < byDirection[direction].get_Count())
					{
						PP current;
						current = (PP) byDirection[direction].L(index);
						if (!marked[current.U])
						{
							if (unmarked > 0)
							{
								throw new System.Exception("More than one non Kandinsky edge !");
							}
							unmarked++;
						}
						index++;
					}
				}
				nodes.X();
			}
			Pr bends = p().Ej();
			while (bends.x)
			{
				PN bend = bends.T;
				if (hR(bend))
				{
					int zeroAngles = 0;
					Py bendEdges = bend.CC();
					while (bendEdges.x)
					{
						PP current = bendEdges.M;
						if (marked[current.U])
						{
							zeroAngles++;
						}
						bendEdges.X();
					}
					if (zeroAngles > 1)
					{
						throw new System.Exception("Bend: " + bend + " is assigned to two zero-degree angles !");
					}
				}
				bends.X();
			}
		}
		/// <summary>
		/// Releases the edge map, the node map if one was created, and the wrapper if this object
		/// made it; call once when finished.
		/// </summary>
		public virtual void lq()
		{
			p().NF(edgeInfos);
			if (planarWrapper == null)
			{
				p().Nh(nodeInfos);
			}
			if (ownsWrapper)
			{
				wrapper.fs();
			}
		}

		/// <summary> Gets the number of bends of all edges.</summary>
		virtual public int q()
		{
			int count = 0;
			Py edges = p().EN();
			while (edges.x)
			{
				PP edge = edges.M;
				count += XU(edge).Length - 1;
				edges.X();
			}
			// Each bend is counted on an edge and again on its reverse, whose shape hp keeps the
			// same length, so the sum is halved; a three-segment shape and its reverse add 2 + 2,
			// giving 2.
			return count / 2;
		}
		virtual public string u()
		{
			StringBuilder result = new StringBuilder();
			Pr nodes;
			nodes = p().Ej();
			while (nodes.x)
			{
				Py edges;
				edges = nodes.T.CB();
				while (edges.x)
				{
					PP edge;
					edge = edges.M;
					result.Append(edge + ": " + XU(edge) + "\n");
					edges.X();
				}
				nodes.X();
			}
			return result.ToString();
		}
		virtual public string n()
		{
			StringBuilder result = new StringBuilder();
			Py edges;
			edges = p().EN();
			while (edges.x)
			{
				PP edge;
				StringBuilder line;
				edge = edges.M;
				line = result.Append(edge);
				line = line.Append(": ");
				line = line.Append(ht(edge));
				line.Append("\n");
				edges.X();
			}
			return result.ToString();
		}
		/// <summary>
		/// Creates the node's CQn through le on first access and stores it; this needs nodeInfos,
		/// so it is used only when planarWrapper is null.
		/// </summary>
		protected virtual CQn XG(PN node)
		{
			CQn info = (CQn) nodeInfos.p(node);
			if (info == null)
			{
				info = le();
				nodeInfos.j(node, info);
			}
			return info;
		}
		/// <summary>
		/// Factory that subclasses can override to supply their own node data.
		/// </summary>
		protected virtual CQn le()
		{
			return new CQn();
		}
		
		/// <summary>
		/// Creates the CQb through EU on first use, so getters see the defaults: angle 0, shape
		/// null, orientation int.MinValue and length 1.
		/// </summary>
		protected virtual CQb hR(PP edge)
		{
			CQb info = (CQb) edgeInfos.p(edge);
			if (info == null)
			{
				info = EU();
				edgeInfos.j(edge, info);
			}
			return info;
		}
		protected virtual CQb EU()
		{
			return new CQb(this);
		}
		
		/// <summary>
		/// Added in Em(PP, double) before rounding.
		/// </summary>
		private const double RoundingOffset = 0.001;
		
		/// <summary>
		/// Holds only the integer kind stored for a node when no planar wrapper is present.
		/// </summary>
		public sealed class CQn
		{
			private int kind;
			internal int T()
			{
				return kind;
			}
			internal void n(int value)
			{
				kind = value;
			}
			public CQn()
			{
			}
		}
		
		/// <summary>
		/// Per-edge record of angle, shape string, orientation, length, Order and Level, created by
		/// EU and derived from bPD.CjY.
		/// </summary>
		public class CQb:bPD.CjY
		{
			private int angle;
			private string shape;
			internal int Order;
			internal int Level;
			private readonly bbM owner;
			virtual public int d()
			{
				return angle;
			}
			virtual public void b(int value)
			{
				angle = value;
			}
			/// <summary> Gets the textual representation of the shape.</summary>
			virtual public string b()
			{
				return shape;
			}
			/// <summary> Sets the textual representation of the shape.</summary>
			virtual public void a(string value)
			{
				shape = value;
			}
			/// <summary>
			/// int.MinValue marks an orientation that has not been set.
			/// </summary>
			private int orientation = int.MinValue;
			virtual public int e()
			{
				return orientation;
			}
			virtual public void a(int value)
			{
				orientation = value;
			}
			/// <summary>
			/// Length stays 1 until it is set.
			/// </summary>
			private double length = 1;
			virtual public double c()
			{
				return length;
			}
			virtual public void a(double value)
			{
				length = value;
			}
			internal CQb(bbM decorator)
			{
				owner = decorator;
			}
		}
	}
}
