/*
 * Groups darts that share one capacity I. Darts are kept in list S and copied into array T, which
 * is rebuilt on every add, so T has the list's order and length. U is a separate value kept
 * through b(int) and c().
 */
#pragma warning disable 109
namespace S {
    internal sealed partial class DRw {
        public Dz[] T;
        public int I;
        public int U;
        public int P;
        public
        DRw(int capacity) {
            this.S = new eM();
            this.I = capacity;
        }
        public
        DRw(Dz dart,int capacity) {
            this.S=new eM();
            this.I=capacity;
            this.S.Add(dart);
            // With a single dart, T has length 1 until b(Dz) adds another.
            this.T=(Dz[]) this.S.w(new Dz[1]);
        }
        //------------------------------------------------------------------------------
        public int b() {
            return this.I;
        }
        public void a(int capacity) {
            this.I=capacity;
        }
        //------------------------------------------------------------------------------
        public
        void b(Dz dart) {
            this.S.Add(dart);
            // T is reassigned to a new array, so an array returned earlier by a() does not see the
            // added dart.
            this.T=(Dz[]) this.S.w(new Dz[((DX) this.S).c]);
        }
        //DartCursor
        public eD d() {
            return this.S.c();
        }
        //------------------------------------------------------------------------------
        public Dz[] a() {
            return this.T;
        }
        public int c() {
            return this.U;
        }
        public void b(int value) {
            this.U = value;
        }
        //------------------------------------------------------------------------------
        public Dz a(Dz dart) {
            // Returns the partner in a two-dart group: T[0] for any dart other than T[0], and T[1]
            // when given T[0], which needs at least two darts.
            if (this.T[0] != dart) {
                return this.T[0];
            }
            return this.T[1];
        }
    }
}
