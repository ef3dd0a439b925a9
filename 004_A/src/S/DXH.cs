/*
 * Generates candidate cut lines for DXf. V pairs every anchor with every node and turns their
 * coordinate differences into horizontal and vertical lines that fall inside a box. Each line is
 * tagged with an integer distance to a reference point. S is a small numeric helper that DXf uses
 * when sizing node ranges.
 */
namespace S
{
    internal sealed class DXH
    {
        public DXO V(KX router, eK nodes, eK anchorNodes, DXf.NVK bbox, DR min, bool forceOuter)
        {
            DXO trace = new DLX(DXs.NVr.h);
            Ds anchorRange = RG.H(router, anchorNodes.H());
            Ds nodeRange = RG.H(router, nodes.H());
            KH yOffsets = new KH();
            KH xOffsets = new KH();
            // num2 to num5 are the line endpoints: the node range's L/A and D/j edges pushed
            // outward by router.H times anchorRange.u or anchorRange.G. Example: L 0, A 100, H 0.5
            // and u 40 give horizontal lines from x -20 to 120.
            double num2 = nodeRange.L - ((zaldaNia.jalsaTro.Algorithms.Graph) router).H * anchorRange.u;
            double num3 = nodeRange.A + ((zaldaNia.jalsaTro.Algorithms.Graph) router).H * anchorRange.u;
            double num4 = nodeRange.D - ((zaldaNia.jalsaTro.Algorithms.Graph) router).H * anchorRange.G;
            double num5 = nodeRange.j + ((zaldaNia.jalsaTro.Algorithms.Graph) router).H * anchorRange.G;
            bool found = false;
            eR anchorEnumerator = anchorNodes.H();
            while (anchorEnumerator.L)
            {
                eP anchor = anchorEnumerator.A;
                eR nodesEnumerator = nodes.H();
                while (nodesEnumerator.L)
                {
                    eP node = nodesEnumerator.A;
                    double yOffset = router.Q(node) - router.Q(anchor);
                    // A pair is skipped whenever yOffsets.Add returns false. Only horizontal lines
                    // set found.
                    if (yOffsets.Add(yOffset))
                    {
                        double y = anchorRange.E + yOffset;
                        // The line is kept only inside bbox's vertical extent, bounds inclusive.
                        // Example: E 50, offset 30, bbox.D 60 and height 40 give y 80, which is
                        // accepted.
                        if (y >= bbox.D && y <= bbox.D + ((Dy) bbox).D)
                        {
                            int distance;
                            // With forceOuter the distance comes from the node's Q minus min.b_
                            // through DLP.NXB.b. Otherwise DR.Q measures from the node's router.H
                            // point to min.
                            if (forceOuter)
                            {
                                distance = eC.De(DLP.NXB.b(router.Q(node) - min.b_, 10, 5));
                            }
                            else
                            {
                                distance = eC.De(DR.Q(router.H(node), min));
                            }

                            found = true;
                            trace.Add(new DXs.NVr(new DR(num2, y), new DR(num3, y), distance));
                        }
                    }

                    double xOffset = router.U(node) - router.U(anchor);
                    if (xOffsets.Add(xOffset))
                    {
                        double x = anchorRange.N + xOffset;
                        if (x >= bbox.c_ && x <= bbox.c_ + ((Dy) bbox).L)
                        {
                            // Vertical lines ignore forceOuter and always use the DR.Q distance.
                            int distance = eC.De(DR.Q(router.H(node), min));
                            trace.Add(new DXs.NVr(new DR(x, num4), new DR(x, num5), distance));
                        }
                    }

                    nodesEnumerator.h();
                }

                anchorEnumerator.h();
            }

            // Fallback: when forceOuter is set and no horizontal line lay inside bbox, one line is
            // placed at the y of bbox's center point.
            if (!found && forceOuter)
            {
                double num = bbox.a().b_;
                int r2 = eC.De(DLP.NXB.b(num - min.b_, 784, 799));
                trace.Add(new DXs.NVr(new DR(num2, num), new DR(num3, num), r2));
            }

            return trace;
        }

        public DXH()
        {
        }

        /// <summary>
        /// A state machine that starts at state 9, which zeroes counter. State 2 stores
        /// Math.Min(num7, num2) when ((char2 ^ short1) - 5) ^ counter is zero, and otherwise the
        /// constant 0.7528314181508522. Later states are read from lookup tables, and state 5
        /// returns result.
        /// </summary>
        internal static double S(double num7, double num2, char char2, short short1)
        {
            double result = 0;
            int counter = 0;
            char[] array = DnT.Ntz.H;
            int[] array2 = Dn.Tr;
            int[] array3 = eP.qK.qS.TS;
            int state = 9;
            while (true)
            {
                switch (state)
                {
                    case 0:
                        state = array2[126] - 25604;
                        break;
                    case 2:
                    case 3:
                        state = ((((char2 ^ short1) - 5) ^ counter) == 0) ? 4 : 11;
                        break;
                    case 4:
                        result = System.Math.Min(num7, num2);
                        state = array3[37] - 64070;
                        break;
                    case 5:
                        return result;
                    case 7:
                    case 10:
                        state = 2;
                        break;
                    case 8:
                        counter++;
                        state = array2[126] - 25604;
                        break;
                    case 9:
                        counter = 0;
                        state = 2;
                        break;
                    case 11:
                        result = 0.7528314181508522;
                        state = array2[220] - 7503;
                        break;
                    default:
                        state = array[363] - 65127;
                        break;
                }
            }
        }
    }
}
