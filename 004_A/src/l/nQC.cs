/*
 * Orders two objects by the values a map, found through node1 under key y, holds for their nodes:
 * no map makes all equal, non-IComparable values sort first, and two IComparable values use
 * CompareTo.
 */
namespace l {
	public class nQC:System.Collections.IComparer,nz.AE {
		public static readonly object y="y.layout.tree.TreeLayouter.NODE_ORDER_DPKEY";
		public virtual int Compare(object a,object b) {
			DH node1=((Dp)a).A;
			DH node2=((Dp)b).A;
			DD nodeOrder=node1.d.nO(y);
			if(nodeOrder==null) {
				return 0;
			}
			object nodeOrder1=nodeOrder.l(node1);
			object nodeOrder2=nodeOrder.l(node2);
			if(!(nodeOrder1 is System.IComparable)) {
				if(nodeOrder2 is System.IComparable) {
					return -1;
				}
				return 0;
			}
			System.IComparable cnO1=(System.IComparable)nodeOrder1;
			if(!(nodeOrder2 is System.IComparable)) {
				return 1;
			}
			return cnO1.CompareTo(nodeOrder2);
		}
	}
}
