/*
 * Holds a list of darts with an integer weight and a nullable bound that starts at 10; passing
 * null to a(int?) clears the bound.
 */
#pragma warning disable 109
namespace S {
    internal sealed partial class DRv {
        private
        int weight;
        private
        int? bound;
        public DRv() {
            this.bound = 10;
            this.F = new eM();
        }
        //------------------------------------------------------------------------------
        public
        int? b() {
            return this.bound;
        }
        public
        void a(int? value) {
            this.bound = value;
        }
        public
        int a() {
            return this.weight;
        }
        public
        void a(int value) {
            this.weight = value;
        }
        public
        void a(Dz dart) {
            this.F.Add(dart);
        }
        public
        eD L() {
            return this.F.c();
        }
        public
        int D() {
            // Returns the dart count minus two, so five darts give 3 and fewer than two darts give
            // a negative value.
            return ((DX) this.F).c-2;
        }
        public override
        string ToString() {
            string c=string.Empty;
            for (eD dr = this.L();dr.L;((Df) dr).h()) {
                c+=dr.h+" ";
            }
            // The text is the darts separated by spaces, then "=weight[bound]", with empty
            // brackets when bound is null.
            c=c+"="+this.weight+"["+this.bound+"]";
            return c;
        }
    }
}
