/// <summary>
/// Holds NodeState, an immutable record of one node view together with a position and a width,
/// height and depth given at construction. Every value is set by the constructor and exposed only
/// through virtual read-only properties, which subclasses may override.
/// </summary>
internal static class NodeStates {
    internal class NodeState {
        /// <summary>
        /// The layout state is stored as the Graph value, so OrganicLayoutState must convert to
        /// ILayoutGraphView. The coordinates and sizes are kept as passed in, not read from the
        /// view.
        /// </summary>
        public NodeState(OrganicLayoutState state, INodeView view, double x, double y, double z, double width, double height, double depth) {
            graph = state;
            node = view;
            this.x = x;
            this.y = y;
            this.z = z;
            this.width = width;
            this.height = height;
            this.depth = depth;
        }
        public virtual ILayoutGraphView Graph {
            get {
                return graph;
            }
        }
        public virtual INodeView Node {
            get {
                return node;
            }
        }
        public virtual double Width {
            get {
                return width;
            }
        }
        public virtual double Height {
            get {
                return height;
            }
        }
        public virtual double Depth {
            get {
                return depth;
            }
        }
        public virtual double X {
            get {
                return x;
            }
        }
        public virtual double Y {
            get {
                return y;
            }
        }
        public virtual double Z {
            get {
                return z;
            }
        }
        private readonly ILayoutGraphView graph;
        private readonly INodeView node;
        private readonly double x;
        private readonly double y;
        private readonly double z;
        private readonly double width;
        private readonly double height;
        private readonly double depth;
    }
}
