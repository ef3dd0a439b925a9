namespace M
{
    //Class Bae
    //
    // Implements BBp, provides the node and edge caches, the weight sums
    // and the coordinate sums of the layout algorithm
    //


    internal sealed partial class Bae : BBp
    {
        //
        // Fields
        //
        
        protected int p = 0;
        
        //Field Bae.graph
        // the graph the layout is calculated for
        
        private rH R;
        
        //Field Bae.nodeCaches
        // map for the node cache instances
        
        private rS bvj;
        
        //Field Bae.edgeCaches
        // map for the edge cache instances
        
        private ra bvk;
        
        //Field Bae.listeners
        // the listeners notified about node movements
        
        private rI L = new rv();
        
        //Field Bae.nodeCount
        // cache for node count
        
        private int a = 0;
        
        private int bvh;
        
        //Field Bae.totalWeight
        
        private double K = 0D;
        
        //Field Bae.sumWeightSquares
        
        private double w = 0D;
        
        //Field Bae.averageWeight
        
        private double o = 0D;
        
        //Field Bae.center
        // average node location
        
        private BaI I;
        
        //Field Bae.coordinateSums
        // sums of the node coordinates
        
        private BaI O = new Bax();

        //Field Bae.coordinateSquareSums
        // sums of the squared node coordinates

        private BaI bvi = new Bax();
        
        //
        // Constructors
        //
        
        //Constructor Bae.ctor
        /// <summary>
        /// Creates a new instance of FDPLayoutInformation for the given graph.
        /// The layout information will be initialized as neccessary.
        /// </summary>

        public Bae(rH graph)
        {
            // The center vector is allocated once here and refilled by every call to the
            // average-location getter, so callers holding it see it change.
            I = new Bax();
            R = graph;
            bvj = graph.Mr();
            bvk = graph.MN();
            // Initializes caches only after the graph and both cache maps are assigned, since node
            // and edge cache constructors read the owner's graph.
            T();
        }
        //
        // Methods
        //
        
        //Method Bae.AddListener
        public void XH(Bry listener)
        {
            L.Add(listener);
        }
        //Method Bae.RemoveListener
        public void Xu(Bry listener)
        {
            // Removing a listener that was never added is a silent no-op.
            int index = L.IndexOf(listener);
            if (index >= 0)
            {
                L.Remove(index);
            }
        }
        //Method Bae.NodePositionChanged
        /// <summary>
        /// Called when a node's position changes.
        /// </summary>

        internal void l(Baq node, double oldX, double oldY, double oldZ, double newX, double newY, double newZ)
        {
            // With no listeners registered, no change object or array is built, so a position
            // update costs only the sum bookkeeping.
            if (!L.m)
            {
                BrH.Wsc change = new BrH.Wsc(this, node, oldX, oldY, oldZ, newX, newY, newZ);
                // Listeners are copied into an array before notifying, so a listener may add or
                // remove listeners during the callback without disturbing this loop.
                Bry[] listeners = new Bry[L.l];
                L.F(listeners);
                int index = 0;
                while (index < listeners.Length)
                {
                    listeners[index].n(change);
                    index++;
                }
            }
        }
        
        /// <summary>
        /// creates the node cache instances for all nodes and resets the weight sums.
        /// </summary>
        private void Y(rH graph)
        {
            rG nodes = graph.Mg();
            while (nodes.I)
            {
                rF node = nodes.a;
                // Node caches must exist before edge caches, because an edge cache looks up the
                // caches of its source and target nodes in its constructor.
                this.bvj.E(node, Xu(node));
                nodes.X();
            }
            
            // Each new node cache starts with weight 0.9, so the totals are seeded as if every
            // node has that weight: with 10 nodes the total is 9 and the sum of squares 8.1.
            this.K = (double)a * 0.9;
            this.w = 0.81D * (double)a;
            // Keeps the average weight consistent with the freshly seeded totals; with all weights
            // at 0.9 it becomes 0.9.
            W();
        }
        
        /// <summary>
        /// creates the edge cache instances for all edges.
        /// </summary>
        private void U(rH graph)
        {
            rB edges = graph.Me();
            while (edges.I)
            {
                Bz edge = edges.x;
                // An edge whose endpoint has no node cache gets null source or target references,
                // which fail later when the edge length is read.
                this.bvk.E(edge, V(edge));
                edges.X();
            }
        }
        //Method Bae.IncNStepsDone
        protected internal void Y()
        {
            // Each finished step also refreshes the edge caches, so edges added during the layout
            // get a cache before the next step reads them.
            p++;
            V();
            U();
        }
        
        /// <summary>
        /// creates the edge cache instances that are missing.
        /// </summary>

        private void U()
        {
            // Records the graph's edge count at the time of this refresh, exposed by the internal
            // count getter.
            this.bvh = R.r;
            rB edges = R.Me();
            while (true)
            {
                if (!edges.I)
                {
                    break;
                }
                else
                {
                    Bz edge = edges.x;
                    BBy cache = (BBy) bvk.I(edge);
                    // Only edges without a cache get one, so existing edge lengths set by models
                    // survive the refresh.
                    if (cache == null)
                    {
                        bvk.E(edge, V(edge));
                    }
                    edges.X();
                }
            }
        }
        
        /// <summary>
        /// Creates an edge cache instance for the given edge.
        /// </summary>
        /// <returns>an edge cache instance for the given edge</returns>
        private WVy V(Bz edge)
        {
            return new WVy(this, edge);
        }
        
        /// <summary>
        /// Creates a node cache instance for the given node.
        /// </summary>
        /// <param name="node">the node</param>
        /// <returns>an instance of node cache for node</returns>
        protected WVT Xu(rF node)
        {
            return new WVT(this, node);
        }
        
        public int de()
        {
            return p;
        }
        
        public double df()
        {
            // Deviation of node weights, computed from the count, the weight total and the sum of
            // squared weights.
            return BBH.Y(R.l, K, w);
        }

        public double dg()
        {
            // Spread of x coordinates from the running sums, so no pass over the nodes is needed.
            return BBH.Y(R.l, O.ex(), bvi.ex());
        }

        public double dh()
        {
            return BBH.Y(R.l, O.ez(), bvi.ez());
        }

        public double di()
        {
            return BBH.Y(R.l, O.e1(), bvi.e1());
        }

        //Method Bae.UpdateAverageWeight
        internal void W()
        {
            // An empty count yields 0 rather than a division by zero.
            o = ((a > 0) ? (K / (double)a) : 0D);
        }

        //Method Bae.Center
        /// <summary>
        /// Gets the average location of all nodes in the graph.
        /// </summary>
        public Bad dj()
        {
            I.ey(this.dk());
            I.e0(this.dl());
            I.e2(this.dm());
            return I;
        }
        
        /// <summary>
        /// Gets the average x coordinate of all nodes.
        /// </summary>

        public double dk()
        {
            // With no counted nodes the average is 0, which also keeps the center at the origin.
            return ((a <= 0)
                ? 0D
                : (O.ex() / (double)a));
        }

        /// <summary>
        /// Gets the average y coordinate of all nodes.
        /// </summary>

        public double dl()
        {
            return ((a <= 0)
                ? 0D
                : (O.ez() / (double)a));
        }

        /// <summary>
        /// Gets the average z coordinate of all nodes.
        /// </summary>

        public double dm()
        {
            return ((a <= 0)
                ? 0D
                : (O.e1() / (double)a));
        }
        
        //Method Bae.GetNodeInfo
        /// <summary>
        /// Gets the node cache instance for the given node.
        /// </summary>
        /// <param name="node">the node to retrieve the node cache instance for</param>
        /// <returns>the node cache instance for node</returns>

        public Baq Xl(rF node)
        {
            // Returns null for a node that has no cache, for example after disposal or for a node
            // added after initialization.
            return (Baq) (bvj.I(node));
        }

        //Method Bae.GetNodeCache
        public WVT XH(rF node)
        {
            return (WVT) (bvj.I(node));
        }
        
        //Method Bae.MergeLayout
        /// <summary>
        /// Moves all nodes to the location calculated by the layout algorithm
        /// </summary>

        public void N()
        {
            rG nodes = R.Mg();
            while (nodes.I)
            {
                rF node = nodes.a;
                WVT cache = XH(node);
                GL bounds = R.gq(node);
                // Cache locations are node centers while the graph stores the upper-left corner,
                // so half the width and height are subtracted: a center at (100, 50) on a 30 by 20
                // node puts the corner at (85, 40).
                bounds.r(cache.h1() - (bounds.B / 2D), cache.h2() - (bounds.h / 2D));
                nodes.X();
            }
        }
        
        internal int m()
        {
            return bvh;
        }

        //Method Bae.GetGraph
        // returns the graph associated with this layout information

        public rH @do()
        {
            return R;
        }
        
        /// <summary>
        /// Gets the average node weight
        /// </summary>

        public double dp()
        {
            return o;
        }
        
        //Method Bae.GetNodeCount
        public int oJ()
        {
            return a;
        }
        
        //Method Bae.ComputeAspectRatio
        public double x()
        {
            // Both spreads are doubled, so the factor cancels and the ratio is y spread over x
            // spread; a zero x spread yields infinity or NaN.
            double b = this.dh()*2, c = this.dg()*2;
            return b/c;
        }

        //Method Bae.GetEdgeInfo
        /// <summary>
        /// Gets the edge cache instance for the given edge.
        /// </summary>
        /// <param name="edge">the edge to retrieve the edge cache instance for</param>
        /// <returns>the edge cache instance for edge</returns>

        public BBy XI(Bz edge)
        {
            return (BBy) (bvk.I(edge));
        }

        //Method Bae.GetEdgeCache
        public WVy XH(Bz edge)
        {
            return (WVy) (bvk.I(edge));
        }

        //Method Bae.dispose
        public void W(rH graph)
        {
            // Only the graph this information was built for may be disposed, because the cache
            // maps were obtained from it.
            if (graph != R)
            {
                throw new System.InvalidOperationException();
            }
            // The cache maps are handed back to the graph and all references cleared; every getter
            // afterwards fails.
            graph.NC(bvj);
            bvj = null;
            graph.NV(bvk);
            bvk = null;
            R = null;
        }
        
        //
        // Nested Types
        //
        
        
        //Class Bae.NodeCache
        // This object stores the cached values for an associated node
        
        
        public sealed class WVT : Baq
        {
            private readonly BaI location;

            private double width;

            private double height;

            private BaI force;

            private rF node;

            private double extraSize;

            private double size;

            private Baq tree;
            
            private short flags;

            private double radius;

            readonly private Bae owner;
            
            /// <summary>
            /// Default weight 0.9 matches the seeded weight totals in the owner; changing one
            /// without the other skews the statistics.
            /// </summary>
            private double weight = 0.9;
            
            //Constructor Bae.NodeCache.ctor
            // creates a new node cache
            internal WVT(Bae owner, rF node)
            {
                this.location = new Bax();
                this.owner = owner;
                force = new Bax();
                this.node = node;
                // Reading node bounds through the owner's graph requires the owner to have
                // assigned it before creating caches.
                this.Y();
            }
            //Method Bae.NodeCache.IsConnected
            // returns if this node is connected
            
            public bool hw()
            {
                return (tree != null);
            }
            //Method Bae.NodeCache.IsFixed
            // returns if this node is fixed and its size has been modified
            
            public bool hx()
            {
                // True only when both flag bits, fixed (2) and modified size (1), are set; either
                // alone is not enough.
                return flags == 3;
            }
            //Method Bae.NodeCache.SetFixed
            public void b(bool value)
            {
                if (value)
                {
                    flags |= 2;
                }
                else
                {
                    // Clears just the fixed bit (2), leaving the modified-size bit untouched.
                    flags &= 0xfd;
                }
            }
            //Method Bae.NodeCache.GetTree
            // Returns the tree cache for the given node.
            
            public Baq hy()
            {
                return tree;
            }
            //Method Bae.NodeCache.SetTree
            public void a(Baq value)
            {
                tree = value;
            }
            // returns if the size has been modified or the node is fixed
            
            public bool hz()
            {
                // True if either flag bit is set.
                return (flags != 0);
            }
            //Method Bae.NodeCache.SetModifiedSize
            public void a(bool value)
            {
                if (value)
                {
                    flags |= 1;
                }
                else
                {
                    // Clears just the modified-size bit (1), leaving the fixed bit untouched.
                    flags &= 0xfe;
                }
            }
            //Method Bae.NodeCache.Initialize
            // resets the cache data for the associated node
            
            public void Y()
            {
                GL bounds = owner.R.gq(node);
                R(bounds.B, bounds.h);
                // Stored location is the node center at z 0; a node at (10, 20) sized 40 by 30
                // starts at (30, 35, 0).
                G(bounds.c + (bounds.B / 2D), bounds.f + (bounds.h / 2D), 0D);
            }
            //Method Bae.NodeCache.SetSize
            // sets the size for the node cache
            public void R(double newWidth, double newHeight)
            {
                this.width = newWidth;
                this.height = newHeight;
                UpdateSize();
            }
            //Method Bae.NodeCache.UpdateSize
            private void UpdateSize()
            {
                // Size is half the mean side length: a 40 by 20 node gives 15.
                this.size = (this.width + this.height) / 4D;
            }
            //Method Bae.NodeCache.UpdateSize
            public void U()
            {
                UpdateSize();
            }
            //Method Bae.NodeCache.UpdateCoordinateSumsX
            private void UpdateCoordinateSumsX(double oldValue, double newValue)
            {
                // Sums are updated by the delta before the stored coordinate changes, so this must
                // be called with the old value still in place; going from 3 to 5 adds 2 to the sum
                // and 16 to the square sum.
                owner.O.ey(owner.O.ex() - oldValue + newValue);
                owner.bvi.ey(owner.bvi.ex() + (newValue * newValue - oldValue * oldValue));
            }

            //Method Bae.NodeCache.UpdateCoordinateSumsY
            private void UpdateCoordinateSumsY(double oldValue, double newValue)
            {
                owner.O.e0(owner.O.ez() - oldValue + newValue);
                owner.bvi.e0(owner.bvi.ez() + (newValue * newValue - oldValue * oldValue));
            }

            //Method Bae.NodeCache.UpdateCoordinateSumsZ
            private void UpdateCoordinateSumsZ(double oldValue, double newValue)
            {
                owner.O.e2(owner.O.e1() - oldValue + newValue);
                owner.bvi.e2(owner.bvi.e1() + (newValue * newValue - oldValue * oldValue));
            }
            //Method Bae.NodeCache.SetLocation
            // set the location for the node cache instance
            public void G(double x, double y, double z)
            {
                // Old coordinates are captured first because the location is overwritten before
                // listeners are notified with both states.
                double oldX = this.location.ex();
                double oldY = this.location.ez();
                double oldZ = this.location.e1();
                // Each axis updates its sums from the old value before the new one is stored;
                // reversing these pairs makes the deltas zero.
                this.UpdateCoordinateSumsX(this.location.ex(), x);
                this.location.ey(x);
                this.UpdateCoordinateSumsY(this.location.ez(), y);
                this.location.e0(y);
                this.UpdateCoordinateSumsZ(this.location.e1(), z);
                this.location.e2(z);
                owner.l(this, oldX, oldY, oldZ, x, y, z);
            }
            //Method Bae.NodeCache.GetLocation
            // get the location for the node cache instance
            
            public Bad h0()
            {
                return this.location;
            }
            //Method Bae.NodeCache.SetLocation
            public void c(Bad value)
            {
                G(value.ex(), value.ez(), value.e1());
            }
            //Method Bae.NodeCache.SetX
            public void g(double x)
            {
                double oldX = this.location.ex();
                this.UpdateCoordinateSumsX(this.location.ex(), x);
                this.location.ey(x);
                owner.l(this, oldX, this.location.ez(), this.location.e1(), x, this.location.ez(), this.location.e1());
            }

            //Method Bae.NodeCache.SetY
            public void f(double y)
            {
                double oldY = this.location.ez();
                this.UpdateCoordinateSumsY(this.location.ez(), y);
                this.location.e0(y);
                owner.l(this, this.location.ex(), oldY, this.location.e1(), this.location.ex(), y, this.location.e1());
            }

            //Method Bae.NodeCache.SetZ
            public void b(double z)
            {
                double oldZ = this.location.e1();
                this.UpdateCoordinateSumsZ(this.location.e1(), z);
                this.location.e2(z);
                owner.l(this, this.location.ex(), this.location.ez(), oldZ, this.location.ex(), this.location.ez(), z);
            }
            //Method Bae.NodeCache.GetX
            // get the X of the location
            
            public double h1()
            {
                return this.location.ex();
            }
            //Method Bae.NodeCache.GetY
            public double h2()
            {
                return this.location.ez();
            }
            //Method Bae.NodeCache.GetZ
            public double h3()
            {
                return this.location.e1();
            }
            //Method Bae.NodeCache.GetHeight
            // get associated nodes height
            
            public double h4()
            {
                return this.height;
            }
            //Method Bae.NodeCache.GetWidth
            // get associated nodes width
            
            public double h5()
            {
                return this.width;
            }
            //Method Bae.NodeCache.GetWeight
            public double h6()
            {
                return this.weight;
            }
            //Method Bae.NodeCache.SetWeight
            public void e(double value)
            {
                // Totals must be adjusted from the old weight before it is overwritten.
                UpdateWeight(this.weight, value);
                this.weight = value;
            }
            //Method Bae.NodeCache.UpdateWeight
            private void UpdateWeight(double oldWeight, double newWeight)
            {
                // Keeps the total and the squared sum consistent with the sum of cached weights,
                // then recomputes the average.
                owner.K += newWeight - oldWeight;
                owner.w += newWeight * newWeight - oldWeight * oldWeight;
                owner.W();
            }
            //Method Bae.NodeCache.InitializeForce
            // resets parameters for force calculations
            public void V()
            {
                // Clears the accumulated force so each step starts from zero.
                this.force.oq();
            }
            //Method Bae.NodeCache.GetForce
            
            public Bad h7()
            {
                return force;
            }
            //Method Bae.NodeCache.SetForce
            public void d(Bad value)
            {
                // Copies the value into the owned force vector instead of keeping the caller's
                // instance.
                this.force.Es(value);
            }
            //Method Bae.NodeCache.Move
            public void b(Bad offset)
            {
                // Moving goes through the full location setter so coordinate sums and listeners
                // stay in sync.
                G(offset.ex() + this.location.ex(), offset.ez() + this.location.ez(), offset.e1() + this.location.e1());
            }
            public void a(Bad value)
            {
                G(value.ex(), value.ez(), value.e1());
            }
            //Method Bae.NodeCache.GetNode
            // the associated node of this node cache instance
            
            public rF h8()
            {
                return node;
            }
            public double h9()
            {
                return extraSize;
            }

            public void d(double value)
            {
                extraSize = value;
            }

            //Method Bae.NodeCache.GetSize
            public double ia()
            {
                return size;
            }

            //Method Bae.NodeCache.SetSize
            public void a(double value)
            {
                // Overrides the size computed from width and height until the next size update.
                size = value;
            }

            //Method Bae.NodeCache.GetRadius
            public double ib()
            {
                return radius;
            }

            //Method Bae.NodeCache.SetRadius
            public void c(double value)
            {
                radius = value;
            }

            //Method Bae.NodeCache.GetLocX
            public double ic()
            {
                // Left edge from the center: a center x of 30 and width 40 gives 10.
                return (this.h1() - (this.width / 2D));
            }
            //Method Bae.NodeCache.GetHiX
            public double id()
            {
                return (this.h1() + (this.width / 2D));
            }
            //Method Bae.NodeCache.GetLocY
            public double ie()
            {
                return (this.h2() - (this.height / 2D));
            }
            //Method Bae.NodeCache.GetHiY
            public double @if()
            {
                return (this.h2() + (this.height / 2D));
            }

            internal BaI W()
            {
                return this.force;
            }
        }
        
        //Class Bae.EdgeCache
        // This object stores the cached values for an associated edge
        
        
        public sealed class WVy : BBy
        {
            readonly private Bae owner;
            private Bz edge;
            /// <summary>
            /// Default edge length 50 until a model sets another.
            /// </summary>
            private double length = 50D;
            private WVT source;
            private WVT target;
            private BaI difference;
            
            //Constructor Bae.EdgeCache.ctor
            // creates a new edge cache
            internal WVy(Bae owner, Bz edge)
            {
                this.owner = owner;
                difference = new Bax();
                this.edge = edge;
                // Endpoint caches are resolved once here; replacing a node cache later leaves this
                // edge holding the old one.
                source = this.owner.XH(edge.R);
                target = this.owner.XH(edge.m);
            }
            
            //Method Bae.EdgeCache.GetLength
            public double al()
            {
                return this.length;
            }
            
            //Method Bae.EdgeCache.SetLength
            public void a(double value)
            {
                this.length = value;
            }
            
            public double am()
            {
                // Target distance includes both node sizes besides the edge length: sizes 15 and
                // 10 with length 50 give 75.
                return (source.ia() + target.ia() + this.length);
            }
            
            //Method Bae.EdgeCache.GetEdge
            public Bz a()
            {
                return this.edge;
            }
            
            //Method Bae.EdgeCache.GetSourceNode
            public rF R()
            {
                return this.edge.R;
            }
            
            //Method Bae.EdgeCache.GetTargetNode
            public rF m()
            {
                return this.edge.m;
            }
            
            //Method Bae.EdgeCache.GetSourceNodeCache
            internal WVT Y()
            {
                return this.source;
            }
            
            //Method Bae.EdgeCache.GetTargetNodeCache
            internal WVT U()
            {
                return this.target;
            }

            //Method Bae.EdgeCache.GetSourceNodeInfo
            // Gets the node cache instance for the source node of the associated edge.
            
            public Baq an()
            {
                return source;
            }

            //Method Bae.EdgeCache.GetTargetNodeInfo
            // Gets the node cache instance for the target node of the associated edge.
            
            public Baq ao()
            {
                return target;
            }
            
            //Method Bae.EdgeCache.GetCurrentLength
            // Gets the distance between the source and the target node.
            public double N()
            {
                Bad sourceLocation = this.source.h0();
                Bad targetLocation = this.target.h0();
                // The difference vector is reused across calls to avoid allocating on every length
                // query.
                sourceLocation.oF(targetLocation, this.difference);
                return pI.B(this.difference.oB(), '\u022D', 606);
            }
        }
    }
}
