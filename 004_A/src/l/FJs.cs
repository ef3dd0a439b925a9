namespace l
{
    internal sealed partial class FJs : FJl {
        private zaldaNia.jalsaTro.Algorithms.Graph graph;

        public FJs() {
            I = new uW();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public uW g2() {
            return I;
        }

        /// <summary>
        /// Edges the handler reports are removed from the graph, and edges it added are registered
        /// with the context before the handler finishes.
        /// </summary>
        public void TV(FJF context) {
            graph = context.d();
            I.Clear();
            FtY handler = new FtY(context.d(), context.e());
            handler.v();
            I.p((un)handler.c());
            for (uF removed = I.Q(); removed.l; removed.D()) {
                graph.Z(removed.W);
            }
            for (uF added = handler.e().Q(); added.l; added.D()) {
                context.hf(added.W);
            }
            handler.R();
        }
    }
}
