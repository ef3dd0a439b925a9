/*
 * Has the same fixed GlW shape as Glc, except that Jm also defers to the representation's YW and
 * mX reports true. All sizes and offsets stay zero.
 */
namespace p {
    internal sealed class Gld : GlW {
        private GfR representation;
        
        public bool a9() {
            return true;
        }
        
        /// <summary>
        /// a8 must run before Jq or Jm, since representation is only assigned here and both of them
        /// dereference it.
        /// </summary>
        public void a8(GfR a) {
            Wd.d(this, "Point Node Model !");
            representation = a;
        }
        
        public bool Jq(Wc node) {
            return representation.YW(node);
        }
        
        public int Jr(Wc node) {
            return 0;
        }
        
        public int JH(Wc node) {
            return 0;
        }
        
        public bool Jm(Wc node) {
            return representation.YW(node);
        }
        
        public double bg() {
            return 1;
        }
        
        public int bh() {
            return 1;
        }
        
        public bool mX() {
            return true;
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
