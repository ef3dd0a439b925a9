/*
 * Reroutes edges that share a group at a node through small dummy nodes, so each group reaches the
 * node over one dummy edge, and later rebuilds the original edges from the pieces. The first T
 * builds a group entry per node and group id, adds dummies, and replaces each affected edge with a
 * replacement edge while hiding the original; an NtS trace records the pieces of each edge, and
 * listeners hear of every replacement. The second T sets constraint values from group flags and
 * from a selection made by Kv.E. dV(KX, eX) runs after that work to unhide the originals, rebuild
 * their paths from the traces and remove the dummies. a(Graph) then disposes the edge maps.
 */
using System.Collections;
using zaldaNia.jalsaTro.Algorithms;

namespace S
{
	internal sealed partial class DnH
	{
		/// <summary>
		/// Key for registering groupEntries on the graph in the first T; dV(KX, eX) removes it
		/// again.
		/// </summary>
		public static readonly object N = "y.layout.orthogonal.mixed.GroupingManager: Dummy Node Group";

		/// <summary>
		/// Size passed to graph.r for every dummy node that the first T creates.
		/// </summary>
		protected static readonly Dy coc = new Dy(2d, 2d);

		/// <summary>
		/// When false, every incoming (or outgoing) edge of a group joins one dummy; when true,
		/// only the edges whose end bend is the most shared one join it, and those edges keep their
		/// bends.
		/// </summary>
		private bool keepBends;

		/// <summary>
		/// Per-edge group ids at the source and target ends, copied from the caller's maps and
		/// extended for dummy and replacement edges.
		/// </summary>
		private eL sourceGroups;
		private eL targetGroups;
		/// <summary>
		/// Maps each original edge to its NtS trace, which holds the pieces that replace it.
		/// </summary>
		private eL edgeTraces;
		/// <summary>
		/// Marks dummy edges and replacement edges so later steps can tell them from original
		/// edges.
		/// </summary>
		private eL dummyEdgeMarks;
		/// <summary>
		/// Maps each dummy node to the NtE entry it was made for; the second T reads its group from
		/// here.
		/// </summary>
		private eX groupEntries;
		/// <summary>
		/// Listeners, notified in the order they were added.
		/// </summary>
		private KD listeners;

		/// <summary>
		/// W and x stay null until the first T runs, so dV(KX, eX) before then does nothing.
		/// </summary>
		public DnH()
		{
			sourceGroups = null;
			targetGroups = null;
			W = null;
			x = null;
			edgeTraces = null;
			dummyEdgeMarks = null;
			groupEntries = null;
			listeners = new KD();
		}

		public eL b()
		{
			return dummyEdgeMarks;
		}

		public bool a()
		{
			return keepBends;
		}

		public void a(bool value)
		{
			keepBends = value;
		}

		public void D(DjL listener)
		{
			listeners.Add(listener);
		}

		/// <summary>
		/// Removes only the first match and ignores a listener that was never added.
		/// </summary>
		public void a(DjL listener)
		{
			int index = listeners.IndexOf(listener);
			if (index >= 0)
			{
				listeners.Remove(index);
			}
		}

		/// <summary>
		/// Tells each listener that edge is being replaced by the given pieces, in trace order.
		/// </summary>
		protected void dV(Dz edge, Dz[] replacements)
		{
			int i = 0;
			while (i < listeners.Count)
			{
				DjL listener = (DjL) listeners.A(i);
				listener.wd(edge, replacements);
				i++;
			}
		}

		/// <summary>
		/// Tells each listener that the pieces are being folded back into edge.
		/// </summary>
		protected void dV(Dz[] replacements, Dz edge)
		{
			int i = 0;
			while (i < listeners.Count)
			{
				DjL listener = (DjL) listeners.A(i);
				listener.wf(replacements, edge);
				i++;
			}
		}

		/// <summary>
		/// Requires nodeTypes and dummyNodeMarks to be writable node maps; each dummy gets type 1
		/// and a true mark. Group ids may be null, which leaves those ends ungrouped.
		/// </summary>
		public void T(KX graph, eX dummyNodeMarks, Db sourceGroupIds, Db targetGroupIds, eX nodeTypes)
		{
			// groupEntries is created and registered under N before any dummy exists, so later
			// dummies only need to be added to it.
			groupEntries = graph.pN();
			((Graph) graph).B(N, (Db) groupEntries);
			sourceGroups = graph.pb();
			if (sourceGroupIds != null)
			{
				for (eD edges = graph.pj(); edges.L; ((Df) edges).h())
				{
					Dz edge = edges.h;
					sourceGroups.h(edge, sourceGroupIds.u(edge));
				}
			}
			targetGroups = graph.pb();
			if (targetGroupIds != null)
			{
				for (eD edges = graph.pj(); edges.L; ((Df) edges).h())
				{
					Dz edge = edges.h;
					targetGroups.h(edge, targetGroupIds.u(edge));
				}
			}
			eP[] nodes = graph.ph();
			Dz[] originalEdges = graph.pQ();
			x = new eM();
			Ks groupsById = new Ks();
			eL newSources = graph.pb();
			eL newTargets = graph.pb();
			dummyEdgeMarks = graph.pb();
			edgeTraces = graph.pb();
			for (eD edges = graph.pj(); edges.L; ((Df) edges).h())
			{
				edgeTraces.h(edges.h, new NtS());
			}
			// For each node, the loop gathers its edges into one NtE per group id, keeping
			// first-seen order in groupIds; a group that is null or has e() false is skipped.
			for (int nodeIndex = 0; nodeIndex < nodes.Length; nodeIndex++)
			{
				eP node = nodes[nodeIndex];
				groupsById.OT();
				DX groupIds = new DX();
				for (eD edges = node.a(); edges.L; ((Df) edges).h())
				{
					Dz edge = edges.h;
					IM groupId;
					// Each edge's id comes from the end that touches this node: its source group
					// if the node is its source, else its target group.
					if (edge.c == node)
					{
						groupId = (IM) sourceGroups.u(edge);
					}
					else
					{
						groupId = (IM) targetGroups.u(edge);
					}
					NtE entry;
					if (!groupsById.OV(groupId))
					{
						entry = new NtE(this, node, groupId);
						groupsById.N(groupId, entry);
						groupIds.Add(groupId);
					}
					else
					{
						entry = (NtE) groupsById.Ox((object) groupId);
					}
					// Edges whose target is this node go to the incoming list; all others go to
					// the outgoing list.
					if (edge.J != node)
					{
						entry.J(edge);
					}
					else
					{
						entry.K(edge);
					}
				}
				for (Df ids = groupIds.H(); ids.L; ids.h())
				{
					NtE entry = (NtE) groupsById.Ox(ids.N);
					IM group = entry.b();
					DR position = DR.aq;
					if (group == null || !group.e())
					{
						continue;
					}
					// With L() true, incoming and outgoing edges get separate dummies; otherwise
					// all edges of the group share one dummy.
					if (group.L())
					{
						if (entry.r() > 1)
						{
							eM inEdges = new eM();
							// A dummy is made only for a group with more than one edge on that
							// side, and, with keepBends, only when more than one edge shares the
							// chosen bend.
							if (!keepBends)
							{
								inEdges = entry.cof;
							}
							else
							{
								// X fills inEdges with the edges that end at the most shared bend
								// and returns that point as the dummy's position.
								position = X(graph, entry, inEdges, false);
								dV(graph, entry);
							}
							if (((DX) inEdges).c > 1)
							{
								eP dummy = graph.W();
								graph.r(dummy, coc);
								nodeTypes.G(dummy, 1);
								graph.E(dummy, position);
								dummyNodeMarks.C(dummy, true);
								groupEntries.h(dummy, entry);
								// The dummy edge points into the node, so it takes the group as
								// its target group, and every grouped edge is redirected to end at
								// the dummy.
								Dz dummyEdge = graph.Q(dummy, node);
								x.Add(dummyEdge);
								dummyEdgeMarks.C(dummyEdge, true);
								targetGroups.h(dummyEdge, group);
								for (eD edges = inEdges.c(); edges.L; ((Df) edges).h())
								{
									Dz edge = edges.h;
									NtS trace = (NtS) edgeTraces.u(edge);
									newTargets.h(edge, dummy);
									trace.b(dummyEdge);
								}
							}
						}
						// The outgoing side mirrors the incoming side: the dummy edge leaves the
						// node, takes the group as source group, and edges are redirected to start
						// at the dummy.
						if (entry.t() > 1)
						{
							eM outEdges = new eM();
							if (!keepBends)
							{
								outEdges = entry.N;
							}
							else
							{
								position = X(graph, entry, outEdges, true);
								dV(graph, entry);
							}
							if (((DX) outEdges).c > 1)
							{
								eP dummy = graph.W();
								dummyNodeMarks.C(dummy, true);
								groupEntries.h(dummy, entry);
								graph.r(dummy, coc);
								nodeTypes.G(dummy, 1);
								graph.E(dummy, position);
								Dz dummyEdge = graph.Q(node, dummy);
								x.Add(dummyEdge);
								dummyEdgeMarks.C(dummyEdge, true);
								sourceGroups.h(dummyEdge, group);
								for (eD edges = outEdges.c(); edges.L; ((Df) edges).h())
								{
									Dz edge = edges.h;
									NtS trace = (NtS) edgeTraces.u(edge);
									newSources.h(edge, dummy);
									trace.c(dummyEdge);
								}
							}
						}
					}
					else if (entry.E() > 1)
					{
						// In the shared case the dummy edge always points into the node; each edge
						// is redirected at whichever end touches the node.
						eM allEdges = entry.h();
						if (((DX) allEdges).c > 1)
						{
							eP dummy = graph.W();
							graph.r(dummy, coc);
							nodeTypes.G(dummy, 1);
							graph.E(dummy, position);
							dummyNodeMarks.C(dummy, true);
							groupEntries.h(dummy, entry);
							Dz dummyEdge = graph.Q(dummy, node);
							x.Add(dummyEdge);
							dummyEdgeMarks.C(dummyEdge, true);
							targetGroups.h(dummyEdge, group);
							for (eD edges = allEdges.c(); edges.L; ((Df) edges).h())
							{
								Dz edge = edges.h;
								NtS trace = (NtS) edgeTraces.u(edge);
								// The edge does not end at this node, so it starts here; its
								// source moves to the dummy, and the dummy edge becomes its source
								// trace.
								if (edge.J != node)
								{
									newSources.h(edge, dummy);
									trace.c(dummyEdge);
								}
								else
								{
									newTargets.h(edge, dummy);
									trace.b(dummyEdge);
								}
							}
						}
					}
				}
			}
			// W collects the original edges that are hidden below, so they can be restored later.
			W = new eM();
			// Optional edge data is copied from each original edge to its replacement.
			eL edgeData = (eL) (object) graph.Od(jG.h);
			for (int edgeIndex = 0; edgeIndex < originalEdges.Length; edgeIndex++)
			{
				Dz edge = originalEdges[edgeIndex];
				IM sourceGroup = (IM) sourceGroups.u(edge);
				IM targetGroup = (IM) targetGroups.u(edge);
				eP newSource = (eP) newSources.u(edge);
				eP newTarget = (eP) newTargets.u(edge);
				// Edges with no redirected end are left unchanged and get no replacement.
				if (newSource == null && newTarget == null)
				{
					continue;
				}
				Dz replacement;
				// Both ends moved, so the replacement runs between the two dummies.
				if (newSource != null && newTarget != null)
				{
					replacement = graph.Q(newSource, newTarget);
					sourceGroups.h(replacement, sourceGroup);
					targetGroups.h(replacement, targetGroup);
				}
				else if (newSource != null)
				{
					replacement = graph.Q(newSource, edge.J);
					sourceGroups.h(replacement, sourceGroup);
					// The bends are read from the last toward the second, so the first bend, which
					// was the shared point where the dummy sits, is dropped, and so is any bend
					// equal to the previous one kept.
					if (keepBends)
					{
						Ra layout = graph.OC(edge);
						KD points = new KD();
						DR last = graph.Ug(edge);
						int count = layout.SS();
						for (int k = 1; k < count; k++)
						{
							DR point = layout.Sf(count - k);
							if (!Dnv.e<object, object>(point, last, 902, '\u0380'))
							{
								points.Add(point);
								last = point;
							}
						}
						// The replacement's end setting is copied from the original edge, and the
						// point list is reversed before it is stored.
						graph.l(replacement, graph.Ug(edge));
						graph.g(replacement, DR.aq);
						eT path = new eT((eI) points);
						graph.j(replacement, path.a());
						RG.cv(graph, replacement);
					}
				}
				else
				{
					replacement = graph.Q(edge.c, newTarget);
					targetGroups.h(replacement, targetGroup);
					// The bends are read from the first to the second-last, so the shared last
					// bend at the dummy is dropped, and so is any bend equal to the previous one
					// kept.
					if (keepBends)
					{
						Ra layout = graph.OC(edge);
						KD points = new KD();
						DR last = graph.Ux(edge);
						for (int k = 0; k < layout.SS() - 1; k++)
						{
							DR point = layout.Sf(k);
							if (!Dnv.e<object, object>(point, last, 886, 'Ͱ'))
							{
								points.Add(point);
								last = point;
							}
						}
						graph.K(replacement, graph.Ux(edge));
						graph.B(replacement, DR.aq);
						graph.j(replacement, new eT((eI) points));
						RG.cv(graph, replacement);
					}
				}
				// The trace then holds up to three pieces: source trace, replacement and target
				// trace.
				NtS edgeTrace = (NtS) edgeTraces.u(edge);
				edgeTrace.a(replacement);
				if (edgeData != null)
				{
					edgeData.h(replacement, edgeData.u(edge));
				}
				dummyEdgeMarks.C(replacement, true);
				dV(edge, edgeTrace.K());
				// The original is hidden, not removed; dV(KX, eX) unhides it through W.
				graph.z(edge);
				W.Add(edge);
			}
			// The endpoint maps are only needed while replacements are built.
			graph.DQ(newSources);
			graph.DQ(newTargets);
		}

		/// <summary>
		/// Connects the sources of neighbouring incoming edges of a group whose boxes overlap.
		/// </summary>
		internal void dV(KX graph, NtE entry)
		{
			// Runs only for groups whose g() is true and that have at least two incoming edges.
			if (!entry.b().g() || entry.r() <= 1)
			{
				return;
			}
			// Neighbours in x order whose source boxes overlap on that axis get an edge between
			// their sources, unless an edge already runs from the earlier source to the later one.
			eM edges = new eM(entry.e());
			edges.y(new XComparer(graph));
			eD cursor = edges.c();
			Dz previous = cursor.h;
			Da previousBox = graph.Z(previous.c);
			((Df) cursor).h();
			for (; cursor.L; ((Df) cursor).h())
			{
				Dz current = cursor.h;
				Da currentBox = graph.Z(current.c);
				// The overlap test is strict: boxes that only touch at an edge do not count.
				if (previousBox.N < currentBox.N + currentBox.dr
				    && currentBox.N < previousBox.N + previousBox.dr
				    && previous.c.t(current.c) == null)
				{
					graph.Q(previous.c, current.c);
				}
				previous = current;
				previousBox = currentBox;
			}
			// The same pass is repeated with the edges sorted by the y value of their sources.
			edges.y(new YComparer(graph));
			cursor = edges.c();
			previous = cursor.h;
			previousBox = graph.Z(previous.c);
			((Df) cursor).h();
			for (; cursor.L; ((Df) cursor).h())
			{
				Dz current = cursor.h;
				Da currentBox = graph.Z(current.c);
				if (previousBox.cy < currentBox.cy + currentBox.dn
				    && currentBox.cy < previousBox.cy + previousBox.dn
				    && previous.c.t(current.c) == null)
				{
					graph.Q(previous.c, current.c);
				}
				previous = current;
				previousBox = currentBox;
			}
		}

		/// <summary>
		/// Finds the bend point shared by most edges of the group and adds those edges to the given list.
		/// </summary>
		internal DR X(KX graph, NtE entry, eM result, bool outgoing)
		{
			// Stays DR.aq if no edge of that side has a bend.
			DR best = DR.aq;
			DX points = new DX();
			Ks edgesByPoint = new Ks();
			// Outgoing edges are keyed by their first bend, incoming edges by their last; edges
			// with no bends are ignored.
			for (eD edges = (outgoing ? entry.i() : entry.e()); edges.L; ((Df) edges).h())
			{
				Dz edge = edges.h;
				Ra layout = graph.OC(edge);
				if (layout.SS() > 0)
				{
					DR point;
					if (outgoing)
					{
						point = layout.Sf(0);
					}
					else
					{
						point = layout.Sf(layout.SS() - 1);
					}
					// Edges are grouped under equal points, and points keeps the order in which
					// each point was first seen.
					KD sharing = (KD) edgesByPoint.Ox((object) point);
					if (sharing != null)
					{
						sharing.Add(edge);
					}
					else
					{
						sharing = new KD();
						sharing.Add(edge);
						edgesByPoint.N(point, sharing);
						points.Add(point);
					}
				}
			}
			int bestCount = 0;
			KD bestSharing = null;
			for (Df cursor = points.H(); cursor.L; cursor.h())
			{
				DR point = (DR) cursor.N;
				KD sharing = (KD) edgesByPoint.Ox((object) point);
				int count = sharing.Count;
				// The comparison is strict, so on a tie the point seen first wins; for last bends
				// P, Q, P the result is P, with two edges.
				if (count > bestCount)
				{
					best = point;
					bestCount = count;
					bestSharing = sharing;
				}
			}
			if (bestSharing != null)
			{
				result.p((KL) bestSharing);
			}
			return best;
		}

		/// <summary>
		/// Disposes the four edge maps; it must come after dV(KX, eX), which still reads
		/// edgeTraces.
		/// </summary>
		public void a(Graph graph)
		{
			graph.DQ(edgeTraces);
			graph.DQ(dummyEdgeMarks);
			graph.DQ(sourceGroups);
			graph.DQ(targetGroups);
		}

		/// <summary>
		/// removedNodes marks the nodes to delete, such as the dummyNodeMarks filled by the first
		/// T.
		/// </summary>
		public void dV(KX graph, eX removedNodes)
		{
			if (W == null)
			{
				return;
			}
			// Each original is unhidden and the listeners are told before its layout is rebuilt.
			for (eD edges = W.c(); edges.L; ((Df) edges).h())
			{
				Dz edge = edges.h;
				graph.Op(edge);
				NtS trace = (NtS) edgeTraces.u(edge);
				dV(trace.K(), edge);
			}
			// Paths are rebuilt before any node is removed, because AppendTrace reads the
			// positions and paths of the dummy nodes and pieces.
			RestoreReplacedEdges(graph);
			for (eR nodes = graph.pL(); nodes.L; nodes.h())
			{
				eP node = nodes.A;
				if (removedNodes.q(node))
				{
					graph.X(node);
				}
			}
			// Removes the data registered under N and disposes groupEntries.
			graph.DH(N);
			graph.DX(groupEntries);
		}

		/// <summary>
		/// Appends one piece of a trace to the layout of the original edge; the case depends on
		/// which end the piece shares with the edge, and a null piece adds nothing.
		/// </summary>
		private void AppendTrace(KX graph, Dz edge, Dz part)
		{
			if (part == null)
			{
				return;
			}
			eT path = graph.Up(part);
			Ra layout = graph.OC(edge);
			// The piece starts at the edge's source: its start setting, its bends, then the
			// location of its target node are appended.
			if (part.c == edge.c)
			{
				DR[] points = path.g();
				layout.N = graph.OC(part).N;
				for (int i = 0; i < points.Length; i++)
				{
					layout.OO(points[i].a_, points[i].b_);
				}
				layout.OO(graph.U(part.J), graph.Q(part.J));
			}
			else if (part.J == edge.J)
			{
				DR[] points = path.g();
				DR last = layout.Sf(layout.SS() - 1);
				// The dummy location is added only if the previous piece did not already end
				// there, so a point shared by two pieces is not written twice.
				if (!Dnv.e<object, object>(last, graph.H(part.c), 216, 'Þ'))
				{
					layout.OO(graph.U(part.c), graph.Q(part.c));
				}
				for (int i = 0; i < points.Length; i++)
				{
					layout.OO(points[i].a_, points[i].b_);
				}
				layout.A = graph.OC(part).A;
			}
			else if (part.c == edge.J)
			{
				// The piece starts at the edge's target, so its bends are taken in reverse and its
				// start setting becomes the edge's end setting.
				DR[] points = path.a().g();
				DR first = layout.Sf(0);
				if (!Dnv.e<object, object>(first, graph.H(part.J), 147, '\u0095'))
				{
					layout.OO(graph.U(part.J), graph.Q(part.J));
				}
				for (int i = 0; i < points.Length; i++)
				{
					layout.OO(points[i].a_, points[i].b_);
				}
				layout.A = graph.OC(part).N;
			}
			else if (part.J == edge.c)
			{
				// The piece ends at the edge's source, so it is read in reverse: its end setting
				// becomes the edge's start setting, and its source node location comes last.
				DR[] points = path.a().g();
				layout.N = graph.OC(part).A;
				for (int i = 0; i < points.Length; i++)
				{
					layout.OO(points[i].a_, points[i].b_);
				}
				layout.OO(graph.U(part.c), graph.Q(part.c));
			}
			else
			{
				// A middle piece shares no end with the edge, so both of its node locations frame
				// its bends.
				layout.OO(graph.U(part.c), graph.Q(part.c));
				DR[] points = path.g();
				for (int i = 0; i < points.Length; i++)
				{
					layout.OO(points[i].a_, points[i].b_);
				}
				layout.OO(graph.U(part.J), graph.Q(part.J));
			}
		}

		/// <summary>
		/// Works only after W is set by the first T.
		/// </summary>
		private void RestoreReplacedEdges(KX graph)
		{
			for (eD edges = W.c(); edges.L; ((Df) edges).h())
			{
				Dz edge = edges.h;
				Ra layout = graph.OC(edge);
				// Called first so that the appended pieces form the whole new path.
				layout.SR();
				NtS trace = (NtS) edgeTraces.u(edge);
				// Pieces go in path order: source trace, replacement, target trace.
				AppendTrace(graph, edge, trace.d());
				AppendTrace(graph, edge, trace.c());
				AppendTrace(graph, edge, trace.a());
			}
		}

		/// <summary>
		/// Reads sourceGroups, targetGroups and groupEntries, so it must run after the first T and
		/// before a(Graph).
		/// </summary>
		public void T(KX graph, DnC constraints, eL edgeFlags, eX dummyNodeMarks, eL markedEdges)
		{
			eL weights = graph.pb();
			for (eD edges = graph.pj(); edges.L; ((Df) edges).h())
			{
				Dz edge = edges.h;
				// Edges start at weight 5; edges with a group flag d() at either end get weight 0
				// and constraint 1, and all others get constraint 0.
				weights.y(edge, 5d);
				IM sourceGroup = (IM) sourceGroups.u(edge);
				IM targetGroup = (IM) targetGroups.u(edge);
				bool sourceFlag;
				if (sourceGroup != null)
				{
					sourceFlag = sourceGroup.d();
				}
				else
				{
					sourceFlag = false;
				}
				bool targetFlag;
				if (targetGroup != null)
				{
					targetFlag = targetGroup.d();
				}
				else
				{
					targetFlag = false;
				}
				if (sourceFlag || targetFlag)
				{
					constraints.dT(edge, 1);
					weights.y(edge, 0d);
				}
				else
				{
					constraints.dT(edge, 0);
				}
				// The flag is true only when the edge has a target group with g() true.
				edgeFlags.C(edge, targetGroup != null && targetGroup.g());
			}
			// selected and visited are sized by graph.M and indexed by each edge's h.
			eM selection = Kv.E(graph, weights);
			graph.DQ(weights);
			bool[] selected = new bool[((Graph) graph).M];
			for (eD edges = selection.c(); edges.L; ((Df) edges).h())
			{
				selected[edges.h.h] = true;
			}
			bool[] visited = new bool[((Graph) graph).M];
			// Selected edges that lie on a path to a constrained edge end up with constraint 1.
			if (((DX) selection).c > 0)
			{
				for (eD edges = selection.c(); edges.L; ((Df) edges).h())
				{
					Dz edge = edges.h;
					if (!visited[edge.h] && constraints.a(edge) != 0)
					{
						Propagate(edge.c, selected, visited, constraints);
					}
				}
				for (eD edges = selection.c(); edges.L; ((Df) edges).h())
				{
					Dz edge = edges.h;
					if (visited[edge.h] && selected[edge.h] && constraints.a(edge) == 0)
					{
						constraints.dT(edge, 1);
					}
				}
			}
			// Finally, every edge at a dummy node whose group has d() true is given constraint 1,
			// and each edge changed here is marked.
			for (eR nodes = graph.pL(); nodes.L; nodes.h())
			{
				eP node = nodes.A;
				if (!dummyNodeMarks.q(node))
				{
					continue;
				}
				eD edges = node.a();
				IM group = ((NtE) groupEntries.u(node)).b();
				if (!group.d())
				{
					continue;
				}
				for (; edges.L; ((Df) edges).h())
				{
					Dz edge = edges.h;
					if (constraints.a(edge) == 0)
					{
						constraints.dT(edge, 1);
						markedEdges.C(edge, true);
					}
				}
			}
		}

		/// <summary>
		/// Walks depth-first over selected, unvisited edges and returns whether any edge reached is
		/// constrained; when nothing is, it unselects this node's unconstrained edges. For a
		/// constrained edge s-t and an unconstrained edge t-u, t-u is unselected while the walk
		/// from s still returns true.
		/// </summary>
		private bool Propagate(eP node, bool[] selected, bool[] visited, DnC constraints)
		{
			bool constrained = false;
			for (eD edges = node.a(); edges.L; ((Df) edges).h())
			{
				Dz edge = edges.h;
				if (!selected[edge.h] || visited[edge.h])
				{
					continue;
				}
				visited[edge.h] = true;
				bool result;
				if (Propagate(edge.L(node), selected, visited, constraints))
				{
					result = true;
				}
				else
				{
					result = constrained;
				}
				constrained = result;
				if (constraints.a(edge) != 0)
				{
					constrained = true;
				}
			}
			if (!constrained)
			{
				for (eD edges = node.a(); edges.L; ((Df) edges).h())
				{
					Dz edge = edges.h;
					if (constraints.a(edge) == 0)
					{
						selected[edge.h] = false;
					}
				}
			}
			return constrained;
		}

		/// <summary>
		/// Orders edges by the U coordinate of their source nodes, for the x pass in dV(KX, NtE).
		/// </summary>
		private sealed class XComparer : IComparer
		{
			private readonly KX graph;

			public XComparer(KX graph)
			{
				this.graph = graph;
			}

			public int Compare(object first, object second)
			{
				eP firstSource = ((Dz) first).c;
				eP secondSource = ((Dz) second).c;
				return Dv.W(graph.U(firstSource), graph.U(secondSource));
			}
		}

		private sealed class YComparer : IComparer
		{
			private readonly KX graph;

			public YComparer(KX graph)
			{
				this.graph = graph;
			}

			public int Compare(object first, object second)
			{
				eP firstSource = ((Dz) first).c;
				eP secondSource = ((Dz) second).c;
				return Dv.W(graph.Q(firstSource), graph.Q(secondSource));
			}
		}

		/// <summary>
		/// One group at one node: the group, the node, and its incoming (cof) and outgoing (N)
		/// edges.
		/// </summary>
		public sealed class NtE
		{
			internal IM B;

			internal eP cog;

			private readonly DnH owner;

			/// <summary>
			/// Incoming edges are added by K and outgoing edges by J; h() returns a new list with
			/// incoming edges first.
			/// </summary>
			internal eM cof;
			internal eM N;

			public NtE(DnH owner, eP node, IM group)
			{
				this.owner = owner;
				cof = new eM();
				N = new eM();
				B = group;
				cog = node;
			}

			public IM b()
			{
				return B;
			}

			public eM h()
			{
				eM edges = new eM();
				edges.p((Df) e());
				edges.p((Df) i());
				return edges;
			}

			public eP d()
			{
				return cog;
			}

			public eD f()
			{
				return h().c();
			}

			public eD e()
			{
				return cof.c();
			}

			public eD i()
			{
				return N.c();
			}

			public int E()
			{
				return r() + t();
			}

			public int r()
			{
				return ((DX) cof).c;
			}

			public int t()
			{
				return ((DX) N).c;
			}

			public void K(Dz edge)
			{
				cof.Add(edge);
			}

			public void J(Dz edge)
			{
				N.Add(edge);
			}
		}

		internal sealed class NtS
		{
			public NtS()
			{
			}

			internal Dz x;
			internal Dz I;
			internal Dz A;

			/// <summary>
			/// Returns the pieces that are set, in path order: x, A, I.
			/// </summary>
			internal Dz[] K()
			{
				eM edges = new eM();
				if (x != null)
				{
					edges.Add(x);
				}
				if (A != null)
				{
					edges.Add(A);
				}
				if (I != null)
				{
					edges.Add(I);
				}
				return edges.P();
			}

			public Dz d()
			{
				return x;
			}

			public void c(Dz edge)
			{
				x = edge;
			}

			public Dz a()
			{
				return I;
			}

			public void b(Dz edge)
			{
				I = edge;
			}

			public Dz c()
			{
				return A;
			}

			public void a(Dz edge)
			{
				A = edge;
			}

			public override string ToString()
			{
				return "\nedge contains:\n  source trace: " + x + "\n  original trace: " + A + "\n  target trace: " + I + "\n";
			}
		}
	}
}
