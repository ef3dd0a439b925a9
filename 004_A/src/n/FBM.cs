/*
 * Keeps nodes inside a rectangle by producing a force for each node that grows as the node moves
 * into a border band along the edges. The bounds, border width and corner ratio are stored with a
 * cached center that every bounds setter recomputes. BB reads that center to decide whether a node
 * is inside the inner area, past one side or past a corner; ApplyCornerForce handles the rounded
 * corner and BB mirrors its signs. tB moves a whole layout so that the point read from layout.dk()
 * and layout.dl() lands on the rectangle's center.
 */
namespace n
{
    internal sealed class FBM : FFh, FGP
    {
        /// <summary>
        /// centerX and centerY are derived from left, top, width and height and must be refreshed
        /// whenever any of those change.
        /// </summary>
        private double width, height, left, top, centerX, centerY;
        /// <summary>
        /// Fraction of the border used as the corner radius in ApplyCornerForce.
        /// </summary>
        private double cornerRatio = 0.5d;
        private double border = 50;

        public void h(double x, double y, double newWidth, double newHeight)
        {
            left = x;
            top = y;
            width = newWidth;
            height = newHeight;
            centerX = left + width / 2;
            centerY = top + height / 2;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public double f()
        {
            return border;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void e(double value)
        {
            border = value;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public double d()
        {
            return cornerRatio;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void d(double value)
        {
            cornerRatio = value;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public double b()
        {
            return height;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void b(double value)
        {
            height = value;
            // Keeps the cached center in step with the new height; top stays where it is.
            centerY = top + value / 2;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public double c()
        {
            return width;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void f(double value)
        {
            width = value;
            // Keeps the cached center in step with the new width; left stays where it is.
            centerX = left + value / 2;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public double a()
        {
            return left;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void a(double value)
        {
            left = value;
            // Moving the left edge shifts the center by the same amount, since the width is kept.
            centerX = value + width / 2;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public double e()
        {
            return top;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void c(double value)
        {
            top = value;
            centerY = value + height / 2;
        }

        public FBM()
        {
            centerX = left + width / 2;
            centerY = top + height / 2;
        }

        public FBM(double x, double y, double newWidth, double newHeight, double newBorder)
        {
            // The center is first computed from zeros and then overwritten by h.
            centerX = left + width / 2;
            centerY = top + height / 2;
            h(x, y, newWidth, newHeight);
            border = newBorder;
        }

        /// <summary>
        /// Returns the force unchanged for a rectangle with zero or negative size. dx and dy are
        /// positive when the node's coordinate is smaller than the center's, and the inner area is
        /// the rectangle shrunk by border on every side.
        /// </summary>
        public FGz BB(FFG node, FGD context, FFF force)
        {
            if (width <= 0 || height <= 0)
            {
                return force;
            }
            FGz position = node.h0();
            double halfInnerWidth = (width - 2 * border) / 2;
            double halfInnerHeight = (height - 2 * border) / 2;
            double dx = centerX - position.ex();
            double dy = centerY - position.ez();
            // Past both the larger-x and larger-y inner edges: the offsets given to
            // ApplyCornerForce are the positive distances beyond that inner corner, and its result
            // needs no sign change.
            if (-dx > halfInnerWidth && -dy > halfInnerHeight)
            {
                ApplyCornerForce(position.ex() - (centerX + halfInnerWidth), position.ez() - (centerY + halfInnerHeight), force);
                return force;
            }
            // For the other three corners the offsets are measured outward in the same way, and
            // each axis that faces the opposite direction has its force component negated
            // afterwards.
            if (dx > halfInnerWidth && -dy > halfInnerHeight)
            {
                ApplyCornerForce(-position.ex() + (centerX - halfInnerWidth), position.ez() - (centerY + halfInnerHeight), force);
                force.ey(-force.ex());
                return force;
            }
            if (dx > halfInnerWidth && dy > halfInnerHeight)
            {
                ApplyCornerForce(-position.ex() + (centerX - halfInnerWidth), -position.ez() + (centerY - halfInnerHeight), force);
                force.ey(-force.ex());
                force.e0(-force.ez());
                return force;
            }
            if (-dx > halfInnerWidth && dy > halfInnerHeight)
            {
                ApplyCornerForce(position.ex() - (centerX + halfInnerWidth), -position.ez() + (centerY - halfInnerHeight), force);
                force.e0(-force.ez());
                return force;
            }
            // Past one side only, the component grows linearly with depth into the band and points
            // back toward the center. Example: width 500, left 0 and border 50 give centerX 250
            // and half inner width 200; a node at x 480 has dx −230 and gets (−230 + 200) / 50 =
            // −0.6.
            if (dx > 0)
            {
                if (dx > halfInnerWidth)
                {
                    force.ey((dx - halfInnerWidth) / border);
                    return force;
                }
                // Inside the inner width the x component is zeroed before y is checked.
                force.ey(0.0);
            }
            else
            {
                if (-dx > halfInnerWidth)
                {
                    force.ey((dx + halfInnerWidth) / border);
                    return force;
                }
                force.ey(0.0);
            }
            if (dy > 0)
            {
                if (dy > halfInnerHeight)
                {
                    force.e0((dy - halfInnerHeight) / border);
                    return force;
                }
                force.e0(0.0);
            }
            else
            {
                if (-dy > halfInnerHeight)
                {
                    force.e0((dy + halfInnerHeight) / border);
                    return force;
                }
                force.e0(0.0);
            }
            return force;
        }

        /// <summary>
        /// Offsets are distances beyond the inner corner along x and y, both positive. When one
        /// exceeds the other by at least the corner radius, the push is along that axis only.
        /// Inside the corner radius both offsets push back in proportion. Otherwise q comes from
        /// the mean offset and the value FGW.dVw.J returns, and each axis is scaled by (q + radius)
        /// / (border · radius).
        /// </summary>
        private void ApplyCornerForce(double offsetX, double offsetY, FFF force)
        {
            double forceX = 0, forceY = 0, radius = border * cornerRatio;
            if (offsetX - radius >= offsetY)
            {
                forceX = -offsetX / border;
            }
            else if (offsetY - radius >= offsetX)
            {
                forceY = -offsetY / border;
            }
            else if (offsetX < radius && offsetY < radius && FGW.dVw.J(offsetX * offsetX + offsetY * offsetY, 240, '\u009D') <= radius)
            {
                forceX = -offsetX / border;
                forceY = -offsetY / border;
            }
            else
            {
                double p = FGW.dVw.J(radius * radius - (offsetX - offsetY) * (offsetX - offsetY) / 2, 186, '×');
                double q = (offsetX + offsetY) / 2 - p * 0.7071067811865476;
                double r = (q + radius) / (border * radius);
                forceX = (q - offsetX) * r;
                forceY = (q - offsetY) * r;
            }
            // Results are written for the larger-x, larger-y corner; BB flips signs for the other
            // three.
            force.ey(forceX);
            force.e0(forceY);
        }

        /// <summary>
        /// Adds the same shift to every node's g and f, so the nodes keep their relative positions.
        /// </summary>
        public void tB(FGD context, FGx layout)
        {
            double shiftX = centerX - layout.dk(), shiftY = centerY - layout.dl();
            Bt cursor = layout.@do().Ya();
            while (cursor.g)
            {
                FGx.dgJ nodeLayout = layout.xQ(cursor.X);
                nodeLayout.g(nodeLayout.h1() + shiftX);
                nodeLayout.f(nodeLayout.h2() + shiftY);
                cursor.x();
            }
        }

        /// <summary>
        /// Returns null unless (code ^ key) − 15 is zero; otherwise returns the license key the
        /// context has saved for the type and assembly.
        /// </summary>
        internal static string U<TAssembly, TContext, TType>(TContext context, TType type, TAssembly assembly, short key, char code)
            where TAssembly : System.Reflection.Assembly
            where TContext : System.ComponentModel.LicenseContext
            where TType : System.Type
        {
            if (((code ^ key) - 15) != 0)
            {
                return null;
            }
            return context.GetSavedLicenseKey(type, assembly);
        }
    }
}
