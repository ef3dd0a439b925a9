/*
 * Inserts the nodes marked in newNodeMarks into an existing layer structure. VC builds an
 * auxiliary layerGraph with one node per existing layer, chained in layer order. It adds a copy of
 * each new node in the component holding the first layer, with weighted edges standing for the
 * original edges. MarkReversedEdges picks edges to mark, treating new edges as far cheaper than
 * the layer chain. BAR.R then computes layer ids, empty layers are inserted where existing layers
 * moved apart, and the new nodes are appended to their layers. Components not touching the
 * existing layers go to the separate layerer and are then merged in, one component at a time.
 */
namespace A
{
    using System;
    using System.Collections;

    /// <summary>
    /// A layerer which can position new nodes in an existing layering structure and can be used for
    /// incremental hierarchic layout. Components that are not connected to the existing layering
    /// are layered separately and merged afterwards.
    /// </summary>
    public class FKR : ISR
    {
        /// <summary>
        /// Tolerance below which a cost reduced in MarkReversedEdges counts as used up, so a double
        /// left slightly above zero by subtraction still takes its edge out.
        /// </summary>
        private const double Epsilon = 0.001;

        /// Holds value of property separateComponentsLayerer.
        private ISR separateComponentsLayerer;

        /// Holds value of property layeredComponentsMerger.
        private WIR layeredComponentsMerger;

        /// <summary>
        /// Creates a new FKR instance.
        /// By default a VOR and a MIR instance are used as subalgorithms.
        /// </summary>
        public FKR()
        {
            // Default subalgorithms; both can be replaced through PP or through the BP and EP
            // setters.
            separateComponentsLayerer = new VOR(new TMR());
            layeredComponentsMerger = new MIR();
        }

        /// <summary>
        /// Configures this instance.
        /// </summary>
        /// <param name="config">
        /// A configuration which may specify the separate components layerer and the layered components merger
        /// (keys IncrementalLayerer.separateComponentsLayerer and IncrementalLayerer.layeredComponentsMerger).
        /// </param>
        internal virtual void PP(CTL config)
        {
            // A missing value or one of the wrong type is ignored and the current subalgorithm
            // stays. Since null never passes the type test, the null checks in BP and EP are not
            // reached from here.
            object obj = config.K("IncrementalLayerer.separateComponentsLayerer");
            if (obj is ISR)
            {
                this.BP = (ISR) obj;
            }
            obj = config.K("IncrementalLayerer.layeredComponentsMerger");
            if (obj is WIR)
            {
                EP = (WIR) obj;
            }
        }

        /// <summary>
        /// Assigns new nodes to layers and generates a layering structure that can be handled
        /// by the next stages of the hierarchic layout algorithm.
        /// </summary>
        /// <param name="graph">The graph to layer.</param>
        /// <param name="layers">The layering structure.</param>
        /// <param name="timer">The maximum duration of the algorithm.</param>
        public virtual void VC(JCR graph, HTR layers, ETR timer)
        {
            // When newNodeMarks is null the method returns at once and layers stays as it is, so
            // neither new nodes nor separate components are handled.
            BXR newNodeMarks = graph.IR(DTR.GL);
            if (newNodeMarks == null)
            {
                return;
            }
            // newNodes keeps graph order; it is walked twice below, and both walks filter with the
            // same component test.
            KRA newNodes = new KRA(64);
            for (IRR nodes = graph.CA(); nodes.Q; nodes.P())
            {
                VAR node = nodes.IR;
                if (newNodeMarks.K(node))
                {
                    newNodes.K(node);
                }
            }

            zaldaNia.jalsaTro.Algorithms.Graph layerGraph = new zaldaNia.jalsaTro.Algorithms.Graph();
            KRR componentIds = graph.XL();
            // componentIds receives a component id per node, and componentTargets first maps each
            // id to itself; ids reached from an existing layer are redirected to mainComponent
            // below.
            int componentCount = URR.R((zaldaNia.jalsaTro.Algorithms.Graph) graph, componentIds);
            int[] componentTargets = new int[componentCount];
            for (int i = 0; i < componentTargets.Length; i++)
            {
                componentTargets[i] = i;
            }
            VAR[] copies = new VAR[graph.XA];
            NXR edgeWeights = layerGraph.RL();
            NXR minLengths = layerGraph.RL();
            KRR layerIds = layerGraph.XL();
            VAR[] layerNodes = new VAR[layers.V()];
            int mainComponent;
            // The main component holds the first node of layer 0. With no layers it is -1, which
            // no component id matches, so every component is layered separately.
            if (layers.V() > 0)
            {
                mainComponent = componentIds.F(layers.W(0).O.HA());
            }
            else
            {
                mainComponent = -1;
            }

            // one node per existing layer, chained in layer order
            YXR chainEdges = new YXR();
            for (int i = 0; i < layerNodes.Length; i++)
            {
                VAR layerNode = layerGraph.KR();
                layerNodes[i] = layerNode;
                // weight sums node.JR over this layer and becomes the weight of the chain edge
                // from the previous layer node; the first layer has no incoming chain edge.
                int weight = 0;
                for (GRR cell = layers.W(i).O.WR; cell != null; cell = cell.U())
                {
                    VAR node = (VAR) cell.M;
                    weight += node.JR;
                    copies[node.Z] = layerNode;
                    // Any component with a node in an existing layer is redirected to the main
                    // one, even when it differs from the component of layer 0.
                    componentTargets[componentIds.F(node)] = mainComponent;
                }
                if (i > 0)
                {
                    OXR edge = layerGraph.GR(layerNodes[i - 1], layerNode);
                    chainEdges.K(edge);
                    minLengths.P(edge, 1);
                    edgeWeights.P(edge, weight);
                }
            }
            // Rewrites the id of every node in a redirected component, so later tests only compare
            // with mainComponent.
            for (IRR nodes = graph.CA(); nodes.Q; nodes.P())
            {
                VAR node = nodes.IR;
                if (componentTargets[componentIds.F(node)] == mainComponent)
                {
                    componentIds.P(node, mainComponent);
                }
            }

            // new nodes of the main component
            DXR newEdges = new KRA(newNodes.get_Count() + 32);
            QE pending = newNodes.YR();
            while (pending.J)
            {
                VAR node = (VAR) pending.T();
                // Nodes outside the main component are left for the separate layering step at the
                // end.
                if (componentIds.F(node) != mainComponent)
                {
                    continue;
                }
                VAR copy = layerGraph.KR();
                copies[node.Z] = copy;
                // Edges with XR set are skipped, as are edges whose other end has no copy yet. So
                // an edge between two new nodes is added once, when the later of the two is
                // processed. A repeated pair raises the weight of the existing auxiliary edge
                // instead of adding a parallel one.
                for (OXR inEdge = node.KR; inEdge != null; inEdge = inEdge.LR)
                {
                    if (inEdge.XR)
                    {
                        continue;
                    }
                    VAR source = copies[inEdge.Q.Z];
                    if (source == null)
                    {
                        continue;
                    }
                    OXR edge = source.ER(copy);
                    if (edge != null)
                    {
                        edgeWeights.P(edge, edgeWeights.F(edge) + 1);
                    }
                    else
                    {
                        edge = layerGraph.GR(source, copy);
                        newEdges.K(edge);
                        edgeWeights.P(edge, 1);
                        minLengths.P(edge, 1);
                    }
                }
                // Outgoing edges are handled the same way, keeping the original direction.
                for (OXR outEdge = node.OR; outEdge != null; outEdge = outEdge.AR)
                {
                    if (outEdge.XR)
                    {
                        continue;
                    }
                    VAR target = copies[outEdge.P.Z];
                    if (target == null)
                    {
                        continue;
                    }
                    OXR edge = copy.ER(target);
                    if (edge != null)
                    {
                        edgeWeights.P(edge, edgeWeights.F(edge) + 1);
                    }
                    else
                    {
                        edge = layerGraph.GR(copy, target);
                        newEdges.K(edge);
                        edgeWeights.P(edge, 1);
                        minLengths.P(edge, 1);
                    }
                }
            }

            NXR edgeCosts = UZL.W();
            int newEdgeCost = 1;
            // Chain edges cost newEdgeCost times (layerGraph.LA + 1), e.g. 10 when LA is 9.
            // Because MarkReversedEdges takes out the cheapest edges on a cycle first, new edges
            // are chosen before chain edges.
            int chainEdgeCost = newEdgeCost * (layerGraph.LA + 1);
            for (PXR it = chainEdges.ZA(); it.Q; it.P())
            {
                edgeCosts.P(it.UR, chainEdgeCost);
            }
            for (int i = 0; i < newEdges.Count; i++)
            {
                edgeCosts.P((OXR) newEdges.UA(i), newEdgeCost);
            }

            NXR reversedMarks = UZL.W();
            // Only marks on new edges are acted on below; a mark on a chain edge has no effect, so
            // the layer chain keeps its direction.
            MarkReversedEdges(layerGraph, reversedMarks, edgeCosts);
            YXR reversed = new YXR();
            QE newEdgeCursor = newEdges.YR();
            while (newEdgeCursor.J)
            {
                OXR edge = (OXR) newEdgeCursor.T();
                if (reversedMarks.K(edge))
                {
                    // layerGraph.PR is applied to each marked new edge here and applied again
                    // after BAR.R, bracketing the layering step.
                    layerGraph.PR(edge);
                    reversed.K(edge);
                }
            }
            BAR.R(layerGraph, layerIds, (BXR) edgeWeights, (BXR) minLengths);
            for (PXR it = reversed.ZA(); it.Q; it.P())
            {
                layerGraph.PR(it.UR);
            }

            // Layer ids are shifted so the smallest becomes 0. With an empty layerGraph, minLayer
            // stays int.MaxValue, but then the following loops have nothing to process.
            int minLayer = int.MaxValue;
            for (IRR it = layerGraph.CA(); it.Q; it.P())
            {
                minLayer = Math.Min(minLayer, layerIds.F(it.IR));
            }

            // insert empty layers where the existing layers were pulled apart
            int inserted = 0;
            // inserted counts layer positions already used. Example: layer nodes with shifted ids
            // 0 and 2 keep the first layer at 0, insert one empty layer at 1 and leave the old
            // second layer at 2.
            for (int i = 0; i < layerNodes.Length; i++)
            {
                int target = layerIds.F(layerNodes[i]) - minLayer;
                while (target > inserted)
                {
                    layers.M(BIR.R, inserted);
                    inserted++;
                }
                inserted++;
            }

            QE placing = newNodes.YR();
            while (placing.J)
            {
                VAR node = (VAR) placing.T();
                if (componentIds.F(node) != mainComponent)
                {
                    continue;
                }
                VAR copy = copies[node.Z];
                if (copy == null)
                {
                    if (layers.V() == 0)
                    {
                        layers.M(BIR.R, 0);
                    }
                    layers.W(0).J(node);
                }
                else
                {
                    int layer = layerIds.F(copy) - minLayer;
                    // A new node below the last layer gets empty layers appended until its index
                    // exists.
                    while (layer >= layers.V())
                    {
                        layers.M(BIR.R, layers.V());
                    }
                    layers.W(layer).J(node);
                }
            }

            // layer the remaining components separately and merge them
            TDL componentHider = new TDL(graph, componentIds);
            // componentTargets has one entry per original component. Entries redirected to
            // mainComponent are skipped, and every other entry still holds its own id.
            for (int i = 0; i < componentTargets.Length; i++)
            {
                int component = componentTargets[i];
                if (component == mainComponent)
                {
                    continue;
                }
                componentHider.O((object) component);
                // Each remaining component is layered into its own structure from layers.U() and
                // then merged into layers, so later components are merged after earlier ones.
                HTR componentLayers = layers.U();
                separateComponentsLayerer.VC(graph, componentLayers, timer);
                layeredComponentsMerger.L(graph, timer, componentLayers, layers);
            }
            componentHider.P();
            graph.AL(componentIds);
        }

        /// <summary>
        /// If LRR.R(graph) holds at the start, reversedMarks stays untouched. Otherwise edges with
        /// XR set go to the hider and are marked first. Then, while TXR.S(graph, true) returns a
        /// list whose P is false, the smallest remaining cost on that list is subtracted from each
        /// of its edges, and edges dropping below Epsilon go to the hider. Example: costs 1, 1 and
        /// 10 become 0, 0 and 9, taking out the two cheap edges. Those edges return one at a time,
        /// dearest first; any edge after whose return LRR.R fails is taken out again and marked.
        /// </summary>
        private static void MarkReversedEdges(zaldaNia.jalsaTro.Algorithms.Graph graph, NXR reversedMarks, BXR edgeCosts)
        {
            if (LRR.R(graph))
            {
                return;
            }
            VDL hider = new VDL(graph);
            NXR remainingCosts = UZL.W();
            for (PXR edges = graph.GA(); edges.Q; edges.P())
            {
                OXR edge = edges.UR;
                // remainingCosts is a working copy, so the subtraction leaves edgeCosts intact for
                // the comparer that orders the reinsertion.
                remainingCosts.Q(edge, edgeCosts.G(edge));
                reversedMarks.Z(edge, false);
                if (edge.XR)
                {
                    hider.F(edge);
                    reversedMarks.Z(edge, true);
                }
            }

            YXR removed = new YXR();
            YXR cycleEdges;
            while (!(cycleEdges = TXR.S(graph, true)).P)
            {
                double minCost = double.MaxValue;
                for (PXR it = cycleEdges.ZA(); it.Q; it.P())
                {
                    double cost = remainingCosts.G(it.UR);
                    if (cost < minCost)
                    {
                        minCost = cost;
                    }
                }
                for (PXR it = cycleEdges.ZA(); it.Q; it.P())
                {
                    OXR edge = it.UR;
                    double cost = remainingCosts.G(edge) - minCost;
                    remainingCosts.Q(edge, cost);
                    if (cost < Epsilon)
                    {
                        hider.F(edge);
                        removed.K(edge);
                    }
                }
            }

            // reinsert the removed edges, most expensive first, where no cycle arises
            removed.XA(new DescendingCostComparer(edgeCosts));
            for (PXR it = removed.ZA(); it.Q; it.P())
            {
                OXR edge = it.UR;
                hider.Q(edge);
                if (!LRR.R(graph))
                {
                    hider.F(edge);
                    reversedMarks.Z(edge, true);
                }
            }
            hider.O();
        }

        public virtual ISR BP
        {
            get
            {
                return separateComponentsLayerer;
            }
            set
            {
                // Null is rejected, so both subalgorithm fields stay non-null once constructed.
                if (value == null)
                {
                    throw new ArgumentNullException();
                }
                separateComponentsLayerer = value;
            }
        }

        public virtual WIR EP
        {
            get
            {
                return layeredComponentsMerger;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException();
                }
                layeredComponentsMerger = value;
            }
        }

        private sealed class DescendingCostComparer : IComparer
        {
            private readonly BXR costs;

            public DescendingCostComparer(BXR costs)
            {
                this.costs = costs;
            }

            public int Compare(object o1, object o2)
            {
                // Negating both costs reverses the order MWR.J gives, so removed is walked from
                // the highest original cost down.
                return MWR.J(-costs.G(o1), -costs.G(o2));
            }
        }
    }
}
