/*
 * Attaches an angle, a shape string, a number and a weight to each Yh, and a state of 0, 1 or 2 to
 * each RL, of the graph behind a YRM. It uses this data to fill, split, merge and check shapes on
 * the planar embedding. Per-Yh data lives in FYO objects that are created on first use in a map
 * taken from the graph. Per-RL state lives in FYG objects in a second map, unless the wrapped YRM
 * is a YOq, which then stores the state itself. F(Yz, Yh, Yia) writes shapes face by face. yw and
 * F(Yh, int) split a Yh into pieces, vB and vP join pieces back at state-2 RLs, and vc, vT, vF and
 * vX throw on inconsistent data. vS hands both maps back to the graph.
 */
using zaldaNia.jalsaTro.Algorithms;
using System;
using System.Text;
namespace b {
	/// Decorator for attributes of graphs
	internal partial class Yin {		
		/// <summary>
		/// Holds the state of one RL when no YOq is present; TC finds it, or creates it through vI.
		/// </summary>
		public sealed class FYG {
			private int state;
			internal int g() {return state;}
			internal void Y(int d) {state = d;}
		}
		private  YRM planarInfo;
		private  YOq extendedInfo;
		/// <summary>
		/// Map from each Yh to its FYO, filled on first access by Th(Yh).
		/// </summary>
		private  Yz edgeInfo;
		/// <summary>
		/// Map from each RL to its FYG, taken only when the YRM is not a YOq.
		/// </summary>
		private  Rb nodeInfo;
		/// <summary>
		/// True only for the Graph constructor, so vS releases only a YRM that this object built.
		/// </summary>
		private bool ownsPlanarInfo;
		public Yin(Graph d) : this(new YRM(d)) {ownsPlanarInfo = true;}
		/// constructor
		public Yin(YRM d)
		{
			planarInfo = d;
			// A YOq keeps the RL state itself, so no node map is taken; Ra(RL, int) and Tj(RL)
			// choose their path by testing extendedInfo for null.
			if (planarInfo is YOq) {
				extendedInfo = (YOq)planarInfo;
			} else {
				extendedInfo = null;
				nodeInfo = p().fY();
			}			
			bxg = new Yf();
			edgeInfo = p().fx();
		}
		/// constructor
		public Yin(YOq d) : this((YRM)d) {}
		/// Accessor
		public virtual Graph p() {return planarInfo.k();}
		/// Accessor
		public virtual YRM o() {return planarInfo;}
		/// Accessor
		public virtual Yh TT(Yh d) {return planarInfo.u(d);}
		/// Setter
		public virtual void Ra(Yh d, Yh e) {planarInfo.u(d,e);}
		/// Accessor
		public virtual YfY A() {return planarInfo.Q();}
		/// Accessor
		public virtual YfR y() {return planarInfo.s();}
		/// Setter
		public virtual void a(YfR d) {planarInfo.d(d);}
		/// Accessor
		public virtual int Q() {return planarInfo.Y();}
		/// Accessor
		public virtual YfR yc(Yh d) {return planarInfo.Y(d);}
		/// generate the face specific for this graph
		public virtual void H() {planarInfo.A();}
		/// remove the planar graph specific Views
		public virtual void Y() {planarInfo.e();}
		/// Accessor
		public virtual Yfq vj() {return planarInfo.lW();}
		/// Setter
		public virtual void a(Yfq d) {planarInfo.a(d);}
		/// Accessor
		public virtual bool c() {return planarInfo.p();}
		/// Setter
		public virtual void TW(Yh d) {planarInfo.fH(d);}
		/// Accessor
		public virtual bool yo(Yh d) {return planarInfo.fD(d);}

		/// <summary>
		/// Writes the RL state: TG writes 0, TE writes 1 and TT writes 2.
		/// </summary>
		protected virtual void Ra(RL d, int e) {
			if (extendedInfo==null) {
				TC(d).Y(e);
			}  else {
				extendedInfo.sa(d,e);
			}
		}
		/// <summary>
		/// On the FYG path, an RL that was never written reads 0, so TO reports true for it.
		/// </summary>
		protected virtual int Tj(RL d) {
			if (extendedInfo==null) {
				return TC(d).g();
			}  else {
				return extendedInfo.d(d);
			}
		}
		/// <summary>
		/// Copies the YOq flags into the RL state, and does nothing for a plain YRM. All three
		/// flags write the same slot, so when several hold, the last one checked wins (Wv gives
		/// state 2).
		/// </summary>
		public virtual void vv() {
			if (planarInfo is YOq) {
				YOq graph = (YOq)planarInfo;
				for (RR it = p().fu(); it.h; it.G()) {
					RL cur = it.d;
					if (graph.WI(cur)) {
						TG(cur);
					}
					if (graph.Wa(cur)) {
						TE(cur);
					}
					if (graph.Wv(cur)) {
						TT(cur);
					}
				}
			}
		}
		public virtual bool TW(RL d) {return Tj(d) == 1;}
		public virtual void TE(RL d) {this.Ra(d, 1);}
		public virtual bool TO(RL d) {return Tj(d) == 0;}
		public virtual void TG(RL d) {this.Ra(d, 0);}
		public virtual int vA() {
			int e =  0;
			for (RR it = p().fu(); it.h; it.G()) {
				if (TW(it.d)) {e++;}
			}
			return e;
		}
		public virtual void TT(RL d) {this.Ra(d, 2);}
		public virtual bool Th(RL d) {return Tj(d) == 2;}
		/// <summary>
		/// True for state 1 or state 2.
		/// </summary>
		public virtual bool TU(RL d) {return Th(d) || TW(d);}
		/// <summary>
		/// Rn(Yh, int) and Rn(Yh, double) both set the angle, while Ra(Yh, int) sets the number and
		/// Ra(Yh, double) sets the weight.
		/// </summary>
		public virtual void Rn(Yh d, int e) {
			Th(d).b(e);
		}
		public virtual void Rn(Yh d, double e) {
			// Adds Epsilon to the value before passing it through the conversion calls.
			Th(d).b(RO.HC(YCL.I(e + Yin.Epsilon, 'Ⱦ', 533)));
		}
		public virtual int TE(Yh d) {return Th(d).d();}
		public virtual string Ta(Yh d) {return Th(d).b();}
		public virtual void Ra(Yh d, string e)
		{
			Th(d).a(e);
		}
		public virtual void Ra(Yh d, char e)
		{
			Th(d).a(new String(new Char[]{e}));
		}
		public virtual void Ra(Yh d, Yia e)
		{
			Th(d).a(e.ToString());
		}
		/// <summary>
		/// Gives the reverse TT(d) the mirrored shape of d, built by yB; a null shape is copied as
		/// null.
		/// </summary>
		public virtual void TO(Yh d)
		{
			Yh r1 = TT(d);
			string s = Ta(d);
			if (s==null) {
				this.Ra(r1,(string) null);
			} else {
				this.Ra(r1,Yin.yB(s));
			}
		}
		/// <summary>
		/// Reads d from its end and maps each character through Yia.u(..).d(). For example, "xy"
		/// yields the text of d() for y followed by the text of d() for x.
		/// </summary>
		public static string yB(string d) {
			StringBuilder e = new StringBuilder();
			for(int i=d.Length-1; i>=0; i--) {
				Yia l = Yia.u(d[i]).d();
				e.Append(l.ToString());
			}
			return e.ToString();
		}

		/// 
		public virtual void F(Yz d, Yh e, Yia f)
		{
			// Faces are numbered through conFaces. A face is handled only once a Yh written
			// earlier has its reverse on that face, which sets faceStart; the seed is the face of
			// TT(e), after the shape of TT(start) is set to f. The loop stops when Q() faces are
			// marked found.
			bool[] found = new bool[Q()];
			//the array that stores for each embedded Face its 
			// start edge, so we do not classify a corner twice
			Yh[] faceStart = new Yh[Q()];
			Yfq conFaces = vj();
			int faceindex =  0;
			for (YfY fIt = A(); fIt.h; fIt.G()) {
				// generate new Face
				YfR r = fIt.hd();
				conFaces.RZ(r,faceindex);
				faceStart[faceindex] = null;
				found[faceindex] = false;
				faceindex++;
			}
			YfY faces = A();
			Yh start = TT(e);
			YfR tf = yc(start);
			this.Ra(TT(start),f.ToString());
			faceStart[conFaces.T(tf)] = start;
			int count =  0;
			while (count < Q()) {
				// Steps the face iterator, restarting it from A() at its end, until it reaches a
				// face that has a start Yh and is not yet done.
				while (found[conFaces.T(tf)] || faceStart[conFaces.T(tf)] == null) {
					faces.G();
					if (!faces.h) {
						faces = A();
					}
					tf = faces.hd();
				}
				start = faceStart[conFaces.T(tf)];
				// The running symbol comes from the first character of the reverse's shape, passed
				// through d().
				Yia nextRot = Yia.u(Ta(TT(start))[0]);
				nextRot = nextRot.d();
				Rq nextCycle = tf.Q();
				// Moves the cycle onto start, so the do-loop visits every Yh of the face once and
				// ends on start.
				while(nextCycle.S!=start) {
					nextCycle.G();
				}
				Yh current;
				do {
					nextCycle.yU();
					current = nextCycle.S;
					Yia nextRotTmp = nextRot;
					nextRotTmp = nextRotTmp.d();
					// The first symbol of the corner combines the running symbol, passed through
					// d(), with the angle of current via Wx.
					nextRotTmp = nextRotTmp.Wx(TE(current));
					// traverse string
					string s = (string)d.j(current);
					string cornerString;
					// Each character of the Yz string adds one symbol: '<' applies h(), '>'
					// applies c(), and any other character repeats the symbol. For example, "<>"
					// from r gives r, h(r), c(h(r)). An empty string gives the single symbol.
					if (s.Length>0) {
						StringBuilder corners = new StringBuilder(nextRotTmp.ToString());
						for(int i =  0; i<s.Length; i++) {
							if (s[i]=='<') {
								nextRotTmp = nextRotTmp.h();
							}
							if (s[i]=='>') {
								nextRotTmp = nextRotTmp.c();
							}
							corners.Append(nextRotTmp.ToString());
						}
						cornerString = corners.ToString();
					} else {
						cornerString = nextRotTmp.ToString();
					}
					this.Ra(current,cornerString);
					// Records the reverse of current as the entry point of its face, which is how
					// the outer loop reaches further faces.
					faceStart[conFaces.T(yc(TT(current)))] = TT(current);
					// The last symbol written carries over to the next Yh of the face.
					nextRot = Yia.u(cornerString[cornerString.Length-1]);
				} while (current!=start);
				found[conFaces.T(tf)] = true;
				count++;
			}
			a(conFaces);
		}
		public virtual int[] Tn(RL d) {
			int[] returnValue;
			Rq cycle;
			Yh node;
			Yia neg;
			returnValue = new int[4];
			// Buckets each Yh around d by p() of its first shape character, so p() must lie in
			// 0..3.
			for (cycle = d.yI(); cycle.h; cycle.G()) {
				node = cycle.S;
				neg = Yia.u(Ta(node)[0]);
				returnValue[neg.p()]++;
			}
			return returnValue;
		}
		public virtual int[][] Ta(RL d) {
			int[][] returnValue;
			Rq cycle;
			Yh node;
			Yia neg;
			// Rows are p() of the first shape character. A Yh counts in column 1 when its far RL
			// (node.e) is in state 0 or 1. Otherwise it counts in column 0 when its reverse's
			// angle is 1, and in column 2 when that angle is 3. Any other angle is logged and not
			// counted.
			returnValue = new int[][]{new int[]{0,0,0},new int[]{0,0,0},new int[]{0,0,0},new int[]{0,0,0}};
			for (cycle = d.yI(); cycle.h; cycle.G()) {
				node = cycle.S;
				neg = Yia.u(Ta(node)[0]);
				if (TO(node.e)) {
					returnValue[neg.p()][1]++;
				} else if (TW(node.e)) {
					returnValue[neg.p()][1]++;
				} else if (TE(TT(node)) == 1) {
					returnValue[neg.p()][0]++;
				} else if (TE(TT(node)) == 3) {
					returnValue[neg.p()][2]++;
				} else {
					Rf.l(("Cannot classify edge : "+node));
				}
			}
			return returnValue;
		}
		public virtual int ye(Yh d) {
			Yia angle = Yia.u(Ta(d)[0]);
			return angle.p();
		}
		public virtual Yia yu(Yh d) {
			return Yia.u(Ta(d)[0]);
		}
		public virtual int TU(Yh d) {
			Yin.FYO tag = Th(d);
			return tag.e();					
		}
		public virtual bool Tn(Yh d) {
			Yin.FYO tag = Th(d);
			// Int32.MinValue is the FYO default for number, so this reads false until Ra(Yh, int)
			// is called.
			return !((tag.e()==Int32.MinValue));
		}
		public virtual void Ra(Yh d, int e) {
			Yin.FYO tag = Th(d);
			tag.a(e);
		}
		public virtual double TC(Yh d) {
			Yin.FYO tag = Th(d);
			return tag.c();
		}
		public virtual void Ra(Yh d, double e) {
			Yin.FYO tag = Th(d);
			tag.a(e);
		}
		/// <summary>
		/// s and D are stored and read with no check.
		/// </summary>
		public virtual void B(Yh d, int e) {Th(d).s = e;}
		public virtual void S(Yh d, int e) {Th(d).D = e;}
		public virtual int yg(Yh d) {return Th(d).s;}
		public virtual int yA(Yh d) {return Th(d).D;}
		public virtual void a(Yix d) {bxg.Add(d);}
		
		/// Accessor
		public virtual Yk i() {return bxg.v();}
		// Edge Replacement
		public virtual RU F(Yh d, int e) {
			// The cast throws unless o() is a YOq. d must carry a single-character shape. Each
			// piece gets d's symbol, and its reverse gets d() of that symbol. The end at d's
			// source keeps sourceAngle and the end at d.e keeps targetAngle; every other end gets
			// 2, and each inner RL gets state 0.
			YOq replacement = (YOq)o();
			if (Ta(d).Length==1) {
				Yia stdRot = yu(d);
				Yia rot = stdRot.d();
				int sourceAngle = TE(d);
				int targetAngle = TE(TT(d));
				RU nodes = replacement.sa(d, e);
				for (Rq n = nodes.A(); n.h; n.G()) {
					Yh cur = n.S;
					this.Ra(cur,stdRot);
					this.Ra(TT(cur),rot);
					if (cur.e==d.e) {
						this.Rn(TT(cur),targetAngle);
					} else {
						this.Rn(TT(cur),2);
					}
					if (cur.R==d.R) {
						this.Rn(cur,sourceAngle);
					} else {
						this.Rn(cur,2);
					}
					if (cur.e!=d.e) {
						TG(cur.e);
					}
				}
				return nodes;
			}  else {
				throw new Exception("Shape not simple: "+Ta(d));
			}
		}
		public virtual void yw(Yh d) {
			// Splits d through graph.sa with s.Length-1 and walks the returned pieces in order.
			// Piece r takes s[r], and its reverse takes the reverse's shape read from the end. A
			// shape of length 1 leaves d unchanged.
			if (planarInfo.fD(d)) {
				throw new ArgumentException("Edge: "+d+" is inserted !");
			}
			string s = Ta(d);
			if (s.Length==1) {
				return;
			}
			Yh source = TT(d);
			string sourceS = Ta(source);
			YOq graph = (YOq)o();
			RU v = graph.sa(d,s.Length-1);
			int r = 0;
			for (Rq it = v.A(); it.h; it.G()) {
				Yh cur = it.S;
				Yh curReverse = TT(cur);
				RL curt = cur.e;
				if (r==0) {
					// first edge
					this.Rn(cur,TE(d));
				}  else {
					// The angle between consecutive pieces is Yia.Y of the difference of the p()
					// values; for example, r=1 reads s[0] and s[1].
					int lastA = Yia.u(s[r-1]).p();
					int curA = Yia.u(s[r]).p();
					this.Rn(cur,Yia.Y(lastA-curA).p());
				}
				if (r!=s.Length-1) {
					// sourceS is read backwards, so it must be at least as long as s. With length
					// 3, r=1 reads sourceS[0] and sourceS[1].
					int nextA = Yia.u(sourceS[sourceS.Length-r-2]).p();
					int curS = Yia.u(sourceS[sourceS.Length-r-1]).p();
					this.Rn(curReverse,Yia.Y(nextA-curS).p());
					// Each RL between two pieces is set to state 2 and passed to graph.WC.
					TT(curt);
					graph.WC(curt);
				} else {
					//last Edge
					this.Rn(curReverse,TE(source));
				}
				// A '+' leaves the piece's shape unwritten.
				if (s[r]!='+') {
					this.Ra(cur,s[r]);
				}
				if (sourceS[sourceS.Length-r-1]!='+') {
					this.Ra(curReverse,sourceS[sourceS.Length-r-1]);
				}
				r++;
			}
		}
		public virtual void vB() {
			Graph g = p();
			YOq graph = (YOq)o();
			// At each state-2 RL, joins its first two Yh into one new Yh from jx when
			// yu(n1).d().Wx(yu(n2)) holds. The joined shape is first's shape followed by
			// RO.t(Ta(n2), 1).
			for (RR edgesIt = g.fu(); edgesIt.h; edgesIt.G()) {
				RL e = edgesIt.d;
				// processed node ?
				if (!Th(e)) {continue;}
				Rq nodesIt = e.yI();
				// first incident edge
				Yh n1 = nodesIt.S;
				nodesIt.G();
				// second incident edge
				Yh n2 = nodesIt.S;
				if (!yu(n1).d().Wx(yu(n2))) {continue;}
				// join edges
				Yh first = graph.u(n1);
				Yh second = graph.u(n2);
				string shape = Ta(first);
				shape = shape + RO.t(Ta(n2),1);
				double source = TE(first);
				double target = TE(second);
				// Both tests are read before jx changes the graph. If either old side bordered
				// graph.s(), the matching side of the new Yh is made that face.
				bool sourceMay = ((YRM)graph).Y(n1)==graph.s();
				bool targetMay = ((YRM)graph).Y(first)==graph.s();
				Yh n = graph.jx(e);
				Yh n0 = graph.u(n);
				// jx may return its Yh in either direction, and the branch picks which side
				// receives the shape and which angle goes where.
				if (n.R==first.R && n.e==n2.e) {
					this.Ra(n,shape);
					TO(n);
					this.Rn(n,source);
					this.Rn(n0,target);
					if (targetMay) {
						graph.d(((YRM)graph).Y(n));
					}
					if (sourceMay) {
						graph.d(((YRM)graph).Y(n0));
					}
					// For an RW, the new Yh takes the outer end points of the old pair, and its
					// bends are reset to Rj.Q.
					if (g is RW) {
						RW layoutGraph = (RW)g;
						layoutGraph.l(n,layoutGraph.lY(first));
						layoutGraph.w(n,layoutGraph.lk(n2));
						layoutGraph.G(n,Rj.Q);
					}
				} else if (n.R==second.R && n.e==n1.e) {
					this.Ra(n0,shape);
					TO(n0);
					this.Rn(n,target);
					this.Rn(n0,source);
					if (sourceMay) {
						graph.d(((YRM)graph).Y(n));
					}
					if (targetMay) {
						graph.d(((YRM)graph).Y(n0));
					}
					if (g is RW) {
						RW layoutGraph = (RW)g;
						layoutGraph.l(n,layoutGraph.lY(second));
						layoutGraph.w(n,layoutGraph.lk(n1));
						layoutGraph.G(n,Rj.Q);
					}
				} else {
					throw new Exception("Error in remove 180 degree bends");
				}
			}
			graph.A();
		}
		public virtual void vP() {
			// Same join as vB but for an RW only. The bends are first's bends, then the RL's
			// position, then n2's bends, so the removed RL becomes a bend point.
			RW graph = (RW)p();
			YOq graphView = (YOq)o();
			for (RR edgesIt = graph.fu(); edgesIt.h; edgesIt.G()) {
				RL e = edgesIt.d;
				// processed node ?
				if (!Th(e)) {continue;}
				Rq nodesIt = e.yI();
				// first incident edge
				Yh n1 = nodesIt.S;
				nodesIt.G();
				// second incident edge
				Yh n2 = nodesIt.S;
				Yh first = graphView.u(n1);
				Yh second = graphView.u(n2);
				Yb firstPosition = graph.lY(first);
				Yb secondPosition = graph.lk(n2);
				Yb position = graph.Y(e);
				Yf l = graph.lP(first);
				l.Add(position);
				l.tF(graph.lP(n2));
				Yh n = graphView.jx(e);
				Yh m = graphView.u(n);
				if (n.R==first.R && n.e==n2.e) {
					graph.l(n,firstPosition);
					graph.w(n,secondPosition);
					graph.G(n,l);
					Lp.T(graph,m,n);
				} else if (n.R==second.R && n.e==n1.e) {
					graph.l(m,firstPosition);
					graph.w(m,secondPosition);
					graph.G(m,l);
					Lp.T(graph,n,m);
				} else {
					throw new Exception("Error in remove bend");
				}
			}
			graphView.A();
		}
		public virtual void vQ() {
			for (RR edgesIt = p().fu(); edgesIt.h; edgesIt.G()) {
				RL e = edgesIt.d;
				Rf.l(string.Concat(new object[]{"node: ", e, " index: ", e.U}));
				string outstr = string.Empty;
				Rq nodeIt = e.yI();
				// Steps with yU exactly nodeIt.l times. For a state-2 neighbour, it also prints
				// that neighbour's other Yh, not the reverse of node.
				for (int i = 0; i < nodeIt.l; i++) {
					Yh node = nodeIt.S;
					outstr+=Ta(node);
					RL opposite = node.H(e);
					if (Th(opposite)) {
						Rq oppositeIt = opposite.yI();
						if (oppositeIt.S==TT(node)) {
							oppositeIt.yU();
						}
						outstr+=Ta(oppositeIt.S);
					}
					outstr+=" , ";
					nodeIt.yU();
				}
				Rf.l("\t"+outstr);
			}
		}
		public virtual void vc() {
			for (Rq cyclesIt = p().fp(); cyclesIt.h; cyclesIt.G()) {
				Yh cycleStart = cyclesIt.S;
				// Every Yh from fp() must carry a shape of exactly one character.
				if ((Ta(cycleStart)==null)) {throw new Exception("Null shape !");}
				if (Ta(cycleStart).Length!=1) {throw new Exception("non-simple shape !");}
			}
		}
		/// debug method, checks angle sums for a kandinsky drawing
		public virtual void vT() {
			vc();
			YfY fIt = A();
			while(fIt.h) {
				YfR curFace = fIt.hd();
				int angleSum =  0, degreeSum =  0;
				for (Rq nodeIt = curFace.Q();  nodeIt.h; nodeIt.G()) {
					angleSum += TE(nodeIt.S);
					degreeSum++;
				}
				if (y()==curFace) {
					// With n Yh on a face, the angles must sum to 2n+4 on the outer face and to
					// 2n-4 on an inner face. For example, an inner face with 4 Yh needs a sum of
					// 4.
					if (angleSum!=2*degreeSum+4) {
						throw new Exception(string.Concat(new Object[]{("Outer Face ( "),(curFace), (" ) has wrong angle sum ("), (angleSum), (" != "), (2 * degreeSum + 4), (" ) !")}));
					}
				} else if (angleSum!=2*degreeSum-4) {
					throw new Exception(string.Concat(new Object[]{("Inner Face ( "),(curFace), (" ) has wrong angle sum ("), (angleSum), (" != "), (2 * degreeSum - 4), (" ) !")}));
				}
				fIt.G();
			}
		}
		public virtual void vl() {
			if (!c()) {
				throw new Exception("Graph is not planar !");
			}
		}
		protected virtual bool Tj(Yh d) {
			// Reads the angle of kM applied to the reverse of d: 1 gives true, 3 gives false, and
			// anything else throws.
			Yh t = planarInfo.kM(planarInfo.u(d));
			switch (TE(t)) {
				case 1:
					return true;
				case 3:
					return false;
			}
			throw new Exception(("Undefined Angle: "+TE(t)));
		}
		protected virtual bool TG(Yh d) {
			// True only when d starts at a state-0 RL, both d.e and t.e are in state 2, d's angle
			// is 0, Tj(t) holds and Tj(d) does not.
			Yh t = planarInfo.fG(d);
			if (TO(d.R)) {
				if (Th(d.e)) {
					if (Th(t.e)) {
						if (TE(d)==0) {
							if (Tj(t)) {
								return !(Tj(d));
							}
						}
					}
				}
			}
			return false;
		}
		public virtual bool[] vF() {
			// Indexed by Yh.p. In the first pass, at each state-0 RL, a Yh that leads to a state-2
			// RL is fixed when the corner before it (kM) or its own angle is 0. The neighbour must
			// then not lead to state 2, or Tj must agree on both sides: true for the corner
			// before, false for the corner after.
			bool[] fixedEdges = new bool[p().j];
			for (RR edgesIt = p().fu(); edgesIt.h; edgesIt.G()) {
				RL fe = edgesIt.d;
				if (!TO(fe)) {continue;}
				for (Rq cycleIt = fe.yI(); cycleIt.h; cycleIt.G()) {
					Yh currentNode = cycleIt.S;
					if (!Th(currentNode.e)) {continue;}
					Yh corner1, corner2;
					corner1 = planarInfo.kM(currentNode);
					corner2 = planarInfo.fG(currentNode);
					if (TE(corner1)==0) {
						if (Th(corner1.e)) {
							if (Tj(corner1) && Tj(currentNode)) {
								fixedEdges[currentNode.p] = true;
							}
						} else {
							fixedEdges[currentNode.p] = true;
						}
					}
					if (TE(currentNode)==0) {
						if (Th(corner2.e)) {
							if (!Tj(corner2) && !Tj(currentNode)) {
								fixedEdges[currentNode.p] = true;
							}
						} else {
							fixedEdges[currentNode.p] = true;
						}
					}
				}
			}
			for (YfY faces = planarInfo.Q(); faces.h; faces.G()) {
				YfR f = faces.hd();
				Yh last = null;
				Rq cyclesIt = f.Q();
				// Finds the first Yh where the scan stops, so the second walk starts just after it
				// and ends on it, covering the face once. If no stop is found, C() resets the
				// cycle and last is the final Yh.
				while (cyclesIt.h) {
					last = cyclesIt.S;
					if (TO(last.R)) {
						if (!TG(last)) {break;}
					} else if (!TO(last.e)) {
						break;
					}
					cyclesIt.G();
				}
				if (!cyclesIt.h) {
					cyclesIt.C();
				} else {
					cyclesIt.yU();
				}
				while (cyclesIt.S!=last) {
					Yh cycle = cyclesIt.S;
					Yh next = planarInfo.fG(cycle);
					// For each TG corner, fixes cycle when the Yh reached by reverse, kM, reverse
					// from next is already fixed; otherwise it fixes next.
					if (TG(cycle)) {
						Yh opposite = planarInfo.u(planarInfo.kM(planarInfo.u(next)));
						if (fixedEdges[opposite.p]) {
							fixedEdges[cycle.p] = true;
						} else {
							fixedEdges[next.p] = true;
						}
					}
					cyclesIt.yU();
				}
			}
			return fixedEdges;
		}
		public virtual void vX() {
			// Throws when, at an RL with a positive angle, one bucket of Yh grouped by yu().A()
			// holds more than one unfixed Yh. It also throws when a state-2 RL has more than one
			// fixed Yh in yK().
			bool[] fixedEdges = vF();
			Rt[] fList = new Rt[4];
			for (int listController =  0; listController<4; listController++) {
				fList[listController] = new Rt();
			}
			for (RR edgesIt = p().fu(); edgesIt.h; edgesIt.G()) {
				RL edge = edgesIt.d;
				for (int listController =  0; listController<4; listController++) {
					fList[listController].Clear();
				}
				Rq cyclesIt = edge.yI();
				Yh cycle = null;
				// With no edge of positive angle at the node, cycle stays null and the node is
				// skipped.
				while(cyclesIt.h) {
					if (TE(cyclesIt.S)>0) {
						cycle = cyclesIt.S;
						break;
					}
					cyclesIt.G();
				}
				if (cycle == null) {continue;}
				Yh endnode = cycle;
				// Walks kM around the RL until it returns to cycle, so each Yh is bucketed once;
				// A() must lie in 0..3.
				do {
					endnode = planarInfo.kM(endnode);
					fList[yu(endnode).A()].Add(endnode);
				} while (endnode!=cycle);
				for (int listController =  0; listController<4; listController++) {
					int tests =  0;
					for (int i = 0; i < fList[listController].Count; i++) {
						Yh node = (Yh)fList[listController].f(i);
						if (fixedEdges[node.p]) {continue;}
						if (tests>0) {
							throw new Exception("More than one non Kandinsky edge !");
						}
						tests++;
					}
				}
			}
			for (RR straightEdgesIt = p().fu(); straightEdgesIt.h; straightEdgesIt.G()) {
				RL straightEdge = straightEdgesIt.d;
				if (!Th(straightEdge)) {continue;}
				int mult =  0;
				for (Rq nodesIt = straightEdge.yK(); nodesIt.h; nodesIt.G()) {
					Yh node = nodesIt.S;
					if (fixedEdges[node.p]) {
						mult++;
					}
				}
				if (mult>1) {
					throw new Exception("Bend: "+straightEdge+" is assigned to two zero-degree angles !");
				}
			}
		}
		public virtual void vS() {
			// Returns the Yh map, and the RL map if one was taken, to the graph; it also releases
			// the YRM only when ownsPlanarInfo is set.
			p().kX(edgeInfo);
			if (extendedInfo==null) {
				p().kv(nodeInfo);
			}
			if (ownsPlanarInfo) {
				planarInfo.Rf();
			}
		}

		protected virtual Yin.FYO Th(Yh d) {
			// Creates the FYO through PL() on first access and stores it, so every read also
			// allocates for an unseen Yh.
			Yin.FYO tag = (Yin.FYO)edgeInfo.j(d);
			if (tag!=null) return tag;
			tag = PL();
			edgeInfo.j(d,tag);
			return tag;
		}
		/// factory method
		protected virtual FYO PL() {return new FYO(this);}

		/// Accessor
		public virtual int q() {
			// Counts shape characters beyond the first over all Yh and halves the total, since
			// each side is counted. For example, 3-character shapes on both sides give (2+2)/2 =
			// 2.
			int returnValue =  0;
			for (Rq cyclesIt = p().fp(); cyclesIt.h; cyclesIt.G()) {
				Yh cycleStart = cyclesIt.S;
				returnValue+=Ta(cycleStart).Length-1;
			}
			return returnValue/2;
		}
		/// Accessor
		public virtual String u() {
			StringBuilder returnValue = new StringBuilder();
			for (RR eit = p().fu(); eit.h; eit.G()) {
				for (Rq node = eit.d.yI(); node.h; node.G()) {
					Yh current = node.S;
					returnValue.Append(current + ": " + Ta(current) + "\n");
				}
			}
			return returnValue.ToString();
		}
		/// Accessor
		public virtual String n() {
			StringBuilder returnValue = new StringBuilder();
			for (Rq node = p().fp(); node.h; node.G()) {
				Yh current = node.S;
				returnValue.Append(current + ": " + TE(current) + "\n");
			}
			return returnValue.ToString();
		}
		protected virtual Yin.FYG TC(RL d) {
			Yin.FYG returnValue = (Yin.FYG)nodeInfo.j(d);
			if (returnValue==null) {
				returnValue = vI();
				nodeInfo.j(d,returnValue);
			}
			return returnValue;
		}
		/// factory method
		protected virtual FYG vI() {return new FYG();}

		private static double Epsilon = 0.001; 
		/// <summary>
		/// angle starts at 0 and shape at null until written; number starts at Int32.MinValue,
		/// which Tn(Yh) reads as unset, and weight starts at 1.0.
		/// </summary>
		public class FYO : YOq.FeF {
			private int angle;
			/// Accessor
			public virtual int d() {return angle;}
			/// Setter
			public virtual void b(int f) {angle = f;}
			private int number = Int32.MinValue;
			private string shape;
			internal int s;
			internal int D;
			/// Accessor
			public virtual string b() {return shape;}
			/// Setter
			public virtual void a(string f) {shape = f;}
			/// Accessor
			public virtual int e() {return number;}
			/// Setter
			public virtual void a(int f) {number = f;}
			private double weight = 1.0;
			/// Accessor
			public virtual double c() {return weight;}
			/// Setter
			public virtual void a(double f) {weight = f;}
			readonly Yin owner;
			internal FYO(Yin g) {
				owner = g;
			}
		}
	}
}
