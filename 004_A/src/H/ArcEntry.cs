/*
 * Holds a source and target Ya, two integers and a zn payload; the constructor stores all five,
 * each getter returns one of them, and since no member reassigns the private fields they keep
 * their construction values.
 */
namespace H {
    internal sealed class ArcEntry {
        private Ya source;
        private Ya target;
        private int firstValue;
        private int secondValue;
        private zn data;
        public ArcEntry(Ya source, Ya target, int firstValue, int secondValue, zn data) {
            this.source = source;
            this.target = target;
            this.firstValue = firstValue;
            this.secondValue = secondValue;
            this.data = data;
        }
        public Ya GetSource() {
            return source;
        }
        public Ya GetTarget() {
            return target;
        }
        public int GetFirstValue() {
            return firstValue;
        }
        public int GetSecondValue() {
            return secondValue;
        }
        public zn GetData() {
            return data;
        }
    }
}
