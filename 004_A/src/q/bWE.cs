/*
 * Ranks yq items by distance to a stored bG, so a sort puts nearer ones first. a(...) replaces the
 * bG, so one comparer can serve several sorts.
 */
namespace q {
    using System;
    using System.Collections;
    internal sealed class bWE : System.Collections.IComparer {
        private bG rect;
        public bWE(bG rect) {
            this.rect = rect;
        } //end of constructor EdgeInComparer
        [System.Runtime.CompilerServices.SpecialName]
        public void a(bG rect) {
            this.rect = rect;
        } //end of method setCoordsInRect
        public int Compare(object first, object second) {
            yq left = (yq) first;
            yq right = (yq) second;
            // A null first argument ranks first, even when both are null.
            if (left == null) {
                return -1;
            } else if (right == null) {
                return 1;
            }
            // When aa() holds, the distance uses s() against rect.S; otherwise it uses r() against
            // rect.C. For the left item with aa(), the distance is the absolute difference: for
            // example, s()=7 and S=4 give 3.
            double leftDistance;
            if (left.aa()) {
                leftDistance = Math.Abs(left.s() - rect.S);
            } else {
                leftDistance = bbW.p(left.r() - rect.C, 329, 329);
            }
            double rightDistance;
            if (right.aa()) {
                rightDistance = bbW.p(right.s() - rect.S, 624, 624);
            } else {
                rightDistance = bbW.p(right.r() - rect.C, 208, 208);
            }
            if (leftDistance < rightDistance) {
                return -1;
            } else if (leftDistance > rightDistance) {
                return 1;
            } else {
                return 0;
            }
        } //end of method compare
    }
}
