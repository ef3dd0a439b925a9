/*
 * Pulls nodes back into an ellipse. ww scales the y offset by radiusX / radiusY so the ellipse
 * becomes a circle of radius radiusX. It pushes only nodes beyond radiusX − margin, then scales
 * the y component back.
 */
namespace K
{
    internal sealed class oEu : okA
    {
        private double margin;

        private double radiusX;

        private double radiusY;

        private okg center;

        public oEu()
        {
            center = new okt();
        }

        public double b()
        {
            return margin;
        }

        public void b(double value)
        {
            this.margin = value;
        }

        public double c()
        {
            return radiusX;
        }

        public void c(double value)
        {
            radiusX = value;
        }

        public double a()
        {
            return radiusY;
        }

        public void a(double value)
        {
            radiusY = value;
        }

        public okg d()
        {
            return center;
        }

        public void a(okg value)
        {
            center = value;
        }

        public okg ww(okB node, okw context, okM result)
        {
            okg position = node.h0();
            double ratio = radiusY / radiusX;
            double dx = center.ex() - position.ex();
            double dy = center.ez() - position.ez();
            // Dividing by the ratio maps the ellipse onto a circle of radius radiusX; forceY is
            // multiplied back by the same ratio further down.
            dy /= ratio;
            double distance = YM.a(dx * dx + dy * dy, '\u0150', 379);
            double innerRadius = radiusX - margin;
            // A margin of zero or less, or an inner radius that is not positive, returns result
            // unchanged.
            if (margin > 0)
            {
                if (innerRadius <= 0)
                {
                    return result;
                }

                if (distance < innerRadius)
                {
                    return result;
                }
                else
                {
                    // Strength grows linearly across the margin band and points from the node
                    // toward center. For example, radiusX 100, margin 20 and distance 90 give (90
                    // − 80) / 20 = 0.5.
                    double strength = (distance - innerRadius) / margin;
                    double forceX = dx / distance * strength;
                    double forceY = dy / distance * strength;
                    forceY *= ratio;
                    result.ey(forceX);
                    result.e0(forceY);
                    result.e2(0);
                    return result;
                }
            }
            else
            {
                return result;
            }
        }
    }
}
