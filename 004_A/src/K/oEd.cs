/*
 * Bounding force that keeps nodes inside a rectangle shrunk by a margin. Inside that inner area,
 * ww writes zero to both components. In the margin band it writes a component that grows linearly
 * with depth into the band, and in the four corner zones CornerForce blends both axes. The setters
 * and P keep centerX/centerY in step with x, y, width and height, which ww reads. rA shifts the
 * whole layout by the difference between this centre and the layout graph's dk()/dl() values.
 */
namespace K
{
    internal sealed class oEd : okA, okE
    {
        private double width;

        private double height;

        private double x;

        private double y;

        /// <summary>
        /// Cached centre. Every setter of x, y, width or height recomputes it, so change those
        /// fields only through the setters or P, or ww will read a stale centre.
        /// </summary>
        private double centerX;

        private double centerY;

        public void P(double x, double y, double width, double height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
            centerX = this.x + this.width / 2;
            centerY = this.y + this.height / 2;
        }

        public double f()
        {
            return margin;
        }

        public void e(double value)
        {
            margin = value;
        }

        public double d()
        {
            return cornerFactor;
        }

        public void d(double value)
        {
            cornerFactor = value;
        }

        public double b()
        {
            return height;
        }

        public void b(double value)
        {
            height = value;
            centerY = y + value / 2;
        }

        public double c()
        {
            return width;
        }

        public void f(double value)
        {
            width = value;
            centerX = x + value / 2;
        }

        public double a()
        {
            return x;
        }

        public void a(double value)
        {
            x = value;
            centerX = value + width / 2;
        }

        public double e()
        {
            return y;
        }

        public void c(double value)
        {
            y = value;
            centerY = value + height / 2;
        }

        /// <summary>
        /// Scale of the rounded corner radius. CornerForce uses margin × cornerFactor as the
        /// radius, which is 25 with the defaults.
        /// </summary>
        private double cornerFactor = 0.5;

        private double margin = 50;

        public oEd()
        {
            centerX = x + width / 2;
            centerY = y + height / 2;
        }

        public oEd(double x, double y, double width, double height, double margin)
        {
            // The centre is first computed from the still-zero fields. P then sets the real bounds
            // and recomputes it.
            centerX = this.x + this.width / 2;
            centerY = this.y + this.height / 2;
            P(x, y, width, height);
            this.margin = margin;
        }

        public okg ww(okB node, okw context, okM result)
        {
            // A non-positive width or height disables the force and returns result exactly as
            // passed in.
            if (width <= 0 || height <= 0)
            {
                return result;
            }

            okg position = node.h0();
            // These are the half-extents of the inner area. dx is positive when the node's ex() is
            // below centerX, and dy when its ez() is below centerY.
            double halfInnerWidth = (width - 2 * margin) / 2;
            double halfInnerHeight = (height - 2 * margin) / 2;
            double dx = centerX - position.ex();
            double dy = centerY - position.ez();
            // Each corner test needs the node beyond the inner area on both axes. CornerForce is
            // always given offsets that are positive in the corner, and the sign flips after it
            // mirror the result for the other three corners.
            if (-dx > halfInnerWidth && -dy > halfInnerHeight)
            {
                CornerForce(position.ex() - (centerX + halfInnerWidth), position.ez() - (centerY + halfInnerHeight), result);
                return result;
            }

            if (dx > halfInnerWidth && -dy > halfInnerHeight)
            {
                CornerForce(-position.ex() + (centerX - halfInnerWidth), position.ez() - (centerY + halfInnerHeight), result);
                result.ey(-result.ex());
                return result;
            }

            if (dx > halfInnerWidth && dy > halfInnerHeight)
            {
                CornerForce(-position.ex() + (centerX - halfInnerWidth), -position.ez() + (centerY - halfInnerHeight), result);
                result.ey(-result.ex());
                result.e0(-result.ez());
                return result;
            }

            if (-dx > halfInnerWidth && dy > halfInnerHeight)
            {
                CornerForce(position.ex() - (centerX + halfInnerWidth), -position.ez() + (centerY - halfInnerHeight), result);
                result.e0(-result.ez());
                return result;
            }

            // In the x edge band, the value is the depth past the inner edge in units of margin.
            // For example, with width 500, margin 50, x 0 and a node ex() of 30, dx is 220 and
            // result.ey gets 0.4. Returning here skips the y branch, so result.e0 keeps whatever
            // it already held.
            if (dx > 0)
            {
                if (dx > halfInnerWidth)
                {
                    result.ey((dx - halfInnerWidth) / margin);
                    return result;
                }

                result.ey(0);
            }
            else
            {
                if (-dx > halfInnerWidth)
                {
                    result.ey((dx + halfInnerWidth) / margin);
                    return result;
                }

                result.ey(0);
            }

            if (dy > 0)
            {
                if (dy > halfInnerHeight)
                {
                    result.e0((dy - halfInnerHeight) / margin);
                    return result;
                }

                result.e0(0);
            }
            else
            {
                if (-dy > halfInnerHeight)
                {
                    result.e0((dy + halfInnerHeight) / margin);
                    return result;
                }

                result.e0(0);
            }

            return result;
        }

        /// <summary>
        /// Picks by which axis dominates. With radius 25 and margin 50, dx 40 and dy 10 satisfy 40
        /// − 25 ≥ 10, giving forceX −0.8 and forceY 0. Offsets of similar size fall through to the
        /// last branch, which blends both axes along the diagonal.
        /// </summary>
        private void CornerForce(double dx, double dy, okM result)
        {
            double forceX = 0;
            double forceY = 0;
            double radius = margin * cornerFactor;
            if (dx - radius >= dy)
            {
                forceX = -dx / margin;
            }
            else if (dy - radius >= dx)
            {
                forceY = -dy / margin;
            }
            else if (dx < radius && dy < radius && YM.a(dx * dx + dy * dy, '\u024F', 612) <= radius)
            {
                forceX = -dx / margin;
                forceY = -dy / margin;
            }
            else
            {
                double offset = YM.a(radius * radius - (dx - dy) * (dx - dy) / 2, '\u025D', 630);
                double diagonal = (dx + dy) / 2 - offset * 0.7071067811865476;
                double scale = (diagonal + radius) / (margin * radius);
                forceX = (diagonal - dx) * scale;
                forceY = (diagonal - dy) * scale;
            }

            result.ey(forceX);
            result.e0(forceY);
        }

        /// <summary>
        /// Adds the same offset to every element the cursor yields, so relative positions are kept.
        /// Only the difference between centerX/centerY and dk()/dl() is applied.
        /// </summary>
        public void rA(okw context, okf layoutGraph)
        {
            double offsetX = centerX - layoutGraph.dk();
            double offsetY = centerY - layoutGraph.dl();
            Yg cursor = layoutGraph.@do().wo();
            while (cursor.D)
            {
                okf.alp nodeLayout = layoutGraph.jw(cursor.x);
                nodeLayout.g(nodeLayout.h1() + offsetX);
                nodeLayout.f(nodeLayout.h2() + offsetY);
                cursor.h();
            }
        }
    }
}
