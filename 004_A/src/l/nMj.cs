/*
 * Groups the edges at each node by the group keys given for their source and target ends. Each
 * keyed group with more than one edge is routed over a new dummy node: the affected original edges
 * are replaced by shorter edges, and the pieces that stand for each edge are recorded in an AKc
 * trace. X(pn, DC, DD, DD, DC) must run first, because it creates the shared maps sourceGroups,
 * targetGroups, edgeTraces, edgeLevels and dummyNodeGroups and fills the lists m and T. The
 * marking overload of X reads those maps. Og(pn, DC) puts the edges in T back, rebuilds their
 * paths from the traces and deletes the dummy nodes, and a(Graph) then disposes the remaining
 * maps; registered nOC listeners hear of each split and each restore.
 */
using System.Collections;

namespace l
{
	internal sealed partial class nMj
	{
		internal sealed class AKc
		{
			internal Dp I;

			internal Dp k;

			internal Dp X;

			/// <summary>
			/// Returns the pieces that are set in the order I, X, k, which is source to target;
			/// unset pieces are left out, so an edge grouped only at its target yields two entries.
			/// </summary>
			internal Dp[] E()
			{
				De traces = new De();
				if (null != I)
				{
					traces.Add(I);
				}
				if (null != X)
				{
					traces.Add(X);
				}
				if (null != k)
				{
					traces.Add(k);
				}
				return traces.h();
			}

			public Dp d()
			{
				return I;
			}

			public void c(Dp trace)
			{
				I = trace;
			}

			public Dp a()
			{
				return k;
			}

			public void b(Dp trace)
			{
				k = trace;
			}

			public Dp c()
			{
				return X;
			}

			public void a(Dp trace)
			{
				X = trace;
			}

			public override string ToString()
			{
				object[] parts = new object[7];
				parts[0] = "\nedge contains:\n  source trace: ";
				parts[1] = I;
				parts[2] = "\n  original trace: ";
				parts[3] = X;
				parts[4] = "\n  target trace: ";
				parts[5] = k;
				parts[6] = "\n";
				return nfM.b(parts, 'Ź', 335);
			}
		}

		/// <summary>
		/// Orders edges by the value graph.k gives for each edge's d node, which is the edge's
		/// source in the routing code; Og(pn, AKL) sorts with it before checking overlaps along R
		/// and q.
		/// </summary>
		private sealed class PrimaryAxisComparer : IComparer
		{
			private readonly pn graph;

			public PrimaryAxisComparer(pn layoutGraph)
			{
				graph = layoutGraph;
			}

			public int Compare(object first, object second)
			{
				DH firstNode = ((Dp)first).d;
				DH secondNode = ((Dp)second).d;
				return nz.r(graph.k(firstNode), graph.k(secondNode));
			}
		}

		/// <summary>
		/// Same as PrimaryAxisComparer but uses graph.r, for the second overlap pass along Q and m.
		/// </summary>
		private sealed class SecondaryAxisComparer : IComparer
		{
			private readonly pn graph;

			public SecondaryAxisComparer(pn layoutGraph)
			{
				graph = layoutGraph;
			}

			public int Compare(object first, object second)
			{
				DH firstNode = ((Dp)first).d;
				DH secondNode = ((Dp)second).d;
				return nz.r(graph.r(firstNode), graph.r(secondNode));
			}
		}

		/// <summary>
		/// Collects the incoming and outgoing edges of a node that belong to the same group.
		/// </summary>
		public sealed partial class AKL
		{
			/// <summary>
			/// Key shared by every edge in the group; X leaves a group with a null key unrouted.
			/// </summary>
			internal KO p;

			/// <summary>
			/// The node at which the edges were gathered; every edge in the group has one end here.
			/// </summary>
			internal DH Y;

			private readonly nMj owner;

			/// <summary>
			/// U holds incoming edges (added through x) and X holds outgoing ones (added through
			/// k); X decides the direction by whether the edge's A end is this node.
			/// </summary>
			public AKL(nMj manager, DH node, KO key)
			{
				owner = manager;
				U = new De();
				X = new De();
				p = key;
				Y = node;
			}

			public KO b()
			{
				return p;
			}

			/// <summary>
			/// Builds a fresh list with the incoming edges first and the outgoing ones after, so
			/// changing the result leaves the group unchanged.
			/// </summary>
			public De h()
			{
				De edges = new De();
				edges.f(e());
				edges.f(i());
				return edges;
			}

			public DH d()
			{
				return Y;
			}

			public Di f()
			{
				return h().u();
			}

			public Di e()
			{
				return U.u();
			}

			public Di i()
			{
				return X.u();
			}

			public int m()
			{
				return I() + G();
			}

			public int I()
			{
				return U.i;
			}

			public int G()
			{
				return X.i;
			}

			public void x(Dp edge)
			{
				U.Add(edge);
			}

			public void k(Dp edge)
			{
				X.Add(edge);
			}
		}

		/// <summary>
		/// Key under which dummyNodeGroups is registered on the graph, so the AKL group a dummy
		/// node was made for can be looked up; Og(pn, DC) removes it again.
		/// </summary>
		public static readonly object cge = "y.layout.orthogonal.mixed.GroupingManager: Dummy Node Group";

		/// <summary>
		/// Size passed to graph.P for each dummy node X creates.
		/// </summary>
		protected static readonly nK n = new nK(2.0, 2.0);

		/// <summary>
		/// Off by default. When on, X routes only the edges of one direction that share the most
		/// common end point, links overlapping source boxes, and copies path points onto
		/// replacement edges.
		/// </summary>
		private bool groupingEnabled = false;

		/// <summary>
		///     marks edges with src-dummy-group
		/// </summary>
		private Ds sourceGroups;

		/// <summary>
		///     marks edges with tgt-dummy-group
		/// </summary>
		private Ds targetGroups;

		/// <summary>
		///     marks edgetrace of the edges
		/// </summary>
		private Ds edgeTraces;

		/// <summary>
		///     marks the level of the edges
		/// </summary>
		private Ds edgeLevels;

		/// <summary>
		///     marks groups of dummy nodes
		/// </summary>
		private DC dummyNodeGroups;

		/// <summary>
		///     used to store dummy node listeners
		/// </summary>
		private DB listeners;

		/// <summary>
		///     creates a new instance of nMj
		/// </summary>
		public nMj()
		{
			// The maps and lists stay null until X runs; Og(pn, DC) checks T for null, so
			// restoring before routing does nothing.
			sourceGroups = (targetGroups = null);
			T = (m = null);
			edgeTraces = (edgeLevels = null);
			dummyNodeGroups = null;
			listeners = new DB();
		}

		/// <summary>
		///     returns edge level
		/// </summary>
		public Ds b()
		{
			return edgeLevels;
		}

		/// <summary>
		///     the state of the grouping
		/// </summary>
		public bool a()
		{
			return groupingEnabled;
		}

		public void a(bool enabled)
		{
			groupingEnabled = enabled;
		}

		/// <summary>
		///     Registers this dummy node listener.
		/// </summary>
		public void I(nOC listener)
		{
			listeners.Add(listener);
		}

		/// <summary>
		///     Unregister this dummy node listener.
		/// </summary>
		public void a(nOC listener)
		{
			// A negative index means the listener was never registered, so nothing is removed.
			int index = listeners.IndexOf(listener);
			if (0 <= index)
			{
				listeners.Remove(index);
			}
		}

		/// <summary>
		///     informs listeners
		/// </summary>
		protected void Og(Dp edge, Dp[] traces)
		{
			// Called once per replaced edge during routing, with the original edge and its pieces
			// in source-to-target order; listeners are told in registration order.
			int index = 0;
			while (index < listeners.get_Count())
			{
				nOC listener = (nOC)listeners.M(index);
				listener.sO(edge, traces);
				index++;
			}
		}

		/// <summary>
		///     informs listeners
		/// </summary>
		protected void Og(Dp[] traces, Dp edge)
		{
			// Called during restore, after the original edge is back in the graph, with the same
			// pieces that replaced it.
			int index = 0;
			while (index < listeners.get_Count())
			{
				nOC listener = (nOC)listeners.M(index);
				listener.sM(traces, edge);
				index++;
			}
		}

		/// <summary>
		///     adds grouping maps to given graph and routes edges of the same group
		///     at a node over a common dummy node
		/// </summary>
		public void X(pn graph, DC dummyNodes, DD sourceGroupData, DD targetGroupData, DC nodeValues)
		{
			// Group keys are copied from the caller's data into maps owned by the graph, so dummy
			// edges added below can get keys without writing into the caller's data.
			dummyNodeGroups = graph.EX();
			graph.X(cge, (DD)dummyNodeGroups);
			sourceGroups = graph.EM();
			if (sourceGroupData != null)
			{
				Di sourceCursor = graph.EC();
				while (sourceCursor.r)
				{
					Dp edge = sourceCursor.T;
					sourceGroups.U(edge, sourceGroupData.l(edge));
					sourceCursor.e();
				}
			}
			targetGroups = graph.EM();
			if (targetGroupData != null)
			{
				Di targetCursor = graph.EC();
				while (targetCursor.r)
				{
					Dp edge = targetCursor.T;
					targetGroups.U(edge, targetGroupData.l(edge));
					targetCursor.e();
				}
			}
			// Nodes and edges are taken as arrays before any dummy is added, so both loops below
			// handle only original elements.
			DH[] nodes = graph.EE();
			Dp[] edges = graph.EH();
			m = new De();
			ps groupsByKey = new ps();
			Ds sourceDummies = graph.EM();
			Ds targetDummies = graph.EM();
			edgeLevels = graph.EM();
			edgeTraces = graph.EM();
			// Every original edge gets an empty trace up front, so the trace lookups in both loops
			// below find one.
			Di traceCursor = graph.EC();
			while (traceCursor.r)
			{
				edgeTraces.U(traceCursor.T, new AKc());
				traceCursor.e();
			}

			for (int nodeIndex = 0; nodeIndex < nodes.Length; nodeIndex++)
			{
				DH node = nodes[nodeIndex];
				// Groups are per node, so the map is cleared for each node; keys keeps first-seen
				// order, so groups are handled in the order their first edge was met.
				groupsByKey.nw();
				nH keys = new nH();
				Di adjacent = node.WW();
				while (adjacent.r)
				{
					Dp edge = adjacent.T;
					KO key;
					// The key comes from the end of the edge that lies at this node: the source
					// key when the node is the edge's d end, the target key otherwise.
					if ((object)edge.d != (object)node)
					{
						key = (KO)targetGroups.l(edge);
					}
					else
					{
						key = (KO)sourceGroups.l(edge);
					}
					AKL group;
					if (!groupsByKey.ng(key))
					{
						group = new AKL(this, node, key);
						groupsByKey.B(key, group);
						keys.Add(key);
					}
					else
					{
						group = (AKL)groupsByKey.nX((object)key);
					}
					if ((object)edge.A != (object)node)
					{
						group.k(edge);
					}
					else
					{
						group.x(edge);
					}
					adjacent.e();
				}

				ng groupCursor = keys.K();
				while (groupCursor.r)
				{
					AKL group = (AKL)groupsByKey.nX(groupCursor.t);
					KO key = group.b();
					ni position = ni.be;
					// Groups without a key, or whose key's e() is false, are left as they are. If
					// W() is true, incoming and outgoing edges each get their own dummy; otherwise
					// one dummy serves the whole group.
					if (key != null && key.e())
					{
						if (key.W())
						{
							if (group.I() > 1)
							{
								De incoming = new De();
								// Without grouping, every incoming edge is routed and the dummy
								// keeps position ni.be. With grouping, c keeps only the edges that
								// end at the most common point and returns that point as the
								// dummy's position.
								if (!groupingEnabled)
								{
									incoming = group.U;
								}
								else
								{
									position = c(graph, group, incoming, false);
									Og(graph, group);
								}
								// The selection can leave a single edge, and then no dummy is
								// made. With three incoming edges, two of them ending at one
								// point, only those two go through the dummy and the third stays
								// direct.
								if (incoming.i > 1)
								{
									// The dummy edge runs from dummy to node and carries the group
									// key as its target key, so the marking pass treats it as part
									// of the group; it is listed in m and flagged in edgeLevels.
									DH dummy = graph.F();
									graph.P(dummy, n);
									nodeValues.g(dummy, 1);
									graph.G(dummy, position);
									dummyNodes.Q(dummy, true);
									dummyNodeGroups.U(dummy, group);
									Dp dummyEdge = graph.U(dummy, node);
									m.Add(dummyEdge);
									edgeLevels.Q(dummyEdge, true);
									targetGroups.U(dummyEdge, key);
									// Each routed edge records its target-side dummy for the
									// replacement loop, and its trace takes the dummy edge as
									// piece k.
									Di edgeCursor = incoming.u();
									while (edgeCursor.r)
									{
										Dp edge = edgeCursor.T;
										AKc trace = (AKc)edgeTraces.l(edge);
										targetDummies.U(edge, dummy);
										trace.b(dummyEdge);
										edgeCursor.e();
									}
								}
							}
							// Mirrors the incoming case: the dummy edge runs from node to dummy
							// with the key as its source key, and each routed edge records a
							// source-side dummy and trace piece I.
							if (group.G() > 1)
							{
								De outgoing = new De();
								if (!groupingEnabled)
								{
									outgoing = group.X;
								}
								else
								{
									position = c(graph, group, outgoing, true);
									Og(graph, group);
								}
								if (outgoing.i > 1)
								{
									DH dummy = graph.F();
									dummyNodes.Q(dummy, true);
									dummyNodeGroups.U(dummy, group);
									graph.P(dummy, n);
									nodeValues.g(dummy, 1);
									graph.G(dummy, position);
									Dp dummyEdge = graph.U(node, dummy);
									m.Add(dummyEdge);
									edgeLevels.Q(dummyEdge, true);
									sourceGroups.U(dummyEdge, key);
									Di edgeCursor = outgoing.u();
									while (edgeCursor.r)
									{
										Dp edge = edgeCursor.T;
										AKc trace = (AKc)edgeTraces.l(edge);
										sourceDummies.U(edge, dummy);
										trace.c(dummyEdge);
										edgeCursor.e();
									}
								}
							}
						}
						else if (group.m() > 1)
						{
							// Here the dummy edge always runs from dummy to node with a target
							// key, even for outgoing edges, and position is still ni.be. Outgoing
							// edges get a source-side dummy and piece I; incoming ones get a
							// target-side dummy and piece k.
							De allEdges = new De();
							allEdges = group.h();
							if (allEdges.i > 1)
							{
								DH dummy = graph.F();
								graph.P(dummy, n);
								nodeValues.g(dummy, 1);
								graph.G(dummy, position);
								dummyNodes.Q(dummy, true);
								dummyNodeGroups.U(dummy, group);
								Dp dummyEdge = graph.U(dummy, node);
								m.Add(dummyEdge);
								edgeLevels.Q(dummyEdge, true);
								targetGroups.U(dummyEdge, key);
								Di edgeCursor = allEdges.u();
								while (edgeCursor.r)
								{
									Dp edge = edgeCursor.T;
									AKc trace = (AKc)edgeTraces.l(edge);
									if ((object)edge.A != (object)node)
									{
										sourceDummies.U(edge, dummy);
										trace.c(dummyEdge);
									}
									else
									{
										targetDummies.U(edge, dummy);
										trace.b(dummyEdge);
									}
									edgeCursor.e();
								}
							}
						}
					}
					groupCursor.e();
				}
			}

			// Each original edge with a dummy at either end is replaced by an edge from dummy to
			// dummy, from dummy to the original target, or from the original source to dummy,
			// keeping the key of each end that sits at a dummy.
			T = new De();
			// Values in the Oz.G edge map, when that map exists, are copied onto the replacement.
			Ds edgeData = (Ds)(object)graph.nO(Oz.G);
			for (int edgeIndex = 0; edgeIndex < edges.Length; edgeIndex++)
			{
				Dp edge = edges[edgeIndex];
				KO sourceKey = (KO)sourceGroups.l(edge);
				KO targetKey = (KO)targetGroups.l(edge);
				DH sourceDummy = (DH)sourceDummies.l(edge);
				DH targetDummy = (DH)targetDummies.l(edge);
				if (sourceDummy == null && targetDummy == null)
				{
					continue;
				}
				Dp replacement = null;
				if (sourceDummy != null && targetDummy != null)
				{
					replacement = graph.U(sourceDummy, targetDummy);
					sourceGroups.U(replacement, sourceKey);
					targetGroups.U(replacement, targetKey);
				}
				else if (sourceDummy != null)
				{
					replacement = graph.U(sourceDummy, edge.A);
					sourceGroups.U(replacement, sourceKey);
					// The replacement takes over the original path without its first point. Points
					// are read from the last back to index 1, a point is dropped when Qi.b matches
					// it with the last kept one, and the list is reversed: with p0 to p3, p3, p2
					// and p1 are read and p1, p2, p3 are set.
					if (groupingEnabled)
					{
						se path = graph.nQ(edge);
						DB points = new DB();
						ni last = graph.nb(edge);
						int count = path.DD();
						for (int offset = 1; offset < count; offset++)
						{
							ni point = path.DM(count - offset);
							if (!Qi.b<object, object>(point, last, 594, 540))
							{
								points.Add(point);
								last = point;
							}
						}
						graph.Y(replacement, graph.nb(edge));
						graph.k(replacement, ni.be);
						Dw reversed = new Dw((DX)points);
						graph.y(replacement, reversed.t());
						sU.A(graph, replacement);
					}
				}
				else
				{
					replacement = graph.U(edge.d, targetDummy);
					targetGroups.U(replacement, targetKey);
					// Mirrors the source case: the last point is dropped and the rest are read in
					// order, and the comparison starts from graph.nr(edge).
					if (groupingEnabled)
					{
						se path = graph.nQ(edge);
						DB points = new DB();
						ni last = graph.nr(edge);
						for (int index = 0; index < path.DD() - 1; index++)
						{
							ni point = path.DM(index);
							if (!Qi.b<object, object>(point, last, 38, 104))
							{
								points.Add(point);
								last = point;
							}
						}
						graph.o(replacement, graph.nr(edge));
						graph.m(replacement, ni.be);
						graph.y(replacement, new Dw((DX)points));
						sU.A(graph, replacement);
					}
				}
				// With the trace complete, listeners get it, then the original edge is taken out
				// with graph.z and kept in T so Og(pn, DC) can put it back.
				AKc edgeTrace = (AKc)edgeTraces.l(edge);
				edgeTrace.a(replacement);
				if (edgeData != null)
				{
					edgeData.U(replacement, edgeData.l(edge));
				}
				edgeLevels.Q(replacement, true);
				Og(edge, edgeTrace.E());
				graph.z(edge);
				T.Add(edge);
			}
			((zaldaNia.jalsaTro.Algorithms.Graph)graph).nr(sourceDummies);
			((zaldaNia.jalsaTro.Algorithms.Graph)graph).nr(targetDummies);
		}

		/// <summary>
		///     connects the source nodes of neighbouring incoming edges of a group
		///     whose boxes overlap
		/// </summary>
		internal void Og(pn graph, AKL group)
		{
			// Only groups whose key's g() is true are linked, and only their incoming edges are
			// checked, whichever direction the caller is routing.
			if (group.b().g())
			{
				if (group.I() > 1)
				{
					De sorted = new De(group.e());
					sorted.S(new PrimaryAxisComparer(graph));
					Di cursor = sorted.u();
					Dp previous = cursor.T;
					ny previousBox = graph.x(previous.d);
					cursor.e();
					while (cursor.r)
					{
						Dp current = cursor.T;
						ny box = graph.x(current.d);
						if (previousBox.R < box.R + ((nK)box).q && box.R < previousBox.R + ((nK)previousBox).q)
						{
							if (previous.d.I(current.d) == null)
							{
								graph.U(previous.d, current.d);
							}
						}
						previous = current;
						previousBox = box;
						cursor.e();
					}

					// The same check is repeated along Q and m after sorting again with the second
					// comparer.
					sorted.S(new SecondaryAxisComparer(graph));
					cursor = sorted.u();
					previous = cursor.T;
					previousBox = graph.x(previous.d);
					cursor.e();
					while (cursor.r)
					{
						Dp current = cursor.T;
						ny box = graph.x(current.d);
						if (previousBox.Q < box.Q + ((nK)box).m && box.Q < previousBox.Q + ((nK)previousBox).m)
						{
							if (previous.d.I(current.d) == null)
							{
								graph.U(previous.d, current.d);
							}
						}
						previous = current;
						previousBox = box;
						cursor.e();
					}
				}
			}
		}

		/// <summary>
		///     determines for a group of edges the most common end point
		///     and collects the edges that share it
		/// </summary>
		internal ni c(pn graph, AKL group, De result, bool outgoing)
		{
			// Incoming edges are keyed by the last point of their path, outgoing ones by the
			// first, and edges with an empty path are skipped. Edges ending at A, B, A give A a
			// count of 2, so A is returned and its two edges are appended to result. If no edge
			// has points, ni.be is returned and result stays unchanged.
			ni best = ni.be;
			nH points = new nH();
			ps edgesByPoint = new ps();
			Di cursor;
			if (outgoing)
			{
				cursor = group.i();
			}
			else
			{
				cursor = group.e();
			}
			while (cursor.r)
			{
				Dp edge = cursor.T;
				se path = graph.nQ(edge);
				if (path.DD() > 0)
				{
					ni point;
					if (outgoing)
					{
						point = path.DM(0);
					}
					else
					{
						point = path.DM(path.DD() - 1);
					}
					DB sharing = (DB)edgesByPoint.nX((object)point);
					if (sharing != null)
					{
						sharing.Add(edge);
					}
					else
					{
						sharing = new DB();
						sharing.Add(edge);
						edgesByPoint.B(point, sharing);
						points.Add(point);
					}
				}
				cursor.e();
			}
			// Only a count strictly greater than the best replaces it, so on a tie the point seen
			// first wins. Only the final leader's edges are added to result.
			int bestCount = 0;
			DB bestSharing = null;
			ng pointCursor = points.K();
			while (pointCursor.r)
			{
				ni point = (ni)pointCursor.t;
				DB sharing = (DB)edgesByPoint.nX((object)point);
				int count = sharing.get_Count();
				if (count > bestCount)
				{
					best = point;
					bestCount = count;
					bestSharing = sharing;
				}
				pointCursor.e();
			}
			if (bestSharing != null)
			{
				result.f((Dy)bestSharing);
			}
			return best;
		}

		/// <summary>
		///     removes dummy graph elements from given graph
		/// </summary>
		public void a(zaldaNia.jalsaTro.Algorithms.Graph graph)
		{
			// Og(pn, DC) reads edgeTraces, so this must run after the restore; dummyNodeGroups and
			// cge are released by Og(pn, DC) itself.
			graph.nr(edgeTraces);
			graph.nr(edgeLevels);
			graph.nr(sourceGroups);
			graph.nr(targetGroups);
		}

		/// <summary>
		///     restores the replaced edges with their traces and removes the dummy nodes
		/// </summary>
		public void Og(pn graph, DC dummyNodes)
		{
			// Each replaced edge is put back and listeners are told before any path is rebuilt.
			if (T == null)
			{
				return;
			}
			Di edgeCursor = T.u();
			while (edgeCursor.r)
			{
				Dp edge = edgeCursor.T;
				graph.nf(edge);
				AKc trace = (AKc)edgeTraces.l(edge);
				Og(trace.E(), edge);
				edgeCursor.e();
			}
			// Paths are rebuilt while the pieces are still in the graph, because AppendTrace reads
			// their bends and end nodes; only after that are the nodes flagged in dummyNodes
			// removed.
			ResetTraces(graph);
			DM nodeCursor = graph.Eu();
			while (nodeCursor.r)
			{
				DH node = nodeCursor.c;
				if (dummyNodes.K(node))
				{
					((zaldaNia.jalsaTro.Algorithms.Graph)graph).r(node);
				}
				nodeCursor.e();
			}
			((zaldaNia.jalsaTro.Algorithms.Graph)graph).nb(cge);
			((zaldaNia.jalsaTro.Algorithms.Graph)graph).nk(dummyNodeGroups);
		}

		/// <summary>
		///     appends the bend-positions of the given part to the trace of the edge
		/// </summary>
		private void AppendTrace(pn graph, Dp edge, Dp part)
		{
			// A null piece adds nothing. The case is chosen by which end the piece shares with the
			// edge, and bends are reversed when the piece runs the other way.
			if (part == null)
			{
				return;
			}
			Dw points = graph.W(part);
			se path = graph.nQ(edge);
			if ((object)part.d == (object)edge.d)
			{
				ni[] bends = points.m();
				path.I = graph.nQ(part).I;
				for (int index = 0; index < bends.Length; index++)
				{
					path.nn(bends[index].a_, bends[index].b_);
				}
				path.nn(graph.k(part.A), graph.r(part.A));
				return;
			}
			// For a piece that ends at the edge's target, the point of its d end is added unless
			// the path's last point already matches it; its bends follow and its b becomes the
			// path's.
			if ((object)part.A == (object)edge.A)
			{
				ni[] bends = points.m();
				ni last = path.DM(path.DD() - 1);
				if (!Qi.b<object, object>(last, graph.b(part.d), 478, 400))
				{
					path.nn(graph.k(part.d), graph.r(part.d));
				}
				for (int index = 0; index < bends.Length; index++)
				{
					path.nn(bends[index].a_, bends[index].b_);
				}
				path.b = graph.nQ(part).b;
				return;
			}
			if ((object)part.d == (object)edge.A)
			{
				ni[] bends = points.t().m();
				ni first = path.DM(0);
				if (!Qi.b<object, object>(first, graph.b(part.A), 997, 939))
				{
					path.nn(graph.k(part.A), graph.r(part.A));
				}
				for (int index = 0; index < bends.Length; index++)
				{
					path.nn(bends[index].a_, bends[index].b_);
				}
				path.b = graph.nQ(part).I;
				return;
			}
			// A piece that ends at the edge's source is also read backwards: its b becomes the
			// path's I, its bends follow reversed, then the point of its d end.
			if ((object)part.A == (object)edge.d)
			{
				ni[] bends = points.t().m();
				path.I = graph.nQ(part).b;
				for (int index = 0; index < bends.Length; index++)
				{
					path.nn(bends[index].a_, bends[index].b_);
				}
				path.nn(graph.k(part.d), graph.r(part.d));
				return;
			}
			// A piece that shares no end with the edge, such as a replacement between two dummies,
			// adds both of its end points around its bends.
			path.nn(graph.k(part.d), graph.r(part.d));
			ni[] remaining = points.m();
			for (int index = 0; index < remaining.Length; index++)
			{
				path.nn(remaining[index].a_, remaining[index].b_);
			}
			path.nn(graph.k(part.A), graph.r(part.A));
		}

		/// <summary>
		///     resets traces of the edges in T
		/// </summary>
		private void ResetTraces(pn graph)
		{
			// Dp is called on each path before it is rebuilt from I, X and k in that order, which
			// is source to target.
			Di cursor = T.u();
			while (true)
			{
				Dp edge;
				se path;
				AKc trace;
				if (cursor.r == false)
				{
					break;
				}
				edge = cursor.T;
				path = graph.nQ(edge);
				path.Dp();
				trace = (AKc)edgeTraces.l(edge);
				AppendTrace(graph, edge, trace.d());
				AppendTrace(graph, edge, trace.c());
				AppendTrace(graph, edge, trace.a());
				cursor.e();
			}
		}

		/// <summary>
		///     marks grouped edges and the edges at dummy nodes to avoid crossings
		/// </summary>
		public void X(pn graph, nMK markers, Ds groupedEdges, DC dummyNodes, Ds markedEdges)
		{
			// Every edge starts with weight 5.0 and marker 0. An edge whose key at either end has
			// d() true gets marker 1 and weight 0.0; groupedEdges is true only where the target
			// key's g() is true.
			Ds weights = graph.EM();
			Di edgeCursor = graph.EC();
			while (edgeCursor.r)
			{
				Dp edge = edgeCursor.T;
				weights.T(edge, 5.0);
				KO sourceKey = (KO)sourceGroups.l(edge);
				KO targetKey = (KO)targetGroups.l(edge);
				bool sourceMarked = sourceKey != null ? sourceKey.d() : false;
				bool targetMarked = targetKey != null ? targetKey.d() : false;
				if (sourceMarked || targetMarked)
				{
					markers.Ow(edge, 1);
					weights.T(edge, 0.0);
				}
				else
				{
					markers.Ow(edge, 0);
				}
				if (targetKey != null && targetKey.g())
				{
					groupedEdges.Q(edge, true);
				}
				else
				{
					groupedEdges.Q(edge, false);
				}
				edgeCursor.e();
			}

			// The edges pa.P selects are flagged by their index E, so the arrays sized graph.C
			// need every index below C.
			De selected = pa.P(graph, weights);
			((zaldaNia.jalsaTro.Algorithms.Graph)graph).nr(weights);
			bool[] selectedEdges = new bool[graph.C];
			Di selectedCursor = selected.u();
			while (selectedCursor.r)
			{
				selectedEdges[selectedCursor.T.E] = true;
				selectedCursor.e();
			}
			bool[] visitedEdges = new bool[graph.C];
			// The first pass starts PropagateMarks from each marked selected edge not yet visited,
			// which drops unmarked edges on dead-end branches. The second pass marks the selected
			// edges that were visited and are still candidates.
			if (selected.i > 0)
			{
				Di firstPass = selected.u();
				while (firstPass.r)
				{
					Dp edge = firstPass.T;
					if (!visitedEdges[edge.E] && markers.a(edge) != 0)
					{
						PropagateMarks(edge.d, selectedEdges, visitedEdges, markers);
					}
					firstPass.e();
				}
				Di secondPass = selected.u();
				while (secondPass.r)
				{
					Dp edge = secondPass.T;
					if (visitedEdges[edge.E] && selectedEdges[edge.E] && markers.a(edge) == 0)
					{
						markers.Ow(edge, 1);
					}
					secondPass.e();
				}
			}

			// Every edge at a dummy node whose group key's d() is true gets marked, and the newly
			// marked ones are recorded in markedEdges; dummyNodeGroups must hold a group for each
			// node in dummyNodes.
			DM nodeCursor = graph.Eu();
			while (nodeCursor.r)
			{
				DH node = nodeCursor.c;
				if (dummyNodes.K(node))
				{
					Di adjacent = node.WW();
					Dp adjacentEdge = adjacent.T;
					KO key = ((AKL)dummyNodeGroups.l(node)).b();
					if (key.d())
					{
						while (adjacent.r)
						{
							adjacentEdge = adjacent.T;
							if (markers.a(adjacentEdge) == 0)
							{
								markers.Ow(adjacentEdge, 1);
								markedEdges.Q(adjacentEdge, true);
							}
							adjacent.e();
						}
					}
				}
				nodeCursor.e();
			}
		}

		/// <summary>
		///     walks the candidate edges from the given node and tells whether a
		///     marked edge was reached; otherwise unmarked edges at the node are
		///     removed from the candidates
		/// </summary>
		private bool PropagateMarks(DH node, bool[] candidateEdges, bool[] visitedEdges, nMK markers)
		{
			// Walks depth-first over unvisited candidate edges to the far end given by
			// edge.L(node); it returns true when any visited edge is marked or a recursion returns
			// true. With u-v marked, v-w unmarked and w-x marked, starting at u, w sees w-x, so
			// v-w stays a candidate and gets marked later. Without w-x, w and then v return false
			// and v-w is dropped.
			bool reached = false;
			Di cursor = node.WW();
			while (cursor.r)
			{
				Dp edge = cursor.T;
				if (candidateEdges[edge.E] && !visitedEdges[edge.E])
				{
					visitedEdges[edge.E] = true;
					if (PropagateMarks(edge.L(node), candidateEdges, visitedEdges, markers))
					{
						reached = true;
					}
					if (markers.a(edge) != 0)
					{
						reached = true;
					}
				}
				cursor.e();
			}
			// When nothing marked was reached, every unmarked edge at this node stops being a
			// candidate, including edges visited from elsewhere.
			if (!reached)
			{
				Di adjacent = node.WW();
				while (adjacent.r)
				{
					Dp edge = adjacent.T;
					if (markers.a(edge) == 0)
					{
						candidateEdges[edge.E] = false;
					}
					adjacent.e();
				}
			}
			return reached;
		}
	}
}
