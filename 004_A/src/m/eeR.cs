/*
 * Holds the state of one run over an eeC with eeN options: a KB random source, a start time read
 * from Wi.w() at construction, a counter and a score. Getters expose these values, Qz overloads
 * replace them, and a() reports the time elapsed since construction.
 */
using m;

namespace m {
    internal sealed class eeR {
        private KB random;
        private long startTime;
        private eeC data;
        private eeN options;
        private int count;
        private double score;

        // Methods
        internal eeR(eeC layoutData, eeN layoutOptions, bool deterministic) {
            this.data = layoutData;
            this.options = layoutOptions;
            this.startTime = Wi.w();
            // When deterministic is set, KB is given the fixed value 1337L instead of using its
            // parameterless constructor.
            if (deterministic) {
                this.random = new KB(1337L);
            } else {
                this.random = new KB();
            }
        }

        internal eeN w() {
            return this.options;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public long f() {
            return this.startTime;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public double h() {
            return this.score;
        }
        internal void Qz(double value) {
            this.score = value;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public eWz d() {
            return this.data;
        }
        internal void Qz(eeC value) {
            this.data = value;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public int c() {
            return this.count;
        }
        /// <summary>
        /// Qz is overloaded on double, eeC and int, so an int argument sets the counter and a
        /// double sets the score.
        /// </summary>
        internal void Qz(int value) {
            this.count = value;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public KB j() {
            return this.random;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public long a() {
            // Uses whatever units Wi.w() returns, measured from the value captured in the
            // constructor.
            return Wi.w() - this.startTime;
        }
        internal eeC p() {
            return this.data;
        }
        /// <summary>
        /// b and i read the options on every call rather than caching the values.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public double b() {
            return this.options.y();
        }
        [System.Runtime.CompilerServices.SpecialName]
        public double i() {
            return this.options.q();
        }
    }
}
