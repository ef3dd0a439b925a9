/*
 * Holds four string keys naming per-edge data maps; BHE, FHE and RHE look up source and target
 * port constraints through S and P.
 */
using System;
namespace A
{
	public static class VHE
    {
        public static readonly System.Object S = "y.layout.PortConstraintKeys.PortConstraintKeys.SPC_KEY";
        public static readonly System.Object P = "y.layout.PortConstraintKeys.PortConstraintKeys.TPC_KEY";
        public static readonly System.Object L = "y.layout.PortConstraintKeys.SOURCE_GROUPID_KEY";
        public static readonly System.Object T = "y.layout.PortConstraintKeys.TARGET_GROUPID_KEY";
        
    }
}
