/*
 * Computes a three-dimensional force on one node by summing contributions from the edges of every
 * other node, and writes the total into the caller's result vector. MM walks the nodes of the
 * context's graph and follows each node's edge chain through l and p. For each edge it relates the
 * node's offset from the edge's source to the edge vector. The strength setting feeds both the
 * per-edge weight and the side of an optional filter square, and the area flag switches that
 * filter on. The static w runs a separate table-driven state machine.
 */
using System;
using zaldaNia.jalsaTro.Algorithms;
using Abe;
namespace M
{
    /// <summary>
    /// A calculator for the repulsion between a node and the edges of other nodes.
    /// </summary>
    internal sealed class BaH : Baj
    {
        /// <summary>Holds whether only edges inside the area around the node are considered.</summary>
        private bool useArea;
        
        /// <summary>Holds the value of strength.</summary>
        private double strength = 50;

        /// <summary>Checks whether only edges inside the area around the node are considered.</summary>
        /// <returns>whether the area is used.</returns>
        public bool b()
        {
            return this.useArea;
        }

        /// <summary>Returns the strength for this unit.</summary>
        /// <returns>the strength</returns>
        public double a()
        {
            return this.strength;
        }

        /// <summary>Sets the strength of <see langword="this" /> unit.</summary>
        /// <param name="value">the strength to set</param>
        public void a(double value)
        {
            this.strength = value;
        }

        /// <summary>Sets whether <see langword="this" /> unit considers only edges inside the area around the node.</summary>
        /// <param name="value">
        /// Indicator value that is true, if the area
        /// will be used.
        /// </param>
        public void a(bool value)
        {
            this.useArea = value;
        }
        
        /// <param name="result">
        /// The vector that receives the force.
        /// </param>
        public Bad MM(Baq nodeData, BaM context, BaI result)
        {
            rF node = nodeData.h8();
            BBp data = context.d();
            double nodeX, nodeY, nodeZ;
            Bad position = nodeData.h0();
            nodeX = position.ex();
            nodeY = position.ez();
            nodeZ = position.e1();
            // The filter square is centred on the node with a side of twice this radius. With the
            // default strength of 50 the radius is 250, so the square starts 250 left of and above
            // the node and measures 500 by 500. It is built even when the area flag is off, and it
            // uses only x and y.
            double radius = strength * 5;
            Bd.Ws area = new Bd.Ws(nodeX - radius, nodeY - radius, 2 * radius, 2 * radius);
            double forceX = 0;
            double forceY = 0;
            double forceZ = 0;
            // Every node of the graph is visited. The current node itself, and nodes whose edge
            // chain starts with null, are skipped before any position is read.
            for (rG cursor = context.d().@do().Mg(); cursor.I; cursor.X())
            {
                rF other = cursor.a;
                if (other == node || other.l == null)
                {
                    continue;
                }
                Bad sourcePosition = data.Xl(other).h0();
                double sourceX, sourceY, sourceZ;
                // The offset points from the other node to the current node. The source
                // coordinates are kept for the edge vector and for the area test below.
                double dx = nodeX - (sourceX = sourcePosition.ex());
                double dy = nodeY - (sourceY = sourcePosition.ez());
                double dz = nodeZ - (sourceZ = sourcePosition.e1());
                // The squared distance passes through pI.B and is then combined with 0.001 through
                // rF.ur.ux.M. Its inverse is taken once and shared by all edges of this source.
                double distance = rF.ur.ux.M(pI.B(dx * dx + dy * dy + dz * dz, 'Ê', 184), 0.001, 634, 'Ȩ');
                double inverseDistance = 1 / distance;
                for (Bz edge = other.l; edge != null; edge = edge.p)
                {
                    if (node == edge.m)
                    {
                        continue;
                    }
                    double edgeValue = data.XI(edge).al();
                    // range and edgeStrength do not depend on the edge's target; they combine
                    // strength, nodeData.ia() and the value read for the edge through data.XI.
                    double range = strength + nodeData.ia();
                    double edgeStrength = pI.B(range * range + edgeValue * edgeValue, 'ύ', 959);
                    Bad targetPosition = data.Xl(edge.m).h0();
                    // With the area flag set, an edge is dropped when area.J rejects its source
                    // and target x and y; z plays no part in this test.
                    if (this.useArea && !area.J(sourceX, sourceY, targetPosition.ex(), targetPosition.ez()))
                    {
                        continue;
                    }
                    double edgeX = targetPosition.ex() - sourceX;
                    double edgeY = targetPosition.ez() - sourceY;
                    double edgeZ = targetPosition.e1() - sourceZ;
                    double edgeLength = pI.B(edgeX * edgeX + edgeY * edgeY + edgeZ * edgeZ, 'Ķ', 324);
                    // Edges whose edgeLength is below 0.001 are skipped, so the divisions by
                    // edgeLength that follow stay away from zero.
                    if (edgeLength < 0.001)
                    {
                        continue;
                    }
                    double inverseLength = 1 / edgeLength;
                    // offset is minus the dot product of the offset and edge vectors divided by
                    // edgeLength squared, so the perpendicular vector is the offset minus that
                    // multiple of the edge vector. For example, d = (3, 4, 0), e = (10, 0, 0) and
                    // edgeLength 10 give projection 3, offset -0.3 and perpendicular (0, 4, 0).
                    double projection = (dx * edgeX + dy * edgeY + dz * edgeZ) * inverseLength;
                    double offset = -projection * inverseLength;
                    double perpendicularX = dx + offset * edgeX;
                    double perpendicularY = dy + offset * edgeY;
                    double perpendicularZ = dz + offset * edgeZ;
                    double perpendicularSquare = perpendicularX * perpendicularX + perpendicularY * perpendicularY + perpendicularZ * perpendicularZ;
                    // The squared perpendicular is clamped to at least 0.001 because across
                    // divides by it, so a node lying on the edge line still gets a finite value.
                    if (perpendicularSquare < 0.001)
                    {
                        perpendicularSquare = 0.001;
                    }
                    double negativeProjection = -projection;
                    // remaining is edgeLength minus projection; in the example above it is 7. Its
                    // square plus the perpendicular square feeds the inverse used for the target
                    // end.
                    double remaining = negativeProjection + edgeLength;
                    double inverseTargetDistance = 1 / pI.B(remaining * remaining + perpendicularSquare, 'ʼ', 718);
                    // Each edge adds the edge vector times along plus the perpendicular vector
                    // times across. Both terms are differences between target-end and source-end
                    // values, scaled by edgeStrength.
                    double along = (inverseTargetDistance - inverseDistance) * inverseLength * edgeStrength;
                    double across = (remaining * inverseTargetDistance - negativeProjection * inverseDistance) * edgeStrength / perpendicularSquare;
                    forceX += edgeX * along + perpendicularX * across;
                    forceY += edgeY * along + perpendicularY * across;
                    forceZ += edgeZ * along + perpendicularZ * across;
                }
            }
            // The sums overwrite result rather than adding to it, so any earlier content of result
            // is replaced; if no edge contributes, result becomes zero.
            result.Mn(forceX, forceY, forceZ);
            return result;
        }
        
        /// <summary>
        /// Loops over a switch until case 2 or 4 returns, and several next states come from static
        /// table entries. Case 8 tests whether (seed ^ check) - 29 equals counter, because an
        /// exclusive or is zero only for equal operands; seed 29 with check 0 passes while counter
        /// is 0. On failure, case 5 stores a fixed constant. Case 3 stores Math.Atan2(y, x).
        /// </summary>
        internal static double w(double y, double x, int seed, short check)
        {
            double result = 0;
            int parity = 0;
            int[] firstTable = BMj.qE;
            char[] secondTable = zr.qH;
            byte[] thirdTable = vv.qt;
            char[] fourthTable = BBL.Hr;
            int counter = 0;
            int state = 8;
            while (true)
            {
                switch (state)
                {
                    case 0:
                        // parity is check plus check squared, which is the product of check and
                        // check + 1 and is therefore always even, so this case always takes the
                        // secondTable branch.
                        state = parity % 2 != 0 ? thirdTable[446] - 190 : secondTable[69] - 36472;
                        break;
                    case 1:
                        state = fourthTable[349] - 14451;
                        break;
                    case 2:
                    case 4:
                        return result;
                    case 3:
                        result = System.Math.Atan2(y, x);
                        state = 10;
                        break;
                    case 5:
                        result = 0.4382302680738512;
                        state = secondTable[289] - 35493;
                        break;
                    case 6:
                    case 10:
                        counter++;
                        parity = check + check * check;
                        state = 0;
                        break;
                    case 7:
                    case 9:
                        counter = 0;
                        state = 8;
                        break;
                    case 8:
                        state = ((seed ^ check) - 29 ^ counter) == 0 ? firstTable[497] - 43896 : 5;
                        break;
                    default:
                        state = 9;
                        break;
                }
            }
        }
    }
}
