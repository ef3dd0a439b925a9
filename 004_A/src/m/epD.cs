/*
 * Puts the core stage held in the base's j in front of an inner Ce stage: gR runs j on the graph
 * when it is set, then the inner stage. H and u read and write the inner stage directly, so the
 * layouter given to the constructor (KT by default) lives there.
 */
namespace m {
    using zaldaNia.jalsaTro.Algorithms;

    public class epD : Tq {
        private Ce innerStage;

        public epD() : this((Dv) new KT()) {
        }

        public epD(Dv layouter) {
            this.innerStage = new Ce();
            this.u = layouter;
        }

        /// <summary>
        /// Accepts a non-null graph only if j, when present, accepts it and a layouter is set.
        /// </summary>
        public override bool gd(TK graph) {
            if (graph != null) {
                if (this.j != null) {
                    if (!this.j.gd(graph)) {
                        return false;
                    }
                    return this.u != null ? true : false;
                }
                return this.u != null ? true : false;
            }
            return false;
        }

        public override void gR(TK graph) {
            Dv core = this.j;
            if (core != null) {
                core.gR(graph);
            }
            this.innerStage.gR(graph);
        }

        public virtual aR H {
            get {
                return this.innerStage.K;
            }
            set {
                this.innerStage.K = value;
            }
        }
        public virtual Dv u {
            get {
                return this.innerStage.j;
            }
            set {
                this.innerStage.j = value;
            }
        }
    }
}
