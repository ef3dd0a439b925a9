/*
 * Shrinks a layout toward a fixed ellipse center so that node boxes fit the ellipse. ia collects
 * the nodes whose h9() equals 1, passes them to hider.Xl, runs ScaleIntoEllipse, then calls
 * hider.y, so the scaling happens between those two calls. ScaleIntoEllipse tests the four corners
 * of each node box with ScaleFactor, combines the results into one factor, and when that factor is
 * below 1 moves every visited node toward the center by it.
 */
namespace p {
    sealed class EllipseBoundsStage : Guy {
        private double centerX;
        private double centerY;
        private double radiusX;
        private double radiusY;

        public EllipseBoundsStage(double centerX, double centerY, double radiusX, double radiusY) {
            this.centerX = centerX;
            this.centerY = centerY;
            this.radiusX = radiusX;
            this.radiusY = radiusY;
        }

        public void ia(GuO context, Gut graphInfo) {
            WO graph = graphInfo.@do();
            ui hider = new ui(graph);
            WW fixedNodes = new WW();

            for (Wu nodes = graph.Ug(); nodes.e; nodes.V()) {
                Wc node = nodes.h;

                if (graphInfo.WK(node).h9() == 1d) {
                    fixedNodes.Add(node);
                } 
            }

            // hider.Xl receives all collected nodes in one call before scaling, and hider.y must
            // come after ScaleIntoEllipse.
            hider.Xl(fixedNodes);
            this.ScaleIntoEllipse(context, graphInfo);
            hider.y();
        }

        private void ScaleIntoEllipse(GuO context, Gut graphInfo) {
            // factor starts at 1 and is combined with each corner's result through GsV.l; a corner
            // result of 1 means that corner already lies inside the ellipse.
            double factor = 1d;
            WO graph = graphInfo.@do();

            for (Wu nodes = graph.Ug(); nodes.e; nodes.V()) {
                GQG nodeInfo = graphInfo.Wp(nodes.h);
                double halfWidth = nodeInfo.h5() * 0.5;
                double x = nodeInfo.h1();
                double halfHeight = nodeInfo.h4() * 0.5;
                double y = nodeInfo.h2();

                factor = GsV.l(factor, ScaleFactor(this.centerX, this.centerY, this.radiusX, this.radiusY, x, y, halfWidth, halfHeight), 800, 847);
                factor = GsV.l(factor, ScaleFactor(this.centerX, this.centerY, this.radiusX, this.radiusY, x, y, -halfWidth, halfHeight), 651, 740);
                factor = GsV.l(factor, ScaleFactor(this.centerX, this.centerY, this.radiusX, this.radiusY, x, y, halfWidth, -halfHeight), 747, 644);
                factor = GsV.l(factor, ScaleFactor(this.centerX, this.centerY, this.radiusX, this.radiusY, x, y, -halfWidth, -halfHeight), 987, 948);

                // The scan stops once factor is 0; the loop below then multiplies every offset by
                // 0, which puts each node it visits on the ellipse center.
                if (factor == 0d) {
                    break;
                } 
            }

            // Only a factor below 1 moves nodes, and each position slides along its line to the
            // center: with center (0, 0), factor 0.8 and a node at (100, 50), the node ends at
            // (80, 40).
            if (factor < 1d) {
                for (Wu nodes = graph.Ug(); nodes.e; nodes.V()) {
                    Gut.jvC nodeInfo = graphInfo.WK(nodes.h);
                    double x = nodeInfo.h1();
                    double y = nodeInfo.h2();
                    double scaledX = this.centerX + (x - this.centerX) * factor;
                    double scaledY = this.centerY + (y - this.centerY) * factor;
                    nodeInfo.g(scaledX);
                    nodeInfo.f(scaledY);
                }
            } 
        }

        /// <summary>
        /// Works in coordinates where the ellipse becomes the unit circle, because offsets from the
        /// center are divided by radiusX and radiusY. A corner whose squared normalized distance is
        /// at most 1 needs no scaling and yields 1.
        /// </summary>
        internal static double ScaleFactor(double centerX, double centerY, double radiusX, double radiusY, double x, double y, double offsetX, double offsetY) {
            double cornerX = x + offsetX;
            double cornerY = y + offsetY;
            double relativeX = (cornerX - centerX) / radiusX;
            double relativeY = (cornerY - centerY) / radiusY;
            double cornerDistance = relativeX * relativeX + relativeY * relativeY;

            if (cornerDistance <= 1d) {
                return 1d;
            } 

            // The corner lies outside from here on. startX and startY reduce to the normalized
            // node center, and endX and endY reduce to the normalized corner; these feed the
            // radius-1 discriminant and the hit point below.
            double nodeX = (x - centerX) / radiusX;
            double nodeY = (y - centerY) / radiusY;
            double centerDistance = bQ.v(nodeX * nodeX + nodeY * nodeY, 639, 560);
            double deltaX = relativeX - nodeX;
            double deltaY = relativeY - nodeY;
            double startX = relativeX - deltaX;
            double startY = relativeY - deltaY;
            double endX = deltaX + startX;
            double endY = deltaY + startY;
            double radius = 1d;
            double lengthSquared = startX * startX + startY * startY;
            double cross = deltaX * endY - endX * deltaY;
            double discriminant = radius * radius * lengthSquared - cross * cross;

            // A negative discriminant returns 0, and so does NaN, because NaN also fails the >=
            // test.
            if (!(discriminant >= 0d)) {
                return 0d;
            } 

            double root = bQ.v(discriminant, 1022, 945);
            double hitX = (cross * startY + startX * root) / lengthSquared;
            double hitY = (-cross * startX + startY * root) / lengthSquared;
            double offsetToHitX = hitX - relativeX;
            // With radius 1 the -1d + radius term is 0, so this value is hitY - relativeY.
            double offsetToHitY = -1d + radius + hitY - relativeY;
            double overshoot = bQ.v(offsetToHitX * offsetToHitX + offsetToHitY * offsetToHitY, 97, 46);

            // When overshoot is not smaller than centerDistance the result is 0. Otherwise the
            // result is (centerDistance - overshoot) / centerDistance; for example, 2 and 0.5 give
            // (2 - 0.5) / 2 = 0.75.
            if (!(overshoot < centerDistance)) {
                return 0d;
            } 

            return (centerDistance - overshoot) / centerDistance;
        }
    }
}
