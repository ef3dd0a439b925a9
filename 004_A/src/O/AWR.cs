/*
 * Orders RI objects by their distance from a reference point that a(AQ) can replace, so one
 * comparer can be reused for several points. When aa() holds, the distance is the absolute gap
 * between s() and the point's H; otherwise it comes from WA.G applied to r() minus the point's v.
 */
namespace O {
	using System;

	sealed class AWR : System.Collections.IComparer {
		AQ reference;
		public AWR(AQ point) {
			this.reference = point;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void a(AQ point) {
			this.reference = point;
		}
		public int Compare(object x, object y) {
			RI first = (RI)x;
			RI second = (RI)y;
			double firstDistance;
			double secondDistance;
			// A null x sorts first and a null y sorts last; equal distances return 0.
			if (first == null) {
				return -1;
			} else if (second == null) {
				return 1;
			} else {
				if (first.aa()) {
					firstDistance = System.Math.Abs(first.s() - reference.H);
				} else {
					firstDistance = WA.G(first.r() - reference.v, 4, 9);
				}

				if (second.aa()) {
					secondDistance = System.Math.Abs(second.s() - reference.H);
				} else {
					secondDistance = WA.G(second.r() - reference.v, 599, 602);
				}

				if (firstDistance < secondDistance) {
					return -1;
				} else if (firstDistance > secondDistance) {
					return 1;
				} else {
					return 0;
				}
			}
		}
	}
}
