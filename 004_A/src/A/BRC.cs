namespace A
{
    /// <summary>
    /// Registers the bounds of all nodes so that each path point knows the nodes it lies in.
    /// </summary>
    internal class BRC : RG
    {
        public BRC()
        {
        }

        public override void ME(AW context, OG areas)
        {
            base.ME(context, areas);

            FZE graph = context.K;
            for (REE nodes = graph.IS(); nodes.O;)
            {
                KSE node = nodes.RE;
                LY size = S(graph, node);
                RY center = graph.WC(node);
                // The registered area is centered on the node center; center (50, 40) with size 20
                // by 10 gives (40, 35, 20, 10).
                double x = center.T - size.S*0.5;
                double y = center.R - size.P*0.5;

                JE.GE(new AY(x, y, size.S, size.P), node);

                nodes.G();
            }
        }

        public override void QE(PW point)
        {
            // Every point stores the collection of nodes it lies in, which the node-crossing cost
            // reads back.
            point.V(EW.S, JE.OE(point));
        }

        /// <summary>
        /// Determines the size of the area registered for the specified node.
        /// </summary>
        protected virtual LY S(FZE graph, KSE node)
        {
            return graph.NN(node);
        }
    }
}
