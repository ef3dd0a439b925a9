namespace m {
    
    
    /// <summary>
    ///  Base class for providers that place the bends of a sequence by distance
    ///  and angle values that grow step by step.
    /// </summary>
    internal abstract class eWB : Ni {
        
        /// <summary>
        ///  angle offset of main flow, i.e. angle between flow and x-axis
        /// </summary>
        protected double bst;
        
        /// <summary>
        ///  sequence removal radius
        /// </summary>
        protected double u;
        
        /// <summary>
        ///  distance between incoming bend coords and removal radius
        /// </summary>
        protected double P;
        
        protected double L;
        
        /// <summary>
        ///  distance of main flow
        /// </summary>
        protected double R;
        
        private double radius;
        
        private double angle;
        
        private Ws sequence;
        
        public abstract ex hx(double distance, double offset);
        
        public abstract double hS(double distance, double offset);
        
        public abstract double hz(double distance, double offset);
        
        protected double w = 10;
        
        /// <summary>
        ///  angle between main flow and intra-sequence flow
        /// </summary>
        protected double bsu = 20;
        
        /// <summary>
        ///  initial distance for intra-sequence flow
        /// </summary>
        protected double m = 10;
        
        public eWB() {
            q();
        }
        
        /// <summary>
        ///  the sequence end radius
        /// </summary>
        public virtual double f0() {
            // With n registered edges the end radius is u + P + (n - 1) * m; for example u 30, P
            // 10, m 10 and three edges give 60.
            int count = dK();
            if ((count < 1)) {
                return u;
            }
            return ((u + P) 
                        + ((count - 1) 
                        * this.m));
        }
        
        /// <summary>
        ///  the sequence end angle offset
        /// </summary>
        public virtual double f1() {
            int count = dK();
            if ((count < 1)) {
                return bst;
            }
            return ((bst + bsu) 
                        + ((count - 1) 
                        * w));
        }
        
        /// <summary>
        ///  the start radius for the next sequence
        /// </summary>
        public virtual double f2() {
            int count = dK();
            if ((count < 1)) {
                return u;
            }
            // The next sequence starts L beyond the end radius of this one, so L is the gap
            // between two sequences.
            return (((u + P) 
                        + ((count - 1) 
                        * this.m)) 
                        + L);
        }
        
        /// <summary>
        ///  the start angle offset for the next sequence
        /// </summary>
        public virtual double f3() {
            int count = dK();
            if ((count < 1)) {
                return bst;
            }
            return (((bst + bsu) 
                        + ((count - 1) 
                        * w)) 
                        + R);
        }
        
        /// <summary>
        ///  resets the running radius and angle to their start values
        /// </summary>
        public virtual void q() {
            // Each setter calls this, so the running radius and angle restart whenever a parameter
            // changes.
            radius = (u + P);
            angle = (bst + bsu);
        }
        
        /// <summary>
        ///  the next radial coordinate for the bend of the calling edge
        /// </summary>
        public virtual double dc() {
            // Returns the current radius and then advances it by m, so consecutive calls yield u +
            // P, u + P + m, and so on.
            double result = radius;
            radius += this.m;
            return result;
        }
        
        /// <summary>
        ///  the next angular coordinate for the bend of the calling edge
        /// </summary>
        public virtual double dn() {
            double result = angle;
            angle += w;
            return result;
        }
        
        /// <summary>
        ///  the intra-sequence flow point distance to removal radius
        /// </summary>
        public virtual void f6(double value) {
            P = value;
            q();
        }
        
        /// <summary>
        ///  the angle between main flow and intra sequence flow
        /// </summary>
        public virtual void f7(double value) {
            bsu = value;
            q();
        }
        
        /// <summary>
        ///  the sequence removal radius
        /// </summary>
        public virtual void f8(double value) {
            u = value;
            q();
        }
        
        /// <summary>
        ///  the radial distance between sequence elements - shared
        /// distance for flows returned by dc()
        /// </summary>
        public virtual void f9(double value) {
            // Sets the step and the gap to the next sequence together; ga can then change only the
            // gap.
            this.m = L = value;
            q();
        }
        
        public virtual void ga(double value) {
            L = value;
            q();
        }
        
        /// <summary>
        ///  the main flow offset from x-axis
        /// </summary>
        public virtual void gb(double value) {
            bst = value;
            q();
        }
        
        /// <summary>
        ///  the angular distance between sequence elements - shared
        /// distance for flows returned by dn()
        /// </summary>
        public virtual void gc(double value) {
            // Sets the angular step and the gap to the next sequence together; gd can then change
            // only the gap.
            w = R = value;
            q();
        }
        
        public virtual void gd(double value) {
            R = value;
            q();
        }
        
        /// <summary>
        ///  Registers an edge as element of the sequence.
        /// </summary>
        public virtual void yz(Wv edge) {
            gg().Y(edge);
        }
        
        /// <summary>
        ///  the number of registered sequence elements
        /// </summary>
        public virtual int dK() {
            // An unused provider reports 0 without creating the list.
            if ((sequence == null)) {
                return 0;
            }
            return sequence.u;
        }
        
        /// <summary>
        ///  Accessor for the internal list of the sequence elements
        /// </summary>
        public virtual Ws gg() {
            // The list is created on first access, so calling this always gives a usable list.
            if ((sequence == null)) {
                sequence = new Ws();
            }
            return sequence;
        }
        
        /// <summary>
        ///  combines the coordinates calculated by hS and hz into a point
        /// </summary>
        public virtual ex hc(double distance, double offset) {
            return new ex(this.hS(distance, offset), this.hz(distance, offset));
        }
        
        /// <summary>
        ///  Registers an edge as element of the sequence.
        /// </summary>
        public virtual void JO(Wv edge) {
            gg().x(edge);
        }
    }
}
