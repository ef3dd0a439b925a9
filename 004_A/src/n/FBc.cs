/*
 * Pulls nodes back inside an ellipse given by a center, x and y radii and a border width, using
 * the same border-band rule as the rectangle.
 */
namespace n
{
    internal sealed class FBc : FFh
    {
        private double border;
        private double radiusX;
        private double radiusY;
        private FGz center;

        public FBc()
        {
            center = new FFY();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public double b()
        {
            return border;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void b(double value)
        {
            border = value;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public double c()
        {
            return radiusX;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void c(double value)
        {
            radiusX = value;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public double a()
        {
            return radiusY;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void a(double value)
        {
            radiusY = value;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public FGz d()
        {
            return center;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void a(FGz value)
        {
            center = value;
        }

        /// <summary>
        /// The y offset is divided by radiusY / radiusX so the ellipse maps to a circle of radius
        /// radiusX, and the value FGW.dVw.J returns for dx² + dy² serves as the distance in it. No
        /// force is produced when the border or inner radius is not positive or the node lies
        /// inside the inner radius. Otherwise the push points at the center with strength (distance
        /// − inner) / border: radiusX 100 and border 20 give inner 80, and a distance of 90 gives
        /// 0.5.
        /// </summary>
        public FGz BB(FFG node, FGD context, FFF force)
        {
            FGz position = node.h0();
            double ratio = radiusY / radiusX;
            double dx = center.ex() - position.ex();
            double dy = center.ez() - position.ez();
            dy /= ratio;
            double distance = FGW.dVw.J(dx * dx + dy * dy, 214, '»');
            double innerRadius = radiusX - border;
            if (border <= 0 || innerRadius <= 0)
            {
                return force;
            }
            if (distance < innerRadius)
            {
                return force;
            }
            double strength = (distance - innerRadius) / border;
            double forceX = dx / distance * strength;
            double forceY = dy / distance * strength;
            // Scales the y component back to the ellipse's proportions; the z component is
            // cleared.
            forceY *= ratio;
            force.ey(forceX);
            force.e0(forceY);
            force.e2(0.0);
            return force;
        }
    }
}
