namespace A {
	internal class QGE:WVE {
		
		/// <summary>The root node of a tree of realizers.</summary>
		protected CGE bas;
		
		public QGE():base() {
		}
		
		public QGE(CGE root):base() {
			bas = root;
		}
		
		/// <summary>Returns the root node of the realizer.</summary>
		[System.Runtime.CompilerServices.SpecialName]
		public virtual PYE J() {
			return bas;
		}
		
		/// <summary>Sets the root node of the realizer.</summary>
		/// <param name="root">The root node of a tree of node realizers.</param>
		public virtual void  T(CGE root) {
			bas = root;
		}
		
		/// <summary>
		/// Delegates to the node's own U method.
		/// </summary>
		public virtual void  U(CGE node) {
			node.U();
		}
		
		/// <summary>Returns a copy of this instance.</summary>
		public virtual YGE W() {
			// The copy wraps this instance rather than duplicating its tree.
			return new YGE(this);
		}
		
		/// <summary>Returns a copy of this instance that is initialized with the given argument.</summary>
		public virtual YGE T(QVE graph) {
			YGE clone = new YGE(this);
			clone.T(graph);
			return clone;
		}

		public virtual void T(YGE realizer) {
			realizer.T();
		}
	}
}
