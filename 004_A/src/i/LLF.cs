/*
 * Keeps a face structure over a graph. Per-edge records hold a twin, a hidden flag and a face, and
 * faces are traced by repeatedly applying a successor function to edges. Records live in a map
 * taken from the graph and are created on first access through Wg. The a method places each edge
 * into one traced face, with nG of an edge's twin as the default successor, and QF later removes
 * hidden edges from the graph.
 */
using System;
using System.Text;

namespace i {
	/// <summary>
	/// A combinatorial embedding of a graph: edges are paired with twin edges and
	/// grouped into faces by following each edge's successor.
	/// </summary>
	internal partial class LLF {
		protected zaldaNia.jalsaTro.Algorithms.Graph bse;
		protected LMv u;
		private Ng edgeData;

        private readonly LDw successor;

		public LLF(zaldaNia.jalsaTro.Algorithms.Graph graph) {
		    successor = new YCS(this);
			bse = graph;
			edgeData = graph.xk();
			A = new LF();
		}

		/// <summary>The graph defining this embedding.</summary>
        [System.Runtime.CompilerServices.SpecialName]
		public virtual zaldaNia.jalsaTro.Algorithms.Graph k() {
			return bse;
		}

		/// <summary>
		/// Adds a reverse edge through bse.U, pairs it with edge and marks the new edge hidden, so
		/// QF will later delete it.
		/// </summary>
		public virtual Lz E(Lz edge) {
			Lz twin = bse.U(edge.c,edge.e);
			J(edge,twin);
			Wg(twin).y(true);
			return twin;
		}

		public virtual void J(Lz edge,Lz twin) {
			Wg(edge).a(twin);
			Wg(twin).a(edge);
		}

		public virtual Lz U(Lz edge) {return Wg(edge).y();}

		public virtual LMT N() {return new LDD(A);}

        [System.Runtime.CompilerServices.SpecialName]
		public virtual LMv s() {return u;}

        [System.Runtime.CompilerServices.SpecialName]
		public virtual void d(LMv face) {u = face;}

		public virtual int g() {return A.B;}

		public virtual LMv y(Lz edge) {return Wg(edge).d();}

		public virtual void MW(Lz edge,LMv face) {Wg(edge).a(face);}

		public virtual void B() {
			LDF builder = new LDF(this);
			builder.C();
			builder.QF();
		}

		/// <summary>Embeds the graph.</summary>
		public virtual void y() {a(successor);}

		/// <summary>
		/// Rebuilds the face list from scratch. visited is indexed by edge.J, so every edge index
		/// must be below bse.c. An empty graph leaves the list empty and the outer face unchanged;
		/// otherwise the outer face is cleared after tracing.
		/// </summary>
		public virtual void a(LDw next) {
			A = new LF();
			if (bse.c == 0){return;}

			bool[] visited = new bool[bse.c];
			for (NL cursor = bse.xn(); cursor.D; cursor.Ph()) {
				Lz edge = cursor.Y;
				if (visited[edge.J]) {continue;}

				kG(edge,next,visited);
			}

			d(null);
		}

		/// <summary>
		/// Follows next from edge, adding each edge to the face, until it reaches a visited edge.
		/// That edge must be the first one; reaching any other means the successor cycles overlap,
		/// and the graph is rejected as non-planar. For a cycle a to b to c to a, the face is {a,
		/// b, c}.
		/// </summary>
		public virtual LMv kG(Lz edge,LDw next,bool[] visited) {
			LMv face = new LMv();
			Lz first = edge;
			bool open = true;
			while (open) {
				face.Dk(edge);
				Wg(edge).a(face);
				visited[edge.J] = true;
				Lz following = next.nO(edge);
				if (visited[following.J]) {
					if ((object)following != (object)first) {throw new Exception("Graph is not Planar !");}

					open = false;
				}

				edge = following;
			}

			A.Add(face);
			return face;
		}

		public virtual LMY w() {return new LDx();}

		public virtual void a(LMY item) {((LDx)(object)item).r();}

		protected virtual Lz z(Lz edge) {return nG(U(edge));}

		/// <summary>
		/// Deletes every hidden edge, then passes the record map back to the graph through Kh.
		/// </summary>
		public virtual void QF() {
			for (NL cursor = bse.xn(); cursor.D; cursor.Ph()) {
				Lz edge = cursor.Y;
				if (Wq(edge)){bse.d(edge);}

			}

			bse.Kh(edgeData);
		}

        [System.Runtime.CompilerServices.SpecialName]
		public virtual bool j() {
			if (s() == null) {return false;}

			LMv outer = s();
			bool found = false;
			for (LMT cursor = N(); cursor.D; cursor.Ph()) {
				LMv face = cursor.hd();
				if ((object)outer == (object)face) {found = true;}

			}

			return found;
		}

		public override string ToString() {
			StringBuilder text = new StringBuilder();
			Lav.e<System.Text.StringBuilder, string>(text,"Facelist:\n",'ʕ',641);
			for (LMT cursor = N(); cursor.D; cursor.Ph()) {
				LMv face = cursor.hd();
				text.Append("Face :");
				if ((object)face == (object)u) {Lav.e<System.Text.StringBuilder, string>(text,"  --> Outer-Face <---",'Ƒ',389);}

				Lav.e<System.Text.StringBuilder, string>(text,"\n",'ł',342);
				LLr.r<object, System.Text.StringBuilder>(text,face,894,836);
				Lav.e<System.Text.StringBuilder, string>(text,"\n",'į',315);
			}
 
			return text.ToString();
		}

		public virtual void Wd(Lz edge) {MW(edge,true);}

		public virtual void MW(Lz edge,bool hidden) {
			Wg(edge).y(hidden);
		}

		public virtual bool Wq(Lz edge) {
			return Wg(edge).N();
		}

		public virtual void z() {
			Nr.E("CIRCULAR OUTEDGE ORDER");
			for (NM nodes = bse.xm(); nodes.D; nodes.Ph()) {
				Nr.E(Leh.Q<object, object>("Node: ", nodes.O, 793, '̏'));
				for (NL edges = nodes.O.pp(); edges.D; edges.Ph()) {
					Nr.E(Leh.Q<object, object>("  edge: ", edges.Y, 679, 'ʱ'));
				}

			}

		}

		public virtual void Na() {
			Nr.E("SHOWING FACES");
			for (LMT cursor = N(); cursor.D; cursor.Ph()) {Nr.E(Leh.Q<object, object>("Face: ", cursor.hd(), 1022, 'Ϩ'));}
		}

		/// <summary>
		/// Creates records lazily through the overridable QO, so subclasses can attach their own
		/// record type.
		/// </summary>
		protected virtual YCk Wg(Lz edge) {
			YCk info = (YCk)edgeData.N((object)edge);
			if (info == null) {
				info = this.QO();
				edgeData.N((object)edge, (object)info);
			}

			return info;
		}

		protected virtual YCk QO() {return new YCk();}

		/// <summary>
		/// Per-edge record holding the twin edge, the hidden flag and the face containing the edge.
		/// </summary>
		public class YCk {
			private Lz twin;
			private bool hidden;
			private LMv face;
			internal virtual void a(Lz edge) {twin = edge;}

			internal virtual Lz y() {return twin;}

			internal virtual bool N() {return hidden;}

			internal virtual void y(bool value) {hidden = value;}

			internal virtual LMv d() {return face;}

			internal virtual void a(LMv value) {face = value;}

			public YCk() {
			}
		}

		/// <summary>
		/// Default successor that y hands to a; it delegates to the overridable z.
		/// </summary>
		private sealed class YCS: LDw {
			private readonly LLF embedding;
			public YCS(LLF parent) {embedding = parent;}

			public Lz nO(Lz edge) {return embedding.z(edge);}
		}
	}
}
