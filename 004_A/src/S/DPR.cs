using System;

namespace S
{
	/// <summary>
	/// An edge of the planarization between two <see cref="DPe"/> nodes, representing zero or more original edges.
	/// </summary>
	internal partial class DPR
	{
		private DPe L;
		private DPe D;
		
		/// <summary>
		/// A mark that makes the edge no longer count as an unmarked represented edge.
		/// </summary>
		private bool N;
		/// <summary>
		/// Orientation sign, which starts at 1 and is flipped between 1 and -1.
		/// </summary>
		private int crf;

		/// <summary>
		/// Instantiates the structure with two nodes and their corresponding original edge.
		/// </summary>
		internal DPR( DPe NodeIn, DPe NodeOut, Dz Edge) {
			L = NodeIn;
			D = NodeOut;
			cre = new DX();
			cre.Add(Edge);
			crf = 1;
		}

		/// <summary>
		/// An edge with no original edges is a shortcut edge; the single-edge constructor always
		/// adds one original edge.
		/// </summary>
		internal DPR( DPe NodeIn, DPe NodeOut) {
			L = NodeIn;
			D = NodeOut;
			cre = null;
			crf = 1;
		}


		public override string ToString() {
			string res = this.L.dV() + "->" + this.D.dV();
			if (crf < 0) {
				res = "-" + res;
			}
			if (du()) {
				res = res + "*";
			}
			if (!P()) {
				res += " (ne)";
			}
			return res;
		}

		/// <summary>
		/// Retrieves all edges mapped to this structure.
		/// </summary>
		internal virtual DX K()
		{
			return cre;
		}

		/// <summary>
		/// True if structure does not represent any edge.
		/// </summary>
		internal virtual bool du()
		{
			return cre == null;
		}

		/// <summary>
		/// True if structure represents any edge and is not marked.
		/// </summary>
		internal virtual bool dq()
		{
			return cre != null && !N;
		}

		/// <summary>
		/// Returns the node at the other end of this edge.
		/// </summary>
		internal virtual DPe Ve(DPe Node) {
			// The first endpoint is replaced by its hierarchy node once that is requested, so
			// later calls compare against the resolved node.
			if (L.dx()) {
				L = L.dN();
			}
			if (L == Node) {
				return D;
			} else {
				if (D == Node) {
					return L;
				} else {
					throw new Exception("The edge "+this+" is not connected to the node "+Node+"!");
				}
			}
		}

		internal virtual void K(DPe Node)
		{
			L = Node;
		}

		/// <summary>
		/// Returns the first node of this edge, resolved to its hierarchy node if necessary.
		/// </summary>
		internal virtual DPe J() {
			if (L.dx()) {
				L = L.dN();
			}
			return L;
		}

		internal virtual DPe E() {
			return D;
		}

		internal virtual void n()
		{
			crf *= -1;
		}

		internal virtual int F()
		{
			return crf;
		}

		internal virtual void Ve(Dz edge)
		{
			cre.Add(edge);
		}

		internal virtual int I()
		{
			// Shortcut edges report a count of 0.
			return cre == null ? 0 : cre.c;
		}

		internal virtual Dz Y()
		{
			return (Dz) cre.a;
		}

		internal virtual void X() {
			N = true;
		}

		internal virtual bool P()
		{
			return N;
		}

		internal virtual int dz()
		{
			return 1;
		}
				
	}
}
