/*
 * Before calling TK on the graph, this saves the DN and JN values of each edge whose source or
 * target port constraint is strong, then writes them back with HN and UN. The saved values live in
 * two maps from TJC.R, one per end. A first pass over the edges fills the maps, and a second pass
 * after TK reads them.
 */
namespace A
{
    public class FHE : JG
    {
        public FHE()
        {
        }
        
        public override bool RF(FZE graph)
        {
            return true;
        }
        
        /// <summary>
        /// Runs the layout and restores the end points of edges with strong port constraints.
        /// </summary>
        public override void PF(FZE graph)
        {
            OBE sourcePCs = graph.RE(VHE.S);
            OBE targetPCs = graph.RE(VHE.P);
            // Two maps are needed because an edge can have a strong constraint at both ends, and
            // each end is restored independently.
            XBE routingHandles = TJC.R();
            XBE alternateHandles = TJC.R();
            
            YBE it = graph.ZS();
            while (it.O)
            {
                ABE edge = it.PE;

                if (sourcePCs != null)
                {
                    // The cast requires the constraint map to hold RHE values or null, so any
                    // other type throws.
                    RHE pc = (RHE) sourcePCs.Q(edge);
                    if (pc != null && pc.D)
                    {
                        //save handle if exists
                        routingHandles.H(edge, graph.DN(edge));
                    }
                }
                
                if (targetPCs != null)
                {
                    RHE pc = (RHE) targetPCs.Q(edge);
                    if (pc != null && pc.D)
                    {
                        //save handle if exists
                        alternateHandles.H(edge, graph.JN(edge));
                    }
                }
                it.G();
            }

            TK(graph);

            YBE restore = graph.ZS();
            while (restore.O)
            {
                ABE edge = restore.PE;
                RY handle = (RY) routingHandles.Q(edge);
                if (handle != null)
                {
                    graph.HN(edge, handle);
                }
                handle = (RY) alternateHandles.Q(edge);
                if (handle != null)
                {
                    graph.UN(edge, handle);
                }
                restore.G();
            }
         
        }
    }
}
