/*
 * Runs Q before the inherited eq, then clears bvz afterward.
 */
namespace l {
    internal class Fgd : Fgq {

        public override void eq() {
            Q();
            base.eq();
            bvz = false;
        }
        public Fgd() {
        }
    }
}
