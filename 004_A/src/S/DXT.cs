using System;
using zaldaNia.jalsaTro.Algorithms;

namespace S
{
	internal sealed class DXT : sC, DjK
	{
		private Graph  graph;

		public void yk(DuC data) {
			graph = data.k();
			wC(graph);
			
			eH.a(0, "  Create reversed edges ...");
			// Walks every edge of the graph once from the start of the cursor and hands each to
			// the data object, which creates the reversed edges.
			eD cursor = graph.pj();
			cursor.G();
			while (true) {
				if (!cursor.L) {
					break;
				}
				Dz edge = cursor.h;
				data.Q(edge);
				cursor.C();
			}
			data.M();
			// The cursor is reset before it is read.
			cursor.G();
			data.d(data.v(cursor.h));
		}

		/// <summary>
		/// Only edges that were not handled are collected, both in the result list and in the
		/// owner's list.
		/// </summary>
		protected override void i(Dz edge, eP owner, bool handled){
			if (!(handled)) {
				L.Add(edge);
				owner.E.z(edge);
			}
		}

        public eM g() {
            return L;
        }

		/// <summary>
		/// The collected list starts empty, and no graph is bound until the first run.
		/// </summary>
		public  DXT() {
			L = new eM();
			graph = null;
		}
	}


	/// <summary>
	/// Delegates to the given handler only if the graph is not planar.
	/// </summary>
	internal sealed class DXI : DjK
	{
		/// <summary>
		/// Receives the graph only when the planarity test fails.
		/// </summary>
		internal  DjK Q;  
		/// <summary>
		/// 0 means not yet run, 1 means the graph was planar, 2 means the handler was used.
		/// </summary>
		private int state;
		private DPL planarity;

		public  DXI(DjK handler) {
			Q = null;
			if (handler == null) {
				throw new ArgumentException("You must specify a handler for non-planar graphs!");
			} else {
				Q = handler;
				planarity = new DPL();
			}
		}

		
		/// <summary>
		/// The state is set only after the test or the handler returns, so a failing handler leaves
		/// the state unchanged.
		/// </summary>
		public void yk(DuC data) {
			if (planarity.Gu(data))
				state = 1;  //original graph was planar
			else {
				Q.yk(data);
				state = 2;
			}
		}

		
        public eM g() {
            // With state 2 the result comes from the handler rather than from the planarity test.
            switch (state) {
                case 0:
                    throw new Exception("Invalid Execution Order: call 'createPlanarization' first!");
                case 1:
                    return planarity.a();
            }
            return Q.g();
        }
	}


	/// <summary>
	/// A cursor that yields the current edge of an edge cursor together with its successor.
	/// </summary>
	internal sealed class DXb : DjM
	{
		private eD  cursor;
		private bool  valid;

		/// <summary>
		/// Moves the cursor to its end first, so a cursor over an empty source starts out invalid.
		/// </summary>
		public  DXb(eD source) {
			cursor = source;
			cursor.y();
			valid = cursor.L;
		}

		/// <summary>
		/// Writes the current edge and its successor into the given array.
		/// </summary>
		public void yz(Dz[] pair) {
			if (pair == null)
				throw new ArgumentException("Parameter == null");
			if (pair.Length < 2)
				throw new ArgumentException("Parameter Array Size < 2");
			if (!valid)
				throw new Exception("Cursor is not valid");
			// Steps forward to read the successor, then steps back, so the cursor position is
			// unchanged after the call.
			pair[0] = cursor.h;
			cursor.Ob();
			pair[1] = cursor.h;
			cursor.OA();
		}

		public bool Ok {
			get {
				return valid;
			}
		}

		public void h() {
			((Df)cursor).h();
			valid = cursor.L;
		}

		public void C() {
			cursor.C();
			valid = cursor.L;
		}

		public void y() {
			cursor.y();
			valid = cursor.L;
		}

		public void G() {
			cursor.G();
			valid = cursor.L;
		}

		public object Current {
			get {
				// Allocates a new two-element array on every read, so callers may keep the
				// returned pair.
				Dz[] pair = new Dz[2];
				yz(pair);
				return pair;
			}
		}

		/// <summary>
		/// Gets the size of the underlying cursor.
		/// </summary>
		public int Size {
			get {
				return cursor.D;
			}
		}
	}


	internal sealed class DPL
	{
		internal  DXv L;
		

		public  DPL() {
			L = new DXv();
		}

		public bool Gu(Graph graph) {
			return L.Gl(graph);
		}

		public bool Gu(DuC data) {
			return L.Gj(data);
		}

		public eM a() {
			return L.h();
		}

		public bool B(DuC data) {
			return L.D(data);
		}
	}


	internal abstract class DPD
	{
		internal Graph L;  

		/// <summary>
		/// Called from the graph-binding method after the graph is stored, so overrides can already
		/// use it.
		/// </summary>
		protected abstract void dy();

		internal abstract ez Gm(eP context);
			
		internal abstract ez dG();

		internal DPD() {
		}

		/// <summary>
		/// Calls a virtual method from the constructor, so an override runs before the subclass's
		/// own constructor body.
		/// </summary>
		internal DPD(Graph graph) {
			B(graph);
		}

		internal virtual void B(Graph graph) {
			L = graph;
			dy();
		}
	}


	/// <summary>
	/// Base class for the nodes of the planarization; holds the list of adjacent edges.
	/// </summary>
	/// <seealso cref="DPj"/>
	internal abstract class DPe
	{
		/// <summary>
		/// List of adjacent edges at this node.
		/// </summary>
		internal DPK crd;

		/// <summary>
		/// The name of the node.
		/// </summary>
		internal abstract string dV();

		/// <summary>
		/// The index of the node.
		/// </summary>
		internal abstract int dT();

		/// <summary>
		/// The corresponding node in the hierarchy.
		/// </summary>
		internal abstract DPj dN();

		/// <summary>
		/// Initializes a list of adjacent edges.
		/// </summary>
		internal DPe() {
			crd = new DPK();
		}

		internal virtual string L() {
			return Kw.BL.F<object>(crd, 183, 210);
		}

		internal virtual DPK D() {
			return crd;
		}

		internal virtual DPR Gk(DPR edge) {
			return crd.VR(edge);
		}


		/// <summary>
		/// Gets the first adjacent edge.
		/// </summary>
		internal virtual DPR K() {
			return crd.HH();
		}

		/// <summary>
		/// Gets the last adjacent edge.
		/// </summary>
		internal virtual DPR n() {
			return crd.HT();
		}

		/// <summary>
		/// Gets the first adjacent edge if i is 0 and the last one otherwise.
		/// </summary>
		internal virtual DPR n(int i) {
			return i == 0 ? crd.HH() : crd.HT();
		}

		/// <summary>
		/// Retrieves the end of the edge list the given edge is at.
		/// </summary>
		/// <param name="edge">The edge searched for.</param>
		/// <param name="alternative">The returned value, if the edge list does not have two different ends.</param>
		internal virtual int dN(DPR edge, int alternative) {
			// When the list has fewer than two distinct ends, there is no end to identify, so the
			// caller's fallback is returned.
			if (!(crd.Hg())) {
				return alternative;
			} else {
				if (crd.HT() == edge) {
					return 1;
				} else {
					if (crd.HH() == edge) {
						return 0;
					} else {
						throw new Exception("Edge " + edge + " not adjacent to the node" + this + "!");
					}
				}
			}
		}

		/// <summary>
		/// Removes and returns the first edge at an end of the edge list that represents an edge.
		/// </summary>
		internal virtual DPR X() {
			// Checks the front first, so when both ends qualify the front edge is removed.
			if (crd.HH().dq()) {
				return crd.P().fO().fp();
			}
			if (crd.HT().dq()) {
				return crd.J().fO().fp();
			}
			return null;
		}

		/// <summary>
		/// Determines whether both ends of the edge list hold different edges.
		/// </summary>
		internal virtual bool P() {
			return crd.Hg();
		}

		/// <summary>
		/// Adds the specified edge at the end of this edge list.
		/// </summary>
		internal virtual DPu Gq(DPR edge) {
			return crd.VO(edge);
		}

		/// <summary>
		/// Add the specified edge to the front of this edge list.
		/// </summary>
		internal virtual DPu Gz(DPR edge) {
			return crd.VS(edge);
		}

		/// <summary>
		/// Removes the edge at the beginning (if i is 0) or the end (if i is 1) of this edge list
		/// together with its counterpart at the opposite node.
		/// </summary>
		internal virtual void K(int i) {
			// Removes this end's link, then removes the matching link from the opposite node when
			// it sits at either end there; otherwise that node keeps its copy.
			DPe node = null;
			DPR edge = null;
			switch (i){
				case 0:
					if (!crd.HH().du()) {
						throw new Exception("Couldn't find any Shortcut-Edge!");
					}
					node = crd.HH().Ve(this);
					edge = crd.P().fO().fp();
					break;
				case 1:
					if (!crd.HT().du()) {
						throw new Exception("Couldn't find any Shortcut-Edge!");
					}
					node = crd.HT().Ve(this);
					edge = crd.J().fO().fp();
					break;
				default:
					throw new Exception("Couldn't find any Shortcut-Edge!");
			}
			// Both ends are compared because the same edge may sit at either end of the opposite
			// node's list.
			if (node.K() == edge) {
				node.D().P().fO();
			} else {
				if (node.n() == edge) {
					node.D().J().fO();
				}
			}
		}

		/// <summary>
		/// Adds the edge next to the given neighbour edge.
		/// </summary>
		internal virtual void Sz(DPR edge, DPR neighbour, int dir) {
			// With two distinct ends, a neighbour at the front always gets the new edge in front
			// and dir is ignored; with one edge, dir chooses the side.
			if (crd.HH() == neighbour) {
				if (P()) {
					Gz(edge);
				} else {
					if (dir == 0) {
						Gz(edge);
					} else {
						Gq(edge);					
					}
				}
			} else {
				if (crd.HT() == neighbour) {
					Gq(edge);					
				} else {
					throw new Exception("Edge was not found!");
				}
			}
		}

		/// <summary>
		/// Removes the edge from the edge list.
		/// </summary>
		internal virtual void Vp(DPR edge) {
			// The ends are unlinked directly; only an edge in the middle needs a linear search.
			if (crd.HH() == edge) {
				crd.P().fO();
			} else {
				if (crd.HT() == edge) {
					crd.J().fO();
				} else {
					crd.Vw(edge);
				}
			}
		}

		/// <summary>
		/// To be overridden
		/// </summary>
		internal virtual bool dx() {
			return false;
		}
	}
}
