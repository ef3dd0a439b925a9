namespace A{
    /// <summary> Represents a path that connects a list of half edges one after
	/// the other and finally leads to the successor of this path.
	/// </summary>
	public class UZE:JG {
		private DBE halfEdges;

		/// <summary>
		/// This constructor leaves the list empty. At least one half edge has to be added with AK
		/// or IK before PF is called.
		/// </summary>
		public UZE():base() {
			halfEdges = new IES();
		}

		public UZE(EZE first, EZE second) : this() {
			halfEdges.M(first);
			halfEdges.M(second);
		}

		virtual public DBE DG {
			get {
				return halfEdges;
			}
            
		}

		/// <summary> Inserts the first edge in the list of represented half edges to be connected.
		/// 
		/// </summary>
		/// <param name="halfEdge">the first half edge
		/// </param>
		public virtual void AK(EZE halfEdge) {
			halfEdges.M(0, halfEdge);
		}

		/// <summary> Appends <paramref name="halfEdge"/> as the last half edge to be connected by this path.
		/// </summary>
		/// <param name="halfEdge">The connected half edge.
		/// </param>
		public virtual void IK(EZE halfEdge) {
			halfEdges.M(halfEdge);
		}
		
		/// <summary> Always succeeds.
		/// </summary>
		public override bool RF(FZE graph) {
			// Nothing is linked or routed here; the chaining happens only in PF.
			return true;
		}
		
		/// <summary> Chains the half edges one after the other, lets the last one
		/// lead to the successor of this path and routes starting at the first half edge.
		/// </summary>
		public override void PF(FZE graph) {
			for (int i = 0; i < halfEdges.Count - 1; i++) {
				HalfEdgeAt(i).AV = HalfEdgeAt(i + 1);
			}
			// The last half edge leads to whatever AV holds when PF runs, so the successor of this
			// path has to be set beforehand.
			HalfEdgeAt(halfEdges.Count - 1).AV = AV;
			HalfEdgeAt(0).PF(graph);
		}
		
		private EZE HalfEdgeAt(int index) {
			return (EZE) halfEdges.NS(index);
		}
	}
}
