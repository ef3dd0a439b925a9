/*
 * Lays one original edge into the graph as a chain of graph.U segments, following the steps that
 * router reports. RouteEdges walks the route and dispatches on router.X. Type 0 opens the first
 * segment and a fresh cax list. Type 2 splits a crossed edge at a new node from graph.m(). Types 3
 * and 4 close the current segment at a passed node and open the next. Type 1 closes the route and
 * stores cax against originalEdge. Each handler that opens a segment appends it to cax and ties it
 * to originalEdge with info.Ih. The segment each step closes is handed to UpdateList while
 * updateLists is set. The static q compares router.Ib's result for an edge with path.B of its
 * info.MU path. The static y calls y with a one-edge list and updateLists off.
 */
using System;
using Graph = zaldaNia.jalsaTro.Algorithms.Graph;
namespace i
{
	/// Simple router implementation.
	internal sealed partial class Lwv 
	{
		private LMh info;
		private Graph graph;
		private LMz tree;
		private LDI router;
		/// <summary>
		/// The segment currently open. StartRoute sets it; PassNode, PassNodeReversed and CrossEdge
		/// replace it and each returns the one it closed.
		/// </summary>
		private Lz currentEdge;
		private Lz currentReverse;
		/// <summary>
		/// The edge being routed, read by every handler for its e and c ends.
		/// </summary>
		private Lz originalEdge;
		/// <summary>
		/// Starts true. Both static helpers switch it off, so UpdateList is never reached from
		/// them.
		/// </summary>
		private bool updateLists = true;
		
		public Lwv(LMh planarInfo)
		{
			info = planarInfo;
			graph = info.d();
			tree = info.e();
		}
		
		public void  y()
		{
			// Only q sets router, so on other instances this call is skipped.
			if (router != null)
			{
				router.IF();
			}
		}
		
		public bool b()
		{
			return updateLists;
		}
		
		public void  a(bool value)
		{
			updateLists = value;
		}
		
		public static void  y(LMh planarInfo, Lz edge)
		{
			Lwv lwv = new Lwv(planarInfo);
			lwv.updateLists = false;
			lwv.y(new NY(edge));
			lwv.y();
		}
		
		public static bool q(LMh planarInfo, Lz edge)
		{
			NY route = new NY();
			NY path = planarInfo.MU(edge);
			Lwv lwv = new Lwv(planarInfo);
			lwv.router = new LDI(planarInfo);
			lwv.updateLists = false;
			double length = lwv.router.Ib(edge, route);
			lwv.y();
			// A router result above path.B rejects the edge. For example, 5.0 against 4 gives
			// false, while 4.0 gives true.
			if (length > path.B)
			{
				return false;
			}
			return true;
		}
		
		/// <summary>
		/// Appends edge and its info.MA partner to the source's DM list. With updateLists on, it
		/// refreshes the list from info.C of the last entry for edge.
		/// </summary>
		private void  AddEdge(Lz edge)
		{
			NF source = edge.e;
			Lz reverse = info.MA(edge);
			NY edges = info.DM(source);
			edges.d(edge);
			edges.d(reverse);
			
			if (updateLists)
			{
				Lz last = edges.C();
				LMv list = info.C(last);
				UpdateList(list, edge);
			}
		}
		
		private void  RouteEdges(NY edges)
		{
			Lz routed = null;
			NL cursor = edges.w();
			while (cursor.D)
			{
				Lz edge = cursor.Y;
				// Type 0 must come first, because it creates currentEdge and cax, which every
				// other handler extends.
				int type = router.X(edge);
				switch (type)
				{
					case 0:
						routed = StartRoute(edge);
						break;
					case 1:
						routed = EndRoute(edge);
						break;
					case 2:
						routed = CrossEdge(edge);
						break;
					case 3:
						routed = PassNode(edge);
						break;
					case 4:
						routed = PassNodeReversed(edge);
						break;
					default:
						throw new Exception("Bad routing edge type!");
				}
				
				// StartRoute returns null and type 0 is skipped here, so UpdateList only receives
				// a closed segment.
				if (updateLists && type != 0)
				{
					LMv list = router.GQ(edge.e);
					UpdateList(list, routed);
				}
				cursor.Ph();
			}
		}
		
		/// <summary>
		/// Opens the first segment across originalEdge's ends and places it at originalEdge.e next
		/// to the edge FindEdge returns. cax starts with this segment as its only member.
		/// </summary>
		private Lz StartRoute(Lz edge)
		{
			currentEdge = graph.U(originalEdge.e, originalEdge.c);
			Lz first = FindEdge(originalEdge.e, edge.c);
			info.X(originalEdge.e, first, currentEdge);
			cax = new NY();
			LD cell = cax.E(currentEdge);
			info.Ik(currentEdge, cell);
			info.Ih(currentEdge, originalEdge);
			return null;
		}
		
		private Lz EndRoute(Lz edge)
		{
			currentReverse = info.MA(currentEdge);
			Lz last = FindEdge(originalEdge.c, edge.e);
			info.X(originalEdge.c, last, currentReverse);
			// Stores the finished cax against originalEdge and returns currentEdge, so the last
			// segment also gets its list update.
			info.Ik(originalEdge, cax);
			
			return currentEdge;
		}
		
		private Lz PassNode(Lz edge)
		{
			NF node = router.U(edge);
			// Ends currentEdge at the passed node via graph.h and places its reverse at node after
			// FindNext's edge. The next segment runs from node to originalEdge.c.
			graph.h(currentEdge, currentEdge.e, node);
			currentReverse = info.MA(currentEdge);
			Lz next = FindNext(node, currentReverse);
			info.E(node, next, currentReverse);
			Lz previous = currentEdge;
			currentEdge = graph.U(node, originalEdge.c);
			Lz partner = info.DM(next);
			// partner is flipped with info.K so that its e end is node before info.C places the
			// new segment beside it.
			if (partner.e != node)
			{
				partner = info.K(partner);
			}
			info.C(node, partner, currentEdge);
			info.Ik(previous, currentEdge);
			LD cell = cax.E(currentEdge);
			info.Ik(currentEdge, cell);
			info.Ih(currentEdge, originalEdge);
			
			return previous;
		}
		
		/// <summary>
		/// Mirror of PassNode: the closing reverse goes beside the partner, and the new segment
		/// goes beside FindEdge's edge. The chain link is set as Ik(currentEdge, previous), the
		/// opposite order from PassNode.
		/// </summary>
		private Lz PassNodeReversed(Lz edge)
		{
			NF node = router.U(edge);
			graph.h(currentEdge, currentEdge.e, node);
			currentReverse = info.MA(currentEdge);
			Lz next = FindEdge(node, edge.c);
			Lz partner = info.DM(next);
			if (partner.e != node)
			{
				partner = info.K(partner);
			}
			info.C(node, partner, currentReverse);
			Lz previous = currentEdge;
			currentEdge = graph.U(node, originalEdge.c);
			info.E(node, next, currentEdge);
			LD cell = cax.E(currentEdge);
			info.Ik(currentEdge, cell);
			info.Ih(currentEdge, originalEdge);
			info.Ik(currentEdge, previous);
			
			return previous;
		}
		
		private Lz CrossEdge(Lz edge)
		{
			Lz crossed = router.B(edge);
			Lz twin = info.K(crossed);
			Lz toTarget = null;
			Lz toSource = null;
			Lz fromTarget = null;
			Lz fromSource = null;
			NF target = crossed.c;
			NF source = crossed.e;
			NF crossing = null;
			LMS targetTree = tree.a(target);
			LMS sourceTree = tree.a(source);
			bool swapped = false;
			// If targetTree.iv() is sourceTree, the ends, tree nodes and crossed/twin are swapped
			// so that the code below sees one layout. swapped records this for the final info.C
			// calls.
			if (sourceTree == targetTree.iv())
			{
				swapped = true;
				NF node = target;
				target = source;
				source = node;
				LMS treeNode = targetTree;
				targetTree = sourceTree;
				sourceTree = treeNode;
				Lz swap = twin;
				twin = crossed;
				crossed = swap;
			}
			
			// The crossing's tree node goes under targetTree.iv() when targetTree is not
			// sourceTree.iv(), and under targetTree otherwise.
			bool attachToParent = targetTree != sourceTree.iv();
			crossing = graph.m();
			info.DS(crossing);
			if (attachToParent)
			{
				LMS parentTree = (LMS)targetTree.iv();
				LMS crossingTree = tree.IM(parentTree, crossing);
				parentTree.a((LwB)crossingTree);
				// Which half of each pair comes from graph.U and which from info.MA follows
				// info.U(twin).
				if (info.U(twin))
				{
					fromSource = graph.U(source, crossing);
					toSource = info.MA(fromSource);
					toTarget = graph.U(crossing, target);
					fromTarget = info.MA(toTarget);
					Lz connector = info.MC(crossed);
					// If crossed already has a connector, the two halves take its DQ place in that
					// connector's list, and neighbour links that pointed at crossed move to them.
					// Otherwise crossed becomes the connector of a new list holding just the two
					// halves.
					if (connector != null)
					{
						info.Tx(connector);
						NY components = info.MU(connector);
						Lz next = info.Mf(crossed);
						Lz prev = info.Ml(crossed);
						LD cell = components.r((object)fromSource, info.DQ(crossed));
						info.Ik(fromSource, cell);
						cell = components.r((object)toTarget, info.DQ(crossed));
						info.Ik(toTarget, cell);
						components.Remove((object)crossed);
						info.Ih(fromSource, connector);
						info.Ih(toTarget, connector);
						if (next != null && info.DM(next) == crossed)
						{
							info.Ik(next, toTarget);
						}
						if (prev != null && info.DM(prev) == crossed)
						{
							info.Ik(prev, fromSource);
						}
					}
					else
					{
						NY components = new NY();
						info.Ik(crossed, components);
						LD cell = components.E(fromSource);
						info.Ik(fromSource, cell);
						cell = components.E(toTarget);
						info.Ik(toTarget, cell);
						info.Ih(fromSource, crossed);
						info.Ih(toTarget, crossed);
						info.Tx(crossed);
					}
				}
				else
				{
					fromTarget = graph.U(target, crossing);
					toTarget = info.MA(fromTarget);
					toSource = graph.U(crossing, source);
					fromSource = info.MA(toSource);
					Lz connector = info.MC(twin);
					if (connector != null)
					{
						info.Tx(connector);
						NY components = info.MU(connector);
						Lz next = info.Mf(twin);
						Lz prev = info.Ml(twin);
						LD cell = components.r((object)fromTarget, info.DQ(twin));
						info.Ik(fromTarget, cell);
						cell = components.r((object)toSource, info.DQ(twin));
						info.Ik(toSource, cell);
						components.Remove((object)twin);
						info.Ih(fromTarget, connector);
						info.Ih(toSource, connector);
						if (next != null && info.DM(next) == twin)
						{
							info.Ik(next, toSource);
						}
						if (prev != null && info.DM(prev) == twin)
						{
							info.Ik(prev, fromTarget);
						}
					}
					else
					{
						NY components = new NY();
						info.Ik(twin, components);
						LD cell = components.E(fromTarget);
						info.Ik(fromTarget, cell);
						cell = components.E(toSource);
						info.Ik(toSource, cell);
						info.Ih(fromTarget, twin);
						info.Ih(toSource, twin);
						info.Tx(twin);
					}
				}
			}
			else
			{
				LMS crossingTree = tree.IM(targetTree, crossing);
				targetTree.a((LwB)crossingTree);
				// This branch uses info.MC and its MU list without a null check, so a connector is
				// expected here.
				if (info.U(twin))
				{
					Lz prev = info.Ml(crossed);
					Lz partner = info.DM(crossed);
					Lz connector = info.MC(crossed);
					NY components = info.MU(connector);
					info.Tx(connector);
					toTarget = graph.U(crossing, target);
					fromTarget = info.MA(toTarget);
					fromSource = graph.U(source, crossing);
					toSource = info.MA(fromSource);
					info.Ih(toTarget, connector);
					info.Ih(fromSource, connector);
					LD cell = components.r((object)fromSource, info.DQ(crossed));
					info.Ik(fromSource, cell);
					cell = components.r((object)toTarget, info.DQ(crossed));
					info.Ik(toTarget, cell);
					components.Remove((object)crossed);
					info.Ik(toTarget, partner);
					if (prev != null && info.DM(prev) != null)
					{
						info.Ik(prev, fromSource);
					}
				}
				else
				{
					Lz next = info.Mf(twin);
					Lz partner = info.DM(twin);
					Lz connector = info.MC(twin);
					NY components = info.MU(connector);
					info.Tx(connector);
					fromTarget = graph.U(target, crossing);
					toTarget = info.MA(fromTarget);
					toSource = graph.U(crossing, source);
					fromSource = info.MA(toSource);
					info.Ih(fromTarget, connector);
					info.Ih(toSource, connector);
					LD cell = components.r((object)fromTarget, info.DQ(twin));
					info.Ik(fromTarget, cell);
					cell = components.r((object)toSource, info.DQ(twin));
					info.Ik(toSource, cell);
					components.Remove((object)twin);
					info.Ik(fromTarget, partner);
					if (next != null && info.DM(next) != null)
					{
						info.Ik(next, toSource);
					}
				}
			}
			
			// The target end is updated with kc or K according to attachToParent, while the source
			// end always uses kc.
			if (attachToParent)
			{
				info.kc(target, twin, fromTarget);
			}
			else
			{
				info.K(target, twin, fromTarget);
			}
			info.DM(crossing).Add(toTarget);
			info.kc(source, crossed, fromSource);
			info.DM(crossing).Add(toSource);
			// Both members of the crossed pair go through RemoveEdge once the halves are
			// installed.
			RemoveEdge(twin);
			RemoveEdge(crossed);
			
			info.Tx(originalEdge);
			// Ends currentEdge at the crossing and opens the next segment from it. swapped selects
			// which half each of them is placed beside.
			graph.h(currentEdge, currentEdge.e, crossing);
			Lz previous = currentEdge;
			Lz previousReverse = info.MA(previous);
			info.C(crossing, swapped ? toTarget : toSource, previousReverse);
			currentEdge = graph.U(crossing, originalEdge.c);
			info.C(crossing, swapped ? toSource : toTarget, currentEdge);
			info.Ih(currentEdge, originalEdge);
			LD last = cax.E(currentEdge);
			info.Ik(currentEdge, last);
			
			return previous;
		}
		
		/// <summary>
		/// Follows info.DI from edge until an edge whose e is node; the loop has no other exit, so
		/// such an edge must be reachable.
		/// </summary>
		private Lz FindNext(NF node, Lz edge)
		{
			Lz next = info.DI(edge);
			while (next.e != node)
			{
				next = info.DI(next);
			}
			return next;
		}
		
		/// <summary>
		/// Returns the first entry of router.GQ(node) whose e is source, or null when none matches.
		/// </summary>
		private Lz FindEdge(NF source, NF node)
		{
			Lz found = null;
			LMv list = router.GQ(node);
			NL cursor = list.m();
			while (cursor.D)
			{
				if (cursor.Y.e == source)
				{
					found = cursor.Y;
					break;
				}
				cursor.Ph();
			}
			return found;
		}
		
		/// <summary>
		/// Rebuilds with kc when info.Dx holds for the edge's c end, and with Ik otherwise.
		/// router.Ib then receives the old list and the resulting lists.
		/// </summary>
		private void  UpdateList(LMv list, Lz edge)
		{
			LMv[] lists;
			NF target = edge.c;
			if (info.Dx(target))
			{
				lists = info.kc(list, edge, target);
			}
			else
			{
				lists = info.Ik(list, edge);
			}
			router.Ib(list, lists);
		}
		
		/// <summary>
		/// Edges for which info.Dx holds go to graph.d, and all others to graph.Pu.
		/// </summary>
		private void  RemoveEdge(Lz edge)
		{
			if (info.Dx(edge))
			{
				graph.d(edge);
				return ;
			}
			graph.Pu(edge);
		}
	}
}
