/*
 * Pulls the layout into an ellipse. Nodes with h9 equal to 1 are hidden first, the remaining nodes
 * are scaled uniformly toward the center until their boxes fit, and the hidden nodes are then
 * restored, so they neither limit the factor nor move.
 */
namespace S {
    internal sealed class DKq : DDD {
        private double centerX;
        private double centerY;
        private double radiusX;
        private double radiusY;
        public DKq(double centerX, double centerY, double radiusX, double radiusY) {
            this.centerX = centerX;
            this.centerY = centerY;
            this.radiusX = radiusX;
            this.radiusY = radiusY;
        }
        public void wR(DDe context, DDK layoutData) {
            KX graph = layoutData.@do();
            Kb hider = new Kb(graph);
            eK fixedNodes = new eK();
            for (eR nodes = graph.pL(); nodes.L; nodes.h()) {
                eP node = nodes.A;
                if (layoutData.Aj(node).h9() == 1d) {
                    fixedNodes.Add(node);
                }
            }
            hider.SO(fixedNodes);
            FitIntoEllipse(context, layoutData);
            hider.U();
        }
        private void FitIntoEllipse(DDe context, DDK layoutData) {
            // The factor starts at 1 and is combined through DXH.S with the value h returns for
            // each of the four box corners of every node. A value of 0 stops the scan early.
            double factor = 1;
            KX graph = layoutData.@do();
            for (eR nodes = graph.pL(); nodes.L; nodes.h()) {
                DDj nodeData = layoutData.Al(nodes.A);
                double halfWidth = nodeData.h5() * 0.5;
                double x = nodeData.h1();
                double halfHeight = nodeData.h4() * 0.5;
                double y = nodeData.h2();
                factor = DXH.S(factor, h(centerX, centerY, radiusX, radiusY, x, y, halfWidth, halfHeight), 'ǀ', 453);
                factor = DXH.S(factor, h(centerX, centerY, radiusX, radiusY, x, y, -halfWidth, halfHeight), '\u0084', 129);
                factor = DXH.S(factor, h(centerX, centerY, radiusX, radiusY, x, y, halfWidth, -halfHeight), 'Ι', 924);
                factor = DXH.S(factor, h(centerX, centerY, radiusX, radiusY, x, y, -halfWidth, -halfHeight), '¼', 185);
                if (factor == 0d) {
                    break;
                }
            }
            // Scaling moves node centers only. For example, with center (0, 0) and factor 0.8, a
            // node at (100, 50) goes to (80, 40); a factor of 1 moves nothing.
            if (factor < 1d) {
                for (eR nodes = graph.pL(); nodes.L; nodes.h()) {
                    DDK.NXz node = layoutData.Aj(nodes.A);
                    double oldX = node.h1();
                    double oldY = node.h2();
                    double newX = centerX + (oldX - centerX) * factor;
                    double newY = centerY + (oldY - centerY) * factor;
                    node.g(newX);
                    node.f(newY);
                }
            }
        }
        /// <summary>
        /// Works in coordinates divided by the radii, where the ellipse becomes the unit circle,
        /// and a corner inside it returns 1. The algebra below reduces start to the node center and
        /// end to the corner.
        /// </summary>
        internal static double h(double centerX, double centerY, double radiusX, double radiusY, double x, double y, double offsetX, double offsetY) {
            double cornerX = x + offsetX;
            double cornerY = y + offsetY;
            double cornerU = (cornerX - centerX) / radiusX;
            double cornerV = (cornerY - centerY) / radiusY;
            double cornerDistanceSquared = cornerU * cornerU + cornerV * cornerV;
            if (cornerDistanceSquared <= 1d) {
                return 1d;
            }
            double nodeU = (x - centerX) / radiusX;
            double nodeV = (y - centerY) / radiusY;
            double nodeDistance = aL.S(nodeU * nodeU + nodeV * nodeV, 482, 390);
            double deltaU = cornerU - nodeU;
            double deltaV = cornerV - nodeV;
            double startU = cornerU - deltaU;
            double startV = cornerV - deltaV;
            double endU = deltaU + startU;
            double endV = deltaV + startV;
            double radius = 1d;
            double startLengthSquared = startU * startU + startV * startV;
            double cross = deltaU * endV - endU * deltaV;
            // A negative discriminant, and also NaN because of the negated test, returns 0.
            double discriminant = radius * radius * startLengthSquared - cross * cross;
            if (!(discriminant >= 0d)) {
                return 0d;
            }
            double root = aL.S(discriminant, 175, 203);
            double hitU = (cross * startV + startU * root) / startLengthSquared;
            double hitV = (-cross * startU + startV * root) / startLengthSquared;
            double gapU = hitU - cornerU;
            double gapV = -1d + radius + hitV - cornerV;
            // gapV's extra term -1 + radius is 0 here, since radius is 1. The result is the share
            // of the node distance left after gap: node distance 2 and gap 0.5 give 0.75, and a
            // gap of at least the node distance gives 0.
            double gap = aL.S(gapU * gapU + gapV * gapV, 994, 902);
            if (gap < nodeDistance) {
                return (nodeDistance - gap) / nodeDistance;
            }
            return 0d;
        }
    }
}
