/*
 * Stores a position, a lower and an upper bound, a kind code and an id, along with two item lists
 * and a free data slot read by c() and written by a(object). Equality and hashing rest only on id,
 * so two instances with the same id are equal and hash alike whatever their other values. LJ adds
 * a YCY or NU to list r when first is true and to list l otherwise.
 */
namespace r {
    internal sealed partial class YCY {
        
        private double position;
        
        private double lower;
        
        private double upper;
        
        private sbyte kind;
        
        private long id;
        
        private object data;
        
        public YCY(double position, double lower, double upper, sbyte kind, long id) {
            this.position = position;
            this.lower = lower;
            this.upper = upper;
            this.kind = kind;
            this.id = id;
            // Both lists start empty here, so LJ can add to them without a null check.
            this.r = new YR();
            this.l = new YR();
        }
        
        public override bool Equals(object other) {
            return ((other is YCY) 
                        && (((YCY)(other)).id == this.id));
        }
        
        public override int GetHashCode() {
            // Folds the high 32 bits of id into the low 32 before the int cast drops the high
            // half; for id = 2^32 + 5, id >> 32 is 1, id ^ 1 is 2^32 + 4, and the result is 4.
            return ((int)((this.id ^ (this.id >> 32))));
        }
        
        public void LJ(bool first, YCY item) {
            if (first) {
                this.r.Add(item);
            }
            else {
                this.l.Add(item);
            }
        }
        
        public void LJ(bool first, NU item) {
            if (first) {
                this.r.Add(item);
            }
            else {
                this.l.Add(item);
            }
        }
        
        public object c() {
            return this.data;
        }
        
        public void a(object value) {
            this.data = value;
        }
        
        public double d() {
            return this.position;
        }
        
        public double b() {
            return this.lower;
        }
        
        public double f() {
            return this.upper;
        }
        
        public sbyte a() {
            return this.kind;
        }
        
        public long e() {
            return this.id;
        }
        
        public override string ToString() {
            // Kind 8 is labeled OPEN and every other kind CLOSE, followed by position, the
            // lower..upper range and the id.
            return Vf.L(new object[] {
                        ((this.kind == 8) ? "OPEN;" : "CLOSE;"), 
                        this.position, 
                        ";[", 
                        this.lower, 
                        "..", 
                        this.upper, 
                        "];#", 
                        this.id}, 682, 732);
        }
    }
}
