/*
 * Walks a PYE tree from a start node and calls the visitor's Q on each node. T and U differ only
 * in queuing pending children with S or K, and each WVE overload starts at J().
 */
namespace A {
	internal class RGE{
		public RGE() {
		}
		
		public static void T(XYE w, PYE n) {
			MH pendingNodes = new MH();
			
			pendingNodes.S(n);
			while (!pendingNodes.L) {
				PYE current = (PYE) pendingNodes.TU();
				w.Q(current);
				for (MV ec = current.W(); ec.M; ec.L()) {
					pendingNodes.S((PYE) ec.EU);
				}
			}
		}
		
		public static void T(XYE w, WVE r) {
			RGE.T(w, r.J());
		}
		
		public static void U(XYE w, PYE n) {
			MH pendingNodes = new MH();
			
			pendingNodes.K(n);
			while (!pendingNodes.L) {
				PYE current = (PYE) pendingNodes.TU();
				w.Q(current);
				for (MV ec = current.W(); ec.M; ec.L()) {
					pendingNodes.K((PYE) ec.EU);
				}
			}
		}
		
		public static void U(XYE w, WVE r) {
			RGE.U(w, r.J());
		}
		
		/// <summary>
		/// Recursion visits every node from W() before n itself, so n is reported after all its
		/// children.
		/// </summary>
		public static void O(XYE w, PYE n) {
			MV curChild = n.W();
			while (true) {
				if (!(curChild.M)) {
					break;
				}
				PYE child = (PYE) curChild.EU;
				O(w, child);
				curChild.L();
			}
			w.Q(n);
		}
		
		public static void O(XYE w, WVE r) {
			O(w, r.J());
		}
	}
}
