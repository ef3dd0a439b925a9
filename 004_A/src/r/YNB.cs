/*
 * Moves nodes toward a fixed point so that node boxes fit inside an axis-aligned ellipse given by
 * a centre and two radii. OP passes the nodes whose h9() is exactly 1.0 to hider.kn, runs
 * ScaleTowardsCenter, and then calls hider.e. ScaleTowardsCenter asks F about the four corners of
 * each node box and folds the answers into one factor. It then applies that single factor to all
 * node positions, so the layout keeps its shape.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace r {
    sealed class YNB : Yts {
        private double centerX;
        private double centerY;
        private double radiusX;
        private double radiusY;

        public YNB(double centerX, double centerY, double radiusX, double radiusY) {
            this.centerX = centerX;
            this.centerY = centerY;
            this.radiusX = radiusX;
            this.radiusY = radiusY;
        }

        public void OP(YtR context, YtP model) {
            tx graph = model.@do();
            EV hider = new EV(graph);
            tt fixedNodes = new tt();
            tE nodes = graph.xh();
            while (nodes.I) {
                tK node = nodes.J;
                if (model.dQ(node).h9() == 1.0) {
                    fixedNodes.Add(node);
                }
                nodes.X();
            }
            // hider.kn runs before ScaleTowardsCenter and hider.e runs after it, so the graph.xh()
            // walks inside ScaleTowardsCenter happen between the two calls.
            hider.kn(fixedNodes);
            ScaleTowardsCenter(context, model);
            hider.e();
        }

        private void ScaleTowardsCenter(YtR context, YtP model) {
            // The factor starts at 1.0, which leaves positions as they are. A corner inside the
            // ellipse gives 1.0 from F, and each corner's result is folded in through sq.d.
            double factor = 1.0;
            tx graph = model.@do();

            tE nodes = graph.xh();
            while (nodes.I) {
                Ytw node = model.dO(nodes.J);

                // dx and dy are half of h5() and h4(). The four calls below test the points (x±dx,
                // y±dy) around the position given by h1()/h2().
                double dx = node.h5() * 0.5;
                double x = node.h1();
                double dy = node.h4() * 0.5;
                double y = node.h2();
                factor = sq.d(factor, F(centerX, centerY, radiusX, radiusY, x, y, dx, dy), 615, 558);
                factor = sq.d(factor, F(centerX, centerY, radiusX, radiusY, x, y, -dx, dy), 255, 182);
                factor = sq.d(factor, F(centerX, centerY, radiusX, radiusY, x, y, dx, -dy), 298, 355);
                factor = sq.d(factor, F(centerX, centerY, radiusX, radiusY, x, y, -dx, -dy), 426, 483);
                // The scan stops at the first node that drives the factor to exactly 0.0.
                if (factor == 0.0) {
                    break;
                }
                nodes.X();
            }

            // Only a factor below 1.0 moves nodes, and each node moves along its line to the
            // centre. For example, centre 0, old x 10 and factor 0.5 give a new x of 5.
            if (factor < 1.0) {
                tE scaled = graph.xh();
                while (scaled.I) {
                    YtP.qfR nodeData = model.dQ(scaled.J);
                    double oldX = nodeData.h1();
                    double oldY = nodeData.h2();
                    double newX = centerX + ((oldX - centerX) * factor);
                    double newY = centerY + ((oldY - centerY) * factor);
                    nodeData.g(newX);
                    nodeData.f(newY);
                    scaled.X();
                }
            }
        }

        internal static double F(double centerX, double centerY, double radiusX, double radiusY, double x, double y, double dx, double dy) {
            double cornerX = x + dx;
            double cornerY = y + dy;
            // Dividing by the radii turns the ellipse into the unit circle. With centre (0,0),
            // radii (100,50) and corner (60,30), u and v are 0.6 each, the squared distance is
            // 0.72, and 1.0 is returned.
            double cornerU = (cornerX - centerX) / radiusX;
            double cornerV = (cornerY - centerY) / radiusY;
            double cornerDistanceSquared = (cornerU * cornerU) + (cornerV * cornerV);
            if (cornerDistanceSquared <= 1.0) {
                return 1.0;
            }
            double startU = (x - centerX) / radiusX;
            double startV = (y - centerY) / radiusY;
            double startDistance = Vf.g((startU * startU) + (startV * startV), 606, 552);
            double deltaU = cornerU - startU;
            double deltaV = cornerV - startV;
            // base works out to the start point and end to the corner, since baseU = cornerU -
            // (cornerU - startU). cross is delta × end, and a negative discriminant skips the hit
            // test.
            double baseU = cornerU - deltaU;
            double baseV = cornerV - deltaV;
            double endU = deltaU + baseU;
            double endV = deltaV + baseV;
            double radius = 1.0;
            double baseLengthSquared = (baseU * baseU) + (baseV * baseV);
            double cross = (deltaU * endV) - (endU * deltaV);
            double discriminant = ((radius * radius) * baseLengthSquared) - (cross * cross);
            if (discriminant >= 0.0) {
                double root = Vf.g(discriminant, 332, 314);
                double hitU = ((cross * baseV) + (baseU * root)) / baseLengthSquared;
                double hitV = ((-cross * baseU) + (baseV * root)) / baseLengthSquared;
                double diffU = hitU - cornerU;
                // With radius 1.0 the term -1.0 + radius cancels, so diffV equals hitV - cornerV.
                double diffV = -1.0 + radius + hitV - cornerV;
                double hitDistance = Vf.g((diffU * diffU) + (diffV * diffV), 254, 136);
                // A hit nearer than startDistance gives (startDistance - hitDistance) /
                // startDistance. Any other case falls through to 0.0.
                if (hitDistance < startDistance) {
                    return (startDistance - hitDistance) / startDistance;
                }
            }
            return 0.0;
        }
    }
}
