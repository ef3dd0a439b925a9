/*
 * Builds a node order for a graph greedily by potential, where a node's potential starts as its
 * edge degree and drops by one each time a neighbour is placed. fu sizes the state for a graph and
 * must run before tJ. tJ then repeatedly takes a lowest-potential node, looking first at the
 * unplaced neighbours of the last placed node and otherwise at all unplaced nodes. Ties go to the
 * first candidate, or to a seeded random one when extremeMethod is set, so results repeat for the
 * same graph and seed.
 */
using System;
using zaldaNia.jalsaTro.Algorithms;

namespace m
{
	internal class eKa
	{
        protected Graph graph;
        protected bool extremeMethod;
        /// <summary>
        /// Indexed by node.s; each edge adds one for each end, so a self-loop adds two to its node.
        /// </summary>
        protected int[] potential;
        protected bool[] discovered;
        protected WU remainingNodes;
        protected WU neighbors;
        protected WU candidates;
        protected KB randomGenerator;

        /// <summary>
        /// Arrays and lists are sized by g.d, and the random generator is recreated with
        /// RANDOM_SEED, so every call restarts the same random sequence.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public virtual void fu(Graph g)
        {
            this.graph = g;
            this.potential = new int[g.d];
            this.discovered = new bool[g.d];
            this.remainingNodes = new Wz(g.d);
            this.neighbors = new Wz(g.d);
            this.candidates = new Wz(g.d);
            this.randomGenerator = new KB(RANDOM_SEED);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public virtual void a(bool method)
        {
            extremeMethod = method;
        }

        public virtual void tJ(Wp result)
        {
            init();
            result.Clear();
            remainingNodes.Clear();
            WB nit = graph.VD();
            while (nit.Q)
            {
                remainingNodes.Add(nit.f);
                nit.L();
            }
            // An empty graph returns with result left empty.
            if (remainingNodes.k)
            {
                return;
            }
            selectMinimalPotential(remainingNodes, candidates);
            // A nonempty list always yields at least one candidate, so this list is not empty
            // here.
            if (candidates.k)
            {
                throw new Exception("Graph consists only of directed circles");
            }
            Pe(remainingNodes, candidates, neighbors, result);
            // For a path a-b-c listed in that order, potentials start at 1, 2, 1. a is taken first
            // and b drops to 1, making b the only neighbour candidate. Placing b drops c to 0,
            // which gives the order a, b, c.
            while (!remainingNodes.k)
            {
                // prefer neighbors of the last chosen node
                selectMinimalPotential(neighbors, candidates);
                if (candidates.k)
                {
                    selectMinimalPotential(remainingNodes, candidates);
                }
                if (candidates.k)
                {
                    throw new Exception("Graph contains a directed circle");
                }
                Pe(remainingNodes, candidates, neighbors, result);
            }
        }

        protected virtual void init()
        {
            // Potentials and discovered flags are rebuilt on every tJ call, so nothing carries
            // over from an earlier run.
            for (int i = 0; i < graph.A; i++)
            {
                potential[i] = 0;
                discovered[i] = false;
            }
            Wm eit = graph.VA();
            while (eit.Q)
            {
                Wv edge = eit.M;
                potential[edge.M.s]++;
                potential[edge.c.s]++;
                eit.L();
            }
        }

        protected virtual void selectMinimalPotential(WU nodeList, WU minimalNodes)
        {
            minimalNodes.Clear();
            int minimum = int.MaxValue;
            for (int i = 0; i < nodeList.u; i++)
            {
                WC node = (WC)nodeList.I(i);
                int value = potential[node.s];
                // A lower value restarts the tie list, while an equal value appends, so ties keep
                // nodeList order.
                if (value < minimum)
                {
                    minimum = value;
                    minimalNodes.Clear();
                }
                if (value == minimum)
                {
                    minimalNodes.Add(node);
                }
            }
        }

        public virtual void Pe(WU remaining, WU candidateList, WU neighborList, Wp order)
        {
            WC node;
            if (extremeMethod)
            {
                node = selectSource(candidateList);
            }
            else
            {
                node = (WC)candidateList.I(0);
            }
            // Candidates taken from neighborList are undiscovered and so still in remaining; a
            // node not found is simply not removed.
            int position = remaining.IndexOf(node);
            if (position >= 0)
            {
                remaining.Remove(position);
            }
            order.Add(node);
            neighborList.Clear();
            discovered[node.s] = true;
            Wm edgeIt = node.YV();
            while (edgeIt.Q)
            {
                Wv edge = edgeIt.M;
                WC neighbor = edge.q(node);
                int idx = neighbor.s;
                // Only unplaced neighbours lose potential. A node reached over two parallel edges
                // drops by two and is listed twice.
                if (!discovered[idx])
                {
                    potential[idx]--;
                    neighborList.Add(neighbor);
                }
                edgeIt.L();
            }
        }

        protected virtual WC selectSource(WU sourceList)
        {
            if (sourceList.u == 0)
            {
                throw new Exception("Given an empty list!");
            }
            // The index comes from KB.hP given the list size.
            int index = randomGenerator.hP(sourceList.u);
            return (WC)sourceList.I(index);
        }

        protected long RANDOM_SEED = 1306737L;
	}
}
