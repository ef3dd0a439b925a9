/*
 * Routes connections between segment nodes and buses in several passes over one graph, using the
 * MYE found in the stage chain at construction. The entry S installs a fallback group provider and
 * candidate sets for each segment. RouteToSegments then builds and prunes connectors,
 * ConnectSegments links the segments, and the old providers are restored. AlignToSegments snaps
 * edge ends to each segment's coordinate, and SplitSegmentNodes moves each segment node's edges
 * onto new nodes. The segmentByNode map is filled by S and read by EdgeCost, so these passes
 * depend on running in this order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using zaldaNia.jalsaTro.Algorithms;

namespace A
{
	internal class PFC
	{

		/// <summary>
		/// Key under which backbone edge marks are registered while the core stage runs; it is also
		/// handed to the router as FT, so both use the same key.
		/// </summary>
		private static readonly string BackboneSubgraphKey = "y.layout.router.SingleBusRouter.BACKBONE_SUBGRAPH_DPKEY";
		private readonly MYE orthogonalRouter;

		private readonly EZE coreStage;

		/// <summary>
		/// costFactor scales the ZC(edge).T() term in EdgeCost.
		/// </summary>
		internal virtual double L()
		{
			return costFactor;
		}

		internal virtual void P(double value)
		{
			costFactor = value;
		}

		internal virtual int P()
		{
			return minimumBusCount;
		}

		/// <summary>
		/// Segment nodes holding fewer buses than minimumBusCount are pruned in RouteToSegments,
		/// until a single node is left.
		/// </summary>
		internal virtual void S(int value)
		{
			minimumBusCount = value;
		}

		internal virtual double S()
		{
			return segmentPenalty;
		}

		/// <summary>
		/// segmentPenalty is added by EdgeCost for connectors whose segment reports F(), except
		/// where ConnectSegments asks for it to be ignored.
		/// </summary>
		internal virtual void S(double value)
		{
			segmentPenalty = value;
		}

		/// <summary>
		/// Runs the passes in order and returns the nodes created by SplitSegmentNodes. Providers
		/// replaced on the graph are put back before AlignToSegments, and edgeInfos is disposed
		/// only after alignment, because alignment still reads it.
		/// </summary>
		internal virtual VSE S(PYE.EYE context, DBE segments)
		{
			orthogonalRouter.QSE = false;
			FZE graph = context.Z();
			segmentByNode = new VAC();
			// Wrapping the old group provider makes any key without a group map to itself rather
			// than to null; the original provider is restored after ConnectSegments.
			OBE oldGroupProvider = graph.RE(GIC.S);
			if (oldGroupProvider != null)
			{
				OBE fallback = new PFC.FallbackProvider(oldGroupProvider);
				graph.LC(GIC.S, fallback);
			}
			OBE oldCandidates = graph.RE(THE.S);
			IEE candidates = context.F();
			graph.LC(THE.S, candidates);
			// Every candidate set uses the total of buses and segments as its count; for example,
			// 3 buses and 2 segments give each candidate a count of 5.
			int candidateCount = context.K().Count + segments.Count;
			HG segmentIt = segments.HE();
			while (segmentIt.I)
			{
				EPC segment = (EPC)segmentIt.Z();
				segmentByNode.D(segment.T(), segment);
				candidates.H(segment.T(), PFC.S(segment, candidateCount));
			}
			XBE edgeInfos = graph.BC();
			RouteToSegments(context, segments, edgeInfos);
			ConnectSegments(graph, (DES)segments);
			if (oldGroupProvider != null)
			{
				graph.LC(GIC.S, oldGroupProvider);
			}
			// The candidates of each segment are cleared before the THE.S provider is removed and
			// the previous one is restored.
			segmentIt = segments.HE();
			while (segmentIt.I)
			{
				EPC segment = (EPC)segmentIt.Z();
				candidates.H(segment.T(), null);
			}
			graph.TC(THE.S);
			if (oldCandidates != null)
			{
				graph.LC(THE.S, oldCandidates);
			}
			AlignToSegments(graph, (DES)segments, (OBE)edgeInfos);
			graph.SC(edgeInfos);
			return SplitSegmentNodes(graph, (DES)segments);
		}

		private void RouteToSegments(PYE.EYE context, DBE segments, XBE edgeInfos)
		{
			// With no segments there are no connectors to build, so edgeInfos stays empty.
			if (segments.Count == 0)
			{
				return;
			}
			FZE graph = context.Z();
			OBE oldGroups = graph.RE(EHE.I);
			XBE edgeGroups = graph.BC();
			graph.LC(EHE.I, edgeGroups);
			IEE segmentRank = graph.XS();
			XBE backboneEdges = graph.BC();
			UBE connectors = new UBE();
			VSE segmentNodes = new VSE();
			// Rank counts down from the number of segments, so with three segments the first gets
			// 3 and the last gets 1; both comparers use rank to break ties.
			int index = 0;
			HG segmentIt = segments.HE();
			while (segmentIt.I)
			{
				KSE segmentNode = ((EPC)segmentIt.Z()).T();
				segmentRank.G(segmentNode, segments.Count - index);
				segmentNodes.M((object)segmentNode);
				index++;
			}
			// One connector is made for each pair of bus and segment node, so 4 buses and 2
			// segments give 8. Each connector gets an EdgeInfo, is marked as backbone and is
			// grouped under its bus's L().
			HG busIt = context.K().HE();
			while (busIt.I)
			{
				PYE.BYE bus = (PYE.BYE)busIt.Z();
				REE nodeCursor = segmentNodes.OS();
				while (nodeCursor.O)
				{
					KSE segmentNode = nodeCursor.RE;
					ABE connector = graph.ZE(segmentNode, bus.T());
					connectors.M((object)connector);
					PFC.EdgeInfo info = new PFC.EdgeInfo(connector, bus, segmentRank.J(segmentNode));
					edgeInfos.H(connector, info);
					backboneEdges.U(connector, true);
					edgeGroups.H(connector, bus.L());
					nodeCursor.G();
				}
			}
			// The router reads backbone edges through BackboneSubgraphKey, so the provider is
			// registered before the core stage runs.
			orthogonalRouter.MF = POE.P;
			orthogonalRouter.FT = BackboneSubgraphKey;
			graph.LC(BackboneSubgraphKey, backboneEdges);
			KDC hider = new KDC(graph);
			hider.J(segmentNodes.OS());
			// The core stage runs once for each segment node, with hider.G called on that node
			// before the run and hider.J after it; hider.Q follows the loop.
			REE routeCursor = segmentNodes.OS();
			while (routeCursor.O)
			{
				KSE segmentNode = routeCursor.RE;
				hider.G(segmentNode, true);
				coreStage.PF(graph);
				hider.J(segmentNode);
				routeCursor.G();
			}
			hider.Q();
			graph.SC(backboneEdges);
			graph.SC(edgeGroups);
			graph.TC(BackboneSubgraphKey);
			graph.TC(EHE.I);
			if (oldGroups != null)
			{
				graph.LC(EHE.I, oldGroups);
			}
			// Costs are computed only after routing, because EdgeCost uses each connector's routed
			// path length; the segment penalty applies here.
			YBE connectorCursor = connectors.DS();
			while (connectorCursor.O)
			{
				ABE connector = connectorCursor.PE;
				PFC.EdgeInfo info = (PFC.EdgeInfo)edgeInfos.Q(connector);
				info.Cost = EdgeCost(graph, connector, false);
				connectorCursor.G();
			}
			IComparer costComparer = new PFC.CostComparer(edgeInfos);
			busIt = context.K().HE();
			while (busIt.I)
			{
				PYE.BYE bus = (PYE.BYE)busIt.Z();
				// After each bus is sorted with the cost comparer, every info's Cell is refreshed
				// to the cell now holding its edge, so that Detach later passes the current cell.
				bus.S(costComparer);
				QEE cell = bus.I().LE;
				while (cell != null)
				{
					((PFC.EdgeInfo)edgeInfos.Q(cell.K)).Cell = cell;
					cell = cell.T();
				}
			}
			// Each bus is counted against the segment node that is the O end of its first edge
			// after sorting.
			IEE busesBySegment = graph.XS();
			busIt = context.K().HE();
			while (busIt.I)
			{
				PYE.BYE bus = (PYE.BYE)busIt.Z();
				KSE segmentNode = bus.Z().O;
				QVC assigned = (QVC)busesBySegment.Q(segmentNode);
				if (assigned == null)
				{
					assigned = new IAC();
					busesBySegment.H(segmentNode, assigned);
				}
				assigned.M(bus.T());
			}
			// Prunes segment nodes from the front of the load order: nodes with no buses first,
			// then those with fewer buses, then by rank. The loop stops at the first node with at
			// least minimumBusCount buses, or when one node remains. Each removed node loses all
			// of its connectors.
			IComparer loadComparer = new PFC.LoadComparer(busesBySegment, segmentRank);
			segmentNodes.XE(loadComparer);
			while (segmentNodes.Count > 1)
			{
				KSE weakest = segmentNodes.GS();
				QVC weakestBuses = (QVC)busesBySegment.Q(weakest);
				if (weakestBuses != null && weakestBuses.Count >= minimumBusCount)
				{
					break;
				}
				segmentNodes.XS();
				if (weakestBuses != null)
				{
					weakestBuses.Clear();
				}
				YBE edgeCursor = weakest.JE();
				while (edgeCursor.O)
				{
					ABE edge = edgeCursor.PE;
					PFC.EdgeInfo info = (PFC.EdgeInfo)edgeInfos.Q(edge);
					// wasFirst is read before Detach; afterwards Z() yields the bus's next edge,
					// and the segment of that edge receives the bus.
					bool wasFirst = edge.Equals((object)info.Bus.Z());
					graph.ME(edge);
					info.Detach();
					if (wasFirst)
					{
						KSE newSegment = info.Bus.Z().O;
						// The bus is moved to the load entry of the segment that its new first edge
						// belongs to.
						QVC buses = (QVC)busesBySegment.Q(newSegment);
						if (buses == null)
						{
							buses = new IAC();
							busesBySegment.H(newSegment, buses);
						}
						buses.M(info.Bus.T());
					}
					edgeCursor.G();
				}
				// Loads have changed, so the order is computed again before the next pick.
				segmentNodes.XE(loadComparer);
			}
			// Indexes buses by the point of their first edge. When two buses share a start,
			// ResolveSharedStart adjusts one of them and registers both again.
			IVC busByStart = new VAC();
			busIt = context.K().HE();
			while (busIt.I)
			{
				PYE.BYE bus = (PYE.BYE)busIt.Z();
				RY start = PYE.S(graph.ON(bus.Z()));
				if (!busByStart.Q(start))
				{
					busByStart.D(start, bus);
				}
				else
				{
					PYE.BYE[] pair = new PYE.BYE[2];
					pair[0] = (PYE.BYE)busByStart.M(start);
					pair[1] = bus;
					ResolveSharedStart(graph, pair, busByStart, edgeInfos);
				}
			}
			graph.EC(segmentRank);
			graph.EC(busesBySegment);
			busIt = context.K().HE();
			// Each bus takes the point of its last edge through S, then every edge returned by S()
			// is deleted from the graph.
			while (busIt.I)
			{
				PYE.BYE bus = (PYE.BYE)busIt.Z();
				ABE last = bus.I().US();
				bus.S(PYE.S(graph.ON(last)));
				YBE removed = bus.S();
				while (removed.O)
				{
					graph.ME(removed.PE);
					removed.G();
				}
			}
			// Segments left with a KE of zero are removed from segmentByNode, from the graph and
			// from the segment list.
			segmentIt = segments.HE();
			while (segmentIt.I)
			{
				EPC segment = (EPC)segmentIt.Z();
				if (segment.T().KE == 0)
				{
					segmentByNode.J(segment.T());
					graph.QE(segment.T());
					segmentIt.Q();
				}
			}
		}

		/// <summary>
		/// A bus counts as shared if F() holds or IsFullyShared finds all its points taken. If
		/// exactly one bus is shared, the other is trimmed; if neither is, the one with the smaller
		/// CostSpan is trimmed; if both are, neither is trimmed. Both are then stored by their
		/// current start.
		/// </summary>
		private static void ResolveSharedStart(FZE graph, PYE.BYE[] pair, IVC busByStart, XBE edgeInfos)
		{
			bool[] shared = new bool[2];
			shared[0] = pair[0].F() || IsFullyShared(graph, busByStart, pair[0]);
			shared[1] = pair[1].F() || IsFullyShared(graph, busByStart, pair[1]);
			if (!(shared[0] && shared[1]))
			{
				if (shared[0])
				{
					TrimLeadingPoints(graph, busByStart, pair[1]);
				}
				else if (shared[1])
				{
					TrimLeadingPoints(graph, busByStart, pair[0]);
				}
				else if (CostSpan(pair[0], edgeInfos) < CostSpan(pair[1], edgeInfos))
				{
					TrimLeadingPoints(graph, busByStart, pair[0]);
				}
				else
				{
					TrimLeadingPoints(graph, busByStart, pair[1]);
				}
			}
			for (int i = 0; i < pair.Length; i++)
			{
				PYE.BYE bus = pair[i];
				busByStart.D(PYE.S(graph.ON(bus.Z())), bus);
			}
		}

		/// <summary>
		/// Gives the cost gap between the bus's first two edges; for example, costs of 40 and 65
		/// give a span of 25.
		/// </summary>
		private static double CostSpan(PYE.BYE bus, XBE edgeInfos)
		{
			ABE first = bus.Z();
			ABE second = (ABE)bus.I().NS(1);
			return ((PFC.EdgeInfo)edgeInfos.Q(second)).Cost - ((PFC.EdgeInfo)edgeInfos.Q(first)).Cost;
		}

		/// <summary>
		/// Walks from the first edge and calls it.Q on each edge whose point equals the start or is
		/// already in occupied, stopping at the first free point.
		/// </summary>
		private static void TrimLeadingPoints(FZE graph, IVC occupied, PYE.BYE bus)
		{
			RY start = PYE.S(graph.ON(bus.Z()));
			HG it = bus.I().HE();
			while (it.I)
			{
				ABE edge = (ABE)it.Z();
				RY point = PYE.S(graph.ON(edge));
				if (!start.Equals((object)point) && !occupied.Q(point))
				{
					break;
				}
				if (!it.I)
				{
					break;
				}
				it.Q();
			}
		}

		private static bool TryCutAtFreePoint(FZE graph, IVC occupied, PYE.BYE bus)
		{
			RY start = PYE.S(graph.ON(bus.Z()));
			ABE cut = null;
			YBE cursor = bus.R();
			while (cursor.O)
			{
				ABE edge = cursor.PE;
				RY point = PYE.S(graph.ON(edge));
				if (!start.Equals((object)point) && !occupied.Q(point))
				{
					cut = edge;
					break;
				}
				cursor.G();
			}
			if (cut != null)
			{
				bus.I().V(cut);
				occupied.D(PYE.S(graph.ON(cut)), bus);
				return true;
			}
			return false;
		}

		/// <summary>
		/// True when every point returned by S() either equals the start point or already appears
		/// in occupied.
		/// </summary>
		private static bool IsFullyShared(FZE graph, IVC occupied, PYE.BYE bus)
		{
			YBE cursor = bus.S();
			RY start = PYE.S(graph.ON(bus.Z()));
			while (cursor.O)
			{
				RY point = PYE.S(graph.ON(cursor.PE));
				if (!point.Equals((object)start) && !occupied.Q(point))
				{
					return false;
				}
				cursor.G();
			}
			return true;
		}

		/// <summary>
		/// For n segments, adds one edge per pair, n(n-1)/2 in all (6 for 4 segments), each
		/// mirrored by a proxy edge in a separate graph.
		/// </summary>
		private void ConnectSegments(FZE graph, DES segments)
		{
			if (segments.Count < 2)
			{
				return;
			}
			XBE backboneMarks = graph.BC();
			zaldaNia.jalsaTro.Algorithms.Graph segmentGraph = new zaldaNia.jalsaTro.Algorithms.Graph();
			IVC originalEdges = new VAC();
			EPC[] segmentArray = new EPC[segments.Count];
			segments.GE(segmentArray);
			KSE[] proxies = new KSE[segmentArray.Length];
			for (int i = 0; i < segmentArray.Length; i++)
			{
				proxies[i] = segmentGraph.IE();
				for (int j = 0; j < i; j++)
				{
					ABE edge = graph.ZE(segmentArray[j].T(), segmentArray[i].T());
					QY overlap = PYE.S(segmentArray[i].L(), segmentArray[j].L(), true);
					// Pairs without overlap are routed as backbone edges; overlapping pairs
					// instead get both GN and WN set to the overlap point.
					if (overlap == null)
					{
						backboneMarks.U(edge, true);
					}
					else
					{
						RY point = new RY(overlap.F, overlap.V);
						graph.GN(edge, point);
						graph.WN(edge, point);
					}
					originalEdges.D(segmentGraph.ZE(proxies[j], proxies[i]), edge);
				}
			}
			orthogonalRouter.MF = POE.P;
			orthogonalRouter.FT = BackboneSubgraphKey;
			graph.LC(BackboneSubgraphKey, backboneMarks);
			coreStage.PF(graph);
			graph.TC(BackboneSubgraphKey);
			graph.SC(backboneMarks);
			// Proxy weights use EdgeCost without the segment penalty, measured on the paths the
			// core stage has just routed.
			XBE weights = segmentGraph.BC();
			YBE weightCursor = segmentGraph.ZS();
			while (weightCursor.O)
			{
				ABE proxyEdge = weightCursor.PE;
				weights.O(proxyEdge, EdgeCost(graph, (ABE)originalEdges.M(proxyEdge), true));
				weightCursor.G();
			}
			// Graph edges whose proxy is not marked from the BCE.S result are deleted, so only
			// that chosen set of connections remains.
			UBE tree = BCE.S(segmentGraph, weights);
			XBE inTree = segmentGraph.BC();
			PYE.S((WBE)inTree, (MBE)tree);
			YBE treeCursor = segmentGraph.ZS();
			while (treeCursor.O)
			{
				ABE proxyEdge = treeCursor.PE;
				if (!inTree.M(proxyEdge))
				{
					graph.ME((ABE)originalEdges.M(proxyEdge));
				}
				treeCursor.G();
			}
			segmentGraph.SC(weights);
			segmentGraph.SC(inTree);
		}

		/// <summary>
		/// Replaces one coordinate of the bus's V() point with the segment coordinate: the second
		/// coordinate when horizontal, the first otherwise. A null info or bus leaves everything
		/// unchanged.
		/// </summary>
		private static void AlignBusPoint(PFC.EdgeInfo info, bool horizontal, double coordinate)
		{
			PYE.BYE bus = info == null ? null : info.Bus;
			if (bus != null)
			{
				RY point = bus.V();
				RY aligned = horizontal ? new RY(point.S, coordinate) : new RY(coordinate, point.P);
				bus.S(aligned);
			}
		}

		/// <summary>
		/// Out edges compare their first two points and in edges their last two. A pair counts as
		/// horizontal when its second coordinate changes less; for example, (10,5) to (40,7)
		/// differs by 2 against 30. When the orientation matches segment.R(), both points snap to
		/// segment.S(); otherwise one component of the port offset is set to zero.
		/// </summary>
		private void AlignToSegments(FZE graph, DES segments, OBE edgeInfos)
		{
			HG segmentIt = segments.HE();
			while (segmentIt.I)
			{
				EPC segment = (EPC)segmentIt.Z();
				double coordinate = segment.S();
				YBE outCursor = segment.T().JE();
				while (outCursor.O)
				{
					ABE edge = outCursor.PE;
					PFC.EdgeInfo info = (PFC.EdgeInfo)edgeInfos.Q(edge);
					RY[] points = graph.AN(edge).I();
					bool horizontal = Math.Abs(points[0].P - points[1].P) < Math.Abs(points[0].S - points[1].S);
					if (segment.R() && horizontal)
					{
						points[0] = new RY(points[0].S, coordinate);
						points[1] = new RY(points[1].S, coordinate);
						graph.ZN(edge, new VY(points));
						// The bus point is moved only when the route consists of exactly two
						// points.
						if (info != null && points.Length == 2)
						{
							AlignBusPoint(info, true, coordinate);
						}
					}
					else if (!segment.R() && !horizontal)
					{
						points[0] = new RY(coordinate, points[0].P);
						points[1] = new RY(coordinate, points[1].P);
						graph.ZN(edge, new VY(points));
						if (info != null && points.Length == 2)
						{
							AlignBusPoint(info, false, coordinate);
						}
					}
					else if (segment.R())
					{
						RY sourcePort = graph.DN(edge);
						graph.HN(edge, new RY(sourcePort.S, 0d));
					}
					else
					{
						RY sourcePort = graph.DN(edge);
						graph.HN(edge, new RY(0d, sourcePort.P));
					}
					outCursor.G();
				}
				YBE inCursor = segment.T().DE();
				while (inCursor.O)
				{
					ABE edge = inCursor.PE;
					RY[] points = graph.AN(edge).I();
					int last = points.Length - 1;
					bool horizontal = Math.Abs(points[last - 1].P - points[last].P) < Math.Abs(points[last - 1].S - points[last].S);
					if (segment.R() && horizontal)
					{
						points[last] = new RY(points[last].S, coordinate);
						points[last - 1] = new RY(points[last - 1].S, coordinate);
						graph.ZN(edge, new VY(points));
					}
					else if (!segment.R() && !horizontal)
					{
						points[last] = new RY(coordinate, points[last].P);
						points[last - 1] = new RY(coordinate, points[last - 1].P);
						graph.ZN(edge, new VY(points));
					}
					else if (segment.R())
					{
						RY targetPort = graph.JN(edge);
						graph.UN(edge, new RY(targetPort.S, 0d));
					}
					else
					{
						RY targetPort = graph.JN(edge);
						graph.UN(edge, new RY(0d, targetPort.P));
					}
					inCursor.G();
				}
			}
		}

		/// <summary>
		/// Each edge gets its own new node at the edge's end point on the segment side and is
		/// reattached there with a zero port offset. The new nodes at the smallest and largest
		/// positions along the segment axis are then joined by one edge; with a single edge these
		/// are the same node and no edge is added.
		/// </summary>
		private VSE SplitSegmentNodes(FZE graph, DES segments)
		{
			VSE created = new VSE();
			HG segmentIt = segments.HE();
			while (segmentIt.I)
			{
				EPC segment = (EPC)segmentIt.Z();
				KSE segmentNode = segment.T();
				// Segment nodes with a VE of zero are skipped and produce no nodes.
				if (segmentNode.VE == 0)
				{
					continue;
				}
				RY minPoint = new RY(double.MaxValue, double.MaxValue);
				RY maxPoint = new RY(double.MinValue, double.MinValue);
				KSE minNode = null;
				KSE maxNode = null;
				// The edges are copied into a list before the loop, since each reattachment moves
				// an edge off segmentNode.
				UBE edges = new UBE(segmentNode.ME());
				YBE cursor = edges.DS();
				while (cursor.O)
				{
					ABE edge = cursor.PE;
					KSE opposite = edge.W(segmentNode);
					RY location = edge.O.Equals((object)segmentNode) ? PYE.S(graph.ON(edge)) : PYE.S(graph.YN(edge));
					KSE splitNode = graph.IE();
					created.M((object)splitNode);
					graph.LN(splitNode, location);
					if (edge.O.Equals((object)segmentNode))
					{
						graph.HE(edge, splitNode, opposite);
						graph.HN(edge, new RY(0d, 0d));
					}
					else
					{
						graph.HE(edge, opposite, splitNode);
						graph.UN(edge, new RY(0d, 0d));
					}
					double position = PYE.S(location, segment.R());
					if (position < PYE.S(minPoint, segment.R()))
					{
						minPoint = location;
						minNode = splitNode;
					}
					if (position > PYE.S(maxPoint, segment.R()))
					{
						maxPoint = location;
						maxNode = splitNode;
					}
					cursor.G();
				}
				if (minNode != null && !minNode.Equals((object)maxNode))
				{
					graph.ZE(minNode, maxNode);
				}
			}
			return created;
		}

		/// <summary>
		/// Adds the path length, ZC(edge).T() scaled by costFactor, and segmentPenalty when the
		/// segment of edge.O reports F() and the penalty is not ignored. For example, a length of
		/// 100, a T() of 2, a factor of 5 and a penalty of 20 give 130.
		/// </summary>
		private double EdgeCost(FZE graph, ABE edge, bool ignorePenalty)
		{
			double penalty = !ignorePenalty && ((EPC)segmentByNode.M(edge.O)).F() ? segmentPenalty : 0d;
			double weighted = graph.ZC(edge).T() * costFactor;
			return graph.AN(edge).H() + weighted + penalty;
		}

		/// <summary>
		/// Builds four candidates, one for each MME side, all with the given count. For an R()
		/// segment the P and L entries are shifted by plus and minus half of K() on the first axis;
		/// otherwise the T and S entries are shifted on the second axis. A K() of 40 gives offsets
		/// of 20.
		/// </summary>
		internal static THE S(EPC segment, int count)
		{
			THE a = new THE();
			if (segment.R())
			{
				a.R(EHE.NE(0.5 * segment.K(), 0d, MME.P), count);
				a.R(EHE.NE(MME.T), count);
				a.R(EHE.NE(-0.5 * segment.K(), 0d, MME.L), count);
				a.R(EHE.NE(MME.S), count);
			}
			else
			{
				a.R(EHE.NE(MME.P), count);
				a.R(EHE.NE(0d, 0.5 * segment.K(), MME.T), count);
				a.R(EHE.NE(MME.L), count);
				a.R(EHE.NE(0d, -0.5 * segment.K(), MME.S), count);
			}
			return a;
		}

		/// <summary>
		/// Follows AV from each EZE to the next layouter and returns the first one that is an MYE,
		/// or null once the chain leaves EZE types; the constructor throws ArgumentException on
		/// null.
		/// </summary>
		internal static MYE S(YCE layouter)
		{
			YCE a = layouter;
			while (a is EZE)
			{
				if (a is MYE)
				{
					return (MYE)a;
				}
				a = ((EZE)a).AV;
			}
			return null;
		}

		private sealed class FallbackProvider : PO
		{
			private readonly OBE inner;
			public FallbackProvider(OBE inner)
			{
				this.inner = inner;
			}
			/// <summary>
			/// Returns the key itself when the inner provider has no value for it.
			/// </summary>
			public override object Q(object key)
			{
				object value = inner.Q(key);
				return value != null ? value : key;
			}
		}
		private sealed class CostComparer : IComparer
		{
			private readonly XBE infos;
			public CostComparer(XBE infos)
			{
				this.infos = infos;
			}
			/// <summary>
			/// Orders by Cost first; ties compare Rank with the arguments swapped, which reverses
			/// the rank order.
			/// </summary>
			public int Compare(object o1, object o2)
			{
				PFC.EdgeInfo a = (PFC.EdgeInfo)infos.Q(o1);
				PFC.EdgeInfo b = (PFC.EdgeInfo)infos.Q(o2);
				int c = PYE.S(a.Cost, b.Cost);
				if (c != 0)
				{
					return c;
				}
				return TLE.I(b.Rank, a.Rank);
			}
		}
		private sealed class LoadComparer : IComparer
		{
			private readonly IEE buses;
			private readonly IEE ranks;
			public LoadComparer(IEE buses, IEE ranks)
			{
				this.buses = buses;
				this.ranks = ranks;
			}
			/// <summary>
			/// Nodes without a bus entry come before all others, then nodes with fewer buses; ties,
			/// including the case where both are null, fall to rank.
			/// </summary>
			public int Compare(object o1, object o2)
			{
				QVC a = (QVC)buses.Q(o1);
				QVC b = (QVC)buses.Q(o2);
				int c;
				if (a == null && b == null)
				{
					c = 0;
				}
				else if (a == null)
				{
					return -1;
				}
				else if (b == null)
				{
					return 1;
				}
				else
				{
					c = TLE.I(a.Count, b.Count);
				}
				if (c != 0)
				{
					return c;
				}
				return TLE.I(ranks.J(o1), ranks.J(o2));
			}
		}
		/// <summary>
		/// Record for each connector holding its bus, its segment rank, the bus cell that holds the
		/// edge, and the cost set after routing.
		/// </summary>
		private class EdgeInfo
		{
			internal readonly PYE.BYE Bus;
			internal readonly int Rank;
			internal QEE Cell;
			internal double Cost;
			internal EdgeInfo(ABE edge, PYE.BYE bus, int rank)
			{
				Bus = bus;
				Rank = rank;
				Cell = bus.S(edge);
			}
			internal void Detach()
			{
				Bus.S(Cell);
			}
		}
		private IVC segmentByNode;
		private double costFactor;
		private int minimumBusCount;
		private double segmentPenalty;

		internal PFC(EZE stage)
		{
			coreStage = stage;
			orthogonalRouter = PFC.S((YCE)stage);
			if (orthogonalRouter == null)
			{
				throw new ArgumentException("No OrthogonalEdgeRouter set as core layouter.");
			}
		}
	}
}
