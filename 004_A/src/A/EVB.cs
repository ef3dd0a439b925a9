/*
 * Adapts an OQB model to the CXB queries: O and W both ask the stored model's U about a node,
 * while every other query returns a fixed constant.
 */
namespace A {
    #pragma warning disable 108
    internal class EVB : CXB {
        private OQB model;
        public EVB() {
        }
        public virtual bool H() {
            return true;
        }
        /// <summary>
        /// Must be called before O or W, since both dereference the stored model; it logs a message
        /// through GNM before storing the value.
        /// </summary>
        public virtual void L(OQB value) {
            GNM.P(this, "Point Node Model !");
            this.model = value;
        }
        public virtual bool O(DBC node) {
            return this.model.U(node);
        }
        public virtual int T(DBC node) {
            return 0;
        }
        public virtual int Z(DBC node) {
            return 0;
        }
        public virtual bool W(DBC node) {
            return this.model.U(node);
        }
        public virtual double S() {
            return 1;
        }
        public virtual int D() {
            return 1;
        }
        public virtual bool F() {
            return true;
        }
        public virtual int J(DBC node) {
            return 0;
        }
        public virtual int Q(DBC node) {
            return 0;
        }
        public virtual void K() {
        }
    }
    #pragma warning restore 108
}
