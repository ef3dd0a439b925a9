/*
 * Chooses one containment force at a time: an aspect-ratio rule, a rectangle, a circle or an
 * ellipse, each wrapped in a new FFo and stored as the active handler that BB delegates to. The
 * four inner handlers are created once and reconfigured in place by each setup call, so a later
 * call replaces the earlier choice. r clears it, and BB then returns the force unchanged.
 */
using System;

namespace n
{
    internal sealed class FBY : FFh
    {
        private FFh activeHandler;
        private FBv aspectRatioHandler;
        private FBM rectangleHandler;
        private FBc ellipseHandler;
        private FGL circleHandler;

        public FBY()
        {
            aspectRatioHandler = new FBv(1d);
            rectangleHandler = new FBM(0d, 0d, 500d, 500d, 50d);
            ellipseHandler = new FBc();
            circleHandler = new FGL();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void a(double ratio)
        {
            // Only the aspect-ratio handler is wrapped with FFo.bxq, the range 0 to 1000 and
            // b(0.1); the shapes use FFo.M, 0 to 1 and b(1.0).
            aspectRatioHandler.a(ratio);
            FFo handler = new FFo(aspectRatioHandler, FFo.bxq, 0, 1000);
            handler.b(0.1);
            activeHandler = handler;
        }

        public void O(double x, double y, double width, double height)
        {
            if (width <= 0 || height <= 0)
            {
                throw new ArgumentException("Width and height must be > 0");
            }
            // The border is derived from the smaller side through RD.N and FGa.dVq.X with the
            // constants 10 and 50. The rectangle is grown by it on every side, so the area passed
            // in becomes the inner region where FBM applies no force.
            double border = FGa.dVq.X(10d, RD.N(50d, RD.N(width, height, 'ˢ', 727) / 3d, 'Κ', 943), '"', '_');
            rectangleHandler.h(x - border, y - border, width + 2 * border, height + 2 * border);
            rectangleHandler.e(border);
            FFo handler = new FFo(rectangleHandler, FFo.M, 0, 1);
            handler.b(1.0);
            activeHandler = handler;
        }

        public void C(double x, double y, double radius)
        {
            if (radius <= 0)
            {
                throw new ArgumentException("Radius must be > 0");
            }
            double border = FGa.dVq.X(10d, RD.N(50d, radius / 3, 'έ', 920), '\u0017', 'j');
            circleHandler.a(new FFY(x, y, 0));
            // The circle's radius includes the border, so the requested radius bounds the inner
            // region.
            circleHandler.a(radius + border);
            circleHandler.b(border);
            FFo handler = new FFo(circleHandler, FFo.M, 0, 1);
            handler.b(1.0);
            activeHandler = handler;
        }

        public void r()
        {
            activeHandler = null;
        }

        public FGz BB(FFG node, FGD context, FFF force)
        {
            return activeHandler != null ? activeHandler.BB(node, context, force) : force;
        }

        public void h(double x, double y, double width, double height)
        {
            if (width <= 0d || height <= 0d)
            {
                throw new ArgumentException("width and height must be > 0");
            }
            // The ellipse takes its border from a third of the smaller side and grows both radii
            // by it, as the rectangle and circle do.
            double border = FGa.dVq.X(10d, RD.N(50d, RD.N(width / 3, height / 3, 'ʴ', 641), '\u008E', 187), 'ă', 'ž');
            ellipseHandler.b(border);
            ellipseHandler.a(new FFY(x + width * 0.5, y + height * 0.5, 0));
            ellipseHandler.c(width * 0.5 + border);
            ellipseHandler.a(height * 0.5 + border);
            FFo handler = new FFo(ellipseHandler, FFo.M, 0, 1);
            handler.b(1.0);
            activeHandler = handler;
        }
    }
}
