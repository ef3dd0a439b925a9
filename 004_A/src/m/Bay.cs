/*
 * Runs an optional core layouter, then repeatedly applies a placement step and spreads the nodes
 * outward from their mean center until that step stops moving them much. gr records each node's
 * center and its size enlarged by the minimal distance, plus the area of the bounding box. It then
 * loops: it runs an Fp placement configured with the minimal distance, and measures how far the
 * placement shifted the centers from the recorded ones. While the mean shift is large relative to
 * the area, it scales all centers about their mean and writes them back. The static helpers K and
 * f return strings through table-driven state machines.
 */
using System;
using zaldaNia.jalsaTro.Algorithms.LayoutStyles;
using zaldaNia.Geometry;
using zaldania.Utils;
using zaldaNia.jalsaTro.Algorithms;
using zaldaNia.Base;
namespace M
{
    /// <summary>A layout stage that runs the core layouter and then repeatedly applies a placement step
    /// and enlarges the layout around its center until that step moves the nodes only slightly.</summary>
    public class Bay : Gy
    {
        /// <summary>Holds the value of the core layouter.</summary>
        private Gz coreLayouter;
        /// <summary>The graph in question.</summary>
        protected rH m;
        /// <summary>A random instance.</summary>
        protected KG I;
        /// <summary>x-coordinates of the node centers.</summary>
        protected double[] bxe;
        /// <summary>y-coordinates of the node centers.</summary>
        protected double[] S;
        /// <summary>Widths of the nodes, enlarged by the minimal distance if it is positive.</summary>
        protected double[] r;
        /// <summary>Heights of the nodes, enlarged by the minimal distance if it is positive.</summary>
        protected double[] o;
        /// <summary>An array containing all nodes to be layouted.</summary>
        protected rF[] bxf;     
        /// <summary>Holds the minimal distance between nodes.</summary>
        private double minimalDistance;
        /// <summary> Creates an instance with a fixed random seed.</summary>
        ///
        /// <param name="minimalDistance">
        /// the minimal distance between nodes.
        /// </param>
        public Bay(double minimalDistance) : this(new KG(42L), minimalDistance)
        {
        }
        
        /// <summary>Initializes a new instance of the <see cref="Bay" /> class.</summary>
        /// <param name="random">
        /// The random number generator.
        /// </param>
        ///
        /// <param name="minimalDistance">
        /// The distance between nodes.
        /// </param>
        public Bay(KG random, double minimalDistance)
        {
            if (random == null)
            {
                random = new KG();
            }
            I = random;
            this.minimalDistance = minimalDistance;
        }

        /// <summary> Checks if the layout process can be applied on the graph.</summary>
        ///
        /// <param name="graph"> the graph in question.</param>
        ///
        /// <returns> <code>true</code> is the graph is appropriate for this algorithm;
        /// <code>false</code> otherwise.
        /// </returns>
        public virtual bool gc(rH graph)
        {
            // Without a core layouter, every graph is accepted.
            return coreLayouter == null || coreLayouter.gc(graph);
        }
        
        /// <summary> Calculates a layout for the graph.</summary>
        ///
        /// <param name="graph"> the graph in question.</param>
        public virtual void gr(rH graph)
        {
            // The core layouter runs first, so the centers recorded below come from its result.
            if (coreLayouter != null)
            {
                coreLayouter.gr(graph);
            }
            // The cast requires graph to be a Graph, otherwise an InvalidCastException is thrown.
            // When l is below 1, the method returns before any field is assigned, so the arrays
            // keep their earlier contents.
            if (((Graph)graph).l < 1)
            {
                return;
            }

            m = graph;
            // bxf fixes the node order, and every array below is indexed in that same order.
            bxf = graph.MM();
            bxe = new double[bxf.Length];
            S = new double[bxf.Length];
            r = new double[bxf.Length];
            o = new double[bxf.Length];

            double sumX = 0;
            double sumY = 0;
            double minX = double.MaxValue;
            double minY = double.MaxValue;
            double maxX = double.MinValue;
            double maxY = double.MinValue;
            // Only a positive minimalDistance enlarges r and o; zero or negative values leave the
            // plain sizes.
            for (var index = bxf.Length - 1; index >= 0; index--)
            {
                GL layout = graph.gE(bxf[index]);
                if (minimalDistance > 0)
                {
                    r[index] = layout.B + minimalDistance;
                    o[index] = layout.h + minimalDistance;
                }
                else
                {
                    r[index] = layout.B;
                    o[index] = layout.h;
                }
                // The center is the box corner plus half the size; for example, c = 10 and B = 20
                // give centerX 20, spanning 10 to 30.
                double centerX = layout.c + layout.B / 2.0, centerY = layout.f + layout.h / 2.0;
                bxe[index] = centerX;
                sumX += centerX;
                S[index] = centerY;
                sumY += centerY;
                // The bounding box uses the unenlarged sizes, so minimalDistance does not affect
                // the area.
                double halfWidth = 0.5 * layout.B, halfHeight = 0.5 * layout.h;
                if (centerX + halfWidth > maxX)
                {
                    maxX = centerX + halfWidth;
                }
                if (centerY + halfHeight > maxY)
                {
                    maxY = centerY + halfHeight;
                }
                if (centerX - halfWidth < minX)
                {
                    minX = centerX - halfWidth;
                }
                if (centerY - halfHeight < minY)
                {
                    minY = centerY - halfHeight;
                }
            }

            // The box area is combined with 1.0 through rF.ur.ux.M before it is used as the
            // reference for movement.
            double area = rF.ur.ux.M((maxX - minX) * (maxY - minY), 1.0, 145, 'Ã');
            Fp placement = new Fp();
            placement.M = minimalDistance;
            placement.I = false;
            placement.m = true;
            placement.b = pW.o;
            // attempts-- compares before it decrements, so the checks see 10 down to 0.
            // Enlargement can happen at most ten times, and placement runs at most eleven times.
            int attempts = 10;
            bool enlarge = true;
            while (enlarge)
            {
                placement.gr(graph);
                double squaredMovement = 0;
                double maxSquaredMovement = 0;
                for (var index = bxf.Length - 1; index >= 0; index--)
                {
                    // Movement is measured between the stored centers and graph.N and graph.S
                    // after placement. The stored arrays are not refreshed from the graph here,
                    // only set by the scaling step below.
                    double dx = bxe[index] - graph.N(bxf[index]);
                    double dy = S[index] - graph.S(bxf[index]);
                    squaredMovement += dx * dx + dy * dy;
                    maxSquaredMovement = rF.ur.ux.M(maxSquaredMovement, dx * dx + dy * dy, 420, 'Ƕ');
                }
                // The sum becomes a mean over all nodes; bxf is non-empty here because of the
                // early return above.
                squaredMovement /= bxf.Length;
                // The mean movement value from pI.B is divided by 0.025 times the pI.B value of
                // the area, so a larger layout tolerates larger shifts.
                double ratio = pI.B(squaredMovement, 'ǐ', 418) / (pI.B(area, 'Τ', 982) * 0.025);
                // Because the test is negated, a NaN ratio also ends the loop.
                if (!(ratio > 1.01))
                {
                    enlarge = false;
                }
                else if (attempts-- <= 0)
                {
                    enlarge = false;
                }
                else
                {
                    // Otherwise, enlargement continues only if the pI.B value of the largest
                    // single squared shift is at least minimalDistance.
                    enlarge = pI.B(maxSquaredMovement, '\u0356', 804) >= minimalDistance;
                }
                if (enlarge)
                {
                    // The center is the mean of the stored centers. The sums are rebuilt during
                    // scaling, so the next round uses the scaled mean.
                    double centerX = sumX / bxf.Length;
                    double centerY = sumY / bxf.Length;
                    sumX = sumY = 0;
                    // The scale comes from BGB.v with 2.0 and a term that grows with the ratio;
                    // for example, if pI.B(ratio) yields 2, that term is 1.15.
                    double scale = BGB.v(2.0, 1.05 + pI.B(ratio, 'Æ', 180) * 0.05, 954, 957);
                    // Both axes are scaled, so the area grows by the square; a scale of 1.1
                    // multiplies it by 1.21.
                    area *= scale * scale;
                    for (var index = bxf.Length - 1; index >= 0; index--)
                    {
                        // Each coordinate keeps its direction from the center; for example, center
                        // 100, old 120 and scale 1.1 give 122. The result is written to the graph
                        // through graph.x and is added back into the sums.
                        sumX += bxe[index] = centerX + (bxe[index] - centerX) * scale;
                        sumY += S[index] = centerY + (S[index] - centerY) * scale;
                        graph.x(bxf[index], bxe[index], S[index]);
                    }
                }
            }
        }
        
        /// <summary>Stores the current node centers.</summary>
        protected virtual void b()
        {
            // This reads from m and bxf, which gr assigns first; calling it before that throws a
            // NullReferenceException on bxf.Length.
            for (var index = bxf.Length - 1; index >= 0; index--)
            {
                bxe[index] = m.N(bxf[index]);
                S[index] = m.S(bxf[index]);
            }
        }
        
        /// <summary>Gets or sets the core layouter.</summary>
        public virtual Gz B
        {
            get
            {
                return coreLayouter;
            }
            set
            {
                coreLayouter = value;
            }
        }

        /// <summary>
        /// Returns type.FullName or null through a table-driven switch. Case 4 compares (seed ^
        /// check) - 45 with counter: on a match it goes to a table-derived state, otherwise case 10
        /// sets null. Cases 0, 6 and 9 always lead to case 1, which returns, because check * check
        /// + check is always even. Case 2 stores type.FullName.
        /// </summary>
        internal static String K<T0>(T0 type, int seed, short check) where T0 : Type
        {
            object result = null;
            char[] firstTable = Lq.WBK.E;
            byte[] secondTable = UM.qO;
            char[] thirdTable = LB.qY;
            char[] fourthTable = zr.qH;
            int counter = 0;
            int state = secondTable[107];
            while (true)
            {
                switch (state)
                {
                    case 0:
                    case 6:
                    case 9:
                        counter++;
                        state = (check * check + check) % 2 == 0 ? 1 : 5;
                        break;
                    case 1:
                        return (String)result;
                    case 2:
                        result = type.FullName;
                        state = 9;
                        break;
                    case 3:
                    case 11:
                        state = 4;
                        break;
                    case 4:
                        state = ((seed ^ check) - 45 ^ counter) == 0 ? thirdTable[213] - 46290 : 10;
                        break;
                    case 5:
                        state = fourthTable[208] - 35754;
                        break;
                    case 8:
                        counter = 0;
                        state = secondTable[107];
                        break;
                    case 10:
                        result = null;
                        state = 9;
                        break;
                    default:
                        state = firstTable[314] - 52978;
                        break;
                }
            }
        }

        internal static String f<T0>(T0 value, int seed, short check)
        {
            System.Collections.Generic.IEnumerable<char> result = null;
            byte[] firstTable = UM.qO;
            int[] secondTable = zn.HM;
            byte[] thirdTable = vv.qt;
            int counter = 0;
            int state = secondTable[311] - 4839;
            while (true)
            {
                switch (state)
                {
                    case 0:
                    case 7:
                        result = null;
                        state = 6;
                        break;
                    case 1:
                        // The test holds only when (seed ^ check) - 66 equals counter; for
                        // example, seed 70 and check 4 give 70 ^ 4 = 66, which matches while
                        // counter is 0 and leads to case 10.
                        state = ((seed ^ check) - 66 ^ counter) == 0 ? 10 : thirdTable[59] - 246;
                        break;
                    case 2:
                    case 11:
                        state = 1;
                        break;
                    case 4:
                    case 9:
                        return (String)(object)result;
                    case 5:
                        state = secondTable[156] - 64236;
                        break;
                    case 6:
                        counter++;
                        // check * check + check is always even, so this step always leads to state
                        // 4, which returns result.
                        state = (check * check + check) % 2 == 0 ? 4 : 5;
                        break;
                    case 8:
                        counter = 0;
                        state = secondTable[311] - 4839;
                        break;
                    case 10:
                        // ToString is called through object, so a null value throws a
                        // NullReferenceException, and a value type is boxed first.
                        result = ((Object)value).ToString();
                        state = 6;
                        break;
                    default:
                        state = firstTable[65] - 227;
                        break;
                }
            }
        }
    }
}
