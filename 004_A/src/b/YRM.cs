namespace b {
	using System;
	using System.Text;
	using zaldaNia.jalsaTro.Algorithms;
	/// <summary>
	/// Keeps the faces of a planar embedded graph together with the
	/// additional data per edge and provides methods to work with the faces.
	/// </summary>
	internal partial class YRM {
		protected zaldaNia.jalsaTro.Algorithms.Graph bqm; // the graph to handle
		protected YfR bqn; // the outer face !
		Yz P;   // holds the info for all edges
		readonly YOV bqo;

		///	<summary>
		/// Constructor...
		///	</summary>
		public YRM(zaldaNia.jalsaTro.Algorithms.Graph graph) {
			bqo = new FSc(this);
			bqm = graph;
			P = graph.fx();
			U = new Yf();
		}

		/// <summary>
		/// Returns the graph that is handled by this faceset.
		/// </summary>
		///	<returns>the graph that is handled by this faceset.</returns>
		public virtual zaldaNia.jalsaTro.Algorithms.Graph k() {
			return bqm;
		}
		/// <summary>
		/// Inserts an edge between the end points of the given edge,
		/// pairs both edges and marks the new one.
		/// </summary>
		///	<param name="edge">the edge to pair</param>
		public virtual Yh H(Yh edge) {
			// The new edge runs from the end of the given edge back to its start, so it is the
			// reverse of the given edge.
			Yh partner = bqm.o(edge.e, edge.R);
			u(edge, partner);
			// Only the new edge is marked, so Rf later removes it and keeps the given one.
			fi(partner).p(true);
			return partner;
		}
		/// <summary>
		/// Pairs the two given edges.
		/// </summary>
		public virtual void u(Yh first, Yh second) {
			fi(first).a(second);
			fi(second).a(first);
		}

		public virtual Yh u(Yh edge) {
			return fi(edge).A();
		}
		/// <summary>
		/// Returns an enumerator for all faces.
		/// </summary>
		///	<returns>an enumerator for all faces.</returns>
		public virtual YfY Q() {
			return new YOp(U);
		}
		/// <summary>
		/// Returns an outer face.
		/// </summary>
		///	<returns>return an outer face.</returns>
		public virtual YfR s() {
			return bqn;
		}
		/// <summary>
		/// Sets the outer face.
		/// </summary>
		/// <param name="outerFace">a face that will serve as a new outer face.</param>
		public virtual void d(YfR outerFace) {
			bqn = outerFace;
		}
		/// <summary>
		/// Returns the number of faces.
		/// </summary>
		///	<returns>the number of faces.</returns>
		public virtual int Y() {
			return U.C;
		}

		public virtual YfR Y(Yh edge) {
			return fi(edge).xx();
		}

		public virtual void sa(Yh edge, YfR face) {
			fi(edge).a(face);
		}
		///	<summary>
		/// Computes all Faces from a planar embedded graph with outer face !
		///	</summary>
		public virtual void A() {
			YOM traverser = new YOM(this);
			traverser.t();
			traverser.Rf();
		}

		public virtual void e() {
			a(bqo);
		}

		/// <summary>
		/// Each edge is walked around one face through successor until the start edge comes back.
		/// If an edge that was already visited turns up before the start edge does, the embedding
		/// is not planar and this throws.
		/// </summary>
		public virtual YfR bE(Yh edge, YOV successor, bool[] visited) {
			YfR face = new YfR();
			Yh start = edge;
			bool open = true;
			while (open) {
				face.WL(edge);
				fi(edge).a(face);
				// visited is indexed by edge.p, so it must hold at least as many entries as the
				// graph has edges.
				visited[edge.p] = true;
				Yh next = successor.kk(edge);
				if (visited[next.p]) {
					if (next != start) {
						throw new Exception("Graph is not Planar !");
					}
					open = false;
				}
				edge = next;
			}
			U.Add(face);
			return face;
		}

		public virtual Yfq lW() {
			return new YOa();
		}

		public virtual void a(Yfq state) {
			((YOa)state).p();
		}

		/// <summary>
		/// The next edge around a face is found from the paired edge, so every edge must be paired
		/// before faces are built.
		/// </summary>
		protected virtual Yh ff(Yh edge) {
			return this.kM(u(edge));
		}
		/// <summary>
		/// Removes all marked edges and releases the edge infos.
		/// </summary>
		public virtual void Rf() {
			// Marked edges are removed while the edge list is walked, and then the edge map is
			// released. After this call, all per-edge data is gone.
			Rq edges = bqm.fp();
			while (edges.h) {
				Yh edge = edges.S;
				if (fD(edge)) {
					bqm.e(edge);
				}
				edges.G();
			}
			bqm.kX(P);
		}
		/// <summary>
		/// Returns whether the outer face is one of the faces.
		/// </summary>
		///	<returns>whether the outer face is one of the faces</returns>
		public virtual bool j() {
			// The outer face counts only if it is one of the stored faces, so a face that was set
			// but never built gives false.
			if (s() == null) {
				return false;
			}
			YfR outer = s();
			bool found = false;
			YfY faces = Q();
			while (faces.h) {
				YfR face = faces.hd();
				if (outer == face) {
					found = true;
				}
				faces.G();
			}
			return found;
		}

		public override string ToString() {
			StringBuilder text = new StringBuilder();
			text.Append("Facelist:\n");
			YfY faces = Q();
			while (faces.h) {
				YfR face = faces.hd();
				text.Append("Face :");
				if (face == bqn) {
					text.Append("  --> Outer-Face <---");
				}
				text.Append("\n");
				text.Append(face);
				text.Append("\n");
				faces.G();
			}
			return text.ToString();
		}
		/// <summary>
		/// Sets edgeInfo(e) to true.
		/// </summary>
		///	<param name="edge">is an edge !</param>
		public virtual void fH(Yh edge) {
			this.sa(edge, true);
		}

		public virtual void sa(Yh edge, bool marked) {
			fi(edge).p(marked);
		}

		public virtual bool fD(Yh edge) {
			return fi(edge).xP();
		}
		/// <summary>
		/// Shows the out edges of all nodes in a circular way !
		/// </summary>
		public virtual void ll() {
			b.Rf.l("CIRCULAR OUTEDGE ORDER");
			RR nodes = bqm.fu();
			while (nodes.h) {
				b.Rf.l(jO.G<object, object>("Node: ", nodes.d, '\u0172', 371));
				Rq edges = nodes.d.yI();
				while (edges.h) {
					b.Rf.l(jO.G<object, object>("  edge: ", edges.S, '[', 90));
					edges.G();
				}
				nodes.G();
			}
		}
		/// <summary>
		/// Shows all edges of all faces
		/// </summary>
		public virtual void lT() {
			b.Rf.l("SHOWING FACES");
			YfY faces = Q();
			while (faces.h) {
				b.Rf.l(jO.G<object, object>("Face: ", faces.hd(), '\u03A3', 930));
				faces.G();
			}
		}
		/// <summary>
		/// An edge info is created the first time it is asked for, so reading an edge that was
		/// never set gives no partner, no mark and no face instead of null.
		/// </summary>
		protected virtual FSe fi(Yh edge) {
			FSe info = (FSe)P.j(edge);
			if (info == null) {
				info = RT();
				P.j(edge, info);
			}
			return info;
		}
		/// <summary>
		/// Creates the info of an edge.
		/// </summary>
		protected virtual FSe RT() {
			return new FSe();
		}
		public class FSe {
			Yh partner;
			bool marked;
			YfR face;
			/// <summary>
			/// Sets the paired edge.
			/// </summary>
			///	<param name="edge">edge !</param>
			internal virtual void a(Yh edge) {
				partner = edge;
			}
			/// <summary>
			/// Returns the paired edge.
			/// </summary>
			internal virtual Yh A() {
				return partner;
			}
			/// <summary>
			/// Returns whether the edge is marked.
			/// </summary>
			internal virtual bool xP() {
				return this.marked;
			}
			/// <summary>
			/// Sets the mark of the edge.
			/// </summary>
			internal virtual void p(bool value) {
				this.marked = value;
			}
			/// <summary>
			/// Returns the face of the edge.
			/// </summary>
			internal virtual YfR xx() {
				return face;
			}
			/// <summary>
			/// Sets the face of the edge.
			/// </summary>
			///	<param name="value">the face</param>
			internal virtual void a(YfR value) {
				face = value;
			}
		}
		private sealed class FSc : YOV {
			readonly YRM faces;
			public FSc(YRM outer) {
				faces = outer;
			}

			public Yh kk(Yh edge) {
				return faces.ff(edge);
			}
		}
	}
}
