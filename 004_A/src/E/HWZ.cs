namespace E {
    /// <summary> Node model which assigns every topological node a size on the grid.
    /// </summary>
    internal sealed class HWZ : HWF {
        private Hoj graph;
        /// <summary>node -> dimension </summary>
        private Sa dimensions;
        /// <summary>grid width </summary>
        private int gridSize;
        public HWZ(int unit) {
            this.gridSize = unit;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void a8(Hoj g) {
            Sq.u(this, "Big Node Model !");
            this.graph = g;
            Sk grid = (Sk)(object)g.p();
            this.dimensions = g.p().RY();
            for (So nodes = g.p().Rt(); nodes.m; nodes.J()) {
                SN v = nodes.w;
                /* Not a topological Node */
                if (!g.sX(v)) {
                    continue;
                }
                HuB width_height;
                int[] egd = g.sl(v);
                // A node becomes big only when some side has more than one edge; each dimension is
                // the larger count of two opposite sides minus one.
                if (egd[0] > 1 || egd[1] > 1 || egd[2] > 1 || egd[3] > 1) {
                    int height = egd[1] > egd[3] ? egd[1] : egd[3];
                    int width = egd[0] > egd[2] ? egd[0] : egd[2];
                    if (height > 0) {
                        height--;
                    }
                    if (width > 0) {
                        width--;
                    }
                    width_height = new HuB(width, height);
                } else {
                    width_height = new HuB(0, 0);
                }
                dimensions.q(v, width_height);
                // Example: width 2 with grid 10 gives 2*10 + 10/2 = 25.
                grid.n(v, width_height.width * gridSize + gridSize / 2, width_height.height * gridSize + gridSize / 2);
            }
        }
        [System.Runtime.CompilerServices.SpecialName]
        public bool a9() {
            return false;
        }
        /// <summary> Returns true, if the node v is a topological node.<p>
        /// Performance: O(1)
        /// </p>
        /// </summary>
        /// <param name="v">node in orthogonal graph
        /// </param>
        /// <returns> true, if the node v is a topological node.
        /// </returns>
        public bool RR(SN v) {
            return graph.sX(v);
        }
        /// <summary> Returns a cached width of the topological node v. <br>
        /// Performance: O(1)
        /// </br>
        /// </summary>
        /// <param name="v">node in orthogonal graph
        /// </param>
        /// <returns> width of the topological node v
        /// </returns>
        public int RW(SN v) {
            // Fails for nodes that were not topological when a8 ran, because they have no stored
            // dimension.
            HuB w = (HuB)dimensions.q(v);
            return w.width;
        }
        /// <summary> Returns a cached height of the topological node v. <br>
        /// Performance: O(1)
        /// </br>
        /// </summary>
        /// <param name="v">node in orthogonal graph
        /// </param>
        /// <returns> height of the topological node v
        /// </returns>
        public int Ry(SN v) {
            HuB i = (HuB)dimensions.q(v);
            return i.height;
        }
        /// <summary> Returns <code>true</code> if or only if the node
        /// v is a topological node. Performance: O(1).
        /// </summary>
        /// <param name="v">node in orthogonal graph
        /// </param>
        public bool Rk(SN v) {
            return RR(v);
        }
        [System.Runtime.CompilerServices.SpecialName]
        public double bg() {
            return 1;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public int bh() {
            return 1;
        }
        public bool IN() {
            return false;
        }
        /// <param name="v">node in orthogonal graph
        /// </param>
        /// <returns> zero !
        /// </returns>
        public int RU(SN v) {
            return 0;
        }
        /// <param name="v">node in orthogonal graph
        /// </param>
        /// <returns> zero !
        /// </returns>
        public int RX(SN v) {
            return 0;
        }
        /// <summary> Destroys the metadata mapping v -> dimension.</summary>
        public void Ia() {
            // The dimension map is released back to the graph; the size accessors must not be used
            // afterwards.
            graph.p().oc(this.dimensions);
        }
    }
    /// <summary> Models topological nodes by its width and height.
    /// </summary>
    internal sealed class HuB : System.ICloneable {
        /// <summary>height of a node </summary>
        public int height;
        /// <summary>width of a node </summary>
        public int width;
        /// <summary> Creates a Dimension with width = 0 and height = 0</summary>
        public HuB() : this(0, 0) {
        }
        /// <summary> Creates a Dimension from the specified width and height.</summary>
        /// <param name="w">
        /// </param>
        /// <param name="h">
        /// </param>
        public HuB(int w, int h) {
            width = w;
            height = h;
        }
        /// <summary> Gets the height of the dimension.</summary>
        public int Height {
            get {
                return height;
            }
        }
        /// <summary> Gets the width of the dimension.</summary>
        public int Width {
            get {
                return width;
            }
        }
        public HuB Size {
            get {
                // Returns a copy, so changing it leaves this object unchanged.
                return new HuB(width, height);
            }
            set {
                this.width = value.Width;
                this.height = value.Height;
            }
        }
        public void setSize(int w, int h) {
            this.width = w;
            this.height = h;
        }
        public void setSize(double w, double h) {
            // SC.Eb converts the double arguments to whole grid values.
            this.width = SC.Eb(w);
            this.height = SC.Eb(h);
        }
        public override int GetHashCode() {
            // Combines width and height consistently with Equals.
            int hash = 23;
            hash = 37 * hash + width;
            hash = 37 * hash + height;
            return hash;
        }
        /// <summary> Checks two dimension objects for equality.</summary>
        public override bool Equals(object geom) {
            return geom == this || (geom is HuB && ((HuB)geom).Width == Width && ((HuB)geom).Height == Height);
        }
        /// <summary> Gets a string representation of this object.</summary>
        public override string ToString() {
            return HHP.q<System.Type>(oG.nI.P<object>(this, 'Ǆ', 388), 906, 1007) + "[width=" + width + ",height=" + height + "]";
        }
        public object Clone() {
            return new HuB(Width, Height);
        }
    }
}
