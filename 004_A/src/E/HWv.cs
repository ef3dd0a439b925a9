/*
 * Record for one node of the implicit direction algorithm. It pairs horizontal and vertical
 * segment lists with a type code, a direction and a fixed number. Its Visited and Processed flags
 * start false and change only through their setters.
 */
namespace E {
    /// <summary> Support class for the implicitAlg. Holding direction information, typ and segment lists.
    /// <p>
    /// Every node consists of two SegmentLists (horizontal - vertical), type and the
    /// relative direction of the edge in the node.
    /// </p>
    /// </summary>
    internal sealed class HWv {
        private HWI horizontalSegments;
        private HWI verticalSegments;
        /// <summary>
        /// In ToString, type 1 prints as KONKAVE and every other value as KONVEX.
        /// </summary>
        private int type;
        private HaS direction;
        /// <summary>
        /// Set only by the constructor; unlike Type, it has no setter.
        /// </summary>
        private int number;
        private bool visited = false;
        private bool processed = false;
        /// <summary>
        /// The HWI lists are kept by reference, so changes made through HorizontalSegments or
        /// VerticalSegments reach the caller's objects.
        /// </summary>
        public HWv(HWI horizontal, HWI vertical, int type, HaS direction, int number) {
            this.horizontalSegments = horizontal;
            this.verticalSegments = vertical;
            this.type = type;
            this.direction = direction;
            this.number = number;
        }
        public int Type {
            get {
                return type;
            }
            set {
                type = value;
            }
        }
        public int Number {
            get {
                return number;
            }
        }
        public HaS Direction {
            get {
                return direction;
            }
        }
        public HWI HorizontalSegments {
            get {
                return horizontalSegments;
            }
        }
        public HWI VerticalSegments {
            get {
                return verticalSegments;
            }
        }
        public bool Visited {
            get {
                return visited;
            }
            set {
                visited = value;
            }
        }
        public bool Processed {
            get {
                return processed;
            }
            set {
                processed = value;
            }
        }
        public override string ToString() {
            string t = type == 1 ? "KONKAVE" : "KONVEX";
            return "type=" + t + " dir=" + direction;
        }
    }
}
