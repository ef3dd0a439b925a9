using Yp;
using System;

namespace K
{
    internal sealed partial class owQ : okE
    {
        /// <summary>
        /// The same layouter that owR passes in; x hands stage back to it.
        /// </summary>
        private readonly oki layouter;

        /// <summary>
        /// Handed to the layout graph's cR and cleared by x.
        /// </summary>
        private YB fixedGroupNodes;

        private aea stage;

        internal owQ(oki layouter)
        {
            this.layouter = layouter;
        }

        /// <summary>
        /// Reads the provider registered under owR.W. When none is registered, it falls back to the
        /// value EJ.cc builds from true.
        /// </summary>
        private Yk k(kJ graph)
        {
            Yk provider = graph.py(owR.W);
            if (provider == null)
            {
                provider = EJ.cc((object) true);
            }

            return provider;
        }

        /// <summary>
        /// Releases per-run state. Each field is handed back once and then set to null, so a second
        /// call does nothing. owR's aeR calls this from rA.
        /// </summary>
        internal void x(okf layoutGraph)
        {
            if (fixedGroupNodes != null)
            {
                layoutGraph.@do().cR(fixedGroupNodes);
                fixedGroupNodes = null;
            }

            if (stage != null)
            {
                layouter.b((okA) stage);
                stage = null;
            }
        }

        internal static string F(sbyte value, short first, short second)
        {
            System.ICloneable result = null;
            int accumulator = 0;
            int counter = 0;
            int state = 11;
            byte[] bytes = ofg.uh;
            char[] chars = owE.uc;
            char[] table = onE.K;
            while (true)
            {
                switch (state)
                {
                    case 0:
                        result = null;
                        state = 7;
                        break;
                    case 1:
                        state = ((first ^ second) - 18 ^ counter) == 0 ? chars[325] - 19877 : 0;
                        break;
                    case 2:
                    case 3:
                        accumulator = first + accumulator;
                        state = 8;
                        break;
                    case 5:
                        result = Convert.ToString(value);
                        state = 7;
                        break;
                    case 6:
                        state = 1;
                        break;
                    case 7:
                        counter++;
                        accumulator = first * first;
                        accumulator = first + accumulator;
                        state = 8;
                        break;
                    case 8:
                        state = accumulator % 2 == 0 ? table[323] - 32442 : 1;
                        break;
                    case 10:
                        return (string) result;
                    case 11:
                        counter = 0;
                        state = bytes[22] - 56;
                        break;
                    default:
                        state = 11;
                        break;
                }
            }
        }

        /// <summary>
        /// Stage whose QQ returns the provider given at construction, whatever graph is passed.
        /// </summary>
        internal sealed class aea : owk
        {
            private readonly Yk provider;

            internal aea(Yk provider)
            {
                this.provider = provider;
            }

            protected override Yk QQ(kJ graph)
            {
                return provider;
            }
        }

        /// <summary>
        /// Rectangle force like oEd, but measured from the centre outward. Inside the inner area it
        /// points away from the centre, and in the band between the inner area and the border it
        /// points toward the nearer border. Outside the rectangle it calls bG on result.
        /// </summary>
        internal sealed class aeM : okA
        {
            private double width;

            private double height;

            private double x;

            private double y;

            /// <summary>
            /// Cached centre, recomputed by the setters and P.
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

            public double e()
            {
                return margin;
            }

            public void d(double value)
            {
                margin = value;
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

            public void e(double value)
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

            public double d()
            {
                return y;
            }

            public void c(double value)
            {
                y = value;
                centerY = value + height / 2;
            }

            private double margin = 50;

            public aeM()
            {
                centerX = x + width / 2;
                centerY = y + height / 2;
            }

            public aeM(double x, double y, double width, double height, double margin)
            {
                centerX = this.x + this.width / 2;
                centerY = this.y + this.height / 2;
                P(x, y, width, height);
                this.margin = margin;
            }

            /// <summary>
            /// Pushes a node toward the border of the rectangle. Offsets are taken from the centre.
            /// </summary>
            public okg ww(okB node, okw context, okM result)
            {
                okg position = node.h0();
                if (width <= 0 || height <= 0)
                {
                    return result;
                }

                double innerWidth = width - 2 * margin;
                double innerHeight = height - 2 * margin;
                double dx = position.ex() - centerX;
                double dy = position.ez() - centerY;
                // Outside the full rectangle on either axis, as measured by dC.w against the half
                // extents, result gets bG.
                if (dC.w(dx, 694, 701) > width / 2 || dC.w(dy, 697, 690) > height / 2)
                {
                    result.bG();
                    return result;
                }

                // Inside the inner area on both axes, result is set to the offset from the centre
                // and bC is called.
                if (dC.w(dx, 416, 427) <= innerWidth / 2 && dC.w(dy, 857, 850) <= innerHeight / 2)
                {
                    result.wI(dx, dy, 0);
                    result.bC();
                    return result;
                }

                double toBorderX = 0;
                double toBorderY = 0;
                // For a side band, take width 500, margin 50 and centerX 250. A node at ex() 480
                // has dx 230, over innerWidth/2 = 200, so toBorderX is 20, and when dy stays
                // inside, result becomes (0.4, 0, 0).
                if (dx > innerWidth / 2)
                {
                    toBorderX = width / 2 - dx;
                    if (dC.w(dy, 736, 747) <= innerHeight / 2)
                    {
                        result.wI(toBorderX / margin, 0, 0);
                        return result;
                    }
                }
                else if (dx < -innerWidth / 2)
                {
                    toBorderX = -width / 2 - dx;
                    if (dC.w(dy, 362, 353) <= innerHeight / 2)
                    {
                        result.wI(toBorderX / margin, 0, 0);
                        return result;
                    }
                }

                // Reached only when the x tests did not return; toBorderX from above is kept for
                // the corner case.
                if (dy > innerHeight / 2)
                {
                    toBorderY = height / 2 - dy;
                    if (dC.w(dx, 317, 310) <= innerWidth / 2)
                    {
                        result.wI(0, toBorderY / margin, 0);
                        return result;
                    }
                }
                else if (dy < -innerHeight / 2)
                {
                    toBorderY = -height / 2 - dy;
                    if (dC.w(dx, 527, 516) <= innerWidth / 2)
                    {
                        result.wI(0, toBorderY / margin, 0);
                        return result;
                    }
                }

                // In the corner zone, both border distances are set. cornerX and cornerY are
                // measured from the margin, and a YM.a value above margin sends result to bG.
                double cornerX = margin - dC.w(toBorderX, 548, 559);
                double cornerY = margin - dC.w(toBorderY, 95, 84);
                double distance = YM.a(cornerX * cornerX + cornerY * cornerY, 'w', 92);
                if (distance > margin)
                {
                    result.bG();
                    return result;
                }

                // Strength falls from 1 to 0 as distance rises to margin, and it is passed to jQ
                // after bC.
                double strength = 1 - distance / margin;
                result.wI(toBorderX, toBorderY, 0);
                result.bC();
                result.jQ(strength);
                return result;
            }
        }
    }
}
