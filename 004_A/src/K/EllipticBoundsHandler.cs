/*
 * Fits a layout into an ellipse by shrinking node positions toward the ellipse center. gn first
 * collects the nodes whose h9 value is exactly 1 and hands that set to a PD filter. It then runs
 * ScaleIntoBounds and afterwards calls the filter's G, so the scaling happens between those two
 * filter calls. ScaleIntoBounds asks ComputeScale for a factor at each of the four corners of
 * every node box and folds these into one value with cjA.V. It applies that value to all positions
 * only when it ends below 1.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace k
{
    /// <summary> Moves the nodes towards the center of an elliptic region until their corners fit inside it. </summary>
    internal sealed class EllipticBoundsHandler : cNV
    {
        private double centerX;

        private double centerY;

        private double radiusX;

        private double radiusY;

        public EllipticBoundsHandler(double centerX, double centerY, double radiusX, double radiusY)
        {
            this.centerX = centerX;
            this.centerY = centerY;
            this.radiusX = radiusX;
            this.radiusY = radiusY;
        }

        public void gn(cND context, cNk model)
        {
            Ty graph = model.@do();
            PD filter = new PD(graph);
            My fixedNodes = new My();
            Mr nodes = graph.Rs();
            while (nodes.o)
            {
                if (model.Wv(nodes.A).h9() == 1d)
                {
                    fixedNodes.Add(nodes.A);
                }
                nodes.s();
            }
            filter.vW(fixedNodes);
            ScaleIntoBounds(context, model);
            filter.G();
        }

        private void ScaleIntoBounds(cND context, cNk model)
        {
            // Starts at 1, meaning no change; when every corner lies inside the ellipse, each
            // ComputeScale call also returns 1.
            double scale = 1d;
            Ty graph = model.@do();
            Mr nodes = graph.Rs();
            while (nodes.o)
            {
                cNl nodeLayout = model.Wg(nodes.A);
                double halfWidth = nodeLayout.h5() * 0.5;
                double x = nodeLayout.h1();
                double halfHeight = nodeLayout.h4() * 0.5;
                double y = nodeLayout.h2();
                // The four calls test the corners at the node center plus or minus half the width
                // and half the height.
                scale = cjA.V(scale, ComputeScale(centerX, centerY, radiusX, radiusY, x, y, halfWidth, halfHeight), 165, 139);
                scale = cjA.V(scale, ComputeScale(centerX, centerY, radiusX, radiusY, x, y, -halfWidth, halfHeight), 676, 650);
                scale = cjA.V(scale, ComputeScale(centerX, centerY, radiusX, radiusY, x, y, halfWidth, -halfHeight), 751, 705);
                scale = cjA.V(scale, ComputeScale(centerX, centerY, radiusX, radiusY, x, y, -halfWidth, -halfHeight), 642, 684);
                // Once the running value is exactly 0, no further node is examined.
                if (scale == 0d)
                {
                    break;
                }
                nodes.s();
            }
            // Every node is moved, including those collected in gn. With center (0, 0) and scale
            // 0.5, a node at (100, 50) ends at (50, 25); a scale of 0 puts all nodes on the
            // center.
            if (scale < 1d)
            {
                Mr cursor = graph.Rs();
                while (cursor.o)
                {
                    cNk.LQi layout = model.Wv(cursor.A);
                    double oldX = layout.h1();
                    double oldY = layout.h2();
                    double newX = centerX + (oldX - centerX) * scale;
                    double newY = centerY + (oldY - centerY) * scale;
                    layout.g(newX);
                    layout.f(newY);
                    cursor.s();
                }
            }
        }

        /// <summary>
        /// Works in coordinates divided by the radii, where the ellipse becomes the unit circle.
        /// Example: center (0, 0), radii 100 and 50, and a node at (50, 0) with half sizes 10. The
        /// corner (60, 10) maps to (0.6, 0.2), whose squared distance is 0.4, so 1 is returned.
        /// </summary>
        internal static double ComputeScale(double centerX, double centerY, double radiusX, double radiusY, double x, double y, double offsetX, double offsetY)
        {
            double cornerX = x + offsetX;
            double cornerY = y + offsetY;
            double normalCornerX = (cornerX - centerX) / radiusX;
            double normalCornerY = (cornerY - centerY) / radiusY;
            double squaredCornerDistance = normalCornerX * normalCornerX + normalCornerY * normalCornerY;
            if (squaredCornerDistance <= 1d)
            {
                return 1d;
            }
            double normalX = (x - centerX) / radiusX;
            double normalY = (y - centerY) / radiusY;
            double distance = cHV.g(normalX * normalX + normalY * normalY, 'ɏ', 538);
            double deltaX = normalCornerX - normalX;
            double deltaY = normalCornerY - normalY;
            // Algebraically, baseX and baseY equal normalX and normalY, and endX and endY equal
            // the normalized corner.
            double baseX = normalCornerX - deltaX;
            double baseY = normalCornerY - deltaY;
            double endX = deltaX + baseX;
            double endY = deltaY + baseY;
            double unit = 1d;
            double baseSquared = baseX * baseX + baseY * baseY;
            double cross = deltaX * endY - endX * deltaY;
            double discriminant = unit * unit * baseSquared - cross * cross;
            // A negative discriminant gives 0, the same result as a gap at least as large as
            // distance.
            if (discriminant < 0d)
            {
                return 0d;
            }
            double root = cHV.g(discriminant, '7', 98);
            double hitX = (cross * baseY + baseX * root) / baseSquared;
            double hitY = (-cross * baseX + baseY * root) / baseSquared;
            double gapX = hitX - normalCornerX;
            // Since -1 + unit is 0, gapY is simply hitY minus the corner's normalized y.
            double gapY = -1d + unit + hitY - normalCornerY;
            double gap = cHV.g(gapX * gapX + gapY * gapY, 'Ǣ', 439);
            // The result is the share of distance left after subtracting gap; for distance 2 and
            // gap 0.5 it is 0.75.
            if (gap < distance)
                return (distance - gap) / distance;
            return 0d;
        }
    }
}
