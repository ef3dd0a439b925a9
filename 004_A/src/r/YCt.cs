/*
 * Keeps values keyed by YCY in an EL: kO accepts only YCY instances, s stores a value for one
 * through EL.A, and g reads it back through EL.kP.
 */
namespace r {
    internal sealed class YCt : Et {
        
        private EL map;
        
        public YCt() {
            this.map = new EL();
        }
        
        public override bool kO(object a) {
            if ((a is YCY)) {
                return true;
            }
            return false;
        }
        
        public override object g(object a) {
            return this.map.kP(a);
        }
        
        public void s(YCY a, object b) {
            this.map.A(a, b);
        }
    }
}
