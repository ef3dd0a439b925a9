/*
 * Moves item boxes toward target points supplied by a layouter. The abstract base checks and
 * stores the layouter and the graph. CenterPlacer puts each box's centre on its target, while
 * StepPlacer moves each centre part of the way and reports a combined step size. For an MF graph,
 * both placers take items from its y and boxes from its R; otherwise they take both from the graph
 * itself. Items for which the layouter returns no target are left in place.
 */
using System;
using zaldaNia.jalsaTro.Algorithms;
namespace k
{
    internal abstract class ciV
    {
        protected cFd Layouter;
        protected Xa TargetGraph;

        protected ciV(cFd layouter, Xa graph)
        {
            // Null arguments raise ArgumentException rather than ArgumentNullException, and the
            // graph is checked before the layouter.
            if (graph == null)
            {
                throw new ArgumentException("LayoutGraph must not be null");
            }
            if (layouter == null)
            {
                throw new ArgumentException("Layouter must not be null");
            }
            Layouter = layouter;
            TargetGraph = graph;
        }

        public sealed class CenterPlacer : ciV
        {
            public CenterPlacer(cFd layouter, Xa graph) : base(layouter, graph)
            {
            }

            public void Apply()
            {
                Hz cursor;
                iW boundsSource;
                if ((object)TargetGraph is MF)
                {
                    Fz inner = ((MF)(object)TargetGraph).y;
                    boundsSource = ((MF)(object)TargetGraph).R;
                    cursor = inner.NS();
                }
                else
                {
                    cursor = TargetGraph.NS();
                    boundsSource = TargetGraph;
                }
                while (cursor.W)
                {
                    object item = cursor.X();
                    cHO target = Layouter.a(item);
                    if (target != null)
                    {
                        FF box = boundsSource.ND(item);
                        double height = box.p;
                        double width = box.P;
                        // Setting the corner to the target minus half the width and height centres
                        // the box; a 40×20 box with target (100, 50) goes to (80, 40).
                        box.w(target.h1() - width / 2.0, target.h2() - height / 2.0);
                    }
                }
            }
        }

        public sealed class StepPlacer : ciV
        {
            public StepPlacer(cFd layouter, Xa graph) : base(layouter, graph)
            {
            }

            /// <summary>
            /// maxStep starts at 0 and is combined with each step through cyH.u, so the method
            /// returns 0 when no item moves.
            /// </summary>
            public double Apply(double limit, double factor)
            {
                Hz cursor;
                iW boundsSource;
                if ((object)TargetGraph is MF)
                {
                    Fz inner = ((MF)(object)TargetGraph).y;
                    boundsSource = ((MF)(object)TargetGraph).R;
                    cursor = inner.NS();
                }
                else
                {
                    cursor = TargetGraph.NS();
                    boundsSource = TargetGraph;
                }
                double maxStep = 0.0;
                while (cursor.W)
                {
                    object item = cursor.X();
                    cHO target = Layouter.a(item);
                    if (target != null)
                    {
                        FF box = boundsSource.ND(item);
                        double centerX = box.j + box.P / 2.0;
                        double centerY = box.h + box.p / 2.0;
                        double targetX = target.h1();
                        double targetY = target.h2();
                        double dx = targetX - centerX;
                        double dy = targetY - centerY;
                        double distance = Hg.FH.Fs.S(dx * dx + dy * dy, 'ʏ', '˰');
                        // Items within 1.5 of their target are not moved, which also keeps
                        // distance well away from zero in the divisions below.
                        if (distance > 1.5)
                        {
                            double step = NF.xH.j(limit, distance * factor, 930, 'λ');
                            maxStep = cyH.u(maxStep, step, 'Ë', 173);
                            // The centre moves step units along the unit direction to the target,
                            // and half the box size is then subtracted to get the corner. For
                            // example, centre (0, 0), target (3, 4) and step 2 give a new centre
                            // of (1.2, 1.6).
                            double newX = centerX + step * dx / distance - box.P / 2.0;
                            double newY = centerY + step * dy / distance - box.p / 2.0;
                            box.w(newX, newY);
                        }
                    }
                }
                return maxStep;
            }
        }
    }
}
