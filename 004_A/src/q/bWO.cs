/*
 * Holds one event record: a position, a range from rangeStart to rangeEnd, an event type, a
 * numeric id, and a data object read by c() and set by a(object). Identity rests on the id alone,
 * so two instances with equal ids are equal and hash alike whatever their other fields hold. Ky
 * sends each branch, whether bWO or yq, to the K list or the N list according to its flag.
 */
namespace q {
    internal sealed partial class bWO {
        private double position;
        private double rangeStart;
        private double rangeEnd;
        private sbyte eventType;
        private long id;
        private object data;
        public bWO(double position, double rangeStart, double rangeEnd, sbyte eventType, long id) {
            this.position = position;
            this.rangeStart = rangeStart;
            this.rangeEnd = rangeEnd;
            this.eventType = eventType;
            this.id = id;
            // Both branch lists exist from construction, so Ky can add to them without a null
            // check.
            K = new bO();
            N = new bO();
        }
        public override bool Equals(object other) {
            return other is bWO && ((bWO) other).id == id;
        }
        public override int GetHashCode() {
            // Folds the 64-bit id into 32 bits by XOR-ing its high half into its low half; the
            // unsigned shift keeps a negative id from filling the high bits with sign bits. For
            // example, id 0x100000002 gives 0x100000003, whose low 32 bits are 3.
            return (int)(id ^ (long)((ulong) id >> 32));
        }
        public void Ky(bool first, bWO branch) {
            if (first) {
                K.Add(branch);
            } else {
                N.Add(branch);
            }
        } //end of method addBranch
        public void Ky(bool first, yq branch) {
            if (first) {
                K.Add(branch);
            } else {
                N.Add(branch);
            }
        } //end of method addBranch
        [System.Runtime.CompilerServices.SpecialName]
        public object c() {
            return data;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void a(object value) {
            data = value;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public double d() {
            return position;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public double b() {
            return rangeStart;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public double f() {
            return rangeEnd;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public sbyte a() {
            return eventType;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public long e() {
            return id;
        }
        public override string ToString() {
            object[] parts = new object[8];
            string kind;
            // Only type 8 is labelled open; every other value is labelled as a close.
            if (eventType == 8) {
                kind = "OPEN;";
            } else {
                kind = "CLOSE;";
            }
            parts[0] = kind;
            parts[1] = position;
            parts[2] = ";[";
            parts[3] = rangeStart;
            parts[4] = "..";
            parts[5] = rangeEnd;
            parts[6] = "];#";
            parts[7] = id;
            return iJ.g(parts,'ʧ',761);
        } //end of method toString
    }
}
