/*
 * Static helpers over PYE trees that step upward through Q() and compare K() values: climbing
 * until D() holds, testing whether two nodes share one Q(), and finding the pair of nodes that do.
 * The nested AGE writer and the Q overloads turn a tree into the concatenated ToString of its
 * nodes, in the order RGE.T visits them.
 */
namespace A {
	using System;
	
	internal class KGE {
		public KGE() {
		}
		
		public static PYE T(PYE node) {
			PYE root = node;
			for (; ; ) {
				if (root.D())
					break;
				else
					root = root.Q();
			}
			return root;
		}
		
		/// <summary>
		/// Returns false whenever either node satisfies D(), so such nodes never count as sharing a
		/// Q().
		/// </summary>
		public static bool U(PYE node1, PYE node2) {
			if (node1.D())
				return false;
			if (node2.D())
				return false;
			return (object) node1.Q() == (object) node2.Q();
		}
		
		public static PYE[] T(PYE node1, PYE node2) {
			if (node1.D())
				throw new System.Exception("Node is Root Node !!");
			if (node2.D())
				throw new System.Exception("Node is Root Node !!");
			while (node1.K() > node2.K())
				node1 = node1.Q();
			while (node1.K() < node2.K())
				node2 = node2.Q();
			// Once the K() values match, both nodes climb together. If the earlier stepping
			// already made them the same node, U returns true at once, and both slots hold that
			// node.
			while (!KGE.U(node1, node2)) {
				node1 = node1.Q();
				node2 = node2.Q();
			}
			PYE[] siblings = new PYE[2];
			siblings[0] = node1;
			siblings[1] = node2;
			return siblings;
		}
		
		public static PYE O(PYE node1, PYE node2) {
			PYE[] intpyeval = KGE.T(node1, node2);
			return intpyeval[0].Q();
		}
		
		public static PYE Q(PYE node1, PYE node2) {
			if (node1.D())
				throw new System.Exception("Node is Root Node !!");
			if (node2.D())
				throw new System.Exception("Node is Root Node !!");
			while (node1.K() > node2.K())
				node1 = node1.Q();
			// Landing on the same node means one input lies on the other's Q() chain; any other
			// outcome returns null.
			if ((object) node1 == (object) node2)
				return node2;
			while (node1.K() < node2.K())
				node2 = node2.Q();
			if ((object) node1 == (object) node2)
				return node1;
			return null;
		}
		
		public static PYE O(PYE node) {
			PYE child = null;
			bool found = false;
			MH toDo = new MH();
			toDo.S(node);
			while (!found) {
				child = (PYE) toDo.TU();
				if (child.J()) {
					found = true;
				}
				else {
					for (MV children = child.W(); children.M; children.L()) {
						toDo.S((PYE) children.EU);
					}
				}
			}
			return child;
		}
		
		public class AGE:XYE {
			internal System.String text = System.String.Empty;
			
			public AGE():base() {
			}
			
			/// <summary>Visits each PYE.</summary>
			/// <param name="node">The tree node that should be visited.</param>
			public virtual void  Q(PYE node) {
				text += node.ToString();
			}
			
			/// <summary>Returns the string this writer writes.</summary>
			/// <returns>The string this writer writes.</returns>
			public override System.String ToString() {
				return text;
			}
		}
		
		public static System.String Q(PYE u) {
			AGE sw = new AGE();
			RGE.T((XYE) sw, u);
			return sw.ToString();
		}
		
		public static System.String Q(WVE u) {
			return Q(u.J());
		}
	}
}
