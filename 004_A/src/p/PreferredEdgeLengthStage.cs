/*
 * Replaces each edge's al() value of 0 or 50 with the positive integer from the GQu.T data when
 * there is one, otherwise with layout.q(); any other value is kept. For example, 50 with data 120
 * becomes 120, and 50 with data 0 becomes layout.q().
 */
namespace p {
    sealed class PreferredEdgeLengthStage : Guy {
        private GQu layout;

        internal PreferredEdgeLengthStage(GQu layout) {
            this.layout = layout;
        }

        public void ia(GuO context, Gut graphInfo) {
            Gt lengths = graphInfo.@do().lm(GQu.T);
            WG edges = graphInfo.@do().Ue();

            while (((GA) edges).e) {
                GZ edge = edges.e;
                Gut.jvT edgeInfo = (Gut.jvT) (object) graphInfo.Wg(edge);

                if (edgeInfo.al() == 0d || edgeInfo.al() == 50d) {
                    double length = this.layout.q();

                    if (lengths != null) {
                        int value = lengths.U(edge);

                        if (value > 0) {
                            length = value;
                        } 
                    } 

                    edgeInfo.a(length);
                } 

                edges.V();
            }
        }
    }
}
