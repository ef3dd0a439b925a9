/*
 * Keeps per-edge annotations (a shape string of direction characters, an angle, an int and a
 * double value, two extra int fields) and a per-node type code of 0, 1 or 2 on top of the
 * embedding in planarInfo, and forwards embedding queries to it. Edge records are created on first
 * access in a map taken from the graph. Node types live in a second graph map unless the embedding
 * is an AFp, which then stores them itself. Higher-level methods assign shapes face by face, split
 * edges whose shapes have several characters, merge type-2 nodes, and check the annotations for
 * consistency. YU should be called last, to pass the maps back to the graph and, when the
 * constructor built its own Acd, to call gM on it.
 */
using System;
using zaldaNia.jalsaTro.Algorithms;
using Enumerator = System.Collections.IEnumerator;
using System.Text;
namespace E
{
	
	internal partial class AhY
	{
		
		/// <summary>
		/// Embedding that every query method below forwards to.
		/// </summary>
		private Acd planarInfo;
		
		/// <summary>
		/// Same object as planarInfo when that is an AFp, otherwise null. This choice decides
		/// whether node types go through AFp or through nodeData.
		/// </summary>
		private AFp extendedInfo;
		
		private Yj edgeData;
		
		/// <summary>
		/// Assigned only when planarInfo is not an AFp. qT reads it, and gE(YG,int) and qa(YG)
		/// reach qT only in that case.
		/// </summary>
		private Yv nodeData;
		
		/// <summary>
		/// Set only by the Graph constructor, so YU calls gM only on an Acd this instance created
		/// itself.
		/// </summary>
		private bool ownsInfo = false;
		
		/// <summary>
		/// Wraps the graph in a new Acd and chains to the Acd constructor, which runs the AFp type
		/// test, before marking ownership.
		/// </summary>
		public AhY(Graph g):this(new Acd(g))
		{
			ownsInfo = true;
		}
		
		public AhY(Acd g)
		{
			planarInfo = g;
			// The runtime type test, not the declared parameter type, picks the node-type storage,
			// so an AFp passed as Acd is still used as extendedInfo.
			if (!(planarInfo is AFp))
			{
				extendedInfo = null;
				Graph graph = this.p();
				nodeData = graph.SP();
			}
			else
			{
				extendedInfo = (AFp) planarInfo;
			}
			N = new AI();
			edgeData = this.p().SU();
		}
		
		/// <summary>
		/// Casts to Acd only to pick the constructor above. The type test there stores g as
		/// extendedInfo too.
		/// </summary>
		public AhY(AFp g):this((Acd) g)
		{
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public virtual Graph p()
		{
			return planarInfo.k();
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public virtual Acd o()
		{
			return planarInfo;
		}
		
		/// <summary>
		/// This and the following one-line methods forward unchanged to planarInfo. Other methods
		/// treat qf(edge) as the reverse of edge; for example, YY compares K of an edge's shape
		/// with the shape of qf(edge).
		/// </summary>
		public virtual Az qf(Az edge)
		{
			return planarInfo.A(edge);
		}
		
		public virtual void gE(Az edge, Az pred)
		{
			planarInfo.P(edge, pred);
		}
		
		public virtual Aht K()
		{
			return planarInfo.P();
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public virtual Ahs y()
		{
			return planarInfo.s();
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public virtual void a(Ahs f)
		{
			planarInfo.d(f);
		}
		
		public virtual int U()
		{
			return planarInfo.y();
		}
		
		public virtual Ahs P(Az edge)
		{
			return planarInfo.W(edge);
		}
		
		public virtual void A()
		{
			planarInfo.U();
		}
		
		public virtual void F()
		{
			planarInfo.I();
		}
		
		public virtual Ahp B()
		{
			return planarInfo.W();
		}
		
		public virtual void a(Ahp l)
		{
			planarInfo.a(l);
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public virtual bool c()
		{
			return planarInfo.p();
		}
		
		public virtual void qS(Az edge)
		{
			planarInfo.y(edge);
		}
		
		public virtual bool V(Az edge)
		{
			return planarInfo.z(edge);
		}
		
		/// <summary>
		/// Writes the node type to the same place qa(YG) reads it from: AFp.RE when extendedInfo
		/// exists, otherwise an SVH record that qT creates on first use.
		/// </summary>
		protected virtual void gE(YG n, int f)
		{
			if (extendedInfo == null)
			{
				qT(n).P(f);
			}
			else
			{
				extendedInfo.RE(n, f);
			}
		}
		
		protected virtual int qa(YG n)
		{
			if (extendedInfo == null)
			{
				// A node stored locally that was never written reads as 0, because SVH.type starts
				// at the int default.
				int tmp = qT(n).y();
				return tmp;
			}
			else
			{
				int tmp_0 = extendedInfo.d(n);
				return tmp_0;
			}
		}
		
		/// <summary>
		/// Copies node types out of an AFp embedding: xY gives 0, xO gives 1, xN gives 2. The tests
		/// run in that order, so a node that passes several ends up with the last matching type.
		/// Does nothing for a plain Acd.
		/// </summary>
		public virtual void Q()
		{
			if (planarInfo is AFp)
			{
				AFp emb = (AFp) planarInfo;
				Yu v = this.p().SK();
				while (v.r)
				{
					YG n = v.y;
					if (emb.xY(n))
					{
						qv(n);
					}
					if (emb.xO(n))
					{
						qk(n);
					}
					if (emb.xN(n))
					{
						qf(n);
					}
					v.v();
				}
			}
		}
		
		public virtual bool qS(YG n)
		{
			// qv, qk and qf(YG) set types 0, 1 and 2. qp, qS and qq test for them, and qx is true
			// for type 1 or 2.
			return qa(n) == 1;
		}
		
		public virtual void qk(YG n)
		{
			gE(n, 1);
		}
		
		public virtual bool qp(YG n)
		{
			return qa(n) == 0;
		}
		
		public virtual void qv(YG n)
		{
			gE(n, 0);
		}
		
		/// <summary>
		/// Counts the nodes whose type is 1.
		/// </summary>
		public virtual int I()
		{
			int i = 0;
			Yu n = p().SK();
			while (n.r)
			{
				if (qS(n.y))
				{
					i++;
				}
				n.v();
			}
			return i;
		}
		
		public virtual void qf(YG n)
		{
			gE(n, 2);
		}
		
		public virtual bool qq(YG n)
		{
			return qa(n) == 2;
		}
		
		public virtual bool qx(YG n)
		{
			return qq(n) || qS(n);
		}
		
		public virtual void gC(Az edge, int f)
		{
			// Every edge accessor here goes through qq(edge), so reading a value creates an empty
			// record for an edge that had none.
			qq(edge).b(f);
		}
		
		public virtual void gC(Az edge, double f)
		{
			// The value handed to AoQ.J and jA.sU is f plus Epsilon (0.001), not f itself.
			qq(edge).b(jA.sU(AoQ.J(f + Epsilon, 11, 46)));
		}
		
		public virtual int qk(Az edge)
		{
			// An edge whose angle was never set reads as 0, the int default of SVq.angle.
			return qq(edge).d();
		}
		
		public virtual string qO(Az edge)
		{
			return qq(edge).b();
		}
		
		public virtual void gE(Az edge, string label)
		{
			qq(edge).a(label);
		}
		
		public virtual void gE(Az edge, char label)
		{
			// Wraps the single character into a one-character string so it is stored like any
			// other shape.
			char[] chars = new char[1];
			chars[0] = label;
			qq(edge).a(new string(chars));
		}
		
		public virtual void gE(Az edge, AhQ direction)
		{
			qq(edge).a(AnQ.M<object>(direction, 158, 176));
		}
		
		/// <summary>
		/// Keeps the reverse edge in step with this one. A null shape is copied as null; otherwise
		/// the reverse gets K(label).
		/// </summary>
		public virtual void qp(Az edge)
		{
			Az reverse = qf(edge);
			string label = qO(edge);
			if (label == null)
			{
				gE(reverse, (string) null);
			}
			else
			{
				gE(reverse, K(label));
			}
		}
		
		/// <summary>
		/// Builds the result from the last character back to the first, passing each through AhQ.D,
		/// then d(), then appending it. For characters c1 c2 c3 the output is d(c3) d(c2) d(c1). YY
		/// requires K of every edge's shape to equal the shape of its reverse.
		/// </summary>
		public static string K(string label)
		{
			StringBuilder sb = new StringBuilder();
			int i = dL.y<string>(label, '¤', 187) - 1;
			while (i >= 0)
			{
				AhQ d = AhQ.D(AMn.p<string>(label, i, 'ʮ', 'ˬ'));
				d = d.d();
				uh.w<StringBuilder, string>(sb, AnQ.M<object>(d, 845, 867), 'ͣ', 815);
				i--;
			}
			return sb.ToString();
		}
		
		/// <summary>
		/// Assigns a shape to every edge, face by face, starting from face P(qf(f)). Each face
		/// needs an entry edge in pred before it is processed. The first entry is seeded here, and
		/// each later one is written while a neighbouring face is walked. Directions come from the
		/// previous edge's last character, rotated by d() and by qH with the edge's angle. Labels
		/// from nm add a turn for each '&lt;' (h()) and each '&gt;' (c()).
		/// </summary>
		public virtual void V(Yj nm, Az f, AhQ dir)
		{
			// Both arrays are indexed by the face numbers that the first loop stores through
			// nl.fw. Those numbers run from 0 to U()-1.
			bool[] faceVisited = new bool[U()];
			Az[] pred = new Az[U()];
			Ahp nl = B();
			int k = 0;
			Aht node = this.K();
			while (node.r)
			{
				Ahs nt = node.hd();
				nl.fw(nt, k);
				pred[k] = null;
				faceVisited[k] = false;
				k++;
				node.v();
			}
			Aht cursor = this.K();
			Az startEdge = qf(f);
			Ahs startFace = P(startEdge);
			gE(qf(startEdge), AnQ.M<object>(dir, 372, 346));
			pred[nl.C(startFace)] = startEdge;
			int processed = 0;
			Ahs face = startFace;
			// Stops once U() faces are processed. Each face is counted once, because it is marked
			// visited right after its walk.
			while (processed < U())
			{
				// Moves the face cursor, wrapping back to K() at the end, until it finds a face
				// that is not yet visited and already has an entry edge.
				while (faceVisited[nl.C(face)] || pred[nl.C(face)] == null)
				{
					cursor.v();
					if (!cursor.r)
					{
						cursor = this.K();
					}
					face = cursor.hd();
				}
				Az predEdge = pred[nl.C(face)];
				AhQ curDir = AhQ.D(AMn.p<string>(qO(qf(predEdge)), 0, '͋', '̉'));
				curDir = curDir.d();
				Yo tagIter = face.F();
				// Places the iterator on predEdge so the do-loop starts with the edge after it and
				// ends after handling predEdge itself.
				while (tagIter.l != predEdge)
				{
					tagIter.v();
				}
				Az lastEdge = predEdge;
				Az nextEdge;
				do
				{
					tagIter.Mk();
					nextEdge = tagIter.l;
					AhQ rotDir = curDir;
					rotDir = rotDir.d();
					rotDir = rotDir.qH(qk(nextEdge));
					string label = (string) nm.E(nextEdge);
					string str = null;
					// When dL.y on the label gives 0 or less, the shape is just rotDir's string.
					// Otherwise each label character adds one more direction, turned first by '<'
					// or '>'.
					if (dL.y<string>(label, 'φ', 985) <= 0)
					{
						str = AnQ.M<object>(rotDir, 798, 816);
					}
					else
					{
						StringBuilder output = new StringBuilder(AnQ.M<object>(rotDir, 950, 920));
						for (int i2 = 0; i2 < label.Length; i2++)
						{
							if (label[i2] == '<')
							{
								rotDir = rotDir.h();
							}
							if (AMn.p<string>(label, i2, 'ß', '\u009D') == '>')
							{
								rotDir = rotDir.c();
							}
							uh.w<StringBuilder, string>(output, AnQ.M<object>(rotDir, 592, 638), 'ϳ', 959);
						}
						str = AnQ.M<object>(output, 779, 805);
					}
					gE(nextEdge, str);
					pred[nl.C(P(qf(nextEdge)))] = qf(nextEdge);
					// The next edge in the walk starts from the last direction character of this
					// shape.
					curDir = AhQ.D(AMn.p<string>(str, dL.y<string>(str, '\u0019', 6) - 1, 'ʂ', 'ˀ'));
				}
				while (nextEdge != lastEdge);
				faceVisited[nl.C(face)] = true;
				processed++;
			}
			// Stores the face numbering built above back into the embedding.
			a(nl);
		}
		
		public virtual int [] qi(YG node)
		{
			// Indexed by W() of each edge's first shape character, so W() must stay within 0..3 or
			// the increment throws IndexOutOfRangeException.
			int[] rotCount = new int[4];
			Yo tagIter = node.OO();
			while (tagIter.r)
			{
				Az edge = tagIter.l;
				AhQ dir = AhQ.D(AMn.p<string>(qO(edge), 0, 'ƞ', 'ǜ'));
				rotCount[dir.W()]++;
				tagIter.v();
			}
			return rotCount;
		}
		
		/// <summary>
		/// For each direction, counts the edges at the node in three slots. Slot 1 is used when
		/// edge.N is type 0 or 1, slot 0 when the reverse edge's angle is 1, and slot 2 when that
		/// angle is 3. Any other edge is reported to Yt.m and not counted.
		/// </summary>
		public virtual int [][] qO(YG node)
		{
			int[][] buffer = new int[4][];
			buffer[0] = new int[3];
			buffer[1] = new int[3];
			buffer[2] = new int[3];
			buffer[3] = new int[3];
			Yo iter = node.OO();
			while (iter.r)
			{
				Az edge = iter.l;
				AhQ dir = AhQ.D(AMn.p<string>(qO(edge), 0, '\u0081', 'Ã'));
				if (qp(edge.N) || qS(edge.N))
				{
					buffer[dir.W()][1]++;
				}
				else if (qk(qf(edge)) == 1)
				{
					buffer[dir.W()][0]++;
				}
				else if (qk(qf(edge)) == 3)
				{
					buffer[dir.W()][2]++;
				}
				else
				{
					Yt.m(BE.i<object, object>("Cannot classify edge : ", edge, 715, 731));
				}
				iter.v();
			}
			return buffer;
		}
		
		public virtual int D(Az edge)
		{
			// Both D and B read only the first character of the shape, so the rest of a
			// multi-character shape is ignored.
			AhQ cint = AhQ.D(AMn.p<string>(qO(edge), 0, 'Ə', 'Ǎ'));
			return cint.W();
		}
		
		public virtual AhQ B(Az edge)
		{
			return AhQ.D(AMn.p<string>(qO(edge), 0, 'ǚ', 'Ƙ'));
		}
		
		public virtual int qx(Az edge)
		{
			AhY.SVq d = qq(edge);
			return d.e();
		}
		
		/// <summary>
		/// SVq.intNumber starts at int.MinValue, so this returns false until gE(Az,int) stores
		/// another value. Storing int.MinValue itself also reads as unset.
		/// </summary>
		public virtual bool qi(Az edge)
		{
			AhY.SVq d = qq(edge);
			bool b = !(d.e() == -2147483648);
			return b;
		}
		
		public virtual void gE(Az edge, int number)
		{
			AhY.SVq d = qq(edge);
			d.a(number);
		}
		
		public virtual double qT(Az edge)
		{
			AhY.SVq d = qq(edge);
			return d.c();
		}
		
		public virtual void gE(Az edge, double number)
		{
			AhY.SVq d = qq(edge);
			d.a(number);
		}
		
		public virtual void K(Az edge, int f)
		{
			qq(edge).D = f;
		}
		
		public virtual void F(Az edge, int f)
		{
			qq(edge).E = f;
		}
		
		public virtual int X(Az edge)
		{
			return qq(edge).D;
		}
		
		public virtual int I(Az edge)
		{
			return qq(edge).E;
		}
		
		public virtual void a(AhG c)
		{
			N.Add(c);
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public virtual Av i()
		{
			return N.g();
		}
		
		public virtual YW X(Az edge, int hh)
		{
			// Throws InvalidCastException unless planarInfo is an AFp.
			AFp e = (AFp) o();
			// Only shapes for which dL.y gives exactly 1 can be split here. Anything else throws
			// before the embedding is changed.
			if (dL.y<string>(qO(edge), 'Ƀ', 604) != 1)
			{
				throw new System.Exception(AuA.U<string, string>("Shape not simple: ", qO(edge), 922, 1006));
			}
			AhQ cd = this.B(edge);
			AhQ cq = cd.d();
			int s = this.qk(edge);
			int t = this.qk(this.qf(edge));
			// Splits edge through e.RE into a chain of parts. Every part gets the edge's direction
			// and its reverse the opposite direction cd.d().
			YW segment = e.RE(edge, hh);
			Yo segIter = segment.s();
			while (segIter.r)
			{
				Az part = segIter.l;
				gE(part, cd);
				gE(this.qf(part), cq);
				// Only the ends at the original nodes keep their old angles: s at edge.m and t at
				// edge.N. Every new interior end gets 2, so a new node collects 2 + 2 = 4, the
				// node sum YY demands. For three parts, only the first part and the last reverse
				// keep old values.
				if (part.N == edge.N)
				{
					gC(this.qf(part), t);
				}
				else
				{
					gC(this.qf(part), 2);
				}
				if (part.m == edge.m)
				{
					gC(part, s);
				}
				else
				{
					gC(part, 2);
				}
				// Every node created by the split gets type 0.
				if (part.N != edge.N)
				{
					qv(part.N);
				}
				segIter.v();
			}
			return segment;
		}
		
		public virtual void G(Az edge)
		{
			// Edges for which planarInfo.z is true are rejected.
			if (planarInfo.z(edge))
			{
				throw new System.ArgumentException(QI.b<object, object, object>("Edge: ", edge, " is inserted !", 662, 747));
			}
			string s = qO(edge);
			// A shape that gives 1 from dL.y needs no splitting.
			if (dL.y<string>(s, 'Ĕ', 267) == 1)
			{
				return;
			}
			Az source = qf(edge);
			string shape1 = qO(source);
			AFp emb = (AFp) o();
			YW segment = emb.RE(edge, dL.y<string>(s, 'Ų', 365) - 1);
			int i = 0;
			Yo iter = segment.s();
			while (iter.r)
			{
				Az edge1 = iter.l;
				Az source1 = qf(edge1);
				YG e = edge1.N;
				// The first part keeps the original angle. Later parts get AhQ.U of the
				// direction-index difference between shape characters i-1 and i.
				if (i == 0)
				{
					gC(edge1, qk(edge));
				}
				else
				{
					int index1 = AhQ.D(AMn.p<string>(s, i - 1, 'Ī', 'Ũ')).W();
					int index2 = AhQ.D(AMn.p<string>(s, i, 'ǁ', 'ƃ')).W();
					gC(edge1, AhQ.U(index1 - index2).W());
				}
				// Every part but the last takes its reverse angle from shape1, counted from the
				// end, and its end node is marked type 2 by qf(YG) and passed to emb.xT. The last
				// part's reverse copies the angle of source.
				if (i != dL.y<string>(s, '̿', 800) - 1)
				{
					int index1_1 = AhQ.D(shape1[shape1.Length - i - 2]).W();
					int index2_1 = AhQ.D(shape1[shape1.Length - i - 1]).W();
					gC(source1, AhQ.U(index1_1 - index2_1).W());
					qf(e);
					emb.xT(e);
				}
				else
				{
					gC(source1, qk(source));
				}
				// A '+' character is not stored, so that part keeps whatever shape it already had.
				if (AMn.p<string>(s, i, 'ă', 'Ł') != '+')
				{
					gE(edge1, AMn.p<string>(s, i, 'Č', 'Ŏ'));
				}
				if (AMn.p<string>(shape1, dL.y<string>(shape1, 'ɏ', 592) - i - 1, '̎', '͌') != '+')
				{
					gE(source1, AMn.p<string>(shape1, dL.y<string>(shape1, 'Ź', 358) - i - 1, 'œ', 'đ'));
				}
				i++;
				iter.v();
			}
		}
		
		/// <summary>
		/// For each type-2 node whose two edges pass B(inEdge).d().qH(B(outEdge)), moves the
		/// combined shape and both outer angles onto the edge returned by e.xH(n). Which of bend or
		/// bend_extend gets the shape depends on its orientation. Outer-face references held by the
		/// removed edges are moved through e.d. Ends with U on the embedding, as A() does.
		/// </summary>
		public virtual void V()
		{
			Graph graph = this.p();
			AFp e = (AFp) o();
			Yu iter = graph.SK();
			while (iter.r)
			{
				YG n = iter.y;
				if (qq(n))
				{
					Yo tagIter = n.OO();
					Az inEdge = tagIter.l;
					tagIter.v();
					Az outEdge = tagIter.l;
					if (B(inEdge).d().qH(B(outEdge)))
					{
						Az inEdge_extend = e.A(inEdge);
						Az outEdge_extend = e.A(outEdge);
						string inshape = qO(inEdge_extend);
						inshape = AuA.U<string, string>(inshape, jA.t(qO(outEdge), 1), 48, 68);
						// inangle and outangle are doubles, so the gC calls below use the double
						// overload, which adds Epsilon.
						double inangle = qk(inEdge_extend);
						double outangle = qk(outEdge_extend);
						bool firstHandle = e.W(inEdge) == e.s();
						bool secondHandle = e.W(inEdge_extend) == e.s();
						Az bend = e.xH(n);
						Az bend_extend = e.A(bend);
						if (bend.m == inEdge_extend.m && bend.N == outEdge.N)
						{
							gE(bend, inshape);
							qp(bend);
							gC(bend, inangle);
							gC(bend_extend, outangle);
							if (secondHandle)
							{
								e.d(e.W(bend));
							}
							if (firstHandle)
							{
								e.d(e.W(bend_extend));
							}
							if (graph is hY)
							{
								hY g = (hY) graph;
								g.K(bend, g.cE(inEdge_extend));
								g.o(bend, g.cO(outEdge));
								g.Y(bend, jF.g);
							}
						}
						else if (bend.m == outEdge_extend.m && bend.N == inEdge.N)
						{
							gE(bend_extend, inshape);
							qp(bend_extend);
							gC(bend, outangle);
							gC(bend_extend, inangle);
							if (firstHandle)
							{
								e.d(e.W(bend));
							}
							if (secondHandle)
							{
								e.d(e.W(bend_extend));
							}
							if (graph is hY)
							{
								hY g = (hY) graph;
								g.K(bend, g.cE(outEdge_extend));
								g.o(bend, g.cO(inEdge));
								g.Y(bend, jF.g);
							}
						}
						else
						{
							// Thrown when the edge from e.xH(n) runs between neither pair of outer
							// endpoints.
							throw new System.Exception("Error in remove 180 degree bends");
						}
					}
				}
				iter.v();
			}
			((Acd) e).U();
		}
		
		public virtual void YO()
		{
			// Throws InvalidCastException unless the graph is an hY and the embedding is an AFp.
			hY g = (hY) p();
			AFp e = (AFp) o();
			Yu iter = g.SK();
			while (iter.r)
			{
				YG n = iter.y;
				if (qq(n))
				{
					Yo tagIter = n.OO();
					Az inEdge = tagIter.l;
					tagIter.v();
					Az outEdge = tagIter.l;
					Az inEdge_extend = e.A(inEdge);
					Az outEdge_extend = e.A(outEdge);
					Ah inshape = g.cE(inEdge_extend);
					Ah outshape = g.cO(outEdge);
					Ah bendshape = g.h(n);
					// The merged edge's point list is inEdge_extend's points, then the node's h(n)
					// value, then outEdge's points, in that order.
					AI linepoints = g.D(inEdge_extend);
					linepoints.Add(bendshape);
					linepoints.L(g.D(outEdge));
					Az bend = e.xH(n);
					Az bend_extend = e.A(bend);
					if (bend.m == inEdge_extend.m && bend.N == outEdge.N)
					{
						g.K(bend, inshape);
						g.o(bend, outshape);
						g.Y(bend, linepoints);
						Fz.l(g, bend_extend, bend);
					}
					else if (bend.m == outEdge_extend.m && bend.N == inEdge.N)
					{
						g.K(bend_extend, inshape);
						g.o(bend_extend, outshape);
						g.Y(bend_extend, linepoints);
						Fz.l(g, bend, bend_extend);
					}
					else
					{
						throw new System.Exception("Error in remove bend");
					}
				}
				iter.v();
			}
			((Acd) e).U();
		}
		
		/// <summary>
		/// Runs five checks in order and throws at the first failure. Every edge must have a
		/// non-null shape that does not give 0 from dL.y and an angle in 0..4. Reverse shapes must
		/// match through K. Angles around each node must sum to 4. Angles must agree with direction
		/// turns. The outer face must be set and must be one of K()'s faces.
		/// </summary>
		public virtual void YY()
		{
			Yt.F(this, "Check if all necessary data is set..");
			Yo quadIter = p().SS();
			while (quadIter.r)
			{
				Az outfaceShape = quadIter.l;
				if (qO(outfaceShape) == null)
				{
					throw new System.Exception("Null shape !");
				}
				if (dL.y<string>(qO(outfaceShape), 'ƪ', 437) == 0)
				{
					throw new System.Exception("Empty shape !");
				}
				if (qk(outfaceShape) < 0 || qk(outfaceShape) > 4)
				{
					throw new System.Exception("Angle out of bounds !");
				}
				quadIter.v();
			}
			
			Yt.C(this, 0, "Check if reverse directions are compatible..");
			Yo reverseIter = p().SS();
			while (reverseIter.r)
			{
				Az edge = reverseIter.l;
				string shape = qO(edge);
				string reversed = K(shape);
				// The reversed shape is compared with the shape of the reverse edge.
				if (!Acp.SAq.a<string, string>(reversed, qO(qf(edge)), 'Ǚ', 431))
				{
					throw new System.Exception(QI.b<object, object, object>("Shapes are not compatible for ", edge, " !", 822, 843));
				}
				reverseIter.v();
			}
			
			Yt.C(this, 0, "Check if sum of angles around a node is four..");
			Yu niter = p().SK();
			while (niter.r)
			{
				YG n = niter.y;
				int angles = 0;
				if (n.E == 0)
				{
					// A node whose E is 0 is counted as 4 before its edges are added, so it
					// passes.
					angles = 4;
				}
				Yo iedgeiter = n.OO();
				while (iedgeiter.r)
				{
					angles += qk(iedgeiter.l);
					iedgeiter.v();
				}
				if (angles != 4)
				{
					throw new System.Exception(AnA.g(new object[]{"Node [", n, "] has anglesum != 4 (", angles, ") !"}, 431, 473));
				}
				niter.v();
			}
			
			Yt.C(this, 0, "Check if angles are compatible with shape..");
			Yu nodeiter = p().SK();
			while (nodeiter.r)
			{
				YG node = nodeiter.y;
				Yo edgeiter = node.OO();
				while (edgeiter.r)
				{
					Az inedge = edgeiter.l;
					Az outedge = planarInfo.pb(inedge);
					int source = D(inedge);
					int target = D(outedge);
					int inangle = qk(outedge);
					// C# % keeps the sign of the dividend, so negatives are shifted up. For
					// example, source 3 and target 0 give -3, which becomes 1 and must equal
					// inangle % 4.
					int turn = (target - source) % 4;
					if (turn < 0)
					{
						turn += 4;
					}
					if (turn != inangle % 4)
					{
						throw new System.Exception(AnA.g(new object[]{"Angle <-> shape inconsistency ( ", inedge, "[", qO(inedge), "],  ", outedge, "[", qO(outedge), "], angle field ", inangle, ", shape: ", turn, " ) !"}, 127, 9));
					}
					edgeiter.v();
				}
				nodeiter.v();
			}
			
			Yt.C(this, 0, "Check if outer face is set correctly..");
			if (y() == null)
			{
				throw new System.Exception("No outer face defined !");
			}
			Ahs outerface = y();
			bool outfacefound = false;
			Aht ifaceiter = this.K();
			while (ifaceiter.r)
			{
				Ahs face = ifaceiter.hd();
				if (outerface == face)
				{
					outfacefound = true;
				}
				ifaceiter.v();
			}
			if (!outfacefound)
			{
				throw new System.Exception(BE.i<object, object>("Non existing face set to outer face : ", outerface, 94, 78));
			}
		}
		
		/// <summary>
		/// Requires every edge shape to be non-null and to give exactly 1 from dL.y, the same
		/// condition X enforces.
		/// </summary>
		public virtual void YK()
		{
			Yo iter = p().SS();
			while (iter.r)
			{
				Az edge = iter.l;
				if (qO(edge) == null)
				{
					throw new System.Exception("Null shape !");
				}
				if (dL.y<string>(qO(edge), 'H', 87) != 1)
				{
					throw new System.Exception("non-simple shape !");
				}
				iter.v();
			}
		}
		
		/// <summary>
		/// Counting angles in quarter turns, as the node sum of 4 implies, an inner face needs 2v-4
		/// and the outer face 2v+4. For a square inner face with four angles of 1: 4 = 2*4-4.
		/// </summary>
		public virtual void Yg()
		{
			YK();
			Aht node = this.K();
			while (node.r)
			{
				Ahs face = node.hd();
				int angles = 0;
				int vertices = 0;
				Yo edgeiter = face.F();
				while (edgeiter.r)
				{
					angles += qk(edgeiter.l);
					vertices++;
					edgeiter.v();
				}
				if (y() == face)
				{
					if (angles != 2 * vertices + 4)
					{
						throw new System.Exception(AnA.g(new object[]{"Outer Face ( ", face, " ) has wrong angle sum (", angles, " != ", 2 * vertices + 4, " ) !"}, 767, 649));
					}
				}
				else if (angles != 2 * vertices - 4)
				{
					throw new System.Exception(AnA.g(new object[]{"Inner Face ( ", face, " ) has wrong angle sum (", angles, " != ", 2 * vertices - 4, " ) !"}, 683, 733));
				}
				node.v();
			}
		}
		
		public virtual void YL()
		{
			if (!c())
			{
				throw new System.Exception("Graph is not planar !");
			}
		}
		
		/// <summary>
		/// Reads the angle at the next edge after the reverse of e1. Only 1 and 3 are defined. Any
		/// other value throws, so callers must reach it only where that angle is 1 or 3.
		/// </summary>
		protected virtual bool qa(Az e1)
		{
			Az e2 = planarInfo.pb(planarInfo.A(e1));
			int angle = qk(e2);
			if (angle == 1)
			{
				return true;
			}
			if (angle == 3)
			{
				return false;
			}
			throw new System.Exception(BE.i<object, object>("Undefined Angle: ", (object) angle, 696, 680));
		}
		
		/// <summary>
		/// True only when e starts at a type-0 node, both e.N and planarInfo.D(e).N are type 2, e
		/// has angle 0, qa(eneg) holds and qa(e) does not. The cheap type tests run first.
		/// </summary>
		protected virtual bool qv(Az e)
		{
			Az eneg = planarInfo.D(e);
			if (!qp(e.m))
			{
				return false;
			}
			if (!qq(e.N))
			{
				return false;
			}
			if (!qq(eneg.N))
			{
				return false;
			}
			if (qk(e) != 0)
			{
				return false;
			}
			if (!qa(eneg))
			{
				return false;
			}
			return !qa(e);
		}
		
		/// <summary>
		/// Returns flags indexed by each edge's K, sized p().t. The first pass marks edges from
		/// type-0 nodes into type-2 nodes where a zero angle sits on either side and the qa
		/// conditions allow it. The second pass walks each face. For an edge where qv holds, it
		/// marks the backward edge unless the opposite edge is already marked, and marks the edge
		/// itself otherwise.
		/// </summary>
		public virtual bool[] Yw()
		{
			bool[] marked = new bool[p().t];
			Yu niter = p().SK();
			while (niter.r)
			{
				YG n = niter.y;
				if (qp(n))
				{
					Yo iedgeiter = n.OO();
					while (iedgeiter.r)
					{
						Az iedge = iedgeiter.l;
						if (qq(iedge.N))
						{
							Az next = planarInfo.pb(iedge);
							Az reverse = planarInfo.D(iedge);
							if (qk(next) == 0)
							{
								if (qq(next.N))
								{
									if (qa(next) && qa(iedge))
									{
										marked[iedge.K] = true;
									}
								}
								else
								{
									marked[iedge.K] = true;
								}
							}
							if (qk(iedge) == 0)
							{
								if (qq(reverse.N))
								{
									if (!qa(reverse) && !qa(iedge))
									{
										marked[iedge.K] = true;
									}
								}
								else
								{
									marked[iedge.K] = true;
								}
							}
						}
						iedgeiter.v();
					}
				}
				niter.v();
			}
			
			Aht faceIter = planarInfo.P();
			while (faceIter.r)
			{
				Ahs face = faceIter.hd();
				Az start = null;
				Yo quaditer = face.F();
				while (quaditer.r)
				{
					start = quaditer.l;
					// At a type-0 source the edge is skipped when qv holds; otherwise it is
					// skipped when its target is type 0. The first edge not skipped becomes the
					// start.
					bool skip = qp(start.m) ? qv(start) : qp(start.N);
					if (!skip)
					{
						break;
					}
					quaditer.v();
				}
				// If every edge was skipped, the iterator is handed to x(). Otherwise one Mk step
				// starts the walk just after start, which ends on reaching start again.
				if (!quaditer.r)
				{
					quaditer.x();
				}
				else
				{
					quaditer.Mk();
				}
				while (quaditer.l != start)
				{
					Az edge = quaditer.l;
					Az backward = planarInfo.D(edge);
					if (qv(edge))
					{
						Az opposite = planarInfo.A(planarInfo.pb(planarInfo.A(backward)));
						if (!marked[opposite.K])
						{
							marked[backward.K] = true;
						}
						else
						{
							marked[edge.K] = true;
						}
					}
					quaditer.Mk();
				}
				faceIter.v();
			}
			return marked;
		}
		
		/// <summary>
		/// Uses the flags from Yw. At each node, edges are grouped by B(edge).s() into four lists,
		/// starting after the first edge with a positive angle, and each list may hold at most one
		/// unmarked edge. A type-2 node may have at most one marked edge among its OW edges.
		/// </summary>
		public virtual void YE()
		{
			bool[] marked = Yw();
			jQ[] rotList = new jQ[4];
			for (int i = 0; i < 4; i++)
			{
				rotList[i] = new jQ();
			}
			Yu niter = p().SK();
			while (niter.r)
			{
				YG n = niter.y;
				for (int k = 0; k < 4; k++)
				{
					rotList[k].Clear();
				}
				Yo iter = n.OO();
				Az firstEdge = null;
				while (iter.r)
				{
					if (qk(iter.l) > 0)
					{
						firstEdge = iter.l;
						break;
					}
					iter.v();
				}
				// Nodes with no edge of positive angle are skipped, since the rotation walk needs
				// a starting edge.
				if (firstEdge == null)
				{
					niter.v();
					continue;
				}
				Az edge = firstEdge;
				do
				{
					edge = planarInfo.pb(edge);
					rotList[B(edge).s()].Add(edge);
				}
				while (edge != firstEdge);
				for (int m = 0; m < 4; m++)
				{
					int unmarkedCount = 0;
					for (int t = 0; t < rotList[m].Count; t++)
					{
						Az listed = (Az) rotList[m].S(t);
						if (!marked[listed.K])
						{
							if (unmarkedCount > 0)
							{
								throw new System.Exception("More than one non Kandinsky edge !");
							}
							unmarkedCount++;
						}
					}
				}
				niter.v();
			}
			
			Yu bendIter = p().SK();
			while (bendIter.r)
			{
				YG bendNode = bendIter.y;
				if (qq(bendNode))
				{
					int zeroCount = 0;
					Yo quadIter = bendNode.OW();
					while (quadIter.r)
					{
						Az quadEdge = quadIter.l;
						if (marked[quadEdge.K])
						{
							zeroCount++;
						}
						quadIter.v();
					}
					if (zeroCount > 1)
					{
						throw new System.Exception(QI.b<object, object, object>("Bend: ", bendNode, " is assigned to two zero-degree angles !", 821, 840));
					}
				}
				bendIter.v();
			}
		}
		
		/// <summary>
		/// Passes edgeData back through Sw, and nodeData through SF only when it was taken. Calls
		/// gM only on an Acd this instance created.
		/// </summary>
		public virtual void YU()
		{
			p().Sw(edgeData);
			if (extendedInfo == null)
			{
				p().SF(nodeData);
			}
			if (ownsInfo)
			{
				planarInfo.gM();
			}
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public virtual int q()
		{
			int seed = 0;
			Yo iter = p().SS();
			while (iter.r)
			{
				Az f = iter.l;
				seed += dL.y<string>(qO(f), 'ǰ', 495) - 1;
				iter.v();
			}
			// Adds dL.y(shape) - 1 for every edge and halves the sum with integer division, so a
			// total of 7 gives 3.
			return seed / 2;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public virtual string u()
		{
			// Text dump with one line per edge, grouped by node through OO, each line showing the
			// edge and its shape. n() below dumps angles instead.
			StringBuilder sb = new StringBuilder();
			Yu iter = p().SK();
			while (iter.r)
			{
				Yo tagIter = iter.y.OO();
				while (tagIter.r)
				{
					Az edge = tagIter.l;
					uh.w<StringBuilder, string>(sb, AnA.g(new object[]{edge, ": ", qO(edge), "\n"}, 546, 596), 'ɭ', 545);
					tagIter.v();
				}
				iter.v();
			}
			return sb.ToString();
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public virtual string n()
		{
			StringBuilder sb = new StringBuilder();
			Yo iter = p().SS();
			while (iter.r)
			{
				Az edge = iter.l;
				uh.w<StringBuilder, string>(sb, AnA.g(new object[]{edge, ": ", qk(edge), "\n"}, 192, 182), 'ơ', 493);
				iter.v();
			}
			string tmp_88 = sb.ToString();
			return tmp_88;
		}
		
		/// <summary>
		/// Creates and stores the node record on first access. YA is the factory and can be
		/// overridden to supply another SVH.
		/// </summary>
		protected virtual AhY.SVH qT(YG n)
		{
			AhY.SVH d = (AhY.SVH) nodeData.E(n);
			if (d == null)
			{
				d = YA();
				nodeData.v(n, d);
			}
			return d;
		}
		
		protected virtual AhY.SVH YA()
		{
			return new AhY.SVH();
		}
		
		/// <summary>
		/// Same lazy pattern for edge records, with gH as the overridable factory.
		/// </summary>
		protected virtual AhY.SVq qq(Az edge)
		{
			AhY.SVq info = (AhY.SVq) edgeData.E(edge);
			if (info == null)
			{
				info = gH();
				edgeData.v(edge, info);
			}
			return info;
		}
		
		protected virtual AhY.SVq gH()
		{
			return new AhY.SVq(this);
		}
		
		/// <summary>
		/// Offset added to every double angle stored through gC(Az,double).
		/// </summary>
		private static double Epsilon = 0.001;
		
		/// <summary>
		/// Holds only the node type code that qT callers read and write.
		/// </summary>
		public sealed class SVH
		{
			
			private int type;
			
			internal int y()
			{
				return this.type;
			}
			
			internal void P(int f)
			{
				this.type = f;
			}
		}
		
		/// <summary>
		/// Per-edge record read through qq. Angle and shape start as 0 and null, intNumber starts
		/// at int.MinValue (the unset marker qi tests), and doubleNumber starts at 1.0.
		/// </summary>
		public class SVq:AFp.SnU
		{
			[System.Runtime.CompilerServices.SpecialName]
			public virtual int d()
			{
				return angle;
			}
			[System.Runtime.CompilerServices.SpecialName]
			public virtual void b(int f)
			{
				angle = f;
			}
			[System.Runtime.CompilerServices.SpecialName]
			public virtual string b()
			{
				return shape;
			}
			[System.Runtime.CompilerServices.SpecialName]
			public virtual void a(string f)
			{
				shape = f;
			}
			[System.Runtime.CompilerServices.SpecialName]
			public virtual int e()
			{
				return intNumber;
			}
			[System.Runtime.CompilerServices.SpecialName]
			public virtual void a(int f)
			{
				intNumber = f;
			}
			[System.Runtime.CompilerServices.SpecialName]
			public virtual double c()
			{
				return doubleNumber;
			}
			[System.Runtime.CompilerServices.SpecialName]
			public virtual void a(double f)
			{
				doubleNumber = f;
			}
			private int intNumber = - 2147483648;
			private double doubleNumber = 1.0;
			internal SVq(AhY enclosingInstance)
			{
				owner = enclosingInstance;
			}
			private int angle;
			private string shape;
			internal int D;
			internal int E;
			private readonly AhY owner;
		}
	}
}
