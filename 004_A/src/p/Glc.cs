/*
 * A fixed GlW node model: a8 only stores the representation and Jq asks it via YW whether a node
 * counts. Every other query returns a constant, with Jm and mX false and bg, bh equal to 1.
 */
namespace p {
    internal sealed class Glc : GlW {
        private GfR representation;
        
        public bool a9() {
            return true;
        }
        
        public void a8(GfR a) {
            representation = a;
        }
        
        public bool Jq(Wc node) {
            return representation.YW(node);
        }
        
        /// <summary>
        /// Zero for every node, as are JH, Jb and JW; only Jq depends on a8 having stored the
        /// representation.
        /// </summary>
        public int Jr(Wc node) {
            return 0;
        }
        
        public int JH(Wc node) {
            return 0;
        }
        
        public bool Jm(Wc node) {
            return false;
        }
        
        public double bg() {
            return 1;
        }
        
        public int bh() {
            return 1;
        }
        
        public bool mX() {
            return false;
        }
        
        public int Jb(Wc node) {
            return 0;
        }
        
        public int JW(Wc node) {
            return 0;
        }
        
        public void ma() {
        }
    }
}
