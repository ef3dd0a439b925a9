/*
 * Holds at most one active bounding force and forwards ww to it; with none active, ww returns
 * result unchanged. a installs a uniform force, F a rectangle, J a circle and P(x, y, w, h) an
 * ellipse, each wrapped in okx. Every call replaces the previous choice, and P() clears it. The
 * four underlying force objects are built once and reconfigured in place.
 */
using System;

namespace K
{
    internal sealed class oEt : okA
    {
        public oEt()
        {
            uniform = new oEh(1);
            rectangle = new oEd(0, 0, 500, 500, 50);
            ellipse = new oEu();
            circle = new okJ();
        }

        private okA active;

        private readonly oEh uniform;

        private readonly oEd rectangle;

        private readonly oEu ellipse;

        private readonly okJ circle;

        public void a(double strength)
        {
            uniform.a(strength);
            // The uniform force gets okx.M with bounds 0 and 1000 and b(0.1), unlike the shape
            // bounds, which use okx.T with 0, 1 and b(1).
            okx ranged = new okx(this.uniform, okx.M, 0, 1000);
            ranged.b(0.1);
            this.active = ranged;
        }

        public void F(double x, double y, double width, double height)
        {
            // Non-positive sizes throw before any state changes, so the active force stays as it
            // was.
            if (width <= 0 || height <= 0)
            {
                throw new ArgumentException("Width and height must be > 0");
            }

            double margin = YM.M(10, dC.X(50, dC.X(width, height, 862, 853) / 3, 279, 284), '\u02D9', 754);
            // The rectangle is widened by the margin on every side, so oEd's inner area (width −
            // 2·margin) is exactly the given bounds. For example, width 300 with margin m becomes
            // 300 + 2m, with an inner width of 300.
            this.rectangle.P(x - margin, y - margin, width + 2 * margin, height + 2 * margin);
            this.rectangle.e(margin);
            okx ranged = new okx(this.rectangle, okx.T, 0, 1);
            ranged.b(1);
            this.active = ranged;
        }

        public void J(double x, double y, double radius)
        {
            if (radius <= 0)
            {
                throw new ArgumentException("Radius must be > 0");
            }

            double margin = YM.M(10, dC.X(50, radius / 3, 592, 603), '\u00FA', 209);
            this.circle.a((okg) new okt(x, y, 0));
            // The radius is likewise grown by the margin, and the same margin is passed to the
            // circle force.
            this.circle.a(radius + margin);
            this.circle.b(margin);
            okx ranged = new okx(this.circle, okx.T, 0, 1);
            ranged.b(1);
            this.active = ranged;
        }

        public void P()
        {
            this.active = null;
        }

        public okg ww(okB node, okw context, okM result)
        {
            if (this.active != null)
            {
                return this.active.ww(node, context, result);
            }
            else
            {
                return result;
            }
        }

        /// <summary>
        /// Bounds to the ellipse inscribed in the rectangle. As in F and J, the radii are grown
        /// by the margin.
        /// </summary>
        public void P(double x, double y, double width, double height)
        {
            if (width <= 0 || height <= 0)
            {
                throw new ArgumentException("width and height must be > 0");
            }

            double margin = YM.M(10, dC.X(50, dC.X(width / 3, height / 3, 845, 838), 792, 787), '\u027E', 597);
            this.ellipse.b(margin);
            this.ellipse.a((okg) new okt(x + width * 0.5, y + height * 0.5, 0));
            this.ellipse.c(width * 0.5 + margin);
            this.ellipse.a(height * 0.5 + margin);
            okx ranged = new okx(this.ellipse, okx.T, 0, 1);
            ranged.b(1);
            this.active = ranged;
        }
    }
}
