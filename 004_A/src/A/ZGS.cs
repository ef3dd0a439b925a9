/*
 * Collects one edge from each node flagged under IYC.QR, then updates the representation around
 * the target of each collected edge. S(KGS) and S(Graph) must both run before S(), which reads the
 * drawing and the embedding from the stored representation. S(double) is optional; the final
 * segment count runs only when that distance is positive.
 */
using System;


namespace A
{
	
	class ZGS
	{
        private KGS representation;
        private UBE crossings;
        private KDC nodeData;
        /// <summary>
        /// The value -1 keeps the segment step in S() off until a positive distance is set.
        /// </summary>
        private double minimalCrossingDistance = -1;

        public ZGS()
        {

        }

        public virtual void S(double distance)
        {
            minimalCrossingDistance = distance;
        }

        public virtual void S(KGS representation)
        {
            this.representation = representation;
        }

        public virtual void S(zaldaNia.jalsaTro.Algorithms.Graph source)
        {
            // When no marker is returned, no node is collected and crossings stays empty.
            OBE marked = source.RE(IYC.QR);
            crossings = new UBE();
            nodeData = new KDC(source);
            REE cursor = source.IS();
            while (cursor.O)
            {
                KSE node = cursor.RE;
                if (marked != null && marked.M(node))
                {
                    // A node whose FE is zero or less contributes AE; any other node contributes
                    // IE.
                    if (node.FE <= 0)
                    {
                        crossings.M(node.AE);
                    } else {
                        crossings.M(node.IE);
                    }
                    nodeData.J(node);
                }
                cursor.G();
            }
        }


        public virtual void S()
        {
            FZE drawing = (FZE) representation.Q();
            AGS embedding = (AGS) representation.M();
            // Declared outside the loop and never reset, so a collected edge without a match
            // reuses the last value set.
            double halfLength = 0;
            YBE edges = crossings.DS();
            while (edges.O)
            {
                ABE edge = edges.PE;
                KSE source = edge.G;
                KSE target = edge.O;

                drawing.OE(source);

                // Only the first edge around the target with a V value above zero is used, and the
                // break stops the scan there. If no edge qualifies, the collected edge only gets
                // drawing.OE(source).
                YBE around = target.JE();
                while (around.O)
                {
                    ABE other = around.PE;

                    SGS direction = representation.SE(other);
                    int count = representation.V(other);

                    if (count > 0)
                    {
                        ABE reverse = embedding.U(embedding.M(other));
                        drawing.OE(edge);
                        embedding.S(edge, reverse, null);
                        drawing.HE(edge, other, null, EEE.S, EEE.S);
                        ABE partner = embedding.U(edge);
                        embedding.V(edge);
                        embedding.H(partner);

                        // Each of the four SGS directions sets its own two-symbol string and the
                        // values 1, count - 1 and 4. bda and bdc take half of SN for the source,
                        // while bdb and bdd take half of CN. Any other direction throws
                        // InvalidOperationException.
                        if (direction.P(SGS.bda))
                        {
                            representation.S(edge, "<^");
                            representation.P(other, 1);
                            representation.P(edge, count - 1);
                            representation.P(partner, 4);
                            halfLength = drawing.SN(source) * 0.5;
                        }
                        else
                        {
                            if (direction.P(SGS.bdc))
                            {
                                representation.S(edge, ">_");
                                representation.P(other, 1);
                                representation.P(edge, count - 1);
                                representation.P(partner, 4);
                                halfLength = drawing.SN(source) * 0.5;
                            }
                            else
                            {
                                if (direction.P(SGS.bdb))
                                {
                                    representation.S(edge, "^>");
                                    representation.P(other, 1);
                                    representation.P(edge, count - 1);
                                    representation.P(partner, 4);
                                    halfLength = drawing.CN(source) * 0.5;
                                }
                                else
                                {
                                    if (direction.P(SGS.bdd))
                                    {
                                        representation.S(edge, "_<");
                                        representation.P(other, 1);
                                        representation.P(edge, count - 1);
                                        representation.P(partner, 4);
                                        halfLength = drawing.CN(source) * 0.5;
                                    }
                                    else
                                    {
                                        throw new System.InvalidOperationException("Unknown direction!");
                                    }
                                }
                            }
                        }

                        representation.T(edge);
                        break;
                    }

                    around.G();
                }

                if (minimalCrossingDistance > 0)
                {
                    representation.EE(edge);
                    ABE middle = source.AE.G.GE(target);

                    // Example: halfLength 25 and distance 10 give Ceiling(2.5) = 3, which is
                    // stored on middle and on embedding.U(middle).
                    int segments = MAC.S(System.Math.Ceiling(halfLength / minimalCrossingDistance));
                    representation.S(middle, segments);
                    representation.S(embedding.U(middle), segments);
                }

                edges.G();
            }

        }
	}
}
