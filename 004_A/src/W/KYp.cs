/*
 * Holds side data for the graph m and the embedding n. Per-node and per-edge records sit in maps
 * obtained from m and are created on first access. kH(node) uses nodeTree to split each node's
 * edges into inner and outer lists. kn turns those lists into an edge comparator for the node, and
 * kH(edge) looks up neighboring edges in them. P hands both maps back to m through OJ and Of, so
 * it should come last.
 */
namespace W
{
	using Collections = System.Collections;

	using Console = System.Console;

	using Graph = zaldaNia.jalsaTro.Algorithms.Graph;

	internal sealed partial class KYp
	{
		internal Graph m;

		internal W.KYu n;

		private W.KYK nodeTree;

		private W.si nodeInfoMap;

		private W.sp edgeInfoMap;

		private readonly W.KfY edgeMapper;

		public KYp(W.sv graph, W.KYK tree)
		{
			// The mapper only calls back into this instance. A() must run before n can use it.
			this.edgeMapper = new W.KYp.EdgeMapper(this);
			this.m = graph;
			this.nodeTree = tree;
			this.nodeInfoMap = graph.Jh();
			this.edgeInfoMap = graph.Jq();
		}


		public W.KYu l()
		{
			return this.n;
		}


		public void a(W.KYu embedding)
		{
			this.n = embedding;
		}



		public void P()
		{
			this.m.OJ(this.nodeInfoMap);
			this.m.Of(this.edgeInfoMap);
		}


		public W.KYK e()
		{
			return this.nodeTree;
		}


		public Graph d()
		{
			return this.m;
		}


		public bool A(W.Kz edge)
		{
			return this.n.mm(edge);
		}


		public void jp(W.Kz edge, bool flag)
		{
			((W.KcX)this.n).XD(edge, flag);
		}


		public W.Kwo M(W.Kz edge)
		{
			return this.n.S(edge);
		}


		public W.Kz L(W.Kz edge)
		{
			return this.n.v(edge);
		}


		public void jn(W.Kz edge, W.Kz reverse)
		{
			this.n.J(edge, reverse);
		}


		public W.KwT M()
		{
			return this.n.L();
		}



		public void A()
		{
			((W.KcX)this.n).a(this.edgeMapper);
		}



		/// <summary>
		/// Payload is one slot shared by the list and edge setters. This setter clears only
		/// HasEdgePayload and leaves HasSecondaryList as it was.
		/// </summary>
		public void jX(W.Kz edge, W.se list)
		{
			if (list == null)
			{
				this.jX(edge, false);
			}
			else
			{
				this.jX(edge, true);
			}
			this.GetEdgeInfo(edge).HasEdgePayload = false;
			this.GetEdgeInfo(edge).Payload = list;
		}


		/// <summary>
		/// When n.mm holds, the edge is redirected to n.v(edge) first. A null result means either
		/// that HasPrimaryList is unset or that Payload is not a W.se.
		/// </summary>
		public W.se B(W.Kz edge)
		{
			if (this.n.mm(edge))
			{
				edge = this.n.v(edge);
			}
			if (!this.kj(edge))
			{
				return null;
			}
			return this.GetEdgeInfo(edge).Payload as W.se;
		}


		public void jp(W.Kz edge, W.Kz linked)
		{
			this.GetEdgeInfo(edge).LinkedEdge = linked;
		}


		public W.Kz K(W.Kz edge)
		{
			if (this.n.mm(edge))
			{
				edge = this.n.v(edge);
			}
			return this.GetEdgeInfo(edge).LinkedEdge;
		}


		/// <summary>
		/// Follows LinkedEdge and then reads that edge's primary list through B, so the n.mm
		/// redirect also applies to the linked edge.
		/// </summary>
		public W.se P(W.Kz edge)
		{
			if (this.n.mm(edge))
			{
				edge = this.n.v(edge);
			}
			W.Kz linked = this.K(edge);
			if (linked == null)
			{
				return null;
			}
			return this.B(linked);
		}


		public W.Kz rd(W.Kz edge)
		{
			if (this.n.mm(edge))
			{
				edge = this.n.v(edge);
			}
			// Returns the edge held in the cell that K() reaches from the stored FaceCell. The
			// result is null when either cell is missing; rr does the same with i().
			W.Kw cell = this.GetEdgeInfo(edge).FaceCell;
			if (cell == null)
			{
				return null;
			}
			cell = cell.K();
			if (cell == null)
			{
				return null;
			}
			return (W.Kz)cell.w;
		}


		public W.Kz rr(W.Kz edge)
		{
			if (this.n.mm(edge))
			{
				edge = this.n.v(edge);
			}
			W.Kw cell = this.GetEdgeInfo(edge).FaceCell;
			if (cell == null)
			{
				return null;
			}
			cell = cell.i();
			if (cell == null)
			{
				return null;
			}
			return (W.Kz)cell.w;
		}


		public void jX(W.Kz edge, W.Kz paired)
		{
			this.GetEdgeInfo(edge).PairedEdge = paired;
		}


		public W.Kz iZ(W.Kz edge)
		{
			if (this.n.mm(edge))
			{
				edge = this.n.v(edge);
			}
			return this.GetEdgeInfo(edge).PairedEdge;
		}


		public void jX(W.Kz edge, W.Kw cell)
		{
			this.GetEdgeInfo(edge).FaceCell = cell;
		}


		public W.Kw kW(W.Kz edge)
		{
			return this.GetEdgeInfo(edge).FaceCell;
		}


		/// <summary>
		/// The new edge keeps the original's direction, from j to F, and is tied to edge through
		/// n.J before n.mY is called on it.
		/// </summary>
		public W.Kz rc(W.Kz edge)
		{
			W.Kz created = this.m.c(edge.j, edge.F);
			this.n.J(edge, created);
			this.n.mY(created);
			return created;
		}


		/// <summary>
		/// Chooses the inner list of edge.j when edge.j's tree node equals iv() of edge.F's tree
		/// node, and otherwise chooses its outer list. It returns the edge in the cell that R gives
		/// after n.v(edge). That reverse edge must be present in the chosen list.
		/// </summary>
		public W.Kz kH(W.Kz edge)
		{
			W.KYH sourceNode = this.nodeTree.a(edge.j);
			W.KYH targetNode = this.nodeTree.a(edge.F);
			W.Kz reverse = this.n.v(edge);
			W.se edges;
			if (sourceNode == targetNode.iv())
			{
				edges = this.kY(edge.j);
			}
			else
			{
				edges = this.iZ(edge.j);
			}
			return (W.Kz)edges.R(edges.e((object)reverse)).w;
		}


		public void rt(W.Kz edge)
		{
			this.GetEdgeInfo(edge).FirstMark = true;
		}


		public bool kp(W.Kz edge)
		{
			return this.GetEdgeInfo(edge).FirstMark;
		}


		public void rw(W.Kz edge)
		{
			this.GetEdgeInfo(edge).SecondMark = true;
		}


		public bool rE(W.Kz edge)
		{
			return this.GetEdgeInfo(edge).SecondMark;
		}


		public void kn(W.Kz edge)
		{
			this.GetEdgeInfo(edge).ThirdMark = true;
		}


		public bool kX(W.Kz edge)
		{
			return this.GetEdgeInfo(edge).ThirdMark;
		}


		public void rA(W.Kz edge)
		{
			this.GetEdgeInfo(edge).FourthMark = true;
		}


		public bool kY(W.Kz edge)
		{
			return this.GetEdgeInfo(edge).FourthMark;
		}


		public void rs(W.Kz edge)
		{
			this.GetEdgeInfo(edge).FifthMark = true;
		}


		public bool rv(W.Kz edge)
		{
			return this.GetEdgeInfo(edge).FifthMark;
		}


		public void jX(W.Kz edge, bool flag)
		{
			this.GetEdgeInfo(edge).HasPrimaryList = flag;
		}


		public bool kj(W.Kz edge)
		{
			return this.GetEdgeInfo(edge).HasPrimaryList;
		}


		public void jn(W.Kz edge, bool flag)
		{
			this.GetEdgeInfo(edge).HasEdgePayload = flag;
		}


		public bool rM(W.Kz edge)
		{
			return this.GetEdgeInfo(edge).HasEdgePayload;
		}


		public void jY(W.Kz edge, W.Kz target)
		{
			if (target == null)
			{
				this.GetEdgeInfo(edge).HasEdgePayload = false;
			}
			else
			{
				this.GetEdgeInfo(edge).HasEdgePayload = true;
			}
			this.GetEdgeInfo(edge).HasPrimaryList = false;
			this.GetEdgeInfo(edge).Payload = target;
		}


		public W.Kz ks(W.Kz edge)
		{
			if (!this.GetEdgeInfo(edge).HasEdgePayload)
			{
				return null;
			}
			return (W.Kz)this.GetEdgeInfo(edge).Payload;
		}


		public void jY(W.Kz edge, bool flag)
		{
			this.GetEdgeInfo(edge).HasSecondaryList = flag;
		}


		public bool rL(W.Kz edge)
		{
			return this.GetEdgeInfo(edge).HasSecondaryList;
		}


		public void jn(W.Kz edge, W.se list)
		{
			if (list == null)
			{
				this.GetEdgeInfo(edge).HasSecondaryList = false;
			}
			else
			{
				this.GetEdgeInfo(edge).HasSecondaryList = true;
			}
			this.GetEdgeInfo(edge).HasEdgePayload = false;
			this.GetEdgeInfo(edge).Payload = list;
		}


		public W.se ru(W.Kz edge)
		{
			if (!this.GetEdgeInfo(edge).HasSecondaryList)
			{
				return null;
			}
			return this.GetEdgeInfo(edge).Payload as W.se;
		}


		/// <summary>
		/// Counter is not bounded, so kl can drive it below zero.
		/// </summary>
		public void rB(W.Kz edge)
		{
			this.GetEdgeInfo(edge).Counter++;
		}


		public void kl(W.Kz edge)
		{
			this.GetEdgeInfo(edge).Counter--;
		}


		public void jX(W.Kz edge, int value)
		{
			this.GetEdgeInfo(edge).Counter = value;
		}


		public int kE(W.Kz edge)
		{
			return this.GetEdgeInfo(edge).Counter;
		}


		private W.KYp.EdgeInfo GetEdgeInfo(W.Kz edge)
		{
			// A missing record is created and stored, so a read of a fresh edge adds it to the
			// map. All its flags are false and Counter is 0.
			W.KYp.EdgeInfo info = (W.KYp.EdgeInfo)this.edgeInfoMap.D(edge);
			if (info == null)
			{
				info = this.CreateEdgeInfo();
				this.edgeInfoMap.V(edge, info);
			}
			return info;
		}


		private W.KYp.EdgeInfo CreateEdgeInfo()
		{
			return new W.KYp.EdgeInfo();
		}


		public W.se iZ(W.sH node)
		{
			return this.GetNodeInfo(node).OuterEdges;
		}


		public void jn(W.sH node, W.se edges)
		{
			this.GetNodeInfo(node).OuterEdges = edges;
		}


		public void jn(W.sH node, W.Kz edge)
		{
			W.se edges = this.iZ(node);
			edges.Remove((object)edge);
		}


		public void S(W.sH node, W.Kz edge, W.Kz newEdge)
		{
			W.se edges = this.iZ(node);
			// The cell of edge must already exist in the list. c and s are the two insertion calls
			// relative to that cell, and pD inserts with c and then removes edge.
			edges.c(newEdge, edges.e((object)edge));
		}


		public void B(W.sH node, W.Kz edge, W.Kz newEdge)
		{
			W.se edges = this.iZ(node);
			edges.s((object)newEdge, edges.e((object)edge));
		}


		public void pD(W.sH node, W.Kz edge, W.Kz newEdge)
		{
			W.se edges = this.iZ(node);
			edges.c(newEdge, edges.e((object)edge));
			edges.Remove((object)edge);
		}


		public W.se kY(W.sH node)
		{
			return this.GetNodeInfo(node).InnerEdges;
		}


		public void jX(W.sH node, W.se edges)
		{
			this.GetNodeInfo(node).InnerEdges = edges;
		}


		public void jX(W.sH node, W.Kz edge)
		{
			W.se edges = this.kY(node);
			edges.Remove((object)edge);
		}


		public void I(W.sH node, W.Kz edge, W.Kz newEdge)
		{
			W.se edges = this.kY(node);
			edges.c(newEdge, edges.e((object)edge));
		}


		public void P(W.sH node, W.Kz edge, W.Kz newEdge)
		{
			W.se edges = this.kY(node);
			edges.s((object)newEdge, edges.e((object)edge));
		}


		public void jC(W.sH node, W.Kz edge, W.Kz newEdge)
		{
			W.se edges = this.kY(node);
			edges.c(newEdge, edges.e((object)edge));
			edges.Remove((object)edge);
		}


		public void kX(W.sH node)
		{
			// State is 0 for a fresh node, 1 after kX and 2 after kl.
			this.GetNodeInfo(node).State = 1;
		}


		public bool kp(W.sH node)
		{
			return this.GetNodeInfo(node).State == 1;
		}


		public bool kE(W.sH node)
		{
			return this.GetNodeInfo(node).State == 0;
		}


		public void kl(W.sH node)
		{
			this.GetNodeInfo(node).State = 2;
		}


		public bool ks(W.sH node)
		{
			return this.GetNodeInfo(node).State == 2;
		}


		public int kW(W.sH node)
		{
			return this.GetNodeInfo(node).State;
		}


		public void jp(W.sH node, W.se list)
		{
			this.GetNodeInfo(node).AssignedList = list;
		}


		public W.se kj(W.sH node)
		{
			return this.GetNodeInfo(node).AssignedList;
		}


		private W.KYp.NodeInfo GetNodeInfo(W.sH node)
		{
			W.KYp.NodeInfo info = (W.KYp.NodeInfo)this.nodeInfoMap.D(node);
			// Fresh records get empty inner and outer lists, so iZ and kY return null only after a
			// null was stored through jn or jX.
			if (info == null)
			{
				info = new W.KYp.NodeInfo();
				info.InnerEdges = new W.se();
				info.OuterEdges = new W.se();
				info.State = 0;
				info.AssignedList = null;
				this.nodeInfoMap.V(node, info);
			}
			return info;
		}



		public void I()
		{
			W.sc nodes = this.m.S();
			while (nodes.W)
			{
				this.kH(nodes.I);
				nodes.V();
			}
		}


		/// <summary>
		/// The same list objects are cleared and refilled, so any reference taken earlier sees the
		/// new contents. An edge counts as inner when node's tree node equals iv() of the tree node
		/// at the edge's j end.
		/// </summary>
		public void kH(W.sH node)
		{
			W.se outerEdges = this.iZ(node);
			outerEdges.Clear();
			W.se innerEdges = this.kY(node);
			innerEdges.Clear();
			W.sK edges = node.JJ();
			while (edges.W)
			{
				W.sH other = edges.D.j;
				W.KYH otherTreeNode = this.nodeTree.a(other);
				W.KYH treeNode = this.nodeTree.a(node);
				if (treeNode == otherTreeNode.iv())
				{
					innerEdges.h((object)edges.D);
				}
				else
				{
					outerEdges.h((object)edges.D);
				}
				edges.V();
			}
		}



		public void J()
		{
			W.sc nodes = this.m.S();
			while (nodes.W)
			{
				this.kn(nodes.I);
				nodes.V();
			}
		}


		/// <summary>
		/// Inner edges come before outer edges. The comparator ranks edges by their position in
		/// this combined list.
		/// </summary>
		public void kn(W.sH node)
		{
			W.se order = new W.se();
			order.W((W.KB)this.kY(node).d());
			order.W((W.KB)this.iZ(node).d());
			node.u(new W.KYp.Ohp(order));
		}



		/// <summary>
		/// start is edge, or its n.v partner when edge begins at node. first is the partner of the
		/// edge one cell after start in node's outer list, and second is the edge three cells after
		/// start.
		/// </summary>
		public W.Kwo[] pD(W.Kwo face, W.Kz edge, W.sH node)
		{
			W.Kz start = edge;
			if (edge.j == node)
			{
				start = this.L(edge);
			}
			W.se outerEdges = this.iZ(node);
			W.Kw cell = outerEdges.e((object)start);
			cell = outerEdges.R(cell);
			W.Kz first = this.L((W.Kz)cell.w);
			cell = outerEdges.R(outerEdges.R(cell));
			W.Kz second = (W.Kz)cell.w;
			W.Kz match = null;
			W.sK faceEdges = face.A();
			// Scans the face for an edge running from first.F to second.j. With no such edge,
			// match keeps the last edge scanned, and the message is printed only when the face
			// yields none.
			while (faceEdges.W)
			{
				match = faceEdges.D;
				if (match.F == second.j && match.j == first.F)
				{
					break;
				}
				faceEdges.V();
			}
			if (match == null)
			{
				Console.Out.WriteLine("Error in splitFace!");
			}
			match = this.L(match);
			W.Kwo newFace = this.M(match);
			// Both new boundary edges are pointed at newFace through XD before the split result is
			// returned from jX(face, edge).
			newFace.y(match, first, second);
			((W.KcX)this.n).XD(first, newFace);
			((W.KcX)this.n).XD(second, newFace);
			return this.jX(face, edge);
		}



		/// <summary>
		/// L, N, PR and PP only write graph, edge-order and face listings to the console and change
		/// no state.
		/// </summary>
		public void L()
		{
			W.sc nodes = this.m.S();
			while (nodes.W)
			{
				W.sH node = nodes.I;
				Console.Out.WriteLine(string.Concat("\nNode [", node, "]: "));
				W.sK edges = node.JJ();
				while (edges.W)
				{
					Console.Out.WriteLine(string.Concat("\t", edges.D));
					edges.V();
				}
				nodes.V();
			}
		}



		public void N()
		{
			Console.Out.WriteLine("\nEdgeorders: \n-----------");
			W.sc nodes = this.m.S();
			while (nodes.W)
			{
				W.sH node = nodes.I;
				Console.Out.WriteLine(string.Concat("\nNode [", node, "]: "));
				Console.Out.WriteLine("Inner edges: ");
				this.PrintEdges(this.kY(node));
				Console.Out.WriteLine("Outer edges: ");
				this.PrintEdges(this.iZ(node));
				nodes.V();
			}
		}



		public void PR()
		{
			W.sc nodes = this.m.S();
			while (nodes.W)
			{
				W.sH node = nodes.I;
				Console.Out.WriteLine(string.Concat("\nNode [", node, "]: "));
				Console.Out.WriteLine("Outedges: ");
				W.sK edges = node.JJ();
				while (edges.W)
				{
					Console.Out.WriteLine(string.Concat(new object[] { "\t", edges.D, "\t", this.K(edges.D) }));
					edges.V();
				}
				nodes.V();
			}
		}


		private void PrintEdges(W.se edges)
		{
			W.sK cursor = edges.d();
			while (cursor.W)
			{
				Console.Out.WriteLine(string.Concat(cursor.D, "\t", this.K(cursor.D)));
				cursor.V();
			}
		}



		public void PP()
		{
			Console.Out.WriteLine("\nFaces: \n------");
			W.KwT faces = this.n.L();
			while (faces.W)
			{
				Console.Out.WriteLine(faces.hd());
				faces.V();
			}
		}


		private sealed class EdgeMapper : W.KfY
		{
			private readonly W.KYp owner;

			public EdgeMapper(W.KYp owner)
			{
				this.owner = owner;
			}


			public W.Kz bX(W.Kz edge)
			{
				return this.owner.kH(edge);
			}
		}

		/// <summary>
		/// Every flag begins false and Counter begins at 0. Payload holds whichever list or edge
		/// was set last.
		/// </summary>
		private sealed class EdgeInfo : W.KcX.Opa
		{
			internal object Payload;

			internal W.Kz LinkedEdge;

			internal W.Kz PairedEdge;

			internal W.Kw FaceCell;

			internal bool FirstMark;

			internal bool SecondMark;

			internal bool ThirdMark;

			internal bool FourthMark;

			internal bool FifthMark;

			internal bool HasPrimaryList;

			internal bool HasEdgePayload;

			internal bool HasSecondaryList;

			internal int Counter;
		}

		private sealed class NodeInfo
		{
			internal int State;

			internal W.se InnerEdges;

			internal W.se OuterEdges;

			internal W.se AssignedList;
		}

		internal sealed class Ohp : Collections.IComparer
		{
			private readonly W.se order;

			internal Ohp(W.se order)
			{
				this.order = order;
			}


			/// <summary>
			/// Compares the positions of both edges in order through W.Kd.y. An edge missing from
			/// order gets IndexOf -1.
			/// </summary>
			public int Compare(object first, object second)
			{
				W.Kz firstEdge = (W.Kz)first;
				W.Kz secondEdge = (W.Kz)second;
				return W.Kd.y(this.order.IndexOf(firstEdge), this.order.IndexOf(secondEdge));
			}
		}
	}
}
