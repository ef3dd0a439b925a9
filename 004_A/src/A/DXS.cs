/*
 * Groups the edges of the graph returned by planarization.Q() into edge sets for the MXS base
 * class, in one of two ways. S flags every edge that is reached from the nodes of the groups
 * returned by PCE.T. It keeps each flagged edge as its own one-edge set and gathers all other
 * edges into one set. P starts from the per-edge component index set up by PEE.K and merges
 * components at each node in articulationPoints, according to the kinds stored in edgeKindMap. It
 * then returns one set per non-empty component. The public P(XBE) has to run before P(AGS), which
 * reads edgeKindMap.
 */
namespace A
{
    using System;
    
    internal class DXS : MXS
    {
        /// <summary>
        /// Per-edge int read by P(AGS), where 1 counts as marked and any other value as unmarked;
        /// it stays null until P(XBE) assigns it.
        /// </summary>
        private XBE edgeKindMap;
        
        public DXS(VUS algorithm) :
            base(algorithm)
        {
        }
        
        /// <summary>
        /// Example: with edges visited in the order e0..e4 and only e1 and e3 covered, the result
        /// is [{e1}, {e3}, {e0, e2, e4}], with the single-edge sets in visiting order and the
        /// leftover set last.
        /// </summary>
        protected virtual UBE[] S(AGS planarization)
        {
            zaldaNia.jalsaTro.Algorithms.Graph graph = planarization.Q();
            VSE[] nodeGroups = PCE.T(graph);
            // Indexed by nodeEdges.PE.U and edge.U, so every such value has to stay below
            // graph.SS.
            bool[] covered = new bool[graph.SS];
            for (int i = 0; i < nodeGroups.Length; ++i)
            {
                VSE group = nodeGroups[i];
                group.BE();
                REE groupNodes = group.OS();
                while (groupNodes.O)
                {
                    YBE nodeEdges = groupNodes.RE.ME();
                    while (nodeEdges.O)
                    {
                        covered[nodeEdges.PE.U] = true;
                        nodeEdges.G();
                    }
                    groupNodes.G();
                }
            }
            MBE result = new MBE();
            UBE remaining = new UBE();
            YBE edges = graph.ZS();
            while (edges.O)
            {
                ABE edge = edges.PE;
                if (!covered[edge.U])
                {
                    remaining.M(edge);
                }
                else
                {
                    UBE single = new UBE();
                    single.M(edge);
                    result.M(single);
                }
                edges.G();
            }
            // The leftover set is added only when non-empty, so a fully covered graph yields only
            // one-edge sets and an empty graph yields an empty array.
            if (remaining.Count > 0)
            {
                result.M(remaining);
            }
            HDC.T(this, 0, "Result-BCCs: " + result.Count);
            return (UBE[])result.GE(new UBE[result.Count]);
        }
        
        protected virtual UBE[] P(AGS planarization)
        {
            zaldaNia.jalsaTro.Algorithms.Graph graph = planarization.Q();
            IEE articulationPoints = graph.XS();
            XBE componentIndex = graph.BC();
            // componentCount sizes the three flag arrays and groups, so every value in
            // componentIndex has to be below it.
            int componentCount = PEE.K(graph, componentIndex, articulationPoints);
            UBE[] components = PEE.F(graph, componentIndex, componentCount);
            HDC.T(this, 0, "BCCs: " + components.Length);
            REE nodes = graph.IS();
            while (nodes.O)
            {
                KSE node = nodes.RE;
                if (articulationPoints.M(node))
                {
                    HDC.T(this, 0, "AP: " + node);
                    bool[] markedIn = new bool[componentCount];
                    bool[] markedOut = new bool[componentCount];
                    bool[] unmarked = new bool[componentCount];
                    YBE nodeEdges = node.ME();
                    while (nodeEdges.O)
                    {
                        ABE edge = nodeEdges.PE;
                        int component = componentIndex.J(edge);
                        // A component is flagged markedOut when a kind-1 edge has edge.O equal to
                        // this node, markedIn when a kind-1 edge has edge.O elsewhere, and
                        // unmarked for an edge of any other kind.
                        if (edgeKindMap.J(edge) != 1)
                        {
                            unmarked[component] = true;
                        }
                        else if (edge.O != node)
                        {
                            markedIn[component] = true;
                        }
                        else
                        {
                            markedOut[component] = true;
                        }
                        nodeEdges.G();
                    }
                    for (int i = 0; i < componentCount; i++)
                    {
                        HDC.T(this, 0, i + ". " + markedOut[i] + " " + markedIn[i] + " " + unmarked[i]);
                    }
                    // The first component holding at least two of the three flags becomes target.
                    // Example: component 2 has an out-marked and an unmarked edge, component 5 has
                    // in- and out-marked edges, and component 0 has only unmarked edges; target is
                    // 2, edges of components 2 and 5 get index 2, and component 0 is untouched.
                    int target = -1;
                    for (int i = 0; i < componentCount; i++)
                    {
                        if ((markedIn[i] && markedOut[i]) || (markedOut[i] && unmarked[i]) || (markedIn[i] && unmarked[i]))
                        {
                            target = i;
                            break;
                        }
                    }
                    // A merge happens whenever any component matched, including component 0.
                    if (target >= 0)
                    {
                        // Every edge of the graph is relabelled, not only the edges at this node,
                        // so whole components move. Later nodes in articulationPoints then see the
                        // merged indices, because componentIndex is changed in place.
                        YBE edges = graph.ZS();
                        while (edges.O)
                        {
                            int component = componentIndex.J(edges.PE);
                            if ((markedIn[component] && markedOut[component]) || (markedOut[component] && unmarked[component]) || (markedIn[component] && unmarked[component]))
                            {
                                componentIndex.G(edges.PE, target);
                            }
                            edges.G();
                        }
                    }
                }
                nodes.G();
            }
            // Indices left empty by merging keep a null slot and are skipped below, so the result
            // has one set per surviving index, in index order.
            UBE[] groups = new UBE[componentCount];
            YBE allEdges = graph.ZS();
            while (allEdges.O)
            {
                int component = componentIndex.J(allEdges.PE);
                if (groups[component] == null)
                {
                    groups[component] = new UBE();
                }
                groups[component].M(allEdges.PE);
                allEdges.G();
            }
            MBE result = new MBE();
            for (int i = 0; i < componentCount; i++)
            {
                if (groups[i] != null)
                {
                    result.M(groups[i]);
                }
            }
            // Both maps go back to graph only after the last read of componentIndex.
            graph.EC(articulationPoints);
            graph.SC(componentIndex);
            HDC.T(this, 0, "Result-BCCs: " + result.Count);
            return (UBE[])result.GE(new UBE[result.Count]);
        }

        /// <summary>
        /// Stores the kind map that P(AGS) reads for every edge at each node in articulationPoints.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public virtual void P(XBE map)
        {
            edgeKindMap = map;
        }
        
        /// <summary>
        /// Takes a map but stores nothing.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public virtual void S(XBE map)
        {
        }

        /// <summary>
        /// Returns null.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public virtual KSE S()
        {
            return null;
        }

        /// <summary>
        /// Returns null.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public virtual KSE P()
        {
            return null;
        }
    }
}
