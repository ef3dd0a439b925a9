/*
 * Weights edges before handing the work to BSa. Every edge of bpu.p() gets cost 1. The partner
 * (bpu.kJ) of each edge found in the node records of the decomposition tree gets cost 50000.
 */
using M;
namespace M
{
    internal sealed partial class BSr : BSa
    {
        private BSK embeddingData;
        private BSn tree;

        [System.Runtime.CompilerServices.SpecialName]
        public void a(BSK value)
        {
            embeddingData = value;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void a(BSn value)
        {
            tree = value;
        }

        public override void FA()
        {
            ra edgeWeights = bpu.p().MN();
            rB edges = bpu.p().Me();

            while (edges.I)
            {
                Bz edge = edges.x;

                edgeWeights.D(edge, 1);
                edges.X();
            }

            // The second pass overrides the first, so a collected edge's partner ends at 50000;
            // duplicates only rewrite the same value.
            rB collected = CollectEdges().m();

            while (collected.I)
            {
                Bz edge = collected.x;

                edgeWeights.D(bpu.kJ(edge), 50000);
                collected.X();
            }

            a((Bx)edgeWeights);

            // The weight map is installed as ccz before base.FA and is released only after base.FA
            // returns.
            base.FA();
            bpu.p().NV(edgeWeights);
        }

        private rK CollectEdges()
        {
            BSr.WqI collector = new BSr.WqI(this);

            BSM.h(collector, tree);

            return collector.Y;
        }

        private sealed partial class WqI : BSG
        {
            private readonly BSr owner;

            /// <summary>
            /// Skips tree nodes where ix() or iw() holds. Any other node must be a BSF whose graph
            /// node has a non-null AJ list, since AJ returns null for a node never given one
            /// through JM(rF, rK).
            /// </summary>
            public void kc(BSS treeNode)
            {
                if (treeNode.ix())
                {
                    return;
                }

                if (treeNode.iw())
                {
                    return;
                }

                BSF decompositionNode = (BSF)treeNode;
                rF node = decompositionNode.a();
                rB edges = owner.embeddingData.AJ(node).m();

                while (edges.I)
                {
                    Bz edge = edges.x;

                    Y.Add(edge);
                    edges.X();
                }
            }

            public WqI(BSr owner)
            {
                this.owner = owner;
                Y = new rK();
            }
        }
    }
}
