namespace A
{
    public class KHE
    {
        public KHE()
        {
        }

        /// <summary> Computes the edge direction constraint for the specified node edge endpoint.
        /// </summary>
        /// <param name="graph">the graph to work on
        /// </param>
        /// <param name="edge">the edge to process
        /// </param>
        /// <param name="source">indicates whether the endpoint is considered to be the 
        /// source endpoint of the Edge.
        /// </param>
        /// <param name="strong">whether the resulting port constraint is strong
        /// </param>
        public virtual RHE S(FZE graph, ABE edge, bool source, bool strong)
        {
            // The source end uses the source node, and the target end uses the target node.
            KSE node = source?edge.O:edge.G;
            // The node box is grown by 2 on every side, so segments that end just short of the
            // outline still hit it. A 30x20 box at (10,10) becomes 34x24 at (8,8).
            double x = graph.XC(node) - 2.0;
            double y = graph.BN(node) - 2.0;
            double xMax = x + graph.SN(node) + 4.0;
            double yMax = y + graph.CN(node) + 4.0;
            VY loc = graph.AN(edge);
            CY segment;
            if (source)
            {
                segment = loc.J(0);
            }
            else
            {
                // The last segment runs from the last bend to the target point, so its index is
                // the point count minus 2.
                segment = loc.J(loc.Q() - 2);
            }
            RY startPoint = segment.W;
            RY endPoint = segment.BE;
            // The sides are tested in the order west, north, south, east. A segment crossing a
            // corner gets the first side that matches.
            if (MU.Z(x,y,x,yMax,startPoint.S,startPoint.P,endPoint.S,endPoint.P))
            {
                return RHE.PE((DME) 8, strong);
            }
            else if (MU.Z(x,y,xMax,y,startPoint.S,startPoint.P,endPoint.S,endPoint.P))
            {
                return RHE.PE((DME) 1, strong);
            }
            else if (MU.Z(xMax,yMax,x,yMax,startPoint.S,startPoint.P,endPoint.S,endPoint.P))
            {
                return RHE.PE((DME) 2, strong);
            }
            else if (MU.Z(xMax,yMax,xMax,y,startPoint.S,startPoint.P,endPoint.S,endPoint.P))
            {
                return RHE.PE((DME) 4, strong);
            }
            // A segment that crosses no side of the grown box gives an any-side constraint.
            return RHE.PE((DME) 0, strong);
        }
        
        /// <summary> Computes the edge direction constraints for all edges of the graph.
        /// </summary>
        /// <param name="graph">the graph to work on
        /// </param>
        /// <param name="sourceInfo">a map to save the calculated 
        /// source port constraints
        /// </param>
        /// <param name="targetInfo">a map to save the calculated 
        /// target port constraints
        /// </param>
        public virtual void P(FZE graph, XBE sourceInfo, XBE targetInfo)
        {
            this.P(graph, graph.ZS(), sourceInfo, false, targetInfo, false);
        }
        /// <summary> Computes the edge direction constraints for the given edges
        /// and saves them in the given maps.
        /// </summary>
        public virtual void P(FZE graph, YBE edges, XBE sourceInfo, bool sourceStrong, XBE targetInfo, bool targetStrong)
        {
            while (edges.O)
            {
                ABE e = edges.PE;
                // Each edge receives both a source and a target entry, and existing values in the
                // maps are overwritten.
                sourceInfo.H(e, S(graph, e, true, sourceStrong));
                targetInfo.H(e, S(graph, e, false, targetStrong));
				edges.G();
            }
			
        }

    }
}
