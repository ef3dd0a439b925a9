/*
 * Chooses nodes one at a time by lowest weight cei. A node is allowed only when every incoming
 * edge with provider value 1 comes from a node already chosen. Os counts those edges per target in
 * chb, OH gathers the allowed nodes of lowest weight, and nT records the choice and lowers the
 * counts and weights of its unchosen neighbours.
 */
using System;
using zaldaNia.jalsaTro.Algorithms;

namespace l
{
    /// <summary>
    /// Node selection that counts, for each node, the incoming edges accepted
    /// by the edge data provider.
    /// </summary>
    class nCT:nOT {

        /// <summary>
        /// Provider whose value 1 marks the edges counted in chb. It must be set through b before
        /// Os runs.
        /// </summary>
        protected DD D;
        /// <summary>
        /// Per node: the number of incoming value-1 edges whose source has not been chosen yet.
        /// Allocated by fu for the graph's node count.
        /// </summary>
        protected int[] chb;

        [System.Runtime.CompilerServices.SpecialName]
        public override void fu(zaldaNia.jalsaTro.Algorithms.Graph graph)
        {
            base.fu(graph);
            this.chb = new int[graph.R];
        }


        [System.Runtime.CompilerServices.SpecialName]
        public virtual void b(DD value)
        {
            D = value;
        }

        /// <summary>
        /// Resets chb and then counts each value-1 edge once, at its target.
        /// </summary>
        protected override void Os()
        {
            base.Os();
            int index = 0;
            while (index < r.Q)
            {
                chb[index] = 0;
                index++;
            }
            Di edges = r.EC();
            while (edges.r)
            {
                Dp edge = edges.T;
                if (D.R(edge) == 1)
                {
                    chb[edge.A.k]++;
                }
                edges.e();
            }
        }

        /// <summary>
        /// Keeps every allowed node tying at the lowest cei, so the final pick among them is left
        /// to nT.
        /// </summary>
        protected override void OH(DX nodes, DX minimal)
        {
            minimal.Clear();
            int minimum = int.MaxValue;
            int index = 0;
            while (index < nodes.i)
            {
                DH node = (DH) nodes.M(index);
                int value = cei[node.k];
                if (chb[node.k] <= 0)
                {
                    if (value <= minimum)
                    {
                        if (value < minimum)
                        {
                            minimal.Clear();
                            minimum = value;
                        }
                        minimal.Add(node);
                    }
                }
                index++;
            }
        }

        public override void nT(DX candidates, DX minimal, DX pending, DO result)
        {
            DH chosen = t ? a(minimal) : ((DH) minimal.M(0));
            int index = candidates.IndexOf(chosen);
            if (index >= 0)
            {
                candidates.Remove(index);
            }
            result.Add(chosen);
            pending.Clear();
            X[chosen.k] = true;
            Di edges = chosen.WW();
            while (edges.r)
            {
                Dp edge = edges.T;
                DH neighbor = edge.L(chosen);
                int neighborIndex = neighbor.k;
                // Only unchosen neighbours are updated. chb drops only when the neighbour is the
                // edge's target, while cei drops for any edge joining the neighbour to the chosen
                // node.
                if (!X[neighborIndex])
                {
                    if (D.R(edge) == 1 && edge.A.k == neighborIndex)
                    {
                        chb[neighborIndex]--;
                    }
                    cei[neighborIndex]--;
                    pending.Add(neighbor);
                }
                edges.e();
            }
        }
    }    
}
