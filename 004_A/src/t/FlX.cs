/*
 * Positions layouter entries from graph points: the abstract base stores the graph e and the
 * layouter m, and its two nested subclasses walk the layouter's cores. Geq.b centers each entry on
 * the point given by the graph adapter, while GeN.W moves each entry toward that point by a
 * bounded step and reports the largest step. Both choose their id source and iterator the same
 * way, so an eN layouter is read through its o and J members instead of through itself.
 */
namespace t
{
    /// <summary>
    /// Base class for initializers that place nodes based on a graph and a layouter.
    /// </summary>
    internal abstract class FlX
    {

        public sealed class Geq : FlX
        {
            public Geq(Frt graph, rt layouter) : base(graph, layouter)
            {
            }

            public void b()
            {
                Yr mrIP;
                rN edgeCoreIT;
                YJ eIds;

                // When m is an eN, ids come from its o member and cores from its J member;
                // otherwise m serves as both.
                if (m is eN)
                {
                    eIds = ((eN)m).o;
                    Yt pls = ((eN)m).J;
                    edgeCoreIT = pls.tM();
                }
                else
                {
                    eIds = m;
                    edgeCoreIT = m.tM();
                }

                // assign initial positions
                while (edgeCoreIT.V)
                {
                    System.Object core = edgeCoreIT.I();
                    FFs ca = e.a(core);

                    // Cores with no adapter in e are skipped, and their entry keeps its current
                    // place.
                    if (ca != null)
                    {
                        mrIP = eIds.tU(core);
                        double mrIPHeight = mrIP.O;
                        double mrIPWidth = mrIP.o;
                        // Subtracting half the width and height turns the center point into the
                        // corner that v takes: an h1 of 100 with a width of 40 gives 80.
                        mrIP.v(ca.h1() - mrIPWidth / 2d, ca.h2() - mrIPHeight / 2d);
                    }
                }
            }
        }

        public sealed class GeN : FlX
        {
            public GeN(Frt graph, rt layouter) : base(graph, layouter)
            {
            }

            public double W(double limit, double factor)
            {
                double subranh = 0d;

                rN edgeCoreIT;
                YJ eIds;

                if (m is eN)
                {
                    eIds = ((eN) m).o;
                    Yt pls = ((eN) m).J;
                    edgeCoreIT = pls.tM();
                }
                else
                {
                    eIds = m;
                    edgeCoreIT = m.tM();
                }


                while (edgeCoreIT.V)
                {
                    System.Object core = edgeCoreIT.I();
                    FFs ca = e.a(core);

                    if (ca != null)
                    {
                        Yr mrIP = eIds.tU(core);
                        double cX = mrIP.m + mrIP.o / 2;
                        double cY = mrIP.W + mrIP.O / 2;

                        double pX = ca.h1();
                        double pY = ca.h2();

                        // now compute vector
                        double vX = pX - cX;
                        double vY = pY - cY;

                        double vlen = Ft.b(vX * vX + vY * vY, 380, 362);

                        // Entries whose center lies within 1.5 of the point are not moved and do
                        // not affect the returned value.
                        if (vlen > 1.5)
                        {
                            double miss = MV.g(limit, vlen * factor, 662, 678);

                            subranh = Vh.b(subranh, miss, 741, 670); // take the maximum
                            // Steps a distance of miss from the center along the vector toward the
                            // point, then subtracts half the size to get back to a corner.
                            double ncX = cX + miss * vX / vlen - mrIP.o / 2; // new position of node
                            double ncY = cY + miss * vY / vlen - mrIP.O / 2;

                            mrIP.v(ncX, ncY);
                        }
                    }
                }
                // Starts at 0, so the result is 0 when no entry moved.
                return subranh;
            }
        }

        /// <summary> A graph instance to work on.</summary>
        protected Frt e;
        /// <summary> A layouter instance to work on.</summary>
        protected rt m;

        /// <summary>
        /// Creates an initializer for the given graph and layouter.
        /// </summary>
        protected FlX(Frt a, rt c)
        {
            // The layouter is checked before the graph, so when both are null the message names
            // the layouter.
            if (c == null)
            {
                throw new System.ArgumentException("Layouter must not be null");
            }
            if (a == null)
            {
                throw new System.ArgumentException("LayoutGraph must not be null");
            }
            this.e = a;
            this.m = c;
        }
    }
}
