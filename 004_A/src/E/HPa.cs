/*
 * When Wq.to reports grouping, links each node to the node whose NH.l id equals its NH.R parent id
 * by a temporary edge while the core layout checks or lays out the graph. It removes those edges
 * afterwards. Without grouping the core is called directly, and without a core the check returns
 * true and the run does nothing.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace E
{
    /// <summary>
    /// Adds temporary edges between nodes and the nodes referenced by their parent ids
    /// while the core layout runs.
    /// </summary>
    public class HPa : oI
    {
        public HPa()
        {

        }

        public override bool He (Sk lc)
        {
            bool isLayouted = true;

            if (Wq.to(lc))
            {
                oZ core = q;
                if (core != null)
                {
                    HF nodeIds = lc.gJ(NH.l);
                    HF parentIds = lc.gJ(NH.R);
                    // Maps each node's id to the node, so that parent ids can be resolved below.
                    SF nodesById = new oB();

                    for (So nodeCursor = lc.Rt(); nodeCursor.m; nodeCursor.J())
                    {
                        nodesById.U(nodeIds.q(nodeCursor.w), nodeCursor.w);
                    }

                    Sy addedEdges = new Sy(lc.F);
                    for (So nodeCursor = lc.Rt(); nodeCursor.m; nodeCursor.J())
                    {
                        SN node = nodeCursor.w;
                        object parentId = parentIds.q(node);
                        // Nodes without a parent id, or whose parent id matches no node, get no
                        // edge.
                        if (parentId != null)
                        {
                            SN parent = (SN)nodesById.gl(parentId);
                            if (parent != null)
                            {
                                addedEdges.Add(lc.X(node, parent));
                            }
                        }
                    }

                    // The result stays true only if the core accepts the graph with the added
                    // edges.
                    isLayouted &= core.He(lc);

                    // The added edges are removed after the core returns, so the graph ends with
                    // its original edge set.
                    for (int index = 0; index < addedEdges.get_Count(); index++)
                    {
                        lc.Q((HZ)addedEdges.J(index));
                    }
                }
            }
            else
            {
                oZ core = q;
                if (core != null)
                {
                    isLayouted = core.He(lc);
                }
            }

            return isLayouted;
        }

        public override void Ho(Sk lc)
        {
            if (Wq.to(lc))
            {
                oZ core = q;
                if (core != null)
                {
                    HF nodeIds = lc.gJ(NH.l);
                    HF parentIds = lc.gJ(NH.R);
                    SF nodesById = new oB();

                    for (So nodeCursor = lc.Rt(); nodeCursor.m; nodeCursor.J())
                    {
                        nodesById.U(nodeIds.q(nodeCursor.w), nodeCursor.w);
                    }

                    Sy addedEdges = new Sy(lc.F);
                    for (So nodeCursor = lc.Rt(); nodeCursor.m; nodeCursor.J())
                    {
                        SN node = nodeCursor.w;
                        object parentId = parentIds.q(node);
                        if (parentId != null)
                        {
                            SN parent = (SN)nodesById.gl(parentId);
                            if (parent != null)
                            {
                                addedEdges.Add(lc.X(node, parent));
                            }
                        }
                    }

                    // The core lays out the graph with the temporary edges present, so a node and
                    // its parent are connected during layout.
                    core.Ho(lc);

                    // Removes the temporary edges again.
                    for (int index = 0; index < addedEdges.get_Count(); index++)
                    {
                        lc.Q((HZ)addedEdges.J(index));
                    }
                }
            }
            else
            {
                oZ core = q;
                if (core != null)
                {
                    core.Ho(lc);
                }
            }
        }
    }
}
