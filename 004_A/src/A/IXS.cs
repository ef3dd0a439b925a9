/*
 * Bundles edges that share a group id at a node by routing them through small dummy nodes, and
 * later reverses the bundling. The setup call (the five-argument S taking two id providers) fills
 * per-edge source and target group id maps and builds one VXS per node and id. For each bundle it
 * adds a dummy node and one grouping edge, hides every redirected original edge behind a
 * replacement edge, and records the pieces in a per-edge AXS trace. Listeners hear of each
 * replacement, and during restore of each reinstatement. Restore must follow setup: it unhides the
 * edges, rebuilds their paths from the trace pieces and removes the flagged nodes.
 */
using System;
using System.Collections;
namespace A
{
	internal class IXS
	{
		protected const int biz = 2;
		/// <summary>
		/// When true, only edges whose paths end at one common point are bundled, the dummy is
		/// placed at that point, and extra edges are added between sources by the two-argument S.
		/// </summary>
		private bool portAlignment;
		private XBE sourceGroupIds;
		private XBE targetGroupIds;
		private UBE hiddenEdges;
		private UBE groupingEdges;
		/// <summary>
		/// One AXS per edge that exists when setup starts; restore reads these to rebuild the
		/// hidden edges' paths.
		/// </summary>
		private XBE edgeTraces;
		/// <summary>
		/// Set to true for every grouping edge and every replacement edge that setup creates.
		/// </summary>
		private XBE groupingEdgeFlags;
		/// <summary>
		/// Maps each dummy node to the VXS it stands for; it is registered on the graph under bja
		/// and read back by the marking pass.
		/// </summary>
		private IEE groupDataMap;
		private IES listeners;
		public IXS()
		{
			sourceGroupIds = null;
			targetGroupIds = null;
			hiddenEdges = null;
			groupingEdges = null;
			edgeTraces = null;
			groupingEdgeFlags = null;
			groupDataMap = null;
			listeners = new IES();
		}
		/// <summary>
		/// Key under which groupDataMap is registered on the graph at setup and unregistered at
		/// restore.
		/// </summary>
		public static readonly object bja = "y.layout.orthogonal.mixed.GroupingManager: Dummy Node Group";
		/// <summary>
		/// Passed to TN for every dummy node, so each dummy gets this 2 by 2 value.
		/// </summary>
		protected static readonly LY L = new LY(2d, 2d);
		public virtual XBE P()
		{
			return groupingEdgeFlags;
		}
		public virtual bool S()
		{
			return portAlignment;
		}
		public virtual void S(bool value)
		{
			portAlignment = value;
		}
		public virtual void P(EUS listener)
		{
			listeners.M(listener);
		}
		/// <summary>
		/// Removes only the first matching entry; an unknown listener is ignored.
		/// </summary>
		public virtual void S(EUS listener)
		{
			int index = listeners.IndexOf(listener);
			if (index >= 0)
			{
				listeners.CS(index);
			}
		}
		/// <summary>
		/// Tells each listener in registration order which edge is being replaced and by which
		/// edges; the overload below reports the reverse at restore.
		/// </summary>
		protected virtual void S(ABE edge, ABE[] replacements)
		{
			for (int i = 0; i < listeners.get_Count(); i++)
			{
				EUS listener = (EUS)listeners.NS(i);
				listener.BE(edge, replacements);
			}
		}
		protected virtual void S(ABE[] replacements, ABE edge)
		{
			for (int i = 0; i < listeners.get_Count(); i++)
			{
				EUS listener = (EUS)listeners.NS(i);
				listener.EE(replacements, edge);
			}
		}
		/// <summary>
		/// Either id provider may be null, which leaves that id map empty. Every created dummy is
		/// flagged in groupNodeFlags and given type 1 in nodeTypes, so the caller can pass the same
		/// flags to restore.
		/// </summary>
		public virtual void S(FZE graph, IEE groupNodeFlags, OBE sourceGroupIdProvider, OBE targetGroupIdProvider, IEE nodeTypes)
		{
			groupDataMap = graph.XS();
			graph.LC(bja, groupDataMap);
			sourceGroupIds = graph.BC();
			if (sourceGroupIdProvider != null)
			{
				YBE edges = graph.ZS();
				while (edges.O)
				{
					ABE edge = edges.PE;
					sourceGroupIds.H(edge, sourceGroupIdProvider.Q(edge));
					edges.G();
				}
			}
			targetGroupIds = graph.BC();
			if (targetGroupIdProvider != null)
			{
				YBE edges = graph.ZS();
				while (edges.O)
				{
					ABE edge = edges.PE;
					targetGroupIds.H(edge, targetGroupIdProvider.Q(edge));
					edges.G();
				}
			}
			// Both arrays are snapshots taken before any dummy or replacement edge exists, so only
			// pre-existing edges are candidates for replacement.
			KSE[] nodes = graph.VS();
			ABE[] originalEdges = graph.AS();
			groupingEdges = new UBE();
			VAC groupsById = new VAC();
			XBE newSources = graph.BC();
			XBE newTargets = graph.BC();
			groupingEdgeFlags = graph.BC();
			edgeTraces = graph.BC();
			// Traces are made here, before dummies exist, so later edges have none; the
			// replacement loop needs one for each original edge.
			for (YBE allEdges = graph.ZS(); allEdges.O; allEdges.G())
			{
				edgeTraces.H(allEdges.PE, new IXS.AXS());
			}
			for (int i = 0; i < nodes.Length; i++)
			{
				KSE node = nodes[i];
				// Cleared for each node, so edges are bundled only with edges at the same node.
				groupsById.U();
				MBE groupIds = new MBE();
				YBE nodeEdges = node.ME();
				while (nodeEdges.O)
				{
					ABE edge = nodeEdges.PE;
					RXS groupId;
					// At the node's own end the id comes from that end: the target id when the
					// node is not the source, otherwise the source id.
					if (edge.O != node)
					{
						groupId = (RXS)targetGroupIds.Q(edge);
					}
					else
					{
						groupId = (RXS)sourceGroupIds.Q(edge);
					}
					IXS.VXS group;
					if (!groupsById.Q(groupId))
					{
						group = new IXS.VXS(this, node, groupId);
						groupsById.D(groupId, group);
						groupIds.M((object)groupId);
					}
					else
					{
						group = (IXS.VXS)groupsById.M(groupId);
					}
					// Edges entering the node go into bjb through S; edges leaving it go into bjc
					// through P.
					if (edge.G != node)
					{
						group.P(edge);
					}
					else
					{
						group.S(edge);
					}
					nodeEdges.G();
				}
				// groupIds keeps the order in which ids were first seen, so dummies are created in
				// a stable order.
				for (JU ids = groupIds.JE(); ids.O; ids.G())
				{
					IXS.VXS group = (IXS.VXS)groupsById.M(ids.SE);
					RXS groupId = group.P();
					// Stays RY.L unless port alignment picks a point. It is shared by the in and
					// out branches, so the out branch overwrites the value the in branch set.
					RY portPoint = RY.L;
					if (groupId != null && groupId.R())
					{
						if (groupId.S())
						{
							if (group.S() > 1)
							{
								UBE inEdges = new UBE();
								if (portAlignment)
								{
									portPoint = this.S(graph, group, inEdges, false);
									this.S(graph, group);
								}
								else
								{
									inEdges = group.bjb;
								}
								// With alignment the chosen set can shrink to one edge; a single
								// edge needs no dummy.
								if (inEdges.Count > 1)
								{
									KSE dummy = graph.IE();
									graph.TN(dummy, IXS.L);
									nodeTypes.G(dummy, 1);
									graph.LN(dummy, portPoint);
									groupNodeFlags.U(dummy, true);
									groupDataMap.H(dummy, group);
									// The grouping edge runs from the dummy into the node, and
									// every bundled in-edge is later retargeted to the dummy.
									ABE groupEdge = graph.ZE(dummy, node);
									groupingEdges.M((object)groupEdge);
									groupingEdgeFlags.U(groupEdge, true);
									targetGroupIds.H(groupEdge, groupId);
									for (YBE grouped = inEdges.DS(); grouped.O; grouped.G())
									{
										ABE edge = grouped.PE;
										IXS.AXS trace = (IXS.AXS)edgeTraces.Q(edge);
										newTargets.H(edge, dummy);
										trace.P(groupEdge);
									}
								}
							}
							// Mirror of the in-edge case: the grouping edge runs from the node to
							// the dummy, and bundled out-edges get the dummy as their new source.
							if (group.L() > 1)
							{
								UBE outEdges = new UBE();
								if (portAlignment)
								{
									portPoint = this.S(graph, group, outEdges, true);
									this.S(graph, group);
								}
								else
								{
									outEdges = group.bjc;
								}
								if (outEdges.Count > 1)
								{
									KSE dummy = graph.IE();
									groupNodeFlags.U(dummy, true);
									groupDataMap.H(dummy, group);
									graph.TN(dummy, IXS.L);
									nodeTypes.G(dummy, 1);
									graph.LN(dummy, portPoint);
									ABE groupEdge = graph.ZE(node, dummy);
									groupingEdges.M((object)groupEdge);
									groupingEdgeFlags.U(groupEdge, true);
									sourceGroupIds.H(groupEdge, groupId);
									for (YBE grouped = outEdges.DS(); grouped.O; grouped.G())
									{
										ABE edge = grouped.PE;
										IXS.AXS trace = (IXS.AXS)edgeTraces.Q(edge);
										newSources.H(edge, dummy);
										trace.L(groupEdge);
									}
								}
							}
						}
						else if (group.I() > 1)
						{
							// Undirected bundle: one dummy takes both in- and out-edges; each edge
							// has the dummy put at whichever end touched this node.
							UBE groupEdges = group.K();
							if (groupEdges.Count > 1)
							{
								KSE dummy = graph.IE();
								graph.TN(dummy, IXS.L);
								nodeTypes.G(dummy, 1);
								graph.LN(dummy, portPoint);
								groupNodeFlags.U(dummy, true);
								groupDataMap.H(dummy, group);
								ABE groupEdge = graph.ZE(dummy, node);
								groupingEdges.M((object)groupEdge);
								groupingEdgeFlags.U(groupEdge, true);
								targetGroupIds.H(groupEdge, groupId);
								for (YBE grouped = groupEdges.DS(); grouped.O; grouped.G())
								{
									ABE edge = grouped.PE;
									IXS.AXS trace = (IXS.AXS)edgeTraces.Q(edge);
									// edge.G != node means the node is the edge's source, so the
									// dummy replaces the source.
									if (edge.G != node)
									{
										newSources.H(edge, dummy);
										trace.L(groupEdge);
									}
									else
									{
										newTargets.H(edge, dummy);
										trace.P(groupEdge);
									}
								}
							}
						}
					}
				}
			}
			hiddenEdges = new UBE();
			// May be null; original-edge entries are then not copied to replacements.
			XBE originalEdgeMap = (XBE)graph.RE(JDE.S);
			for (int j = 0; j < originalEdges.Length; j++)
			{
				ABE edge = originalEdges[j];
				RXS sourceGroupId = (RXS)sourceGroupIds.Q(edge);
				RXS targetGroupId = (RXS)targetGroupIds.Q(edge);
				KSE newSource = (KSE)newSources.Q(edge);
				KSE newTarget = (KSE)newTargets.Q(edge);
				// Edges that no bundle redirected stay untouched and get no replacement.
				if (newSource == null && newTarget == null)
				{
					continue;
				}
				ABE replacement;
				if (newSource != null && newTarget != null)
				{
					replacement = graph.ZE(newSource, newTarget);
					sourceGroupIds.H(replacement, sourceGroupId);
					targetGroupIds.H(replacement, targetGroupId);
				}
				else if (newSource != null)
				{
					replacement = graph.ZE(newSource, edge.G);
					sourceGroupIds.H(replacement, sourceGroupId);
					// The replacement keeps the original's source-side point ON(edge) and the
					// remaining bends. Index 0 is left out, and a point equal to the one just kept
					// is dropped.
					if (portAlignment)
					{
						NQE path = graph.ZC(edge);
						IES points = new IES();
						RY last = graph.ON(edge);
						int count = path.T();
						// Walks backwards: for count 4 it reads indices 3, 2, 1.
						for (int k = 1; k < count; k++)
						{
							RY point = path.R(count - k);
							if (!point.Equals(last))
							{
								points.M(point);
								last = point;
							}
						}
						graph.WN(replacement, graph.ON(edge));
						graph.HN(replacement, RY.L);
						VY line = new VY(points);
						graph.QN(replacement, line.Z());
						EJE.VE(graph, replacement);
					}
				}
				else
				{
					replacement = graph.ZE(edge.O, newTarget);
					targetGroupIds.H(replacement, targetGroupId);
					if (portAlignment)
					{
						NQE path = graph.ZC(edge);
						IES points = new IES();
						RY last = graph.YN(edge);
						// For count 4 it reads indices 0, 1, 2, leaving out the last bend next to
						// the new target.
						for (int k = 0; k < path.T() - 1; k++)
						{
							RY point = path.R(k);
							if (!point.Equals(last))
							{
								points.M(point);
								last = point;
							}
						}
						graph.GN(replacement, graph.YN(edge));
						graph.UN(replacement, RY.L);
						graph.QN(replacement, new VY(points));
						EJE.VE(graph, replacement);
					}
				}
				IXS.AXS trace = (IXS.AXS)edgeTraces.Q(edge);
				// The replacement becomes the middle piece of the trace. Listeners are then told
				// of all pieces before the original is hidden.
				trace.S(replacement);
				if (originalEdgeMap != null)
				{
					originalEdgeMap.H(replacement, originalEdgeMap.Q(edge));
				}
				groupingEdgeFlags.U(replacement, true);
				this.S(edge, trace.P());
				graph.YE(edge);
				hiddenEdges.M((object)edge);
			}
			graph.SC(newSources);
			graph.SC(newTargets);
		}
		/// <summary>
		/// For groups whose id passes F() and which have more than one in-edge, links sources of
		/// in-edges that are neighbours in x order (by YC) and whose boxes overlap in P and width.
		/// It then does the same in y order (by OC) with S and height. Only adjacent pairs in each
		/// sort are compared, and an edge is added only if WE finds none from the earlier source.
		/// </summary>
		internal virtual void S(FZE graph, IXS.VXS group)
		{
			if (group.P().F())
			{
				if (group.S() > 1)
				{
					UBE edges = new UBE(group.R());
					edges.XE(new IXS.SourceXComparer(graph));
					YBE cursor = edges.DS();
					ABE previous = cursor.PE;
					AY previousBox = graph.PN(previous.O);
					cursor.G();
					while (cursor.O)
					{
						ABE current = cursor.PE;
						AY currentBox = graph.PN(current.O);
						// Half-open interval test: P 0 with width 10 and P 5 with width 10
						// overlap, since 0 < 15 and 5 < 10; P 0 with width 5 and P 5 do not.
						if (previousBox.P < currentBox.P + ((LY)currentBox).P && currentBox.P < previousBox.P + ((LY)previousBox).P)
						{
							if (previous.O.WE(current.O) == null)
							{
								graph.ZE(previous.O, current.O);
							}
						}
						previous = current;
						previousBox = currentBox;
						cursor.G();
					}
					edges.XE(new IXS.SourceYComparer(graph));
					YBE sorted = edges.DS();
					ABE before = sorted.PE;
					AY beforeBox = graph.PN(before.O);
					sorted.G();
					while (sorted.O)
					{
						ABE next = sorted.PE;
						AY nextBox = graph.PN(next.O);
						if (beforeBox.S < nextBox.S + ((LY)nextBox).S && nextBox.S < beforeBox.S + ((LY)beforeBox).S)
						{
							if (before.O.WE(next.O) == null)
							{
								graph.ZE(before.O, next.O);
							}
						}
						before = next;
						beforeBox = nextBox;
						sorted.G();
					}
				}
			}
		}
		/// <summary>
		/// Groups the in- or out-edges by the exact end point of their path (first point when
		/// outgoing, last when incoming). It adds the largest group to result and returns its
		/// point. For end points A, A, B it returns A with two edges. Ties go to the point seen
		/// first.
		/// </summary>
		internal virtual RY S(FZE graph, IXS.VXS group, UBE result, bool outgoing)
		{
			RY bestPoint = RY.L;
			MBE points = new MBE();
			VAC edgesByPoint = new VAC();
			YBE edges = outgoing ? group.V() : group.R();
			for (YBE cursor = edges; cursor.O; cursor.G())
			{
				ABE edge = cursor.PE;
				NQE path = graph.ZC(edge);
				// Edges with empty paths are skipped; if all are, result stays unchanged and RY.L
				// is returned.
				if (path.T() <= 0)
				{
					continue;
				}
				RY endPoint;
				if (outgoing)
				{
					endPoint = path.R(0);
				}
				else
				{
					endPoint = path.R(path.T() - 1);
				}
				RY key = endPoint;
				IES pointEdges = (IES)edgesByPoint.M(key);
				if (pointEdges == null)
				{
					IES newPointEdges = new IES();
					newPointEdges.M(edge);
					edgesByPoint.D(key, newPointEdges);
					points.M(key);
				}
				else
				{
					pointEdges.M(edge);
				}
			}
			int bestCount = 0;
			IES bestEdges = null;
			for (JU cursor = points.JE(); cursor.O; cursor.G())
			{
				RY point = (RY)cursor.SE;
				IES pointEdges = (IES)edgesByPoint.M(point);
				int count = pointEdges.get_Count();
				if (count > bestCount)
				{
					bestPoint = point;
					// The largest set found so far is kept and added to the result once the
					// loop ends, so the result holds just the largest set.
					bestEdges = pointEdges;
					bestCount = count;
				}
			}
			if (bestEdges != null)
			{
				result.D(bestEdges);
			}
			return bestPoint;
		}
		/// <summary>
		/// Releases the four edge maps through SC. Restore still reads edgeTraces, so call this
		/// after restore.
		/// </summary>
		public virtual void S(zaldaNia.jalsaTro.Algorithms.Graph graph)
		{
			graph.SC(edgeTraces);
			graph.SC(groupingEdgeFlags);
			graph.SC(sourceGroupIds);
			graph.SC(targetGroupIds);
		}
		/// <summary>
		/// Does nothing when setup never ran, because hiddenEdges is still null.
		/// </summary>
		public virtual void S(FZE graph, IEE groupNodes)
		{
			if (hiddenEdges == null)
			{
				return;
			}
			YBE edges = hiddenEdges.DS();
			while (edges.O)
			{
				ABE edge = edges.PE;
				graph.OE(edge);
				IXS.AXS trace = (IXS.AXS)edgeTraces.Q(edge);
				this.S(trace.P(), edge);
				edges.G();
			}
			// Paths are rebuilt before the dummies are removed, because AppendTrace reads dummy
			// coordinates through YC, OC and WC.
			RestoreEdgePaths(graph);
			REE nodes = graph.IS();
			while (nodes.O)
			{
				KSE node = nodes.RE;
				if (groupNodes.M(node))
				{
					graph.QE(node);
				}
				nodes.G();
			}
			graph.TC(bja);
			graph.EC(groupDataMap);
		}
		/// <summary>
		/// Extends the hidden edge's path with one trace piece, choosing the case by the endpoint
		/// the two edges share. A shared source or target keeps the piece's direction. A piece
		/// touching the edge's other end is added reversed via Z(). A piece sharing no endpoint
		/// adds both its end coordinates around its bends.
		/// </summary>
		private void AppendTrace(FZE graph, ABE edge, ABE trace)
		{
			if (trace == null)
			{
				return;
			}
			VY tracePath = graph.FN(trace);
			NQE path = graph.ZC(edge);
			if (trace.O == edge.O)
			{
				// Same source: the path takes the piece's start point, then its bends, then the
				// coordinates of the piece's target node, where the next piece continues.
				RY[] points = tracePath.I();
				path.I = graph.ZC(trace).I;
				for (int k = 0; k < points.Length; k++)
				{
					path.F(points[k].T, points[k].R);
				}
				path.F(graph.YC(trace.G), graph.OC(trace.G));
			}
			else if (trace.G == edge.G)
			{
				// Same target: adds the piece's source coordinates unless the path already ends at
				// WC of that node, then the bends, and takes the piece's end point.
				RY[] points = tracePath.I();
				RY last = path.R(path.T() - 1);
				if (!last.Equals(graph.WC(trace.O)))
				{
					path.F(graph.YC(trace.O), graph.OC(trace.O));
				}
				for (int k = 0; k < points.Length; k++)
				{
					path.F(points[k].T, points[k].R);
				}
				path.Z = graph.ZC(trace).Z;
			}
			else if (trace.O == edge.G)
			{
				// The piece leaves from the edge's target, so its bends are read reversed and its
				// start point becomes the path's end.
				RY[] points = tracePath.Z().I();
				RY first = path.R(0);
				if (!first.Equals(graph.WC(trace.G)))
				{
					path.F(graph.YC(trace.G), graph.OC(trace.G));
				}
				for (int k = 0; k < points.Length; k++)
				{
					path.F(points[k].T, points[k].R);
				}
				path.Z = graph.ZC(trace).I;
			}
			else if (trace.G == edge.O)
			{
				RY[] points = tracePath.Z().I();
				path.I = graph.ZC(trace).Z;
				for (int k = 0; k < points.Length; k++)
				{
					path.F(points[k].T, points[k].R);
				}
				path.F(graph.YC(trace.O), graph.OC(trace.O));
			}
			else
			{
				// A middle piece between two dummies: both its endpoint coordinates are added,
				// with its bends between them in order.
				path.F(graph.YC(trace.O), graph.OC(trace.O));
				RY[] points = tracePath.I();
				for (int k = 0; k < points.Length; k++)
				{
					path.F(points[k].T, points[k].R);
				}
				path.F(graph.YC(trace.G), graph.OC(trace.G));
			}
		}
		private void RestoreEdgePaths(FZE graph)
		{
			YBE edges = hiddenEdges.DS();
			while (edges.O)
			{
				ABE edge = edges.PE;
				NQE path = graph.ZC(edge);
				// Cleared first, because the path is rebuilt entirely from the trace pieces.
				path.V();
				IXS.AXS trace = (IXS.AXS)edgeTraces.Q(edge);
				// Order is source piece, replacement, target piece, which is the order AXS.P
				// reports; null pieces are skipped.
				AppendTrace(graph, edge, trace.T());
				AppendTrace(graph, edge, trace.L());
				AppendTrace(graph, edge, trace.S());
				edges.G();
			}
		}
		/// <summary>
		/// Marks edges for grouped ids with 1 and others with 0 in edgeMarks, and sets
		/// targetGroupFlags from the target id's F(). It then promotes unmarked edges that link
		/// marked ones within the BCE.S edge list. Unmarked edges at dummies whose id passes T()
		/// are marked and recorded in forcedEdges.
		/// </summary>
		public virtual void S(FZE graph, ABC edgeMarks, XBE targetGroupFlags, IEE groupNodes, XBE forcedEdges)
		{
			XBE weights = graph.BC();
			YBE edges = graph.ZS();
			while (edges.O)
			{
				ABE edge = edges.PE;
				// Weight 5.0 by default, 0.0 for edges with a source or target id passing T(), so
				// BCE.S gets cheaper weights for grouped edges.
				weights.O(edge, 5.0);
				RXS sourceGroupId = (RXS)sourceGroupIds.Q(edge);
				RXS targetGroupId = (RXS)targetGroupIds.Q(edge);
				bool sourceGrouped = sourceGroupId != null ? sourceGroupId.T() : false;
				bool targetGrouped = targetGroupId != null ? targetGroupId.T() : false;
				if (sourceGrouped || targetGrouped)
				{
					edgeMarks.S(edge, 1);
					weights.O(edge, 0.0);
				}
				else
				{
					edgeMarks.S(edge, 0);
				}
				if (targetGroupId != null && targetGroupId.F())
				{
					targetGroupFlags.U(edge, true);
				}
				else
				{
					targetGroupFlags.U(edge, false);
				}
				edges.G();
			}
			UBE treeEdges = BCE.S(graph, weights);
			graph.SC(weights);
			// Both arrays are indexed by edge index U and sized by graph.SS.
			bool[] inTree = new bool[graph.SS];
			for (YBE it = treeEdges.DS(); it.O; it.G())
			{
				inTree[it.PE.U] = true;
			}
			bool[] visited = new bool[graph.SS];
			if (treeEdges.Count > 0)
			{
				for (YBE it = treeEdges.DS(); it.O; it.G())
				{
					ABE treeEdge = it.PE;
					// Each unvisited marked edge starts a search from its source; visited blocks
					// repeats.
					if (!visited[treeEdge.U] && edgeMarks.S(treeEdge) != 0)
					{
						MarkGroup(treeEdge.O, inTree, visited, edgeMarks);
					}
				}
				for (YBE it = treeEdges.DS(); it.O; it.G())
				{
					ABE treeEdge = it.PE;
					// Example: a-b marked, b-c unmarked, c-d marked. MarkGroup reports d's side as
					// marked, so b-c stays in the list and is marked here. Had c been a leaf, b-c
					// would have been pruned.
					if (visited[treeEdge.U] && inTree[treeEdge.U] && edgeMarks.S(treeEdge) == 0)
					{
						edgeMarks.S(treeEdge, 1);
					}
				}
			}
			for (REE nodes = graph.IS(); nodes.O; nodes.G())
			{
				KSE node = nodes.RE;
				if (groupNodes.M(node))
				{
					RXS groupId = ((IXS.VXS)groupDataMap.Q(node)).P();
					if (groupId.T())
					{
						for (YBE nodeEdges = node.ME(); nodeEdges.O; nodeEdges.G())
						{
							ABE nodeEdge = nodeEdges.PE;
							if (edgeMarks.S(nodeEdge) == 0)
							{
								edgeMarks.S(nodeEdge, 1);
								forcedEdges.U(nodeEdge, true);
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// Depth-first over listed, unvisited edges. Returns true if a marked edge was met at or
		/// below node; otherwise it removes node's unmarked edges from inTree so dead branches are
		/// not promoted.
		/// </summary>
		private bool MarkGroup(KSE node, bool[] inTree, bool[] visited, ABC edgeMarks)
		{
			bool marked = false;
			YBE edges = node.ME();
			while (edges.O)
			{
				ABE edge = edges.PE;
				if (inTree[edge.U] && !visited[edge.U])
				{
					visited[edge.U] = true;
					if (MarkGroup(edge.W(node), inTree, visited, edgeMarks))
					{
						marked = true;
					}
					if (edgeMarks.S(edge) != 0)
					{
						marked = true;
					}
				}
				edges.G();
			}
			if (!marked)
			{
				YBE remaining = node.ME();
				while (remaining.O)
				{
					ABE other = remaining.PE;
					if (edgeMarks.S(other) == 0)
					{
						inTree[other.U] = false;
					}
					remaining.G();
				}
			}
			return marked;
		}
		/// <summary>
		/// Sorts edges by YC of their source node, for the first pass of the two-argument S.
		/// </summary>
		private sealed class SourceXComparer : IComparer
		{
			private readonly FZE graph;
			public SourceXComparer(FZE graph)
			{
				this.graph = graph;
			}
			public int Compare(object o1, object o2)
			{
				KSE first = ((ABE)o1).O;
				KSE second = ((ABE)o2).O;
				return TLE.I(graph.YC(first), graph.YC(second));
			}
		}
		/// <summary>
		/// Sorts edges by OC of their source node, for the second pass.
		/// </summary>
		private sealed class SourceYComparer : IComparer
		{
			private readonly FZE graph;
			public SourceYComparer(FZE graph)
			{
				this.graph = graph;
			}
			public int Compare(object o1, object o2)
			{
				KSE first = ((ABE)o1).O;
				KSE second = ((ABE)o2).O;
				return TLE.I(graph.OC(first), graph.OC(second));
			}
		}
		/// <summary>
		/// One bundle at one node: the node, the group id, edges entering it (bjb) and edges
		/// leaving it (bjc).
		/// </summary>
		public class VXS
		{
			internal UBE bjb;
			internal UBE bjc;
			internal RXS bjd;
			internal KSE bje;
			private readonly IXS owner;
			public VXS(IXS manager, KSE node, RXS groupId)
			{
				owner = manager;
				bjb = new UBE();
				bjc = new UBE();
				bjd = groupId;
				bje = node;
			}
			public virtual RXS P()
			{
				return bjd;
			}
			/// <summary>
			/// Builds a new list, in-edges first, so callers may change it without touching the
			/// group.
			/// </summary>
			public virtual UBE K()
			{
				UBE edges = new UBE();
				edges.D(R());
				edges.D(V());
				return edges;
			}
			public virtual KSE T()
			{
				return bje;
			}
			public virtual YBE F()
			{
				return K().DS();
			}
			public virtual YBE R()
			{
				return bjb.DS();
			}
			public virtual YBE V()
			{
				return bjc.DS();
			}
			public virtual int I()
			{
				return S() + L();
			}
			public virtual int S()
			{
				return bjb.Count;
			}
			public virtual int L()
			{
				return bjc.Count;
			}
			public virtual void S(ABE edge)
			{
				bjb.M((object)edge);
			}
			public virtual void P(ABE edge)
			{
				bjc.M((object)edge);
			}
		}
		/// <summary>
		/// Pieces that replace one hidden edge: bjg on the source side, bjh on the target side, and
		/// bji the replacement between them.
		/// </summary>
		internal class AXS
		{
			internal ABE bjg;
			internal ABE bjh;
			internal ABE bji;
			public AXS()
			{
			}
			/// <summary>
			/// Returns only non-null pieces, in the order source, replacement, target; restore also
			/// follows this order.
			/// </summary>
			internal virtual ABE[] P()
			{
				UBE edges = new UBE();
				if (bjg != null)
				{
					edges.M((object)bjg);
				}
				if (bji != null)
				{
					edges.M((object)bji);
				}
				if (bjh != null)
				{
					edges.M((object)bjh);
				}
				return edges.YS();
			}
			public virtual ABE T()
			{
				return bjg;
			}
			public virtual void L(ABE edge)
			{
				bjg = edge;
			}
			public virtual ABE S()
			{
				return bjh;
			}
			public virtual void P(ABE edge)
			{
				bjh = edge;
			}
			public virtual ABE L()
			{
				return bji;
			}
			public virtual void S(ABE edge)
			{
				bji = edge;
			}
			public override string ToString()
			{
				return "\nedge contains:\n  source trace: " + bjg + "\n  original trace: " + bji + "\n  target trace: " + bjh + "\n";
			}
		}
	}
}
