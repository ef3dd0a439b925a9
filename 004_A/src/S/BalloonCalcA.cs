/*
 * The code orders segment nodes drawn from two sequences, finds node faces for an orientation
 * representation, and keeps a binary min-heap of graph nodes. DependencyGraph links each
 * SegmentNode's head and tail to nodes of the other sequence as soon as it is constructed. Build
 * then creates one depGraph node per SegmentNode and fills a DependencyMatrix from the
 * representation given to set_Rep. It turns the matrix's 1 entries into edges, drops implied
 * edges, and applies SimpleCut candidates until a pass applies none. NodeFaceRepresentation
 * chooses a corner side per node and chains that node's collected faces into the orientation
 * graph, while NodeHeap orders HeapNode entries by priority. set_Rep has to run before Build,
 * because BuildDependencies reads rep.
 */
using System;

namespace S
{
	
	sealed partial class SegmentNode
	{
		
		/// <summary>
		/// outg becomes outerFace, which BuildDependencies uses as this node's row or column index
		/// in DependencyMatrix and in the worklist flag arrays, so it must lie below the owning
		/// sequence's f(). type 0 marks a node (get_IsNode) and type 1 a dummy (get_Dummy).
		/// </summary>
		public SegmentNode(eP v, int outg, short type)
		{
			node = v;
			this.outerFace = outg;
			this.type = type;
			
			cnc = new DX();
		}
		
		public void  AddSegment(eP seg)
		{
			cnc.Add(seg);
		}

		/// <summary>
		/// CreateNodes sets this to the depGraph node that stands for this SegmentNode, and
		/// BuildDependencies uses it as an edge endpoint when it inserts matrix dependencies.
		/// </summary>
		eP segmentIt;
		[System.Runtime.CompilerServices.SpecialName]
		public eP  get_SegmentIt()
		{
			return segmentIt;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public void  set_SegmentIt(eP value)
		{
			segmentIt = value;
		}
		
		eP node;
		[System.Runtime.CompilerServices.SpecialName]
		public eP  get_Node()
		{
			return node;
		}
		
		int outerFace;
		public int  GetOuterFace()
		{
			return outerFace;
		}
		
		
		short type;
		[System.Runtime.CompilerServices.SpecialName]
		public short  get_Type()
		{
			return type;
		}
		
		/// <summary>
		/// SimpleCut.get_SimpleExtension reads this flag on its first cut node.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public bool  get_Dummy()
		{
			return type == 1;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public bool  get_IsNode()
		{
			return type == 0;
		}
		
		/// <summary>
		/// AssignEndpoints sets both of these to nodes of the other sequence, looked up from this
		/// node's head and tail entries, and IsImplied and GetCutPossibilities query through them.
		/// </summary>
		SegmentNode endpointA, endpointB;
		public void  SetEndpoints(SegmentNode v, SegmentNode w)
		{
			endpointA = v;
			endpointB = w;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public SegmentNode  get_A()
		{
			return endpointA;
		}
		
		
		[System.Runtime.CompilerServices.SpecialName]
		public SegmentNode  get_B()
		{
			return endpointB;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public eP  get_Head()
		{
			return (eP) cnc.a;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public eP  get_Tail()
		{
			return (eP) cnc.Q;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public DX  get_Segments()
		{
			return cnc;
		}
		int index;
		[System.Runtime.CompilerServices.SpecialName]
		public int  get_Index()
		{
			return index;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void  set_Index(int value)
		{
			index = value;
		}
		
		/// <summary>
		/// The text joins the element texts with "-" between them, and sep is empty only before the
		/// first element.
		/// </summary>
		public override System.String ToString()
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			System.String sep = "";
			ez it = cnc.O();
			while (it.L)
			{
				{
					sb.Append(sep);
					sb.Append(it.e());
				}
				sep = "-";
			}
			return sb.ToString();
		}

		int reflexRank;
		[System.Runtime.CompilerServices.SpecialName]
		public int  get_ReflexRank()
		{
			return reflexRank;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void  set_ReflexRank(int value)
		{
			reflexRank = value;
		}
		
		int rank;
		[System.Runtime.CompilerServices.SpecialName]
		public int  get_Rank()
		{
			return rank;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void  set_Rank(int value)
		{
			rank = value;
		}
	}
	
	sealed class DependencyMatrix
	{
		/// <summary>
		/// In BuildDependencies, rows are indexed by outer faces of the first sequence and columns
		/// by outer faces of the second, and an entry of 1 marks a dependency to insert.
		/// </summary>
		int[][] matrix;
		public DependencyMatrix(int a)
		{
			matrix = (int[][]) eC.E(typeof(int), a, a);
		}
		
		public DependencyMatrix(int a, int b)
		{
			matrix = (int[][]) eC.E(typeof(int), a, b);
		}
		
		public void  set_Value(int a, int b, int c)
		{
			matrix[a][b] = c;
		}
		
		public int get_Value(int a, int b)
		{
			return matrix[a][b];
		}
		
		/// <summary>
		/// Both nodes are resolved through GetOuterFace, so a must come from the row sequence and b
		/// from the column sequence, or the index can fall outside the matrix.
		/// </summary>
		public int get_Value(SegmentNode a, SegmentNode b)
		{
			return get_Value(a.GetOuterFace(), b.GetOuterFace());
		}
		
		
    }
	
	sealed class WeightedPair
	{
		public WeightedPair(SegmentNode d, SegmentNode e, double f)
		{
			endpoint1 = d;
			endpoint2 = e;
			value = f;
		}
		
		protected internal SegmentNode endpoint1;
		[System.Runtime.CompilerServices.SpecialName]
		public SegmentNode  get_Endpoint1()
		{
			return endpoint1;
		}
		
		protected internal SegmentNode endpoint2;
		[System.Runtime.CompilerServices.SpecialName]
		public SegmentNode  get_Endpoint2()
		{
			return endpoint2;
		}
		
		protected double value;
		[System.Runtime.CompilerServices.SpecialName]
		public double  get_Value()
		{
			return value;
		}
	}
	
	sealed class DependencyGraph
	{
		
		/// <summary>
		/// Endpoints are assigned at once, so both sequences must already hold all their
		/// SegmentNodes with head and tail entries before construction.
		/// </summary>
		public DependencyGraph(DjC b, DjC d)
		{
			first = b;
			second = d;
			SetUpEndpoints();
		}

		protected DRL rep;
		[System.Runtime.CompilerServices.SpecialName]
		public void  set_Rep(DRL value)
		{
			rep = value;
		}
		
		/// <summary>
		/// Each depGraph edge becomes a two-element array holding its source and target
		/// SegmentNode, resolved through nodeMap, so this works only after Build has set depGraph.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public DX getEdges()
		{
			DX edges = new DX();
			eD deps = depGraph.pj();
			while (deps.L)
			{
				{
					Dz dep = deps.h;
					SegmentNode[] dg = new SegmentNode[2];
					dg[0] = getDGNode(dep.c);
					dg[1] = getDGNode(dep.J);
					edges.Add(dg);
				}
				((Df) deps).h();
			}
			return edges;
		}
		
		protected DjC first = null;
		
		protected DjC second = null;
		
		// DG - Graph
		protected zaldaNia.jalsaTro.Algorithms.Graph depGraph = null;
		// mapping eP -> SegmentNode
		protected eX nodeMap = null;
		
		/// <summary>
		/// The order matters: nodes must exist in nodeMap before BuildDependencies resolves edge
		/// ends through getDGNode, and Nh runs on both sequences before dh is queried. A second
		/// call replaces depGraph and nodeMap, so the earlier nodes are discarded.
		/// </summary>
		public void  Build()
		{
			// init DG
			depGraph = new zaldaNia.jalsaTro.Algorithms.Graph();
			nodeMap = depGraph.pN();
			
			// create nodes
			CreateNodes(first);
			CreateNodes(second);
			
			eH.E(this, 3, "-->> All Pair longest path");
			
			first.Nh();
			
			second.Nh();
			
			eH.E(this, 3, "-->> Init Dependency Graph");
			
			BuildDependencies();
			
			eH.E(this, 5, getSEdges());

		}

		protected SegmentNode getDGNode(eP vertices)
		{
			return (SegmentNode) nodeMap.u(vertices);
		}
		
		/// <summary>
		/// v is an edge source from the first sequence and w a target from the second. The edge
		/// counts as implied when any of four dh checks through v's or w's A/B endpoints holds in
		/// either sequence, and BuildDependencies then deletes it.
		/// </summary>
		protected bool IsImplied(SegmentNode v, SegmentNode w)
		{
			if (first.dh(v, w.get_A()) || second.dh(w, v.get_A()))
			{
				return true;
			}
			if (first.dh(w.get_B(), v) || second.dh(v.get_B(), w))
			{
				return true;
			}
			
			return false;
		}
		
		/// <summary>
		/// Each of the four tests adds a SimpleCut only when the matching dh check is false, so the
		/// result holds between 0 and 4 cuts, each bound to the sequence it would change.
		/// </summary>
		public eI GetCutPossibilities(SegmentNode v, SegmentNode w)
		{
			KD possibilities = new KD(4);
			if (!first.dh(w.get_A(), v))
			{
				possibilities.Add(new SimpleCut(v, w.get_A(), first));
			}
			if (!first.dh(v, w.get_B()))
			{
				possibilities.Add(new SimpleCut(w.get_B(), v, first));
			}
			if (!second.dh(v.get_A(), w))
			{
				possibilities.Add(new SimpleCut(w, v.get_A(), second));
			}
			if (!second.dh(w, v.get_B()))
			{
				possibilities.Add(new SimpleCut(v.get_B(), w, second));
			}
			return possibilities;
		}
		
		/// <summary>
		/// A cut is applied only when exactly one possibility exists. With none, an error line is
		/// written and false is returned, and with two or more, false is returned and nothing
		/// changes.
		/// </summary>
		protected bool TrySeparate(SegmentNode v, SegmentNode w)
		{
			
			eI possib = GetCutPossibilities(v, w);
			
			switch (possib.c) 			{
				
				case 1: 
					((SimpleCut) possib.A(0)).doSimpleCut();
					return true;
				
				case 0: 
					System.IO.TextWriter stext;
					stext = Dja.NtP.o(613, 576);
					stext.WriteLine(DLP.NXB.n(new System.Object[]{"ERROR: No Possibilities to separate Segments: ", v, " ", w}, 0, 15));
					break;
			}
			return false;

		}
		
		private void  BuildDependencies()
		{
			ez itV1;
			ez itV2;
			// DG is representation on Linegraph!
			
			// 2-dim-array
			DependencyMatrix v1v2Matrix = new DependencyMatrix(first.f(), second.f());
			// col-index : v1 id
			// row-index : v2 id
			// value 1 -> v1 < v2
			// else 0
			
			// init dependencyMatrix
			eH.E(this, 3, "Init Dependency Matrix");
			DX worklist1 = new DX();
			DX worklist2 = new DX();
			// The flag names are crossed: worklist1Elem is sized by the second sequence and guards
			// worklist2, while worklist2Elem is sized by the first and guards worklist1.
			bool[] worklist1Elem = new bool[second.f()];
			bool[] worklist2Elem = new bool[first.f()];
			DRa sscIt = rep.P();
			while (sscIt.L)
			{
				DRG ssc = sscIt.hd();
				// Lists and flags are reset for each element of rep.P(), so each one is handled on
				// its own, and a SegmentNode met twice within one element is collected once.
				worklist1.Clear();
				worklist2.Clear();
				for (int i = 0; i < worklist1Elem.Length; i++)
				{
					worklist1Elem[i] = false;
				}
				for (int i = 0; i < worklist2Elem.Length; i++)
				{
					worklist2Elem[i] = false;
				}
				// store the oriented GraphElements (insert in worklist in order)
				eD vIt = ssc.Q();
				// Each entry's c end is looked up in both sequences, giving the SegmentNode that
				// holds it on each side.
				while (vIt.L)
				{
					eP vIt_image = vIt.h.c;
					SegmentNode curV2 = second.GO(vIt_image);
					if (!worklist1Elem[curV2.GetOuterFace()])
					{
						worklist2.Add(curV2);
						worklist1Elem[curV2.GetOuterFace()] = true;
					}
					// V2
					SegmentNode curV1 = first.GO(vIt_image);
					if (!worklist2Elem[curV1.GetOuterFace()])
					{
						worklist1.Add(curV1);
						worklist2Elem[curV1.GetOuterFace()] = true;
					}
					// V1
					 ((Df) vIt).h();
				}


				// reflect the sequence from the segment
				itV1 = worklist1.O();
				// Every first-sequence node collected for this element gets a 1 against every
				// second-sequence node collected for it. For example, worklist1 {a, b} and
				// worklist2 {x} set cells (a, x) and (b, x).
				while (itV1.L)
				{
					SegmentNode vi = (SegmentNode) itV1.e();
					itV2 = worklist2.O();
					while (itV2.L)
					{
						SegmentNode vj = (SegmentNode) itV2.e();
						v1v2Matrix.set_Value(vi.GetOuterFace(), vj.GetOuterFace(), 1);
					}
				}
				sscIt.h();
			}

			// a node is not ordered against itself
			eR vertexIt = rep.p().pL();
			// This runs after all elements are processed, so for each vertex of rep.p() the cell
			// pairing its own first and second node ends up 0, whatever the loop above wrote
			// there.
			while (vertexIt.L)
			{
				eP vertex = vertexIt.A;
				v1v2Matrix.set_Value(first.GO(vertex).GetOuterFace(), second.GO(vertex).GetOuterFace(), 0);
				vertexIt.h();
			}
			
			// remove old dependencies
			eD edgeIt = depGraph.pj();
			edgeIt.G();
			// Edges left from an earlier Build are deleted first, so the edge set reflects only
			// the current matrix.
			while (edgeIt.L)
			{
				Dz edge = edgeIt.h;
				depGraph.H(edge);
				edgeIt.C();
			}
			
			// insert the dependencies of the matrix
			itV1 = first.P();
			// Only cells holding 1 become edges, each directed from the first-sequence node's
			// depGraph node to the second-sequence node's.
			while (itV1.L)
			{
				SegmentNode curNode1 = (SegmentNode) itV1.e();
				itV2 = second.P();
				while (itV2.L)
				{
					SegmentNode curNode2 = (SegmentNode) itV2.e();
					if (v1v2Matrix.get_Value(curNode1.GetOuterFace(), curNode2.GetOuterFace()) == 1)
					{
						depGraph.Q(curNode1.get_SegmentIt(), curNode2.get_SegmentIt());
					}
				}
			}
			
			// remove implied dependencies
			eD depIt = depGraph.pj();
			// Implied edges are deleted during this pass, so only edges that no endpoint relation
			// already covers remain for cut checking.
			while (depIt.L)
			{
				Dz dep = depIt.h;
				SegmentNode src = getDGNode(dep.c);
				SegmentNode tgt = getDGNode(dep.J);
				if (IsImplied(src, tgt))
				{
					depGraph.H(dep);
				}
				((Df) depIt).h();
			}
			
			// handle extension (not place through other segments)
			eH.E(this, 3, "Check for simple Extensions");
			// An applied cut changes its sequence, and with it later dh answers, so the whole edge
			// list is scanned again after any cut. The loop ends after a pass applies none, and
			// each applied cut also deletes its edge.
			bool shifted = true;
			while (shifted)
			{
				// after every simple cut - this cut itself can introduce new simple cuts
				shifted = false;
				eD it = depGraph.pj();
				while (it.L)
				{
					Dz dep = it.h;
					SegmentNode curNode1 = getDGNode(dep.c);
					SegmentNode curNode2 = getDGNode(dep.J);
					if (TrySeparate(curNode1, curNode2))
					{
						shifted = true;
						depGraph.H(dep);
					}
					((Df) it).h();
				}
			}
			
		}
		
		/// <summary>
		/// Each SegmentNode gets a fresh depGraph node, recorded both on the SegmentNode and in
		/// nodeMap so that edges can be mapped back through getDGNode.
		/// </summary>
		private void  CreateNodes(DjC s)
		{
			// create nodes
			ez oI = s.P();
			while (oI.L)
			{
				SegmentNode curDGNode = (SegmentNode) oI.e();
				eP vertices = depGraph.W();
				curDGNode.set_SegmentIt(vertices);
				nodeMap.h(vertices, curDGNode);
			}
		}
		
		/// <summary>
		/// The text starts with "Dependencies: " and adds one "source -&gt; target" line per edge
		/// that getEdges returns.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public  System.String getSEdges()
		{
			
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			DLP.NXB.q<string, System.Text.StringBuilder>(sb, "Dependencies: ", 20, 27);
			Df it = getEdges().H();
			while (it.L)
			{
				SegmentNode[] dg = (SegmentNode[]) it.N;
				DLP.NXB.q<string, System.Text.StringBuilder>(sb, DLP.NXB.n(new System.Object[]{dg[0], " -> ", dg[1], "\n"}, 373, 378), 623, 608);
				it.h();
			}
			return sb.ToString();
		}
		
		private void  SetUpEndpoints()
		{
			AssignEndpoints(first, second);
			AssignEndpoints(second, first);
		}
		
		
		/// <summary>
		/// For each node of h, the first and second entries of its segments are read as head and
		/// tail, and the matching nodes of t become endpoints A and B.
		/// </summary>
		private void  AssignEndpoints(DjC h, DjC t)
		{
			ez next = h.P();
			while (next.L)
			{
				SegmentNode curDGNode = (SegmentNode) next.e();
				Df it = curDGNode.get_Segments().H();
				
				eP head = (eP) it.N;
				it.G(); // second element is the tail
				eP tail = (eP) it.N;
				
				curDGNode.SetEndpoints(t.GO(head), t.GO(tail));
			}
		}
		
		/// <summary>
		/// For each edge of tr.p(), parent.Index minus child.Index is added using layout0 when the
		/// edge's direction matches DRs.ckj, and using layout1 when it matches DRs.T. An edge
		/// matching both adds twice. For example, a child at index 2 and a parent at 5 add 3, and a
		/// reversed pair adds a negative amount.
		/// </summary>
		public static int get_Value(DRL tr, DjC layout0, DjC layout1)
		{
			int curSSBoundary = 0;
			// iterate over all nodes and edges (subnodes)
			eD edgeIt = tr.p().pj();
			while (edgeIt.L)
			{
				Dz edge = edgeIt.h;
				SegmentNode child;
				SegmentNode parent;
				if (tr.X(edge).Cl(DRs.ckj))
				{
					child = layout0.GO(edge.c);
					parent = layout0.GO(edge.J);
					curSSBoundary += parent.get_Index() - child.get_Index();
				}
				if (tr.X(edge).Cl(DRs.T))
				{
					child = layout1.GO(edge.c);
					parent = layout1.GO(edge.J);
					curSSBoundary += parent.get_Index() - child.get_Index();
				}
				((Df) edgeIt).h();
			}
			return curSSBoundary;
		}
	}
	
	sealed class SimpleCut
	{
		SegmentNode cut1 = null;
		SegmentNode cut2 = null;
		DjC sequence = null;
		public SimpleCut(SegmentNode e, SegmentNode f, DjC g)
		{
			cut1 = e;
			cut2 = f;
			sequence = g;
		}
		
		/// <summary>
		/// cut1 and cut2 are passed in the order GetCutPossibilities chose, to the sequence it
		/// chose.
		/// </summary>
		public void  doSimpleCut()
		{
			sequence.D(cut1, cut2);
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public bool  get_SimpleExtension()
		{
			return cut1.get_Dummy();
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public SegmentNode  get_Cut1()
		{
			return cut1;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public SegmentNode  get_Cut2()
		{
			return cut2;
		}
		
		public override System.String ToString()
		{
			return DLP.NXB.c<object, object, object>(cut1, " -> ", cut2, 602, 597);
		}
	}
	
	sealed partial class NodeSequence
	{
		public NodeSequence()
		{
			Q = new DX();
		}
		
		public NodeSequence(SegmentNode v):this()
		{
			this.push(v);
		}
		
		public void  push(SegmentNode v)
		{
			Q.Add(v);
		}
		
		public Df pop()
		{
			return Q.H();
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public SegmentNode  get_V()
		{
			Df it = pop();
			SegmentNode v = (SegmentNode) it.N;
			return v;
		}
		
		/// <summary>
		/// s.J is called once for every pair of an entry from sc0 and an entry from sc1, so m and n
		/// entries give m·n calls, and an empty sequence gives none.
		/// </summary>
		public static void  push(DjC s, NodeSequence sc0, NodeSequence sc1, int ie1)
		{
			Df it0 = sc0.pop();
			while (it0.L)
			{
				SegmentNode v0 = (SegmentNode) it0.N;
				Df it1 = sc1.pop();
				while (it1.L)
				{
					SegmentNode v1 = (SegmentNode) it1.N;
					s.J(v0, v1, ie1);
					it1.h();
				}
				it0.h();
			}
		}
		
		public override System.String ToString()
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			Df it = pop();
			while (it.L)
			{
				{
					SegmentNode v = (SegmentNode) it.N;
					DLP.NXB.q<string, System.Text.StringBuilder>(sb, Dus.N<string, string>(Kw.BL.F<object>(v, 395, 494), "  ", 308, 'Ě'), 302, 289);
				}
				it.h();
			}
			return sb.ToString();
		}

	}
	
	sealed class SegmentArc
	{
		NodeSequence seq0 = null;
		NodeSequence seq1 = null;
		int isEven = 0;
		DRs direction;
		int level = 0;
		
		public SegmentArc(NodeSequence sc0, NodeSequence sc1, int ie1, DRs b, int n):base()
		{
			this.seq0 = sc0;
			this.seq1 = sc1;
			this.isEven = ie1;
			this.direction = b;
			this.level = n;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int get_IsEven()
		{
			return isEven;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void  set_IsEven(int value)
		{
			isEven = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int get_Level()
		{
			return level;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public DRs get_Direction()
		{
			return direction;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public NodeSequence get_Sc0()
		{
			return seq0;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public NodeSequence get_Sc1()
		{
			return seq1;
		}
		
		bool isSimple = false;
		[System.Runtime.CompilerServices.SpecialName]
		public bool  get_IsSimple()
		{
			return isSimple;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void  set_IsSimple(bool value)
		{
			isSimple = value;
		}
		
		bool isCandidateForReduction = false;
		[System.Runtime.CompilerServices.SpecialName]
		public bool  get_IsCandiateForReduction()
		{
			return isCandidateForReduction;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void  set_IsCandiateForReduction(bool value)
		{
			isCandidateForReduction = value;
		}
		
		/// <summary>
		/// isEven equal to 1 prints "KONKAVE" and any other value prints "KONVEX".
		/// </summary>
		public override System.String ToString()
		{
			System.String ot;
			if (isEven == 1)
			{
				ot = "KONKAVE";
			}
			else
			{
				ot = "KONVEX";
			}
			System.String type = ot;
			return DLP.NXB.n(new System.Object[]{"type=", type, " dir=", direction}, 262, 265);
		}
	}
	
	static class NodeSplitterKeys
	{
		public static readonly System.String NODE_FACES = "y.layout.orthogonal.general.NodeSplitter.NODE_FACES";
	}
	
	sealed class RepresentationContext
	{
		internal DRL representation;
		internal zaldaNia.jalsaTro.Algorithms.Graph graph;
	}
	
	sealed partial class NodeFaceRepresentation
	{
		
		/// <summary>
		/// nodeOrientation has four slots indexed by DRs.B() of the corner directions, so those
		/// values must lie in 0–3. Each string is the same four-symbol cycle, rotated one step per
		/// corner.
		/// </summary>
		static NodeFaceRepresentation()
		{
			TOP_LEFT = DRs.A.B();
			TOP_RIGHT = DRs.ckj.B();
			BOTTOM_RIGHT = DRs.T.B();
			BOTTOM_LEFT = DRs.ckk.B();
			nodeOrientation = new System.String[4];
			nodeOrientation[TOP_LEFT] = "^>_<";
			nodeOrientation[TOP_RIGHT] = ">_<^";
			nodeOrientation[BOTTOM_RIGHT] = "_<^>";
			nodeOrientation[BOTTOM_LEFT] = "<^>_";
		}
		
		public NodeFaceRepresentation()
		{
			A = new eM();
		}
		
		/// <summary>
		/// The selected elements are gathered in A, which setRepresentedFaces later groups by the K
		/// of each element's c end.
		/// </summary>
		public void  setFaces(zaldaNia.jalsaTro.Algorithms.Graph g)
		{
			eD con = g.pj();
			
			while (con.L)
			{
				if (con.h.L)
				{
					A.n(con.h);
					g.z(con.h);
				}
				((Df) con).h();
			}
		}
		
		private DuC orientationGraph;
		private DRL representation;
		private zaldaNia.jalsaTro.Algorithms.Graph graph;
		static readonly int TOP_LEFT;
		static readonly int TOP_RIGHT;
		static readonly int BOTTOM_RIGHT;
		static readonly int BOTTOM_LEFT;
		static readonly System.String[] nodeOrientation;
		
		/// <summary>
		/// This has to run before setRepresentedFaces, because face selection and insertion read
		/// representation, orientationGraph and graph, which are set only here.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public void  setOrientation(DRL orientation)
		{
			this.representation = orientation;
			orientationGraph = (DuC) representation.o();
			graph = orientationGraph.k();
		}
		
		
		private DRs getNodeFaceRep(eP v)
		{
			
			int[][] Orientation = representation.CG(v);
			int[] NodeSize = representation.CV(v);
			
			// Each side sums index 0 of one corner's CG entry with index 2 of the next corner's
			// clockwise, and its dim sums the NodeSize of those two corners.
			int deg1 = Orientation[TOP_LEFT][0] + Orientation[TOP_RIGHT][2];
			int dim1 = NodeSize[TOP_LEFT] + NodeSize[TOP_RIGHT];
			int deg2 = Orientation[TOP_RIGHT][0] + Orientation[BOTTOM_RIGHT][2];
			int dim2 = NodeSize[TOP_RIGHT] + NodeSize[BOTTOM_RIGHT];
			int deg3 = Orientation[BOTTOM_RIGHT][0] + Orientation[BOTTOM_LEFT][2];
			int dim3 = NodeSize[BOTTOM_RIGHT] + NodeSize[BOTTOM_LEFT];
			int deg4 = Orientation[BOTTOM_LEFT][0] + Orientation[TOP_LEFT][2];
			int dim4 = NodeSize[BOTTOM_LEFT] + NodeSize[TOP_LEFT];
			
			int minDeg = deg1;
			int minDim = dim1;
			int side = TOP_LEFT;
			
			// smaller degree wins, on equal degree the smaller dimension
			if (deg2 < minDeg || (deg2 == minDeg && dim2 < minDim))
			{
				minDeg = deg2;
				minDim = dim2;
				side = TOP_RIGHT;
			}
			
			if (deg3 < minDeg || (deg3 == minDeg && dim3 < minDim))
			{
				minDeg = deg3;
				minDim = dim3;
				side = BOTTOM_RIGHT;
			}

			if (deg4 < minDeg || (deg4 == minDeg && dim4 < minDim))
			{
				minDeg = deg4;
				minDim = dim4;
				side = BOTTOM_LEFT;
			}
			return DRs.H(side);
		}
		
		/// <summary> Inserts the faces of a node into the orientation graph. </summary>
		/// <param name="node">    : node of the ring  </param>
		/// <param name="nodeFace">: face which should be represented </param>
		/// <param name="nodeList">: the faces of the node </param>
		private void  setNodeFaceRep(eP node, DRs nodeFace, eM nodeList)
		{
			// A null or empty face list leaves the node untouched.
			if (nodeList != null)
			{
				int nodeFaceLength = ((DX) nodeList).c;
				if (nodeFaceLength != 0)
				{
					Dz ini = null;
					eD insertIter = node.I();

					// go to first relevant face (to the relevant face for this node)
					while (insertIter.L)
					{
						// ini is the first element from node.I() whose Cb value is positive. If
						// none has one, ini stays null and the branch without regular neighbours
						// below is taken.
						if (representation.Cb(insertIter.h) > 0)
						{
							ini = insertIter.h;
							break;
						}
						((Df) insertIter).h();
					}
					
					Dz last = null;
					Dz lastOut = null;
					if (ini != null)
					{
						// go to the last face (the face just before the represented face)
						DRs dirFirst = representation.X(ini);
						eD deg = node.H(ini);
						// The walk starts at ini and takes at most deg.D steps, stopping at the
						// first element whose direction fitNtimesIntoM accepts, so last holds the
						// element just before the place where the face goes.
						for (int i = 0; i < deg.D; i++)
						{
							Dz it = deg.h;
							if (fitNtimesIntoM(dirFirst, representation.X(it), nodeFace))
							{
								break;
							}
							last = it;
							deg.Ob();
						}
						deg = node.H(last);
						deg.Ob();
						lastOut = deg.h;
					}
					
					Dz nodeFaceIt = nodeList.v();
					graph.Op(nodeFaceIt);
					Dz outDeg;
					// With regular neighbours, the first face entry is linked after lastOut and
					// given Distance-based values. Without them, it is given 3, and the
					// orientation graph is rebuilt around it.
					if (ini != null)
					{
						orientationGraph.P(lastOut, nodeFaceIt);
						outDeg = representation.Cd(nodeFaceIt);
						representation.eu(nodeFaceIt, NodeFaceRepresentation.nodeOrientation[nodeFace.B()]);
						representation.CA(nodeFaceIt);
						representation.em(nodeFaceIt, Distance(last, nodeFaceIt));
						representation.em(outDeg, 1);
						representation.em(lastOut, Distance(outDeg, lastOut));
						orientationGraph.g();
					}
					else
					{
						// node has no regular neighbours
						outDeg = orientationGraph.Q(nodeFaceIt);
						representation.eu(nodeFaceIt, NodeFaceRepresentation.nodeOrientation[nodeFace.B()]);
						representation.CA(nodeFaceIt);
						representation.em(nodeFaceIt, 3);
						representation.em(outDeg, 1);
						orientationGraph.M();
						orientationGraph.d(orientationGraph.K().hd());
					}
					lastOut = outDeg;
					
					eD faceIt = nodeList.c();
					// Each remaining face is chained after the previous out entry, with values 0,
					// 1 and 0, and lastOut then advances so the faces stay in list order.
					while (faceIt.L)
					{
						Dz face = faceIt.h;
						graph.Op(face);
						orientationGraph.P(lastOut, face);
						Dz faceOutDeg = representation.Cd(face);
						representation.eu(face, NodeFaceRepresentation.nodeOrientation[nodeFace.B()]);
						representation.CA(face);
						representation.em(face, 0);
						representation.em(faceOutDeg, 1);
						representation.em(lastOut, 0);
						orientationGraph.g();
						lastOut = faceOutDeg;
						((Df) faceIt).h();
					}
				}
			}
		}


		private bool fitNtimesIntoM(DRs direction1, DRs direction2, DRs direction3)
		{


			// The cycle is written twice so that a forward search starting at any offset in the
			// first half can wrap past the end.
			String str = "^>_<^>_<";


			int Table = nM.tB.U<string, string>(str, Kw.BL.F<object>(direction1, 889, 796), 287, 329);
			int TableRow = yD.c<string, string>(str, Kw.BL.F<object>(direction2, 712, 685), Table, 'Ŏ', 284);
			// Position is the first index of direction3's text at or after Table, and the result
			// is true when TableRow lies beyond it.
			int Position  = str.IndexOf(direction3.ToString(),Table);

			
			return TableRow > Position;
		}


		private int Distance(Dz l, Dz r)
		{
			String table = "^>_<^>_<";


			char rowIdx = GR.jV.Q<String>( representation.CG(l), 0, 'Ϻ', 'τ');
			char columnIdx = GR.jV.Q<String>( representation.CG(r), 0, 'Ɣ', 'ƪ');

			int Value = DXq.NVF.c<String>(table, rowIdx, 312, 'Ŕ');
			// The lookup starts at Value, so the difference counts forward steps around the
			// doubled cycle. For example, with Value 1 and a column symbol first found at 3, the
			// result is 2. A symbol from the cycle is always found when Value is 0–3, giving 0–3.
			int SecondValue = table.IndexOf(columnIdx, Value);
			return (SecondValue - Value);
		}
		
		/// <summary> Counts for each node the directly available outer face</summary>
		public void  setRepresentedFaces()
		{
			// The array is sized by graph.H, so every K read below must be smaller than that, and
			// vertices without grouped entries are skipped.
			eM[] nodeFaces = new eM[graph.H];
			eD con = A.c();
			while (con.L)
			{
				Dz ringnode = con.h;
				int ringfaceID = ringnode.c.K;
				if (nodeFaces[ringfaceID] == null)
				{
					nodeFaces[ringfaceID] = new eM();
				}
				nodeFaces[ringfaceID].Add(ringnode);
				((Df) con).h();
			}
			
			eR vit = graph.pL();
			
			while (vit.L)
			{
				eP vertices = vit.A;
				// in sorted list at position id set face
				if (nodeFaces[vertices.K] != null)
				{
					setNodeFaceRep(vertices, getNodeFaceRep(vertices), nodeFaces[vertices.K]);
				}
				vit.h();
			}

		}
	}
	
	sealed class RateHolder
	{
		private DRL rep = null;
		private Kb context = null;
		private double rate = - 1;
		[System.Runtime.CompilerServices.SpecialName]
		public void  set_Rate(double value)
		{
			rate = value;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void  set_Rep(DRL typeRepresentation)
		{
			rep = typeRepresentation;
		}
	}
	
	sealed class NodeHeap
	{
		private HeapNode[] heap;
		private int count;
		
		/// <summary>
		/// Two extra slots are kept: index 0 serves as the sentinel in bubbleUp, the root sits at
		/// 1, and bubbleDown writes to count+1. cap must therefore be at least the largest number
		/// of entries held at once.
		/// </summary>
		public NodeHeap(int cap)
		{
			heap = new HeapNode[cap + 2];
			// so we can ++ in insert.
			count = 0;
		}
		
		/// <summary>
		/// count grows before storing, so the new entry starts in the last slot, and e follows
		/// every move so remove and set_Prio can find it.
		/// </summary>
		public void  insert(int d, HeapNode i)
		{
			count++;
			i.priority = d;
			i.e = count;
			bubbleUp(count, i);
		}
		
		
		public void  flush()
		{
			for (int i = 1; i <= count; i++)
			{
				heap[i] = null;
			}
			count = 0;
		}
		
		public void  bubbleUp(int i, HeapNode nd)
		{
			// Placing nd in slot 0 stops the loop at the root, because the sentinel's priority is
			// never greater than nd's. For example, with 5 at slot 1 and 3 inserted at slot 3, the
			// 5 moves to slot 3, the sentinel stops the loop, and the 3 goes to slot 1.
			heap[0] = nd;
			int hlfInt = i / 2;
			HeapNode node = heap[hlfInt];
			while (node.priority > nd.priority)
			{
				heap[i] = node;
				// put half node up.
				node.e = i;
				i = hlfInt; // set to new half position.
				hlfInt = hlfInt >> 1; // shift for /2.
				node = heap[hlfInt];
				// grab half nodes parent node.
			}
			heap[i] = nd;
			nd.e = i;
		}
		
		public void  bubbleDown(int i, HeapNode nd)
		{
			int j = i << 1; // j = i * 2
			
			heap[count + 1] = heap[count];
			while (j <= count)
			{
				HeapNode ind = heap[j];
				// The smaller of the two children is chosen. On equal priority, nd stays above, so
				// the loop stops early.
				if (j < count && heap[j + 1].priority < ind.priority)
				{
					// test for lowest of 2 children
					ind = heap[++j];
				}
				// increment before set.
				if (nd.priority <= ind.priority)
					break; // found apropriate place
				
				heap[i] = ind; // replace parent with child
				ind.e = i;
				i = j; // new insertion to child location
				j = j << 1; // get index for child's childs
			}
			heap[i] = nd; // put item in new location
			nd.e = i;
		}
		
		public void  remove(HeapNode o)
		{
			// The last entry fills the removed entry's slot and then moves down if its priority is
			// larger or up otherwise. If o is itself the last entry, dropping it is enough.
			HeapNode tmp = heap[count];
			heap[count] = null;
			count--;
			if (o != tmp)
			{
				// we don't want to remove the last leaf.
				if (tmp.priority > o.priority)
				{
					bubbleDown(o.e, tmp);
				}
				else
				{
					bubbleUp(o.e, tmp);
				}
			}
		}
		
		
		/// <summary>
		/// Only an upward sift is done, which is the direction a lowered priority moves.
		/// </summary>
		public void  set_Prio(HeapNode nd, int prio)
		{
			nd.priority = prio;
			bubbleUp(nd.e, nd);
		}
		
		
		
		public HeapNode head()
		{
			return heap[1];
		}
		
		
		public bool  isEmpty()
		{
			return count == 0;
		}
		
		public int size()
		{
			return count;
		}
	}
	
	
	sealed class HeapNode
	{
		internal int priority;
		
		// this is the nodes index in the heap array, so we can fixup tree later.
		internal int e;
		internal eP node;
		/// <summary>
		/// value is the number given to the constructor and is separate from priority, which only
		/// insert and set_Prio assign.
		/// </summary>
		internal int value;
		
		internal HeapNode(eP n, int p)
		{
			node = n;
			value = p;
		}
	}
}
