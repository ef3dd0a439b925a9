namespace E {
    /// <summary> Support class for IncoherentRouting. Holds src tgt for a segment and 
    /// the separation direction
    /// </summary>
    internal sealed class HWr {
        private HWC source;
        private HWC target;
        /* row or column */
        private HWu container;
        public HWr(HWC a, HWC e, HWu f) {
            this.source = a;
            this.target = e;
            this.container = f;
        }
        public void separate() {
            // The container orders source before target; which segment is passed first sets the
            // direction of the separation.
            container.Y(source, target);
        }
        public bool IsConvex {
            get {
                return source.b();
            }
        }
        public HWC Source {
            get {
                return source;
            }
        }
        public HWC Target {
            get {
                return target;
            }
        }
        public override string ToString() {
            return source + " -> " + target;
        }
    }
}
