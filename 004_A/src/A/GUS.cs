/*
 * Keeps per-node and per-edge working data for a graph whose faces live in an EYS (held as AGS)
 * and whose nodes map to SPQR tree nodes. Each node has inner and outer edge lists, split by
 * comparing tree nodes, and a type marker; each edge has links, marks, a counter and one Data slot
 * holding a list or an edge. Faces can be retraced with a successor that walks these lists, and
 * S(ZSC, ABE) splits a face into two that way. Getters called with a duplicate edge read its twin.
 */
namespace A
{
	internal class GUS
	{
		internal zaldaNia.jalsaTro.Algorithms.Graph ayw; // Underlying graph
		internal AGS ayx; // The faces
		private GYS spqrTree; // SPQR tree
		private IEE nodeInfoMap;
		/// <summary>
		/// Kept apart from the EYS per-edge map, which still holds the twin, duplicate flag and
		/// face of each edge.
		/// </summary>
		private XBE edgeInfoMap;
		private readonly WUS faceSuccessor;

		public GUS(FZE graph, GYS tree)
		{
			faceSuccessor = new GUS.TreeFaceSuccessor(this);
			ayw = graph;
			spqrTree = tree;
			nodeInfoMap = graph.XS();
			edgeInfoMap = graph.BC();
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		virtual public AGS F()
		{
			return ayx;
		}
		[System.Runtime.CompilerServices.SpecialName]
		virtual public void S(AGS faces)
		{
			ayx = faces;
		}
		
		/// <summary>
		/// Passes both info maps to the graph's EC and SC, the same calls CYS.Z makes when it is
		/// done with its maps.
		/// </summary>
		virtual public void  V()
		{
			ayw.EC(nodeInfoMap);
			ayw.SC(edgeInfoMap);
		}
		[System.Runtime.CompilerServices.SpecialName]
		virtual public GYS R()
		{
			return spqrTree;
		}
		[System.Runtime.CompilerServices.SpecialName]
		virtual public zaldaNia.jalsaTro.Algorithms.Graph T()
		{
			return ayw;
		}
		
		virtual public bool I(ABE edge)
		{
			return ayx.W(edge);
		}
		/// <summary>
		/// ayx must be an EYS at runtime here, in M and in both S(ZSC, ...) methods, or the cast
		/// throws InvalidCastException.
		/// </summary>
		virtual public void L(ABE edge, bool value)
		{
			((EYS) ayx).S(edge, value);
		}
		virtual public ZSC Z(ABE edge)
		{
			return ayx.G(edge);
		}
		virtual public ABE Q(ABE edge)
		{
			return ayx.U(edge);
		}
		virtual public void P(ABE edge, ABE twin)
		{
			ayx.L(edge, twin);
		}
		virtual public QSC K()
		{
			return ayx.J();
		}
		/// <summary>
		/// Retraces all faces with TreeFaceSuccessor instead of the EYS default rule; the inner and
		/// outer lists must be filled by P() first, since the successor looks each twin up in them.
		/// </summary>
		virtual public void M()
		{
			((EYS) ayx).S(faceSuccessor);
		}
		
		/// <summary>
		/// Data is one slot for either a list or an edge; HasList, HasMarkedList and HasEdge say
		/// which reading is valid. Storing a list clears HasEdge; storing null clears HasList and
		/// leaves Data null.
		/// </summary>
		virtual public void S(ABE edge, UBE list)
		{
			if (list != null)
			{
				this.S(edge, true); GetEdgeInfo(edge).Data = list;
				GetEdgeInfo(edge).HasEdge = false;
			}
			else
			{
				this.S(edge, false); GetEdgeInfo(edge).Data = list;
			}
		}
		
		/// <summary>
		/// Setters store on the given edge, but this and the other redirecting getters read a
		/// duplicate's twin instead. Returns null unless HasList is set.
		/// </summary>
		virtual public UBE D(ABE edge)
		{
			if (ayx.W(edge))
				edge = ayx.U(edge);
			
			if (T(edge))
				return (UBE) GetEdgeInfo(edge).Data;
			return null;
		}
		
		virtual public void L(ABE edge, ABE link)
		{
			GetEdgeInfo(edge).Link = link;
		}
		virtual public ABE J(ABE edge)
		{
			if (ayx.W(edge))
				edge = ayx.U(edge);
			
			return GetEdgeInfo(edge).Link;
		}
		
		/// <summary>
		/// Follows Link one step and returns the list stored on the linked edge, or null when there
		/// is no link.
		/// </summary>
		virtual public UBE H(ABE edge)
		{
			if (ayx.W(edge))
				edge = ayx.U(edge);
			
			ABE link = J(edge);
			if (link == null)
				return null;
			return D(link);
		}
		
		
		/// <summary>
		/// TreeItem is the edge's item in some list; U returns the edge held by the item R()
		/// reaches, and O the one T() reaches, null when the item or that neighbor is missing.
		/// </summary>
		virtual public ABE U(ABE edge)
		{
			if (ayx.W(edge))
				edge = ayx.U(edge);
			
			QEE item = GetEdgeInfo(edge).TreeItem;
			if (item == null)
				return null;
			item = item.R();
			if (item == null)
				return null;
			return (ABE) item.K;
		}
		virtual public ABE O(ABE edge)
		{
			if (ayx.W(edge))
				edge = ayx.U(edge);
			
			QEE item = GetEdgeInfo(edge).TreeItem;
			if (item == null)
				return null;
			item = item.T();
			if (item == null)
				return null;
			return (ABE) item.K;
		}
		
		virtual public void S(ABE edge, ABE link)
		{
			GetEdgeInfo(edge).SecondLink = link;
		}
		virtual public ABE K(ABE edge)
		{
			if (ayx.W(edge))
				edge = ayx.U(edge);
			
			return GetEdgeInfo(edge).SecondLink;
		}
		
		virtual public void S(ABE edge, QEE item)
		{
			GetEdgeInfo(edge).TreeItem = item;
		}
		virtual public QEE G(ABE edge)
		{
			return GetEdgeInfo(edge).TreeItem;
		}
		/// <summary>
		/// Creates an edge between the same G and O, links it as twin of edge and flags it as
		/// duplicate, so redirecting getters read edge's data through it.
		/// </summary>
		virtual public ABE W(ABE edge)
		{
			ABE copy = ayx.U(edge);
			copy = ayw.ZE(edge.G, edge.O);
			ayx.L(edge, copy);
			ayx.H(copy);
			return copy;
		}
		/// <summary>
		/// Face successor for TreeFaceSuccessor: takes the twin and returns the edge after it in
		/// edge.G's inner list when edge.G's tree node equals T() of edge.O's tree node, otherwise
		/// in edge.G's outer list.
		/// </summary>
		virtual public ABE P(ABE edge)
		{
			XYS sourceTreeNode = spqrTree.S(edge.G);
			XYS targetTreeNode = spqrTree.S(edge.O);
			ABE twin = ayx.U(edge);
			
			UBE edges;
			if (sourceTreeNode == targetTreeNode.T())
				edges = M(edge.G);
			else
				edges = K(edge.G);
			
			ABE next = (ABE) edges.FE(edges.OE(twin)).K;
			return next;
		}
		
		/// <summary>
		/// Five independent marks; each setter only sets true, and nothing in this class clears
		/// them.
		/// </summary>
		virtual public void BE(ABE edge)
		{
			GetEdgeInfo(edge).FirstMark = true;
		}
		virtual public bool V(ABE edge)
		{
			return GetEdgeInfo(edge).FirstMark;
		}
		
		virtual public void EE(ABE edge)
		{
			GetEdgeInfo(edge).SecondMark = true;
		}
		virtual public bool SE(ABE edge)
		{
			return GetEdgeInfo(edge).SecondMark;
		}
		
		virtual public void CE(ABE edge)
		{
			GetEdgeInfo(edge).ThirdMark = true;
		}
		virtual public bool F(ABE edge)
		{
			return GetEdgeInfo(edge).ThirdMark;
		}
		virtual public void NE(ABE edge)
		{
			GetEdgeInfo(edge).FourthMark = true;
		}
		virtual public bool M(ABE edge)
		{
			return GetEdgeInfo(edge).FourthMark;
		}
		virtual public void PE(ABE edge)
		{
			GetEdgeInfo(edge).FifthMark = true;
		}
		virtual public bool LE(ABE edge)
		{
			return GetEdgeInfo(edge).FifthMark;
		}
		virtual public void S(ABE edge, bool value)
		{
			GetEdgeInfo(edge).HasList = value;
		}
		virtual public bool T(ABE edge)
		{
			return GetEdgeInfo(edge).HasList;
		}
		
		virtual public void P(ABE edge, bool value)
		{
			GetEdgeInfo(edge).HasEdge = value;
		}
		virtual public bool TE(ABE edge)
		{
			return GetEdgeInfo(edge).HasEdge;
		}
		/// <summary>
		/// Storing an edge clears both list flags, since Data now holds an ABE; storing null clears
		/// HasEdge only.
		/// </summary>
		virtual public void T(ABE edge, ABE other)
		{
			if (other != null)
			{
				GetEdgeInfo(edge).HasEdge = true; GetEdgeInfo(edge).Data = other;
				GetEdgeInfo(edge).HasList = false; GetEdgeInfo(edge).HasMarkedList = false;
			}
			else
			{
				GetEdgeInfo(edge).HasEdge = false; GetEdgeInfo(edge).Data = other;
			}
		}
		
		virtual public ABE RE(ABE edge)
		{
			if (!GetEdgeInfo(edge).HasEdge)
				return null;
			return (ABE) GetEdgeInfo(edge).Data;
		}
		
		// Marked edges -- untouched edges must not be here.
		virtual public void T(ABE edge, bool value)
		{
			GetEdgeInfo(edge).HasMarkedList = value;
		}
		virtual public bool KE(ABE edge)
		{
			return GetEdgeInfo(edge).HasMarkedList;
		}
		virtual public void P(ABE edge, UBE list)
		{
			if (list != null)
			{
				GetEdgeInfo(edge).HasMarkedList = true; GetEdgeInfo(edge).Data = list;
				GetEdgeInfo(edge).HasEdge = false;
			}
			else
			{
				GetEdgeInfo(edge).HasMarkedList = false; GetEdgeInfo(edge).Data = list;
			}
		}
		virtual public UBE FE(ABE edge)
		{
			if (!GetEdgeInfo(edge).HasMarkedList)
				return null;
			return (UBE) GetEdgeInfo(edge).Data;
		}
		/// <summary>
		/// Counter starts at 0 and has no bounds; L can take it below zero.
		/// </summary>
		virtual public void VE(ABE edge)
		{
			GetEdgeInfo(edge).Counter++;
		}
		virtual public void L(ABE edge)
		{
			GetEdgeInfo(edge).Counter--;
		}
		virtual public void S(ABE edge, int value)
		{
			GetEdgeInfo(edge).Counter = value;
		}
		virtual public int R(ABE edge)
		{
			return GetEdgeInfo(edge).Counter;
		}
		
		/// <summary>
		/// Creates and stores an EdgeInfo on first access, so any getter reads false, null or 0 for
		/// an edge never written.
		/// </summary>
		private EdgeInfo GetEdgeInfo(ABE edge)
		{
			EdgeInfo info = (EdgeInfo) (edgeInfoMap.Q(edge));
			
			if (info == null)
			{
				info = CreateEdgeInfo();
				edgeInfoMap.H(edge, info);
			}
			return info;
		}
		
		/// <summary> A simple helper class that holds all data structures needed by DirectedDraw.
		/// </summary>
		private class EdgeInfo:EYS.XUS
		{
			internal object Data = null;
			internal ABE Link = null;
			internal ABE SecondLink = null;
			internal QEE TreeItem = null;
			
			internal bool FirstMark = false;
			internal bool SecondMark = false;
			internal bool ThirdMark = false;
			internal bool FourthMark = false;
			internal bool FifthMark = false;
			internal bool HasList = false;
			internal bool HasEdge = false;
			internal bool HasMarkedList = false;
			internal int Counter = 0;
		}

		private EdgeInfo CreateEdgeInfo()
		{
			return new EdgeInfo();
		}
		
		
		/// <summary>
		/// Type is 0 until F sets 1 or L sets 2; R, V and RE test those values. GetNodeInfo creates
		/// both edge lists empty and leaves AssignedEdges null.
		/// </summary>
		private class NodeInfo
		{
			internal const int Unmarked = 0;
			internal const int FirstKind = 1;
			internal const int SecondKind = 2;
			
			internal int Type;
			
			internal UBE OuterEdges;
			internal UBE InnerEdges;
			internal UBE AssignedEdges;
		}

		virtual public UBE K(KSE node)
		{
			return GetNodeInfo(node).OuterEdges;
		}
		virtual public void P(KSE node, UBE edges)
		{
			GetNodeInfo(node).OuterEdges = edges;
		}
		virtual public void P(KSE node, ABE edge)
		{
			UBE edges = K(node);
			edges.Remove(edge);
		}
		/// <summary>
		/// R inserts other at edge's item with the list's O, K with its J; edge stays in the outer
		/// list.
		/// </summary>
		virtual public void R(KSE node, ABE edge, ABE other)
		{
			UBE edges = K(node);
			edges.O(other, edges.OE(edge));
		}
		virtual public void K(KSE node, ABE edge, ABE other)
		{
			UBE edges = K(node);
			edges.J(other, edges.OE(edge));
		}
		/// <summary>
		/// Replaces edge by other: other is inserted at edge's item before edge is removed, so the
		/// position is kept.
		/// </summary>
		virtual public void S(KSE node, ABE edge, ABE other)
		{
			UBE edges = K(node);
			edges.O(other, edges.OE(edge));
			edges.Remove(edge);
		}
		virtual public UBE M(KSE node)
		{
			return GetNodeInfo(node).InnerEdges;
		}
		virtual public void S(KSE node, UBE edges)
		{
			GetNodeInfo(node).InnerEdges = edges;
		}
		virtual public void S(KSE node, ABE edge)
		{
			UBE edges = M(node);
			edges.Remove(edge);
		}
		/// <summary>
		/// P, T and L here make the same edits as R, K and S above, but on the inner list.
		/// </summary>
		virtual public void P(KSE node, ABE edge, ABE other)
		{
			UBE edges = M(node);
			edges.O(other, edges.OE(edge));
		}
		virtual public void T(KSE node, ABE edge, ABE other)
		{
			UBE edges = M(node);
			edges.J(other, edges.OE(edge));
		}
		virtual public void L(KSE node, ABE edge, ABE other)
		{
			UBE edges = M(node);
			edges.O(other, edges.OE(edge));
			edges.Remove(edge);
		}
		virtual public void F(KSE node)
		{
			GetNodeInfo(node).Type = 1;
		}
		virtual public bool V(KSE node)
		{
			return GetNodeInfo(node).Type == 1;
		}
		virtual public bool R(KSE node)
		{
			return GetNodeInfo(node).Type == 0;
		}
		virtual public void L(KSE node)
		{
			GetNodeInfo(node).Type = 2;
		}
		virtual public bool RE(KSE node)
		{
			return GetNodeInfo(node).Type == 2;
		}
		virtual public int G(KSE node)
		{
			return GetNodeInfo(node).Type;
		}
		
		virtual public void L(KSE node, UBE edges)
		{
			GetNodeInfo(node).AssignedEdges = edges;
		}
		virtual public UBE T(KSE node)
		{
			return GetNodeInfo(node).AssignedEdges;
		}
		private NodeInfo GetNodeInfo(KSE node)
		{
			NodeInfo info = (NodeInfo) (nodeInfoMap.Q(node));
			if (info == null)
			{
				info = new NodeInfo();
				info.InnerEdges = new UBE();
				info.OuterEdges = new UBE();
				info.Type = 0;
				info.AssignedEdges = null;
				nodeInfoMap.H(node, info);
			}
			return info;
		}
		
		virtual public void P()
		{
			for (REE nodes = ayw.IS(); nodes.O; nodes.G())
				P(nodes.RE);
		}
		virtual public void P(KSE node)
		{
			// Both lists are cleared first, so repeated calls rebuild rather than append. An edge
			// is inner when node's tree node equals T() of the tree node of edge.G, otherwise
			// outer.
			UBE outerEdges = K(node); outerEdges.Clear();
			UBE innerEdges = M(node); innerEdges.Clear();
			for (YBE edges = node.JE(); edges.O; edges.G())
			{
				ABE edge = edges.PE;
				KSE source = edge.G;
				XYS sourceTreeNode = spqrTree.S(source);
				XYS treeNode = spqrTree.S(node);
				
				if (treeNode == sourceTreeNode.T())
				{
					innerEdges.I(edge);
				}
				else
				{
					outerEdges.I(edge);
				}
			}
		}
		
		virtual public void L()
		{
			for (REE nodes = ayw.IS(); nodes.O; nodes.G())
				CE(nodes.RE);
		}
		/// <summary>
		/// All inner edges come before all outer edges, and node.BS receives an OUS comparer that
		/// ranks edges by their index in this order. Without P() first, the lists are the empty
		/// ones GetNodeInfo creates.
		/// </summary>
		virtual public void CE(KSE node)
		{
			UBE order = new UBE();
			order.D((JU) M(node).DS());
			order.D((JU) K(node).DS());
			
			node.BS(new GUS.OUS(order));
		}
		
		/// <summary>
		/// Drops face from P, then traces one new face from edge and one from its twin with the
		/// tree successor; both are added to EYS.P and their edges re-pointed. The shared visited
		/// array marks only these two walks, so the second walk throws the non-planar exception if
		/// it enters an edge of the first other than its own start.
		/// </summary>
		virtual public ZSC[] S(ZSC face, ABE edge)
		{
			// Remove the face
			((EYS) ayx).P.Remove(face);
			
			ZSC[] faces = new ZSC[2];
			
			// Traverse the first face
			bool[] visited = new bool[ayw.ES];
			
			faces[0] = ((EYS) ayx).S(edge, faceSuccessor, visited);
			
			// Traverse the second face
			faces[1] = ((EYS) ayx).S(Q(edge), faceSuccessor, visited);
			
			return faces;
		}
		virtual public ZSC[] S(ZSC face, ABE edge, KSE node)
		{
			ABE start = edge;
			
			if (edge.G == node)
				start = Q(edge);
			
			// start is the twin when edge.G is node. Example: with outer list [start, a, b, c],
			// first is the twin of a and last is c.
			UBE outerEdges = K(node);
			QEE item = outerEdges.OE(start); // First
			item = outerEdges.FE(item); // Second
			
			ABE first = Q((ABE) item.K);
			item = outerEdges.FE(outerEdges.FE(item));
			ABE last = (ABE) item.K;
			
			// Looks in face for the edge whose O is last.G and whose G is first.O; its twin names
			// the face that S(found, first, last) is applied to, and first and last are pointed at
			// that face before face is retraced from edge.
			ABE found = null;
			for (YBE edges = face.S(); edges.O; edges.G())
			{
				found = edges.PE;
				if (found.O != last.G)
					continue;
				if (found.G == first.O)
					break;
			}
			if (found == null)
				System.Console.Out.WriteLine("Error in splitFace!");
			found = Q(found);
			
			ZSC splitFace = Z(found);
			splitFace.S(found, first, last);
			((EYS) ayx).S(first, splitFace);
			((EYS) ayx).S(last, splitFace);
			
			return this.S(face, edge);
		}
		
		// Debugging methods.
		virtual public void G()
		{
			REE nodes;
			for (nodes = ayw.IS(); nodes.O; nodes.G())
			{
				KSE node = nodes.RE;
				System.Console.Out.WriteLine("\nNode [" + node + "]: ");
				for (YBE edges = node.JE(); edges.O; edges.G())
					System.Console.Out.WriteLine("\t" + edges.PE);
			}
		}
		
		/// <summary>
		/// Prints each node's inner and outer lists with the Link of every edge.
		/// </summary>
		virtual public void CE()
		{
			System.Console.Out.WriteLine("\nEdgeorders: \n-----------");
			for (REE nodes = ayw.IS(); nodes.O; nodes.G())
			{
				KSE node = nodes.RE;
				System.Console.Out.WriteLine("\nNode [" + node + "]: ");
				System.Console.Out.WriteLine("Inner edges: ");
				PrintEdges(M(node));
				System.Console.Out.WriteLine("Outer edges: ");
				PrintEdges(K(node));
			}
		}
		
		virtual public void RE()
		{
			REE nodes;
			for (nodes = ayw.IS(); nodes.O; nodes.G())
			{
				KSE node = nodes.RE;
				System.Console.Out.WriteLine("\nNode [" + node + "]: ");
				System.Console.Out.WriteLine("Outedges: ");
				
				YBE edges;
				for (edges = node.JE(); edges.O; edges.G())
					System.Console.Out.WriteLine("\t" + edges.PE + "\t" + J(edges.PE));
			}
		}
		
		private void  PrintEdges(UBE list)
		{
			for (YBE edges = list.DS(); edges.O; edges.G())
				System.Console.Out.WriteLine(edges.PE + "\t" + J(edges.PE));
		}
		
		
		virtual public void FE()
		{
			System.Console.Out.WriteLine("\nFaces: \n------");
			for (QSC faces = ayx.J(); faces.O; faces.G())
				System.Console.Out.WriteLine(faces.FE());
		}

		/// <summary>
		/// Adapter that hands P(ABE) to EYS.S as the successor rule.
		/// </summary>
		private sealed class TreeFaceSuccessor : WUS
		{
			private readonly GUS owner;
			public TreeFaceSuccessor(GUS owner)
			{
				this.owner = owner;
			}
			public ABE P(ABE edge)
			{
				return owner.P(edge);
			}
		}

		/// <summary> To order the outer and inner edges of a node.
		/// </summary>
		internal class OUS : System.Collections.IComparer
		{
			private UBE order;
			internal OUS(UBE order)
			{
				this.order = order;
			}

			/// <summary>
			/// Ranks two edges by their indexes in order, compared through TLE.I.
			/// </summary>
			public virtual int Compare(System.Object e1, System.Object e2)
			{
				ABE first = (ABE)e1;
				ABE second = (ABE)e2;

				return TLE.I(order.IndexOf(first), order.IndexOf(second));
			}
		}
	}
}
