/*
 * Works through a list of edges, handing each qualifying edge's stored path to X piece by piece
 * before rerouting the edge with Lwv. y sorts the list with YFY on info.DD values. For every edge
 * not flagged by info.Dn and with DD at least 1, it fetches info.MU and checks Lwv.q, and on
 * success runs w and then Lwv.y. X detaches a path edge at both ends according to how the end
 * nodes' tree nodes relate through iv(). For an end where info.Dx holds, it calls Contract, which
 * fuses the two edges at a node whose r is 2 into one and passes the node to graph.B. Contract
 * also reads currentEdge, which y sets before each path.
 */
using System;
using System.Collections;
using Graph = zaldaNia.jalsaTro.Algorithms.Graph;
namespace i
{
	internal sealed class Lwk 
	{
		private LMh info;
		private Graph graph;
		private LMz tree;
		private Lz currentEdge;
		
		public Lwk(LMh l)
		{
			currentEdge = null;
			info = l;
			graph = info.d();
			tree = info.e();
		}
		
		public void  y(NY edgesBottomUp)
		{
			SortEdges(edgesBottomUp);
			
			NL cursor = edgesBottomUp.w();
			while (cursor.D)
			{
				currentEdge = cursor.Y;
				// An info.Dn flag or a DD below 1 skips the edge. A null path or a failed Lwv.q
				// check also leaves the edge untouched.
				if (!info.Dn(currentEdge) && info.DD(currentEdge) >= 1)
				{
					NY path = info.MU(currentEdge);
					if (path != null && Lwv.q(info, currentEdge))
					{
						// The old path goes through w before Lwv.y routes the edge again.
						w(path);
						Lwv.y(info, currentEdge);
					}
				}
				cursor.Ph();
			}
		}
		
		public void  w(NY edges)
		{
			NL cursor = edges.w();
			while (cursor.D)
			{
				X(cursor.Y);
				cursor.Ph();
			}
		}
		
		public void  X(Lz edge)
		{
			Lz twin = info.K(edge);
			info.Ml(edge);
			info.Mf(edge);
			
			NF source = edge.e;
			NF target = edge.c;
			
			LwB sourceTree = tree.a(source);
			LwB targetTree = tree.a(target);
			
			// Three cases: sourceTree is targetTree.iv(), targetTree is sourceTree.iv(), or
			// neither. Only the end whose iv() gives the other end's tree node may be contracted,
			// or both ends when neither relation holds.
			if (sourceTree == targetTree.iv())
			{
				info.Ik(source, edge);
				info.IP(target, twin);
				graph.d(edge);
				graph.d(twin);
				if (info.Dx(target))
				{
					Contract(target);
				}
			}
			else if (targetTree == sourceTree.iv())
			{
				info.Ik(target, twin);
				info.IP(source, edge);
				graph.d(edge);
				graph.d(twin);
				if (info.Dx(source))
				{
					Contract(source);
				}
			}
			else
			{
				info.IP(target, twin);
				info.IP(source, edge);
				graph.d(edge);
				graph.d(twin);
				if (info.Dx(source))
				{
					Contract(source);
				}
				if (info.Dx(target))
				{
					Contract(target);
				}
			}
		}
		
		private void  Contract(NF node)
		{
			// Nodes with r other than 2 are left as they are.
			if (node.r == 2)
			{
				Lz right = info.DM(node).s();
				Lz left;
				Lz rightTwin;
				// Picks left and right through Ml and Mf from the first entry of info.DM(node),
				// taking the side that info.U reports.
				if (!info.U(right))
				{
					rightTwin = info.K(right);
					left = info.Ml(right);
					info.K(left);
				}
				else
				{
					left = info.K(right);
					right = info.Mf(left);
					rightTwin = info.K(right);
				}
				
				Lz connector = info.MC(left);
				NY components = info.MK(left);
				info.Dj(connector);
				
				Lz merged;
				Lz mergedTwin;
				// With components.B equal to 2, connector itself is reused as merged and passed to
				// graph.Pj with its twin. Otherwise a new graph.U edge from left.e to right.c
				// takes left's DQ place in components, and left and right are removed.
				if (components.B == 2)
				{
					merged = connector;
					mergedTwin = info.K(merged);
					graph.Pj(merged);
					if (mergedTwin != null)
					{
						graph.Pj(mergedTwin);
					}
					else
					{
						mergedTwin = info.MA(merged);
					}
					info.Ik(merged, false);
				}
				else
				{
					Lz leftNeighbor = info.Ml(left);
					Lz rightNeighbor = info.Mf(right);
					merged = graph.U(left.e, right.c);
					mergedTwin = info.MA(merged);
					LD cell = components.r((object)merged, info.DQ(left));
					info.Ik(merged, cell);
					components.Remove((object)left);
					components.Remove((object)right);
					
					// Neighbours whose DM pointed at left or right are redirected to merged, and
					// merged takes over their links in turn.
					if (leftNeighbor != null)
					{
						if (info.DM(left) == leftNeighbor)
						{
							info.Ik(merged, leftNeighbor);
						}
						if (info.DM(leftNeighbor) == left)
						{
							info.Ik(leftNeighbor, merged);
						}
					}
					
					if (rightNeighbor != null)
					{
						if (info.DM(right) == rightNeighbor)
						{
							info.Ik(merged, rightNeighbor);
						}
						if (info.DM(rightNeighbor) == right)
						{
							info.Ik(rightNeighbor, merged);
						}
					}
					
					info.Ih(merged, connector);
				}
				
				NF mergedSource = merged.e;
				NF mergedTarget = merged.c;
				LwB sourceTree = tree.a(mergedSource);
				LwB targetTree = tree.a(mergedTarget);
				// Same tree-relation test as X, choosing kc or K for each end to install
				// left→merged at mergedSource and rightTwin→mergedTwin at mergedTarget.
				if (targetTree == sourceTree.iv())
				{
					info.kc(mergedSource, left, merged);
					info.K(mergedTarget, rightTwin, mergedTwin);
				}
				else if (sourceTree == targetTree.iv())
				{
					info.K(mergedSource, left, merged);
					info.kc(mergedTarget, rightTwin, mergedTwin);
				}
				else
				{
					info.kc(mergedSource, left, merged);
					info.kc(mergedTarget, rightTwin, mergedTwin);
				}
				
				// currentEdge is the edge y is processing. When X runs through w outside y, this
				// is null or the last edge y set.
				info.Dj(currentEdge);
				LMS nodeTree = tree.a(node);
				((LwS)tree).DG(nodeTree);
				graph.B(node);
			}
		}
		
		private void  SortEdges(NY edges)
		{
			edges.fV(new YFY(this));
		}

		/// Comparer helper class.
		internal sealed class YFY:System.Collections.IComparer
		{
			private readonly Lwk owner;
			public int Compare(Object o1, Object o2)
			{
				Lz e1 = (Lz) o1;
				Lz e2 = (Lz) o2;
				// The arguments go to Lj.u as DD(e2), DD(e1), the reverse of the compared pair's
				// order.
				return Lj.u(owner.info.DD(e2), owner.info.DD(e1));
			}
			internal YFY(Lwk owner)
			{
				this.owner = owner;
			}
		}
	}
}
