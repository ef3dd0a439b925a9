/*
 * Compares edges by a value D: for each edge, i(center) gives a node, provider maps that node to a
 * yu.vD, and its e() is cast to yu.vY to read D. The order is descending, so D of 3 against 1
 * returns -1 and the higher D sorts first.
 */
namespace q {
    using System.Collections;
    internal sealed class bWh : System.Collections.IComparer {
        private PN center;
        private Pk provider;
        public bWh(PN center, Pk provider) {
            this.center = center;
            this.provider = provider;
        } //end of constructor EdgeCrossingPerNodeComparer
        public int Compare(object first, object second) {
            PP leftEdge = (PP) first;
            PP rightEdge = (PP) second;
            PN leftNode = leftEdge.i(center);
            PN rightNode = rightEdge.i(center);
            yu.vD leftData = (yu.vD) provider.p(leftNode);
            yu.vD rightData = (yu.vD) provider.p(rightNode);
            double leftValue = ((yu.vY)leftData.e()).D;
            double rightValue = ((yu.vY)rightData.e()).D;
            if (leftValue < rightValue) {
                return 1;
            } else if (leftValue > rightValue) {
                return -1;
            } else {
                return 0;
            }
        } //end of method compare
    }
}
