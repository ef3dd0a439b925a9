/*
 * Runs the inherited layering with its own edge costs: every edge of awg.Q() gets cost 1, then the
 * reverse (awg.D) of each edge gathered from edgeData is raised to 50000. Gathering hands an
 * EdgeCollector to LOS.S together with edgeData. For each item that is neither K() nor F(), the
 * collector reads the item's node and adds that node's edges from nodeData, so nodeData must be
 * set before NE when any item reaches it.
 */
namespace A
{
    internal class KHS : THS
    {
        private GUS nodeData;
        private GYS edgeData;

        public KHS()
        {
        }

        public virtual void S(GUS S)
        {
            nodeData = S;
        }

        public virtual void S(GYS S)
        {
            edgeData = S;
        }

        public override void NE()
        {
            var costs = awg.Q().BC();
            var edges = awg.Q().ZS();
            while (edges.O)
            {
                var edge = edges.PE;
                costs.G(edge, 1);
                edges.G();
            }

            var sequenceEdges = CollectEdges().DS();
            while (sequenceEdges.O)
            {
                var edge = sequenceEdges.PE;
                costs.G(awg.D(edge), 50000);
                sequenceEdges.G();
            }

            ((THS)this).S((OBE)costs);
            base.NE();
            awg.Q().SC(costs);
        }

        private UBE CollectEdges()
        {
            EdgeCollector collector = new EdgeCollector(this);
            LOS.S((FHS)collector, (GHS)edgeData);
            return collector.Edges;
        }

        private class EdgeCollector : FHS
        {
            internal UBE Edges;
            private readonly KHS owner;

            public EdgeCollector(KHS owner)
            {
                this.owner = owner;
                this.Edges = new UBE();
            }

            public virtual void T(IHS item)
            {
                if (item.K())
                {
                    return;
                }
                if (item.F())
                {
                    return;
                }
                var entry = (BOS)(object)item;
                var node = entry.S();
                var edges = owner.nodeData.T(node).DS();
                while (edges.O)
                {
                    this.Edges.M(edges.PE);
                    edges.G();
                }
            }
        }
    }
}
