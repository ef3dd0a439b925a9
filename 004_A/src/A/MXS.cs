/*
 * Runs subgraphAlgorithm separately on each component of the graph behind a planarization and
 * gathers the edges that algorithm reports into hiddenEdges. KE first passes every edge to
 * graph.YE through HideAllEdges. For each component from PEE.K, it passes that component's edges
 * to graph.OE and moves nodes with KE of zero aside. It then runs subgraphAlgorithm.KE, appends
 * each node's edges to edgeOrders through P(IEE) and copies subgraphAlgorithm.Q() into
 * hiddenEdges. At the end, removedEdges go to OE and hiddenEdges to YE, and each node's edges are
 * sorted by the saved order. Q throws until KE has finished.
 */
namespace A
{
    using System;
    using System.Collections;
    using zaldaNia.jalsaTro.Algorithms;
    
    internal class MXS : VUS
    {
        /// <summary>
        /// Runs once per component on the same currentPlanarization, and its Q() result is read
        /// right after each run.
        /// </summary>
        private VUS subgraphAlgorithm;
        private AGS currentPlanarization;
        private zaldaNia.jalsaTro.Algorithms.Graph graph;
        /// <summary>
        /// Created only in the constructor and never cleared, so it accumulates across components
        /// and across repeated KE calls.
        /// </summary>
        private UBE hiddenEdges;
        /// <summary>
        /// Set at the very end of KE; Q checks it.
        /// </summary>
        private bool created;
        
        public MXS(VUS algorithm)
        {
            this.subgraphAlgorithm = null;
            this.subgraphAlgorithm = algorithm;
            hiddenEdges = new UBE();
            created = false;
        }
        
        public virtual void KE(AGS planarization)
        {
            UBE removedEdges = null;
            UBE component = null;
            UBE[] components = null;
            VSE isolatedNodes = new VSE();
            currentPlanarization = planarization;
            graph = planarization.Q();
            // One map is shared by P, which fills it, and SortEdges, which reads it, and it is
            // handed to graph.EC after sorting.
            IEE edgeOrders = graph.XS();
            components = PEE.K(planarization.Q());
            // removedEdges starts with every edge of the graph, in the order graph.ZS() yields
            // them.
            removedEdges = HideAllEdges(graph);
            for (int i = 0; i < components.Length; i++)
            {
                component = components[i];
                YBE componentEdges = component.DS();
                while (componentEdges.O)
                {
                    graph.OE(componentEdges.PE);
                    componentEdges.G();
                }
                isolatedNodes.Clear();
                REE nodes = graph.IS();
                while (nodes.O)
                {
                    KSE node = nodes.RE;
                    // A node with KE of zero at this point is passed to YE for the run and listed,
                    // so that it can be passed back to OE afterwards.
                    if (node.KE == 0)
                    {
                        isolatedNodes.M(node);
                        graph.YE(nodes.RE);
                    }
                    nodes.G();
                }
                HDC.T(this, 0, "Compute Planar Subgraph for biconnected component...");
                subgraphAlgorithm.KE(currentPlanarization);
                HDC.T(this, 0, "Save planarization...");
                // For a node in several components, P appends to the same list, so the list holds
                // its edges component by component, in processing order.
                P(edgeOrders);
                HDC.T(this, 0, "Store hidden edges...");
                YBE innerHidden = subgraphAlgorithm.Q().DS();
                while (innerHidden.O)
                {
                    hiddenEdges.M(innerHidden.PE);
                    innerHidden.G();
                }
                REE isolated = isolatedNodes.OS();
                while (isolated.O)
                {
                    graph.OE(isolated.RE);
                    isolated.G();
                }
                YBE edges = graph.ZS();
                while (edges.O)
                {
                    // IndexOf keeps removedEdges free of duplicates. Every edge of this component
                    // is passed to YE, whatever W says, before the next component's edges go to
                    // OE.
                    if (currentPlanarization.W(edges.PE) && removedEdges.IndexOf(edges.PE) < 0)
                    {
                        removedEdges.M(edges.PE);
                    }
                    graph.YE(edges.PE);
                    edges.G();
                }
            }
            // Order matters here: removedEdges go to OE before hiddenEdges go to YE, so for an
            // edge in both lists the YE call comes last.
            YBE removed = removedEdges.DS();
            while (removed.O)
            {
                graph.OE(removed.PE);
                removed.G();
            }
            YBE hidden = hiddenEdges.DS();
            while (hidden.O)
            {
                graph.YE(hidden.PE);
                hidden.G();
            }
            // Sorting uses the orders gathered over all components and runs before
            // currentPlanarization.H and before edgeOrders is handed to graph.EC.
            SortEdges(edgeOrders);
            currentPlanarization.H();
            graph.EC(edgeOrders);
            created = true;
            L();
        }
        
        [System.Runtime.CompilerServices.SpecialName]
        public virtual UBE Q()
        {
            if (created)
            {
                return hiddenEdges;
            }
            throw new System.Exception("Invalid Execution Order: call \'createPlanarization\' first!");
        }
        
        /// <summary>
        /// Creates a node's list on first sight and stores it in edgeOrders, then appends the
        /// node's current edges from node.JE() in that cursor's order.
        /// </summary>
        protected virtual void P(IEE edgeOrders)
        {
            REE nodes = graph.IS();
            while (nodes.O)
            {
                KSE node = nodes.RE;
                UBE order = (UBE)edgeOrders.Q(node);
                if (order == null)
                {
                    order = new UBE();
                    edgeOrders.H(node, order);
                }
                YBE edges = node.JE();
                while (edges.O)
                {
                    order.M(edges.PE);
                    edges.G();
                }
                nodes.G();
            }
        }
        
        /// <summary>
        /// Wraps each node's saved list in an EdgeOrderComparer and hands it to node.BS.
        /// </summary>
        private void SortEdges(IEE edgeOrders)
        {
            REE nodes = graph.IS();
            while (nodes.O)
            {
                KSE node = nodes.RE;
                UBE order = (UBE)edgeOrders.Q(node);
                node.BS(new EdgeOrderComparer(order));
                nodes.G();
            }
        }
        
        /// <summary>
        /// Returns the edges in the order graph.ZS() yields them; KE later uses this list as
        /// removedEdges.
        /// </summary>
        private UBE HideAllEdges(zaldaNia.jalsaTro.Algorithms.Graph target)
        {
            UBE removed = new UBE();
            YBE edges = target.ZS();

            while (edges.O)
            {
                ABE edge = edges.PE;
                removed.M(edge);
                target.YE(edge);
                edges.G();
            }
            return removed;
        }

        /// <summary>
        /// Called as the last step of KE; it does nothing in this class.
        /// </summary>
        public virtual void L()
        {
        }
        
        private sealed class EdgeOrderComparer : IComparer
        {
            private readonly UBE order;
            
            public EdgeOrderComparer(UBE order)
            {
                this.order = order;
            }
            
            /// <summary>
            /// Ranks two edges by their positions in order, as found by IndexOf and compared
            /// through TLE.I.
            /// </summary>
            public int Compare(object e1, object e2)
            {
                ABE first = (ABE)e1;
                ABE second = (ABE)e2;
                return TLE.I(order.IndexOf(first), order.IndexOf(second));
            }
        }
    }
}
