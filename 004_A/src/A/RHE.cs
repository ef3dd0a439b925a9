using System;

namespace A
{
    /// <summary>
    /// A side restriction for an edge end. The side codes are 0 for any side, 1 for north, 2 for
    /// south, 4 for east and 8 for west. A strong constraint also fixes the exact point.
    /// </summary>
    public class RHE 
    {
        /// <summary>
        /// Create a new port constraint that matches any side. </summary>
        [System.Obsolete("Use the factory method zaldaNia.jalsaTro.Layout.PortConstraint.Create(zaldaNia.jalsaTro.Layout.PortSide) instead")]
        public RHE() : this((DME) 0)
        {
        }
        
        /// <summary>
        /// Create a new port constraint that matches the specified side. </summary>
        [System.Obsolete("Use the factory method zaldaNia.jalsaTro.Layout.PortConstraint.Create(zaldaNia.jalsaTro.Layout.PortSide) instead")]
		public RHE(DME side)
		{
			this.side = (sbyte) side;
		}

        /// <summary>
        /// Create a new port constraint that matches the specified side. </summary>
        [System.Obsolete("Use the factory method zaldaNia.jalsaTro.Layout.PortConstraint.Create(zaldaNia.jalsaTro.Layout.PortSide,bool) instead")]
        public RHE(DME side, bool strong):this(side)
        {
            this.strong = strong;
        }
        /// <summary>
        /// These are shared instances for every valid side and strength, so PE returns
        /// reference-equal objects.
        /// </summary>
        private static readonly RHE AnyWeak = new RHE((DME) 0);
        private static readonly RHE NorthWeak = new RHE((DME) 1);
        private static readonly RHE SouthWeak = new RHE((DME) 2);
        private static readonly RHE EastWeak = new RHE((DME) 4);
        private static readonly RHE WestWeak = new RHE((DME) 8);
        private static readonly RHE AnyStrong = new RHE((DME) 0, true);
        private static readonly RHE EastStrong = new RHE((DME) 4, true);
        private static readonly RHE WestStrong = new RHE((DME) 8, true);
        private static readonly RHE NorthStrong = new RHE((DME) 1, true);
        private static readonly RHE SouthStrong = new RHE((DME) 2, true);
        private sbyte side;
        private bool strong;
        
        /// <value>
        /// Value that determines whether the port constraint is strong or weak.
        /// </value>
        public virtual bool D
        {
            get
            {
                return strong;
            }
        }
        
        
        /// <value>port side the port of the edge must be bound to </value>
        public virtual DME J
        {
            get
            {
                return (DME) side;
            }
        }
        
        /// <value>whether the edge is attached to the north side of the node. </value>
        public virtual bool H
        {
            get
            {
                return side == 1;
            }            
        }
        
        
        /// <value>whether the edge is attached to the south side of the node. </value>
        public virtual bool U
        {
            get
            {
                return side == 2;
            }
        }
        
        
        /// <value>whether the edge is attached to the east side of the node. </value>
        public virtual bool O
        {
            get
            {
                return side == 4;
            }
        }
        
        
        /// <value>whether the edge is attached to the west side of the node. </value>
        public virtual bool G
        {
            get
            {
                return side == 8;
            }
        }
        
        
        /// <value>whether the side of the node the edge is attached to is unconstrained. </value>
        public virtual bool W
        {
            get
            {
                return side == 0;
            }
        }
        
        
        /// <summary>
        /// <code>true</code> if either the source or target port constraint exists and is not relaxed
        ///</summary>
        /// <param name="graph">the graph</param>
        /// <param name="edge">the edge</param>
        /// <returns>see summary</returns>
        public static bool BE(FZE graph, ABE edge)
        {
            return EE(graph, edge) || SE(graph, edge);
        }
        
        
        /// <summary>
        /// <code>true</code> if the source port constraint exists and is not relaxed
        ///</summary>
        /// <param name="graph">the graph</param>
        /// <param name="edge">the edge</param>
        /// <returns>see summary</returns>
        public static bool EE(FZE graph, ABE edge)
        {
            RHE p = CE(graph, edge);
            // A weak any-side constraint counts as relaxed and gives false.
            if (p != null)
	            return p.side != 0 || p.strong;
            else
	            return false;
        }
        
        /// <summary>
        /// <code>true</code> if the target port constraint exists and is not relaxed
        ///</summary>
        /// <param name="graph">the graph</param>
        /// <param name="edge">the edge</param>
        /// <returns>see summary</returns>
        public static bool SE(FZE graph, ABE edge)
        {
            RHE pc = NE(graph, edge);
            if (pc != null)	
	            return pc.side != 0 || pc.strong;
            return false;
        }
        
        /// <summary>
        /// Obtains the source port constraint for the specified edge.
        ///</summary>
        /// <param name="graph">the graph</param>
        /// <param name="edge">the edge</param>
        /// <returns>see summary</returns>
        public static RHE CE(FZE graph, ABE edge)
        {
            //obtain source port constraint
            OBE map = graph.RE(VHE.S);
            if (map == null)
	            return null;
            else
	            return (RHE) map.Q(edge);
        }
        
        /// <summary>
        /// Obtains the target port constraint for the specified edge.
        ///</summary>
        /// <param name="graph">the graph</param>
        /// <param name="edge">the edge</param>
        /// <returns>see summary</returns>
        public static RHE NE(FZE graph, ABE edge)
        {
            //obtain target port constraint
            OBE map = graph.RE(VHE.P);
            if (map == null)
	            return null;
            else
	            return (RHE) map.Q(edge);
        }
        
        
        /// <summary>
        /// Creates a new PortConstraint that refers to the specified PortSide. </summary>
        /// <param name="side">the port side
        /// </param>
        /// <returns>a PortConstraint according to the specified parameters </returns>
        public static RHE PE(DME side)
        {
            return PE(side, false);
        }
         
        public override int GetHashCode()
        {
            // Adding 1024 keeps strong hashes apart from the weak ones, because side codes stay
            // below 16.
            return strong?1024 + side:side;
        }

        public override bool Equals(object other)
        {
            if ((System.Object) this == other)
                return true;
            if (!(other is RHE))
                return false;
            else if (other.GetType() != GetType())
                return false;
            RHE pc = (RHE) other;
            if (pc.strong != strong)
                return false;
            return pc.side == side;
        }

        /// <summary>
        /// Creates a new PortConstraint that refers to the specified PortSide. </summary>
        /// <param name="side">the port side
        /// </param>
        /// <param name="strong">whether the port constraint should be considered strong rather than weak  
        /// </param>
        /// <returns>a PortConstraint according to the specified parameters </returns>
        public static RHE PE(DME side, bool strong)
        {
            // Side codes other than 0, 1, 2, 4 and 8, for example a combined 3, return null and
            // not a constraint.
            if (strong)
            {
                switch ((sbyte) side)
                {
                    case 0:
                        return RHE.AnyStrong;
                    case 4:
                        return RHE.EastStrong;
                    case 8:
                        return RHE.WestStrong;
                    case 1:
                        return RHE.NorthStrong;
                    case 2:
                        return RHE.SouthStrong;
                    case 3:
                    default:
                        return null;
                }
            }
            else
            {
                switch ((sbyte) side)
                {                    
                    case 0:
                        return RHE.AnyWeak;
                    case 4:
                        return RHE.EastWeak;
                    case 8:
                        return RHE.WestWeak;
                    case 1:
                        return RHE.NorthWeak;
                    case 2:
                        return RHE.SouthWeak;
                    case 3:
                    default:
                        return null;
                }
            }
        }
        

        public override System.String ToString()
        {
            if (side == 0)
                return strong ? "ANY_SIDE [strong] [-]" : "ANY_SIDE [-]";
            System.String tmp;
            switch (side)
            {
                
                case 4: 
                    tmp = "EAST";
                    break;
                
                case 1: 
                    tmp = "NORTH";
                    break;
                
                case 2: 
                    tmp = "SOUTH";
                    break;
                 
                case 8: 
                    tmp = "WEST";
                    break;
                
                default: 
                    tmp = null;
                    break;
                }
            // A side code that is not listed leaves tmp null, so the strong suffix turns the text
            // into just " [strong] ".
            if (strong)
                tmp += " [strong] ";
            return tmp;
        }
    }
}
