using System;

namespace A
{
    /// <summary>
    /// A candidate position for an edge end point. It holds an offset, whether that offset is
    /// fixed, a bit mask of location models and a cost.
    /// </summary>
    public class EHE 
    {
        private double xOffset;
        private double yOffset;
        private bool isFixed;
        private int modelFlags;
        private double cost;
        
        protected EHE(double x, double y, bool relative, MME pm, double cost)
        {
            this.xOffset = x;
            this.yOffset = y;
            this.isFixed = relative;
            // Only the low 8 bits of the model are kept. Both the cache arrays and the transform
            // tables rely on this range.
            modelFlags = ((int) pm) & 0xff;
            this.cost = cost;
        }
        
        
        
        protected EHE(double x, double y, MME pm):this(x, y, true, pm, 0)
        {
        }
        
        
        /// <summary>
        /// Candidates without an explicit offset are marked as not fixed and have offset (0,0).
        /// </summary>
        protected EHE(MME pm):this(0d, 0d, false, pm,0d)
        {
        }
  
        protected EHE(MME pm, double cost) : this(0.0, 0.0, false, pm, cost)
        {
        }

        /// <summary>
        /// These arrays cache one shared instance per 8-bit model for cost 0 and for cost 1, so
        /// callers must not expect distinct objects for those costs.
        /// </summary>
        private static readonly EHE[] zeroCostCandidates = new EHE[256];
        private static readonly EHE[] unitCostCandidates = new EHE[256];
        public static readonly System.Object V = "y.layout.PortCandidate.SOURCE_PCLIST_DPKEY";
        public static readonly System.Object I = "y.layout.PortCandidate.TARGET_PCLIST_DPKEY";
        /// <summary>
        /// Each table permutes the 16 values of the low 4 bits. The west table swaps bits 1 and 2,
        /// so 2 maps to 4 and 3 stays 3.
        /// </summary>
        private static readonly sbyte[] westTransform = new sbyte[]{0, 2, 1, 3, 4, 6, 5, 7, 8, 10, 9, 11, 12, 14, 13, 15};
        private static readonly sbyte[] northTransform = new sbyte[]{0, 4, 8, 12, 2, 6, 10, 14, 1, 5, 9, 13, 3, 7, 11, 15};
        private static readonly sbyte[] southTransform = new sbyte[]{0, 8, 4, 12, 1, 9, 5, 13, 2, 10, 6, 14, 3, 11, 7, 15};
        
        /// <summary> This method indicates whether the location argument matches this candidate's location model.</summary>
        /// <param name="location">
        /// the location to match the candidate location model against.
        /// </param>
        /// <returns>  whether the location argument matches this candidate's location model.
        /// </returns>
        public virtual bool D(MME location)
        {
            // This is true if any bit is shared. A candidate with several models matches each of
            // them.
            return (modelFlags & (int) location) != 0;
        }

        /// <summary>The port location model</summary>
        /// <value>  the port location model represented as a bit flag.</value>
        public virtual MME J
        {
            get
            {
                return (MME) modelFlags;
            }
        }

        /// <value>  whether this port's location is fixed or relative.</value>

        public virtual bool H
        {
            get
            {
                return isFixed;
            }
        }

        /// <summary> This property indicates the x-coordinate of this port.
        /// </summary>
        /// <value>  the x-coordinate of this port. </value>
        
        public virtual double U
        {
            get
            {
                return xOffset;
            }
        }

        /// <value>  the y-coordinate of this port.
        /// </value>
        public virtual double O
        {
            get
            {
                return yOffset;
            }
        }

    #region static Candidates shared among objects
    		/// <summary> Creates a new <code>PortCandidate</code> that
            /// represents the absolute port location
            /// as specified by the <code>PortLocationModel</code>.
            /// </summary>
            /// <param name="model">the location model for the 
            /// port candidate 
            /// </param>
                public static EHE NE(MME model)
                {
                    return NE(model, 0.0);
                }
        
        /// <summary> Factory method that creates a new <code>PortCandidate</code> according to
        /// the given port location model and cost.
        /// </summary>
        /// <param name="model">the port location model
        /// </param>
        /// <param name="cost">the cost for using this candidate
        /// </param>
                public static EHE NE(MME model, double cost)
                {
                    // This index is always within 0..255, matching the size of the cache arrays.
                    int index = ((int) model) & 255;
                    // Exact floating-point equality is used, so a cost such as 0.9999999 gets a
                    // new uncached instance.
                    if (cost == 0.0)
                    {
                        EHE result = zeroCostCandidates[index];
                        if (result == null)
                        {
                            result = new EHE(model);
                            zeroCostCandidates[index] = result;
                        }
                        return result;
                    }
                    else if (cost == 1.0)
                    {
                        EHE result = unitCostCandidates[index];
                        if (result == null)
                        {
                            result = new EHE(model);
                            // The cost is set after construction because the cached model-only
                            // constructor has cost 0.
                            result.cost = 1.0;
                            unitCostCandidates[index] = result;
                        }
                        return result;
                    }
                    return new EHE(model, cost);
                }
        
        /// <summary> Creates a new <code>PortCandidate</code> relative to
        /// the given port location model.
        /// </summary>
        /// <param name="x">the relative x-coordinate of the port candidate
        /// </param>
        /// <param name="y">the relative y-coordinate of the port candidate
        /// </param>
        /// <param name="model">the port location model
        /// </param>
        public static EHE NE(double x, double y, MME model)
        {
            return NE(x, y, model, 0d);
        }
        
        
        /// <summary> Factory method that creates a new <code>PortCandidate</code> relative to
        /// the given port location model and cost.
        /// </summary>
        /// <param name="x">the relative x-coordinate of the port candidate
        /// </param>
        /// <param name="y">the relative y-coordinate of the port candidate
        /// </param>
        /// <param name="model">the port location model
        /// </param>
        /// <param name="cost">the cost of using this candidate
        /// </param>
        public static EHE NE(double x, double y, MME model, double cost)
        {
            // Candidates with an offset are never cached, so each call returns a new object.
            return new EHE(x, y, true, model, cost);
        }
        
        
        /// <summary> Factory method that creates a new <code>PortCandidate</code>
        /// given a port constraint.
        /// </summary>
        /// <param name="constraint">
        /// the port constraint to spawn the new 
        /// candidate from
        /// </param>
        public static EHE NE(RHE constraint)
        {
            // An unconstrained side becomes a candidate that allows all four side models, not a
            // candidate with an empty mask.
            if (constraint.W)
            {
                return NE(MME.S | MME.P | 
                   MME.L | MME.T);
            }
            
            return NE((MME) constraint.J);
        }
        
        /// <summary> Computes a hashcode for this candidate taking
        /// both port location model and offset into account.
        /// </summary>
        
        public override int GetHashCode()
        {
            // The fixed flag adds 4096, which lies above the 8-bit model range, so it cannot clash
            // with the model bits.
            return (isFixed?4096:0) + modelFlags + (int) (MAC.V(cost) + MAC.V(xOffset) + MAC.V(yOffset));
        }

        /// <summary> Obtains the port constraint matching this candidate.
        /// <p>Models that cannot be encoded using port constraints
        /// result in a port constraint for any side.
        /// </p>
        /// </summary>
        /// <returns> a port constraint matching this candidate.
        /// </returns>
        public virtual RHE G()
        {
            // The values 1, 2, 4 and 8 map to side flags unchanged. The values 16, 32, 64 and 128
            // map to 2, 1, 4 and 8. Any mask with several bits set maps to 0, which means any
            // side.
            sbyte flag;
            switch (modelFlags)
            {
                
                case 1:
                case 2:
                case 4:
                case 8:  flag = (sbyte) modelFlags;
                    break;
                
                case 16:  flag = 2;
                    break;
                
                case 32:  flag = 1;
                    break;
                
                case 64:  flag = 4;
                    break;
                
                case 128:  flag = 8;
                    break;
                
                default: 
                    flag = 0;
                    break;
                }
            // The strength of the constraint follows the fixed flag: a fixed candidate gives a
            // strong constraint.
            return RHE.PE((DME) flag, H);
        }
        
        
        /// <summary>
        /// This works like G, but the model is first rotated by EE for the given direction.
        /// </summary>
        public virtual RHE W(VME direction)
        {
            sbyte flag;
            int model = (int) EE(direction);
            switch (model)
            {
                
                case 1:
                case 2:
                case 4:
                case 8:  flag = (sbyte) model;
                    break;
                
                case 16:  flag = 2;
                    break;
                
                case 32:  flag = 1;
                    break;
                
                case 64:  flag = 4;
                    break;
                
                case 128:  flag = 8;
                    break;
                
                default: 
                    flag = 0;
                    break;
                }
            return RHE.PE((DME) flag, H);
        }

    #endregion
        /// <summary>
        /// An exact type match is required, so a subclass instance never equals a base instance
        /// even if all fields match.
        /// </summary>
        public override bool Equals(object other)
        {
            if ((System.Object) this == other)
                return true;
            if (!(other is EHE))
                return false;
            else if (other.GetType() != GetType())
                return false;
            EHE pc = (EHE) other;
            if (pc.isFixed != isFixed)
                return false;
            else if (pc.xOffset != xOffset)
                return false;
            else if (pc.cost != cost)
                return false;
            else if (pc.yOffset != yOffset)
                return false;
            return pc.modelFlags == modelFlags;
        }
        
        
        /// <value>  the candidate's cost. </value>

        public virtual double BE
        {
            get
            {
                return cost;
            }
        }

        #region static Geometric transforms of location model according do a new port constraint.
		/// <summary>
        /// Geometric transform. 
        /// </summary>
        public virtual MME EE(VME direction)
        {
            sbyte[] transform;
            switch (direction)
            {
                
                case VME.NORTH:  
                    transform = northTransform;
                    break;
                
                case VME.WEST:  
                    transform = westTransform;
                    break;
                
                // Every direction other than north, west and south returns the model unchanged.
                default: 
                    return this.J;
                case VME.SOUTH:  
                    transform = southTransform;
                    break;
                }

            // The names are swapped: lowBits holds everything above bit 3, and highBits holds the
            // low 4 bits that are permuted.
            int lowBits = (int) J;
            int highBits = lowBits & 0xf;
            // Bits 4 to 7 pass through unchanged. Only the low nibble is remapped through the
            // table.
            lowBits &= ~(0xf); // clear low bits

            return (MME) (lowBits | transform[highBits]);
        }
        #endregion
        
        #region static Functions that determine the distance between routing slots and pole locations.
        /// <summary>
        /// Functions that determine the distance between
        /// routing slots and pole locations.
        /// </summary>
        public virtual double SE(VME direction, QME position)
        {
            // The sign of the returned offset depends on both the direction and the QME position
            // bit that is tested for that direction.
            switch (direction)
            {
                
                case VME.SOUTH:  
                    if ((position & QME.L) == 0)
                        return O;
                    return - O;
                
                case VME.NORTH:  
                    if ((position & QME.R) == 0)
                        return - O;
                    return O;
                
                case VME.WEST:  
                    if ((position & QME.T) == 0)
                        return - U;
                    return U;
                
                default:  
                    if ((position & QME.P) == 0)
                        return U;
                    return - U;
                }
        }
        
        
        /// <summary>
        /// The position argument is not read, so this gives the same result as CE(direction).
        /// </summary>
        public virtual double CE(VME direction, QME position)
        {
            switch (direction)
            {
                
                case VME.NORTH: 
                    return U;
                
                case VME.WEST: 
                    return - O;
                
                case VME.SOUTH: 
                    return - U;
                
                default: 
                    return O;
                }
        }
        
        
        public virtual double SE(VME direction)
        {
            switch (direction)
            {
                
                case VME.NORTH: 
                    return - O;
                
                case VME.WEST: 
                    return U;
                
                case VME.SOUTH: 
                    return O;
                
                default: 
                    return U;
                }
        }

        public virtual double CE(VME direction)
        {
            switch (direction)
            {
                
                case VME.NORTH: 
                    return U;
                
                case VME.WEST: 
                    return - O;
                
                case VME.SOUTH: 
                    return - U;
                
                default: 
                    return O;
                }
        }
        #endregion
        #region Simple local debugging support.
        public override System.String ToString()
        {
            System.Text.StringBuilder buf = new System.Text.StringBuilder(50);
            buf.Append("PortCandidate(");
            // add position information
            buf.Append('(').Append(xOffset).Append(':').Append(yOffset).Append(')');
            // annotate whether or not this is a fixed point
            if (isFixed)
                buf.Append("[fixed]");
            else
                buf.Append("[free]");

            // annotate the candidate's location model
            if (D(MME.S))
                buf.Append(" NORTH");
            if (D(MME.P))
                buf.Append(" EAST");
            if (D(MME.T))
                buf.Append(" SOUTH");
            if (D(MME.L))
                buf.Append(" WEST");
            if (D(MME.K))
                buf.Append(" AGAINST_THE_FLOW");
            if (D(MME.R))
                buf.Append(" WITH_THE_FLOW");
            if (D(MME.F))
                buf.Append(" LEFT_IN_FLOW");
            if (D(MME.V))
                buf.Append(" RIGHT_IN_FLOW");

            buf.Append(", cost=");
            buf.Append(cost);
            buf.Append(')');
            return buf.ToString();
        }
        #endregion
    }
}
