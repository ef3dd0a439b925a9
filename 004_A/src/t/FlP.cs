/*
 * Queues layout work for graph cells: Ah reads the kind of a cell and hands one of four small FrV
 * actions to graph.a, each action keeping a back reference to this FlP. When an action's sQ runs,
 * it calls into the layouter: update actions go straight to layouter.G or layouter.eT, while init
 * actions first ask the layouter for a work element and stop if none comes back. After an init
 * succeeds, every neighbor of the touched nodes gets a value set through graph.h().Ag.
 */
namespace t
{
    /// <summary>
    /// Schedules the initialization of graph elements with the layouter.
    /// </summary>
    internal sealed class FlP : dC
    {
        private Frt graph;
        private eN layouter;

        /// <summary>
        /// Creates a new instance with the specified graph and layouter.
        /// </summary>
        public FlP(Frt graph, eN layouter)
        {
            if (graph == null)
            {
                throw new System.ArgumentNullException("graph must not be null");
            }
            if (layouter == null)
            {
                throw new System.ArgumentNullException("layouter must not be null");
            }
            this.graph = graph;
            this.layouter = layouter;
        }

        /// <summary>
        /// Dispatches to the init method matching the kind of the given cell.
        /// </summary>
        public void Ah(dN cellInfo)
        {
            // These are four independent checks rather than an else-if chain, and a kind that
            // matches none of them queues nothing; the cast to rB or FZ follows the kind, so an
            // object of the other type throws InvalidCastException here.
            if (cellInfo.R == default(dG) || cellInfo.R == dG.A)
            {
                UpdateNode((rB) cellInfo.W);
            }
            if (cellInfo.R == dG.C || cellInfo.R == dG.V)
            {
                UpdateEdge((FZ) cellInfo.W);
            }
            if (cellInfo.R == dG.P)
            {
                InitNode((rB) cellInfo.W);
            }
            if (cellInfo.R == dG.K)
            {
                InitEdge((FZ) cellInfo.W);
            }
        }

        #region Init methods

        protected void InitEdge(FZ node)
        {
            graph.a(new EdgeAction(this, node));
        }

        sealed class EdgeAction : FrV
        {
            private readonly FZ edge;
            private readonly FlP owner;
            public EdgeAction(FlP fr, FZ node)
            {
                owner = fr;
                edge = node;
            }
            public void sQ()
            {
                // The edge action gives up twice, once when ej returns no work edge and once when
                // tc rejects the edge it returns; only an edge that passes both reaches ApplyEdge
                // and sD.
                FZ worknode = owner.layouter.ej(edge);
                if (worknode == null)
                    return;
                if (!owner.layouter.tc(worknode))
                    return;
                owner.ApplyEdge(worknode, edge);
            }
        }

        protected void ApplyEdge(FZ worknode, FZ node)
        {
            layouter.sD(worknode);
            // Neighbors of both nodes held by the edge in o and X are refreshed, not just those of
            // one end.
            InitNeighbors(node.o);
            InitNeighbors(node.X);
        }

        protected void InitNode(rB node)
        {
            graph.a(new NodeAction(this, node));
        }

        sealed class NodeAction : FrV
        {
            private readonly rB node;
            private readonly FlP owner;
            public NodeAction(FlP fr, rB node)
            {
                owner = fr;
                this.node = node;
            }
            public void sQ()
            {
                // Unlike the edge path, a non-null work node is applied with no tc check.
                rB worknode = owner.layouter.eM(node);
                if (worknode == null)
                    return;
                owner.ApplyNode(worknode, node);
            }
        }

        protected void ApplyNode(rB worknode, rB node)
        {
            layouter.b(worknode);
            InitNeighbors(node);
        }

        protected void UpdateEdge(FZ node)
        {
            graph.a(new EdgeUpdateAction(this, node));
        }

        sealed class EdgeUpdateAction : FrV
        {
            private readonly FZ edge;
            private readonly FlP owner;
            public EdgeUpdateAction(FlP fr, FZ node)
            {
                owner = fr;
                edge = node;
            }
            public void sQ()
            {
                owner.layouter.G(edge);
            }
        }

        protected void UpdateNode(rB node)
        {
            graph.a(new NodeUpdateAction(this, node));
        }

        sealed class NodeUpdateAction : FrV
        {
            private readonly rB node;
            private readonly FlP owner;
            public NodeUpdateAction(FlP fr, rB node)
            {
                owner = fr;
                this.node = node;
            }
            public void sQ()
            {
                owner.layouter.eT(node);
            }
        }

        protected void InitNeighbors(rB node)
        {
            rl edges = node.jS();
            while (edges.V)
            {
                rB opposite = edges.D;
                // A neighbor with no adapter keeps size 0, so Ag receives MV.g(1, 0.5); a neighbor
                // whose h6 is 3 gives MV.g(1, 3.5).
                double size = 0;
                FFs adapter = graph.a((object) opposite);
                if (adapter != null)
                    size = adapter.h6();
                graph.h().Ag(opposite, MV.g(1d, size + 0.5, 338, 354));
                edges.l();
            }
        }

        #endregion

    }
}
