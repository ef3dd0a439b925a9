/*
 * Finds pairs of nodes to join around marked nodes, then adds edges between them to the
 * planarization. S visits each node with nodeMarks set and a non-null value from the IXS.bja
 * provider. When exactly one of that node's edges passes planarization.W, or exactly one fails it,
 * S picks a start edge from startEdges and walks the node's edges from there. While walking, it
 * records HXS(center, previous, current) triples. P then processes those records from last to
 * first. It flags an edge that already joins a pair, or adds a new edge when both endpoints have
 * exactly one qualifying edge on the same face. S has to run before P.
 */
namespace A
{
    internal class UXS
    {
        private IEE nodeMarks;
        /// <summary>
        /// Filled by S in visiting order and read by P in reverse; it is never cleared, so a second
        /// S call appends.
        /// </summary>
        private IES records;
        private ABC startEdges;
        /// <summary>
        /// Set true both for an edge that already joins a record's pair and for every edge P adds.
        /// </summary>
        private XBE markedEdges;
        
        public UXS(IEE nodeMarks, ABC startEdges, XBE markedEdges)
        {
            this.nodeMarks = nodeMarks;
            this.startEdges = startEdges;
            this.markedEdges = markedEdges;
            records = new IES();
        }
        
        public virtual void S(AGS planarization)
        {
            OBE provider = planarization.Q().RE(A.IXS.bja);
            REE nodes = planarization.Q().IS();
            while (nodes.O)
            {
                KSE node = nodes.RE;
                if (nodeMarks.M(node))
                {
                    YBE cursor = node.JE();
                    if (provider.Q(node) != null)
                    {
                        int[] counts = CountEdges(node, planarization);
                        bool singleMarked = counts[0] == 1;
                        bool singleUnmarked = counts[1] == 1;
                        ABE startEdge = null;
                        // The single non-W edge is preferred. startEdges.S(node) is used when
                        // there is exactly one non-W edge, and startEdges.P(node) only when there
                        // is exactly one W edge and not exactly one non-W edge.
                        if (singleUnmarked)
                        {
                            startEdge = startEdges.S(node);
                        }
                        else if (singleMarked)
                        {
                            startEdge = startEdges.P(node);
                        }
                        if (startEdge != null)
                        {
                            while (cursor.O && cursor.PE != startEdge)
                            {
                                cursor.LE();
                            }
                            // current starts at startEdge.G. An edge counts when W holds and
                            // singleUnmarked is set, or when W fails and singleMarked is set.
                            // Example: in cursor order start s (non-W), a, b (both W), with
                            // singleUnmarked set, the records are (node, s.G, a.G) and (node, a.G,
                            // b.G).
                            KSE current = startEdge.G;
                            cursor.LE();
                            // The walk ends once the cursor is back on startEdge.
                            while (cursor.PE != startEdge)
                            {
                                ABE edge = cursor.PE;
                                KSE previous = current;
                                if (planarization.W(edge) ? singleUnmarked : singleMarked)
                                {
                                    current = edge.G;
                                    records.M(new HXS(node, previous, current));
                                }
                                cursor.LE();
                            }
                        }
                    }
                }
                nodes.G();
            }
        }

        /// <summary>
        /// counts[0] holds the edges of node.JE() for which planarization.W holds, and counts[1]
        /// holds the rest. Example: three W edges and one other give {3, 1}.
        /// </summary>
        private int[] CountEdges(KSE node, AGS planarization)
        {
            int[] counts = new int[2];
            YBE edges = node.JE();
            while (edges.O)
            {
                ABE edge = edges.PE;
                if (planarization.W(edge))
                {
                    counts[0]++;
                    edges.G();
                    continue;
                }
                counts[1]++;
                edges.G();
            }
            return counts;
        }

        public virtual void P(AGS planarization)
        {
            zaldaNia.jalsaTro.Algorithms.Graph graph = planarization.Q();
            // Records are handled last first, and an edge added for one record can then be found
            // by source.WE(target) for a later-handled record with the same pair.
            for (int i = records.Count - 1; i >= 0; i--)
            {
                HXS record = (HXS)records.NS(i);
                KSE source = record.L();
                KSE target = record.P();
                ABE existing = source.WE(target);
                if (existing != null)
                {
                    markedEdges.U(existing, true);
                    continue;
                }
                ABE firstEdge = null;
                ABE firstNeighbor = null;
                int count = 0;
                KSE center = record.S();
                // Recomputed from the center's current edges instead of being stored in HXS. It
                // picks kind 2 when the center has exactly one W edge, and kind 1 otherwise.
                bool singleMarked = CountEdges(center, planarization)[0] == 1;
                YBE cursor = source.JE();
                while (cursor.O)
                {
                    ABE edge = cursor.PE;
                    int kind = startEdges.S(edge);
                    if ((kind == 2 && singleMarked) || (kind == 1 && !singleMarked))
                    {
                        firstEdge = edge;
                        // firstNeighbor is planarization.U of the entry reached by cursor.TE.
                        // cursor.LE then follows before the loop's cursor.G.
                        cursor.TE();
                        firstNeighbor = planarization.U(cursor.PE);
                        cursor.LE();
                        count++;
                    }
                    cursor.G();
                }
                ABE secondEdge = null;
                YBE targetCursor = target.JE();
                while (targetCursor.O)
                {
                    ABE edge = targetCursor.PE;
                    int kind = startEdges.S(edge);
                    if ((kind == 2 && singleMarked) || (kind == 1 && !singleMarked))
                    {
                        secondEdge = edge;
                        count++;
                    }
                    targetCursor.G();
                }
                // Both ends need a qualifying edge. With count also required to be 2, each end
                // must have exactly one, because two matches at source and none at target already
                // fail here.
                if (secondEdge == null || firstEdge == null)
                {
                    continue;
                }
                ZSC secondFace = planarization.G(planarization.U(secondEdge));
                ZSC firstFace = planarization.G(firstEdge);
                // The new edge is added only when firstEdge lies on the same face as the partner
                // of secondEdge from planarization.U.
                if (count != 2 || firstFace != secondFace)
                {
                    continue;
                }
                // The new edge is flagged in markedEdges, given kind 0 so it never qualifies in
                // later searches, and passed to the planarization before being placed into
                // firstFace between firstNeighbor and secondReverse.
                ABE newEdge = graph.ZE(source, target);
                markedEdges.U(newEdge, true);
                startEdges.S(newEdge, 0);
                planarization.V(newEdge);
                ABE secondReverse = planarization.U(secondEdge);
                planarization.S(firstFace, newEdge, firstNeighbor, secondReverse);
            }
        }
        
        /// <summary>
        /// Immutable triple: S returns center, L returns source and P returns target.
        /// </summary>
        internal class HXS
        {
            private KSE center;
            private KSE source;
            private KSE target;
            
            internal HXS(KSE center, KSE source, KSE target)
            {
                this.center = center;
                this.source = source;
                this.target = target;
            }
            
            [System.Runtime.CompilerServices.SpecialName]
            public virtual KSE S()
            {
                return center;
            }
            
            [System.Runtime.CompilerServices.SpecialName]
            public virtual KSE L()
            {
                return source;
            }
            
            [System.Runtime.CompilerServices.SpecialName]
            public virtual KSE P()
            {
                return target;
            }
        }
    }
}
