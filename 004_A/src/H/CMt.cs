/*
 * Runs the subgraph and placement stages of a layout on the graph and tree taken from a CME
 * context, with settings for subgraph mode, the option passed to the placer and component
 * optimization. OO installs the static process, records multi-element components and finds
 * subgraphs with CCf (mode 0) or CCW (mode 1), possibly falling back to mode 0. It then runs CCa,
 * CCP and the CCK placer over P between m_action.T and m_action.G, and optionally passes the
 * components to CCG.
 */
using System;
using zaldaNia.jalsaTro.Algorithms;

namespace H
{
    internal sealed class CMt : to
    {
        private Graph m_graph;
        private CMI m_treeLayout;
        private CCU m_staticProcess;
        private CME m_action;
        private int m_subgraphMode;
        private bool m_optimizeComponents;
        private bool m_option = true;

        public CMt(CME g)
        {
            this.a(g);
        }

        public void Os()
        {
        }

        /// <summary>
        /// Returns the current layout action context.
        /// </summary>
        /// <returns>the currently given context</returns>
        public CME d()
        {
            return this.m_action;
        }

        /// <summary>
        /// Set the context.
        /// </summary>
        public void a(CME g)
        {
            // Graph and tree are cached from the context here, so replacing the context refreshes
            // both.
            this.m_action = g;
            this.m_graph = this.m_action.d();
            this.m_treeLayout = this.m_action.e();
        }

        public void g5(CCU g)
        {
            this.m_staticProcess = g;
        }

        /// <summary>
        /// Selects the subgraph algorithm.
        /// </summary>
        public int e()
        {
            return this.m_subgraphMode;
        }

        public void a(int g)
        {
            this.m_subgraphMode = g;
        }

        public bool c()
        {
            return this.m_option;
        }

        public void a(bool g)
        {
            this.m_option = g;
        }

        public bool f()
        {
            return this.m_optimizeComponents;
        }

        public void b(bool g)
        {
            this.m_optimizeComponents = g;
        }

        // collect all components with more than one element
        private YP CollectComponents()
        {
            YP result = new YP();
            YP[] components = aY.X(this.m_graph);
            for (int i = 0; i < components.Length; i++)
            {
                YP component = components[i];
                // Components whose o is 1 or less are left out.
                if (component.o <= 1)
                    continue;
                result.m(component);
            }
            return result;
        }

        public void OO()
        {
            this.m_action.a(this.m_staticProcess);
            // Components are taken before any subgraph step changes the graph.
            YP components = this.CollectComponents();
            CCV algorithm = this.CreateSubgraphAlgorithm();
            algorithm.gs(this.m_action);
            P = algorithm.fo();
            // Only mode 1 goes through the reduction check.
            if (this.m_subgraphMode == 1)
                this.ReduceSubgraphs(P);

            CCa.M(this.m_action);
            CCP.j(this.m_action);
            this.m_action.T();
            CCK placer = new CCK(this.m_action);
            placer.a(this.m_option);
            placer.i(P);
            placer.N();
            if (this.m_optimizeComponents)
            {
                CCG optimizer = new CCG(this.m_action);
                optimizer.M(components);
            }
            this.m_action.G();
        }

        private CCV CreateSubgraphAlgorithm()
        {
            switch (this.m_subgraphMode)
            {
                case 1:
                    return new CCW();
                case 0:
                    return new CCf();
                default:
                    throw new System.Exception("Bad subgraph algorithm!");
            }
        }

        private void ReduceSubgraphs(YP subgraphs)
        {
            this.m_action.T();
            // If every subgraph passes the CMs test, the CCW result is kept and the context is
            // closed with G.
            if (CMs.Y(this.m_graph, this.m_treeLayout))
            {
                this.m_action.G();
                return;
            }

            YC[] nodes = this.m_graph.X();
            for (int i = 0; i < nodes.Length; i++)
            {
                YC node = nodes[i];
                // Otherwise each element of X() that m_action.R accepts goes to m_graph.q, and
                // every element in P is restored before the search is rerun.
                if (this.m_action.R(node))
                    this.m_graph.q(node);
            }

            YU cursor = P.f();
            while (cursor.g)
            {
                this.m_graph.Pt(cursor.v);
                cursor.e();
            }

            P = null;
            // The mode is left at 0 afterwards, so later OO calls build CCf directly.
            this.a(0);
            CCV algorithm = this.CreateSubgraphAlgorithm();
            algorithm.gs(this.m_action);
            P = algorithm.fo();
        }
    }
}
