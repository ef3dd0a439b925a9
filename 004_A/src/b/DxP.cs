/*
 * Orders VN halves by their distance from a movable DV reference, with nulls first. Halves where
 * aa() holds are measured on s() against bd, and the others on r() against r.
 */
using System.Collections;

namespace B
{
	internal sealed class DxP : System.Collections.IComparer {
		public DxP(DV halfOnLeft) {
			reference = halfOnLeft;
		}

		/// <summary>
		/// The order depends on the reference, so lists sorted before this call may no longer be in
		/// order.
		/// </summary>
		public void a(DV value) {
			reference = value;
		}

		public int Compare(object a, object b) {
			VN halfOnLeft = (VN)a;
			VN halfOnRight = (VN)b;
			
			if(halfOnLeft == null) {
				if(halfOnRight == null) { return 0; }
				return -1;
			} 
			if(halfOnRight == null) { return 1; }

			double leftDist, rightDist;
			if( halfOnLeft.aa() ) {
				leftDist = Ux.Ch.Ci.s(halfOnLeft.s() - reference.bd, '%', 119);
			} else {
				leftDist = Ux.Ch.Ci.s(halfOnLeft.r() - reference.r, 'ú', 168);
			}
				
			if( halfOnRight.aa() ) {
				rightDist = Ux.Ch.Ci.s(halfOnRight.s() - reference.bd, '\u0093', 193);
			} else {
				rightDist = Ux.Ch.Ci.s(halfOnRight.r() - reference.r, '¾', 236);
			}
			if(rightDist > leftDist) { return -1; }
			if(leftDist > rightDist) { return 1; }
			return 0;
		}
		
		private DV reference;
	}
}
