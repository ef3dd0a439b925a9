/*
 * Builds and keeps per-edge and per-node working data for ordering the edges around each node of a
 * graph that has an embedding and a tree of node groups, then runs that ordering pass. LDP keeps
 * its records lazily in two maps taken from the graph and splits each node's edges into an inner
 * and an outer list by comparing tree items from LDx. LDB.cu drives the pass: it installs the
 * embedding in LDP, gets an edge list from a strategy, runs the helper steps, rebuilds the inner
 * and outer lists, writes the final orders into the nodes and copies cT map entries onto the edges
 * stored for each edge. LDM walks LDQ trees for a visitor, and LDO numbers group-tree nodes by the
 * subtree they fall in.
 */
using System;
using System.Collections;
using System.IO;
using Console = System.Console;
using Exception = System.Exception;
using zaldaNia.jalsaTro.Algorithms;
namespace p
{
	
	
	
	/// <summary>
	/// Holds the graph, the embedding h and the tree, plus one lazily created record per edge and
	/// per node; LDB and the helper steps it calls read and write these records.
	/// </summary>
	sealed internal class LDP
	{
		internal Graph j;
		
		/// <summary>
		/// Most edge getters below first check h.TA and read from h.N(edge), so the embedding must
		/// be set through a(...) before they are used.
		/// </summary>
		internal LkD h;
		
		LDx tree;
		
		/// <summary>
		/// The node and edge maps come from the graph in the constructor and are handed back in
		/// X(); all records live in them.
		/// </summary>
		ny nodeMap;
		
		nT edgeMap;
		
		/// <summary>
		/// Created once in the constructor; T() and face splitting pass it on so that fq calls on
		/// it reach qf.
		/// </summary>
		readonly Lkh nextEdgeProvider;
		internal LDP(aq graph, LDx hierarchy)
		{
			this.nextEdgeProvider = new LDP.NextEdgeProvider(this);
			this.j = graph;
			this.tree = hierarchy;
			this.nodeMap = graph.gn();
			this.edgeMap = graph.gx();
		}
		
		internal LkD l()
		{
			return this.h;
		}
		
		internal void a(LkD embedding)
		{
			this.h = embedding;
		}
		
		/// <summary>
		/// Hands the two maps taken in the constructor back to the graph through RS and RY; nothing
		/// here obtains new ones.
		/// </summary>
		internal void X()
		{
			this.j.RS(this.nodeMap);
			this.j.RY(this.edgeMap);
		}
		
		internal LDx e()
		{
			return this.tree;
		}
		
		internal Graph d()
		{
			return this.j;
		}
		
		internal bool T(LZ edge)
		{
			return this.h.TA(edge);
		}
		
		/// <summary>
		/// Casts the embedding to LTZ, so this works only when h is an LTZ.
		/// </summary>
		internal void mr(LZ edge, bool value)
		{
			((LTZ)this.h).cy(edge, value);
		}
		
		internal LDi N(LZ edge)
		{
			return this.h.F(edge);
		}
		
		internal LZ Y(LZ edge)
		{
			return this.h.N(edge);
		}
		
		internal void mB(LZ edge, LZ reverse)
		{
			this.h.e(edge, reverse);
		}
		
		internal LDk V()
		{
			return this.h.J();
		}
		
		/// <summary>
		/// Installs the provider on the embedding, so its fq calls are answered by qf from the
		/// inner and outer lists kept here.
		/// </summary>
		internal void T()
		{
			((LTZ)this.h).a(this.nextEdgeProvider);
		}
		
		/// <summary>
		/// Stores the list in the value slot that mG(edge, LZ) and mB(edge, nk) also write;
		/// hasEdgeList records whether a non-null list was given.
		/// </summary>
		internal void mc(LZ edge, nk list)
		{
			if (list == null)
			{
				this.mc(edge, false);
			}
			else
			{
				this.mc(edge, true);
			}
			this.GetEdgeData(edge).value = list;
		}
		/// <summary>
		/// Creates the record on first access, so every getter returns false, 0 or null for an
		/// untouched edge instead of failing.
		/// </summary>
		private EdgeData GetEdgeData(LZ edge)
		{
			EdgeData data = (EdgeData)this.edgeMap.n(edge);
			if (data == null)
			{
				data = this.CreateEdgeData();
				this.edgeMap.n(edge, data);
			}
			return data;
		}
		
		private EdgeData CreateEdgeData()
		{
			return new EdgeData();
		}
		
		/// <summary>
		/// Setters store on the edge as given, while this getter reads from h.N(edge) when
		/// h.TA(edge) holds. It returns null when hasEdgeList is unset, and also when the shared
		/// slot last got an LZ, because the as-cast fails.
		/// </summary>
		internal nk De(LZ edge)
		{
			if (this.h.TA(edge))
			{
				edge = this.h.N(edge);
			}
			while (!this.qh(edge))
			{
				return null;
			}
			return this.GetEdgeData(edge).value as nk;
		}
		
		internal void mr(LZ edge, LZ linked)
		{
			this.GetEdgeData(edge).linkedEdge = linked;
		}
		
		internal LZ DX(LZ edge)
		{
			if (this.h.TA(edge))
			{
				edge = this.h.N(edge);
			}
			return this.GetEdgeData(edge).linkedEdge;
		}
		
		/// <summary>
		/// Follows the linked edge one step and returns that edge's list through De, which applies
		/// its own redirect; null when no linked edge is stored.
		/// </summary>
		internal nk DT(LZ edge)
		{
			if (this.h.TA(edge))
			{
				edge = this.h.N(edge);
			}
			LZ linked = this.DX(edge);
			while (linked == null)
			{
				return null;
			}
			return this.De(linked);
		}
		
		/// <summary>
		/// Starts from the list cell stored for the edge and returns the edge held in the cell that
		/// t() gives; null when no cell was stored or t() gives none.
		/// </summary>
		internal LZ DW(LZ edge)
		{
			if (this.h.TA(edge))
			{
				edge = this.h.N(edge);
			}
			Li cell = this.GetEdgeData(edge).listCell;
			while (cell == null)
			{
				return null;
			}
			cell = cell.t();
			while (cell == null)
			{
				return null;
			}
			return (LZ)cell.u;
		}
		
		/// <summary>
		/// Same as DW but steps with e() instead of t().
		/// </summary>
		internal LZ Dl(LZ edge)
		{
			if (this.h.TA(edge))
			{
				edge = this.h.N(edge);
			}
			Li cell = this.GetEdgeData(edge).listCell;
			while (cell == null)
			{
				return null;
			}
			cell = cell.e();
			while (cell == null)
			{
				return null;
			}
			return (LZ)cell.u;
		}
		
		internal void mc(LZ edge, LZ partner)
		{
			this.GetEdgeData(edge).partnerEdge = partner;
		}
		
		internal LZ qL(LZ edge)
		{
			if (this.h.TA(edge))
			{
				edge = this.h.N(edge);
			}
			return this.GetEdgeData(edge).partnerEdge;
		}
		
		internal void mc(LZ edge, Li cell)
		{
			this.GetEdgeData(edge).listCell = cell;
		}
		
		internal Li qw(LZ edge)
		{
			return this.GetEdgeData(edge).listCell;
		}
		
		/// <summary>
		/// Creates a new graph edge between the same w and b nodes, registers it against edge with
		/// h.e(edge, created) and then passes it to h.TT.
		/// </summary>
		internal LZ DN(LZ edge)
		{
			LZ created = this.h.N(edge);
			created = this.j.t(edge.w, edge.b);
			this.h.e(edge, created);
			this.h.TT(created);
			return created;
		}
		
		/// <summary>
		/// The next edge around a face is the successor of the reverse edge in the target node's
		/// outer list. If the target's group is the parent of the source's group, the inner list is
		/// used instead.
		/// </summary>
		internal LZ qf(LZ edge)
		{
			// Tree items of both ends decide which of the source node's two lists is searched.
			LDW sourceItem = this.tree.a(edge.w);
			LDW targetItem = this.tree.a(edge.b);
			LZ reverse = this.h.N(edge);
			// The inner list of edge.w is used only when edge.w's item is the one targetItem.iv()
			// returns; otherwise the outer list is used.
			nk order = ((sourceItem != targetItem.iv()) ? this.qL(edge.w) : this.qs(edge.w));
			// Finds the reverse edge's cell in that list and returns the edge in the cell that yP
			// gives from it.
			return (LZ)order.yP(order.yn(reverse)).u;
		}
		
		internal void DR(LZ edge)
		{
			this.GetEdgeData(edge).marked = true;
		}
		internal bool qj(LZ edge)
		{
			return this.GetEdgeData(edge).marked;
		}
		
		internal void Do(LZ edge)
		{
			this.GetEdgeData(edge).excluded = true;
		}
		internal bool Db(LZ edge)
		{
			return this.GetEdgeData(edge).excluded;
		}
		
		internal void qx(LZ edge)
		{
			this.GetEdgeData(edge).visited = true;
		}
		internal bool qq(LZ edge)
		{
			return this.GetEdgeData(edge).visited;
		}
		
		internal void DY(LZ edge)
		{
			this.GetEdgeData(edge).settled = true;
		}
		internal bool qs(LZ edge)
		{
			return this.GetEdgeData(edge).settled;
		}
		
		internal void Di(LZ edge)
		{
			this.GetEdgeData(edge).flagged = true;
		}
		internal bool DM(LZ edge)
		{
			return this.GetEdgeData(edge).flagged;
		}
		
		internal void mc(LZ edge, bool value)
		{
			this.GetEdgeData(edge).hasEdgeList = value;
		}
		internal bool qh(LZ edge)
		{
			return this.GetEdgeData(edge).hasEdgeList;
		}
		
		internal void mB(LZ edge, bool value)
		{
			this.GetEdgeData(edge).hasEdge = value;
		}
		internal bool DJ(LZ edge)
		{
			return this.GetEdgeData(edge).hasEdge;
		}
		
		/// <summary>
		/// Writes the same shared value slot as the two list setters; hasEdge is false for a null
		/// edge, so qP then returns null.
		/// </summary>
		internal void mG(LZ edge, LZ other)
		{
			if (other == null)
			{
				this.GetEdgeData(edge).hasEdge = false;
			}
			else
			{
				this.GetEdgeData(edge).hasEdge = true;
			}
			this.GetEdgeData(edge).value = other;
		}
		/// <summary>
		/// Also null when the slot was last overwritten by a list, because of the as-cast.
		/// </summary>
		internal LZ qP(LZ edge)
		{
			while (!this.GetEdgeData(edge).hasEdge)
			{
				return null;
			}
			return this.GetEdgeData(edge).value as LZ;
		}
		
		internal void mG(LZ edge, bool value)
		{
			this.GetEdgeData(edge).hasPathList = value;
		}
		internal bool Dz(LZ edge)
		{
			return this.GetEdgeData(edge).hasPathList;
		}
		
		/// <summary>
		/// Third writer of the shared value slot, tracked by hasPathList.
		/// </summary>
		internal void mB(LZ edge, nk list)
		{
			if (list == null)
			{
				this.GetEdgeData(edge).hasPathList = false;
			}
			else
			{
				this.GetEdgeData(edge).hasPathList = true;
			}
			this.GetEdgeData(edge).value = list;
		}
		internal nk eP(LZ edge)
		{
			while (!this.GetEdgeData(edge).hasPathList)
			{
				return null;
			}
			return this.GetEdgeData(edge).value as nk;
		}
		
		/// <summary>
		/// Counter used by eD, qI and mc(edge, int); there is no lower bound, so it can go
		/// negative.
		/// </summary>
		internal void eD(LZ edge)
		{
			this.GetEdgeData(edge).count++;
		}
		
		internal void qI(LZ edge)
		{
			this.GetEdgeData(edge).count--;
		}
		
		internal void mc(LZ edge, int value)
		{
			this.GetEdgeData(edge).count = value;
		}
		internal int qE(LZ edge)
		{
			return this.GetEdgeData(edge).count;
		}
		internal nk qL(nD node)
		{
			return this.GetNodeData(node).outerEdges;
		}
		
		internal void mB(nD node, nk list)
		{
			this.GetNodeData(node).outerEdges = list;
		}
		
		/// <summary>
		/// Removes the edge from the node's outer list.
		/// </summary>
		internal void mB(nD node, LZ edge)
		{
			nk outer = this.qL(node);
			outer.Remove(edge);
		}
		
		/// <summary>
		/// Inserts edge with P at the cell that holds reference in the outer list.
		/// </summary>
		internal void V(nD node, LZ reference, LZ edge)
		{
			nk outer = this.qL(node);
			outer.P(edge, outer.yn(reference));
		}
		
		/// <summary>
		/// Like V but inserts with e instead of P.
		/// </summary>
		internal void M(nD node, LZ reference, LZ edge)
		{
			nk outer = this.qL(node);
			outer.e(edge, outer.yn(reference));
		}
		
		/// <summary>
		/// Puts edge where replaced stood: the insert happens while replaced is still present to
		/// give its cell, and replaced is removed afterwards.
		/// </summary>
		internal void ry(nD node, LZ replaced, LZ edge)
		{
			nk outer = this.qL(node);
			outer.P(edge, outer.yn(replaced));
			outer.Remove(replaced);
		}
		
		internal nk qs(nD node)
		{
			return this.GetNodeData(node).innerEdges;
		}
		
		internal void mc(nD node, nk list)
		{
			this.GetNodeData(node).innerEdges = list;
		}
		
		/// <summary>
		/// Inner-list counterparts of the outer-list helpers above follow the same rules.
		/// </summary>
		internal void mc(nD node, LZ edge)
		{
			nk inner = this.qs(node);
			inner.Remove(edge);
		}
		
		internal void F(nD node, LZ reference, LZ edge)
		{
			nk inner = this.qs(node);
			inner.P(edge, inner.yn(reference));
		}
		
		internal void U(nD node, LZ reference, LZ edge)
		{
			nk inner = this.qs(node);
			inner.e(edge, inner.yn(reference));
		}
		
		internal void pV(nD node, LZ replaced, LZ edge)
		{
			nk inner = this.qs(node);
			inner.P(edge, inner.yn(replaced));
			inner.Remove(replaced);
		}
		
		/// <summary>
		/// Node states are 0 for new records, 1 set by qq and 2 set by qI; qE, qj and qP test for
		/// them, and qw returns the raw value.
		/// </summary>
		internal void qq(nD node)
		{
			this.GetNodeData(node).state = 1;
		}
		internal bool qj(nD node)
		{
			return this.GetNodeData(node).state == 1;
		}
		internal bool qE(nD node)
		{
			return this.GetNodeData(node).state == 0;
		}
		
		internal void qI(nD node)
		{
			this.GetNodeData(node).state = 2;
		}
		internal bool qP(nD node)
		{
			return this.GetNodeData(node).state == 2;
		}
		internal int qw(nD node)
		{
			return this.GetNodeData(node).state;
		}
		
		internal void mr(nD node, nk list)
		{
			this.GetNodeData(node).extraEdges = list;
		}
		internal nk qh(nD node)
		{
			return this.GetNodeData(node).extraEdges;
		}
		/// <summary>
		/// New records start with empty inner and outer lists and state 0, so qL and qs return a
		/// list for any node unless a setter stored null.
		/// </summary>
		private NodeData GetNodeData(nD node)
		{
			NodeData result = (NodeData)this.nodeMap.n(node);
			if (result == null)
			{
				result = new NodeData();
				result.innerEdges = new nk();
				result.outerEdges = new nk();
				result.state = 0;
				result.extraEdges = null;
				this.nodeMap.n(node, result);
			}
			return result;
		}
		
		/// <summary>
		/// Rebuilds the inner and outer lists of every node through qf(node).
		/// </summary>
		internal void Eu()
		{
			var nodes = this.j.gp();
			while (((LU)nodes).u)
			{
				this.qf(nodes.u);
				nodes.s();
			}
		}
		
		/// <summary>
		/// Both lists are cleared first, so repeated calls do not duplicate entries. Each edge from
		/// node.ss() goes to the inner list when node's tree item equals iv() of the item of the
		/// edge's w node, and to the outer list otherwise.
		/// </summary>
		internal void qf(nD node)
		{
			var outer = this.qL(node);
			outer.Clear();
			var inner = this.qs(node);
			inner.Clear();
			var edges = node.ss();
			while (edges.u)
			{
				var source = edges.X.w;
				var sourceItem = this.tree.a(source);
				var nodeItem = this.tree.a(node);
				if (nodeItem == sourceItem.iv())
				{
					inner.c(edges.X);
				}
				else
				{
					outer.c(edges.X);
				}
				edges.s();
			}
		}
		
		/// <summary>
		/// Writes an edge order into every node through qx(node).
		/// </summary>
		internal void EE()
		{
			var nodes = this.j.gp();
			while (((LU)nodes).u)
			{
				this.qx(nodes.u);
				nodes.s();
			}
		}
		
		/// <summary>
		/// The inner list is added ahead of the outer one, so the comparer places inner edges
		/// first. For example, inner [a, b] and outer [c] give the order a, b, c.
		/// </summary>
		internal void qx(nD node)
		{
			var order = new nk();
			order.K(this.qs(node).e());
			order.K(this.qL(node).e());
			node.yf(new TcH(order));
		}
		
		/// <summary>
		/// Removes the face from h.m and builds two faces with rh, one from edge and one from its
		/// reverse Y(edge), returned in that order; both calls share one visited array sized by
		/// j.t.
		/// </summary>
		internal LDi[] mc(LDi face, LZ edge)
		{
			this.h.m.Remove(face);
			LDi[] faces = new LDi[2];
			bool[] visited = new bool[j.t];
			faces[0] = ((LTZ)this.h).rh(edge, this.nextEdgeProvider, visited);
			faces[1] = ((LTZ)this.h).rh(this.Y(edge), this.nextEdgeProvider, visited);
			return faces;
		}
		
		/// <summary>
		/// From the start edge's cell in the node's outer list, the next cell gives the reverse of
		/// the first edge and the cell two further gives the second. Then the face edge running from
		/// the second one's target to the first one's source is searched for. Its reverse's face
		/// takes the two edges before the face is split along the edge.
		/// </summary>
		internal LDi[] ry(LDi face, LZ edge, nD node)
		{
			var start = edge;
			// When edge's w is node, its reverse is looked up in node's outer list instead.
			if (start.w == node)
			{
				start = this.Y(edge);
			}
			var outer = this.qL(node);
			var cell = outer.yn(start);
			cell = outer.yP(cell);
			var first = this.Y((LZ)cell.u);
			cell = outer.yP(outer.yP(cell));
			var second = (LZ)cell.u;
			LZ next = null;
			// Scans the face for the edge that runs from first.b to second.w; the loop stops on
			// it.
			var cursor = face.p();
			while (cursor.u)
			{
				next = cursor.X;
				if (next.b == second.w && next.w == first.b)
				{
					break;
				}
				cursor.s();
			}
			if (next == null)
			{
				Lnx.a<TextWriter, string>(iP.u(834, 884), "Error in splitFace!", '\u0086', '\u00D9');
			}
			// The reverse of the match selects, through h.F, the face that receives first and
			// second before the split.
			next = this.Y(next);
			LDi newFace = this.N(next);
			newFace.Q(next, first, second);
			((LTZ)this.h).cy(first, newFace);
			((LTZ)this.h).cy(second, newFace);
			return this.mc(face, edge);
		}
		
		/// <summary>
		/// Debug output listing each node and the edges from its ss().
		/// </summary>
		internal void Ej()
		{
			var nodes = this.j.gp();
			while (((LU)nodes).u)
			{
				var node = nodes.u;
				Lnx.a<TextWriter, string>(iP.u(631, 577), jQ.K<object, object, object>("\nNode [", node, "]: ", '\u0310', '\u0351'), '\u0002', ']');
				var edges = node.ss();
				while (edges.u)
				{
					iP.u(288, 278).WriteLine("\t" + edges.X);
					edges.s();
				}
				nodes.s();
			}
		}
		
		/// <summary>
		/// Debug output of each node's inner and outer lists, each edge beside its DX linked edge.
		/// </summary>
		internal void EQ()
		{
			Lnx.a<TextWriter, string>(iP.u(73, 127), "\nEdgeorders: \n-----------", '\u03C0', '\u039F');
			var nodes = this.j.gp();
			while (((LU)nodes).u)
			{
				var node = nodes.u;
				Lnx.a<TextWriter, string>(iP.u(215, 225), jQ.K<object, object, object>("\nNode [", node, "]: ", '\u0371', '\u0330'), '\u00A4', '\u00FB');
				iP.u(400, 422).WriteLine("Inner edges: ");
				PrintEdges(this.qs(node));
				Console.Out.WriteLine("Outer edges: ");
				PrintEdges(this.qL(node));
				nodes.s();
			}
		}
		
		/// <summary>
		/// Debug output of each node's ss() edges with their DX linked edges.
		/// </summary>
		internal void ER()
		{
			var nodes = this.j.gp();
			while (((LU)nodes).u)
			{
				var node = nodes.u;
				Lnx.a<TextWriter, string>(iP.u(189, 139), jQ.K<object, object, object>("\nNode [", node, "]: ", '\r', 'L'), 'r', '-');
				Lnx.a<TextWriter, string>(iP.u(1009, 967), "Outedges: ", '\u0196', '\u01C9');
				var edges = node.ss();
				while (edges.u)
				{
					iP.u(322, 372).WriteLine("\t" + edges.X + "\t" + this.DX(edges.X));
					edges.s();
				}
				nodes.s();
			}
		}
		/// <summary>
		/// Writes one line per edge: the edge, a tab and its DX linked edge.
		/// </summary>
		private void PrintEdges(nk edges)
		{
			for (var cursor = edges.e(); cursor.u; cursor.s())
			{
				iP.u(577, 631).WriteLine(jQ.K<object, object, object>(cursor.X, "\t", this.DX(cursor.X), '\u00DF', '\u009E'));
			}
		}
		
		/// <summary>
		/// Debug output of every face of the embedding.
		/// </summary>
		internal void EC()
		{
			Lnx.a<TextWriter, string>(iP.u(675, 661), "\nFaces: \n------", '\u011E', '\u0141');
			var faces = this.h.J();
			while (faces.u)
			{
				iP.u(403, 421).WriteLine(faces.hd());
				faces.s();
			}
		}
		/// <summary>
		/// Adapter that lets the embedding call qf of the owning LDP through the Lkh fq method.
		/// </summary>
		sealed class NextEdgeProvider : Lkh
		{
			readonly LDP owner;
			internal NextEdgeProvider(LDP owner) { this.owner = owner; }
			public LZ fq(LZ b)
			{
				return this.owner.qf(b);
			}
		}
		/// <summary>
		/// Per-edge record. The three setters that use value each set their own flag, but they
		/// share this one slot, so the last write replaces the others' value.
		/// </summary>
		sealed class EdgeData : LTZ.TFL
		{
			internal object value;
			internal LZ linkedEdge;
			internal LZ partnerEdge;
			internal Li listCell;
			internal bool marked;
			internal bool excluded;
			internal bool visited;
			internal bool settled;
			internal bool flagged;
			internal bool hasEdgeList;
			internal bool hasEdge;
			internal bool hasPathList;
			internal int count;
		}
		/// <summary>
		/// Per-node record: inner and outer edge lists, the 0/1/2 state and an optional extra list.
		/// </summary>
		sealed class NodeData
		{
			internal nk innerEdges;
			internal nk outerEdges;
			internal int state;
			internal nk extraEdges;
		}
		/// <summary>
		/// Orders edges by their index in the list given to the constructor, comparing the two
		/// indices with LB.q; qx builds that list as inner edges followed by outer ones.
		/// </summary>
		internal sealed class TcH : IComparer
		{
			readonly nk order;
			internal TcH(nk order) { this.order = order; }
			public int Compare(object first, object second)
			{
				LZ firstEdge = (LZ)first;
				LZ secondEdge = (LZ)second;
				return LB.q(this.order.IndexOf(firstEdge), this.order.IndexOf(secondEdge));
			}
		}
	}
}
namespace p
{
	
	
	
	/// <summary>
	/// Tree of LDU items over the graph, with a map from graph nodes to their items that LDP uses
	/// to tell inner edges from outer ones.
	/// </summary>
	sealed internal class LDx : LkU
	{
		
		protected Graph graph;
		
		protected nc treeNodes;
		internal LDx()
		{
			this.treeNodes = new gT();
		}
		
		internal LDx(Graph graph) : this()
		{
			this.a(graph);
		}
		
		protected internal void i()
		{
		}
		
		internal LDU mm(LDU parent, nD node)
		{
			return this.V(parent, null, node);
		}
		
		/// <summary>
		/// Only a non-null node is registered in treeNodes, so a(node) can find it; items made
		/// without a node stay unregistered.
		/// </summary>
		internal LDU V(LDU parent, Lr children, nD node)
		{
			LDU treeNode = new LDU(parent, children, node);
			if (node != null)
			{
				this.mm(node, treeNode);
			}
			return treeNode;
		}
		
		/// <summary>
		/// Clears the root.
		/// </summary>
		internal void X()
		{
			this.U = null;
		}
		
		protected internal void F()
		{
		}
		
		internal void a(Graph graph)
		{
			this.graph = graph;
		}
		
		/// <summary>
		/// A null root is replaced by a new item with no parent, children or node, so U is set
		/// after this call either way.
		/// </summary>
		internal void qt(LDU root)
		{
			if (root == null)
			{
				this.U = this.V(null, null, null);
				return;
			}
			this.U = root;
		}
		
		internal void mm(nD node, LDU treeNode)
		{
			this.treeNodes.I(node, treeNode);
		}
		
		/// <summary>
		/// Returns the item registered for the node through mm.
		/// </summary>
		internal LDU a(nD node)
		{
			return (LDU)this.treeNodes.rK(node);
		}
		
		internal nD a(LDU treeNode)
		{
			return treeNode.a();
		}
		public override string ToString()
		{
			return LkT.Y(this);
		}
	}
	
	
	
	/// <summary>
	/// Tree walks that call visitor.qG once for each LDQ item reached.
	/// </summary>
	sealed internal class LDM
	{
		/// <summary>
		/// Adds children with c; T differs only in adding them with i. Both take items out with c()
		/// until P reports the Lr empty.
		/// </summary>
		internal static void S(LDv visitor, LDQ root)
		{
			var queue = new Lr();
			queue.c(root);
			while (!queue.P)
			{
				var current = (LDQ)queue.c();
				visitor.qG(current);
				var children = current.it();
				while (children.u)
				{
					queue.c((LDQ)children.K);
					children.s();
				}
			}
		}
		
		/// <summary>
		/// Runs T from the tree's gy() item.
		/// </summary>
		internal static void V(LDv visitor, LDF tree)
		{
			LDM.T(visitor, tree.gy());
		}
		internal static void T(LDv visitor, LDQ root)
		{
			var stack = new Lr();
			stack.i(root);
			while (!stack.P)
			{
				var current = (LDQ)stack.c();
				visitor.qG(current);
				var children = current.it();
				while (children.u)
				{
					stack.i((LDQ)children.K);
					children.s();
				}
			}
		}
		/// <summary>
		/// Recursive walk: every child subtree is visited before root, so the recursion depth
		/// follows the tree height.
		/// </summary>
		internal static void A(LDv visitor, LDQ root)
		{
			var children = root.it();
			while (children.u)
			{
				var child = (LDQ)children.K;
				LDM.A(visitor, child);
				children.s();
			}
			visitor.qG(root);
		}
		
		/// <summary>
		/// Runs A from the tree's gy() item.
		/// </summary>
		internal static void R(LDv visitor, LDF tree)
		{
			LDM.A(visitor, tree.gy());
		}
	}
	/// <summary>
	/// Numbers graph nodes by the group-tree subtree they belong to, using groupTree and map.
	/// </summary>
	public class LDO : UB
	{
		
		kU groupTree;
		
		xW auxiliary;
		public LDO(yr context) : base(context)
		{
			this.auxiliary = new xW();
		}
		
		public LDO()
		{
			this.auxiliary = new xW();
		}
		public override bool rG(aq graph)
		{
			return base.rG(graph);
		}
		
		/// <summary>
		/// Every node starts at -1. Each qualifying node in roots (F true, ss and so both P) gets
		/// one index for its whole subtree, and index advances only when A assigned something. For
		/// example, a qualifying r with children a and b, and b with child c, gives a, b and c
		/// index 0. Then the unassigned nodes that groupTree.N(null) lists share index 1, and the
		/// count of indices used is returned.
		/// </summary>
		protected virtual int X(aq graph, ny map)
		{
			var roots = this.groupTree.U(this.groupTree.b);
			roots.l();
			var nodes = graph.gp();
			while (((LU)nodes).u)
			{
				map.J(nodes.u, -1);
				nodes.s();
			}
			var index = 0;
			var children = roots.p();
			while (((LU)children).u)
			{
				var node = children.u;
				if (this.groupTree.F(node) && this.groupTree.ss(node).P && this.groupTree.so(node).P)
				{
					if (this.A(graph, node, map, index) > 0)
						index++;
				}
				children.s();
			}
			if (this.A(graph, null, map, index) > 0)
			{
				index++;
			}
			return index;
		}
		
		/// <summary>
		/// Gives index to every child of parent that is still negative and descends into children
		/// for which F holds. It returns how many nodes it newly assigned; nodes already numbered
		/// are skipped with their subtrees.
		/// </summary>
		virtual internal int A(Graph graph, nD parent, ny map, int index)
		{
			var count = 0;
			var childList = this.groupTree.N(parent);
			var children = childList.p();
			while (((LU)children).u)
			{
				var child = children.u;
				if (map.J(child) < 0)
				{
					map.J(child, index);
					count++;
					if (this.groupTree.F(child))
					{
						count += this.A(graph, child, map, index);
					}
				}
				children.s();
			}
			return count;
		}
	}
	
	
	
	/// <summary>
	/// Runs the ordering pass over an LDP, choosing a strategy by algorithm and optionally running
	/// Lkr afterwards.
	/// </summary>
	sealed internal class LDB : cP
	{
		Graph graph;
		
		LDx tree;
		
		LkD embedding;
		
		LDP data;
		
		/// <summary>
		/// 0 selects Lkv and 1 selects Lkj in CreateStrategy; any other value makes it throw.
		/// </summary>
		int algorithm;
		
		/// <summary>
		/// Passed to Lki.a in cu; starts true.
		/// </summary>
		bool enabled;
		
		/// <summary>
		/// When set, cu runs Lkr over the collected groups.
		/// </summary>
		bool postProcess;
		internal LDB(LDP data, nk list)
		{
			this.enabled = true;
			this.a(data);
			this.I = list;
		}
		
		protected internal void ca()
		{
		}
		
		internal LDP d()
		{
			return this.data;
		}
		
		/// <summary>
		/// Also caches data's graph and tree, so replacing data updates both.
		/// </summary>
		internal void a(LDP data)
		{
			this.data = data;
			this.graph = this.data.d();
			this.tree = this.data.e();
		}

		internal void e4(LkD embedding)
		{
			this.embedding = embedding;
		}
		internal int e()
		{
			return this.algorithm;
		}
		
		internal void a(int algorithm)
		{
			this.algorithm = algorithm;
		}
		internal bool c()
		{
			return this.enabled;
		}
		
		internal void a(bool enabled)
		{
			this.enabled = enabled;
		}
		internal bool f()
		{
			return this.postProcess;
		}
		
		internal void b(bool postProcess)
		{
			this.postProcess = postProcess;
		}
		
		/// <summary>
		/// Keeps only the groups from vk.aV whose A is greater than 1.
		/// </summary>
		nk CollectComponents()
		{
			var result = new nk();
			var groups = vk.aV(this.graph);
			for (var i = 0; i < groups.Length; i++)
			{
				var group = groups[i];
				if (group.A > 1)
					result.yu(group);
			}
			return result;
		}
		
		/// <summary>
		/// Runs the pass; every step works on the same LDP, which is why the embedding is installed
		/// in it first.
		/// </summary>
		internal void cu()
		{
			// Taken at the start, before the strategy and RebuildSubgraph run; the final loop
			// walks this array.
			var edges = this.embedding.k().ge();
			this.data.a(this.embedding);
			var components = this.CollectComponents();
			var strategy = this.CreateStrategy();
			strategy.sG(this.data);
			this.W = strategy.g2();
			if (this.algorithm == 1)
			{
				// With algorithm 1 the graph is changed and the strategy is rerun with algorithm
				// 0; W is replaced.
				this.RebuildSubgraph(this.W);
			}
			LkS.U(this.data);
			LkA.l(this.data);
			// The inner and outer lists are rebuilt from the current graph before Lki and Lkr run
			// on them.
			this.data.Eu();
			var lki = new Lki(this.data);
			lki.a(this.enabled);
			lki.V(this.W);
			lki.V();
			if (this.postProcess)
			{
				var lkr = new Lkr(this.data);
				lkr.p(components);
			}
			// Orders are written into the nodes only after all list changes above.
			this.data.EE();
			LDE.e(this.data, this.I);
			// Edges with no stored list get a null from De, which DistributeEdgeData passes to
			// RemoveExcluded, and that returns null, so nothing is written for them.
			for (var i = 0; i < edges.Length; i++)
			{
				this.DistributeEdgeData(edges[i], this.data.De(edges[i]));
			}
		}
		
		/// <summary>
		/// Returns a new list without the edges marked by Do; returns null for a null input and an
		/// empty list for an empty one.
		/// </summary>
		nk RemoveExcluded(nk edges)
		{
			if (edges == null)
			{
				return null;
			}
			var result = new nk();
			for (var cursor = edges.e(); cursor.u; cursor.s())
			{
				var edge = cursor.X;
				if (!this.data.Db(edge))
				{
					result.Add(edge);
				}
			}
			return result;
		}
		
		/// <summary>
		/// Each remaining part gets its own original.J() result. The first part keeps P and the
		/// last keeps D, while every other field named here is set to 0.0. For three parts: part 0
		/// has D = 0, part 1 has P = D = 0 and part 2 has P = 0; a single part keeps both.
		/// </summary>
		void DistributeEdgeData(LZ edge, nk parts)
		{
			var map = (nT)this.graph.nh(cS.T);
			var original = (cT)map.n(edge);
			var remaining = this.RemoveExcluded(parts);
			if (original != null)
			{
				if (remaining != null)
				{
					var num = 0;
					for (var cursor = remaining.e(); cursor.u; cursor.s())
					{
						var copy = original.J();
						if (num > 0)
						{
							copy.P = 0.0;
						}
						if (num < remaining.A - 1)
						{
							copy.D = 0.0;
						}
						map.n(cursor.X, copy);
						num++;
					}
				}
			}
		}
		
		/// <summary>
		/// Throws for any algorithm value other than 0 or 1.
		/// </summary>
		Lkk CreateStrategy()
		{
			switch (this.algorithm)
			{
				case 0:
				{
					return new Lkv();
				}
				case 1:
				{
					return new Lkj();
				}
				default:
				{
					throw new Exception("Bad subgraph algorithm!");
				}
			}
		}
		
		/// <summary>
		/// Rebuilds the lists, then stops with only EE when LDZ.H holds, keeping W. Otherwise it
		/// calls graph.e on every edge for which data.T holds and graph.nw on each edge of W. It
		/// then reruns strategy 0.
		/// </summary>
		void RebuildSubgraph(nk subgraph)
		{
			this.data.Eu();
			if (LDZ.H(this.graph, this.tree))
			{
				this.data.EE();
				return;
			}
			var allEdges = this.graph.ge();
			for (var i = 0; i < allEdges.Length; i++)
			{
				var edge = allEdges[i];
				if (this.data.T(edge))
				{
					this.graph.e(edge);
				}
			}
			var cursor = this.W.e();
			while (cursor.u)
			{
				this.graph.nw(cursor.X);
				cursor.s();
			}
			this.W = null;
			// algorithm stays 0 afterwards, so a later cu on this object uses Lkv directly.
			this.a(0);
			var strategy = this.CreateStrategy();
			strategy.sG(this.data);
			this.W = strategy.g2();
		}
	}
}
