using System;

namespace S
{
	/// <summary>
	/// A node of the planarization hierarchy.
	/// </summary>
	internal sealed partial class DPj : DPe
	{
		private DPn crh;
		private int crg;
        private int m;
        private int C;
		private eP N;
		private DPR cri;

		internal DPj (eP Graph, int Index, DPR EdgeOriginal) {
			crg = -1;
			// int.MaxValue stands for unset until the constructor assigns the index.
			m = int.MaxValue;
			C = int.MaxValue;
			N = null;
			crh = new DPn();
			H = new DX();
			T = new DX();
            M = null;

			N = Graph;
			crg = Index;
			C = Index;
			m = Index;
			cri = EdgeOriginal;
		}

		public override string ToString() {
			if (crd != null) {
				return DKD.S(this.dT(), 109, '\u000E') + ": "+crd;
			} else {
				return Convert.ToString(this.dT());
			}
		}

		internal override string dV() {
            return DKD.S(dT(), 661, '\u02F6');
		}

		internal override DPj dN() {
			return this;
		}

		/// <summary>
		/// Appends the given node to the queue of this node.
		/// </summary>
		internal DPX Vf(DPP Node) {
			return crh.Vb(Node);
		}

		internal DPX Gk(DPP Node) {
			return crh.VA(Node);
		}

		internal DPn F() {
			return crh;
		}

		internal DX L()
		{
			return H;
		}

		/// <summary>
		/// This routine splits off the edges between the given node and this node.
		/// </summary>
		internal DPR Sz(DPP Node, int dir1, int dir2) {
			DPR edge = Node.n(dir1);
			if (edge == null) {
                DqG.d<string, System.IO.TextWriter>(DLI.NXS.R(862, '\u0348'), "Error!", '\u0130', 267);
			}
			DPe node = edge.Ve(Node);
			// The fallback is the end opposite dir1, used when the neighbour has only one distinct
			// end.
			int rdir1 = node.dN(edge,dir1^1);
			DPR secondEdge = n(dir2);
			DPe secondNode = secondEdge.Ve(this);
			// Removes the neighbour's represented end edge before the split and puts it back on
			// the same side afterwards.
			DPR secondSave = secondNode.X();
			int rdir2 = secondNode.dN(secondEdge,dir2^1);
			DPR split = DXv.N(node, secondNode, rdir1, rdir2, edge.dz()+secondEdge.dz());
			if (secondSave != null) {
				if (rdir2 == 0) {
					secondNode.Gz(secondSave);
				} else {
					if (rdir2 == 1) {
						secondNode.Gq(secondSave);
					}
				}
			}
			// Node's edges are moved into this node at the dir2 end; if dir1 equals dir2 the list
			// is reversed first so the order matches.
			Node.M();
			if (dir1 == dir2) {
				Node.P();
			}
			if (dir2 == 0) {
				crd.VS(Node.D());
			} else {
				crd.VO(Node.D());
			}
			return split;
		}

		/// <summary>
		/// Registers an additional node depending on this node.
		/// </summary>
		internal void Vi(DPP Node) {
			if (A == null) {
				A = new DX();
			}
			A.Add(Node);
		}

		/// <summary>
		/// Moves the edges of all additional nodes to this node.
		/// </summary>
		internal void Y() {
			if (A != null) {
				ez cursor = A.O();
				while (cursor.L) {
					DPP node = (DPP) cursor.e();
					// Each additional node's edge list is emptied as it is appended here.
					crd.VO(node.D());
					node.M();
				}
			}
		}

		internal DX J()
		{
			return A;
		}

		internal override int dT()
		{
			return crg;
		}

		/// <summary>
		/// Changes the index and the original edge of this node.
		/// </summary>
		internal void dN(int index, DPR splitEdgeOriginal) {
			crg = index;
            m = index;
            C = index;
			cri = splitEdgeOriginal;
		}

		internal eP X()
		{
			return N;
		}

		internal DPR U()
		{
			return cri;
		}

		/// <summary>
		/// Returns the index of the node at the other end of the original edge of this node.
		/// </summary>
		internal int D() {
			if (cri == null) {
				return -1;
			}
			return cri.Ve(this).dT();
		}

        /// <summary>
        /// C only decreases here; it is kept at or below m.
        /// </summary>
        internal void Vp(int ip) {
            m = Tv.Nqr.s(m, ip, '\u036D', 779);
            C = Math.Min(m, C);
        }

        internal void Gz(int ip) {
            C = Tv.Nqr.s(C, ip, '\u01B9', 479);
        }

        internal int B() {
            return C;
        }

		internal void Vi(DPR edge) {
			H.K((object) edge);
		}

		internal DX v() {
			return T;
		}

		internal DPR P() {
			return (DPR) H.Q;
		}

		/// <summary>
		/// Registers a face that depends on this node.
		/// </summary>
		internal void Vf(DPR edge) {
			T.K((object) edge);
		}

		/// <summary>
		/// Gets the first index of all faces this <see cref="DPj"/> depends on.
		/// </summary>
		internal int sC() {
			// -1 means there are no faces and int.MaxValue means there is no last face, so minimum
			// and maximum comparisons still work.
			return this.T.E ? -1 : ((DPR) this.T.Q).J().dT();
		}

		/// <summary>
		/// Gets the index of the last face this <see cref="DPj"/> depends on.
		/// </summary>
		internal int ss() {
			return this.T.E ? 2147483647 : ((DPR) this.T.a).J().dT();
		}

		internal DPR sk() {
			if (this.T.E) {
				return null;
			} else {
				DPR face = (DPR) this.T.T();
				return face;
			}
		}

		internal DPR sF() {
			return this.T.E ? null : (DPR) this.T.Q;
		}

		internal bool Gk(int index) {
			// An index above m is always treated as covered; otherwise the first queued node
			// decides.
			if (m >= index) {
				return crh.W() != null && crh.W().VC(index);
			} else {
				return true;
			}
		}


		internal bool Vp(DPP node) {
			return crh.W() == node;
		}

		internal bool Gq(int index) {
			return crh.D() != null && crh.D().L(index);
		}

		internal bool Vf(int index) {
			return this.Gq(index) || this.sC() == index;
		}

		internal bool Vi(int index) {
			// True only if the index is neither an end index nor covered.
			return !this.Vf(index) && !this.Gk(index);
		}

		internal void Vi(Dz edge) {
			if (M == null) {
				M = new DX();
			}
			M.Add(edge);
		}

		internal DX sh() {
			return M;
		}

		internal void Vi(DX edges) {
			M = edges;
		}
	}
}
