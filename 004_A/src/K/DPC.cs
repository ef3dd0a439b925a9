/*
 * Supplies boundary forces for a force-directed layout and runs that layout step by step.
 * BoundaryForce holds one active provider at a time, built by wrapping a rectangle, ellipse,
 * sphere or gradient force in NNN, and forwards every ss call to it. The force providers fill the
 * result vector passed to ss and return it, while the composite providers add up the vectors of
 * several providers. InteractiveLayoutRunner runs the steps, measures calculation and pause time,
 * throttles, suspends or stops under two locks, and asks an abort criterion such as
 * DefaultAbortCriterion or QualityAbortCriterion when to end. IterationHandler lets a caller run
 * the layout in timed slices.
 */
using System;
using System.Threading;

namespace K
{
    ///<summary>
    /// Keeps nodes inside a configurable boundary shape.
    ///</summary>
    internal sealed class BoundaryForce : NNA
    {
        /// <summary>
        /// Null means no boundary, and ss then returns result unchanged. Each Set method replaces
        /// this field, so only the most recently configured shape acts.
        /// </summary>
        private NNA activeProvider;
        private NAg gradient;
        private RectangleBoundaryForce rectangle;
        private EllipseBoundaryForce ellipse;
        private NgY sphere;

        public BoundaryForce()
        {
            gradient = new NAg(1d);
            // The default rectangle (0, 0, 500, 500) with border 50 only holds until SetRectangle
            // overwrites its bounds and border.
            rectangle = new RectangleBoundaryForce(0d, 0d, 500d, 500d, 50d);
            ellipse = new EllipseBoundaryForce();
            sphere = new NgY();
        }

        public void SetGradientStrength(double value)
        {
            // The same gradient instance is reused and only its strength changes. A new NNN
            // wrapper replaces whatever boundary was active.
            gradient.a(value);
            NNN provider = new NNN(gradient, NNN.w, 0d, 1000d);
            provider.b(0.1);
            activeProvider = provider;
        }

        //<summary>Configures the boundary as a rectangle.</summary>
        public void SetRectangle(double x, double y, double width, double height)
        {
            if (width <= 0d || height <= 0d) throw new ArgumentException("Width and height must be > 0");
            // The border depth comes from nested Nv.Ub.H calls over width and height, a third of
            // that result, 50 and 10.
            double border = Nv.Ub.H(10d, Nv.Ub.H(50d, Nv.Ub.H(width, height, 777, '\u0328') / 3d, 50, '\u0013'), 924, '\u03BE');

            // The bounds grow by the border on every side, so the force's inner rectangle (width
            // minus twice the border) matches the requested one. For SetRectangle(0, 0, 300, 150)
            // with border b, the bounds become (-b, -b, 300 + 2b, 150 + 2b). That gives an inner
            // half-width of 150, and the center stays at (150, 75).
            rectangle.SetBounds(x - border, y - border, width + 2d * border, height + 2d * border);
            // The border is set after the bounds. ss reads the bounds and the border together, so
            // both must belong to the same configuration.
            rectangle.SetBorder(border);

            NNN provider = new NNN(rectangle, NNN.Y, 0d, 1d);
            provider.b(1d);
            activeProvider = provider;
        }

        //<summary>Configures the boundary as a sphere.</summary>
        public void SetSphere(double x, double y, double radius)
        {
            if (radius <= 0d) throw new ArgumentException("Radius must be > 0");

            double border = Nv.Ub.H(10d, Nv.Ub.H(50d, radius / 3d, 594, '\u0273'), 943, '\u038D');
            sphere.a(new NNW(x, y, 0d));
            // The value passed to sphere.a is the requested radius plus the border, in the same
            // way as the rectangle and ellipse grow their outer shape.
            sphere.a(radius + border);
            sphere.b(border);

            NNN provider = new NNN(sphere, NNN.Y, 0d, 1d);
            provider.b(1d);
            activeProvider = provider;
        }

        public void Clear()
        {
            activeProvider = null;
        }

        public Ngb ss(Ngf node, NgC context, Ngk result)
        {
            return activeProvider != null ? activeProvider.ss(node, context, result) : result;
        }

        //<summary>Configures the boundary as an ellipse.</summary>
        public void SetEllipse(double x, double y, double width, double height)
        {
            if (width <= 0d || height <= 0d) throw new ArgumentException("width and height must be > 0");
            // The ellipse radii are grown by the border. The force subtracts the border from
            // radiusX when it computes its inner radius.
            double border = Nv.Ub.H(10d, Nv.Ub.H(50d, Nv.Ub.H(width / 3d, height / 3d, 580, '\u0265'), 768, '\u0321'), 136, '\u00AA');
            ellipse.SetBorder(border);
            // The center is the middle of the (x, y, width, height) box. Here x and y are the
            // top-left corner, as in SetRectangle.
            ellipse.SetCenter(new NNW(x + width * 0.5, y + height * 0.5, 0d));
            // The radii grow by the border, so innerRadius in ss equals width / 2. For example,
            // width 200 and border 40 give radiusX 140 and an inner radius of 100.
            ellipse.SetRadiusX(width * 0.5 + border);
            ellipse.SetRadiusY(height * 0.5 + border);

            NNN provider = new NNN(ellipse, NNN.Y, 0d, 1d);
            provider.b(1d);
            activeProvider = provider;
        }
    }



    /// <summary>
    /// Pushes a node back inward once its center passes the inner rectangle, which is the bounds
    /// shrunk by the border on each side. The push grows linearly through the border zone, and
    /// Corner rounds the corners. Rs recenters a whole layout on the rectangle. Every setter keeps
    /// centerX equal to left + width / 2 and centerY equal to top + height / 2.
    /// </summary>
    internal sealed class RectangleBoundaryForce : NNA, NgP
    {
        private double width;
        private double height;
        private double left;
        private double top;
        private double centerX;
        private double centerY;

        //<summary>Configures the given rectangle as the boundary.</summary>
        public void SetBounds(double x, double y, double width, double height)
        {
            left = x;
            top = y;
            this.width = width;
            this.height = height;

            centerX = left + this.width / 2d;
            centerY = top + this.height / 2d;
        }

        public double GetBorder()
        {
            return border;
        }

        public void SetBorder(double value)
        {
            border = value;
        }

        public double GetCornerRatio()
        {
            return cornerRatio;
        }

        public void SetCornerRatio(double value)
        {
            cornerRatio = value;
        }

        public double GetHeight()
        {
            return height;
        }

        public void SetHeight(double value)
        {
            height = value;
            // Top is kept and only the center moves, so a change of height grows or shrinks the
            // rectangle from its top edge.
            centerY = top + value / 2d;
        }

        public double GetWidth()
        {
            return width;
        }

        public void SetWidth(double value)
        {
            width = value;
            centerX = left + value / 2d;
        }

        public double GetLeft()
        {
            return left;
        }

        public void SetLeft(double value)
        {
            left = value;
            // Moving the left edge shifts the center while the width stays the same.
            centerX = value + width / 2d;
        }

        public double GetTop()
        {
            return top;
        }

        public void SetTop(double value)
        {
            top = value;
            centerY = value + height / 2d;
        }

        /// <summary>
        /// cornerRatio times border is the rounding radius used in Corner. The default 0.5 gives a
        /// radius of half the border.
        /// </summary>
        private double cornerRatio = 0.5;
        private double border = 50d;

        public RectangleBoundaryForce()
        {
            centerX = left + width / 2d;
            centerY = top + height / 2d;
        }

        public RectangleBoundaryForce(double x, double y, double width, double height, double border)
        {
            centerX = left + this.width / 2d;
            centerY = top + this.height / 2d;
            SetBounds(x, y, width, height);
            // The border is stored directly after the bounds, without going through SetBorder.
            this.border = border;
        }

        public Ngb ss(Ngf node, NgC context, Ngk result)
        {
            // A degenerate rectangle exerts no force and leaves result as passed.
            if (width <= 0d || height <= 0d)
            {
                return result;
            }
            Ngb center = node.h0();
            // Half-extents of the inner rectangle. With width 600 and border 50 this is 250, so
            // the force starts 250 units from the center and reaches 1 at 300, the outer edge.
            double innerHalfWidth = (width - 2d * border) / 2d;
            double innerHalfHeight = (height - 2d * border) / 2d;
            // dx and dy point from the node to the center. Positive dx means the node is left of
            // the center, and positive dy means its ez coordinate is smaller than centerY.
            double dx = centerX - center.ex();
            double dy = centerY - center.ez();
            bool right = -dx > innerHalfWidth;
            bool leftSide = dx > innerHalfWidth;
            bool below = -dy > innerHalfHeight;
            bool above = dy > innerHalfHeight;

            // A node past two sides lies in a corner region. Corner receives its distances past
            // the inner corner, positive outward, in the form of the right/below case. For the
            // other corners the coordinates are mirrored before the call and the matching force
            // components negated after it, so one routine serves all four corners.
            if (right && below)
            {
                Corner(center.ex() - (centerX + innerHalfWidth), center.ez() - (centerY + innerHalfHeight), result);
                return result;
            }
            if (leftSide && below)
            {
                Corner(-center.ex() + (centerX - innerHalfWidth), center.ez() - (centerY + innerHalfHeight), result);
                result.ey(-result.ex());
                return result;
            }
            if (leftSide && above)
            {
                Corner(-center.ex() + (centerX - innerHalfWidth), -center.ez() + (centerY - innerHalfHeight), result);
                result.ey(-result.ex());
                result.e0(-result.ez());
                return result;
            }
            if (right && above)
            {
                Corner(center.ex() - (centerX + innerHalfWidth), -center.ez() + (centerY - innerHalfHeight), result);
                result.e0(-result.ez());
                return result;
            }

            // In the side regions the x component is the depth past the inner edge divided by
            // border, signed toward the center. With innerHalfWidth 250, border 50 and the node
            // 275 left of center, dx is 275 and the force is +0.5. The method returns at once, so
            // the y component is not written on this path.
            if (dx > 0d)
            {
                if (leftSide)
                {
                    result.ey((dx - innerHalfWidth) / border);
                    return result;
                }
            }
            else if (right)
            {
                result.ey((dx + innerHalfWidth) / border);
                return result;
            }
            // The node lies within the inner band horizontally, so the x force is zeroed and y is
            // tested the same way.
            result.ey(0d);

            if (dy > 0d)
            {
                if (above)
                {
                    result.e0((dy - innerHalfHeight) / border);
                    return result;
                }
            }
            else if (below)
            {
                result.e0((dy + innerHalfHeight) / border);
                return result;
            }
            // The node is fully inside the inner rectangle, so both components end at zero.
            result.e0(0d);
            return result;
        }

        /// <summary>
        /// Computes the corner force from x and y, the node's distances past the inner corner in
        /// the right/below form. It writes both components, pointing back inward as negative
        /// values.
        /// </summary>
        private void Corner(double x, double y, Ngk result)
        {
            double forceX = 0d;
            double forceY = 0d;
            // Rounding radius: with border 50 and ratio 0.5 it is 25.
            double radius = border * cornerRatio;
            // When one distance exceeds the other by at least the radius, the node is treated as
            // beside a straight edge and only that axis is pushed. For example, x 40, y 10 and
            // radius 25 give only forceX = -40 / border.
            if (x - radius >= y)
            {
                forceX = -x / border;
            }
            else if (y - radius >= x)
            {
                forceY = -y / border;
            }
            else if (x < radius && y < radius && xe.o(x * x + y * y, '\u01CB', 403) <= radius)
            {
                forceX = -x / border;
                forceY = -y / border;
            }
            else
            {
                // Otherwise the force is blended across the rounded transition. 0.7071067811865476
                // is 1 / sqrt(2) and projects offset onto the diagonal. diagonal is the value both
                // coordinates are pulled toward, scaled by factor.
                double offset = xe.o(radius * radius - (x - y) * (x - y) / 2d, '\u01FD', 421);
                double diagonal = (x + y) / 2d - offset * 0.7071067811865476;
                double factor = (diagonal + radius) / (border * radius);
                forceX = (diagonal - x) * factor;
                forceY = (diagonal - y) * factor;
            }
            result.ey(forceX);
            result.e0(forceY);
        }

        /// <summary>
        /// Shifts every item of the layout by the offset between this rectangle's center and the
        /// point layout.dk(), layout.dl(), so that point lands on the center. The cursor from
        /// layout.@do().wO() is walked until U is false. Each item is fetched by AI with the
        /// cursor's I.
        /// </summary>
        public void Rs(NgC context, Ngv layout)
        {
            double dx = this.centerX - layout.dk();
            double dy = this.centerY - layout.dl();
            AU cursor = layout.@do().wO();
            while (cursor.U)
            {
                Ngv.OaZ item = layout.AI(cursor.I);
                item.g(item.h1() + dx);
                item.f(item.h2() + dy);
                cursor.u();
            }
        }
    }


    /// <summary>
    /// Pushes nodes back into an ellipse once they enter its border zone.
    /// </summary>
    internal sealed class EllipseBoundaryForce : NNA
    {
        private double border;
        private double radiusX;
        private double radiusY;
        /// <summary>
        /// SetCenter stores the given reference in place of this default NNW.
        /// </summary>
        private Ngb center;

        public EllipseBoundaryForce()
        {
            center = new NNW();
        }

        public double GetBorder()
        {
            return border;
        }

        public void SetBorder(double value)
        {
            border = value;
        }

        public double GetRadiusX()
        {
            return radiusX;
        }

        public void SetRadiusX(double value)
        {
            radiusX = value;
        }

        public double GetRadiusY()
        {
            return radiusY;
        }

        public void SetRadiusY(double value)
        {
            radiusY = value;
        }

        public Ngb GetCenter()
        {
            return center;
        }

        public void SetCenter(Ngb value)
        {
            center = value;
        }

        public Ngb ss(Ngf node, NgC context, Ngk result)
        {
            Ngb nodeCenter = node.h0();
            // Dividing the y offset by radiusY / radiusX turns the ellipse into a circle of radius
            // radiusX, so one distance test covers it. The y part of the force is scaled back
            // afterwards.
            double stretchY = radiusY / radiusX;
            double dx = center.ex() - nodeCenter.ex();
            double dy = center.ez() - nodeCenter.ez();
            dy /= stretchY;
            double dLength = xe.o(dx * dx + dy * dy, 'j', 50);
            // With the radii set by BoundaryForce.SetEllipse, this equals half the requested
            // width.
            double innerRadius = radiusX - border;

            // There is no force without a border zone, with a non-positive inner radius, or while
            // the node is inside the inner circle; result is then returned as passed.
            if (border <= 0d || innerRadius <= 0d || dLength < innerRadius) return result;

            // Depth into the border as a fraction. Take radiusX 100, radiusY 50, border 20, and a
            // node whose ez is 45 less than the center's: dy becomes 90, the length 90, the inner
            // radius 80, and this value 0.5. The force is then (0, 0.25), pointing at the center.
            double distanceReal = (dLength - innerRadius) / border;
            double newdx = dx / dLength * distanceReal;
            double newdy = dy / dLength * distanceReal;
            newdy *= stretchY;

            result.ey(newdx);
            result.e0(newdy);
            // The third component is cleared, so the push stays in the plane.
            result.e2(0d);

            return result;
        }
    }


    /// <summary>
    /// Maps arbitrary objects to nodes and edges of the graph held by the layout's current state,
    /// A.ac(), and to their layout entries. Lookups yield null while no state exists, but null keys
    /// throw.
    /// </summary>
    internal sealed class GraphElementResolver : NNJ
    {
        public GraphElementResolver(NgJ layout)
        {
            A = layout;
        }

        //<summary>Returns the graph of the current layout state.</summary>
        public bY GetGraph()
        {
            NAN state = A.ac();
            if (state == null)
            {
                return null;
            }
            // The graph is the state's @do(), cast through object to bY.
            return (bY)(object)state.@do();
        }

        public AW FindNode(object node)
        {
            if (node == null) throw new ArgumentNullException("Node must not be null");
            bY graph = GetGraph();
            if (graph == null)
            {
                return null;
            }
            return graph.bb(node);
        }

        public Nz FindEdge(object edge)
        {
            if (edge == null) throw new ArgumentNullException("Edge must not be null");
            bY graph = GetGraph();
            if (graph == null) return null;
            return graph.bW(edge);
        }

        public Ngf GetNodeLayout(AW node)
        {
            AW resolved = FindNode(node);
            // Only nodes whose F is set get a layout entry. A NullReferenceException raised while
            // fetching the entry from the state becomes null.
            if (resolved != null && resolved.F != null)
            {
                NAN state = A.ac();
                try
                {
                    return state.AW(resolved);
                }
                catch (NullReferenceException)
                {
                    return null;
                }
            }
            return null;
        }

        //<summary>Determines the layout of the given node in the given layout.</summary>
        public override Ngv.OaZ Io(Ngv layout, object node)
        {
            AW resolved;
            // A node that already belongs to the current graph (F compared by reference) is used
            // as is. Anything else, including an AW of another graph, goes through FindNode, so a
            // null node throws there.
            if (node is AW && ReferenceEquals(((AW)node).F, GetGraph()))
            {
                resolved = (AW)node;
            }
            else
            {
                resolved = FindNode(node);
            }
            if (resolved == null) return null;
            return layout.AI(resolved);
        }
    }


    /// <summary>
    /// Ends a layout by quality, number of steps or elapsed time.
    /// </summary>
    internal class DefaultAbortCriterion : Nge
    {
        /// <summary>
        /// Quality level from context.d().dp() below which the layout may end; see Ac.
        /// </summary>
        protected double primaryThreshold;
        /// <summary>
        /// The second measure, context.d().df(), must also fall below this threshold for the
        /// quality stop to apply.
        /// </summary>
        protected double secondaryThreshold;

        /// <summary>
        /// Defaults: primary threshold 0.05 and secondary threshold 0.03.
        /// </summary>
        public DefaultAbortCriterion() : this(0.05, 0.03) { }

        /// <summary>
        /// MaxValue for either limit means unlimited, and Au then leaves that share at zero.
        /// </summary>
        protected int maximumIterations = 2147483647;
        protected long maximumDuration = 9223372036854775807L;

        public DefaultAbortCriterion(double primaryThreshold, double secondaryThreshold)
        {
            this.primaryThreshold = primaryThreshold;
            this.secondaryThreshold = secondaryThreshold;
        }

        public virtual double GetPrimaryThreshold()
        {
            return primaryThreshold;
        }

        public virtual void SetPrimaryThreshold(double value)
        {
            primaryThreshold = value;
        }

        public virtual double GetSecondaryThreshold()
        {
            return secondaryThreshold;
        }

        public virtual void SetSecondaryThreshold(double value)
        {
            secondaryThreshold = value;
        }

        public virtual int GetMaximumIterations()
        {
            return maximumIterations;
        }

        public virtual void SetMaximumIterations(int value)
        {
            // Zero is stored as int.MaxValue, so passing 0 disables the limit.
            if (value == 0) maximumIterations = int.MaxValue; else maximumIterations = value;
        }

        public virtual long GetMaximumDuration()
        {
            return maximumDuration;
        }

        public virtual void SetMaximumDuration(long value)
        {
            if (value == 0L) maximumDuration = long.MaxValue; else maximumDuration = value;
        }

        /// <summary>
        /// Estimates progress as a value in [0, 1]. It is exactly 1 only when Ac says to stop;
        /// otherwise it is clamped below 1.
        /// </summary>
        public virtual double Au(NgC context)
        {
            if (Ac(context)) return 1d;

            double range = 1d - primaryThreshold;
            // relativeQuality is 0 at quality 1 and reaches 1 at the primary threshold. With
            // threshold 0.05, a dp() of 0.525 gives 0.5.
            double relativeQuality = 1d - ((context.d().dp() - primaryThreshold) / range);
            double relativeCount = 0d;
            // The iteration and time shares count only for a finite positive limit; for example,
            // 300 of 1000 steps gives 0.3. Each share is combined with the running result through
            // Nv.Ub.H.
            if (maximumIterations > 0 && maximumIterations < int.MaxValue) relativeCount = (double)context.c() / (double)maximumIterations;
            double result = Nv.Ub.H(relativeQuality, relativeCount, 321, '\u0163');
            double relativeTime = 0d;
            // Requires context.G() to be an InteractiveLayoutRunner. Its elapsed time runs from
            // the last start or resume.
            if (maximumDuration > 0L && maximumDuration < long.MaxValue) relativeTime = (double)((InteractiveLayoutRunner)(object)context.G()).GetElapsedTime() / (double)maximumDuration;
            result = Nv.Ub.H(result, relativeTime, 316, '\u011E');
            if (result < 0d) result = 0d;
            // A value above 1 becomes 0.9999999 rather than 1, so that 1 stays reserved for the
            // stop case.
            if (result > 1d) result = 0.9999999;
            return result;
        }

        //<summary>Checks whether the layout should end.</summary>
        public virtual bool Ac(NgC context)
        {
            // Stops at once when context.d().@do().U is below 2, or after the time or iteration
            // limit. It also stops when dp() is below the primary threshold and df() is below the
            // secondary one; a low dp() alone is not enough.
            if (context.d().@do().U < 2) return true;
            if (((InteractiveLayoutRunner)(object)context.G()).GetElapsedTime() > maximumDuration) return true;
            if (context.c() >= maximumIterations) return true;
            if (context.d().dp() < primaryThreshold) return context.d().df() < secondaryThreshold;
            return false;
        }
    }

    //<summary>Runs a layout step by step and allows to suspend, resume and stop it.</summary>
    internal sealed class InteractiveLayoutRunner : NgJ
    {
        /// <summary>
        /// Iz checks this before anything else. Stop sets it, and each accepted IF(Ao) run clears
        /// it.
        /// </summary>
        private bool stopRequested;

        //<summary>The time spent in calculation steps.</summary>
        private long calculationTime;

        //<summary>The time spent sleeping between steps.</summary>
        private long pauseTime;

        /// <summary>
        /// Set by StartMeasurement; StopMeasurement adds the time elapsed since then to
        /// calculationTime.
        /// </summary>
        private long measurementStart;
        /// <summary>
        /// Guarded by suspendLock. In stepping mode Iz blocks while it is true; in non-stepping
        /// mode it only makes IsCheckDue report due.
        /// </summary>
        private bool suspended;
        private bool measuring;
        /// <summary>
        /// suspendLock guards suspended and is the object Resume pulses. stateLock guards stopped,
        /// stopRequested, running and finished.
        /// </summary>
        private readonly object suspendLock;
        /// <summary>
        /// Reset by IF(Ao), sE and Resume. GetElapsedTime, and with it the abort criterion's time
        /// limit, measures from the latest of these.
        /// </summary>
        private long startTime;

        /// <summary>
        /// Defines when to abort the layout.
        /// </summary>
        private NNf abortHandler;

        /// <summary>
        /// sE sets running and finished, and StopAndWait reads them, under stateLock.
        /// </summary>
        private bool finished;
        private bool running;
        /// <summary>
        /// Only Stop sets this and this class never clears it, so once stopped, later IF(Ao) and sE
        /// calls return early.
        /// </summary>
        private bool stopped;
        private readonly object stateLock;
        /// <summary>
        /// IterationHandler.yR writes checkStart, checkDuration and lastCheckTime before each
        /// slice. IF() counts stepsSinceCheck in non-stepping mode.
        /// </summary>
        private long checkStart;
        private long checkDuration;
        private int stepsSinceCheck;
        private long lastCheckTime;

        public InteractiveLayoutRunner() : this(true) { }

        /// <summary>
        /// Target share of time spent calculating. Throttle sleeps while pauses make up less than 1
        /// - workRatio of the total.
        /// </summary>
        private double workRatio = 0.9;
        /// <summary>
        /// When true, every step goes through measurement and Throttle, and a met abort criterion
        /// blocks until Resume. IterationHandler sets it to false to run timed slices.
        /// </summary>
        private bool stepping = true;
        /// <summary>
        /// Number of steps to run before IsCheckDue reads the clock. It is re-estimated from the
        /// measured time per step.
        /// </summary>
        private long stepsPerCheck = 1L;

        public InteractiveLayoutRunner(bool value) : base(value)
        {
            suspendLock = new object();
            abortHandler = new NAf();
            stateLock = new object();

            DefaultAbortCriterion criterion = new DefaultAbortCriterion();
            // Installs a DefaultAbortCriterion through the base method a.
            a(criterion);
        }

        public override void IF(Ao graph)
        {
            // The start time is set before the stopped check, so it is updated even when the run
            // is refused.
            startTime = AM.v();

            object lockObject = stateLock;
            vU.ZT.D<object>(lockObject, '\u0396', 911);
            try
            {
                if (stopped)
                {
                    return;
                }
            }
            finally
            {
                Monitor.Exit(lockObject);
            }

            // Each accepted run starts with a cleared stop request and zeroed time counters, and
            // measurement begins before the base run.
            SetStopRequested(false);
            calculationTime = 0L;
            pauseTime = 0L;
            StartMeasurement();
            base.IF(graph);
        }

        public override void sE(Ao graph)
        {
            startTime = AM.v();

            object lockObject = stateLock;
            vU.ZT.D<object>(lockObject, '\u03E8', 1009);
            try
            {
                // A stopped runner still marks itself finished and pulses stateLock, which
                // releases any StopAndWait caller.
                if (stopped)
                {
                    running = false;
                    finished = true;
                    Monitor.PulseAll(stateLock);
                    return;
                }
                running = true;
                finished = false;
            }
            finally
            {
                Monitor.Exit(lockObject);
            }

            try
            {
                base.sE(graph);
            }
            finally
            {
                // This runs even if the base run throws, so running is cleared and waiters in
                // StopAndWait are woken.
                object finishLock = stateLock;
                vU.ZT.D<object>(finishLock, '\u01FE', 487);
                try
                {
                    running = false;
                    finished = true;
                    Monitor.PulseAll(stateLock);
                }
                finally
                {
                    Ro.y<object>(finishLock, 904, '\u03B2');
                }
            }
        }

        private void Throttle()
        {
            // Sleeps 50 via AM.DD while pauses are less than 1 - workRatio of the total time. With
            // workRatio 0.9, calculation 900 and pause 50, 950 * 0.1 = 95 exceeds 50 and it
            // sleeps. With pause 100, 1000 * 0.1 = 100 is not above 100, so it does not.
            if ((pauseTime + calculationTime) * (1d - workRatio) > pauseTime)
            {
                long sleepStart = AM.v();
                try
                {
                    try
                    {
                        AM.DD(50L);
                    }
                    catch (Exception)
                    {
                        // An exception while sleeping is turned into the algorithm-aborted signal.
                        // The finally block counts the slept time either way.
                        zaldaNia.jalsaTro.Algorithms.AlgorithmAbortedException.S();
                    }
                }
                finally
                {
                    pauseTime += AM.v() - sleepStart;
                }
            }
        }

        /// <summary>
        /// Decides after a step whether the loop ends (true) or continues (false). The order
        /// matters: a stop request wins, then the abortHandler's pk or ps state forces
        /// continuation, then a due time check ends a non-stepping slice, and only then is the
        /// abort criterion asked.
        /// </summary>
        protected override bool Iz()
        {
            if (IsStopRequested())
            {
                return true;
            }
            if (abortHandler.pk() || abortHandler.ps())
            {
                return false;
            }
            if (!stepping && IsCheckDue())
            {
                return true;
            }
            if (!aj().Ac(t()))
            {
                return false;
            }
            // In non-stepping mode a met criterion marks the runner suspended and ends the slice
            // instead of blocking. IsCheckDue then reports due immediately on the next slice.
            if (!stepping)
            {
                suspended = true;
                return true;
            }

            // In stepping mode the thread waits on suspendLock until Resume clears suspended and
            // pulses the lock. The loop re-checks the flag after each wake-up.
            object lockObject;
            Monitor.Enter(lockObject = suspendLock);
            try
            {
                suspended = true;
                while (suspended)
                {
                    try
                    {
                        No.s<object>(suspendLock, 110, 111);
                    }
                    catch (Exception)
                    {
                        zaldaNia.jalsaTro.Algorithms.AlgorithmAbortedException.S();
                    }
                }
            }
            finally
            {
                Ro.y<object>(lockObject, 599, '\u026D');
            }

            // After resuming, a stop request ends the run; otherwise time measurement restarts and
            // stepping continues.
            if (!IsStopRequested())
            {
                StartMeasurement();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reports whether a non-stepping slice has used up its time. The clock is read only after
        /// more than stepsPerCheck steps, which is at least 1. So stepsSinceCheck is at least 2
        /// when UpdateStepsPerCheck divides by it.
        /// </summary>
        private bool IsCheckDue()
        {
            if (IsSuspended())
            {
                return true;
            }
            if (stepsSinceCheck <= stepsPerCheck)
            {
                return false;
            }

            long checkEnd = checkStart + checkDuration;
            long currentTime = AM.v();

            UpdateStepsPerCheck(currentTime, checkEnd);

            stepsSinceCheck = 0;
            lastCheckTime = currentTime;
            // The step counter and lastCheckTime restart at every clock read, whether or not the
            // slice ends.
            return currentTime >= checkEnd;
        }

        private void UpdateStepsPerCheck(long currentTime, long checkEnd)
        {
            if (!IsSuspended())
            {
                // For example, lastCheckTime 0 and now 30 after 3 steps give 10 per step. With
                // checkEnd 100, the remaining 70 allow 70 / 10 + 1 = 8 steps before the next clock
                // read.
                long timePerStep = (currentTime - lastCheckTime) / stepsSinceCheck;
                long remainingTime = checkEnd - currentTime;
                if (timePerStep > 0L && remainingTime > 0L)
                {
                    stepsPerCheck = remainingTime / timePerStep + 1L;
                }
            }
        }

        /// <summary>
        /// After the base call, the abortHandler's pk state triggers HV(buu) followed by HB(), and
        /// its ps state triggers Hc(buu). Both can apply in the same call.
        /// </summary>
        protected override void AQ(int value)
        {
            base.AQ(value);
            if (abortHandler.pk())
            {
                abortHandler.HV(buu);
                HB();
            }
            if (abortHandler.ps())
            {
                abortHandler.Hc(buu);
            }
        }

        public void Resume()
        {
            object lockObject = suspendLock;
            vU.ZT.D<object>(lockObject, '\u00F7', 238);
            try
            {
                // Only a suspended runner is woken. The start time is reset in any case, which
                // restarts the elapsed-time limit.
                if (suspended)
                {
                    suspended = false;
                    Monitor.PulseAll(suspendLock);
                }
            }
            finally
            {
                Monitor.Exit(lockObject);
            }
            startTime = AM.v();
        }

        /// <summary>
        /// Per-step hook. In stepping mode the time since the last StartMeasurement is added to
        /// calculationTime. base.IF() and Throttle then run outside that measurement, and the sleep
        /// goes into pauseTime. In non-stepping mode only stepsSinceCheck is counted.
        /// </summary>
        protected override void IF()
        {
            if (stepping)
            {
                this.StopMeasurement();
                base.IF();
                Throttle();
                this.StartMeasurement();
                return;
            }
            stepsSinceCheck++;
        }

        //<summary>Stops the time measurement.</summary>
        private void StopMeasurement()
        {
            calculationTime += AM.v() - measurementStart;
            measuring = false;
        }

        //<summary>Starts the time measurement.</summary>
        private void StartMeasurement()
        {
            measurementStart = AM.v();
            measuring = true;
        }

        public NNf GetAbortHandler()
        {
            return abortHandler;
        }

        public void SetAbortHandler(NNf value)
        {
            abortHandler = value;
        }

        ///<summary>
        /// Registers a condition that is tested to decide whether the layout should be aborted.
        /// </summary>
        public void AddAbortCondition(NNk condition)
        {
            // Delegates to the current abortHandler, so conditions added before a later
            // SetAbortHandler call stay with the replaced handler.
            abortHandler.HQ(condition);
        }

        public bool IsMeasuring()
        {
            return measuring;
        }

        /// <summary>
        /// Sets both stop flags under stateLock, then resumes a suspended runner. A thread blocked
        /// in Iz then wakes, sees the request and returns true.
        /// </summary>
        public void Stop()
        {
            object lockObject = stateLock;
            vU.ZT.D<object>(lockObject, '\u02AA', 691);
            try
            {
                stopped = true;
                stopRequested = true;
            }
            finally
            {
                Ro.y<object>(lockObject, 764, '\u02C6');
            }
            if (IsSuspended())
            {
                this.Resume();
            }
        }

        public void StopAndWait()
        {
            Stop();

            object lockObject = stateLock;
            vU.ZT.D<object>(lockObject, '\u036A', 883);
            try
            {
                // Waits until sE has marked the run finished, and returns at once if no run is
                // active. Exceptions from the wait are swallowed and the loop retries.
                while (running && !finished)
                {
                    try
                    {
                        No.s<object>(stateLock, 541, 540);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            finally
            {
                Monitor.Exit(lockObject);
            }
        }

        public double GetWorkRatio()
        {
            return workRatio;
        }

        public void SetWorkRatio(double value)
        {
            workRatio = value;
        }

        /// <summary>
        /// Sets or clears only the request and leaves stopped untouched.
        /// </summary>
        internal void SetStopRequested(bool value)
        {
            object lockObject = stateLock;
            vU.ZT.D<object>(lockObject, 'U', 76);
            try
            {
                stopRequested = value;
            }
            finally
            {
                Monitor.Exit(lockObject);
            }
        }

        public bool IsStopRequested()
        {
            bool result;
            object lockObject = stateLock;
            vU.ZT.D<object>(lockObject, '\u0015', 12);
            try
            {
                result = stopRequested;
            }
            finally
            {
                Ro.y<object>(lockObject, 427, '\u0191');
            }

            return result;
        }

        public bool IsSuspended()
        {
            bool result;
            object lockObject = suspendLock;
            vU.ZT.D<object>(lockObject, '\u03CF', 982);
            try
            {
                result = suspended;
            }
            finally
            {
                Ro.y<object>(lockObject, 414, '\u01A4');
            }

            return result;
        }

        public long GetStartTime()
        {
            return startTime;
        }

        /// <summary>
        /// Measured in AM.v() units, the same units as maximumDuration in DefaultAbortCriterion.
        /// </summary>
        internal long GetElapsedTime()
        {
            return AM.v() - startTime;
        }

        public bool IsStepping()
        {
            return stepping;
        }

        public void SetStepping(bool value)
        {
            stepping = value;
        }

        ///<summary>
        /// Returns the layout of the given node in the current layout.
        /// </summary>
        public Ngf GetNodeLayout(object node)
        {
            // Returns null while ah() yields no layout. Otherwise resolution goes through h().Io,
            // which also accepts objects that are not AW.
            Ngv layout = ah();
            if (layout == null)
            {
                return null;
            }
            return h().Io(layout, node);
        }

        public NH GetNodeCenter(AW node)
        {
            Ngf nodeLayout = this.GetNodeLayout(node);
            if (nodeLayout != null)
            {
                Ngb center = nodeLayout.h0();
                return new NH(center.ex(), center.ez());
            }
            // Without a layout entry, the center is taken from the node's graph via r. Any
            // exception raised there yields null.
            try
            {
                return ((Ao)(object)node.F).r(node);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public NUI.OEO CreateIterationHandler(Ao graph)
        {
            // The handler is started before it is returned, which switches the runner to
            // non-stepping mode.
            IterationHandler handler = new IterationHandler(this, graph);
            handler.Start();
            return handler;
        }

        /// <summary>
        /// Runs the layout in timed slices. Start prepares the run; each yR runs steps until its
        /// duration passes or the criterion is met; pp stops the run and finishes it through AJ.
        /// The iteration count is carried from one slice to the next.
        /// </summary>
        private sealed class IterationHandler : NUI.OEO
        {
            private readonly Ao graph;
            private int iteration;
            private readonly InteractiveLayoutRunner owner;

            public IterationHandler(InteractiveLayoutRunner owner, Ao graph)
            {
                this.owner = owner;
                this.graph = graph;
            }

            public void Start()
            {
                owner.SetStepping(false);
                // Stepping is switched off before c(graph), so Iz ends slices on time instead of
                // blocking.
                owner.c(graph);
                iteration = 0;
            }

            public void yR(long duration)
            {
                // Sets the slice's time budget for IsCheckDue. lastCheckTime starts at the slice
                // start, so the first per-step estimate covers only this slice.
                owner.checkDuration = duration;
                owner.checkStart = AM.v();
                owner.lastCheckTime = owner.checkStart;
                // owner.a receives the count reached so far, and its return value becomes the
                // count for the next slice.
                iteration = owner.a(iteration);
            }

            public void pp()
            {
                // Stop comes first, so a running or suspended loop ends before AJ is called.
                owner.Stop();
                owner.AJ(graph);
            }
        }
    }


    ///<summary>Abort criterion whose thresholds follow a single quality value.</summary>
    internal sealed class QualityAbortCriterion : DefaultAbortCriterion
    {
        private double quality;

        public QualityAbortCriterion()
        {
            // Duration stays unlimited. The default quality 1 yields the strictest thresholds.
            SetMaximumDuration(long.MaxValue);
            SetQuality(1d);
        }

        public double GetQuality()
        {
            return quality;
        }

        public void SetQuality(double value)
        {
            quality = value;
            UpdateThresholds(value);
        }

        /// <summary>
        /// Maps quality linearly. Quality 0 gives primary 0.5 and secondary 0.2, 1 gives 0.02 for
        /// both, and 0.5 gives 0.26 and 0.11. Values outside [0, 1] are not clamped, so a quality
        /// above 1 pushes the thresholds below 0.02.
        /// </summary>
        private void UpdateThresholds(double value)
        {
            double minimumPrimary = 0.02;
            double basicPrimary = 0.5;
            double primaryRange = basicPrimary - minimumPrimary;
            SetPrimaryThreshold(basicPrimary - primaryRange * value);

            double minimumSecondary = 0.02;
            double basicSecondary = 0.2;
            double secondaryRange = basicSecondary - minimumSecondary;
            SetSecondaryThreshold(basicSecondary - secondaryRange * value);
        }
    }

    /// <summary>
    /// Adds up the results of several providers.
    /// </summary>
    internal abstract class CompositeForceProvider : NNA
    {
        /// <summary>
        /// One scratch vector is shared by every provider and every call. Ic is invoked on it
        /// before each provider, and the provider's returned vector is added into result with Ay.
        /// </summary>
        private Ngk scratch;

        /// <summary>Determines the providers to combine for a node.</summary>
        protected abstract Ad GetProviders(Ngf node, NgC context);

        public virtual Ngb ss(Ngf node, NgC context, Ngk result)
        {
            Ad providers = this.GetProviders(node, context);
            // A null or empty provider list leaves result as passed.
            if (providers != null && !providers.U)
            {
                for (int index = 0; index < providers.A; index++)
                {
                    NNA provider = (NNA)providers.F(index);
                    scratch.Ic();
                    result.Ay(provider.ss(node, context, scratch));
                }
            }
            return result;
        }

        public CompositeForceProvider()
        {
            scratch = new NNW();
        }
    }


    /// <summary>
    /// Takes the providers of a node from a map of the graph.
    /// </summary>
    internal abstract class MappedCompositeForceProvider : CompositeForceProvider
    {
        protected abstract Nt GetProviderMap(Ao graph);

        /// <summary>
        /// Providers are looked up in the graph's map by node.h8(). A missing map or entry yields
        /// UM.T rather than null.
        /// </summary>
        protected override Ad GetProviders(Ngf node, NgC context)
        {
            Ao graph = context.d().@do();
            Nt providerMap = GetProviderMap(graph);
            if (providerMap == null) return UM.T;
            Ad providers = (Ad)providerMap.Q(node.h8());
            if (providers == null)
            {
                return UM.T;
            }
            return providers;
        }

        protected MappedCompositeForceProvider() { }
    }


    /// <summary>
    /// Pulls nodes toward the plane.
    /// </summary>
    internal class PlaneForceProvider : NNA
    {
        public virtual Ngb ss(Ngf node, NgC context, Ngk result)
        {
            Ngb center = node.h0();
            // Only the third component is written: minus the node's e1 coordinate times
            // NAH.b(context.h(), degree). The push therefore has the opposite sign to e1 and is
            // zero when e1 is zero.
            result.e2(-center.e1() * NAH.b(context.h(), degree));
            return result;
        }

        public virtual int GetDegree()
        {
            return degree;
        }

        public virtual void SetDegree(int value)
        {
            degree = value;
        }

        /// <summary>
        /// Second argument passed to NAH.b; default 1.
        /// </summary>
        private int degree = 1;

        public PlaneForceProvider() { }

        /// <summary>
        /// Applies the plane force, then for nodes whose hw() is true additionally calls Ax with
        /// flagValue on the result.
        /// </summary>
        public sealed class FlaggedNodeProvider : PlaneForceProvider
        {
            public double GetFlagValue()
            {
                return flagValue;
            }

            public void SetFlagValue(double value)
            {
                flagValue = value;
            }

            public override Ngb ss(Ngf node, NgC context, Ngk result)
            {
                base.ss(node, context, result);

                if (node.hw())
                {
                    result.Ax(flagValue);
                }
                return result;
            }

            private double flagValue = 1d;

            public FlaggedNodeProvider() { }
        }
    }
}
