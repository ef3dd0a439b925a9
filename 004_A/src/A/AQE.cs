using System;
namespace A{
    /// <summary>
    /// Represents the directions of a node.
    /// </summary>
    public sealed class AQE {
        /// <summary>
        /// 0 North, 1 East, 2 South, 3 West, in clockwise order. The constructor is private, so the
        /// four static fields are the only instances, and reference comparison is enough.
        /// </summary>
        private readonly int value;
        private AQE(int value) {
            this.value = value;
        }
        /// <summary> North -- top of a node. </summary>
        public readonly static AQE S = new AQE(0);
        /// <summary> East -- right of a node.</summary>
        public readonly static AQE P = new AQE(1);
        /// <summary> South -- bottom of a node.</summary>
        public readonly static AQE L = new AQE(2);
        /// <summary> West -- left of a node.</summary>
        public readonly static AQE T = new AQE(3);

        /// <summary> Returns the next direction in clockwise order.
        /// </summary>
        public AQE K {
            // value + 1 mod 4; for example, West (3) gives North (0).
            get {
                switch (value) {
                    case 2: return T;
                    case 1: return L;
                    case 3: return S;
                    case 0: return P;
                    default: break;
                }
                // Only reached for a value outside 0 to 3, which the private constructor and the
                // four fields rule out.
                throw new System.ArgumentException("Invalid direction: " + value);
            }
        }
        /// <summary> Returns left Direction.</summary>
        public AQE F {
            // Counterclockwise, value + 3 mod 4; for example, North (0) gives West (3).
            get {
                switch (value) {
                    case 2: return P;
                    case 1: return S;
                    case 3: return L;
                    case 0: return T;
                    default: break;
                }
                throw new System.ArgumentException("Invalid direction: " + value);
            }
        }
        /// <summary> Returns the opposite direction.</summary>
        public AQE V {
            // value + 2 mod 4; applying it twice returns the same direction.
            get {
                switch (value) {
                    case 2: return S;
                    case 1: return T;
                    case 3: return P;
                    case 0: return L;
                    default: break;
                }
                throw new System.ArgumentException("Invalid direction: " + value);
            }
        }
        /// <summary> Returns true if Direction instance is horizontal.</summary>
        public bool I {
            get {
                return value == 1 || value == 3;
            }
        }
        /// <summary> Returns true if Direction instance is vertical.</summary>
        public bool Z {
            get {
                return value == 0 || value == 2;
            }
        }
        /// <summary> Returns an integer value for this direction.</summary>
        public int Q() {
            // Always 0 to 3, so it can be used as an array index.
            return value;
        }
        /// <summary>
        /// Returns a short string representation of this direction.
        /// </summary>
		public override System.String ToString() {
			switch(value) {
				case 2: return "A.EHS";
				case 1: return ">";
				case 3: return "<";
				case 0: return "^";
				default: break;
			}
			throw new System.ArgumentException("Invalid direction: "+ value);
		}
	}
}
