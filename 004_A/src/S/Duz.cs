namespace S {
	internal class Duz : DuK {
		protected Duu h;
		public Duz() {
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public virtual DRb gy() {
			return h;
		}
		
		public virtual void a(Duu owner) {
			h = owner;
		}

		public virtual void yA(Duu owner)
		{
			owner.s();
		}
		
		public virtual DuO c() {
			return new DuO(this);
		}
		
		public virtual DuO a(Dub source) {
			DuO item = new DuO(this);
			item.yh(source);
			return item;
		}
		
		public virtual void a(DuO item) {
			item.E();
		}
	}

	/// <summary>
	/// DjD works in two phases: df(graph, flags) computes, per node, how far its labels reach
	/// beyond the node box and stores those insets in a map. df(graph, node) reads them back to
	/// split the current node box into an inner box plus label boxes, and c releases the
	/// calculator.
	/// </summary>
	internal sealed class DjD {
		private DnM calculator;
		private eX insets;
	
		/// <summary>
		/// For each node, the box from graph.Z is combined with every label box placed relative to
		/// graph.H(node). The four differences between the combined box and the node box become
		/// insets through calculator.L. For example, node box x=0,y=0,w=10,h=10 and combined box
		/// x=-2,y=0,w=12,h=15 give top 0, bottom 5, left 2, right 0.
		/// </summary>
		public void df(KX graph, int flags) {
			calculator = new DnM(graph,flags);
			Db labels = graph.Od(jG.N);
			// insets is reassigned on every call, so entries from an earlier graph are not reused.
			insets = Kw.I();
			// When the graph has no label data under jG.N, no insets are recorded, and df(graph,
			// node) later returns the plain node box.
			if(labels!=null) {
				for(eR nodes = graph.pL();nodes.L;nodes.h()) {
					eP node = nodes.A;
					Da bounds = graph.Z(node);
					jC[] nodeLabels = (jC[])labels.u(nodes.A);
					if(nodeLabels!=null && nodeLabels.Length>0) {
						for(int index = 0;index<nodeLabels.Length;index++) {
							jC label = nodeLabels[index];
							Da labelBounds = MoveTo(label.A.m,graph.H(node));
							bounds = Union(bounds,labelBounds);
						}
					}
					Da nodeBounds = graph.Z(node);
					// Insets are computed and stored only when Dnv.e returns false for the pair of
					// boxes.
					if(!Dnv.e<object,object>(nodeBounds,bounds,478,'ǘ')) {
						double top = nodeBounds.D-bounds.D;
						double bottom = bounds.D+((Dy)bounds).D-nodeBounds.D-((Dy)nodeBounds).D;
						double left = nodeBounds.c_-bounds.c_;
						double right = bounds.c_+((Dy)bounds).L-nodeBounds.c_-((Dy)nodeBounds).L;
						DnM.NtM nodeInsets = calculator.L(node,top,bottom,left,right);
						insets.h(node,nodeInsets);
					}
				}
			}
		}
		
		/// <summary>
		/// With stored insets, the result holds the current node box shrunk by them, followed by
		/// each label box placed from that inner box's center. Continuing the example, box
		/// x=-2,y=0,w=12,h=15 with insets top 0, bottom 5, left 2, right 0 gives inner
		/// x=0,y=0,w=10,h=10. Without insets, the result holds only the node box.
		/// </summary>
		public DX df(KX graph, eP node) {
			DX result = new DX();
			Db labels = graph.Od(jG.N);
			Da bounds = graph.Z(node);
			DnM.NtM nodeInsets;
			// Before df(graph, flags) has run, insets is null, so only the node box is returned.
			if(insets!=null) {
				nodeInsets = (DnM.NtM)insets.u(node);
			} else {
				nodeInsets = null;
			}
			if(labels!=null && nodeInsets!=null) {
				double top = nodeInsets.a();
				double bottom = nodeInsets.h();
				double left = nodeInsets.c();
				double right = nodeInsets.b();
				Da inner = new Da(bounds.c_+left,bounds.D+top,((Dy)bounds).L-left-right,((Dy)bounds).D-top-bottom);
				result.Add(inner);
				jC[] nodeLabels = (jC[])labels.u(node);
				if(nodeLabels!=null && nodeLabels.Length>0) {
					for(int index = 0;index<nodeLabels.Length;index++) {
						jC label = nodeLabels[index];
						// Labels are anchored at the inner box's center here, whereas df(graph,
						// flags) anchored them at graph.H(node).
						Da labelBounds = MoveTo(label.A.m,GetCenter(inner));
						result.Add(labelBounds);
					}
				}
			} else {
				result.Add(bounds);
			}
			return result;
		}
		/// <summary>
		/// The center is x plus half the width and y plus half the height; box 0,0,10,10 gives
		/// (5,5).
		/// </summary>
		private DR GetCenter(Da box) {
			return new DR(box.c_+((Dy)box).L*0.5,box.D+((Dy)box).D*0.5);
		}
		/// <summary>
		/// Keeps the box's width and height and puts its corner at origin shifted by box.cy and
		/// box.N.
		/// </summary>
		private Da MoveTo(Da box,DR origin) {
			return new Da(origin.S+box.cy,origin.J+box.N,((Dy)box).L,((Dy)box).D);
		}
		/// <summary>
		/// Clears the calculator reference even when it was already null. insets is kept, so
		/// df(graph, node) still works afterwards.
		/// </summary>
		public void c() {
			if(calculator!=null) {
				calculator.Y();
			}calculator = null;
		}
		/// <summary>
		/// Combines the two boxes edge by edge, using DXH.S on the left and top edges and PR.x on
		/// the right and bottom edges. Width and height are the differences of those results.
		/// </summary>
		private Da Union(Da first,Da second) {
			double minX = DXH.S(first.c_,second.c_,'ǥ',480);
			double maxX = PR.x(first.c_+((Dy)first).L,second.c_+((Dy)second).L,960,934);
			double minY = DXH.S(first.D,second.D,'˜',729);
			double maxY = PR.x(first.D+((Dy)first).D,second.D+((Dy)second).D,106,12);
			return new Da(minX,minY,maxX-minX,maxY-minY);
		}
		
		public DjD() {
			calculator = null;
			insets = null;
		}
	}

	internal sealed partial class Dje {
		private zaldaNia.jalsaTro.Algorithms.Graph graph;
		private DuD options;
		private DuH helper;
	
		public Dje(zaldaNia.jalsaTro.Algorithms.Graph graph,DuD options) {
			// helper is built over the same graph and options, so helper calls in K act on this
			// graph.
			this.graph = graph;this.options = options;helper = new DuH(this.graph,this.options);L = new eM();N = new eM();
		}
		
		public void P() {
			helper.K();
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public eM c() {
			return N;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public eM e() {
			return L;
		}
	
		/// <summary>
		/// Runs one pass. It clears both lists, fills N from graph.pj, and runs helper.J and
		/// helper.t. Then it collects edges into L through X and swaps edges that helper.yy
		/// replaces. Finally it passes L to N.O and calls helper.r. Callers read the lists
		/// afterwards through c (N) and e (L).
		/// </summary>
		public void K() {
			// Clearing first keeps repeated calls from accumulating edges of earlier passes.
			L.Clear();
			N.Clear();
			N.p((Df)graph.pj());
			helper.J();
			helper.t();
			X();
			eD cursor = L.c();
			cursor.G();
			// An edge with a non-null replacement is swapped in L: the replacement is added and
			// the original removed, while the cursor moves on with C.
			while(cursor.L) {
				Dz edge = cursor.h;
				Dz replacement = helper.yy(edge);
				if(replacement!=null) {
					L.K((object)replacement);
					L.Remove((object)edge);
				}
				cursor.C();
			}
			N.O((KL)L);
			helper.r();
		}
		
		private void X() {
			helper.U();
			// A fresh NtL callback is passed to Due.D between helper.U and helper.X; the callback
			// appends edges to this instance's L.
			Due.D(new Dje.NtL(this),helper);
			helper.X();
		}

		private sealed partial class NtL : DRI {
			internal Duf current;
			private readonly Dje owner;
			/// <summary>
			/// Items whose iw is true are skipped. Otherwise yC runs on the owner's graph, J is
			/// taken from Kv.L, and J's edges are appended to owner.L before a is called on the
			/// graph.
			/// </summary>
			public void Cm(DRb item) {
				current = (Duf)(object)item;
				if(current.iw()) {
					return;
				}
				current.yC(owner.graph);
				J = Kv.L(owner.graph);
				owner.L.p((Df)J.c());
				current.a(owner.graph);
			}
			internal NtL(Dje owner) {
				this.owner = owner;
			}
		}
	}

	internal partial class DjR : DjK {
		protected DjR.NtB E;
		protected DjR.Ntq M;
		protected DjR.NtW Y;
		protected DuC clz;
		protected zaldaNia.jalsaTro.Algorithms.Graph cma;
		/// <summary>
		/// g, d3 and d4 throw unless p is true; the constructor starts it false.
		/// </summary>
		protected bool p;
		protected Dju cmb;
		protected eL cmc;
		/// <summary>
		/// Set in V to the last element of the sorted list at node cme; once non-null it is never
		/// replaced there.
		/// </summary>
		protected Dz cmd;
		/// <summary>
		/// Set in di to the first node of the ordering whose L is nonzero.
		/// </summary>
		protected eP cme;
		protected eP C;
		protected eP cmf;
		private bool optimizeOrder;
		/// <summary>
		/// Caps the number of orderings di tries when optimizeOrder is true.
		/// </summary>
		private int maxRounds = 50;
		
		public DjR() {
			cmd = null;
			cme = null;
			C = null;cmf = null;p = false;M = new DjR.Ntq();
			Y = new DjR.NtW();
			E = new DjR.NtB();
			cmb = new Dju();
			cmc = new DjR.UnitWeight();
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public virtual bool c() {
			return optimizeOrder;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public virtual void c(bool value) {
			optimizeOrder = value;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public virtual int d() {
			return maxRounds;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public virtual void a(int value) {
			maxRounds = value;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public virtual eM g() {
			if(p) {
				return J;
			}
			throw new System.Exception("Invalid Execution Order: call 'createPlanarization' first!");
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public virtual eP d3() {
			if(p) {
				return C;
			}
			throw new System.Exception("Invalid Execution Order: call 'assignUpward' first!");
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public virtual eP d4() {
			if(p) {
				return cmf;
			}
			throw new System.Exception("Invalid Execution Order: call 'assignUpward' first!");
		}

		/// <summary>
		/// Without optimizeOrder, one ordering from cmb.yq is used. With it, up to maxRounds
		/// orderings are tried: each numbers the nodes into order from 1, runs the planarizer, and
		/// keeps the ordering whose J has the smallest count c. J's edges are passed to cma.Op
		/// after every round. For example, counts 3, 1, 0 stop after the third round and keep that
		/// ordering.
		/// </summary>
		protected virtual eK di(int[] order,Djj planarizer) {
			eK nodes = new eK();
			eK best = null;
			if(!optimizeOrder) {
				cmb.yq(nodes);
				best = nodes;
			} else {
				int bestCount = int.MaxValue;
				// A round whose count is 0 ends the search early.
				for(int round = 0;round<maxRounds && bestCount>0;round++) {
					cmb.yq(nodes);
					int index = 1;
					for(eR cursor = nodes.H();cursor.L;cursor.h()) {
						order[cursor.A.K] = index++;
					}
					planarizer.H(nodes,order);
					J = planarizer.c();
					// Only a strictly smaller count replaces best, so on ties the earlier ordering
					// stays.
					if(bestCount>((DX)J).c) {
						bestCount = ((DX)J).c;
						// Copies the node sequence into a new list instead of keeping nodes, which
						// is passed to yq again in later rounds.
						best = new eK();
						for(eR cursor = nodes.H();cursor.L;cursor.h()) {
							best.K((object)cursor.A);
						}
					}
					for(eD hidden = J.c();hidden.L;((Df)hidden).h()) {
						cma.Op(hidden.h);
					}
				}
				nodes = best;
			}
			// The final positions written into order are 1-based and indexed by each node's K.
			int position = 1;
			for(eR cursor = best.H();cursor.L;cursor.h()) {
				order[cursor.A.K] = position++;
			}
			eR ends = nodes.H();
			ends.y();
			C = ends.A;
			ends.G();
			cmf = ends.A;
			for(eR cursor = nodes.H();cursor.L;cursor.h()) {
				eP node = cursor.A;
				if(node.L!=0) {
					cme = node;
					break;
				}
			}
			return nodes;
		}

		/// <summary>
		/// Both maps first get null for every node. Then, for each node, an edge whose other end is
		/// nodes.q(cell).a is stored in incoming, unless the node is nodes.a. An edge whose other
		/// end is nodes.P(cell).a is stored in outgoing, unless the node is nodes.Q.
		/// </summary>
		protected virtual void Sm(eX incoming,eX outgoing,eK nodes) {
			for(eR cursor = nodes.H();cursor.L;cursor.h()) {
				eP node = cursor.A;
				incoming.h(node,null);
				outgoing.h(node,null);
			}
			for(eR cursor = nodes.H();cursor.L;cursor.h()) {
				eP node = cursor.A;
				Dn cell = nodes.G(node);
				for(eD edges = node.a();edges.L;((Df)edges).h()) {
					Dz edge = edges.h;
					if((object)node!=(object)(eP)nodes.a && (object)edge.L(node)==(object)(eP)nodes.q(cell).a) {
						incoming.h(node,edge);
					} else if((object)node!=(object)(eP)nodes.Q && (object)edge.L(node)==(object)(eP)nodes.P(cell).a) {
						outgoing.h(node,edge);
					}
				}
			}
		}

		/// <summary>
		/// Each edge is appended to the lists of both its c and J ends, and a list is created on
		/// first sight. An edge with c equal to J is added to that node's list twice.
		/// </summary>
		protected virtual void di(eM edges,eX map) {
			for(eD cursor = edges.c();cursor.L;((Df)cursor).h()) {
				Dz edge = cursor.h;
				eP source = edge.c;
				eP target = edge.J;
				if(map.u(source)!=null) {
					((eM)map.u(source)).Add(edge);
				} else {
					eM sourceEdges = new eM();
					sourceEdges.Add(edge);
					map.h(source,sourceEdges);
				}
				if(map.u(target)!=null) {
					((eM)map.u(target)).Add(edge);
				} else {
					eM targetEdges = new eM();
					targetEdges.Add(edge);
					map.h(target,targetEdges);
				}
			}
		}
		/// <summary>
		/// For every node, V builds one edge sequence in this order: the incoming edge, first-set
		/// edges sorted by M, the outgoing edge, then second-set edges sorted by Y. The sequence is
		/// handed to the node through E. M and Y get the ranks before the loop and the current node
		/// inside it.
		/// </summary>
		protected virtual void V(eM firstSet,eM secondSet,eX incoming,eX outgoing,int[] order) {
			eM firstEdges,secondEdges;
			Dz edge;
			eX firstMap = cma.pN();
			eX secondMap = cma.pN();
			di(firstSet,firstMap);
			di(secondSet,secondMap);
			dS();
			M.a(order);
			Y.a(order);
			for(eR nodes = cma.pL();nodes.L;nodes.h()) {
				eP node = nodes.A;
				eM sorted = new eM();
				firstEdges = (eM)firstMap.u(node);
				if(firstEdges!=null) {
					M.a(node);
					firstEdges.y(M);
				}
				secondEdges = (eM)secondMap.u(node);
				if(secondEdges!=null) {
					Y.a(node);
					secondEdges.y(Y);
				}
				edge = (Dz)incoming.u(node);
				if(edge!=null) {
					// Edges whose c is not this node are added as clz.H(edge) rather than as they
					// are.
					if((object)edge.c!=(object)node) {
						sorted.Add(((DLq)clz).H(edge));
					} else {
						sorted.Add(edge);
					}
				}
				if(firstEdges!=null) {
					for(eD cursor = firstEdges.c();cursor.L;((Df)cursor).h()) {
						edge = cursor.h;
						if((object)edge.c!=(object)node) {
							sorted.Add(((DLq)clz).H(edge));
						} else {
							sorted.Add(edge);
						}
						if((object)node==(object)cme && cmd==null) {
							cmd = (Dz)sorted.Q;
						}
					}
				}
				edge = (Dz)outgoing.u(node);
				if(edge!=null) {
					if((object)edge.c!=(object)node) {
						sorted.Add(((DLq)clz).H(edge));
					} else {
						sorted.Add(edge);
					}
					if((object)node==(object)cme && cmd==null) {
						cmd = (Dz)sorted.Q;
					}
				}
				if(secondEdges!=null) {
					for(eD cursor = secondEdges.c();cursor.L;((Df)cursor).h()) {
						edge = cursor.h;
						if((object)edge.c!=(object)node) {
							sorted.Add(((DLq)clz).H(edge));
						} else {
							sorted.Add(edge);
						}
						if((object)node==(object)cme && cmd==null) {
							cmd = (Dz)sorted.Q;
						}
					}
				}
				E.a(sorted);
				node.c(E);
			}
			// Both endpoint maps are handed back through cma.DX after use.
			cma.DX(firstMap);
			cma.DX(secondMap);
		}
		protected virtual void dS() {
			// Iterates a new eM built from cma.pj(), calling clz.Q on each edge.
			eM edges = new eM(cma.pj());
			eD cursor = edges.c();
			while(cursor.L) {
				clz.Q(cursor.h);
				((Df)cursor).h();
			}
		}
		public virtual void dR() {
		}
		protected virtual void c(int[] order) {
			eH.a(0,"VERTEX ORDER");
			for(eR nodes = cma.pL();nodes.L;nodes.h()) {
				eP node = nodes.A;
				eH.a(0,DLP.NXB.n(new object[] {"Node: ",node," index: ",order[node.K]},264,263));
			}
		}

		protected virtual void di(eI firstSet,eI secondSet) {
			eH.a(0,"EDGE PARTITION RESULT");
			eH.a(0,"SET ONE");
			for(int index = 0;index<firstSet.c;index++) {
				eH.a(0,XR.I<object,object>(" edge: ",firstSet.A(index),845,783));
			}
			eH.a(0,"SET TWO");
			for(int index = 0;index<secondSet.c;index++) {
				eH.a(0,XR.I<object,object>(" edge: ",secondSet.A(index),730,664));
			}
			eH.a(0,"HIDDEN EDGES");
			for(eD hidden = J.c();hidden.L;((Df)hidden).h()) {
				eH.a(0,XR.I<object,object>(" edge: ",hidden.h,437,503));
			}
		}
		/// <summary>
		/// Nodes get size 20x20 at x = order*40, y = 0. Edge points lie at x = rank*40 + span*20 +
		/// 10, where span is target rank minus source rank. For a second-set edge from rank 2 to
		/// rank 5, span is 3, giving x 150 and y 60; first-set edges use -span*20 for y.
		/// </summary>
		protected virtual void Sm(eM firstSet,eM secondSet,int[] order) {
			vn layout = new vn();
			for(eR nodes = cma.pL();nodes.L;nodes.h()) {
				eP node = nodes.A;
				nu nodeLayout = new nu();
				nodeLayout.q(20d,20d);
				double x = order[node.K]*40;
				nodeLayout.k(x,0d);
				layout.a(node,nodeLayout);
			}
			eD cursor = firstSet.c();
			while(cursor.L) {
				yz edgeLayout = new yz();
				int span = order[cursor.h.J.K]-order[cursor.h.c.K];
				edgeLayout.OO(order[cursor.h.h]*40+span*20+10,-span*20);
				layout.Q(cursor.h,edgeLayout);
				((Df)cursor).h();
			}
			cursor = secondSet.c();
			while(cursor.L) {
				yz edgeLayout = new yz();
				int span = order[cursor.h.J.K]-order[cursor.h.c.K];
				edgeLayout.OO(order[cursor.h.c.K]*40+span*20+10,span*20);
				layout.Q(cursor.h,edgeLayout);
				((Df)cursor).h();
			}
		}
		protected virtual void U(eX firstMap,eX secondMap,eL incoming,eL outgoing) {
			eH.a(0,"INCIDENT EDGES");
			for(eR nodes = cma.pL();nodes.L;nodes.h()) {
				eP node = nodes.A;
				eH.a(0,DLP.NXB.n(new object[] {" Node: ",node," ->: ",(Dz)outgoing.u(node)},421,426));
				eH.a(0,DLP.NXB.n(new object[] {" Node: ",node," <-: ",(Dz)incoming.u(node)},580,587));
				eM edges = (eM)firstMap.u(node);
				if(edges!=null) {
					for(eD cursor = edges.c();cursor.L;((Df)cursor).h()) {
						eH.a(0,DLP.NXB.n(new object[] {"  MIS1: Node: ",node," Edge: ",cursor.h},223,208));
					}
				}
				edges = (eM)secondMap.u(node);
				if(edges!=null) {
					for(eD cursor = edges.c();cursor.L;((Df)cursor).h()) {
						eH.a(0,DLP.NXB.n(new object[] {"  MIS2: Node: ",node," Edge: ",cursor.h},744,743));
					}
				}
			}
		}
	
		private sealed class UnitWeight : MI {
			public UnitWeight() {
			}
			/// <summary>
			/// Every item weighs 1.
			/// </summary>
			public override int m(object item) {return 1;}
		}
		/// <summary>
		/// Ranks each edge by its other end. When both ends lie on the same side of the reference
		/// rank, the higher rank comes first; otherwise the lower rank comes first. With reference
		/// 5, ends 9 and 7 sort 9 before 7, while ends 3 and 7 sort 3 before 7.
		/// </summary>
		public sealed class Ntq : System.Collections.IComparer {
			internal eP reference;
			internal int[] ranks;
			[System.Runtime.CompilerServices.SpecialName]
			public void a(int[] value) {
				ranks = value;
			}
			
			[System.Runtime.CompilerServices.SpecialName]
			public void a(eP value) {
				reference = value;
			}

			public int Compare(object b,object e) {
				Dz first = (Dz)b;
				Dz second = (Dz)e;
				int referenceRank = ranks[reference.K];
				int firstRank = ranks[first.L(reference).K];
				int secondRank = ranks[second.L(reference).K];
				bool bothAbove = firstRank>referenceRank && secondRank>referenceRank;
				bool bothBelow = firstRank<referenceRank && secondRank<referenceRank;
				if(bothAbove || bothBelow) {
					if(firstRank>secondRank) {
						return -1;
					}
					if(firstRank<secondRank) {
						return 1;
					}
					return 0;
				}
				if(firstRank>secondRank) {
					return 1;
				}
				if(firstRank<secondRank) {
					return -1;
				}
				return 0;
			}
			public Ntq() {
			}
		}
		/// <summary>
		/// Mirrors Ntq. On the same side the lower rank comes first, on opposite sides the higher.
		/// With reference 5, ends 7 and 9 sort 7 first, and ends 3 and 7 sort 7 first.
		/// </summary>
		public sealed class NtW : System.Collections.IComparer {
			internal eP reference;
			internal int[] ranks;
			[System.Runtime.CompilerServices.SpecialName]
			public void a(eP value) {
				reference = value;
			}
			
			[System.Runtime.CompilerServices.SpecialName]
			public void a(int[] value) {
				ranks = value;
			}

			public int Compare(object b,object e) {
				Dz first = (Dz)b;
				Dz second = (Dz)e;
				int referenceRank = ranks[reference.K];
				int firstRank = ranks[first.L(reference).K];
				int secondRank = ranks[second.L(reference).K];
				bool bothAbove = firstRank>referenceRank && secondRank>referenceRank;
				bool bothBelow = firstRank<referenceRank && secondRank<referenceRank;
				if(bothAbove || bothBelow) {
					if(firstRank>secondRank) {
						return 1;
					}
					if(firstRank<secondRank) {
						return -1;
					}
					return 0;
				}
				if(firstRank>secondRank) {
					return -1;
				}
				if(firstRank<secondRank) {
					return 1;
				}
				return 0;
			}
			public NtW() {
			}
		}
		public sealed partial class NtB : System.Collections.IComparer {
			[System.Runtime.CompilerServices.SpecialName]
			public void a(eM value) {
				h = value;
			}
			/// <summary>
			/// Orders two edges by their positions in h, as compared by Dv.L, so a sort reproduces
			/// the sequence given to a.
			/// </summary>
			public int Compare(object b,object e) {
				Dz first = (Dz)b;
				Dz second = (Dz)e;
				return Dv.L(h.IndexOf(first),h.IndexOf(second));
			}
			public NtB() {
			}
		}
	}
}
