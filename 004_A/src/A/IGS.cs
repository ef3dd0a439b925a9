/*
 * Takes flagged edges out of a graph, holds them, and later puts each one back around the node it
 * points to, in a rotation chosen for that node. S(Graph) walks the source edges and moves every
 * edge whose BE flag is set into hiddenEdges. S(KGS) stores the representation and reads the
 * embedding and graph from it. S() needs both of these calls first: it groups the held edges by
 * the U value of their O node, then gives each group to Reinsert with the orientation that
 * BestOrientation picks for that node.
 */
using System;

namespace A
{
	
	class IGS
	{
        /// <summary>
        /// These four orientation indices come from SGS in the static constructor. They index both
        /// TARGET_ORDER and the rows returned by representation.L.
        /// </summary>
        private static readonly int FIRST_ORIENTATION;
        private static readonly int SECOND_ORIENTATION;
        private static readonly int THIRD_ORIENTATION;
        private static readonly int FOURTH_ORIENTATION;

        /// <summary>
        /// Holds four rotations of "^&gt;_&lt;", one per orientation index. The four indices must
        /// be distinct and within 0..3, or the assignments below throw or overwrite each other.
        /// </summary>
        private static readonly String[] TARGET_ORDER;


        private UBE hiddenEdges;
        private AGS embedding;
        private KGS representation;
        private zaldaNia.jalsaTro.Algorithms.Graph graph;


        static IGS()
        {
            FIRST_ORIENTATION = SGS.bda.P();
            SECOND_ORIENTATION = SGS.bdb.P();
            THIRD_ORIENTATION = SGS.bdc.P();
            FOURTH_ORIENTATION = SGS.bdd.P();
            TARGET_ORDER = new String[4];
            TARGET_ORDER[FIRST_ORIENTATION] = "^>_<";
            TARGET_ORDER[SECOND_ORIENTATION] = ">_<^";
            TARGET_ORDER[THIRD_ORIENTATION] = "_<^>";
            TARGET_ORDER[FOURTH_ORIENTATION] = "<^>_";
        }

        public IGS()
        {
            hiddenEdges = new UBE();
        }

        public virtual void S(zaldaNia.jalsaTro.Algorithms.Graph source)
        {
            YBE cursor = source.ZS();
            while (cursor.O)
            {
                // Flagged edges are stored in hiddenEdges before source.YE is called, so S() can
                // reach them later.
                if (cursor.PE.BE)
                {
                    hiddenEdges.EE(cursor.PE);
                    source.YE(cursor.PE);
                }
                cursor.G();
            }
        }

        public virtual void S(KGS representation)
        {
            this.representation = representation;
            embedding = (AGS)this.representation.M();
            graph = embedding.Q();
        }


        /// <summary>
        /// Scores the four pairs of neighbouring orientations (first+second, second+third,
        /// third+fourth, fourth+first). Each score is column 0 of the pair's first row plus column
        /// 2 of its second row. It returns the first orientation of the lowest-scoring pair; equal
        /// scores go to the lower summed count, and full ties keep the earlier pair. Example: alpha
        /// 2 with count 3 and beta 2 with count 1 gives SECOND_ORIENTATION.
        /// </summary>
        private SGS BestOrientation(KSE node)
        {
            int[][] crossings = representation.L(node);
            int[] counts = representation.EE(node);
            int alpha = crossings[FIRST_ORIENTATION][0] + crossings[SECOND_ORIENTATION][2];
            int alphaCount = counts[FIRST_ORIENTATION] + counts[SECOND_ORIENTATION];
            int beta = crossings[SECOND_ORIENTATION][0] + crossings[THIRD_ORIENTATION][2];
            int betaCount = counts[SECOND_ORIENTATION] + counts[THIRD_ORIENTATION];
            int gamma = crossings[THIRD_ORIENTATION][0] + crossings[FOURTH_ORIENTATION][2];
            int gammaCount = counts[THIRD_ORIENTATION] + counts[FOURTH_ORIENTATION];
            int delta = crossings[FOURTH_ORIENTATION][0] + crossings[FIRST_ORIENTATION][2];
            int deltaCount = counts[FOURTH_ORIENTATION] + counts[FIRST_ORIENTATION];
            int best = alpha;
            int bestD = alphaCount;
            int bestIndex = FIRST_ORIENTATION;
            if (beta < best || (beta == best && betaCount < bestD))
            {
                best = beta;
                bestD = betaCount;
                bestIndex = SECOND_ORIENTATION;
            }
            if (gamma < best || (gamma == best && gammaCount < bestD))
            {
                best = gamma;
                bestD = gammaCount;
                bestIndex = THIRD_ORIENTATION;                
            }
            if (delta < best || (delta == best && deltaCount < bestD))
            {
                best = delta;
                bestD = deltaCount;
                bestIndex = FOURTH_ORIENTATION;
            }
            return SGS.S(bestIndex);
        }

        /// <summary>
        /// Reinserts one group as a chain around node. The first edge goes before the neighbour
        /// found after the pivot, or on its own when there is no pivot; each later edge follows the
        /// partner of the edge before it. A null or empty group does nothing.
        /// </summary>
        private void Reinsert(KSE node, SGS orientation, UBE edges)
        {
            if (edges != null && edges.Count != 0)
            {
                ABE pivot = null;
                // The pivot is the first edge around node whose representation.V value is above
                // zero.
                YBE cursor = node.JE();
                while (cursor.O)
                {
                    if (representation.V(cursor.PE) > 0)
                    {
                        pivot = cursor.PE;
                        break;
                    }
                    cursor.G();
                }

                ABE previous = null;
                ABE next = null;
                if (pivot != null)
                {
                    SGS pivotOrientation = representation.SE(pivot);
                    YBE around = node.JE(pivot);
                    // Walks at most CE edges from the pivot and stops at the first edge whose
                    // orientation comes after the target orientation in the cycle that starts at
                    // the pivot's orientation. previous is the last edge passed, and next becomes
                    // the edge after it.
                    for (int i = 0; i < around.CE; i++)
                    {
                        ABE current = around.PE;
                        if (this.Precedes(pivotOrientation, representation.SE(current), orientation))
                        {
                            break;
                        }
                        previous = current;
                        around.LE();
                    }
                    around = node.JE(previous);
                    around.LE();
                    next = around.PE;
                }

                ABE first = edges.US();
                graph.OE(first);
                ABE firstPartner;
                if (pivot != null)
                {
                    embedding.P(next, first);
                    firstPartner = representation.D(first);
                    representation.S(first, TARGET_ORDER[orientation.P()]);
                    representation.T(first);
                    // The first edge gets the cyclic distance from previous, its partner gets 1,
                    // and next gets the distance from that partner.
                    representation.P(first, this.OrderDistance(previous, first));
                    representation.P(firstPartner, 1);
                    representation.P(next, this.OrderDistance(firstPartner, next));
                    embedding.O();
                }
                else
                {
                    firstPartner = embedding.D(first);
                    representation.S(first, TARGET_ORDER[orientation.P()]);
                    representation.T(first);
                    // Without a pivot, the first edge takes the value 3, and the embedding is
                    // finished with embedding.H and embedding.T instead of embedding.O.
                    representation.P(first, 3);
                    representation.P(firstPartner, 1);
                    embedding.H();
                    embedding.T(embedding.J().FE());
                }

                previous = first;
                next = firstPartner;
                // Every further edge is attached after the partner of the previous one. It gets 0,
                // its partner gets 1, and the preceding partner is reset to 0.
                YBE rest = edges.DS();
                while (rest.O)
                {
                    ABE edge = rest.PE;
                    graph.OE(edge);
                    embedding.P(next, edge);
                    ABE partner = representation.D(edge);
                    representation.S(edge, TARGET_ORDER[orientation.P()]);
                    representation.T(edge);
                    representation.P(edge, 0);
                    representation.P(partner, 1);
                    representation.P(next, 0);
                    embedding.O();
                    previous = edge;
                    next = partner;
                    rest.G();
                }
            }
        }

        /// <summary>
        /// Tells whether first lies after second when the symbols are read cyclically from start;
        /// the doubled string lets the search wrap. Example: start "^" (0), first "&gt;" (1),
        /// second "_" (2) gives false.
        /// </summary>
        private bool Precedes(SGS start, SGS first, SGS second)
        {
            String str = "^>_<^>_<";
            int startIndex = str.IndexOf(start.ToString());
            int firstIndex = str.IndexOf(first.ToString(), startIndex);
            int secondIndex = str.IndexOf(second.ToString(), startIndex);
            return firstIndex > secondIndex;
        }

        /// <summary>
        /// Returns how many steps forward, 0 to 3, the leading symbol of to lies after that of from
        /// in the cycle. Example: from '&gt;' at 1 and to '^' found at 4 give 3.
        /// </summary>
        private int OrderDistance(ABE from, ABE to)
        {
            String str = "^>_<^>_<";
            char fromChar = representation.L(from)[0];
            char toChar = representation.L(to)[0];
            int fromIndex = str.IndexOf(fromChar);
            int toIndex = str.IndexOf(toChar, fromIndex);
            return toIndex - fromIndex;
        }

	    public virtual void S()
        {
            // Indexed by a node's U value, so every U reached here must be below graph.BS.
            UBE[] junctions = new UBE[graph.BS];
            
           
            YBE bendsIt = hiddenEdges.DS();
            while (bendsIt.O)
            {
                ABE bend = bendsIt.PE;
                embedding.V(bend);
                int index = bend.O.U;
                if (junctions[index] == null)
                {
                    junctions[index] = new UBE();
                }
                junctions[index].M(bend);                               
                bendsIt.G();
            }

            // Nodes are handled in the order graph.IS yields them, and nodes without held edges
            // are skipped.
            REE cursor = graph.IS();
            while (cursor.O)
            {
                KSE n = cursor.RE;
                if (junctions[n.U] != null)
                {
                    Reinsert(n, BestOrientation(n), junctions[n.U]);
                }
                cursor.G();
            }
        }
	}
}
