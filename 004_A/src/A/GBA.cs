/*
 * Compacts a decomposition by solving a minimum cost flow on its graph and taking the node duals
 * of the solution as new segment positions. W compacts both decompositions in turn; R builds
 * supplies, costs and capacities, adds temporary edges for separation constraints, solves, writes
 * back positions, then removes the temporary edges and maps.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace A
{
	/// <summary> 
	/// This class compacts the segments of a decomposition by solving
	/// a minimum cost flow problem.
	/// </summary>
    internal class GBA : OBA
	{
		public GBA()
		{
		}

        /// <summary> 
        /// Both decompositions are compactified, each by a minimum cost flow.
        /// </summary>
        public virtual void W(VEA R, VBA L, VBA S)
        {
            ZDL.U(this, 3, "Flow Compaction");
            this.R(L);
            this.R(S);
        }


		public virtual void R ( VBA R )
		{
            Graph graph = R.S();
			int[] supply = new int[graph.RA];   
			NXR cost = graph.RL();
            YXR additionalEdges = new YXR();
			int flownumber=0;
            for (PXR edges = graph.GA(); edges.Q; edges.P())
                //Create Flow edges for original edges
            {
                OXR edge = edges.UR;
                cost.P(edge, DOL.R(R.L(edge)));
                int weight = R.S(edge);
                // Each edge moves its weight from its source's supply to its target's, and
                // flownumber sums all weights.
                supply[edge.Q.Z] -= weight;
                supply[edge.P.Z] += weight;
                flownumber = flownumber + weight;
            }
			ZDL.U(this, "Total weight: " + flownumber);
            // One more than the total weight, so weights 2 and 3 give capacity 6; it is every
            // edge's upper bound and scales each node's supply term below.
            int capacity = flownumber+1;
            for (IRR nodes = graph.CA(); nodes.Q; nodes.P())
            {
                VAR node = nodes.IR;
                supply[node.Z] += capacity * node.TR - capacity * node.JR;
            }
            for (IRR nodes = graph.CA(); nodes.Q; nodes.P())
            {
                HBA segment = R.L(nodes.IR);
                TBA constraint = R.R(segment);
                // Only the segment returned as the constraint's L() adds the edge, running from
                // the S() segment's node to the L() segment's node with the constraint length as
                // cost.
                if (constraint != null && constraint.L() == segment)
                {
                    OXR next = graph.GR(constraint.S().M(), constraint.L().M());
                    cost.P(next, DOL.R(constraint.R()));
                    additionalEdges.K(next);
                }
            }
            // KBA returns the same capacity for every edge and CBA returns 0 as lower capacity.
            NXR upperCapacity = new KBA(capacity);
            NXR lowerCapacity = new CBA();
            KRR supplyMap = UZL.R(supply);
            NXR flow = graph.RL();
            KRR duals = graph.XL();
            FRR.R(graph, lowerCapacity, upperCapacity, cost, supplyMap, flow, duals);
            for (IRR nodes = graph.CA(); nodes.Q; nodes.P())
            {
                HBA segment = R.L(nodes.IR);
                // Each node's dual becomes its segment's position through HBA.S(int).
                segment.S(duals.F(nodes.IR));
            }
            //Delete the additional Flow Edges for Compaction
            for (PXR edges = additionalEdges.ZA(); edges.Q; edges.P())
            {
                graph.DR(edges.UR);
            }
            graph.LL(cost);
            graph.LL(flow);
            graph.AL(duals);
        }
        private sealed class KBA : YAR
        {
            public KBA(int R)
            {
                W = R;
            }

            public override int F(object R)
            {
                return W;
            }
            private readonly int W;
        }
        private sealed class CBA : YAR
        {
            public CBA()
            {
            }

            public override int F(object R)
            {
                return 0;
            }
        }
    }
}
