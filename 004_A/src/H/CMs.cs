/*
 * Finds or checks graph elements per subgraph by walking the tree kept in a CCY cache. For each
 * tree node that fails et(), its hidden elements are put back into the graph, a query from aY runs
 * on the now visible graph, and the node is hidden again. p gathers the query results into P,
 * while Y reports whether aY.T holds for every such node. The cache needs G and U, then p before
 * the walk, and w and M after it; L frees it through C.
 */
using System;
using zaldaNia.jalsaTro.Algorithms;

namespace H
{
    /// <summary>
    /// Helper class to retrieve the subgraphs of a graph.
    /// </summary>
    internal sealed partial class CMs
    {
        private Graph m_graph;
        private CMI m_edgeMap;
        private CCY m_subgraphEdgesCache;
        private int m_connectionMode;

        public CMs(Graph a, CMI b)
        {
            m_graph = a;
            m_edgeMap = b;

            m_subgraphEdgesCache = new CCY(m_graph, m_edgeMap);
            P = new YP();
        }


        // dispose auxiliary memory
        public void L()
        {
            m_subgraphEdgesCache.C();
        }


        // retrieve result
        public YP g()
        {
            return P;
        }


        /// <summary>
        /// Finds the subgraph nodes.
        /// </summary>
        public static YP p(Graph graph, CMI edgeMap)
        {
            // p and Y each build a throwaway instance and release its cache before returning.
            CMs t_this = new CMs(graph, edgeMap);
            t_this.FindSubgraphs();
            t_this.L();

            return t_this.g();
        }



        /// <summary>
        /// Tests all subgraphs.
        /// </summary>
        public static bool Y(Graph graph, CMI edgeMap)
        {
            CMs t_this = new CMs(graph, edgeMap);
            bool rC = t_this.TestSubgraphs();
            t_this.L();

            return rC;
        }


        private void FindSubgraphs()
        {
            m_connectionMode = 0;

            Collect();
        }


        private void Collect()
        {
            P.Clear();
            m_subgraphEdgesCache.G();
            m_subgraphEdgesCache.U();
            Traverse();
            m_subgraphEdgesCache.M();
        }



        private void Traverse()
        {
            m_subgraphEdgesCache.p();

            // examines all subgraphs
            CMj.U(new CMs.Kbb(this), m_subgraphEdgesCache);

            m_subgraphEdgesCache.w();
        }


        private bool TestSubgraphs()
        {
            m_subgraphEdgesCache.G();
            m_subgraphEdgesCache.U();
            m_subgraphEdgesCache.p();

            SubgraphTest test = new SubgraphTest(this);

            // iterates over all subgraphs
            CMj.U(test, m_subgraphEdgesCache);

            m_subgraphEdgesCache.w();
            m_subgraphEdgesCache.M();

            return test.m_result;
        }


        private sealed partial class Kbb : CMf
        {
            internal CCC m_subgraph;
            private readonly CMs m_owner;

            public void es(CMH a)
            {
                m_subgraph = (CCC)(object)a;
                if (m_subgraph.et())
                    return;

                m_subgraph.eh(m_owner.m_graph);
                // Mode 0 queries aY.N and mode 1 queries aY.w; FindSubgraphs sets mode 0 before
                // every collection.
                if (m_owner.m_connectionMode == 0)
                    U = aY.N(m_owner.m_graph);
                else if (m_owner.m_connectionMode == 1)
                    U = aY.w(m_owner.m_graph);
                else
                    throw new System.Exception("Bad connection mode!");

                YU cursor = U.f();
                while (cursor.g)
                {
                    // Each result is added to P and also stored in the subgraph, so the hide call
                    // below removes it from the graph together with the subgraph's other elements.
                    m_owner.P.Add(cursor.v);
                    m_subgraph.eh(cursor.v);
                    cursor.e();
                }

                m_subgraph.a(m_owner.m_graph);
            }

            internal Kbb(CMs a)
            {
                m_owner = a;
            }
        }


        private sealed class SubgraphTest : CMf
        {
            internal CCC m_subgraph;
            private readonly CMs m_owner;

            public void es(CMH a)
            {
                m_subgraph = (CCC)(object)a;
                if (m_subgraph.et())
                    return;

                m_subgraph.eh(m_owner.m_graph);
                if (!aY.T(m_owner.m_graph))
                    m_result = false;

                m_subgraph.a(m_owner.m_graph);
            }

            /// <summary>
            /// Starts true and only ever turns false, so a single failing subgraph makes Y return
            /// false; if no subgraph is visited it stays true.
            /// </summary>
            internal bool m_result = true;

            internal SubgraphTest(CMs a)
            {
                m_owner = a;
            }
        }
    }
}
