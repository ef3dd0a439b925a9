/*
 * Keeps one active FYh constraint and forwards YY to it. The methods a, w, l and v each
 * reconfigure one of four reusable shape objects, wrap it in a new FYn and make that the active
 * constraint, and f clears it. Each call replaces the previous constraint, so only the last one
 * configured applies.
 */
using System;

namespace l
{
    internal sealed class Fcd : FYh
    {
        private FYh current;
        private Fcp aspectRatio;
        private Fcq rectangle;
        private Fcr ellipse;
        private FYA circle;

        public Fcd()
        {
            aspectRatio = new Fcp(1);
            rectangle = new Fcq(0.0, 0.0, 500.0, 500.0, 50.0);
            ellipse = new Fcr();
            circle = new FYA();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void a(double ratio)
        {
            aspectRatio.a(ratio);
            current = new FYn(aspectRatio, FYn.C, 0.0, 1000.0);
            ((FYn) current).b(0.1);
        }

        public void w(double x, double y, double width, double height)
        {
            if (width <= 0.0) {
                throw new System.ArgumentException("Width and height must be > 0");
            }
            if (height <= 0.0) {
                throw new System.ArgumentException("Width and height must be > 0");
            }
            // The margin is a third of the smaller side, clamped to 10..50: a 60 by 200 box gives
            // 20, a 600 by 900 box gives 50 and a 15 by 15 box gives 10.
            double z = Math.Max(10.0, Math.Min(50.0, Math.Min(width, height) / 3.0));
            // The rectangle grows by the margin on every side, so (0,0,60,200) with margin 20
            // becomes (-20,-20,100,240).
            rectangle.Q(x - z, y - z, width + 2.0 * z, height + 2.0 * z);
            rectangle.e(z);
            current = new FYn(rectangle, FYn.cbr, 0.0, 1.0);
            ((FYn) current).b(1.0);
        }

        public void l(double x, double y, double radius)
        {
            if (radius <= 0.0) {
                throw new System.ArgumentException("Radius must be > 0");
            }
            // A radius of 90 gives a margin of 30, so the circle below gets radius 120.
            double z = Math.Max(10.0, Math.Min(50.0, radius / 3.0));
            circle.a((FYW) new FYd(x, y, 0.0));
            circle.a(radius + z);
            circle.b(z);
            current = new FYn(circle, FYn.cbr, 0.0, 1.0);
            ((FYn) current).b(1.0);
        }

        public void f()
        {
            current = null;
        }

        public FYW YY(FYJ context, FYY layout, FYt vector)
        {
            if (current != null) {
                // With nothing configured, either from the start or after f, the vector comes back
                // unchanged.
                return current.YY(context, layout, vector);
            }
            return vector;
        }

        public void v(double x, double y, double width, double height)
        {
            if (width <= 0.0) {
                throw new System.ArgumentException("width and height must be > 0");
            }
            if (height <= 0.0) {
                throw new System.ArgumentException("width and height must be > 0");
            }
            // The semi-axes grow by the margin. A 30 by 300 box gives margin 10 and semi-axes 160
            // and 25.
            double z = Math.Max(10.0, Math.Min(50.0, Math.Min(width / 3.0, height / 3.0)));
            ellipse.b(z);
            // The ellipse is centred on the middle of the box, while w uses the corner as given:
            // (0,0,30,300) is centred at (15,150).
            ellipse.a((FYW) new FYd(x + width * 0.5, y + height * 0.5, 0.0));
            ellipse.c(width * 0.5 + z);
            ellipse.a(height * 0.5 + z);
            current = new FYn(ellipse, FYn.cbr, 0.0, 1.0);
            ((FYn) current).b(1.0);
        }
    }
}
